using System;
using UnityEngine;

public static class PaintIssueColors
{
    /// <summary>
    /// Sizes arrays indexed by (int)kind, so PaintIssueKind values must run from 0 to Count-1 with
    /// no gaps.
    /// </summary>
    public static readonly int Count = Enum.GetValues(typeof(PaintIssueKind)).Length;

    // The five Paint Issues checks; later kinds paint over earlier ones, so the worst fault shows.
    public static readonly PaintIssueKind[] PaintOrder =
    {
        PaintIssueKind.NonManifold, PaintIssueKind.FlippedNormal, PaintIssueKind.UvOverlap,
        PaintIssueKind.UvUnmapped, PaintIssueKind.Geometry
    };

    public static Color For(PaintIssueKind kind)
    {
        switch (kind)
        {
            case PaintIssueKind.Geometry: return Color.red;
            case PaintIssueKind.UvUnmapped: return Color.magenta;
            case PaintIssueKind.UvOverlap: return new Color(1f, 0.5f, 0f);
            case PaintIssueKind.FlippedNormal: return Color.cyan;
            case PaintIssueKind.NonManifold: return Color.yellow;
            case PaintIssueKind.Unpainted: return Color.green;
            case PaintIssueKind.Hidden: return Color.black;
            // Any kind not listed, such as Unlit, falls to purple.
            default: return new Color(0.5f, 0f, 1f);
        }
    }

    /// <summary>
    /// Names the colour For returns; a colour changed there must be renamed here too.
    /// </summary>
    public static string Label(PaintIssueKind kind)
    {
        switch (kind)
        {
            case PaintIssueKind.Geometry: return "Red";
            case PaintIssueKind.UvUnmapped: return "Magenta";
            case PaintIssueKind.UvOverlap: return "Orange";
            case PaintIssueKind.FlippedNormal: return "Cyan";
            case PaintIssueKind.NonManifold: return "Yellow";
            case PaintIssueKind.Unpainted: return "Green";
            case PaintIssueKind.Hidden: return "Black";
            default: return "Purple";
        }
    }
}
