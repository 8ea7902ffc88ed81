/*
 * Loads and unloads the game's scenes by a SceneName enum, mapping each value to a scene name set
 * in the inspector, and shows two loading screens while scenes load. It also holds a reference to
 * the object tagged Player, searched for in Start and again every frame while it is null, which
 * other managers read through GetPlayerObject. StartGame and ReturnPlayerToOverworld run
 * coroutines that load the overworld additively, make it the active scene and move the player to
 * the object tagged PlayerSpawn. The loading-screen setters flip UI_Manager's _gameRunning flag so
 * play is halted while a screen is up.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneManager_Scr : MonoBehaviour
{
    private static SceneManager_Scr _instance;
    /// <summary>
    /// Filled at the end of Start once UI_Manager.Instance exists, or on demand by
    /// SetOverworldLoadingScreen; SetDungeonLoadingScreen skips the _gameRunning update while this
    /// is null.
    /// </summary>
    private UI_Manager _UI_Manager;

    #region SceneNames
    /// <summary>
    /// Every SceneName lookup in this class reads these fields, so they must match scene names in
    /// the build for the name-based load calls to find them.
    /// </summary>
    [Header("Scene names:")]
    [SerializeField] private string _ManagerMasterScene = "Const Managers";
    [SerializeField] private string _DungeonGenV2Scene = "DungeonGenV2";
    [SerializeField] private string _TheOverworld = "Overworld";
    [SerializeField] private string _PlayerScene = "Player Mechanics";
    [SerializeField] private string _MainMenuUI_Scene = "MainMenu_UI_Scene";
    #endregion

    #region DungeonLoading
    [Header("Loading screen")]
    [SerializeField] private GameObject _dungeonLoadingScreen;
    [SerializeField] private TextMeshProUGUI _loadingScreenPhase;

    [SerializeField] private GameObject _overworldLoadingScreen;
    [SerializeField] private TextMeshProUGUI _overworldLoadingScreenPhase;

    /// <summary>
    /// Written by ReturnSceneName as a side effect; SceneManagerLoad and CoroutineLoadScene read it
    /// right after that call, so it holds the most recent lookup, or null after an invalid one.
    /// </summary>
    [SerializeField] private string _currentSceneName = null;
    #endregion

    #region PlayerReferences
    [Header("Player Object Reference")]
    [SerializeField] private GameObject _playerObj;
    [SerializeField] private Transform _overworldPlayerSpawn;
    #endregion
    /// <summary>
    /// Mirror whether each loading screen is on; set only by the two loading-screen setters.
    /// </summary>
    private bool DungeonLoadingScreenActive = false;
    private bool OverworldLoadingScreenActive = false;
    // Singleton instance
    public static SceneManager_Scr Instance
    {
        get
        {
            if (_instance == null)
            {
                // Try to find an existing instance
                _instance = FindObjectOfType<SceneManager_Scr>();

                // If no instance is found, create one dynamically
                if (_instance == null)
                {
                    GameObject obj = new GameObject(typeof(SceneManager_Scr).Name);
                    _instance = obj.AddComponent<SceneManager_Scr>();
                    DontDestroyOnLoad(obj);
                }
            }
            return _instance;
        }
    }

    private void Awake()
    {
        // Ensure only one instance exists, is persistent, and any duplicates are destroyed
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }

    #region PlayerPosition
    /// <summary>
    /// Returns Vector3.zero and logs while the player is not found, so a zero result can mean
    /// either a missing player or one standing at the origin.
    /// </summary>
    public Vector3 GetPlayerPosition()
    {
        if (_playerObj != null)
        {
            return _playerObj.transform.position;
        }
        else
        {
            Debug.LogError($"Player is nul in sceneLoader/n_playerObj = {_playerObj}");
            return Vector3.zero;
        }
    }

    public GameObject GetPlayerObject()
    {
        return _playerObj;
    }
    #endregion

    #region FP_MovementRefs
    /// <summary>
    /// Reads the component from the cached player object, so it reflects whatever Start or Update
    /// last found by tag.
    /// </summary>
    public FirstPersonPlayerMovement GetPlayerRef()
    {
        return _playerObj.GetComponent<FirstPersonPlayerMovement>();
    }

    #endregion

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so this can wait across frames for
    /// UI_Manager. The phase text is looked up as a child named LoadingPhase_Info, and whichever
    /// dungeon loading screen is found is hidden at startup.
    /// </summary>
    IEnumerator Start()
    {
        if (_loadingScreenPhase == null)
        {
            _loadingScreenPhase = gameObject.transform.Find("LoadingPhase_Info").GetComponent<TextMeshProUGUI>();
        }
        if (_dungeonLoadingScreen == null)
        {
            Debug.LogError("Loading screen is not assigned! Assigning...");
            //Loading Screen
            _dungeonLoadingScreen = GameObject.FindGameObjectWithTag("LoadingScreen");
            if (_dungeonLoadingScreen == null)
            {
                Debug.LogError("Couldnot locate LoadingScreen Tag");
            }
            else
            {
                SetDungeonLoadingScreen(false);
            }
        }

        else
        {
            SetDungeonLoadingScreen(false);
        }

        // Player
        _playerObj = GameObject.FindGameObjectWithTag("Player");
        while(UI_Manager.Instance == null)
        {
            yield return null;
        }
        _UI_Manager = UI_Manager.Instance;
    }
    
    /// <summary>
    /// Besides returning the name it stores it in _currentSceneName; with default inspector values,
    /// TheOverworld returns and stores Overworld, and an unhandled value logs and stores null.
    /// </summary>
    public string ReturnSceneName(SceneName name)
    {
        //get current scene name
        switch (name)
        {
            // master manager not loaded at start so no reference yet at start. Use necessary onlt
            case SceneName.ManagerMaster:
                _currentSceneName = _ManagerMasterScene;
                break;
            case SceneName.DungeonGenV2:
                _currentSceneName = _DungeonGenV2Scene;
                break;
            case SceneName.TheOverworld:
                _currentSceneName = _TheOverworld;
                break;
            case SceneName.PlayerScene:
                _currentSceneName = _PlayerScene;
                break;
            case SceneName.MainMenu_UI:
                _currentSceneName = _MainMenuUI_Scene;
                break;

            default:
                Debug.LogError("Invalid SceneName Given TO Scene Manager");
                _currentSceneName = null;
                break;
        }
        return _currentSceneName;
    }

    //Update as and when needed
    public void SceneManagerLoad(SceneName SceneName, LoadState State, LoadSceneMode loadMode)
    {
        // The name is read back from _currentSceneName rather than from the return value, and a
        // null name skips the switch. The async operations are not kept, so callers cannot wait on
        // them.
        ReturnSceneName(SceneName);
        if (_currentSceneName != null)
        {
            switch (State)
            {
                case LoadState.LOAD:
                    SceneManager.LoadSceneAsync(_currentSceneName, loadMode);
                    break;
                case LoadState.UNLOAD:
                    SceneManager.UnloadSceneAsync(_currentSceneName);
                    break;
                default:
                    Debug.LogError($"Incorrect load state passed into LOAD/UNLOAD switch\nState:{State}\nName:{_currentSceneName}\nReturning FALSE");
                    break;
            }
        }
    }
    /// <summary>
    /// Same lookup and switch as SceneManagerLoad, but it keeps the AsyncOperation and ends only
    /// when it is done, so a caller yielding on this coroutine resumes after the scene has loaded
    /// or unloaded.
    /// </summary>
    private IEnumerator CoroutineLoadScene(SceneName SceneName, LoadState State, LoadSceneMode loadMode)
    {
        ReturnSceneName(SceneName);
        if (string.IsNullOrEmpty(_currentSceneName))
        {
            Debug.LogError("Scene name is null or empty. Aborting scene operation.");
            yield break; // Exit if scene name is invalid
        }

        AsyncOperation OperationToWaitFor = null;
        if (_currentSceneName != null)
        {
            switch (State)
            {
                case LoadState.LOAD:
                    OperationToWaitFor = SceneManager.LoadSceneAsync(_currentSceneName, loadMode);
                    break;
                case LoadState.UNLOAD:
                    OperationToWaitFor = SceneManager.UnloadSceneAsync(_currentSceneName);
                    break;
                default:
                    Debug.LogError($"Incorrect load state passed into LOAD/UNLOAD switch\nState:{State}\nName:{_currentSceneName}\nReturning FALSE");
                    break;
            }
        }
        // Wait until the scene is loaded
        if (OperationToWaitFor != null)
        {
            // WaitUntil re-checks the condition each frame.
            yield return new WaitUntil(() => OperationToWaitFor.isDone);
        }

        yield return null;
    }
    /// <summary>
    /// Only unloads; any other state logs a warning and does nothing.
    /// </summary>
    public void ManagerMasterScene(LoadState State)
    {
        if (State == LoadState.UNLOAD)
        {
            SceneManager.UnloadSceneAsync(_ManagerMasterScene);
        }
        else
            Debug.LogWarning($"If no LoadSceneMode is passed, UNLOAD is assumed.\nState:{State}");
    }

    /// <summary>
    /// A value with no case falls to the default and passes a null name to the coroutine.
    /// </summary>
    public void WaitWhileLoad(SceneName SceneName, LoadSceneMode loadMode)
    {
        string name;
        switch (SceneName)
        {
            case SceneName.ManagerMaster:
                name = _ManagerMasterScene;
                break;
            case SceneName.DungeonGenV2:
                name = _DungeonGenV2Scene;
                break;
            case SceneName.TheOverworld:
                name = _TheOverworld;
                break;
            case SceneName.PlayerScene:
                name = _PlayerScene;
                break;
            case SceneName.MainMenu_UI:
                name = _MainMenuUI_Scene;
                break;

            default:
                Debug.LogError("Invalid SceneName Given TO Scene Manager");
                name = null;
                break;
        }
        StartCoroutine(_WaitWhileLoad(name, loadMode));
    }
    /// <summary>
    /// The load starts before the screen is shown, so it runs during the delay: a 1 second load
    /// keeps the screen up about 3 seconds, a 5 second load about 5. WaitForSecondsRealtime ignores
    /// Time.timeScale. If the screen is already on, the delay is skipped, and it is hidden at the
    /// end either way.
    /// </summary>
    private IEnumerator _WaitWhileLoad(string _SceneName, LoadSceneMode loadMode)
    {
        AsyncOperation asyncOp = SceneManager.LoadSceneAsync(_SceneName, loadMode);
        //is not yet active
        if(!_dungeonLoadingScreen.activeSelf)
        {
            //turn on
            SetDungeonLoadingScreen(true);
            //wait 3 seconds
            yield return new WaitForSecondsRealtime(3.0f);
        }
        //wait until loaded
        while (!asyncOp.isDone)
        {
            // Wait until the scene is fully loaded
            yield return null; // Wait until the scene load operation is done
        }
        Debug.Log($"Scene: {_SceneName} has been LOADED");
        //turn off
        SetDungeonLoadingScreen(false);
    }

    /// <summary>
    /// Both enums go through SceneNameToString, so an invalid value becomes null and is passed on
    /// as is.
    /// </summary>
    public void WaitWhileLoadThenUnload(SceneName loadSceneName, SceneName unloadSceneName, LoadSceneMode loadMode)
    {
        string loadName = SceneNameToString(loadSceneName);
        string unloadName = SceneNameToString(unloadSceneName);

        StartCoroutine(_WaitWhileLoadThenUnload(loadName, unloadName, loadMode));
    }
    /// <summary>
    /// The unload is requested first but not awaited; only the load is waited on. The dungeon
    /// loading screen is shown for every target except the overworld, and nothing in this coroutine
    /// hides it again.
    /// </summary>
    private IEnumerator _WaitWhileLoadThenUnload(string _SceneName, string _unloadSceneName, LoadSceneMode loadMode)
    {
        SceneManager.UnloadSceneAsync(_unloadSceneName);
        AsyncOperation asyncOp = SceneManager.LoadSceneAsync(_SceneName, loadMode);
        // With activation allowed the scene activates once loaded, which isDone needs in order to
        // become true.
        asyncOp.allowSceneActivation = true;
        if (SceneNameToString(SceneName.TheOverworld) != _SceneName)
        {
            SetDungeonLoadingScreen(true);
        }

        // Wait until the scene is fully loaded
        yield return new WaitUntil(() => asyncOp.isDone); // Wait until the scene load operation is done
        Debug.Log($"Scene: {_SceneName} has been LOADED");

    }

    public void StartGame()
    {
        StartCoroutine(_StartPlayerInOverworld());
    }
    /// <summary>
    /// Order matters: the overworld screen goes on first because the phase-text setter does nothing
    /// unless it is active, and the load is awaited before SetActiveScene, which needs a loaded
    /// scene, and before the PlayerSpawn search, which only finds objects in loaded scenes.
    /// </summary>
    IEnumerator _StartPlayerInOverworld()
    {
        Debug.Log("Starting Player in overworld...");
        SetOverworldLoadingScreen(true);

        ChangeOverworldLoadingScreen_CurrentPhaseInfo("Loading Overworld");
        //load overworld scene
        yield return StartCoroutine(CoroutineLoadScene(SceneName.TheOverworld, LoadState.LOAD, LoadSceneMode.Additive));
        ChangeOverworldLoadingScreen_CurrentPhaseInfo("Setting active scene");
        // Set the "Overworld" scene as the active scene
        SceneManager.SetActiveScene(SceneNameToScene(SceneName.TheOverworld));

        //find spawn and player
        ChangeOverworldLoadingScreen_CurrentPhaseInfo("Getting player spawn");
        GameObject spawnPos = GameObject.FindGameObjectWithTag("PlayerSpawn");
        if (spawnPos == null)
        {
            Debug.LogError("Player Spawn Object Not Found");
        }
        if (_playerObj == null)
        {
            Debug.LogError("Player not yet found by SceneManager.\nAttempting to find player obj...", this.gameObject);
            GetPlayerObj();

            if (_playerObj == null)
            {
                Debug.LogError("Player Object Not Found");
            }
        }
        //spawn
        ChangeOverworldLoadingScreen_CurrentPhaseInfo("Spawning player");
        // move player
        _playerObj.transform.position = spawnPos.transform.position;

        // The yaw is fixed at 180 degrees whatever the spawn's own facing.
        _playerObj.transform.rotation = Quaternion.Euler(spawnPos.transform.rotation.x, 180, spawnPos.transform.rotation.z);
        Debug.Log("Player Spawned");
        // control player
        yield return null;
        SetOverworldLoadingScreen(false);
    }
    public void ReturnPlayerToOverworld()
    {
        ChangeOverworldLoadingScreen_CurrentPhaseInfo("Unloading dungeon");
        StartCoroutine(_ReturnPlayerToOverworld());   
    }
    /// <summary>
    /// Shares its later steps with _StartPlayerInOverworld, but first swaps scenes with
    /// _WaitWhileLoadThenUnload, which unloads the dungeon and loads the overworld additively;
    /// since the target is the overworld, that coroutine leaves the dungeon loading screen alone.
    /// </summary>
    IEnumerator _ReturnPlayerToOverworld()
    {
        Debug.Log("Returning Player to overworld...");
        SetOverworldLoadingScreen(true);
        string overworldName = SceneNameToString(SceneName.TheOverworld);
        string dungeonName = SceneNameToString(SceneName.DungeonGenV2);
        //load overworld scene
        ChangeOverworldLoadingScreen_CurrentPhaseInfo("Loading Overworld");
        // Yielding on the nested coroutine resumes here only once the overworld load reports done.
        yield return StartCoroutine(_WaitWhileLoadThenUnload(overworldName, dungeonName, LoadSceneMode.Additive));
        ChangeOverworldLoadingScreen_CurrentPhaseInfo("Setting active scene");
        // Set the "Overworld" scene as the active scene
        SceneManager.SetActiveScene(SceneNameToScene(SceneName.TheOverworld));
       
        //find spawn and player
        ChangeOverworldLoadingScreen_CurrentPhaseInfo("Getting player spawn");
        GameObject spawnPos = GameObject.FindGameObjectWithTag("PlayerSpawn");
        if (spawnPos == null)
        {
            Debug.LogError("Player Spawn Object Not Found");
        }
        if (_playerObj == null)
        {
            Debug.LogError("Player not yet found by SceneManager.\nAttempting to find player obj...", this.gameObject);
            GetPlayerObj();

            if (_playerObj == null)
            {
                Debug.LogError("Player Object Not Found");
            }
        }
        //spawn
        ChangeOverworldLoadingScreen_CurrentPhaseInfo("Spawning player");
        // move player
        _playerObj.transform.position = spawnPos.transform.position;

        _playerObj.transform.rotation = Quaternion.Euler(spawnPos.transform.rotation.x, 180, spawnPos.transform.rotation.z);
        // control player
        yield return null;
        SetOverworldLoadingScreen(false);
    }
    // method so can be switched to private later
    public string SceneNameToString(SceneName SceneName)
    {
        // A pure lookup with no side effects, unlike ReturnSceneName; an unhandled value logs and
        // returns null.
        switch (SceneName)
        {
            case SceneName.ManagerMaster:
                return _ManagerMasterScene;
            case SceneName.DungeonGenV2:
                return _DungeonGenV2Scene;
            case SceneName.TheOverworld:
                return _TheOverworld;
            case SceneName.PlayerScene:
                return _PlayerScene;
            case SceneName.MainMenu_UI:
                return _MainMenuUI_Scene;

            default:
                Debug.LogError("Invalid SceneName Given To Scene Manager");
                return null;
        }
    }

    /// <summary>
    /// GetSceneByName only finds scenes that are currently loaded; for others, and for the default
    /// branch, the returned Scene is not valid.
    /// </summary>
    public Scene SceneNameToScene(SceneName SceneName)
    {
        switch (SceneName)
        {
            case SceneName.ManagerMaster:
                return SceneManager.GetSceneByName(_ManagerMasterScene);
            case SceneName.DungeonGenV2:
                return SceneManager.GetSceneByName(_DungeonGenV2Scene);
            case SceneName.TheOverworld:
                return SceneManager.GetSceneByName(_TheOverworld);
            case SceneName.PlayerScene:
                return SceneManager.GetSceneByName(_PlayerScene);
            case SceneName.MainMenu_UI:
                return SceneManager.GetSceneByName(_MainMenuUI_Scene);

            default:
                Debug.LogError("Invalid SceneName Given To Scene Manager");
                return default;
        }
    }

    // Optional: Check if a scene is loaded
    public bool IsSceneLoaded(string _SceneName)
    {
        // The comparison ignores case, so overworld matches Overworld, and a scene counts only
        // once isLoaded is true, not while still loading.
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene scene = SceneManager.GetSceneAt(i);
            if (scene.name.Equals(_SceneName, System.StringComparison.OrdinalIgnoreCase) && scene.isLoaded)
            {
                return true;
            }
        }
        return false;
    }




    /// <summary>
    /// Polls by tag every frame while the reference is missing, which also picks up a new player if
    /// the old object is destroyed.
    /// </summary>
    private void Update()
    {
        if (_playerObj == null)
        {
            GetPlayerObj();
        }
    }

    private void GetPlayerObj()
    {
        _playerObj = GameObject.FindGameObjectWithTag("Player");
    }

    #region LoadingScreenMethods
    /// <summary>
    /// The tag lookup runs only while the field is null. Turning the screen on sets _gameRunning to
    /// false and turning it off sets it to true, both skipped while _UI_Manager is unset; the phase
    /// text reference is also fetched on the way in.
    /// </summary>
    public void SetDungeonLoadingScreen(bool isOn)
    {
        if (_dungeonLoadingScreen == null)
        {
            //Loading Screen
            _dungeonLoadingScreen = GameObject.FindGameObjectWithTag("LoadingScreen");
            if (_dungeonLoadingScreen == null)
            {
                Debug.LogError("Could not locate Loading Screen with Tag \"LoadingScreen\"");
            }
        }

        if (isOn)
        {
            _dungeonLoadingScreen.SetActive(true);
            if(_UI_Manager != null)
            {
                _UI_Manager._gameRunning = false;
            }
            
            if(_loadingScreenPhase == null)
            {
                _loadingScreenPhase = gameObject.transform.Find("LoadingPhase_Info").GetComponent<TextMeshProUGUI>();
            }
            DungeonLoadingScreenActive = true;
        }
        else
        {
            _dungeonLoadingScreen.SetActive(false);
            if (_UI_Manager != null)
            {
                _UI_Manager._gameRunning = true;
            }
            DungeonLoadingScreenActive = false;  
        }
    }
    public void ChangeDungeonLoadingScreen_CurrentPhaseInfo(string currentPhaseText)
    {
        // Writes only when the screen is active in the hierarchy and the text is enabled, so it
        // must follow SetDungeonLoadingScreen(true); Loading Overworld becomes Current Phase:
        // Loading Overworld.
        if (_dungeonLoadingScreen == null || _dungeonLoadingScreen.activeInHierarchy == false)
        {
            Debug.LogError("Loading Screen Not Found"); return;
        }

        if (_loadingScreenPhase == null || _loadingScreenPhase.isActiveAndEnabled == false)
        {
            Debug.LogError("Loading Screen Phase Text Not Found"); return;
        }
        _loadingScreenPhase.text = "Current Phase: " + currentPhaseText;
    }
    /// <summary>
    /// Resolves UI_Manager on demand, since this can run before Start has finished waiting for it.
    /// Unlike the dungeon setter, it has no lookup for the phase text, which comes only from the
    /// inspector.
    /// </summary>
    public void SetOverworldLoadingScreen(bool isOn)
    {
        if(_UI_Manager == null)
        {
            _UI_Manager = UI_Manager.Instance;
        }

        if (_overworldLoadingScreen == null)
        {
            //Loading Screen
            _overworldLoadingScreen = GameObject.FindGameObjectWithTag("OverworldLoadingScreen");
            if (_overworldLoadingScreen == null)
            {
                Debug.LogError("Could not locate Loading Screen with Tag \"OverworldLoadingScreen\"");
            }
        }
        
        if (isOn)
        {
            _overworldLoadingScreen.SetActive(true);
            _UI_Manager._gameRunning = false;
            OverworldLoadingScreenActive = true;
        }
        else
        {
            _overworldLoadingScreen.SetActive(false);
            _UI_Manager._gameRunning = true;
            OverworldLoadingScreenActive = false;
        }
    }
    public void ChangeOverworldLoadingScreen_CurrentPhaseInfo(string currentPhaseText)
    {
        // Same rules as the dungeon version, which is why the coroutines call
        // SetOverworldLoadingScreen(true) before their first phase update.
        if (_overworldLoadingScreen == null || _overworldLoadingScreen.activeInHierarchy == false)
        {
            Debug.LogError("Loading Screen Not Found"); return;
        }

        if (_overworldLoadingScreenPhase == null || _overworldLoadingScreenPhase.isActiveAndEnabled == false)
        {
            Debug.LogError("Loading Screen Phase Text Not Found"); return;
        }
        _overworldLoadingScreenPhase.text = "Current Phase: " + currentPhaseText;
    }
    #endregion

    /// <summary>
    /// Application.Quit has no effect when running in the editor.
    /// </summary>
    public void CloseApplication()
    {
        Application.Quit();
    }
}
