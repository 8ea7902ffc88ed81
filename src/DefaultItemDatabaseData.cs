using UnityEngine;

/// <summary>
/// Item prefabs, by item ID, that ItemDatabaseManager falls back to when its own array is empty.
/// </summary>
public class DefaultItemDatabaseData : ScriptableObject
{
    [SerializeField] private GameObject[] _itemDatabase;

    public GameObject[] GetDatabaseValues()
    {
        return _itemDatabase;
    }
}
