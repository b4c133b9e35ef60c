// Stand-in for the Unity engine (UnityEngine): Texture, Texture2D, RenderTexture, Graphics, ImageConversion (CPU pixels).
using System;
using System.IO;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum TextureFormat
    {
        RGB24 = 3, RGBA32 = 4, ARGB32 = 5,
        RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20
    }
    public enum RenderTextureFormat { ARGB32 = 0, ARGBHalf = 2, Default = 7, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, DefaultHDR = 9 }
    public enum RenderTextureReadWrite { Default = 0 }

    public class Texture : Object
    {
        internal int w, h;
        internal bool hdr;
        Color32[] p32;
        Color[] pf;
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;

        public virtual int width { get { return w; } }
        public virtual int height { get { return h; } }
        public virtual bool isReadable => true;

        internal void Init(int width, int height, bool isHdr) { w = Math.Max(1, width); h = Math.Max(1, height); hdr = isHdr; p32 = null; pf = null; }
        internal void FreePixels() { p32 = null; pf = null; }
        void Ensure()
        {
            if (hdr) { if (pf == null) pf = new Color[w * h]; }
            else if (p32 == null) p32 = new Color32[w * h];
        }
        internal Color Px(int i) { Ensure(); return hdr ? pf[i] : (Color)p32[i]; }
        internal virtual void SetPx(int i, Color c) { Ensure(); if (hdr) pf[i] = c; else p32[i] = c; }
        internal Color32 Px32(int i) { Ensure(); return hdr ? (Color32)pf[i] : p32[i]; }
        internal void SetPx32(int i, Color32 c) { if (hdr) SetPx(i, c); else { Ensure(); p32[i] = c; } }

        internal Color Fetch(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat) { x = ((x % w) + w) % w; y = ((y % h) + h) % h; }
            else { x = Mathf.Clamp(x, 0, w - 1); y = Mathf.Clamp(y, 0, h - 1); }
            return Px(y * w + x);
        }
        internal Color Sample(float u, float v)
        {
            float fx = u * w - 0.5f, fy = v * h - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.LerpUnclamped(Fetch(x0, y0), Fetch(x0 + 1, y0), tx);
            Color b = Color.LerpUnclamped(Fetch(x0, y0 + 1), Fetch(x0 + 1, y0 + 1), tx);
            return Color.LerpUnclamped(a, b, ty);
        }
        internal void CopyFrom(Texture src)
        {
            if (src.w == w && src.h == h) { for (int i = 0; i < w * h; i++) SetPx(i, src.Px(i)); return; }
            var mode = src.wrapMode;
            // The source's filterMode is not consulted, so a Point-filtered source is still scaled
            // bilinearly; a blit in Unity samples with the texture's own filter mode.
            src.wrapMode = TextureWrapMode.Clamp;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    SetPx(y * w + x, src.Sample((x + 0.5f) / w, (y + 0.5f) / h));
            src.wrapMode = mode;
        }
        internal void Clear(Color c) { for (int i = 0; i < w * h; i++) SetPx(i, c); }
        internal override void OnDestroyed() { FreePixels(); }
    }

    public class Texture2D : Texture
    {
        TextureFormat fmt;
        bool readable = true;
        static Texture2D white;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) { Reinit(width, height, textureFormat); }

        void Reinit(int width, int height, TextureFormat f)
        {
            fmt = f;
            Init(width, height, f == TextureFormat.RHalf || f == TextureFormat.RGHalf || f == TextureFormat.RGBAHalf
                || f == TextureFormat.RFloat || f == TextureFormat.RGFloat || f == TextureFormat.RGBAFloat);
        }

        public TextureFormat format => fmt;
        public override bool isReadable => readable;
        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null) { white = new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = "UnityWhite" }; white.Clear(Color.white); }
                return white;
            }
        }

        internal override void SetPx(int i, Color c) { if (fmt == TextureFormat.RGB24) c.a = 1f; base.SetPx(i, c); }
        void CheckReadable()
        {
            if (!readable) throw new UnityException("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts. You can make the texture readable in the Texture Import Settings.");
        }
        void CheckLength(int len, int need) { if (len < need) throw new UnityException("Array size must be at least width*height (" + need + "), got " + len); }

        public Color GetPixel(int x, int y) { CheckReadable(); return Fetch(x, y); }
        public Color GetPixelBilinear(float u, float v) { CheckReadable(); return Sample(u, v); }
        public Color[] GetPixels() { CheckReadable(); var r = new Color[w * h]; for (int i = 0; i < r.Length; i++) r[i] = Px(i); return r; }
        public Color32[] GetPixels32() { CheckReadable(); var r = new Color32[w * h]; for (int i = 0; i < r.Length; i++) r[i] = Px32(i); return r; }
        public void SetPixels(Color[] colors) { CheckReadable(); CheckLength(colors.Length, w * h); for (int i = 0; i < w * h; i++) SetPx(i, colors[i]); }
        public void SetPixels32(Color32[] colors) { CheckReadable(); CheckLength(colors.Length, w * h); for (int i = 0; i < w * h; i++) SetPx32(i, fmt == TextureFormat.RGB24 ? new Color32(colors[i].r, colors[i].g, colors[i].b, 255) : colors[i]); }
        /// <summary>
        /// Pixels exist only on the CPU, so Apply does nothing here; in Unity, changes made with
        /// SetPixels reach the GPU, and so rendering, only after Apply.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>
        /// Only the readable flag changes and the pixels stay allocated; Unity frees the CPU copy
        /// when makeNoLongerReadable is true.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { if (makeNoLongerReadable) readable = false; }
        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap) { Reinit(width, height, format); return true; }

        // Copies from RenderTexture.active; origin bottom-left.
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            var src = RenderTexture.active;
            // With no active RenderTexture, Unity reads from the screen, but here nothing is
            // copied.
            if (src == null) { Debug.LogWarning("ReadPixels: no active RenderTexture"); return; }
            int sx = (int)source.x, sy = (int)source.y, sw = (int)source.width, sh = (int)source.height;
            for (int j = 0; j < sh; j++)
                for (int i = 0; i < sw; i++)
                {
                    int x = sx + i, y = sy + j, dx = destX + i, dy = destY + j;
                    if (x < 0 || y < 0 || x >= src.w || y >= src.h || dx < 0 || dy < 0 || dx >= w || dy >= h) continue;
                    SetPx(dy * w + dx, src.Px(y * src.w + x));
                }
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth;
        public int antiAliasing = 1;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            this.depth = depth;
            wrapMode = TextureWrapMode.Clamp;
            Init(width, height, IsHdr(format));
        }

        static bool IsHdr(RenderTextureFormat f)
        {
            return f == RenderTextureFormat.ARGBHalf || f == RenderTextureFormat.ARGBFloat || f == RenderTextureFormat.RGFloat || f == RenderTextureFormat.RGHalf
                || f == RenderTextureFormat.RFloat || f == RenderTextureFormat.RHalf || f == RenderTextureFormat.DefaultHDR;
        }

        public override int width { get { return w; } }
        public override int height { get { return h; } }
        public bool Create() { return true; }
        public void Release() { FreePixels(); }

        public static RenderTexture GetTemporary(int width, int height) { return GetTemporary(width, height, 0, RenderTextureFormat.Default); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default); }
        /// <summary>
        /// Each call allocates a new texture here; Unity hands back pooled textures, so earlier
        /// contents may remain there.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(width, height, depthBuffer, format) { name = "TempBuffer" }; }
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.Release(); }
    }

    public static class Graphics
    {
        // Without a real GPU a blit copies (scaling bilinearly when sizes differ); a material's shader is not run.
        public static void Blit(Texture source, RenderTexture dest)
        {
            // RenderTexture.active is left unchanged, whereas in Unity dest becomes the active
            // render target after a blit.
            if (dest == null || source == null) return;
            dest.CopyFrom(source);
        }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { Blit(source, dest); }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data) { return LoadImage(tex, data, false); }
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (tex == null || data == null || data.Length == 0) return false;
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null || img.Data == null) return false;
            bool jpg = data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8;
            tex.Reinitialize(img.Width, img.Height, jpg ? TextureFormat.RGB24 : TextureFormat.RGBA32, false);
            int w = img.Width, h = img.Height;
            var px = new Color32[w * h];
            for (int y = 0; y < h; y++)
            {
                int src = (h - 1 - y) * w * 4;
                for (int x = 0; x < w; x++, src += 4) px[y * w + x] = new Color32(img.Data[src], img.Data[src + 1], img.Data[src + 2], img.Data[src + 3]);
            }
            tex.SetPixels32(px);
            tex.Apply(false, markNonReadable);
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex) { return Encode(tex, 0, 0); }
        public static byte[] EncodeToJPG(this Texture2D tex) { return Encode(tex, 1, 75); }
        public static byte[] EncodeToJPG(this Texture2D tex, int quality) { return Encode(tex, 1, quality); }
        public static byte[] EncodeToTGA(this Texture2D tex) { return Encode(tex, 2, 0); }

        static byte[] Encode(Texture2D tex, int kind, int quality)
        {
            var px = tex.GetPixels32();
            int w = tex.width, h = tex.height;
            bool rgb = kind == 1 || tex.format == TextureFormat.RGB24;
            int n = rgb ? 3 : 4;
            var data = new byte[w * h * n];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color32 c = px[(h - 1 - y) * w + x];
                    int o = (y * w + x) * n;
                    data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b;
                    if (!rgb) data[o + 3] = c.a;
                }
            var comp = rgb ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha;
            var writer = new StbImageWriteSharp.ImageWriter();
            using (var ms = new MemoryStream())
            {
                if (kind == 0) writer.WritePng(data, w, h, comp, ms);
                else if (kind == 1) writer.WriteJpg(data, w, h, comp, ms, Mathf.Clamp(quality, 1, 100));
                else writer.WriteTga(data, w, h, comp, ms);
                return ms.ToArray();
            }
        }
    }
}
