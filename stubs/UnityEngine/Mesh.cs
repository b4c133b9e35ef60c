// Stand-in for the Unity engine (UnityEngine, UnityEngine.Rendering): Mesh data, MeshFilter, renderers, Material, Shader, primitives, Rendering enums.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16 = 0, UInt32 = 1 }
    public enum AmbientMode { Skybox = 0, Flat = 3 }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    public enum MeshTopology { Triangles = 0 }
    public enum PrimitiveType { Quad = 5 }

    public sealed class Mesh : Object
    {
        // Bumped on every change, so colliders know when to rebuild.
        internal int version;
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        readonly Vector2[][] uvs = { new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0] };
        readonly List<int[]> subIdx = new List<int[]> { new int[0] };
        readonly List<MeshTopology> subTopo = new List<MeshTopology> { MeshTopology.Triangles };
        Bounds bnds;

        public Mesh() { }
        public IndexFormat indexFormat { get; set; }
        /// <summary>
        /// Always true in this stub, whereas Unity gives false for a mesh whose CPU-side data has
        /// been released.
        /// </summary>
        public bool isReadable => true;
        public int vertexCount => verts.Length;
        public Bounds bounds { get { return bnds; } }
        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = Copy(value); version++; } }
        public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = Copy(value); version++; } }
        public Vector2[] uv { get { return (Vector2[])uvs[0].Clone(); } set { uvs[0] = Copy(value); version++; } }
        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        public int subMeshCount
        {
            get { return subIdx.Count; }
            set
            {
                value = Math.Max(0, value);
                while (subIdx.Count > value) { subIdx.RemoveAt(subIdx.Count - 1); subTopo.RemoveAt(subTopo.Count - 1); }
                while (subIdx.Count < value) { subIdx.Add(new int[0]); subTopo.Add(MeshTopology.Triangles); }
                version++;
            }
        }

        // All triangle submeshes concatenated, as Unity returns them.
        public int[] triangles
        {
            get
            {
                var l = new List<int>();
                for (int s = 0; s < subIdx.Count; s++) if (subTopo[s] == MeshTopology.Triangles) l.AddRange(subIdx[s]);
                return l.ToArray();
            }
            set { subMeshCount = 1; SetTriangles(value, 0); }
        }

        public int[] GetTriangles(int submesh) { return subTopo[submesh] == MeshTopology.Triangles ? (int[])subIdx[submesh].Clone() : new int[0]; }
        public void GetTriangles(List<int> triangles, int submesh) { triangles.Clear(); triangles.AddRange(GetTriangles(submesh)); }
        public uint GetIndexCount(int submesh) { return (uint)subIdx[submesh].Length; }
        public MeshTopology GetTopology(int submesh) { return subTopo[submesh]; }
        public void SetTriangles(int[] triangles, int submesh) { SetIndices(triangles, MeshTopology.Triangles, submesh, true); }
        public void SetTriangles(List<int> triangles, int submesh) { SetIndices(triangles.ToArray(), MeshTopology.Triangles, submesh, true); }
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds)
        {
            if (submesh < 0 || submesh >= subIdx.Count) throw new IndexOutOfRangeException("Failed setting triangles. Submesh index is out of bounds.");
            foreach (int i in indices)
                if (i < 0 || i >= verts.Length)
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return;
                }
            subIdx[submesh] = Copy(indices);
            subTopo[submesh] = topology;
            version++;
            if (calculateBounds) RecalculateBounds();
        }

        public void SetVertices(List<Vector3> l) { vertices = l.ToArray(); }
        public void SetNormals(List<Vector3> l) { normals = l.ToArray(); }
        public void GetUVs(int channel, List<Vector2> l) { l.Clear(); l.AddRange(uvs[channel]); }
        /// <summary>
        /// This stub holds only four UV channels, so channels 4 to 7, which Unity accepts, throw
        /// IndexOutOfRangeException here.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> l) { uvs[channel] = l.ToArray(); version++; }

        public void Clear() { Clear(true); }
        /// <summary>
        /// keepVertexLayout is ignored in this stub; Unity uses it to decide whether the vertex
        /// attribute layout survives the clear.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            verts = new Vector3[0]; norms = new Vector3[0];
            for (int i = 0; i < uvs.Length; i++) uvs[i] = new Vector2[0];
            for (int s = 0; s < subIdx.Count; s++) subIdx[s] = new int[0];
            bnds = new Bounds();
            version++;
        }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bnds = new Bounds(); return; }
            Vector3 mn = verts[0], mx = verts[0];
            foreach (var v in verts) { mn = Vector3.Min(mn, v); mx = Vector3.Max(mx, v); }
            var b = new Bounds(); b.SetMinMax(mn, mx); bnds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[verts.Length];
            for (int s = 0; s < subIdx.Count; s++)
            {
                if (subTopo[s] != MeshTopology.Triangles) continue;
                var t = subIdx[s];
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    Vector3 f = Vector3.Cross(verts[t[i + 1]] - verts[t[i]], verts[t[i + 2]] - verts[t[i]]);
                    n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            norms = n;
            version++;
        }

        internal void CopyTo(Mesh m)
        {
            m.Clear();
            m.indexFormat = indexFormat;
            m.verts = Copy(verts); m.norms = Copy(norms);
            for (int i = 0; i < uvs.Length; i++) m.uvs[i] = Copy(uvs[i]);
            m.subIdx.Clear(); m.subTopo.Clear();
            for (int s = 0; s < subIdx.Count; s++) { m.subIdx.Add(Copy(subIdx[s])); m.subTopo.Add(subTopo[s]); }
            m.bnds = bnds;
            m.version++;
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh shared;
        public Mesh sharedMesh { get { return shared; } set { shared = value; } }
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        bool instanced;
        public bool enabled = true;

        public Material sharedMaterial
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
        }
        public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = value == null ? new Material[0] : (Material[])value.Clone(); instanced = false; } }
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; }
        }
        void Instance()
        {
            if (instanced) return;
            for (int i = 0; i < mats.Length; i++)
                if (mats[i] != null) mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
            instanced = true;
        }

        internal virtual Mesh BoundsMesh => GetComponent<MeshFilter>() != null ? GetComponent<MeshFilter>().sharedMesh : null;

        // World-space box around the mesh bounds.
        public Bounds bounds
        {
            get
            {
                var m = BoundsMesh;
                if (m == null) return new Bounds(transform.position, Vector3.zero);
                Bounds lb = m.bounds;
                Matrix4x4 l2w = transform.localToWorldMatrix;
                Vector3 c = l2w.MultiplyPoint3x4(lb.center), e = lb.extents;
                Vector3 ext = new Vector3(
                    Mathf.Abs(l2w.m00) * e.x + Mathf.Abs(l2w.m01) * e.y + Mathf.Abs(l2w.m02) * e.z,
                    Mathf.Abs(l2w.m10) * e.x + Mathf.Abs(l2w.m11) * e.y + Mathf.Abs(l2w.m12) * e.z,
                    Mathf.Abs(l2w.m20) * e.x + Mathf.Abs(l2w.m21) * e.y + Mathf.Abs(l2w.m22) * e.z);
                return new Bounds(c, ext * 2f);
            }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        /// <summary>
        /// Unlike Unity's settable property, this one has no setter and nothing assigns it, so it
        /// stays null and BakeMesh never copies anything.
        /// </summary>
        public Mesh sharedMesh { get; }
        internal override Mesh BoundsMesh => sharedMesh;
        // No animation runs here, so the posed shape is the mesh as stored.
        public void BakeMesh(Mesh mesh) { if (sharedMesh != null && mesh != null) sharedMesh.CopyTo(mesh); }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

        /// <summary>
        /// Any non-empty name yields a shader here, created on first request, whereas Unity returns
        /// null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Shader s;
            if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
        public static int PropertyToID(string name)
        {
            int id;
            if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1;
            return id;
        }
        internal static void ResetGlobals() { globals.Clear(); }
        static T Get<T>(int id) { object v; return globals.TryGetValue(id, out v) && v is T t ? t : default(T); }

        public static void SetGlobalFloat(int id, float v) { globals[id] = v; }
        public static void SetGlobalVector(int id, Vector4 v) { globals[id] = v; }
        public static float GetGlobalFloat(string name) { return Get<float>(PropertyToID(name)); }
    }

    public class Material : Object
    {
        static readonly int ColorId = Shader.PropertyToID("_Color"), MainTexId = Shader.PropertyToID("_MainTex");
        readonly Dictionary<int, object> props = new Dictionary<int, object>();

        // A shader declares its main colour and texture (URP's Lit ones as _BaseColor/_BaseMap).
        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
            bool urp = name.StartsWith("Universal Render Pipeline");
            props[urp ? Shader.PropertyToID("_BaseColor") : ColorId] = (Vector4)Color.white;
            props[urp ? Shader.PropertyToID("_BaseMap") : MainTexId] = null;
        }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor(ColorId); } set { SetColor(ColorId, value); } }
        public Texture mainTexture { get { return GetTexture(MainTexId); } set { SetTexture(MainTexId, value); } }

        public void CopyPropertiesFromMaterial(Material m)
        {
            foreach (var kv in m.props) props[kv.Key] = kv.Value;
        }

        T Get<T>(int id) { object v; return props.TryGetValue(id, out v) && v is T t ? t : default(T); }
        public bool HasProperty(int nameID) { return props.ContainsKey(nameID); }
        public void SetColor(int id, Color v) { props[id] = (Vector4)v; }
        public Color GetColor(int id) { return Get<Vector4>(id); }
        public void SetVector(int id, Vector4 v) { props[id] = v; }
        public void SetFloat(int id, float v) { props[id] = v; }
        public void SetTexture(int id, Texture v) { props[id] = new TexSlot { tex = v }; }
        public Texture GetTexture(int id) { object v; return props.TryGetValue(id, out v) && v is TexSlot s ? s.tex : null; }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }

        sealed class TexSlot { public Texture tex; }
    }

    internal static class Primitives
    {
        // Only the unit quad is used: centred at the origin in the XY plane, front facing -Z as Unity winds it (clockwise seen from the front).
        public static Mesh Build(PrimitiveType type)
        {
            var m = new Mesh { name = type.ToString() };
            m.SetVertices(new List<Vector3> { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) });
            m.SetNormals(new List<Vector3> { Vector3.back, Vector3.back, Vector3.back, Vector3.back });
            m.SetUVs(0, new List<Vector2> { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) });
            m.SetTriangles(new List<int> { 0, 3, 1, 3, 0, 2 }, 0);
            return m;
        }
    }
}
