/*
 * Turns TGA file bytes into a DecodedImage, or into a failure whose message is written for the
 * user. Decode wraps DecodeInner, which works in stages: it reads the 18-byte header, checks the
 * image type and depth, skips the ID field, and reads the colour map if there is one. It then
 * consumes pixel packets in file order until width*height pixels exist. ReadPixel chooses how to
 * decode by base type, DecodeColour unpacks BGR or 5-5-5 values, and Store places each pixel at
 * its display position. A `sawAlpha` flag is threaded through these calls by ref and decides
 * whether alpha is forced opaque at the end.
 */
using System;
using UnityEngine;

/// <summary>
/// Decodes TARGA (.tga) images from raw bytes into Color32 pixels in display order.
///
/// Supports uncompressed (1/2/3) and RLE (9/10/11) colour-mapped, true-colour and greyscale images
/// at 8/15/16/24/32 bits per pixel. Files that store rows bottom-up (descriptor bit 5 clear) or
/// columns right-to-left (bit 4 set) are reordered here. Problems are reported as messages ready to
/// show to the user.
/// </summary>
public static class TgaDecoder
{
    public static DecodedImage Decode(byte[] data)
    {
        // Any exception thrown while decoding becomes a failure result carrying the exception
        // text, so callers always receive a DecodedImage rather than an exception.
        try { return DecodeInner(data); }
        catch (Exception ex)
        {
            return DecodedImage.Fail(Damaged("MechaPaint hit an unexpected problem reading this TGA image.")
                + "\n\nDetails: " + ex.Message);
        }
    }

    private static DecodedImage DecodeInner(byte[] data)
    {
        // 18 is the fixed TGA header size, so every fixed offset read below lies inside the array
        // once this check passes.
        if (data == null || data.Length < 18)
            return DecodedImage.Fail(Damaged("This TGA image is too short to be a complete file.")
                + "\n\nDetails: file length " + (data == null ? 0 : data.Length) + " bytes, header needs 18.");

        int idLength = data[0];
        int colorMapType = data[1];
        int imageType = data[2];
        // Multi-byte header fields are little-endian; ReadU16 combines the low byte first.
        int cmapFirst = ReadU16(data, 3);
        int cmapLength = ReadU16(data, 5);
        int cmapEntryBits = data[7];
        int width = ReadU16(data, 12);
        int height = ReadU16(data, 14);
        int pixelDepth = data[16];
        byte descriptor = data[17];
        bool rightToLeft = (descriptor & 0x10) != 0;   // bit 4: first pixel at the top-RIGHT
        bool topDown = (descriptor & 0x20) != 0;       // bit 5: first row at the top
        // The low four descriptor bits give the attribute (alpha) bits per pixel, which later
        // decide whether alpha bytes or the 16-bit top bit are honoured.
        int attributeBits = descriptor & 0x0F;

        if (width <= 0 || height <= 0)
            return DecodedImage.Fail(Damaged("This TGA image reports no size, so there is nothing to open.")
                + "\n\nDetails: header size " + width + "x" + height + ".");
        // The product is taken in long because 65535*65535 would overflow int; capping at 2^28
        // pixels also keeps `total` below safely representable in int.
        if ((long)width * height > 268435456L)
            return DecodedImage.Fail("This TGA image is larger than MechaPaint can open. Try resizing it in the program that made it, then open it again."
                + "\n\nDetails: header size " + width + "x" + height + ".");

        // Types 9 to 11 are the run-length versions of 1 to 3, so baseType 1 is colour-mapped, 2
        // true-colour and 3 greyscale, and `rle` records the compression.
        bool rle;
        int baseType;
        switch (imageType)
        {
            case 1: baseType = 1; rle = false; break;
            case 2: baseType = 2; rle = false; break;
            case 3: baseType = 3; rle = false; break;
            case 9: baseType = 1; rle = true; break;
            case 10: baseType = 2; rle = true; break;
            case 11: baseType = 3; rle = true; break;
            case 0:
                return DecodedImage.Fail("This TGA file contains no image data - it is a header only. Re-save it from the program that made it, or export it as a PNG."
                    + "\n\nDetails: image type 0.");
            default:
                return DecodedImage.Fail("MechaPaint cannot open this kind of TGA image yet. Try re-saving it as an uncompressed TGA, or as a PNG."
                    + "\n\nDetails: image type " + imageType + " at byte 2.");
        }

        switch (pixelDepth)
        {
            case 8: case 15: case 16: case 24: case 32: break;
            default:
                return DecodedImage.Fail("MechaPaint cannot open this TGA image's colour depth. Try re-saving it as a 24- or 32-bit TGA, or as a PNG."
                    + "\n\nDetails: " + pixelDepth + " bits per pixel at byte 16.");
        }
        // Bit depths round up to whole bytes, so 15 and 16 bits both take 2 bytes and 24 takes 3.
        int pixelBytes = (pixelDepth + 7) / 8;

        // The image ID field of idLength bytes is skipped; the colour map or pixel data starts
        // right after it.
        int pos = 18 + idLength;
        if (pos > data.Length)
            return DecodedImage.Fail(Truncated("colour map") + Detail(pos, data.Length));

        // ---- colour map ----
        Color32[] palette = null;
        if (colorMapType != 0)
        {
            if (cmapEntryBits != 15 && cmapEntryBits != 16 && cmapEntryBits != 24 && cmapEntryBits != 32)
                return DecodedImage.Fail("MechaPaint cannot open this TGA image's colour table. Try re-saving it as a 24- or 32-bit TGA, or as a PNG."
                    + "\n\nDetails: colour map depth " + cmapEntryBits + " at byte 7.");
            // For example, 256 entries of 24 bits occupy 768 bytes, and the whole table is
            // bounds-checked before any entry is read.
            int entryBytes = (cmapEntryBits + 7) / 8;
            long cmapBytes = (long)cmapLength * entryBytes;
            if (pos + cmapBytes > data.Length)
                return DecodedImage.Fail(Truncated("colour map") + Detail(pos, data.Length));
            palette = new Color32[cmapLength];
            for (int i = 0; i < cmapLength; i++)
                palette[i] = DecodeColour(data, pos + i * entryBytes, cmapEntryBits, attributeBits, true);
            pos += (int)cmapBytes;
        }

        // A colour-mapped type without a map cannot be decoded. A true-colour file that carries a
        // map only has it skipped.
        if (baseType == 1 && palette == null)
            return DecodedImage.Fail(Damaged("This TGA image says it uses a colour table but does not contain one.")
                + "\n\nDetails: image type " + imageType + ", colour map type 0.");

        // ---- pixels ----
        int total = width * height;
        Color32[] dst = new Color32[total];
        bool sawAlpha = false;
        int produced = 0;
        // `produced` counts pixels in file order; each pass handles one RLE packet or,
        // uncompressed, the whole remainder.
        while (produced < total)
        {
            int runLength;
            bool runIsRepeat;
            if (rle)
            {
                if (pos >= data.Length)
                    return DecodedImage.Fail(Truncated("image data") + Detail(pos, data.Length));
                // The packet header's high bit marks a repeat and its low 7 bits plus one give the
                // count (1 to 128). For example, 0x83 repeats one pixel 4 times and 0x05 is
                // followed by 6 raw pixels.
                byte runByte = data[pos++];
                runIsRepeat = (runByte & 0x80) != 0;
                runLength = (runByte & 0x7F) + 1;
            }
            else
            {
                runIsRepeat = false;
                runLength = total - produced;
            }
            // A packet that runs past the image is cut short so `dst` is never overrun; its extra
            // pixels are ignored.
            if (runLength > total - produced) runLength = total - produced;

            if (runIsRepeat)
            {
                // A repeat packet stores a single pixel value, which is then written runLength
                // times.
                if (pos + pixelBytes > data.Length)
                    return DecodedImage.Fail(Truncated("image data") + Detail(pos, data.Length));
                Color32 c = ReadPixel(data, pos, pixelDepth, baseType, palette, cmapFirst, attributeBits, ref sawAlpha);
                pos += pixelBytes;
                for (int i = 0; i < runLength; i++)
                {
                    Store(dst, produced, width, height, topDown, rightToLeft, c);
                    produced++;
                }
            }
            else
            {
                // The whole raw packet is bounds-checked up front, in long arithmetic, before any
                // of its pixels are read.
                if (pos + (long)runLength * pixelBytes > data.Length)
                    return DecodedImage.Fail(Truncated("image data") + Detail(pos, data.Length));
                for (int i = 0; i < runLength; i++)
                {
                    Color32 c = ReadPixel(data, pos, pixelDepth, baseType, palette, cmapFirst, attributeBits, ref sawAlpha);
                    pos += pixelBytes;
                    Store(dst, produced, width, height, topDown, rightToLeft, c);
                    produced++;
                }
            }
        }

        // Alpha was declared but never non-zero: fill opaque so an empty alpha channel isn't
        // mistaken for a transparent image.
        bool alphaMeansSomething = (baseType == 1 ? (cmapEntryBits == 32 || cmapEntryBits == 16) : (pixelDepth == 32 && attributeBits > 0 || (pixelDepth == 16 && (attributeBits == 1 || baseType == 3 && attributeBits > 0))));
        // Alpha counts as declared for colour-mapped images with 16- or 32-bit entries, for 32-bit
        // pixels with attribute bits, and for 16-bit pixels with one attribute bit or greyscale
        // with any. `sawAlpha` is only set by a non-zero alpha value.
        if (alphaMeansSomething && !sawAlpha)
        {
            for (int i = 0; i < total; i++) dst[i].a = 255;
        }

        return DecodedImage.From(width, height, dst);
    }

    /// <summary>
    /// Maps a file-order index to display order. For width 4 and height 3 stored bottom-up,
    /// fileIndex 1 is row 0, column 1, and lands at display row 2, index 9.
    /// </summary>
    private static void Store(Color32[] dst, int fileIndex, int width, int height, bool topDownInFile, bool rightToLeft, Color32 c)
    {
        int rowInFile = fileIndex / width;
        int col = fileIndex - rowInFile * width;
        int displayRow = topDownInFile ? rowInFile : (height - 1 - rowInFile);
        int displayCol = rightToLeft ? (width - 1 - col) : col;
        dst[displayRow * width + displayCol] = c;
    }

    private static Color32 ReadPixel(byte[] data, int p, int pixelDepth, int baseType, Color32[] palette, int cmapFirst, int attributeBits, ref bool sawAlpha)
    {
        if (baseType == 1)
        {
            int index;
            // Colour-map indices are one byte at 8 bits and two little-endian bytes at 15 or 16
            // bits; other depths use only the first byte.
            if (pixelDepth == 8) index = data[p];
            else if (pixelDepth == 16 || pixelDepth == 15) index = ReadU16(data, p);
            else index = data[p];
            // Indices are relative to the first map entry. An index that falls outside the map
            // gives opaque black rather than failing.
            index -= cmapFirst;
            if (palette == null || index < 0 || index >= palette.Length) return new Color32(0, 0, 0, 255);
            Color32 pc = palette[index];
            if (pc.a != 0) sawAlpha = true;
            return pc;
        }
        if (baseType == 3)
        {
            byte v = data[p];
            byte a = 255;
            // Greyscale stores the value in the first byte; 16-bit greyscale with attribute bits
            // takes alpha from the second byte.
            if (pixelDepth == 16 && attributeBits > 0) { a = data[p + 1]; if (a != 0) sawAlpha = true; }   // grey + alpha
            return new Color32(v, v, v, a);
        }
        return DecodeColour(data, p, pixelDepth, attributeBits, false, ref sawAlpha);
    }

    private static Color32 DecodeColour(byte[] data, int p, int depth, int attributeBits, bool isPaletteEntry)
    {
        // Used for palette entries, whose alpha is not counted here. ReadPixel sets `sawAlpha`
        // when a non-zero palette alpha is actually used by a pixel.
        bool sawAlpha = false;
        return DecodeColour(data, p, depth, attributeBits, isPaletteEntry, ref sawAlpha);
    }

    // 15/16-bit values expand each 5-bit channel by bit replication; the top bit is read as alpha
    // only for 16-bit data with one attribute bit or for 16-bit palette entries.
    private static Color32 DecodeColour(byte[] data, int p, int depth, int attributeBits, bool isPaletteEntry, ref bool sawAlpha)
    {
        // True-colour bytes are stored blue, green, red (then alpha), hence the reversed indices.
        if (depth == 24)
            return new Color32(data[p + 2], data[p + 1], data[p], 255);
        if (depth == 32)
        {
            byte a = 255;
            // Without attribute bits, and outside a palette, the fourth byte is ignored and the
            // pixel is opaque.
            if (attributeBits > 0 || isPaletteEntry)
            {
                a = data[p + 3];
                if (a != 0) sawAlpha = true;
            }
            return new Color32(data[p + 2], data[p + 1], data[p], a);
        }
        // 15 or 16 bits: packed 5-5-5
        int v = ReadU16(data, p);
        // In the 5-5-5 layout red is bits 14 to 10, green 9 to 5, blue 4 to 0, and bit 15 may be
        // alpha.
        int r5 = (v >> 10) & 0x1F;
        int g5 = (v >> 5) & 0x1F;
        int b5 = v & 0x1F;
        byte alpha = 255;
        if (depth == 16 && (attributeBits == 1 || isPaletteEntry))
        {
            alpha = (v & 0x8000) != 0 ? (byte)255 : (byte)0;
            if (alpha != 0) sawAlpha = true;
        }
        // Bit replication fills the low bits from the high ones, so 31 becomes 248|7 = 255, 16
        // becomes 132, and 0 stays 0.
        return new Color32((byte)((r5 << 3) | (r5 >> 2)), (byte)((g5 << 3) | (g5 >> 2)), (byte)((b5 << 3) | (b5 >> 2)), alpha);
    }

    private static int ReadU16(byte[] data, int p)
    {
        return data[p] | (data[p + 1] << 8);
    }

    private static string Damaged(string what)
    {
        // Adds TGA-specific recovery advice to a plain description of the damage.
        return what + " It may be damaged - try re-saving it from the program that made it, or exporting it as a PNG.";
    }

    private static string Truncated(string part)
    {
        return "This TGA image ends before its " + part + " is complete, so MechaPaint can only read part of it. "
             + "The file may have been copied or downloaded incompletely - try getting a fresh copy, or re-saving it as a PNG.";
    }

    private static string Detail(int offset, int length)
    {
        return "\n\nDetails: ran out of data at byte " + offset + " of " + length + ".";
    }
}
