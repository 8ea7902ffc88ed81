// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode). Scenes are built
// by the builders the host registers with EngineHost.RegisterScene; loads and unloads happen on
// the next frame, as asynchronous loads do.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }

        public string name => EngineHost.SceneData(this)?.name;
        public bool isLoaded => EngineHost.SceneData(this)?.loaded ?? false;

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object other) => other is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static int sceneCount => EngineHost.LoadedScenes.Count;
        public static Scene GetSceneAt(int index) => new Scene(EngineHost.LoadedScenes[index].handle);
        public static Scene GetSceneByName(string name) => new Scene(EngineHost.Loaded(name)?.handle ?? 0);
        public static Scene GetActiveScene() => new Scene(EngineHost.Active?.handle ?? 0);

        public static bool SetActiveScene(Scene scene)
        {
            if (EngineHost.SetActive(EngineHost.SceneData(scene))) return true;
            Debug.LogError("SceneManager.SetActiveScene failed; the scene is not loaded.");
            return false;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => EngineHost.QueueLoad(sceneName, mode);
        public static AsyncOperation UnloadSceneAsync(string sceneName) => EngineHost.QueueUnload(sceneName);
    }
}
