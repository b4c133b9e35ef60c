// Stand-in for UI Toolkit events: EventBase/EventBase<T> (GetPooled makes a fresh event), pointer, click, wheel,
// keyboard, change, focus, geometry, panel and navigation events with their public properties.
using System;
using UnityEngine;

namespace UnityEngine.UIElements
{
    public abstract class EventBase : IDisposable
    {
        private IEventHandler m_CurrentTarget;

        public IEventHandler target { get; set; }
        public IEventHandler currentTarget
        {
            get => m_CurrentTarget;
            internal set { m_CurrentTarget = value; OnCurrentTargetChanged(); }
        }
        public bool bubbles { get; protected set; } = true;
        public bool tricklesDown { get; protected set; } = true;
        public bool isPropagationStopped { get; private set; }
        public bool isImmediatePropagationStopped { get; private set; }
        public bool isDefaultPrevented { get; private set; }
        public long timestamp { get; } = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

        public void StopPropagation() { isPropagationStopped = true; }
        public void StopImmediatePropagation() { isPropagationStopped = true; isImmediatePropagationStopped = true; }
        public void PreventDefault() { isDefaultPrevented = true; }
        public void Dispose() { }
        internal virtual void OnCurrentTargetChanged() { }
    }

    public abstract class EventBase<T> : EventBase where T : EventBase<T>, new()
    {
        public static T GetPooled() => new T();
    }

    public interface IPointerEvent
    {
        int pointerId { get; }
        Vector3 position { get; }
        Vector3 localPosition { get; }
    }

    // Pointer and mouse events: position is in panel space; localPosition follows the current target.
    public abstract class PointerEventBase<T> : EventBase<T>, IPointerEvent where T : PointerEventBase<T>, new()
    {
        public int pointerId { get; set; }
        public string pointerType { get; set; } = "mouse";
        public bool isPrimary { get; set; } = true;
        public int button { get; set; }
        public int pressedButtons { get; set; }
        public int clickCount { get; set; }
        private Vector3 m_Position;
        private bool hasPosition;
        public Vector3 position { get => m_Position; set { m_Position = value; hasPosition = true; } }
        public Vector3 localPosition { get; set; }
        public Vector3 deltaPosition { get; set; }
        public bool altKey { get; set; }
        public bool ctrlKey { get; set; }
        public bool shiftKey { get; set; }
        public bool commandKey { get; set; }
        public bool actionKey => ctrlKey;

        internal override void OnCurrentTargetChanged()
        {
            if (hasPosition && currentTarget is VisualElement ve) localPosition = position - (Vector3)ve.worldBound.position;
        }
    }

    public sealed class PointerDownEvent : PointerEventBase<PointerDownEvent> { }
    public sealed class PointerMoveEvent : PointerEventBase<PointerMoveEvent> { }
    public sealed class PointerUpEvent : PointerEventBase<PointerUpEvent> { }
    public sealed class PointerCancelEvent : PointerEventBase<PointerCancelEvent> { }
    public sealed class ClickEvent : PointerEventBase<ClickEvent> { }
    public sealed class PointerEnterEvent : PointerEventBase<PointerEnterEvent> { public PointerEnterEvent() { bubbles = false; } }
    public sealed class PointerLeaveEvent : PointerEventBase<PointerLeaveEvent> { public PointerLeaveEvent() { bubbles = false; } }

    public sealed class WheelEvent : PointerEventBase<WheelEvent>
    {
        public Vector3 delta { get; set; }
    }

    public sealed class PointerCaptureEvent : EventBase<PointerCaptureEvent> { public int pointerId { get; set; } }
    public sealed class PointerCaptureOutEvent : EventBase<PointerCaptureOutEvent> { public int pointerId { get; set; } }

    public abstract class KeyboardEventBase<T> : EventBase<T> where T : KeyboardEventBase<T>, new()
    {
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public bool altKey { get; set; }
        public bool ctrlKey { get; set; }
        public bool shiftKey { get; set; }
        public bool commandKey { get; set; }
        public bool actionKey => ctrlKey;
    }

    public sealed class KeyDownEvent : KeyboardEventBase<KeyDownEvent> { }
    public sealed class KeyUpEvent : KeyboardEventBase<KeyUpEvent> { }

    public sealed class ChangeEvent<T> : EventBase<ChangeEvent<T>>
    {
        public T previousValue { get; set; }
        public T newValue { get; set; }
        public static ChangeEvent<T> GetPooled(T previousValue, T newValue) => new ChangeEvent<T> { previousValue = previousValue, newValue = newValue };
    }

    public sealed class GeometryChangedEvent : EventBase<GeometryChangedEvent>
    {
        public Rect oldRect { get; set; }
        public Rect newRect { get; set; }
        public GeometryChangedEvent() { bubbles = false; tricklesDown = false; }
    }

    public abstract class FocusEventBase<T> : EventBase<T> where T : FocusEventBase<T>, new()
    {
        public Focusable relatedTarget { get; set; }
    }

    public sealed class FocusInEvent : FocusEventBase<FocusInEvent> { }
    public sealed class FocusOutEvent : FocusEventBase<FocusOutEvent> { }
    public sealed class FocusEvent : FocusEventBase<FocusEvent> { public FocusEvent() { bubbles = false; } }
    public sealed class BlurEvent : FocusEventBase<BlurEvent> { public BlurEvent() { bubbles = false; } }

    public abstract class PanelChangedEventBase<T> : EventBase<T> where T : PanelChangedEventBase<T>, new()
    {
        public IPanel originPanel { get; set; }
        public IPanel destinationPanel { get; set; }
        protected PanelChangedEventBase() { bubbles = false; tricklesDown = false; }
    }

    public sealed class AttachToPanelEvent : PanelChangedEventBase<AttachToPanelEvent> { }
    public sealed class DetachFromPanelEvent : PanelChangedEventBase<DetachFromPanelEvent> { }

    public sealed class NavigationSubmitEvent : EventBase<NavigationSubmitEvent> { }
    public sealed class NavigationCancelEvent : EventBase<NavigationCancelEvent> { }
}
