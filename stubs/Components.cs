// Stand-in for Unity's built-in components and assets (Renderer, Material, Texture, Sprite,
// AudioClip, AudioSource, Camera, Canvas, Animator, Collider, BoxCollider, CharacterController)
// and for plain physics: box colliders, trigger messages, OverlapSphere and Raycast.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object { }
    public sealed class Sprite : Object { }
    public sealed class AudioClip : Object { }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public float GetFloat(string name) => _floats.TryGetValue(name, out float value) ? value : 0f;
        public void SetFloat(string name, float value) => _floats[name] = value;
    }

    public class Renderer : Component
    {
        /// <summary>
        /// Reading material here makes a new default-named material, not a copy of a shared
        /// material with its settings as Unity's Renderer.material does.
        /// </summary>
        private Material _material;

        // Each renderer gets its own material instance on first use, as Renderer.material does.
        public Material material => _material ??= EngineHost.Asset<Material>("Default-Material (Instance)");
    }

    public class SpriteRenderer : Renderer { }

    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.Objects)
                    if (go.tag == "MainCamera" && go.GetComponent<Camera>() is Camera camera && camera.isActiveAndEnabled) return camera;
                return null;
            }
        }
    }

    public sealed class Canvas : Behaviour { }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip _clip;
        [SerializeField] private float _volume = 1f;
        [SerializeField] private bool _playOnAwake;
        private bool _playing;

        public AudioClip clip { get => _clip; set => _clip = value; }
        public float volume { get => _volume; set => _volume = Math.Clamp(value, 0f, 1f); }
        public bool playOnAwake { get => _playOnAwake; set => _playOnAwake = value; }
        /// <summary>
        /// isPlaying stays true after Play until Pause or Stop, while in Unity it turns false when
        /// the clip ends.
        /// </summary>
        public bool isPlaying => _playing;

        public void Play()
        {
            if (_clip == null) return;
            _playing = true;
            EngineHost.Write("sound", $"{gameObject.name}: {_clip.name}");
        }

        /// <summary>
        /// Pause and Stop act alike here, while Unity's Pause keeps the playback position and Stop
        /// rewinds it.
        /// </summary>
        public void Pause() => _playing = false;
        public void Stop() => _playing = false;

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            EngineHost.Write("sound", $"{gameObject.name}: {clip.name}");
        }

        private void OnEnable() { if (_playOnAwake) Play(); }
    }

    /// <summary>A state of the stand-in Animator, given to it by the host.</summary>
    public sealed class AnimatorState
    {
        public string name, trigger;
        public float length = 1f;
        public bool loop;
        public (float time, string method)[] events = Array.Empty<(float, string)>();
    }

    public struct AnimatorStateInfo
    {
        internal string _name;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => name == _name;
    }

    public class Animator : Behaviour
    {
        [SerializeField] private List<AnimatorState> _states = new List<AnimatorState>();
        private readonly HashSet<string> _triggers = new HashSet<string>();
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private AnimatorState _current;
        private float _stateTime;

        /// <summary>Host: adds a state; the first is the one the animator starts in and returns to.</summary>
        public void AddState(string name, float length, bool loop, string trigger = null, params (float time, string method)[] events) =>
            _states.Add(new AnimatorState { name = name, length = length, loop = loop, trigger = trigger, events = events });

        public void SetTrigger(string name) => _triggers.Add(name);
        public void ResetTrigger(string name) => _triggers.Remove(name);
        /// <summary>
        /// Bools and floats are stored but read by nothing, so only triggers and the end of a
        /// non-looping state change state here, unlike Unity transitions, which can test any
        /// parameter.
        /// </summary>
        public void SetBool(string name, bool value) => _parameters[name] = value;
        public void SetFloat(string name, float value) => _parameters[name] = value;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => _current == null
            ? new AnimatorStateInfo()
            : new AnimatorStateInfo { _name = _current.name, normalizedTime = _stateTime / _current.length };

        internal void Tick(float deltaTime)
        {
            if (_states.Count == 0) return;
            _current ??= _states[0];
            foreach (AnimatorState state in _states)
                if (state.trigger != null && _triggers.Remove(state.trigger)) { _current = state; _stateTime = 0f; break; }

            AnimatorState playing = _current;
            float before = _stateTime / playing.length;
            _stateTime += deltaTime;
            float after = _stateTime / playing.length;
            foreach ((float at, string method) in playing.events)
            {
                bool crossed = playing.loop ? Math.Floor(after - at) > Math.Floor(before - at) : before < at && at <= after;
                if (crossed) EngineHost.SendToAll(gameObject, method);
            }
            if (!playing.loop && after >= 1f && _current == playing) { _current = _states[0]; _stateTime = 0f; }
        }
    }

    public class Collider : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private bool _isTrigger;

        public bool enabled { get => _enabled; set => _enabled = value; }
        public bool isTrigger { get => _isTrigger; set => _isTrigger = value; }

        /// <summary>
        /// The box is axis-aligned at the transform position and ignores rotation, unlike Unity's
        /// colliders, which turn with the object.
        /// </summary>
        internal virtual Vector3 Size => Vector3.one;

        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 half = Vector3.Scale(Size, new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z))) / 2f;
            Vector3 center = transform.position;
            min = center - half;
            max = center + half;
        }
    }

    public sealed class BoxCollider : Collider
    {
        [SerializeField] private Vector3 _size = Vector3.one;
        public Vector3 size { get => _size; set => _size = value; }
        internal override Vector3 Size => _size;
    }

    public class CharacterController : Collider
    {
        /// <summary>
        /// A fixed 1 by 2 by 1 box, where Unity uses the controller's capsule height and radius.
        /// </summary>
        internal override Vector3 Size => new Vector3(1f, 2f, 1f);
        /// <summary>
        /// Move passes through colliders here, while Unity's Move stops and slides against them.
        /// </summary>
        public void Move(Vector3 motion) => transform.position = transform.position + motion;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        static readonly List<Collider> _colliders = new List<Collider>();
        static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        internal static void Add(Collider collider) => _colliders.Add(collider);
        internal static void Remove(Collider collider) => _colliders.Remove(collider);
        internal static void Reset() { _colliders.Clear(); _touching.Clear(); }

        static bool Live(Collider c) => !c._destroyed && c.enabled && c.gameObject.activeInHierarchy;

        // Trigger messages go to both objects when a character starts or stops overlapping a trigger.
        internal static void Step()
        {
            // Only trigger and CharacterController pairs raise messages here, and no OnTriggerStay
            // is sent, unlike Unity.
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in _colliders.ToArray())
                if (trigger.isTrigger && Live(trigger))
                    foreach (Collider other in _colliders)
                        if (other is CharacterController && Live(other) && other.gameObject != trigger.gameObject && Overlaps(trigger, other))
                            now.Add((trigger, other));
            HashSet<(Collider, Collider)> before = _touching;
            _touching = now;
            foreach ((Collider trigger, Collider other) in now)
                if (!before.Contains((trigger, other)))
                {
                    EngineHost.SendToAll(trigger.gameObject, "OnTriggerEnter", other);
                    EngineHost.SendToAll(other.gameObject, "OnTriggerEnter", trigger);
                }
            foreach ((Collider trigger, Collider other) in before)
                if (!now.Contains((trigger, other)) && Live(trigger) && Live(other))
                {
                    EngineHost.SendToAll(trigger.gameObject, "OnTriggerExit", other);
                    EngineHost.SendToAll(other.gameObject, "OnTriggerExit", trigger);
                }
        }

        static bool Overlaps(Collider a, Collider b)
        {
            a.Bounds(out Vector3 aMin, out Vector3 aMax);
            b.Bounds(out Vector3 bMin, out Vector3 bMax);
            return aMin.x <= bMax.x && aMax.x >= bMin.x && aMin.y <= bMax.y && aMax.y >= bMin.y && aMin.z <= bMax.z && aMax.z >= bMin.z;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            var hits = new List<Collider>();
            foreach (Collider c in _colliders)
            {
                if (!Live(c) || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                c.Bounds(out Vector3 min, out Vector3 max);
                var closest = new Vector3(Math.Clamp(position.x, min.x, max.x), Math.Clamp(position.y, min.y, max.y), Math.Clamp(position.z, min.z, max.z));
                if (Vector3.Distance(closest, position) <= radius) hits.Add(c);
            }
            return hits.ToArray();
        }

        // The nearest collider that the ray enters; one that holds the origin is not entered.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            foreach (Collider c in _colliders)
            {
                if (!Live(c)) continue;
                c.Bounds(out Vector3 min, out Vector3 max);
                float enter = 0f, exit = float.MaxValue;
                bool inside = true;
                for (int axis = 0; axis < 3; axis++)
                {
                    float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
                    float d = axis == 0 ? dir.x : axis == 1 ? dir.y : dir.z;
                    float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
                    float hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
                    if (o < lo || o > hi) inside = false;
                    if (Math.Abs(d) < 1e-6f) { if (o < lo || o > hi) { enter = float.MaxValue; break; } continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (inside || enter > exit || enter > best) continue;
                best = enter;
                hitInfo = new RaycastHit { collider = c };
            }
            return hitInfo.collider != null;
        }
    }
}
