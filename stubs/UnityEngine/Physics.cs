// Stand-in for the Unity engine (UnityEngine): Collider, MeshCollider, LayerMask and Physics raycasts against mesh triangles.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>
        /// Only the built-in layer names are known here, so any other name gives -1; Unity also
        /// resolves the user-defined layer names from the project's tag settings.
        /// </summary>
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < builtIn.Length; i++) if (builtIn[i] != null && builtIn[i] == layerName) return i;
            return -1;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int triangleIndex { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public class Collider : Component
    {
        internal static readonly List<Collider> all = new List<Collider>();
        public bool enabled = true;
        internal override void OnAttach() { all.Add(this); }
        internal override void OnDetach() { all.Remove(this); }
        /// <summary>
        /// The base collider never reports a hit, so only subclasses that override this can be
        /// struck; in Unity every collider shape can be hit by a raycast.
        /// </summary>
        internal virtual bool RaycastInternal(Ray ray, float maxDistance, out RaycastHit hit) { hit = new RaycastHit(); return false; }
    }

    public class MeshCollider : Collider
    {
        Mesh mesh;
        TriangleTree tree;
        Mesh treeMesh;
        int treeMeshVersion = -1, treeTransformVersion = -1;
        Matrix4x4 treeMatrix;

        // Unity picks up the MeshFilter's mesh when the collider is added.
        internal override void OnAttach()
        {
            base.OnAttach();
            var mf = GetComponent<MeshFilter>();
            if (mf != null) mesh = mf.sharedMesh;
        }
        public Mesh sharedMesh { get { return mesh; } set { mesh = value; tree = null; } }

        TriangleTree Tree()
        {
            if (mesh == null) return null;
            if (tree != null && treeMesh == (object)mesh && treeMeshVersion == mesh.version && treeTransformVersion == Transform.version) return tree;
            Matrix4x4 m = transform.localToWorldMatrix;
            // The tree is rebuilt whenever the mesh's version changes, so edits to the mesh show
            // up in raycasts at once; Unity keeps the cooked collision mesh until sharedMesh is
            // assigned again.
            if (tree == null || treeMesh != (object)mesh || treeMeshVersion != mesh.version || m != treeMatrix)
            {
                tree = new TriangleTree(mesh, m);
                treeMesh = mesh; treeMeshVersion = mesh.version; treeMatrix = m;
            }
            treeTransformVersion = Transform.version;
            return tree;
        }

        internal override bool RaycastInternal(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            var t = Tree();
            if (t == null) return false;
            if (!t.Raycast(ray.origin, ray.direction, maxDistance, out hit)) return false;
            hit.collider = this;
            return true;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public static bool queriesHitBackfaces = false;

        static bool Hits(Collider c, int layerMask)
        {
            return c.enabled && !c.destroyed && c.gameObject.activeInHierarchy && ((1 << c.gameObject.layer) & layerMask) != 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (var c in all)
            {
                if (!Hits(c, layerMask)) continue;
                RaycastHit h;
                if (c.RaycastInternal(ray, found ? hitInfo.distance : maxDistance, out h) && (!found || h.distance < hitInfo.distance)) { hitInfo = h; found = true; }
            }
            return found;
        }
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { RaycastHit h; return Raycast(ray, out h, maxDistance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit h; return Raycast(new Ray(origin, direction), out h, maxDistance, layerMask);
        }

        // One hit per collider, unordered as in Unity.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var l = new List<RaycastHit>();
            foreach (var c in all)
            {
                RaycastHit h;
                if (Hits(c, layerMask) && c.RaycastInternal(ray, maxDistance, out h)) l.Add(h);
            }
            return l.ToArray();
        }

        static List<Collider> all => Collider.all;
    }

    // World-space triangles of one mesh in a bounding volume hierarchy.
    internal sealed class TriangleTree
    {
        readonly Vector3[] a, e1, e2;
        readonly int[] order;
        readonly List<Node> nodes = new List<Node>();

        [ThreadStatic] static List<int> Stack;
        struct Node { public Vector3 min, max; public int left, right, start, count; }

        public TriangleTree(Mesh mesh, Matrix4x4 m)
        {
            Vector3[] v = mesh.vertices;
            for (int i = 0; i < v.Length; i++) v[i] = m.MultiplyPoint3x4(v[i]);
            int[] tri = mesh.triangles;
            int n = tri.Length / 3;
            a = new Vector3[n]; e1 = new Vector3[n]; e2 = new Vector3[n]; order = new int[n];
            var cen = new Vector3[n];
            for (int i = 0; i < n; i++)
            {
                Vector3 p0 = v[tri[i * 3]], p1 = v[tri[i * 3 + 1]], p2 = v[tri[i * 3 + 2]];
                a[i] = p0; e1[i] = p1 - p0; e2[i] = p2 - p0; order[i] = i;
                cen[i] = (p0 + p1 + p2) / 3f;
            }
            if (n > 0) Build(0, n, cen);
        }

        int Build(int start, int count, Vector3[] cen)
        {
            Vector3 mn = Vector3.positiveInfinity, mx = Vector3.negativeInfinity, cmn = mn, cmx = mx;
            for (int i = start; i < start + count; i++)
            {
                int t = order[i];
                Vector3 p0 = a[t], p1 = p0 + e1[t], p2 = p0 + e2[t];
                mn = Vector3.Min(mn, Vector3.Min(p0, Vector3.Min(p1, p2)));
                mx = Vector3.Max(mx, Vector3.Max(p0, Vector3.Max(p1, p2)));
                cmn = Vector3.Min(cmn, cen[t]); cmx = Vector3.Max(cmx, cen[t]);
            }
            int idx = nodes.Count;
            nodes.Add(new Node { min = mn, max = mx, left = -1, start = start, count = count });
            if (count <= 4) return idx;
            Vector3 ext = cmx - cmn;
            int axis = ext.x >= ext.y && ext.x >= ext.z ? 0 : ext.y >= ext.z ? 1 : 2;
            float split = (cmn[axis] + cmx[axis]) * 0.5f;
            int lo = start, hi = start + count - 1;
            while (lo <= hi)
            {
                if (cen[order[lo]][axis] < split) lo++;
                else { int tmp = order[lo]; order[lo] = order[hi]; order[hi] = tmp; hi--; }
            }
            int leftCount = lo - start;
            if (leftCount == 0 || leftCount == count) leftCount = count / 2;
            int l = Build(start, leftCount, cen);
            int r = Build(start + leftCount, count - leftCount, cen);
            var node = nodes[idx]; node.left = l; node.right = r; nodes[idx] = node;
            return idx;
        }

        public bool Raycast(Vector3 o, Vector3 d, float maxDist, out RaycastHit hit)
        {
            hit = new RaycastHit();
            if (nodes.Count == 0) return false;
            var inv = new Vector3(1f / d.x, 1f / d.y, 1f / d.z);
            float best = maxDist;
            int bestTri = -1;
            bool backfaces = Physics.queriesHitBackfaces;
            var stack = Stack ?? (Stack = new List<int>());
            stack.Clear();
            stack.Add(0);
            while (stack.Count > 0)
            {
                var nd = nodes[stack[stack.Count - 1]];
                stack.RemoveAt(stack.Count - 1);
                if (!HitBox(nd.min, nd.max, o, inv, best)) continue;
                if (nd.left >= 0) { stack.Add(nd.right); stack.Add(nd.left); continue; }
                for (int i = nd.start; i < nd.start + nd.count; i++)
                {
                    int t = order[i];
                    Vector3 p = Vector3.Cross(d, e2[t]);
                    float det = Vector3.Dot(e1[t], p);
                    if (backfaces ? Mathf.Abs(det) < 1e-12f : det < 1e-12f) continue;
                    float invDet = 1f / det;
                    Vector3 s = o - a[t];
                    float u = Vector3.Dot(s, p) * invDet;
                    if (u < 0f || u > 1f) continue;
                    Vector3 q = Vector3.Cross(s, e1[t]);
                    float v = Vector3.Dot(d, q) * invDet;
                    if (v < 0f || u + v > 1f) continue;
                    float dist = Vector3.Dot(e2[t], q) * invDet;
                    if (dist < 0f || dist > best) continue;
                    best = dist; bestTri = t;
                }
            }
            if (bestTri < 0) return false;
            Vector3 n = Vector3.Cross(e1[bestTri], e2[bestTri]).normalized;
            hit.point = o + d * best;
            hit.distance = best;
            hit.normal = Vector3.Dot(n, d) > 0f ? -n : n;
            hit.triangleIndex = bestTri;
            return true;
        }

        static bool HitBox(Vector3 mn, Vector3 mx, Vector3 o, Vector3 inv, float maxDist)
        {
            float t1 = (mn.x - o.x) * inv.x, t2 = (mx.x - o.x) * inv.x;
            float tmin = Min(t1, t2), tmax = Max(t1, t2);
            t1 = (mn.y - o.y) * inv.y; t2 = (mx.y - o.y) * inv.y;
            tmin = Max(tmin, Min(t1, t2)); tmax = Min(tmax, Max(t1, t2));
            t1 = (mn.z - o.z) * inv.z; t2 = (mx.z - o.z) * inv.z;
            tmin = Max(tmin, Min(t1, t2)); tmax = Min(tmax, Max(t1, t2));
            return tmax >= Max(tmin, 0f) && tmin <= maxDist;
        }
        // NaN-tolerant (0 * infinity on axis-parallel rays): the other operand wins.
        static float Min(float x, float y) { return x < y ? x : y; }
        static float Max(float x, float y) { return x > y ? x : y; }
    }
}
