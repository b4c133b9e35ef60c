/*
 * Connects a native menu bar to Unity. Install registers a managed callback with the plugin once
 * and then calls the native Install, while SetMenu and the Set* methods forward tokens and values
 * to the plugin. Each native menu selection reaches HandleNativeCommand, which decodes the UTF-8
 * token and raises OnMenuCommand. Only the MacBundle backend calls into the plugin; for any other
 * backend every call is a no-op, Install returns 0 and GetVersion returns an empty string.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Native bridge: receives menu command tokens from the native plugin and invokes <see cref="OnMenuCommand"/>.
/// </summary>
public static class CWMenuBarBridge
{
    public static CWMenuBarBackend Backend;

    static CWMenuBarBackend Resolve()
    {
        if (Backend != CWMenuBarBackend.None) return Backend;
        return CWMenuBarBackend.MacBundle;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void MenuCommandCallback(IntPtr utf8Token);

    /// <summary>
    /// Holding the delegate in a static field keeps the garbage collector from reclaiming it while
    /// the plugin still holds its function pointer; Install assigns it only when it is null.
    /// </summary>
    public static MenuCommandCallback HeldCallback;

    static void NativeSetCallback(MenuCommandCallback cb)
    {
        switch (Resolve())
        {
            case CWMenuBarBackend.MacBundle:  CWMenuBarNativeMac.SetCallback(cb); break;
        }
    }

    public static event Action<string> OnMenuCommand;

    public static int Install()
    {
        if (HeldCallback == null)
        {
            HeldCallback = HandleNativeCommand;
            NativeSetCallback(HeldCallback);
        }
        switch (Resolve())
        {
            case CWMenuBarBackend.MacBundle:  return CWMenuBarNativeMac.Install();
            default:                         return 0;
        }
    }

    public static void Uninstall()
    {
        switch (Resolve())
        {
            case CWMenuBarBackend.MacBundle:  CWMenuBarNativeMac.Uninstall(); break;
        }
        // The native side receives null before the managed reference is dropped, so it is not left
        // pointing at a delegate that may be collected.
        NativeSetCallback(null);
        HeldCallback = null;
    }

    public static void SetMenu(string json)
    {
        switch (Resolve())
        {
            case CWMenuBarBackend.MacBundle:  CWMenuBarNativeMac.SetMenuJson(json); break;
        }
    }

    public static void SetEnabled(string token, bool enabled)
    {
        switch (Resolve())
        {
            case CWMenuBarBackend.MacBundle:  CWMenuBarNativeMac.SetItemEnabled(token, enabled ? 1 : 0); break;
        }
    }

    public static void SetChecked(string token, bool isChecked)
    {
        switch (Resolve())
        {
            case CWMenuBarBackend.MacBundle:  CWMenuBarNativeMac.SetItemChecked(token, isChecked ? 1 : 0); break;
        }
    }

    public static void SetLabel(string token, string label)
    {
        switch (Resolve())
        {
            case CWMenuBarBackend.MacBundle:  CWMenuBarNativeMac.SetItemLabel(token, label); break;
        }
    }

    public static string GetVersion()
    {
        IntPtr p;
        switch (Resolve())
        {
            case CWMenuBarBackend.MacBundle:  p = CWMenuBarNativeMac.Version(); break;
            default:                         p = IntPtr.Zero; break;
        }
        return p != IntPtr.Zero ? Marshal.PtrToStringAnsi(p) : string.Empty;
    }

    /// <summary>
    /// The attribute lets native code call this static method on ahead-of-time compiled platforms
    /// such as IL2CPP.
    /// </summary>
    [AOT.MonoPInvokeCallback(typeof(MenuCommandCallback))]
    static void HandleNativeCommand(IntPtr utf8Token)
    {
        if (utf8Token == IntPtr.Zero) return;
        string token = PtrToStringUTF8(utf8Token);
        if (string.IsNullOrEmpty(token)) return;
        // The event is copied to a local so that a handler removed between the null check and the
        // call cannot cause a null invocation.
        var cb = OnMenuCommand;
        if (cb != null) cb(token);
    }

    static string PtrToStringUTF8(IntPtr p)
    {
        if (p == IntPtr.Zero) return null;
        int len = 0;
        while (Marshal.ReadByte(p, len) != 0) len++;
        if (len == 0) return string.Empty;
        byte[] buf = new byte[len];
        Marshal.Copy(p, buf, 0, len);
        return System.Text.Encoding.UTF8.GetString(buf);
    }
}
