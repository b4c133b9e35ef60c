/*
 * Checks painting, the undo journal and seam spreading on a two-submesh unit quad painted at 8x8,
 * with one paint manager per submesh. Setup resets the host, builds the paint backend with
 * TestScene.Paint and steps once so the managers exist before any fill. Fill fills one submesh's
 * triangles, and Texel reads the first layer's pixels directly. Changes made within one step form
 * one undo entry; a coalesce run joins several steps into one.
 */
using System.Collections.Generic;
using UnityEngine;
using XDPaint;
using XDPaint.Core.Layers;
using Xunit;

public class PaintCoreTests
{
    PaintEngine engine;
    LayerManager layers;
    MeshRenderer renderer;
    Mesh mesh;

    // A unit quad whose two triangles are two submeshes (lower-right, upper-left), painted at 8x8.
    void Setup()
    {
        EngineHost.Reset();
        layers = TestScene.Paint(new GameObject("backend"), out engine);
        var model = new GameObject("model");
        mesh = new Mesh();
        mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0) };
        mesh.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
        mesh.subMeshCount = 2;
        mesh.SetTriangles(new[] { 0, 1, 2 }, 0);
        mesh.SetTriangles(new[] { 0, 2, 3 }, 1);
        model.AddComponent<MeshFilter>().sharedMesh = mesh;
        renderer = model.AddComponent<MeshRenderer>();
        // One manager per submesh, each with an 8x8 texture.
        engine.SetupPaintManagers(model, 8);
        EngineHost.Step();
    }

    void Fill(int submesh, Color c, bool seamFix = false) => TestScene.Fill(layers, renderer, mesh, submesh, c, seamFix);

    Color Texel(int submesh, int x, int y)
    {
        // Pixels run row by row, 8 per row, so (x, y) sits at y * 8 + x.
        return ((Layer)engine.activePaintManagers[submesh].LayersController.Layers[0]).Pixels[y * 8 + x];
    }

    [Fact]
    public void FillOnOneSubmeshUndoesAndRedoesThroughJournal()
    {
        Setup();
        Assert.Equal(2, engine.activePaintManagers.Count);
        Fill(0, Color.red);
        EngineHost.Step();
        // (6,1) lies below the diagonal, inside submesh 0's triangle, and (1,6) lies above it.
        // Only the first turns red, and submesh 1 stays white.
        Assert.Equal(Color.red, Texel(0, 6, 1));
        Assert.Equal(Color.white, Texel(0, 1, 6));
        Assert.Equal(Color.white, Texel(1, 1, 6));

        engine.Undo();
        Assert.Equal(Color.white, Texel(0, 6, 1));
        // The single fill is the only entry, so nothing is left to undo.
        Assert.False(engine.CanUndo());
        engine.Redo();
        Assert.Equal(Color.red, Texel(0, 6, 1));
    }

    [Fact]
    public void TwoManagersChangedInOneFrameUndoAsOneStep()
    {
        Setup();
        Fill(0, Color.blue);
        EngineHost.Step();
        Fill(0, Color.red);
        Fill(1, Color.red);
        EngineHost.Step();

        // Both red fills were made in the same step and undo together, leaving the earlier blue.
        engine.Undo();
        Assert.Equal(Color.blue, Texel(0, 6, 1));
        Assert.Equal(Color.white, Texel(1, 1, 6));
        Assert.True(engine.CanUndo());
        engine.Undo();
        Assert.Equal(Color.white, Texel(0, 6, 1));
    }

    [Fact]
    public void CoalescedRunOverSeveralFramesUndoesAsOneStep()
    {
        Setup();
        // The run spans two steps and ends after both fills.
        engine.undoJournal.BeginCoalesce("fill");
        Fill(0, Color.red);
        EngineHost.Step();
        Fill(1, Color.red);
        EngineHost.Step();
        engine.undoJournal.EndCoalesce();

        // The whole run is one entry named "fill".
        Assert.True(engine.undoJournal.IsTopAction("fill"));
        engine.Undo();
        Assert.Equal(Color.white, Texel(0, 6, 1));
        Assert.Equal(Color.white, Texel(1, 1, 6));
        Assert.False(engine.CanUndo());
    }

    [Fact]
    public void SeamFixSpreadsOnlyAFewTexelsPastTheUvEdge()
    {
        Setup();
        Fill(0, Color.red, true);
        // (2,3) lies above the diagonal, outside triangle 0, yet turns red with seam spreading on.
        // (0,7), in the far corner, stays white.
        Assert.Equal(Color.red, Texel(0, 2, 3));
        Assert.Equal(Color.white, Texel(0, 0, 7));
    }
}
