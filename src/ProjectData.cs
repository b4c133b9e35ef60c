/*
 * Saves a project's settings as newline-separated "key=value" text and rebuilds a ProjectData from
 * that text. ToText writes each field in turn through Line and small formatters (F, B, Vec3, Quat,
 * Col, IntList, Escape). Each list is written as a count key followed by index-prefixed keys such
 * as "layer.0.name". Parse first splits the text into a key-to-value dictionary, then reads each
 * field back through typed getters that return a default when a key is missing. The two methods
 * must agree on every key name, on the order of packed components and on the escaping, because
 * nothing else ties them together.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Plain data snapshot of one project.
///
/// Stored as line-based "key=value" text; every key is optional on read and
/// falls back to a default, so an empty or zero-layer project still loads.
/// </summary>
public class ProjectData
{
    /// <summary>
    /// Written under "version". Parse uses it as the fallback when that key is missing or
    /// unparsable, but nothing in Parse reads differently based on the stored value.
    /// </summary>
    public const int CurrentVersion = 1;

    public int version = CurrentVersion;
    public string projectName = "Untitled";

    public Vector3 modelPosition = Vector3.zero;
    public Quaternion modelRotation = Quaternion.identity;
    public Vector3 modelScale = Vector3.one;

    /// <summary>Which bundled starter produced this, or "" for an imported one.</summary>
    public string starterKind = "";

    /// <summary>
    /// Stored separately from the submesh name lists, and neither ToText nor Parse checks that this
    /// count matches their lengths.
    /// </summary>
    public int submeshCount;

    public int paintResolution;
    public int canvasWidth;
    public int canvasHeight;

    public string sourceModelFileName = "";
    public string sourceModelPath = "";

    public bool exportLinked;
    public string exportFolder = "";
    public string exportStem = "";

    /// <summary>
    /// Parse also defaults this to true, but only when the key is absent. A present value other
    /// than "1" or "true" reads back as false.
    /// </summary>
    public bool exportAllSubmeshes = true;
    public bool exportAllLayers;
    public bool exportMerge = true;
    public string exportTarget = "";

    public string avatarKind = "";

    // The model's slot names and the submesh naming.
    public List<string> meshNames = new List<string>();
    public List<string> submeshDisplayNames = new List<string>();
    public List<string> submeshFileBaseNames = new List<string>();

    public int maskSlotCount;

    // Brush
    public Color brushColor = Color.white;
    public float brushSize = 0.1f;
    public float brushHardness = 0.9f;
    public float brushOpacity = 1f;
    public bool stampMode;

    // Camera
    public Vector3 camOffset = Vector3.zero;
    public float camDistance = 5f;
    public float camYaw;
    public float camPitch;
    public bool camOrtho;
    public float camOrthoSize = 1f;

    // Symmetry
    public bool symmetryEnabled;
    public int symmetryAxis;
    public float symmetryPlane;

    /// <summary>
    /// Written as one comma-joined line of integers. An empty list still writes the key, with an
    /// empty value.
    /// </summary>
    public List<int> transparentSubmeshes = new List<int>();

    // Per-submesh PBR values, stored as parallel lists.
    public List<int> baseMatIndices = new List<int>();
    /// <summary>
    /// baseMatIndices alone decides how many baseMat entries ToText writes. The other five lists
    /// are read by position and may be shorter or longer than it.
    /// </summary>
    public List<Color> baseMatAlbedo = new List<Color>();
    public List<float> baseMatMetallic = new List<float>();
    public List<float> baseMatRough = new List<float>();
    public List<float> baseMatAO = new List<float>();
    public List<float> baseMatHeight = new List<float>();

    public List<LayerInfo> layers = new List<LayerInfo>();
    /// <summary>
    /// Not checked against layers.Count when writing or reading, so it round-trips even if it is
    /// out of range.
    /// </summary>
    public int activeLayer;

    public List<ReferenceInfo> references = new List<ReferenceInfo>();
    public List<TextureInfo> libraryTextures = new List<TextureInfo>();
    /// <summary>
    /// Written and read as a plain integer, with -1 as the fallback. Like activeLayer, it is never
    /// checked against libraryTextures.
    /// </summary>
    public int selectedTexture = -1;

    /// <summary>Live Photo regions.</summary>
    public List<LiveRegionData> liveRegions = new List<LiveRegionData>();

    /// <summary>Favorite paint profiles (colour, stamp index and optional gradient
    /// finish).</summary>
    public List<FavoriteInfo> favorites = new List<FavoriteInfo>();

    /// <summary>
    /// A layer whose name key is missing gets "Layer " plus its index from Parse, for example
    /// "Layer 2", not this field's default "Layer".
    /// </summary>
    public class LayerInfo
    {
        public string name = "Layer";
        public float opacity = 1f;
        public int blend;
        public bool visible = true;
    }

    /// <summary>
    /// The three gradient fields are only saved when hasGradient is true. Otherwise a reloaded
    /// favourite keeps the white/black/0 defaults declared here.
    /// </summary>
    public class FavoriteInfo
    {
        public Color color = Color.white;
        public int stampIndex = -1;
        public bool preserveColor;
        public bool hasGradient;
        public Color gradientStart = Color.white;
        public Color gradientEnd = Color.black;
        public int gradientFillMode;
    }

    public class TextureInfo
    {
        public string fileName = "";
        public string name = "Texture";
    }

    /// <summary>
    /// Position, size and pan are packed into comma lists on save. A missing or partial list
    /// reloads the absent components as 0, not as any field default declared here.
    /// </summary>
    public class ReferenceInfo
    {
        public string fileName = "";

        public float posX;
        public float posY;
        public float width;
        public float height;

        public float panX;
        public float panY;
        public float zoom = 1f;
        public float rotationDeg;
        public float projectionScale = 1f;

        public bool tiled;
        public bool hidden;
        public bool active;
        public float displayOpacity = 0.7f;
        public bool detailMode;
        public float detailThreshold = 0.5f;
    }

    // ---- serialization -----------------------------------------------------

    /// <summary>Plain "key=value" lines. Floats use the round-trip ("R")
    /// format so re-loading reproduces the exact same numbers.</summary>
    public string ToText()
    {
        // Key order in the output does not matter to Parse, which looks every value up by key.
        // Only the exact key spellings and the packed component order must match.
        StringBuilder sb = new StringBuilder(2048);

        Line(sb, "version", version.ToString(CultureInfo.InvariantCulture));
        // Every free-text string goes through Escape. An embedded newline would otherwise end the
        // line early, and the rest of the value would be read as a separate key.
        Line(sb, "projectName", Escape(projectName));

        Line(sb, "model.pos", Vec3(modelPosition));
        Line(sb, "model.rot", Quat(modelRotation));
        Line(sb, "model.scale", Vec3(modelScale));

        Line(sb, "submeshCount", submeshCount.ToString(CultureInfo.InvariantCulture));
        Line(sb, "paintResolution", paintResolution.ToString(CultureInfo.InvariantCulture));
        Line(sb, "canvasWidth", canvasWidth.ToString(CultureInfo.InvariantCulture));
        Line(sb, "canvasHeight", canvasHeight.ToString(CultureInfo.InvariantCulture));

        Line(sb, "sourceModel", Escape(sourceModelFileName));
        Line(sb, "sourceModelPath", Escape(sourceModelPath));

        Line(sb, "exportLinked", B(exportLinked));
        Line(sb, "exportFolder", Escape(exportFolder));
        Line(sb, "exportStem", Escape(exportStem));
        Line(sb, "exportAllSubmeshes", B(exportAllSubmeshes));
        Line(sb, "exportAllLayers", B(exportAllLayers));
        Line(sb, "exportMerge", B(exportMerge));
        Line(sb, "exportTarget", Escape(exportTarget));
        Line(sb, "avatarKind", Escape(avatarKind));
        Line(sb, "starterKind", Escape(starterKind));

        // Slot names and submesh naming, line-indexed rather than packed into
        // one comma-joined line, because a name can itself contain a comma.
        Line(sb, "meshCount", meshNames.Count.ToString(CultureInfo.InvariantCulture));
        for (int i = 0; i < meshNames.Count; i++)
            Line(sb, "mesh." + i + ".name", Escape(meshNames[i]));
        Line(sb, "submeshNameCount", submeshDisplayNames.Count.ToString(CultureInfo.InvariantCulture));
        for (int i = 0; i < submeshDisplayNames.Count; i++)
            Line(sb, "submeshName." + i, Escape(submeshDisplayNames[i]));
        Line(sb, "submeshFileCount", submeshFileBaseNames.Count.ToString(CultureInfo.InvariantCulture));
        for (int i = 0; i < submeshFileBaseNames.Count; i++)
            Line(sb, "submeshFile." + i, Escape(submeshFileBaseNames[i]));

        Line(sb, "maskSlotCount", maskSlotCount.ToString(CultureInfo.InvariantCulture));

        Line(sb, "brush.color", Col(brushColor));
        Line(sb, "brush.size", F(brushSize));
        Line(sb, "brush.hardness", F(brushHardness));
        Line(sb, "brush.opacity", F(brushOpacity));
        Line(sb, "brush.stampMode", B(stampMode));

        Line(sb, "cam.offset", Vec3(camOffset));
        Line(sb, "cam.distance", F(camDistance));
        Line(sb, "cam.yaw", F(camYaw));
        Line(sb, "cam.pitch", F(camPitch));
        Line(sb, "cam.ortho", B(camOrtho));
        Line(sb, "cam.orthoSize", F(camOrthoSize));

        Line(sb, "sym.enabled", B(symmetryEnabled));
        Line(sb, "sym.axis", symmetryAxis.ToString(CultureInfo.InvariantCulture));
        Line(sb, "sym.plane", F(symmetryPlane));

        Line(sb, "transparent", IntList(transparentSubmeshes));

        // SafeAt pads any parallel list that is shorter than baseMatIndices with the same defaults
        // Parse uses. For example, with three indices and only one albedo, entries 1 and 2 get
        // albedo 0.5,0.5,0.5,1. Extra entries in a longer list are not written at all.
        Line(sb, "baseMatCount", baseMatIndices.Count.ToString(CultureInfo.InvariantCulture));
        for (int i = 0; i < baseMatIndices.Count; i++)
        {
            string p = "baseMat." + i + ".";
            Line(sb, p + "index", baseMatIndices[i].ToString(CultureInfo.InvariantCulture));
            Line(sb, p + "albedo", Col(SafeAt(baseMatAlbedo, i, new Color(0.5f, 0.5f, 0.5f, 1f))));
            Line(sb, p + "metallic", F(SafeAt(baseMatMetallic, i, 0f)));
            Line(sb, p + "rough", F(SafeAt(baseMatRough, i, 0.5f)));
            Line(sb, p + "ao", F(SafeAt(baseMatAO, i, 1f)));
            Line(sb, p + "height", F(SafeAt(baseMatHeight, i, 0.5f)));
        }

        Line(sb, "layerCount", layers.Count.ToString(CultureInfo.InvariantCulture));
        // Written even when there are no layers, so an empty project still round-trips its
        // activeLayer value.
        Line(sb, "activeLayer", activeLayer.ToString(CultureInfo.InvariantCulture));
        for (int i = 0; i < layers.Count; i++)
        {
            LayerInfo l = layers[i];
            string p = "layer." + i + ".";
            Line(sb, p + "name", Escape(l.name));
            Line(sb, p + "opacity", F(l.opacity));
            Line(sb, p + "blend", l.blend.ToString(CultureInfo.InvariantCulture));
            Line(sb, p + "visible", B(l.visible));
        }

        Line(sb, "refCount", references.Count.ToString(CultureInfo.InvariantCulture));
        for (int i = 0; i < references.Count; i++)
        {
            ReferenceInfo r = references[i];
            string p = "ref." + i + ".";
            Line(sb, p + "file", Escape(r.fileName));
            // Packed in the order posX, posY, width, height. Parse's GetFloats assigns the
            // components by position, so this order must stay the same on both sides.
            Line(sb, p + "rect", F(r.posX) + "," + F(r.posY) + "," + F(r.width) + "," + F(r.height));
            Line(sb, p + "zoom", F(r.zoom));
            Line(sb, p + "pan", F(r.panX) + "," + F(r.panY));
            Line(sb, p + "rot", F(r.rotationDeg));
            Line(sb, p + "pscale", F(r.projectionScale));
            Line(sb, p + "tiled", B(r.tiled));
            Line(sb, p + "hidden", B(r.hidden));
            Line(sb, p + "active", B(r.active));
            Line(sb, p + "opacity", F(r.displayOpacity));
            Line(sb, p + "detail", B(r.detailMode));
            Line(sb, p + "dthresh", F(r.detailThreshold));
        }

        Line(sb, "texCount", libraryTextures.Count.ToString(CultureInfo.InvariantCulture));
        Line(sb, "texSelected", selectedTexture.ToString(CultureInfo.InvariantCulture));
        for (int i = 0; i < libraryTextures.Count; i++)
        {
            TextureInfo t = libraryTextures[i];
            string p = "tex." + i + ".";
            Line(sb, p + "file", Escape(t.fileName));
            Line(sb, p + "name", Escape(t.name));
        }

        Line(sb, "regionCount", liveRegions.Count.ToString(CultureInfo.InvariantCulture));
        for (int r = 0; r < liveRegions.Count; r++)
        {
            LiveRegionData d = liveRegions[r];
            string p = "region." + r + ".";
            Line(sb, p + "name", Escape(d.name));
            Line(sb, p + "shape", d.shapeMode.ToString(CultureInfo.InvariantCulture));

            // Points are packed as "x,y;x,y". For example, (0.5,1) and (2,3) become "0.5,1;2,3".
            // The invariant culture in F keeps the decimal mark as '.', so ',' and ';' work only
            // as separators.
            StringBuilder pts = new StringBuilder();
            for (int i = 0; i < d.points.Count; i++)
            {
                if (i > 0) pts.Append(';');
                pts.Append(F(d.points[i].x)).Append(',').Append(F(d.points[i].y));
            }
            Line(sb, p + "pts", pts.ToString());

            Line(sb, p + "hasCam", B(d.hasCamera));
            // camOff is packed by hand here but read back with GetVec3, which expects the same
            // three comma-separated floats. camView holds distance, yaw and pitch in that order.
            Line(sb, p + "camOff", F(d.camOffset.x) + "," + F(d.camOffset.y) + "," + F(d.camOffset.z));
            Line(sb, p + "camView", F(d.camDistance) + "," + F(d.camYaw) + "," + F(d.camPitch));
            Line(sb, p + "camOrtho", B(d.camOrtho));
            Line(sb, p + "camOrthoSize", F(d.camOrthoSize));

            // Paint fill (filling a region's photo with a color or gradient). All
            // optional in the line reader, so a project with none of these keys still
            // loads as the default plain-image region.
            Line(sb, p + "fillType", d.fillType.ToString(CultureInfo.InvariantCulture));
            Line(sb, p + "solid", Col(d.solidColor));
            Line(sb, p + "gStart", Col(d.gradStart));
            Line(sb, p + "gEnd", Col(d.gradEnd));
            Line(sb, p + "gMode", d.gradMode.ToString(CultureInfo.InvariantCulture));
            Line(sb, p + "gAngle", F(d.gradAngleRad));
            Line(sb, p + "gExtent", F(d.gradManualExtentPx));
            Line(sb, p + "gRadCtrSet", B(d.gradRadialCenterSet));
            Line(sb, p + "gRadCtr", F(d.gradRadialCenter.x) + "," + F(d.gradRadialCenter.y));
            Line(sb, p + "gRadRadius", F(d.gradRadialRadiusPx));
            Line(sb, p + "feather", F(d.featherPx));
            Line(sb, p + "invert", B(d.invert));
            Line(sb, p + "through", B(d.paintThrough));

            Line(sb, p + "ovFile", Escape(d.overlayFile));
            Line(sb, p + "ovRect",
                F(d.overlayCenter.x) + "," + F(d.overlayCenter.y) + "," +
                F(d.overlaySize.x) + "," + F(d.overlaySize.y));
            Line(sb, p + "ovRot", F(d.overlayRotRad));
            Line(sb, p + "ovTiled", B(d.overlayTiled));
            Line(sb, p + "ovOpacity", F(d.overlayOpacity));
        }

        Line(sb, "favCount", favorites.Count.ToString(CultureInfo.InvariantCulture));
        for (int i = 0; i < favorites.Count; i++)
        {
            FavoriteInfo f = favorites[i];
            string p = "fav." + i + ".";
            Line(sb, p + "color", Col(f.color));
            Line(sb, p + "stampIndex", f.stampIndex.ToString(CultureInfo.InvariantCulture));
            Line(sb, p + "preserve", B(f.preserveColor));
            Line(sb, p + "hasGrad", B(f.hasGradient));
            // When there is no gradient, these three keys are left out entirely. Parse only looks
            // for them when hasGrad reads as "1" or "true".
            if (f.hasGradient)
            {
                Line(sb, p + "gradStart", Col(f.gradientStart));
                Line(sb, p + "gradEnd", Col(f.gradientEnd));
                Line(sb, p + "gradFill", f.gradientFillMode.ToString(CultureInfo.InvariantCulture));
            }
        }

        return sb.ToString();
    }

    public static ProjectData Parse(string text)
    {
        // Null or empty text returns null rather than a default project. Any other text, even text
        // with no recognised keys, yields a ProjectData with all fields at their defaults.
        if (string.IsNullOrEmpty(text)) return null;

        Dictionary<string, string> map = new Dictionary<string, string>();
        // Text saved with "\r\n" or lone "\r" line endings is normalised to '\n' first, so each
        // value is still split into its own line.
        string[] lines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];
            // Blank lines and lines with no '=' are skipped silently rather than rejected.
            if (line.Length == 0) continue;
            // Only the first '=' splits the line, so values may contain '='. For example,
            // "exportFolder=a=b" gives the key "exportFolder" and the value "a=b".
            int eq = line.IndexOf('=');
            if (eq < 0) continue;
            string key = line.Substring(0, eq);
            string value = line.Substring(eq + 1);
            // A duplicated key overwrites the earlier one, so the last occurrence in the text
            // wins.
            map[key] = value;
        }

        ProjectData p = new ProjectData();

        // The stored version is copied into the result, but nothing below depends on it.
        p.version = GetInt(map, "version", CurrentVersion);
        p.projectName = Unescape(GetStr(map, "projectName", "Untitled"));

        p.modelPosition = GetVec3(map, "model.pos", Vector3.zero);
        p.modelRotation = GetQuat(map, "model.rot", Quaternion.identity);
        p.modelScale = GetVec3(map, "model.scale", Vector3.one);

        p.submeshCount = GetInt(map, "submeshCount", 0);
        p.paintResolution = GetInt(map, "paintResolution", 0);
        p.canvasWidth = GetInt(map, "canvasWidth", 0);
        p.canvasHeight = GetInt(map, "canvasHeight", 0);

        p.sourceModelFileName = Unescape(GetStr(map, "sourceModel", ""));
        p.sourceModelPath = Unescape(GetStr(map, "sourceModelPath", ""));

        p.exportLinked = GetB(map, "exportLinked", false);
        p.exportFolder = Unescape(GetStr(map, "exportFolder", ""));
        p.exportStem = Unescape(GetStr(map, "exportStem", ""));
        p.exportAllSubmeshes = GetB(map, "exportAllSubmeshes", true);
        p.exportAllLayers = GetB(map, "exportAllLayers", false);
        p.exportMerge = GetB(map, "exportMerge", true);
        p.exportTarget = Unescape(GetStr(map, "exportTarget", ""));
        p.avatarKind = Unescape(GetStr(map, "avatarKind", ""));
        p.starterKind = Unescape(GetStr(map, "starterKind", ""));

        // Count keys are trusted as written. If "meshCount=3" is present but "mesh.1.name" is
        // missing, that slot becomes "". A missing or negative count gives an empty list.
        int meshNameCount = GetInt(map, "meshCount", 0);
        for (int i = 0; i < meshNameCount; i++)
            p.meshNames.Add(Unescape(GetStr(map, "mesh." + i + ".name", "")));
        int subDisplayCount = GetInt(map, "submeshNameCount", 0);
        for (int i = 0; i < subDisplayCount; i++)
            p.submeshDisplayNames.Add(Unescape(GetStr(map, "submeshName." + i, "")));
        int subFileCount = GetInt(map, "submeshFileCount", 0);
        for (int i = 0; i < subFileCount; i++)
            p.submeshFileBaseNames.Add(Unescape(GetStr(map, "submeshFile." + i, "")));

        p.maskSlotCount = GetInt(map, "maskSlotCount", 0);

        p.brushColor = GetCol(map, "brush.color", Color.white);
        p.brushSize = GetF(map, "brush.size", 0.1f);
        p.brushHardness = GetF(map, "brush.hardness", 0.9f);
        p.brushOpacity = GetF(map, "brush.opacity", 1f);
        p.stampMode = GetB(map, "brush.stampMode", false);

        p.camOffset = GetVec3(map, "cam.offset", Vector3.zero);
        p.camDistance = GetF(map, "cam.distance", 5f);
        p.camYaw = GetF(map, "cam.yaw", 0f);
        p.camPitch = GetF(map, "cam.pitch", 0f);
        p.camOrtho = GetB(map, "cam.ortho", false);
        p.camOrthoSize = GetF(map, "cam.orthoSize", 1f);

        p.symmetryEnabled = GetB(map, "sym.enabled", false);
        p.symmetryAxis = GetInt(map, "sym.axis", 0);
        p.symmetryPlane = GetF(map, "sym.plane", 0f);

        // Returns an empty list when the key is missing or empty, and skips any entry that does
        // not parse as an integer.
        p.transparentSubmeshes = GetIntList(map, "transparent");

        int baseMatCount = GetInt(map, "baseMatCount", 0);
        for (int i = 0; i < baseMatCount; i++)
        {
            string bp = "baseMat." + i + ".";
            // A missing index falls back to the entry's own position i.
            p.baseMatIndices.Add(GetInt(map, bp + "index", i));
            p.baseMatAlbedo.Add(GetCol(map, bp + "albedo", new Color(0.5f, 0.5f, 0.5f, 1f)));
            p.baseMatMetallic.Add(GetF(map, bp + "metallic", 0f));
            p.baseMatRough.Add(GetF(map, bp + "rough", 0.5f));
            p.baseMatAO.Add(GetF(map, bp + "ao", 1f));
            p.baseMatHeight.Add(GetF(map, bp + "height", 0.5f));
        }

        int layerCount = GetInt(map, "layerCount", 0);
        p.activeLayer = GetInt(map, "activeLayer", 0);
        for (int i = 0; i < layerCount; i++)
        {
            string lp = "layer." + i + ".";
            LayerInfo l = new LayerInfo();
            l.name = Unescape(GetStr(map, lp + "name", "Layer " + i));
            l.opacity = GetF(map, lp + "opacity", 1f);
            l.blend = GetInt(map, lp + "blend", 0);
            l.visible = GetB(map, lp + "visible", true);
            p.layers.Add(l);
        }

        int refCount = GetInt(map, "refCount", 0);
        for (int i = 0; i < refCount; i++)
        {
            string rp = "ref." + i + ".";
            ReferenceInfo r = new ReferenceInfo();
            r.fileName = Unescape(GetStr(map, rp + "file", ""));
            // GetFloats always returns exactly the requested number of elements, so these indexes
            // cannot go out of range. A missing rect reloads as four zeros.
            float[] rect = GetFloats(map, rp + "rect", 4);
            r.posX = rect[0]; r.posY = rect[1]; r.width = rect[2]; r.height = rect[3];
            r.zoom = GetF(map, rp + "zoom", 1f);
            float[] pan = GetFloats(map, rp + "pan", 2);
            r.panX = pan[0]; r.panY = pan[1];
            r.rotationDeg = GetF(map, rp + "rot", 0f);
            r.projectionScale = GetF(map, rp + "pscale", 1f);
            r.tiled = GetB(map, rp + "tiled", false);
            r.hidden = GetB(map, rp + "hidden", false);
            r.active = GetB(map, rp + "active", false);
            r.displayOpacity = GetF(map, rp + "opacity", 0.7f);
            r.detailMode = GetB(map, rp + "detail", false);
            r.detailThreshold = GetF(map, rp + "dthresh", 0.5f);
            p.references.Add(r);
        }

        int texCount = GetInt(map, "texCount", 0);
        p.selectedTexture = GetInt(map, "texSelected", -1);
        for (int i = 0; i < texCount; i++)
        {
            string tp = "tex." + i + ".";
            TextureInfo t = new TextureInfo();
            t.fileName = Unescape(GetStr(map, tp + "file", ""));
            t.name = Unescape(GetStr(map, tp + "name", "Texture"));
            p.libraryTextures.Add(t);
        }

        int regionCount = GetInt(map, "regionCount", 0);
        for (int r = 0; r < regionCount; r++)
        {
            string p0 = "region." + r + ".";
            LiveRegionData d = new LiveRegionData();
            d.name = Unescape(GetStr(map, p0 + "name", "Region"));
            d.shapeMode = GetInt(map, p0 + "shape", 0);

            // Points are rebuilt from the "x,y;x,y" string, and each malformed fragment is dropped
            // on its own. For example, "1,2;bad;3" yields only (1,2), because "bad" and "3" each
            // split into fewer than two parts.
            string pts = GetStr(map, p0 + "pts", "");
            if (!string.IsNullOrEmpty(pts))
            {
                string[] parts = pts.Split(';');
                for (int i = 0; i < parts.Length; i++)
                {
                    string[] xy = parts[i].Split(',');
                    if (xy.Length < 2) continue;
                    float px, py;
                    if (float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out px) &&
                        float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out py))
                        d.points.Add(new Vector2(px, py));
                }
            }

            d.hasCamera = GetB(map, p0 + "hasCam", false);
            d.camOffset = GetVec3(map, p0 + "camOff", Vector3.zero);
            // A missing camView gives a distance, yaw and pitch of 0. This differs from the
            // top-level camera, whose missing distance falls back to 5.
            float[] cam = GetFloats(map, p0 + "camView", 3);
            d.camDistance = cam[0]; d.camYaw = cam[1]; d.camPitch = cam[2];
            d.camOrtho = GetB(map, p0 + "camOrtho", false);
            d.camOrthoSize = GetF(map, p0 + "camOrthoSize", 1f);

            d.fillType = GetInt(map, p0 + "fillType", 0);
            d.solidColor = GetCol(map, p0 + "solid", Color.white);
            d.gradStart = GetCol(map, p0 + "gStart", Color.white);
            d.gradEnd = GetCol(map, p0 + "gEnd", Color.black);
            d.gradMode = GetInt(map, p0 + "gMode", 0);
            d.gradAngleRad = GetF(map, p0 + "gAngle", 0f);
            // The -1 defaults here and for gRadRadius are passed through as read, with no range
            // check.
            d.gradManualExtentPx = GetF(map, p0 + "gExtent", -1f);
            d.gradRadialCenterSet = GetB(map, p0 + "gRadCtrSet", false);
            float[] gradCtr = GetFloats(map, p0 + "gRadCtr", 2);
            d.gradRadialCenter = new Vector2(gradCtr[0], gradCtr[1]);
            d.gradRadialRadiusPx = GetF(map, p0 + "gRadRadius", -1f);
            d.featherPx = GetF(map, p0 + "feather", 0f);
            d.invert = GetB(map, p0 + "invert", false);
            d.paintThrough = GetB(map, p0 + "through", false);

            d.overlayFile = Unescape(GetStr(map, p0 + "ovFile", ""));
            // A missing ovRect leaves both overlayCenter and overlaySize at (0,0).
            float[] ov = GetFloats(map, p0 + "ovRect", 4);
            d.overlayCenter = new Vector2(ov[0], ov[1]);
            d.overlaySize = new Vector2(ov[2], ov[3]);
            d.overlayRotRad = GetF(map, p0 + "ovRot", 0f);
            d.overlayTiled = GetB(map, p0 + "ovTiled", false);
            d.overlayOpacity = GetF(map, p0 + "ovOpacity", 1f);

            p.liveRegions.Add(d);
        }

        int favCount = GetInt(map, "favCount", 0);
        for (int i = 0; i < favCount; i++)
        {
            string fp = "fav." + i + ".";
            FavoriteInfo f = new FavoriteInfo();
            f.color = GetCol(map, fp + "color", Color.white);
            f.stampIndex = GetInt(map, fp + "stampIndex", -1);
            f.preserveColor = GetB(map, fp + "preserve", false);
            f.hasGradient = GetB(map, fp + "hasGrad", false);
            // Without a true hasGrad, any gradStart, gradEnd or gradFill keys in the text are
            // ignored.
            if (f.hasGradient)
            {
                f.gradientStart = GetCol(map, fp + "gradStart", Color.white);
                f.gradientEnd = GetCol(map, fp + "gradEnd", Color.black);
                f.gradientFillMode = GetInt(map, fp + "gradFill", 0);
            }
            p.favorites.Add(f);
        }

        return p;
    }

    // ---- helpers -----------------------------------------------------------

    private static void Line(StringBuilder sb, string key, string value)
    {
        // Always ends with '\n' whatever the platform's newline. Parse accepts that as well as
        // "\r\n" and "\r".
        sb.Append(key).Append('=').Append(value).Append('\n');
    }

    /// <summary>
    /// The invariant culture is required here. In a culture that uses ',' as the decimal mark, 0.5
    /// would be written as "0,5" and would break the comma-packed vectors and colours.
    /// </summary>
    private static string F(float v) { return v.ToString("R", CultureInfo.InvariantCulture); }
    /// <summary>
    /// Writes "1" or "0". GetB also accepts "true" in any letter case on reading.
    /// </summary>
    private static string B(bool v) { return v ? "1" : "0"; }

    private static string Vec3(Vector3 v) { return F(v.x) + "," + F(v.y) + "," + F(v.z); }
    private static string Quat(Quaternion q) { return F(q.x) + "," + F(q.y) + "," + F(q.z) + "," + F(q.w); }
    private static string Col(Color c) { return F(c.r) + "," + F(c.g) + "," + F(c.b) + "," + F(c.a); }

    /// <summary>
    /// Returns the fallback for a null list or an out-of-range index instead of throwing. This lets
    /// ToText write parallel lists of unequal length.
    /// </summary>
    private static T SafeAt<T>(List<T> list, int index, T fallback)
    {
        if (list == null || index < 0 || index >= list.Count) return fallback;
        return list[index];
    }

    private static string IntList(List<int> values)
    {
        // A null or empty list gives "", which GetIntList reads back as an empty list.
        if (values == null || values.Count == 0) return "";
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < values.Count; i++)
        {
            if (i > 0) sb.Append(',');
            sb.Append(values[i].ToString(CultureInfo.InvariantCulture));
        }
        return sb.ToString();
    }

    // Only backslash and newline need escaping: both sides of "key=value" are
    // single-line.
    private static string Escape(string s)
    {
        if (string.IsNullOrEmpty(s)) return "";
        // Backslashes are doubled before newlines become "\n". In the other order, the backslash
        // added for each newline would be doubled too, and Unescape would read it back as a
        // literal backslash followed by 'n'. Raw '\r' characters are dropped rather than escaped,
        // so they are lost on the round trip.
        return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "");
    }

    private static string Unescape(string s)
    {
        if (string.IsNullOrEmpty(s)) return "";
        StringBuilder sb = new StringBuilder(s.Length);
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            // A trailing lone backslash is kept as is. A backslash followed by anything other than
            // 'n' or another backslash is also kept, and the next character is then copied
            // normally.
            if (c != '\\' || i + 1 >= s.Length) { sb.Append(c); continue; }
            char n = s[i + 1];
            // For example, the stored text "a\\b\nc" decodes to a, one backslash, b, a real
            // newline, then c.
            if (n == 'n') { sb.Append('\n'); i++; }
            else if (n == '\\') { sb.Append('\\'); i++; }
            else sb.Append(c);
        }
        return sb.ToString();
    }

    private static string GetStr(Dictionary<string, string> m, string k, string def)
    {
        string v;
        // Returns the raw stored text. Callers must pass strings through Unescape themselves.
        return m.TryGetValue(k, out v) ? v : def;
    }

    private static int GetInt(Dictionary<string, string> m, string k, int def)
    {
        string v;
        int r;
        // A value that is present but not an integer, such as "1.5", gives the default rather than
        // a truncated number.
        if (m.TryGetValue(k, out v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out r)) return r;
        return def;
    }

    private static float GetF(Dictionary<string, string> m, string k, float def)
    {
        string v;
        float r;
        if (m.TryGetValue(k, out v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out r)) return r;
        return def;
    }

    private static bool GetB(Dictionary<string, string> m, string k, bool def)
    {
        string v;
        if (!m.TryGetValue(k, out v)) return def;
        // Once the key is present, the default no longer applies. "1" or "true" in any case give
        // true, and anything else, such as "yes" or "", gives false.
        return v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase);
    }

    private static float[] GetFloats(Dictionary<string, string> m, string k, int count)
    {
        float[] result = new float[count];
        string v;
        if (m.TryGetValue(k, out v))
        {
            string[] parts = v.Split(',');
            // Components that are missing or unparsable stay 0, and extra components are ignored.
            // For example, "1.5,x" with a count of 4 gives [1.5, 0, 0, 0].
            for (int i = 0; i < count && i < parts.Length; i++)
            {
                float f;
                if (float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out f)) result[i] = f;
            }
        }
        return result;
    }

    private static Vector3 GetVec3(Dictionary<string, string> m, string k, Vector3 def)
    {
        // The default is used only when the key is absent. A present but malformed value such as
        // model.scale "x" gives (0,0,0), not Vector3.one.
        if (!m.ContainsKey(k)) return def;
        float[] f = GetFloats(m, k, 3);
        return new Vector3(f[0], f[1], f[2]);
    }

    private static Quaternion GetQuat(Dictionary<string, string> m, string k, Quaternion def)
    {
        if (!m.ContainsKey(k)) return def;
        float[] f = GetFloats(m, k, 4);
        Quaternion q = new Quaternion(f[0], f[1], f[2], f[3]);
        // All-zero means the values were missing or malformed: a zero quaternion
        // is not a valid rotation, so fall back to the default.
        if (q.x == 0f && q.y == 0f && q.z == 0f && q.w == 0f) return def;
        return q;
    }

    private static Color GetCol(Dictionary<string, string> m, string k, Color def)
    {
        // As with GetVec3, a present but malformed colour becomes (0,0,0,0), fully transparent
        // black, rather than the default.
        if (!m.ContainsKey(k)) return def;
        float[] f = GetFloats(m, k, 4);
        return new Color(f[0], f[1], f[2], f[3]);
    }

    private static List<int> GetIntList(Dictionary<string, string> m, string k)
    {
        List<int> list = new List<int>();
        string v;
        // Entries that fail to parse are dropped rather than replaced. For example, "1,,3" gives
        // [1, 3].
        if (!m.TryGetValue(k, out v) || v.Length == 0) return list;
        string[] parts = v.Split(',');
        for (int i = 0; i < parts.Length; i++)
        {
            int n;
            if (int.TryParse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) list.Add(n);
        }
        return list;
    }
}
