// Stand-in for the Unity engine (UnityEngine, UnityEngine.Rendering): Mesh data, MeshFilter, renderers, Material, Shader, primitives, Rendering enums.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16 = 0, UInt32 = 1 }
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public sealed class Mesh : Object
    {
        // Bumped on every change, so colliders know when to rebuild.
        internal int version;
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        Vector4[] tangs = new Vector4[0];
        Color[] cols = new Color[0];
        readonly Vector2[][] uvs = { new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0] };
        readonly List<int[]> subIdx = new List<int[]> { new int[0] };
        readonly List<MeshTopology> subTopo = new List<MeshTopology> { MeshTopology.Triangles };
        Bounds bnds;

        public Mesh() { }
        public IndexFormat indexFormat { get; set; }
        public bool isReadable => true;
        public int vertexCount => verts.Length;
        public Bounds bounds { get { return bnds; } set { bnds = value; } }
        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = Copy(value); version++; } }
        public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = Copy(value); version++; } }
        public Vector4[] tangents { get { return (Vector4[])tangs.Clone(); } set { tangs = Copy(value); } }
        public Color[] colors { get { return (Color[])cols.Clone(); } set { cols = Copy(value); } }
        public Color32[] colors32
        {
            get { var r = new Color32[cols.Length]; for (int i = 0; i < r.Length; i++) r[i] = cols[i]; return r; }
            set { cols = new Color[value == null ? 0 : value.Length]; for (int i = 0; i < cols.Length; i++) cols[i] = value[i]; }
        }
        public Vector2[] uv { get { return (Vector2[])uvs[0].Clone(); } set { uvs[0] = Copy(value); version++; } }
        public Vector2[] uv2 { get { return (Vector2[])uvs[1].Clone(); } set { uvs[1] = Copy(value); } }
        public Vector2[] uv3 { get { return (Vector2[])uvs[2].Clone(); } set { uvs[2] = Copy(value); } }
        public Vector2[] uv4 { get { return (Vector2[])uvs[3].Clone(); } set { uvs[3] = Copy(value); } }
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
        public int[] GetIndices(int submesh) { return (int[])subIdx[submesh].Clone(); }
        public void GetIndices(List<int> indices, int submesh) { indices.Clear(); indices.AddRange(subIdx[submesh]); }
        public uint GetIndexCount(int submesh) { return (uint)subIdx[submesh].Length; }
        public MeshTopology GetTopology(int submesh) { return subTopo[submesh]; }
        public void SetTriangles(int[] triangles, int submesh) { SetIndices(triangles, MeshTopology.Triangles, submesh, true); }
        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds) { SetIndices(triangles, MeshTopology.Triangles, submesh, calculateBounds); }
        public void SetTriangles(List<int> triangles, int submesh) { SetIndices(triangles.ToArray(), MeshTopology.Triangles, submesh, true); }
        public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds) { SetIndices(triangles.ToArray(), MeshTopology.Triangles, submesh, calculateBounds); }
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) { SetIndices(indices, topology, submesh, true); }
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

        public void GetVertices(List<Vector3> l) { l.Clear(); l.AddRange(verts); }
        public void SetVertices(List<Vector3> l) { vertices = l.ToArray(); }
        public void SetVertices(Vector3[] a) { vertices = a; }
        public void GetNormals(List<Vector3> l) { l.Clear(); l.AddRange(norms); }
        public void SetNormals(List<Vector3> l) { normals = l.ToArray(); }
        public void SetNormals(Vector3[] a) { normals = a; }
        public void SetColors(List<Color> l) { colors = l.ToArray(); }
        public void SetColors(Color[] a) { colors = a; }
        public void SetTangents(List<Vector4> l) { tangents = l.ToArray(); }
        public void GetUVs(int channel, List<Vector2> l) { l.Clear(); l.AddRange(uvs[channel]); }
        public void SetUVs(int channel, List<Vector2> l) { uvs[channel] = l.ToArray(); version++; }
        public void SetUVs(int channel, Vector2[] a) { uvs[channel] = Copy(a); version++; }

        public void Clear() { Clear(true); }
        public void Clear(bool keepVertexLayout)
        {
            verts = new Vector3[0]; norms = new Vector3[0]; tangs = new Vector4[0]; cols = new Color[0];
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

        public void RecalculateTangents() { }
        public void MarkDynamic() { }
        public void UploadMeshData(bool markNoLongerReadable) { }

        internal void CopyTo(Mesh m)
        {
            m.Clear();
            m.indexFormat = indexFormat;
            m.verts = Copy(verts); m.norms = Copy(norms); m.tangs = Copy(tangs); m.cols = Copy(cols);
            for (int i = 0; i < uvs.Length; i++) m.uvs[i] = Copy(uvs[i]);
            m.subIdx.Clear(); m.subTopo.Clear();
            for (int s = 0; s < subIdx.Count; s++) { m.subIdx.Add(Copy(subIdx[s])); m.subTopo.Add(subTopo[s]); }
            m.bnds = bnds;
            m.version++;
        }
        internal override Object CloneObject() { var m = new Mesh(); CopyTo(m); return m; }
    }

    public sealed class MeshFilter : Component
    {
        Mesh shared;
        bool ownsInstance;
        public Mesh sharedMesh { get { return shared; } set { shared = value; ownsInstance = false; } }
        public Mesh mesh
        {
            get
            {
                if (shared != null && !ownsInstance)
                {
                    var copy = (Mesh)shared.CloneObject();
                    copy.name = shared.name + " Instance";
                    shared = copy;
                    ownsInstance = true;
                }
                return shared;
            }
            set { sharedMesh = value; }
        }
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        bool instanced;
        public bool enabled = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;
        public int sortingOrder;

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
        public Material[] materials { get { Instance(); return sharedMaterials; } set { sharedMaterials = value; instanced = true; } }
        void Instance()
        {
            if (instanced) return;
            for (int i = 0; i < mats.Length; i++)
                if (mats[i] != null) mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
            instanced = true;
        }

        internal virtual Mesh BoundsMesh => GetComponent<MeshFilter>() != null ? GetComponent<MeshFilter>().sharedMesh : null;
        public Bounds localBounds { get { var m = BoundsMesh; return m != null ? m.bounds : new Bounds(); } }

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
        public Mesh sharedMesh { get; set; }
        public Transform[] bones = new Transform[0];
        public Transform rootBone;
        public bool updateWhenOffscreen;
        internal override Mesh BoundsMesh => sharedMesh;
        // No animation runs here, so the posed shape is the mesh as stored.
        public void BakeMesh(Mesh mesh) { if (sharedMesh != null && mesh != null) sharedMesh.CopyTo(mesh); }
        public void BakeMesh(Mesh mesh, bool useScale) { BakeMesh(mesh); }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

        public bool isSupported => true;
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
        public static void SetGlobalFloat(string name, float v) { globals[PropertyToID(name)] = v; }
        public static void SetGlobalInt(int id, int v) { globals[id] = (float)v; }
        public static void SetGlobalInt(string name, int v) { globals[PropertyToID(name)] = (float)v; }
        public static void SetGlobalColor(int id, Color v) { globals[id] = (Vector4)v; }
        public static void SetGlobalColor(string name, Color v) { globals[PropertyToID(name)] = (Vector4)v; }
        public static void SetGlobalVector(int id, Vector4 v) { globals[id] = v; }
        public static void SetGlobalVector(string name, Vector4 v) { globals[PropertyToID(name)] = v; }
        public static void SetGlobalTexture(int id, Texture v) { globals[id] = v; }
        public static void SetGlobalTexture(string name, Texture v) { globals[PropertyToID(name)] = v; }
        public static void SetGlobalMatrix(int id, Matrix4x4 v) { globals[id] = v; }
        public static void SetGlobalMatrix(string name, Matrix4x4 v) { globals[PropertyToID(name)] = v; }
        public static float GetGlobalFloat(int id) { return Get<float>(id); }
        public static float GetGlobalFloat(string name) { return Get<float>(PropertyToID(name)); }
        public static int GetGlobalInt(int id) { return (int)Get<float>(id); }
        public static int GetGlobalInt(string name) { return (int)Get<float>(PropertyToID(name)); }
        public static Color GetGlobalColor(int id) { return Get<Vector4>(id); }
        public static Color GetGlobalColor(string name) { return Get<Vector4>(PropertyToID(name)); }
        public static Vector4 GetGlobalVector(int id) { return Get<Vector4>(id); }
        public static Vector4 GetGlobalVector(string name) { return Get<Vector4>(PropertyToID(name)); }
        public static Texture GetGlobalTexture(int id) { return Get<Texture>(id); }
        public static Texture GetGlobalTexture(string name) { return Get<Texture>(PropertyToID(name)); }
        public static Matrix4x4 GetGlobalMatrix(int id) { return Get<Matrix4x4>(id); }
        public static Matrix4x4 GetGlobalMatrix(string name) { return Get<Matrix4x4>(PropertyToID(name)); }
    }

    public class Material : Object
    {
        static readonly int ColorId = Shader.PropertyToID("_Color"), MainTexId = Shader.PropertyToID("_MainTex");
        readonly Dictionary<int, object> props = new Dictionary<int, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        int queue = -1;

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
        public int renderQueue { get { return queue >= 0 ? queue : 2000; } set { queue = value; } }
        public string[] shaderKeywords { get { return new List<string>(keywords).ToArray(); } set { keywords.Clear(); if (value != null) keywords.UnionWith(value); } }
        public Color color { get { return GetColor(ColorId); } set { SetColor(ColorId, value); } }
        public Texture mainTexture { get { return GetTexture(MainTexId); } set { SetTexture(MainTexId, value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        public void CopyPropertiesFromMaterial(Material m)
        {
            foreach (var kv in m.props) props[kv.Key] = kv.Value;
            keywords.UnionWith(m.keywords);
            queue = m.queue;
        }

        T Get<T>(int id) { object v; return props.TryGetValue(id, out v) && v is T t ? t : default(T); }
        public bool HasProperty(int nameID) { return props.ContainsKey(nameID); }
        public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }
        public void SetColor(int id, Color v) { props[id] = (Vector4)v; }
        public void SetColor(string name, Color v) { SetColor(Shader.PropertyToID(name), v); }
        public Color GetColor(int id) { return Get<Vector4>(id); }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public void SetVector(int id, Vector4 v) { props[id] = v; }
        public void SetVector(string name, Vector4 v) { SetVector(Shader.PropertyToID(name), v); }
        public Vector4 GetVector(int id) { return Get<Vector4>(id); }
        public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
        public void SetFloat(int id, float v) { props[id] = v; }
        public void SetFloat(string name, float v) { SetFloat(Shader.PropertyToID(name), v); }
        public float GetFloat(int id) { return Get<float>(id); }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public void SetInt(int id, int v) { props[id] = (float)v; }
        public void SetInt(string name, int v) { SetInt(Shader.PropertyToID(name), v); }
        public int GetInt(int id) { return (int)Get<float>(id); }
        public int GetInt(string name) { return GetInt(Shader.PropertyToID(name)); }
        public void SetTexture(int id, Texture v) { props[id] = new TexSlot { tex = v }; }
        public void SetTexture(string name, Texture v) { SetTexture(Shader.PropertyToID(name), v); }
        public Texture GetTexture(int id) { object v; return props.TryGetValue(id, out v) && v is TexSlot s ? s.tex : null; }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public void SetMatrix(int id, Matrix4x4 v) { props[id] = v; }
        public void SetMatrix(string name, Matrix4x4 v) { SetMatrix(Shader.PropertyToID(name), v); }
        public Matrix4x4 GetMatrix(int id) { return Get<Matrix4x4>(id); }
        public Matrix4x4 GetMatrix(string name) { return GetMatrix(Shader.PropertyToID(name)); }
        public void SetTextureScale(string name, Vector2 v) { props[Shader.PropertyToID(name + "_ST_scale")] = (Vector4)v; }
        public Vector2 GetTextureScale(string name) { object v; return props.TryGetValue(Shader.PropertyToID(name + "_ST_scale"), out v) ? (Vector2)(Vector4)v : Vector2.one; }
        public void SetTextureOffset(string name, Vector2 v) { props[Shader.PropertyToID(name + "_ST_offset")] = (Vector4)v; }
        public Vector2 GetTextureOffset(string name) { object v; return props.TryGetValue(Shader.PropertyToID(name + "_ST_offset"), out v) ? (Vector2)(Vector4)v : Vector2.zero; }
        public void EnableKeyword(string k) { keywords.Add(k); }
        public void DisableKeyword(string k) { keywords.Remove(k); }
        public bool IsKeywordEnabled(string k) { return keywords.Contains(k); }

        sealed class TexSlot { public Texture tex; }
        internal override Object CloneObject() { return new Material(this); }
    }

    internal static class Primitives
    {
        public static Mesh Build(PrimitiveType type)
        {
            var m = new Mesh { name = type.ToString() };
            var v = new List<Vector3>(); var n = new List<Vector3>(); var uv = new List<Vector2>(); var t = new List<int>();
            switch (type)
            {
                case PrimitiveType.Quad:
                    Face(v, n, uv, t, Vector3.zero, Vector3.right, Vector3.up);
                    break;
                case PrimitiveType.Plane:
                    Face(v, n, uv, t, Vector3.zero, Vector3.right * 10f, Vector3.forward * 10f);
                    break;
                case PrimitiveType.Cube:
                    Vector3[] dirs = { Vector3.forward, Vector3.back, Vector3.up, Vector3.down, Vector3.right, Vector3.left };
                    foreach (var d in dirs)
                    {
                        Vector3 up = Mathf.Abs(d.y) > 0.5f ? Vector3.forward : Vector3.up;
                        Face(v, n, uv, t, d * 0.5f, Vector3.Cross(d, up), up);
                    }
                    break;
                default:
                    const int seg = 24, rings = 16;
                    for (int r = 0; r <= rings; r++)
                        for (int s = 0; s <= seg; s++)
                        {
                            float th = Mathf.PI * r / rings, ph = 2f * Mathf.PI * s / seg;
                            var p = new Vector3(Mathf.Sin(th) * Mathf.Cos(ph), -Mathf.Cos(th), Mathf.Sin(th) * Mathf.Sin(ph));
                            v.Add(p * 0.5f); n.Add(p); uv.Add(new Vector2((float)s / seg, (float)r / rings));
                        }
                    for (int r = 0; r < rings; r++)
                        for (int s = 0; s < seg; s++)
                        {
                            int a = r * (seg + 1) + s, b = a + seg + 1;
                            t.AddRange(new[] { a, b, a + 1, a + 1, b, b + 1 });
                        }
                    break;
            }
            m.SetVertices(v); m.SetNormals(n); m.SetUVs(0, uv); m.SetTriangles(t, 0);
            return m;
        }

        // A face centred at c spanned by right/up, front side facing -(right x up) as Unity winds it (clockwise seen from the front).
        static void Face(List<Vector3> v, List<Vector3> n, List<Vector2> uv, List<int> t, Vector3 c, Vector3 right, Vector3 up)
        {
            int b = v.Count;
            Vector3 nrm = -Vector3.Cross(right, up).normalized;
            v.Add(c - right * 0.5f - up * 0.5f); v.Add(c + right * 0.5f - up * 0.5f); v.Add(c - right * 0.5f + up * 0.5f); v.Add(c + right * 0.5f + up * 0.5f);
            for (int i = 0; i < 4; i++) n.Add(nrm);
            uv.Add(new Vector2(0, 0)); uv.Add(new Vector2(1, 0)); uv.Add(new Vector2(0, 1)); uv.Add(new Vector2(1, 1));
            t.AddRange(new[] { b, b + 3, b + 1, b + 3, b, b + 2 });
        }
    }
}
