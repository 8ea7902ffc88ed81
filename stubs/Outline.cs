// Stand-in for the third-party Outline component (global namespace): a Behaviour that holds the
// colour and width an outline is drawn with while enabled. Nothing is drawn.
using UnityEngine;

public class Outline : MonoBehaviour
{
    [SerializeField] private Color _outlineColor = Color.white;
    [SerializeField] private float _outlineWidth = 2f;

    public Color OutlineColor { get => _outlineColor; set => _outlineColor = value; }
    public float OutlineWidth { get => _outlineWidth; set => _outlineWidth = value; }
}
