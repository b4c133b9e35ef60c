using System;
using System.IO;

// The system folder dialog: on this platform it asks on the console, as the file dialogs do;
// an empty line cancels (null).
public static class ModernFolderPicker
{
    public static string PickFolder(string title, string startDir)
    {
        string start = string.IsNullOrEmpty(startDir) ? Directory.GetCurrentDirectory() : startDir;
        Console.WriteLine("[" + title + "] folder: " + start);
        Console.Write("  choose a folder; empty line cancels\n> ");
        string line = Console.In.ReadLine();
        return string.IsNullOrWhiteSpace(line) ? null : Path.GetFullPath(line.Trim(), Path.GetFullPath(start));
    }
}
