using UnityEngine;

public static class PaintDensityRamp
{
    // Band 0 (lowest density) is blue, band 7 (highest) is red.
    public static Color Band(int band)
    {
        float t = Mathf.Clamp01(band / 7f);
        return Color.HSVToRGB(Mathf.Lerp(2f / 3f, 0f, t), 1f, 1f);
    }
}
