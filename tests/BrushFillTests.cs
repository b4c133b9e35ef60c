using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;
using XDPaint.Core.Layers;
using Xunit;
using static TestScene;

// The brush and fill controls as a user reaches them in the started program: a model of two separate
// quads (A left, B right) is loaded, panels are clicked, the pointer and wheel are set and frames run.
public class BrushFillTests : ProgramTests
{
    const int Res = 128;
    AppManager app;
    PaintEngine engine;
    ToolsPanel tools;
    Transform model;
    Mouse mouse;

    // Unity-space points (the importer mirrors x): A spans x -1..-0.2 (u 0.5..0), B x 0.2..1 (u 1..0.5).
    static readonly Vector3 OnA = new Vector3(-0.6f, 0.5f, 0f), OnB = new Vector3(0.6f, 0.5f, 0f);

    public BrushFillTests() : base(Res)
    {
        noErrors = true;
        File.WriteAllText(Path.Combine(dir, "m.obj"),
            "v 0.2 0 0\nv 1 0 0\nv 1 1 0\nv 0.2 1 0\nv -1 0 0\nv -0.2 0 0\nv -0.2 1 0\nv -1 1 0\n" +
            "vt 0 0\nvt 0.5 0\nvt 0.5 1\nvt 0 1\nvt 0.5 0\nvt 1 0\nvt 1 1\nvt 0.5 1\n" +
            "f 4/4 3/3 2/2 1/1\nf 8/8 7/7 6/6 5/5\n");
        Load();
    }

    // The model loaded in the started program.
    void Load()
    {
        app = Find<AppManager>();
        engine = Find<PaintEngine>();
        tools = Find<ToolsPanel>();
        mouse = Mouse.current;
        app.defaultResolution = Res;
        app.LoadModelFromPath(Path.Combine(dir, "m.obj"));
        model = app.modelImporter.currentModel.GetComponentInChildren<MeshRenderer>().transform;
        engine.SetBrushColor(Color.red);
        Move(Screen(OnA));
    }

    Vector2 Screen(Vector3 local) => Camera.main.WorldToScreenPoint(model.TransformPoint(local));

    void Move(Vector2 p) { mouse.SetPosition(p); EngineHost.Step(); }

    void Click(int button) { mouse.SetButton(button, true); EngineHost.Step(); mouse.SetButton(button, false); EngineHost.Step(); }

    void Tap(Vector3 local) { Move(Screen(local)); Click(0); }

    void Wheel(float notches) { mouse.SetScroll(new Vector2(0f, 120f * notches)); EngineHost.Step(); }

    void Tool(string value) => PanelInput.Click(tools.GetToolIcon(value).parent);

    Color Texel(float u, float v)
    {
        var layer = (Layer)engine.activePaintManagers[0].LayersController.ActiveLayer;
        return layer.Pixels[(int)(v * Res) * Res + (int)(u * Res)];
    }

    // Painted texels of A (u below 0.5) or B.
    int PaintedTexels(bool onA) => ((Layer)engine.activePaintManagers[0].LayersController.ActiveLayer).Pixels
        .Where((c, i) => i % Res < Res / 2 == onA).Count(c => c != Color.white);

    [Fact]
    public void FillButtonFillsThePieceUnderThePointerOnly()
    {
        Tool("seedfill");
        Tap(OnA);
        Assert.Equal(Color.red, Texel(0.05f, 0.05f));
        Assert.Equal(Color.red, Texel(0.45f, 0.95f));
        Assert.Equal(Color.white, Texel(0.75f, 0.5f));
    }

    [Fact]
    public void WheelSizesTheDabAndTheSizeAndWheelSpeedAreKept()
    {
        Tap(OnA);
        int small = PaintedTexels(true);
        Wheel(3);
        Tap(OnB);
        int large = PaintedTexels(false);
        Assert.InRange(large / (float)small, 1.5f, 2f);   // 1.1^3 wider
        root.Q<Slider>("scroll-speed-slider").value = 2f;

        Start();
        Load();
        Tap(OnB);
        Assert.Equal(large, PaintedTexels(false));
        Assert.Equal(2f, root.Q<Slider>("scroll-speed-slider").value);
        Assert.Equal(2f, Camera.main.GetComponent<OrbitCamera>().wheelSpeed);
    }

    [Fact]
    public void AltWheelZoomsByTheWheelSpeedAndLeavesTheBrush()
    {
        var orbit = Camera.main.GetComponent<OrbitCamera>();
        var settings = UnityEngine.Object.FindObjectOfType<DecalSettings>();
        float distance = orbit.distance, radius = settings.radius;
        root.Q<Slider>("scroll-speed-slider").value = 2f;
        Keyboard.current.SetKey(Key.LeftAlt, true);
        Wheel(1);
        Keyboard.current.SetKey(Key.LeftAlt, false);
        Assert.Equal(distance * 0.81f, orbit.distance, 4);
        Assert.Equal(radius, settings.radius);
    }

    [Fact]
    public void MiddleClickAndTheEyedropperToolPickThePaintedColour()
    {
        var layers = UnityEngine.Object.FindObjectOfType<LayerManager>();
        var mesh = model.GetComponent<MeshFilter>().sharedMesh;
        Fill(layers, model.GetComponent<MeshRenderer>(), mesh, 0, Color.green);
        Move(Screen(OnB));
        Click(2);
        Assert.Equal(Color.green, engine.brushColor);

        engine.SetBrushColor(Color.red);
        Tool("eyedropper");
        Tap(OnA);
        Assert.Equal(Color.green, engine.brushColor);
    }

    [Fact]
    public void RadialGradientAndPatternFillsChosenThroughThePanels()
    {
        var gradient = UnityEngine.Object.FindObjectOfType<GradientManager>();
        gradient.SetEndColor(Color.blue);
        PanelInput.Click(root.Q<Toggle>("gradient-toggle"));
        PanelInput.Click(root.Q<DarkDropdown>("gradient-mode-dropdown").field);
        PanelInput.Click(root.Q(className: "dark-popup-item").parent.hierarchy[1]);
        Assert.True(gradient.gradientOn && gradient.fillMode == GradientManager.FillMode.Radial);
        Tool("seedfill");
        Tap(new Vector3(-0.95f, 0.05f, 0f));
        Color near = Texel(0.45f, 0.05f), far = Texel(0.05f, 0.95f);
        Assert.True(far.b > near.b + 0.5f, near + " " + far);   // black at the tap to blue

        // Pattern: the gradient off, a loaded stripe texture picked, tiling on.
        PanelInput.Click(root.Q<Toggle>("gradient-toggle"));
        var stripes = new Texture2D(2, 2);
        stripes.SetPixels(new[] { Color.white, Color.black, Color.white, Color.black });
        File.WriteAllBytes(Path.Combine(dir, "stripes.png"), stripes.EncodeToPNG());
        Answer(Path.Combine(dir, "stripes.png"));
        PanelInput.Click(root.Q<Button>("textures-load-btn"));
        PanelInput.Click(root.Q<Toggle>("brush-tiling-toggle"));
        root.Q<Slider>("brush-tile-size-slider").value = 0.3f;
        Assert.NotNull(root.Q<Button>("texture-item-0"));
        Tap(OnB);
        float min = 1f, max = 0f;
        for (float u = 0.52f; u < 1f; u += 1f / Res)
        {
            min = Mathf.Min(min, Texel(u, 0.1f).r);
            max = Mathf.Max(max, Texel(u, 0.1f).r);
        }
        Assert.True(max - min > 0.5f, min + " " + max);

        // Clear leaves the solid fill.
        PanelInput.Click(root.Q<Button>("textures-clear-btn"));
        Tap(OnB);
        Assert.Equal(Color.red, Texel(0.75f, 0.5f));
    }

    [Fact]
    public void TransparentToggleEnablesTheOpacitySliderAndTheFillTakesItsAlpha()
    {
        var row = root.Q<VisualElement>("paint-opacity-row");
        Assert.False(row.enabledInHierarchy);
        EngineHost.Step();
        PanelInput.Click(root.Q<Toggle>("mesh-transparent-0"));
        Assert.True(row.enabledInHierarchy);
        root.Q<Slider>("paint-opacity-slider").value = 0.5f;
        Tool("seedfill");
        Tap(OnA);
        Assert.Equal(0.5f, Texel(0.25f, 0.5f).a, 2);
    }
}
