/*
 * Generates PBR maps from a painted albedo on the CPU. Both generators first reduce the source to
 * per-pixel luminance, so the source must be readable for GetPixels. NormalFromAlbedo treats
 * luminance as height and packs the normal of its slope into colour, while RoughnessFromAlbedo
 * offsets a base value by luminance. Each result is a new RGBA32 texture without mipmaps.
 */
using UnityEngine;

namespace MechaPaint.PBR
{
    public static class PBRMapGen
    {
        // Quality path: Sobel gradients; otherwise plain central differences.
        public static bool useQualityPath;

        public static Texture2D NormalFromAlbedo(Texture2D src, float strength, bool flipGreen)
        {
            int w = src.width, h = src.height;
            float[] lum = Luminance(src);
            var px = new Color[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    float dx, dy;
                    if (useQualityPath)
                    {
                        // On a ramp that rises 1 per pixel this gives 2, twice the plain path's 1,
                        // so the same strength reads steeper here.
                        dx = (L(lum, w, h, x + 1, y - 1) + 2f * L(lum, w, h, x + 1, y) + L(lum, w, h, x + 1, y + 1)
                            - L(lum, w, h, x - 1, y - 1) - 2f * L(lum, w, h, x - 1, y) - L(lum, w, h, x - 1, y + 1)) * 0.25f;
                        dy = (L(lum, w, h, x - 1, y + 1) + 2f * L(lum, w, h, x, y + 1) + L(lum, w, h, x + 1, y + 1)
                            - L(lum, w, h, x - 1, y - 1) - 2f * L(lum, w, h, x, y - 1) - L(lum, w, h, x + 1, y - 1)) * 0.25f;
                    }
                    else
                    {
                        dx = (L(lum, w, h, x + 1, y) - L(lum, w, h, x - 1, y)) * 0.5f;
                        dy = (L(lum, w, h, x, y + 1) - L(lum, w, h, x, y - 1)) * 0.5f;
                    }
                    // Brighter counts as higher, so the normal tilts away from it. Example: dx=0.1
                    // and strength 5 give (-0.5,0,1), which normalizes to about (-0.447,0,0.894).
                    Vector3 n = new Vector3(-dx * strength, -dy * strength, 1f).normalized;
                    if (flipGreen) n.y = -n.y;
                    // Packs -1..1 into 0..1, so a flat pixel (0,0,1) becomes (0.5,0.5,1).
                    px[y * w + x] = new Color(n.x * 0.5f + 0.5f, n.y * 0.5f + 0.5f, n.z * 0.5f + 0.5f, 1f);
                }
            return Make(w, h, px);
        }

        // baseValue plus the paint's brightness scaled by detail; smoothness (1 - roughness) subtracts it.
        public static Texture2D RoughnessFromAlbedo(Texture2D src, float baseValue, float detail, bool smoothness)
        {
            float[] lum = Luminance(src);
            var px = new Color[lum.Length];
            for (int i = 0; i < lum.Length; i++)
            {
                // Luminance 0.5 leaves baseValue unchanged. Example: lum 0.8, detail 0.5 and base
                // 0.4 give 0.55 as roughness or 0.25 as smoothness.
                float d = (lum[i] - 0.5f) * detail;
                float v = Mathf.Clamp01(smoothness ? baseValue - d : baseValue + d);
                px[i] = new Color(v, v, v, 1f);
            }
            return Make(src.width, src.height, px);
        }

        public static Texture2D SolidGray(int w, int h, float value)
        {
            var px = new Color[w * h];
            var c = new Color(value, value, value, 1f);
            for (int i = 0; i < px.Length; i++) px[i] = c;
            return Make(w, h, px);
        }

        static float[] Luminance(Texture2D src)
        {
            Color[] c = src.GetPixels();
            var lum = new float[c.Length];
            // Rec. 601 luma weights applied to the stored colour values.
            for (int i = 0; i < c.Length; i++) lum[i] = c[i].r * 0.299f + c[i].g * 0.587f + c[i].b * 0.114f;
            return lum;
        }

        static float L(float[] lum, int w, int h, int x, int y)
        {
            // Clamping repeats the edge pixel, so border gradients never read outside the array or
            // wrap.
            return lum[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)];
        }

        static Texture2D Make(int w, int h, Color[] px)
        {
            var t = new Texture2D(w, h, TextureFormat.RGBA32, false);
            // px must hold w*h colours indexed y*w+x, the order GetPixels uses, so rows map back
            // unchanged.
            t.SetPixels(px);
            t.Apply();
            return t;
        }
    }
}
