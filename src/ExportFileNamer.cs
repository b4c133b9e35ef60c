/*
 * Builds export file names. Compose prefers the stem, then the mesh name, then Texture, and
 * appends the suffix. MeshNamePart turns a non-generic submesh name into a file-safe part by
 * replacing invalid and whitespace characters with underscores. Uniquify appends _2, _3 and so on
 * until the name is absent from the taken set, then claims it, so a second Albedo becomes
 * Albedo_2.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

public static class ExportFileNamer
{
    public static string Compose(string stem, string suffix, string meshNameFallback)
    {
        string baseName = string.IsNullOrEmpty(stem) ? meshNameFallback : stem;
        if (string.IsNullOrEmpty(baseName)) baseName = "Texture";
        return baseName + (suffix ?? "");
    }

    // A file-safe form of a submesh name, or null when the name says nothing.
    public static string MeshNamePart(string meshName)
    {
        if (string.IsNullOrEmpty(meshName) || PaintEngine.IsGenericSubmeshName(meshName)) return null;
        var sb = new StringBuilder();
        var bad = Path.GetInvalidFileNameChars();
        foreach (char c in meshName.Trim())
            sb.Append(System.Array.IndexOf(bad, c) >= 0 || char.IsWhiteSpace(c) ? '_' : c);
        return sb.Length == 0 ? null : sb.ToString();
    }

    public static string Uniquify(string raw, HashSet<string> taken)
    {
        string name = raw;
        for (int n = 2; taken.Contains(name); n++) name = raw + "_" + n;
        taken.Add(name);
        return name;
    }
}
