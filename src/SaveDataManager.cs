/*
 * Persists the player's level, coin count, health and stamina to one JSON file in a folder under
 * Application.persistentDataPath, and restores them into the game's managers and player
 * components. Start launches a coroutine that waits for MasterManager and the player object, pulls
 * the level, coin and scene managers from it, then builds and creates the save folder. Only after
 * that does the SettupCompleted flag open the F10 save key and any pending load. Saving copies
 * live values into the shared _saveData object and writes it, while loading reads the file or
 * falls back to defaults and pushes the values back out. ResetSaveData moves the current file into
 * a backup subfolder and exits.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;


public class SaveDataManager : MonoBehaviour
{
    private static SaveDataManager _instance;
    /// <summary>
    /// Any inspector value is replaced in WaitForCurrentData, which sets this to persistentDataPath
    /// combined with ShroudedDepths_SaveFiles.
    /// </summary>
    [Header("Path To The Saved Files Folder")]
    [SerializeField] private string SAVED_FILE_PATH; // Path where the file will be saved
    private MasterManager _masterManager;
    private LevelManager _levelManager;
    private PlayerCoinManager _playerCoinManager;
    private SceneManager_Scr _sceneloader;
    private GameObject _playerObj;

    /// <summary>
    /// Stays false until WaitForCurrentData has resolved the references and the save folder; Update
    /// and the load coroutine both wait on it.
    /// </summary>
    private bool SettupCompleted = false;
    /// <summary>
    /// Marked serializable with public fields so JsonUtility writes each field to JSON; its
    /// defaults (level 0, 0 coins, 100 health and stamina) are what a load gets when no file
    /// exists.
    /// </summary>
    [System.Serializable]
    private class PlayerSaveData
    {
        public int level = 0;
        public int numOfCoins = 0;

        public float currentHealth = 100.0f;
        public float maxHealth = 100.0f;

        public float currentStamina = 100.0f;
        public float maxStamina = 100.0f;
    }

    /// <summary>
    /// Created on the first save or replaced on each load, then reused, so every save overwrites
    /// all six fields.
    /// </summary>
    private PlayerSaveData _saveData;

    // Singleton instance
    public static SaveDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Try to find an existing instance
                _instance = FindObjectOfType<SaveDataManager>();

                // If no instance is found, create one dynamically
                if (_instance == null)
                {
                    GameObject obj = new GameObject(typeof(SaveDataManager).Name);
                    _instance = obj.AddComponent<SaveDataManager>();
                    DontDestroyOnLoad(obj);
                }
            }
            return _instance;
        }
    }

    

    private void Awake()
    {
        // Ensure only one instance exists, is persistent, and any duplicates are destroyed. The
        // getter may already have found this instance before its Awake.
        if (_instance == null || _instance == this)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }
    void Start()
    {
        StartCoroutine(WaitForCurrentData());
    }

    private IEnumerator WaitForCurrentData()
    {
        // Polls once per frame, since the three manager references below are all fetched from
        // MasterManager.
        while (MasterManager.Instance == null)
        {
            yield return null;
        }
        _masterManager = MasterManager.Instance;

        _levelManager = (LevelManager)_masterManager.GetManager(ManagerType.LevelManager);
        _playerCoinManager = (PlayerCoinManager)_masterManager.GetManager(ManagerType.CoinManager);
        _sceneloader = (SceneManager_Scr)_masterManager.GetManager(ManagerType.SceneManager);

        // Waits until SceneManager_Scr has found the player, which its own Update keeps searching
        // for by tag.
        while(_sceneloader.GetPlayerObject() == null) { yield return null; }
        _playerObj = _sceneloader.GetPlayerObject();
        if (_playerObj == null)
        {
            Debug.LogError("Player not ref correctly in saveDataManager");
        }

        SAVED_FILE_PATH = Path.Combine(Application.persistentDataPath, "ShroudedDepths_SaveFiles");

        // Ensure the directory exists
        if (!Directory.Exists(SAVED_FILE_PATH))
        {
            Directory.CreateDirectory(SAVED_FILE_PATH);
        }

        SettupCompleted = true;
        Debug.LogWarning("Save System Up And Running" + "\nSave Folder: " + SAVED_FILE_PATH);
        yield return null;
    }

    void Update()
    {
        if (!SettupCompleted) return;
        
        // GetKeyUp fires once, on the frame the key is released.
        if (Input.GetKeyUp(KeyCode.F10))
        {
            Debug.Log("Click");
            SaveGameDataToJson();
        }
    }

    #region Saving
    /// <summary>
    /// Relies on setup having run: it reads through the level, coin and player references and
    /// writes into SAVED_FILE_PATH. The file name is fixed, so each save replaces the previous one.
    /// </summary>
    public void SaveGameDataToJson()
    {
        Debug.LogWarning("Saving Data...");
        if (_saveData == null) { _saveData = new PlayerSaveData(); }
        _saveData.level = _levelManager.GetPlayerLevel();
        _saveData.numOfCoins = _playerCoinManager.GetCurrentCoins();
        // These getters fill the fields through out parameters with max first and current second,
        // while the setters used on load take current first.
        _playerObj.GetComponent<PlayerScr_HealthController>().GetPlayerHealthStats(out _saveData.maxHealth, out _saveData.currentHealth);
        _playerObj.GetComponent<FirstPersonPlayerMovement>().GetPlayerStaminaStats(out _saveData.maxStamina, out _saveData.currentStamina);
        
        Debug.LogWarning("Save Data To Be Stored:\n" + _saveData.ToString());

        // The true argument makes the JSON pretty-printed.
        string json = JsonUtility.ToJson(_saveData, true); // Serialize to JSON
        string filePath = Path.Combine(SAVED_FILE_PATH, "SD_SavedData.json");

        File.WriteAllText(filePath, json); // Write JSON to file
        Debug.Log("Data saved to: " + filePath);
    }
    #endregion

    #region Loading
    /// <summary>
    /// Safe to call before setup finishes in the sense that the coroutine defers the work until
    /// SettupCompleted is true.
    /// </summary>
    public void LoadAndSet_GameData()
    {
        StartCoroutine(WaitForSetup_LoadAndSet_GameData());
    }

    private IEnumerator WaitForSetup_LoadAndSet_GameData()
    {
        while (!SettupCompleted)
        {
            yield return null;
        }

        string filePath = Path.Combine(SAVED_FILE_PATH, "SD_SavedData.json");

        // With no file, the PlayerSaveData defaults are applied, so a first run sets level and
        // coins to 0 and health and stamina to 100.
        if (!File.Exists(filePath))
        {
            Debug.LogWarning("No Previous Save Found");
            _saveData = new PlayerSaveData();
        }
        else
        {
            _saveData = LoadGameDataFromJson(filePath);
        }

        SetUpGameWith_SaveData();
        yield return null;
    }
    private PlayerSaveData LoadGameDataFromJson(string File_Path)
    {

        string json = File.ReadAllText(File_Path); // Read JSON from the file
        PlayerSaveData data = JsonUtility.FromJson<PlayerSaveData>(json); // Deserialize JSON to object

        Debug.Log($"Data found.\nPlayer Data From File:\n{data}"); // Debugging

        return data;
    }

    /// <summary>
    /// Looks the player up by tag rather than using _playerObj; if nothing is tagged Player, level
    /// and coins are still applied but health and stamina are not.
    /// </summary>
    public void SetUpGameWith_SaveData()
    {
        Debug.Log("Setting up loaded data...");
        // Load and update player
        _levelManager.SetPlayersLevel(_saveData.level);
        _playerCoinManager.SetNumOfCoins(_saveData.numOfCoins);
        GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
        if (playerObj != null)
        {
            playerObj.GetComponent<PlayerScr_HealthController>().SetHealth(_saveData.currentHealth, _saveData.maxHealth);
            // maxStamina is truncated to int here, so a stored 120.9 arrives as 120.
            playerObj.GetComponent<FirstPersonPlayerMovement>().SetStamina(_saveData.currentStamina, (int)_saveData.maxStamina);
        }
        else
        {
            Debug.LogError("Save is not correctly loaded as Player not found");
        }
    }
    #endregion

    /// <summary>
    /// Moves the live save into numbered backups. For example, with only OldResetData_1.json
    /// present, a reset deletes it and moves the save to OldResetData_2.json, so after the first
    /// reset the number of backups stays the same.
    /// </summary>
    public void ResetSaveData()
    {
        string saveFile = Path.Combine(SAVED_FILE_PATH, "SD_SavedData.json");

        //specific folder for oldSaves, in-case we make mistake or change our mind
        string oldSaveBackUpFolder = Path.Combine(SAVED_FILE_PATH, "Old Save Data");
        Debug.Log("Save File: " + saveFile + "\nOld Save File Folder: " + oldSaveBackUpFolder);
        if (!Directory.Exists(oldSaveBackUpFolder))
        {
            Directory.CreateDirectory(oldSaveBackUpFolder);
        }

        if (File.Exists(saveFile))
        {
            string[] oldSaves = Directory.GetFiles(oldSaveBackUpFolder, "OldResetData_*");

            // Extract all numeric suffixes and determine the next iteration
            int nextIteration = 1;
            // With OldResetData_2.json and OldResetData_5.json present the suffixes are 2 and 5,
            // so nextIteration is 6; a name whose suffix does not parse counts as 0.
            if (oldSaves.Length > 0)
            {
                nextIteration = oldSaves
                    .Select(file => int.TryParse(Path.GetFileName(file).Replace("OldResetData_", "").Replace(".json", ""), out int num) ? num : 0)
                    .OrderByDescending(num => num)
                    .ToList().First() + 1; // highest iteration num plus on to give the next num
            }

            string oldSaveFile = Path.Combine(oldSaveBackUpFolder, $"OldResetData_{nextIteration}.json");

            // The backup with the lowest number is removed before the move.
            if (oldSaves.Length > 0)
            {
                File.Delete(oldSaves
                    .Select(file => new { FilePath = file, Number = int.Parse(Path.GetFileName(file).Replace("OldResetData_", "").Replace(".json", "")) })
                    .OrderBy(file => file.Number)
                    .First().FilePath);
                Debug.LogWarning("Old Save File Deleted");
            }
            File.Move(saveFile, oldSaveFile);
            Debug.LogWarning("New 'Old' Save File has been moved to\n" + oldSaveBackUpFolder);
        }
        else
        {
            Debug.LogError($"No save file found to reset.\nSave File Folder: {SAVED_FILE_PATH}");
        }
        Debug.Log("Exiting Game...");
        // Runs whether or not a save file was found.
        UI_Manager.Instance.ExitWithoutSaving();
    }
}
