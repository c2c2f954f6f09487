// Stands in for the engine's UI controls and their events (UnityEngine.UI, UnityEngine.Events), Canvas and Sprite.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public int ListenerCount { get { return listeners.Count; } }
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public int ListenerCount { get { return listeners.Count; } }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Canvas has no members here, while Unity's has render mode, sorting and scaling settings.
    /// </summary>
    public class Canvas : Behaviour { }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture ? texture.name : string.Empty };
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public int verticesDirtyCount;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        /// <summary>
        /// This only counts calls, whereas Unity's queues the graphic for a mesh rebuild.
        /// </summary>
        public virtual void SetVerticesDirty() { verticesDirtyCount++; }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = string.Empty;
        public int fontSize = 14;
        public TextAnchor alignment = TextAnchor.UpperLeft;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool value;
        private ToggleGroup toggleGroup;

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set
            {
                if (toggleGroup != null) toggleGroup.toggles.Remove(this);
                toggleGroup = value;
                if (value != null) value.toggles.Add(this);
            }
        }

        /// <summary>Raises onValueChanged when the value changes; turning one on turns the others of its group off.</summary>
        public bool isOn
        {
            get { return value; }
            // Here the group turns the others off whatever the active state, and switching the
            // only on toggle off is never refused. Unity's group refuses that unless
            // allowSwitchOff is set.
            set
            {
                if (this.value == value) return;
                this.value = value;
                if (value && toggleGroup != null)
                    foreach (Toggle other in toggleGroup.toggles.ToArray())
                        if (other != this) other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0f;
        public float maxValue = 1f;
        private float current;

        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (current == v) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        public class OnChangeEvent : UnityEvent<string> { }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public OnValidateInput onValidateInput;
        public ContentType contentType = ContentType.Standard;
        public int characterLimit;
        private string current = string.Empty;

        /// <summary>Raises onValueChanged only when the text changes.</summary>
        public string text
        {
            get { return current; }
            // The text is stored as given. Unity's setter also cuts it to characterLimit and runs
            // it through validation.
            set
            {
                string v = value ?? string.Empty;
                if (current == v) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>Types one character as the keyboard would: the validator may replace it, or drop it with '\0'.</summary>
        public void TypeChar(char ch)
        {
            if (characterLimit > 0 && current.Length >= characterLimit) return;
            // Alphanumeric here keeps any Unicode letter or digit, whereas Unity's validator
            // accepts only ASCII letters and digits.
            if (onValidateInput != null) ch = onValidateInput(current, current.Length, ch);
            else if (contentType == ContentType.Alphanumeric && !char.IsLetterOrDigit(ch)) ch = '\0';
            if (ch == '\0') return;
            text = current + ch;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
    }
    public class VerticalLayoutGroup : UIBehaviour { }
    public class ContentSizeFitter : UIBehaviour { }
}
