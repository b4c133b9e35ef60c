/*
 * Saves the open model and its paint into a project folder and loads such a folder back. SaveTo
 * and LoadFrom share the names built by LayerFile, MeshFile and DataFile and the fields of
 * ProjectData, so a change on one side needs the same change on the other. SaveTo writes the model
 * copy or OBJs and all images first, then project.txt. LoadFrom reads project.txt, loads the
 * model, then restores placement, layers, brush colour, export target, library textures,
 * favourites and transparency in that order. Both clear assetsDirty only when they succeed.
 */
using System.IO;
using UnityEngine;
using XDPaint.Core;
using XDPaint.Core.Layers;

public class ProjectManager : MonoBehaviour
{
    public AppManager appManager;
    public ModelImporter modelImporter;
    public LwoContentAnnouncer lwoContentAnnouncer;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public TransparencyMask transparencyMask;
    public PaintMask paintMask;
    public OrbitCamera orbitCamera;
    public ReferenceImageController referenceImages;
    public LiveRegionsStore liveRegionsStore;
    public SymmetrySettings symmetry;
    public ModelOpacityController modelOpacity;
    public MechaPaint.PBR.SubmeshBaseMaterialController baseMaterial;
    public ProjectionController projectionController;
    public MeshGhoster ghoster;
    public GhostPaintStore ghostStore;
    public TextureExportLink exportLink;
    public ExportDirtyTracker exportDirty;
    public LayeredTextureExporter layeredExporter;
    public ExportTargetSettings exportTargetSettings;
    public RobloxAvatarController robloxAvatar;
    public RobloxR15AvatarController r15Avatar;
    public PolytoriaAvatarController polytoriaAvatar;
    public MechaPaint.SpherePainter.SphericalPainterController sphericalPainter;
    public TextureLibraryManager textureLibrary;
    public SaveDirtySet saveDirty;
    public TextDecalManager textDecals;
    public ColorFavoritesController colorFavorites;

    /// <summary>
    /// Set by MarkAssetsDirty and cleared only at the end of a successful SaveTo or LoadFrom.
    /// </summary>
    public bool assetsDirty;
    /// <summary>
    /// LoadFrom treats a folder as a project only if this file exists in it.
    /// </summary>
    public const string DataFile = "project.txt";

    public void MarkAssetsDirty() { assetsDirty = true; }

    /// <summary>
    /// The layer index comes first, then the submesh position, so layer 2 of submesh 0 is
    /// "layer_2_0.png".
    /// </summary>
    static string LayerFile(int layer, int submesh) { return "layer_" + layer + "_" + submesh + ".png"; }
    /// <summary>
    /// Takes the position in the paint manager list, not the SubMesh index, so the second manager
    /// writes "mesh_1.obj".
    /// </summary>
    static string MeshFile(int submesh) { return "mesh_" + submesh + ".obj"; }
    /// <summary>
    /// These names are matched against appManager.currentModelName. LoadFrom has one loader branch
    /// per name, so adding a starter here also needs a branch there.
    /// </summary>
    static readonly string[] Starters = { "Square", "Box", "Sphere", "NineSquare" };

    // The project folder: ProjectData's text, a copy of the model file, each layer's pixels per
    // submesh and the library textures as PNG.
    public bool SaveTo(string folder)
    {
        // A save needs a loaded model and at least one paint manager; otherwise nothing on disk is
        // touched.
        var model = modelImporter != null ? modelImporter.currentModel : null;
        var managers = paintEngine != null ? paintEngine.activePaintManagers : null;
        if (model == null || managers == null || managers.Count == 0)
        {
            Debug.LogWarning("[ProjectManager] Nothing to save: load a model first.");
            return false;
        }
        Directory.CreateDirectory(folder);
        // Removes layer, texture and mesh files from an earlier save into this folder, so one that
        // had more layers, submeshes or textures leaves none behind. The model copy and
        // project.txt are not removed; they are overwritten later.
        foreach (string pattern in new[] { "layer_*.png", "tex_*.png", "mesh_*.obj" })
            foreach (var old in Directory.GetFiles(folder, pattern)) File.Delete(old);
        // The project name is the folder's name without its extension, so "Robot.mpaint" gives
        // "Robot".
        var data = new ProjectData { projectName = Path.GetFileNameWithoutExtension(folder) };
        string src = modelImporter.currentFilePath;
        // The model is recorded in one of three ways, in this order: a copy of its source file,
        // the name of a starter shape, or one OBJ per submesh.
        if (!string.IsNullOrEmpty(src) && File.Exists(src))
        {
            data.sourceModelPath = src;
            data.sourceModelFileName = Path.GetFileName(src);
            string copy = Path.Combine(folder, data.sourceModelFileName);
            // This skips the copy when the folder already holds the source file, for example a
            // project saved again into the folder it was loaded from. File.Copy cannot copy a file
            // onto itself.
            if (Path.GetFullPath(copy) != Path.GetFullPath(src)) File.Copy(src, copy, true);
        }
        else if (appManager != null && System.Array.IndexOf(Starters, appManager.currentModelName) >= 0) data.starterKind = appManager.currentModelName;
        else
            // A model with no file of its own (a UV rebuild in several files): each submesh as an OBJ.
            for (int s = 0; s < managers.Count; s++)
            {
                var r = managers[s].ObjectForPainting.GetComponent<Renderer>();
                var mats = r.sharedMaterials;
                int sub = managers[s].SubMesh;
                // The name comes from the renderer's material at this manager's SubMesh index, or
                // "Submesh 0", "Submesh 1"… when there is none. LoadFrom later uses these names
                // for the rebuilt children.
                data.meshNames.Add(sub < mats.Length && mats[sub] != null ? mats[sub].name : "Submesh " + s);
                // The matrix maps renderer-local points into the model root's local space; it is
                // applied right to left, so the renderer's localToWorld runs first. The posed mesh
                // is written, and flipX is true to match the flipX that LoadFrom passes to
                // BuildModelFromObjPaths.
                ProjectMeshIO.WriteSubmeshObj(PaintEngine.GetPaintManagerPosedMesh(managers[s]), sub,
                    model.transform.worldToLocalMatrix * r.transform.localToWorldMatrix, Path.Combine(folder, MeshFile(s)), null, null, true);
            }
        // The placement is stored as local values relative to the model's parent, and LoadFrom
        // sets it back the same way.
        data.modelPosition = model.transform.localPosition;
        data.modelRotation = model.transform.localRotation;
        data.modelScale = model.transform.localScale;
        data.submeshCount = managers.Count;
        data.brushColor = paintEngine.brushColor;
        if (exportTargetSettings != null) data.exportTarget = exportTargetSettings.target.ToString();
        // Layer names, opacity, blend and visibility come from the first manager's stack only, and
        // LoadFrom applies this one list to every submesh.
        var stack = managers[0].LayersController;
        data.activeLayer = stack.ActiveLayerIndex;
        foreach (var l in stack.Layers)
            data.layers.Add(new ProjectData.LayerInfo { name = l.Name, opacity = l.Opacity, blend = (int)l.BlendingMode, visible = l.Enabled });
        for (int s = 0; s < managers.Count; s++)
            for (int i = 0; i < managers[s].LayersController.Layers.Count; i++)
            {
                var layer = (Layer)managers[s].LayersController.Layers[i];
                // Every layer overwrites these values, so the ones kept are the size of the last
                // layer of the last submesh.
                data.paintResolution = data.canvasWidth = layer.Width;
                data.canvasHeight = layer.Height;
                // This temporary texture exists only to encode the PNG and is destroyed right
                // after. Each layer gets its own, so no copy stays in memory.
                var tex = new Texture2D(layer.Width, layer.Height, TextureFormat.RGBA32, false);
                tex.SetPixels(layer.Pixels);
                tex.Apply();
                File.WriteAllBytes(Path.Combine(folder, LayerFile(i, s)), tex.EncodeToPNG());
                Destroy(tex);
            }
        if (textureLibrary != null)
            foreach (var tex in textureLibrary.textures)
            {
                // Built-in textures are skipped. Numbering follows the count already saved, not
                // the library position, so the third saved texture is "tex_2.png" even if
                // built-ins come before it.
                if (textureLibrary.IsBuiltIn(tex)) continue;
                var info = new ProjectData.TextureInfo { fileName = "tex_" + data.libraryTextures.Count + ".png", name = tex.name };
                File.WriteAllBytes(Path.Combine(folder, info.fileName), tex.EncodeToPNG());
                data.libraryTextures.Add(info);
            }
        if (colorFavorites != null)
            foreach (var f in colorFavorites.favorites)
                data.favorites.Add(new ProjectData.FavoriteInfo { color = f.color, stampIndex = f.stampIndex, preserveColor = f.preserveColor,
                    hasGradient = f.hasGradient, gradientStart = f.gradientStart, gradientEnd = f.gradientEnd, gradientFillMode = f.gradientFillMode });
        // Only the list of transparent submesh indices is stored.
        if (modelOpacity != null) data.transparentSubmeshes.AddRange(modelOpacity.transparentSubmeshes);
        // The data file is written after every image and mesh file.
        File.WriteAllText(Path.Combine(folder, DataFile), data.ToText());
        assetsDirty = false;
        return true;
    }

    // Loads the folder's model (its copy, else the original path, else the starter shape), then
    // puts back its placement, layers, library textures and favourites.
    public bool LoadFrom(string folder)
    {
        string file = Path.Combine(folder, DataFile);
        // The folder must hold project.txt, and an app manager must be assigned.
        if (!File.Exists(file) || appManager == null)
        {
            Debug.LogWarning("[ProjectManager] Not a project folder: " + folder);
            return false;
        }
        var data = ProjectData.Parse(File.ReadAllText(file));
        // With no stored file name the path stays empty; File.Exists returns false for it, so the
        // chain below moves on to the next option.
        string copy = data.sourceModelFileName.Length > 0 ? Path.Combine(folder, data.sourceModelFileName) : "";
        int keepRes = appManager.defaultResolution;
        if (data.paintResolution > 0) appManager.defaultResolution = data.paintResolution;
        // Sources are tried in this order: the folder's copy, the original path, a starter name,
        // then the rebuilt OBJs. Only the first that applies is loaded.
        if (File.Exists(copy)) appManager.LoadModelFromPath(copy);
        else if (File.Exists(data.sourceModelPath)) appManager.LoadModelFromPath(data.sourceModelPath);
        else if (data.starterKind == "Square") appManager.LoadSquare();
        else if (data.starterKind == "Box") appManager.LoadBox();
        else if (data.starterKind == "Sphere") appManager.LoadSphere();
        else if (data.starterKind == "NineSquare") appManager.LoadNineSquare();
        else if (data.meshNames.Count > 0)
        {
            var paths = new System.Collections.Generic.List<string>();
            // Paths are rebuilt with MeshFile in the same order SaveTo wrote them, and meshNames
            // supplies each child's name.
            for (int s = 0; s < data.meshNames.Count; s++) paths.Add(Path.Combine(folder, MeshFile(s)));
            appManager.LoadRebuiltModel(ProjectMeshIO.BuildModelFromObjPaths(paths, data.meshNames, data.projectName, true), folder);
        }
        // The default resolution is restored whether or not any branch loaded a model.
        appManager.defaultResolution = keepRes;
        var model = modelImporter != null ? modelImporter.currentModel : null;
        // Without a current model the load fails here, after the default resolution has already
        // been restored.
        if (model == null) return false;
        model.transform.localPosition = data.modelPosition;
        model.transform.localRotation = data.modelRotation;
        model.transform.localScale = data.modelScale;
        var managers = paintEngine.activePaintManagers;
        for (int s = 0; s < managers.Count; s++)
        {
            var stack = managers[s].LayersController;
            while (stack.Layers.Count < data.layers.Count) stack.AddNewLayer("Layer");
            for (int i = 0; i < data.layers.Count; i++)
            {
                var layer = (Layer)stack.Layers[i];
                var info = data.layers[i];
                layer.Name = info.name;
                layer.Opacity = info.opacity;
                layer.BlendingMode = (BlendingMode)info.blend;
                layer.Enabled = info.visible;
                // If a layer's PNG is missing, the layer keeps its restored name, opacity, blend
                // and visibility but no pixels, and Apply is skipped.
                var tex = ImageFileLoader.Load(Path.Combine(folder, LayerFile(i, s)));
                if (tex == null) continue;
                LayerManager.CopyImage(tex, layer);
                Destroy(tex);
                layer.Apply();
            }
            // The active layer is set only after every saved layer exists in this stack; then the
            // manager renders with the new contents.
            stack.SetActiveLayer(data.activeLayer);
            managers[s].Render();
        }
        paintEngine.SetBrushColor(data.brushColor);
        MechaPaint.AssetForge.TargetEngine target;
        // An empty or unknown target name fails TryParse and leaves the export target unchanged.
        if (exportTargetSettings != null && System.Enum.TryParse(data.exportTarget, out target)) exportTargetSettings.Set(target);
        if (textureLibrary != null)
        {
            // The library is cleared first, so afterwards it holds only this project's textures. A
            // texture missing on disk is skipped, and each loaded one gets back its saved name.
            textureLibrary.ClearAll();
            foreach (var info in data.libraryTextures)
            {
                var tex = ImageFileLoader.Load(Path.Combine(folder, info.fileName));
                if (tex == null) continue;
                tex.name = info.name;
                textureLibrary.AddRestoredTexture(tex);
            }
        }
        if (colorFavorites != null)
        {
            // Favourites are cleared first, then re-added in saved order.
            colorFavorites.ClearAll();
            foreach (var f in data.favorites)
                colorFavorites.AddRestored(f.color, f.stampIndex, f.preserveColor, f.hasGradient, f.gradientStart, f.gradientEnd, f.gradientFillMode);
        }
        if (modelOpacity != null)
            foreach (int i in data.transparentSubmeshes) modelOpacity.SetSubmeshTransparent(i, true);
        assetsDirty = false;
        return true;
    }
}
