/*
 * Per-engine rules for exported PBR maps: whether the normal map's green channel is flipped,
 * whether roughness is written as smoothness, the file suffix for each channel and a one-line
 * usage hint.
 */
namespace MechaPaint.AssetForge
{
    public static class PBRExportPreset
    {
        // Unreal reads DirectX-style normal maps (green down).
        public static bool FlipNormalGreen(TargetEngine engine) { return engine == TargetEngine.Unreal; }

        /// <summary>
        /// Only Unity gets smoothness, which matches its _Smoothness suffix; every other engine
        /// gets roughness.
        /// </summary>
        public static bool WritesSmoothness(TargetEngine engine) { return engine == TargetEngine.Unity; }

        public static bool Exports(TargetEngine engine, PaintChannel channel) { return true; }

        public static string Suffix(TargetEngine engine, PaintChannel channel)
        {
            switch (channel)
            {
                case PaintChannel.Albedo:
                    // Example: Unity gives _Albedo, Roblox gives _Color and any other engine gives
                    // _BaseColor.
                    return engine == TargetEngine.Unity ? "_Albedo" : engine == TargetEngine.Roblox ? "_Color" : "_BaseColor";
                case PaintChannel.Normal:
                    return "_Normal";
                case PaintChannel.Rough:
                    return engine == TargetEngine.Unity ? "_Smoothness" : "_Roughness";
                // Metallic, and any channel not matched above, lands here: _Metalness for Roblox
                // and _Metallic for any other engine.
                default:
                    return engine == TargetEngine.Roblox ? "_Metalness" : "_Metallic";
            }
        }

        public static string Hint(TargetEngine engine)
        {
            switch (engine)
            {
                case TargetEngine.Unity: return "use the maps in a Standard/Lit material (smoothness, OpenGL normals).";
                case TargetEngine.Unreal: return "use the maps in a material (roughness, DirectX normals).";
                case TargetEngine.Godot: return "use the maps in a StandardMaterial3D (roughness, OpenGL normals).";
                // Any engine not named above, Roblox included, gets this hint.
                default: return "use the maps in a SurfaceAppearance.";
            }
        }
    }
}
