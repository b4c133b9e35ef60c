// Stand-in for a UI Toolkit runtime panel (IPanel, picking, focus, pointer capture, scale from PanelSettings),
// RuntimePanelUtils, PointerCaptureHelper and the element scheduler. Each frame (EngineHost.FrameStarting) runs
// scheduled items and sends GeometryChangedEvent to elements whose style-derived rect changed.
// PanelInput is the host side (not Unity API): what the player's input module would send to a panel.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace UnityEngine.UIElements
{
    public interface IPanel
    {
        VisualElement visualTree { get; }
        FocusController focusController { get; }
        VisualElement Pick(Vector2 point);
    }

    internal sealed class Panel : IPanel
    {
        private static readonly List<Panel> panels = new List<Panel>();
        private readonly PanelSettings settings;
        private readonly HashSet<VisualElement> dirty = new HashSet<VisualElement>();
        private readonly Dictionary<int, IEventHandler> captures = new Dictionary<int, IEventHandler>();
        internal readonly Dictionary<int, VisualElement> hover = new Dictionary<int, VisualElement>();
        internal readonly Dictionary<int, VisualElement> pressed = new Dictionary<int, VisualElement>();
        internal readonly Dictionary<int, Vector2> lastPosition = new Dictionary<int, Vector2>();

        static Panel()
        {
            EngineHost.FrameStarting += Update;
        }

        internal Panel(PanelSettings settings)
        {
            this.settings = settings;
            visualTree = new VisualElement { name = "rootVisualContainer", pickingMode = PickingMode.Ignore };
            visualTree.elementPanel = this;
            panels.Add(this);
        }

        public VisualElement visualTree { get; }
        public FocusController focusController { get; } = new FocusController();

        // Panel pixels per panel unit.
        internal float scale
        {
            get
            {
                PanelSettings s = settings;
                if (s == null) return 1f;
                float k = s.scale > 0f ? s.scale : 1f;
                if (s.scaleMode == PanelScaleMode.ConstantPhysicalSize) return k * s.fallbackDpi / Mathf.Max(1f, s.referenceDpi);
                if (s.scaleMode != PanelScaleMode.ScaleWithScreenSize || s.referenceResolution.x <= 0 || s.referenceResolution.y <= 0) return k;
                double w = Screen.width / (double)s.referenceResolution.x, h = Screen.height / (double)s.referenceResolution.y;
                double f = s.screenMatchMode == PanelScreenMatchMode.Shrink ? Math.Min(w, h)
                    : s.screenMatchMode == PanelScreenMatchMode.Expand ? Math.Max(w, h)
                    : Math.Pow(2.0, Math.Log(w, 2.0) + (Math.Log(h, 2.0) - Math.Log(w, 2.0)) * s.match);
                return k * (float)f;
            }
        }

        internal Vector2 size => new Vector2(Screen.width, Screen.height) / scale;

        internal void AddDocumentRoot(TemplateContainer root, float sortingOrder)
        {
            root.sortingOrder = sortingOrder;
            int i = 0;
            while (i < visualTree.hierarchy.childCount && !(visualTree.hierarchy[i] is TemplateContainer t && t.sortingOrder > sortingOrder)) i++;
            visualTree.hierarchy.Insert(i, root);
        }

        // Topmost element under the point: later siblings before earlier ones, children before parents;
        // display:none and hidden subtrees and PickingMode.Ignore elements are skipped.
        public VisualElement Pick(Vector2 point) => Pick(visualTree, point);

        private static VisualElement Pick(VisualElement e, Vector2 point)
        {
            if (!e.IsDisplayed() || !e.visible) return null;
            for (int i = e.hierarchy.childCount - 1; i >= 0; i--)
            {
                VisualElement hit = Pick(e.hierarchy[i], point);
                if (hit != null) return hit;
            }
            return e.pickingMode == PickingMode.Position && e.worldBound.Contains(point) ? e : null;
        }

        internal static Panel Of(IEventHandler handler) => (handler as VisualElement)?.elementPanel;

        internal IEventHandler GetCapture(int pointerId) => captures.TryGetValue(pointerId, out IEventHandler h) ? h : null;

        internal void SetCapture(int pointerId, IEventHandler handler)
        {
            IEventHandler old = GetCapture(pointerId);
            if (old == handler) return;
            if (handler == null) captures.Remove(pointerId);
            else captures[pointerId] = handler;
            if (old != null) old.SendEvent(new PointerCaptureOutEvent { pointerId = pointerId, target = old });
            if (handler != null) handler.SendEvent(new PointerCaptureEvent { pointerId = pointerId, target = handler });
        }

        internal void MarkDirty(VisualElement e) => dirty.Add(e);

        internal void OnDetach(VisualElement e)
        {
            foreach (KeyValuePair<int, IEventHandler> c in new List<KeyValuePair<int, IEventHandler>>(captures))
            {
                if (c.Value == e) SetCapture(c.Key, null);
            }
            if (focusController.focusedElement == e) focusController.SwitchFocus(null);
            dirty.Remove(e);
            foreach (int id in new List<int>(hover.Keys)) if (hover[id] == e) hover.Remove(id);
            foreach (int id in new List<int>(pressed.Keys)) if (pressed[id] == e) pressed.Remove(id);
        }

        private static void Update()
        {
            ScheduledItem.Tick((long)(Time.unscaledTime * 1000f));
            foreach (Panel p in panels.ToArray()) p.SendGeometryEvents();
        }

        private void SendGeometryEvents()
        {
            var queue = new Queue<VisualElement>(dirty);
            var seen = new HashSet<VisualElement>();
            dirty.Clear();
            while (queue.Count > 0)
            {
                VisualElement e = queue.Dequeue();
                if (e.elementPanel != this || !seen.Add(e)) continue;
                Rect r = e.layout;
                if (e.laidOut && e.lastLayout == r) continue;
                Rect old = e.laidOut ? e.lastLayout : new Rect(0f, 0f, float.NaN, float.NaN);
                e.laidOut = true;
                e.lastLayout = r;
                e.SendEvent(new GeometryChangedEvent { oldRect = old, newRect = r, target = e });
                foreach (VisualElement c in e.hierarchy.Children()) queue.Enqueue(c);
            }
        }
    }

    public static class RuntimePanelUtils
    {
        // Screen position (top-left origin) to panel coordinates.
        public static Vector2 ScreenToPanel(IPanel panel, Vector2 screenPosition) => panel is Panel p ? screenPosition / p.scale : screenPosition;
    }

    public static class PointerCaptureHelper
    {
        public static bool HasPointerCapture(this IEventHandler handler, int pointerId) => handler != null && Panel.Of(handler)?.GetCapture(pointerId) == handler;
        public static void CapturePointer(this IEventHandler handler, int pointerId) => Panel.Of(handler)?.SetCapture(pointerId, handler);
        public static IEventHandler GetCapturingElement(this IPanel panel, int pointerId) => (panel as Panel)?.GetCapture(pointerId);
        public static void ReleasePointer(this IPanel panel, int pointerId) => (panel as Panel)?.SetCapture(pointerId, null);

        public static void ReleasePointer(this IEventHandler handler, int pointerId)
        {
            if (HasPointerCapture(handler, pointerId)) Panel.Of(handler).SetCapture(pointerId, null);
        }
    }

    public struct TimerState
    {
        public long start;
        public long now;
        public long deltaTime => now - start;
    }

    public interface IVisualElementScheduler
    {
        IVisualElementScheduledItem Execute(Action timerUpdateEvent);
        IVisualElementScheduledItem Execute(Action<TimerState> timerUpdateEvent);
    }

    public interface IVisualElementScheduledItem
    {
        VisualElement element { get; }
        bool isActive { get; }
        void Resume();
        void Pause();
        void ExecuteLater(long delayMs);
        IVisualElementScheduledItem StartingIn(long delayMs);
        IVisualElementScheduledItem Every(long intervalMs);
        IVisualElementScheduledItem Until(Func<bool> stopCondition);
        IVisualElementScheduledItem ForDuration(long durationMs);
    }

    // Runs on the frame tick while its element is in a panel; once, or every interval until stopped.
    internal sealed class ScheduledItem : IVisualElementScheduledItem
    {
        private static readonly List<ScheduledItem> active = new List<ScheduledItem>();
        private readonly Action<TimerState> action;
        private long delay, interval, duration = -1, startTime, lastRun, next = -1;
        private Func<bool> until;

        internal ScheduledItem(VisualElement element, Action<TimerState> action)
        {
            this.element = element;
            this.action = action;
            Resume();
        }

        public VisualElement element { get; }
        public bool isActive => active.Contains(this);
        private static long Now => (long)(Time.unscaledTime * 1000f);

        public void Resume()
        {
            if (!active.Contains(this)) active.Add(this);
            startTime = lastRun = Now;
            next = startTime + delay;
        }

        public void Pause() => active.Remove(this);
        public void ExecuteLater(long delayMs) { delay = delayMs; Resume(); }
        public IVisualElementScheduledItem StartingIn(long delayMs) { delay = delayMs; next = startTime + delayMs; return this; }
        public IVisualElementScheduledItem Every(long intervalMs) { interval = intervalMs; return this; }
        public IVisualElementScheduledItem Until(Func<bool> stopCondition) { until = stopCondition; return this; }
        public IVisualElementScheduledItem ForDuration(long durationMs) { duration = durationMs; return this; }

        internal static void Tick(long now)
        {
            foreach (ScheduledItem it in active.ToArray())
            {
                if (it.element.panel == null || now < it.next || !active.Contains(it)) continue;
                if ((it.until != null && it.until()) || (it.duration >= 0 && now - it.startTime > it.duration))
                {
                    it.Pause();
                    continue;
                }
                it.action(new TimerState { start = it.lastRun, now = now });
                it.lastRun = now;
                if (it.interval > 0) it.next = now + it.interval;
                else it.Pause();
            }
        }
    }

    // Host side: pointer and key input for a panel, as the runtime input module delivers it. Positions are in
    // panel coordinates (RuntimePanelUtils.ScreenToPanel); modifier keys are read from Keyboard.current.
    public static class PanelInput
    {
        public static VisualElement PointerDown(IPanel panel, Vector2 position, int button = 0, int clickCount = 1, int pointerId = 0)
        {
            Panel p = (Panel)panel;
            VisualElement target = Track(p, position, pointerId);
            p.lastPosition[pointerId] = position;
            if (target == null) return null;
            p.pressed[pointerId] = target;
            VisualElement f = target;
            while (f != null && !f.canGrabFocus) f = f.parent;
            if (f != null) f.Focus();
            else p.focusController.SwitchFocus(null);
            Send(target, Make<PointerDownEvent>(position, pointerId, button, clickCount));
            return target;
        }

        public static VisualElement PointerMove(IPanel panel, Vector2 position, int pointerId = 0)
        {
            Panel p = (Panel)panel;
            VisualElement target = Track(p, position, pointerId);
            PointerMoveEvent e = Make<PointerMoveEvent>(position, pointerId, -1, 0);
            if (p.lastPosition.TryGetValue(pointerId, out Vector2 last)) e.deltaPosition = position - last;
            p.lastPosition[pointerId] = position;
            if (target != null) Send(target, e);
            return target;
        }

        // Sends PointerUp, then a ClickEvent to the nearest common ancestor of the pressed and released elements.
        public static VisualElement PointerUp(IPanel panel, Vector2 position, int button = 0, int pointerId = 0)
        {
            Panel p = (Panel)panel;
            VisualElement target = Track(p, position, pointerId);
            p.pressed.TryGetValue(pointerId, out VisualElement down);
            p.pressed.Remove(pointerId);
            if (target == null) return null;
            Send(target, Make<PointerUpEvent>(position, pointerId, button, 1));
            VisualElement common = down;
            while (common != null && !common.Contains(target)) common = common.parent;
            if (common != null) Send(common, Make<ClickEvent>(position, pointerId, button, 1));
            return target;
        }

        // Press and release on the element itself (at its centre), whatever its picking mode or size.
        public static void Click(VisualElement element, int button = 0)
        {
            Vector2 c = element.worldBound.center;
            Send(element, Make<PointerDownEvent>(c, 0, button, 1));
            Send(element, Make<PointerUpEvent>(c, 0, button, 1));
            Send(element, Make<ClickEvent>(c, 0, button, 1));
        }

        // KeyDown to the focused element, else to the panel root.
        public static VisualElement KeyDown(IPanel panel, KeyCode keyCode, char character = '\0')
        {
            VisualElement target = panel.focusController.focusedElement as VisualElement ?? panel.visualTree;
            Keyboard kb = Keyboard.current;
            Send(target, new KeyDownEvent
            {
                keyCode = keyCode,
                character = character,
                altKey = Held(kb, Key.LeftAlt, Key.RightAlt),
                ctrlKey = Held(kb, Key.LeftCtrl, Key.RightCtrl),
                shiftKey = Held(kb, Key.LeftShift, Key.RightShift),
                commandKey = Held(kb, Key.LeftCommand, Key.RightCommand),
            });
            return target;
        }

        // Typing into a field: a delayed field keeps the text until Enter or focus loss, as in Unity.
        public static void Type(TextField field, string text)
        {
            if (field.isDelayed) field.pendingText = text;
            else field.value = text;
        }

        private static bool Held(Keyboard kb, Key a, Key b) => kb != null && (kb[a].isPressed || kb[b].isPressed);

        private static void Send(VisualElement target, EventBase e)
        {
            e.target = target;
            target.SendEvent(e);
        }

        private static T Make<T>(Vector2 position, int pointerId, int button, int clickCount) where T : PointerEventBase<T>, new()
        {
            Keyboard kb = Keyboard.current;
            Mouse m = Mouse.current;
            return new T
            {
                position = position,
                pointerId = pointerId,
                button = button,
                clickCount = clickCount,
                pressedButtons = m == null ? 0 : (m.leftButton.isPressed ? 1 : 0) | (m.rightButton.isPressed ? 2 : 0) | (m.middleButton.isPressed ? 4 : 0),
                altKey = Held(kb, Key.LeftAlt, Key.RightAlt),
                ctrlKey = Held(kb, Key.LeftCtrl, Key.RightCtrl),
                shiftKey = Held(kb, Key.LeftShift, Key.RightShift),
                commandKey = Held(kb, Key.LeftCommand, Key.RightCommand),
            };
        }

        // Capture or pick, moving the hover with PointerLeave/PointerEnter; sets deltaPosition on moves.
        private static VisualElement Track(Panel p, Vector2 position, int pointerId)
        {
            VisualElement target = p.GetCapture(pointerId) as VisualElement ?? p.Pick(position);
            p.hover.TryGetValue(pointerId, out VisualElement old);
            if (old != target)
            {
                for (VisualElement e = old; e != null && (target == null || !e.Contains(target)); e = e.parent) Send(e, Make<PointerLeaveEvent>(position, pointerId, -1, 0));
                var enter = new List<VisualElement>();
                for (VisualElement e = target; e != null && (old == null || !e.Contains(old)); e = e.parent) enter.Add(e);
                for (int i = enter.Count - 1; i >= 0; i--) Send(enter[i], Make<PointerEnterEvent>(position, pointerId, -1, 0));
                p.hover[pointerId] = target;
            }
            return target;
        }
    }
}
