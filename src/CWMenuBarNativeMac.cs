/*
 * Exposes the native CWMenuBar library's macOS menu-bar functions to C#. Each public method
 * forwards to one imported native function, first turning string arguments into null-terminated
 * UTF-8 byte arrays. Menu items are addressed by token strings.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public static class CWMenuBarNativeMac
{
    const string LIB = "CWMenuBar";

    [DllImport(LIB)] static extern void CWMenuBar_SetCallback(CWMenuBarBridge.MenuCommandCallback cb);
    [DllImport(LIB)] static extern int  CWMenuBar_Install();
    [DllImport(LIB)] static extern void CWMenuBar_Uninstall();
    [DllImport(LIB)] static extern void CWMenuBar_SetMenuJson(byte[] utf8Json);
    [DllImport(LIB)] static extern void CWMenuBar_SetItemEnabled(byte[] token, int enabled);
    [DllImport(LIB)] static extern void CWMenuBar_SetItemChecked(byte[] token, int checkedState);
    [DllImport(LIB)] static extern void CWMenuBar_SetItemLabel(byte[] token, byte[] utf8Label);
    [DllImport(LIB)] static extern IntPtr CWMenuBar_Version();

    static byte[] ToUtf8(string s)
    {
        // A null or empty string becomes a single zero byte, so native code gets an empty
        // terminated string instead of a null array.
        if (string.IsNullOrEmpty(s)) return new byte[1];
        int count = System.Text.Encoding.UTF8.GetByteCount(s);
        // One extra byte holds the terminator: for "é", count is 2 and the array length is 3.
        byte[] b = new byte[count + 1];
        System.Text.Encoding.UTF8.GetBytes(s, 0, s.Length, b, 0);
        b[count] = 0;
        return b;
    }

    public static void SetCallback(CWMenuBarBridge.MenuCommandCallback cb) => CWMenuBar_SetCallback(cb);
    public static int Install() => CWMenuBar_Install();
    public static void Uninstall() => CWMenuBar_Uninstall();
    public static void SetMenuJson(string json) => CWMenuBar_SetMenuJson(ToUtf8(json));
    public static void SetItemEnabled(string token, int enabled) => CWMenuBar_SetItemEnabled(ToUtf8(token), enabled);
    public static void SetItemChecked(string token, int checkedState) => CWMenuBar_SetItemChecked(ToUtf8(token), checkedState);
    public static void SetItemLabel(string token, string label) => CWMenuBar_SetItemLabel(ToUtf8(token), ToUtf8(label));
    /// <summary>
    /// The raw pointer is passed back unread, so turning it into a string is left to the caller.
    /// </summary>
    public static IntPtr Version() => CWMenuBar_Version();
}
