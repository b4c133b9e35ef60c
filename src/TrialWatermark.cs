/*
 * Stripes a texture in place when no registration manager is assigned or it reports unregistered;
 * changed pixels are written back and uploaded with Apply.
 */
using UnityEngine;

public class TrialWatermark : MonoBehaviour
{
    public RegistrationManager registrationManager;

    public bool ShouldWatermark() { return registrationManager == null || !registrationManager.IsRegistered(); }

    public void ApplyIfTrial(Texture2D tex)
    {
        if (ShouldWatermark()) ApplyWatermark(tex);
    }

    // Diagonal stripes over the whole image, darkening light pixels and lightening dark ones.
    public void ApplyWatermark(Texture2D tex)
    {
        if (tex == null) return;
        // An eighth of the shorter side, at least 8: 512x256 gives 32, while 40x40 gives 8.
        int w = tex.width, h = tex.height, period = Mathf.Max(8, Mathf.Min(w, h) / 8);
        var px = tex.GetPixels();
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
                if ((x + y) % period < period / 4)
                {
                    int i = y * w + x;
                    px[i] = Color.Lerp(px[i], px[i].grayscale > 0.5f ? Color.black : Color.white, 0.4f);
                }
        tex.SetPixels(px);
        tex.Apply();
    }
}
