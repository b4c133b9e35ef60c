using System;
using UnityEngine;

/// <summary>
/// Physically bakes an image's EXIF orientation into its pixels, returning a new texture in
/// display (upright) orientation. The source texture is destroyed after a successful bake.
/// </summary>
public static class TextureOrientation
{
    /// <summary>Reads the EXIF orientation from the file bytes and bakes it into the texture.</summary>
    public static Texture2D Correct(Texture2D tex, byte[] fileBytes)
    {
        return Apply(tex, ExifOrientation.Read(fileBytes));
    }

    /// <summary>As Correct, creating the baked copy with the given mipmap and linear flags.</summary>
    public static Texture2D Correct(Texture2D tex, byte[] fileBytes, bool mipmaps, bool linear)
    {
        return Apply(tex, ExifOrientation.Read(fileBytes), mipmaps, linear);
    }

    /// <summary>90 degree rotation of a decoded texture: clockwise = EXIF 6, counter-clockwise = EXIF 8.</summary>
    public static Texture2D Rotate90(Texture2D tex, bool clockwise)
    {
        // 6 and 8 are the EXIF codes for a quarter turn clockwise and counter-clockwise. Rotating
        // the same texture once each way gives back the original layout.
        return Apply(tex, clockwise ? 6 : 8);
    }

    /// <summary>Bakes orientation 2..8 into the pixels (1 or out of range = unchanged).</summary>
    public static Texture2D Apply(Texture2D tex, int orientation)
    {
        return Apply(tex, orientation, false, false);
    }

    /// <summary>Variant of Apply that creates the baked copy with the given mipmap and linear flags.</summary>
    public static Texture2D Apply(Texture2D tex, int orientation, bool mipmaps, bool linear)
    {
        if (tex == null) return null;
        // Orientation 1 or any out-of-range value returns the same texture object, and it is not
        // destroyed. Callers must not assume they always receive a new texture.
        if (orientation <= 1 || orientation > 8) return tex;
        Color32[] src;
        // GetPixels32 throws for textures that are not CPU-readable. In that case the texture is
        // returned untouched and not destroyed.
        try { src = tex.GetPixels32(); }
        catch (Exception) { return tex; }
        int w = tex.width;
        int h = tex.height;
        // Orientations 5..8 swap the axes. A 4x3 source baked with orientation 6 produces a 3x4
        // result.
        bool transpose = orientation >= 5;   // orientations 5..8 swap width/height
        int dw = transpose ? h : w;
        int dh = transpose ? w : h;
        Color32[] dst = new Color32[dw * dh];
        for (int py = 0; py < dh; py++)
        {
            for (int px = 0; px < dw; px++)
            {
                // sx and sy are source coordinates with row 0 at the top, worked out from
                // destination pixel (px, py), also top-down.
                int sx, sy;
                switch (orientation)
                {
                    case 2: sx = w - 1 - px; sy = py; break;              // mirror horizontal
                    case 3: sx = w - 1 - px; sy = h - 1 - py; break;      // rotate 180
                    case 4: sx = px; sy = h - 1 - py; break;              // mirror vertical
                    case 5: sx = py; sy = px; break;                       // mirror across LR diagonal
                    case 6: sx = py; sy = h - 1 - px; break;              // rotate 90 clockwise
                    case 7: sx = w - 1 - py; sy = h - 1 - px; break;      // mirror across RL diagonal
                    case 8: sx = w - 1 - py; sy = px; break;              // rotate 90 counter-clockwise
                    default: sx = px; sy = py; break;
                }
                // Unity pixel arrays store the bottom row first, so both indices flip the row to
                // work in top-down coordinates. For w=4, h=3, the top-left pixel (0,0) is src[8].
                int si = (h - 1 - sy) * w + sx;
                int di = (dh - 1 - py) * dw + px;
                dst[di] = src[si];
            }
        }
        Texture2D outTex = new Texture2D(dw, dh, TextureFormat.RGBA32, mipmaps, linear);
        outTex.name = tex.name;
        outTex.wrapMode = tex.wrapMode;
        outTex.filterMode = tex.filterMode;
        outTex.SetPixels32(dst);
        // Uploads, computing the mip levels when the copy has a mip chain.
        outTex.Apply(mipmaps);
        // The source is destroyed only after the copy is fully built. After a bake, any reference
        // the caller still holds to tex is dead.
        DestroyTexture(tex);
        return outTex;
    }

    private static void DestroyTexture(Texture2D t)
    {
        if (t == null) return;
        // Destroy is not permitted outside play mode, so edit-mode use destroys at once.
        if (Application.isPlaying) UnityEngine.Object.Destroy(t);
        else UnityEngine.Object.DestroyImmediate(t);
    }
}
