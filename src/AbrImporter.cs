/*
 * Turns a Photoshop brush file into stamps. ImportFromFile reads the whole file into
 * AbrBinaryReader and lets ReadTips walk the layout for the file's version. ReadTips calls
 * ReadSample for each sampled tip, and ReadSample decodes the tip into a white texture whose alpha
 * is the tip's coverage. Each tip is then named and added to the stamp manager, in file order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AbrImporter : MonoBehaviour
{
    public StampManager stampManager;
    public BrushPresetLibrary brushPresetLibrary;
    public DecalSettings decalSettings;

    // Adds every sampled tip of a Photoshop brush file as a stamp; returns the first new stamp index or -1.
    public int ImportFromFile(string path)
    {
        // A missing path, a missing file or no stamp manager all return -1 without reading
        // anything.
        if (string.IsNullOrEmpty(path) || !File.Exists(path) || stampManager == null) return -1;
        var tips = new List<Texture2D>();
        // The reader does no bounds checks, so a truncated file or a bad size throws from inside
        // ReadTips. The tips list is filled as reading goes, so the tips added before the throw
        // survive.
        try { ReadTips(new AbrBinaryReader(File.ReadAllBytes(path)), tips); }
        catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentException || e is OverflowException)
        {
            Debug.LogWarning("[AbrImporter] " + Path.GetFileName(path) + " ends early or is damaged; kept the " + tips.Count + " tips read before that.");
        }
        if (tips.Count == 0)
        {
            Debug.LogWarning("[AbrImporter] No brush tips could be read from " + Path.GetFileName(path));
            return -1;
        }
        int first = -1;
        for (int i = 0; i < tips.Count; i++)
        {
            // Tips are named after the file with a 1-based counter, e.g. "Grunge 1", "Grunge 2".
            tips[i].name = Path.GetFileNameWithoutExtension(path) + " " + (i + 1);
            int index = stampManager.AddStamp(tips[i], false);
            if (first < 0) first = index;
        }
        Debug.Log("[AbrImporter] Imported " + tips.Count + " brush tips from " + Path.GetFileName(path));
        return first;
    }

    // Version 1/2: a counted list of brushes, type 2 = sampled. Version 6+: 8BIM blocks; 'samp' holds the tips.
    static void ReadTips(AbrBinaryReader r, List<Texture2D> tips)
    {
        // In version 6 and later, the second value is a sub-version (1 or 2) rather than a brush
        // count.
        int version = r.ReadUInt16(), count = r.ReadUInt16();
        if (version == 1 || version == 2)
        {
            for (int i = 0; i < count; i++)
            {
                // next is where this brush's block ends. Seeking there skips brushes of other
                // types and any bytes a sample left unread.
                int type = r.ReadUInt16(), size = r.ReadInt32(), next = r.Position + size;
                if (type == 2)
                {
                    r.Skip(6);                                  // misc, spacing
                    if (version == 2) r.Skip(r.ReadInt32() * 2); // UTF-16 name
                    r.Skip(9);                                  // antialiasing, short bounds
                    ReadSample(r, tips);
                }
                r.Seek(next);
            }
        }
        else if (version >= 6 && (count == 1 || count == 2))
        {
            while (r.CanRead(12))
            {
                string sig = r.ReadAscii(4), key = r.ReadAscii(4);
                int length = r.ReadInt32(), end = r.Position + length;
                // Anything that is not an 8BIM block ends the scan, as does a negative length.
                if (sig != "8BIM" || length < 0) break;
                while (key == "samp" && r.Position + 4 <= end)
                {
                    // Sample sizes are padded to a multiple of 4: a size of 13 advances 16 bytes.
                    int size = r.ReadInt32(), next = r.Position + ((size + 3) & ~3);
                    if (size <= 0) break;
                    r.Skip(r.ReadByte());                       // Pascal-string sample ID
                    r.Skip(count == 1 ? 10 : 264);              // unknown header bytes of sub-version 1 / 2
                    ReadSample(r, tips);
                    r.Seek(next);
                }
                // Blocks other than samp, and any bytes a samp block left unread, are skipped by
                // jumping to the block's end.
                r.Seek(end);
            }
        }
    }

    // Bounds, depth, compression (0 raw, 1 PackBits rows), then the 8-bit coverage rows, top row first.
    static void ReadSample(AbrBinaryReader r, List<Texture2D> tips)
    {
        int top = r.ReadInt32(), left = r.ReadInt32(), bottom = r.ReadInt32(), right = r.ReadInt32();
        int depth = r.ReadUInt16(), compression = r.ReadByte(), w = right - left, h = bottom - top;
        // Only 8-bit raw or PackBits samples with a positive size become tips. Others are dropped,
        // and the caller's Seek steps past them.
        if (depth != 8 || compression > 1 || w <= 0 || h <= 0) return;
        var cov = new byte[w * h];
        if (compression == 0)
            for (int i = 0; i < cov.Length; i++) cov[i] = r.ReadByte();
        else
        {
            // PackBits samples first list each row's compressed byte count. Each row is then
            // unpacked up to its own count.
            var counts = new int[h];
            for (int y = 0; y < h; y++) counts[y] = r.ReadUInt16();
            for (int y = 0; y < h; y++) r.UnpackBits(cov, y * w, r.Position + counts[y]);
        }
        var px = new Color32[w * h];
        // File rows run top first, but Texture2D row 0 is the bottom, so rows are flipped. With
        // w=3 and h=4, texel 0 reads cov[9], the first texel of the file's last row.
        for (int i = 0; i < px.Length; i++) px[i] = new Color32(255, 255, 255, cov[(h - 1 - i / w) * w + i % w]);
        var tex = new Texture2D(w, h, TextureFormat.RGBA32, false);
        tex.SetPixels32(px);
        tex.Apply();
        tips.Add(tex);
    }
}
