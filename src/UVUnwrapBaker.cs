/*
 * Builds a fresh UV layout for each paint manager's submesh of the loaded model. BeginUnwrap
 * copies mesh arrays into jobs on the main thread and starts one background task; the task splits
 * each job's triangles into charts, flattens them, shelf-packs them into the unit square and fills
 * per-corner output arrays. Update polls the task every frame and, on success, turns each job into
 * a new Mesh in lastResults; Finish then clears isRunning and raises OnFinished. jobs, cancel and
 * the progress fields are shared between the two threads, and BeginUnwrap is ignored while a run
 * is in flight.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class UVUnwrapBaker : MonoBehaviour
{
    /// <summary>
    /// One output per job: the source mesh and submesh, a matrix from the renderer's local space to
    /// the model root's local space, a name, the texture size used, and newMesh, which Update
    /// fills.
    /// </summary>
    public class Result
    {
        public Mesh sourceMesh;
        public int sourceSubmeshIndex;
        public Matrix4x4 toRootLocal;
        public string baseName;
        public int resolution;
        public Mesh newMesh;
    }

    // One submesh: its data read on the main thread, the new layout filled in on the worker.
    class Job
    {
        public Result result;
        public Vector3[] verts, normals, outPos, outNor;
        public int[] tris;
        public Vector2[] outUv;
        public int charts;
    }

    public AppManager appManager;
    public PaintEngine paintEngine;
    public SubmeshPriorityController submeshPriority;
    public bool snapshotFromRenderers;
    public int resolution = 2048;
    public int padding = 4;
    public bool bruteForce;
    /// <summary>
    /// The first fit counts as iteration one; each further iteration tries a 4% larger scale, so 1
    /// means no enlargement.
    /// </summary>
    public int maxIterations = 1;
    public bool isRunning;
    public bool lastFailureWasDiagnostic;
    public string progressLabel;
    public float progress01;
    public List<Result> lastResults = new List<Result>();
    public event Action<bool, string> OnFinished;
    volatile bool cancel;
    Task<string> worker;
    List<Job> jobs;

    // Reads every submesh in paint-manager order (renderers, then submeshes) and lays them out on a worker thread.
    public void BeginUnwrap()
    {
        if (isRunning) return;
        cancel = false;
        lastFailureWasDiagnostic = false;
        progress01 = 0f;
        progressLabel = "Preparing...";
        // A new list rather than Clear, so a caller holding the previous lastResults keeps them
        // intact.
        lastResults = new List<Result>();
        jobs = new List<Job>();
        var model = appManager != null && appManager.modelImporter != null ? appManager.modelImporter.currentModel : null;
        int res = resolution > 0 ? resolution : AutoResolution();
        if (model != null && paintEngine != null)
            foreach (var pm in paintEngine.activePaintManagers)
            {
                var r = pm != null && pm.ObjectForPainting != null ? pm.ObjectForPainting.GetComponent<Renderer>() : null;
                Mesh src = r == null ? null : snapshotFromRenderers ? SkinnedMeshSnapshot.MeshFor(r) : PaintEngine.SharedMesh(r);
                if (src == null) continue;
                var mats = r.sharedMaterials;
                int s = pm.SubMesh;
                // The matrix applies renderer local-to-world first, then world-to-root-local,
                // mapping mesh vertices into the model root's space; the name falls back to the
                // mesh name when the material slot is absent or null, e.g. submesh 3 with two
                // materials; the arrays are copied here because Mesh data can be read only on the
                // main thread.
                jobs.Add(new Job
                {
                    result = new Result
                    {
                        sourceMesh = src, sourceSubmeshIndex = s, resolution = res,
                        toRootLocal = model.transform.worldToLocalMatrix * r.transform.localToWorldMatrix,
                        baseName = mats != null && s < mats.Length && mats[s] != null ? mats[s].name : src.name
                    },
                    verts = src.vertices, normals = src.normals, tris = src.GetTriangles(s)
                });
            }
        isRunning = true;
        // Padding as a fraction of the unit UV square: 4 px at 2048 is about 0.00195.
        float pad = padding / (float)res;
        worker = Task.Run(() => Layout(pad));
    }

    /// <summary>
    /// Only raises the flag; the worker checks it between submeshes, chart seeds, pack attempts and
    /// iterations, and Update then reports cancellation.
    /// </summary>
    public void Cancel() { cancel = true; }

    void Update()
    {
        if (!isRunning || worker == null || !worker.IsCompleted) return;
        var task = worker;
        worker = null;
        if (cancel) { Finish(false, "UV rebuild cancelled."); return; }
        if (task.IsFaulted || task.Result != null)
        {
            // With no jobs, the only possible failure is the no-mesh message, which stays
            // unmarked; an exception or a failing submesh is marked.
            lastFailureWasDiagnostic = task.IsFaulted || jobs.Count > 0;
            Finish(false, task.IsFaulted ? "UV rebuild failed: " + task.Exception.GetBaseException().Message : task.Result);
            return;
        }
        int tris = 0, charts = 0;
        foreach (var j in jobs)
        {
            var m = new Mesh { name = j.result.sourceMesh.name + "_uv" };
            // Every corner is its own vertex, so 21846 triangles give 65538 vertices, more than
            // 16-bit indices can address.
            if (j.outPos.Length > 65535) m.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
            m.vertices = j.outPos;
            m.normals = j.outNor;
            m.uv = j.outUv;
            // Identity indices 0, 1, 2 and so on, because the arrays already list corners in
            // triangle order; a duplicated corner can carry a different UV in each chart.
            var idx = new int[j.outPos.Length];
            for (int i = 0; i < idx.Length; i++) idx[i] = i;
            m.triangles = idx;
            m.RecalculateBounds();
            j.result.newMesh = m;
            lastResults.Add(j.result);
            tris += idx.Length / 3;
            charts += j.charts;
        }
        jobs = null;
        progress01 = 1f;
        Finish(true, "New UVs for " + lastResults.Count + " submesh(es): " + tris + " triangles in " + charts + " charts.");
    }

    void Finish(bool ok, string summary)
    {
        isRunning = false;
        if (!ok) jobs = null;
        // Finish is called only from Update, so handlers run on the main thread with isRunning
        // already false and may start another unwrap.
        if (OnFinished != null) OnFinished(ok, summary);
    }

    int AutoResolution()
    {
        var pm = paintEngine != null ? paintEngine.GetPaintManagerByIndex(0) : null;
        var layer = pm != null && pm.Initialized ? pm.LayersController.ActiveLayer as XDPaint.Core.Layers.Layer : null;
        return layer != null ? layer.Width : 1024;
    }

    // Worker: null when every job has its layout, else the failure text.
    string Layout(float pad)
    {
        if (jobs.Count == 0) return "No mesh to unwrap: load a model first.";
        for (int k = 0; k < jobs.Count; k++)
        {
            progressLabel = "Unwrapping submesh " + (k + 1) + " of " + jobs.Count;
            // A cancel returns null, which reads like success; Update tests cancel first to tell
            // the two apart.
            if (cancel) return null;
            string error = LayoutJob(jobs[k], pad);
            // Stops at the first failing submesh; Update builds no meshes after a failure, so
            // later jobs' unfilled outputs are never read.
            if (error != null) return "Submesh " + (k + 1) + ": " + error;
            progress01 = (k + 1f) / jobs.Count;
        }
        return null;
    }

    // Charts are edge-connected triangles facing within 45 degrees of the chart's first triangle,
    // flattened onto that triangle's plane, then packed on shelves at one scale for all charts.
    string LayoutJob(Job j, float pad)
    {
        int count = j.tris.Length / 3;
        var v = j.verts;
        bool hasN = j.normals != null && j.normals.Length == v.Length;
        var faceN = new Vector3[count];
        var weld = new Dictionary<Vector3, int>();
        // Keys pack the two welded ids with the smaller in the high 32 bits, so edges (7,3) and
        // (3,7) share one key; each list holds the triangles on that edge.
        var edges = new Dictionary<long, List<int>>();
        for (int t = 0; t < count; t++)
        {
            Vector3 a = v[j.tris[t * 3]], b = v[j.tris[t * 3 + 1]], c = v[j.tris[t * 3 + 2]];
            // A degenerate triangle gets a zero normal, because normalizing a zero vector returns
            // zero.
            faceN[t] = Vector3.Cross(b - a, c - a).normalized;
            for (int e = 0; e < 3; e++)
            {
                int p = Weld(weld, v[j.tris[t * 3 + e]]), q = Weld(weld, v[j.tris[t * 3 + (e + 1) % 3]]);
                long key = ((long)Math.Min(p, q) << 32) | (uint)Math.Max(p, q);
                List<int> list;
                if (!edges.TryGetValue(key, out list)) edges[key] = list = new List<int>();
                list.Add(t);
            }
        }
        var chartOf = new int[count];
        for (int t = 0; t < count; t++) chartOf[t] = -1;
        var charts = new List<List<int>>();
        var stack = new Stack<int>();
        for (int seed = 0; seed < count; seed++)
        {
            if (chartOf[seed] >= 0) continue;
            if (cancel) return null;
            var chart = new List<int>();
            chartOf[seed] = charts.Count;
            stack.Push(seed);
            while (stack.Count > 0)
            {
                int t = stack.Pop();
                chart.Add(t);
                for (int e = 0; e < 3; e++)
                {
                    int p = weld[v[j.tris[t * 3 + e]]], q = weld[v[j.tris[t * 3 + (e + 1) % 3]]];
                    // A neighbour joins when its normal's dot with the seed's exceeds 0.7, about
                    // 45.6 degrees, so every member stays within that angle of the seed; triangles
                    // with zero normals never pass, so each forms a chart of its own.
                    foreach (int o in edges[((long)Math.Min(p, q) << 32) | (uint)Math.Max(p, q)])
                        if (chartOf[o] < 0 && Vector3.Dot(faceN[o], faceN[seed]) > 0.7f) { chartOf[o] = charts.Count; stack.Push(o); }
                }
            }
            charts.Add(chart);
        }
        // Flatten each chart; rects hold its 2D bounds, flat the 2D corner of each triangle corner.
        var flat = new Vector2[count * 3];
        var min = new Vector2[charts.Count];
        var size = new Vector2[charts.Count];
        double area = 0;
        for (int c = 0; c < charts.Count; c++)
        {
            Vector3 n = faceN[charts[c][0]];
            if (n == Vector3.zero) n = Vector3.forward;
            Vector3 ax = Vector3.Cross(n, Mathf.Abs(n.y) < 0.9f ? Vector3.up : Vector3.right).normalized, ay = Vector3.Cross(n, ax);
            Vector2 lo = new Vector2(float.MaxValue, float.MaxValue), hi = -lo;
            foreach (int t in charts[c])
                for (int k = 0; k < 3; k++)
                {
                    Vector3 p = v[j.tris[t * 3 + k]];
                    Vector2 f = new Vector2(Vector3.Dot(p, ax), Vector3.Dot(p, ay));
                    flat[t * 3 + k] = f;
                    lo = Vector2.Min(lo, f);
                    hi = Vector2.Max(hi, f);
                }
            min[c] = lo;
            size[c] = hi - lo;
            // Best quality lays each chart with its long side along the shelf.
            if (bruteForce && size[c].y > size[c].x)
            {
                foreach (int t in charts[c]) for (int k = 0; k < 3; k++) flat[t * 3 + k] = new Vector2(flat[t * 3 + k].y, -flat[t * 3 + k].x);
                // Rotating (x,y) to (y,-x) moves the minimum to (lo.y, -hi.x): bounds lo (0,0) and
                // hi (1,3) give min (0,-1) and size (3,1).
                min[c] = new Vector2(lo.y, -hi.x);
                size[c] = new Vector2(size[c].y, size[c].x);
            }
            area += (double)size[c].x * size[c].y;
        }
        var order = new List<int>();
        for (int c = 0; c < charts.Count; c++) order.Add(c);
        order.Sort((a, b) => size[b].y.CompareTo(size[a].y));
        var at = new Vector2[charts.Count];
        // Starts where the boxes would cover 90% of the unit square: total area 2.5 gives
        // sqrt(0.36) = 0.6.
        float scale = area > 0 ? (float)Math.Sqrt(0.9 / area) : 1f;
        int tries = 0;
        // Each failed pack shrinks the scale by 5%, but padding does not shrink with it, so with
        // enough charts no scale fits and the loop gives up after about 400 tries.
        while (!Pack(order, size, scale, pad, at))
        {
            scale *= 0.95f;
            if (++tries > 400 || cancel) return cancel ? null : "the " + charts.Count + " charts do not fit in the texture with "
                + padding + " px padding.\nTry a bigger texture size or less padding.";
        }
        // Further iterations try a larger scale, which fills the texture tighter.
        for (int i = 1; i < maxIterations; i++)
        {
            if (cancel) return null;
            var trial = new Vector2[charts.Count];
            if (!Pack(order, size, scale * 1.04f, pad, trial)) break;
            scale *= 1.04f;
            at = trial;
        }
        j.outPos = new Vector3[count * 3];
        j.outNor = new Vector3[count * 3];
        j.outUv = new Vector2[count * 3];
        for (int t = 0; t < count; t++)
            for (int k = 0; k < 3; k++)
            {
                int i = t * 3 + k, vi = j.tris[i], c = chartOf[t];
                j.outPos[i] = v[vi];
                j.outNor[i] = hasN ? j.normals[vi] : faceN[t];
                // Packed corner plus the scaled offset from the chart minimum: at (0.1,0.2),
                // offset (2,1) and scale 0.05 give (0.2,0.25).
                j.outUv[i] = at[c] + (flat[i] - min[c]) * scale;
            }
        j.charts = charts.Count;
        return null;
    }

    static int Weld(Dictionary<Vector3, int> weld, Vector3 p)
    {
        int id;
        if (!weld.TryGetValue(p, out id)) weld[p] = id = weld.Count;
        return id;
    }

    // Shelf packing into the unit square with pad between charts and at the borders.
    static bool Pack(List<int> order, Vector2[] size, float scale, float pad, Vector2[] at)
    {
        float x = pad, y = pad, shelf = 0f;
        foreach (int c in order)
        {
            float w = size[c].x * scale, h = size[c].y * scale;
            // A new row starts when the chart would overrun the right edge, unless the row is
            // still empty, where a new row could not help.
            if (x + w + pad > 1f && x > pad) { y += shelf + pad; x = pad; shelf = 0f; }
            if (x + w + pad > 1f || y + h + pad > 1f) return false;
            at[c] = new Vector2(x, y);
            x += w + pad;
            shelf = Mathf.Max(shelf, h);
        }
        return true;
    }
}
