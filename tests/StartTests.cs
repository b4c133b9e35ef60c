/*
 * Builds the scene as ProgramTests does, but without that base class, then checks that
 * TestSceneSetup gives AppManager a paint engine and the same ModelImporter and UndoJournal found
 * in the scene, adds a theme controller and fills the tool bar.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

public class StartTests
{
    [Fact]
    public void TestSceneSetupBuildsTheSceneAndInitializesThePanels()
    {
        EngineHost.Reset();
        // A new preferences file in the temp folder keeps earlier runs' settings out.
        Environment.SetEnvironmentVariable("PAINTTOOL_PLAYERPREFS", Path.Combine(Path.GetTempPath(), "pt-start-" + Guid.NewGuid() + ".txt"));
        new GameObject("Setup").AddComponent<TestSceneSetup>();
        // Three frames let the setup's start-up work run before anything is checked.
        EngineHost.Run(3);

        var app = UnityEngine.Object.FindObjectOfType<AppManager>();
        Assert.NotNull(app);
        Assert.NotNull(app.paintEngine);
        Assert.Same(app.modelImporter, UnityEngine.Object.FindObjectOfType<ModelImporter>());
        Assert.Same(app.paintEngine.undoJournal, UnityEngine.Object.FindObjectOfType<UndoJournal>());
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIThemeController>());

        var root = UnityEngine.Object.FindObjectOfType<UIDocument>().rootVisualElement;
        Assert.True(root.Q("tool-seg").childCount > 0);
        Assert.Equal(0, EngineHost.ErrorCount);
        // This class has no Dispose, so the scene is torn down here.
        EngineHost.Reset();
    }
}
