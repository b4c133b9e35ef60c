// Stand-in for a UI Toolkit runtime panel (IPanel, picking, focus, pointer capture, scale from PanelSettings),
// RuntimePanelUtils and PointerCaptureHelper. Each frame (EngineHost.FrameStarting) sends GeometryChangedEvent
// to elements whose style-derived rect changed.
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

        // For EngineHost.Reset.
        internal static void ResetAll() => panels.Clear();

        // Panel pixels per panel unit; ScaleWithScreenSize matches the screen width to the reference width.
        internal float scale => settings != null && settings.scaleMode == PanelScaleMode.ScaleWithScreenSize && settings.referenceResolution.x > 0
            ? Screen.width / (float)settings.referenceResolution.x : 1f;

        /// <summary>
        /// Follows from scale, which compares only the screen width with the reference width.
        /// Unity's ScaleWithScreenSize also weighs the height through the screen match mode
        /// settings, so a panel can get another size here than in Unity.
        /// </summary>
        internal Vector2 size => new Vector2(Screen.width, Screen.height) / scale;

        // Topmost element under the point: later siblings before earlier ones, children before parents;
        // display:none subtrees and PickingMode.Ignore elements are skipped.
        public VisualElement Pick(Vector2 point) => Pick(visualTree, point);

        private static VisualElement Pick(VisualElement e, Vector2 point)
        {
            if (!e.IsDisplayed()) return null;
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
            // Only the old handler is told. Unity also sends a PointerCaptureEvent to the new
            // handler, which never arrives in this stub.
            if (old != null) old.SendEvent(new PointerCaptureOutEvent { target = old });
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
            foreach (Panel p in panels.ToArray()) p.SendGeometryEvents();
        }

        private void SendGeometryEvents()
        {
            if (dirty.Count == 0) return;
            var queue = new Queue<VisualElement>(dirty);
            var seen = new HashSet<VisualElement>();
            dirty.Clear();
            while (queue.Count > 0)
            {
                VisualElement e = queue.Dequeue();
                if (e.elementPanel != this || !seen.Add(e)) continue;
                Rect r = e.layout;
                if (e.laidOut && e.lastLayout == r) continue;
                e.laidOut = true;
                e.lastLayout = r;
                e.SendEvent(new GeometryChangedEvent { target = e });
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

        public static void ReleasePointer(this IEventHandler handler, int pointerId)
        {
            if (HasPointerCapture(handler, pointerId)) Panel.Of(handler).SetCapture(pointerId, null);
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
        public static VisualElement KeyDown(IPanel panel, KeyCode keyCode)
        {
            VisualElement target = panel.focusController.focusedElement as VisualElement ?? panel.visualTree;
            Keyboard kb = Keyboard.current;
            Send(target, new KeyDownEvent
            {
                keyCode = keyCode,
                ctrlKey = Held(kb, Key.LeftCtrl, Key.RightCtrl),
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
            return new T
            {
                position = position,
                pointerId = pointerId,
                button = button,
                clickCount = clickCount,
                altKey = Held(Keyboard.current, Key.LeftAlt, Key.RightAlt),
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
