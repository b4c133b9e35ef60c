using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;
using XDPaint.Core;
using Xunit;

// The panels in the running program: TestSceneSetup started, then clicks and values sent to the
// document's elements.
public class PanelsTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "panels-tests-" + Guid.NewGuid().ToString("N"));
    readonly TextReader stdin = Console.In;
    readonly VisualElement root;

    public PanelsTests()
    {
        EngineHost.Reset();
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("PAINTTOOL_PLAYERPREFS", Path.Combine(dir, "prefs.txt"));
        new GameObject("Setup").AddComponent<TestSceneSetup>();
        EngineHost.Run(3);
        root = Find<UIDocument>().rootVisualElement;
        Find<AppManager>().defaultResolution = 32;
    }

    public void Dispose()
    {
        EngineHost.Reset();
        Console.SetIn(stdin);
        Environment.SetEnvironmentVariable("PAINTTOOL_PLAYERPREFS", null);
        Directory.Delete(dir, true);
    }

    static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>(true);
    T Q<T>(string name) where T : VisualElement => root.Q<T>(name);
    void Click(string name) => PanelInput.Click(root.Q(name));
    static void Answer(string line) => Console.SetIn(new StringReader(line + "\n"));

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
        var expected = new Dictionary<string, string>
        {
            ["text"] = "TextDecalToolController", ["line"] = "LineToolController", ["seedfill"] = "SeedFillController",
            ["region"] = "RegionFillController", ["stamp"] = "StampToolController", ["mirror"] = "MirrorBrushController",
            ["blur"] = "BlurBrushController", ["dirt"] = "DirtToolController", ["spray"] = "SprayCanController",
            ["wear"] = "WearToolController", ["focus"] = "FocusToolbarController", ["ghost"] = "GhostToolController",
            ["diagnostic"] = "DiagnosticToolController",
        };
        foreach (var kv in expected)
        {
            PanelInput.Click(tools.GetToolIcon(kv.Key).parent);
            Assert.Equal(kv.Key, tools.CurrentTool);
            Assert.Equal(new[] { kv.Value }, ControllersOn(tools));
        }
        PanelInput.Click(tools.GetToolIcon("eraser").parent);
        Assert.Empty(ControllersOn(tools));
        Assert.Equal(PaintTool.Erase, pm.Tool);
        PanelInput.Click(tools.GetToolIcon("eyedropper").parent);
        Assert.True(tools.EyedropperActive);
        Assert.Equal(PaintTool.Eyedropper, pm.Tool);
        PanelInput.Click(tools.GetToolIcon("brush").parent);
        Assert.Empty(ControllersOn(tools));
        Assert.Equal(PaintTool.Brush, pm.Tool);
    }
}
