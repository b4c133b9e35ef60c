// Stand-in for UI Toolkit events: EventBase/EventBase<T> (GetPooled makes a fresh event), pointer, click,
// key-down, change, focus-out, geometry and navigation-submit events with their public properties.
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

        public void StopPropagation() { isPropagationStopped = true; }
        /// <summary>
        /// Does nothing here; Unity's Dispose returns the event to its pool.
        /// </summary>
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
    }

    // Pointer and mouse events: position is in panel space; localPosition follows the current target.
    public abstract class PointerEventBase<T> : EventBase<T>, IPointerEvent where T : PointerEventBase<T>, new()
    {
        public int pointerId { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; }
        private Vector3 m_Position;
        private bool hasPosition;
        public Vector3 position { get => m_Position; set { m_Position = value; hasPosition = true; } }
        public Vector3 localPosition { get; set; }
        public Vector3 deltaPosition { get; set; }
        public bool altKey { get; set; }

        internal override void OnCurrentTargetChanged()
        {
            if (hasPosition && currentTarget is VisualElement ve) localPosition = position - (Vector3)ve.worldBound.position;
        }
    }

    public sealed class PointerDownEvent : PointerEventBase<PointerDownEvent> { }
    public sealed class PointerMoveEvent : PointerEventBase<PointerMoveEvent> { }
    public sealed class PointerUpEvent : PointerEventBase<PointerUpEvent> { }
    public sealed class ClickEvent : PointerEventBase<ClickEvent> { }
    public sealed class PointerEnterEvent : PointerEventBase<PointerEnterEvent> { public PointerEnterEvent() { bubbles = false; } }
    public sealed class PointerLeaveEvent : PointerEventBase<PointerLeaveEvent> { public PointerLeaveEvent() { bubbles = false; } }

    /// <summary>
    /// Has no pointerId or relatedTarget, unlike Unity's capture-out event.
    /// </summary>
    public sealed class PointerCaptureOutEvent : EventBase<PointerCaptureOutEvent> { }

    public sealed class KeyDownEvent : EventBase<KeyDownEvent>
    {
        public KeyCode keyCode { get; set; }
        public bool ctrlKey { get; set; }
        public bool commandKey { get; set; }
    }

    public sealed class ChangeEvent<T> : EventBase<ChangeEvent<T>>
    {
        public T previousValue { get; set; }
        public T newValue { get; set; }
        public static ChangeEvent<T> GetPooled(T previousValue, T newValue) => new ChangeEvent<T> { previousValue = previousValue, newValue = newValue };
    }

    /// <summary>
    /// Carries no oldRect or newRect, unlike Unity's GeometryChangedEvent.
    /// </summary>
    public sealed class GeometryChangedEvent : EventBase<GeometryChangedEvent>
    {
        public GeometryChangedEvent() { bubbles = false; tricklesDown = false; }
    }

    public sealed class FocusOutEvent : EventBase<FocusOutEvent> { }

    public sealed class NavigationSubmitEvent : EventBase<NavigationSubmitEvent> { }
}
