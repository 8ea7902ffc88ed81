// This script applies to all the in-game objects the player can interact with
// Whether its: opening/locking doors, items, npcs, etc

public interface IInteractable
{
    /// <summary>
    /// Called when the player interacts with this object.
    /// </summary>
    void OnInteract();
    /// <summary>
    /// True while hovered over, false once the hover ends.
    /// </summary>
    void IsBeingHighlighted(bool hoveredOver);
}
