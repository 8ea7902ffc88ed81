/*
 * Exposes inspector debug switches as read-only properties for other systems to query. While
 * developer tools are enabled, keypad keys change the global time scale. Cheats_Enabled is not
 * serialized: Update derives it from the developer-tools flag every frame, so it reads false until
 * the first Update runs.
 */
using UnityEngine;

public class EditorManager : MonoBehaviour
{
    private static EditorManager _instance;

    [Header("General Debug/Editor Settings")]
    [SerializeField] private bool _developerTools_Enabled;
    private bool _cheats_Enabled;

    /// <summary>
    /// Value given to Time.timeScale by Keypad2; at 0.1 the game runs ten times slower, including
    /// coroutines driven by Time.deltaTime.
    /// </summary>
    [SerializeField] private float slowMotionScale = 0.1f;

    [Space]
    [Header("Entity Debug Settings")]
    [SerializeField] private bool _entity_Anim_DebugOn;

    [Space]
    [Header("Dungeon Generation Debug Settings")]
    [SerializeField] private bool _maze_CellGen_DebugOn;

    [SerializeField] private bool _bannerGen_DebugOn;

    [SerializeField] private bool _maze_Generation_Flags_DebugOn;

    [SerializeField] private bool _roomItem_Pos_DebugOn;

    [SerializeField] private bool _roomItem_SpawnChance_DebugOn;

    /// <summary>
    /// Only stored and exposed through TimeAsLocalTime; nothing in this class reads it.
    /// </summary>
    [SerializeField] private bool _timeAsLocalTime;
    public static EditorManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<EditorManager>();

                if (_instance == null)
                {
                    GameObject newInstance = new GameObject(typeof(EditorManager).Name);
                    _instance = newInstance.AddComponent<EditorManager>();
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
    public bool Cheats_Enabled => _cheats_Enabled;
    public bool Entity_Anim_DebugOn => _entity_Anim_DebugOn;
    public bool Maze_CellGen_DebugOn => _maze_CellGen_DebugOn;
    public bool BannerGen_DebugOn => _bannerGen_DebugOn;
    public bool Maze_Generation_Flags_DebugOn => _maze_Generation_Flags_DebugOn;
    public bool Room_Pos_DebugOn => _roomItem_Pos_DebugOn;
    public bool Room_Item_SpawnChance_DebugOn => _roomItem_SpawnChance_DebugOn;
    public bool TimeAsLocalTime => _timeAsLocalTime;
    private void Update()
    {
        // Keyboard inputs
        if (!_developerTools_Enabled)
        {
            // Returning here also skips the keypad checks, so switching the tools off leaves
            // Time.timeScale at whatever value it last had.
            _cheats_Enabled = false;
            return;
        }
        if (!_cheats_Enabled)
        {
            _cheats_Enabled = true;
        }

        if (Input.GetKeyDown(KeyCode.Keypad2))
        {
            Time.timeScale = slowMotionScale;
        }
        // Both keys can be pressed in the same frame; this check runs later and wins, leaving the
        // scale at 1.
        if (Input.GetKeyDown(KeyCode.Keypad8))
        {
            Time.timeScale = 1f;
        }
    }
}
