// Stand-in for the Input System devices (Mouse, Keyboard, Pointer). There are no OS events: the host sets the
// state between frames (Mouse.SetPosition/SetButton/AddScroll, Keyboard.SetKey or a control's SetPressed), and
// each EngineHost.FrameStarting takes the frame boundary used by wasPressedThisFrame/wasReleasedThisFrame,
// delta and scroll.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash, LeftBracket, RightBracket,
        Minus, Equals, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, AltGr = RightAlt, LeftCtrl, RightCtrl,
        LeftMeta, RightMeta, LeftWindows = LeftMeta, RightWindows = RightMeta, LeftApple = LeftMeta, RightApple = RightMeta,
        LeftCommand = LeftMeta, RightCommand = RightMeta, ContextMenu, Escape, LeftArrow, RightArrow, UpArrow, DownArrow,
        Backspace, PageDown, PageUp, Home, End, Insert, Delete, CapsLock, NumLock, PrintScreen, ScrollLock, Pause,
        NumpadEnter, NumpadDivide, NumpadMultiply, NumpadPlus, NumpadMinus, NumpadPeriod, NumpadEquals,
        Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public abstract class InputDevice
    {
        private static readonly List<InputDevice> devices = new List<InputDevice>();

        static InputDevice()
        {
            EngineHost.FrameStarting += () => { foreach (InputDevice d in devices.ToArray()) d.OnFrameBoundary(); };
        }

        protected InputDevice() { devices.Add(this); }

        public virtual void MakeCurrent() { }
        internal abstract void OnFrameBoundary();
    }

    public class Pointer : InputDevice
    {
        private static Pointer s_Current;
        private Vector2 pendingDelta;

        public static Pointer current { get => s_Current ?? (s_Current = Mouse.current); set => s_Current = value; }

        public Vector2Control position { get; } = new Vector2Control();
        public Vector2Control delta { get; } = new Vector2Control();
        public ButtonControl press { get; } = new ButtonControl();

        public override void MakeCurrent() { current = this; }

        // Host side: the pointer moves; delta reports the movement since the last frame boundary.
        public void SetPosition(Vector2 value)
        {
            pendingDelta += value - position.ReadValue();
            position.SetValue(value);
        }

        internal override void OnFrameBoundary()
        {
            press.Roll();
            delta.SetValue(pendingDelta);
            pendingDelta = Vector2.zero;
        }
    }

    public class Mouse : Pointer
    {
        private static Mouse s_Current = new Mouse();
        private Vector2 pendingScroll;

        // Setting a mouse also makes it the current Pointer.
        public static new Mouse current
        {
            get => s_Current;
            set
            {
                s_Current = value;
                if (value != null) Pointer.current = value;
            }
        }

        public ButtonControl leftButton => press;
        public ButtonControl rightButton { get; } = new ButtonControl();
        public ButtonControl middleButton { get; } = new ButtonControl();
        public Vector2Control scroll { get; } = new Vector2Control();

        public override void MakeCurrent() { current = this; }

        // Host side: 0 = left, 1 = right, 2 = middle.
        public void SetButton(int button, bool pressed) => (button == 0 ? leftButton : button == 1 ? rightButton : middleButton).SetPressed(pressed);

        public void AddScroll(Vector2 value) { pendingScroll += value; }

        internal override void OnFrameBoundary()
        {
            base.OnFrameBoundary();
            rightButton.Roll();
            middleButton.Roll();
            scroll.SetValue(pendingScroll);
            pendingScroll = Vector2.zero;
        }
    }

    public class Keyboard : InputDevice
    {
        private readonly Dictionary<Key, KeyControl> keys = new Dictionary<Key, KeyControl>();

        public static Keyboard current { get; set; } = new Keyboard();

        public KeyControl this[Key key]
        {
            get
            {
                if (!keys.TryGetValue(key, out KeyControl k)) keys[key] = k = new KeyControl(key);
                return k;
            }
        }

        public override void MakeCurrent() { current = this; }

        // Host side.
        public void SetKey(Key key, bool pressed) => this[key].SetPressed(pressed);

        internal override void OnFrameBoundary()
        {
            foreach (KeyControl k in keys.Values) k.Roll();
        }

        public KeyControl aKey => this[Key.A];
        public KeyControl cKey => this[Key.C];
        public KeyControl sKey => this[Key.S];
        public KeyControl vKey => this[Key.V];
        public KeyControl xKey => this[Key.X];
        public KeyControl yKey => this[Key.Y];
        public KeyControl zKey => this[Key.Z];
        public KeyControl spaceKey => this[Key.Space];
        public KeyControl enterKey => this[Key.Enter];
        public KeyControl numpadEnterKey => this[Key.NumpadEnter];
        public KeyControl tabKey => this[Key.Tab];
        public KeyControl escapeKey => this[Key.Escape];
        public KeyControl backspaceKey => this[Key.Backspace];
        public KeyControl deleteKey => this[Key.Delete];
        public KeyControl leftArrowKey => this[Key.LeftArrow];
        public KeyControl rightArrowKey => this[Key.RightArrow];
        public KeyControl upArrowKey => this[Key.UpArrow];
        public KeyControl downArrowKey => this[Key.DownArrow];
        public KeyControl leftShiftKey => this[Key.LeftShift];
        public KeyControl rightShiftKey => this[Key.RightShift];
        public KeyControl leftCtrlKey => this[Key.LeftCtrl];
        public KeyControl rightCtrlKey => this[Key.RightCtrl];
        public KeyControl leftAltKey => this[Key.LeftAlt];
        public KeyControl rightAltKey => this[Key.RightAlt];
        public KeyControl leftCommandKey => this[Key.LeftCommand];
        public KeyControl rightCommandKey => this[Key.RightCommand];
        public KeyControl leftMetaKey => this[Key.LeftMeta];
        public KeyControl rightMetaKey => this[Key.RightMeta];
    }
}
