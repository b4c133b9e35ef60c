using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;
using XDPaint.Core.Layers;
using Xunit;

// Diagnosis scans and the dirt tools in the running program (TestSceneSetup started); models come
// from the starter buttons or are dropped as OBJ files.
public class DiagnosisDirtTests : ProgramTests
{
    [DllImport("CWDragAndDrop")] static extern int CWDragAndDrop_DeliverDrop(byte[] utf8Paths);

    readonly PaintDiagnosisController diagnosis;

    public DiagnosisDirtTests() { diagnosis = Find<PaintDiagnosisController>(); }

    // Runs a check from its button in the Diagnosis Key window until the scan is done; its counts.
    int[] Scan(string button)
    {
        Click("diagnosis-key-btn");
        Click(button);
        for (int i = 0; i < 100 && diagnosis.Busy; i++) EngineHost.Step();
        Assert.False(diagnosis.Busy);
        return (int[])diagnosis.lastCounts.Clone();
    }

    void Drop(string name, string obj)
    {
        string path = Path.Combine(dir, name);
        File.WriteAllText(path, obj);
        Assert.Equal(1, CWDragAndDrop_DeliverDrop(Encoding.UTF8.GetBytes(path + "\0")));
        EngineHost.Step();
        // A dropped model asks for its canvas size.
        PanelInput.Click(TestScene.All(root).OfType<Button>().First(b => b.text == "512"));
    }

    [Fact]
    public void UvOverlapIsJudgedWithinOneSubmeshCanvas()
    {
        Click("np-ninesquare-btn");
        Assert.Equal(0, Scan("paint-issues-btn")[(int)PaintIssueKind.UvOverlap]);

        // Two faces side by side with the same UVs, in one group.
        Drop("shared.obj", "v 0 0 0\nv 1 0 0\nv 0 1 0\nv 2 0 0\nv 3 0 0\nv 2 1 0\nvt 0 0\nvt 1 0\nvt 0 1\n" +
            "g one\nf 1/1 2/2 3/3\nf 4/1 5/2 6/3\n");
        Assert.Equal(2, Scan("paint-issues-btn")[(int)PaintIssueKind.UvOverlap]);
    }

    [Fact]
    public void SmallFaceTurnedToTheLightIsNotUnlit()
    {
        // Two faces up in the light: a large one and one a millimetre across.
        Drop("small.obj", "v -3 0 0\nv -3 0 1\nv -2 0 0\nv 0 0 0\nv 0 0 0.001\nv 0.001 0 0\nvt 0 0\nvt 0 1\nvt 1 0\nvn 0 1 0\n" +
            "f 1/1/1 2/2/1 3/3/1\nf 4/1/1 5/2/1 6/3/1\n");
        Assert.Equal(0, Scan("paint-unlit-btn")[(int)PaintIssueKind.Unlit]);
    }

    [Fact]
    public void StarterSphereScansReportNothing()
    {
        Click("np-sphere-btn");
        Assert.Equal(new int[8], Scan("paint-issues-btn"));
        Assert.Equal(new int[8], Scan("paint-hidden-btn"));
    }

    // A floor (UV u 0..0.5, v = z) meeting a wall (u 0.5..1) at its far edge, z = 1; the dirt baker made quick and
    // its grain turned off and its tightness eased from the Dirt section.
    DirtBaker Corner()
    {
        Drop("corner.obj", "v 0 0 0\nv 0 0 1\nv 1 0 1\nv 1 0 0\nv 0 1 1\nv 1 1 1\nvt 0 0\nvt 0 1\nvt 0.5 1\nvt 0.5 0\nvt 1 0\nvt 1 1\n" +
            "vn 0 1 0\nvn 0 0 -1\nf 1/1/1 2/2/1 3/3/1 4/4/1\nf 2/4/2 5/3/2 6/6/2 3/5/2\n");
        var baker = Find<DirtBaker>();
        baker.cavityResolution = 32;
        baker.sampleCount = 16;
        root.Q<Slider>("dirt-grunge-slider").value = 0f;
        root.Q<Slider>("dirt-tightness-slider").value = 0.5f;
        Assert.Equal((0f, 0.5f), (baker.grunge, baker.tightness));
        return baker;
    }

    static Layer Active() => (Layer)Find<PaintEngine>().activePaintManagers[0].LayersController.ActiveLayer;

    // Floor texels half-way along the wall, in 32 rows of the 512 x 512 layer: row 30 by the wall, row 3 far from it.
    const int ByWall = 30, OpenFloor = 3;
    static int Texel(int row) => (row * 16 + 8) * 512 + 136;
    static float FloorAlpha(int row) => Active().Pixels[Texel(row)].a;

    [Fact]
    public void DirtAllButtonGrimesTheCreviceAndUndoRestoresTheLayer()
    {
        Corner();
        var before = (Color[])Active().Pixels.Clone();

        Click("dirt-all-btn");
        Assert.NotEqual(before[Texel(ByWall)], Active().Pixels[Texel(ByWall)]);
        Assert.True(FloorAlpha(ByWall) > 2f * FloorAlpha(OpenFloor) + 0.05f, FloorAlpha(ByWall) + " vs " + FloorAlpha(OpenFloor));

        EngineHost.Step();
        Click("undo-btn");
        Assert.Equal(before, Active().Pixels);
    }

    [Fact]
    public void DirtStrokeLaysGrimeByTheWallAndAlmostNoneOnOpenFloor()
    {
        var baker = Corner();
        Find<LayerManager>().AddLayer("Grime");
        PanelInput.Click(Find<ToolsPanel>().GetToolIcon("dirt").parent);
        for (int i = 0; i < 5 && baker.PendingCavityCount() > 0; i++) EngineHost.Step();
        Assert.Equal(0, baker.PendingCavityCount());
        baker.cavityFalloffPower = 3f;
        Assert.Equal(1, baker.PendingCavityCount());
        baker.cavityFalloffPower = 1.5f;

        var model = Find<AppManager>().modelImporter.currentModel.GetComponentInChildren<MeshRenderer>().transform;
        void Stroke(int row)
        {
            // The importer mirrors x: column 8 (u 0.27) lies at x -0.53.
            Mouse.current.SetPosition(Camera.main.WorldToScreenPoint(model.TransformPoint(new Vector3(-8.5f / 16f, 0f, (row + 0.5f) / 32f))));
            EngineHost.Step();
            Mouse.current.SetButton(0, true);
            EngineHost.Step();
            Mouse.current.SetButton(0, false);
            EngineHost.Step();
        }
        Stroke(ByWall);
        Assert.True(FloorAlpha(ByWall) > 0.1f, "by the wall " + FloorAlpha(ByWall));
        Click("undo-btn");
        Assert.Equal(0f, FloorAlpha(ByWall));

        Stroke(OpenFloor);
        Assert.True(FloorAlpha(OpenFloor) < 0.02f, "open floor " + FloorAlpha(OpenFloor));
    }
}
