using UnityEngine;

/// <summary>
/// Outline profile shared by the interactables and mobs.
/// </summary>
public class OutlineData : ScriptableObject
{
    [SerializeField] private Color _outlineColor = Color.white;
    [SerializeField] private float _outlineWidth = 5f;

    /// <summary>
    /// Adds an Outline to owner when none is given. The outline is left disabled, so it only shows
    /// once a highlight turns it on.
    /// </summary>
    public void SetOutlineValues(Outline outline, GameObject owner)
    {
        if (outline == null)
        {
            outline = owner.AddComponent<Outline>();
        }

        outline.OutlineColor = _outlineColor;
        outline.OutlineWidth = _outlineWidth;
        outline.enabled = false;
    }
}
