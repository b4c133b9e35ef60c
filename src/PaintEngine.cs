using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using XDPaint;
using XDPaint.Core;
using XDPaint.States;

public class PaintEngine : MonoBehaviour
{
    public List<PaintManager> activePaintManagers = new List<PaintManager>();
    public bool isPainting;
    public Color brushColor = Color.black;
    public float brushSize = 0.1f;
    public bool useDecalEraser;
    public UndoJournal undoJournal;
    public SubmeshVisibilityController submeshVisibility;
    public event Action<Color> OnBrushColorChanged;
    public event Action OnPaintCleared;
    public event Action AfterUndoRedo;
    private PaintTool tool = PaintTool.Brush;
    private bool undoRecording = true;
    /// <summary>
    /// Matches names that say nothing: a generic word with optional separators and digits
    /// ("Material.001", "lambert2", "default_material 3"), or only separators and digits ("01").
    /// </summary>
    private static readonly Regex GenericName = new Regex(
        @"^(default([ _-]?material)?|none|no ?name|untitled|material|mat|lambert|phong|blinn|submesh|surface|initialshadinggroup)?[ ._#-]*\d*$",
        RegexOptions.IgnoreCase);

    // One PaintManager per submesh of each renderer under model, each with a first layer at resolution.
    public void SetupPaintManagers(GameObject model, int resolution)
    {
        // Clearing first destroys the old managers and fires OnPaintCleared if there were any.
        ClearPaintManagers();
        if (model == null) return;
        // true includes inactive children.
        foreach (Renderer r in model.GetComponentsInChildren<Renderer>(true))
        {
            Mesh mesh = SharedMesh(r);
            if (mesh == null) continue;
            for (int s = 0; s < mesh.subMeshCount; s++)
            {
                // One component per submesh on the renderer's object, listed by renderer then
                // submesh; index-based lookups and the meshes panel follow this order.
                var pm = r.gameObject.AddComponent<PaintManager>();
                pm.Init(r.gameObject, s, resolution, resolution);
                // The current tool, brush and undo setting are copied, so a new manager matches
                // what was set before it existed.
                pm.Tool = tool;
                pm.Brush.Color = brushColor;
                pm.Brush.Size = brushSize;
                ((StatesController)pm.StatesController).Enabled = undoRecording;
                if (undoJournal != null) undoJournal.Register(pm);
                activePaintManagers.Add(pm);
            }
        }
        // Stays false when no renderer had a mesh.
        isPainting = activePaintManagers.Count > 0;
    }

    public void ClearPaintManagers()
    {
        foreach (var pm in activePaintManagers)
        {
            if (pm == null) continue;
            if (undoJournal != null) undoJournal.Unregister(pm);
            Destroy(pm);
        }
        // Checked before Clear, so OnPaintCleared fires only when something was removed.
        bool had = activePaintManagers.Count > 0;
        activePaintManagers.Clear();
        isPainting = false;
        if (had && OnPaintCleared != null) OnPaintCleared();
    }

    public void SetBrushColor(Color color)
    {
        brushColor = color;
        foreach (var pm in activePaintManagers)
            if (pm != null && pm.Initialized) pm.Brush.Color = color;
        if (OnBrushColorChanged != null) OnBrushColorChanged(color);
    }

    // XDPaint's brush size (brush and eraser dabs) on every manager, and on those set up later.
    public void SetBrushSize(float size)
    {
        brushSize = size;
        foreach (var pm in activePaintManagers)
            if (pm != null && pm.Initialized) pm.Brush.Size = size;
    }

    public void SetBrushColorFromTool(Color color)
    {
        SetBrushColor(color);
    }

    public void SetTool(PaintTool newTool)
    {
        tool = newTool;
        // Unlike colour and size, the tool is set on uninitialized managers too.
        foreach (var pm in activePaintManagers)
            if (pm != null) pm.Tool = newTool;
    }

    public void Undo()
    {
        // AfterUndoRedo fires only when the journal reports a step was taken.
        if (undoJournal != null && undoJournal.UndoStep() && AfterUndoRedo != null) AfterUndoRedo();
    }

    public void Redo()
    {
        if (undoJournal != null && undoJournal.RedoStep() && AfterUndoRedo != null) AfterUndoRedo();
    }

    public bool CanUndo()
    {
        return undoJournal != null && undoJournal.CanUndo();
    }

    public void SetUndoRecordingEnabled(bool enabled)
    {
        undoRecording = enabled;
        foreach (var pm in activePaintManagers)
            if (pm != null && pm.Initialized) ((StatesController)pm.StatesController).Enabled = enabled;
    }

    public PaintManager GetPaintManagerByIndex(int index)
    {
        return index >= 0 && index < activePaintManagers.Count ? activePaintManagers[index] : null;
    }

    public int GetSubmeshCount()
    {
        return activePaintManagers.Count;
    }

    // The submesh's material name, or its object's name when the material name says nothing.
    public string GetProperSubmeshName(int index)
    {
        var pm = GetPaintManagerByIndex(index);
        if (pm == null || pm.ObjectForPainting == null) return null;
        var r = pm.ObjectForPainting.GetComponent<Renderer>();
        var mats = r != null ? r.sharedMaterials : null;
        // Drops the " (Instance)" suffix of runtime material copies; a submesh with no material
        // slot falls to the object name.
        string name = mats != null && pm.SubMesh < mats.Length && mats[pm.SubMesh] != null
            ? mats[pm.SubMesh].name.Replace(" (Instance)", "").Trim() : null;
        return IsGenericSubmeshName(name) ? pm.ObjectForPainting.name : name;
    }

    public static bool IsGenericSubmeshName(string name)
    {
        return string.IsNullOrWhiteSpace(name) || GenericName.IsMatch(name.Trim());
    }

    // The nearest hit on the painted model's colliders; other colliders neither hit nor block.
    public bool PaintRaycast(Ray ray, float maxDistance, int layerMask, out RaycastHit hit)
    {
        hit = new RaycastHit();
        bool found = false;
        // RaycastAll returns hits in no set order, so the nearest one is tracked by distance; hits
        // on other colliders are skipped and do not block.
        foreach (var h in Physics.RaycastAll(ray, maxDistance, layerMask))
        {
            if (found && h.distance >= hit.distance) continue;
            foreach (var pm in activePaintManagers)
                if (pm != null && h.collider != null && pm.ObjectForPainting == h.collider.gameObject)
                {
                    hit = h;
                    found = true;
                    break;
                }
        }
        return found;
    }

    /// <summary>
    /// Skinned renderers get a new Mesh baked in the current pose on each call, which the caller
    /// must destroy; otherwise the shared mesh itself comes back.
    /// </summary>
    public static Mesh GetPaintManagerPosedMesh(PaintManager pm)
    {
        if (pm == null || pm.ObjectForPainting == null) return null;
        var smr = pm.ObjectForPainting.GetComponent<SkinnedMeshRenderer>();
        if (smr != null)
        {
            var baked = new Mesh();
            smr.BakeMesh(baked);
            return baked;
        }
        return SharedMesh(pm.ObjectForPainting.GetComponent<Renderer>());
    }

    // Index of the first manager painting obj's submesh (any submesh when below 0), optionally only an initialized one; else -1.
    public int FindManagerIndex(GameObject obj, int submesh, bool initializedOnly)
    {
        for (int i = 0; i < activePaintManagers.Count; i++)
        {
            var pm = activePaintManagers[i];
            if (pm != null && (!initializedOnly || pm.Initialized) && pm.ObjectForPainting == obj && (submesh < 0 || pm.SubMesh == submesh))
                return i;
        }
        return -1;
    }

    public Texture GetActiveBrushTexture()
    {
        // The brush texture comes from the first manager only.
        var pm = GetPaintManagerByIndex(0);
        return pm != null && pm.Initialized ? pm.Brush.SourceTexture : null;
    }

    internal static Mesh SharedMesh(Renderer r)
    {
        if (r == null) return null;
        var smr = r as SkinnedMeshRenderer;
        // Skinned renderers give their shared mesh, in bind pose rather than the current pose.
        if (smr != null) return smr.sharedMesh;
        var mf = r.GetComponent<MeshFilter>();
        return mf != null ? mf.sharedMesh : null;
    }
}
