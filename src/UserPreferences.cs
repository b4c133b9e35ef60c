/*
 * Persists per-user settings through Unity's PlayerPrefs. Each setting has a private key string
 * and a matching public Get/Save pair, and the class holds no other state. Getters pass the
 * caller's fallback straight to PlayerPrefs, which returns it while the key is missing, so nothing
 * has to be seeded before first use; the Has methods let a caller tell "never saved" apart from a
 * saved value that happens to equal the fallback. Booleans are stored as int 1/0, colours as
 * "#"-prefixed RGBA hex strings through ReadColor and WriteColor, and everything else as the plain
 * int, float or string. Every Save method sets its key or keys and then calls PlayerPrefs.Save, so
 * each change is written to disk at once rather than on a normal quit.
 */
using UnityEngine;

// Tiny persistence helper for per-machine UI setup.
//
// PlayerPrefs under the hood: a per-user value on every platform Unity supports (the registry
// on Windows, a plist on macOS, a prefs file on Linux), and absent on a fresh install, so the
// very first launch on a new machine always comes up at the caller's fallback.
// Never use PlayerPrefs.DeleteAll on this - it's shared with whatever else the program may come
// to store there.
public static class UserPreferences
{
    /// <summary>
    /// The key strings, not the constant names, are what get stored. Changing a string makes its
    /// getter fall back as though nothing had been saved, and two constants holding the same string
    /// would read and write one shared value. Keeping the constants private routes every access
    /// through the typed methods below, and any new accessor for a key must use the same
    /// PlayerPrefs type as the existing one.
    /// </summary>
    private const string KeyUIScale = "smp.ui.scale";
    // Remembered sidebar width - a personal physical-size call, like the scale
    // factor itself.
    private const string KeySidebarWidth = "smp.ui.sidebarwidth";
    /// <summary>
    /// Touched only through GetInt/SetInt by the bool pair below, with 1 or 0 as the stored value.
    /// </summary>
    private const string KeyWelcomeHidden = "smp.welcome.hide";
    /// <summary>
    /// Same 1/0 bool encoding, read with a != 0 test, so any nonzero stored value counts as on.
    /// </summary>
    private const string KeyUpdateCheckOnStartup = "smp.update.auto";
    private const string KeyTintHue = "smp.tint.hue";
    private const string KeyTintSat = "smp.tint.sat";
    private const string KeyTintVal = "smp.tint.val";
    /// <summary>
    /// HasPaintResolution checks this key alone, which is how a first launch with no saved canvas
    /// size is detected.
    /// </summary>
    private const string KeyPaintResolution = "smp.paint.resolution";
    /// <summary>
    /// A float; HasLineDensity inspects only this key, in the same way the canvas-size check does.
    /// </summary>
    private const string KeyLineDensity = "smp.line.density";
    // The gizmo hit tolerance in physical pixels - machine-specific, so it lives
    // in PlayerPrefs like everything else UI-shaped.
    private const string KeyGizmoClickThreshold = "smp.gizmo.clickthreshold";
    /// <summary>
    /// The four grass keys hold floats exactly as they were passed in. Nothing here clamps them, so
    /// any range limit belongs to the code that reads them back.
    /// </summary>
    private const string KeyGrassDensity = "smp.grass.density";
    private const string KeyGrassHeightVar = "smp.grass.heightvar";
    private const string KeyGrassWidthVar = "smp.grass.widthvar";
    private const string KeyGrassWind = "smp.grass.wind";
    // The gradient colour block (one shared start/end pair).
    private const string KeyGradientOn = "smp.grad.on";
    /// <summary>
    /// Holds a string rather than numbers: WriteColor stores "#RRGGBBAA" and ReadColor parses it
    /// back, so this key should be used only through those two helpers.
    /// </summary>
    private const string KeyGradientStart = "smp.grad.start";
    private const string KeyGradientEnd = "smp.grad.end";
    // Where the Linear gradient anchors.
    private const string KeyGradientFillMode = "smp.grad.fillmode";
    /// <summary>
    /// The brush float keys (radius, opacity, hardness, wrapping, rotation, jitter, spacing, tile
    /// size) are stored with no range check on either write or read.
    /// </summary>
    private const string KeyBrushRadius = "smp.brush.radius";
    private const string KeyBrushOpacity = "smp.brush.opacity";
    private const string KeyBrushHardness = "smp.brush.hardness";
    private const string KeyBrushWrapping = "smp.brush.wrapping";
    private const string KeyBrushRotation = "smp.brush.rotation";
    private const string KeyBrushRotationJitter = "smp.brush.rotjitter";
    private const string KeyBrushSpacing = "smp.brush.spacing";
    /// <summary>
    /// Read with == 1 rather than != 0, as are the stick-to-surface and eyedropper-average flags.
    /// The setters write only 1 or 0, so both tests agree on every value this class stores.
    /// </summary>
    private const string KeyBrushFollowStroke = "smp.brush.followstroke";
    private const string KeyBrushStickToSurface = "smp.brush.sticktosurface";
    private const string KeyBrushOrientation = "smp.brush.orientation";
    private const string KeyBrushTiling = "smp.brush.tiling";
    private const string KeyBrushTileSize = "smp.brush.tilesize";
    private const string KeyBrushRandomOffset = "smp.brush.randomoffset";
    private const string KeyBrushTileAnchorToModel = "smp.brush.tileanchormodel";
    /// <summary>
    /// A string key; SaveBrushPreset turns null into "" before storing it.
    /// </summary>
    private const string KeyBrushPreset = "smp.brush.preset";
    private const string KeyPhotoMaterialTiles = "smp.photomat.tiles";
    private const string KeyPhotoMeshCutStretched = "smp.photomesh.cutstretched";
    private const string KeyAutoSeamFix = "smp.seamfix.auto";
    /// <summary>
    /// An int limited to 0–128 by Mathf.Clamp in both GetSeamFixSize and SaveSeamFixSize.
    /// </summary>
    private const string KeySeamFixSize = "smp.seamfix.size";
    private const string KeyMirrorSampleAll = "smp.mirror.sampleall";
    private const string KeyBlurAmount = "smp.blur.amount";
    private const string KeyBlurFalloff = "smp.blur.falloff";
    private const string KeySharpenAmount = "smp.sharpen.amount";
    private const string KeySharpenFalloff = "smp.sharpen.falloff";
    private const string KeySmudgeStrength = "smp.smudge.strength";
    private const string KeySmudgeFalloff = "smp.smudge.falloff";
    /// <summary>
    /// Tolerance is a float; the mode and over keys that follow are plain ints whose meaning is
    /// left to the caller.
    /// </summary>
    private const string KeySeedFillTolerance = "smp.seedfill.tolerance";
    private const string KeySeedFillMode = "smp.seedfill.mode";
    private const string KeySeedFillOver = "smp.seedfill.over";
    private const string KeyRegionApplyMode = "smp.regionfill.applymode";
    private const string KeyRegionShapeMode = "smp.regionfill.shapemode";
    private const string KeyEyedropperAverage = "smp.eyedropper.average";
    private const string KeyEyedropperAvgRadius = "smp.eyedropper.avgradius";
    // Collapsible section open/closed state; the section name is appended to this prefix.
    private const string KeySectionOpenPrefix = "smp.section.";
    // Per-machine brush-angle, depth-paint and view overlay settings.
    private const string KeyBrushAngleEnabled = "smp.brushangle.enabled";
    /// <summary>
    /// Float degrees, saved as given with no wrapping into a 0–360 range.
    /// </summary>
    private const string KeyBrushAngleDegrees = "smp.brushangle.degrees";
    private const string KeyDepthPaintEnabled = "smp.depthpaint.enabled";
    /// <summary>
    /// A single float for the depth-paint radii setting, not one key per radius.
    /// </summary>
    private const string KeyDepthPaintRadii = "smp.depthpaint.radii";
    private const string KeyWireframeOverlay = "smp.wireframe.overlay";
    private const string KeyClayTrueBlack = "smp.clay.trueblack";
    private const string KeyPbrDisplay = "smp.pbr.display";
    // The per-machine preference-save batch. Each getter returns the fallback when
    // the key is absent.
    private const string KeyUVSeamOverlay = "smp.uvseams.overlay";
    /// <summary>
    /// Constant names and stored strings differ here: OriginGrid is stored under "grid.overlay" and
    /// OriginAxes under "origin.overlay". Only the string is persisted, so the constants can be
    /// renamed freely, but changing a string loses the saved value.
    /// </summary>
    private const string KeyOriginGrid = "smp.grid.overlay";
    private const string KeyOriginAxes = "smp.origin.overlay";
    private const string KeyPlainScrollZooms = "smp.scroll.plainzoom";
    /// <summary>
    /// A float, returned by its getter with no lower bound applied.
    /// </summary>
    private const string KeyWheelSpeed = "smp.scroll.speed";
    private const string KeyTrackballRotate = "smp.view.trackball";
    private const string KeyPenPressure = "smp.pen.pressure";
    /// <summary>
    /// Stored as a 1/0 bool, not as a device index or name.
    /// </summary>
    private const string KeyPenDevice = "smp.pen.device";
    // The saved pen-mapping sliders.
    private const string KeyPenPressureDebug = "smp.pen.pressuredebug";
    /// <summary>
    /// These five pen-mapping values use separate float keys, so each one falls back on its own
    /// when only some of them have been saved.
    /// </summary>
    private const string KeyPenFullAt = "smp.pen.fullat";
    private const string KeyPenGamma = "smp.pen.gamma";
    private const string KeyPenMinSize = "smp.pen.minsize";
    private const string KeyPenSmoothing = "smp.pen.smoothing";
    private const string KeyPenThreshold = "smp.pen.threshold";
    // The pen drag dead zone.
    private const string KeyPenDragDeadZone = "smp.pen.dragdeadzone";
    private const string KeyPenStylusReticle = "smp.pen.stylusreticle";
    /// <summary>
    /// A 1/0 bool, like the trackball key beside it.
    /// </summary>
    private const string KeyOrthographic = "smp.view.orthographic";
    private const string KeySymmetryEnabled = "smp.symmetry.enabled";
    /// <summary>
    /// The axis is an int; which axis each number selects is decided by the caller.
    /// </summary>
    private const string KeySymmetryAxis = "smp.symmetry.axis";
    /// <summary>
    /// An int rather than a bool, so more than two positions can be stored.
    /// </summary>
    private const string KeyBrushSlidersSide = "smp.brush.sliderside";
    private const string KeyBrushReticle = "smp.brush.reticle";
    private const string KeyBrushFollow = "smp.brush.follow";
    /// <summary>
    /// Distance and ease are float keys separate from the bool follow toggle above them.
    /// </summary>
    private const string KeyBrushFollowDist = "smp.brush.followdist";
    private const string KeyBrushFollowEase = "smp.brush.followease";
    private const string KeyAutoSelectSubmesh = "smp.submesh.autoselect";
    // The hover info readout and its verbosity.
    private const string KeyHoverInfo = "smp.hover.info";
    private const string KeyHoverInfoVerbose = "smp.hover.verbose";
    // Generator magnitudes below are remembered-controls only: magnitudes, never a click or a
    // model decision.
    private const string KeyAOReach = "smp.ao.reach";
    // The remembered AO generator strength/falloff pair.
    private const string KeyAOStrength = "smp.ao.strength";
    private const string KeyAOFalloff = "smp.ao.falloff";
    private const string KeyDirtReach = "smp.dirt.reach";
    private const string KeyDirtAmount = "smp.dirt.amount";
    /// <summary>
    /// The stored string ends in "tight", shorter than the constant name; only that string
    /// identifies the saved value.
    /// </summary>
    private const string KeyDirtTightness = "smp.dirt.tight";
    private const string KeyDirtGrunge = "smp.dirt.grunge";
    private const string KeyDirtGrain = "smp.dirt.grain";
    /// <summary>
    /// A string key holding "#RRGGBBAA" hex, read and written through the same helpers as the
    /// gradient colours.
    /// </summary>
    private const string KeyDirtColor = "smp.dirt.color";
    // A sixth remembered Dirt single - the edge angle.
    private const string KeyDirtEdgeAngle = "smp.dirt.edgeangle";
    private const string KeyEdgeWearAngle = "smp.edgewear.angle";
    // The Edge Wear magnitudes.
    private const string KeyEdgeWearStrength = "smp.edgewear.strength";
    private const string KeyEdgeWearWidth = "smp.edgewear.width";
    // The UV-seam weld radius.
    private const string KeyEdgeWearWeld = "smp.edgewear.weld";
    private const string KeySmartWearAmount = "smp.smartwear.amount";
    private const string KeySmartWearSharpness = "smp.smartwear.sharpness";
    private const string KeySmartWearSoftness = "smp.smartwear.softness";
    // The bake resolution selector (the panel validates the range).
    private const string KeySmartWearResolution = "smp.smartwear.res";
    /// <summary>
    /// A float; the resolution selector above is the only Smart Wear key stored as an int.
    /// </summary>
    private const string KeySmartWearExposure = "smp.smartwear.exposure";
    // The "round the corners" dial:
    private const string KeySmartWearCorners = "smp.smartwear.corners";
    // The Smart Wear model height dial.
    private const string KeySmartWearModelHeight = "smp.smartwear.modelheight";
    // Hard-surface bake: the bake's resolution, cage and flip-green settings.
    private const string KeyHPBakeResolution = "smp.hpbake.res";
    /// <summary>
    /// The cage is a float, while the resolution above it is an int and flip green below it is a
    /// 1/0 bool.
    /// </summary>
    private const string KeyHPBakeCage = "smp.hpbake.cage";
    private const string KeyHPBakeFlipGreen = "smp.hpbake.flipgreen";
    // The Grime Gradient dials (amount/sharpness/softness singles).
    private const string KeyGrimeAmount = "smp.grime.amount";
    private const string KeyGrimeSharpness = "smp.grime.sharpness";
    private const string KeyGrimeSoftness = "smp.grime.softness";
    // The breakup generator's settings - its enable flag and the
    // amount/grain/contrast/seed dials.
    private const string KeyBreakupEnable = "smp.breakup.enable";
    private const string KeyBreakupAmount = "smp.breakup.amount";
    private const string KeyBreakupGrain = "smp.breakup.grain";
    private const string KeyBreakupContrast = "smp.breakup.contrast";
    /// <summary>
    /// The seed goes through SetFloat/GetFloat like the other breakup dials, so it round-trips as a
    /// float.
    /// </summary>
    private const string KeyBreakupSeed = "smp.breakup.seed";
    // The capture drawer's settings - the pixel width and three dropdown selections.
    private const string KeyScreenshotWidth = "smp.screenshot.width";
    /// <summary>
    /// Dropdown indexes are stored raw. If the option list changes, an old index comes back
    /// unchanged and may point at a different option or at none.
    /// </summary>
    private const string KeyScreenshotAspect = "smp.screenshot.aspect";
    private const string KeyScreenshotBg = "smp.screenshot.bg";
    private const string KeyScreenshotMode = "smp.screenshot.mode";
    /// <summary>
    /// X and Y are separate float keys, but SaveDiagnosisKeyPosition sets both before a single
    /// Save.
    /// </summary>
    private const string KeyDiagnosisKeyX = "smp.diagnosis.key.x";
    private const string KeyDiagnosisKeyY = "smp.diagnosis.key.y";
    // Export target: the last export mode.
    private const string KeyExportTarget = "smp.export.target";
    // The opt-in model-file watcher. Per-machine UI setup, stored in PlayerPrefs along
    // with its siblings.
    private const string KeyModelWatch = "smp.modelwatch.auto";
    // Three remembered default folders.
    private const string KeyModelsFolder = "smp.folder.models";
    /// <summary>
    /// Stored under "smp.folder.refs" even though the constant and its methods say Textures;
    /// keeping that string keeps folders that were already saved.
    /// </summary>
    private const string KeyTexturesFolder = "smp.folder.refs";
    private const string KeyAnimationsFolder = "smp.folder.animations";
    // Skybox maker's remembered control setup.
    private const string KeySkyboxViewGuide = "smp.skybox.vguide";
    /// <summary>
    /// An int index; vertical below is a 1/0 bool and the zoom FOV is a float.
    /// </summary>
    private const string KeySkyboxAspectIndex = "smp.skybox.aspect";
    private const string KeySkyboxVertical = "smp.skybox.vertical";
    private const string KeySkyboxZoomFov = "smp.skybox.zoomfov";
    /// <summary>
    /// The skybox preset is stored as an int index, whereas the brush preset is stored as a string.
    /// </summary>
    private const string KeySkyboxPreset = "smp.skybox.preset";

    /// <summary>
    /// Returns "" when nothing has been saved. Nothing checks that the folder still exists, so
    /// callers must handle a stale or empty path.
    /// </summary>
    public static string GetModelsFolder() =>
        PlayerPrefs.GetString(KeyModelsFolder, "");

    /// <summary>
    /// Null is stored as "", so after SaveModelsFolder(null) the getter returns "" just as it did
    /// before any save.
    /// </summary>
    public static void SaveModelsFolder(string path)
    {
        PlayerPrefs.SetString(KeyModelsFolder, path ?? "");
        // Flushing right after the set means the folder persists even if the process ends without
        // a normal quit.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Same "" default and the same lack of any existence check as the models folder.
    /// </summary>
    public static string GetTexturesFolder() =>
        PlayerPrefs.GetString(KeyTexturesFolder, "");

    /// <summary>
    /// The key behind this pair is "smp.folder.refs", not a texture-named string.
    /// </summary>
    public static void SaveTexturesFolder(string path)
    {
        PlayerPrefs.SetString(KeyTexturesFolder, path ?? "");
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Same "" default as the other two folder getters; the returned path is not validated.
    /// </summary>
    public static string GetAnimationsFolder() =>
        PlayerPrefs.GetString(KeyAnimationsFolder, "");

    /// <summary>
    /// Null maps to "" exactly as it does in the other two folder setters.
    /// </summary>
    public static void SaveAnimationsFolder(string path)
    {
        PlayerPrefs.SetString(KeyAnimationsFolder, path ?? "");
        PlayerPrefs.Save();
    }

    // The mode index of the last export. Returns the caller's fallback when absent.
    public static int GetExportTarget(int fallback) =>
        PlayerPrefs.GetInt(KeyExportTarget, fallback);

    /// <summary>
    /// The int is stored as given. An index outside the current list of export modes comes back
    /// unchanged, so the reader has to range-check it.
    /// </summary>
    public static void SaveExportTarget(int v)
    {
        PlayerPrefs.SetInt(KeyExportTarget, v);
        PlayerPrefs.Save();
    }

    // The diagnosis key's remembered position. Returns the caller's fallback when absent.
    public static float GetDiagnosisKeyX(float fallback) =>
        PlayerPrefs.GetFloat(KeyDiagnosisKeyX, fallback);

    /// <summary>
    /// Y falls back independently of X. Because this class writes the two only together, a caller
    /// normally gets either both saved values or both fallbacks.
    /// </summary>
    public static float GetDiagnosisKeyY(float fallback) =>
        PlayerPrefs.GetFloat(KeyDiagnosisKeyY, fallback);

    /// <summary>
    /// Both coordinates are set before one Save, so a single disk write covers the pair.
    /// </summary>
    public static void SaveDiagnosisKeyPosition(float x, float y)
    {
        PlayerPrefs.SetFloat(KeyDiagnosisKeyX, x);
        PlayerPrefs.SetFloat(KeyDiagnosisKeyY, y);
        PlayerPrefs.Save();
    }

    // The capture drawer's settings. Three dropdown indexes and the pixel width,
    // returning the caller's fallback when absent; writes flush to disk immediately like every
    // other preference here.
    public static int GetScreenshotWidth(int fallback) => PlayerPrefs.GetInt(KeyScreenshotWidth, fallback);

    /// <summary>
    /// The width is stored with no limit, so a zero or very large width is returned as saved on the
    /// next read.
    /// </summary>
    public static void SaveScreenshotWidth(int v)
    {
        PlayerPrefs.SetInt(KeyScreenshotWidth, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The aspect index is read raw; the caller's fallback is used only while the key is absent.
    /// </summary>
    public static int GetScreenshotAspect(int fallback) => PlayerPrefs.GetInt(KeyScreenshotAspect, fallback);

    public static void SaveScreenshotAspect(int v)
    {
        PlayerPrefs.SetInt(KeyScreenshotAspect, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The background dropdown index is kept under "smp.screenshot.bg" and returned without
    /// validation.
    /// </summary>
    public static int GetScreenshotBackground(int fallback) => PlayerPrefs.GetInt(KeyScreenshotBg, fallback);

    public static void SaveScreenshotBackground(int v)
    {
        PlayerPrefs.SetInt(KeyScreenshotBg, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The mode index follows the same raw-int pattern as aspect and background.
    /// </summary>
    public static int GetScreenshotMode(int fallback) => PlayerPrefs.GetInt(KeyScreenshotMode, fallback);

    public static void SaveScreenshotMode(int v)
    {
        PlayerPrefs.SetInt(KeyScreenshotMode, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The fallback applies only to an absent key. A saved 0 or negative scale is returned as it
    /// is, so the caller has to clamp before applying it.
    /// </summary>
    public static float GetUIScale(float fallback) => PlayerPrefs.GetFloat(KeyUIScale, fallback);

    /// <summary>
    /// Writes the float without validation and flushes at once.
    /// </summary>
    public static void SaveUIScale(float v)
    {
        PlayerPrefs.SetFloat(KeyUIScale, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The width is a float, read raw like the UI scale.
    /// </summary>
    public static float GetSidebarWidth(float fallback) => PlayerPrefs.GetFloat(KeySidebarWidth, fallback);

    public static void SaveSidebarWidth(float v)
    {
        PlayerPrefs.SetFloat(KeySidebarWidth, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Worked trace of the bool encoding: with fallback true and no saved key, GetInt returns 1 and
    /// 1 != 0 gives true. After SaveWelcomeHidden(false) the key holds 0, and the same call returns
    /// false.
    /// </summary>
    public static bool GetWelcomeHidden(bool fallback) => PlayerPrefs.GetInt(KeyWelcomeHidden, fallback ? 1 : 0) != 0;

    /// <summary>
    /// Writes only 1 or 0, which matches the != 0 read above.
    /// </summary>
    public static void SaveWelcomeHidden(bool v)
    {
        PlayerPrefs.SetInt(KeyWelcomeHidden, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    // Update check on startup: a single toggle; the caller supplies the default.
    public static bool GetUpdateCheckOnStartup(bool fallback) => PlayerPrefs.GetInt(KeyUpdateCheckOnStartup, fallback ? 1 : 0) != 0;

    /// <summary>
    /// Same 1/0 write. The getter returns the caller's fallback until this has been called once.
    /// </summary>
    public static void SaveUpdateCheckOnStartup(bool v)
    {
        PlayerPrefs.SetInt(KeyUpdateCheckOnStartup, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    // The opt-in model-file watcher (the auto-update toggle's sibling pattern).
    public static bool GetModelWatch(bool fallback) => PlayerPrefs.GetInt(KeyModelWatch, fallback ? 1 : 0) != 0;

    /// <summary>
    /// A bool write in the same 1/0 form as the update-check toggle.
    /// </summary>
    public static void SaveModelWatch(bool v)
    {
        PlayerPrefs.SetInt(KeyModelWatch, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    // The remembered interface colour. Present only once a colour has been saved, so the
    // uncoloured default can be restored exactly.
    public static bool HasInterfaceColor() => PlayerPrefs.HasKey(KeyTintHue);

    /// <summary>
    /// The three components are set before a single Save. HasInterfaceColor tests only the hue key,
    /// which works because this method writes all three together. The values are stored exactly as
    /// given, with no range check.
    /// </summary>
    public static void SaveInterfaceColor(float hue, float saturation, float value)
    {
        PlayerPrefs.SetFloat(KeyTintHue, hue);
        PlayerPrefs.SetFloat(KeyTintSat, saturation);
        PlayerPrefs.SetFloat(KeyTintVal, value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Check HasInterfaceColor first. Without it, an absent key and a saved hue equal to the
    /// fallback cannot be told apart.
    /// </summary>
    public static float GetTintHue(float fallback) => PlayerPrefs.GetFloat(KeyTintHue, fallback);

    /// <summary>
    /// Saturation falls back on its own key; it is present whenever hue is, because
    /// SaveInterfaceColor writes both.
    /// </summary>
    public static float GetTintSaturation(float fallback) => PlayerPrefs.GetFloat(KeyTintSat, fallback);

    /// <summary>
    /// The value component follows the same fallback rule as hue and saturation.
    /// </summary>
    public static float GetTintValue(float fallback) => PlayerPrefs.GetFloat(KeyTintVal, fallback);

    // The remembered chosen canvas size. HasPaintResolution lets the very first launch,
    // with nothing saved yet, fall back to the built-in default.
    public static bool HasPaintResolution() => PlayerPrefs.HasKey(KeyPaintResolution);

    /// <summary>
    /// GetInt already returns the fallback when the key is absent. HasPaintResolution adds the case
    /// this call cannot show: for example, with fallback 2048 and a saved 2048, both give 2048, but
    /// only HasPaintResolution reveals that a choice was saved.
    /// </summary>
    public static int GetPaintResolution(int fallback) => PlayerPrefs.GetInt(KeyPaintResolution, fallback);

    /// <summary>
    /// Stored without any range check; after this runs, HasPaintResolution returns true.
    /// </summary>
    public static void SavePaintResolution(int resolution)
    {
        PlayerPrefs.SetInt(KeyPaintResolution, resolution);
        PlayerPrefs.Save();
    }

    // Line Drawing's remembered density - same present-only-once-set shape as the canvas
    // size above.
    public static bool HasLineDensity() => PlayerPrefs.HasKey(KeyLineDensity);

    /// <summary>
    /// Uses the same Has/Get split as the canvas size: Get alone returns the fallback for an
    /// unsaved key.
    /// </summary>
    public static float GetLineDensity(float fallback) => PlayerPrefs.GetFloat(KeyLineDensity, fallback);

    /// <summary>
    /// Writing this key makes HasLineDensity return true from then on.
    /// </summary>
    public static void SaveLineDensity(float density)
    {
        PlayerPrefs.SetFloat(KeyLineDensity, density);
        PlayerPrefs.Save();
    }

    // The gradient colour block (a checkbox and two HTML colour strings;
    // ColorUtility round-trips RGBA).
    public static bool GetGradientOn(bool fallback) => PlayerPrefs.GetInt(KeyGradientOn, fallback ? 1 : 0) != 0;

    /// <summary>
    /// A 1/0 bool. Turning it off does not clear the saved colours, which stay under their own
    /// keys.
    /// </summary>
    public static void SaveGradientOn(bool v)
    {
        PlayerPrefs.SetInt(KeyGradientOn, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The fill-mode index is returned as a raw int.
    /// </summary>
    public static int GetGradientFillMode(int fallback) => PlayerPrefs.GetInt(KeyGradientFillMode, fallback);

    public static void SaveGradientFillMode(int v)
    {
        PlayerPrefs.SetInt(KeyGradientFillMode, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Goes through ReadColor, so an absent, empty or unparseable string yields the fallback.
    /// </summary>
    public static Color GetGradientStart(Color fallback) => ReadColor(KeyGradientStart, fallback);

    /// <summary>
    /// WriteColor adds the "#" and flushes, so this one-liner needs no Save of its own.
    /// </summary>
    public static void SaveGradientStart(Color c) => WriteColor(KeyGradientStart, c);

    /// <summary>
    /// The end colour falls back separately from the start colour.
    /// </summary>
    public static Color GetGradientEnd(Color fallback) => ReadColor(KeyGradientEnd, fallback);

    /// <summary>
    /// Same hex write as SaveGradientStart.
    /// </summary>
    public static void SaveGradientEnd(Color c) => WriteColor(KeyGradientEnd, c);

    // The dirt colour and the gradient pair both ride these two helpers (RGBA hex round trip;
    // a missing or unparseable string yields the fallback).
    private static Color ReadColor(string key, Color fallback)
    {
        // The "" default makes an absent key take the same early return as an empty stored string.
        string text = PlayerPrefs.GetString(key, "");
        if (string.IsNullOrEmpty(text))
        {
            return fallback;
        }

        // A parse failure returns the fallback and discards the out colour. Example: "#FF000080"
        // parses to red with alpha 128/255, about 0.502; a six-digit "#RRGGBB" string parses with
        // alpha 1.
        return ColorUtility.TryParseHtmlString(text, out Color c) ? c : fallback;
    }

    /// <summary>
    /// Shared writer for the gradient pair and the dirt colour. Because it calls Save itself, the
    /// one-line Save methods that use it are flushed too.
    /// </summary>
    private static void WriteColor(string key, Color c)
    {
        // ToHtmlStringRGBA returns eight hex digits without a "#", and the prefix is needed for
        // TryParseHtmlString to read them back as hex. Each component is clamped to 0–1 and
        // rounded to 8 bits, so 0.5 is stored as 80 and reads back as about 0.502, and values
        // above 1 come back as 1.
        PlayerPrefs.SetString(key, "#" + ColorUtility.ToHtmlStringRGBA(c));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Lets the caller tell a threshold that was never saved from one saved at the fallback value.
    /// </summary>
    public static bool HasGizmoClickThreshold() => PlayerPrefs.HasKey(KeyGizmoClickThreshold);

    /// <summary>
    /// The pixel value is returned raw, with no minimum applied.
    /// </summary>
    public static float GetGizmoClickThreshold(float fallback) => PlayerPrefs.GetFloat(KeyGizmoClickThreshold, fallback);

    /// <summary>
    /// After this runs, HasGizmoClickThreshold returns true. No lower bound is applied, so a saved
    /// 0 comes back as 0.
    /// </summary>
    public static void SaveGizmoClickThreshold(float pixels)
    {
        PlayerPrefs.SetFloat(KeyGizmoClickThreshold, pixels);
        PlayerPrefs.Save();
    }

    // Remembered brush settings. Writes flush to disk immediately.
    public static float GetBrushRadius(float fallback) => PlayerPrefs.GetFloat(KeyBrushRadius, fallback);

    /// <summary>
    /// The radius is stored as given; the getter above returns the caller's fallback only while the
    /// key is absent.
    /// </summary>
    public static void SaveBrushRadius(float v)
    {
        PlayerPrefs.SetFloat(KeyBrushRadius, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Opacity is read raw, and nothing here clamps it to 0–1.
    /// </summary>
    public static float GetBrushOpacity(float fallback) => PlayerPrefs.GetFloat(KeyBrushOpacity, fallback);

    public static void SaveBrushOpacity(float v)
    {
        PlayerPrefs.SetFloat(KeyBrushOpacity, v);
        PlayerPrefs.Save();
    }

    // Remembered Hardness.
    public static float GetBrushHardness(float fallback) => PlayerPrefs.GetFloat(KeyBrushHardness, fallback);

    /// <summary>
    /// Writes the value unclamped, as every brush float in this class does.
    /// </summary>
    public static void SaveBrushHardness(float v)
    {
        PlayerPrefs.SetFloat(KeyBrushHardness, v);
        PlayerPrefs.Save();
    }

    // Remembered Wrapping - last-used wins.
    public static float GetBrushWrapping(float fallback) => PlayerPrefs.GetFloat(KeyBrushWrapping, fallback);

    public static void SaveBrushWrapping(float v)
    {
        PlayerPrefs.SetFloat(KeyBrushWrapping, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Rotation is stored as given, with no wrapping of the angle.
    /// </summary>
    public static float GetBrushRotation(float fallback) => PlayerPrefs.GetFloat(KeyBrushRotation, fallback);

    public static void SaveBrushRotation(float v)
    {
        PlayerPrefs.SetFloat(KeyBrushRotation, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Jitter uses a key separate from rotation, so either one can be saved without the other.
    /// </summary>
    public static float GetBrushRotationJitter(float fallback) => PlayerPrefs.GetFloat(KeyBrushRotationJitter, fallback);

    public static void SaveBrushRotationJitter(float v)
    {
        PlayerPrefs.SetFloat(KeyBrushRotationJitter, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Spacing is a float with no minimum enforced here.
    /// </summary>
    public static float GetBrushSpacing(float fallback) => PlayerPrefs.GetFloat(KeyBrushSpacing, fallback);

    public static void SaveBrushSpacing(float v)
    {
        PlayerPrefs.SetFloat(KeyBrushSpacing, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Uses an == 1 test, so any stored value other than exactly 1 reads as false, unlike the != 0
    /// getters. The setter below writes only 1 or 0.
    /// </summary>
    public static bool GetBrushFollowStroke(bool fallback) => PlayerPrefs.GetInt(KeyBrushFollowStroke, fallback ? 1 : 0) == 1;

    public static void SaveBrushFollowStroke(bool v)
    {
        PlayerPrefs.SetInt(KeyBrushFollowStroke, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Uses the same == 1 read as the follow-stroke flag.
    /// </summary>
    public static bool GetBrushStickToSurface(bool fallback) => PlayerPrefs.GetInt(KeyBrushStickToSurface, fallback ? 1 : 0) == 1;

    public static void SaveBrushStickToSurface(bool v)
    {
        PlayerPrefs.SetInt(KeyBrushStickToSurface, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The orientation is stored as an int.
    /// </summary>
    public static int GetBrushOrientation(int fallback) => PlayerPrefs.GetInt(KeyBrushOrientation, fallback);

    public static void SaveBrushOrientation(int v)
    {
        PlayerPrefs.SetInt(KeyBrushOrientation, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The tiling toggle is read with != 0.
    /// </summary>
    public static bool GetBrushTiling(bool fallback) => PlayerPrefs.GetInt(KeyBrushTiling, fallback ? 1 : 0) != 0;

    public static void SaveBrushTiling(bool v)
    {
        PlayerPrefs.SetInt(KeyBrushTiling, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The tile size is a float, stored unclamped.
    /// </summary>
    public static float GetBrushTileSize(float fallback) => PlayerPrefs.GetFloat(KeyBrushTileSize, fallback);

    public static void SaveBrushTileSize(float v)
    {
        PlayerPrefs.SetFloat(KeyBrushTileSize, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A 1/0 bool read with != 0.
    /// </summary>
    public static bool GetBrushRandomOffset(bool fallback) => PlayerPrefs.GetInt(KeyBrushRandomOffset, fallback ? 1 : 0) != 0;

    public static void SaveBrushRandomOffset(bool v)
    {
        PlayerPrefs.SetInt(KeyBrushRandomOffset, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A 1/0 bool stored under "smp.brush.tileanchormodel".
    /// </summary>
    public static bool GetBrushTileAnchorToModel(bool fallback) => PlayerPrefs.GetInt(KeyBrushTileAnchorToModel, fallback ? 1 : 0) != 0;

    public static void SaveBrushTileAnchorToModel(bool v)
    {
        PlayerPrefs.SetInt(KeyBrushTileAnchorToModel, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The fallback comes from the caller. Once SaveBrushPreset(null) has run, "" is stored and
    /// returned instead of the fallback.
    /// </summary>
    public static string GetBrushPreset(string fallback) => PlayerPrefs.GetString(KeyBrushPreset, fallback);

    /// <summary>
    /// Null becomes "", so the key is set even when the preset passed in is null.
    /// </summary>
    public static void SaveBrushPreset(string v)
    {
        PlayerPrefs.SetString(KeyBrushPreset, v ?? "");
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The tile count is an int, with no range check.
    /// </summary>
    public static int GetPhotoMaterialTiles(int fallback) => PlayerPrefs.GetInt(KeyPhotoMaterialTiles, fallback);

    public static void SavePhotoMaterialTiles(int v)
    {
        PlayerPrefs.SetInt(KeyPhotoMaterialTiles, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A 1/0 bool read with != 0.
    /// </summary>
    public static bool GetAutoSeamFix(bool fallback) => PlayerPrefs.GetInt(KeyAutoSeamFix, fallback ? 1 : 0) != 0;

    public static void SaveAutoSeamFix(bool v)
    {
        PlayerPrefs.SetInt(KeyAutoSeamFix, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    // The seam-fix amount, kept within 0-128 on both read and write.
    public static int GetSeamFixSize() => Mathf.Clamp(PlayerPrefs.GetInt(KeySeamFixSize, 0), 0, 128);

    /// <summary>
    /// The value is clamped before storing and again on reading, so a value set outside this class
    /// is limited too: for example, 300 is saved as 128 and -4 as 0. The getter takes no fallback
    /// and returns 0 when the key is absent.
    /// </summary>
    public static void SaveSeamFixSize(int v)
    {
        PlayerPrefs.SetInt(KeySeamFixSize, Mathf.Clamp(v, 0, 128));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A 1/0 bool read with != 0.
    /// </summary>
    public static bool GetMirrorSampleAllLayers(bool fallback) => PlayerPrefs.GetInt(KeyMirrorSampleAll, fallback ? 1 : 0) != 0;

    public static void SaveMirrorSampleAllLayers(bool v)
    {
        PlayerPrefs.SetInt(KeyMirrorSampleAll, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The blur, sharpen and smudge amount/falloff pairs are six independent float keys, each
    /// returned raw with its own fallback.
    /// </summary>
    public static float GetBlurAmount(float fallback) => PlayerPrefs.GetFloat(KeyBlurAmount, fallback);

    public static void SaveBlurAmount(float v)
    {
        PlayerPrefs.SetFloat(KeyBlurAmount, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Falloff falls back independently of the blur amount.
    /// </summary>
    public static float GetBlurFalloff(float fallback) => PlayerPrefs.GetFloat(KeyBlurFalloff, fallback);

    public static void SaveBlurFalloff(float v)
    {
        PlayerPrefs.SetFloat(KeyBlurFalloff, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The sharpen amount is read raw, with no range check.
    /// </summary>
    public static float GetSharpenAmount(float fallback) => PlayerPrefs.GetFloat(KeySharpenAmount, fallback);

    public static void SaveSharpenAmount(float v)
    {
        PlayerPrefs.SetFloat(KeySharpenAmount, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Sharpen falloff uses its own key, separate from the blur falloff.
    /// </summary>
    public static float GetSharpenFalloff(float fallback) => PlayerPrefs.GetFloat(KeySharpenFalloff, fallback);

    public static void SaveSharpenFalloff(float v)
    {
        PlayerPrefs.SetFloat(KeySharpenFalloff, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The smudge strength is returned as saved.
    /// </summary>
    public static float GetSmudgeStrength(float fallback) => PlayerPrefs.GetFloat(KeySmudgeStrength, fallback);

    public static void SaveSmudgeStrength(float v)
    {
        PlayerPrefs.SetFloat(KeySmudgeStrength, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The smudge falloff is the last of the six brush-filter floats.
    /// </summary>
    public static float GetSmudgeFalloff(float fallback) => PlayerPrefs.GetFloat(KeySmudgeFalloff, fallback);

    public static void SaveSmudgeFalloff(float v)
    {
        PlayerPrefs.SetFloat(KeySmudgeFalloff, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Tolerance is returned raw, with no 0–1 limit applied here.
    /// </summary>
    public static float GetSeedFillTolerance(float fallback) => PlayerPrefs.GetFloat(KeySeedFillTolerance, fallback);

    public static void SaveSeedFillTolerance(float v)
    {
        PlayerPrefs.SetFloat(KeySeedFillTolerance, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Mode and over are separate int keys, and neither is validated here.
    /// </summary>
    public static int GetSeedFillMode(int fallback) => PlayerPrefs.GetInt(KeySeedFillMode, fallback);

    public static void SaveSeedFillMode(int v)
    {
        PlayerPrefs.SetInt(KeySeedFillMode, v);
        PlayerPrefs.Save();
    }

    public static int GetSeedFillOver(int fallback) => PlayerPrefs.GetInt(KeySeedFillOver, fallback);

    public static void SaveSeedFillOver(int v)
    {
        PlayerPrefs.SetInt(KeySeedFillOver, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The apply and shape modes are stored as raw ints.
    /// </summary>
    public static int GetRegionApplyMode(int fallback) => PlayerPrefs.GetInt(KeyRegionApplyMode, fallback);

    public static void SaveRegionApplyMode(int v)
    {
        PlayerPrefs.SetInt(KeyRegionApplyMode, v);
        PlayerPrefs.Save();
    }

    public static int GetRegionShapeMode(int fallback) => PlayerPrefs.GetInt(KeyRegionShapeMode, fallback);

    public static void SaveRegionShapeMode(int v)
    {
        PlayerPrefs.SetInt(KeyRegionShapeMode, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Uses an == 1 read, like the brush follow-stroke flag.
    /// </summary>
    public static bool GetEyedropperAverage(bool fallback) => PlayerPrefs.GetInt(KeyEyedropperAverage, fallback ? 1 : 0) == 1;

    public static void SaveEyedropperAverage(bool v)
    {
        PlayerPrefs.SetInt(KeyEyedropperAverage, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The radius has a key separate from the averaging toggle, so it persists while averaging is
    /// off.
    /// </summary>
    public static float GetEyedropperAvgRadius(float fallback) => PlayerPrefs.GetFloat(KeyEyedropperAvgRadius, fallback);

    public static void SaveEyedropperAvgRadius(float v)
    {
        PlayerPrefs.SetFloat(KeyEyedropperAvgRadius, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The key is the prefix plus the name as given, so "Brush" becomes "smp.section.Brush" and
    /// each distinct name gets its own stored state. A null name concatenates as nothing and yields
    /// the bare prefix.
    /// </summary>
    public static bool GetSectionOpen(string sectionName, bool fallback) =>
        PlayerPrefs.GetInt(KeySectionOpenPrefix + sectionName, fallback ? 1 : 0) != 0;

    /// <summary>
    /// Must be called with exactly the string the getter uses. Renaming a section leaves its old
    /// key behind, and the new name starts at the fallback.
    /// </summary>
    public static void SaveSectionOpen(string sectionName, bool open)
    {
        PlayerPrefs.SetInt(KeySectionOpenPrefix + sectionName, open ? 1 : 0);
        PlayerPrefs.Save();
    }

    // Brush angle, depth paint and overlays, last-used wins on every recall.
    public static bool GetBrushAngleEnabled(bool fallback) => PlayerPrefs.GetInt(KeyBrushAngleEnabled, fallback ? 1 : 0) != 0;

    /// <summary>
    /// Writes a 1/0 value that is read back with != 0.
    /// </summary>
    public static void SaveBrushAngleEnabled(bool v)
    {
        PlayerPrefs.SetInt(KeyBrushAngleEnabled, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The degrees value is returned raw.
    /// </summary>
    public static float GetBrushAngleDegrees(float fallback) => PlayerPrefs.GetFloat(KeyBrushAngleDegrees, fallback);

    public static void SaveBrushAngleDegrees(float v)
    {
        PlayerPrefs.SetFloat(KeyBrushAngleDegrees, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The toggle is kept separate from the radii float, so turning it off keeps the radii setting.
    /// </summary>
    public static bool GetDepthPaintEnabled(bool fallback) => PlayerPrefs.GetInt(KeyDepthPaintEnabled, fallback ? 1 : 0) != 0;

    public static void SaveDepthPaintEnabled(bool v)
    {
        PlayerPrefs.SetInt(KeyDepthPaintEnabled, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A single float, with no range check.
    /// </summary>
    public static float GetDepthPaintRadii(float fallback) => PlayerPrefs.GetFloat(KeyDepthPaintRadii, fallback);

    public static void SaveDepthPaintRadii(float v)
    {
        PlayerPrefs.SetFloat(KeyDepthPaintRadii, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The overlay toggle is read with != 0.
    /// </summary>
    public static bool GetWireframeOverlay(bool fallback) => PlayerPrefs.GetInt(KeyWireframeOverlay, fallback ? 1 : 0) != 0;

    public static void SaveWireframeOverlay(bool v)
    {
        PlayerPrefs.SetInt(KeyWireframeOverlay, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    // The Clay view's black mode, remembered.
    public static bool GetClayTrueBlack(bool fallback) => PlayerPrefs.GetInt(KeyClayTrueBlack, fallback ? 1 : 0) != 0;

    /// <summary>
    /// Writes a 1/0 value under "smp.clay.trueblack".
    /// </summary>
    public static void SaveClayTrueBlack(bool v)
    {
        PlayerPrefs.SetInt(KeyClayTrueBlack, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    // The PBR-Display checkbox, remembered.
    public static bool GetPbrDisplay(bool fallback) => PlayerPrefs.GetInt(KeyPbrDisplay, fallback ? 1 : 0) != 0;

    /// <summary>
    /// Writes a 1/0 value under "smp.pbr.display".
    /// </summary>
    public static void SavePbrDisplay(bool v)
    {
        PlayerPrefs.SetInt(KeyPbrDisplay, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    // The per-machine preference-save batch.
    public static bool GetUVSeamOverlay(bool fallback) => PlayerPrefs.GetInt(KeyUVSeamOverlay, fallback ? 1 : 0) != 0;

    /// <summary>
    /// Writes a 1/0 value; the getter returns the fallback until the first save.
    /// </summary>
    public static void SaveUVSeamOverlay(bool v)
    {
        PlayerPrefs.SetInt(KeyUVSeamOverlay, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Stored under "smp.grid.overlay".
    /// </summary>
    public static bool GetOriginGrid(bool fallback) => PlayerPrefs.GetInt(KeyOriginGrid, fallback ? 1 : 0) != 0;

    public static void SaveOriginGrid(bool v)
    {
        PlayerPrefs.SetInt(KeyOriginGrid, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Stored under "smp.origin.overlay".
    /// </summary>
    public static bool GetOriginAxes(bool fallback) => PlayerPrefs.GetInt(KeyOriginAxes, fallback ? 1 : 0) != 0;

    public static void SaveOriginAxes(bool v)
    {
        PlayerPrefs.SetInt(KeyOriginAxes, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A bool stored as 1/0.
    /// </summary>
    public static bool GetPlainScrollZooms(bool fallback) => PlayerPrefs.GetInt(KeyPlainScrollZooms, fallback ? 1 : 0) != 0;

    public static void SavePlainScrollZooms(bool v)
    {
        PlayerPrefs.SetInt(KeyPlainScrollZooms, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A raw float; the caller clamps if needed.
    /// </summary>
    public static float GetWheelSpeed(float fallback) => PlayerPrefs.GetFloat(KeyWheelSpeed, fallback);

    public static void SaveWheelSpeed(float v)
    {
        PlayerPrefs.SetFloat(KeyWheelSpeed, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A bool stored as 1/0, read with != 0.
    /// </summary>
    public static bool GetTrackballRotate(bool fallback) => PlayerPrefs.GetInt(KeyTrackballRotate, fallback ? 1 : 0) != 0;

    public static void SaveTrackballRotate(bool v)
    {
        PlayerPrefs.SetInt(KeyTrackballRotate, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The pressure toggle is kept separate from the mapping floats below.
    /// </summary>
    public static bool GetPenPressure(bool fallback) => PlayerPrefs.GetInt(KeyPenPressure, fallback ? 1 : 0) != 0;

    public static void SavePenPressure(bool v)
    {
        PlayerPrefs.SetInt(KeyPenPressure, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The device choice is stored only as a bool.
    /// </summary>
    public static bool GetPenDevice(bool fallback) => PlayerPrefs.GetInt(KeyPenDevice, fallback ? 1 : 0) != 0;

    public static void SavePenDevice(bool v)
    {
        PlayerPrefs.SetInt(KeyPenDevice, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    // The remembered pen-mapping settings. FullAt/Gamma/MinSize/Smoothing/Threshold
    // are floats, fallbacks supplied by the caller.
    public static bool GetPenPressureDebug(bool fallback) => PlayerPrefs.GetInt(KeyPenPressureDebug, fallback ? 1 : 0) != 0;

    /// <summary>
    /// Writes 1/0 like the other pen toggles.
    /// </summary>
    public static void SavePenPressureDebug(bool v)
    {
        PlayerPrefs.SetInt(KeyPenPressureDebug, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Each pen float uses its own key, so partial saves are possible and each getter falls back on
    /// its own.
    /// </summary>
    public static float GetPenFullAt(float fallback) => PlayerPrefs.GetFloat(KeyPenFullAt, fallback);

    public static void SavePenFullAt(float v)
    {
        PlayerPrefs.SetFloat(KeyPenFullAt, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Gamma is returned raw; a saved 0 or negative value is not rejected.
    /// </summary>
    public static float GetPenGamma(float fallback) => PlayerPrefs.GetFloat(KeyPenGamma, fallback);

    public static void SavePenGamma(float v)
    {
        PlayerPrefs.SetFloat(KeyPenGamma, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The minimum size is stored without a range check.
    /// </summary>
    public static float GetPenMinSize(float fallback) => PlayerPrefs.GetFloat(KeyPenMinSize, fallback);

    public static void SavePenMinSize(float v)
    {
        PlayerPrefs.SetFloat(KeyPenMinSize, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Smoothing is returned exactly as saved.
    /// </summary>
    public static float GetPenSmoothing(float fallback) => PlayerPrefs.GetFloat(KeyPenSmoothing, fallback);

    public static void SavePenSmoothing(float v)
    {
        PlayerPrefs.SetFloat(KeyPenSmoothing, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The threshold is returned raw, with no 0–1 limit applied.
    /// </summary>
    public static float GetPenThreshold(float fallback) => PlayerPrefs.GetFloat(KeyPenThreshold, fallback);

    public static void SavePenThreshold(float v)
    {
        PlayerPrefs.SetFloat(KeyPenThreshold, v);
        PlayerPrefs.Save();
    }

    // The remembered pen drag dead zone.
    public static float GetPenDragDeadZone(float fallback) => PlayerPrefs.GetFloat(KeyPenDragDeadZone, fallback);

    /// <summary>
    /// The dead-zone float is written unchecked and flushed.
    /// </summary>
    public static void SavePenDragDeadZone(float v)
    {
        PlayerPrefs.SetFloat(KeyPenDragDeadZone, v);
        PlayerPrefs.Save();
    }

    // Remembered stylus reticle setting.
    public static bool GetPenStylusReticle(bool fallback) => PlayerPrefs.GetInt(KeyPenStylusReticle, fallback ? 1 : 0) != 0;

    /// <summary>
    /// Writes a 1/0 value for the stylus reticle toggle.
    /// </summary>
    public static void SavePenStylusReticle(bool v)
    {
        PlayerPrefs.SetInt(KeyPenStylusReticle, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    // The orthographic camera checkbox, remembered with the trackball sibling.
    public static bool GetOrthographic(bool fallback) => PlayerPrefs.GetInt(KeyOrthographic, fallback ? 1 : 0) != 0;

    /// <summary>
    /// Writes a 1/0 value read back with != 0.
    /// </summary>
    public static void SaveOrthographic(bool v)
    {
        PlayerPrefs.SetInt(KeyOrthographic, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    // Symmetry: both knobs remembered.
    public static bool GetSymmetryEnabled(bool fallback) => PlayerPrefs.GetInt(KeySymmetryEnabled, fallback ? 1 : 0) != 0;

    /// <summary>
    /// The symmetry toggle is kept apart from the axis int, so the axis survives while symmetry is
    /// off.
    /// </summary>
    public static void SaveSymmetryEnabled(bool v)
    {
        PlayerPrefs.SetInt(KeySymmetryEnabled, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The axis int is returned raw.
    /// </summary>
    public static int GetSymmetryAxis(int fallback) => PlayerPrefs.GetInt(KeySymmetryAxis, fallback);

    public static void SaveSymmetryAxis(int v)
    {
        PlayerPrefs.SetInt(KeySymmetryAxis, v);
        PlayerPrefs.Save();
    }

    // Which side the brush sliders sit on - last used wins.
    public static int GetBrushSlidersSide(int fallback) => PlayerPrefs.GetInt(KeyBrushSlidersSide, fallback);

    /// <summary>
    /// An int is stored, so values other than two sides are kept as given.
    /// </summary>
    public static void SaveBrushSlidersSide(int v)
    {
        PlayerPrefs.SetInt(KeyBrushSlidersSide, v);
        PlayerPrefs.Save();
    }

    // The reticle circle under the cursor.
    public static bool GetBrushReticle(bool fallback) => PlayerPrefs.GetInt(KeyBrushReticle, fallback ? 1 : 0) != 0;

    /// <summary>
    /// Writes 1/0 for the reticle toggle.
    /// </summary>
    public static void SaveBrushReticle(bool v)
    {
        PlayerPrefs.SetInt(KeyBrushReticle, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    // Brush follow, remembered per-machine; the distance and ease knobs ride along.
    public static bool GetBrushFollow(bool fallback) => PlayerPrefs.GetInt(KeyBrushFollow, fallback ? 1 : 0) != 0;

    /// <summary>
    /// The follow toggle is kept separate from its distance and ease floats.
    /// </summary>
    public static void SaveBrushFollow(bool v)
    {
        PlayerPrefs.SetInt(KeyBrushFollow, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The distance float is stored unclamped.
    /// </summary>
    public static float GetBrushFollowDistance(float fallback) => PlayerPrefs.GetFloat(KeyBrushFollowDist, fallback);

    public static void SaveBrushFollowDistance(float v)
    {
        PlayerPrefs.SetFloat(KeyBrushFollowDist, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The ease float is returned raw.
    /// </summary>
    public static float GetBrushFollowEase(float fallback) => PlayerPrefs.GetFloat(KeyBrushFollowEase, fallback);

    public static void SaveBrushFollowEase(float v)
    {
        PlayerPrefs.SetFloat(KeyBrushFollowEase, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A bool stored as 1/0.
    /// </summary>
    public static bool GetAutoSelectSubmesh(bool fallback) => PlayerPrefs.GetInt(KeyAutoSelectSubmesh, fallback ? 1 : 0) != 0;

    public static void SaveAutoSelectSubmesh(bool v)
    {
        PlayerPrefs.SetInt(KeyAutoSelectSubmesh, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// HoverInfo and HoverInfoVerbose are separate keys, so the verbose choice survives while the
    /// readout is off.
    /// </summary>
    public static bool GetHoverInfo(bool fallback) => PlayerPrefs.GetInt(KeyHoverInfo, fallback ? 1 : 0) != 0;

    public static void SaveHoverInfo(bool v)
    {
        PlayerPrefs.SetInt(KeyHoverInfo, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Read with != 0, independently of the readout toggle.
    /// </summary>
    public static bool GetHoverInfoVerbose(bool fallback) => PlayerPrefs.GetInt(KeyHoverInfoVerbose, fallback ? 1 : 0) != 0;

    public static void SaveHoverInfoVerbose(bool v)
    {
        PlayerPrefs.SetInt(KeyHoverInfoVerbose, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    // The stretched mesh-cut checkbox.
    public static bool GetPhotoMeshCutStretched(bool fallback) => PlayerPrefs.GetInt(KeyPhotoMeshCutStretched, fallback ? 1 : 0) != 0;

    /// <summary>
    /// Writes 1/0 under "smp.photomesh.cutstretched".
    /// </summary>
    public static void SavePhotoMeshCutStretched(bool v)
    {
        PlayerPrefs.SetInt(KeyPhotoMeshCutStretched, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    // Generator magnitudes: each remembers its last-used value and flushes to disk on every save.
    public static float GetDirtReach(float fallback) => PlayerPrefs.GetFloat(KeyDirtReach, fallback);

    /// <summary>
    /// Each Dirt float uses its own key and is written unclamped.
    /// </summary>
    public static void SaveDirtReach(float v)
    {
        PlayerPrefs.SetFloat(KeyDirtReach, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The amount is returned raw.
    /// </summary>
    public static float GetDirtAmount(float fallback) => PlayerPrefs.GetFloat(KeyDirtAmount, fallback);

    public static void SaveDirtAmount(float v)
    {
        PlayerPrefs.SetFloat(KeyDirtAmount, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Tightness is stored under "smp.dirt.tight".
    /// </summary>
    public static float GetDirtTightness(float fallback) => PlayerPrefs.GetFloat(KeyDirtTightness, fallback);

    public static void SaveDirtTightness(float v)
    {
        PlayerPrefs.SetFloat(KeyDirtTightness, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Grunge is returned as saved.
    /// </summary>
    public static float GetDirtGrunge(float fallback) => PlayerPrefs.GetFloat(KeyDirtGrunge, fallback);

    public static void SaveDirtGrunge(float v)
    {
        PlayerPrefs.SetFloat(KeyDirtGrunge, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Grain is returned as saved.
    /// </summary>
    public static float GetDirtGrain(float fallback) => PlayerPrefs.GetFloat(KeyDirtGrain, fallback);

    public static void SaveDirtGrain(float v)
    {
        PlayerPrefs.SetFloat(KeyDirtGrain, v);
        PlayerPrefs.Save();
    }

    // The Dirt Generator's colour (the hex round trip).
    public static Color GetDirtColor(Color fallback) => ReadColor(KeyDirtColor, fallback);

    /// <summary>
    /// Goes through WriteColor, which stores "#RRGGBBAA" and flushes.
    /// </summary>
    public static void SaveDirtColor(Color c) => WriteColor(KeyDirtColor, c);

    // The sixth remembered Dirt single (the edge angle).
    public static float GetDirtEdgeAngle(float fallback) => PlayerPrefs.GetFloat(KeyDirtEdgeAngle, fallback);

    /// <summary>
    /// Uses a key separate from the Edge Wear angle, so the two generators keep their own values.
    /// </summary>
    public static void SaveDirtEdgeAngle(float v)
    {
        PlayerPrefs.SetFloat(KeyDirtEdgeAngle, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Stored under "smp.edgewear.angle", independent of the Dirt edge angle.
    /// </summary>
    public static float GetEdgeWearAngle(float fallback) => PlayerPrefs.GetFloat(KeyEdgeWearAngle, fallback);

    public static void SaveEdgeWearAngle(float v)
    {
        PlayerPrefs.SetFloat(KeyEdgeWearAngle, v);
        PlayerPrefs.Save();
    }

    // The Edge Wear magnitudes.
    public static float GetEdgeWearStrength(float fallback) => PlayerPrefs.GetFloat(KeyEdgeWearStrength, fallback);

    /// <summary>
    /// The strength float is written as given.
    /// </summary>
    public static void SaveEdgeWearStrength(float v)
    {
        PlayerPrefs.SetFloat(KeyEdgeWearStrength, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The width is returned raw.
    /// </summary>
    public static float GetEdgeWearWidth(float fallback) => PlayerPrefs.GetFloat(KeyEdgeWearWidth, fallback);

    public static void SaveEdgeWearWidth(float v)
    {
        PlayerPrefs.SetFloat(KeyEdgeWearWidth, v);
        PlayerPrefs.Save();
    }

    // The Smart Wear dials, each written through immediately.
    public static float GetSmartWearAmount(float fallback) => PlayerPrefs.GetFloat(KeySmartWearAmount, fallback);

    /// <summary>
    /// The Smart Wear amount is written as given and flushed.
    /// </summary>
    public static void SaveSmartWearAmount(float v)
    {
        PlayerPrefs.SetFloat(KeySmartWearAmount, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Sharpness is returned raw.
    /// </summary>
    public static float GetSmartWearSharpness(float fallback) => PlayerPrefs.GetFloat(KeySmartWearSharpness, fallback);

    public static void SaveSmartWearSharpness(float v)
    {
        PlayerPrefs.SetFloat(KeySmartWearSharpness, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Softness is returned raw.
    /// </summary>
    public static float GetSmartWearSoftness(float fallback) => PlayerPrefs.GetFloat(KeySmartWearSoftness, fallback);

    public static void SaveSmartWearSoftness(float v)
    {
        PlayerPrefs.SetFloat(KeySmartWearSoftness, v);
        PlayerPrefs.Save();
    }

    // The bake resolution selector; the panel validates the value.
    public static int GetSmartWearResolution(int fallback) => PlayerPrefs.GetInt(KeySmartWearResolution, fallback);

    /// <summary>
    /// The int is stored without any validation here.
    /// </summary>
    public static void SaveSmartWearResolution(int v)
    {
        PlayerPrefs.SetInt(KeySmartWearResolution, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Exposure is returned as saved.
    /// </summary>
    public static float GetSmartWearExposure(float fallback) => PlayerPrefs.GetFloat(KeySmartWearExposure, fallback);

    public static void SaveSmartWearExposure(float v)
    {
        PlayerPrefs.SetFloat(KeySmartWearExposure, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The corners dial is a float, stored unclamped.
    /// </summary>
    public static float GetSmartWearCorners(float fallback) => PlayerPrefs.GetFloat(KeySmartWearCorners, fallback);

    public static void SaveSmartWearCorners(float v)
    {
        PlayerPrefs.SetFloat(KeySmartWearCorners, v);
        PlayerPrefs.Save();
    }

    // The Smart Wear model height dial, saved directly on each change.
    public static float GetSmartWearModelHeight(float fallback) => PlayerPrefs.GetFloat(KeySmartWearModelHeight, fallback);

    /// <summary>
    /// The height float is written as given.
    /// </summary>
    public static void SaveSmartWearModelHeight(float v)
    {
        PlayerPrefs.SetFloat(KeySmartWearModelHeight, v);
        PlayerPrefs.Save();
    }

    // The hard-surface bake's resolution/cage/flip-green trio.
    public static int GetHPBakeResolution(int fallback) => PlayerPrefs.GetInt(KeyHPBakeResolution, fallback);

    /// <summary>
    /// The resolution is stored as an int, with no range check here.
    /// </summary>
    public static void SaveHPBakeResolution(int v)
    {
        PlayerPrefs.SetInt(KeyHPBakeResolution, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The cage float is returned raw.
    /// </summary>
    public static float GetHPBakeCage(float fallback) => PlayerPrefs.GetFloat(KeyHPBakeCage, fallback);

    public static void SaveHPBakeCage(float v)
    {
        PlayerPrefs.SetFloat(KeyHPBakeCage, v);
        PlayerPrefs.Save();
    }

    // Flip green - the normal map's green-channel convention.
    public static bool GetHPBakeFlipGreen(bool fallback) => PlayerPrefs.GetInt(KeyHPBakeFlipGreen, fallback ? 1 : 0) != 0;

    /// <summary>
    /// Writes 1/0 for the flip-green choice.
    /// </summary>
    public static void SaveHPBakeFlipGreen(bool v)
    {
        PlayerPrefs.SetInt(KeyHPBakeFlipGreen, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    // The Grime Gradient dial trio (amount/sharpness/softness singles).
    public static float GetGrimeAmount(float fallback) => PlayerPrefs.GetFloat(KeyGrimeAmount, fallback);

    /// <summary>
    /// The Grime floats each use their own key.
    /// </summary>
    public static void SaveGrimeAmount(float v)
    {
        PlayerPrefs.SetFloat(KeyGrimeAmount, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Sharpness is returned as saved.
    /// </summary>
    public static float GetGrimeSharpness(float fallback) => PlayerPrefs.GetFloat(KeyGrimeSharpness, fallback);

    public static void SaveGrimeSharpness(float v)
    {
        PlayerPrefs.SetFloat(KeyGrimeSharpness, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Softness is returned as saved.
    /// </summary>
    public static float GetGrimeSoftness(float fallback) => PlayerPrefs.GetFloat(KeyGrimeSoftness, fallback);

    public static void SaveGrimeSoftness(float v)
    {
        PlayerPrefs.SetFloat(KeyGrimeSoftness, v);
        PlayerPrefs.Save();
    }

    // The breakup generator's settings, saved directly like every other single.
    public static bool GetBreakupEnable(bool fallback) => PlayerPrefs.GetInt(KeyBreakupEnable, fallback ? 1 : 0) != 0;

    /// <summary>
    /// The enable flag is kept apart from the dials, so the dial values persist while the generator
    /// is off.
    /// </summary>
    public static void SaveBreakupEnable(bool v)
    {
        PlayerPrefs.SetInt(KeyBreakupEnable, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The amount is returned raw.
    /// </summary>
    public static float GetBreakupAmount(float fallback) => PlayerPrefs.GetFloat(KeyBreakupAmount, fallback);

    public static void SaveBreakupAmount(float v)
    {
        PlayerPrefs.SetFloat(KeyBreakupAmount, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Grain is returned raw.
    /// </summary>
    public static float GetBreakupGrain(float fallback) => PlayerPrefs.GetFloat(KeyBreakupGrain, fallback);

    public static void SaveBreakupGrain(float v)
    {
        PlayerPrefs.SetFloat(KeyBreakupGrain, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Contrast is returned raw.
    /// </summary>
    public static float GetBreakupContrast(float fallback) => PlayerPrefs.GetFloat(KeyBreakupContrast, fallback);

    public static void SaveBreakupContrast(float v)
    {
        PlayerPrefs.SetFloat(KeyBreakupContrast, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The seed is stored and read as a float, like the other breakup dials.
    /// </summary>
    public static float GetBreakupSeed(float fallback) => PlayerPrefs.GetFloat(KeyBreakupSeed, fallback);

    public static void SaveBreakupSeed(float v)
    {
        PlayerPrefs.SetFloat(KeyBreakupSeed, v);
        PlayerPrefs.Save();
    }

    // The AO generator's reach.
    public static float GetAOReach(float fallback) => PlayerPrefs.GetFloat(KeyAOReach, fallback);

    /// <summary>
    /// The reach float is written as given.
    /// </summary>
    public static void SaveAOReach(float v)
    {
        PlayerPrefs.SetFloat(KeyAOReach, v);
        PlayerPrefs.Save();
    }

    // Strength and falloff next to reach.
    public static float GetAOStrength(float fallback) => PlayerPrefs.GetFloat(KeyAOStrength, fallback);

    /// <summary>
    /// Strength uses a key separate from reach and falloff.
    /// </summary>
    public static void SaveAOStrength(float v)
    {
        PlayerPrefs.SetFloat(KeyAOStrength, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Falloff is returned raw.
    /// </summary>
    public static float GetAOFalloff(float fallback) => PlayerPrefs.GetFloat(KeyAOFalloff, fallback);

    public static void SaveAOFalloff(float v)
    {
        PlayerPrefs.SetFloat(KeyAOFalloff, v);
        PlayerPrefs.Save();
    }

    // The Edge Wear weld radius, written immediately.
    public static float GetEdgeWearWeld(float fallback) => PlayerPrefs.GetFloat(KeyEdgeWearWeld, fallback);

    /// <summary>
    /// The weld radius float is written unclamped.
    /// </summary>
    public static void SaveEdgeWearWeld(float v)
    {
        PlayerPrefs.SetFloat(KeyEdgeWearWeld, v);
        PlayerPrefs.Save();
    }

    // Grass: the generator's dial magnitudes, saved directly.
    public static float GetGrassDensity(float fallback) => PlayerPrefs.GetFloat(KeyGrassDensity, fallback);

    /// <summary>
    /// Density is written as given.
    /// </summary>
    public static void SaveGrassDensity(float v)
    {
        PlayerPrefs.SetFloat(KeyGrassDensity, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Height variation is stored under "smp.grass.heightvar".
    /// </summary>
    public static float GetGrassHeightVariation(float fallback) => PlayerPrefs.GetFloat(KeyGrassHeightVar, fallback);

    public static void SaveGrassHeightVariation(float v)
    {
        PlayerPrefs.SetFloat(KeyGrassHeightVar, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Width variation is stored under "smp.grass.widthvar".
    /// </summary>
    public static float GetGrassWidthVariation(float fallback) => PlayerPrefs.GetFloat(KeyGrassWidthVar, fallback);

    public static void SaveGrassWidthVariation(float v)
    {
        PlayerPrefs.SetFloat(KeyGrassWidthVar, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Wind is returned raw.
    /// </summary>
    public static float GetGrassWind(float fallback) => PlayerPrefs.GetFloat(KeyGrassWind, fallback);

    public static void SaveGrassWind(float v)
    {
        PlayerPrefs.SetFloat(KeyGrassWind, v);
        PlayerPrefs.Save();
    }

    // Skybox maker's remembered control setup.
    public static bool GetSkyboxViewGuide(bool fallback) =>
        PlayerPrefs.GetInt(KeySkyboxViewGuide, fallback ? 1 : 0) != 0;

    /// <summary>
    /// Writes 1/0 for the view-guide toggle.
    /// </summary>
    public static void SaveSkyboxViewGuide(bool v)
    {
        PlayerPrefs.SetInt(KeySkyboxViewGuide, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The aspect index is returned raw; an out-of-range index is not corrected.
    /// </summary>
    public static int GetSkyboxAspectIndex(int fallback) =>
        PlayerPrefs.GetInt(KeySkyboxAspectIndex, fallback);

    public static void SaveSkyboxAspectIndex(int v)
    {
        PlayerPrefs.SetInt(KeySkyboxAspectIndex, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Read with != 0.
    /// </summary>
    public static bool GetSkyboxVertical(bool fallback) =>
        PlayerPrefs.GetInt(KeySkyboxVertical, fallback ? 1 : 0) != 0;

    public static void SaveSkyboxVertical(bool v)
    {
        PlayerPrefs.SetInt(KeySkyboxVertical, v ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The FOV float is returned as saved, with no range limit.
    /// </summary>
    public static float GetSkyboxZoomFov(float fallback) =>
        PlayerPrefs.GetFloat(KeySkyboxZoomFov, fallback);

    public static void SaveSkyboxZoomFov(float v)
    {
        PlayerPrefs.SetFloat(KeySkyboxZoomFov, v);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The preset index is returned raw.
    /// </summary>
    public static int GetSkyboxPreset(int fallback) =>
        PlayerPrefs.GetInt(KeySkyboxPreset, fallback);

    /// <summary>
    /// Like every setter here, this one flushes right after the write.
    /// </summary>
    public static void SaveSkyboxPreset(int v)
    {
        PlayerPrefs.SetInt(KeySkyboxPreset, v);
        PlayerPrefs.Save();
    }
}
