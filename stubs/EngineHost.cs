// Stand-in for the Unity player loop: object registry, lifecycle messages, coroutines, scenes,
// destroys and the frame order. Not Unity's code and not part of Unity's API: EngineHost is what
// the host program (example/) and the tests drive, in place of the engine running the game.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        public string name;
        public int handle;
        public bool loaded;
    }

    public static class EngineHost
    {
        /// <summary>
        /// Each frame adds exactly this much to the clock, with time scaled by timeScale, where
        /// Unity's frame length varies.
        /// </summary>
        internal const float FrameTime = 1f / 60f;

        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<Behaviour> _behaviours = new List<Behaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<GameObject> _pendingDestroys = new List<GameObject>();
        static readonly List<Component> _pendingComponentDestroys = new List<Component>();
        static readonly Dictionary<string, Action> _sceneBuilders = new Dictionary<string, Action>();
        static readonly List<SceneData> _scenes = new List<SceneData>();
        static readonly List<Action> _sceneOps = new List<Action>();
        static readonly Dictionary<string, Object> _resources = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<GameObject> _deferred = new List<GameObject>();
        static int _deferDepth, _nextHandle = 1;
        static bool _prefabMode;
        static SceneData _activeScene, _building;
        static readonly SceneData _dontDestroyOnLoad = new SceneData { name = "DontDestroyOnLoad", handle = -1, loaded = true };

        internal static int frameCount;
        internal static float time, unscaledTime, timeScale = 1f;

        /// <summary>Every line the engine wrote: logs, warnings, errors, exceptions and sounds.</summary>
        public static readonly List<string> Lines = new List<string>();
        public static TextWriter Output = Console.Out;
        public static string PersistentDataPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DungeonGame");
        public static bool QuitRequested { get; internal set; }

        internal static void Write(string kind, string text)
        {
            string line = $"[{kind}] {text}";
            Lines.Add(line);
            Output?.WriteLine(line);
        }

        #region Host API
        /// <summary>Destroys everything and puts time, input, scenes and settings back to the start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in _objects.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
            _objects.Clear(); _behaviours.Clear(); _coroutines.Clear();
            _pendingDestroys.Clear(); _pendingComponentDestroys.Clear();
            _sceneBuilders.Clear(); _scenes.Clear(); _sceneOps.Clear(); _resources.Clear(); _deferred.Clear();
            _deferDepth = 0; _prefabMode = false; _activeScene = _building = null;
            frameCount = 0; time = unscaledTime = 0f; timeScale = 1f;
            Input.Reset(); Physics.Reset(); TweenRunner.Reset();
            RenderSettings.Reset(); Cursor.lockState = CursorLockMode.None; Cursor.visible = true;
            Lines.Clear(); QuitRequested = false;
        }

        public static void RegisterScene(string name, Action builder) => _sceneBuilders[name] = builder;

        public static void RegisterResource(string path, Object asset) => _resources[path] = asset;

        internal static Object LoadResource(string path) => _resources.TryGetValue(path, out Object asset) ? asset : null;

        /// <summary>Makes an asset (a sprite, clip, material, texture or data asset) with a name.</summary>
        public static T Asset<T>(string name) where T : Object
        {
            T asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = name;
            SerializedFields.FillEmpty(asset);
            return asset;
        }

        /// <summary>Makes a prefab: a GameObject asset in no scene, with no lifecycle, to Instantiate from.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            _prefabMode = true;
            try { return new GameObject(name, components); }
            finally { _prefabMode = false; }
        }

        public static bool IsPrefab(GameObject go) => go._isPrefab;

        /// <summary>Loads the first scene at once, as the player does at start-up.</summary>
        public static void LoadFirstScene(string name) => RunOnEngineThread(() => LoadNow(name, LoadSceneMode.Single, null));

        public static void Frame() => Frames(1);

        public static void Frames(int count) => RunOnEngineThread(() => { for (int i = 0; i < count; i++) Step(); });

        /// <summary>Runs an action on the engine thread (deep coroutine nesting needs its large stack).</summary>
        public static void RunOnEngineThread(Action action)
        {
            if (Thread.CurrentThread == _engineThread) { action(); return; }
            if (_engineThread == null)
            {
                _engineThread = new Thread(() => { foreach (Action work in _work.GetConsumingEnumerable()) work(); }, 256 * 1024 * 1024)
                { IsBackground = true, Name = "Engine" };
                _engineThread.Start();
            }
            Exception error = null;
            using var done = new ManualResetEventSlim();
            _work.Add(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
            done.Wait();
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }
        static Thread _engineThread;
        static readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        #endregion

        #region Frame
        /// <summary>
        /// A frame here sends only Start and Update, with no FixedUpdate or LateUpdate, and checks
        /// triggers once per frame instead of on Unity's fixed physics timestep, which can run
        /// several times or not at all in one frame.
        /// </summary>
        static void Step()
        {
            frameCount++;
            unscaledTime += FrameTime;
            time += FrameTime * timeScale;
            Input.NextFrame();

            Action[] ops = _sceneOps.ToArray();
            _sceneOps.Clear();
            foreach (Action op in ops) op();

            foreach (Behaviour b in _behaviours.ToArray())
                if (!b._started && !b._destroyed && b.isActiveAndEnabled)
                {
                    b._started = true;
                    object result = Send(b, "Start");
                    if (result is IEnumerator routine && b is MonoBehaviour mono) StartCoroutine(mono, routine);
                }

            Physics.Step();

            foreach (Behaviour b in _behaviours.ToArray())
                if (b._started && !b._destroyed && b.isActiveAndEnabled) Send(b, "Update");

            foreach (Coroutine co in _coroutines.ToArray())
                if (!co._finished && co._yieldFrame != frameCount && co.Ready()) Advance(co);

            foreach (Behaviour b in _behaviours.ToArray())
                if (!b._destroyed && b.isActiveAndEnabled)
                {
                    if (b is Animator animator) animator.Tick(FrameTime * timeScale);
                    else if (b is AI.NavMeshAgent agent) agent.Tick(FrameTime * timeScale);
                }
            TweenRunner.Tick(FrameTime * timeScale);

            ProcessDestroys();
            foreach (Coroutine co in _coroutines.ToArray())
                if (!co._finished && co._current is WaitForEndOfFrame && co._endOfFrame != frameCount)
                {
                    co._endOfFrame = frameCount;
                    Advance(co);
                }
            ProcessDestroys();
        }
        #endregion

        #region Objects and lifecycle
        internal static void Register(GameObject go)
        {
            if (_prefabMode) { go._isPrefab = true; return; }
            go._scene = _building ?? ActiveOrDefault();
            _objects.Add(go);
            if (_deferDepth > 0) { go._pendingAwake = true; _deferred.Add(go); }
        }

        static SceneData ActiveOrDefault()
        {
            if (_activeScene == null)
            {
                _activeScene = new SceneData { name = "Untitled", handle = _nextHandle++, loaded = true };
                _scenes.Add(_activeScene);
            }
            return _activeScene;
        }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.gameObject;
            if (go._isPrefab || go._pendingAwake) return;
            if (go.activeInHierarchy) Awaken(c);
        }

        static void Awaken(Component c)
        {
            if (c._awakened || c._destroyed) return;
            c._awakened = true;
            if (c is Behaviour b)
            {
                _behaviours.Add(b);
                Send(b, "Awake");
                if (b.enabled && !b._destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
            }
            else if (c is Collider collider) Physics.Add(collider);
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (go._isPrefab || go._destroyed || go._pendingAwake) return;
            foreach (Component c in go._components.ToArray())
            {
                if (active)
                {
                    if (!c._awakened) Awaken(c);
                    else if (c is Behaviour b && b.enabled) Send(b, "OnEnable");
                }
                else if (c._awakened && c is Behaviour b)
                {
                    if (b.enabled) Send(b, "OnDisable");
                    if (b is MonoBehaviour mono) StopAllCoroutines(mono);
                }
            }
        }

        static void BeginDefer() => _deferDepth++;

        static void EndDefer()
        {
            if (--_deferDepth > 0) return;
            GameObject[] created = _deferred.ToArray();
            _deferred.Clear();
            foreach (GameObject go in created) go._pendingAwake = false;
            foreach (GameObject go in created)
                if (!go._destroyed && go.activeInHierarchy)
                    foreach (Component c in go._components.ToArray()) Awaken(c);
        }

        /// <summary>Calls a message method by name, private ones too; exceptions are logged as Unity logs them.</summary>
        internal static object Send(Component target, string message, params object[] args)
        {
            MethodInfo method = FindMessage(target.GetType(), message, args.Length);
            if (method == null) return null;
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
        }

        static MethodInfo FindMessage(Type type, string message, int argCount)
        {
            var key = (type, message + argCount);
            if (_messages.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == message && m.GetParameters().Length == argCount) { found = m; break; }
            return _messages[key] = found;
        }

        internal static void SendToAll(GameObject go, string message, params object[] args)
        {
            foreach (Component c in go._components.ToArray())
                if (c is Behaviour b && !b._destroyed) Send(b, message, args);
        }

        internal static void LogException(Exception e)
        {
            // Only the first stack frame is written, where Unity's log keeps the whole trace.
            string where = e.StackTrace?.Split('\n')[0].Trim() ?? "";
            Write("exception", $"{e.GetType().Name}: {e.Message} {where}");
        }

        internal static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in _objects)
                if (!go._destroyed && go.activeInHierarchy)
                    foreach (Component c in go._components)
                        if (c is T found && !c._destroyed) return found;
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws.
        /// </summary>
        internal static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in _objects)
                if (!go._destroyed && go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        /// <summary>Every live GameObject, for the host's view of the screen.</summary>
        public static IEnumerable<GameObject> Objects => _objects.ToArray();

        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) { if (!_pendingDestroys.Contains(go)) _pendingDestroys.Add(go); }
            else if (obj is Component c) _pendingComponentDestroys.Add(c);
            else obj._destroyed = true;
        }

        static void ProcessDestroys()
        {
            while (_pendingDestroys.Count > 0 || _pendingComponentDestroys.Count > 0)
            {
                Component[] components = _pendingComponentDestroys.ToArray();
                _pendingComponentDestroys.Clear();
                foreach (Component c in components) DestroyComponent(c);
                GameObject[] objects = _pendingDestroys.ToArray();
                _pendingDestroys.Clear();
                foreach (GameObject go in objects) DestroyNow(go);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c._destroyed) return;
            TearDown(c, c.gameObject.activeInHierarchy);
            c.gameObject._components.Remove(c);
        }

        static void DestroyNow(GameObject go)
        {
            if (go._destroyed) return;
            List<GameObject> subtree = go.Subtree();
            foreach (GameObject g in subtree)
            {
                bool active = g.activeInHierarchy;
                foreach (Component c in g._components.ToArray()) TearDown(c, active);
            }
            foreach (GameObject g in subtree) { g._destroyed = true; _objects.Remove(g); }
            go.transform._parent?._children.Remove(go.transform);
        }

        // OnDisable and OnDestroy for a live behaviour, its coroutines stopped, then marked destroyed.
        static void TearDown(Component c, bool active)
        {
            if (c._awakened && c is Behaviour b)
            {
                if (b.enabled && active) Send(b, "OnDisable");
                Send(b, "OnDestroy");
                if (b is MonoBehaviour mono) StopAllCoroutines(mono);
                _behaviours.Remove(b);
            }
            if (c is Collider collider) Physics.Remove(collider);
            TweenRunner.Kill(c);
            c._destroyed = true;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null || go._isPrefab) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go._scene = _dontDestroyOnLoad;
        }
        #endregion

        #region Instantiate
        internal static Object Clone(Object original, Vector3 position, Quaternion rotation, SceneData scene)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            BeginDefer();
            SceneData building = _building;
            if (scene != null) _building = scene;
            GameObject copy;
            try
            {
                copy = CopyTree(source, map);
                foreach (var pair in map)
                    if (pair.Key is Component from && pair.Value is Component to) SerializedFields.CopyFields(from, to, map);
                copy.name = source.name + "(Clone)";
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            finally { _building = building; }
            EndDefer();
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            bool isRect = source.transform is RectTransform;
            var copy = new GameObject(source.name, isRect ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            { tag = source.tag, layer = source.layer };
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source._components)
            {
                if (c is Transform || c._destroyed) continue;
                var component = (Component)Activator.CreateInstance(c.GetType(), true);
                component._gameObject = copy;
                copy._components.Add(component);
                map[c] = component;
            }
            foreach (Transform child in source.transform._children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform._parent = copy.transform;
                copy.transform._children.Add(childCopy.transform);
            }
            return copy;
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { _owner = owner, _routine = routine };
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            bool more;
            try { more = co._routine.MoveNext(); }
            catch (Exception e) { LogException(e); more = false; }
            if (co._finished) return;
            if (!more) { Finish(co); return; }
            co._current = co._routine.Current;
            co._yieldFrame = frameCount;
            if (co._current is WaitForSeconds wait) co._resumeAt = time + wait._seconds;
            if (co._current is Coroutine inner && !inner._finished) inner._waiters.Add(co);
        }

        static void Finish(Coroutine co)
        {
            co._finished = true;
            _coroutines.Remove(co);
            foreach (Coroutine waiter in co._waiters)
                if (!waiter._finished) Advance(waiter);
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co == null) return;
            co._finished = true;
            _coroutines.Remove(co);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in _coroutines.ToArray())
                if (co._owner == (object)owner) StopCoroutine(co);
        }
        #endregion

        #region Scenes
        internal static SceneData SceneData(Scene scene) => _scenes.Find(s => s.handle == scene.handle);

        internal static SceneData Loaded(string name) => _scenes.Find(s => s.loaded && s.name == name);

        internal static IReadOnlyList<SceneData> LoadedScenes => _scenes;

        internal static SceneData Active => _activeScene;

        internal static bool SetActive(SceneData scene)
        {
            if (scene == null || !scene.loaded) return false;
            _activeScene = scene;
            return true;
        }

        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode)
        {
            if (!_sceneBuilders.ContainsKey(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            _sceneOps.Add(() => LoadNow(name, mode, op));
            return op;
        }

        static void LoadNow(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData other in _scenes.ToArray()) UnloadNow(other, null);
            var scene = new SceneData { name = name, handle = _nextHandle++ };
            _scenes.Add(scene);
            BeginDefer();
            _building = scene;
            try { _sceneBuilders[name](); }
            finally { _building = null; }
            scene.loaded = true;
            if (mode == LoadSceneMode.Single || _activeScene == null) _activeScene = scene;
            EndDefer();
            if (op != null) op.isDone = true;
        }

        internal static AsyncOperation QueueUnload(string name)
        {
            SceneData scene = Loaded(name);
            if (scene == null) { Debug.LogError("Scene to unload is invalid"); return null; }
            var op = new AsyncOperation();
            _sceneOps.Add(() => UnloadNow(scene, op));
            return op;
        }

        static void UnloadNow(SceneData scene, AsyncOperation op)
        {
            foreach (GameObject go in _objects.ToArray())
                if (go.transform.parent == null && go._scene == scene) DestroyNow(go);
            scene.loaded = false;
            _scenes.Remove(scene);
            if (_activeScene == scene) _activeScene = _scenes.Count > 0 ? _scenes[0] : null;
            if (op != null) op.isDone = true;
        }
        #endregion
    }
}
