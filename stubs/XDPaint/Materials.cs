// Stands in for the XDPaint asset (XDPaint.Core.Materials: the paint target and the brush), on CPU pixels.
using UnityEngine;

namespace XDPaint.Core.Materials
{
    public class Paint
    {
        // The composited result of the layer stack at the paint resolution.
        public Texture SourceTexture;
    }

    public class Brush
    {
        public float Size = 0.1f;
        public float Hardness = 0.9f;
        public float RenderAngle;
        public Color Color = Color.black;
        public Texture SourceTexture { get; private set; }
        public RenderTexture RenderTexture { get; private set; }
        private Color[] stamp;

        public Brush()
        {
            const int n = 256;
            var tex = new Texture2D(n, n, TextureFormat.ARGB32, false);
            var px = new Color[n * n];
            for (int y = 0; y < n; y++)
                for (int x = 0; x < n; x++)
                {
                    float dx = (x + 0.5f) / n * 2f - 1f, dy = (y + 0.5f) / n * 2f - 1f;
                    px[y * n + x] = new Color(1f, 1f, 1f, dx * dx + dy * dy <= 1f ? 1f : 0f);
                }
            tex.SetPixels(px);
            tex.Apply();
            SetTexture(tex, true, false, true);
        }

        public void SetTexture(Texture texture, bool render, bool sendToEvent, bool canUpdateRenderTexture)
        {
            SourceTexture = texture;
            stamp = null;
            if (texture == null) return;
            if (canUpdateRenderTexture && (RenderTexture == null || RenderTexture.width != texture.width || RenderTexture.height != texture.height))
            {
                if (RenderTexture != null) RenderTexture.Release();
                RenderTexture = new RenderTexture(texture.width, texture.height, 0, RenderTextureFormat.ARGB32);
                RenderTexture.Create();
            }
            if (render && RenderTexture != null) Graphics.Blit(texture, RenderTexture);
        }

        // Stamp coverage (0..1) at a point given in brush space (-1..1), the texture's alpha shaped by Hardness.
        public float Coverage(float bx, float by)
        {
            float a = RenderAngle * Mathf.Deg2Rad, cs = Mathf.Cos(a), sn = Mathf.Sin(a);
            float rx = bx * cs + by * sn, ry = -bx * sn + by * cs;
            float r = Mathf.Sqrt(rx * rx + ry * ry);
            if (r >= 1f) return 0f;
            var tex = SourceTexture as Texture2D;
            if (stamp == null && tex != null) stamp = tex.GetPixels();
            float alpha = 1f;
            if (stamp != null)
            {
                int w = tex.width, h = tex.height;
                int sx = Mathf.Clamp((int)((rx * 0.5f + 0.5f) * w), 0, w - 1);
                int sy = Mathf.Clamp((int)((ry * 0.5f + 0.5f) * h), 0, h - 1);
                alpha = stamp[sy * w + sx].a;
            }
            float hard = Mathf.Clamp01(Hardness);
            return hard >= 1f || r <= hard ? alpha : alpha * (1f - (r - hard) / (1f - hard));
        }
    }
}
