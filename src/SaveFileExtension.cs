/*
 * Appends .png to a path unless its extension already is .png, in any letter case.
 */
using System;
using System.IO;

public static class SaveFileExtension
{
    public static string EnsurePng(string path)
    {
        if (string.IsNullOrEmpty(path)) return path;
        // So "a.PNG" stays as it is, "a.jpg" becomes "a.jpg.png", and null or empty paths return
        // unchanged.
        return string.Equals(Path.GetExtension(path), ".png", StringComparison.OrdinalIgnoreCase) ? path : path + ".png";
    }
}
