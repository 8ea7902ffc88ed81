// Stand-in for Unity UI (UnityEngine.UI Image, Button, Slider; UnityEngine.Events UnityEvent;
// UnityEngine.EventSystems EventSystem), TextMesh Pro's TextMeshProUGUI and the
// UnityEngine.Serialization namespace. They hold what the scripts set; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        /// <summary>
        /// The old name is dropped in this stub, so nothing saved under it is read back, unlike
        /// Unity, which loads such data into the renamed field.
        /// </summary>
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void Invoke() { foreach (UnityAction call in _listeners.ToArray()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        [SerializeField] private Sprite _sprite;
        public Sprite sprite { get => _sprite; set => _sprite = value; }
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Slider : MonoBehaviour
    {
        [SerializeField] private float _maxValue = 1f;
        [SerializeField] private float _value;
        public float maxValue { get => _maxValue; set { _maxValue = value; _value = Math.Clamp(_value, 0f, _maxValue); } }
        /// <summary>
        /// The lower bound is fixed at 0 here, while Unity's Slider clamps to a settable minValue.
        /// </summary>
        public float value { get => _value; set => _value = Math.Clamp(value, 0f, _maxValue); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static readonly List<EventSystem> _systems = new List<EventSystem>();
        public static EventSystem current => _systems.Count > 0 ? _systems[0] : null;
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        private void OnEnable() => _systems.Add(this);
        private void OnDisable() => _systems.Remove(this);
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        [UnityEngine.SerializeField] private string _text = "";
        public string text { get => _text; set => _text = value; }
    }
}
