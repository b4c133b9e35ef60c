using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Reads model files into GameObjects (.obj through the native fast OBJ bridge, .lwo through the
/// LWO3 reader) and holds the current model. Loading itself goes through AppManager.
/// </summary>
public class ModelImporter : MonoBehaviour
{
    public bool createFastObjCollider;
    public FastObjImporter.AxisConversion fastObjAxisConversion = FastObjImporter.AxisConversion.FlipX;
    public bool importFastObjTextures = true;
    public bool importLwoTextures = true;
    public bool lwoFlipV;
    public bool lwoFlipWinding;

    // Set by AppManager.LateInit, so LoadModel takes the app's one load path.
    public AppManager appManager;
    public GameObject currentModel;
    public string currentFilePath;

    public event Action<GameObject> OnModelLoaded;

    public void LoadModel(string path)
    {
        if (appManager != null) { appManager.LoadModelFromPath(path); return; }
        string error;
        var model = Import(path, out error);
        if (model == null) { Debug.LogWarning("[ModelImporter] Could not load " + path + ": " + error); return; }
        SetCurrent(model, path);
    }

    public void SetCurrent(GameObject model, string path)
    {
        currentModel = model;
        currentFilePath = path;
        if (OnModelLoaded != null) OnModelLoaded(model);
    }

    /// <summary>Reads the file into a new model; null with the reason in error when it cannot.</summary>
    public GameObject Import(string path, out string error)
    {
        error = null;
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
        {
            error = "The file was not found.";
            return null;
        }
        string ext = Path.GetExtension(path).ToLowerInvariant();
        if (ext == ".obj")
            return FastObjImporter.Load(path, fastObjAxisConversion, createFastObjCollider, importFastObjTextures, out error);
        if (ext == ".lwo")
            return LwoImporter.Load(path, lwoFlipV, lwoFlipWinding, out error);
        error = "Models of type '" + ext + "' cannot be opened in this build; open an .obj or .lwo file.";
        return null;
    }

    public static Material NewMaterial(string name)
    {
        var mat = new Material(Shader.Find("Standard"));
        mat.name = name;
        return mat;
    }

    /// <summary>A root named after the model with one child holding the mesh, its materials and optionally a collider.</summary>
    public static GameObject BuildModel(string name, Mesh mesh, Material[] materials, bool addCollider)
    {
        var root = new GameObject(name);
        var child = new GameObject(mesh.name);
        child.transform.SetParent(root.transform, false);
        child.AddComponent<MeshFilter>().sharedMesh = mesh;
        child.AddComponent<MeshRenderer>().sharedMaterials = materials;
        if (addCollider) child.AddComponent<MeshCollider>().sharedMesh = mesh;
        return root;
    }
}
