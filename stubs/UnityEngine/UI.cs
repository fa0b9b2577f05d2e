// Stand-in for the game engine's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems):
// texts, images, buttons, toggles and scroll views, with only the members that the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { MiddleLeft, MiddleCenter }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();

        public void AddListener(Action call) { listeners.Add(call); }
        public void Invoke() { listeners.ForEach(l => l()); }
    }

    public class UnityEvent<T>
    {
        readonly List<Action<T>> listeners = new List<Action<T>>();

        public void AddListener(Action<T> call) { listeners.Add(call); }
        public void Invoke(T value) { listeners.ForEach(l => l(value)); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
        public Color color = Color.white;
        public int fontSize = 14;
        public TextAnchor alignment;
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public readonly UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : MonoBehaviour
    {
        bool value;
        public readonly UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get { return value; }
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public bool vertical = true;
        float position = 1;
        public readonly UnityEvent<Vector2> onValueChanged = new UnityEvent<Vector2>();

        public float verticalNormalizedPosition
        {
            get { return position; }
            // The position here is a stored number that the setter reports at once, only when it
            // changes. Unity instead works it out from where the content sits in the viewport and
            // raises the change event in a later LateUpdate.
            set
            {
                if (position != value)
                {
                    position = value;
                    onValueChanged.Invoke(new Vector2(0, value));
                }
            }
        }
    }

    public static class LayoutUtility
    {
        /// <summary>
        /// The height of the Text on that rect: its lines times its font size.
        /// </summary>
        public static float GetPreferredHeight(RectTransform rect)
        {
            Text text = rect.GetComponent<Text>();
            // Lines are counted only by line breaks, with no wrapping to the rect's width. Unity
            // measures the wrapped text with its font.
            return text == null ? 0 : text.text.Split('\n').Length * text.fontSize;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;

        void OnEnable() { current = this; }

        /// <summary>
        /// The pointer presses the 3D view, never a UI object.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) { return false; }
    }
}
