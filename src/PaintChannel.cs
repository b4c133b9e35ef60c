/*
 * The four paint channels for which the export presets choose a suffix.
 */
namespace MechaPaint.AssetForge
{
    public enum PaintChannel
    {
        Albedo,
        Normal,
        Rough,
        Metallic,
    }
}
