using System;
using System.IO;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

// The program started as the host starts it (TestSceneSetup, then frames), its preferences and the
// test's files in a folder of the test's own; clicks go to the document's elements.
public abstract class ProgramTests : IDisposable
{
    protected readonly string dir = Path.Combine(Path.GetTempPath(), "paint-tests-" + Guid.NewGuid().ToString("N"));
    readonly TextReader stdin = Console.In;
    protected VisualElement root;
    // Set by tests whose jobs must log no error.
    protected bool noErrors;

    protected ProgramTests(int resolution = 32)
    {
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("PAINTTOOL_PLAYERPREFS", Path.Combine(dir, "prefs.txt"));
        Start();
        Find<AppManager>().defaultResolution = resolution;
    }

    // The program started afresh; a restart keeps the preferences.
    protected void Start()
    {
        EngineHost.Reset();
        new GameObject("Setup").AddComponent<TestSceneSetup>();
        EngineHost.Run(3);
        root = Find<UIDocument>().rootVisualElement;
    }

    public void Dispose()
    {
        int errors = EngineHost.ErrorCount;
        EngineHost.Reset();
        Console.SetIn(stdin);
        Environment.SetEnvironmentVariable("PAINTTOOL_PLAYERPREFS", null);
        Directory.Delete(dir, true);
        if (noErrors) Assert.Equal(0, errors);
    }

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>(true);
    protected void Click(string name) => PanelInput.Click(root.Q(name));
}
