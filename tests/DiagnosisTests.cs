/*
 * Tests for the paint diagnosis tools and the dirt baker. Each test builds a small mesh, loads it
 * through the app and reads layer pixels back at chosen triangles. The constructor wires the
 * diagnosis controller, its four scanners, the mesh overlay and the status bar onto one backend
 * object, and only then calls Initialize. Load, Cell and At share the grid field: Load gives every
 * triangle its own square UV cell, and the other two find that cell again, so pixel checks only
 * mean something after a Load. The second class starts the whole scene and reaches the same tools
 * through UI clicks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UIElements;
using XDPaint.Core.Layers;
using Xunit;

public class DiagnosisTests : IDisposable
{
    /// <summary>
    /// A GUID makes the folder unique to each test instance, so the generated model files never
    /// collide, and Dispose deletes the folder with everything inside it.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "diagnosis-tests-" + Guid.NewGuid().ToString("N"));
    readonly AppManager app;
    readonly PaintEngine engine;
    readonly LayerManager layers;
    readonly PaintDiagnosisController diagnosis;
    readonly StatusBarController status;
    /// <summary>
    /// The number of UV cells per side. Load sets it from the triangle count, and Cell and At read
    /// it.
    /// </summary>
    int grid;

    public DiagnosisTests()
    {
        // Reset runs here and again in Dispose, so each test starts and ends with a fresh host.
        EngineHost.Reset();
        Directory.CreateDirectory(dir);
        var backend = new GameObject("App");
        // The layer textures are 64 texels wide, and the hard-coded pixel indices in the dirt test
        // depend on that width.
        app = TestScene.App(backend, 64, out engine, out layers);
        status = backend.AddComponent<StatusBarController>();
        diagnosis = backend.AddComponent<PaintDiagnosisController>();
        diagnosis.layerManager = layers;
        diagnosis.paintEngine = engine;
        diagnosis.modelImporter = app.modelImporter;
        diagnosis.statusBar = status;
        diagnosis.meshOverlay = backend.AddComponent<DiagnosisMeshOverlay>();
        diagnosis.issueScanner = backend.AddComponent<PaintIssueScanner>();
        diagnosis.hiddenScanner = backend.AddComponent<PaintHiddenScanner>();
        diagnosis.unpaintedScanner = backend.AddComponent<PaintUnpaintedScanner>();
        diagnosis.densityScanner = backend.AddComponent<PaintTexelDensityScanner>();
        // The chained assignments give all four scanners the same engine, and only the hidden
        // scanner also gets the status bar.
        diagnosis.issueScanner.paintEngine = diagnosis.hiddenScanner.paintEngine = engine;
        diagnosis.unpaintedScanner.paintEngine = diagnosis.densityScanner.paintEngine = engine;
        diagnosis.hiddenScanner.statusBar = status;
        // Initialize comes last, after every reference on the controller has been assigned.
        diagnosis.Initialize();
    }

    public void Dispose()
    {
        EngineHost.Reset();
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Packs nine coordinates into one triangle and keeps a, b, c as the winding order that Load's
    /// normals follow.
    /// </summary>
    static Vector3[] Tri(float ax, float ay, float az, float bx, float by, float bz, float cx, float cy, float cz)
    {
        return new[] { new Vector3(ax, ay, az), new Vector3(bx, by, bz), new Vector3(cx, cy, cz) };
    }

    // An OBJ with one group per list; every triangle gets its own UV cell and its face normal
    // (the reverse for triangle `flip`), and is loaded through the app.
    void Load(int flip, params List<Vector3[]>[] groups)
    {
        // The grid is the smallest square that holds every triangle: 5 triangles give ceil(sqrt 5)
        // = 3, a 3x3 layout with four spare cells.
        int n = 0;
        foreach (var g in groups) n += g.Count;
        grid = Mathf.CeilToInt(Mathf.Sqrt(n));
        var obj = new StringBuilder();
        // t counts triangles across all groups, so it serves both as the UV cell index and as the
        // base for the OBJ vertex numbers.
        int t = 0;
        foreach (var g in groups)
        {
            // Each group is named after the index of its first triangle, not after its own
            // position: two groups of 2 triangles become part0 and part2.
            obj.Append("g part").Append(t).Append('\n');
            foreach (var p in g)
            {
                // The face normal is (b - a) x (c - a), negated only for the triangle whose index
                // equals flip, so passing -1 flips none.
                Vector3 nrm = Vector3.Cross(p[1] - p[0], p[2] - p[0]).normalized * (t == flip ? -1f : 1f);
                for (int k = 0; k < 3; k++)
                {
                    // Corner 0 sits at the cell origin, corner 1 moves 0.7 cell in u and corner 2
                    // moves 0.7 cell in v. With grid 3 and t = 4 the corners are (0.367, 0.367),
                    // (0.6, 0.367) and (0.367, 0.6).
                    Vector2 uv = Cell(t) + new Vector2(k == 1 ? 0.7f : 0f, k == 2 ? 0.7f : 0f) / grid;
                    // InvariantCulture keeps the decimal separator a dot on any machine locale, as
                    // the OBJ text format uses.
                    obj.Append(string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2}\nvt {3} {4}\nvn {5} {6} {7}\n",
                        p[k].x, p[k].y, p[k].z, uv.x, uv.y, nrm.x, nrm.y, nrm.z));
                }
                // Each triangle writes its own three v/vt/vn lines and OBJ indices start at 1, so
                // triangle t uses entries 3t+1 to 3t+3. Triangle 2, for example, gives f 7/7/7
                // 8/8/8 9/9/9.
                int i = t * 3 + 1;
                obj.Append($"f {i}/{i}/{i} {i + 1}/{i + 1}/{i + 1} {i + 2}/{i + 2}/{i + 2}\n");
                t++;
            }
        }
        string path = Path.Combine(dir, "model.obj");
        File.WriteAllText(path, obj.ToString());
        app.LoadModelFromPath(path);
        // Like every loader in these tests, Load steps the host once before any painting or
        // scanning.
        EngineHost.Step();
    }

    /// <summary>
    /// Cells run row-major from the bottom left, at column t % grid and row t / grid. Each is
    /// offset by 0.1 cell so the triangle sits clear of the cell edges: with grid 3, t = 5 is
    /// column 2, row 1.
    /// </summary>
    Vector2 Cell(int t) { return new Vector2(t % grid + 0.1f, t / grid + 0.1f) / grid; }

    // The colour of a layer at the middle of triangle t's UV cell, on the paint manager of submesh s.
    Color At(int layer, int t, int s = 0)
    {
        var l = (Layer)engine.activePaintManagers[s].LayersController.Layers[layer];
        // Sampling 0.2 cell past the triangle's first corner gives a point whose u + v offset is
        // 0.4 cell. That is well inside the 0.7-cell legs and away from every edge.
        Vector2 uv = Cell(t) + new Vector2(0.2f, 0.2f) / grid;
        // Truncating uv times the layer size picks the texel. Rows lie Width apart in the pixel
        // array, with row 0 at v = 0.
        return l.Pixels[(int)(uv.y * l.Height) * l.Width + (int)(uv.x * l.Width)];
    }

    /// <summary>
    /// Tests read a negative result as no diagnosis layer, and a positive one as a layer above the
    /// base layer 0.
    /// </summary>
    int DiagnosisLayer() { return DiagnosisLayerRule.Find(layers); }

    /// <summary>
    /// Builds an axis-aligned cube from lo to hi as twelve triangles, two per face, in the order x
    /// faces, y faces, z faces, low side first. Box(0, 1) yields triangles 0-11.
    /// </summary>
    static List<Vector3[]> Box(float lo, float hi)
    {
        var tris = new List<Vector3[]>();
        for (int axis = 0; axis < 3; axis++)
            for (int side = 0; side < 2; side++)
            {
                // u and v span the two other axes, and o starts at the low corner.
                Vector3 u = Vector3.zero, v = Vector3.zero, o = Vector3.one * lo;
                u[(axis + 1) % 3] = hi - lo;
                v[(axis + 2) % 3] = hi - lo;
                // The high face moves o to hi along the axis and swaps u and v, so v x u points
                // outward on both sides. For the x axis that is -x at lo and +x at hi.
                if (side == 1) { o[axis] = hi; var w = u; u = v; v = w; }
                // The two triangles split the face along the diagonal from o + u to o + v.
                tris.Add(new[] { o, o + v, o + u });
                tris.Add(new[] { o + u, o + v, o + u + v });
            }
        return tris;
    }

    /// <summary>
    /// The tetrahedron's faces are triangles 0-3 and the sliver is triangle 4, whose first two
    /// corners coincide. Load flips triangle 1's normal, and five triangles give a 3x3 UV grid.
    /// </summary>
    [Fact]
    public void IssuesAndFlippedNormalsPaintTheirTrianglesThenClearWhitens()
    {
        // A closed tetrahedron, face 1 with reversed normals, plus a sliver collapsed onto one corner.
        var tetra = new List<Vector3[]> { Tri(0, 0, 0, 0, 1, 0, 1, 0, 0), Tri(0, 0, 0, 1, 0, 0, 0, 0, 1),
            Tri(0, 0, 0, 0, 0, 1, 0, 1, 0), Tri(1, 0, 0, 0, 1, 0, 0, 0, 1), Tri(0, 0, 0, 0, 0, 0, 1, 0, 0) };
        Load(1, tetra);
        int[] published = null;
        // The handler keeps only the latest array the controller publishes, so each assert sees
        // the newest counts.
        diagnosis.OnCounts += c => published = c;

        diagnosis.RunPaintIssues();

        int index = DiagnosisLayer();
        // A value above zero means the run added a diagnosis layer over the base layer and made it
        // the active layer.
        Assert.True(index > 0);
        Assert.Equal(index, layers.GetActiveLayerIndex());
        // Two kinds of issue are counted once each, matching the red sliver and the cyan flipped
        // face below, while the other slots stay zero and the sound faces 0 and 3 stay white.
        Assert.Equal(new[] { 1, 0, 0, 1, 0, 0, 0, 0 }, published);
        Assert.Equal(Color.red, At(index, 4));
        Assert.Equal(Color.cyan, At(index, 1));
        Assert.Equal(Color.white, At(index, 0));
        Assert.Equal(Color.white, At(index, 3));
        Assert.True(diagnosis.meshOverlay.HasOverlays);
        // The base layer 0 is untouched, because the marks go only onto the diagnosis layer.
        Assert.Equal(Color.white, At(0, 4));

        // Running the flipped-normals check alone repaints the diagnosis layer, so the sliver's
        // red from the earlier run is gone.
        diagnosis.RunPaintFlippedNormals();
        Assert.Equal(Color.white, At(index, 4));
        Assert.Equal(Color.cyan, At(index, 1));
        Assert.Contains("1 faces whose winding disagrees", status.lastStatus);

        // Clear whitens the layer, removes the overlays and publishes eight zero counts through
        // OnCounts.
        diagnosis.RunClear();
        Assert.Equal(Color.white, At(index, 1));
        Assert.False(diagnosis.meshOverlay.HasOverlays);
        Assert.Equal(new int[8], published);
    }

    [Fact]
    public void HiddenScanMarksTheTriangleInsideABoxAndCanBeCancelled()
    {
        // The cube's triangles are 0-11, and triangle 12 lies flat at y = 0.5 inside it, enclosed
        // on every side.
        var model = Box(0f, 1f);
        model.Add(Tri(0.4f, 0.5f, 0.4f, 0.4f, 0.5f, 0.6f, 0.6f, 0.5f, 0.4f));
        Load(-1, model);

        // The scan keeps running across frames. A second call while Busy cancels it, and after one
        // step no diagnosis layer exists.
        diagnosis.RunPaintHidden();
        Assert.True(diagnosis.Busy);
        diagnosis.RunPaintHidden();
        EngineHost.Step();
        Assert.False(diagnosis.Busy);
        Assert.Contains("cancelled", status.lastStatus);
        Assert.True(DiagnosisLayer() < 0);

        diagnosis.RunPaintHidden();
        // The loop steps at most 20 frames, so a scan that never finishes fails the asserts
        // instead of hanging the test.
        for (int i = 0; i < 20 && diagnosis.Busy; i++) EngineHost.Step();

        // Only the inner triangle is counted, and it turns black while a box face such as triangle
        // 5 stays white.
        Assert.Equal(1, diagnosis.lastCounts[(int)PaintIssueKind.Hidden]);
        Assert.Equal(Color.black, At(DiagnosisLayer(), 12));
        Assert.Equal(Color.white, At(DiagnosisLayer(), 5));
    }

    [Fact]
    public void UnpaintedMarksTheSubmeshNoLayerHasReached()
    {
        // The two groups become two submeshes of one model, with triangles 0-1 in the first and
        // 2-3 in the second. At's submesh argument selects which paint manager is read.
        var quad = new List<Vector3[]> { Tri(0, 0, 0, 0, 1, 0, 1, 0, 0), Tri(1, 0, 0, 0, 1, 0, 1, 1, 0) };
        var side = new List<Vector3[]> { Tri(2, 0, 0, 2, 1, 0, 3, 0, 0), Tri(3, 0, 0, 2, 1, 0, 3, 1, 0) };
        Load(-1, quad, side);
        // Before any layer holds paint, the status bar reports that nothing has been painted.
        diagnosis.RunPaintUnpainted();
        Assert.Contains("nothing has been painted yet", status.lastStatus);

        layers.AddLayer("Paint");
        var mesh = diagnosis.modelImporter.currentModel.GetComponentInChildren<MeshFilter>().sharedMesh;
        var rend = diagnosis.modelImporter.currentModel.GetComponentInChildren<MeshRenderer>();
        // Only submesh 0 is filled red on the new layer. Submesh 1's list is null, so no layer
        // reaches it.
        layers.FillComponentSolid(rend, mesh, new[] { new List<int>(mesh.GetTriangles(0)), null }, Color.red, null, 1f, false);
        diagnosis.RunPaintUnpainted();

        int index = DiagnosisLayer();
        // Both triangles of submesh 1 are counted and painted green on that submesh's paint
        // manager, while submesh 0's cells stay white. Cell indices are global, so submesh 1's
        // triangles are still cells 2 and 3.
        Assert.Equal(2, diagnosis.lastCounts[(int)PaintIssueKind.Unpainted]);
        Assert.Equal(Color.green, At(index, 2, 1));
        Assert.Equal(Color.green, At(index, 3, 1));
        Assert.Equal(Color.white, At(index, 0, 0));
        Assert.Equal(Color.white, At(index, 1, 0));
    }

    [Fact]
    public void TexelDensityPaintsTheSmallTriangleRedAndTheLargeBlue()
    {
        // Both triangles have the same UV size, 0.7 cell per leg, but their world legs are 1 and
        // 0.1. The small triangle therefore has ten times the texels per unit length.
        Load(-1, new List<Vector3[]> { Tri(0, 0, 0, 0, 1, 0, 1, 0, 0), Tri(2, 0, 0, 2, 0.1f, 0, 2.1f, 0, 0) });

        diagnosis.RunPaintTexelDensity();

        int index = DiagnosisLayer();
        // The large, lowest-density triangle falls in band 0 and the small, denser one in band 7.
        Assert.Equal(PaintDensityRamp.Band(0), At(index, 0));
        Assert.Equal(PaintDensityRamp.Band(7), At(index, 1));
        // The ratio is (0.7 cell / 0.1) over (0.7 cell / 1), which is 10, checked to two decimal
        // places.
        Assert.Equal(10f, diagnosis.densityScanner.lastMaxDensity / diagnosis.densityScanner.lastMinDensity, 2);
        Assert.NotEqual(PaintDensityRamp.Band(0), PaintDensityRamp.Band(7));
    }

    [Fact]
    public void DirtBakesIntoTheActiveLayerDarkerInTheCornerAndSkipsHiddenParts()
    {
        // An inside corner (floor and wall) in the left half of the UVs, and a hidden quad.
        var floor = new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 1), new Vector3(1, 0, 0) };
        var wall = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0) };
        var root = new GameObject("Dirt");
        // Corner puts the floor in the left half of the UVs and the wall in the right. Hidden
        // swaps the two, is moved 3 units along x and has its renderer disabled after loading.
        var corner = Part(root, "Corner", floor, wall);
        var hidden = Part(root, "Hidden", wall, floor);
        hidden.transform.position = new Vector3(3, 0, 0);
        app.LoadRebuiltModel(root, Path.Combine(dir, "dirt.obj"));
        hidden.GetComponent<MeshRenderer>().enabled = false;
        // The new layer is index 1 on each paint manager, the layer both pixel checks read, and
        // the baker writes into the active layer.
        layers.AddLayer("Dirt");
        var baker = app.gameObject.AddComponent<DirtBaker>();
        baker.appManager = app;
        baker.paintEngine = engine;
        baker.layerManager = layers;
        baker.rasterizer = app.gameObject.AddComponent<MeshBakeRasterizer>();
        baker.cavityResolution = 32;
        baker.sampleCount = 16;
        baker.grunge = 0f;
        EngineHost.Step();

        Assert.True(baker.BakeDirtAll());

        var dirt = (Layer)engine.activePaintManagers[0].LayersController.Layers[1];
        // Paint manager 0 belongs to the Corner part, so manager 0's layer pixels are the floor
        // and wall texels.
        Assert.Equal(corner, engine.activePaintManagers[0].ObjectForPainting);
        // Floor texels mid-way along the wall (u = 0.25): next to it (v = 0.05) and at the far edge (v = 0.9).
        float nearWall = dirt.Pixels[3 * 64 + 16].a, farEdge = dirt.Pixels[57 * 64 + 16].a;
        // Row 3, column 16 of 64 is u 0.25, v 0.05, which maps to floor point x 0.5, z 0.05 beside
        // the wall at z = 0. Row 57 is v 0.89. The texel near the wall must have more than twice
        // the far texel's alpha plus 0.05, and the message prints both values.
        Assert.True(nearWall > 2f * farEdge + 0.05f, nearWall + " vs " + farEdge);
        // Every texel of the hidden part's dirt layer keeps zero alpha.
        foreach (var c in ((Layer)engine.activePaintManagers[1].LayersController.Layers[1]).Pixels) Assert.Equal(0f, c.a);
    }

    // A child with one submesh: quad a in UV [0,0.5]x[0,1] and quad b in [0.5,1]x[0,1], corners clockwise.
    static GameObject Part(GameObject root, string name, Vector3[] a, Vector3[] b)
    {
        var mesh = new Mesh();
        mesh.name = name;
        // Corners 0-3 are quad a and 4-7 are quad b. The index list therefore fans each quad as
        // (0,1,2),(0,2,3) and (4,5,6),(4,6,7).
        mesh.vertices = new[] { a[0], a[1], a[2], a[3], b[0], b[1], b[2], b[3] };
        mesh.uv = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(0.5f, 1), new Vector2(0.5f, 0),
            new Vector2(0.5f, 0), new Vector2(0.5f, 1), new Vector2(1, 1), new Vector2(1, 0) };
        mesh.triangles = new[] { 0, 1, 2, 0, 2, 3, 4, 5, 6, 4, 6, 7 };
        mesh.RecalculateNormals();
        // BuildModel wraps the mesh in a model whose first child holds it. That child is moved
        // under root with its local transform kept, and then the wrapper is destroyed.
        var model = ModelImporter.BuildModel(name, mesh, new[] { ModelImporter.NewMaterial(name) }, false);
        var child = model.transform.GetChild(0).gameObject;
        child.transform.SetParent(root.transform, false);
        // Reparenting comes first, so the child is not destroyed along with the wrapper.
        UnityEngine.Object.Destroy(model);
        return child;
    }
}

// The Diagnostic Paint window in the running program (TestSceneSetup started).
public class DiagnosisWindowTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "diagnosis-window-" + Guid.NewGuid().ToString("N"));

    public DiagnosisWindowTests()
    {
        EngineHost.Reset();
        Directory.CreateDirectory(dir);
        // Points the PAINTTOOL_PLAYERPREFS variable at a file in the temp folder before the scene
        // starts, and Dispose clears it again.
        Environment.SetEnvironmentVariable("PAINTTOOL_PLAYERPREFS", Path.Combine(dir, "prefs.txt"));
        new GameObject("Setup").AddComponent<TestSceneSetup>();
        EngineHost.Run(3);
        // TestSceneSetup gets three frames, after which AppManager is found in the scene and its
        // default resolution is set to 32.
        UnityEngine.Object.FindObjectOfType<AppManager>().defaultResolution = 32;
    }

    public void Dispose()
    {
        EngineHost.Reset();
        Environment.SetEnvironmentVariable("PAINTTOOL_PLAYERPREFS", null);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void KeyWindowOpensAndItsButtonRunsTheOneSidedCheckOnTheStarterBox()
    {
        var root = UnityEngine.Object.FindObjectOfType<UIDocument>().rootVisualElement;
        // The starter box button loads the model, and the key window starts hidden.
        PanelInput.Click(root.Q("np-box-btn"));
        var window = root.Q("diagnosis-key-window");
        Assert.Equal(DisplayStyle.None, window.style.display.value);

        PanelInput.Click(root.Q("diagnosis-key-btn"));
        Assert.Equal(DisplayStyle.Flex, window.style.display.value);
        Assert.True(window.Contains(root.Q("paint-one-sided-btn")));
        // The one-sided button sits inside the key window, and its result is read from the status
        // bar.
        PanelInput.Click(root.Q("paint-one-sided-btn"));

        // The box's faces have their own vertices, so only matching edges by position finds it closed.
        Assert.StartsWith("Paint One-Sided Polygons: every edge is shared by exactly two faces",
            UnityEngine.Object.FindObjectOfType<StatusBarController>().lastStatus);
    }
}
