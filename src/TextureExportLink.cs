/*
 * Stores one export target; Clear drops folder and stem but leaves both flags as they were.
 */
using System.IO;
using UnityEngine;

public class TextureExportLink : MonoBehaviour
{
    public string folder;
    public string stem;
    public bool allSubmeshes;
    public bool merge;

    public void Arm(string folder, string stem, bool allSubmeshes, bool merge)
    {
        this.folder = folder;
        this.stem = stem;
        this.allSubmeshes = allSubmeshes;
        this.merge = merge;
    }

    public void Clear()
    {
        folder = stem = null;
    }

    public bool HasTarget() { return !string.IsNullOrEmpty(folder) && !string.IsNullOrEmpty(stem); }

    /// <summary>
    /// Path.Combine adds the platform separator, so folder out and stem body give out/body.png
    /// where the separator is /; the result is null whenever HasTarget fails.
    /// </summary>
    public string TargetFullPath() { return HasTarget() ? Path.Combine(folder, stem + ".png") : null; }
}
