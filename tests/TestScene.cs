using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

// The paint backend on one object as TestSceneSetup wires it, and steps the tests share.
static class TestScene
{
    public static LayerManager Paint(GameObject go, out PaintEngine engine)
    {
        engine = go.AddComponent<PaintEngine>();
        engine.undoJournal = go.AddComponent<UndoJournal>();
        var layers = go.AddComponent<LayerManager>();
        layers.Initialize(engine);
        return layers;
    }

    public static AppManager App(GameObject go, int resolution, out PaintEngine engine, out LayerManager layers)
    {
        layers = Paint(go, out engine);
        var app = go.AddComponent<AppManager>();
        app.modelImporter = go.AddComponent<ModelImporter>();
        app.paintEngine = engine;
        app.defaultResolution = resolution;
        app.LateInit();
        return app;
    }

    // The file dialog's answer, as a person would type it.
    public static void Answer(string line) { Console.SetIn(new StringReader(line + "\n")); }

    // Fills all of one submesh with c.
    public static void Fill(LayerManager layers, Renderer renderer, Mesh mesh, int submesh, Color c, bool seamFix = false)
    {
        var tris = new List<int>[mesh.subMeshCount];
        tris[submesh] = new List<int>(mesh.GetTriangles(submesh));
        layers.FillComponentSolid(renderer, mesh, tris, c, null, 1f, seamFix);
    }

    // An element and all below it, in document order.
    public static IEnumerable<VisualElement> All(VisualElement e) => new[] { e }.Concat(e.hierarchy.Children().SelectMany(All));
}
