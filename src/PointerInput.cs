/*
 * These helpers read the Input System's current pointer. When no pointer device exists, each one
 * returns a neutral value, zero or false, so callers need no null check of their own.
 */
using UnityEngine;
using UnityEngine.InputSystem;

// Mouse, pen or touch through the Input System's shared pointer.
public static class PointerInput
{
    public static bool HasDevice() { return Pointer.current != null; }
    public static Vector2 Position() { return Pointer.current != null ? Pointer.current.position.ReadValue() : Vector2.zero; }
    public static bool WasPressedThisFrame() { return Pointer.current != null && Pointer.current.press.wasPressedThisFrame; }
    public static bool IsPressed() { return Pointer.current != null && Pointer.current.press.isPressed; }
}
