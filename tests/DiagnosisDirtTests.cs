using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

// Diagnosis scans and the dirt tools in the running program (TestSceneSetup started); models come
// from the starter buttons or are dropped as OBJ files.
public class DiagnosisDirtTests : IDisposable
{
    [DllImport("CWDragAndDrop")] static extern int CWDragAndDrop_DeliverDrop(byte[] utf8Paths);

    readonly string dir = Path.Combine(Path.GetTempPath(), "diagnosis-dirt-" + Guid.NewGuid().ToString("N"));
    readonly VisualElement root;
    readonly PaintDiagnosisController diagnosis;

    public DiagnosisDirtTests()
    {
        EngineHost.Reset();
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("PAINTTOOL_PLAYERPREFS", Path.Combine(dir, "prefs.txt"));
        new GameObject("Setup").AddComponent<TestSceneSetup>();
        EngineHost.Run(3);
        root = Find<UIDocument>().rootVisualElement;
        Find<AppManager>().defaultResolution = 32;
        diagnosis = Find<PaintDiagnosisController>();
    }

    public void Dispose()
    {
        EngineHost.Reset();
        Environment.SetEnvironmentVariable("PAINTTOOL_PLAYERPREFS", null);
        Directory.Delete(dir, true);
    }

    static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>(true);

    void Click(string name) => PanelInput.Click(root.Q(name));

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
}
