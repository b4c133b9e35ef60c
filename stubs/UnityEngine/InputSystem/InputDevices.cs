// Stand-in for the Input System devices (Mouse, Keyboard, Pointer). There are no OS events: the host sets the
// state between frames (Pointer/Mouse.SetPosition, Mouse.SetButton, Keyboard.SetKey or a control's SetPressed),
// and each EngineHost.FrameStarting takes the frame boundary used by wasPressedThisFrame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None,
        V,
        F, Escape,
        LeftAlt, RightAlt, LeftCtrl, RightCtrl,
        LeftMeta, RightMeta, LeftCommand = LeftMeta, RightCommand = RightMeta
    }

    public abstract class InputDevice
    {
        private static readonly List<InputDevice> devices = new List<InputDevice>();

        static InputDevice()
        {
            EngineHost.FrameStarting += () => { foreach (InputDevice d in devices.ToArray()) d.OnFrameBoundary(); };
        }

        protected InputDevice() { devices.Add(this); }

        // For EngineHost.Reset: fresh default devices with nothing pressed.
        internal static void ResetAll()
        {
            devices.Clear();
            Mouse.current = new Mouse();
            Keyboard.current = new Keyboard();
        }

        internal abstract void OnFrameBoundary();
    }

    public class Pointer : InputDevice
    {
        private static Pointer s_Current;

        public static Pointer current { get => s_Current ?? (s_Current = Mouse.current); set => s_Current = value; }

        public Vector2Control position { get; } = new Vector2Control();
        public ButtonControl press { get; } = new ButtonControl();

        // Host side: screen pixels, origin bottom-left.
        public void SetPosition(Vector2 value) => position.SetValue(value);

        internal override void OnFrameBoundary() => press.Roll();
    }

    public class Mouse : Pointer
    {
        private static Mouse s_Current = new Mouse();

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
        private Vector2 pendingScroll;

        // Host side: 0 = left, 1 = right, 2 = middle.
        public void SetButton(int button, bool pressed) => (button == 0 ? leftButton : button == 1 ? rightButton : middleButton).SetPressed(pressed);

        // Host side: the wheel's movement (120 a notch, +y away from the user), read as scroll in the next frame only.
        public void SetScroll(Vector2 delta) => pendingScroll += delta;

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
                if (!keys.TryGetValue(key, out KeyControl k)) keys[key] = k = new KeyControl();
                return k;
            }
        }

        public KeyControl vKey => this[Key.V];
        public KeyControl fKey => this[Key.F];
        public KeyControl escapeKey => this[Key.Escape];
        public KeyControl leftCtrlKey => this[Key.LeftCtrl];
        public KeyControl rightCtrlKey => this[Key.RightCtrl];
        public KeyControl leftCommandKey => this[Key.LeftCommand];
        public KeyControl rightCommandKey => this[Key.RightCommand];

        // Host side.
        public void SetKey(Key key, bool pressed) => this[key].SetPressed(pressed);

        internal override void OnFrameBoundary()
        {
            foreach (KeyControl k in keys.Values) k.Roll();
        }
    }
}
