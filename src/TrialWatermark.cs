using UnityEngine;

public class TrialWatermark : MonoBehaviour
{
    public RegistrationManager registrationManager;

    // No registration is recorded anywhere, so every export is a trial export.
    public bool ShouldWatermark() { return true; }

    public void ApplyIfTrial(Texture2D tex)
    {
        if (ShouldWatermark()) ApplyWatermark(tex);
    }

    // Diagonal translucent stripes over the whole image.
    public void ApplyWatermark(Texture2D tex)
    {
        if (tex == null) return;
        int w = tex.width, h = tex.height, period = Mathf.Max(8, Mathf.Min(w, h) / 8);
        var px = tex.GetPixels();
        var mark = new Color(1f, 1f, 1f, 1f);
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
                if ((x + y) % period < period / 4)
                {
                    int i = y * w + x;
                    px[i] = Color.Lerp(px[i], mark, 0.35f);
                }
        tex.SetPixels(px);
        tex.Apply();
    }
}
