/*
 * Pads baked texels out across the unmapped parts of a texture. Each pass paints every unmapped
 * texel that touches a mapped one with the average of those mapped neighbours. The texels filled
 * in a pass join the mask only after that pass ends. Both pixels and mask are changed in the
 * caller's arrays.
 */
using UnityEngine;

public class AOSeamDilator : MonoBehaviour
{
    // Grows mapped texels into unmapped neighbours, padPixels rings deep, in place.
    public static void Dilate(Color[] pixels, bool[] mask, int width, int height, int padPixels, bool diagonals)
    {
        // Texels filled during a pass are marked here instead of in mask, so within a pass only
        // texels mapped before it began are read. That is why each pass grows exactly one ring.
        var grown = new bool[mask.Length];
        for (int pass = 0; pass < padPixels; pass++)
        {
            bool any = false;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = y * width + x;
                    if (mask[i]) continue;
                    Color sum = Color.clear;
                    int n = 0;
                    for (int dy = -1; dy <= 1; dy++)
                        for (int dx = -1; dx <= 1; dx++)
                        {
                            // With diagonals off, only the four edge neighbours are averaged.
                            if ((dx == 0 && dy == 0) || (!diagonals && dx != 0 && dy != 0)) continue;
                            int nx = x + dx, ny = y + dy;
                            if (nx < 0 || ny < 0 || nx >= width || ny >= height) continue;
                            int j = ny * width + nx;
                            if (!mask[j]) continue;
                            sum += pixels[j];
                            n++;
                        }
                    if (n == 0) continue;
                    pixels[i] = sum / n;
                    grown[i] = true;
                    any = true;
                }
            // If a pass fills nothing, no unmapped texel touches a mapped one, so later passes
            // would also fill nothing.
            if (!any) break;
            for (int i = 0; i < mask.Length; i++)
                if (grown[i]) { mask[i] = true; grown[i] = false; }
        }
    }
}
