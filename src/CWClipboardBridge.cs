/*
 * Moves images and file lists between the operating system clipboard and Unity through a native
 * plugin, choosing the backend from the static Backend field and using MacBundle when that field
 * is None. Reads start in TryGetImageBGRA, which copies the native BGRA buffer into managed memory
 * and frees the native copy. TryGetImageTexture then flips the rows and swaps the channels into a
 * Texture2D, and TryGetImagePng encodes that texture. Writes run the other way: TrySetImagePng
 * decodes into a texture, TrySetImage reads its pixels, and TrySetImageFromPixels converts them
 * back to top-down BGRA for the backend. The Windows classes return zero or null from every call,
 * so on that backend each query reports nothing and each write returns false.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

/// <summary>
/// Native bridge: read images from the OS clipboard and write them back.
/// </summary>
public static class CWClipboardBridge
{
    /// <summary>
    /// When this is None, Resolve substitutes MacBundle, so routing to another backend means
    /// assigning it before the calls that should use it.
    /// </summary>
    public static CWClipboardBackend Backend;

    static CWClipboardBackend Resolve()
    {
        if (Backend != CWClipboardBackend.None) return Backend;
        return CWClipboardBackend.MacBundle;
    }

    /// <summary>True when the system clipboard holds a bitmap image.</summary>
    public static bool HasImage()
    {
        switch (Resolve())
        {
            // Native calls answer yes with the integer 1; any other value counts as no.
            case CWClipboardBackend.MacBundle:   return CWClipboardNativeMac.HasImage() == 1;
            case CWClipboardBackend.WindowsDLL: return CWClipboardNativeWindows.HasImage() == 1;
            default:                            return false;
        }
    }

    /// <summary>Copies the clipboard image into a CPU Texture2D. Caller should Destroy when done.</summary>
    public static bool TryGetImageTexture(out Texture2D tex)
    {
        // The out parameter is cleared first so that it is null on each early return.
        tex = null;
        if (!TryGetImageBGRA(out var bgra, out var w, out var h))
            return false;

        // Native rows arrive top-down, but Unity stores the bottom row first, so source row y goes
        // to destination row h-1-y: with h = 3, row 0 lands in row 2 and row 2 in row 0.
        var pixels = new Color32[w * h];
        for (int y = 0; y < h; y++)
        {
            int srcRow = y;
            int dstRow = h - 1 - y;
            // s counts bytes in the BGRA buffer, four per pixel, while d counts whole pixels in
            // the Color32 array.
            int s = srcRow * w * 4;
            int d = dstRow * w;
            for (int x = 0; x < w; x++)
            {
                // Native byte order is B, G, R, A, while Color32 takes R, G, B, A, so the first
                // and third bytes trade places.
                byte b = bgra[s + 0];
                byte g = bgra[s + 1];
                byte r = bgra[s + 2];
                byte a = bgra[s + 3];
                pixels[d + x] = new Color32(r, g, b, a);
                s += 4;
            }
        }

        // RGBA32 without mipmaps matches the Color32 data one to one, and Apply(false) uploads it
        // without building mip levels.
        tex = new Texture2D(w, h, TextureFormat.RGBA32, false);
        tex.SetPixels32(pixels);
        tex.Apply(false);
        return true;
    }

    /// <summary>Returns clipboard image as PNG. False if not PNG-representable or no image.</summary>
    public static bool TryGetImagePng(out byte[] png)
    {
        png = null;
        if (!TryGetImageTexture(out var tex) || tex == null)
            return false;
        // The texture exists only to be encoded, and the finally block destroys it even if
        // EncodeToPNG throws; a null or empty result counts as failure.
        try
        {
            png = tex.EncodeToPNG();
        }
        finally
        {
            UnityEngine.Object.Destroy(tex);
        }

        return png != null && png.Length > 0;
    }

    /// <summary>BGRA8 top-down; Unity texture rows need vertical flip handled in <see cref="TryGetImageTexture"/>.</summary>
    public static bool TryGetImageBGRA(out byte[] bgra, out int width, out int height)
    {
        // Outputs are cleared first, so callers see null data and zero dimensions on every false
        // return.
        bgra = null;
        width = height = 0;

        var backend = Resolve();
        if (backend == CWClipboardBackend.None)
            return false;

        IntPtr p = IntPtr.Zero;
        int w = 0, h = 0;
        int ok = 0;
        switch (backend)
        {
            case CWClipboardBackend.MacBundle:   ok = CWClipboardNativeMac.GetImageBGRA(out p, out w, out h); break;
            case CWClipboardBackend.WindowsDLL: ok = CWClipboardNativeWindows.GetImageBGRA(out p, out w, out h); break;
            default: return false;
        }

        // A reported success that comes with a null pointer or a non-positive size is treated as
        // failure, and whatever pointer came back is still handed to FreeNative.
        if (ok != 1 || p == IntPtr.Zero || w <= 0 || h <= 0)
        {
            FreeNative(backend, p);
            return false;
        }

        try
        {
            // The size is multiplied in long so that w*h*4 is not formed in int arithmetic; 100 by
            // 50 pixels gives 20000 bytes.
            long n = (long)w * h * 4;
            bgra = new byte[n];
            Marshal.Copy(p, bgra, 0, (int)n);
            width = w;
            height = h;
        }
        finally
        {
            // The buffer belongs to the plugin and goes back through its own free call, here after
            // the copy and also when allocation or Marshal.Copy throws.
            FreeNative(backend, p);
        }

        return bgra != null && bgra.Length > 0;
    }

    public static bool HasFiles()
    {
        switch (Resolve())
        {
            case CWClipboardBackend.MacBundle:   return CWClipboardFilesMac.HasFiles();
            case CWClipboardBackend.WindowsDLL: return CWClipboardFilesWindows.HasFiles();
            default:                            return false;
        }
    }

    public static bool TryGetFilePaths(out string[] paths)
    {
        paths = null;
        switch (Resolve())
        {
            case CWClipboardBackend.MacBundle:   paths = CWClipboardFilesMac.GetFilePaths(); break;
            case CWClipboardBackend.WindowsDLL: paths = CWClipboardFilesWindows.GetFilePaths(); break;
            default:                            return false;
        }
        // An empty array is turned into null, so true means at least one path was returned.
        if (paths != null && paths.Length == 0) paths = null;
        return paths != null;
    }

    public static bool TrySetImage(Texture2D tex)
    {
        if (tex == null) return false;
        Color32[] px;
        // GetPixels32 throws for textures whose pixel data cannot be read on the CPU; that
        // exception, and any other, is logged and reported as false.
        try { px = tex.GetPixels32(); }
        catch (Exception e)
        {
            Debug.LogWarning("[CWClipboardBridge] Texture is not readable: " + e.Message);
            return false;
        }
        return TrySetImageFromPixels(px, tex.width, tex.height);
    }

    public static bool TrySetImagePng(byte[] png)
    {
        if (png == null || png.Length == 0) return false;
        // LoadImage resizes the 2x2 placeholder to the PNG's real size, and finally destroys the
        // texture on every path, including a failed decode.
        var tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
        try
        {
            if (!tex.LoadImage(png)) return false;
            return TrySetImage(tex);
        }
        finally
        {
            UnityEngine.Object.Destroy(tex);
        }
    }

    public static bool TrySetImageFromPixels(Color32[] px, int width, int height)
    {
        // px may hold more than width*height pixels, and the extra pixels are ignored; fewer
        // pixels than that are rejected.
        if (px == null || width <= 0 || height <= 0 || px.Length < width * height)
            return false;

        var backend = Resolve();
        if (backend == CWClipboardBackend.None)
            return false;

        // This is the inverse of the read path: destination row y takes Unity's source row
        // height-1-y, and each pixel is written as B, G, R, A for the native side.
        var bytes = new byte[width * height * 4];
        for (int y = 0; y < height; y++)
        {
            int srcRow = (height - 1 - y) * width;
            int dstRow = y * width * 4;
            for (int x = 0; x < width; x++)
            {
                var c = px[srcRow + x];
                bytes[dstRow + 0] = c.b;
                bytes[dstRow + 1] = c.g;
                bytes[dstRow + 2] = c.r;
                bytes[dstRow + 3] = c.a;
                dstRow += 4;
            }
        }

        switch (backend)
        {
            case CWClipboardBackend.MacBundle:   return CWClipboardNativeMac.SetImageBGRA(bytes, width, height) == 1;
            case CWClipboardBackend.WindowsDLL: return CWClipboardNativeWindows.SetImageBGRA(bytes, width, height) == 1;
            default:                            return false;
        }
    }

    static void FreeNative(CWClipboardBackend backend, IntPtr data)
    {
        // Null pointers are skipped so that failure paths can call this without checking first; a
        // backend without a case frees nothing.
        if (data == IntPtr.Zero) return;
        switch (backend)
        {
            case CWClipboardBackend.MacBundle:   CWClipboardNativeMac.FreeImage(data); break;
            case CWClipboardBackend.WindowsDLL: CWClipboardNativeWindows.FreeImage(data); break;
        }
    }

    public static string GetVersion()
    {
        IntPtr p;
        switch (Resolve())
        {
            case CWClipboardBackend.MacBundle:   p = CWClipboardNativeMac.Version(); break;
            case CWClipboardBackend.WindowsDLL: p = CWClipboardNativeWindows.Version(); break;
            default:                            p = IntPtr.Zero; break;
        }
        // The native string is read as ANSI and is not released here; a zero pointer yields an
        // empty string.
        return p != IntPtr.Zero ? Marshal.PtrToStringAnsi(p) : string.Empty;
    }
}

public static class CWClipboardFilesMac
{
    const string LIB = "CWClipboard";

    [DllImport(LIB, EntryPoint = "CWClipboard_HasFiles")]
    static extern int CWClipboard_HasFiles();

    [DllImport(LIB, EntryPoint = "CWClipboard_GetFilePathsUtf8")]
    static extern int CWClipboard_GetFilePathsUtf8(out IntPtr text);

    [DllImport(LIB, EntryPoint = "CWClipboard_FreeText")]
    static extern void CWClipboard_FreeText(IntPtr text);

    public static bool HasFiles()
    {
        // Any exception from the native call, such as a missing library or entry point, is
        // reported as no files instead of being thrown.
        try { return CWClipboard_HasFiles() == 1; }
        catch (System.Exception) { return false; }
    }

    public static string[] GetFilePaths()
    {
        IntPtr p = IntPtr.Zero;
        try
        {
            // The native text is a single UTF-8 string with one path per line, and the finally
            // block frees it on every exit, including the early returns.
            if (CWClipboard_GetFilePathsUtf8(out p) != 1 || p == IntPtr.Zero) return null;
            var s = PtrToStringUtf8(p);
            if (string.IsNullOrEmpty(s)) return null;
            // Empty lines are dropped in two passes, one counting and one filling: "a\n\nb\n"
            // splits into four parts and yields {"a", "b"}.
            var lines = s.Split('\n');
            int count = 0;
            for (int i = 0; i < lines.Length; i++)
                if (!string.IsNullOrEmpty(lines[i])) count++;
            if (count == 0) return null;
            var paths = new string[count];
            int j = 0;
            for (int i = 0; i < lines.Length; i++)
                if (!string.IsNullOrEmpty(lines[i])) paths[j++] = lines[i];
            return paths;
        }
        catch (System.Exception) { return null; }
        finally
        {
            if (p != IntPtr.Zero) CWClipboard_FreeText(p);
        }
    }

    static string PtrToStringUtf8(IntPtr p)
    {
        if (p == IntPtr.Zero) return null;
        // The scan stops at the terminating zero byte or once len passes 1024*1024, so at most
        // 1048577 bytes are copied and decoded.
        int len = 0;
        while (len <= 1024 * 1024 && Marshal.ReadByte(p, len) != 0) len++;
        if (len == 0) return string.Empty;
        byte[] buf = new byte[len];
        Marshal.Copy(p, buf, 0, len);
        return System.Text.Encoding.UTF8.GetString(buf);
    }
}

/// <summary>
/// Windows file access reports no files and a null path list, which TryGetFilePaths turns into
/// false.
/// </summary>
public static class CWClipboardFilesWindows
{
    public static bool HasFiles() => false;
    public static string[] GetFilePaths() => null;
}

/// <summary>
/// These are thin P/Invoke wrappers over the CWClipboard library; a result of 1 means success, and
/// the bridge returns each image pointer through FreeImage.
/// </summary>
public static class CWClipboardNativeMac
{
    const string LIB = "CWClipboard";

    [DllImport(LIB, EntryPoint = "CWClipboard_HasImage")]
    static extern int CWClipboard_HasImage();

    [DllImport(LIB, EntryPoint = "CWClipboard_GetImageBGRA")]
    static extern int CWClipboard_GetImageBGRA(out IntPtr data, out int width, out int height);

    [DllImport(LIB, EntryPoint = "CWClipboard_FreeImage")]
    static extern void CWClipboard_FreeImage(IntPtr data);

    [DllImport(LIB, EntryPoint = "CWClipboard_SetImageBGRA")]
    static extern int CWClipboard_SetImageBGRA(byte[] data, int width, int height);

    [DllImport(LIB, EntryPoint = "CWClipboard_Version")]
    static extern IntPtr CWClipboard_Version();

    public static int HasImage() => CWClipboard_HasImage();

    public static int GetImageBGRA(out IntPtr data, out int width, out int height) =>
        CWClipboard_GetImageBGRA(out data, out width, out height);

    public static void FreeImage(IntPtr data) => CWClipboard_FreeImage(data);

    public static int SetImageBGRA(byte[] data, int width, int height) =>
        CWClipboard_SetImageBGRA(data, width, height);

    public static IntPtr Version() => CWClipboard_Version();
}

/// <summary>
/// Every member returns zero or IntPtr.Zero, so the bridge sees no image, no version and a failed
/// write on this backend.
/// </summary>
public static class CWClipboardNativeWindows
{
    public static int HasImage() => 0;

    public static int GetImageBGRA(out IntPtr data, out int width, out int height)
    {
        data   = IntPtr.Zero;
        width  = 0;
        height = 0;
        return 0;
    }

    public static void FreeImage(IntPtr data)
    {
    }

    public static int SetImageBGRA(byte[] data, int width, int height) => 0;

    public static IntPtr Version() => IntPtr.Zero;
}
