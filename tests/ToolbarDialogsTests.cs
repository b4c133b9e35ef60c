/*
 * Exercises the top bar, the save and export dialogs, paste, the status line and confirmations. It
 * clicks document elements, sends native menu tokens and queues file-dialog answers on standard
 * input. Outcomes are checked on disk in the test's folder, in the components Find returns, and in
 * the document. Robot writes the two-submesh OBJ the save and import tests share, and FillHullRed
 * paints its first submesh so exported images have a known texel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using MechaPaint.AssetForge;
using UnityEngine;
using UnityEngine.UIElements;
using XDPaint.Core.Layers;
using Xunit;
using static TestScene;

// The top bar, the export caret, the paste button, the status line and the dialogs that ask the
// user, in the running program: TestSceneSetup started, the document's elements clicked.
public class ToolbarDialogsTests : ProgramTests
{
    /// <summary>
    /// Native menu bar entry point taking a NUL-terminated UTF-8 token, as Menu builds it.
    /// </summary>
    [DllImport("CWMenuBar")] static extern int CWMenuBar_DeliverClick(byte[] utf8Token);

    void ClickText(string text) => PanelInput.Click(WithText<Button>(text));
    /// <summary>
    /// Matches a text element's text or a bool field's label; when several match, the one latest in
    /// document order is used, and null when none do.
    /// </summary>
    T WithText<T>(string text) where T : VisualElement =>
        All(root).OfType<T>().LastOrDefault(b => (b as TextElement)?.text == text || (b as BaseField<bool>)?.label == text);
    /// <summary>
    /// Sorted ordinally so comparisons with fixed arrays don't depend on the order the directory
    /// lists files in.
    /// </summary>
    string[] Files(string pattern) => Directory.GetFiles(dir, pattern).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
    /// <summary>
    /// Delivery must report 1; one frame then lets the program handle the command.
    /// </summary>
    static void Menu(string token) { Assert.Equal(1, CWMenuBar_DeliverClick(Encoding.UTF8.GetBytes(token + "\0"))); EngineHost.Step(); }
    static Layer FirstLayer(int submesh = 0) => (Layer)Find<PaintEngine>().activePaintManagers[submesh].LayersController.Layers[0];

    // A quad with two submeshes: Hull (lower-right triangle) and Visor (upper-left).
    string Robot()
    {
        // Each usemtl starts a submesh, Hull first; both faces share the diagonal from vertex 1 to
        // vertex 3.
        string obj = Path.Combine(dir, "Robot.obj");
        File.WriteAllText(obj, "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nvt 0 0\nvt 1 0\nvt 1 1\nvt 0 1\n"
            + "usemtl Hull\nf 1/1 2/2 3/3\nusemtl Visor\nf 1/1 3/3 4/4\n");
        return obj;
    }

    void FillHullRed()
    {
        var filter = Find<ModelImporter>().currentModel.GetComponentInChildren<MeshFilter>();
        // Fills every triangle of submesh 0, the Hull, with red.
        Fill(Find<LayerManager>(), filter.GetComponent<MeshRenderer>(), filter.sharedMesh, 0, Color.red);
        EngineHost.Step();
    }

    Color Texel(string file, int x, int y) => ImageFileLoader.Load(Path.Combine(dir, file)).GetPixel(x, y);

    [Fact]
    public void TopBarImportsOpensProjectsAndSavesInPlaceOrAs()
    {
        string obj = Robot();
        // The answer is queued before the click because the dialog reads standard input while the
        // click is handled.
        Answer(obj);
        Click("mesh-btn");
        Assert.Equal(obj, Find<ModelImporter>().currentFilePath);

        Click("projects-btn");
        Assert.True(Find<ProjectsPanelController>().isOpen);
        ClickText("Close");

        string folder = Path.Combine(dir, "First.mpaint");
        Answer(folder);
        Click("project-save-btn");
        Assert.True(File.Exists(Path.Combine(folder, ProjectManager.DataFile)));
        File.Delete(Path.Combine(folder, ProjectManager.DataFile));
        Console.SetIn(new StringReader(""));
        // With the data file deleted and nothing to read, the second save must still write it,
        // going back to the folder already chosen.
        Click("project-save-btn");
        Assert.True(File.Exists(Path.Combine(folder, ProjectManager.DataFile)));

        Answer(Path.Combine(dir, "Copy.mpaintz"));
        // The caret beside Save saves under a new name, here a single .mpaintz file rather than a
        // folder.
        Click("project-save-caret-btn");
        Assert.True(File.Exists(Path.Combine(dir, "Copy.mpaintz")));
    }

    [Fact]
    public void ExportCaretRunsExportAsThenExportToTheSameFile()
    {
        Click("np-box-btn");
        Click("tb-export-caret-btn");
        ClickText("Export As...");
        // The name carries no extension; the export writes Box.png.
        Answer(Path.Combine(dir, "Box"));
        ClickText("Save");
        Assert.Equal(new[] { "Box.png" }, Files("*.png"));

        File.Delete(Path.Combine(dir, "Box.png"));
        Console.SetIn(new StringReader(""));
        Click("tb-export-caret-btn");
        // With nothing queued, Export rewrites the remembered file, and the caret's menu is closed
        // afterwards.
        ClickText("Export");
        Assert.Equal(new[] { "Box.png" }, Files("*.png"));
        Assert.Null(WithText<Button>("Export As..."));
    }

    [Fact]
    public void SaveDialogAsksTheThreeChoicesAndCancelWritesNothing()
    {
        Answer(Robot());
        Click("mesh-btn");
        FillHullRed();
        // Two submeshes times two layers give four files when layers are not merged.
        Find<LayerManager>().AddLayer("Decals");
        var link = Find<TextureExportLink>();

        Menu("file.saveimages");
        // Merge and Keep saving start on, so these clicks give one file per submesh and layer and
        // no remembered target.
        PanelInput.Click(WithText<Toggle>("Merge layers (off: a file per layer)"));
        PanelInput.Click(WithText<Toggle>("Keep saving to this file"));
        Answer(Path.Combine(dir, "Robot"));
        ClickText("Save");
        Assert.Equal(new[] { "Robot_Hull_L1.png", "Robot_Hull_L2.png", "Robot_Visor_L1.png", "Robot_Visor_L2.png" }, Files("*.png"));
        // At 32 pixels, texel (24, 4) lies in the lower-right Hull triangle.
        Assert.Equal(Color.red, Texel("Robot_Hull_L1.png", 24, 4));
        Assert.False(link.HasTarget());

        foreach (var f in Directory.GetFiles(dir, "*.png")) File.Delete(f);
        Menu("file.saveimages");
        PanelInput.Click(WithText<Toggle>("All submeshes (off: the shown one)"));
        // The dialog keeps its toggles between openings: All submeshes goes off, Merge and Keep
        // saving back on, so one merged image of the shown submesh is written and its file
        // remembered.
        PanelInput.Click(WithText<Toggle>("Merge layers (off: a file per layer)"));
        PanelInput.Click(WithText<Toggle>("Keep saving to this file"));
        Answer(Path.Combine(dir, "Shown"));
        ClickText("Save");
        Assert.Equal(new[] { "Shown.png" }, Files("*.png"));
        Assert.Equal(Color.red, Texel("Shown.png", 24, 4));
        Assert.True(link.HasTarget());

        Menu("file.saveimages");
        Answer(Path.Combine(dir, "Cancelled"));
        // Cancel writes nothing even with an answer queued, and the dialog closes.
        ClickText("Cancel");
        Assert.Equal(new[] { "Shown.png" }, Files("*.png"));
        Assert.Null(WithText<Button>("Cancel"));
    }

    [Fact]
    public void ChosenTargetEngineIsKeptAndGetsItsPbrSet()
    {
        Click("np-box-btn");
        PanelInput.Click(root.Q<DarkDropdown>("export-target-dropdown").field);
        ClickText("Roblox");
        Answer(Path.Combine(dir, "Box_PBR"));
        // With Roblox picked, the PBR export writes four images named by Roblox's suffixes and
        // stores the choice in preferences.
        Click("export-pbr-btn");
        var expected = new[] { PaintChannel.Albedo, PaintChannel.Normal, PaintChannel.Rough, PaintChannel.Metallic }
            .Select(ch => "Box_PBR" + PBRExportPreset.Suffix(TargetEngine.Roblox, ch) + ".png").OrderBy(n => n, StringComparer.Ordinal);
        Assert.Equal(expected, Files("*.png"));
        Assert.Equal((int)TargetEngine.Roblox, UserPreferences.GetExportTarget(-1));

        string folder = Path.Combine(dir, "Box.mpaint");
        Answer(folder);
        Click("project-save-btn");
        // The saved project records the target by name.
        Assert.Equal("Roblox", ProjectData.Parse(File.ReadAllText(Path.Combine(folder, ProjectManager.DataFile))).exportTarget);
    }

    [Fact]
    public void PasteButtonPastesAsEditPasteDoes()
    {
        // A 4 by 2 opaque green image; pasting with no model loaded creates the Square model,
        // checked at texel (5, 5) of its 32-wide first layer.
        Assert.True(CWClipboardBridge.TrySetImageFromPixels(Enumerable.Repeat(new Color32(0, 255, 0, 255), 8).ToArray(), 4, 2));
        Click("paste-btn");
        Assert.Equal("Square", Find<ModelImporter>().currentModel.name);
        Assert.Equal(Color.green, FirstLayer().Pixels[5 * 32 + 5]);
    }

    [Fact]
    public void FailedImportShowsItsDialogUntilOk()
    {
        string bad = Path.Combine(dir, "broken.obj");
        File.WriteAllText(bad, "not a model\n");
        Answer(bad);
        Click("mesh-btn");
        Assert.NotNull(WithText<Label>("Import failed"));
        // Text that is not a model fails to import, and the dialog names the file until OK closes
        // it.
        Assert.Contains(All(root).OfType<Label>(), l => l.text.StartsWith("Could not open broken.obj"));
        ClickText("OK");
        Assert.Null(WithText<Label>("Import failed"));
        Assert.False(Find<ImportErrorDialogController>().isOpen);
    }

    [Fact]
    public void StatusLineShowsInTheDocument()
    {
        Click("np-box-btn");
        var pm = Find<PaintEngine>().activePaintManagers[0];
        var mesh = pm.ObjectForPainting.GetComponent<MeshFilter>().sharedMesh;
        Find<LayerManager>().AddLayer("Paint");
        Find<LayerManager>().FillComponentSolid(pm.ObjectForPainting.GetComponent<Renderer>(), mesh,
            new[] { mesh.GetTriangles(0).Take(3).ToList() }, Color.red, null, 1f, false);
        Click("paint-unpainted-btn");
        // Only the box's first triangle is painted, so 11 of its 12 triangles are reported
        // unpainted.
        Assert.StartsWith("Paint Unpainted: 11 polygons have never been painted on", root.Q<Label>("status-bar").text);
    }

    [Fact]
    public void ClearFromTheMenuAsksFirst()
    {
        Click("np-box-btn");
        Menu("edit.clear");
        // The Clear command only asks; the model stays until Clear Everything is chosen.
        Assert.NotNull(Find<ModelImporter>().currentModel);
        ClickText("Clear Everything");
        Assert.Null(Find<ModelImporter>().currentModel);
    }

    [Fact]
    public void FailedFlaggedImportLeavesTheNextLoadUnasked()
    {
        Answer(Path.Combine(dir, "missing.obj"));
        Click("tb-new-btn");
        Click("np-import-btn");
        ClickText("OK");
        Answer(Robot());
        Menu("file.openmodel");
        // After the failed import from a new project, the next load must use the default 32 pixels
        // without asking.
        Assert.Equal(32, FirstLayer().Width);
    }

    [Fact]
    public void FlaggedLoadAsksTheCanvasSizeAndLaterLoadsKeepIt()
    {
        Answer(Robot());
        Click("tb-new-btn");
        Click("np-import-btn");
        // Importing from a new project asks the canvas size before making any paint manager.
        Assert.Empty(Find<PaintEngine>().activePaintManagers);
        ClickText("512");
        Assert.Equal(512, FirstLayer().Width);
        Click("np-box-btn");
        Assert.Equal(512, FirstLayer().Width);

        // A restart keeps preferences, so the chosen 512 still applies to the next model.
        Start();
        Click("np-square-btn");
        Assert.Equal(512, FirstLayer().Width);
    }
}
