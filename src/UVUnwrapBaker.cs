using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UVUnwrapBaker : MonoBehaviour
{
    public class Result
    {
        public Mesh sourceMesh;
        public int sourceSubmeshIndex;
        public Matrix4x4 toRootLocal;
        public string baseName;
        public int resolution;
        public Mesh newMesh;
    }

    public AppManager appManager;
    public PaintEngine paintEngine;
    public SubmeshPriorityController submeshPriority;
    public bool snapshotFromRenderers;
    public int resolution = 2048;
    public int padding = 4;
    public bool bruteForce;
    public int maxIterations = 1;
    public bool isRunning;
    public bool lastFailureWasDiagnostic;
    public string progressLabel;
    public float progress01;
    public List<Result> lastResults = new List<Result>();
    public event Action<bool, string> OnFinished;
    bool cancel;

    public void BeginUnwrap()
    {
        if (isRunning) return;
        isRunning = true;
        cancel = false;
        lastFailureWasDiagnostic = false;
        StartCoroutine(Run());
    }

    public void Cancel() { cancel = true; }

    // Gives every triangle its own cell of a square grid, so no two faces share texture space.
    IEnumerator Run()
    {
        lastResults = new List<Result>();
        var model = appManager != null && appManager.modelImporter != null ? appManager.modelImporter.currentModel : null;
        var rends = model != null ? model.GetComponentsInChildren<Renderer>() : new Renderer[0];
        int done = 0, total = 0;
        foreach (var r in rends)
        {
            Mesh src = snapshotFromRenderers ? SkinnedMeshSnapshot.MeshFor(r) : SharedMesh(r);
            if (src == null) continue;
            for (int s = 0; s < src.subMeshCount; s++)
            {
                if (cancel) { Finish(false, "UV rebuild cancelled."); yield break; }
                progressLabel = "Unwrapping " + r.name + " (" + (s + 1) + "/" + src.subMeshCount + ")";
                progress01 = rends.Length > 0 ? (float)done / rends.Length : 0f;
                yield return null;
                var mats = r.sharedMaterials;
                lastResults.Add(new Result
                {
                    sourceMesh = src,
                    sourceSubmeshIndex = s,
                    toRootLocal = model.transform.worldToLocalMatrix * r.transform.localToWorldMatrix,
                    baseName = s < mats.Length && mats[s] != null ? mats[s].name : src.name,
                    resolution = resolution,
                    newMesh = GridUnwrap(src, s)
                });
                total += src.GetTriangles(s).Length / 3;
            }
            done++;
        }
        if (lastResults.Count == 0) { Finish(false, "No mesh to unwrap."); yield break; }
        progress01 = 1f;
        Finish(true, "New UVs for " + lastResults.Count + " submesh(es), " + total + " triangles.");
    }

    void Finish(bool ok, string summary)
    {
        isRunning = false;
        if (OnFinished != null) OnFinished(ok, summary);
    }

    static Mesh SharedMesh(Renderer r)
    {
        var mf = r.GetComponent<MeshFilter>();
        return mf != null ? mf.sharedMesh : null;
    }

    Mesh GridUnwrap(Mesh src, int submesh)
    {
        int[] tri = src.GetTriangles(submesh);
        Vector3[] v = src.vertices, n = src.normals;
        bool hasN = n != null && n.Length == v.Length;
        int count = tri.Length / 3, cells = Mathf.Max(1, Mathf.CeilToInt(Mathf.Sqrt(count)));
        float cell = 1f / cells, pad = Mathf.Min(cell * 0.25f, padding / (float)Mathf.Max(1, resolution));
        var pos = new Vector3[tri.Length];
        var nor = new Vector3[tri.Length];
        var uv = new Vector2[tri.Length];
        var idx = new int[tri.Length];
        for (int t = 0; t < count; t++)
        {
            Vector3 a = v[tri[t * 3]], b = v[tri[t * 3 + 1]], c = v[tri[t * 3 + 2]];
            Vector3 ex = (b - a).normalized, nn = Vector3.Cross(b - a, c - a).normalized, ey = Vector3.Cross(nn, ex);
            var p = new[] { Vector2.zero, new Vector2(Vector3.Dot(b - a, ex), Vector3.Dot(b - a, ey)), new Vector2(Vector3.Dot(c - a, ex), Vector3.Dot(c - a, ey)) };
            Vector2 min = Vector2.Min(p[0], Vector2.Min(p[1], p[2])), size = Vector2.Max(p[0], Vector2.Max(p[1], p[2])) - min;
            float scale = (cell - 2f * pad) / Mathf.Max(1e-9f, Mathf.Max(size.x, size.y));
            Vector2 origin = new Vector2((t % cells) * cell + pad, (t / cells) * cell + pad);
            for (int k = 0; k < 3; k++)
            {
                int i = t * 3 + k, vi = tri[i];
                pos[i] = v[vi];
                nor[i] = hasN ? n[vi] : nn;
                uv[i] = origin + (p[k] - min) * scale;
                idx[i] = i;
            }
        }
        var m = new Mesh { name = src.name + "_uv" };
        if (pos.Length > 65535) m.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
        m.vertices = pos;
        m.normals = nor;
        m.uv = uv;
        m.triangles = idx;
        m.RecalculateBounds();
        return m;
    }
}
