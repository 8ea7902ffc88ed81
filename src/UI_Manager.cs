using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene-persistent singleton for the player HUD, pause menu and level-shop textbox; a second copy
/// that wakes up destroys itself.
/// </summary>
public class UI_Manager : MonoBehaviour
{
    private static UI_Manager _instance;

    [Header("UI")]
    [SerializeField] private Canvas _pauseScreen;

    [SerializeField] private Canvas _LevelsShop_TextBox;
    [SerializeField] private TextMeshProUGUI _levelShop_MainText;

    [SerializeField] private Canvas _player_UI_Canvas;
    [SerializeField] private Image _coinUI;
    [SerializeField] private Image _notificationPanel;
    [SerializeField] private Image _crosshair;
    [SerializeField] private TextMeshProUGUI _playerLevel;
    [SerializeField] private GameObject _statBarsPanel;

    // Local Script Refs
    private SceneManager_Scr _sceneLoader;
    private PlayerCoinManager _coinManager;

    public bool _gameRunning;

    [Header("Stat Bars")]
    private float _playerHealth_Percent;
    private int _playerMaxHealth;
    private float _playerStamina_Percent;
    private int _playerMaxStamina;

    [SerializeField] private Slider _healthBar;
    [SerializeField] private Slider _staminaBar;

    //Coin Management
    [Header("Coin Management")]
    [SerializeField] private TextMeshProUGUI _coinCountText;

    //Notification Management
    [Space]
    [SerializeField, Header("Notification Management")] private int _notificationDysplayTime = 2; // Prompt Length For Notification
    [SerializeField] private TextMeshProUGUI _playerNotification;

    [Header("Crosshairs")]
    [SerializeField] private Sprite[] crosshairs;

    //Esc Menu
    [Header("ESC Menu")]
    private SaveDataManager _saveDataManager;
    private bool _is_Esc_Menu_Enabled = false;

    //Shop Textbox
    [Header("Shop Textbox")]
    [SerializeField] private GameObject _ShopTextbox_Obj;
    private bool _levelShopOpen = false;
    private bool _canOpenShop = true;

    /// <summary>
    /// Each entry is the formatted line plus the Time.time it was queued; entries are appended in
    /// time order, so the oldest is always at the front.
    /// </summary>
    private Queue<(string, float)> _notificationQueue = new Queue<(string, float)>();

    public static UI_Manager Instance
    {
        get
        {
            // Falls back to any instance in the scene, and only creates a bare one if none exists;
            // that created copy has no serialized UI references assigned.
            if (_instance == null)
            {
                _instance = FindObjectOfType<UI_Manager>();

                if (_instance == null)
                {
                    GameObject singletonObject = new GameObject(typeof(UI_Manager).Name);
                    _instance = singletonObject.AddComponent<UI_Manager>();
                    DontDestroyOnLoad(singletonObject);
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
            DontDestroyOnLoad(this.gameObject);
        }
        else if (_instance != this)
        {
            // Keeps the first instance so its serialized references survive scene loads.
            Destroy(gameObject);
        }
    }

    public void SetHealth(int newValue, int maxHealth)
    {
        if(_playerMaxHealth != maxHealth)
        {
            _playerMaxHealth = maxHealth;
            Debug.Log($"Set Player Max Health to {maxHealth}");
        }

        // Max health of zero gives a division by zero; for example 30 of 120 gives 25, matching
        // the bar range of 0 to 100 set in Start.
        _playerHealth_Percent = 100 * ((float)newValue / _playerMaxHealth);
        UpdateStatBars();
    }

    public void SetStamina(float newValue, int maxStamina)
    {
        if (_playerMaxStamina != maxStamina)
        {
            _playerMaxStamina = maxStamina;
        }

        // Stamina stays a float so partial regeneration moves the bar smoothly; for example 37.5
        // of 50 gives 75.
        _playerStamina_Percent = 100 * (newValue / _playerMaxStamina);
        UpdateStatBars();
    }

    public void EnableUI()
    {
        if (!_player_UI_Canvas.isActiveAndEnabled)
        {
            Debug.Log("Enabling UI");
            _player_UI_Canvas.enabled = true;
        }
    }


    private void OnEnable()
    {
        PlayerCoinManager.OnCoinCountChanged += UpdateCoinUI;
    }

    private void OnDisable()
    {
        PlayerCoinManager.OnCoinCountChanged -= UpdateCoinUI;
    }

    void Start()
    {
        _saveDataManager = SaveDataManager.Instance;
        _coinManager = PlayerCoinManager.Instance;
        StartCoroutine(WaitForSceneLoader());

        _healthBar.maxValue = 100;
        _staminaBar.maxValue = 100;

        if (_coinCountText is null)
        {
            _coinCountText = GameObject.FindGameObjectWithTag("CoinUI").GetComponent<TextMeshProUGUI>();
        }
        if (_playerNotification is null)
        {
            _playerNotification = GameObject.FindGameObjectWithTag("NotifyUI").GetComponent<TextMeshProUGUI>();
        }

        //Setting default UI Values
        _coinCountText.text = "Coin: 0";
        _playerNotification.text = "";
        _playerLevel.text = "0";
    }

    IEnumerator WaitForSceneLoader()
    {
        _sceneLoader = SceneManager_Scr.Instance;
        // The scene loader may not exist yet on this frame, so this polls once per frame until it
        // appears.
        while (_sceneLoader == null)
        {
            _sceneLoader = SceneManager_Scr.Instance;
            yield return null;
        }

    }

    //Updating stuff on screen
    void Update()
    {
        //Handling Esc Inputs
        ManageInputs();

        //Handling Notifications
        if (_notificationQueue.Count > 0)
        {
            float currentTime = Time.time;

            // Because entries are queued oldest first, expired ones can be removed from the front
            // until the first one still within its display time.
            while (_notificationQueue.Count > 0 && (currentTime - _notificationQueue.Peek().Item2 >= _notificationDysplayTime))
            {
                _notificationQueue.Dequeue();
            }

            // Rebuilt every frame while anything is queued, so the last expired entry is also
            // cleared from the screen.
            Update_NotificationUI();

        }
    }

    private void ManageInputs()
    {
        //ESC Menu
        if (Input.GetKeyUp(KeyCode.Escape) && _gameRunning)
        {
            Toggle_ESC_Menu();
        }

        //Level Shop Menu
        if (Input.GetKeyUp(KeyCode.Mouse4) && _levelShopOpen)
        {
            // Mouse4 and Mouse5 answer yes and no, because the cursor is free but time is paused
            // while the shop is open.
            LevelShop_Yes();
        }
        if (Input.GetKeyUp(KeyCode.Mouse5) && _levelShopOpen)
        {
            LevelShop_No();
        }
    }

    /// <summary>
    /// Called when trying to open the Shop. Opens Textbox with mainShopText.
    /// </summary>
    /// <param name="mainShopText"> The Title Of The Textbox.</param>
    public void Enter_LevelShop(string mainShopText)
    {
        // Blocks reopening for half a second after a "no", so the same interaction does not reopen
        // the textbox straight away.
        if (!_canOpenShop)
            return;

        _levelShop_MainText.text = mainShopText;

        _LevelsShop_TextBox.enabled = true;
        _levelShopOpen = true;

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        // Pauses the game while choosing; both answer paths must set timeScale back to 1.
        Time.timeScale = 0;
    }
    public void LevelShop_Yes()
    {
        Time.timeScale = 1;

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        _LevelsShop_TextBox.enabled = false;
        _levelShopOpen = false;

        _coinManager.LevelPlayerWithCoins();
    }

    public void LevelShop_No()
    {
        Time.timeScale = 1;

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        _levelShopOpen = false;
        StartCoroutine(ShopCooldown());
        _LevelsShop_TextBox.enabled = false;
    }

    IEnumerator ShopCooldown()
    {
        // Uses scaled time, so the half-second wait only counts down once timeScale is back to 1,
        // which the caller sets first.
        _canOpenShop = false;
        //Waiting for a set amount
        yield return new WaitForSeconds(0.5f);
        _canOpenShop = true;
    }

    #region Stat Bars
    private void UpdateStatBars()
    {
        _healthBar.value = _playerHealth_Percent;
        _staminaBar.value = _playerStamina_Percent;
    }
    #endregion

    #region Player Level
    public void UpdatePlayerLevel(int newPlayerLevel)
    {
        // Levels below 1000 are shown in full; larger ones use K or M notation.
        if (newPlayerLevel < 1000)
        {
            _playerLevel.text = string.Format("{0}", newPlayerLevel);
            return;
        }

        _playerLevel.text = ConvertTo_CompactNotationFormat(newPlayerLevel);
    }
    #endregion

    #region Coin UI

    public void UpdateCoinUI(int newCoinCount)
    {
        if (newCoinCount < 1000)
        {
            _coinCountText.text = "Coins: " + newCoinCount; // Updates Coin Count
            return;
        }

        _coinCountText.text = "Coins: " + ConvertTo_CompactNotationFormat(newCoinCount);
    }

    /// <summary>
    /// Only called with values of 1000 or more, so the K branch never sees anything smaller.
    /// Examples: 1234 gives 1.23K, 45678 gives 45.7K, 123456 gives 123K, 2500000 gives 2.5M, and
    /// 150000000 gives 150M.
    /// </summary>
    private string ConvertTo_CompactNotationFormat(int number)
    {
        if (number >= 1000000) // Check that the number is over 1m
        {
            // Calculate the number of "M" and the remaining value
            var scaledValue = number / 1000000.0; // Convert to a decimal representation if needed
            if (number < 10000000) // Number between 1 milion and 10 milion
            {
                // The "0.##" format trims trailing zeros, so 1000000 gives 1M rather than 1.00M.
                return scaledValue.ToString("0.##") + "M"; // Shows two decimals
            }
            else if (number < 100000000) // Number between 10 million and 100 million
            {
                return scaledValue.ToString("0.#") + "M"; // Shows one decimal
            }
            else // Number greater than 100 million
            {
                return scaledValue.ToString("0") + "M"; // No decimals for large numbers
            }
        }

        // Calculate the number of "K" and the remaining value
        var scaledThousands = number / 1000.0; // Convert to a decimal representation if needed
        if (number < 10000) // Number below 10 thousand
        {
            return scaledThousands.ToString("0.##") + "K"; // Shows two decimals
        }
        else if (number < 100000) // Number between 10 thousand and 100 thousand
        {
            return scaledThousands.ToString("0.#") + "K"; // Shows one decimal
        }
        else // Number greater than 100 thousand
        {
            return scaledThousands.ToString("0") + "K"; // No decimals for large numbers
        }
    }

    /// <summary>
    /// Notifies the player with a message and coin amount if item has coin value.
    /// </summary>
    /// <param name="itemName"> Name of the item.</param>
    /// <param name="itemValue"> value of the item.</param>
    public void NotifyPlayer(string itemName, int itemValue)
    {
        // Each notice carries its own timestamp, so each line disappears on its own after the
        // display time.
        string value = (itemValue < 1000) ? itemValue.ToString() : ConvertTo_CompactNotationFormat(itemValue);

        string notification = "- " + itemName + ": +" + value + " Coins\n";
        float timestamp = Time.time; // Get the current time

        _notificationQueue.Enqueue((notification, timestamp));

        // Update the UI
        Update_NotificationUI();
    }

    /// <summary>
    /// Notifies the Player With A Prompt
    /// </summary>
    /// <param name="messege">String Message To Be Sent To The Player.</param>
    public void NotifyPlayer(string messege)
    {
        string notification = "-> " + messege + "\n";
        float timestamp = Time.time; // Get the current time

        _notificationQueue.Enqueue((notification, timestamp));

        // Update the UI
        Update_NotificationUI();
    }

    /// <summary>
    /// Refreshes/Updates the notification UI with the queued messages.
    /// </summary>
    private void Update_NotificationUI()
    {
        StringBuilder notificationText = new StringBuilder();

        foreach (var note in _notificationQueue)
        {
            notificationText.Append(note.Item1); // Append each notification
        }

        _playerNotification.text = notificationText.ToString(); // Display the combined notifications
    }

    #endregion

    #region Crosshair Management

    /// <summary>
    /// Resets to the default crosshair; crosshairs must hold at least three sprites for the typed
    /// overload.
    /// </summary>
    public void SetCrosshair()
    {
        _crosshair.sprite = crosshairs[0];
    }

    public void SetCrosshair(ItemInteractionType type)
    {
        switch (type)
        {
            case ItemInteractionType.AESTHETIC:
                _crosshair.sprite = crosshairs[0];
                break;
            case ItemInteractionType.PICKUP:
                _crosshair.sprite = crosshairs[1];
                break;
            case ItemInteractionType.OPEN:
                _crosshair.sprite = crosshairs[2];
                break;
            default:
                _crosshair.sprite = crosshairs[0];
                break;
        }
    }

    #endregion

    #region Esc Menu
    /// <summary>
    /// The pause state is tracked separately from the canvas, so the flag and the canvas have to
    /// change together.
    /// </summary>
    public void Toggle_ESC_Menu()
    {
        if (_is_Esc_Menu_Enabled)
        {
            _is_Esc_Menu_Enabled = false;
            DisablePauseMenu();
            Time.timeScale = 1;
            return;
        }

        _is_Esc_Menu_Enabled = true;
        EnablePauseMenu();
        Time.timeScale = 0;
    }

    private void EnablePauseMenu()
    {
        _pauseScreen.enabled = true;

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    private void DisablePauseMenu()
    {
        _pauseScreen.enabled = false;

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    /// <summary>
    /// Saves Game Data And Exits To MainMenu. Called When OnClick To ExitGame.
    /// </summary>
    public void ExitAndSaveGame()
    {
        // Saves before attempting to leave, so the data is written even when Application.Quit is
        // used as the fallback.
        _saveDataManager.SaveGameDataToJson();
        //Try to close the app 2 times
        if (_sceneLoader == null)
        {
            _sceneLoader = SceneManager_Scr.Instance;
        }
        else
        {
            _sceneLoader.CloseApplication();
            return; //Exiting
        }

        if (_sceneLoader == null)
        {
            Debug.LogError("Could not find _SceneLoader after 2 attempts\nGame Was Forcably Exited, Rather Than Loading The Main Menu");
            Application.Quit();
        }
        else
        {
            _sceneLoader.CloseApplication();
        }
    }

    /// <summary>
    /// Exits To Main Menu Without Saving Game Data. Called When OnClick To ExitGame.
    /// </summary>
    public void ExitWithoutSaving()
    {
        //Try to close the app 2 times
        if (_sceneLoader == null)
        {
            _sceneLoader = SceneManager_Scr.Instance;
        }
        else
        {
            _sceneLoader.CloseApplication();
            return; //Exiting
        }

        if (_sceneLoader == null)
        {
            Debug.LogError("Could not find _SceneLoader after 2 attempts\nGame Was Forcably Exited, Rather Than Loading The Main Menu");
            Application.Quit();
        }
        else
        {
            _sceneLoader.CloseApplication();
        }
    }

    #endregion
}
