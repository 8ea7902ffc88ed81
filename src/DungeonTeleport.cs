/*
 * A scene-change trigger for moving from the overworld into the dungeon generator scene. It can
 * fire in two ways: a hover sets _currentlyInteractable and releasing F is polled each frame, or
 * the player walks into its trigger collider. Either way ChangeScene re-fetches the player and
 * asks the shared scene loader to load DungeonGenV2 additively and unload TheOverworld. The
 * outline look comes from OutlineData, or a default Resources asset if none is assigned.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Outline))]
public class DungeonTeleport : MonoBehaviour, IInteractable
{
    [SerializeField] private string _dungeonGenName; // Name of the dungeon generator scene.
    [SerializeField] private string _overworldName; // Name of the overworld scene.
    [SerializeField] GameObject _player; // Reference to the player object.

    [Header("Interaction Settings")]
    [SerializeField] private Outline _outlineComponent;
    [SerializeField] private OutlineData _outlineData;
    private bool _currentlyInteractable = false;

    // Cached references for loading/unloading scene stuff.
    private SceneManager_Scr _sceneLoader; //Used to load scenes.
    private UI_Manager _UIManager;

    private bool _hasBeenRun;

    void Start()
    {
        _sceneLoader = SceneManager_Scr.Instance;
        _UIManager = UI_Manager.Instance;
        SetUpOutline();
        // Start replaces any player set in the Inspector with the one the scene loader reports.
        _player = _sceneLoader.GetPlayerObject();

        // This only logs. Start carries on either way, and ChangeScene uses SceneName enum values
        // rather than these strings.
        if (_dungeonGenName == null || _overworldName == null)
        {
            Debug.LogError("Scene names incorrect or scenes do not exist.\n_dungeonGenerator or _overworld have not been set correctly." +
                $"\n_dungeonGenerator: {_dungeonGenName}" +
                $"\n_overworld: {_overworldName}");

        }

        _hasBeenRun = false;
    }

    void Update()
    {
        // F only does anything while a hover has set _currentlyInteractable.
        OnInteract();
    }

    public void IsBeingHighlighted(bool hoveredOver)
    {
        if (hoveredOver)
        {
            if (!_outlineComponent)
            {
                _outlineComponent = gameObject.AddComponent<Outline>();
            }

            _outlineComponent.enabled = true;
            _currentlyInteractable = true;
            _UIManager.SetCrosshair(ItemInteractionType.OPEN);
        }
        else
        {
            if (_outlineComponent)
            {
                _outlineComponent.enabled = false;
                _currentlyInteractable = false;
                _UIManager.SetCrosshair();
            }
        }
    }

    public void OnInteract()
    {
        // GetKeyUp is true only on the frame F is released.
        if (_currentlyInteractable && Input.GetKeyUp(KeyCode.F))
        {
            _UIManager.SetCrosshair();
            // Cleared before the scene change, so later F releases do nothing until the object is
            // hovered again.
            _currentlyInteractable = false;

            ChangeScene();
        }
    }

    /// <summary>
    /// Handles The Loading Of The Dungeon Generator Scene And Unloading Of The Overworld.
    /// </summary>
    private void ChangeScene()
    {
        // The player is fetched again at interaction time. If it is null, the error is logged and
        // no scene is loaded or unloaded.
        _player = _sceneLoader.GetPlayerObject();
        if (_player == null)
        {
            Debug.LogError("Player Not Found In SceneManager By DungeonTeleport Script", gameObject);
            return;
        }

        _sceneLoader.WaitWhileLoadThenUnload(SceneName.DungeonGenV2, SceneName.TheOverworld, LoadSceneMode.Additive);
    }

    void SetUpOutline()
    {
        if (_outlineComponent == null)
        {
            // RequireComponent ensures an Outline already exists on this GameObject.
            _outlineComponent = GetComponent<Outline>();
        }

        if (_outlineData == null)
        {
            //Default Value
            _outlineData = Resources.Load<OutlineData>($"OutlineData/Default_Interactable_Data");
        }

        // When _outlineData was null, the Resources fallback is the asset that configures the
        // outline here.
        _outlineData.SetOutlineValues(_outlineComponent, gameObject);
    }

    void OnTriggerEnter(Collider other)
    {
        // _hasBeenRun lets this path fire once after Start. Unlike the F key path, it needs no
        // hover.
        if (other.gameObject.CompareTag("Player") && !_hasBeenRun)
        {
            _hasBeenRun = true;
            _UIManager.SetCrosshair();
            ChangeScene();
        }
    }
}
