/*
 * Bakes a dirt layer for each active, visible paint submesh of the current model in two stages. In
 * the first stage, each BakeNextPendingCavity call handles one submesh: it rasterizes the submesh
 * through its UVs, casts hemisphere rays from every mapped texel against temporary MeshColliders
 * to get a cavity value, and paints convex edge bands into a second mask. The result is cached per
 * PaintManager with a signature of the bake settings. BakeDirtAll drains the pending bakes,
 * releases the colliders through EndCavityBatch, then composes each cached cavity with noise and a
 * flat colour or a triplanar stamp, and overwrites the active layer for that submesh. Compose-time
 * settings such as amount, tightness and grunge are not in the signature, so changing them reuses
 * the cached cavities.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XDPaint;
using XDPaint.Core;

/// <summary>
/// Cavity-dirt bake. The dirt follows the TEXTURE, because it is derived from the texel world
/// positions rasterized through the paint UVs. That keeps the mask in the SAME texels the paint
/// lives in.
///
/// The method is to hemisphere-sample every texel's world position and measure how close the
/// nearest neighbouring geometry is. Enclosed seams, where the rays quickly hit other mesh, get
/// dirt. Rays are free to travel ACROSS submesh boundaries, because every active mesh of the
/// model gets a collider for the duration of the batch. Casts are capped to a short reach, a
/// fraction of the model's size. Crease dirt is LOCAL, and the cap also ties dirt weight to
/// model size.
///
/// ── Convex (edge) dirt ──
/// Each sharp convex edge is painted as a fixed narrow BAND (`convexBandPixels`) directly into
/// the mask, max-combined and clamped to [0,1]. Vertices that merely share a position are welded
/// for edge adjacency, so seams between UV islands still emit.
///
/// SEAMS: the rasterized flat has gaps BETWEEN UV islands, so the baked data is padded across
/// island boundaries with `seamPadPixels` of nearest-neighbour dilation.
/// </summary>
public class DirtBaker : MonoBehaviour
{
    /// <summary>
    /// When on and a texture is set, the stamp replaces dirtColor as the dirt colour. It is sampled
    /// triplanarly at texel world positions, and stampFillAngle (degrees) rotates the tile
    /// coordinates.
    /// </summary>
    public bool stampFillOn;
    public Texture stampFillTexture;
    public float stampFillAngle;

    public AppManager appManager;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public MeshBakeRasterizer rasterizer;
    public AOSeamDilator seamDilator;

    // ── Tweaks ──
    public int cavityResolution = 512;
    /// <summary>
    /// Rays per texel. The cavity value is the sum of the hit weights divided by this count.
    /// </summary>
    public int sampleCount = 48;
    /// <summary>
    /// Ray reach as a fraction of the model's bounding-box diagonal. A diagonal of 2 at 0.15 stops
    /// rays at 0.3 world units.
    /// </summary>
    public float reachFraction = 0.15f;
    /// <summary>
    /// World-unit offset of each ray origin along the texel normal, so rays leave from just above
    /// the surface rather than exactly on it.
    /// </summary>
    public float normalBias = 0.01f;
    /// <summary>
    /// Exponent applied to (1 - hitDistance/reach). Higher values let only very near hits add much
    /// occlusion.
    /// </summary>
    public float cavityFalloffPower = 1.5f;
    /// <summary>
    /// Texels of nearest-neighbour padding written outside mapped texels, in both the cavity
    /// texture and the composed dirt.
    /// </summary>
    public int seamPadPixels = 4;

    // ── Convex (edge) dirt — so corners and exterior seams darken too, not only valleys ──
    public float convexAngleLimit = 185f;
    /// <summary>
    /// Band half-profile in texels: full weight within one texel of the edge line, fading to zero
    /// this many texels beyond that.
    /// </summary>
    public int convexBandPixels = 3;

    // Authored colour, used only when there's no stamp.
    public Color dirtColor = new Color(0.23f, 0.18f, 0.12f, 1f);

    public float amount = 0.8f;      // overall dirt strength
    public float tightness = 1.6f;   // clip open space out — concentrate to creases
    public float grunge = 0.5f;      // 3D noise, constant across 2D UV stretch
    /// <summary>
    /// Mapped by GrainFrequency to between 6 and 80 noise cycles across the model diagonal.
    /// </summary>
    public float grainScale = 0.5f;  // noise period vs model size

    public Color stampFillTint = Color.white;
    /// <summary>
    /// World units per stamp repeat. 0.25 repeats the stamp four times per unit, because the
    /// compose step multiplies positions by 1/size.
    /// </summary>
    public float stampFillTileSize = 0.25f;
    public Vector2 stampFillOffset = Vector2.zero;
    public float triplanarBlendSharpness = 4f;   // lower = softer axial fades, still no stretching

    /// <summary>
    /// One entry per PaintManager. An entry holds either baked arrays plus a GPU texture, or a
    /// failed marker. Textures are destroyed whenever an entry is replaced or the cache is
    /// invalidated.
    /// </summary>
    private readonly Dictionary<PaintManager, CavityData> cache = new Dictionary<PaintManager, CavityData>();

    /// <summary>
    /// Set once BeginCavityBatch has placed colliders. It stays set until EndCavityBatch, so later
    /// single-submesh bakes in the same batch skip collider setup.
    /// </summary>
    private bool collidersReady;
    private readonly List<MeshCollider> addedColliders = new List<MeshCollider>();

    /// <summary>
    /// Source reference whose readable copy is held in readableStampCopy. The copy is reused while
    /// the same reference is passed in.
    /// </summary>
    private Texture readableStampSource;
    private Texture2D readableStampCopy;
    /// <summary>
    /// Stamp rotation shared with SampleRotated. ComposeDirtTexture sets both before any sampling;
    /// the defaults are the identity rotation.
    /// </summary>
    private float tileRotSin;
    private float tileRotCos = 1f;

    private void Start()
    {
        // Every PaintManager.Clear() broadcasts OnPaintCleared, so a user clear drops its
        // cavity data the moment it happens.
        if (paintEngine != null)
            paintEngine.OnPaintCleared += HandlePaintCleared;
    }

    private void OnDestroy()
    {
        if (paintEngine != null)
            paintEngine.OnPaintCleared -= HandlePaintCleared;
        // The readable stamp copy is owned by this component and is destroyed here along with the
        // cavity textures.
        InvalidateCache();
        if (readableStampCopy != null)
            UnityEngine.Object.Destroy(readableStampCopy);
        readableStampSource = null;
    }

    private void HandlePaintCleared()
    {
        // A user clear has nothing to restore — the cavity data goes too.
        InvalidateCache();
    }

    //  ══════════════════════════════════════════════════════════════════════════
    //  PUBLIC API
    //  ══════════════════════════════════════════════════════════════════════════

    public void InvalidateCache()
    {
        // Destroy the cavity textures, not just forget them — nothing else references them,
        // so leaving them live is a silent GPU leak.
        foreach (CavityData data in cache.Values)
            if (data != null && data.texture != null) UnityEngine.Object.Destroy(data.texture);
        // Clearing after destruction makes every submesh pending again, so the next BakeDirtAll
        // rebuilds all cavities.
        cache.Clear();
    }

    /// <summary>
    /// Every bake input that a cached cavity is keyed on, folded into one int.
    /// </summary>
    public int SettingsSignature()
    {
        // Bake inputs are folded with a 31-multiplier hash. Floats are quantised first so tiny
        // slider jitter doesn't invalidate the data: reachFraction and normalBias to 1/10000, the
        // falloff power to 1/1000, the angle to 0.1 degree. Any new input that changes cavity or
        // convex output must be added here, or stale caches pass as fresh.
        return (((((((17 * 31 + cavityResolution) * 31 + sampleCount) * 31 + Mathf.RoundToInt(reachFraction * 10000f)) * 31
            + Mathf.RoundToInt(convexAngleLimit * 10f)) * 31 + convexBandPixels) * 31
            + Mathf.RoundToInt(normalBias * 10000f)) * 31 + Mathf.RoundToInt(cavityFalloffPower * 1000f));
    }

    /// <summary>True when this submesh already has a cached cavity baked against the current
    /// cavity settings.</summary>
    public bool HasFreshCavity(PaintManager pm)
    {
        // Failed entries also store the current signature, so a failed submesh counts as fresh and
        // is not retried until a bake setting changes.
        return pm != null && cache.TryGetValue(pm, out CavityData data)
               && data != null && data.signature == SettingsSignature();
    }

    /// <summary>The cached cavity map for a submesh, or null if not baked at this configuration.</summary>
    public Texture2D GetCavityTexture(PaintManager pm)
    {
        if (pm == null || !cache.TryGetValue(pm, out CavityData data) || data == null) return null;
        // A stale entry yields null even though its texture is still alive; the texture is freed
        // when the entry is rebuilt or invalidated.
        return data.signature != SettingsSignature() ? null : data.texture;
    }

    /// <summary>How many active, visible submeshes still lack a fresh cavity.</summary>
    public int PendingCavityCount()
    {
        if (paintEngine == null) return 0;
        int n = 0;
        for (int i = 0; i < paintEngine.activePaintManagers.Count; i++)
        {
            var pm = paintEngine.activePaintManagers[i];
            if (pm == null || !pm.Initialized) continue;
            // The hidden check is by position in activePaintManagers, so the index i, not the
            // PaintManager, selects the visibility flag.
            if (layerManager != null && layerManager.IsPositionalSubmeshHidden(i)) continue;
            if (!HasFreshCavity(pm)) n++;
        }
        return n;
    }

    /// <summary>Build the cavity for at most ONE pending submesh; true when something was built.</summary>
    public bool BakeNextPendingCavity()
    {
        if (paintEngine == null || rasterizer == null) return false;
        var model = CurrentModel();
        if (model == null) return false;

        for (int i = 0; i < paintEngine.activePaintManagers.Count; i++)
        {
            var pm = paintEngine.activePaintManagers[i];
            if (pm == null || !pm.Initialized) continue;
            if (layerManager != null && layerManager.IsPositionalSubmeshHidden(i)) continue;
            if (!HasFreshCavity(pm))
            {
                // Colliders are created on the first call of a batch and reused by later calls
                // until EndCavityBatch.
                BeginCavityBatch(model);
                BuildCavity(pm, model);
                // Only one submesh is baked per call. BuildCavity always leaves a fresh entry,
                // baked or failed, so the next call moves on and a drain loop ends.
                return true;
            }
        }
        return false;
    }

    /// <summary>Release the bake-time collider hosts.</summary>
    public void EndCavityBatch()
    {
        // Only colliders this component added are destroyed. Colliders that already existed keep
        // the sharedMesh assigned during the batch.
        for (int i = 0; i < addedColliders.Count; i++)
            if (addedColliders[i] != null) UnityEngine.Object.Destroy(addedColliders[i]);
        addedColliders.Clear();
        collidersReady = false;
    }

    /// <summary>
    /// Bake the cavity dirt into the active layer: every active, visible submesh gets its layer
    /// content overwritten with the composed dirt image. The layer is set to normal blending and
    /// made visible. Returns true on success.
    /// </summary>
    public bool BakeDirtAll()
    {
        if (layerManager == null || !layerManager.HasLayers())
        {
            Debug.LogWarning("[DirtBaker] No paint layers available.");
            return false;
        }
        if (paintEngine == null || rasterizer == null)
        {
            Debug.LogWarning("[DirtBaker] Not wired (paintEngine/rasterizer).");
            return false;
        }

        if (CurrentModel() == null) return false;

        // A negative index means no active layer. The check runs before any cavity work so nothing
        // is baked for nothing.
        int layerIndex = layerManager.GetActiveLayerIndex();
        if (layerIndex < 0)
        {
            Debug.LogWarning("[DirtBaker] No active layer to bake into.");
            return false;
        }

        // The body is empty on purpose: the loop condition bakes one pending submesh per pass and
        // stops when none are left.
        do { /* builds its own cavity — see BakeNextPendingCavity */ }
        while (BakeNextPendingCavity());
        // Colliders are released before composing, because composing casts no rays.
        EndCavityBatch();

        // Computed once, because it depends only on grainScale and the model bounds, which are the
        // same for every submesh.
        float grainFreq = GrainFrequency();

        int baked = 0;
        for (int i = 0; i < paintEngine.activePaintManagers.Count; i++)
        {
            var pm = paintEngine.activePaintManagers[i];
            if (pm == null || !pm.Initialized || pm.LayersController == null) continue;
            if (layerManager.IsPositionalSubmeshHidden(i)) continue;
            // Submeshes whose bake failed, or that have no entry, keep their existing layer
            // content.
            if (!cache.TryGetValue(pm, out CavityData data) || data == null || data.failed) continue;

            Texture2D dirt = ComposeDirtTexture(data, grainFreq);
            layerManager.OverwriteLayerWithImage(layerIndex, dirt, i);
            // The composed texture is temporary and is destroyed right after it is written into
            // the layer.
            UnityEngine.Object.Destroy(dirt);
            baked++;
        }

        if (baked == 0)
        {
            Debug.LogWarning("[DirtBaker] No active submeshes to bake (all hidden?).");
            return false;
        }

        layerManager.SetLayerBlendingMode(layerIndex, BlendingMode.Normal);
        layerManager.SetLayerVisible(layerIndex, true);
        Debug.Log("[DirtBaker] Dirt baked into active layer '" + layerManager.GetLayerName(layerIndex)
            + "' for " + baked + " active submesh(es).");
        return true;
    }

    /// <summary>
    /// Builds an RGBA image at cavity resolution. Unmapped texels get the dirt colour at zero
    /// alpha. Mapped texels get alpha from DirtAlpha and colour from either the tinted stamp or
    /// dirtColor. Seam padding is applied before upload.
    /// </summary>
    private Texture2D ComposeDirtTexture(CavityData data, float grainFreq)
    {
        int res = data.resolution;
        var tex = new Texture2D(res, res, TextureFormat.RGBA32, false);
        var pixels = new Color[res * res];
        Color baseColor = dirtColor;
        // A stamp is used only when stamp fill is on and a texture is assigned; otherwise the flat
        // dirtColor is used.
        Texture2D stamp = stampFillOn && stampFillTexture != null ? GetReadableStamp(stampFillTexture) : null;
        float tileScale = 1f / Mathf.Max(0.0001f, stampFillTileSize);
        float angle = stampFillAngle * Mathf.Deg2Rad;
        // These fields must be set before TriplanarSample runs, because SampleRotated reads them
        // for every texel.
        tileRotSin = Mathf.Sin(angle);
        tileRotCos = Mathf.Cos(angle);

        for (int i = 0; i < pixels.Length; i++)
        {
            if (!data.mapped[i])
            {
                // Unmapped texels keep the dirt RGB with zero alpha, so padding or filtering at
                // island edges does not pull in black.
                pixels[i] = new Color(baseColor.r, baseColor.g, baseColor.b, 0f);
                continue;
            }
            float convex = data.convex != null ? data.convex[i] : 0f;
            float alpha = DirtAlpha(data.cavity[i], convex, data.worldPos[i], grainFreq);
            if (stamp != null)
            {
                Color s = TriplanarSample(stamp, data.worldPos[i] * tileScale, data.worldNormal[i]);
                // The stamp's own alpha scales the dirt alpha, so transparent parts of the stamp
                // leave no dirt. The tint multiplies RGB only.
                pixels[i] = new Color(s.r * stampFillTint.r, s.g * stampFillTint.g, s.b * stampFillTint.b, alpha * s.a);
            }
            else
            {
                pixels[i] = new Color(baseColor.r, baseColor.g, baseColor.b, alpha);
            }
        }

        if (seamPadPixels > 0)
        {
            EnsureSeamDilator();
            // Dilation receives a copy of the mapped mask, so data.mapped stays as rasterized for
            // later composes even if the mask is written to.
            bool[] mask = (bool[])data.mapped.Clone();
            AOSeamDilator.Dilate(pixels, mask, res, res, seamPadPixels, false);
        }

        tex.SetPixels(pixels);
        tex.Apply();
        return tex;
    }

    /// <summary>
    /// Returns a CPU-readable Texture2D for GetPixelBilinear. A readable Texture2D is used
    /// directly. Any other texture is read back once through a temporary RenderTexture, and the
    /// copy is cached for as long as the same source is passed.
    /// </summary>
    private Texture2D GetReadableStamp(Texture source)
    {
        if (source == null) return null;

        var direct = source as Texture2D;
        if (direct != null && direct.isReadable) return direct;

        if (readableStampSource == source && readableStampCopy != null) return readableStampCopy;

        if (readableStampCopy != null) UnityEngine.Object.Destroy(readableStampCopy);

        RenderTexture rt = RenderTexture.GetTemporary(source.width, source.height);
        Graphics.Blit(source, rt);
        RenderTexture previous = RenderTexture.active;
        // ReadPixels reads from the active RenderTexture, so rt is made active for the read and
        // the previous target is restored afterwards.
        RenderTexture.active = rt;
        readableStampCopy = new Texture2D(source.width, source.height, TextureFormat.RGBA32, false);
        readableStampCopy.ReadPixels(new Rect(0f, 0f, source.width, source.height), 0, 0);
        readableStampCopy.Apply();
        RenderTexture.active = previous;
        RenderTexture.ReleaseTemporary(rt);
        readableStampSource = source;
        return readableStampCopy;
    }

    /// <summary>
    /// Blends three planar projections with weights |n|^sharpness normalised to sum 1. For normal
    /// (0.6, 0.8, 0) at sharpness 4 the weights are 0.1296 and 0.4096, which normalise to about
    /// 0.24 for the X projection and 0.76 for Y.
    /// </summary>
    private Color TriplanarSample(Texture2D tex, Vector3 p, Vector3 n)
    {
        float sharpness = Mathf.Max(0.0001f, triplanarBlendSharpness);
        float wx = Mathf.Pow(Mathf.Abs(n.x), sharpness);
        float wy = Mathf.Pow(Mathf.Abs(n.y), sharpness);
        float wz = Mathf.Pow(Mathf.Abs(n.z), sharpness);
        float sum = Mathf.Max(1e-05f, wx + wy + wz);
        wx /= sum;
        wy /= sum;
        wz /= sum;
        // Each projection drops the axis it faces: the X-facing plane samples (y, z), Y samples
        // (x, z), and Z samples (x, y).
        Color sx = SampleRotated(tex, p.y, p.z);
        Color sy = SampleRotated(tex, p.x, p.z);
        Color sz = SampleRotated(tex, p.x, p.y);
        return sx * wx + sy * wy + sz * wz;
    }

    private Color SampleRotated(Texture2D tex, float u, float v)
    {
        // Standard 2D rotation of the tile coordinates, applied before the offset so the offset
        // shifts along the rotated tile.
        float ru = u * tileRotCos - v * tileRotSin;
        float rv = u * tileRotSin + v * tileRotCos;
        return SampleWrapped(tex, ru + stampFillOffset.x, rv + stampFillOffset.y);
    }

    private static Color SampleWrapped(Texture2D tex, float u, float v)
    {
        // Keeps only the fractional part, which also wraps negatives: -0.25 becomes 0.75. The
        // stamp therefore repeats whatever wrap mode the texture has.
        u -= Mathf.Floor(u);
        v -= Mathf.Floor(v);
        return tex.GetPixelBilinear(u, v);
    }

    /// <summary>
    /// The mask is the larger of the tightness-shaped cavity and the convex band. For cavity 0.5,
    /// tightness 1.6, no convex, noise 0.2, grunge 0.5 and amount 0.8: mask 0.33, grain lerp(1,
    /// 0.2, 0.5) = 0.6, alpha ≈ 0.16.
    /// </summary>
    public float DirtAlpha(float cavity, float convex, Vector3 worldPos, float grainFreq)
    {
        float mask = Mathf.Max(Mathf.Pow(Mathf.Clamp01(cavity), Mathf.Max(0.01f, tightness)), Mathf.Clamp01(convex));
        float noise = GrungeNoise(worldPos * grainFreq);
        float grain = Mathf.Lerp(1f, noise, Mathf.Clamp01(grunge));
        return Mathf.Clamp01(mask * grain * Mathf.Clamp01(amount));
    }

    public float GrainFrequency()
    {
        // For grainScale 0.5 this gives 43 cycles. Across a diagonal of 2 that is 21.5 cycles per
        // world unit, so grain keeps the same look relative to model size.
        float cycles = Mathf.Lerp(6f, 80f, Mathf.Clamp01(grainScale));
        float diagonal = Mathf.Max(0.001f, ModelDiagonal());
        return cycles / diagonal;
    }

    /// <summary>
    /// Length of the world-space box enclosing all renderers active in the hierarchy. Returns 1
    /// with no model, and 0 when no renderer is active.
    /// </summary>
    public float ModelDiagonal()
    {
        GameObject model = CurrentModel();
        if (model == null) return 1f;

        Bounds bounds = default(Bounds);
        bool first = true;
        foreach (Renderer r in model.GetComponentsInChildren<Renderer>(true))
        {
            // Inactive children are fetched by the call but skipped here, so hidden parts do not
            // enlarge the bounds.
            if (!r.gameObject.activeInHierarchy) continue;
            if (first)
            {
                bounds = r.bounds;
                first = false;
            }
            else
            {
                bounds.Encapsulate(r.bounds);
            }
        }
        return bounds.size.magnitude;
    }

    private GameObject CurrentModel()
    {
        if (appManager == null || appManager.modelImporter == null) return null;
        return appManager.modelImporter.currentModel;
    }

    /// <summary>
    /// Gives every active, triangle-bearing mesh of the model a collider, so rays from one submesh
    /// can hit any other part of the model.
    /// </summary>
    private void BeginCavityBatch(GameObject model)
    {
        if (collidersReady) return;
        addedColliders.Clear();

        foreach (MeshFilter mf in model.GetComponentsInChildren<MeshFilter>(true))
        {
            if (!mf.gameObject.activeInHierarchy || !MeshBakeRasterizer.MeshHasTriangles(mf.sharedMesh)) continue;
            MeshCollider col = mf.GetComponent<MeshCollider>();
            if (col == null)
            {
                col = mf.gameObject.AddComponent<MeshCollider>();
                // Only colliders created here are recorded, so EndCavityBatch never removes a
                // collider the model already had.
                addedColliders.Add(col);
            }
            col.sharedMesh = mf.sharedMesh;
        }

        foreach (SkinnedMeshRenderer smr in model.GetComponentsInChildren<SkinnedMeshRenderer>(true))
        {
            if (!smr.gameObject.activeInHierarchy || !MeshBakeRasterizer.MeshHasTriangles(smr.sharedMesh)) continue;
            MeshCollider col = smr.GetComponent<MeshCollider>();
            if (col == null)
            {
                col = smr.gameObject.AddComponent<MeshCollider>();
                addedColliders.Add(col);
            }
            // Skinned meshes get their collider through SkinnedMeshSnapshot.PointColliderAtPosed
            // instead of a direct sharedMesh assignment.
            SkinnedMeshSnapshot.PointColliderAtPosed(smr, col);
        }

        collidersReady = true;
    }

    /// <summary>
    /// Rasterizes the posed submesh at cavityResolution, then casts sampleCount rays from each
    /// mapped texel and averages distance-weighted hits into a cavity value. It adds the convex
    /// mask, builds the texture, and replaces the cache entry.
    /// </summary>
    private void BuildCavity(PaintManager pm, GameObject model)
    {
        Mesh mesh = PaintEngine.GetPaintManagerPosedMesh(pm);
        if (mesh == null)
        {
            MarkFailed(pm, "no posed mesh");
            return;
        }

        Transform meshTransform = pm.gameObject.transform;
        // An out-of-range submesh index is clamped into the mesh's valid range rather than
        // rejected.
        int submesh = Mathf.Clamp(pm.SubMesh, 0, Mathf.Max(0, mesh.subMeshCount - 1));
        // The resolution is set before rasterizing, because texelCount below assumes the
        // rasterizer arrays hold cavityResolution squared texels.
        rasterizer.resolution = cavityResolution;
        if (!rasterizer.Rasterize(mesh, meshTransform, submesh))
        {
            MarkFailed(pm, "UV rasterize failed (no UVs / zero UV area?) on submesh " + submesh);
            return;
        }

        float reach = ModelDiagonal() * Mathf.Max(0.01f, reachFraction);
        Vector3[] samples = GenerateHemisphereSamples(sampleCount);
        int texelCount = cavityResolution * cavityResolution;

        var data = new CavityData();
        data.resolution = cavityResolution;
        data.signature = SettingsSignature();
        data.cavity = new float[texelCount];
        // The rasterizer's arrays are copied, so the cached data does not share arrays with the
        // rasterizer.
        data.worldPos = (Vector3[])rasterizer.texelWorldPos.Clone();
        data.worldNormal = (Vector3[])rasterizer.texelWorldNormal.Clone();
        data.mapped = (bool[])rasterizer.texelMapped.Clone();
        Vector3[] normals = rasterizer.texelWorldNormal;

        for (int i = 0; i < texelCount; i++)
        {
            if (!data.mapped[i]) continue;
            // Rays start normalBias above the surface along the texel normal.
            Vector3 origin = data.worldPos[i] + normals[i] * normalBias;
            // Samples are generated around +Y, so this rotation turns the hemisphere to face the
            // texel normal.
            Quaternion toNormal = Quaternion.FromToRotation(Vector3.up, normals[i]);
            float occlusion = 0f;
            for (int s = 0; s < sampleCount; s++)
            {
                Vector3 dir = toNormal * samples[s];
                // The raycast uses the default layer mask, so any collider it includes within
                // reach adds occlusion.
                if (Physics.Raycast(origin, dir, out RaycastHit hit, reach))
                {
                    float t = Mathf.Clamp01(hit.distance / reach);
                    // Nearer hits weigh more. With reach 0.3, a hit at 0.075 gives t = 0.25, and
                    // at power 1.5 it adds 0.75^1.5 ≈ 0.65. A ray that hits nothing adds 0.
                    occlusion += Mathf.Pow(1f - t, Mathf.Max(0.01f, cavityFalloffPower));
                }
            }
            data.cavity[i] = Mathf.Clamp01(occlusion / sampleCount);
        }

        BuildConvexMask(mesh, meshTransform, submesh, data);
        data.texture = BuildCavityTexture(data);

        // The old entry's texture is destroyed before it is overwritten, so rebaking does not
        // leave orphaned GPU textures.
        if (cache.TryGetValue(pm, out CavityData old) && old != null && old.texture != null)
            UnityEngine.Object.Destroy(old.texture);
        cache[pm] = data;

        Debug.Log("[DirtBaker] Cavity baked for '" + pm.gameObject.name + "' submesh " + submesh
            + " at " + cavityResolution + "px.");
    }

    /// <summary>
    /// Stores a fresh failed entry with no arrays and no texture. This stops BakeNextPendingCavity
    /// from picking the submesh again under the same settings, and BakeDirtAll skips it.
    /// </summary>
    private void MarkFailed(PaintManager pm, string reason)
    {
        if (pm == null) return;

        if (cache.TryGetValue(pm, out CavityData old) && old != null && old.texture != null)
            UnityEngine.Object.Destroy(old.texture);

        var data = new CavityData();
        data.failed = true;
        data.signature = SettingsSignature();
        data.resolution = cavityResolution;
        cache[pm] = data;

        Debug.LogWarning("[DirtBaker] Cavity bake skipped for '" + pm.gameObject.name + "': " + reason
            + ". This submesh takes no dirt.");
    }

    private void BuildConvexMask(Mesh mesh, Transform meshTransform, int submesh, CavityData data)
    {
        int res = data.resolution;
        data.convex = new float[res * res];
        // The limit is expressed above 180: the default 185 means faces must meet at more than 5
        // degrees between normals to count as an edge.
        float minAngle = Mathf.Max(0f, convexAngleLimit - 180f);
        Vector3[] vertices = mesh.vertices;
        Vector2[] uvs = mesh.uv;
        // Without a UV per vertex, the convex array stays all zero and the submesh gets cavity
        // dirt only.
        if (uvs == null || uvs.Length != vertices.Length) return;

        // Weld by position so edges between UV islands still find both faces.
        var weld = new int[vertices.Length];
        // Vector3 keys compare by exact equality, so only vertices at bit-identical positions are
        // welded.
        var firstAtPosition = new Dictionary<Vector3, int>(vertices.Length);
        for (int i = 0; i < vertices.Length; i++)
        {
            if (!firstAtPosition.TryGetValue(vertices[i], out int root))
            {
                root = i;
                firstAtPosition[vertices[i]] = i;
            }
            weld[i] = root;
        }

        var edges = new Dictionary<long, List<ConvexEdgeFace>>();
        // Every triangle submesh is scanned, so edges shared with neighbouring submeshes find both
        // faces. Only faces of the baked submesh draw bands.
        for (int sm = 0; sm < mesh.subMeshCount; sm++)
        {
            if (mesh.GetTopology(sm) != MeshTopology.Triangles) continue;
            bool inSubmesh = sm == submesh;
            int[] tris = mesh.GetTriangles(sm);
            for (int t = 0; t < tris.Length; t += 3)
            {
                int i0 = tris[t];
                int i1 = tris[t + 1];
                int i2 = tris[t + 2];
                Vector3 p0 = vertices[i0];
                Vector3 p1 = vertices[i1];
                Vector3 p2 = vertices[i2];
                Vector3 normal = Vector3.Cross(p1 - p0, p2 - p0);
                // Degenerate triangles have no usable normal and are left out of edge adjacency.
                if (normal.sqrMagnitude < 1e-16f) continue;
                normal.Normalize();
                Vector3 centroid = (p0 + p1 + p2) / 3f;
                AddEdgeFace(edges, weld, uvs, i0, i1, normal, centroid, inSubmesh);
                AddEdgeFace(edges, weld, uvs, i1, i2, normal, centroid, inSubmesh);
                AddEdgeFace(edges, weld, uvs, i2, i0, normal, centroid, inSubmesh);
            }
        }

        int edgePairs = 0;
        foreach (List<ConvexEdgeFace> faces in edges.Values)
        {
            if (faces.Count < 2) continue;
            for (int a = 0; a < faces.Count; a++)
            {
                for (int b = a + 1; b < faces.Count; b++)
                {
                    ConvexEdgeFace fa = faces[a];
                    ConvexEdgeFace fb = faces[b];
                    float angle = Vector3.Angle(fa.normal, fb.normal);
                    // Pairs at or under minAngle count as flat and are skipped, as are pairs
                    // folded beyond 160 degrees.
                    if (angle <= minAngle || angle > 160f) continue;
                    Vector3 across = fb.centroid - fa.centroid;
                    if (across.sqrMagnitude < 1e-12f) continue;
                    // Convex only: the other face lies behind this face's plane.
                    if (Vector3.Dot(fa.normal, across.normalized) >= -0.001f) continue;
                    // Each face draws along its own unwelded UVs, so both UV islands at a seam
                    // receive the band.
                    if (fa.inSubmesh) DrawConvexBand(data, fa.uvA, fa.uvB);
                    if (fb.inSubmesh) DrawConvexBand(data, fb.uvA, fb.uvB);
                    edgePairs++;
                }
            }
        }

        Debug.Log("[DirtBaker] Convex mask: " + edgePairs + " edge pair(s) over " + convexAngleLimit.ToString("0.#")
            + " deg (submesh " + submesh + ").");
    }

    /// <summary>
    /// Adds a face to the list for its welded edge. The key puts the smaller welded index in the
    /// high 32 bits, so both windings of a shared edge map to one key. The uint cast stops sign
    /// extension from clobbering the high half.
    /// </summary>
    private void AddEdgeFace(Dictionary<long, List<ConvexEdgeFace>> edges, int[] weld, Vector2[] uvs, int a, int b,
        Vector3 faceNormal, Vector3 faceCentroid, bool inSubmesh)
    {
        int wa = weld[a];
        int wb = weld[b];
        if (wa == wb) return;

        long key = wa < wb ? ((long)wa << 32) | (uint)wb : ((long)wb << 32) | (uint)wa;
        if (!edges.TryGetValue(key, out List<ConvexEdgeFace> faces))
        {
            faces = new List<ConvexEdgeFace>(2);
            edges[key] = faces;
        }
        // Lists hold at most 8 faces, which bounds the pairwise loop in BuildConvexMask.
        if (faces.Count >= 8) return;

        ConvexEdgeFace face;
        face.normal = faceNormal;
        face.centroid = faceCentroid;
        // UVs come from the original, unwelded indices, so the band is drawn in this face's own
        // island.
        face.uvA = uvs[a];
        face.uvB = uvs[b];
        face.inSubmesh = inSubmesh;
        faces.Add(face);
    }

    /// <summary>
    /// Stamps a soft disc every half texel along the UV edge and keeps the maximum weight per
    /// texel, so overlapping stamps and bands never exceed 1.
    /// </summary>
    private void DrawConvexBand(CavityData data, Vector2 uvA, Vector2 uvB)
    {
        int res = data.resolution;
        Vector2 start = uvA * res;
        Vector2 end = uvB * res;
        float width = Mathf.Max(1f, convexBandPixels);
        // The square search window reaches one texel past the band width, which covers every texel
        // with nonzero weight.
        int radius = Mathf.CeilToInt(width) + 1;
        int steps = Mathf.Max(1, Mathf.CeilToInt(Vector2.Distance(start, end) * 2f));

        for (int s = 0; s <= steps; s++)
        {
            Vector2 center = Vector2.Lerp(start, end, (float)s / steps);
            // Subtracting 0.5 before rounding picks the texel whose centre is nearest, because
            // texel centres sit at x + 0.5.
            int cx = Mathf.RoundToInt(center.x - 0.5f);
            int cy = Mathf.RoundToInt(center.y - 0.5f);
            for (int dy = -radius; dy <= radius; dy++)
            {
                int y = cy + dy;
                if (y < 0 || y >= res) continue;
                for (int dx = -radius; dx <= radius; dx++)
                {
                    int x = cx + dx;
                    if (x < 0 || x >= res) continue;
                    float dist = Vector2.Distance(new Vector2(x + 0.5f, y + 0.5f), center);
                    // With width 3, a texel centre within 1 texel of the line gets 1.0, one at 2.5
                    // gets 0.5, and one at 4 or more gets 0.
                    float weight = Mathf.Clamp01(1f - (dist - 1f) / width);
                    int index = y * res + x;
                    if (weight > data.convex[index]) data.convex[index] = weight;
                }
            }
        }
    }

    /// <summary>
    /// Packs cavity into R and B and convex into G, with alpha 1 for mapped texels and transparent
    /// black elsewhere, then pads the seams.
    /// </summary>
    private Texture2D BuildCavityTexture(CavityData data)
    {
        int res = data.resolution;
        var tex = new Texture2D(res, res, TextureFormat.RGBA32, false);
        tex.wrapMode = TextureWrapMode.Clamp;
        var pixels = new Color[res * res];
        for (int i = 0; i < pixels.Length; i++)
        {
            float cavity = data.cavity[i];
            float convex = data.convex != null ? data.convex[i] : 0f;
            pixels[i] = data.mapped[i] ? new Color(cavity, convex, cavity, 1f) : new Color(0f, 0f, 0f, 0f);
        }

        if (seamPadPixels > 0)
        {
            EnsureSeamDilator();
            bool[] mask = (bool[])data.mapped.Clone();
            AOSeamDilator.Dilate(pixels, mask, res, res, seamPadPixels, true);
        }

        tex.SetPixels(pixels);
        tex.Apply();
        return tex;
    }

    /// <summary>
    /// Looks for a dilator on this object first, then anywhere in the scene, and only adds one if
    /// none is found.
    /// </summary>
    private void EnsureSeamDilator()
    {
        if (seamDilator != null) return;
        seamDilator = GetComponent<AOSeamDilator>();
        if (seamDilator == null)
            seamDilator = UnityEngine.Object.FindObjectOfType<AOSeamDilator>();
        if (seamDilator == null)
            seamDilator = gameObject.AddComponent<AOSeamDilator>();
    }

    /// <summary>
    /// Spiral sample directions around +Y. Each step advances the azimuth by the golden angle, and
    /// cos(theta) = sqrt(1 - t) spaces elevations with a cosine-weighted distribution. Sample 0
    /// points straight along the normal.
    /// </summary>
    private Vector3[] GenerateHemisphereSamples(int count)
    {
        var samples = new Vector3[count];
        float goldenAngle = Mathf.PI * (3f - Mathf.Sqrt(5f));
        for (int i = 0; i < count; i++)
        {
            float t = (float)i / count;
            float theta = Mathf.Acos(Mathf.Sqrt(1f - t));
            float phi = goldenAngle * i;
            float sinTheta = Mathf.Sin(theta);
            samples[i] = new Vector3(sinTheta * Mathf.Cos(phi), Mathf.Cos(theta), sinTheta * Mathf.Sin(phi));
        }
        return samples;
    }

    public static float GrungeNoise(Vector3 p)
    {
        // Two octaves weighted 0.65 and 0.35 are remapped with (n - 0.3) / 0.45 and smoothed. Sums
        // at or below 0.3 give 0, and sums at or above 0.75 give 1.
        return SmoothStep01((ValueNoise(p) * 0.65f + ValueNoise(p * 2.13f) * 0.35f - 0.3f) / 0.45f);
    }

    private static float SmoothStep01(float t)
    {
        t = Mathf.Clamp01(t);
        return t * t * (3f - 2f * t);
    }

    private static float Hash(float ix, float iy, float iz)
    {
        // Takes the fractional part of a scaled sine of the lattice coordinates, which gives a
        // value in [0, 1) per lattice point.
        float h = Mathf.Sin(ix * 127.1f + iy * 311.7f + iz * 74.7f) * 43758.547f;
        return h - Mathf.Floor(h);
    }

    /// <summary>
    /// Trilinear blend of hashed values at the eight corners of the unit cell containing p. The
    /// result is continuous across cell borders and stays within [0, 1).
    /// </summary>
    private static float ValueNoise(Vector3 p)
    {
        float ix = Mathf.Floor(p.x);
        float iy = Mathf.Floor(p.y);
        float iz = Mathf.Floor(p.z);
        float fx = p.x - ix;
        float fy = p.y - iy;
        float fz = p.z - iz;
        // Smoothstep fades give zero slope at cell faces, which hides the lattice grid in the
        // noise.
        fx = fx * fx * (3f - 2f * fx);
        fy = fy * fy * (3f - 2f * fy);
        fz = fz * fz * (3f - 2f * fz);

        float c000 = Hash(ix, iy, iz);
        float c100 = Hash(ix + 1f, iy, iz);
        float c010 = Hash(ix, iy + 1f, iz);
        float c110 = Hash(ix + 1f, iy + 1f, iz);
        float c001 = Hash(ix, iy, iz + 1f);
        float c101 = Hash(ix + 1f, iy, iz + 1f);
        float c011 = Hash(ix, iy + 1f, iz + 1f);
        float c111 = Hash(ix + 1f, iy + 1f, iz + 1f);

        float x00 = Mathf.Lerp(c000, c100, fx);
        float x10 = Mathf.Lerp(c010, c110, fx);
        float x01 = Mathf.Lerp(c001, c101, fx);
        float x11 = Mathf.Lerp(c011, c111, fx);
        float y0 = Mathf.Lerp(x00, x10, fy);
        float y1 = Mathf.Lerp(x01, x11, fy);
        return Mathf.Lerp(y0, y1, fz);
    }

    /// <summary>
    /// Per-submesh bake result. The arrays are resolution squared in size and indexed y *
    /// resolution + x. The signature records the settings the entry was made under.
    /// </summary>
    private class CavityData
    {
        public float[] cavity;
        public float[] convex;
        public Vector3[] worldPos;
        public Vector3[] worldNormal;
        public bool[] mapped;
        public Texture2D texture;
        public int signature;
        public int resolution;
        public bool failed;
    }

    /// <summary>
    /// One triangle's side of an edge: its normal and centroid for the convex test, and its own UV
    /// endpoints for drawing.
    /// </summary>
    private struct ConvexEdgeFace
    {
        public Vector3 normal;
        public Vector3 centroid;
        public Vector2 uvA;
        public Vector2 uvB;
        public bool inSubmesh;
    }
}
