using UnityEngine;

/// <summary>
/// A room theme: its name, which picks the banner texture, and the furniture collections it fills
/// room cells with.
/// </summary>
public class CollectionThemesData : ScriptableObject
{
    [SerializeField] private RoomThemeName _roomThemeName;
    [SerializeField] private GameObject[] _themedCollections;

    public RoomThemeName GetThemeName()
    {
        return _roomThemeName;
    }

    public GameObject GetRandomThemedCollection()
    {
        return _themedCollections[Random.Range(0, _themedCollections.Length)];
    }
}
