/*
 * Loads models through AppManager in a fresh test scene and checks the resulting mesh, paint
 * managers and app state. Each test instance gets its own temporary folder and a scene from
 * TestScene.App called with 16. The constructor subscribes to Unity's log so warnings can be
 * asserted; Dispose unsubscribes, resets the engine host and deletes the folder. OBJ text and LWO3
 * bytes are written to disk by the tests. The LWO3 bytes are built through the big-endian chunk
 * helpers at the end of the class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class ModelLoadingTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own folder name.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "model-tests-" + Guid.NewGuid().ToString("N"));
    AppManager app;
    PaintEngine engine;
    ModelImporter importer;
    readonly List<string> warnings = new List<string>();

    public ModelLoadingTests()
    {
        // Reset runs before the scene is built so that no objects from an earlier test remain.
        EngineHost.Reset();
        Directory.CreateDirectory(dir);
        app = TestScene.App(new GameObject("App"), 16, out engine, out _);
        importer = app.modelImporter;
        // Subscribed before any load, so warnings raised during a load land in the list.
        Application.logMessageReceived += OnLog;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        EngineHost.Reset();
        Directory.Delete(dir, true);
    }

    void OnLog(string message, string stack, LogType type)
    {
        // Only warnings are kept; errors and plain logs are ignored.
        if (type == LogType.Warning) warnings.Add(message);
    }

    /// <summary>
    /// Reads the mesh of the first MeshFilter under the loaded model, searching children as well.
    /// </summary>
    Mesh CurrentMesh() => importer.currentModel.GetComponentInChildren<MeshFilter>().sharedMesh;

    [Fact]
    public void ObjWithTwoGroupsLoadsAsTwoPaintedSubmeshes()
    {
        string path = Path.Combine(dir, "twogroups.obj");
        File.WriteAllText(path, "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nv 2 0 0\nvt 0 0\nvt 1 0\nvt 1 1\nvt 0 1\n" +
                                "g Front\nf 1/1 2/2 3/3 4/4\ng Side\nf 2/1 5/2 3/3\n");
        GameObject loaded = null;
        var states = new List<AppManager.AppState>();
        // Both handlers are attached before the load so they see its events.
        importer.OnModelLoaded += m => loaded = m;
        app.OnStateChanged += s => states.Add(s);

        app.LoadModelFromPath(path);

        Assert.NotNull(importer.currentModel);
        Assert.Same(importer.currentModel, loaded);
        Assert.Equal(path, importer.currentFilePath);
        Assert.Equal("twogroups", app.currentModelName);
        // The load raises exactly one state change, to Painting.
        Assert.Equal(new[] { AppManager.AppState.Painting }, states);
        var mesh = CurrentMesh();
        Assert.Equal(2, mesh.subMeshCount);
        // The Front quad is split into two triangles (6 indices) and the Side triangle stays as
        // one (3 indices). Each group becomes its own submesh and gets its own paint manager.
        Assert.Equal(6, mesh.GetTriangles(0).Length);
        Assert.Equal(3, mesh.GetTriangles(1).Length);
        Assert.NotNull(importer.currentModel.GetComponentInChildren<MeshCollider>());
        Assert.Equal(2, engine.activePaintManagers.Count);
        Assert.True(engine.isPainting);
    }

    [Theory]
    [InlineData("broken.obj", "v 0 0 0\nf 1 2 3\n")]
    [InlineData("model.fbx", "Kaydara FBX Binary")]
    public void FileThatCannotLoadReportsAndLeavesNoModel(string name, string text)
    {
        // A dialog is attached so the failed load has somewhere to report. The test itself checks
        // only the logged warning, which must name the file.
        var dialog = app.gameObject.AddComponent<ImportErrorDialogController>();
        app.importErrorDialog = dialog;
        string path = Path.Combine(dir, name);
        File.WriteAllText(path, text);

        app.LoadModelFromPath(path);

        Assert.Null(importer.currentModel);
        Assert.Equal(AppManager.AppState.Viewing, app.currentState);
        // A failed load must leave no paint managers behind and the app in Viewing.
        Assert.Empty(engine.activePaintManagers);
        Assert.Contains(warnings, w => w.Contains(name));
    }

    [Fact]
    public void Lwo3SurfacesBecomeSubmeshesWithFlippedUVs()
    {
        // The loader is told to flip V. The assertion below then expects 1 - 0.25 = 0.75.
        importer.lwoFlipV = true;
        string path = Path.Combine(dir, "part.lwo");
        // Polygon 0, the quad, takes tag 1 (Blue), and polygon 1, the triangle, takes tag 0 (Red).
        // Submesh 0 is therefore the triangle, as the assertions below expect.
        File.WriteAllBytes(path, Lwo3(new[] { "Red", "Blue" },
            new[] { new Vector3(0, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0), new Vector3(1, 0, 0), new Vector3(2, 0, 0) },
            new[] { new[] { 0, 1, 2, 3 }, new[] { 3, 2, 4 } }, new[] { 1, 0 }, 0.25f));

        app.LoadModelFromPath(path);

        var mesh = CurrentMesh();
        Assert.Equal(2, mesh.subMeshCount);
        Assert.Equal(3, mesh.GetTriangles(0).Length);   // surface "Red": the triangle
        Assert.Equal(6, mesh.GetTriangles(1).Length);   // surface "Blue": the quad
        Assert.Equal("Red", importer.currentModel.GetComponentInChildren<MeshRenderer>().sharedMaterials[0].name);
        // Every point's v is 0.25 in the file, so a flipped value appears as 0.75.
        Assert.Contains(mesh.uv, t => Mathf.Approximately(t.y, 0.75f));
        Assert.Equal(2, engine.activePaintManagers.Count);
    }

    [Fact]
    public void StarterBoxLoadsAsPaintableModel()
    {
        app.LoadBox();

        Assert.Equal("Box", app.currentModelName);
        Assert.Equal(AppManager.AppState.Painting, app.currentState);
        // 24 is six faces times four corners.
        Assert.Equal(24, CurrentMesh().vertexCount);
        Assert.Single(engine.activePaintManagers);
    }

    [Fact]
    public void ClearSceneRemovesModelAndPaintManagers()
    {
        app.LoadSphere();
        var model = importer.currentModel;

        app.ClearScene();
        // The step lets Unity's deferred Destroy take effect before the checks.
        EngineHost.Step();

        // Unity's overloaded == reports a destroyed object as null. Assert.Null would only test
        // the C# reference.
        Assert.True(model == null);
        Assert.Null(importer.currentModel);
        Assert.Empty(engine.activePaintManagers);
        Assert.False(engine.isPainting);
        Assert.Equal(AppManager.AppState.Viewing, app.currentState);
    }

    // FORM LWO3 with TAGS, PNTS, VMAP TXUV (every point's v), POLS FACE and PTAG SURF.
    static byte[] Lwo3(string[] tags, Vector3[] points, int[][] polys, int[] polyTags, float v)
    {
        // Chunks are written in the order TAGS, PNTS, VMAP, POLS, PTAG into a body stream. The
        // body is then wrapped in a FORM.
        var body = new MemoryStream();
        Chunk(body, "TAGS", c => { foreach (var t in tags) S0(c, t); });
        Chunk(body, "PNTS", c => { foreach (var p in points) { F4(c, p.x); F4(c, p.y); F4(c, p.z); } });
        Chunk(body, "VMAP", c =>
        {
            // The map has 2 dimensions and the name "UV".
            Id(c, "TXUV"); U2(c, 2); S0(c, "UV");
            // Each entry holds a point index, then u = x / 2 and the shared v.
            for (int i = 0; i < points.Length; i++) { U2(c, i); F4(c, points[i].x / 2f); F4(c, v); }
        });
        Chunk(body, "POLS", c =>
        {
            Id(c, "FACE");
            // Each face is a vertex count followed by its indices, all as 16-bit values.
            foreach (var p in polys) { U2(c, p.Length); foreach (var i in p) U2(c, i); }
        });
        // Pairs each polygon index with a tag index into TAGS.
        Chunk(body, "PTAG", c => { Id(c, "SURF"); for (int i = 0; i < polyTags.Length; i++) { U2(c, i); U2(c, polyTags[i]); } });
        var file = new MemoryStream();
        // The FORM size adds 4 for the LWO3 id, which sits inside the FORM's data.
        Id(file, "FORM"); U4(file, (uint)body.Length + 4); Id(file, "LWO3");
        body.WriteTo(file);
        return file.ToArray();
    }

    /// <summary>
    /// Writes the id, the data's big-endian 32-bit length, then the data. An odd length gets one
    /// pad byte that the length does not count, so the next chunk starts at an even offset.
    /// </summary>
    static void Chunk(MemoryStream s, string id, Action<MemoryStream> write)
    {
        var c = new MemoryStream();
        write(c);
        Id(s, id); U4(s, (uint)c.Length); c.WriteTo(s);
        if (c.Length % 2 == 1) s.WriteByte(0);
    }

    /// <summary>
    /// Writes exactly the first four ASCII bytes of id.
    /// </summary>
    static void Id(MemoryStream s, string id) => s.Write(Encoding.ASCII.GetBytes(id), 0, 4);
    /// <summary>
    /// Big-endian 16-bit; bits above 16 are dropped.
    /// </summary>
    static void U2(MemoryStream s, int v) { s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
    static void U4(MemoryStream s, uint v) { U2(s, (int)(v >> 16)); U2(s, (int)v); }
    /// <summary>
    /// Writes the float's IEEE bits as a big-endian 32-bit value.
    /// </summary>
    static void F4(MemoryStream s, float f) => U4(s, (uint)BitConverter.SingleToInt32Bits(f));
    /// <summary>
    /// Writes the text and a zero byte, plus a second zero when the text length is even, so each
    /// string takes an even byte count. "Red" takes 4 bytes and "Blue" takes 6.
    /// </summary>
    static void S0(MemoryStream s, string t)
    {
        var b = Encoding.ASCII.GetBytes(t);
        s.Write(b, 0, b.Length);
        s.WriteByte(0);
        if (b.Length % 2 == 0) s.WriteByte(0);
    }
}
