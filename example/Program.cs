using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

// The Unity host's part: a scene object with TestSceneSetup (its public fields set from
// name=value arguments, as a scene's inspector values would be), then the player loop.
// frames=N (default 120) is how many frames the loop runs.
public static class Program
{
    public static int Main(string[] args)
    {
        int frames = 120;
        var setupObject = new GameObject("TestSceneSetup");
        var setup = setupObject.AddComponent<TestSceneSetup>();
        foreach (string arg in args)
        {
            int eq = arg.IndexOf('=');
            if (eq <= 0) { Console.Error.WriteLine("Arguments are name=value: " + arg); return 2; }
            string name = arg.Substring(0, eq), value = arg.Substring(eq + 1);
            if (name == "frames") { frames = int.Parse(value, CultureInfo.InvariantCulture); continue; }
            FieldInfo field = typeof(TestSceneSetup).GetField(name, BindingFlags.Public | BindingFlags.Instance);
            if (field == null) { Console.Error.WriteLine("TestSceneSetup has no public field " + name); return 2; }
            field.SetValue(setup, field.FieldType.IsEnum
                ? Enum.Parse(field.FieldType, value)
                : Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
        }
        EngineHost.Run(frames);
        return EngineHost.ErrorCount == 0 ? 0 : 1;
    }
}
