/*
 * Loads an image file into a Texture2D, setting LastError whenever it returns null. TGA and PSD
 * files are decoded to pixel arrays, by TgaDecoder or by the PSD reader here, then flipped to
 * bottom-up rows. Other formats go through Texture2D.LoadImage and TextureOrientation.Correct. The
 * PSD reader skips the header and three sections, reads each needed channel plane, and merges the
 * planes into RGBA pixels. Out-of-range reads become a truncation message instead of an exception.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using UnityEngine;

public static class ImageFileLoader
{
    /// <summary>
    /// Static and reset at the start of each Load, so it describes only the latest call.
    /// </summary>
    public static string LastError;

    // Decodes an image file to an upright texture named after the file; null (with LastError) when it cannot.
    public static Texture2D Load(string path)
    {
        LastError = null;
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
        {
            LastError = "File not found: " + path;
            return null;
        }
        byte[] bytes = File.ReadAllBytes(path);
        // Lower-cased, so ".TGA" takes the same path as ".tga".
        string ext = Path.GetExtension(path).ToLowerInvariant();
        Texture2D tex;
        if (ext == ".tga" || ext == ".psd")
        {
            var img = ext == ".tga" ? TgaDecoder.Decode(bytes) : ReadPsd(bytes);
            if (img.error != null)
            {
                LastError = img.error;
                return null;
            }
            // Decoded pixels come top row first; textures keep the bottom row first.
            var flipped = new Color32[img.pixels.Length];
            for (int y = 0; y < img.height; y++)
                Array.Copy(img.pixels, y * img.width, flipped, (img.height - 1 - y) * img.width, img.width);
            tex = new Texture2D(img.width, img.height, TextureFormat.RGBA32, false);
            tex.SetPixels32(flipped);
            tex.Apply();
        }
        else
        {
            // A 2x2 placeholder; LoadImage resizes it to the file's size when it succeeds.
            tex = new Texture2D(2, 2);
            if (!tex.LoadImage(bytes))
            {
                // The failed texture is destroyed before returning null.
                UnityEngine.Object.Destroy(tex);
                LastError = "Not a readable image: " + Path.GetFileName(path);
                return null;
            }
            tex = TextureOrientation.Correct(tex, bytes);
        }
        // Every successful path, decoded or loaded, is named here after the file without its
        // extension.
        tex.name = Path.GetFileNameWithoutExtension(path);
        return tex;
    }

    // The flattened composite stored after a PSD's header and its three length-prefixed sections:
    // RGB or Grayscale at 8, 16 or 32 bits, raw or PackBits, with an optional alpha channel.
    static DecodedImage ReadPsd(byte[] d)
    {
        var rd = new AbrBinaryReader(d);
        var h = PsdHeader.Read(rd);
        if (!h.ok) return DecodedImage.Fail(h.error);
        if (h.colourMode != PsdHeader.ModeRgb && h.colourMode != PsdHeader.ModeGrayscale)
            return DecodedImage.Fail(PsdMessages.UnsupportedMode(h.colourMode, null));
        // Jumps to the end of the fixed-size header, where the first section's length begins.
        rd.Seek(PsdHeader.HeaderBytes);
        try
        {
            // Each section is a 32-bit length followed by that many bytes. Skipping all three
            // lands on the composite's compression field.
            for (int s = 0; s < 3; s++) rd.Skip(rd.ReadInt32());
            // bpc is bytes per channel: a depth of 8 gives 1, 16 gives 2 and 32 gives 4.
            int compression = rd.ReadUInt16(), w = h.columns, rows = h.rows, bpc = h.depth / 8;
            // used counts the colour channels plus one alpha channel if present. RGB with 5
            // channels uses 4, and Grayscale with 1 channel uses 1.
            int colour = h.colourMode == PsdHeader.ModeRgb ? 3 : 1, used = Math.Min(h.channels, colour + 1);
            if (h.channels < colour) return DecodedImage.Fail(PsdMessages.Damaged("This Photoshop image has too few colour channels for its mode.")
                + "\n\nDetails: channel count " + h.channels + " at byte 12.");
            // Only 0 (raw) and 1 (PackBits) are read; the byte reported is the compression field
            // just read, two bytes back.
            if (compression > 1) return DecodedImage.Fail("This Photoshop image uses a compression that cannot be opened. Save it again with "
                + "Maximize Compatibility on, or export it as a PNG.\n\nDetails: compression " + compression + " at byte " + (rd.Position - 2) + ".");
            int rowBytes = w * bpc;
            var planes = new byte[used][];
            // A second reader over the same bytes walks the PackBits row-length table while rd
            // jumps past it to the pixel data.
            var counts = new AbrBinaryReader(d);
            counts.Seek(rd.Position);
            // The table has one 16-bit length per row of every channel, including unused ones, so
            // for example 4 channels of 100 rows skip 800 bytes. The used channels come first, so
            // counts reads their lengths in the same order as the loop below.
            if (compression == 1) rd.Skip(h.channels * rows * 2);
            for (int c = 0; c < used; c++)
            {
                planes[c] = new byte[rowBytes * rows];
                for (int y = 0; y < rows; y++)
                {
                    // Raw data is copied row by row straight out of the file bytes.
                    if (compression == 0) { Array.Copy(d, rd.Position, planes[c], y * rowBytes, rowBytes); rd.Skip(rowBytes); continue; }
                    // Passes the row's destination offset and the end of its packed bytes, which
                    // is the current position plus that row's length from the table.
                    rd.UnpackBits(planes[c], y * rowBytes, rd.Position + counts.ReadUInt16());
                    // A row length that runs past the file's end is raised as an index error, so
                    // it meets the truncation handling below.
                    if (rd.Position > d.Length) throw new IndexOutOfRangeException();
                }
            }
            var px = new Color32[w * rows];
            for (int i = 0; i < px.Length; i++)
            {
                // Grayscale repeats its single value into red, green and blue.
                byte r = Sample(planes[0], i, bpc), g = colour == 3 ? Sample(planes[1], i, bpc) : r, b = colour == 3 ? Sample(planes[2], i, bpc) : r;
                // Alpha comes from the plane after the colour planes when one was read; otherwise
                // it is 255.
                px[i] = new Color32(r, g, b, used > colour ? Sample(planes[colour], i, bpc) : (byte)255);
            }
            return DecodedImage.From(w, rows, px);
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentException)
        {
            // Only index and argument errors reach here; other exceptions pass to Load's caller.
            // The position is capped at the file length, so the detail never names a byte past the
            // end.
            return DecodedImage.Fail(PsdMessages.Truncated("image data") + PsdMessages.Detail(Math.Min(rd.Position, d.Length), d.Length));
        }
    }

    static byte Sample(byte[] plane, int i, int bpc)
    {
        // 32-bit samples are big-endian floats, clamped to 0..1 and scaled, so 0.25 becomes 63.75
        // and rounds to 64.
        if (bpc == 4) return (byte)Mathf.RoundToInt(Mathf.Clamp01(BinaryPrimitives.ReadSingleBigEndian(plane.AsSpan(i * 4))) * 255f);
        // At 8 bits this is the byte itself. At 16 bits it is the first byte of each sample, the
        // high byte in PSD's big-endian order.
        return plane[i * bpc];
    }
}
