/*
 * Fills a downward-pointing triangle centred in the element, for use as a generateVisualContent
 * callback. Its size follows the element's smaller content side, and its colour is the element's
 * resolved text colour.
 */
using UnityEngine;
using UnityEngine.UIElements;

public static class RefWindowGlyphs
{
    // A small downward triangle centred in the element, in its text colour.
    public static void DrawMenuCaret(MeshGenerationContext mgc)
    {
        Rect r = mgc.visualElement.contentRect;
        // In a 20×20 content box s is 7: the triangle is 14 wide and 7 tall, with its top edge 3.5
        // above the centre and its tip 3.5 below.
        float s = Mathf.Min(r.width, r.height) * 0.35f;
        Vector2 c = r.center;
        var p = mgc.painter2D;
        p.fillColor = mgc.visualElement.resolvedStyle.color;
        p.BeginPath();
        p.MoveTo(new Vector2(c.x - s, c.y - s * 0.5f));
        p.LineTo(new Vector2(c.x + s, c.y - s * 0.5f));
        p.LineTo(new Vector2(c.x, c.y + s * 0.5f));
        p.ClosePath();
        p.Fill();
    }
}
