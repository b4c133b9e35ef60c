/// <summary>Reads the EXIF orientation tag (0x0112) from a JPEG file's APP1 block.</summary>
public static class ExifOrientation
{
    /// <summary>Orientation 1..8, or 1 (upright) when the file has none or it cannot be read.</summary>
    public static int Read(byte[] fileBytes)
    {
        byte[] b = fileBytes;
        // Input not starting with the JPEG start-of-image bytes FF D8 counts as upright.
        if (b == null || b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return 1;
        int p = 2;
        while (p + 4 <= b.Length && b[p] == 0xFF)
        {
            int marker = b[p + 1];
            // Start of scan or end of image: no metadata follows.
            if (marker == 0xDA || marker == 0xD9) break;
            // Segment lengths are big-endian and include their own two bytes, so the next marker
            // sits at p + 2 + len.
            int len = (b[p + 2] << 8) | b[p + 3];
            if (len < 2) break;
            // Only an APP1 segment that fits the file and opens with Exif and two zero bytes is
            // parsed; its TIFF header follows those six bytes at p + 10.
            if (marker == 0xE1 && len >= 16 && p + 2 + len <= b.Length
                && b[p + 4] == 'E' && b[p + 5] == 'x' && b[p + 6] == 'i' && b[p + 7] == 'f' && b[p + 8] == 0 && b[p + 9] == 0)
                return ReadTiff(b, p + 10, p + 2 + len);
            p += 2 + len;
        }
        return 1;
    }

    private static int ReadTiff(byte[] b, int t, int end)
    {
        // II means little-endian and MM big-endian; the first IFD offset at t + 4 counts from the
        // TIFF header start.
        bool le = b[t] == 'I' && b[t + 1] == 'I';
        if (!le && !(b[t] == 'M' && b[t + 1] == 'M')) return 1;
        long ifd = t + U32(b, t + 4, le);
        if (ifd + 2 > end) return 1;
        int count = U16(b, (int)ifd, le);
        for (int i = 0; i < count; i++)
        {
            // Each IFD entry is 12 bytes, with the value field at offset 8, whose first 16 bits
            // hold a SHORT such as the orientation.
            int e = (int)ifd + 2 + i * 12;
            if (e + 12 > end) break;
            if (U16(b, e, le) != 0x0112) continue;
            int v = U16(b, e + 8, le);
            // A found tag outside 1 to 8 is treated as upright rather than searched further.
            return v >= 1 && v <= 8 ? v : 1;
        }
        return 1;
    }

    private static int U16(byte[] b, int p, bool le)
    {
        return le ? b[p] | (b[p + 1] << 8) : (b[p] << 8) | b[p + 1];
    }

    private static long U32(byte[] b, int p, bool le)
    {
        return le ? (uint)(U16(b, p, true) | (U16(b, p + 2, true) << 16)) : (uint)((U16(b, p, false) << 16) | U16(b, p + 2, false));
    }
}
