/*
 * Raycasts from a screen point against paintable geometry and formats a report on the hit. It
 * gives the object name, the submesh slot and layer count, and the UV coverage for that slot. A
 * warning line is added when the triangle under the pointer has collapsed UVs. Most fields are
 * references this code does not use.
 */
using UnityEngine;

public class HoverInfoProbe : MonoBehaviour
{
    public Camera viewCamera;
    public PaintEngine paintEngine;
    public AppManager appManager;
    public LayerManager layerManager;
    public MeshGhoster meshGhoster;
    public PaintInputBlocker inputBlocker;
    public SubmeshUvCoverage uvCoverage;
    public UvOverlapDetector uvOverlap;
    public SubmeshVisibilityController submeshVisibility;
    public SubmeshSelectionController submeshSelection;
    public ModelOpacityController modelOpacity;
    public DecalSettings brushSettings;
    public BrushAngleCutoff brushAngle;

    // The painted mesh under a screen point: its name, submesh, layers and UV coverage; null over nothing.
    public string Describe(Vector2 screenPos)
    {
        RaycastHit hit;
        // A missing camera, engine or coverage helper, or a ray that hits nothing, gives null.
        if (viewCamera == null || paintEngine == null || uvCoverage == null
            || !paintEngine.PaintRaycast(viewCamera.ScreenPointToRay(screenPos), Mathf.Infinity, OrientationGizmo.PaintRaycastMask(), out hit))
            return null;
        var obj = hit.collider.gameObject;
        var mesh = PaintEngine.SharedMesh(obj.GetComponent<Renderer>());
        // The hit triangle index selects the submesh slot used by the lookups below.
        int slot = uvCoverage.SlotOfTriangle(mesh, hit.triangleIndex);
        int index = paintEngine.FindManagerIndex(obj, slot, true);
        // A negative manager index, meaning no paint manager for that object and slot, reports 0
        // layers.
        int layers = index >= 0 ? paintEngine.activePaintManagers[index].LayersController.Layers.Count : 0;
        var coverage = uvCoverage.Measure(mesh, slot);
        // Checked in order: unreadable, no UVs, then counts such as "120 mapped, 4 unmapped
        // triangles", with " - will not paint" added when the slot is not Paintable.
        string uvs = coverage.unknown ? "UVs unreadable"
            : !coverage.uvPresent ? "no UVs - will not paint"
            : coverage.mappedTriangles + " mapped, " + coverage.unmappedTriangles + " unmapped triangles"
              + (coverage.Paintable ? "" : " - will not paint");
        var verdict = uvCoverage.MeasureTriangle(mesh, hit.triangleIndex);
        // The slot is shown one-based: slot 0 of a mesh with 3 submeshes reads "Submesh 1 of 3".
        return obj.name + "\nSubmesh " + (slot + 1) + " of " + mesh.subMeshCount + ", " + layers + " layer(s)\nUVs: " + uvs
            + (verdict == SubmeshUvCoverage.Verdict.Collapsed ? "\nUnder the pointer: collapsed UVs - paint here lands nowhere" : "");
    }
}
