using System.IO;
using System.IO.Compression;

/// <summary>
/// Reads and checks the fixed header of an Adobe Photoshop PSD file. Problems are reported as
/// messages ready to show to the user.
/// </summary>
public class PsdHeader
{
    /// <summary>The header occupies bytes 0..25: signature(4) version(2) reserved(6) channels(2)
    /// rows(4) columns(4) depth(2) colour mode(2).</summary>
    public const int HeaderBytes = 26;
    /// <summary>Largest accepted width/height.</summary>
    public const int MaxDimension = 30000;

    // Colour modes recorded at offset 24 of the header.
    public const int ModeBitmap = 0;
    public const int ModeGrayscale = 1;
    public const int ModeIndexed = 2;
    public const int ModeRgb = 3;
    public const int ModeCmyk = 4;
    public const int ModeMultichannel = 7;
    public const int ModeDuotone = 8;
    public const int ModeLab = 9;

    public int version;        // 1 = PSD, 2 = PSB (large)
    public int channels;       // number of image channels
    public int rows;           // height in pixels
    public int columns;        // width in pixels
    public int depth;          // bits per channel
    public int colourMode;

    /// <summary>Friendly message ready to show in a dialog, null/empty when all is well.</summary>
    public string error;

    public bool ok { get { return string.IsNullOrEmpty(error); } }

    /// <summary>Reads the fixed 26-byte header from the start of the data. Only PSD (version 1) is
    /// accepted; PSB (version 2) is reported as unsupported.</summary>
    public static PsdHeader Read(AbrBinaryReader r)
    {
        PsdHeader h = new PsdHeader();
        // A null reader is treated like empty data, so the detail reads "byte 0 of 0".
        if (r == null || !r.CanRead(HeaderBytes))
        {
            h.error = PsdMessages.Truncated("header") + PsdMessages.Detail(0, r == null ? 0 : r.Length);
            return h;
        }
        // The header always sits at the very start, so reading restarts at byte 0 wherever the
        // reader was left.
        r.Seek(0);
        string sig = r.ReadAscii(4);
        if (sig != "8BPS")
        {
            h.error = "MechaPaint could not read this file as a Photoshop image - it does not start like one. "
                    + "If it was renamed from another format, put the correct extension back, or re-save it as a PNG.\n\n"
                    + "Details: signature \"" + Printable(sig) + "\" at byte 0, expected 8BPS.";
            return h;
        }
        // The version follows the 4-byte signature at byte 4. It is checked before any other field
        // because a PSB file uses the same signature.
        h.version = r.ReadUInt16();
        if (h.version == 2)
        {
            h.error = "This is a large-document Photoshop file (PSB), which MechaPaint does not open yet. "
                    + "In Photoshop use File > Save As and choose Photoshop (PSD), then open that file instead.\n\n"
                    + "Details: file version 2 (PSB) at byte 4.";
            return h;
        }
        // Only version 1 gets past here, so every later field is read with the PSD layout.
        if (h.version != 1)
        {
            h.error = "MechaPaint does not recognise this Photoshop file's version. Try opening it in Photoshop and re-saving it, "
                    + "or export it as a PNG.\n\n"
                    + "Details: file version " + h.version + " at byte 4, expected 1.";
            return h;
        }
        // Bytes 6..11 are reserved and ignored. This puts channels at byte 12, rows at 14, columns
        // at 18, depth at 22 and mode at 24, which are the offsets quoted in the messages.
        r.Skip(6);                 // reserved
        h.channels = r.ReadUInt16();
        // Rows and columns are read as signed 32-bit values, so a damaged header can yield
        // negatives. These are caught by the size check below.
        h.rows = r.ReadInt32();
        h.columns = r.ReadInt32();
        h.depth = r.ReadUInt16();
        h.colourMode = r.ReadUInt16();

        // Accepted channel counts are 1 to 56 inclusive.
        if (h.channels < 1 || h.channels > 56)
        {
            h.error = PsdMessages.Damaged("This Photoshop image reports an impossible number of colour channels.")
                    + "\n\nDetails: channel count " + h.channels + " at byte 12, expected 1 to 56.";
            return h;
        }
        // Both dimensions must be in 1..MaxDimension. A 30000x30000 image passes, and 30001 in
        // either direction is rejected.
        if (h.columns <= 0 || h.rows <= 0 || h.columns > MaxDimension || h.rows > MaxDimension)
        {
            h.error = PsdMessages.Damaged("This Photoshop image reports a size MechaPaint cannot use.")
                    + "\n\nDetails: header size " + h.columns + "x" + h.rows + ", allowed 1 to " + MaxDimension + ".";
            return h;
        }
        if (h.depth != 1 && h.depth != 8 && h.depth != 16 && h.depth != 32)
        {
            h.error = "MechaPaint cannot open this Photoshop image's colour depth. In Photoshop use Image > Mode > 8 Bits/Channel "
                    + "and save the file again.\n\nDetails: " + h.depth + " bits per channel at byte 22.";
            return h;
        }
        // Depth 1 is only meaningful for Bitmap mode. Any other colour mode passes this method
        // unchecked, so a header that is ok can still be in a mode that cannot be opened.
        if (h.depth == 1 && h.colourMode != ModeBitmap)
        {
            h.error = PsdMessages.Damaged("This Photoshop image says it is 1 bit per channel but is not a black-and-white bitmap.")
                    + "\n\nDetails: depth 1 with colour mode " + h.colourMode + ".";
            return h;
        }
        return h;
    }

    /// <summary>
    /// Returns a display name for a colour-mode number. Modes 5 and 6 have names of their own, and
    /// any other unknown number falls back to "colour mode N".
    /// </summary>
    public static string ModeName(int mode)
    {
        switch (mode)
        {
            case ModeBitmap: return "Bitmap";
            case ModeGrayscale: return "Grayscale";
            case ModeIndexed: return "Indexed Color";
            case ModeRgb: return "RGB Color";
            case ModeCmyk: return "CMYK Color";
            case 5: return "reserved mode 5";
            case 6: return "reserved mode 6";
            case ModeMultichannel: return "Multichannel";
            case ModeDuotone: return "Duotone";
            case ModeLab: return "Lab Color";
        }
        return "colour mode " + mode;
    }

    /// <summary>
    /// Replaces every character outside printable ASCII (0x20..0x7E) with '?', so odd signature
    /// bytes cannot garble the dialog text. A tab becomes '?'.
    /// </summary>
    private static string Printable(string s)
    {
        if (string.IsNullOrEmpty(s)) return "";
        char[] c = s.ToCharArray();
        for (int i = 0; i < c.Length; i++)
            if (c[i] < 0x20 || c[i] > 0x7e) c[i] = '?';
        return new string(c);
    }
}

/// <summary>
/// Wording for Photoshop file problems: say what went wrong in plain words, then what the person
/// can do, then the byte detail(s) in a plain "Details:" tail.
/// </summary>
public static class PsdMessages
{
    /// <summary>Generic damage message; appends advice on how to recover.</summary>
    public static string Damaged(string what)
    {
        return what + " It may be damaged - try opening it in Photoshop and saving it again, or exporting it as a PNG.";
    }

    /// <summary>Truncated file; used when a read runs past the end of the data.</summary>
    public static string Truncated(string part)
    {
        return "This Photoshop image ends before its " + part + " is complete, so MechaPaint can only read part of it. "
             + "The file may have been copied or downloaded incompletely - try getting a fresh copy, or exporting it as a PNG.";
    }

    /// <summary>Colour modes that cannot be opened, with an optional extra reason.</summary>
    public static string UnsupportedMode(int mode, string extraReason)
    {
        string extra = string.IsNullOrEmpty(extraReason) ? "" : " " + extraReason;
        return "This Photoshop image is in " + PsdHeader.ModeName(mode) + " mode, which MechaPaint does not open yet." + extra
            + " In Photoshop use Image > Mode > RGB Color, save the file again, and open that copy.\n\nDetails: colour mode " + mode + " at byte 24.";
    }

    /// <summary>
    /// Offset and length are both in bytes and appear exactly as given.
    /// </summary>
    public static string Detail(int offset, int length)
    {
        return "\n\nDetails: ran out of data at byte " + offset + " of " + length + ".";
    }
}
