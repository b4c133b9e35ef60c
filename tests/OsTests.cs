/*
 * Each test starts the whole program through TestSceneSetup with three engine frames, after
 * pointing PlayerPrefs and app data at a fresh temporary folder through environment variables. The
 * tests then act as the OS would: menu clicks and drops arrive through native exports, and
 * clipboard images are set through CWClipboardBridge. Click sends a token and runs one step, so
 * the command is handled before the assertions. Dispose resets the host, clears both variables and
 * removes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;
using Xunit;

// The program started as the host starts it (TestSceneSetup), with the native stand-ins: the OS
// side (a menu click, a drop, the clipboard) is delivered through their host-side exports.
public class OsTests : IDisposable
{
    [DllImport("CWMenuBar")] static extern int CWMenuBar_DeliverClick(byte[] utf8Token);
    [DllImport("CWMenuBar")] static extern IntPtr CWMenuBar_GetMenuJson();
    [DllImport("CWDragAndDrop")] static extern int CWDragAndDrop_DeliverDrop(byte[] utf8Paths);

    readonly string dir = Path.Combine(Path.GetTempPath(), "os-tests-" + Guid.NewGuid().ToString("N"));
    readonly AppManager app;
    readonly ReferenceImageController refs;

    public OsTests()
    {
        Directory.CreateDirectory(dir);
        // Both variables are set before the scene starts, so the program's prefs and data paths
        // land under dir.
        Environment.SetEnvironmentVariable("PAINTTOOL_PLAYERPREFS", Path.Combine(dir, "prefs.txt"));
        Environment.SetEnvironmentVariable("PAINTTOOL_DATA", dir);
        EngineHost.Reset();
        new GameObject("Setup").AddComponent<TestSceneSetup>();
        EngineHost.Run(3);
        app = UnityEngine.Object.FindObjectOfType<AppManager>();
        // Set after setup; the 16x16 texture checked in the copy test follows from it.
        app.defaultResolution = 16;
        refs = UnityEngine.Object.FindObjectOfType<ReferenceImageController>();
    }

    public void Dispose()
    {
        EngineHost.Reset();
        Environment.SetEnvironmentVariable("PAINTTOOL_PLAYERPREFS", null);
        Environment.SetEnvironmentVariable("PAINTTOOL_DATA", null);
        Directory.Delete(dir, true);
    }

    static byte[] Utf8(string s) => Encoding.UTF8.GetBytes(s + "\0");

    // What the OS menu sends when its item (or its key equivalent) is chosen.
    static void Click(string token)
    {
        // The export returns 1 when the token was delivered.
        Assert.Equal(1, CWMenuBar_DeliverClick(Utf8(token)));
        EngineHost.Step();
    }

    static void SetClipboard(int w, int h, Color32 c)
    {
        // Fills a w by h image with one colour.
        Assert.True(CWClipboardBridge.TrySetImageFromPixels(Enumerable.Repeat(c, w * h).ToArray(), w, h));
    }

    static Color Result(int x, int y) =>
        UnityEngine.Object.FindObjectOfType<PaintEngine>().GetPaintManagerByIndex(0).GetResultTexture(true).GetPixel(x, y);

    [Fact]
    public void CtrlVWithModelOpensCappedReferenceAtCursorFromCache()
    {
        app.LoadSquare();
        SetClipboard(600, 300, new Color32(200, 10, 10, 255));
        Mouse.current.SetPosition(new Vector2(500, 400));
        Keyboard.current.SetKey(Key.LeftCtrl, true);
        Keyboard.current.SetKey(Key.V, true);
        EngineHost.Step();
        // Holding the keys alone opens nothing.
        Assert.Empty(refs.windows); // the installed menu owns Ctrl/Cmd+V and sends edit.paste
        Click("edit.paste");

        var win = Assert.Single(refs.windows);
        // The 600x300 image opens at 300x150, keeping its 2:1 shape.
        Assert.Equal((300f, 150f), (win.width, win.height));
        // The window is centred on the cursor. x is 500 minus half of 300. y turns the cursor's
        // 400 around a screen height of 1080, then subtracts half of 150.
        Assert.Equal((500f - 150f, 1080f - 400f - 75f), (win.posX, win.posY));
        Assert.Equal(Path.Combine(dir, "ImageCache"), Path.GetDirectoryName(win.filePath));
        // The cached file keeps the full 600-pixel width, not the window's size.
        Assert.Equal(600, ImageFileLoader.Load(win.filePath).width);
    }

    [Fact]
    public void PasteInEmptySceneStartsPlaneFromImage()
    {
        SetClipboard(4, 2, new Color32(0, 255, 0, 255));
        Click("edit.paste");

        var model = app.modelImporter.currentModel;
        Assert.Equal("Square", model.name);
        Assert.Empty(refs.windows);
        // A 4x2 image makes the plane twice as wide as it is tall, checked to 4 decimal places.
        Assert.Equal(2f * model.transform.localScale.y, model.transform.localScale.x, 4);
        // The pasted image becomes the plane's paint, so texel (5,5) is green.
        Assert.Equal(Color.green, Result(5, 5));
    }

    [Fact]
    public void CopyLayerPutsLayerPixelsOnClipboardWithTrialMark()
    {
        app.LoadSquare();
        UnityEngine.Object.FindObjectOfType<LayerManager>().FillLayer(0, Color.blue, null, 1f);
        Click("edit.copylayer");

        Assert.True(CWClipboardBridge.TryGetImageTexture(out Texture2D tex));
        // The clipboard gets the layer at its 16x16 size.
        Assert.Equal((16, 16), (tex.width, tex.height));
        Assert.Equal(Color.blue, tex.GetPixel(4, 0));
        Assert.NotEqual(Color.blue, tex.GetPixel(0, 0)); // unregistered: striped
    }

    [Fact]
    public void DroppedObjLoads()
    {
        string obj = Path.Combine(dir, "Dropped.obj");
        File.WriteAllText(obj, "v 0 0 0\nv 1 0 0\nv 1 1 0\nvt 0 0\nvt 1 0\nvt 1 1\nf 1/1 2/2 3/3\n");
        // A single path with no separator.
        Assert.Equal(1, CWDragAndDrop_DeliverDrop(Utf8(obj)));
        EngineHost.Step();

        Assert.Equal(obj, app.modelImporter.currentFilePath);
        Assert.NotNull(app.modelImporter.currentModel);
    }

    [Fact]
    public void InstalledMenuJsonHoldsMenusAndTokens()
    {
        var menus = JsonDocument.Parse(Marshal.PtrToStringUTF8(CWMenuBar_GetMenuJson())).RootElement;
        // Six top-level menus, in this order.
        Assert.Equal(new[] { "File", "Edit", "Tools", "View", "Window", "Help" },
            menus.EnumerateArray().Select(m => m.GetProperty("title").GetString()));
        var paste = menus[1].GetProperty("children").EnumerateArray().Single(c => c.GetProperty("label").GetString() == "Paste");
        Assert.Equal(("command", "edit.paste", "v", "cmd"), (paste.GetProperty("kind").GetString(),
            paste.GetProperty("token").GetString(), paste.GetProperty("key").GetString(), paste.GetProperty("modifiers").GetString()));
        // The first item of the Window menu carries a selector in place of a token.
        Assert.Equal("performMiniaturize:", menus[4].GetProperty("children")[0].GetProperty("selector").GetString());
        // Counts only items of kind "command" across all menus.
        Assert.Equal(45, menus.EnumerateArray().SelectMany(m => m.GetProperty("children").EnumerateArray())
            .Count(c => c.GetProperty("kind").GetString() == "command"));
    }

    [Fact]
    public void MenuClicksSelectFillUndoPaintAndOpenNewProject()
    {
        app.LoadSquare();
        UnityEngine.Object.FindObjectOfType<LayerManager>().FillLayer(0, Color.red, null, 1f);
        EngineHost.Step();
        // Looked up before the clicks so its display can be checked after file.new.
        var panel = UnityEngine.Object.FindObjectOfType<UIDocument>().rootVisualElement.Q("newproject-panel");

        Click("tool.seedfill");
        // Undo reverts the red fill (the texel returns to white), while the seed-fill tool stays
        // selected.
        Click("edit.undo");
        Click("file.new");

        Assert.Equal(ToolsPanel.ToolSeedFill, UnityEngine.Object.FindObjectOfType<ToolsPanel>().CurrentTool);
        Assert.Equal(Color.white, Result(3, 3));
        Assert.Equal(DisplayStyle.Flex, panel.style.display.value);
    }
}
