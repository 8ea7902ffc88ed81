/*
 * Tracks the player's level and applies stat bonuses at milestone levels. Start fetches the UI and
 * scene managers, then a coroutine polls every frame until the scene manager reports a player
 * object and caches the player's health and movement components. Increments made before that
 * completes reach CheckLevelIncreases with null component references. Raising the level does not
 * refresh the level display; SetPlayersLevel does, and PlayerCoinManager does after its own
 * increments.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    private static LevelManager _instance;

    private UI_Manager _UI_Manager;
    private SceneManager_Scr _sceneLoader;

    [Header("Player Level")]
    [SerializeField] int _playerLevel;
    [SerializeField] private const int _HEALTH_INCREMENT = 5;
    [SerializeField] private const int _STAMINA_INCREMENT = 5;

    private GameObject _player;
    private PlayerScr_HealthController _playerHealth;
    private FirstPersonPlayerMovement _playerMovement;

    public static LevelManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<LevelManager>();

                if (_instance == null)
                {
                    GameObject newInstance = new GameObject(typeof(LevelManager).Name);
                    _instance = newInstance.AddComponent<LevelManager>();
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

    public int GetPlayerLevel()
    {
        return _playerLevel;
    }

    private void Start()
    {
        _UI_Manager = UI_Manager.Instance;
        _sceneLoader = SceneManager_Scr.Instance;

        StartCoroutine(WaitForPlayerObj());
    }

    private IEnumerator WaitForPlayerObj()
    {
        // Polls once per frame with no attempt limit, so the coroutine waits as long as the scene
        // has no player.
        while (_sceneLoader.GetPlayerObject() == null)
        {
            yield return null;
        }

        _player = _sceneLoader.GetPlayerObject();
        _playerHealth = _player.GetComponent<PlayerScr_HealthController>();
        // The movement component comes from the scene manager's own reference rather than from the
        // player object found above.
        _playerMovement = _sceneLoader.GetPlayerRef();

        Debug.Log("Player setup completed.");
    }
    public void IncrimentPlayerLevel()
    {
        _playerLevel++;
        CheckLevelIncreases();
    }
    /// <summary>
    /// Goes up one level at a time, so a multi-level jump, such as going from 4 to 11, gives the
    /// bonus of every milestone it passes.
    /// </summary>
    public void IncrimentPlayerLevel(int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            IncrimentPlayerLevel();
        }
    }
    /// <summary>
    /// Checks the level as it stands after one step. Level 10 gives both the health and the
    /// stamina bonus. The null checks only log, so a missing _playerHealth or _playerMovement
    /// still throws below.
    /// </summary>
    private void CheckLevelIncreases()
    {
        if(_player == null)
        {
            Debug.LogError("Player Obj reference missing", gameObject);
        }
        if (_playerMovement == null)
        {
            Debug.LogError("Player movement script reference missing",gameObject);
        }
        
        // Milestones are tested by modulo on the new level: 15 gives only the health bonus, 20
        // gives both, and 12 gives neither.
        if(_playerLevel % 5 == 0)
        {
            _playerHealth.ChangeHealth(_HEALTH_INCREMENT, false, true);
            _UI_Manager.NotifyPlayer($"Health has increased by {_HEALTH_INCREMENT}!");
        }
        if(_playerLevel % 10 == 0)
        {
            _playerMovement.ChangeMaxStamina(_STAMINA_INCREMENT, false);
            _UI_Manager.NotifyPlayer($"Stamina has increased by {_STAMINA_INCREMENT}!");
        }
    }

    public void SetPlayersLevel(int Level)
    {
        // Direct assignment skips CheckLevelIncreases, so jumping from 3 to 12 here grants no
        // bonuses, unlike IncrimentPlayerLevel(9).
        _playerLevel = Level;
        _UI_Manager.UpdatePlayerLevel(_playerLevel);
    }
}
