/*
 * A level-up shop the player can interact with. On hover it toggles an Outline, adding one the
 * first time. On interaction it asks the coin manager for the next level's price and opens the UI
 * manager's level shop textbox with that price. Prices above 1000 also get a random goblin sales
 * line. Both managers are cached singletons set in Start, so interaction relies on Start having
 * run.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerLevelUp_Shop : MonoBehaviour, IInteractable
{
    [Header("Interaction Settings")]
    [SerializeField] private OutlineData _outlineData;
    private Outline _outlineComponent;

    // Cached manager references.
    private UI_Manager UImanager;
    private PlayerCoinManager CoinManager;

    void Start()
    {
        UImanager = UI_Manager.Instance;
        CoinManager = PlayerCoinManager.Instance;
    }

    #region Interaction Methods

    /// <summary>
    /// Called when something occurs that either hovers over or stops hovering over this interactable.
    /// </summary>
    /// <param name="hoveredOver">If true, object is being hovered over.</param>
    public void IsBeingHighlighted(bool hoveredOver)
    {
        if (hoveredOver)
        {
            // The Outline is added on the first hover and kept, so later hovers only switch it on
            // and off.
            if (!_outlineComponent)
            {
                _outlineComponent = gameObject.AddComponent<Outline>();
            }

            _outlineComponent.enabled = true;
        }
        else
        {
            if (_outlineComponent)
            {
                _outlineComponent.enabled = false;
            }
        }
    }
    
    /// <summary>
    /// Called when the player successfully interacts with this interactable.
    /// </summary>
    public void OnInteract()
    {
        int cost = CoinManager.GetCoinsForNextlevel();

        // A cost of exactly 1000 gets the plain prompt. A cost of 1500 gives "1 Level = 1500 Gold"
        // with a sales line on the next line.
        if (cost > 1000)
        {
            // The int overload of Random.Range excludes its upper bound, so this yields 0 to 7,
            // one value for each case below.
            UImanager.Enter_LevelShop($"1 Level = {cost} Gold\n{Goblin_ExtraDialogue(Random.Range(0,8))}");
            return;
        }

        UImanager.Enter_LevelShop($"1 Level = {cost} Gold!");
    }

    private string Goblin_ExtraDialogue(int DialogueOption)
    {
        switch (DialogueOption)
        {
            case 0:
                return "Great Deal right?";
            case 1:
                return "Don't be stingy!";
            case 2:
                return "Invest in yourself!";
            case 3:
                return "Best deal in town!";
            case 4:
                return "it's goblin-approved!";
            case 5:
                return "Buy and conquer!";
            case 6:
                return "Gold for glory!";
            case 7:
                return "I'm a Goblin! So what!?";
        }

        // Reached only for options outside 0 to 7, which the sole caller never passes.
        return "";
    }

    #endregion
}
