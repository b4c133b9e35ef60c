using UnityEngine;

/// <summary>
/// Draws one soft capsule, defined by two endpoints and two radii, into a
/// mask RenderTexture. The capsule's axis runs along Y; the caller orients
/// the resulting mask.
/// </summary>
public class CapsuleBrushRenderer : MonoBehaviour
{
    public Material material;
    public int maskSize = 256;

    private RenderTexture maskRT;
    private bool ownsMaterial;   // material was created here, so OnDestroy destroys it

    private static readonly int ID_AxA = Shader.PropertyToID("_AxA");
    private static readonly int ID_AxB = Shader.PropertyToID("_AxB");
    private static readonly int ID_RadA = Shader.PropertyToID("_RadA");
    private static readonly int ID_RadB = Shader.PropertyToID("_RadB");
    private static readonly int ID_Soft = Shader.PropertyToID("_Soft");
    private static readonly int ID_ColA = Shader.PropertyToID("_ColA");
    private static readonly int ID_ColB = Shader.PropertyToID("_ColB");

    public float lastHalfExtentPx = 1f;

    public void EnsureMaterial()
    {
        if (material != null)
            return;

        Shader sh = Shader.Find("Hidden/SMP/CapsuleBrush");
        if (sh != null)
        {
            material = new Material(sh);
            material.name = "SMP_CapsuleBrush";
            ownsMaterial = true;
        }
        else
        {
            Debug.LogWarning("[CapsuleBrushRenderer] Shader 'Hidden/SMP/CapsuleBrush' " +
                             "not found (add it to Always Included Shaders for builds).");
        }
    }

    private void EnsureRT()
    {
        // The mask is at least 16 px; the texture is square, so checking only the width is enough.
        int want = Mathf.Max(16, maskSize);
        if (maskRT != null && maskRT.width == want)
            return;

        if (maskRT != null)
        {
            maskRT.Release();
            Destroy(maskRT);
        }

        maskRT = new RenderTexture(want, want, 0, RenderTextureFormat.ARGB32);
        maskRT.name = "SMP_CapsuleMask";
        maskRT.wrapMode = TextureWrapMode.Clamp;
        maskRT.filterMode = FilterMode.Bilinear;
        maskRT.Create();
    }

    /// <summary>
    /// Rasterize the capsule with its color ramp into the mask RT.
    /// All lengths are in pixels; the segment is centered on the mask's midpoint.
    /// Returns null when the material or RT is unavailable.
    /// </summary>
    public RenderTexture BuildMask(
        float segLenPx,
        float rApx,
        float rBpx,
        Color colA,
        Color colB,
        float softPx)
    {
        EnsureMaterial();
        EnsureRT();

        if (material == null || maskRT == null)
            return null;

        float maxR = Mathf.Max(rApx, rBpx);

        // The half extent covers half the segment plus the larger radius plus a 2 px margin. For
        // example, seg 100 with radii 20 and 10 gives 50 + 20 + 2 = 72. Callers read
        // lastHalfExtentPx to map the mask back to pixels.
        lastHalfExtentPx = Mathf.Max(1f, segLenPx * 0.5f + maxR + 2f);

        // Every length sent to the shader is divided by the half extent, so the capsule fits in
        // the -1 to 1 range.
        float iH = 1f / lastHalfExtentPx;

        // endpoints are at (0, ±segLenPx / 2), normalized by the half extent
        float ya = -(segLenPx * 0.5f) * iH;
        float yb = (segLenPx * 0.5f) * iH;

        // force opaque colors
        colA.a = 1f; colB.a = 1f;

        material.SetVector(ID_AxA, new Vector4(0f, ya, 0f, 0f));
        material.SetVector(ID_AxB, new Vector4(0f, yb, 0f, 0f));
        material.SetFloat(ID_RadA, rApx * iH);
        material.SetFloat(ID_RadB, rBpx * iH);
        // Softness is at least half a pixel, so the edge always has some antialiasing.
        material.SetFloat(ID_Soft, Mathf.Max(0.5f, softPx) * iH);
        material.SetColor(ID_ColA, colA);
        material.SetColor(ID_ColB, colB);

        // Full-target blit; the shader rasterizes the capsule.
        Graphics.Blit(Texture2D.whiteTexture, maskRT, material);

        // The same texture is reused on every call, so callers must use it before building the
        // next mask.
        return maskRT;
    }

    public void OnDestroy()
    {
        if (maskRT != null)
        {
            maskRT.Release();
            Destroy(maskRT);
            maskRT = null;
        }
        if (ownsMaterial && material != null) Destroy(material);
    }
}
