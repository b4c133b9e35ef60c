/// <summary>The kinds of paint issue the Diagnosis checks mark; the value is the index into the colour and count tables.</summary>
public enum PaintIssueKind
{
    Geometry,
    UvUnmapped,
    UvOverlap,
    FlippedNormal,
    NonManifold,
    Unpainted,
    Hidden,
    Unlit,
}
