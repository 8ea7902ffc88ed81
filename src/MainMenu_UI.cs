/*
 * Drives the main menu scene: it makes sure the shared manager scene is loaded, waits for its
 * singletons, then runs the how-to-play pages and the start of the game. OnEnable adds the "Const
 * Managers" scene when it is absent and starts a coroutine that polls for the manager object, and
 * button presses are accepted only after that. Pressing play loads the player scene additively
 * and, once it is done, hands over to the manager singletons before unloading this menu scene.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MainMenu_UI : MonoBehaviour
{
    [SerializeField]
    private GameObject _menuSplashLoadingScreen;

    [SerializeField]
    private GameObject _mainMenuScreen;

    [SerializeField]
    private GameObject _H2P_Menu_Holder;
    
    [Space]
    [Header("How To Play Screens")]
    [SerializeField]
    private H2PMenu[] H2P_Menus;

    /// <summary>
    /// Index into H2P_Menus of the page shown, ranging from 0 to Length - 1.
    /// </summary>
    [SerializeField]
    private int H2P_Menu_Index;

    private Image _H2P_Image;
    [SerializeField]
    private Button _next_H2P_Button;
    RectTransform buttonRect;
    
    [SerializeField]
    private Sprite _H2P_Menu_Movement;

    [SerializeField]
    private Sprite _H2P_Menu_Interact;

    [SerializeField]
    private Sprite _H2P_Menu_Attack;

    [SerializeField]
    private Sprite _H2P_Menu_Goals;

    [Space]
    [Header("Audio")]
    [SerializeField]
    private AudioSource _audioSource;

    [SerializeField]
    private AudioClip _buttonPressSound;

    private AsyncOperation _sceneLoaderOperation;
    private AsyncOperation _playerSceneLoad;

    private SceneManager_Scr _sceneloader;
    private GameObject _constManagers_Obj;
    
    private UI_Manager _UIManager_scr;

    private SaveDataManager _saveDataManager;

    private SpriteRenderer _splashScreenSprite;

    /// <summary>
    /// Gates PlayButtonPressed: false until GetSceneLoader has found the managers, and false again
    /// after the first press.
    /// </summary>
    private bool _buttonsEnabled;

    private bool _mainMenu_BeingReloaded;

    private enum H2P_Menu_Name
    {
        Movement,
        Interact,
        Attack,
        Goals
    }

    [System.Serializable]
    private class H2PMenu
    {
        public H2P_Menu_Name _name;
        public Sprite _image;
        public Vector2 _buttonPos;

        public H2P_Menu_Name Name()
        {
            return _name;
        }
    }
    

    private void OnEnable() 
    {
        if (!SceneManager.GetSceneByName("Const Managers").isLoaded)
        {
            _sceneLoaderOperation = SceneManager.LoadSceneAsync("Const Managers", LoadSceneMode.Additive);
        }
        
        StartCoroutine(GetSceneLoader());
    }

    private void Start() 
    {
        Debug.LogError($"Start() run for MainMenu");
        Debug.Log($"EventSystem Present: {FindObjectOfType<EventSystem>() != null}");
        Debug.Log($"Active Camera: {Camera.main.name}");

        H2P_Menu_Index = 0;

        // Anchored positions for the next button. The first page puts it at y 120.5 and the others
        // at y 13.5.
        Vector2 menuPos1 = new Vector2(87f, 13.5f);
        Vector2 menuPos2 = new Vector2(87f, 120.5f);

        // Page order is Movement, Attack, Interact, Goals, which differs from the enum's
        // declaration order. Next_H2P_Page walks this array by index.
        H2P_Menus = new H2PMenu[4]
        {
            CreateH2P_Class( H2P_Menu_Name.Movement, _H2P_Menu_Movement, menuPos2 ),
            CreateH2P_Class( H2P_Menu_Name.Attack, _H2P_Menu_Attack, menuPos1 ),
            CreateH2P_Class( H2P_Menu_Name.Interact, _H2P_Menu_Interact, menuPos1 ),
            CreateH2P_Class( H2P_Menu_Name.Goals, _H2P_Menu_Goals, menuPos1 )
        };

        _H2P_Image = _H2P_Menu_Holder.GetComponent<Image>();
        buttonRect = _next_H2P_Button.GetComponent<RectTransform>();
    }

    IEnumerator GetSceneLoader()
    {
        Debug.LogWarning("Getting Scene Loader In MainMenu_UI Script");

        _constManagers_Obj = GameObject.FindGameObjectWithTag("ManagerObj");
        // The tagged object appears only once the manager scene has loaded, so this checks again
        // every frame. The instances below are read only after it exists.
        while (_constManagers_Obj == null)
        {
            _constManagers_Obj = GameObject.FindGameObjectWithTag("ManagerObj");
            yield return null;
        }
        _sceneloader = SceneManager_Scr.Instance;
        _UIManager_scr = UI_Manager.Instance;

        _UIManager_scr._gameRunning = false;

        _saveDataManager = SaveDataManager.Instance;

        StringBuilder errorBuilder = new StringBuilder();

        if (_constManagers_Obj == null)
        {
            errorBuilder.AppendLine($"ConstManagers_Obj not referenced correctly");
        }

        if (_sceneloader == null)
        {
            errorBuilder.AppendLine("Scene manaegr not referenced correctly");
        }

        if (_UIManager_scr == null) 
        {
            errorBuilder.AppendLine("UI Manager scr not referenced correctly");
        }

        if (_saveDataManager == null) 
        {
            errorBuilder.AppendLine("Save Data Manager not referenced correctly");
        }
        
        Debug.LogError($"{errorBuilder}");

        // Enabling buttons last keeps presses from reaching the manager references before they are
        // assigned.
        _buttonsEnabled = true;
    }

    private H2PMenu CreateH2P_Class(H2P_Menu_Name name, Sprite image, Vector2 buttonPosition)
    {
        return new H2PMenu
        {
            _name = name,
            _image = image,
            _buttonPos = buttonPosition,
        };
    }

    public void PlayButtonPressed()
    {
        if (!_buttonsEnabled)
        {
            return;
        }
        // One press starts the game; later presses are ignored while the menu unloads.
        _buttonsEnabled = false;
        PlayButtonInteract_SFX();

        _UIManager_scr._gameRunning = true;

        Debug.LogWarning("GAME STARTING");

        _sceneloader.SetOverworldLoadingScreen(true);
        _audioSource.Stop();

        // The player scene is added alongside this one, and the menu scene is unloaded only after
        // this operation completes.
        _playerSceneLoad = SceneManager.LoadSceneAsync(_sceneloader.SceneNameToString(SceneName.PlayerScene), LoadSceneMode.Additive);
        StartCoroutine(UnloadMenuScreen(_playerSceneLoad));
    }
    
    public void Move_MainMenu_To_H2P()
    {
        PlayButtonInteract_SFX();

        H2P_Menu_Index = 0;

        _H2P_Menu_Holder.SetActive(true);
        // Starts at the first page on every entry.
        _H2P_Image.sprite = H2P_Menus[H2P_Menu_Index]._image;
        buttonRect.anchoredPosition = H2P_Menus[H2P_Menu_Index]._buttonPos;
        
        _mainMenuScreen.SetActive(false);
        
        EventSystem.current.SetSelectedGameObject(null); // Prevent UI Button Being Selected From Carrying Between Screens
    }

    public void Next_H2P_Page()
    {
        PlayButtonInteract_SFX();

        // With four pages the index goes 0, 1, 2, 3, and pressing next on page 3 returns to the
        // main menu instead.
        if (H2P_Menu_Index < (H2P_Menus.Length - 1))
        {
            H2P_Menu_Index += 1;

            _H2P_Image.sprite = H2P_Menus[H2P_Menu_Index]._image;
            buttonRect.anchoredPosition = H2P_Menus[H2P_Menu_Index]._buttonPos;
        }
        else
        {
            Move_H2P_To_MainMenu();
        }

        EventSystem.current.SetSelectedGameObject(null); // Prevent UI Button Being Selected From Carrying Between Screens
    }
    
    private void Move_H2P_To_MainMenu()
    {
        // Resets the sprite to page 0 so the holder shows the first page when reopened. The index
        // itself is reset by Move_MainMenu_To_H2P.
        _H2P_Image.sprite = H2P_Menus[0]._image;

        _mainMenuScreen.SetActive(true);
        _H2P_Menu_Holder.SetActive(false);
    }

    private IEnumerator UnloadMenuScreen(AsyncOperation operationToWaitFor)
    {
        // Polls the load each frame until it completes, so the calls below see the player scene
        // loaded.
        yield return new WaitUntil(() => operationToWaitFor.isDone == true);
        
        _sceneloader.StartGame();

        _saveDataManager.LoadAndSet_GameData();

        _UIManager_scr.EnableUI();

        // Unloading this scene is the last step, since it destroys this object and ends the
        // coroutine.
        _sceneloader.SceneManagerLoad(SceneName.MainMenu_UI, LoadState.UNLOAD, LoadSceneMode.Additive);
    }

    private void PlayButtonInteract_SFX()
    {
        // PlayOneShot plays the click over whatever the source is already playing without
        // replacing its clip.
        _audioSource.PlayOneShot(_buttonPressSound);
    }
}
