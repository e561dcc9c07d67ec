// Stand-in for Unity UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): state and events only, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Holds UI state and raises events but draws nothing and reads no input; Invoke calls
    /// listeners from a copy of the list.
    /// </summary>
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();

        public void AddListener(Action call) => listeners.Add(call);

        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke() => listeners.ToArray().ForEach(call => call());
    }

    public class UnityEvent<T>
    {
        readonly List<Action<T>> listeners = new List<Action<T>>();

        public void AddListener(Action<T> call) => listeners.Add(call);

        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke(T value) => listeners.ToArray().ForEach(call => call(value));
    }

    static class ArrayEach
    {
        internal static void ForEach<T>(this T[] items, Action<T> action) => Array.ForEach(items, action);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public bool supportRichText = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        /// <summary>
        /// Sets the size to one by one, not to the sprite's pixel size as Unity does.
        /// </summary>
        public void SetNativeSize()
        {
            if (sprite != null && transform is RectTransform rect)
            {
                rect.sizeDelta = Vector2.one;
            }
        }
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public bool interactable = true;

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Slider : MonoBehaviour
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        public float minValue;
        public float maxValue = 1f;

        [SerializeField]
        float m_Value;

        public SliderEvent onValueChanged { get; } = new SliderEvent();

        /// <summary>Setting a new value, kept within min and max, raises onValueChanged.</summary>
        public float value
        {
            get => m_Value;
            set
            {
                var clamped = Mathf.Clamp(value, minValue, maxValue);
                if (clamped != m_Value)
                {
                    m_Value = clamped;
                    onValueChanged.Invoke(clamped);
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
