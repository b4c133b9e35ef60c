/*
 * Tests first-stage readers and helpers on small inputs built inside the tests: TGA decoding
 * (bottom-up, RLE with alpha, colour-mapped, truncated), PSD header parsing, ProjectData text
 * round trips, a preference colour kept through PlayerPrefs files, EXIF orientation on a JPEG, and
 * UV coverage of a mesh. Each expected pixel or field can be traced by hand from the bytes given.
 * The preference test changes the environment variable that names the prefs file and restores it
 * in a finally block.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class FirstFilesTests
{
    /// <summary>
    /// Builds an 18-byte TGA header followed by body, with all other header bytes zero. Only the
    /// low byte of each 16-bit little-endian field (palette length, width, height) is written, so
    /// sizes above 255 would wrap.
    /// </summary>
    static byte[] Tga(int cmapType, int type, int cmapLength, int cmapBits, int w, int h, int depth, int descriptor, params byte[] body)
    {
        byte[] d = new byte[18 + body.Length];
        d[1] = (byte)cmapType; d[2] = (byte)type; d[5] = (byte)cmapLength; d[7] = (byte)cmapBits;
        d[12] = (byte)w; d[14] = (byte)h; d[16] = (byte)depth; d[17] = (byte)descriptor;
        body.CopyTo(d, 18);
        return d;
    }

    [Fact]
    public void Tga24BitBottomUpComesOutTopRowFirst()
    {
        // File rows: bottom (red, green) then top (blue, white), stored BGR.
        DecodedImage img = TgaDecoder.Decode(Tga(0, 2, 0, 0, 2, 2, 24, 0,
            0, 0, 255, 0, 255, 0, 255, 0, 0, 255, 255, 255));
        Assert.Null(img.error);
        // The expected pixels run top row first: blue and white, then the bottom row's red and
        // green. Each stored BGR triple comes back as RGB with alpha 255.
        Assert.Equal(new Color32[] { new Color32(0, 0, 255, 255), new Color32(255, 255, 255, 255),
            new Color32(255, 0, 0, 255), new Color32(0, 255, 0, 255) }, img.pixels);
    }

    [Fact]
    public void Tga32BitRleKeepsAlpha()
    {
        // Top-down, 8 alpha bits: a repeat packet of 3 pixels, then a raw packet of 1.
        DecodedImage img = TgaDecoder.Decode(Tga(0, 10, 0, 0, 2, 2, 32, 0x28,
            0x82, 10, 20, 30, 128, 0x00, 0, 0, 255, 255));
        // 0x82 is a repeat packet of (0x82 & 0x7F) + 1 = 3 pixels, so pixels 0 to 2 share BGRA
        // 10,20,30,128, which reads back as RGBA 30,20,10,128. Header 0x00 is a raw packet of one
        // pixel, BGRA 0,0,255,255, which is red.
        Assert.Equal(new Color32(30, 20, 10, 128), img.pixels[2]);
        Assert.Equal(new Color32(255, 0, 0, 255), img.pixels[3]);
    }

    [Fact]
    public void TgaColourMappedLooksUpPalette()
    {
        // A palette of two 24-bit BGR entries, blue then green, follows the header. With
        // descriptor 0x20 the rows are top-down, so the index bytes 1, 0 give green then blue.
        DecodedImage img = TgaDecoder.Decode(Tga(1, 1, 2, 24, 2, 1, 8, 0x20,
            255, 0, 0, 0, 255, 0, 1, 0));
        Assert.Equal(new Color32[] { new Color32(0, 255, 0, 255), new Color32(0, 0, 255, 255) }, img.pixels);
    }

    [Fact]
    public void TgaTruncatedGivesUserMessage()
    {
        // A 2x2 24-bit image needs 12 bytes of pixel data, but only 3 follow the header. The file
        // is therefore 21 bytes, and the message points at byte 18, where the image data should
        // begin.
        DecodedImage img = TgaDecoder.Decode(Tga(0, 2, 0, 0, 2, 2, 24, 0, 1, 2, 3));
        Assert.Null(img.pixels);
        Assert.Contains("ends before its image data", img.error);
        Assert.Contains("byte 18 of 21", img.error);
    }

    /// <summary>
    /// Builds a 26-byte PSD header: signature, the given version, six reserved bytes, 3 channels,
    /// rows as a big-endian 32-bit value (only its low 16 bits set here), columns 0x012C = 300,
    /// depth 8 and colour mode 3.
    /// </summary>
    static byte[] Psd(int version, int rows)
    {
        return new byte[] { (byte)'8', (byte)'B', (byte)'P', (byte)'S', 0, (byte)version, 0, 0, 0, 0, 0, 0,
            0, 3, 0, 0, (byte)(rows >> 8), (byte)rows, 0, 0, 1, 44, 0, 8, 0, 3 };
    }

    [Fact]
    public void PsdHeaderReadsBigEndianFields()
    {
        PsdHeader h = PsdHeader.Read(new AbrBinaryReader(Psd(1, 600)));
        Assert.True(h.ok, h.error);
        Assert.Equal(600, h.rows);
        Assert.Equal(300, h.columns);
        Assert.Equal(PsdHeader.ModeRgb, h.colourMode);
    }

    [Fact]
    public void PsdHeaderRejectsPsbAndShortData()
    {
        Assert.Contains("(PSB)", PsdHeader.Read(new AbrBinaryReader(Psd(2, 600))).error);
        // Version 2 is reported as PSB. Five zero bytes fail while reading from byte 0.
        Assert.Contains("byte 0 of 5", PsdHeader.Read(new AbrBinaryReader(new byte[5])).error);
    }

    [Fact]
    public void ProjectDataTextRoundTripsWithLiveRegion()
    {
        // The name holds a backslash and a newline, so the text format must escape both for the
        // value to survive Parse.
        ProjectData p = new ProjectData { projectName = "a\\b\nc", canvasWidth = 512, exportAllLayers = true };
        p.layers.Add(new ProjectData.LayerInfo { name = "Dirt", opacity = 0.3f, visible = false });
        LiveRegionData r = new LiveRegionData { name = "Door", hasCamera = true, camYaw = 12.5f, overlayFile = "door.png" };
        r.points.Add(new Vector2(0.25f, 1f));
        r.points.Add(new Vector2(2f, -3f));
        p.liveRegions.Add(r);
        string text = p.ToText();

        ProjectData q = ProjectData.Parse(text);
        Assert.Equal("a\\b\nc", q.projectName);
        Assert.Equal(0.3f, q.layers[0].opacity);
        Assert.Equal(new Vector2(2f, -3f), q.liveRegions[0].points[1]);
        Assert.Equal(12.5f, q.liveRegions[0].camYaw);
        Assert.True(q.exportAllLayers);
        // Writing the parsed copy must give the same text again, field for field.
        Assert.Equal(text, q.ToText());
    }

    [Fact]
    public void UserPreferenceColourSurvivesFreshRead()
    {
        // A unique folder per run keeps the prefs files of parallel or repeated runs apart.
        string dir = Path.Combine(Path.GetTempPath(), "ff-prefs-" + Guid.NewGuid().ToString("N"));
        string first = Path.Combine(dir, "a.txt"), second = Path.Combine(dir, "b.txt");
        // The previous value is kept so the finally block can put it back.
        string old = Environment.GetEnvironmentVariable("PAINTTOOL_PLAYERPREFS");
        try
        {
            Environment.SetEnvironmentVariable("PAINTTOOL_PLAYERPREFS", first);
            UserPreferences.SaveGradientStart(new Color(1f, 0f, 0f, 128 / 255f));
            // A copy under a new path makes PlayerPrefs read the saved file afresh.
            File.Copy(first, second);
            Environment.SetEnvironmentVariable("PAINTTOOL_PLAYERPREFS", second);
            Color c = UserPreferences.GetGradientStart(Color.white);
            Assert.Equal(new Color(1f, 0f, 0f, 128 / 255f), c);
        }
        finally
        {
            Environment.SetEnvironmentVariable("PAINTTOOL_PLAYERPREFS", old);
            // Removes both prefs files along with the folder.
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void ExifOrientationSixRotatesClockwise()
    {
        // JPEG SOI + APP1 "Exif" with a big-endian TIFF IFD holding orientation 6.
        byte[] jpeg = { 0xFF, 0xD8, 0xFF, 0xE1, 0, 34, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0,
            (byte)'M', (byte)'M', 0, 42, 0, 0, 0, 8, 0, 1, 0x01, 0x12, 0, 3, 0, 0, 0, 1, 0, 6, 0, 0, 0, 0, 0, 0, 0xFF, 0xD9 };
        Texture2D tex = new Texture2D(2, 1, TextureFormat.RGBA32, false, false);
        Color32 left = new Color32(255, 0, 0, 255), right = new Color32(0, 0, 255, 255);
        // One row: red at x 0 and blue at x 1.
        tex.SetPixels32(new[] { left, right });
        Texture2D upright = TextureOrientation.Correct(tex, jpeg);
        // Left pixel ends on top: pixel arrays hold the bottom row first.
        Assert.Equal(1, upright.width);
        Assert.Equal(new[] { right, left }, upright.GetPixels32());
    }

    [Fact]
    public void UvCoverageCountsCollapsedTriangle()
    {
        Mesh mesh = new Mesh();
        mesh.vertices = new Vector3[] { Vector3.zero, Vector3.right, Vector3.up, Vector3.one };
        // Vertices 2 and 3 share the UV (0,1).
        mesh.uv = new Vector2[] { Vector2.zero, Vector2.right, Vector2.up, Vector2.up };
        mesh.triangles = new[] { 0, 1, 2, 1, 2, 3 };
        SubmeshUvCoverage cov = new GameObject("cov").AddComponent<SubmeshUvCoverage>();
        SubmeshUvCoverage.Result res = cov.Measure(mesh, 0);
        // Triangle 0 covers half the UV square. Triangle 1 has UVs (1,0), (0,1), (0,1), two of
        // them equal, so its UV area is zero and it counts as unmapped. One mapped triangle is
        // still enough for the submesh to be paintable.
        Assert.Equal(1, res.mappedTriangles);
        Assert.Equal(1, res.unmappedTriangles);
        Assert.True(res.Paintable);
        Assert.Equal(SubmeshUvCoverage.Verdict.Collapsed, cov.MeasureTriangle(mesh, 1));
    }
}
