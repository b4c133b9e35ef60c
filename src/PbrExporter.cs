using System.IO;
using UnityEngine;
using MechaPaint.AssetForge;
using MechaPaint.PBR;

/// <summary>
/// PBR export for one engine, composed on top of the paint system. For each submesh it takes
/// the composite from LayeredTextureExporter.GetSubmeshComposite and produces the maps the
/// chosen engine's preset asks for:
///
///   * paint              : the composite as drawn (albedo / base color).
///   * normal             : a normal derived from the paint.
///   * roughness          : from the paint over a base roughness (or smoothness).
///   * metallic           : a solid gray driven by the metalness setting.
///
/// Everything goes through TextureExporter.ExportNamedTexturesAsk, so the user picks
/// where the set is saved.
/// </summary>
public class PbrExporter : MonoBehaviour
{
    [Header("References")]
    public PaintEngine paintEngine;
    public LayeredTextureExporter layeredExporter;
    public TextureExporter textureExporter;
    public AppManager appManager;
    public StatusBarController statusBar;

    [Tooltip("Tells the save nudge a set just went out, so it does not keep prodding.")]
    public ExportDirtyTracker exportDirty;

    [Header("Derivation")]
    [Tooltip("How hard the paint perturbs the derived normal map.")]
    public float normalStrength = 4.0f;

    [Tooltip("Where roughness sits before the paint's brightness is added. 0.6 reads as a painted, " +
             "slightly rough surface; 1.0 is matte, 0.3 is glossy.")]
    public float baseRoughness = 0.6f;

    [Tooltip("Fine-grain detail in roughness. 0 keeps it flat.")]
    public float roughnessDetail = 0f;

    [Tooltip("Gray written to the metallic channel: one value for the whole atlas, 0 dielectric, 1 metal.")]
    public float metalness = 0f;

    [Tooltip("Route derivation through the quality map path. Off by default.")]
    public bool useQualityMaps = false;

    /// <summary>
    /// Export the current paint as a set for <paramref name="engine"/>: the paint plus the maps
    /// that engine's preset exports (see PBRExportPreset). Every submesh is processed.
    /// </summary>
    public void ExportSet(TargetEngine engine)
    {
        if (paintEngine == null || layeredExporter == null || textureExporter == null)
        {
            Report("PBR export: not wired up.", true);
            return;
        }
        if (!paintEngine.isPainting)
        {
            Report("PBR export: paint something first.", true);
            return;
        }

        int submeshCount = paintEngine.GetSubmeshCount();
        if (submeshCount <= 0)
        {
            Report("PBR export: no paintable submeshes.", true);
            return;
        }

        // This is a static switch, so it stays set for every later PBRMapGen caller until the next
        // export changes it.
        PBRMapGen.useQualityPath = useQualityMaps;

        // Prefixes like "_1" and "_2" are added only when there is more than one submesh; a single
        // submesh gets bare suffixes.
        bool multiSubmesh = submeshCount > 1;
        bool dxNormal = PBRExportPreset.FlipNormalGreen(engine);
        bool smoothness = PBRExportPreset.WritesSmoothness(engine);

        var textures = new System.Collections.Generic.List<Texture2D>();
        var names = new System.Collections.Generic.List<string>();

        // Each submesh composite is the paint map and the source for the derived maps.
        for (int i = 0; i < submeshCount; i++)
        {
            // A submesh whose composite cannot be built is skipped, and the other submeshes still
            // export.
            Texture2D composite = layeredExporter.GetSubmeshComposite(i, false);
            if (composite == null) continue;

            string prefix = multiSubmesh ? "_" + (i + 1) : "";

            // Track whether the albedo entered the set: if it did not, the composite is only a
            // source for the derived maps and is destroyed afterwards.
            bool albedoInSet = false;
            if (PBRExportPreset.Exports(engine, PaintChannel.Albedo))
            {
                // The composite itself goes into the list, so it must not be destroyed while the
                // set is being written.
                textures.Add(composite);
                names.Add(prefix + PBRExportPreset.Suffix(engine, PaintChannel.Albedo));
                albedoInSet = true;
            }
            if (PBRExportPreset.Exports(engine, PaintChannel.Normal))
            {
                // Every derived map is read from the composite, so the composite must stay alive
                // until these calls return.
                textures.Add(PBRMapGen.NormalFromAlbedo(composite, normalStrength, dxNormal));
                names.Add(prefix + PBRExportPreset.Suffix(engine, PaintChannel.Normal));
            }
            if (PBRExportPreset.Exports(engine, PaintChannel.Rough))
            {
                // Smoothness engines: write 1 - roughness.
                float r = smoothness ? 1f - baseRoughness : baseRoughness;
                textures.Add(PBRMapGen.RoughnessFromAlbedo(composite, r, roughnessDetail, smoothness));
                names.Add(prefix + PBRExportPreset.Suffix(engine, PaintChannel.Rough));
            }
            if (PBRExportPreset.Exports(engine, PaintChannel.Metallic))
            {
                // Metallic is always the slider value.
                textures.Add(PBRMapGen.SolidGray(composite.width, composite.height, metalness));
                names.Add(prefix + PBRExportPreset.Suffix(engine, PaintChannel.Metallic));
            }

            // A composite kept for albedo is handed on with the set and is not destroyed here.
            if (!albedoInSet && composite != null) Destroy(composite);
        }

        // This is reached when every composite was null or the preset exports no channels.
        if (textures.Count == 0)
        {
            Report("PBR export: nothing to write.", true);
            return;
        }

        // The name falls back to Texture_PBR when no model name is known.
        string baseName = appManager != null && !string.IsNullOrEmpty(appManager.currentModelName)
            ? appManager.currentModelName + "_PBR"
            : "Texture_PBR";

        if (!textureExporter.ExportNamedTexturesAsk(textures, names, baseName, true,
                out string directory, out string fileStem))
        {
            Report("PBR export cancelled - nothing was written.", false);
            return;
        }

        if (exportDirty != null)
            exportDirty.MarkExported(Path.Combine(directory, fileStem) + "_*.png");

        Report($"PBR set exported for {engine} - {PBRExportPreset.Hint(engine)}", false);
    }

    private void Report(string message, bool isError)
    {
        if (isError) Debug.LogWarning($"[PbrExporter] {message}");
        else Debug.Log($"[PbrExporter] {message}");

        if (statusBar != null)
            statusBar.SetStatus(message);
    }
}
