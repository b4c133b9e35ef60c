/*
 * Tests for the export paths: folder export of submesh composites, the save dialog writing
 * per-layer or merged files, re-export through the link without a dialog, cancelled dialogs, and a
 * PBR map set. Each test checks the PNG names left in the temp folder and samples texels from
 * them. Dialogs are answered through Answer. One test also sets console input directly, and
 * Dispose restores it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MechaPaint.AssetForge;
using UnityEngine;
using Xunit;
using static TestScene;

// A quad OBJ with two submeshes (Hull: lower-right triangle, Visor: upper-left), loaded through
// AppManager at 8x8, Hull filled red; the exporters wired as TestSceneSetup wires them.
public class ExportTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "export-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Console.In is saved so Dispose can restore it after a test swaps it.
    /// </summary>
    readonly TextReader stdin = Console.In;
    AppManager app;
    LayerManager layers;
    TextureExporter exporter;
    LayeredTextureExporter layered;
    ExportDirtyTracker dirty;
    SaveDialogController saveDialog;
    ExportWindowController exportWindow;
    PbrExporter pbr;

    public ExportTests()
    {
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("PAINTTOOL_PLAYERPREFS", Path.Combine(dir, "prefs.txt"));
        EngineHost.Reset();
        var go = new GameObject("backend");
        // A size of 8 gives 8x8 textures, so texel (6,1) lies in Hull's lower-right triangle and
        // texel (1,6) in Visor's upper-left one.
        app = App(go, 8, out PaintEngine engine, out layers);
        exporter = go.AddComponent<TextureExporter>();
        app.textureExporter = exporter;
        var link = go.AddComponent<TextureExportLink>();
        dirty = go.AddComponent<ExportDirtyTracker>();
        dirty.paintEngine = engine;
        dirty.undoJournal = engine.undoJournal;
        // The tracker is initialized once its engine and undo journal are set, and the tests read
        // its isDirty flag.
        dirty.Initialize();
        layered = go.AddComponent<LayeredTextureExporter>();
        layered.exportDirty = dirty;
        layered.paintEngine = engine;
        layered.textureExporter = exporter;
        layered.appManager = app;
        layered.exportLink = link;
        saveDialog = go.AddComponent<SaveDialogController>();
        saveDialog.exporter = layered;
        saveDialog.exportLink = link;
        pbr = go.AddComponent<PbrExporter>();
        pbr.paintEngine = engine;
        pbr.layeredExporter = layered;
        pbr.textureExporter = exporter;
        pbr.appManager = app;
        pbr.exportDirty = dirty;
        exportWindow = go.AddComponent<ExportWindowController>();
        exportWindow.saveDialog = saveDialog;
        exportWindow.pbrExporter = pbr;
        exportWindow.exportLink = link;
        exportWindow.layeredExporter = layered;
        var watermark = go.AddComponent<TrialWatermark>();
        watermark.registrationManager = go.AddComponent<RegistrationManager>();
        exporter.trialWatermark = watermark;

        string obj = Path.Combine(dir, "Robot.obj");
        File.WriteAllText(obj, "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nvt 0 0\nvt 1 0\nvt 1 1\nvt 0 1\n"
            + "usemtl Hull\nf 1/1 2/2 3/3\nusemtl Visor\nf 1/1 3/3 4/4\n");
        app.LoadModelFromPath(obj);
        EngineHost.Step();
        // Hull is red at the start of every test, while Visor stays the base white.
        Fill(0, Color.red);
    }

    public void Dispose()
    {
        Console.SetIn(stdin);
        Environment.SetEnvironmentVariable("PAINTTOOL_PLAYERPREFS", null);
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Fills one whole submesh and steps one frame.
    /// </summary>
    void Fill(int submesh, Color c)
    {
        var filter = app.modelImporter.currentModel.GetComponentInChildren<MeshFilter>();
        TestScene.Fill(layers, filter.GetComponent<MeshRenderer>(), filter.sharedMesh, submesh, c);
        EngineHost.Step();
    }

    /// <summary>
    /// An ordinal sort fixes the order of the list. Because '.' sorts before '_', Robot_Paint_0.png
    /// comes before Robot_Paint_0_1.png.
    /// </summary>
    string[] Pngs() { return Directory.GetFiles(dir, "*.png").Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray(); }

    static Color Texel(string path, int x, int y)
    {
        // LoadImage resizes the 2x2 placeholder to the PNG's own size, and GetPixel counts y from
        // the bottom.
        var tex = new Texture2D(2, 2);
        tex.LoadImage(File.ReadAllBytes(path));
        return tex.GetPixel(x, y);
    }

    [Fact]
    public void FolderExportNamesAfterModelNeverOverwritesAndCarriesTheMark()
    {
        // The two passes export to the same folder, and the second pass adds _1 instead of
        // overwriting.
        for (int pass = 0; pass < 2; pass++)
            exporter.ExportTexturesToFolder(new List<Texture2D> { layered.GetSubmeshComposite(0, false),
                layered.GetSubmeshComposite(1, false) }, app.currentModelName, dir);

        Assert.Equal(new[] { "Robot_Paint_0.png", "Robot_Paint_0_1.png", "Robot_Paint_1.png", "Robot_Paint_1_1.png" }, Pngs());
        string hull = Path.Combine(dir, "Robot_Paint_0.png");
        Assert.Equal(Color.red, Texel(hull, 6, 1));
        // (7,1) lies on a watermark stripe: the unregistered program marks every export.
        Assert.NotEqual(Color.red, Texel(hull, 7, 1));
        Assert.Equal(Color.white, Texel(Path.Combine(dir, "Robot_Paint_1.png"), 1, 6));
    }

    [Fact]
    public void SaveDialogNamesMergedAndLayerFilesThenLinkRewritesThemWithoutDialog()
    {
        // With a second layer, per-layer export writes an L1 and an L2 file for each material.
        layers.AddLayer("Decals");
        saveDialog.merge = false;
        Answer(Path.Combine(dir, "Robot"));
        saveDialog.Show();
        Assert.Equal(new[] { "Robot_Hull_L1.png", "Robot_Hull_L2.png", "Robot_Visor_L1.png", "Robot_Visor_L2.png" }, Pngs());

        foreach (var f in Directory.GetFiles(dir, "*.png")) File.Delete(f);
        saveDialog.merge = true;
        Answer(Path.Combine(dir, "Robot"));
        // ExportAs with merge on writes one file per material and clears the dirty flag.
        exportWindow.ExportAs();
        Assert.Equal(new[] { "Robot_Hull.png", "Robot_Visor.png" }, Pngs());
        Assert.False(dirty.isDirty);

        Fill(1, Color.green);
        Assert.True(dirty.isDirty);
        // Even with empty console input, Export rewrites both files at the target the earlier
        // ExportAs set, and the Visor file then holds the new green.
        Console.SetIn(new StringReader(""));
        exportWindow.Export();
        Assert.Equal(new[] { "Robot_Hull.png", "Robot_Visor.png" }, Pngs());
        Assert.Equal(Color.green, Texel(Path.Combine(dir, "Robot_Visor.png"), 1, 5));
        Assert.False(dirty.isDirty);
    }

    [Fact]
    public void CancelledDialogWritesNothing()
    {
        // Answering with an empty path cancels both the one-off export and the save dialog.
        Answer("");
        exportWindow.ExportVisibleTextureOnce();
        Answer("");
        saveDialog.Show();
        Assert.Empty(Pngs());
        Assert.False(saveDialog.exportLink.HasTarget());
    }

    [Fact]
    public void PbrSetWritesTheMapsThePresetNames()
    {
        Answer(Path.Combine(dir, "Robot_PBR"));
        // One file is expected for each submesh prefix, _1 and _2, times each of four channels,
        // with the suffixes taken from the preset: eight files in all.
        pbr.ExportSet(TargetEngine.Unreal);

        var expected = new List<string>();
        foreach (string prefix in new[] { "_1", "_2" })
            foreach (PaintChannel ch in new[] { PaintChannel.Albedo, PaintChannel.Normal, PaintChannel.Rough, PaintChannel.Metallic })
                expected.Add("Robot_PBR" + prefix + PBRExportPreset.Suffix(TargetEngine.Unreal, ch) + ".png");
        expected.Sort(StringComparer.Ordinal);
        Assert.Equal(expected, Pngs());
        Assert.Equal(Color.red, Texel(Path.Combine(dir, "Robot_PBR_1" + PBRExportPreset.Suffix(TargetEngine.Unreal, PaintChannel.Albedo) + ".png"), 6, 1));
        // At Hull texel (6,1) the albedo carries the red fill, and the metallic map reads black.
        Assert.Equal(Color.black, Texel(Path.Combine(dir, "Robot_PBR_1" + PBRExportPreset.Suffix(TargetEngine.Unreal, PaintChannel.Metallic) + ".png"), 6, 1));
    }
}
