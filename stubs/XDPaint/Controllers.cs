// Stands in for the XDPaint asset (XDPaint.Controllers): the manager registry and the mouse stroke input.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using XDPaint.Core;
using XDPaint.Core.Layers;
using XDPaint.States;
using XDPaint.Utils;

namespace XDPaint.Controllers
{
    public class PaintController : Singleton<PaintController>
    {
        private readonly List<PaintManager> managers = new List<PaintManager>();
        private Mesh cachedMesh;
        private int[] tris;
        private Vector2[] uvs;
        private Vector3[] verts;
        private int[] submeshEnd;

        public void Add(PaintManager pm) { if (!managers.Contains(pm)) managers.Add(pm); }
        public void Remove(PaintManager pm) { managers.Remove(pm); }

        // The manager painting the hit triangle and the UV under the hit point.
        public bool TryGetHit(RaycastHit hit, out PaintManager pm, out Vector2 uv)
        {
            pm = null;
            uv = Vector2.zero;
            var go = hit.collider != null ? hit.collider.gameObject : null;
            var mc = hit.collider as MeshCollider;
            Mesh mesh = mc != null ? mc.sharedMesh : null;
            if (go == null || mesh == null || hit.triangleIndex < 0) return false;
            if (mesh != cachedMesh)
            {
                cachedMesh = mesh;
                tris = mesh.triangles;
                uvs = mesh.uv;
                verts = mesh.vertices;
                submeshEnd = new int[mesh.subMeshCount];
                for (int s = 0, n = 0; s < submeshEnd.Length; s++) submeshEnd[s] = n += mesh.GetTriangles(s).Length / 3;
            }
            int t = hit.triangleIndex, sub = 0;
            while (sub < submeshEnd.Length - 1 && t >= submeshEnd[sub]) sub++;
            foreach (var m in managers)
                if (m != null && m.Initialized && m.ObjectForPainting == go && m.SubMesh == sub) pm = m;
            if (pm == null || uvs == null || uvs.Length != verts.Length || t * 3 + 2 >= tris.Length) return false;
            int i0 = tris[t * 3], i1 = tris[t * 3 + 1], i2 = tris[t * 3 + 2];
            var tr = go.transform;
            Vector3 a = tr.TransformPoint(verts[i0]), b = tr.TransformPoint(verts[i1]), c = tr.TransformPoint(verts[i2]);
            Vector3 v0 = b - a, v1 = c - a, v2 = hit.point - a;
            float d00 = Vector3.Dot(v0, v0), d01 = Vector3.Dot(v0, v1), d11 = Vector3.Dot(v1, v1);
            float d20 = Vector3.Dot(v2, v0), d21 = Vector3.Dot(v2, v1), den = d00 * d11 - d01 * d01;
            if (Mathf.Abs(den) < 1e-12f) return false;
            float w1 = (d11 * d20 - d01 * d21) / den, w2 = (d00 * d21 - d01 * d20) / den;
            uv = uvs[i0] * (1f - w1 - w2) + uvs[i1] * w1 + uvs[i2] * w2;
            return true;
        }
    }

    // Paints strokes with each manager's brush while the left mouse button is held; one state group per
    // manager and stroke. PaintInputBlocker switches it off over UI and while other tools own the pointer.
    public class InputController : Singleton<InputController>
    {
        private readonly Dictionary<PaintManager, Color[]> before = new Dictionary<PaintManager, Color[]>();
        private PaintManager lastManager;
        private Vector2 lastUv;

        private void Update()
        {
            var mouse = Mouse.current;
            var cam = Camera.main;
            if (mouse == null || !mouse.leftButton.isPressed || cam == null || PaintController.Instance == null)
            {
                EndStroke();
                return;
            }
            RaycastHit hit;
            if (!Physics.Raycast(cam.ScreenPointToRay(mouse.position.ReadValue()), out hit, Mathf.Infinity, ~0)
                || !PaintController.Instance.TryGetHit(hit, out PaintManager pm, out Vector2 uv) || pm.Tool == PaintTool.Eyedropper)
            {
                lastManager = null;
                return;
            }
            var layer = pm.LayersController.ActiveLayer as Layer;
            if (layer == null) return;
            if (!before.ContainsKey(pm)) before[pm] = (Color[])layer.Pixels.Clone();
            pm.PaintLine(layer, lastManager == pm ? lastUv : uv, uv);
            lastManager = pm;
            lastUv = uv;
        }

        private void OnDisable()
        {
            EndStroke();
        }

        private void EndStroke()
        {
            lastManager = null;
            foreach (var kv in before)
            {
                var layer = kv.Key != null && kv.Key.Initialized ? kv.Key.LayersController.ActiveLayer as Layer : null;
                if (layer != null && layer.Pixels.Length == kv.Value.Length) ((StatesController)kv.Key.StatesController).AddState(layer, kv.Value);
            }
            before.Clear();
        }
    }
}
