/*
 * Tracks the player's coin total and turns coins into levels. Every change to the total raises the
 * static OnCoinCountChanged event with the new count, and Start raises it once to publish the
 * starting value. LevelPlayerWithCoins charges the current target, raises the level through
 * LevelManager, refreshes the UI and computes the next target from the new level. A cheat key adds
 * coins while EditorManager reports cheats enabled.
 */
using UnityEngine;

public class PlayerCoinManager : MonoBehaviour
{
    private static PlayerCoinManager _instance;

    // Manager Components
    private EditorManager _debug_Settings;
    private UI_Manager _UIManager;
    private LevelManager _LevelManager;

    [Header("Coin UI")]
    [SerializeField] private Canvas _player_UI_Canvas;
    [SerializeField] private GameObject _coin_UI;

    [Space]
    [Header("Player Coins")]
    [SerializeField] private int _playerCurrentCoins;


    [Header("Player level")]
    [SerializeField] private int _base_coins_for_level = 8;
    [SerializeField] private int _coinsForNextLevel = 10;
    /// <summary>
    /// The event is static, so subscribed handlers are not tied to any instance and stay attached
    /// until they are removed.
    /// </summary>
    public static event CoinCountChanged OnCoinCountChanged;

    public delegate void CoinCountChanged(int newCoinCount);


    public static PlayerCoinManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PlayerCoinManager>();

                if (_instance == null)
                {
                    GameObject newInstance = new GameObject(typeof(PlayerCoinManager).Name);
                    _instance = newInstance.AddComponent<PlayerCoinManager>();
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
    public void EnableCoinUI()
    {
        // isActiveAndEnabled is also false when the canvas object is inactive; enabling the
        // component then does not make it render until the object is activated.
        if (_player_UI_Canvas.isActiveAndEnabled == false)
        {
            Debug.Log("Enabling UI");
            _player_UI_Canvas.enabled = true; 
        }

        if (_coin_UI.activeInHierarchy == false)
        {
            _coin_UI.SetActive(true);
        }
    }
    private void Start()
    {
        _debug_Settings = EditorManager.Instance;
        _UIManager = UI_Manager.Instance;
        _LevelManager = LevelManager.Instance;

        OnCoinCountChanged?.Invoke(_playerCurrentCoins);
        _UIManager.UpdatePlayerLevel(_LevelManager.GetPlayerLevel());
    }

    private void Update()
    {
        if(_debug_Settings.Cheats_Enabled == false)
        {
            return;
        }
        if(Input.GetKeyDown(KeyCode.Mouse4))
        {
            AddCoins(10000);
        }
    }
    public void AddCoins(int coinsAmount)
    {
        _playerCurrentCoins += coinsAmount;
        OnCoinCountChanged?.Invoke(_playerCurrentCoins);
    }

    public int GetCurrentCoins()
    {
        return _playerCurrentCoins;
    }
    public int GetCoinsForNextlevel()
    {
        return _coinsForNextLevel;
    }
    public bool LevelPlayerWithCoins()
    {
        // When the player is short, the message shows the gap: a target of 10 with 7 coins reports
        // 3.
        if(!(_playerCurrentCoins >= _coinsForNextLevel))
        {
            _UIManager.NotifyPlayer($"You cant level up yet!\nCoins untill next level: " + $"{GetCoinsForNextlevel() - GetCurrentCoins()}");
            return false;
        }

        // The level rises before the target is recomputed, so GetNewCoinTargetNumber works from
        // the new level while the deduction uses the old target.
        _LevelManager.IncrimentPlayerLevel();
        _UIManager.UpdatePlayerLevel(_LevelManager.GetPlayerLevel());
        _playerCurrentCoins -= _coinsForNextLevel;
        OnCoinCountChanged?.Invoke(_playerCurrentCoins);
        _coinsForNextLevel = GetNewCoinTargetNumber();
        _UIManager.NotifyPlayer("Player Has Leveled Up!");

        // FindGameObjectWithTag returns null when no object has the tag, and then no sound plays.
        AudioSource levelUp_AudioSource = GameObject.FindGameObjectWithTag("PlayerSFXSource")?.GetComponent<AudioSource>();
        if (levelUp_AudioSource != null)
            AudioManager.Instance.Play_PlayerSound(levelUp_AudioSource, SoundEffect.LevelUp);

        return true;
    }
    private int GetNewCoinTargetNumber()
    {
        float levelFactor = 0;
        float additionalConst = 0;
        int currentPlayerLevel = _LevelManager.GetPlayerLevel();
        // Three bands: levels up to 4, 5 to 10, and 11 upward, each with its own factor and
        // constant.
        if (currentPlayerLevel <= 4)
        {
            levelFactor = 0.2429f;
            additionalConst = 0;
        } else if(currentPlayerLevel <= 10)
        {
            levelFactor = 0.11f;
            additionalConst = 16.96f;
        }
        else
        {
            levelFactor = 0.05f;
            additionalConst = 64.96f;
        }

        // With the default base of 8: level 4 gives 8 * 16 * 0.2429 = 31.09, rounded up to 32;
        // level 5 gives 8 * 25 * 0.11 + 16.96 = 38.96, so 39; level 11 gives 8 * 121 * 0.05 +
        // 64.96 = 113.36, so 114.
        return Mathf.CeilToInt(_base_coins_for_level * Mathf.Pow(currentPlayerLevel,2f) * levelFactor + additionalConst);
    }

    public void SetNumOfCoins(int Coins)
    {
        // Overwrites the total without touching the level or the target, and still notifies
        // listeners.
        _playerCurrentCoins = Coins;
        OnCoinCountChanged?.Invoke(_playerCurrentCoins);
    }

}
