// Stand-in for the UI Toolkit controls: TextElement/Label, Button (clicked on ClickEvent or NavigationSubmitEvent),
// BaseField<T> (value setter sends ChangeEvent<T> while in a panel, as in Unity), TextField, sliders, Toggle,
// DropdownField, number fields, ProgressBar, Foldout, ScrollView, Image and TemplateContainer. No drawing.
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

    public class Clickable
    {
        public event Action clicked;
        public Clickable(Action handler) { clicked = handler; }
        internal void Invoke() => clicked?.Invoke();
    }

    public class Button : TextElement
    {
        public Button() : this(null) { }

        public Button(Action clickEvent)
        {
            clickable = new Clickable(clickEvent);
            focusable = true;
            AddToClassList("unity-button");
            RegisterCallback<ClickEvent>(e => Activate());
            RegisterCallback<NavigationSubmitEvent>(e => Activate());
        }

        public Clickable clickable { get; set; }

        public event Action clicked
        {
            add
            {
                if (clickable == null) clickable = new Clickable(value);
                else clickable.clicked += value;
            }
            remove { if (clickable != null) clickable.clicked -= value; }
        }

        private void Activate()
        {
            if (enabledInHierarchy) clickable?.Invoke();
        }
    }

    public interface INotifyValueChanged<T>
    {
        T value { get; set; }
        void SetValueWithoutNotify(T newValue);
    }

    public static class INotifyValueChangedExtensions
    {
        public static bool RegisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (!(control is CallbackEventHandler handler)) return false;
            handler.RegisterCallback(callback);
            return true;
        }

        public static bool UnregisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (!(control is CallbackEventHandler handler)) return false;
            handler.UnregisterCallback(callback);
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
        public bool multiline { get; set; }
        public bool isReadOnly { get; set; }
        public bool isPasswordField { get; set; }
        public int maxLength { get; set; } = -1;
        public string text => pendingText ?? value;

        private void Commit()
        {
            if (pendingText == null) return;
            string t = pendingText;
            pendingText = null;
            value = t;
        }
    }

    public enum SliderDirection { Horizontal, Vertical }

    public abstract class BaseSlider<TValueType> : BaseField<TValueType> where TValueType : IComparable<TValueType>
    {
        private TValueType low, high;

        protected BaseSlider(string label, TValueType start, TValueType end) : base(label)
        {
            low = start;
            high = end;
            AddToClassList("unity-base-slider");
        }

        public TValueType lowValue { get => low; set { low = value; SetValueWithoutNotify(rawValue); } }
        public TValueType highValue { get => high; set { high = value; SetValueWithoutNotify(rawValue); } }
        public SliderDirection direction { get; set; }
        public bool showInputField { get; set; }
        public bool inverted { get; set; }
        public float pageSize { get; set; }

        // The value is kept within the range, in either direction.
        public override void SetValueWithoutNotify(TValueType newValue)
        {
            bool up = low.CompareTo(high) <= 0;
            TValueType min = up ? low : high, max = up ? high : low;
            base.SetValueWithoutNotify(newValue.CompareTo(min) < 0 ? min : newValue.CompareTo(max) > 0 ? max : newValue);
        }
    }

    public class Slider : BaseSlider<float>
    {
        public Slider() : this(null) { }
        public Slider(float start, float end) : this(null, start, end) { }
        public Slider(string label, float start = 0f, float end = 10f) : base(label, start, end) { AddToClassList("unity-slider"); }
    }

    public class SliderInt : BaseSlider<int>
    {
        public SliderInt() : this(null) { }
        public SliderInt(int start, int end) : this(null, start, end) { }
        public SliderInt(string label, int start = 0, int end = 10) : base(label, start, end) { AddToClassList("unity-slider-int"); }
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

        public string text { get; set; }

        private void Flip()
        {
            if (enabledInHierarchy) value = !value;
        }
    }

    public class DropdownField : BaseField<string>
    {
        public DropdownField() : this(null) { }
        public DropdownField(string label) : base(label) { AddToClassList("unity-dropdown-field"); }
        public DropdownField(List<string> choices, int defaultIndex) : this(null, choices, defaultIndex) { }

        public DropdownField(string label, List<string> choices, int defaultIndex) : this(label)
        {
            this.choices = choices;
            index = defaultIndex;
        }

        public List<string> choices { get; set; } = new List<string>();

        public int index
        {
            get => choices != null ? choices.IndexOf(value) : -1;
            set => this.value = choices != null && value >= 0 && value < choices.Count ? choices[value] : null;
        }
    }

    public class IntegerField : BaseField<int>
    {
        public IntegerField() : this(null) { }
        public IntegerField(string label) : base(label) { AddToClassList("unity-integer-field"); }
        public bool isDelayed { get; set; }
    }

    public class FloatField : BaseField<float>
    {
        public FloatField() : this(null) { }
        public FloatField(string label) : base(label) { AddToClassList("unity-float-field"); }
        public bool isDelayed { get; set; }
    }

    public class ProgressBar : BaseField<float>
    {
        public ProgressBar() : base(null) { AddToClassList("unity-progress-bar"); }
        public float lowValue { get; set; }
        public float highValue { get; set; } = 100f;
        public string title { get; set; }
    }

    // Collapsing hides the content container.
    public class Foldout : BaseField<bool>
    {
        private readonly VisualElement content = new VisualElement { name = "unity-content" };

        public Foldout() : base(null)
        {
            hierarchy.Add(content);
            AddToClassList("unity-foldout");
            SetValueWithoutNotify(true);
        }

        public string text { get; set; }
        public override VisualElement contentContainer => content;

        public override void SetValueWithoutNotify(bool newValue)
        {
            base.SetValueWithoutNotify(newValue);
            content.style.display = newValue ? DisplayStyle.Flex : DisplayStyle.None;
        }
    }

    public enum ScrollViewMode { Vertical, Horizontal, VerticalAndHorizontal }

    public class ScrollView : VisualElement
    {
        private readonly VisualElement content = new VisualElement { name = "unity-content-container" };

        public ScrollView() : this(ScrollViewMode.Vertical) { }

        public ScrollView(ScrollViewMode scrollViewMode)
        {
            mode = scrollViewMode;
            contentViewport = new VisualElement { name = "unity-content-viewport" };
            hierarchy.Add(contentViewport);
            contentViewport.hierarchy.Add(content);
            AddToClassList("unity-scroll-view");
        }

        public ScrollViewMode mode { get; set; }
        public VisualElement contentViewport { get; }
        public override VisualElement contentContainer => content;
        public Vector2 scrollOffset { get; set; }
        public void ScrollTo(VisualElement child) { }
    }

    public class Image : VisualElement
    {
        public Image() { AddToClassList("unity-image"); }
        public Texture image { get; set; }
        public Rect sourceRect { get; set; }
        public Color tintColor { get; set; } = Color.white;
    }

    public class TemplateContainer : VisualElement
    {
        internal float sortingOrder;
        public TemplateContainer() { }
        public TemplateContainer(string templateId) { this.templateId = templateId; }
        public string templateId { get; }
    }
}
