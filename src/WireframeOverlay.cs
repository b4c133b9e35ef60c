using System;
using UnityEngine;

public class WireframeOverlay : MonoBehaviour
{
    public bool isOn;
    // Setting up the wireframe of a mesh above this many polygons asks first (once per mesh).
    public int confirmAbovePolygons = 150000;
    public WireframeConfirmDialogController confirmDialog;
    public event Action<bool> OnEnabledChanged;
    PaintEngine paintEngine;
    GameObject builtFor;

    public void Initialize(PaintEngine paintEngine) { this.paintEngine = paintEngine; }

    public void HandlePoseRebuilt() { }

    public void RequestEnable(bool on)
    {
        GameObject model;
        int polygons = CountPolygons(out model);
        if (!on || isOn || polygons <= confirmAbovePolygons || model == builtFor) { Set(on, model); return; }
        if (confirmDialog == null) confirmDialog = FindObjectOfType<WireframeConfirmDialogController>();
        if (confirmDialog == null) { Set(true, model); return; }
        // A cancel tells the listeners it stays off, so a control already showing On goes back.
        confirmDialog.Show(polygons, () => Set(true, model), () => { isOn = false; if (OnEnabledChanged != null) OnEnabledChanged(false); });
    }

    void Set(bool on, GameObject model)
    {
        if (on) builtFor = model;
        if (isOn == on) return;
        isOn = on;
        if (OnEnabledChanged != null) OnEnabledChanged(on);
    }

    // Polygons of the painted meshes; model is the first painted object.
    int CountPolygons(out GameObject model)
    {
        model = null;
        int n = 0;
        if (paintEngine == null) return 0;
        foreach (var pm in paintEngine.activePaintManagers)
        {
            if (pm == null || pm.ObjectForPainting == null) continue;
            if (model == null) model = pm.ObjectForPainting;
            Mesh mesh = PaintEngine.SharedMesh(pm.ObjectForPainting.GetComponent<Renderer>());
            if (mesh != null && pm.SubMesh < mesh.subMeshCount) n += (int)mesh.GetIndexCount(pm.SubMesh) / 3;
        }
        return n;
    }
}
