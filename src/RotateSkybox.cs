using UnityEngine;
using UnityEngine.SceneManagement;

public class RotateSkybox : MonoBehaviour
{
    [SerializeField]
    private float _rotationSpeed = 1f; // Speed of rotation, defined in the Inspector

    private SceneManager_Scr _sceneLoader; // Cached reference to the SceneManager script.

    // Cached scene names.
    private string _overworldSceneName;
    private string _menuSceneName;

    /// <summary>
    /// Scene names are resolved once here and compared by name every frame.
    /// </summary>
    private void Start()
    {
        _sceneLoader = SceneManager_Scr.Instance; // Grabbing the SceneManager reference.
        _overworldSceneName = _sceneLoader.SceneNameToString(SceneName.TheOverworld); // Initialize the overworld scene name.
        _menuSceneName = _sceneLoader.SceneNameToString(SceneName.MainMenu_UI);
    }

    /// <summary>
    /// Check whether the overworld scene is currently active.
    /// </summary>
    private bool IsOverworldSceneActive()
    {
        var overworldScene = SceneManager.GetSceneByName(_overworldSceneName);
        return overworldScene.isLoaded && SceneManager.GetActiveScene() == overworldScene;
    }

    private bool IsMenuLoaded()
    {
        var menuScene = SceneManager.GetSceneByName(_menuSceneName);
        return menuScene.isLoaded;
    }

    /// <summary>
    /// Rotation only runs in scenes other than the overworld and the menu, for example inside
    /// dungeons.
    /// </summary>
    void Update()
    {
        // Return whil overworld or menu scenes are loaded or active
        if (IsOverworldSceneActive() || IsMenuLoaded()) return;

        // Retrieve the current rotation and advance it.
        float currentRotation = RenderSettings.skybox.GetFloat("_Rotation");
        // Degrees per second, independent of frame rate; the value keeps growing without wrapping.
        currentRotation += _rotationSpeed * Time.deltaTime;

        // This writes to the shared skybox material, so the change persists on the asset in the
        // editor.
        RenderSettings.skybox.SetFloat("_Rotation", currentRotation);
    }
}
