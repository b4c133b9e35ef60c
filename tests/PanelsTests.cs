/*
 * Drives the running program's UI Toolkit panels with clicks, typed text and pointer events, using
 * the scene from the ProgramTests base. The tests cover tool selection and its controller flags,
 * the undo and redo buttons, the new-project starters and import, the brush colour field and
 * square, favourites, settings kept in prefs, the wireframe confirmation, the orientation gizmo,
 * export, the feature registry and brush-file import. Picker answers are given with Answer before
 * the click that opens the picker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;
using XDPaint.Core;
using Xunit;
using static TestScene;

// The panels in the running program: TestSceneSetup started, then clicks and values sent to the
// document's elements.
public class PanelsTests : ProgramTests
{
    /// <summary>
    /// Finds a named element of type T under the panel root.
    /// </summary>
    T Q<T>(string name) where T : VisualElement => root.Q<T>(name);

    // Controllers of the tools panel whose on/off flag is set.
    static string[] ControllersOn(ToolsPanel tools) => typeof(ToolsPanel).GetFields()
        .Select(f => f.GetValue(tools) as MonoBehaviour)
        .Where(c => c != null && c.GetType().GetMethod("SetActive") != null && c.GetType().GetFields()
            .Any(f => f.FieldType == typeof(bool) && f.Name.EndsWith("ctive") && (bool)f.GetValue(c)))
        .Select(c => c.GetType().Name).ToArray();

    [Fact]
    public void EachDockToolTurnsOnOnlyItsControllerAndSetsTheEngineTool()
    {
        Click("np-box-btn");
        var tools = Find<ToolsPanel>();
        var pm = Find<PaintEngine>().activePaintManagers[0];
        // Maps each tool to the comma-joined names of the controllers expected to be on; seedfill
        // turns on two.
        var expected = new Dictionary<string, string>
        {
            ["text"] = "TextDecalToolController", ["line"] = "LineToolController", ["seedfill"] = "PaintBucketController,SeedFillController",
            ["region"] = "RegionFillController", ["stamp"] = "StampToolController", ["mirror"] = "MirrorBrushController",
            ["blur"] = "BlurBrushController", ["dirt"] = "DirtToolController", ["spray"] = "SprayCanController",
            ["wear"] = "WearToolController", ["focus"] = "FocusToolbarController", ["ghost"] = "GhostToolController",
            ["diagnostic"] = "DiagnosticToolController",
        };
        foreach (var kv in expected)
        {
            // The icon's parent is the element that takes the click.
            PanelInput.Click(tools.GetToolIcon(kv.Key).parent);
            Assert.Equal(kv.Key, tools.CurrentTool);
            // Each new tool must turn off the previous tool's controller, or the joined names
            // would include it.
            Assert.Equal(kv.Value, string.Join(",", ControllersOn(tools)));
        }
        // Eraser, eyedropper and brush turn on no controller and set the engine's paint tool
        // instead.
        PanelInput.Click(tools.GetToolIcon("eraser").parent);
        Assert.Empty(ControllersOn(tools));
        Assert.Equal(PaintTool.Erase, pm.Tool);
        PanelInput.Click(tools.GetToolIcon("eyedropper").parent);
        Assert.True(tools.EyedropperActive);
        Assert.Equal(PaintTool.Eyedropper, pm.Tool);
        PanelInput.Click(tools.GetToolIcon("light").parent);
        // The light tool turns on the lighting controls, and choosing the brush turns them off
        // again.
        Assert.True(Find<ModeController>().LightingControlsActive);
        PanelInput.Click(tools.GetToolIcon("brush").parent);
        Assert.False(Find<ModeController>().LightingControlsActive);
        Assert.Empty(ControllersOn(tools));
        Assert.Equal(PaintTool.Brush, pm.Tool);
    }

    [Fact]
    public void UndoAndRedoButtonsStepThePaint()
    {
        Click("np-box-btn");
        var pm = Find<PaintEngine>().activePaintManagers[0];
        var mesh = pm.ObjectForPainting.GetComponent<MeshFilter>().sharedMesh;
        var layer = (XDPaint.Core.Layers.Layer)pm.LayersController.Layers[0];
        // Fills submesh 0's triangles solid red on the box's first layer.
        Find<LayerManager>().FillComponentSolid(pm.ObjectForPainting.GetComponent<Renderer>(), mesh,
            new[] { new List<int>(mesh.GetTriangles(0)) }, Color.red, null, 1f, false);
        EngineHost.Step();
        // Texel (5,5) of a layer 32 texels wide.
        Assert.Equal(Color.red, layer.Pixels[5 * 32 + 5]);
        Click("undo-btn");
        Assert.Equal(Color.white, layer.Pixels[5 * 32 + 5]);
        Click("redo-btn");
        Assert.Equal(Color.red, layer.Pixels[5 * 32 + 5]);
    }

    [Fact]
    public void NewProjectStarterBoxLoadsAndClearAsksFirst()
    {
        var importer = Find<ModelImporter>();
        Click("tb-new-btn");
        Assert.Equal(DisplayStyle.Flex, Q<VisualElement>("newproject-panel").style.display.value);
        Click("np-box-btn");
        Assert.Equal("Box", Find<AppManager>().currentModelName);
        Assert.Equal(DisplayStyle.None, Q<VisualElement>("newproject-panel").style.display.value);

        Click("tb-new-btn");
        // Clear first asks for confirmation, so the model stays until "Clear Everything" is
        // clicked. The button is gone afterwards.
        Click("np-clear-btn");
        Assert.NotNull(importer.currentModel);
        PanelInput.Click(ButtonWithText("Clear Everything"));
        Assert.Null(importer.currentModel);
        Assert.Null(ButtonWithText("Clear Everything"));
    }

    [Fact]
    public void PolytoriaAndDynamicHeadStartersLoadPaintableParts()
    {
        Click("np-polytoria-btn");
        Assert.Equal("Polytoria Avatar", Find<AppManager>().currentModelName);
        // The first starter loads six paintable parts and the second loads one.
        Assert.Equal(6, Find<PaintEngine>().activePaintManagers.Count);
        Click("np-dynamichead-btn");
        Assert.Equal("Roblox Dynamic Head", Find<AppManager>().currentModelName);
        Assert.Single(Find<PaintEngine>().activePaintManagers);
    }

    [Fact]
    public void ImportThroughTheDialogLoadsTheModelAndItsSameNameImage()
    {
        string obj = Path.Combine(dir, "crate.obj"), png = Path.Combine(dir, "crate.png");
        File.WriteAllText(obj, "v 0 0 0\nv 1 0 0\nv 1 1 0\nvt 0 0\nvt 1 0\nvt 1 1\nf 1/1 2/2 3/3\n");
        var tex = new Texture2D(4, 2);
        File.WriteAllBytes(png, tex.EncodeToPNG());
        // Two paths joined by "|" answer the import picker: the model and an image with the same
        // base name.
        Answer(obj + "|" + png);
        Click("tb-new-btn");
        Click("np-import-btn");
        var importer = Find<ModelImporter>();
        Assert.Equal(obj, importer.currentFilePath);
        var mat = importer.currentModel.GetComponentInChildren<Renderer>().sharedMaterial;
        // Reads whichever of the two texture slots the material's shader uses.
        Assert.Equal(4, (mat.GetTexture("_BaseMap") ?? mat.GetTexture("_MainTex")).width);
        Assert.Equal(1, Find<NewProjectWindowController>().lastImageCount);
    }

    [Fact]
    public void TypedHexGoesToTheBrushAndABadOneIsRestored()
    {
        var engine = Find<PaintEngine>();
        var hex = Q<TextField>("brush-hex-field");
        TypeAndEnter(hex, "00ff00");
        Assert.Equal(Color.green, engine.brushColor);
        // Input without "#" is accepted and shown back as "#00FF00". Unparsable text restores the
        // field and leaves the brush colour alone.
        Assert.Equal("#00FF00", hex.value);
        TypeAndEnter(hex, "nope");
        Assert.Equal("#00FF00", hex.value);
        Assert.Equal(Color.green, engine.brushColor);
    }

    [Fact]
    public void SquarePickSetsTheBrushOrTheActiveGradientStop()
    {
        var engine = Find<PaintEngine>();
        var square = Q<VisualElement>("brush-square");
        // A fixed 100x100 size gives the click a defined spot on the square.
        square.style.width = 100;
        square.style.height = 100;
        TypeAndEnter(Q<TextField>("brush-hex-field"), "0000ff");
        PanelInput.Click(square);
        // The expected colour matches a pick at the square's middle on a blue hue: saturation 0.5
        // and value 0.5 give blue 0.5 and the other channels 0.5 × (1 − 0.5) = 0.25.
        AssertColor(new Color(0.25f, 0.25f, 0.5f), engine.brushColor);

        var gradient = Find<GradientManager>();
        // With the gradient on, the typed hex and the pick both go to the start stop, while the
        // brush keeps its earlier colour.
        gradient.SetGradientOn(true);
        TypeAndEnter(Q<TextField>("brush-hex-field"), "ff0000");
        PanelInput.Click(square);
        AssertColor(new Color(0.5f, 0.25f, 0.25f), gradient.startColor);
        AssertColor(new Color(0.25f, 0.25f, 0.5f), engine.brushColor);
    }

    [Fact]
    public void FavouriteIsAddedAppliedAndAltClickRemoved()
    {
        var engine = Find<PaintEngine>();
        var favs = Find<ColorFavoritesController>();
        engine.SetBrushColor(Color.blue);
        Click("color-fav-add");
        // Single throws unless exactly one favourite exists.
        var swatch = favs.favorites.Single().element;
        Assert.Same(Q<VisualElement>("color-favorites"), swatch.parent);
        engine.SetBrushColor(Color.green);
        PanelInput.Click(swatch);
        Assert.Equal(Color.blue, engine.brushColor);

        // A favorite saved with a stamp brings back the stamp and its preserve-color setting.
        var stamps = Find<StampManager>();
        // AddStamp returns the new stamp's index, with preserve-colour on.
        int stamp = stamps.AddStamp(new Texture2D(2, 2), true);
        stamps.currentStampIndex = stamp;
        Click("color-fav-add");
        // The stamp selection and its setting are changed after saving, so clicking the second
        // favourite must restore both.
        stamps.currentStampIndex = -1;
        stamps.stampPreserveColor[stamp] = false;
        PanelInput.Click(favs.favorites[1].element);
        Assert.Equal((stamp, true), (stamps.currentStampIndex, stamps.stampPreserveColor[stamp]));
        // A pointer-down with alt removes the favourite and detaches its swatch.
        swatch.SendEvent(new PointerDownEvent { altKey = true, target = swatch });
        Assert.Single(favs.favorites);
        Assert.Null(swatch.parent);
    }

    [Fact]
    public void DefaultModelsFolderIsSetAndClearedThroughThePicker()
    {
        // Answers the folder picker with dir.
        Answer(dir);
        Click("models-folder-set-btn");
        Assert.Equal(dir, UserPreferences.GetModelsFolder());
        Assert.Equal(dir, Q<Label>("models-folder-path").text);
        Click("models-folder-clear-btn");
        // Clearing stores an empty string and shows "Not set".
        Assert.Equal("", UserPreferences.GetModelsFolder());
        Assert.Equal("Not set", Q<Label>("models-folder-path").text);
    }

    [Fact]
    public void DepthPaintToggleAndSliderAreSavedToPrefs()
    {
        var depthLock = Find<StrokeDepthLock>();
        Click("depth-paint-enable");
        Assert.True(depthLock.featureEnabled);
        Q<Slider>("depth-paint-slider").value = 2.26f;
        // 2.26 is stored as 2.3, one decimal place, and shown as "2.3 x size".
        Assert.Equal(2.3f, depthLock.toleranceRadii, 3);
        Assert.Equal("2.3 x size", Q<Label>("depth-paint-value").text);
        // Both keys are written to the prefs file at once, not only at exit.
        string prefs = File.ReadAllText(Path.Combine(dir, "prefs.txt"));
        Assert.Contains("smp.depthpaint.enabled", prefs);
        Assert.Contains("smp.depthpaint.radii", prefs);
    }

    [Fact]
    public void WireframeOnAsksFirstOnAHeavyMesh()
    {
        var overlay = Find<WireframeOverlay>();
        // A threshold low enough that the sphere counts as heavy.
        overlay.confirmAbovePolygons = 1000;
        Click("np-sphere-btn");
        var on = ButtonWithText("On");
        PanelInput.Click(on);
        // The first click opens a confirmation without turning the overlay on, and Cancel leaves
        // it off.
        Assert.False(overlay.isOn);
        PanelInput.Click(ButtonWithText("Cancel"));
        Assert.False(overlay.isOn);
        PanelInput.Click(on);
        PanelInput.Click(ButtonWithText("Do it, I can wait"));
        Assert.True(overlay.isOn);
    }

    [Fact]
    public void GizmoDragOrbitsAndAFaceClickSnapsTheCamera()
    {
        var orbit = Find<OrbitCamera>();
        var display = Q<VisualElement>("gizmo-display");
        // Places the gizmo at x 600 to 700 and y 400 to 500, so (650,450) is its centre.
        display.style.position = Position.Absolute;
        display.style.left = 600;
        display.style.top = 400;
        display.style.width = 100;
        display.style.height = 100;
        float yaw = orbit.yaw;
        PanelInput.PointerDown(display.panel, new Vector2(650, 450));
        PanelInput.PointerMove(display.panel, new Vector2(670, 450));
        PanelInput.PointerUp(display.panel, new Vector2(670, 450));
        // Dragging 20 pixels right raises the yaw.
        Assert.True(orbit.yaw > yaw);

        // A click 5 pixels below the gizmo's top edge, with no movement between down and up.
        PanelInput.PointerDown(display.panel, new Vector2(650, 405));
        PanelInput.PointerUp(display.panel, new Vector2(650, 405));
        EngineHost.Run(30);
        // 30 frames run before the pitch is read; it must equal 89 to one decimal place.
        Assert.Equal(89f, orbit.pitch, 1);
    }

    [Fact]
    public void ToolbarExportAsksWhereAndWritesTheTexture()
    {
        Click("np-box-btn");
        string png = Path.Combine(dir, "box.png");
        Answer(png);
        Click("tb-export-btn");
        PanelInput.Click(All(root).OfType<Button>().Last(b => b.text == "Save")); // the save dialog's choices as they stand
        // The texture file exists at the answered path.
        Assert.True(File.Exists(png));
    }

    [Fact]
    public void RegistryHoldsTheSeededEntriesAndRunsThem()
    {
        var entries = Find<FeatureRegistry>().entries;
        // The registry must hold 117 seeded entries.
        Assert.Equal(117, entries.Count);
        entries.Single(e => e.name == "Fill (Paint Bucket)").invoke();
        Assert.Equal("seedfill", Find<ToolsPanel>().CurrentTool);
        Assert.True(Find<SeedFillController>().seedFillActive);

        var folders = Q<VisualElement>("section-default-folders");
        // The folders section's parent stays hidden until its entry reveals it and adds the
        // "feature-reveal" class.
        Assert.Equal(DisplayStyle.None, folders.parent.style.display.value);
        entries.Single(e => e.name == "Default Folders").invoke();
        Assert.Equal(DisplayStyle.Flex, folders.parent.style.display.value);
        Assert.Contains("feature-reveal", folders.GetClasses());
    }

    [Fact]
    public void AbrBrushFilesBecomeStampsWithTheFirstTipSelected()
    {
        // Each int becomes four big-endian bytes.
        static byte[] Be(params int[] v) => v.SelectMany(x => new[] { (byte)(x >> 24), (byte)(x >> 16), (byte)(x >> 8), (byte)x }).ToArray();
        // v6.1: one 'samp' item, 3x2, PackBits rows "repeat 0x80 x3" and "literal 00 40 FF", padded to 4.
        var item = new byte[] { 1, (byte)'a' }.Concat(new byte[10]).Concat(Be(0, 0, 2, 3))
            .Concat(new byte[] { 0, 8, 1, 0, 2, 0, 4, 0xFE, 0x80, 2, 0, 0x40, 0xFF }).ToArray();
        // Section length 48 covers the 4-byte item length, the 41-byte item and 3 pad bytes.
        var v6 = new byte[] { 0, 6, 0, 1 }.Concat(System.Text.Encoding.ASCII.GetBytes("8BIMsamp")).Concat(Be(48)).Concat(Be(item.Length))
            .Concat(item).Concat(new byte[3]).ToArray();
        // v1: one sampled (type 2) brush, 2x1 raw.
        var v1 = new byte[] { 0, 1, 0, 1, 0, 2 }.Concat(Be(36)).Concat(new byte[15]).Concat(Be(0, 0, 1, 2))
            .Concat(new byte[] { 0, 8, 0, 0x10, 0xF0 }).ToArray();
        string p6 = Path.Combine(dir, "a.abr"), p1 = Path.Combine(dir, "b.abr"), cut = Path.Combine(dir, "cut.abr");
        File.WriteAllBytes(p6, v6);
        File.WriteAllBytes(p1, v1);
        // 40 bytes ends inside the item, so this file cannot be read in full.
        File.WriteAllBytes(cut, v6.Take(40).ToArray());
        var stamps = Find<StampManager>();
        int before = stamps.stampTextures.Count;

        Find<NewProjectWindowController>().ImportPaths(new List<string> { p6, p1 });

        // The first imported tip becomes the current stamp.
        Assert.Equal(before, stamps.currentStampIndex);
        // The pixel array starts with the bottom row, so the literal row 00 40 FF comes before the
        // repeated 0x80 row. The shape lives in alpha, and every red channel is 255.
        Assert.Equal(new byte[] { 0, 0x40, 0xFF, 0x80, 0x80, 0x80 }, stamps.stampTextures[before].GetPixels32().Select(c => c.a));
        Assert.All(stamps.stampTextures[before].GetPixels32(), c => Assert.Equal(255, c.r));
        Assert.Equal(new byte[] { 0x10, 0xF0 }, stamps.stampTextures[before + 1].GetPixels32().Select(c => c.a));
        Assert.Equal(-1, Find<AbrImporter>().ImportFromFile(cut));
        // The cut file adds no stamp, so only the two good files count.
        Assert.Equal(before + 2, stamps.stampTextures.Count);
    }

    /// <summary>
    /// Focuses the field, types the text and presses Return to commit it.
    /// </summary>
    static void TypeAndEnter(TextField field, string text)
    {
        field.Focus();
        PanelInput.Type(field, text);
        PanelInput.KeyDown(field.panel, KeyCode.Return);
    }

    /// <summary>
    /// Compares RGB within 0.01 per channel and ignores alpha.
    /// </summary>
    static void AssertColor(Color expected, Color actual)
    {
        Assert.True(Mathf.Abs(expected.r - actual.r) < 0.01f && Mathf.Abs(expected.g - actual.g) < 0.01f
            && Mathf.Abs(expected.b - actual.b) < 0.01f, expected + " != " + actual);
    }

    /// <summary>
    /// The first button with exactly this text, or null when none is shown.
    /// </summary>
    Button ButtonWithText(string text) => All(root).OfType<Button>().FirstOrDefault(b => b.text == text);
}
