/*
 * Integration tests for viewport painting that drive the live scene with simulated mouse and
 * keyboard input and read the results back from layer pixels. The constructor points the
 * preferences variable at a temporary file before resetting the engine host and building the
 * scene, so nothing the scene saves reaches the real preferences. It then writes an OBJ, MTL and
 * PNG model, loads it at Res texels and parks the pointer over A. Each input helper advances one
 * frame, and Texel reads the active layer of a paint manager. Dispose restores the environment,
 * deletes the directory and fails the test if the engine logged errors.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;
using XDPaint.Controllers;
using XDPaint.Core.Layers;
using XDPaint.Utils;
using Xunit;

// Painting in the viewport through the started scene: a model (two separate quads A and B in "Body",
// a "Glass" quad sharing A's top edge) is loaded, the pointer is set and frames run.
public class ViewportTests : IDisposable
{
    /// <summary>
    /// Layer resolution given to the app as defaultResolution; Texel assumes every layer is Res by
    /// Res.
    /// </summary>
    const int Res = 64;
    /// <summary>
    /// A fresh directory for each test instance, deleted recursively in Dispose.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "viewport-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Captured during field initialisation, before the constructor overwrites the variable, so
    /// Dispose can put back the caller's value, or remove the variable if it was unset.
    /// </summary>
    readonly string prefs = Environment.GetEnvironmentVariable("PAINTTOOL_PLAYERPREFS");
    readonly AppManager app;
    readonly PaintEngine engine;
    readonly ToolsPanel tools;
    readonly Transform model;
    readonly Mouse mouse;
    readonly VisualElement root;

    // Unity-space points (the importer mirrors x): A spans x -1..-0.2 (u 0.5..0), B x 0.2..1 (u 1..0.5),
    // the glass quad sits on A's top edge (y 1..1.6, u 1..0).
    static readonly Vector3 OnA = new Vector3(-0.6f, 0.5f, 0f), OnB = new Vector3(0.6f, 0.5f, 0f);

    public ViewportTests()
    {
        Directory.CreateDirectory(dir);
        // This must come before Reset and the scene build so that preferences the scene reads and
        // writes go to this temporary file.
        Environment.SetEnvironmentVariable("PAINTTOOL_PLAYERPREFS", Path.Combine(dir, "prefs.txt"));
        EngineHost.Reset();
        new GameObject("Scene").AddComponent<TestSceneSetup>();
        // One frame lets the new scene create its objects before the FindObjectOfType lookups
        // below.
        EngineHost.Step();
        app = UnityEngine.Object.FindObjectOfType<AppManager>();
        engine = UnityEngine.Object.FindObjectOfType<PaintEngine>();
        // Passing true also finds the panel while its object is inactive.
        tools = UnityEngine.Object.FindObjectOfType<ToolsPanel>(true);
        root = UnityEngine.Object.FindObjectOfType<UIDocument>().rootVisualElement;
        mouse = Mouse.current;

        File.WriteAllText(Path.Combine(dir, "m.mtl"), "newmtl glass\nmap_Kd glass.png\n");
        // The first Body face (vertices 1–4) becomes A after the x mirror, and the second (5–8)
        // becomes B, with no shared vertices. The Glass face reuses vertices 3 and 4, A's top
        // edge, so a fill joins A to the glass across submeshes while B stays separate.
        File.WriteAllText(Path.Combine(dir, "m.obj"), "mtllib m.mtl\n" +
            "v 0.2 0 0\nv 1 0 0\nv 1 1 0\nv 0.2 1 0\nv -1 0 0\nv -0.2 0 0\nv -0.2 1 0\nv -1 1 0\nv 0.2 1.6 0\nv 1 1.6 0\n" +
            "vt 0 0\nvt 0.5 0\nvt 0.5 1\nvt 0 1\nvt 0.5 0\nvt 1 0\nvt 1 1\nvt 0.5 1\nvt 0 0\nvt 1 0\nvt 1 1\nvt 0 1\n" +
            "g Body\nf 4/4 3/3 2/2 1/1\nf 8/8 7/7 6/6 5/5\ng Glass\nusemtl glass\nf 9/12 10/11 3/10 4/9\n");
        // A solid white 2×2 image written as glass.png, the map_Kd texture the MTL names.
        var glass = new Texture2D(2, 2);
        glass.SetPixels(new[] { Color.white, Color.white, Color.white, Color.white });
        File.WriteAllBytes(Path.Combine(dir, "glass.png"), glass.EncodeToPNG());
        // Set before loading so the layers are created at Res.
        app.defaultResolution = Res;
        app.LoadModelFromPath(Path.Combine(dir, "m.obj"));
        // Screen maps model-local points through this renderer's transform.
        model = app.modelImporter.currentModel.GetComponentInChildren<MeshRenderer>().transform;
        engine.SetBrushColor(Color.red);
        Move(Screen(OnA));
    }

    public void Dispose()
    {
        // The count is read before Reset, and asserted only after cleanup, so a failure still
        // restores the variable and removes the directory.
        int errors = EngineHost.ErrorCount;
        EngineHost.Reset();
        Environment.SetEnvironmentVariable("PAINTTOOL_PLAYERPREFS", prefs);
        Directory.Delete(dir, true);
        Assert.Equal(0, errors);
    }

    /// <summary>
    /// Model-local point to world through the model transform, then to screen pixels by the main
    /// camera; the Vector2 conversion drops depth.
    /// </summary>
    Vector2 Screen(Vector3 local) => Camera.main.WorldToScreenPoint(model.TransformPoint(local));

    /// <summary>
    /// Every input helper steps a frame so the input system and scene see the change.
    /// </summary>
    void Move(Vector2 p) { mouse.SetPosition(p); EngineHost.Step(); }

    void Press(bool down) { mouse.SetButton(0, down); EngineHost.Step(); }

    /// <summary>
    /// Three frames: move, press, release.
    /// </summary>
    void Tap(Vector2 p) { Move(p); Press(true); Press(false); }

    // A 40 px panel over a screen point.
    VisualElement Cover(Vector2 p)
    {
        // UI Toolkit measures top from the top edge while screen y grows upward, hence the flip.
        // With a 600 px screen and p.y 100, top is 480, so the box spans 480..520 centred on the
        // point.
        var panel = new VisualElement();
        panel.style.position = Position.Absolute;
        panel.style.left = p.x - 20f;
        panel.style.top = UnityEngine.Screen.height - p.y - 20f;
        panel.style.width = 40f;
        panel.style.height = 40f;
        root.Add(panel);
        return panel;
    }

    // Texel of the active layer of paint manager 0 (Body) or 1 (Glass) at a UV.
    Color Texel(int manager, float u, float v)
    {
        var layer = (Layer)engine.activePaintManagers[manager].LayersController.ActiveLayer;
        // Row-major with v selecting the row and truncation to a texel. u 0.1, v 0.1 gives 6.4 →
        // 6, so the index is 6*64 + 6 = 390.
        return layer.Pixels[(int)(v * Res) * Res + (int)(u * Res)];
    }

    [Fact]
    public void BucketTapFillsTheComponentUnderThePointerButNotWhileOrbitingOrOverUI()
    {
        tools.SelectRegionFill();
        tools.SelectBucket();
        // Region fill was chosen first, yet no region is active after switching to the bucket.
        Assert.False(tools.regionFillTool.regionActive);

        // Alt held: the press orbits the camera instead.
        Keyboard.current.SetKey(Key.LeftAlt, true);
        Tap(Screen(OnA));
        Keyboard.current.SetKey(Key.LeftAlt, false);
        // u 0.1, v 0.1 lies on A, which covers u 0..0.5.
        Assert.Equal(Color.white, Texel(0, 0.1f, 0.1f));

        // A panel over the pointer takes the press.
        Vector2 p = Screen(OnA);
        var panel = Cover(p);
        Tap(p);
        Assert.Equal(Color.white, Texel(0, 0.1f, 0.1f));
        root.Remove(panel);

        Tap(p);
        Assert.Equal(Color.red, Texel(0, 0.1f, 0.1f));   // A
        Assert.Equal(Color.red, Texel(0, 0.4f, 0.9f));
        // Filled because the glass shares A's top-edge vertices.
        Assert.Equal(Color.red, Texel(1, 0.5f, 0.5f));   // Glass, joined to A in the other submesh
        // u 0.75 is on B, which has no shared vertices with A.
        Assert.Equal(Color.white, Texel(0, 0.75f, 0.5f)); // B
    }

    [Fact]
    public void GradientTapFillsRadiallyAndBucketDragFillsLinearly()
    {
        // The hue saved here is what the drag preview's background is later expected to show.
        UserPreferences.SaveInterfaceColor(0.6f, 1f, 1f);
        var gradient = UnityEngine.Object.FindObjectOfType<GradientManager>();
        gradient.SetStartColor(Color.red);
        gradient.SetEndColor(Color.blue);
        gradient.SetGradientOn(true);
        gradient.SetFillMode(GradientManager.FillMode.Radial);
        tools.SelectBucket();

        // Tap at A's lower left: the glass's far corner is bluer than A's texels near the tap.
        Tap(Screen(new Vector3(-0.95f, 0.05f, 0f)));
        Color near = Texel(0, 0.2f, 0.05f), far = Texel(1, 0.05f, 0.95f);
        Assert.True(near.b > 0f && near.r > near.b, "near " + near);
        Assert.True(far.b > near.b && far.r < near.r, "far " + far);
        Assert.Equal(Color.white, Texel(0, 0.75f, 0.5f));

        // Drag across B from x 0.2 (u 1) to x 1 (u 0.5): red to blue along the drag.
        gradient.SetFillMode(GradientManager.FillMode.Bucket);
        Move(Screen(new Vector3(0.25f, 0.9f, 0f)));
        Press(true);
        Move(Screen(new Vector3(0.95f, 0.9f, 0f)));
        var preview = root.Q<VisualElement>("bucket-gradient-preview");
        Assert.Equal(DisplayStyle.Flex, preview.style.display.value);
        Assert.Equal(Color.HSVToRGB(0.6f, 1f, 1f), preview.style.backgroundColor.value);
        // While the button is held, only the preview shows and B is not painted yet.
        Assert.Equal(Color.white, Texel(0, 0.75f, 0.5f));
        Press(false);
        Assert.Equal(DisplayStyle.None, preview.style.display.value);
        // The drag starts at x 0.25, about u 0.97, so u 0.98 is near the start. It ends at x 0.95,
        // about u 0.53, so u 0.52 is near the end.
        Color start = Texel(0, 0.98f, 0.1f), end = Texel(0, 0.52f, 0.1f);
        Assert.True(start.r > 0.9f && start.b < 0.1f, "start " + start);
        Assert.True(end.b > 0.9f && end.r < 0.1f, "end " + end);
        // Across the drag direction, along v, the red channel stays nearly constant.
        Assert.True(Mathf.Abs(Texel(0, 0.75f, 0.1f).r - Texel(0, 0.75f, 0.4f).r) < 0.05f);

        // The next start restores the gradient from the preferences.
        Assert.Equal(0, EngineHost.ErrorCount);
        // The restart reuses the temporary preferences file, so the gradient saved by the setters
        // above is loaded again.
        EngineHost.Reset();
        new GameObject("Scene").AddComponent<TestSceneSetup>();
        EngineHost.Step();
        gradient = UnityEngine.Object.FindObjectOfType<GradientManager>();
        Assert.True(gradient.gradientOn && gradient.fillMode == GradientManager.FillMode.Bucket);
        Assert.Equal(Color.red, gradient.startColor);
        Assert.Equal(Color.blue, gradient.endColor);
    }

    [Fact]
    public void PatternFillTilesThePenColourOverTheComponent()
    {
        var settings = UnityEngine.Object.FindObjectOfType<DecalSettings>();
        var stripes = new Texture2D(2, 2);
        // Columns alternate white and black.
        stripes.SetPixels(new[] { Color.white, Color.black, Color.white, Color.black });
        settings.patternTexture = stripes;
        settings.tiling = true;
        settings.tileSize = 0.3f;
        tools.SelectBucket();

        Tap(Screen(OnB));

        float min = 1f, max = 0f;
        // Walks B's u range one texel at a time. The red pen tinted by the pattern leaves green at
        // 0, and a spread in red above 0.5 shows the stripes.
        for (float u = 0.52f; u < 1f; u += 1f / Res)
        {
            Color c = Texel(0, u, 0.1f);
            Assert.Equal(0f, c.g);
            min = Mathf.Min(min, c.r);
            max = Mathf.Max(max, c.r);
        }
        Assert.True(max - min > 0.5f, min + " " + max);
        // A was not part of B's component, so it stays white.
        Assert.Equal(Color.white, Texel(0, 0.25f, 0.5f));
    }

    [Fact]
    public void OpacitySliderSetsTheFillAlphaOnTransparentSubmeshesOnly()
    {
        var opacity = UnityEngine.Object.FindObjectOfType<ModelOpacityController>(true);
        // Selecting the glass submesh makes the opacity row reflect that submesh's transparency.
        UnityEngine.Object.FindObjectOfType<SubmeshSelectionController>(true).SelectedIndex = 1;
        var slider = root.Q<Slider>("paint-opacity-slider");
        var row = root.Q<VisualElement>("paint-opacity-row");
        // The row stays disabled until the selected submesh is transparent.
        Assert.False(row.enabledInHierarchy);

        opacity.SetSubmeshTransparent(1, true);
        Assert.True(row.enabledInHierarchy);
        slider.value = 0.25f;
        tools.SelectBucket();
        Tap(Screen(OnA));

        // The glass fill gets the slider's alpha, while the opaque Body fill stays fully opaque.
        Assert.Equal(new Color(1f, 0f, 0f, 0.25f), Texel(1, 0.5f, 0.5f));
        Assert.Equal(Color.red, Texel(0, 0.1f, 0.1f));
    }

    [Fact]
    public void PaintingRigFollowsTheAppStateAndTheCursorFollowsTheHit()
    {
        var rig = UnityEngine.Object.FindObjectOfType<PaintingRigController>();
        // All three rig parts are enabled once a model is loaded.
        Assert.True(rig.brushCursor.enabled && rig.brushAngleCorrector.enabled && rig.brushRotationSolver.enabled);

        tools.SelectEraser();
        Move(Screen(OnB));
        Transform quad = rig.brushCursor.transform.Find("BrushCursor_Quad");
        Assert.True(quad.gameObject.activeSelf);
        // The cursor quad sits on the hit point, within 0.01 world units.
        Assert.True((quad.position - model.TransformPoint(OnB)).magnitude < 0.01f);
        Move(Screen(OnA));
        Assert.True((quad.position - model.TransformPoint(OnA)).magnitude < 0.01f);

        // Erasing once makes the rotation solver the cursor's source.
        Press(true);
        Press(false);
        Assert.True(rig.brushRotationSolver.hasValidData);
        // After the first erase, the solver holds data for the Res-wide paint texture.
        Assert.Equal(Res, rig.brushRotationSolver.paintTexWidth);

        // The decal brush draws its own preview, and so do the fill tools.
        tools.SelectBrush();
        EngineHost.Step();
        Assert.False(quad.gameObject.activeSelf);
        tools.SelectBucket();
        Move(Screen(OnB));
        Assert.False(quad.gameObject.activeSelf);

        // Clearing the scene disables the rig and drops the solver's data.
        app.ClearScene();
        Assert.False(rig.brushCursor.enabled || rig.brushAngleCorrector.enabled || rig.brushRotationSolver.enabled);
        Assert.False(rig.brushRotationSolver.hasValidData);
    }

    [Fact]
    public void AngleCutoffSetsDecalFrontAndFade()
    {
        var cutoff = UnityEngine.Object.FindObjectOfType<BrushAngleCutoff>();
        var settings = UnityEngine.Object.FindObjectOfType<DecalSettings>();

        cutoff.SetEnabled(true);
        cutoff.SetAngle(60f);
        // At 60° the expected front is -0.5 + 1 + 0.02 = 0.52, where 0.5 is cos 60°, and the fade
        // is 0.02.
        Assert.Equal(-0.5f + 1f + 0.02f, settings.normalFront, 4);
        Assert.Equal(0.02f, settings.normalFade, 4);
        Assert.Equal(1f, Shader.GetGlobalFloat("_BrushAngleGeoNormal"));
        cutoff.SetAngle(200f);
        Assert.Equal(2.04f, settings.normalFront, 4);

        cutoff.SetEnabled(false);
        // Disabling the cutoff returns front and fade to 1 and 0.01.
        Assert.Equal(1f, settings.normalFront);
        Assert.Equal(0.01f, settings.normalFade);
    }

    [Fact]
    public void InputBlockerTurnsXDPaintInputOffOverUIAndForFillTools()
    {
        var blocker = UnityEngine.Object.FindObjectOfType<PaintInputBlocker>(true);
        var input = Singleton<InputController>.Instance;
        Assert.True(input.enabled);

        // The panel stays over B for the rest of the test. Moving onto it turns input off, and
        // moving back to A turns it on again.
        Cover(Screen(OnB));
        Move(Screen(OnB));
        Assert.False(input.enabled);
        Move(Screen(OnA));
        Assert.True(input.enabled);

        blocker.fillToolActive = true;
        // The field is set directly, so the change only applies after a frame.
        EngineHost.Step();
        Assert.False(input.enabled);

        blocker.fillToolActive = false;
        // The diagnostic tool also keeps input off even though the fill flag is cleared.
        tools.SelectDiagnostic();
        EngineHost.Step();
        Assert.False(input.enabled);
        tools.SelectBrush();
        EngineHost.Step();
        Assert.True(input.enabled);
    }
}
