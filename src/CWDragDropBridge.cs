/*
 * Connects managed code to a native drag-and-drop plugin. The chosen backend selects the entry
 * points, and None falls back to the macOS bundle. Install registers a managed callback with the
 * plugin. When the plugin calls it, the callback reads a UTF-8, newline-separated path string,
 * drops blank entries and raises OnFilesDropped. Uninstall unhooks the plugin and clears the
 * callback, so a later Install registers it again. The Windows class answers every call with 0 or
 * a null pointer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Native bridge: receives paths from the plugin and invokes <see cref="OnFilesDropped"/>.
/// </summary>
public static class CWDragDropBridge
{
    /// <summary>
    /// Cdecl matches the calling convention the native side uses to call back with a pointer to a
    /// NUL-terminated UTF-8 string.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void NativePathsCallback(IntPtr utf8Paths);

    /// <summary>
    /// Native code holds only a function pointer, so this static reference keeps the delegate from
    /// being garbage collected while the hook is installed.
    /// </summary>
    public static NativePathsCallback HeldCallback;
    public static CWDragDropBackend Backend;

    /// <summary>
    /// An unset backend (None) resolves to MacBundle, so every call reaches some plugin even if no
    /// receiver assigned one.
    /// </summary>
    static CWDragDropBackend Resolve()
    {
        if (Backend != CWDragDropBackend.None) return Backend;
        return CWDragDropBackend.MacBundle;
    }

    static void NativeSetCallback(NativePathsCallback cb)
    {
        switch (Resolve())
        {
            case CWDragDropBackend.MacBundle:   CWDragDropNativeMac.SetCallback(cb); break;
            case CWDragDropBackend.WindowsDLL: CWDragDropNativeWindows.SetCallback(cb); break;
        }
    }

    public static event System.Action<string[]> OnFilesDropped;

    /// <summary>
    /// Registers the callback only once per install cycle, then returns the plugin's own result;
    /// the receiver treats 1 as success. An unknown backend gives 0.
    /// </summary>
    public static int Install()
    {
        if (HeldCallback == null)
        {
            HeldCallback = HandleNativePaths;
            NativeSetCallback(HeldCallback);
        }
        switch (Resolve())
        {
            case CWDragDropBackend.MacBundle:   return CWDragDropNativeMac.Install();
            case CWDragDropBackend.WindowsDLL: return CWDragDropNativeWindows.Install();
            default:                           return 0;
        }
    }

    public static void Uninstall()
    {
        switch (Resolve())
        {
            case CWDragDropBackend.MacBundle:   CWDragDropNativeMac.Uninstall(); break;
            case CWDragDropBackend.WindowsDLL: CWDragDropNativeWindows.Uninstall(); break;
        }
        // Clearing the native callback before dropping the managed reference stops the plugin from
        // calling a delegate that is about to be collected.
        NativeSetCallback(null);
        HeldCallback = null;
    }

    public static string GetVersion()
    {
        IntPtr p;
        switch (Resolve())
        {
            case CWDragDropBackend.MacBundle:   p = CWDragDropNativeMac.Version(); break;
            case CWDragDropBackend.WindowsDLL: p = CWDragDropNativeWindows.Version(); break;
            default:                           p = IntPtr.Zero; break;
        }
        // A null pointer, as the Windows backend always returns, gives an empty string rather than
        // null.
        return p != IntPtr.Zero ? Marshal.PtrToStringAnsi(p) : string.Empty;
    }

    /// <summary>
    /// Required so ahead-of-time compiled builds can expose this static method as a native function
    /// pointer.
    /// </summary>
    [AOT.MonoPInvokeCallback(typeof(NativePathsCallback))]
    static void HandleNativePaths(IntPtr utf8Paths)
    {
        if (utf8Paths == IntPtr.Zero) return;

        string joined = PtrToStringUTF8(utf8Paths);
        if (string.IsNullOrEmpty(joined)) return;

        // Example: "a.png\r\nb.png\n" splits into "a.png\r", "b.png" and "", and the loop keeps
        // "a.png" and "b.png". A part that was only "\r" becomes empty and is skipped.
        string[] parts = joined.Split('\n');
        var list = new List<string>(parts.Length);
        for (int i = 0; i < parts.Length; i++)
        {
            string part = parts[i];
            if (string.IsNullOrEmpty(part)) continue;
            if (part.Length > 0 && part[part.Length - 1] == '\r')
                part = part.Substring(0, part.Length - 1);
            if (!string.IsNullOrEmpty(part)) list.Add(part);
        }
        if (list.Count == 0) return;

        // Copying the event to a local means an unsubscribe that races with this call can't leave
        // a null to invoke.
        var cb = CWDragDropBridge.OnFilesDropped;
        cb?.Invoke(list.ToArray());
    }

    /// <summary>
    /// Measures the string up to its NUL byte, copies that many bytes and decodes them as UTF-8;
    /// Marshal.PtrToStringAnsi would misread non-ASCII paths on some platforms.
    /// </summary>
    static string PtrToStringUTF8(IntPtr p)
    {
        if (p == IntPtr.Zero) return null;
        int len = 0;
        while (Marshal.ReadByte(p, len) != 0) len++;
        if (len == 0) return string.Empty;
        byte[] buf = new byte[len];
        Marshal.Copy(p, buf, 0, len);
        return Encoding.UTF8.GetString(buf);
    }
}

/// <summary>
/// P/Invoke wrappers over the CWDragAndDrop native library; each public method forwards straight to
/// its export.
/// </summary>
public static class CWDragDropNativeMac
{
    const string LIB = "CWDragAndDrop";

    [DllImport(LIB, EntryPoint = "CWDragAndDrop_SetCallback")]
    static extern void CWDragAndDrop_SetCallback(CWDragDropBridge.NativePathsCallback cb);

    [DllImport(LIB, EntryPoint = "CWDragAndDrop_Install")]
    static extern int CWDragAndDrop_Install();

    [DllImport(LIB, EntryPoint = "CWDragAndDrop_Uninstall")]
    static extern void CWDragAndDrop_Uninstall();

    [DllImport(LIB, EntryPoint = "CWDragAndDrop_Version")]
    static extern IntPtr CWDragAndDrop_Version();

    public static void SetCallback(CWDragDropBridge.NativePathsCallback cb) => CWDragAndDrop_SetCallback(cb);
    public static int Install()   => CWDragAndDrop_Install();
    public static void Uninstall() => CWDragAndDrop_Uninstall();
    public static IntPtr Version() => CWDragAndDrop_Version();
}

/// <summary>
/// Accepts and ignores the callback and reports 0 from Install, so a receiver using this backend
/// never counts as installed.
/// </summary>
public static class CWDragDropNativeWindows
{
    public static void SetCallback(CWDragDropBridge.NativePathsCallback cb)
    {
    }
    public static int Install() => 0;
    public static void Uninstall() { }
    public static IntPtr Version() => IntPtr.Zero;
}
