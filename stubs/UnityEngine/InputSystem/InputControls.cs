// Stand-in for the Input System controls reached through Mouse/Keyboard/Pointer (ButtonControl, KeyControl,
// Vector2Control). SetPressed/SetValue are the host side; the owning device rolls the frame boundary.
using UnityEngine;

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        private bool pressed, atBoundary, atPreviousBoundary;

        public bool isPressed => pressed;
        public bool wasPressedThisFrame => pressed && !atPreviousBoundary;

        public void SetPressed(bool value) { pressed = value; }

        internal void Roll()
        {
            atPreviousBoundary = atBoundary;
            atBoundary = pressed;
        }
    }

    public class KeyControl : ButtonControl { }

    public class Vector2Control
    {
        private Vector2 value;
        public Vector2 ReadValue() => value;
        public void SetValue(Vector2 v) { value = v; }
    }
}
