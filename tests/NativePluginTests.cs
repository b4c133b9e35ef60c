/*
 * Calls the native bridges directly: OBJ loading through CWFastOBJBridge, a clipboard image round
 * trip through CWClipboardBridge, and the drag-and-drop and menu-bar libraries' host-side exports,
 * which deliver a drop or a click. A drop is held until the next engine step before FilesDropped
 * runs. A menu click reaches OnMenuCommand before the export call returns.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using Xunit;

public class NativePluginTests
{
    [DllImport("CWDragAndDrop")] static extern int CWDragAndDrop_DeliverDrop(byte[] utf8Paths);
    [DllImport("CWMenuBar")] static extern int CWMenuBar_DeliverClick(byte[] utf8Token);

    /// <summary>
    /// Adds a NUL terminator, since the exports take C strings of UTF-8 bytes.
    /// </summary>
    static byte[] Utf8(string s) => Encoding.UTF8.GetBytes(s + "\0");

    [Fact]
    public void ObjLoadsTriangulatedWithSharedCorners()
    {
        string path = Path.Combine(Path.GetTempPath(), "native_plugin_test.obj");
        File.WriteAllText(path, "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nvt 0 0\ng quad\nf 1/1 2/1 3/1 4/1\ng tri\nf -1/1 -3/1 -2/1\n");
        Assert.True(CWFastOBJBridge.TryLoad(path, out var mesh, out var error), error);
        // All four corners use UV 1 and no normals, so each position is kept once and shared by
        // both faces.
        Assert.Equal(4, mesh.positions.Length);
        // The quad 1 2 3 4 fans into 0,1,2 and 0,2,3. The negative indices count back from the
        // four vertices (-1 is 4, -3 is 2, -2 is 3), giving 3,1,2.
        Assert.Equal(new[] { 0, 1, 2, 0, 2, 3, 3, 1, 2 }, mesh.indices);
        Assert.True(mesh.hasUvs);
        Assert.False(mesh.hasNormals);
        Assert.Equal(2, mesh.sourceFaces);
    }

    [Fact]
    public void ObjMissingFileFailsWithError()
    {
        Assert.False(CWFastOBJBridge.TryLoad("/nonexistent/missing.obj", out _, out var error));
        Assert.Contains("missing.obj", error);
    }

    [Fact]
    public void ClipboardImageRoundTrips()
    {
        var px = new[] { new Color32(10, 20, 30, 255), new Color32(40, 50, 60, 128) };
        // A 1x2 image: one column, two rows.
        Assert.True(CWClipboardBridge.TrySetImageFromPixels(px, 1, 2));
        Assert.True(CWClipboardBridge.HasImage());
        Assert.True(CWClipboardBridge.TryGetImageTexture(out var tex));
        Assert.Equal(px, tex.GetPixels32());
    }

    [Fact]
    public void NativeDropReachesReceiverFilesDroppedInUpdate()
    {
        EngineHost.Reset();
        var receiver = new GameObject("DragDrop").AddComponent<CWDragDropReceiver>();
        string[] got = null;
        receiver.FilesDropped = p => got = p;
        EngineHost.Step();
        // The paths are split on "\r\n" and "\n", and the empty entry between them is dropped.
        Assert.Equal(1, CWDragAndDrop_DeliverDrop(Utf8("/tmp/a b.obj\r\n\n/tmp/c.png")));
        // Nothing arrives until the receiver's next Update.
        Assert.Null(got);
        EngineHost.Step();
        Assert.Equal(new[] { "/tmp/a b.obj", "/tmp/c.png" }, got);
        // Removes the receiver so later tests start without it.
        EngineHost.Reset();
    }

    [Fact]
    public void NativeMenuClickReachesOnMenuCommand()
    {
        string got = null;
        Action<string> handler = t => got = t;
        CWMenuBarBridge.OnMenuCommand += handler;
        try
        {
            Assert.Equal(1, CWMenuBarBridge.Install());
            Assert.Equal(1, CWMenuBar_DeliverClick(Utf8("edit.undo")));
            Assert.Equal("edit.undo", got);
        }
        finally
        {
            CWMenuBarBridge.OnMenuCommand -= handler;
            // Uninstalls even when an assertion fails, so the menu does not carry over into other
            // tests.
            CWMenuBarBridge.Uninstall();
        }
    }
}
