/*
 * Drives the running program through its feature search, the top-bar buttons whose windows the
 * search can press open, the Mesh Tools UV rebuild and the Info tool's hover readout. Results are
 * checked through the document's elements and the components Find returns. Each test starts from
 * the scene the base constructor builds, at a 32-pixel default resolution. Input is set as key or
 * mouse state followed by EngineHost.Step, so each assertion sees the frame that handled that
 * input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;
using Xunit;
using static TestScene;

// The feature search, the windows its entries press open, Mesh Tools' Rebuild UVs and the Info
// tool's readout, in the running program.
public class SearchToolsTests : ProgramTests
{
    readonly AppManager app;

    public SearchToolsTests()
    {
        // Makes Dispose assert that the engine logged no error while the test ran.
        noErrors = true;
        app = Find<AppManager>();
    }
    /// <summary>
    /// True unless the element's inline display is None; Q returns null for an unknown name, so a
    /// wrong name throws here rather than reading as hidden.
    /// </summary>
    bool Shown(string name) => root.Q(name).style.display.value != DisplayStyle.None;

    /// <summary>
    /// Sets every given key in the same frame, then advances one frame so the program sees them
    /// together; Ctrl+F only registers because both keys are down before that step.
    /// </summary>
    static void Keys(bool down, params Key[] keys)
    {
        foreach (var k in keys) Keyboard.current.SetKey(k, down);
        EngineHost.Step();
    }


    /// <summary>
    /// Matches the exact text anywhere under the root; First throws if no button has it.
    /// </summary>
    Button ByText(string text) => All(root).OfType<Button>().First(b => b.text == text);

    /// <summary>
    /// Opens the search with a Ctrl+F press and release, then requires the window to show with its
    /// field focused. It types the query and returns the result buttons' texts in document order.
    /// Releasing the keys first lets the next call press Ctrl+F afresh.
    /// </summary>
    string[] Search(string query)
    {
        Keys(true, Key.LeftCtrl, Key.F);
        Keys(false, Key.LeftCtrl, Key.F);
        Assert.True(Shown("feature-search-window"));
        var field = root.Q<TextField>("feature-search-field");
        Assert.Same(field, field.focusController.focusedElement);
        PanelInput.Type(field, query);
        return All(root.Q("feature-search-results")).OfType<Button>().Select(b => b.text).ToArray();
    }

    [Fact]
    public void CtrlFSearchListsMatchingEntriesAndChoosingRunsOrRevealsThem()
    {
        Assert.False(Shown("feature-search-window"));
        // The query's upper-case word still matches, and the two words together narrow the list to
        // the paint bucket alone.
        Assert.Equal(new[] { "Fill (Paint Bucket)" }, Search("FLOOD geometry"));
        PanelInput.Click(ByText("Fill (Paint Bucket)"));
        // Choosing an entry runs it, here selecting the seedfill tool, and closes the search.
        Assert.Equal("seedfill", Find<ToolsPanel>().CurrentTool);
        Assert.False(Shown("feature-search-window"));

        // Words match in any of name, description, keywords and place.
        Assert.Contains("Default Folders", Search("settings sidebar folders"));
        PanelInput.Click(ByText("Default Folders"));
        // A settings entry reveals its section by marking it with the feature-reveal class instead
        // of running an action.
        Assert.Contains("feature-reveal", root.Q("section-default-folders").GetClasses());

        Assert.Empty(Search("nothing-has-this"));
        // Escape is pressed but never released; the window must already be hidden after that one
        // step.
        Keys(true, Key.Escape);
        Assert.False(Shown("feature-search-window"));
    }

    [Fact]
    public void EachButtonTheSearchPressesTogglesItsWindow()
    {
        // Each top-bar button paired with the element it shows; every one starts hidden and must
        // show after one click.
        var windows = new Dictionary<string, string>
        {
            ["screenshot-btn"] = "screenshot-window", ["tape-btn"] = "tape-toolbar", ["uvmap-btn"] = "uv-panel",
            ["anim-btn"] = "anim-transport", ["help-button"] = "help-legend", ["bug-report-button"] = "bug-report-window",
        };
        foreach (var kv in windows)
        {
            Assert.False(Shown(kv.Value));
            Click(kv.Key);
            Assert.True(Shown(kv.Value), kv.Key);
        }
        // Invoking the legend's registry entry while the legend is open closes it again, and the
        // element's display and the controller's isOpen flag must agree.
        Find<FeatureRegistry>().entries.Single(e => e.name == "Controls Legend").invoke();
        Assert.False(Shown("help-legend"));
        Assert.False(Find<HelpLegendController>().isOpen);
    }

    [Fact]
    public void MeshToolsRebuildUvsAsksTheSizeAndWritesTheRebuiltModelAtIt()
    {
        // A model must be loaded before Mesh Tools can rebuild anything; the box also names the
        // output file.
        Click("np-box-btn");
        Click("mesh-tools-btn");
        Assert.True(Shown("mesh-tools-window"));
        Click("mesh-tools-rebuild-uvs-btn");
        PanelInput.Click(ByText("512"));
        string obj = Path.Combine(dir, "Box_uv.obj");
        // The file dialog reads its answer from standard input, so the path is queued before
        // Continue... opens it.
        Answer(obj);
        PanelInput.Click(ByText("Continue..."));
        var baker = Find<UVUnwrapBaker>();
        var until = DateTime.Now.AddSeconds(20);
        // The bake outlasts a single frame: frames are stepped until the baker stops or 20 seconds
        // pass, then three more let the program load what it wrote.
        while (baker.isRunning && DateTime.Now < until) { EngineHost.Step(); Thread.Sleep(1); }
        EngineHost.Run(3);

        Assert.Equal(obj, app.modelImporter.currentFilePath);
        // The texture is written beside the model under the same name with .png, at the 512 chosen
        // earlier.
        var png = ImageFileLoader.Load(Path.ChangeExtension(obj, ".png"));
        Assert.Equal(512, png.width);
        Assert.Equal(512, png.height);
    }

    [Fact]
    public void InfoToolReadsTheMeshUnderThePointerAndAClickPinsIt()
    {
        // One submesh: a mapped triangle on the left, one with all three UVs on one point on the right.
        string path = Path.Combine(dir, "Panel.obj");
        // Faces use vertices 1 to 3 with three distinct UVs, and vertices 4 to 6 with UV 4 at
        // every corner, which gives that triangle zero UV area.
        File.WriteAllText(path, "v -1 0 0\nv 0 0 0\nv -1 1 0\nv 0 0 0\nv 1 0 0\nv 1 1 0\n"
            + "vt 0 0\nvt 1 0\nvt 0 1\nvt 0.5 0.5\ng Panel\nf 3/3 2/2 1/1\nf 6/4 5/4 4/4\n");
        app.LoadModelFromPath(path);
        var model = app.modelImporter.currentModel.GetComponentInChildren<MeshRenderer>().transform;
        // Screen point of a local x at height 0.2 on the panel; at that height x = -0.7 and x =
        // 0.7 each fall inside one triangle.
        Vector2 Screen(float x) => Camera.main.WorldToScreenPoint(model.TransformPoint(new Vector3(x, 0.2f, 0f)));
        var tools = Find<ToolsPanel>();
        // The tool is chosen through its icon's parent, the element that takes the click.
        PanelInput.Click(tools.GetToolIcon("diagnostic").parent);
        var mouse = Mouse.current;
        // The importer mirrors x, so the collapsed triangle is on the left in Unity space.
        mouse.SetPosition(Screen(-0.7f));
        EngineHost.Step();

        var label = root.Q<Label>("hover-info-label");
        Assert.Equal(DisplayStyle.Flex, label.style.display.value);
        Assert.StartsWith("Panel\nSubmesh 1 of 1, 1 layer(s)", label.text);
        // The counts describe the whole submesh, one triangle of each kind, while "collapsed"
        // describes the triangle under the pointer.
        Assert.Contains("1 mapped, 1 unmapped triangles", label.text);
        Assert.Contains("collapsed", label.text);

        // A click on a document element neither pins nor lets go.
        var info = Find<DiagnosticToolController>();
        var status = root.Q<Label>("status-bar").worldBound.center;
        // worldBound has y growing downward while the mouse position grows upward, so y is flipped
        // against the screen height.
        mouse.SetPosition(new Vector2(status.x, UnityEngine.Screen.height - status.y));
        mouse.SetButton(0, true);
        EngineHost.Step();
        mouse.SetButton(0, false);
        // A press over a document element must leave the readout unpinned.
        Assert.False(info.pinned);
        mouse.SetPosition(Screen(-0.7f));
        EngineHost.Step();

        mouse.SetButton(0, true);
        EngineHost.Step();
        // A press over the mesh pins the readout.
        Assert.True(info.pinned);
        mouse.SetButton(0, false);
        mouse.SetPosition(Screen(0.7f));
        EngineHost.Step();
        // While pinned, moving over the mapped triangle still shows the collapsed one.
        Assert.Contains("collapsed", label.text);
        mouse.SetButton(0, true);
        EngineHost.Step();
        // After the next press the label describes the triangle now under the pointer, which is
        // mapped.
        Assert.DoesNotContain("collapsed", label.text);

        PanelInput.Click(tools.GetToolIcon("brush").parent);
        // Switching to another tool hides the readout.
        Assert.Equal(DisplayStyle.None, label.style.display.value);
    }
}
