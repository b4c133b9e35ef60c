using System.Collections.Generic;
using System.IO;
using UnityEngine;
using XDPaint;

/// <summary>
/// Layered painting = one PaintManager (material) per submesh, each carrying a layer list.
/// There is no single composited atlas to export, so this resolves the right textures per
/// submesh and hands them to TextureExporter, which writes one file each through the
/// destination dialog with per-type filenames.
///
/// Three modes, mirroring the single-layer exporter:
///   * Export(allSubmeshes, merge)  - one-shot; asks once and clears the link.
///   * ExportToLink()               - re-writes the same file (post-edit sync, no dialog).
///   * Export(..., keepLink=true)   - the chooser's "Choose file and save": writes ONCE and
///                                    keeps the link armed so later edits write straight back.
/// Merge bakes each submesh's composited stack to one image (suffix = submesh name when there
/// is more than one submesh); layers write one image per layer per submesh (suffix = submesh
/// name plus _L and the layer's position when any submesh has more than one layer).
/// </summary>
public class LayeredTextureExporter : MonoBehaviour
{
    public PaintEngine paintEngine;
    public TextureExporter textureExporter;
    public AppManager appManager;
    public UVPreviewController uvPreview;
    public TextureExportLink exportLink;   // optional ("export any file" live link)
    public ExportDirtyTracker exportDirty; // optional ("save to model" dirty flag)

    public void Export(bool allSubmeshes, bool merge)
    {
        Export(allSubmeshes, merge, false);
    }

    public void Export(bool allSubmeshes, bool merge, bool keepLink)
    {
        var textures = new List<Texture2D>();
        var suffixes = new List<string>();
        string modelName, firstMesh;
        if (!Gather(allSubmeshes, merge, textures, suffixes, out modelName, out firstMesh)) return;

        string folder, stem;
        if (!textureExporter.ExportNamedTexturesAsk(textures, suffixes, modelName, firstMesh, true, out folder, out stem)) return;

        // The dirty tracker always records "<stem>.png" in the chosen folder, even when several
        // suffixed files were written.
        if (exportDirty != null)
            exportDirty.MarkExported(Path.Combine(folder, stem + ".png"));

        if (exportLink == null) return;
        // keepLink stores the folder, stem and settings so ExportToLink can rewrite them later.
        // Without keepLink the link is cleared, so a one-shot export cancels any earlier live
        // link.
        if (keepLink)
            exportLink.Arm(folder, stem, allSubmeshes, merge);
        else
            exportLink.Clear();
    }

    // Re-export to the linked file with the link's submesh/merge settings, no dialog.
    public bool ExportToLink()
    {
        if (exportLink == null || !exportLink.HasTarget()) return false;

        var textures = new List<Texture2D>();
        var suffixes = new List<string>();
        string modelName, firstMesh;
        if (!Gather(exportLink.allSubmeshes, exportLink.merge, textures, suffixes, out modelName, out firstMesh)) return false;

        // This uses the settings stored when the link was armed, not the current dropdown, so
        // later writes match the files the user originally chose.
        bool ok = textureExporter.ExportNamedTexturesToFolder(textures, suffixes, exportLink.stem, exportLink.folder, true, firstMesh);
        if (ok && exportDirty != null) exportDirty.MarkExported(exportLink.TargetFullPath());
        return ok;
    }

    // One-shot merged export of the currently displayed submesh, routed through the same
    // destination-dialog path as the layered export. Returns false if not painting or no
    // dialog happened.
    public bool ExportVisibleSubmeshOnce()
    {
        var textures = new List<Texture2D>();
        var suffixes = new List<string>();
        string modelName, firstMesh;
        if (!Gather(false, true, textures, suffixes, out modelName, out firstMesh)) return false;

        string folder, stem;
        // Unlike Export, this passes the submesh name as the model name, does not touch the export
        // link and does not mark the dirty tracker.
        return textureExporter.ExportNamedTexturesAsk(textures, suffixes, firstMesh, firstMesh, true, out folder, out stem);
    }

    // Resolve the textures + filename suffixes. One shared routine for the Layered dropdown and
    // the live link, so a chooser write, a live re-write and a one-shot export can never
    // disagree. Returns false when not painting / nothing paintable.
    bool Gather(bool allSubmeshes, bool merge, List<Texture2D> textures, List<string> suffixes,
                out string modelName, out string firstSubmeshName)
    {
        modelName = "Texture";
        firstSubmeshName = "Texture";

        if (paintEngine == null || textureExporter == null || !paintEngine.isPainting)
        {
            Debug.LogWarning("[LayeredTextureExporter] Not painting / not wired - nothing to export.");
            return false;
        }

        // Internal/assigned name only (subname), never the Scene Manager display label.
        modelName = appManager != null && !string.IsNullOrEmpty(appManager.currentModelName)
            ? appManager.currentModelName : "Texture";

        // Which paintable slots to export, then name each ONCE and share that name across
        // the merge / each-layer modes (layers of one submesh differ only by their _L suffix).
        var indices = new List<int>();
        var pms = ResolveSubmeshes(allSubmeshes, indices);
        if (pms.Count == 0) { Debug.LogWarning("[LayeredTextureExporter] No paintable submeshes found."); return false; }

        // Submesh suffixes appear only when more than one submesh is exported, so a single-submesh
        // export writes a bare stem.
        bool multi = pms.Count > 1;
        var names = ResolveSubmeshNames(indices);
        firstSubmeshName = names.Count > 0 ? names[0] : modelName;

        // Undo recording is switched off while textures are read back, so the extra renders below
        // (and any hide/unhide toggling) leave no undo entries. The finally block turns it back on
        // even if a read throws.
        bool undoWasEnabled = paintEngine != null;
        if (undoWasEnabled) paintEngine.SetUndoRecordingEnabled(false);
        try
        {
            if (merge)
            {
                for (int i = 0; i < pms.Count; i++)
                {
                    Texture2D baked = CompositeSubmesh(pms[i], false);
                    // A submesh whose composite comes back null is skipped. Its name is still
                    // counted in `multi`, so the remaining files keep their submesh suffix.
                    if (baked == null) continue;
                    string name = multi ? "_" + names[i] : "";
                    textures.Add(baked); suffixes.Add(name);
                }
            }
            else
            {
                int maxLayers = 0;
                var layerIdx = new List<List<int>>();
                for (int i = 0; i < pms.Count; i++)
                {
                    var inc = IncludedLayerIndices(pms[i], false);
                    layerIdx.Add(inc);
                    if (inc.Count > maxLayers) maxLayers = inc.Count;
                }
                // The _L suffix depends on the largest included layer count across all exported
                // submeshes. If any submesh has two or more layers, every layer file gets _L, even
                // from a one-layer submesh, so names stay uniform. Example: submeshes with 1 and 3
                // layers give "_A_L1", "_B_L1", "_B_L2", "_B_L3".
                bool anyMultiLayer = maxLayers > 1;

                for (int i = 0; i < pms.Count; i++)
                {
                    var inc = layerIdx[i];
                    for (int l = 0; l < inc.Count; l++)
                    {
                        Texture2D baked = ReadLayer(pms[i], inc[l]);
                        if (baked == null) continue;
                        string name = (multi ? "_" + names[i] : "")
                                    + (anyMultiLayer ? "_L" + (l + 1) : "");
                        textures.Add(baked); suffixes.Add(name);
                    }
                }
            }
        }
        finally
        {
            if (undoWasEnabled) paintEngine.SetUndoRecordingEnabled(true);
        }

        // Returns false when every read came back null, even though painting was active.
        return textures.Count > 0;
    }

    // The paint managers to export. allSubmeshes = every paintable submesh; otherwise just the
    // currently displayed one. Fills `indices` with the positional slot of each returned
    // manager - for the per-submesh filename that's unambiguous even when two submeshes share
    // a material.
    List<PaintManager> ResolveSubmeshes(bool allSubmeshes, List<int> indices)
    {
        var result = new List<PaintManager>();
        if (allSubmeshes)
        {
            for (int i = 0; i < paintEngine.activePaintManagers.Count; i++)
            {
                var pm = paintEngine.activePaintManagers[i];
                // Slots that are null, uninitialised or lack a layers controller are skipped.
                // Their index is not added, so names[i] stays paired with pms[i].
                if (pm != null && pm.Initialized && pm.LayersController != null) { result.Add(pm); if (indices != null) indices.Add(i); }
            }
            return result;
        }
        int idx = 0;
        // Without a preview panel this falls back to slot 0. The slot is recorded as given, so
        // names line up with the positional index and not with a material.
        if (uvPreview != null && uvPreview.previewPanel != null) idx = uvPreview.previewPanel.currentSubmeshIndex;
        var cur = paintEngine.GetPaintManagerByIndex(idx);
        if (cur != null && cur.Initialized && cur.LayersController != null) { result.Add(cur); if (indices != null) indices.Add(idx); }
        return result;
    }

    // One name per resolved submesh, uniquified in order, from the positional slot.
    List<string> ResolveSubmeshNames(List<int> indices)
    {
        var result = new List<string>();
        var taken = new HashSet<string>();
        for (int i = 0; i < indices.Count; i++)
        {
            int idx = indices[i];
            // When no mesh name part is available, the name falls back to the 1-based slot number,
            // so slot 0 becomes "1".
            string raw = ExportFileNamer.MeshNamePart(paintEngine.GetProperSubmeshName(idx))
                      ?? (idx + 1).ToString();
            // Uniquify is fed the running `taken` set, so two submeshes with the same mesh name
            // still get distinct file suffixes. Order matters: the first keeps the plain name.
            result.Add(ExportFileNamer.Uniquify(raw, taken));
        }
        return result;
    }

    // Layer indices that contribute to the output. Hidden layers are normally excluded;
    // `allLayers` includes them regardless. Returns them in stack order.
    List<int> IncludedLayerIndices(PaintManager pm, bool allLayers)
    {
        var result = new List<int>();
        var controller = pm.LayersController;
        if (controller == null || controller.Layers == null) return result;
        for (int i = 0; i < controller.Layers.Count; i++)
        {
            var layer = controller.Layers[i];
            // Layers without a RenderTexture are left out even when allLayers is set, because
            // ReadLayer could not read them.
            if (layer == null || layer.RenderTexture == null) continue;
            if (allLayers || layer.Enabled) result.Add(i);
        }
        return result;
    }

    // One submesh's composited stack - the single texture the Merge export renders.
    // allLayers ignores per-layer hide; either way each layer is returned to its prior state.
    // Requires paint engine + a valid submesh position. Null when the stack is empty.
    public Texture2D GetSubmeshComposite(int positional, bool allLayers)
    {
        if (paintEngine == null) return null;
        var pm = paintEngine.GetPaintManagerByIndex(positional);
        if (pm == null) return null;
        return CompositeSubmesh(pm, allLayers);
    }

    Texture2D CompositeSubmesh(PaintManager pm, bool allLayers)
    {
        var controller = pm.LayersController;
        if (controller == null || controller.Layers == null || controller.Layers.Count == 0) return null;

        bool[] saved = null;
        if (allLayers)
        {
            // Each layer's Enabled flag is saved, all layers are forced on, and the manager
            // renders again so the result texture includes the hidden layers.
            saved = new bool[controller.Layers.Count];
            for (int i = 0; i < controller.Layers.Count; i++)
            {
                saved[i] = controller.Layers[i].Enabled;
                controller.Layers[i].Enabled = true;
            }
            pm.Render();
        }

        Texture2D result = pm.GetResultTexture(true);

        if (saved != null)
        {
            // Afterwards the flags are restored and the stack renders once more, so the on-screen
            // stack looks as it did before. The bound check on both lengths guards against the
            // layer count changing in between.
            for (int i = 0; i < controller.Layers.Count && i < saved.Length; i++)
                controller.Layers[i].Enabled = saved[i];
            pm.Render();
        }
        return result;
    }

    // Reads any layer's own RenderTexture back into a new Texture2D.
    public static Texture2D ReadLayer(PaintManager pm, int layerIndex)
    {
        var controller = pm.LayersController;
        if (controller == null || controller.Layers == null || layerIndex < 0 || layerIndex >= controller.Layers.Count) return null;
        RenderTexture rt = controller.Layers[layerIndex].RenderTexture;
        if (rt == null) return null;

        // ReadPixels copies from whichever render texture is active. The previous active texture
        // is put back afterwards so other rendering is not redirected. The result is always
        // ARGB32, without mipmaps, at the layer's own size.
        Texture2D tex = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = rt;
        tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0, false);
        tex.Apply();
        RenderTexture.active = previous;
        return tex;
    }
}
