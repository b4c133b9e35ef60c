/*
 * Drives the program's native menu and clipboard libraries through their host-side exports, with
 * the program set up by the ProgramTests base at size 16. A key equivalent is delivered, and one
 * engine step follows so the fired command is handled before the painted texel is read. A file
 * list placed on the clipboard reads back until an image replaces it. Check marks and labels set
 * through CWMenuBarBridge are read back from the menu's JSON description.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using UnityEngine;
using Xunit;

// What the OS side of the native stand-ins holds and delivers: a menu key equivalent, a copied file
// list, the menu's check marks and labels; the program started as the host starts it.
public class NativeStandInTests : ProgramTests
{
    [DllImport("CWMenuBar")] static extern int CWMenuBar_DeliverKey(byte[] utf8Key, byte[] utf8Modifiers);
    [DllImport("CWMenuBar")] static extern IntPtr CWMenuBar_GetMenuJson();
    [DllImport("CWClipboard")] static extern int CWClipboard_SetFilePathsUtf8(byte[] utf8Paths);

    public NativeStandInTests() : base(16) { }

    static byte[] Utf8(string s) => Encoding.UTF8.GetBytes(s + "\0");

    /// <summary>
    /// Returns what the export reports, 1 when an item fired and 0 otherwise. The step lets the
    /// command take effect before the caller checks.
    /// </summary>
    static int Key(string key, string modifiers)
    {
        int fired = CWMenuBar_DeliverKey(Utf8(key), Utf8(modifiers));
        EngineHost.Step();
        return fired;
    }

    /// <summary>
    /// Texel (3,3) of the first paint manager's result texture.
    /// </summary>
    static Color Result() =>
        UnityEngine.Object.FindObjectOfType<PaintEngine>().GetPaintManagerByIndex(0).GetResultTexture(true).GetPixel(3, 3);

    [Fact]
    public void CtrlKeysFireTheirEnabledMenuItems()
    {
        UnityEngine.Object.FindObjectOfType<AppManager>().LoadSquare();
        UnityEngine.Object.FindObjectOfType<LayerManager>().FillLayer(0, Color.red, null, 1f);
        EngineHost.Step();

        // Ctrl+Z undoes the red fill, leaving white. Shift+Ctrl with "Z" then redoes it.
        Assert.Equal(1, Key("z", "ctrl"));
        Assert.Equal(Color.white, Result());
        Assert.Equal(1, Key("Z", "shift+ctrl"));
        Assert.Equal(Color.red, Result());
        // The same key with alt, or Ctrl+X on a disabled item, fires nothing and leaves the paint
        // as it was.
        Assert.Equal(0, Key("z", "alt"));
        Assert.Equal(0, Key("x", "ctrl")); // Cut stays disabled
        Assert.Equal(Color.red, Result());
    }

    [Fact]
    public void CopiedFilesComeBackUntilAnImageReplacesThem()
    {
        // The blank line between the two paths yields no entry.
        Assert.Equal(1, CWClipboard_SetFilePathsUtf8(Utf8("/tmp/a b.obj\n\n/tmp/c.png")));
        Assert.False(CWClipboardBridge.HasImage());
        Assert.True(CWClipboardBridge.TryGetFilePaths(out var paths));
        Assert.Equal(new[] { "/tmp/a b.obj", "/tmp/c.png" }, paths);

        // Setting an image drops the file list, so neither HasFiles nor TryGetFilePaths sees it.
        Assert.True(CWClipboardBridge.TrySetImageFromPixels(new[] { new Color32(1, 2, 3, 255) }, 1, 1));
        Assert.False(CWClipboardBridge.HasFiles());
        Assert.False(CWClipboardBridge.TryGetFilePaths(out _));
    }

    [Fact]
    public void CheckMarksAndLabelsShowInTheMenuJson()
    {
        CWMenuBarBridge.SetChecked("tool.brush", true);
        CWMenuBarBridge.SetChecked("tool.eraser", true);
        // The later false clears the brush's mark; the eraser's mark stays set.
        CWMenuBarBridge.SetChecked("tool.brush", false);
        CWMenuBarBridge.SetLabel("file.save", "Save \"Robot\"");

        // Flattens the children of every top-level menu into one list.
        var items = JsonDocument.Parse(Marshal.PtrToStringUTF8(CWMenuBar_GetMenuJson())).RootElement.EnumerateArray()
            .SelectMany(m => m.GetProperty("children").EnumerateArray()).ToList();
        // Children without a token are skipped. Single throws if a token is missing or repeated.
        JsonElement Item(string token) => items.Single(c => c.TryGetProperty("token", out var t) && t.GetString() == token);
        Assert.False(Item("tool.brush").GetProperty("checked").GetBoolean());
        Assert.True(Item("tool.eraser").GetProperty("checked").GetBoolean());
        Assert.Equal("Save \"Robot\"", Item("file.save").GetProperty("label").GetString());
        // Labels that were not set keep their defaults.
        Assert.Equal("Save As...", Item("file.saveas").GetProperty("label").GetString());
        Assert.Equal("cmd", Item("file.save").GetProperty("modifiers").GetString());
    }
}
