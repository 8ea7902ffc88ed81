/*
 * Stores item prefabs in an array whose index serves as the item ID, plus three loot tables that
 * hold item IDs for each loot grade. Lookups go by ID, by name, or at random from a grade's table,
 * where the drawn ID indexes straight into the prefab array. If the inspector left the prefab
 * array empty, Start loads a default one from a Resources asset.
 */
using UnityEngine;

public class ItemDatabaseManager : MonoBehaviour
{
    private static ItemDatabaseManager _instance;

    [Header("Item Database")]
    [SerializeField] private GameObject[] _ItemDatabase;

    [Header("Loot Tables")]
    [Space]
    [Header("Common Loot")]
    [SerializeField] private int[] _CommonLootTable;
    [Space]
    [SerializeField] private int[] _uncommonLootTable;
    [Space]
    [SerializeField] private int[] _rareLootTable;
    public static ItemDatabaseManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ItemDatabaseManager>();

                if (_instance == null)
                {
                    GameObject newInstance = new GameObject(typeof(ItemDatabaseManager).Name);
                    _instance = newInstance.AddComponent<ItemDatabaseManager>();
                    DontDestroyOnLoad(newInstance);
                }
            }
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_instance != this)
        {
            Destroy(this.gameObject);
        }
    }

    private void Start()
    {
        // Lookups made before this Start runs still see the empty array.
        if(_ItemDatabase == null || _ItemDatabase.Length == 0)
        {
            Debug.LogWarning("Database was empty at runtime or _itemDatabase was null,\nManually assigning prefabs. This may reduce performance.");
            GetDefaultDatabaseValues();
        }
    }
    public GameObject GetPrefab_ByID(int itemID)
    {
        // Accepts 0 through Length - 1; for a 4-item array, IDs 4 and -1 both log an error and
        // return null.
        if (itemID < _ItemDatabase.Length && itemID >= 0)
        {
            return _ItemDatabase[itemID];
        }
        else
        {
            Debug.LogError("Item ID was outside the bounds of _Itemdatabase.Length\nReturning null");
            return null;
        }
    }
    public int GetID_ByName(string itemName)
    {
        // Linear scan that returns the first prefab whose ItemClass name matches exactly. The ID
        // returned is the one ItemClass reports, not the array index. A prefab without ItemClass
        // makes the call on GetComponent's result throw.
        foreach (var item in _ItemDatabase)
        {
            if (item.GetComponent<ItemClass>().GetItemName() == itemName)
            {
                return item.GetComponent<ItemClass>().GetItemID();
            }
        }
        Debug.LogError("No item found with Name: " + itemName + ".\nReturning -1 for ID.");
        return -1;
    }
    public GameObject GetRandomLootItem(LootGrade lootGrade)
    {
        int itemID = 0;
        switch (lootGrade)
        {
            case LootGrade.common:
                // The integer Random.Range excludes its maximum, so every table slot can be drawn;
                // an empty table makes it return 0, and indexing then throws. The drawn ID indexes
                // _ItemDatabase without the range check GetPrefab_ByID applies.
                itemID = _CommonLootTable[UnityEngine.Random.Range(0, _CommonLootTable.Length)];
                return _ItemDatabase[itemID];
            case LootGrade.uncommon:
                itemID = _uncommonLootTable[UnityEngine.Random.Range(0, _uncommonLootTable.Length)];
                return _ItemDatabase[itemID];
            case LootGrade.rare:
                itemID = _rareLootTable[UnityEngine.Random.Range(0, _rareLootTable.Length)];
                return _ItemDatabase[itemID];
            default:
                Debug.LogError($"Invalid Loot Grade: {lootGrade}\nReturning null");
                return null;
        }
    }
    /// <summary>
    /// Same draw as GetRandomLootItem, but it returns the ID itself and leaves the prefab lookup to
    /// the caller.
    /// </summary>
    public int GetRandomLootID(LootGrade lootGrade)
    {
        switch (lootGrade)
        {
            case LootGrade.common:
                return _CommonLootTable[UnityEngine.Random.Range(0, _CommonLootTable.Length)];
            case LootGrade.uncommon:
                return _uncommonLootTable[UnityEngine.Random.Range(0, _uncommonLootTable.Length)];
            case LootGrade.rare:
                return _rareLootTable[UnityEngine.Random.Range(0, _rareLootTable.Length)];
            default:
                Debug.LogError($"Invalid Loot Grade: {lootGrade}\nReturning -1");
                return -1;
        }
    }
    public void GetDefaultDatabaseValues()
    {
        // Resources.Load resolves the path under a Resources folder and returns null when no asset
        // of that type is there, in which case the next line throws.
        var DefaultDataAsset = Resources.Load<DefaultItemDatabaseData>("Scripts/Scriptable Objects/Debug/DefaultItemDatabaseArray");
        _ItemDatabase = DefaultDataAsset.GetDatabaseValues();
    }
}
