// Stand-in for Unity's static services and attributes (Debug, Time, Input, Cursor, Application,
// Resources, JsonUtility, RenderSettings, Gizmos, SerializeField, Header, Space, Tooltip, Range,
// RequireComponent) and for the serializer's rules on which fields it keeps and copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode { None, A, D, F, S, W, F10, Escape, LeftShift, Keypad2, Keypad8, Mouse0, Mouse4, Mouse5 }
    public enum CursorLockMode { None, Locked }
    public enum PrimitiveType { Cube }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public Type m_Type0; public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; } }

    public static class Debug
    {
        public static void Log(object message) => EngineHost.Write("log", message?.ToString());
        public static void LogWarning(object message) => EngineHost.Write("warning", message?.ToString());
        /// <summary>
        /// The context object is ignored here, while in Unity it is the object the editor
        /// highlights when the logged message is selected; the same holds for LogError below.
        /// </summary>
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => EngineHost.Write("error", message?.ToString());
        public static void LogError(object message, Object context) => LogError(message);
        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which shows the ray as a line in the Scene
        /// view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Time
    {
        public static float deltaTime => EngineHost.FrameTime * EngineHost.timeScale;
        public static float time => EngineHost.time;
        public static float realtimeSinceStartup => EngineHost.unscaledTime;
        public static float timeScale { get => EngineHost.timeScale; set => EngineHost.timeScale = value; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _wanted = new HashSet<KeyCode>(), _previous = new HashSet<KeyCode>();
        static float _mouseX, _mouseY, _nextMouseX, _nextMouseY;

        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _held.Contains(key) && !_previous.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !_held.Contains(key) && _previous.Contains(key);

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X": return _mouseX;
                case "Mouse Y": return _mouseY;
                default: throw new ArgumentException($"Input Axis {axisName} is not setup.");
            }
        }

        /// <summary>Host: the key is held from the next frame on, or released.</summary>
        public static void SetKey(KeyCode key, bool held) { if (held) _wanted.Add(key); else _wanted.Remove(key); }

        /// <summary>Host: the mouse moves by this much during the next frame.</summary>
        public static void MoveMouse(float x, float y) { _nextMouseX += x; _nextMouseY += y; }

        internal static void NextFrame()
        {
            _previous.Clear(); _previous.UnionWith(_held);
            _held.Clear(); _held.UnionWith(_wanted);
            _mouseX = _nextMouseX; _mouseY = _nextMouseY;
            _nextMouseX = _nextMouseY = 0;
        }

        internal static void Reset()
        {
            _held.Clear(); _wanted.Clear(); _previous.Clear();
            _mouseX = _mouseY = _nextMouseX = _nextMouseY = 0;
        }
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Application
    {
        public static string persistentDataPath => EngineHost.PersistentDataPath;
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => EngineHost.LoadResource(path) as T;
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Material skybox { get; set; }

        internal static void Reset() { fog = false; fogEndDistance = 300f; skybox = null; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint)
        {
            var json = new StringBuilder("{");
            string separator = prettyPrint ? "\n    " : "";
            bool first = true;
            foreach (FieldInfo field in SerializedFields.Fields(obj.GetType()))
            {
                object value = field.GetValue(obj);
                string text = value switch
                {
                    string s => JsonSerializer.Serialize(s),
                    bool b => b ? "true" : "false",
                    float f => f.ToString("0.0##########", CultureInfo.InvariantCulture),
                    IFormattable number => number.ToString(null, CultureInfo.InvariantCulture),
                    _ => null,
                };
                // Fields holding null, arrays, lists or nested objects are left out of the text in
                // this stub, while Unity's JsonUtility writes arrays, lists and nested
                // serializable objects.
                if (text == null) continue;
                json.Append(first ? "" : ",").Append(separator).Append('"').Append(field.Name).Append(prettyPrint ? "\": " : "\":").Append(text);
                first = false;
            }
            return json.Append(prettyPrint ? "\n}" : "}").ToString();
        }

        public static T FromJson<T>(string json)
        {
            var result = (T)Activator.CreateInstance(typeof(T), true);
            using JsonDocument document = JsonDocument.Parse(json);
            foreach (FieldInfo field in SerializedFields.Fields(typeof(T)))
            {
                if (!document.RootElement.TryGetProperty(field.Name, out JsonElement element)) continue;
                // Any field that is not a string or bool is read as a number here, while Unity's
                // JsonUtility also fills arrays, lists and nested serializable objects.
                object value = field.FieldType == typeof(string) ? element.GetString()
                    : field.FieldType == typeof(bool) ? element.GetBoolean()
                    : Convert.ChangeType(element.GetDouble(), field.FieldType, CultureInfo.InvariantCulture);
                field.SetValue(result, value);
            }
            return result;
        }
    }

    // The serializer's rules: which fields are kept, empty collections for null ones, and the
    // field copy that Instantiate makes, with references into the copied hierarchy re-pointed.
    internal static class SerializedFields
    {
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        internal static void FillEmpty(object target)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                if (f.FieldType == typeof(string)) f.SetValue(target, "");
                else if (f.FieldType.IsArray) f.SetValue(target, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(f.FieldType));
            }
        }

        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                // Plain objects other than arrays and generic lists are passed on as they are, so
                // original and copy share them here, while Unity's Instantiate gives the copy its
                // own copy of each serializable class value.
                case Object o: return map.TryGetValue(o, out Object copy) ? copy : o;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(Remap(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(Remap(item, map));
                    return newList;
                default: return value;
            }
        }
    }
}
