// Stand-in for the Unity engine: UI widgets, text, the event system's selection and the Input
// System's actions, as the game's scripts use them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public class UnityEvent<T>
    {
        private Action<T> listeners;

        public void AddListener(Action<T> call) => listeners += call;

        public void Invoke(T value) => listeners?.Invoke(value);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Slider : Behaviour
    {
        private float current;
        public float minValue;
        public float maxValue = 1f;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        /// <summary>Clamped to the range; a change, also by code, fires onValueChanged.</summary>
        public float value
        {
            get => current;
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (clamped != current)
                {
                    current = clamped;
                    onValueChanged.Invoke(clamped);
                }
            }
        }
    }

    public class Toggle : Behaviour
    {
        private bool on;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get => on;
            set
            {
                if (value != on)
                {
                    on = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        private void OnEnable() => current = this;

        private void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }
}

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// An action by name. The host presses a name or holds a value on it, and every enabled action
    /// of that name sees it, as one key reaches every action bound to it.
    /// </summary>
    public class InputAction
    {
        private static readonly List<InputAction> enabled = new List<InputAction>();
        private static readonly Dictionary<string, object> held = new Dictionary<string, object>();

        public InputAction(string name) => this.name = name;

        public string name { get; }

        public event Action<CallbackContext> started;

        public event Action<CallbackContext> performed;

        public void Enable()
        {
            if (!enabled.Contains(this))
            {
                enabled.Add(this);
            }
        }

        public void Disable() => enabled.Remove(this);

        public T ReadValue<T>() where T : struct => enabled.Contains(this) && held.TryGetValue(name, out object value) && value is T t ? t : default;

        /// <summary>
        /// A press raises started, then performed while the action is still enabled, and nothing
        /// else; Unity's button actions also raise canceled on release, and this class has no such
        /// event.
        /// </summary>
        public static void Press(string name)
        {
            foreach (InputAction action in enabled.Where(a => a.name == name).ToList())
            {
                action.started?.Invoke(new CallbackContext());
                if (enabled.Contains(action))
                {
                    action.performed?.Invoke(new CallbackContext());
                }
            }
        }

        public static void Hold(string name, object value) => held[name] = value;

        internal static void Reset()
        {
            enabled.Clear();
            held.Clear();
        }

        public struct CallbackContext
        {
        }
    }
}
