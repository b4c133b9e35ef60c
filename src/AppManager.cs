/*
 * Owns the Viewing/Painting state and routes every model source into Adopt. A picked file goes
 * through ModelImporter, generated shapes go through LoadShape, and a rebuilt model goes in
 * directly. Adopt clears the old model, adds colliders, optionally scales and grounds the model,
 * and registers it with the importer. It then switches to Painting and sets up paint managers,
 * either at once or after the resolution dialog answers. LateInit should run before loading, so
 * the importer points back here and a saved resolution applies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TriLibCore.SFB;
using UnityEngine;

/// <summary>
/// App state and the one model load path: a model file, a starter shape or a rebuilt model becomes
/// the current model, the app goes to Painting and the paint engine gets its paint managers.
/// </summary>
public class AppManager : MonoBehaviour
{
    public enum AppState { Viewing, Painting }

    public AppState currentState = AppState.Viewing;
    /// <summary>
    /// Raised only when the state actually changes. A load while painting raises Viewing and then
    /// Painting.
    /// </summary>
    public event Action<AppState> OnStateChanged;

    public ModelImporter modelImporter;
    public PaintEngine paintEngine;
    public TextureExporter textureExporter;
    public OrbitCamera orbitCamera;
    public LODResolver lodResolver;
    public MaterialSmoothnessReset materialSmoothnessReset;
    public MeshBaseColorReset meshBaseColorReset;
    public SpecialMaterialCleanup specialMaterialCleanup;
    public MeshNormalFixer meshNormalFixer;
    public MeshOrientationController meshOrientation;
    public ImportErrorDialogController importErrorDialog;
    public ResolutionChoiceDialogController resolutionDialog;
    public ColliderBaker colliderBaker;
    public ColliderBakeDialogController colliderBakeDialog;
    public ModelAnimationController modelAnimation;
    public AnimationPoseLocker poseLocker;
    public SkinnedMeshSnapshot skinnedSnapshot;
    public ProjectManager projectManager;

    // Imported models are scaled to this height and set on the ground unless these are turned off.
    public bool autoNormalizeHeight = true;
    public bool groundModelOnImport = true;
    /// <summary>
    /// The canvas size, which LateInit replaces with a saved preference and the resolution dialog
    /// replaces with the user's choice.
    /// </summary>
    public int defaultResolution = 2048;
    /// <summary>
    /// A one-shot flag that each load attempt clears, whether it succeeds or fails.
    /// </summary>
    public bool askResolutionOnNextLoad;
    public string currentModelName;

    public void LateInit()
    {
        if (modelImporter != null) modelImporter.appManager = this;
        if (UserPreferences.HasPaintResolution()) defaultResolution = UserPreferences.GetPaintResolution(defaultResolution);
    }

    public void ImportModel()
    {
        var items = StandaloneFileBrowser.OpenFilePanel("Open Model", "", new[] { new ExtensionFilter("3D Models",
            "fbx", "obj", "lwo", "gltf", "glb", "stl", "ply", "3mf", "usd", "usda", "usdc") }, false);
        // Only the first picked item is loaded, and only if it carries data.
        if (items != null && items.Count > 0 && items[0] != null && items[0].HasData) LoadModelFromPath(items[0].Name);
    }

    public void LoadModelFromPath(string path)
    {
        string error;
        // On failure Import returns null and puts the reason in error.
        var model = modelImporter.Import(path, out error);
        if (model == null)
        {
            string message = "Could not open " + Path.GetFileName(path) + ": " + error;
            Debug.LogWarning("[AppManager] " + message);
            if (importErrorDialog != null) importErrorDialog.Show("Import failed", message);
            // A failed load also drops the resolution request, so the next load won't ask.
            askResolutionOnNextLoad = false;
            return;
        }
        Adopt(model, path, Path.GetFileNameWithoutExtension(path), true);
    }

    /// <summary>The UV-rebuilt model comes placed already; it replaces the current one as it is.</summary>
    public void LoadRebuiltModel(GameObject root, string objPath)
    {
        // Passing place=false keeps the rebuilt model's own scale and position.
        if (root != null) Adopt(root, objPath, Path.GetFileNameWithoutExtension(objPath), false);
    }

    public void ClearScene()
    {
        // Paint managers are cleared before their model is destroyed.
        if (paintEngine != null) paintEngine.ClearPaintManagers();
        if (modelImporter != null && modelImporter.currentModel != null)
        {
            // Unity's Destroy takes effect at the end of the frame. The importer's references are
            // cleared now, so nothing still points at the old model.
            Destroy(modelImporter.currentModel);
            modelImporter.currentModel = null;
            modelImporter.currentFilePath = null;
        }
        currentModelName = null;
        SetState(AppState.Viewing);
    }

    void Adopt(GameObject model, string path, string modelName, bool place)
    {
        ClearScene();
        // Painting finds the surface by raycasts, so every mesh gets a collider.
        foreach (var filter in model.GetComponentsInChildren<MeshFilter>(true))
            if (filter.GetComponent<MeshCollider>() == null)
                filter.gameObject.AddComponent<MeshCollider>().sharedMesh = filter.sharedMesh;
        // Placement happens before the model is registered and the paint managers are built.
        if (place) Place(model);
        currentModelName = modelName;
        modelImporter.SetCurrent(model, path);
        SetState(AppState.Painting);
        // A flagged load asks for the canvas size; the choice is remembered for later loads.
        bool ask = askResolutionOnNextLoad && resolutionDialog != null;
        // The flag is cleared before the dialog opens, so the request is used up even if the
        // dialog is never answered.
        askResolutionOnNextLoad = false;
        if (ask) resolutionDialog.Ask(defaultResolution, size =>
        {
            defaultResolution = size;
            UserPreferences.SavePaintResolution(size);
            // If another model was loaded before the answer came, the old model is not set up.
            // Only the size preference is kept.
            if (paintEngine != null && modelImporter.currentModel == model) paintEngine.SetupPaintManagers(model, size);
        });
        else if (paintEngine != null) paintEngine.SetupPaintManagers(model, defaultResolution);
    }

    void Place(GameObject model)
    {
        // Bounds are merged from each mesh's own local bounds, starting from the first mesh found.
        bool any = false;
        Bounds bounds = new Bounds();
        foreach (var filter in model.GetComponentsInChildren<MeshFilter>(true))
        {
            if (filter.sharedMesh == null) continue;
            if (!any) bounds = filter.sharedMesh.bounds; else bounds.Encapsulate(filter.sharedMesh.bounds);
            any = true;
        }
        if (!any) return;
        // For a model 2 units tall with min.y of -1, the scale is 0.5 and the model is moved up
        // 0.5, which puts its base at y=0. A model with zero height keeps scale 1.
        float scale = autoNormalizeHeight && bounds.size.y > 0f ? 1f / bounds.size.y : 1f;
        model.transform.localScale = Vector3.one * scale;
        if (groundModelOnImport) model.transform.position = new Vector3(0f, -bounds.min.y * scale, 0f);
    }

    void SetState(AppState state)
    {
        if (currentState == state) return;
        currentState = state;
        if (OnStateChanged != null) OnStateChanged(state);
    }

    public void LoadSquare()
    {
        var b = new ShapeBuilder();
        // A unit square centred on the origin, facing -Z because Cross(up, right) points that way.
        b.Quad(new Vector3(-0.5f, -0.5f, 0f), Vector3.right, Vector3.up, new Rect(0f, 0f, 1f, 1f));
        LoadShape("Square", b, "Square");
    }

    public void LoadBox()
    {
        var b = new ShapeBuilder();
        AddBox(b, new Bounds(Vector3.zero, Vector3.one));
        LoadShape("Box", b, "Box");
    }

    /// <summary>Boxes, each its own named submesh, loaded as one model.</summary>
    public void LoadBlocks(string modelName, Bounds[] parts, string[] partNames)
    {
        var b = new ShapeBuilder();
        // partNames needs a name for each part. Even with no parts, the single empty submesh still
        // reads partNames[0].
        for (int i = 0; i < parts.Length; i++)
        {
            // The first part uses the submesh the builder starts with. Each later part opens a new
            // one.
            if (i > 0) b.subMeshes.Add(new List<int>());
            AddBox(b, parts[i]);
        }
        LoadShape(modelName, b, partNames);
    }

    static void AddBox(ShapeBuilder b, Bounds box)
    {
        // Each face gets its own cell of a 3x2 UV grid, so paint on one face stays there.
        Vector3[] rights = { Vector3.right, Vector3.left, Vector3.forward, Vector3.back, Vector3.right, Vector3.right };
        Vector3[] ups = { Vector3.up, Vector3.up, Vector3.up, Vector3.up, Vector3.forward, Vector3.back };
        for (int i = 0; i < 6; i++)
        {
            // The normals come out as -Z, +Z, +X, -X, +Y and -Y in turn, so every face points
            // outward.
            Vector3 normal = Vector3.Cross(ups[i], rights[i]);
            // Face i takes column i%3 and row i/3. Face 4, for example, starts at (1/3+0.01,
            // 0.51). The 0.01 inset leaves a gap between neighbouring cells.
            var cell = new Rect((i % 3) / 3f + 0.01f, (i / 3) / 2f + 0.01f, 1f / 3f - 0.02f, 0.5f - 0.02f);
            // For face 0 of a unit box, (normal - right - up) is (-1,-1,-1), so its corner is
            // (-0.5,-0.5,-0.5).
            b.Quad(box.center + Vector3.Scale(normal - rights[i] - ups[i], box.size) * 0.5f,
                Vector3.Scale(rights[i], box.size), Vector3.Scale(ups[i], box.size), cell);
        }
    }

    public void LoadSphere()
    {
        // 48 by 24 segments give a grid of 49 by 25 vertices. The grid has one extra column so the
        // seam can take u=1.
        const int lon = 48, lat = 24;
        var b = new ShapeBuilder();
        for (int y = 0; y <= lat; y++)
            for (int x = 0; x <= lon; x++)
            {
                // The seam column and the poles sit exactly on their partners, so the sphere is closed.
                float theta = Mathf.PI * y / lat, phi = 2f * Mathf.PI * (x % lon) / lon, r = y % lat == 0 ? 0f : Mathf.Sin(theta);
                // Radius 0.5 gives a sphere one unit across, with v=1 at the top pole.
                b.verts.Add(new Vector3(r * Mathf.Cos(phi), Mathf.Cos(theta), r * Mathf.Sin(phi)) * 0.5f);
                b.uvs.Add(new Vector2((float)x / lon, 1f - (float)y / lat));
            }
        for (int y = 0; y < lat; y++)
            for (int x = 0; x < lon; x++)
            {
                // a is a vertex in row y and c is the vertex below it in row y+1.
                int a = y * (lon + 1) + x, c = a + lon + 1;
                // The pole rows drop the triangle that would have no area.
                if (y > 0) b.Tris.AddRange(new[] { a, a + 1, c + 1 });
                if (y < lat - 1) b.Tris.AddRange(new[] { a, c + 1, c });
            }
        LoadShape("Sphere", b, "Sphere");
    }

    /// <summary>Nine separate squares in a 3x3 grid, each its own submesh with the whole texture.</summary>
    public void LoadNineSquare()
    {
        var b = new ShapeBuilder();
        var names = new string[9];
        for (int i = 0; i < 9; i++)
        {
            if (i > 0) b.subMeshes.Add(new List<int>());
            // Squares are 0.3 wide and placed 0.35 apart, which leaves 0.05 gaps. Row i/3 steps
            // downward.
            b.Quad(new Vector3(-0.5f + (i % 3) * 0.35f, 0.2f - (i / 3) * 0.35f, 0f), Vector3.right * 0.3f, Vector3.up * 0.3f, new Rect(0f, 0f, 1f, 1f));
            names[i] = "Square " + (i + 1);
        }
        LoadShape("NineSquare", b, names);
    }

    void LoadShape(string modelName, ShapeBuilder b, params string[] subMeshNames)
    {
        var mesh = new Mesh();
        mesh.name = modelName;
        mesh.vertices = b.verts.ToArray();
        mesh.uv = b.uvs.ToArray();
        // Each triangle list becomes one submesh, with a material named from subMeshNames at the
        // same index.
        mesh.subMeshCount = b.subMeshes.Count;
        var materials = new Material[b.subMeshes.Count];
        for (int i = 0; i < materials.Length; i++)
        {
            mesh.SetTriangles(b.subMeshes[i].ToArray(), i);
            materials[i] = ModelImporter.NewMaterial(subMeshNames[i]);
        }
        // Each Quad has its own four vertices, so box faces get flat normals.
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        // Shapes have no file path and are scaled and grounded like imported models.
        Adopt(ModelImporter.BuildModel(modelName, mesh, materials, true), null, modelName, true);
    }

    class ShapeBuilder
    {
        public List<Vector3> verts = new List<Vector3>();
        public List<Vector2> uvs = new List<Vector2>();
        public List<List<int>> subMeshes = new List<List<int>> { new List<int>() };
        /// <summary>
        /// Triangles always go to the last submesh, so adding a list to subMeshes starts a new
        /// submesh.
        /// </summary>
        public List<int> Tris => subMeshes[subMeshes.Count - 1];

        // Corner, right and up edges; the face looks along Cross(up, right), corners wound clockwise.
        public void Quad(Vector3 corner, Vector3 right, Vector3 up, Rect uv)
        {
            int i = verts.Count;
            verts.AddRange(new[] { corner, corner + up, corner + up + right, corner + right });
            uvs.AddRange(new[] { new Vector2(uv.xMin, uv.yMin), new Vector2(uv.xMin, uv.yMax), new Vector2(uv.xMax, uv.yMax), new Vector2(uv.xMax, uv.yMin) });
            // Triangles (0,1,2) and (0,2,3) follow the corner order above.
            Tris.AddRange(new[] { i, i + 1, i + 2, i, i + 2, i + 3 });
        }
    }
}
