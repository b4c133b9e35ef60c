using UnityEngine;

/// <summary>
/// Renders a TextMeshPro string to a texture with a transparent background, for the paint-decal system.
/// The text is drawn by an offscreen orthographic camera on its own layer. The texture can be padded to
/// a square so that the stamp keeps its aspect when drawn.
/// </summary>
public class TextStampGenerator : MonoBehaviour
{
    public int pixelsPerUnit = 220;

    public int paddingPixels = 16;

    public int maxTextureSize = 2048;

    public float layoutFontSize = 36f;

    public int rigLayer = 31;

    public bool padToSquare = true;

    public float edgeCutoff = 0.5f;

    public float edgeSoftness = 0.06f;

    private Camera rigCamera;
    private TMPro.TextMeshPro rigText;
    private GameObject rigRoot;

    private void EnsureRig()
    {
        if (rigCamera != null && rigText != null)
        {
            return;
        }

        rigRoot = new GameObject("TextStampRig");
        rigRoot.transform.SetParent(transform, false);
        // Far below anything real.
        rigRoot.transform.position = new Vector3(0f, -10000f, 0f);

        GameObject textObj = new GameObject("TextStampText");
        textObj.transform.SetParent(rigRoot.transform, false);
        textObj.layer = rigLayer;
        rigText = textObj.AddComponent<TMPro.TextMeshPro>();
        rigText.alignment = TMPro.TextAlignmentOptions.Center;
        rigText.enableWordWrapping = false;
        rigText.fontSize = layoutFontSize;
        rigText.color = Color.white;

        GameObject camObj = new GameObject("TextStampCamera");
        camObj.transform.SetParent(rigRoot.transform, false);
        camObj.layer = rigLayer;
        rigCamera = camObj.AddComponent<Camera>();
        rigCamera.orthographic = true;
        rigCamera.clearFlags = CameraClearFlags.SolidColor;
        rigCamera.backgroundColor = new Color(0f, 0f, 0f, 0f);
        rigCamera.cullingMask = 1 << rigLayer;
        rigCamera.nearClipPlane = 0.01f;
        rigCamera.farClipPlane = 100f;
        rigCamera.allowMSAA = false;
        // Disabled; Generate() renders on demand.
        rigCamera.enabled = false;
    }

    /// <summary>
    /// Renders text to a Texture2D. Returns null for an empty string, a missing font or text without
    /// visible bounds.
    /// </summary>
    public Texture2D Generate(string text, TMPro.TMP_FontAsset font, Color color)
    {
        if (string.IsNullOrEmpty(text) || font == null)
        {
            return null;
        }

        EnsureRig();

        rigText.font = font;
        rigText.color = color;
        rigText.text = text;
        rigText.ForceMeshUpdate();

        Bounds b = rigText.textBounds;
        float w = b.size.x;
        float h = b.size.y;
        if (w <= 0f || h <= 0f)
        {
            return null;
        }

        // Padding is given in pixels but the bounds are in world units, so it is divided by
        // pixelsPerUnit; with 16 px at 220 px/unit that is about 0.073 units per side.
        float pad = paddingPixels > 0 ? paddingPixels / (float)Mathf.Max(1, pixelsPerUnit) : 0f;
        w += pad * 2f;
        h += pad * 2f;

        // Each side is at least one pixel; a 2.1 x 0.5 unit text at 220 px/unit gives 462 x 110.
        int targetW = Mathf.Max(1, Mathf.CeilToInt(w * pixelsPerUnit));
        int targetH = Mathf.Max(1, Mathf.CeilToInt(h * pixelsPerUnit));
        int longest = Mathf.Max(targetW, targetH);

        // Keep the render within the texture size limit.
        if (longest > maxTextureSize)
        {
            // Both sides are scaled by the same factor so the aspect is kept; 4096 x 1024 with a
            // 2048 limit becomes 2048 x 512.
            float scale = maxTextureSize / (float)longest;
            targetW = Mathf.Max(1, Mathf.RoundToInt(targetW * scale));
            targetH = Mathf.Max(1, Mathf.RoundToInt(targetH * scale));
        }

        Vector3 worldCenter = rigText.transform.TransformPoint(b.center);
        // The orthographic size is half the padded height, so the padded bounds fill the target
        // vertically and the aspect fills it horizontally.
        rigCamera.orthographicSize = h * 0.5f;
        rigCamera.aspect = w / h;
        // The camera sits on +Z looking back toward -Z, which is why the rows are mirrored after
        // the read.
        Vector3 camPos = worldCenter + new Vector3(0f, 0f, 10f);
        rigCamera.transform.position = camPos;
        rigCamera.transform.LookAt(worldCenter, Vector3.up);

        RenderTexture temp = RenderTexture.GetTemporary(targetW, targetH, 24, RenderTextureFormat.ARGB32);
        temp.antiAliasing = 1;

        RenderTexture previousTarget = rigCamera.targetTexture;
        RenderTexture previousActive = RenderTexture.active;
        rigCamera.targetTexture = temp;
        // The aspect is set again once a target texture is assigned, so it matches the padded
        // bounds rather than the target's own ratio.
        rigCamera.aspect = w / h;
        rigCamera.Render();

        // ReadPixels reads from the active render texture, so the render target must be active
        // before the read and the previous one restored afterwards.
        RenderTexture.active = temp;
        Texture2D texture = new Texture2D(targetW, targetH, TextureFormat.RGBA32, false);
        texture.ReadPixels(new Rect(0, 0, targetW, targetH), 0, 0);
        texture.Apply(false);
        rigCamera.targetTexture = previousTarget;
        RenderTexture.active = previousActive;

        RenderTexture.ReleaseTemporary(temp);

        Color32[] px = texture.GetPixels32();
        MirrorRows(px, targetW, targetH);
        // Colour is thrown away here; only coverage is kept, so the colour argument affects alpha
        // only through the rendering.
        SharpenAlpha(px);
        Texture2D composed = padToSquare ? ComposeSquare(px, targetW, targetH) : ComposeExact(px, targetW, targetH);
        // The intermediate readback is no longer needed once the final texture has been composed
        // from its pixel array.
        Object.Destroy(texture);

        // A texture with no alpha at all means the camera drew nothing (render pipeline, shader
        // or layer problem) rather than that the text was empty.
        if (IsFullyTransparent(composed))
        {
            Debug.LogWarning("[TextStampGenerator] Rendered texture is fully transparent - the " +
                             "offscreen camera produced no pixels (check render pipeline / rigLayer " + rigLayer + ").");
        }

        composed.name = "TextStamp";
        composed.wrapMode = TextureWrapMode.Clamp;
        composed.filterMode = FilterMode.Bilinear;
        return composed;
    }

    /// <summary>
    /// Horizontal mirror: the camera looks at the text from behind.
    /// </summary>
    private void MirrorRows(Color32[] px, int w, int h)
    {
        for (int y = 0; y < h; y++)
        {
            int row = y * w;
            // With an odd width the middle column stays in place.
            for (int x = 0; x < w / 2; x++)
            {
                int left = row + x;
                int right = row + (w - 1 - x);
                Color32 t = px[left];
                px[left] = px[right];
                px[right] = t;
            }
        }
    }

    /// <summary>
    /// Turns the rendered coverage into white pixels whose alpha is cut at edgeCutoff,
    /// with a transition as wide as edgeSoftness.
    /// </summary>
    private void SharpenAlpha(Color32[] px)
    {
        // The width has a floor so that a softness of zero or less never divides by zero; the
        // result is then a hard step at edgeCutoff.
        float softness = Mathf.Max(0.001f, edgeSoftness);
        for (int i = 0; i < px.Length; i++)
        {
            float a = px[i].a / 255f;
            // With cutoff 0.5 and softness 0.06, coverage 0.47 maps to alpha 0, 0.5 to 128 and
            // 0.53 to 255.
            byte hard = (byte)Mathf.RoundToInt(Mathf.Clamp01((a - edgeCutoff) / softness + 0.5f) * 255f);
            px[i] = new Color32(255, 255, 255, hard);
        }
    }

    /// <summary>
    /// Exact-size output without padding.
    /// </summary>
    private Texture2D ComposeExact(Color32[] px, int w, int h)
    {
        Texture2D tex = new Texture2D(w, h, TextureFormat.RGBA32, false);
        tex.SetPixels32(px);
        tex.Apply(false);
        return tex;
    }

    /// <summary>
    /// Centres the pixels on a transparent square canvas, so the stamp keeps its aspect.
    /// </summary>
    private Texture2D ComposeSquare(Color32[] px, int w, int h)
    {
        int side = Mathf.Max(w, h);
        Color32[] canvas = new Color32[side * side];
        // Odd remainders go to the right and top; a 100 x 41 image sits at offset (0, 29) on a 100
        // square.
        int offX = (side - w) / 2;
        int offY = (side - h) / 2;
        for (int y = 0; y < h; y++)
        {
            int src = y * w;
            int dst = (y + offY) * side + offX;
            System.Array.Copy(px, src, canvas, dst, w);
        }

        Texture2D tex = new Texture2D(side, side, TextureFormat.RGBA32, false);
        tex.SetPixels32(canvas);
        tex.Apply(false);
        return tex;
    }

    /// <summary>Checks a sample of the pixels instead of every one.</summary>
    private bool IsFullyTransparent(Texture2D tex)
    {
        if (tex == null)
        {
            return true;
        }

        Color32[] px = tex.GetPixels32();
        // Only about 4096 pixels are checked, so sparse text can be reported as transparent by
        // mistake.
        int step = Mathf.Max(1, px.Length / 4096);
        for (int i = 0; i < px.Length; i += step)
        {
            if (px[i].a > 0)
            {
                return false;
            }
        }

        return true;
    }
}
