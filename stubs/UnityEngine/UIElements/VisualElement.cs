// Stand-in for UI Toolkit's element tree: CallbackEventHandler (callbacks; dispatch trickles down from the root,
// runs at the target, then bubbles up), Focusable/FocusController, VisualElement (hierarchy, class list, inline
// style, rects taken from the inline style as there is no layout engine, panel, focus) and Q.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UIElements
{
    public interface IEventHandler
    {
        void SendEvent(EventBase e);
        void HandleEvent(EventBase evt);
    }

    public enum TrickleDown { NoTrickleDown, TrickleDown }

    public delegate void EventCallback<in TEventType>(TEventType evt);

    public abstract class CallbackEventHandler : IEventHandler
    {
        private sealed class Entry
        {
            public Type type;
            public Delegate callback;
            public Action<EventBase> invoke;
            public bool trickle;
        }

        private readonly List<Entry> callbacks = new List<Entry>();

        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown) where TEventType : EventBase<TEventType>, new()
        {
            bool trickle = useTrickleDown == TrickleDown.TrickleDown;
            if (callback != null && Find(typeof(TEventType), callback, trickle) < 0)
            {
                callbacks.Add(new Entry { type = typeof(TEventType), callback = callback, invoke = e => callback((TEventType)e), trickle = trickle });
            }
        }

        public void UnregisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown) where TEventType : EventBase<TEventType>, new()
        {
            int i = Find(typeof(TEventType), callback, useTrickleDown == TrickleDown.TrickleDown);
            if (i >= 0) callbacks.RemoveAt(i);
        }

        private int Find(Type type, Delegate callback, bool trickle)
        {
            return callbacks.FindIndex(c => c.type == type && c.trickle == trickle && c.callback.Equals(callback));
        }

        public abstract void SendEvent(EventBase e);

        // At the target both phases run: trickle-down callbacks first, then bubble-up ones.
        public virtual void HandleEvent(EventBase evt)
        {
            Invoke(evt, true);
            Invoke(evt, false);
        }

        internal void Invoke(EventBase evt, bool trickle)
        {
            evt.currentTarget = this;
            foreach (Entry c in callbacks.ToArray())
            {
                if (c.trickle == trickle && c.type == evt.GetType() && callbacks.Contains(c)) c.invoke(evt);
            }
        }
    }

    public abstract class Focusable : CallbackEventHandler
    {
        public abstract FocusController focusController { get; }
        public virtual bool focusable { get; set; }
        public virtual bool canGrabFocus => focusable;

        // As in Unity, focusing an element that cannot take focus blurs the focused one.
        public virtual void Focus()
        {
            if (focusController != null) focusController.SwitchFocus(canGrabFocus ? this : null);
        }
    }

    public class FocusController
    {
        public Focusable focusedElement { get; private set; }

        /// <summary>
        /// Only a FocusOutEvent reaches the element that loses focus. Unity also sends it a
        /// BlurEvent and sends FocusInEvent and FocusEvent to the element that gains focus; none of
        /// these is sent here.
        /// </summary>
        internal void SwitchFocus(Focusable f)
        {
            Focusable old = focusedElement;
            if (old == f) return;
            focusedElement = f;
            if (old != null) old.SendEvent(new FocusOutEvent { target = old });
        }
    }

    public class VisualElement : Focusable
    {
        private readonly List<VisualElement> children = new List<VisualElement>();
        private readonly List<string> classes = new List<string>();
        internal readonly List<StyleSheet> sheets = new List<StyleSheet>();
        private VisualElement hierarchyParent;
        internal Panel elementPanel;
        internal Rect lastLayout;
        internal bool laidOut;

        public VisualElement()
        {
            style = new IStyle(this);
            resolvedStyle = new IResolvedStyle(this);
        }

        public string name { get; set; }
        public string tooltip { get; set; }
        public PickingMode pickingMode { get; set; }
        public IStyle style { get; }
        public IResolvedStyle resolvedStyle { get; }
        public Action<MeshGenerationContext> generateVisualContent { get; set; }
        public IPanel panel => elementPanel;
        public override FocusController focusController => elementPanel?.focusController;
        public override bool canGrabFocus => focusable && elementPanel != null && enabledInHierarchy && IsDisplayed();
        public VisualElementStyleSheetSet styleSheets => new VisualElementStyleSheetSet(this);

        private bool enabledSelf = true;
        public bool enabledInHierarchy => enabledSelf && (hierarchyParent == null || hierarchyParent.enabledInHierarchy);
        public void SetEnabled(bool value) { enabledSelf = value; }

        // ---- hierarchy (logical children go to contentContainer, as in Unity) ----
        public VisualElement parent => hierarchyParent;
        public virtual VisualElement contentContainer => this;
        public Hierarchy hierarchy => new Hierarchy(this);
        private bool IsContainer => contentContainer == this;
        public int childCount => IsContainer ? children.Count : contentContainer.childCount;
        public int IndexOf(VisualElement element) => IsContainer ? children.IndexOf(element) : contentContainer.IndexOf(element);
        public void Add(VisualElement child) => Insert(childCount, child);

        public void Insert(int index, VisualElement element)
        {
            if (IsContainer) hierarchy.Insert(index, element);
            else contentContainer.Insert(index, element);
        }

        public void Remove(VisualElement element)
        {
            if (IsContainer) hierarchy.Remove(element);
            else contentContainer.Remove(element);
        }

        public void Clear()
        {
            if (IsContainer) hierarchy.Clear();
            else contentContainer.Clear();
        }

        public void RemoveFromHierarchy()
        {
            if (hierarchyParent != null) hierarchyParent.hierarchy.Remove(this);
        }

        public bool Contains(VisualElement child)
        {
            for (VisualElement e = child; e != null; e = e.hierarchyParent)
            {
                if (e == this) return true;
            }
            return false;
        }

        public struct Hierarchy
        {
            private readonly VisualElement owner;

            internal Hierarchy(VisualElement owner) { this.owner = owner; }

            public int childCount => owner.children.Count;
            public VisualElement this[int index] => owner.children[index];
            public IEnumerable<VisualElement> Children() => owner.children.ToArray();

            public void Insert(int index, VisualElement child)
            {
                if (child == null) throw new ArgumentNullException(nameof(child));
                if (child == owner || child.Contains(owner)) throw new InvalidOperationException("Cannot insert an element into itself or its descendants");
                if (child.hierarchyParent == owner)
                {
                    int old = owner.children.IndexOf(child);
                    owner.children.RemoveAt(old);
                    owner.children.Insert(old < index ? index - 1 : index, child);
                    return;
                }
                child.RemoveFromHierarchy();
                owner.children.Insert(index, child);
                child.hierarchyParent = owner;
                SetPanel(child, owner.elementPanel);
                owner.MarkGeometryDirty();
            }

            public void Remove(VisualElement child)
            {
                if (child == null || child.hierarchyParent != owner) throw new ArgumentException("This VisualElement is not my child");
                RemoveAt(owner.children.IndexOf(child));
            }

            public void RemoveAt(int index)
            {
                VisualElement child = owner.children[index];
                owner.children.RemoveAt(index);
                child.hierarchyParent = null;
                SetPanel(child, null);
                owner.MarkGeometryDirty();
            }

            public void Clear()
            {
                while (owner.children.Count > 0) RemoveAt(owner.children.Count - 1);
            }
        }

        internal static void SetPanel(VisualElement e, Panel p)
        {
            if (e.elementPanel == p) return;
            e.elementPanel?.OnDetach(e);
            e.elementPanel = p;
            e.laidOut = false;
            p?.MarkDirty(e);
            foreach (VisualElement c in e.children.ToArray()) SetPanel(c, p);
        }

        // ---- class list ----
        public void AddToClassList(string className)
        {
            if (!string.IsNullOrEmpty(className) && !classes.Contains(className)) classes.Add(className);
        }

        public void RemoveFromClassList(string className) => classes.Remove(className);
        public bool ClassListContains(string cls) => classes.Contains(cls);
        public IEnumerable<string> GetClasses() => classes.ToArray();

        public void EnableInClassList(string className, bool enable)
        {
            if (enable) AddToClassList(className);
            else RemoveFromClassList(className);
        }

        // ---- rects: no layout engine; inline left/top/right/bottom/width/height in px or % of the parent ----
        internal void MarkGeometryDirty() => elementPanel?.MarkDirty(this);

        internal bool IsDisplayed() => style.display.keyword != StyleKeyword.Undefined || style.display.value != DisplayStyle.None;

        private static float Len(StyleLength v, float basis)
        {
            if (v.keyword != StyleKeyword.Undefined) return float.NaN;
            return v.value.unit == LengthUnit.Percent ? basis * v.value.value / 100f : v.value.value;
        }

        private static float Len0(StyleLength v, float basis) { float f = Len(v, basis); return float.IsNaN(f) ? 0f : f; }
        private static float Px0(StyleFloat v) => v.keyword == StyleKeyword.Undefined ? v.value : 0f;

        private static float Size(StyleLength size, float basis, float a, float b, bool absolute)
        {
            float s = Len(size, basis);
            if (float.IsNaN(s)) s = absolute && !float.IsNaN(a) && !float.IsNaN(b) ? basis - a - b : 0f;
            return Mathf.Max(0f, s);
        }

        public Rect layout
        {
            get
            {
                if (elementPanel != null && elementPanel.visualTree == this) return new Rect(Vector2.zero, elementPanel.size);
                if (!IsDisplayed()) return new Rect(0f, 0f, 0f, 0f);
                Rect pc = hierarchyParent != null ? hierarchyParent.contentRect : new Rect(0f, 0f, 0f, 0f);
                bool abs = style.position.keyword == StyleKeyword.Undefined && style.position.value == Position.Absolute;
                float l = Len(style.left, pc.width), r = Len(style.right, pc.width);
                float t = Len(style.top, pc.height), b = Len(style.bottom, pc.height);
                float w = Size(style.width, pc.width, l, r, abs);
                float h = Size(style.height, pc.height, t, b, abs);
                float mx = Len(style.maxWidth, pc.width), mn = Len(style.minWidth, pc.width);
                if (mx < w) w = mx;
                if (mn > w) w = mn;
                float x = !float.IsNaN(l) ? l : abs && !float.IsNaN(r) ? pc.width - r - w : 0f;
                float y = !float.IsNaN(t) ? t : abs && !float.IsNaN(b) ? pc.height - b - h : 0f;
                return new Rect(x, y, w, h);
            }
        }

        public Rect contentRect
        {
            get
            {
                Rect r = layout;
                float pl = Len0(style.paddingLeft, r.width) + Px0(style.borderLeftWidth);
                float pr = Len0(style.paddingRight, r.width) + Px0(style.borderRightWidth);
                float pt = Len0(style.paddingTop, r.width) + Px0(style.borderTopWidth);
                float pb = Len0(style.paddingBottom, r.width) + Px0(style.borderBottomWidth);
                return new Rect(pl, pt, Mathf.Max(0f, r.width - pl - pr), Mathf.Max(0f, r.height - pt - pb));
            }
        }

        public Rect worldBound
        {
            get
            {
                Rect r = layout;
                if (hierarchyParent != null) r.position += hierarchyParent.worldBound.position;
                return r;
            }
        }

        // ---- events ----
        public override void SendEvent(EventBase e)
        {
            // Dispatch runs at once even when the target has no panel. In Unity,
            // VisualElement.SendEvent passes the event to its panel, so an element outside any
            // panel gets no event.
            if (e == null) return;
            VisualElement target = e.target as VisualElement ?? this;
            if ((e is PointerDownEvent || e is PointerMoveEvent || e is PointerUpEvent) && target.elementPanel != null
                && target.elementPanel.GetCapture(((IPointerEvent)e).pointerId) is VisualElement capturing)
            {
                target = capturing;
            }
            e.target = target;
            var path = new List<VisualElement>();
            for (VisualElement p = target.hierarchyParent; p != null; p = p.hierarchyParent) path.Add(p);
            if (e.tricklesDown)
            {
                for (int i = path.Count - 1; i >= 0 && !e.isPropagationStopped; i--) path[i].Invoke(e, true);
            }
            if (!e.isPropagationStopped) target.HandleEvent(e);
            if (e.bubbles)
            {
                for (int i = 0; i < path.Count && !e.isPropagationStopped; i++) path[i].Invoke(e, false);
            }
            e.currentTarget = null;
        }
    }

    public struct VisualElementStyleSheetSet
    {
        private readonly VisualElement owner;
        internal VisualElementStyleSheetSet(VisualElement owner) { this.owner = owner; }
        public bool Contains(StyleSheet styleSheet) => owner.sheets.Contains(styleSheet);

        public void Add(StyleSheet styleSheet)
        {
            if (styleSheet == null) throw new ArgumentNullException(nameof(styleSheet));
            if (!owner.sheets.Contains(styleSheet)) owner.sheets.Add(styleSheet);
        }
    }

    // Q: depth-first over the element and its descendants, matching name, class and type.
    public static class UQueryExtensions
    {
        public static VisualElement Q(this VisualElement e, string name = null, string className = null) => Q<VisualElement>(e, name, className);

        public static T Q<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
        {
            if (e == null) return null;
            var stack = new Stack<VisualElement>();
            stack.Push(e);
            while (stack.Count > 0)
            {
                VisualElement v = stack.Pop();
                if (v is T t && (name == null || v.name == name) && (className == null || v.ClassListContains(className))) return t;
                for (int i = v.hierarchy.childCount - 1; i >= 0; i--) stack.Push(v.hierarchy[i]);
            }
            return null;
        }
    }
}
