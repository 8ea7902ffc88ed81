/*
 * Holds references to five singleton managers and hands them out by ManagerType. The references
 * come from the inspector. After Start, a coroutine waits up to 300 frames for all five to be
 * present and logs a warning naming each one still missing. It then fills any gap from that
 * manager's Instance property. Until that coroutine ends, GetManager can return null for an
 * unassigned manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MasterManager : MonoBehaviour
{
    private static MasterManager _instance;

    //                                                      MANAGERS
    [SerializeField] private PlayerCoinManager _coinManager;
    [SerializeField] private UI_Manager _uiManager;
    [SerializeField] private SceneManager_Scr _sceneManager;
    [SerializeField] private EditorManager _editorManager;
    [SerializeField] private LevelManager _playerLevelManager;

    public static MasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<MasterManager>();

                if (_instance == null)
                {
                    GameObject newInstance = new GameObject(typeof(MasterManager).Name);
                    _instance = newInstance.AddComponent<MasterManager>();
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
        StartCoroutine(FindManagers());
    }

    private IEnumerator FindManagers()
    {
        int attempts = 0;
        int maxAttempts = 300;

        // Nothing inside the loop assigns a field, so it only passes frames; 300 frames is about
        // five seconds at 60 frames per second.
        while ((_coinManager == null || _uiManager == null || _sceneManager == null || _editorManager == null || _playerLevelManager == null) && attempts < maxAttempts)
        {
            attempts++;
            yield return null;
        }

        if (_coinManager == null || _uiManager == null || _sceneManager == null || _editorManager == null || _playerLevelManager == null)
        {
            System.Text.StringBuilder errorMessage = new System.Text.StringBuilder();
            // Append adds no line break, so the first missing name is joined directly to
            // "Unassigned:" and each name ends with a line break.
            errorMessage.Append("Not all managers were found after maximum attempts.\nManagers Unassigned:");

            if (_coinManager == null)
            {
                errorMessage.AppendLine("Coin Manager Not Found");
            }
            if (_uiManager == null)
            {
                errorMessage.AppendLine("UI Manager Not Found");
            }
            if (_sceneManager == null)
            {
                errorMessage.AppendLine("Scene Manager Not Found");
            }
            if (_playerLevelManager == null)
            {
                errorMessage.AppendLine("Player Level Manager Not Found");
            }
            if (_editorManager == null)
            {
                errorMessage.AppendLine("Editor Manager Not Found");
            }
            Debug.LogWarning(errorMessage.ToString());
        }

        // Any reference still unassigned falls back to that manager's singleton. The ??
        // operator skips Unity's overloaded null check, so a destroyed manager would not be
        // replaced here.
        _coinManager = _coinManager ?? PlayerCoinManager.Instance;
        _uiManager = _uiManager ?? UI_Manager.Instance;
        _sceneManager = _sceneManager ?? SceneManager_Scr.Instance;
        _editorManager = _editorManager ?? EditorManager.Instance;
        _playerLevelManager = _playerLevelManager ?? LevelManager.Instance;
    }
    /// <summary>
    /// Returns the base MonoBehaviour, so callers cast to the concrete manager type they asked for.
    /// </summary>
    public MonoBehaviour GetManager(ManagerType type)
    {
        switch (type)
        {
            case ManagerType.CoinManager:
                return _coinManager;
            case ManagerType.UIManager: 
                return _uiManager;   
            case ManagerType.SceneManager: 
                return _sceneManager;
            case ManagerType.EditorManager:
                return _editorManager;
            case ManagerType.LevelManager:
                return _playerLevelManager;
            default:
                // Reached only for ManagerType values without a case here.
                Debug.LogError("Manager type not listed in ManagerScript_Manager");
                return null;
        }
    }
    /// <summary>
    /// Scales by 100, rounds to the nearest whole number and scales back: 1.006 becomes 100.6, then
    /// 101, then 1.01. Mathf.Round sends exact halves to the even neighbour, and the float result
    /// can carry small binary error.
    /// </summary>
    public float RoundTo2DP(float num)
    {
        return Mathf.Round(num * 100f) / 100f;
    }
}
