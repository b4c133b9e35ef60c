using System;
using System.Text;

/// <summary>Big-endian reader over the bytes of a Photoshop (PSD/ABR) file.</summary>
public class AbrBinaryReader
{
    private readonly byte[] data;
    private int pos;

    public AbrBinaryReader(byte[] bytes)
    {
        data = bytes ?? new byte[0];
    }

    public int Length { get { return data.Length; } }

    public int Position { get { return pos; } }

    /// <summary>True when count more bytes remain from the current position.</summary>
    public bool CanRead(int count)
    {
        return count >= 0 && pos + (long)count <= data.Length;
    }

    public void Seek(int offset)
    {
        pos = offset;
    }

    public void Skip(int count)
    {
        pos += count;
    }

    public string ReadAscii(int count)
    {
        string s = Encoding.Latin1.GetString(data, pos, count);
        pos += count;
        return s;
    }

    public byte ReadByte()
    {
        return data[pos++];
    }

    public ushort ReadUInt16()
    {
        ushort v = (ushort)((data[pos] << 8) | data[pos + 1]);
        pos += 2;
        return v;
    }

    public int ReadInt32()
    {
        int v = (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
        pos += 4;
        return v;
    }

    /// <summary>Decodes PackBits runs from the current position up to end into dst from offset.</summary>
    public void UnpackBits(byte[] dst, int offset, int end)
    {
        while (pos < end)
        {
            int n = (sbyte)data[pos++];
            if (n >= 0) { Array.Copy(data, pos, dst, offset, n + 1); pos += n + 1; offset += n + 1; }
            else if (n > -128) { byte b = data[pos++]; for (int k = 0; k < 1 - n; k++) dst[offset++] = b; }
        }
    }
}
