/*
 * Tests saving and reopening a project, rebuilding UVs, the texture library and the image file
 * loader. Model writes OBJ text into the temp folder and loads it, and Fill paints chosen
 * triangles of one submesh. RebuildSetup wires the unwrap baker, the transfer baker, the layered
 * exporter and the controller, then loads the cube. RunUntilDone steps frames until the job stops
 * or 20 seconds pass. Dialogs are answered through Answer, and Dispose restores console input and
 * the prefs variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UIElements;
using XDPaint.Core.Layers;
using Xunit;
using static TestScene;

// The project, UV rebuild and texture library jobs, with the backend wired as TestSceneSetup wires it.
public class FilesTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "files-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Console.In is saved so Dispose can put it back after a test changes it.
    /// </summary>
    readonly TextReader stdin = Console.In;
    readonly GameObject go;
    readonly AppManager app;
    readonly PaintEngine engine;
    readonly LayerManager layers;

    public FilesTests()
    {
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("PAINTTOOL_PLAYERPREFS", Path.Combine(dir, "prefs.txt"));
        EngineHost.Reset();
        go = new GameObject("backend");
        app = App(go, 64, out engine, out layers);
    }

    public void Dispose()
    {
        Console.SetIn(stdin);
        Environment.SetEnvironmentVariable("PAINTTOOL_PLAYERPREFS", null);
        Directory.Delete(dir, true);
    }

    // Paints the listed triangles of one submesh of the current model.
    void Fill(int submesh, int submeshCount, int[] tris, Color c)
    {
        var filter = app.modelImporter.currentModel.GetComponentInChildren<MeshFilter>();
        // The array holds one entry per submesh. Only the chosen one is set; the others stay null,
        // which leaves those submeshes unpainted.
        var lists = new List<int>[submeshCount];
        lists[submesh] = new List<int>(tris);
        layers.FillComponentSolid(filter.GetComponent<MeshRenderer>(), filter.sharedMesh, lists, c, null, 1f, false);
    }

    string Model(string name, string body)
    {
        string path = Path.Combine(dir, name);
        File.WriteAllText(path, body);
        app.LoadModelFromPath(path);
        EngineHost.Step();
        return path;
    }

    /// <summary>
    /// Two triangles cover the whole UV square: Hull is the lower-right one and Visor the
    /// upper-left one, each in its own submesh.
    /// </summary>
    const string Quad = "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nvt 0 0\nvt 1 0\nvt 1 1\nvt 0 1\nusemtl Hull\nf 1/1 2/2 3/3\nusemtl Visor\nf 1/1 3/3 4/4\n";

    // A unit cube whose six faces all use the whole texture; faces z0, z1, y0 are submesh A, the rest B.
    const string Cube = "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nv 0 0 1\nv 1 0 1\nv 1 1 1\nv 0 1 1\nvt 0 0\nvt 1 0\nvt 1 1\nvt 0 1\n"
        + "usemtl A\nf 1/1 2/2 3/3 4/4\nf 5/1 6/2 7/3 8/4\nf 1/1 2/2 6/3 5/4\n"
        + "usemtl B\nf 4/1 3/2 7/3 8/4\nf 1/1 4/2 8/3 5/4\nf 2/1 3/2 7/3 6/4\n";

    [Fact]
    public void SavedProjectOpensWithItsLayerPixelsAndFavourites()
    {
        var projects = go.AddComponent<ProjectManager>();
        projects.appManager = app;
        projects.modelImporter = app.modelImporter;
        projects.paintEngine = engine;
        projects.layerManager = layers;
        // A bare UIDocument holds just the favourites column and its add button, and both
        // controllers are given that document.
        var doc = new GameObject("ui").AddComponent<UIDocument>();
        var column = new VisualElement { name = "color-favorites" };
        column.Add(new Button { name = "color-fav-add" });
        doc.rootVisualElement.Add(column);
        var favourites = go.AddComponent<ColorFavoritesController>();
        favourites.Initialize(doc, engine, null, null);
        projects.colorFavorites = favourites;
        var panel = go.AddComponent<ProjectsPanelController>();
        panel.Initialize(doc, projects, app);

        Model("Robot.obj", Quad);
        layers.AddLayer("Decals");
        // Triangle indices 0, 1 and 2 of submesh 0 are Hull's single triangle, filled red.
        Fill(0, 2, new[] { 0, 1, 2 }, Color.red);
        engine.SetBrushColor(Color.green);
        favourites.AddCurrent();
        // A copy of the painted layer's pixels, kept to compare against after the project is
        // reopened.
        var painted = (Color[])((Layer)engine.activePaintManagers[0].LayersController.Layers[1]).Pixels.Clone();
        Answer(Path.Combine(dir, "Robot"));
        panel.SaveAs();
        // SaveAs with the base name Robot creates a Robot.mpaint folder that holds the data file.
        Assert.True(File.Exists(Path.Combine(dir, "Robot.mpaint", ProjectManager.DataFile)));

        // The scene and the favourites are cleared, so everything checked below comes from the
        // reopened project.
        app.ClearScene();
        favourites.ClearAll();
        EngineHost.Step();
        Answer(Path.Combine(dir, "Robot.mpaint"));
        panel.OpenFromDialog();

        Assert.NotNull(app.modelImporter.currentModel);
        var stack = engine.activePaintManagers[0].LayersController;
        Assert.Equal(2, stack.Layers.Count);
        Assert.Equal("Decals", stack.Layers[1].Name);
        Assert.Equal(painted, ((Layer)stack.Layers[1]).Pixels);
        Assert.Single(favourites.favorites);
        Assert.Equal(Color.green, favourites.favorites[0].color);
    }

    UVUnwrapBaker RebuildSetup(out UVUnwrapController controller)
    {
        var baker = go.AddComponent<UVUnwrapBaker>();
        baker.appManager = app;
        baker.paintEngine = engine;
        var transfer = go.AddComponent<UVTransferBaker>();
        transfer.appManager = app;
        transfer.paintEngine = engine;
        transfer.layerManager = layers;
        var layered = go.AddComponent<LayeredTextureExporter>();
        layered.paintEngine = engine;
        layered.appManager = app;
        controller = go.AddComponent<UVUnwrapController>();
        controller.Initialize(null, app, baker, transfer, layered, app.modelImporter);
        Model("Cube.obj", Cube);
        return baker;
    }

    static void RunUntilDone(UVUnwrapBaker baker)
    {
        // Polls against a wall-clock limit of 20 seconds, then runs three more frames once the job
        // has stopped.
        var until = DateTime.Now.AddSeconds(20);
        while (baker.isRunning && DateTime.Now < until) { EngineHost.Step(); Thread.Sleep(1); }
        EngineHost.Run(3);
    }

    [Fact]
    public void RebuildUvsLaysFacesApartWritesObjsAndCarriesThePaint()
    {
        var baker = RebuildSetup(out var controller);
        var oldMesh = app.modelImporter.currentModel.GetComponentInChildren<MeshFilter>().sharedMesh;
        int[] oldTris = oldMesh.GetTriangles(0);
        Vector3[] oldVerts = oldMesh.vertices;
        // The first triangle covers the lower-right half of the texture, which every face's first triangle shares.
        Fill(0, 2, new[] { oldTris[0], oldTris[1], oldTris[2] }, Color.red);
        // An overlay object under the model's renderer (as the Diagnosis overlay adds) is no paint part.
        var overlay = new GameObject("DiagnosisOverlay");
        overlay.transform.SetParent(engine.activePaintManagers[0].ObjectForPainting.transform, false);
        overlay.AddComponent<MeshFilter>().sharedMesh = oldMesh;
        overlay.AddComponent<MeshRenderer>();
        Answer(Path.Combine(dir, "Cube_uv"));
        // BeginFlow takes the answered base name and starts the rebuild.
        controller.BeginFlow();
        RunUntilDone(baker);

        // Each submesh gets its own numbered OBJ, and the first also gets an MTL and a PNG.
        foreach (string f in new[] { "Cube_uv_1.obj", "Cube_uv_1.mtl", "Cube_uv_1.png", "Cube_uv_2.obj" })
            Assert.True(File.Exists(Path.Combine(dir, f)), f);
        var filters = app.modelImporter.currentModel.GetComponentsInChildren<MeshFilter>();
        // The rebuilt model has one mesh filter for each of the cube's two submeshes, A and B.
        Assert.Equal(2, filters.Length);
        foreach (var filter in filters) AssertNoOverlap(filter.sharedMesh);

        var mesh = filters[0].sharedMesh;
        int[] tris = mesh.triangles;
        Vector3[] verts = mesh.vertices;
        Vector2[] uv = mesh.uv;
        var pm = engine.GetPaintManagerByIndex(0);
        Assert.Equal(2, pm.LayersController.Layers.Count);
        var result = pm.GetResultTexture(true);
        // Triangle t of the new mesh must lie where old triangle t lay, within 1e-4 of its centre.
        // Its texel at the UV centroid must also keep its paint: even triangles, the first of each
        // face, read red. Odd triangles need only a full green channel, which a white texel also
        // gives.
        for (int t = 0; t < oldTris.Length / 3; t++)
        {
            Vector3 oldCentre = (oldVerts[oldTris[t * 3]] + oldVerts[oldTris[t * 3 + 1]] + oldVerts[oldTris[t * 3 + 2]]) / 3f;
            Vector3 newCentre = (verts[tris[t * 3]] + verts[tris[t * 3 + 1]] + verts[tris[t * 3 + 2]]) / 3f;
            Assert.True(Vector3.Distance(oldCentre, newCentre) < 1e-4f);
            Vector2 at = (uv[tris[t * 3]] + uv[tris[t * 3 + 1]] + uv[tris[t * 3 + 2]]) / 3f;
            Color c = result.GetPixelBilinear(at.x, at.y);
            Assert.True(t % 2 == 0 ? c.r > 0.99f && c.g < 0.01f : c.g > 0.99f, "triangle " + t + ": " + c);
        }
    }

    // Every UV lies in 0..1 and no texel centre of a 256 grid falls inside two triangles.
    static void AssertNoOverlap(Mesh mesh)
    {
        const int n = 256;
        var hits = new int[n * n];
        Vector2[] uv = mesh.uv;
        int[] tris = mesh.triangles;
        foreach (var p in uv) Assert.True(p.x >= 0f && p.y >= 0f && p.x <= 1f && p.y <= 1f);
        for (int t = 0; t < tris.Length; t += 3)
        {
            Vector2 a = uv[tris[t]] * n, b = uv[tris[t + 1]] * n, c = uv[tris[t + 2]] * n;
            // area is twice the signed triangle area in texel units. Dividing by it gives the
            // barycentric weights w0 and w1 whatever the winding.
            float area = (b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y);
            for (int y = 0; y < n; y++)
                for (int x = 0; x < n; x++)
                {
                    float px = x + 0.5f, py = y + 0.5f;
                    float w0 = ((b.x - px) * (c.y - py) - (c.x - px) * (b.y - py)) / area;
                    float w1 = ((c.x - px) * (a.y - py) - (a.x - px) * (c.y - py)) / area;
                    // The strict inequalities leave texel centres that lie exactly on an edge
                    // uncounted, so two triangles sharing an edge don't register as overlapping.
                    if (w0 > 0f && w1 > 0f && w0 + w1 < 1f) hits[y * n + x]++;
                }
        }
        Assert.All(hits, h => Assert.True(h <= 1));
    }

    [Fact]
    public void CancelledRebuildKeepsTheModelAndWritesNothing()
    {
        var baker = RebuildSetup(out var controller);
        var model = app.modelImporter.currentModel;
        bool? ok = null;
        // Records the success flag that the job reports when it finishes.
        baker.OnFinished += (success, summary) => ok = success;
        Answer(Path.Combine(dir, "Cube_uv"));
        controller.BeginFlow();
        // Cancel comes straight after BeginFlow. The finish event must then report false, the
        // model object must stay the same, and no Cube_uv file may exist.
        baker.Cancel();
        RunUntilDone(baker);

        Assert.False(ok);
        Assert.Same(model, app.modelImporter.currentModel);
        Assert.Empty(Directory.GetFiles(dir, "Cube_uv*"));
    }

    [Fact]
    public void TextureLibraryLoadsPngAndTgaAndSelects()
    {
        var library = go.AddComponent<TextureLibraryManager>();
        library.decalSettings = go.AddComponent<DecalSettings>();
        var png = new Texture2D(2, 2, TextureFormat.RGBA32, false);
        // SetPixels fills rows from the bottom: red at (0,0), green at (1,0), blue at (0,1) and
        // white at (1,1). That is why the check below reads blue at (0,1).
        png.SetPixels(new[] { Color.red, Color.green, Color.blue, Color.white });
        png.Apply();
        string pngPath = Path.Combine(dir, "bricks.png");
        File.WriteAllBytes(pngPath, png.EncodeToPNG());
        // 24-bit, 2x1, bottom-up, stored BGR: red then blue.
        string tgaPath = Path.Combine(dir, "tiles.tga");
        File.WriteAllBytes(tgaPath, new byte[] { 0, 0, 2, 0, 0, 0, 0, 0, 0, 0, 0, 0, 2, 0, 1, 0, 24, 0, 0, 0, 255, 255, 0, 0 });

        Answer(pngPath);
        // The returned indices are 0 for the PNG chosen in the dialog, 1 for the TGA and -1 for a
        // missing file.
        Assert.Equal(0, library.LoadImageTextureFromDialog());
        Assert.Equal(1, library.LoadImageTexture(tgaPath));
        Assert.Equal(-1, library.LoadImageTexture(Path.Combine(dir, "missing.png")));
        // SelectTexture sets the decal pattern to that same texture object.
        library.SelectTexture(1);

        var tex = library.decalSettings.patternTexture;
        Assert.Same(library.textures[1], tex);
        Assert.Equal(new Color32(255, 0, 0, 255), (Color32)tex.GetPixel(0, 0));
        Assert.Equal(new Color32(0, 0, 255, 255), (Color32)tex.GetPixel(1, 0));
        Assert.Equal(Color.blue, library.textures[0].GetPixel(0, 1));

        // A built-in added later goes to the front and tells listeners that the list has changed.
        int changes = 0;
        library.OnLibraryChanged += () => changes++;
        Assert.Equal(0, library.AddBuiltInTexture(new Texture2D(1, 1)));
        Assert.Equal(1, changes);
    }

    // A 2x1 PSD after its header and three empty-or-short sections, then compression and the planes.
    string Psd(int mode, int channels, int compression, params byte[] planes)
    {
        // The mode, channel count and compression arguments fill fixed slots in the header, and
        // every other header byte is the same for each call.
        var d = new List<byte> { 56, 66, 80, 83, 0, 1, 0, 0, 0, 0, 0, 0, 0, (byte)channels, 0, 0, 0, 1, 0, 0, 0, 2, 0, 8, 0, (byte)mode,
            0, 0, 0, 0, 0, 0, 0, 2, 7, 7, 0, 0, 0, 0, 0, (byte)compression };
        d.AddRange(planes);
        string path = Path.Combine(dir, "art.psd");
        // Every call writes the same art.psd path, so each Load reads the newest file.
        File.WriteAllBytes(path, d.ToArray());
        return path;
    }

    [Fact]
    public void PsdCompositeIsReadAndOtherModesAreRefused()
    {
        // RGBA, PackBits: row byte counts, then a repeat of 10 / 20 / 128 and literal 30, 31.
        var tex = ImageFileLoader.Load(Psd(3, 4, 1, 0, 2, 0, 2, 0, 3, 0, 2, 0xFF, 10, 0xFF, 20, 1, 30, 31, 0xFF, 128));
        // Pixel (1,0) must read 10, 20, 31, 128, taken from the repeated and literal runs.
        Assert.Equal(new Color32(10, 20, 31, 128), (Color32)tex.GetPixel(1, 0));
        // A mode 4 file is refused: Load returns null, and LastError names CMYK.
        Assert.Null(ImageFileLoader.Load(Psd(4, 4, 0, new byte[8])));
        Assert.Contains("CMYK Color mode", ImageFileLoader.LastError);
    }
}
