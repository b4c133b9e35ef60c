using System.Collections.Generic;
using UnityEngine;

// UV readability probe for submesh slots. Per-slot UV coverage has a
// three-way answer: "UV present and zero mapped triangles" must be
// distinguishable from "mesh not readable, unknown".
//
// A slot with UVs but no mapped triangles has nothing to erase and must stay
// paintable: fail closed on UNKNOWN, never on "proven none". Coverage is
// CPU-measured from the mesh's UVs and triangles.
public class SubmeshUvCoverage : MonoBehaviour {
    static Result MakeUnreadable() {
        return new Result { unknown = true };
    }

    // The unreadable sentinel. Shared instance: callers must treat it as
    // immutable (Measure never mutates it).
    public static readonly Result Unreadable = MakeUnreadable();

    public class Result {
        public bool uvPresent;
        public int mappedTriangles;
        public int unmappedTriangles;
        public bool unknown;
        public int TotalTriangles { get { return mappedTriangles + unmappedTriangles; } }
        // True only when UVs are present and at least one triangle is mapped.
        public bool Paintable { get { return uvPresent && mappedTriangles > 0; } }
        // True when the slot holds UV-bearing triangles that all collapsed to
        // UV-area zero.
        public bool FullyUnmapped { get { return uvPresent && TotalTriangles > 0 && mappedTriangles == 0; } }
    }

    public double uvAreaEpsilon = 1e-12;

    readonly Dictionary<long, Result> cache = new Dictionary<long, Result>();
    readonly Dictionary<long, int> cacheVertexCount = new Dictionary<long, int>();
    readonly List<Vector2> uvScratch = new List<Vector2>();
    readonly List<int> triScratch = new List<int>();

    // Mesh triangles + UVs are cached per mesh (with vertexCount as a cheap
    // regeneration guard) and indexed directly. slotFirstTri[i] = the global
    // triangle index where slot i starts. Mapped-triangle counting stays on
    // the live, uncached Measure path.
    class MeshTris {
        public int[] triangles;
        public Vector2[] uvs;
        public bool uvPresent;
        public int vertexCount;
        public int[] slotFirstTri; // length = subMeshCount + 1
    }
    readonly Dictionary<int, MeshTris> triCache = new Dictionary<int, MeshTris>();

    public Result Measure(Mesh mesh, int slot) {
        if (mesh == null) return Unreadable;
        if (slot < 0 || slot >= mesh.subMeshCount) return Unreadable;
        if (!mesh.isReadable) return Unreadable;

        int meshId = mesh.GetInstanceID();
        // The slot is packed into the low part of the key, so this assumes fewer than 1024 slots;
        // a larger slot index would collide with the next mesh id's keys.
        long cacheKey = meshId * 1024L + slot;
        Result cached;
        int cachedVertexCount;
        // Entries are reused only while the vertex count matches, so a regenerated mesh that keeps
        // its vertex count still returns the old counts until ClearCache is called.
        if (cache.TryGetValue(cacheKey, out cached)
            && cacheVertexCount.TryGetValue(cacheKey, out cachedVertexCount)
            && cachedVertexCount == mesh.vertexCount) {
            return cached;
        }

        Result result = Scan(mesh, slot);
        cache[cacheKey] = result;
        cacheVertexCount[cacheKey] = mesh.vertexCount;
        return result;
    }

    // Triangle-granular companion to Measure: answers for one specific global
    // triangle index. Only the single triangle's three UVs are tested (no
    // scan). Same degenerate threshold as Measure.
    // Unknown (mesh not readable, index out of range, malformed buffers) means
    // the caller must not treat the triangle as collapsed.
    public enum Verdict { Unknown, NoUvChannel, Collapsed, Mapped }

    public Verdict MeasureTriangle(Mesh mesh, int triangleIndex) {
        if (mesh == null || triangleIndex < 0) return Verdict.Unknown;
        if (!mesh.isReadable) return Verdict.Unknown;

        MeshTris data = TrisFor(mesh);
        if (data == null) return Verdict.Unknown;
        if (!data.uvPresent) return Verdict.NoUvChannel;

        int triBase = triangleIndex * 3;
        // Comparing triBase + 2 rather than triBase keeps a trailing partial triangle from being
        // read. For example, index 3 needs entries 9..11, so the array must hold at least 12.
        if (triBase + 2 >= data.triangles.Length) return Verdict.Unknown;

        int i0 = data.triangles[triBase];
        int i1 = data.triangles[triBase + 1];
        int i2 = data.triangles[triBase + 2];
        int uvCount = data.uvs.Length;
        if (i0 < 0 || i1 < 0 || i2 < 0 || i0 >= uvCount || i1 >= uvCount || i2 >= uvCount) return Verdict.Unknown;

        double area = UvArea(data.uvs[i0], data.uvs[i1], data.uvs[i2]);
        // Triangles whose area falls below the threshold are treated as collapsed; the same
        // cut-off is used in Scan, so per-triangle and per-slot answers agree.
        return area < uvAreaEpsilon ? Verdict.Collapsed : Verdict.Mapped;
    }

    // Exposes the cached triangle/UV arrays + per-slot triangle offsets so
    // callers can resolve the owning slot of a hit triangle without re-reading
    // the mesh. Same cache as TrisFor (vertexCount-guarded regeneration);
    // returns false for non-readable / no-UV meshes.
    public bool TryGetMeshData(Mesh mesh, out int[] triangles, out Vector2[] uvs, out int[] slotFirstTri) {
        triangles = null;
        uvs = null;
        slotFirstTri = null;
        if (mesh == null || !mesh.isReadable) return false;
        MeshTris data = TrisFor(mesh);
        if (data == null || !data.uvPresent) return false;
        triangles = data.triangles;
        uvs = data.uvs;
        slotFirstTri = data.slotFirstTri;
        return true;
    }

    // Global triangle index -> owning slot, O(subMeshCount) over the cache.
    // Returns -1 for non-readable meshes / out-of-range triangles / no
    // cached slot map.
    public int SlotOfTriangle(Mesh mesh, int triangleIndex) {
        if (mesh == null || !mesh.isReadable || triangleIndex < 0) return -1;
        MeshTris data = TrisFor(mesh);
        if (data == null || data.slotFirstTri == null) return -1;
        // The ranges are half-open, so an empty slot (equal neighbouring offsets) never claims a
        // triangle, and an index at or past the final total falls through to -1.
        for (int s = 0; s + 1 < data.slotFirstTri.Length; s++) {
            if (triangleIndex >= data.slotFirstTri[s] && triangleIndex < data.slotFirstTri[s + 1]) return s;
        }
        return -1;
    }

    /// <summary>
    /// All three caches are dropped together, so the slot results and triangle data cannot get out
    /// of step with each other.
    /// </summary>
    public void ClearCache() {
        cache.Clear();
        cacheVertexCount.Clear();
        triCache.Clear();
    }

    MeshTris TrisFor(Mesh mesh) {
        int id = mesh.GetInstanceID();
        MeshTris data;
        if (triCache.TryGetValue(id, out data) && data.vertexCount == mesh.vertexCount) return data;

        data = new MeshTris();
        data.vertexCount = mesh.vertexCount;
        data.triangles = mesh.triangles;
        data.uvs = mesh.uv;
        // UVs count as present only when there is exactly one UV per vertex; a short or empty
        // channel is reported as absent rather than read out of range.
        data.uvPresent = data.uvs != null && data.uvs.Length == mesh.vertexCount && data.uvs.Length != 0;
        int subMeshCount = mesh.subMeshCount;
        data.slotFirstTri = new int[subMeshCount + 1];
        int running = 0;
        for (int i = 0; i < subMeshCount; i++) {
            data.slotFirstTri[i] = running;
            // Offsets are cumulative triangle counts. For example, slots of 4 and 2 triangles give
            // [0, 4, 6], so slot 1 owns global triangles 4 and 5.
            running += mesh.GetTriangles(i).Length / 3;
        }
        data.slotFirstTri[subMeshCount] = running;
        triCache[id] = data;
        return data;
    }

    Result Scan(Mesh mesh, int slot) {
        Result result = new Result();

        mesh.GetUVs(0, uvScratch);
        // Both scratch lists are reused between calls, so Scan is not reentrant and must not be
        // called concurrently.
        result.uvPresent = uvScratch.Count > 0 && uvScratch.Count == mesh.vertexCount;
        if (!result.uvPresent) return result;

        mesh.GetTriangles(triScratch, slot);
        int uvCount = uvScratch.Count;
        // Stepping by three with i + 2 < Count ignores a trailing partial triangle instead of
        // reading past the list.
        for (int i = 0; i + 2 < triScratch.Count; i += 3) {
            int i0 = triScratch[i];
            int i1 = triScratch[i + 1];
            int i2 = triScratch[i + 2];
            if (i0 < 0 || i1 < 0 || i2 < 0 || i0 >= uvCount || i1 >= uvCount || i2 >= uvCount) {
                // A triangle referencing outside the UV buffer is treated the
                // same as a degenerate one here — it is never counted mapped.
                result.unmappedTriangles++;
                continue;
            }

            double area = UvArea(uvScratch[i0], uvScratch[i1], uvScratch[i2]);
            // If the UVs are missing, the result stays at zero mapped triangles with uvPresent
            // false, so it is neither Paintable nor FullyUnmapped.
            if (area < uvAreaEpsilon) result.unmappedTriangles++;
            else result.mappedTriangles++;
        }

        return result;
    }

    static double UvArea(Vector2 ua, Vector2 ub, Vector2 uc) {
        double ax = ub.x - ua.x;
        double ay = ub.y - ua.y;
        double bx = uc.x - ua.x;
        double by = uc.y - ua.y;
        // Half the absolute 2D cross product gives the area independent of winding. For example,
        // (0,0), (1,0), (0,1) gives 0.5. The math is done in double so that very small areas are
        // still compared accurately against the threshold.
        return 0.5 * System.Math.Abs(ax * by - ay * bx);
    }
}
