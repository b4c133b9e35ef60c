// Stand-in for the UI Toolkit controls: TextElement/Label, Button (clicked on ClickEvent or NavigationSubmitEvent),
// BaseField<T> (value setter sends ChangeEvent<T> while in a panel, as in Unity), TextField, Slider, Toggle and
// TemplateContainer. No drawing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UIElements
{
    public class TextElement : VisualElement
    {
        public TextElement() { AddToClassList("unity-text-element"); }
        public virtual string text { get; set; } = "";
    }

    public class Label : TextElement
    {
        public Label() : this("") { }
        public Label(string text) { this.text = text; AddToClassList("unity-label"); }
    }

    public class Button : TextElement
    {
        public Button() : this(null) { }

        public Button(Action clickEvent)
        {
            clicked += clickEvent;
            focusable = true;
            AddToClassList("unity-button");
            RegisterCallback<ClickEvent>(e => Activate());
            RegisterCallback<NavigationSubmitEvent>(e => Activate());
        }

        public event Action clicked;

        private void Activate()
        {
            if (enabledInHierarchy) clicked?.Invoke();
        }
    }

    /// <summary>
    /// Declares no members here, whereas Unity's interface carries value and SetValueWithoutNotify,
    /// so calling those needs a BaseField reference.
    /// </summary>
    public interface INotifyValueChanged<T>
    {
    }

    public static class INotifyValueChangedExtensions
    {
        public static bool RegisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (!(control is CallbackEventHandler handler)) return false;
            handler.RegisterCallback(callback);
            return true;
        }
    }

    public abstract class BaseField<TValueType> : VisualElement, INotifyValueChanged<TValueType>
    {
        protected TValueType rawValue;

        protected BaseField(string label)
        {
            this.label = label;
            focusable = true;
            AddToClassList("unity-base-field");
        }

        /// <summary>
        /// Only stored: unlike Unity's BaseField, no Label child element is created or shown for
        /// it.
        /// </summary>
        public string label { get; set; }

        public virtual TValueType value
        {
            get => rawValue;
            set
            {
                TValueType previous = rawValue;
                SetValueWithoutNotify(value);
                if (panel == null || EqualityComparer<TValueType>.Default.Equals(previous, rawValue)) return;
                ChangeEvent<TValueType> e = ChangeEvent<TValueType>.GetPooled(previous, rawValue);
                e.target = this;
                SendEvent(e);
            }
        }

        public virtual void SetValueWithoutNotify(TValueType newValue) { rawValue = newValue; }
    }

    // A delayed field takes typed text (PanelInput.Type) into value on Enter or when it loses focus.
    public class TextField : BaseField<string>
    {
        internal string pendingText;

        public TextField() : this(null) { }

        public TextField(string label) : base(label)
        {
            rawValue = "";
            AddToClassList("unity-text-field");
            RegisterCallback<KeyDownEvent>(e => { if (e.keyCode == KeyCode.Return || e.keyCode == KeyCode.KeypadEnter) Commit(); });
            RegisterCallback<FocusOutEvent>(e => Commit());
        }

        public bool isDelayed { get; set; }

        private void Commit()
        {
            if (pendingText == null) return;
            string t = pendingText;
            pendingText = null;
            value = t;
        }
    }

    // The value is kept within the range (default 0..10), in either direction.
    public class Slider : BaseField<float>
    {
        private float low, high;

        public Slider() : this(null) { }

        public Slider(string label, float start = 0f, float end = 10f) : base(label)
        {
            low = start;
            high = end;
            AddToClassList("unity-slider");
        }

        public float lowValue { get => low; set { low = value; SetValueWithoutNotify(rawValue); } }
        public float highValue { get => high; set { high = value; SetValueWithoutNotify(rawValue); } }

        public override void SetValueWithoutNotify(float newValue)
        {
            base.SetValueWithoutNotify(Mathf.Clamp(newValue, Mathf.Min(low, high), Mathf.Max(low, high)));
        }
    }

    // A click or submit flips the value.
    public class Toggle : BaseField<bool>
    {
        public Toggle() : this(null) { }

        public Toggle(string label) : base(label)
        {
            AddToClassList("unity-toggle");
            RegisterCallback<ClickEvent>(e => Flip());
            RegisterCallback<NavigationSubmitEvent>(e => Flip());
        }

        private void Flip()
        {
            if (enabledInHierarchy) value = !value;
        }
    }

    public class TemplateContainer : VisualElement
    {
        public TemplateContainer() { }
    }
}
