/*
 * Caches one baked mesh per SkinnedMeshRenderer so a posed shape is baked once and reused, for
 * example as a MeshCollider's mesh. The cache is static, shared by every instance; InvalidatePose
 * empties it so the next MeshFor call bakes afresh, then raises OnSnapshotsRebuilt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkinnedMeshSnapshot : MonoBehaviour
{
    public ModelAnimationController modelAnimation;
    public event Action OnSnapshotsRebuilt;
    static readonly Dictionary<SkinnedMeshRenderer, Mesh> posed = new Dictionary<SkinnedMeshRenderer, Mesh>();

    // The mesh a renderer shows: the baked pose for skinned renderers, else the filter's mesh.
    public static Mesh MeshFor(Renderer rend)
    {
        var smr = rend as SkinnedMeshRenderer;
        if (smr != null)
        {
            Mesh m;
            // Also rebakes when the cached mesh was destroyed, since a destroyed Unity object
            // compares equal to null.
            if (!posed.TryGetValue(smr, out m) || m == null)
            {
                m = new Mesh();
                smr.BakeMesh(m);
                posed[smr] = m;
            }
            return m;
        }
        // Non-skinned renderers use their MeshFilter's shared mesh; a null renderer or one without
        // a filter gives null.
        var mf = rend != null ? rend.GetComponent<MeshFilter>() : null;
        return mf != null ? mf.sharedMesh : null;
    }

    public static void PointColliderAtPosed(SkinnedMeshRenderer smr, MeshCollider collider)
    {
        if (smr == null || collider == null) return;
        collider.sharedMesh = MeshFor(smr);
    }

    public void InvalidatePose()
    {
        posed.Clear();
        // Raised after clearing, so handlers that call MeshFor get a fresh bake of the current
        // pose.
        if (OnSnapshotsRebuilt != null) OnSnapshotsRebuilt();
    }
}
