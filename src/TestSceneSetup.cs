/*
 * Builds the whole paint application at runtime from a single MonoBehaviour. Start finds or
 * creates a light and an orbit camera, then adds every backend module and UI controller as a
 * component and wires them together by assigning public fields. Four helpers decide where each
 * component lives: one shared App and one shared UIToolkit object, or in spread mode a child
 * object per module. Work that needs the built visual tree is left to the InitUIToolkitNextFrame
 * coroutine, which waits one frame, attaches the style sheet and calls each UI module's
 * Initialize. Start ends by choosing at most one startup model load, which may be delayed by its
 * own coroutine.
 */
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Bootstraps the PaintTool test scene.
/// Attach to an empty GameObject in the scene.
/// </summary>
public class TestSceneSetup : MonoBehaviour
{
    /// <summary>
    /// Only read when autoLoadModelOnPlay is true and both fastObjPath and lwoTestPath are blank.
    /// In every other case this flag has no effect on startup.
    /// </summary>
    public bool loadDefaultModel = true;
    /// <summary>
    /// Joined to Application.dataPath with Path.Combine in Start. If this value is a rooted path,
    /// Path.Combine returns it unchanged, so an absolute path here replaces the data folder
    /// entirely.
    /// </summary>
    public string defaultModelPath = "_Models/PaintBox.obj";
    /// <summary>
    /// Only controls whether a KeyLight is created. Even when it is false, an existing scene light
    /// still has its intensity overwritten with defaultKeyLightIntensity.
    /// </summary>
    public bool createLight = true;

    // When false (the default), backend components are added to ONE "App" GameObject and
    // UI components to the "UIToolkit" GameObject. When true, each module gets its own
    // GameObject (grouped under two roots).
    public bool spreadComponentsToOwnObjects = false;

    // App starts with an empty viewport. Set to true to restore the
    // automatic default-model or startup-path model load on Play.
    public bool autoLoadModelOnPlay = false;

    /// <summary>
    /// These settings are copied onto the ModelImporter once in Start, before any model loads. They
    /// stay on the importer after the startup test, and changing them in the Inspector during Play
    /// does not reach it.
    /// </summary>
    [Header("Fast OBJ Startup Test")]
    [Tooltip("Absolute OBJ path to load at runtime. If set, this skips the default model and loads after the delay below. Only runs when autoLoadModelOnPlay is true.")]
    public string fastObjPath = "";
    /// <summary>
    /// Shared by the OBJ and LWO startup coroutines. The startup log prints it with two decimals,
    /// so the default 3 shows as 3.00.
    /// </summary>
    public float fastObjLoadDelaySeconds = 3f;
    /// <summary>
    /// Read only once, when Start copies it to modelImporter.createFastObjCollider.
    /// </summary>
    public bool createFastObjCollider = false;
    /// <summary>
    /// Passed through as is to the importer's fastObjAxisConversion field.
    /// </summary>
    public FastObjImporter.AxisConversion fastObjAxisConversion = FastObjImporter.AxisConversion.FlipX;
    public bool importFastObjTextures = true;

    /// <summary>
    /// The LWO fields are also copied to the importer in Start, except lwoDumpChunkTree. That one
    /// goes to a static LwoImporter flag instead of the importer instance.
    /// </summary>
    [Header("LWO3 Startup Test")]
    [Tooltip("Absolute .lwo path to load at runtime (native LWO3 importer). If set, this skips the default model and loads after fastObjLoadDelaySeconds. Only runs when autoLoadModelOnPlay is true; fastObjPath wins if both are set.")]
    public string lwoTestPath = "";
    public bool lwoFlipV = false;
    public bool lwoFlipWinding = false;
    public bool lwoDumpChunkTree = false;
    public bool importLwoTextures = true;

    /// <summary>
    /// When false, the whole decal block in Start is skipped. paintMask, transparencyMask,
    /// symmetry, decalBrush, decalSettings, decalManager and all fill, blur, smudge, sharpen and
    /// dirt tools then stay null. Later wiring either passes those nulls on or skips them through
    /// null checks.
    /// </summary>
    public bool enableDecalSubsystem = true;
    /// <summary>
    /// Only used inside the decal block, where it is handed to the DecalCompositor.
    /// </summary>
    public Shader decalAlphaOverShader;
    /// <summary>
    /// Only used inside the decal block, where it is handed to the PatternProjector.
    /// </summary>
    public Shader patternProjectShader;
    /// <summary>
    /// Multiplies Color.white without any clamping. A value of 2 therefore sets an ambient colour
    /// of (2, 2, 2, 2).
    /// </summary>
    public float defaultAmbientStrength = 1f;
    /// <summary>
    /// Applied to whichever light FindObjectOfType returns after the optional KeyLight is created.
    /// </summary>
    public float defaultKeyLightIntensity = 1f;
    /// <summary>
    /// Only passed to the ModeController. Nothing else in this setup reads it.
    /// </summary>
    public GameObject lightSourceModel;
    /// <summary>
    /// The gizmo mesh and material are stored on the OrientationGizmo in Start. They are used only
    /// when gizmo.Setup runs one frame later in the coroutine.
    /// </summary>
    public Mesh gizmoMesh;
    public Material gizmoMaterial;

    /// <summary>
    /// Each of these three assets has a Resources fallback. UXML and USS fall back to the name
    /// PaintTool, and the panel settings fall back to PanelSettings.
    /// </summary>
    [Header("UI Toolkit (assign in Inspector)")]
    public VisualTreeAsset uiToolkitUxml;
    /// <summary>
    /// Attached in the coroutine, one frame after Start, and only when the root element does not
    /// already list it.
    /// </summary>
    public StyleSheet uiToolkitStyleSheet;
    /// <summary>
    /// If this is null and no Resources copy exists, Start creates a PanelSettings instance in
    /// memory.
    /// </summary>
    public PanelSettings uiToolkitPanelSettings;

    /// <summary>
    /// Shared by Start and both startup load coroutines, which call LoadModelFromPath on it.
    /// </summary>
    AppManager appManager;
    /// <summary>
    /// Either reused from the scene or added in Start. Most modules take their view camera through
    /// orbitCam.GetComponent&lt;Camera&gt;(), which relies on the OrbitCamera sitting on the
    /// camera's own object.
    /// </summary>
    OrbitCamera orbitCam;
    /// <summary>
    /// Null in spread mode. AddBackend and GetOrAddBackend never touch it in that mode.
    /// </summary>
    GameObject appObj; // single App container (non-spread mode)
    /// <summary>
    /// May also point at a reused scene document's object. In both modes it is the parent of the
    /// PatternMaker object.
    /// </summary>
    GameObject uiObj;  // single UI container (non-spread mode)

    // Spread mode: each module gets its own GameObject child of one of these two
    // roots, so the Hierarchy shows _Backend / _UI instead of one "App" / "UIToolkit".
    Transform backendRoot;
    /// <summary>
    /// Null in non-spread mode. Only the helpers read it, and only when spread mode is on.
    /// </summary>
    Transform uiRoot;

    /// <summary>
    /// Most fields from here on are set in Start and read again by InitUIToolkitNextFrame, which is
    /// why they are fields and not locals. This one is null when decals are off, and the coroutine
    /// skips the seam-fix panel on that null.
    /// </summary>
    DecalManager decalManager;
    DecalSettings decalSettings;
    DecalBrushController decalBrush;
    SprayCanController sprayTool;
    SpraySettings spraySettings;
    SpraySettingsPanel spraySettingsPanel;
    WearToolController wearTool;
    WearSettingsPanel wearSettingsPanel;
    /// <summary>
    /// Null when the decal subsystem is off. It is still handed to the project manager, the save
    /// dirty set and the keyboard shortcuts in that case.
    /// </summary>
    PaintMask paintMask;
    TransparencyMask transparencyMask;
    TransparencyMaskHistory transparencyHistory;
    PaintMaskOverlay maskOverlay;
    MaskPanel maskPanel;
    TapeToolbarController tapeToolbar;
    GradientManager gradientManager;
    GradientPanel gradientPanel;
    /// <summary>
    /// Null when decals are off. stampVAlign and stampMirrorAxis only exist when decals are on, so
    /// they never receive a null here.
    /// </summary>
    SymmetrySettings symmetry;
    SymmetrySettingsPanel symmetryPanel;
    SymmetryToolbarToggle symmetryToggle;
    SymmetryPlaneOverlay symmetryPlaneOverlay;
    StampVAlignToggle stampVAlign;
    StampMirrorAxisToggle stampMirrorAxis;
    TextDecalToolController textDecalTool;
    TextDecalWindowController textDecalWindow;
    GhostOutlineButton ghostOutlineButton;
    GhostToolController ghostTool;
    GhostCursor ghostCursor;
    GhostMarkOverlay ghostMarkOverlay;
    GhostPaintStore ghostStore;
    GhostSaveController ghostSaveDialog;
    SeamFixSettingsPanel seamFixPanel;
    BrushAngleCutoff brushAngleCutoff;
    BrushAngleSettingsPanel brushAnglePanel;
    SteepToggleButton steepToggleButton;
    SidebarResizeController sidebarResize;
    BlurBrushController blurBrush;
    SmudgeBrushController smudgeBrush;
    GrimeSettingsPanel grimeSettingsPanel;
    SharpenBrushController sharpenBrush;
    BlurSmudgeSharpenSettingsPanel blurSmudgeSharpenSettingsPanel;
    /// <summary>
    /// Always created, even with decals off. The dirt tool that uses it exists only inside the
    /// decal block.
    /// </summary>
    DirtBaker dirtBaker;
    DirtToolController dirtTool;
    PolygonFillController polygonFill;
    /// <summary>
    /// One resolver is shared by the paint bucket, connected select and seed fill tools, so all
    /// three see the same mesh component data.
    /// </summary>
    MeshComponentResolver meshComponents;
    PaintBucketController bucketTool;
    RegionFillController regionFillTool;
    ViewportGuideSettingsPanel viewportGuideSettingsPanel;
    SeedFillController seedFillTool;
    ConnectedSelectController connectedSelectTool;
    MeshPanelController meshPanel;
    NewProjectWindowController newProjectWindow;
    ResolutionChoiceDialogController resolutionChoiceDialog;
    MeshFileSectionController meshFileSection;
    NormalSmoothPanelController normalSmoothPanel;
    MeshOrientationController meshOrientationController;
    MeshOrientationPanel meshOrientationPanel;
    SaveDialogController saveDialog;
    RobloxExportDialogController robloxExportDialog;
    RobloxR15ExportDialogController r15ExportDialog;
    PbrExporter pbrExporter;
    MechaPaint.PBR.PhotoDepthModel photoDepthModel;
    MechaPaint.PBR.PhotoMaterialController photoMaterial;
    PhotoMaterialWindowController photoMaterialWindow;
    PhotoParamSidebarController photoParamSidebar;
    PbrSettingsPanel pbrSettingsPanel;
    PbrChannelsPanel pbrChannelsPanel;
    MechaPaint.PBR.PhotoMeshBuilder photoMeshBuilder;
    PhotoMeshWindowController photoMeshWindow;
    MechaPaint.PBR.PhotoMeshSolidifier photoMeshSolidifier;
    MechaPaint.PBR.PhotoMeshFaceSaver photoMeshFaceSaver;
    PhotoMeshSettingsPanel photoMeshSettingsPanel;
    PhotoMeshFolderNavigator photoMeshFolderNavigator;
    PhotoMeshCameraHold photoMeshCameraHold;
    PhotoMeshAutoPbr photoMeshAutoPbr;
    ExportWindowController exportWindow;
    ExportTargetSettings exportTargetSettings;
    ExportSettingsPanel exportSettingsPanel;
    TopToolbarIcons topToolbarIcons;
    GrassController grassController;
    GrassExporter grassExporter;
    GrassWind grassWind;
    GrassSettingsPanel grassSettingsPanel;
    SkyboxController skyboxController;
    MechaPaint.SpherePainter.SphericalPainterController sphericalPainter;
    MechaPaint.SpherePainter.PanoramaFitDialog panoramaFitDialog;
    SkyboxViewportGuide skyboxViewportGuide;
    SkyboxControlsPanel skyboxControlsPanel;
    SkyboxPlatformDialog skyboxPlatformDialog;
    SkyboxExporter skyboxExporter;
    SkyHorizonPainter skyHorizonPainter;
    BakeQualityDialogController bakeQualityDialog;
    BakeProgressDialogController bakeProgressDialog;
    ColliderBakeDialogController colliderBakeDialog;
    BevelNormalBaker bevelNormalBaker;
    BevelNormalBakerController bevelBakerController;
    UVTransferBaker uvTransferBaker;
    UVTransferController uvTransferController;
    ModelFileWatcher modelFileWatcher;
    ModelSurfaceSnapshot modelSurfaceSnapshot;
    ModelReloadTransferBaker modelReloadBaker;
    ModelReloadController modelReloadController;
    UVUnwrapBaker uvUnwrapBaker;
    UVUnwrapController uvUnwrapController;
    UVCombineBaker uvCombineBaker;
    UVCombineController uvCombineController;
    MeshGroupAssignment meshGroupAssignment;
    MeshGroupExportBaker meshGroupExportBaker;
    MeshGroupKeepUVBaker meshGroupKeepUVBaker;
    MeshGroupExporter meshGroupExporter;
    MeshGroupExportWindow meshGroupExportWindow;
    LayerColorAdjuster layerColorAdjuster;
    HueSatAdjustWindow hueSatAdjustWindow;
    MeshGroupViewportPicker meshGroupPicker;
    MeshGroupViewportHighlight meshGroupHighlight;
    LayeredTextureExporter layeredExporter;
    TextureExportLink textureExportLink;
    MeshToolsWindowController meshToolsWindow;
    MeshDiagnostics meshDiagnostics;
    MeshDiagnosisWindowController meshDiagnosisWindow;
    ScreenshotCapture screenshotCapture;
    RegionReferenceCapture regionReferenceCapture;
    ScreenshotFrameGuide screenshotFrameGuide;
    ScreenshotWindowController screenshotWindow;
    /// <summary>
    /// Filled by its own component code. The console window only gets this buffer in the coroutine.
    /// </summary>
    ConsoleLogBuffer consoleLog;
    ConsoleWindowController consoleWindow;
    StampsWindowController stampsWindow;
    TextureLibraryManager textureLibrary;
    UVTestMapBuilder uvTestMap;
    TexturesPanel texturesPanel;
    TexturesWindowController texturesWindow;
    ReferenceImageController referenceImages;
    MechaPaint.PatternMaker.PatternMakerController patternMaker;
    RefsLibraryPanel refsLibraryPanel;
    ReferenceProjectionPainter referenceProjectionPainter;
    ReferenceDecalStamp referenceDecalStamp;
    LiveRegionsStore liveRegionsStore;
    LiveRegionsPanel liveRegionsPanel;
    ProjectionController projectionController;
    ViewportRotationController viewportRotation;
    FaceToolController faceTool;
    UICursorManager uiCursorManager;
    RuntimeTooltipManager runtimeTooltipManager;
    PasteButtonController pasteButton;
    PanelHeaderController panelHeader;
    HelpLegendController helpLegend;
    BugReportController bugReport;
    FeatureRegistry featureRegistry;
    FeatureRegistrySeeder featureSeeder;
    FeatureRegistryExtrasSeeder featureExtrasSeeder;
    FeatureRevealHighlighter featureReveal;
    FeatureSearchWindow featureSearch;
    ProjectManager projectManager;
    ProjectsPanelController projectsPanel;
    ProjectSaveButton projectSaveButton;
    ProjectSaveMenu projectSaveMenu;
    ExportMenu exportMenu;
    ExportDirtyTracker exportDirtyTracker;
    ExportButtonTint exportButtonTint;
    RegistrationManager registrationManager;
    RegistrationPanelController registrationPanel;
    LicenseSettingsPanel licenseSettingsPanel;
    UpdateChecker updateChecker;
    UpdateSettingsPanel updateSettingsPanel;
    EyedropperController eyedropper;
    EyedropperCursorOverlay eyedropperCursorOverlay;
    EyedropperModeBar eyedropperModeBar;
    EraserOptionBar eraserOptionBar;
    CrosshairOverlay crosshairOverlay;
    StampCursorOverlay stampCursorOverlay;
    BrushCursorOverlay brushCursorOverlay;
    SmoothFollowBrush smoothFollowBrush;
    ShiftStrokeModifier shiftStrokeModifier;
    StrokeDepthLock strokeDepthLock;
    DepthPaintSettingsPanel depthPaintPanel;
    SmoothFollowOverlay smoothFollowOverlay;
    ReferenceOverlayCursorOverlay referenceOverlayCursorOverlay;
    EraseCursorOverlay eraseCursorOverlay;
    MirrorCursorOverlay mirrorCursorOverlay;
    BlurCursorOverlay blurCursorOverlay;
    SmudgeCursorOverlay smudgeCursorOverlay;
    SharpenCursorOverlay sharpenCursorOverlay;
    DirtCursorOverlay dirtCursorOverlay;
    SprayCursorOverlay sprayCursorOverlay;
    LineCursorOverlay lineCursorOverlay;
    WireframeOverlay wireframeOverlay;
    UVSeamOverlay uvSeamOverlay;
    /// <summary>
    /// Found once in Start and possibly null. It is passed to the screenshot capture, the skybox
    /// interior view and the overlay toggles.
    /// </summary>
    Renderer originGridRenderer;
    ViewportOverlayToggles viewportToggles;
    ScrollSettingsPanel scrollPanel;
    RotationStyleSettingsPanel rotationStylePanel;
    BrushSlidersSidePanel brushSlidersSidePanel;
    BrushCursorSettingsPanel brushCursorSettingsPanel;
    AmbientOcclusionPanel aoPanel;
    BakeRegionWindow bakeRegionWindow;
    BakeEdgeWearRegionWindow edgeWearRegionWindow;
    SmartWearRegionWindow smartWearRegionWindow;
    GrimeRegionWindow grimeRegionWindow;
    EdgeWearPanel edgeWearPanel;
    SmartWearPanel smartWearPanel;
    HighPolyBakeSource highPolyBakeSource;
    NormalMapBaker normalMapBaker;
    MeshBakeManager meshBakeManager;
    NormalBakePanel normalBakePanel;
    HeavyBakeConfirmDialogController heavyBakeConfirmDialog;
    GrimeMaskBaker grimeMaskBaker;
    NormalDebugBaker normalDebugBaker;
    BakeBreakupPanel breakupPanel;
    PenInputSettingsPanel penInputPanel;
    StylusModeTracker stylusModeTracker;
    PressureCalibrationWindowController pressureCalibWindow;
    DefaultFoldersPanel defaultFoldersPanel;
    UIScaleSettingsPanel uiScalePanel;
    WelcomeWindowController welcomeWindow;
    ImportErrorDialogController importErrorDialog;
    AnimationFileLoader animationFileLoader;
    ClipboardStarterController clipboardStarter;
    ModelOpacityController modelOpacityController;
    SubmeshVisibilityController submeshVisibilityController;
    SubmeshSelectionController submeshSelection;
    MechaPaint.PBR.SubmeshBaseMaterialController submeshBaseMaterial;
    BaseMaterialPanel baseMaterialPanel;
    SelectedSubmeshHighlight selectedSubmeshHighlight;
    AutoSelectSettingsPanel autoSelectPanel;
    HoverInfoProbe hoverInfoProbe;
    HoverInfoOverlay hoverInfoOverlay;
    HoverInfoSettingsPanel hoverInfoSettingsPanel;
    DiagnosticToolController diagnosticTool;
    ModelPaintAudit modelPaintAudit;
    PaintIssueScanner paintIssueScanner;
    PaintHiddenScanner paintHiddenScanner;
    PaintUnlitScanner paintUnlitScanner;
    PaintUnpaintedScanner paintUnpaintedScanner;
    PaintTexelDensityScanner paintTexelDensityScanner;
    PaintDiagnosisController paintDiagnosisController;
    DiagnosisMeshOverlay diagnosisMeshOverlay;
    DiagnosisKeyWindow diagnosisKeyWindow;
    MeshesPanelController meshesPanel;
    SubmeshPriorityController submeshPriority;
    FocusMeshToolController focusMeshTool;
    PickBottomToolController pickBottomTool;
    FocusToolbarController focusToolbar;
    /// <summary>
    /// Everything here depends on order: a module's fields must be assigned before any Initialize
    /// call that reads them. Start returns early, with backend modules built but no UI, when no
    /// UXML can be found.
    /// </summary>
    void Start()
    {
        // Add a light if none exists
        if (createLight && FindObjectOfType<Light>() == null)
        {
            // Only runs when no Light exists at all, so a scene that already has any light keeps
            // it and gets no KeyLight.
            var lightObj = new GameObject("KeyLight");
            // A newly added Light component defaults to a point light, so the type has to be set
            // to directional on the next line.
            var light = lightObj.AddComponent<Light>();
            light.type = LightType.Directional;
            light.intensity = 1.0f;
            // A directional light is aimed only by its rotation. KeyLight's position stays at the
            // origin and has no effect.
            lightObj.transform.rotation = Quaternion.Euler(50, -30, 0);
        }

        // This picks whatever light Unity finds first, which may be a scene light rather than
        // KeyLight. It runs even when createLight is false, so an existing light still gets the
        // default intensity.
        var keyLight = FindObjectOfType<Light>();
        // Null when createLight is false and the scene has no active light. Then no intensity is
        // set and only the flat ambient below lights the model.
        if (keyLight != null)
        {
            // On a freshly created KeyLight this overwrites the 1.0 set just above. The new light
            // therefore also ends up at defaultKeyLightIntensity.
            keyLight.intensity = defaultKeyLightIntensity;
        }
        // Flat ambient gives the model even fill from every side. Its brightness is white scaled
        // by defaultAmbientStrength, so 1 gives full white and 0.5 gives mid grey.
        RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
        RenderSettings.ambientLight = Color.white * defaultAmbientStrength;
        // Pushes the new ambient settings into the environment lighting now, not on some later
        // update.
        DynamicGI.UpdateEnvironment();

        // Ensure OrbitCamera exists
        orbitCam = FindObjectOfType<OrbitCamera>();
        // An OrbitCamera already in the scene is reused as is. Otherwise one is added to
        // Camera.main, or to a new camera when there is none.
        if (orbitCam == null)
        {
            // Camera.main returns the first enabled camera tagged MainCamera, or null when there
            // is none.
            var cam = Camera.main;
            if (cam == null)
            {
                // The new camera keeps Unity's default position and settings. Nothing in this file
                // moves it.
                var camObj = new GameObject("MainCamera");
                // Camera.main finds cameras by this tag, so the tag has to be set for later
                // Camera.main lookups to see this camera.
                camObj.tag = "MainCamera";
                cam = camObj.AddComponent<Camera>();
            }
            // Placing OrbitCamera on the camera's own object is what lets every later
            // orbitCam.GetComponent<Camera>() call find this camera.
            orbitCam = cam.gameObject.AddComponent<OrbitCamera>();
        }

        // Spread mode leaves appObj null and non-spread mode leaves backendRoot and uiRoot null.
        // The Add/GetOrAdd helpers pick the right parent, so modules must be created through them
        // and not directly on these objects.
        if (spreadComponentsToOwnObjects)
        {
            // Both roots are empty objects at the scene root. NewModuleObject parents each module
            // under one of them with worldPositionStays false.
            backendRoot = new GameObject("_Backend").transform;
            uiRoot = new GameObject("_UI").transform;
        }
        else
        {
            // App has no parent. All backend components go on it in non-spread mode, and
            // GetOrAddBackend reuses what it finds there.
            appObj = new GameObject("App");
        }

        // --- Backend managers ---
        var modelImporter = AddBackend<ModelImporter>();
        // These values are copied once here, before any load starts. Nothing re-reads the
        // Inspector fields afterwards.
        modelImporter.createFastObjCollider = createFastObjCollider;
        modelImporter.fastObjAxisConversion = fastObjAxisConversion;
        modelImporter.importFastObjTextures = importFastObjTextures;
        modelImporter.importLwoTextures = importLwoTextures;
        modelImporter.lwoFlipV = lwoFlipV;
        modelImporter.lwoFlipWinding = lwoFlipWinding;
        // This is a static flag, so it affects every LWO import in the process, not just this
        // importer.
        LwoImporter.debugDumpChunkTree = lwoDumpChunkTree;

        // The engine is created first because almost every later module takes it as a field.
        var paintEngine = AddBackend<PaintEngine>();
        // The journal is a separate component and is not made by the engine. It has to be linked
        // by hand on the next line.
        var undoJournal = AddBackend<UndoJournal>();
        // The journal must be attached before anything reads paintEngine.undoJournal. The export
        // dirty tracker and save dirty set read it later in Start.
        paintEngine.undoJournal = undoJournal;
        // This component and the next two are added but not stored or wired. They are reachable
        // only as components on their object.
        AddBackend<LoadProfiler>();
        AddBackend<FrameStallLogger>();
        AddBackend<XDPaintWarmup>();
        // One exporter is shared by AppManager, the AO baker, the layered exporter and the
        // screenshot capture. The registration section later attaches the trial watermark to it.
        var textureExporter = AddBackend<TextureExporter>();
        // AppManager gets its collaborators as plain fields. Anything it needs during LateInit
        // must be assigned before that call further down.
        appManager = AddBackend<AppManager>();
        // These four assignments give AppManager its core collaborators. They must come before
        // LateInit.
        appManager.modelImporter = modelImporter;
        appManager.paintEngine = paintEngine;
        appManager.textureExporter = textureExporter;
        appManager.orbitCamera = orbitCam;

        // Other modules read the LOD resolver back through appManager.lodResolver instead of this
        // local. Both refer to the same component.
        var lodResolver = AddBackend<LODResolver>();
        appManager.lodResolver = lodResolver;

        // Also handed to the clay preview later as its smoothnessReset.
        var materialSmoothnessReset = AddBackend<MaterialSmoothnessReset>();
        appManager.materialSmoothnessReset = materialSmoothnessReset;

        var meshBaseColorReset = AddBackend<MeshBaseColorReset>();
        appManager.meshBaseColorReset = meshBaseColorReset;

        var specialMaterialCleanup = AddBackend<SpecialMaterialCleanup>();
        appManager.specialMaterialCleanup = specialMaterialCleanup;

        var meshNormalFixer = AddBackend<MeshNormalFixer>();
        appManager.meshNormalFixer = meshNormalFixer;

        // Not stored on AppManager. Only the normal smooth panel receives this smoother.
        var meshNormalSmoother = AddBackend<MeshNormalSmoother>();
        meshNormalSmoother.modelImporter = modelImporter;
        meshNormalSmoother.appManager = appManager;

        // The camera gets the engine only after the engine exists. No camera code that runs before
        // this point can reach it.
        orbitCam.paintEngine = paintEngine;

        // One stamp manager is shared by reference images, the pattern maker, text decals, the
        // eraser bar and color panels. It gets decalSettings only when decals are on.
        var stampManager = AddBackend<StampManager>();
        stampManager.paintEngine = paintEngine;

        // Added but not stored or wired here.
        AddBackend<MechaPaint.PBR.MaterialSetLoader>();

        // The texture library is shared by the UV test map, reference images, the pattern maker
        // and the textures panel.
        textureLibrary = AddBackend<TextureLibraryManager>();

        uvTestMap = AddBackend<UVTestMapBuilder>();
        uvTestMap.paintEngine = paintEngine;
        uvTestMap.textureLibrary = textureLibrary;
        // Builds the test map before subscribing, so the first event it handles already has a
        // built map to work with.
        uvTestMap.EnsureBuilt();
        uvTestMap.Subscribe();

        // One rasterizer is shared by the AO, lighting, dirt, curvature, wear mask and grime
        // bakers, the mesh bake manager and the symmetrizer.
        var meshBakeRasterizer = AddBackend<MeshBakeRasterizer>();
        // One seam dilator is shared by the AO, dirt, wear mask, grime, normal debug and normal
        // map bakers.
        var aoSeamDilator = AddBackend<AOSeamDilator>();

        // At this point the AO baker has everything except its layer manager and breakup noise.
        // Both are assigned later in Start.
        var ambientOcclusionBaker = AddBackend<AmbientOcclusionBaker>();
        ambientOcclusionBaker.appManager = appManager;
        ambientOcclusionBaker.paintEngine = paintEngine;
        ambientOcclusionBaker.textureExporter = textureExporter;
        ambientOcclusionBaker.rasterizer = meshBakeRasterizer;
        ambientOcclusionBaker.seamDilator = aoSeamDilator;

        // The lighting baker is also handed to the bake quality dialog and the layers panel.
        var lightingBaker = AddBackend<LightingBaker>();
        lightingBaker.appManager = appManager;
        lightingBaker.paintEngine = paintEngine;
        lightingBaker.rasterizer = meshBakeRasterizer;

        dirtBaker = AddBackend<DirtBaker>();
        dirtBaker.appManager = appManager;
        dirtBaker.paintEngine = paintEngine;
        dirtBaker.rasterizer = meshBakeRasterizer;
        dirtBaker.seamDilator = aoSeamDilator;

        // Its statusBar is only assigned in the coroutine, just before its controller's
        // Initialize.
        bevelNormalBaker = AddBackend<BevelNormalBaker>();
        bevelNormalBaker.appManager = appManager;
        bevelNormalBaker.paintEngine = paintEngine;

        uvTransferBaker = AddBackend<UVTransferBaker>();
        uvTransferBaker.appManager = appManager;
        uvTransferBaker.paintEngine = paintEngine;

        // The watcher, the surface snapshot and the reload baker are stored in fields. The
        // coroutine passes all three to the reload controller's Initialize.
        modelFileWatcher = AddBackend<ModelFileWatcher>();
        modelFileWatcher.appManager = appManager;
        modelFileWatcher.modelImporter = modelImporter;
        modelSurfaceSnapshot = AddBackend<ModelSurfaceSnapshot>();
        modelReloadBaker = AddBackend<ModelReloadTransferBaker>();
        modelReloadBaker.paintEngine = paintEngine;

        // Its submeshPriority is assigned later, once the priority controller exists.
        uvUnwrapBaker = AddBackend<UVUnwrapBaker>();
        uvUnwrapBaker.appManager = appManager;
        uvUnwrapBaker.paintEngine = paintEngine;

        uvCombineBaker = AddBackend<UVCombineBaker>();
        uvCombineBaker.appManager = appManager;

        // One assignment component is shared by the group highlight, the viewport picker and the
        // export window.
        meshGroupAssignment = AddBackend<MeshGroupAssignment>();

        meshGroupExportBaker = AddBackend<MeshGroupExportBaker>();
        meshGroupExportBaker.appManager = appManager;
        meshGroupExportBaker.paintEngine = paintEngine;
        meshGroupKeepUVBaker = AddBackend<MeshGroupKeepUVBaker>();
        meshGroupKeepUVBaker.appManager = appManager;
        meshGroupKeepUVBaker.paintEngine = paintEngine;
        // The exporter gets both group bakers here and the layered exporter later.
        meshGroupExporter = AddBackend<MeshGroupExporter>();
        meshGroupExporter.appManager = appManager;
        meshGroupExporter.paintEngine = paintEngine;
        meshGroupExporter.baker = meshGroupExportBaker;
        meshGroupExporter.keepUVBaker = meshGroupKeepUVBaker;

        meshGroupHighlight = AddBackend<MeshGroupViewportHighlight>();
        meshGroupHighlight.paintEngine = paintEngine;
        meshGroupHighlight.assignment = meshGroupAssignment;

        // Initialized in the coroutine before the mesh group export window, which takes the picker
        // as an argument.
        meshGroupPicker = AddBackend<MeshGroupViewportPicker>();
        meshGroupPicker.appManager = appManager;
        meshGroupPicker.paintEngine = paintEngine;
        meshGroupPicker.assignment = meshGroupAssignment;
        meshGroupPicker.highlight = meshGroupHighlight;
        meshGroupPicker.orbitCamera = orbitCam;
        // These two take the importer through Initialize instead of a field. Neither component is
        // stored.
        var shadowAutoScaler = AddBackend<ShadowAutoScaler>();
        shadowAutoScaler.Initialize(modelImporter);
        var vertexColorInitializer = AddBackend<VertexColorInitializer>();
        vertexColorInitializer.Initialize(modelImporter);

        // Runs after every backend field AppManager takes in this block is set. Fields assigned
        // after this point (meshOrientation, importErrorDialog, resolutionDialog, colliderBaker,
        // animation parts, projectManager) are not yet there during LateInit.
        appManager.LateInit();

        // --- UI Toolkit ---
        var uxml = uiToolkitUxml;
        // The inspector reference wins; Resources/PaintTool is only the fallback.
        if (uxml == null)
            uxml = Resources.Load<VisualTreeAsset>("PaintTool");
        // Reached only when the Inspector field is empty and the Resources lookup also returned
        // null.
        if (uxml == null)
        {
            Debug.LogError("[TestSceneSetup] No UXML assigned and Resources/PaintTool not found. Drag PaintTool.uxml onto the uiToolkitUxml field in the Inspector.");
            // Bailing out here leaves the backend modules built but creates no UI, starts no UI
            // coroutine and loads no startup model.
            return;
        }

        // An existing document is reused, even an inactive one, so a UIToolkit object placed in
        // the scene is not duplicated.
        UIDocument uiDoc = FindExistingUIDocument(uxml);
        // A non-null result may be a document whose object already carries UI components.
        // GetOrAddUI then reuses them in non-spread mode.
        if (uiDoc != null)
        {
            // uiObj becomes the found object, whatever it is named. All later UI components are
            // added there in non-spread mode.
            uiObj = uiDoc.gameObject;
            // Found documents may be inactive. Activating the object makes sure the UIDocument
            // builds its visual tree.
            uiObj.SetActive(true);
        }
        else
        {
            // A new object named UIToolkit is only made when no matching document exists.
            uiObj = new GameObject("UIToolkit");
            uiDoc = uiObj.AddComponent<UIDocument>();
        }
        // Set even on a reused document, so the UXML chosen above always replaces whatever the
        // scene document held.
        uiDoc.visualTreeAsset = uxml;

        // Resolve PanelSettings: use assigned asset, fall back to a Resources copy,
        // and only then to a runtime-created instance.
        var panelSettings = uiToolkitPanelSettings;
        // Resources.Load returns null when the asset is missing, which leads to the warning branch
        // below.
        if (panelSettings == null)
            panelSettings = Resources.Load<PanelSettings>("PanelSettings");
        if (panelSettings != null)
        {
            uiDoc.panelSettings = panelSettings;
        }
        else
        {
            // The warning is logged, but setup continues with a runtime-created PanelSettings.
            Debug.LogWarning("[TestSceneSetup] No PanelSettings assigned. Drag Assets/UI/PanelSettings onto the uiToolkitPanelSettings field in the Inspector.");
            // A runtime PanelSettings scales to the screen from a 1920x1080 reference. On a
            // 3840x2160 screen, for example, the UI draws at twice the size.
            var settings = ScriptableObject.CreateInstance<PanelSettings>();
            settings.scaleMode = PanelScaleMode.ScaleWithScreenSize;
            settings.referenceResolution = new Vector2Int(1920, 1080);
            uiDoc.panelSettings = settings;
        }

        // --- UI Toolkit subsystems ---
        GetOrAddUI<UIThemeController>(); // looked up by the panels with FindObjectOfType
        // Stored only in this local and passed to the coroutine, which calls its Initialize.
        var sidebar = GetOrAddUI<SidebarController>();
        // From here on every GetOrAddUI and AddUI call relies on uiObj having been set just above.
        // None of them may move before the UIDocument block.
        sidebarResize = GetOrAddUI<SidebarResizeController>();
        // The toolbar receives saveDialog and uvPreviewController later in Start. It is
        // initialized in the coroutine.
        var toolbar = GetOrAddUI<ToolbarController>();
        // The mesh panel gets newProjectWindow, uvPreview and its Initialize call at different
        // later points.
        meshPanel = GetOrAddUI<MeshPanelController>();
        meshPanel.appManager = appManager;
        meshPanel.modelImporter = modelImporter;
        // Reads the resolver back from AppManager. That field was set from the same component a
        // few lines earlier.
        meshPanel.lodResolver = appManager.lodResolver;
        meshFileSection = GetOrAddUI<MeshFileSectionController>();
        meshFileSection.appManager = appManager;
        meshFileSection.modelImporter = modelImporter;
        normalSmoothPanel = GetOrAddUI<NormalSmoothPanelController>();
        normalSmoothPanel.smoother = meshNormalSmoother;
        normalSmoothPanel.appManager = appManager;
        normalSmoothPanel.modelImporter = modelImporter;
        // The tools panel is a hub: most tools, brushes and masks are assigned to its fields later
        // in Start. Its own Initialize runs in the coroutine.
        var toolsPanel = GetOrAddUI<ToolsPanel>();
        // The new project window collects references to the stamp, avatar, grass, skybox, sphere
        // and photo mesh modules across the rest of Start.
        newProjectWindow = GetOrAddUI<NewProjectWindowController>();
        newProjectWindow.appManager = appManager;
        newProjectWindow.modelImporter = modelImporter;
        newProjectWindow.paintEngine = paintEngine;
        newProjectWindow.toolsPanel = toolsPanel;
        // In non-spread mode GetOrAddUI always returns a component, so this check only guards
        // against a null from a failed AddComponent.
        if (meshPanel != null)
            meshPanel.newProjectWindow = newProjectWindow;
        // The orientation controller is a backend module even though it is created in the UI
        // section. In spread mode it goes under _Backend.
        meshOrientationController = AddBackend<MeshOrientationController>();
        meshOrientationController.appManager = appManager;
        meshOrientationController.modelImporter = modelImporter;
        meshOrientationController.paintEngine = paintEngine;
        appManager.meshOrientation = meshOrientationController;
        toolsPanel.meshOrientation = meshOrientationController;
        meshOrientationPanel = GetOrAddUI<MeshOrientationPanel>();
        meshOrientationPanel.controller = meshOrientationController;
        meshOrientationPanel.appManager = appManager;
        meshOrientationPanel.modelImporter = modelImporter;
        // Kept as a local and passed to the coroutine, which sets its layerManager and decalBrush
        // before calling Initialize.
        var brushSettingsPanel = GetOrAddUI<BrushSettingsPanel>();
        brushSettingsPanel.orbitCamera = orbitCam;
        // The eyedropper gets its input blocker and tools panel later in Start. Its decal brush
        // and brush settings only arrive in the coroutine.
        eyedropper = GetOrAddUI<EyedropperController>();
        eyedropper.orbitCamera = orbitCam;
        eyedropper.viewCamera = orbitCam.GetComponent<Camera>();
        brushSettingsPanel.eyedropper = eyedropper;
        // The crosshair gets the fill tools only inside the decal block. Its Initialize in the
        // coroutine receives polygonFill directly.
        crosshairOverlay = GetOrAddUI<CrosshairOverlay>();
        crosshairOverlay.viewCamera = orbitCam.GetComponent<Camera>();
        viewportToggles = GetOrAddUI<ViewportOverlayToggles>();
        uiScalePanel = GetOrAddUI<UIScaleSettingsPanel>();
        welcomeWindow = GetOrAddUI<WelcomeWindowController>();
        // The same dialog also serves as the clipboard starter's alert dialog and the animation
        // loader's error dialog.
        importErrorDialog = GetOrAddUI<ImportErrorDialogController>();
        // AppManager takes this dialog after LateInit has already run, so it is not there during
        // LateInit.
        if (appManager != null) appManager.importErrorDialog = importErrorDialog;
        clipboardStarter = GetOrAddUI<ClipboardStarterController>();
        clipboardStarter.appManager = appManager;
        clipboardStarter.alertDialog = importErrorDialog;
        clipboardStarter.newProjectWindow = newProjectWindow;
        // Window and starter point at each other, so each one's reference can only be set once
        // both exist.
        if (newProjectWindow != null) newProjectWindow.clipboardStarter = clipboardStarter;
        // Shared with AppManager and the grass controller.
        resolutionChoiceDialog = GetOrAddUI<ResolutionChoiceDialogController>();
        resolutionChoiceDialog.paintEngine = paintEngine;
        if (appManager != null) appManager.resolutionDialog = resolutionChoiceDialog;
        scrollPanel = GetOrAddUI<ScrollSettingsPanel>();
        rotationStylePanel = GetOrAddUI<RotationStyleSettingsPanel>();
        viewportGuideSettingsPanel = GetOrAddUI<ViewportGuideSettingsPanel>();
        brushSlidersSidePanel = GetOrAddUI<BrushSlidersSidePanel>();
        brushCursorSettingsPanel = GetOrAddUI<BrushCursorSettingsPanel>();
        autoSelectPanel = GetOrAddUI<AutoSelectSettingsPanel>();
        hoverInfoSettingsPanel = GetOrAddUI<HoverInfoSettingsPanel>();
        penInputPanel = GetOrAddUI<PenInputSettingsPanel>();
        // Added but given no references here.
        stylusModeTracker = GetOrAddUI<StylusModeTracker>();
        pressureCalibWindow = GetOrAddUI<PressureCalibrationWindowController>();
        pressureCalibWindow.penInputPanel = penInputPanel;
        defaultFoldersPanel = GetOrAddUI<DefaultFoldersPanel>();
        // Kept as locals because only the coroutine initializes them.
        var resolutionPanel = GetOrAddUI<ResolutionPanel>();
        var colorPanel = GetOrAddUI<ColorPanel>();
        var vertexColorPanel = (VertexColorPanel)null;
        var stampsPanel = GetOrAddUI<StampsPanel>();
        stampsWindow = GetOrAddUI<StampsWindowController>();
        // The stamps panel and stamps window reach the new project window here. Their own link to
        // each other is set in the coroutine.
        newProjectWindow.stampsPanel = stampsPanel;
        newProjectWindow.stampsWindow = stampsWindow;
        // The textures panel is initialized in the coroutine with the texture library, and only
        // then linked to its window.
        texturesPanel = GetOrAddUI<TexturesPanel>();
        texturesWindow = GetOrAddUI<TexturesWindowController>();
        // Uses GetOrAdd, so in non-spread mode a LayerManager already on App is reused and not
        // duplicated.
        var layerManager = GetOrAddBackend<LayerManager>();
        // The adjuster also gets the paint mask later, but only when decals are on.
        layerColorAdjuster = GetOrAddBackend<LayerColorAdjuster>();
        layerColorAdjuster.paintEngine = paintEngine;
        layerColorAdjuster.layerManager = layerManager;
        // Initialized in the coroutine together with the color adjuster, the engine, the layer
        // manager and the input blocker.
        hueSatAdjustWindow = GetOrAddUI<HueSatAdjustWindow>();
        // The bakers were created before LayerManager existed, so their layerManager is filled in
        // late. Nothing may bake before this point.
        ambientOcclusionBaker.layerManager = layerManager;
        lightingBaker.layerManager = layerManager;
        dirtBaker.layerManager = layerManager;
        if (bevelNormalBaker != null) bevelNormalBaker.layerManager = layerManager;
        if (uvTransferBaker != null) uvTransferBaker.layerManager = layerManager;
        if (modelReloadBaker != null) modelReloadBaker.layerManager = layerManager;
        // The bevel, transfer, reload, unwrap and combine controllers are only created here. Each
        // one is initialized in the coroutine with its own baker.
        bevelBakerController = GetOrAddUI<BevelNormalBakerController>();
        uvTransferController = GetOrAddUI<UVTransferController>();
        modelReloadController = GetOrAddUI<ModelReloadController>();
        uvUnwrapController = GetOrAddUI<UVUnwrapController>();
        uvCombineController = GetOrAddUI<UVCombineController>();
        meshGroupExportWindow = GetOrAddUI<MeshGroupExportWindow>();
        meshToolsWindow = GetOrAddUI<MeshToolsWindowController>();
        // Its submeshVisibility and modelImporter are assigned in the coroutine, before the
        // diagnosis window's Initialize.
        meshDiagnostics = GetOrAddBackend<MeshDiagnostics>();
        meshDiagnostics.paintEngine = paintEngine;
        meshDiagnosisWindow = GetOrAddUI<MeshDiagnosisWindowController>();

        // --- Non-UIToolkit managers ---
        var wireframeBaker = GetOrAddBackend<WireframeBaker>();
        wireframeBaker.paintEngine = paintEngine;
        wireframeBaker.layerManager = layerManager;
        var edgeWearBaker = GetOrAddBackend<EdgeWearBaker>();
        edgeWearBaker.paintEngine = paintEngine;
        edgeWearBaker.layerManager = layerManager;
        edgeWearBaker.appManager = appManager;
        var sandpaperBaker = GetOrAddBackend<SandpaperBaker>();
        sandpaperBaker.paintEngine = paintEngine;
        sandpaperBaker.layerManager = layerManager;

        // A single noise component feeds the AO, edge wear, sandpaper, wear mask and grime bakers.
        // The breakup panel edits this same object, so one change reaches all five.
        var breakupNoise = GetOrAddBackend<BakeBreakupNoise>();
        ambientOcclusionBaker.breakup = breakupNoise;
        edgeWearBaker.breakup = breakupNoise;
        sandpaperBaker.breakup = breakupNoise;

        // The curvature result is shared by the wear mask, grime and normal debug bakers, which
        // all take this baker as their curvatureBaker.
        var curvatureBaker = GetOrAddBackend<CurvatureBaker>();
        curvatureBaker.appManager = appManager;
        curvatureBaker.paintEngine = paintEngine;
        curvatureBaker.layerManager = layerManager;
        curvatureBaker.rasterizer = meshBakeRasterizer;

        var wearMaskBaker = GetOrAddBackend<WearMaskBaker>();
        wearMaskBaker.appManager = appManager;
        wearMaskBaker.paintEngine = paintEngine;
        wearMaskBaker.layerManager = layerManager;
        wearMaskBaker.curvatureBaker = curvatureBaker;
        wearMaskBaker.seamDilator = aoSeamDilator;
        wearMaskBaker.breakup = breakupNoise;
        wearMaskBaker.rasterizer = meshBakeRasterizer;

        grimeMaskBaker = GetOrAddBackend<GrimeMaskBaker>();
        grimeMaskBaker.appManager = appManager;
        grimeMaskBaker.paintEngine = paintEngine;
        grimeMaskBaker.layerManager = layerManager;
        grimeMaskBaker.curvatureBaker = curvatureBaker;
        grimeMaskBaker.seamDilator = aoSeamDilator;
        grimeMaskBaker.breakup = breakupNoise;
        grimeMaskBaker.rasterizer = meshBakeRasterizer;

        normalDebugBaker = GetOrAddBackend<NormalDebugBaker>();
        normalDebugBaker.appManager = appManager;
        normalDebugBaker.paintEngine = paintEngine;
        normalDebugBaker.layerManager = layerManager;
        normalDebugBaker.curvatureBaker = curvatureBaker;
        normalDebugBaker.seamDilator = aoSeamDilator;

        // The wireframe and seam overlays are initialized immediately in Start, unlike most UI
        // modules. Pose rebuild events are attached to them after the skinned snapshot exists.
        wireframeOverlay = GetOrAddBackend<WireframeOverlay>();
        wireframeOverlay.Initialize(paintEngine);
        uvSeamOverlay = GetOrAddBackend<UVSeamOverlay>();
        uvSeamOverlay.Initialize(paintEngine);
        // Looks the grid up once, at startup. A grid renderer added to the scene later is not seen
        // by the screenshot capture, the skybox view or the overlay toggles.
        originGridRenderer = FindGridRenderer();

        // Most of the layers panel's fields are filled later in Start. Its Initialize runs in the
        // coroutine, after layerManager.Initialize.
        var layersPanel = GetOrAddUI<LayersPanel>();
        // The UV preview is shared by many panels and exporters. Its Initialize runs late in the
        // coroutine.
        var uvPreview = GetOrAddUI<UVPreviewController>();
        // Shared by the layered exporter, the save dialog, the export window, the export menu and
        // the project manager.
        textureExportLink = GetOrAddBackend<TextureExportLink>();

        exportDirtyTracker = GetOrAddBackend<ExportDirtyTracker>();
        exportDirtyTracker.paintEngine = paintEngine;
        // Reads the journal attached to the engine earlier, so the tracker and the engine share
        // one undo history.
        exportDirtyTracker.undoJournal = paintEngine != null ? paintEngine.undoJournal : null;
        // Initialize runs after both references are set, so any hookup to the engine or journal
        // sees them.
        exportDirtyTracker.Initialize();

        // One layered exporter is used by the mesh group bakers, the avatar and grass exporters,
        // the skybox exporter, the PBR exporter, the face saver and the project manager.
        layeredExporter = GetOrAddBackend<LayeredTextureExporter>();
        layeredExporter.exportDirty = exportDirtyTracker;
        layeredExporter.paintEngine = paintEngine;
        layeredExporter.textureExporter = textureExporter;
        layeredExporter.appManager = appManager;
        layeredExporter.uvPreview = uvPreview;
        layeredExporter.exportLink = textureExportLink;
        // Attached late because uvPreview only exists from just above.
        if (meshPanel != null)
            meshPanel.uvPreview = uvPreview;
        if (meshGroupExportBaker != null) meshGroupExportBaker.layeredExporter = layeredExporter;
        if (meshGroupKeepUVBaker != null) meshGroupKeepUVBaker.layeredExporter = layeredExporter;
        if (meshGroupExporter != null) meshGroupExporter.layeredExporter = layeredExporter;
        // The save dialog is also reachable from the toolbar, the export window, the menu bar and
        // the feature seeder.
        saveDialog = GetOrAddUI<SaveDialogController>();
        saveDialog.exporter = layeredExporter;
        saveDialog.exportLink = textureExportLink;
        saveDialog.uvPreview = uvPreview;
        toolbar.saveDialog = saveDialog;
        // ViewportRectController is the only UI module here that receives the live document in
        // Start instead of in the coroutine.
        var viewportRect = GetOrAddUI<ViewportRectController>();
        // The viewport rect needs the live document and the orbit camera, so it is wired here and
        // not in the next-frame coroutine.
        viewportRect.Initialize(uiDoc, orbitCam.GetComponent<Camera>());
        // The status bar's own Initialize runs late in the coroutine. Every module given it here
        // holds the reference before that call.
        var statusBar = GetOrAddUI<StatusBarController>();
        // Also handed to the project manager later.
        var lwoContentAnnouncer = GetOrAddUI<LwoContentAnnouncer>();
        lwoContentAnnouncer.modelImporter = modelImporter;
        lwoContentAnnouncer.statusBar = statusBar;
        // Subscribes right away so an LWO loaded at startup is already announced on the status
        // bar.
        lwoContentAnnouncer.Subscribe();

        // The update checker only runs its StartupCheck at the end of the coroutine.
        updateChecker = GetOrAddUI<UpdateChecker>();
        updateChecker.statusBar = statusBar;
        if (welcomeWindow != null)
            welcomeWindow.updateChecker = updateChecker;
        updateSettingsPanel = GetOrAddUI<UpdateSettingsPanel>();

        // The AO panel is initialized in the coroutine, where it receives its own aoBaker and
        // layerManager fields back as arguments.
        aoPanel = GetOrAddUI<AmbientOcclusionPanel>();
        aoPanel.aoBaker = ambientOcclusionBaker;
        aoPanel.layerManager = layerManager;
        aoPanel.statusBar = statusBar;

        edgeWearPanel = GetOrAddUI<EdgeWearPanel>();
        edgeWearPanel.edgeWearBaker = edgeWearBaker;
        edgeWearPanel.layerManager = layerManager;
        edgeWearPanel.statusBar = statusBar;

        smartWearPanel = GetOrAddUI<SmartWearPanel>();
        smartWearPanel.wearBaker = wearMaskBaker;
        smartWearPanel.layerManager = layerManager;
        smartWearPanel.statusBar = statusBar;
        smartWearPanel.normalDebugBaker = normalDebugBaker;

        // The normal bake panel gets its bake manager, bake source and normal baker only after
        // those are created below.
        normalBakePanel = GetOrAddUI<NormalBakePanel>();
        normalBakePanel.statusBar = statusBar;
        heavyBakeConfirmDialog = GetOrAddUI<HeavyBakeConfirmDialogController>();
        normalBakePanel.heavyConfirm = heavyBakeConfirmDialog;

        // The breakup panel edits the shared noise object that the bakers above read.
        breakupPanel = GetOrAddUI<BakeBreakupPanel>();
        breakupPanel.noise = breakupNoise;

        bakeQualityDialog = GetOrAddUI<BakeQualityDialogController>();
        bakeQualityDialog.lightingBaker = lightingBaker;
        bakeQualityDialog.statusBar = statusBar;
        // A single progress dialog is shared by all four bake panels, the four region windows and
        // the layers panel.
        bakeProgressDialog = GetOrAddUI<BakeProgressDialogController>();
        aoPanel.bakeProgress = bakeProgressDialog;
        edgeWearPanel.bakeProgress = bakeProgressDialog;
        smartWearPanel.bakeProgress = bakeProgressDialog;
        // All four bake panels share one progress dialog, so they show their progress in the same
        // place.
        normalBakePanel.bakeProgress = bakeProgressDialog;

        // The four region windows follow the same pattern: each gets its own baker plus the shared
        // layer manager, status bar, progress dialog, AppManager and cameras.
        bakeRegionWindow = GetOrAddUI<BakeRegionWindow>();
        bakeRegionWindow.aoBaker = ambientOcclusionBaker;
        bakeRegionWindow.layerManager = layerManager;
        bakeRegionWindow.statusBar = statusBar;
        bakeRegionWindow.bakeProgress = bakeProgressDialog;
        bakeRegionWindow.appManager = appManager;
        bakeRegionWindow.orbitCamera = orbitCam;
        bakeRegionWindow.viewCamera = orbitCam != null ? orbitCam.GetComponent<Camera>() : null;
        aoPanel.bakeRegionWindow = bakeRegionWindow;
        edgeWearRegionWindow = GetOrAddUI<BakeEdgeWearRegionWindow>();
        edgeWearRegionWindow.edgeWearBaker = edgeWearBaker;
        edgeWearRegionWindow.layerManager = layerManager;
        edgeWearRegionWindow.statusBar = statusBar;
        edgeWearRegionWindow.bakeProgress = bakeProgressDialog;
        edgeWearRegionWindow.appManager = appManager;
        edgeWearRegionWindow.orbitCamera = orbitCam;
        edgeWearRegionWindow.viewCamera = orbitCam != null ? orbitCam.GetComponent<Camera>() : null;
        edgeWearPanel.bakeRegionWindow = edgeWearRegionWindow;
        smartWearRegionWindow = GetOrAddUI<SmartWearRegionWindow>();
        smartWearRegionWindow.wearBaker = wearMaskBaker;
        smartWearRegionWindow.layerManager = layerManager;
        smartWearRegionWindow.statusBar = statusBar;
        smartWearRegionWindow.bakeProgress = bakeProgressDialog;
        smartWearRegionWindow.appManager = appManager;
        smartWearRegionWindow.orbitCamera = orbitCam;
        smartWearRegionWindow.viewCamera = orbitCam != null ? orbitCam.GetComponent<Camera>() : null;
        smartWearPanel.bakeRegionWindow = smartWearRegionWindow;

        grimeRegionWindow = GetOrAddUI<GrimeRegionWindow>();
        grimeRegionWindow.grimeBaker = grimeMaskBaker;
        grimeRegionWindow.layerManager = layerManager;
        grimeRegionWindow.statusBar = statusBar;
        grimeRegionWindow.bakeProgress = bakeProgressDialog;
        grimeRegionWindow.appManager = appManager;
        grimeRegionWindow.orbitCamera = orbitCam;
        grimeRegionWindow.viewCamera = orbitCam != null ? orbitCam.GetComponent<Camera>() : null;
        smartWearPanel.grimeRegionWindow = grimeRegionWindow;

        // One collider baker is shared by AppManager, the mesh bake manager and the mesh ghoster.
        var colliderBaker = GetOrAddBackend<ColliderBaker>();
        colliderBakeDialog = GetOrAddUI<ColliderBakeDialogController>();
        colliderBakeDialog.statusBar = statusBar;
        appManager.colliderBaker = colliderBaker;
        appManager.colliderBakeDialog = colliderBakeDialog;

        // The bake source is refreshed on each model load and on each LOD change through the two
        // subscriptions below.
        highPolyBakeSource = GetOrAddBackend<HighPolyBakeSource>();
        highPolyBakeSource.appManager = appManager;
        highPolyBakeSource.lodResolver = appManager.lodResolver;
        // Used only by the mesh bake manager and not kept in a field.
        var highPolyProjector = GetOrAddBackend<HighPolyProjector>();
        normalMapBaker = GetOrAddBackend<NormalMapBaker>();
        normalMapBaker.seamDilator = aoSeamDilator;
        // The mesh bake manager is the only module that gets the projector and the normal map
        // baker together.
        meshBakeManager = GetOrAddBackend<MeshBakeManager>();
        meshBakeManager.appManager = appManager;
        meshBakeManager.paintEngine = paintEngine;
        meshBakeManager.layerManager = layerManager;
        meshBakeManager.bakeSource = highPolyBakeSource;
        meshBakeManager.projector = highPolyProjector;
        meshBakeManager.rasterizer = meshBakeRasterizer;
        meshBakeManager.normalBaker = normalMapBaker;
        meshBakeManager.colliderBaker = colliderBaker;
        meshBakeManager.statusBar = statusBar;
        if (normalBakePanel != null)
        {
            normalBakePanel.bakeManager = meshBakeManager;
            normalBakePanel.bakeSource = highPolyBakeSource;
            normalBakePanel.normalBaker = normalMapBaker;
        }
        // This lambda handler cannot be removed later, because no reference to it is kept.
        modelImporter.OnModelLoaded += _ => highPolyBakeSource.RefreshSources();
        // LOD changes change which meshes can be a bake source, so the source list is refreshed
        // then as well.
        if (appManager.lodResolver != null)
            appManager.lodResolver.OnLODsChanged += highPolyBakeSource.RefreshSources;

        // Animation subsystem
        var modelAnimation = AddBackend<ModelAnimationController>();
        // Subscribed to modelAnimation's pose changes right after creation, so no pose change
        // after this point is missed.
        var skinnedSnapshot = AddBackend<SkinnedMeshSnapshot>();
        skinnedSnapshot.modelAnimation = modelAnimation;
        // Each pose change drops the cached skinned snapshot, so later reads rebuild it for the
        // new pose.
        modelAnimation.OnPoseChanged += skinnedSnapshot.InvalidatePose;
        // The pose locker needs both the animation controller and the snapshot.
        var poseLocker = AddBackend<AnimationPoseLocker>();
        poseLocker.modelAnimation = modelAnimation;
        poseLocker.skinnedSnapshot = skinnedSnapshot;
        // These three animation fields reach AppManager after LateInit, as the earlier comment
        // there lists.
        appManager.modelAnimation = modelAnimation;
        appManager.poseLocker = poseLocker;
        appManager.skinnedSnapshot = skinnedSnapshot;
        // The rig matcher is used only by the animation file loader.
        var rigMatcher = AddBackend<AnimationRigMatcher>();
        // The loader gets the status bar and error dialog now, and the transport panel takes it in
        // the coroutine.
        animationFileLoader = AddBackend<AnimationFileLoader>();
        animationFileLoader.modelAnimation = modelAnimation;
        animationFileLoader.rigMatcher = rigMatcher;
        animationFileLoader.poseLocker = poseLocker;
        animationFileLoader.statusBar = statusBar;
        animationFileLoader.errorDialog = importErrorDialog;

        // The overlays redraw from the rebuilt snapshots, so they follow the posed mesh and not
        // the bind pose.
        if (wireframeOverlay != null) skinnedSnapshot.OnSnapshotsRebuilt += wireframeOverlay.HandlePoseRebuilt;
        if (uvSeamOverlay != null) skinnedSnapshot.OnSnapshotsRebuilt += uvSeamOverlay.HandlePoseRebuilt;

        // Added but not stored or wired here.
        AddBackend<CWTitleBarController>();
        // One input blocker is shared by nearly every tool and overlay. Its Initialize runs late
        // in the coroutine, and its orbitCamera is assigned right after that.
        var inputBlocker = GetOrAddUI<PaintInputBlocker>();
        // The ghoster is used by the ghost tool, the lasso, reference painting, hover info and the
        // ghost store. Its submeshVisibility arrives later in Start.
        var meshGhoster = GetOrAddBackend<MeshGhoster>();
        meshGhoster.modelImporter = modelImporter;
        meshGhoster.viewCamera = orbitCam.GetComponent<Camera>();
        meshGhoster.colliderBaker = colliderBaker;
        // skinnedSnapshot was just created with AddBackend, so this check only matters if that
        // call returned null.
        if (skinnedSnapshot != null)
            skinnedSnapshot.OnSnapshotsRebuilt += meshGhoster.InvalidateComponentsForPose;
        meshComponents = GetOrAddBackend<MeshComponentResolver>();
        // The ghost save dialog reads the ghoster back from this store in the coroutine.
        ghostStore = GetOrAddBackend<GhostPaintStore>();
        ghostStore.ghoster = meshGhoster;
        // Initialized immediately with the ghoster.
        ghostMarkOverlay = GetOrAddBackend<GhostMarkOverlay>();
        ghostMarkOverlay.Initialize(meshGhoster);
        ghostSaveDialog = GetOrAddUI<GhostSaveController>();
        // The ghost tool is linked to many modules: the tools panel, the mark overlay, the save
        // dialog, the lasso and later the reference images.
        ghostTool = GetOrAddUI<GhostToolController>();
        ghostTool.appManager = appManager;
        ghostTool.viewCamera = orbitCam.GetComponent<Camera>();
        ghostTool.ghoster = meshGhoster;
        ghostTool.orbitCamera = orbitCam;
        ghostTool.paintInputBlocker = inputBlocker;
        ghostTool.uiDocument = uiDoc;
        ghostTool.toolsPanel = toolsPanel;
        ghostTool.markOverlay = ghostMarkOverlay;
        ghostTool.saveDialog = ghostSaveDialog;
        toolsPanel.ghostTool = ghostTool;
        toolsPanel.ghoster = meshGhoster;
        // The ghost cursor's brush settings come from the decal block.
        ghostCursor = GetOrAddUI<GhostCursor>();
        ghostCursor.viewCamera = orbitCam.GetComponent<Camera>();
        ghostCursor.ghostTool = ghostTool;
        // Not stored in a field. The ghost tool's lassoSelect is the only lasting reference to it.
        var lassoSelect = GetOrAddUI<LassoSelectController>();
        lassoSelect.uiDocument = uiDoc;
        lassoSelect.paintInputBlocker = inputBlocker;
        lassoSelect.ghoster = meshGhoster;
        lassoSelect.orbitCamera = orbitCam;
        ghostTool.lassoSelect = lassoSelect;
        // Kept as a local. The coroutine initializes it and then sets its camera and decal brush.
        var lineTool = GetOrAddUI<LineToolController>();
        toolsPanel.lineTool = lineTool;
        // Polygon fill gets its paint mask in the decal block and its settings in the coroutine.
        polygonFill = GetOrAddUI<PolygonFillController>();
        polygonFill.paintEngine = paintEngine;
        polygonFill.layerManager = layerManager;
        polygonFill.appManager = appManager;
        polygonFill.paintInputBlocker = inputBlocker;
        polygonFill.orbitCamera = orbitCam;
        polygonFill.viewCamera = orbitCam.GetComponent<Camera>();
        toolsPanel.polygonFill = polygonFill;
        // The spray tool is initialized in the coroutine, where it also gets its gradient manager.
        sprayTool = GetOrAddUI<SprayCanController>();
        sprayTool.paintEngine = paintEngine;
        sprayTool.appManager = appManager;
        sprayTool.paintInputBlocker = inputBlocker;
        sprayTool.orbitCamera = orbitCam;
        sprayTool.viewCamera = orbitCam.GetComponent<Camera>();
        // One settings component is shared by the spray tool and the spray cursor overlay. The
        // settings panel also receives it in the coroutine.
        spraySettings = GetOrAddUI<SpraySettings>();
        sprayTool.settings = spraySettings;
        toolsPanel.sprayTool = sprayTool;
        spraySettingsPanel = GetOrAddUI<SpraySettingsPanel>();
        // The wear tool's statusBar is set only after its Initialize in the coroutine.
        wearTool = GetOrAddUI<WearToolController>();
        wearTool.paintEngine = paintEngine;
        wearTool.appManager = appManager;
        toolsPanel.wearTool = wearTool;
        wearSettingsPanel = GetOrAddUI<WearSettingsPanel>();
        var lineSettingsPanel = GetOrAddUI<LineSettingsPanel>();
        // Kept as a local. Its Initialize runs in the coroutine, after the light option bar has
        // received it.
        var lightingPanel = GetOrAddUI<LightingPanel>();
        // The skyboxBackground component belongs to the backend. The lighting panel and the clay
        // preview both hold it.
        var skyboxBackground = GetOrAddBackend<SkyboxBackgroundController>();
        skyboxBackground.viewCamera = orbitCam != null ? orbitCam.GetComponent<Camera>() : null;
        skyboxBackground.statusBar = statusBar;
        lightingPanel.skyboxBackground = skyboxBackground;
        // Clay preview is one of the few modules that initializes in Start.
        var clayPreview = GetOrAddBackend<ClayPreviewController>();
        clayPreview.appManager = appManager;
        clayPreview.paintEngine = paintEngine;
        clayPreview.layerManager = layerManager;
        clayPreview.skyboxBackground = skyboxBackground;
        clayPreview.viewCamera = orbitCam != null ? orbitCam.GetComponent<Camera>() : null;
        clayPreview.smoothnessReset = materialSmoothnessReset;
        clayPreview.baseColorReset = meshBaseColorReset;
        // Runs after all seven collaborators above are assigned.
        clayPreview.Initialize();
        lightingPanel.clayPreview = clayPreview;
        // The mode controller is linked to the lighting panel, input blocker, tools panel, photo
        // sidebar, meshes panel, menu bar and feature finder.
        var modeController = GetOrAddUI<ModeController>();
        var sliderStyler = GetOrAddUI<SliderStyler>();
        layersPanel.sliderStyler = sliderStyler;
        // The viewport sliders are shared by the brush settings panel and the middle-drag brush
        // controller.
        var viewportSliders = GetOrAddUI<ViewportBrushSliders>();
        brushSettingsPanel.viewportSliders = viewportSliders;
        // The returned component is not kept. It is reached only through the UI object it lives
        // on.
        GetOrAddUI<MiddleDragBrushController>().Initialize(orbitCam, viewportSliders);
        // Also not stored; it takes the camera, orientation controller and importer through
        // Initialize.
        GetOrAddUI<ScreenSpinController>().Initialize(orbitCam, meshOrientationController, modelImporter);
        GetOrAddUI<FontController>();
        panelHeader = GetOrAddUI<PanelHeaderController>();
        // Initialized in the coroutine with AppManager and the engine. The screenshot capture also
        // holds it.
        var paintingRig = GetOrAddBackend<PaintingRigController>();
        toolbar.uvPreviewController = uvPreview;
        modeController.lightingPanel = lightingPanel;
        modeController.paintInputBlocker = inputBlocker;
        modeController.lightSourceModel = lightSourceModel;
        toolsPanel.modeController = modeController;
        // The mode controller and the tools panel point at each other, so the second link can only
        // be set once both exist.
        modeController.toolsPanel = toolsPanel;

        // Reference images
        referenceImages = GetOrAddUI<ReferenceImageController>();
        referenceImages.appManager = appManager;
        referenceImages.paintEngine = paintEngine;
        referenceImages.paintInputBlocker = inputBlocker;
        referenceImages.orbitCamera = orbitCam;
        referenceImages.stampManager = stampManager;
        referenceImages.stampsPanel = stampsPanel;
        referenceImages.textureLibrary = textureLibrary;
        referenceImages.texturesPanel = texturesPanel;
        referenceImages.toolsPanel = toolsPanel;
        // Reference images are shared by the new project window, the clipboard starter, the ghost
        // tool, the tools panel and many later modules.
        newProjectWindow.referenceImages = referenceImages;
        if (clipboardStarter != null)
            clipboardStarter.referenceImages = referenceImages;
        ghostTool.referenceImages = referenceImages;
        toolsPanel.referenceImages = referenceImages;
        // The projection painter gets its brush settings, seam fix brush, angle cutoff and
        // symmetry only in the decal block.
        referenceProjectionPainter = GetOrAddUI<ReferenceProjectionPainter>();
        referenceProjectionPainter.appManager = appManager;
        referenceProjectionPainter.viewCamera = orbitCam.GetComponent<Camera>();
        referenceProjectionPainter.paintEngine = paintEngine;
        referenceProjectionPainter.layerManager = layerManager;
        referenceProjectionPainter.controller = referenceImages;
        referenceProjectionPainter.paintInputBlocker = inputBlocker;
        referenceProjectionPainter.meshGhoster = meshGhoster;
        referenceImages.projectionPainter = referenceProjectionPainter;
        // Like the projection painter, the decal stamp receives its brush-related fields later,
        // inside the decal block.
        referenceDecalStamp = GetOrAddUI<ReferenceDecalStamp>();
        referenceDecalStamp.appManager = appManager;
        referenceDecalStamp.viewCamera = orbitCam.GetComponent<Camera>();
        referenceDecalStamp.paintEngine = paintEngine;
        referenceDecalStamp.layerManager = layerManager;
        referenceDecalStamp.controller = referenceImages;
        referenceDecalStamp.paintInputBlocker = inputBlocker;
        referenceDecalStamp.meshGhoster = meshGhoster;
        // The decal stamp starts disabled, so its Update does nothing until some other code
        // enables it.
        referenceDecalStamp.enabled = false;
        referenceImages.decalStamp = referenceDecalStamp;

        // Pattern maker
        var patternMakerObj = new GameObject("PatternMaker");
        // Parents to uiObj in both modes, so in spread mode the pattern maker still sits under the
        // UIToolkit object and not under _UI.
        patternMakerObj.transform.SetParent(uiObj.transform, false);
        // The four maker components sit on the same object as the manager.
        patternMakerObj.AddComponent<MechaPaint.PatternMaker.OffsetHealSeamMaker>();
        patternMakerObj.AddComponent<MechaPaint.PatternMaker.MirrorTileMaker>();
        patternMakerObj.AddComponent<MechaPaint.PatternMaker.PatchSynthSeamMaker>();
        patternMakerObj.AddComponent<MechaPaint.PatternMaker.ProceduralPatternMaker>();
        var patternMakerManager = patternMakerObj.AddComponent<MechaPaint.PatternMaker.PatternMakerManager>();
        // The four maker components above must already be on the object when EnsureMakers runs, so
        // the manager can find them.
        patternMakerManager.EnsureMakers();
        // The controller is added to the PatternMaker object directly, not through GetOrAddUI. It
        // is not placed in the spread-mode roots.
        patternMaker = patternMakerObj.AddComponent<MechaPaint.PatternMaker.PatternMakerController>();
        patternMaker.manager = patternMakerManager;
        patternMaker.uiDocument = uiDoc;
        patternMaker.referenceController = referenceImages;
        patternMaker.stampManager = stampManager;
        patternMaker.textureLibrary = textureLibrary;
        patternMaker.texturesPanel = texturesPanel;
        patternMaker.layerManager = layerManager;
        patternMaker.textureExporter = textureExporter;
        patternMaker.paintEngine = paintEngine;
        // Q returns the first Button named refs-tool-btn anywhere under the root, or null when the
        // UXML has none.
        var refsToolButton = uiDoc.rootVisualElement.Q<Button>("refs-tool-btn");
        if (refsToolButton != null && refsToolButton.parent != null)
        {
            // The click handler reads the patternMaker field at click time. It does not use a copy
            // taken when the button was built.
            var patternMakerButton = new Button(() =>
            {
                if (patternMaker != null)
                    patternMaker.OpenWindow();
            });
            // The name lets other code find this button with Q, the same way refs-tool-btn was
            // found.
            patternMakerButton.name = "patternmaker-open-btn";
            patternMakerButton.text = "Pattern Factory";
            // Copying every class from the refs button makes the new button look the same without
            // naming its classes.
            foreach (var className in refsToolButton.GetClasses())
                patternMakerButton.AddToClassList(className);
            // IndexOf + 1 puts the new button directly after the refs button in the same row.
            int refsIndex = refsToolButton.parent.IndexOf(refsToolButton);
            // If the refs button is not in the UXML, the Pattern Factory button is never added and
            // the maker can only be opened by other means.
            refsToolButton.parent.Insert(refsIndex + 1, patternMakerButton);
        }

        // Kept as a local. Many brush-related fields reach it in the decal block.
        var stampTool = GetOrAddUI<StampToolController>();
        stampTool.appManager = appManager;
        stampTool.viewCamera = orbitCam.GetComponent<Camera>();
        stampTool.paintEngine = paintEngine;
        stampTool.layerManager = layerManager;
        stampTool.orbitCamera = orbitCam;
        stampTool.paintInputBlocker = inputBlocker;
        stampTool.uiDocument = uiDoc;
        stampTool.refController = referenceImages;
        toolsPanel.stampTool = stampTool;
        // The stamp cursor overlay receives the stamp tool twice: once as a field and once as an
        // Initialize argument.
        stampCursorOverlay = GetOrAddUI<StampCursorOverlay>();
        stampCursorOverlay.stampTool = stampTool;
        stampCursorOverlay.viewCamera = orbitCam.GetComponent<Camera>();
        stampCursorOverlay.paintInputBlocker = inputBlocker;
        stampCursorOverlay.Initialize(uiDoc, stampTool);
        // The brush cursor gets its decal brush and settings in the decal block.
        brushCursorOverlay = GetOrAddUI<BrushCursorOverlay>();
        brushCursorOverlay.viewCamera = orbitCam.GetComponent<Camera>();
        brushCursorOverlay.paintInputBlocker = inputBlocker;
        brushCursorOverlay.Initialize(uiDoc);
        // Preferences load right after creation, before the decal brush and overlays are linked to
        // it.
        smoothFollowBrush = GetOrAddUI<SmoothFollowBrush>();
        smoothFollowBrush.LoadPreferences();
        // The shift modifier and the depth lock are linked before any tool subscribes the
        // modifier.
        shiftStrokeModifier = GetOrAddUI<ShiftStrokeModifier>();
        // The depth lock is shared by the shift modifier, the projection painter, the decal brush,
        // the stamp tool and the blur, smudge and sharpen brushes.
        strokeDepthLock = GetOrAddUI<StrokeDepthLock>();
        strokeDepthLock.viewCamera = orbitCam != null ? orbitCam.GetComponent<Camera>() : null;
        shiftStrokeModifier.depthLock = strokeDepthLock;
        if (referenceProjectionPainter != null)
            referenceProjectionPainter.depthLock = strokeDepthLock;
        if (toolsPanel != null)
        {
            // This subscription is never removed.
            toolsPanel.OnToolChanged += shiftStrokeModifier.SetTool;
            // Pushes the current tool once, because OnToolChanged only fires on later changes.
            shiftStrokeModifier.SetTool(toolsPanel.CurrentTool);
        }
        // The follow overlay gets the decal brush only when decals are on.
        smoothFollowOverlay = GetOrAddUI<SmoothFollowOverlay>();
        smoothFollowOverlay.followBrush = smoothFollowBrush;
        smoothFollowOverlay.paintInputBlocker = inputBlocker;
        smoothFollowOverlay.Initialize(uiDoc);

        // Hover info + diagnosis
        hoverInfoProbe = GetOrAddUI<HoverInfoProbe>();
        // The probe gets its visibility, selection, opacity, brush settings and angle cutoff
        // later, in the coroutine.
        hoverInfoProbe.viewCamera = orbitCam.GetComponent<Camera>();
        hoverInfoProbe.paintEngine = paintEngine;
        hoverInfoProbe.appManager = appManager;
        hoverInfoProbe.layerManager = layerManager;
        hoverInfoProbe.meshGhoster = meshGhoster;
        hoverInfoProbe.inputBlocker = inputBlocker;
        // The same coverage component is shared with the overlap detector below, so both use one
        // coverage result.
        hoverInfoProbe.uvCoverage = GetOrAddUI<SubmeshUvCoverage>();
        // The overlap detector reads the same coverage component as the probe.
        var uvOverlap = GetOrAddUI<UvOverlapDetector>();
        uvOverlap.coverage = hoverInfoProbe.uvCoverage;
        hoverInfoProbe.uvOverlap = uvOverlap;
        // The overlay also gets its status bar, selection and mode controller in the coroutine,
        // before its Initialize.
        hoverInfoOverlay = GetOrAddUI<HoverInfoOverlay>();
        hoverInfoOverlay.probe = hoverInfoProbe;
        hoverInfoOverlay.paintInputBlocker = inputBlocker;
        hoverInfoOverlay.orbitCamera = orbitCam;
        // The diagnostic tool gets its key window below and its status bar in the coroutine.
        diagnosticTool = GetOrAddUI<DiagnosticToolController>();
        diagnosticTool.overlay = hoverInfoOverlay;
        diagnosticTool.probe = hoverInfoProbe;
        // The issue, hidden, unlit, unpainted and texel density scanners each get the engine and
        // importer. The diagnosis controller below gathers all five.
        paintIssueScanner = GetOrAddBackend<PaintIssueScanner>();
        paintIssueScanner.paintEngine = paintEngine;
        paintIssueScanner.modelImporter = modelImporter;
        paintHiddenScanner = GetOrAddBackend<PaintHiddenScanner>();
        paintHiddenScanner.paintEngine = paintEngine;
        paintHiddenScanner.modelImporter = modelImporter;
        paintUnlitScanner = GetOrAddBackend<PaintUnlitScanner>();
        paintUnlitScanner.paintEngine = paintEngine;
        paintUnlitScanner.modelImporter = modelImporter;
        paintUnpaintedScanner = GetOrAddBackend<PaintUnpaintedScanner>();
        paintUnpaintedScanner.paintEngine = paintEngine;
        paintUnpaintedScanner.modelImporter = modelImporter;
        paintUnpaintedScanner.layerManager = layerManager;
        // ImageDialogFolder is set through the type name, so this is a static assignment that
        // every user of that type sees.
        ImageDialogFolder.modelImporter = modelImporter;
        paintTexelDensityScanner = GetOrAddBackend<PaintTexelDensityScanner>();
        paintTexelDensityScanner.paintEngine = paintEngine;
        paintTexelDensityScanner.modelImporter = modelImporter;
        // The mesh overlay is driven by the diagnosis controller and is also hidden by the
        // screenshot capture.
        diagnosisMeshOverlay = GetOrAddBackend<DiagnosisMeshOverlay>();
        // Initialized in the coroutine after its status bar and opacity controller are set.
        paintDiagnosisController = GetOrAddBackend<PaintDiagnosisController>();
        paintDiagnosisController.layerManager = layerManager;
        paintDiagnosisController.paintEngine = paintEngine;
        paintDiagnosisController.issueScanner = paintIssueScanner;
        paintDiagnosisController.hiddenScanner = paintHiddenScanner;
        paintDiagnosisController.unlitScanner = paintUnlitScanner;
        paintDiagnosisController.unpaintedScanner = paintUnpaintedScanner;
        paintDiagnosisController.densityScanner = paintTexelDensityScanner;
        paintDiagnosisController.meshOverlay = diagnosisMeshOverlay;
        paintDiagnosisController.modelImporter = modelImporter;
        // The key window is shared by the diagnostic tool and the feature seeder.
        diagnosisKeyWindow = GetOrAddUI<DiagnosisKeyWindow>();
        diagnosisKeyWindow.diagnosis = paintDiagnosisController;
        diagnosticTool.keyWindow = diagnosisKeyWindow;
        // The audit gets its status bar in the coroutine, inside the hover settings block.
        modelPaintAudit = GetOrAddUI<ModelPaintAudit>();
        modelPaintAudit.paintEngine = paintEngine;
        modelPaintAudit.modelImporter = modelImporter;

        // Cursor overlays
        referenceOverlayCursorOverlay = GetOrAddUI<ReferenceOverlayCursorOverlay>();
        // The cursor overlays in this block share one pattern: camera, input blocker, then
        // Initialize with the document. Their brush and brushSettings arrive later, inside the
        // decal block.
        referenceOverlayCursorOverlay.viewCamera = orbitCam.GetComponent<Camera>();
        referenceOverlayCursorOverlay.paintInputBlocker = inputBlocker;
        referenceOverlayCursorOverlay.appManager = appManager;
        referenceOverlayCursorOverlay.controller = referenceImages;
        referenceOverlayCursorOverlay.Initialize(uiDoc);
        eraseCursorOverlay = GetOrAddUI<EraseCursorOverlay>();
        eraseCursorOverlay.viewCamera = orbitCam.GetComponent<Camera>();
        eraseCursorOverlay.paintInputBlocker = inputBlocker;
        eraseCursorOverlay.Initialize(uiDoc);
        sprayCursorOverlay = GetOrAddUI<SprayCursorOverlay>();
        sprayCursorOverlay.viewCamera = orbitCam.GetComponent<Camera>();
        sprayCursorOverlay.paintInputBlocker = inputBlocker;
        sprayCursorOverlay.sprayTool = sprayTool;
        sprayCursorOverlay.settings = spraySettings;
        sprayCursorOverlay.Initialize(uiDoc);
        mirrorCursorOverlay = GetOrAddUI<MirrorCursorOverlay>();
        mirrorCursorOverlay.viewCamera = orbitCam.GetComponent<Camera>();
        mirrorCursorOverlay.paintInputBlocker = inputBlocker;
        mirrorCursorOverlay.Initialize(uiDoc);
        blurCursorOverlay = GetOrAddUI<BlurCursorOverlay>();
        blurCursorOverlay.viewCamera = orbitCam.GetComponent<Camera>();
        blurCursorOverlay.paintInputBlocker = inputBlocker;
        blurCursorOverlay.Initialize(uiDoc);
        smudgeCursorOverlay = GetOrAddUI<SmudgeCursorOverlay>();
        smudgeCursorOverlay.viewCamera = orbitCam.GetComponent<Camera>();
        smudgeCursorOverlay.paintInputBlocker = inputBlocker;
        smudgeCursorOverlay.Initialize(uiDoc);
        sharpenCursorOverlay = GetOrAddUI<SharpenCursorOverlay>();
        sharpenCursorOverlay.viewCamera = orbitCam.GetComponent<Camera>();
        sharpenCursorOverlay.paintInputBlocker = inputBlocker;
        sharpenCursorOverlay.Initialize(uiDoc);
        dirtCursorOverlay = GetOrAddUI<DirtCursorOverlay>();
        dirtCursorOverlay.viewCamera = orbitCam.GetComponent<Camera>();
        dirtCursorOverlay.paintInputBlocker = inputBlocker;
        dirtCursorOverlay.Initialize(uiDoc);
        lineCursorOverlay = GetOrAddUI<LineCursorOverlay>();
        lineCursorOverlay.lineTool = lineTool;
        lineCursorOverlay.paintEngine = paintEngine;
        lineCursorOverlay.viewCamera = orbitCam.GetComponent<Camera>();
        lineCursorOverlay.paintInputBlocker = inputBlocker;
        lineCursorOverlay.Initialize(uiDoc);

        // The library panel and the reference controller point at each other.
        refsLibraryPanel = GetOrAddUI<RefsLibraryPanel>();
        refsLibraryPanel.controller = referenceImages;
        referenceImages.libraryPanel = refsLibraryPanel;
        // The projection controller is also handed to the skybox interior view and the project
        // manager.
        projectionController = GetOrAddUI<ProjectionController>();
        projectionController.orbitCamera = orbitCam;
        viewportRotation = GetOrAddUI<ViewportRotationController>();
        viewportRotation.orbitCamera = orbitCam;
        // The face tool gets its submeshVisibility later in Start and is initialized in the
        // coroutine.
        faceTool = GetOrAddUI<FaceToolController>();
        faceTool.orbitCamera = orbitCam;
        faceTool.appManager = appManager;
        faceTool.paintEngine = paintEngine;
        faceTool.paintInputBlocker = inputBlocker;
        uiCursorManager = GetOrAddUI<UICursorManager>();
        runtimeTooltipManager = GetOrAddUI<RuntimeTooltipManager>();
        if (eyedropper != null)
            eyedropper.paintInputBlocker = inputBlocker;
        if (eyedropper != null)
            eyedropper.toolsPanel = toolsPanel;
        // Initialized in the coroutine.
        eyedropperCursorOverlay = GetOrAddUI<EyedropperCursorOverlay>();
        eyedropperCursorOverlay.toolsPanel = toolsPanel;
        eyedropperCursorOverlay.eyedropper = eyedropper;
        eyedropperCursorOverlay.paintEngine = paintEngine;
        eyedropperCursorOverlay.paintInputBlocker = inputBlocker;
        eyedropperCursorOverlay.orbitCamera = orbitCam;
        eyedropperModeBar = GetOrAddUI<EyedropperModeBar>();
        eyedropperModeBar.toolsPanel = toolsPanel;
        eyedropperModeBar.eyedropper = eyedropper;
        // The eraser bar gets its submesh selection later in Start.
        eraserOptionBar = GetOrAddUI<EraserOptionBar>();
        eraserOptionBar.toolsPanel = toolsPanel;
        eraserOptionBar.layerManager = layerManager;
        eraserOptionBar.stampManager = stampManager;
        eraserOptionBar.stampsWindow = stampsWindow;
        // These layers panel fields are all set before the coroutine calls its Initialize.
        layersPanel.paintEngine = paintEngine;
        layersPanel.aoBaker = ambientOcclusionBaker;
        layersPanel.lightingBaker = lightingBaker;
        layersPanel.bakeQualityDialog = bakeQualityDialog;
        layersPanel.wireframeBaker = wireframeBaker;
        layersPanel.edgeWearBaker = edgeWearBaker;
        layersPanel.sandpaperBaker = sandpaperBaker;
        layersPanel.bakeProgress = bakeProgressDialog;
        layersPanel.statusBar = statusBar;
        layersPanel.uvPreview = uvPreview;

        // Model opacity, submesh visibility and selection
        modelOpacityController = GetOrAddUI<ModelOpacityController>();
        // The opacity controller initializes in Start, right after these four fields.
        modelOpacityController.modelImporter = modelImporter;
        modelOpacityController.appManager = appManager;
        modelOpacityController.paintEngine = paintEngine;
        modelOpacityController.statusBar = statusBar;
        modelOpacityController.Initialize();
        layersPanel.modelOpacity = modelOpacityController;
        // The visibility controller also initializes here in Start. It is then handed to the
        // engine, the blocker, the camera, the face tool, the ghoster and many panels.
        submeshVisibilityController = GetOrAddUI<SubmeshVisibilityController>();
        submeshVisibilityController.modelImporter = modelImporter;
        submeshVisibilityController.appManager = appManager;
        submeshVisibilityController.paintEngine = paintEngine;
        submeshVisibilityController.statusBar = statusBar;
        submeshVisibilityController.Initialize();
        // The engine gets the visibility controller only after its own setup. Engine code that
        // runs earlier has none to use.
        paintEngine.submeshVisibility = submeshVisibilityController;
        // This subscription is not removed later.
        if (appManager.skinnedSnapshot != null)
            appManager.skinnedSnapshot.OnSnapshotsRebuilt += submeshVisibilityController.RefreshCollidersForPose;
        // These four modules all share the single visibility controller.
        inputBlocker.submeshVisibility = submeshVisibilityController;
        orbitCam.submeshVisibility = submeshVisibilityController;
        faceTool.submeshVisibility = submeshVisibilityController;
        meshGhoster.submeshVisibility = submeshVisibilityController;
        // The selection controller is initialized in the coroutine.
        submeshSelection = GetOrAddUI<SubmeshSelectionController>();
        submeshSelection.appManager = appManager;
        submeshSelection.paintEngine = paintEngine;
        submeshSelection.uvPreview = uvPreview;
        submeshSelection.submeshVisibility = submeshVisibilityController;
        submeshSelection.orbitCamera = orbitCam;
        submeshSelection.inputBlocker = inputBlocker;
        submeshSelection.statusBar = statusBar;
        // Reads the saved preference and defaults to on when none is stored.
        submeshSelection.autoSelect = UserPreferences.GetAutoSelectSubmesh(true);
        // Visibility and selection point at each other, so this back link waits until both exist.
        submeshVisibilityController.submeshSelection = submeshSelection;
        layersPanel.submeshSelection = submeshSelection;
        if (eraserOptionBar != null)
            eraserOptionBar.submeshSelection = submeshSelection;
        // The base material controller initializes in Start, after its four fields are set.
        submeshBaseMaterial = GetOrAddBackend<MechaPaint.PBR.SubmeshBaseMaterialController>();
        submeshBaseMaterial.paintEngine = paintEngine;
        submeshBaseMaterial.modelImporter = modelImporter;
        submeshBaseMaterial.appManager = appManager;
        submeshBaseMaterial.statusBar = statusBar;
        submeshBaseMaterial.Initialize();
        // Its Initialize in the coroutine receives its own baseMaterial and submeshSelection
        // fields back.
        baseMaterialPanel = GetOrAddUI<BaseMaterialPanel>();
        baseMaterialPanel.baseMaterial = submeshBaseMaterial;
        baseMaterialPanel.submeshSelection = submeshSelection;
        baseMaterialPanel.paintEngine = paintEngine;
        baseMaterialPanel.statusBar = statusBar;
        // Created with AddBackend, so in non-spread mode a second run would add a second
        // highlight.
        selectedSubmeshHighlight = AddBackend<SelectedSubmeshHighlight>();
        selectedSubmeshHighlight.paintEngine = paintEngine;
        selectedSubmeshHighlight.selection = submeshSelection;
        selectedSubmeshHighlight.Initialize();
        // The hidden layer applier initializes here in Start.
        var lwoHiddenLayerApplier = GetOrAddUI<LwoHiddenLayerApplier>();
        lwoHiddenLayerApplier.paintEngine = paintEngine;
        lwoHiddenLayerApplier.submeshVisibility = submeshVisibilityController;
        lwoHiddenLayerApplier.Initialize();

        // Polytoria avatar + clothing export
        var polytoriaAvatar = GetOrAddUI<PolytoriaAvatarController>();
        // Each avatar controller below takes the same five core fields, plus its own builders
        // where it has them.
        polytoriaAvatar.appManager = appManager;
        polytoriaAvatar.paintEngine = paintEngine;
        polytoriaAvatar.layerManager = layerManager;
        polytoriaAvatar.submeshVisibility = submeshVisibilityController;
        polytoriaAvatar.statusBar = statusBar;
        if (newProjectWindow != null)
            newProjectWindow.polytoriaAvatar = polytoriaAvatar;
        // The clothing exporter holds the avatar controller it exports from.
        var polytoriaExporter = GetOrAddUI<PolytoriaClothingExporter>();
        polytoriaExporter.paintEngine = paintEngine;
        polytoriaExporter.layerManager = layerManager;
        polytoriaExporter.layeredExporter = layeredExporter;
        polytoriaExporter.textureExporter = textureExporter;
        polytoriaExporter.avatar = polytoriaAvatar;
        polytoriaExporter.statusBar = statusBar;
        // Looked up once and reused by the four button blocks and the hide block below. When it is
        // missing, none of those buttons is added and nothing is hidden.
        var uvSaveButton = uiDoc.rootVisualElement.Q<Button>("uv-save-btn");
        if (uvSaveButton != null && uvSaveButton.parent != null)
        {
            // The click handler reads the polytoriaExporter local captured at this point.
            var polytoriaButton = new Button(() =>
            {
                if (polytoriaExporter != null)
                    polytoriaExporter.ExportClothing();
            });
            polytoriaButton.name = "uv-polytoria-btn";
            polytoriaButton.text = "Polytoria...";
            polytoriaButton.tooltip = "Composite the painted clothing into one Polytoria template PNG (shirt/pants upload)";
            polytoriaButton.AddToClassList("uv-nav-btn");
            // Each export button is inserted at the save button's current index, just before it.
            // Buttons added later sit closer to the save button.
            int polytoriaIndex = uvSaveButton.parent.IndexOf(uvSaveButton);
            // Tracing the inserts for a row [A, save]: this one gives [A, P, save]. Later inserts
            // give [A, P, R, R15, save], then the grass pair gives [A, P, R, R15, T, M, save]. The
            // hide block hides every one of these except A and the new Export button.
            uvSaveButton.parent.Insert(polytoriaIndex, polytoriaButton);
        }

        // Roblox avatar + clothing export
        var robloxRigBuilder = GetOrAddUI<RobloxRigBuilder>();
        var robloxTemplateGuide = GetOrAddUI<RobloxTemplateGuide>();
        var robloxAnimationBuilder = GetOrAddUI<RobloxAnimationBuilder>();
        var robloxAvatar = GetOrAddUI<RobloxAvatarController>();
        robloxAvatar.appManager = appManager;
        robloxAvatar.paintEngine = paintEngine;
        robloxAvatar.layerManager = layerManager;
        robloxAvatar.submeshVisibility = submeshVisibilityController;
        robloxAvatar.statusBar = statusBar;
        robloxAvatar.rigBuilder = robloxRigBuilder;
        robloxAvatar.templateGuide = robloxTemplateGuide;
        robloxAvatar.animationBuilder = robloxAnimationBuilder;
        if (newProjectWindow != null)
            newProjectWindow.robloxAvatar = robloxAvatar;
        // The head builder is shared with the R15 rig builder.
        var dynamicHeadBuilder = GetOrAddUI<RobloxDynamicHeadBuilder>();
        var dynamicHead = GetOrAddUI<RobloxDynamicHeadController>();
        dynamicHead.appManager = appManager;
        dynamicHead.paintEngine = paintEngine;
        dynamicHead.layerManager = layerManager;
        dynamicHead.statusBar = statusBar;
        dynamicHead.headBuilder = dynamicHeadBuilder;
        if (newProjectWindow != null)
            newProjectWindow.dynamicHead = dynamicHead;
        var robloxClothingExporter = GetOrAddUI<RobloxClothingExporter>();
        robloxClothingExporter.paintEngine = paintEngine;
        robloxClothingExporter.layerManager = layerManager;
        robloxClothingExporter.layeredExporter = layeredExporter;
        robloxClothingExporter.textureExporter = textureExporter;
        robloxClothingExporter.avatar = robloxAvatar;
        robloxClothingExporter.statusBar = statusBar;
        // The export dialog is initialized in the coroutine.
        robloxExportDialog = GetOrAddUI<RobloxExportDialogController>();
        robloxExportDialog.exporter = robloxClothingExporter;
        robloxExportDialog.avatar = robloxAvatar;
        robloxExportDialog.statusBar = statusBar;
        if (uvSaveButton != null && uvSaveButton.parent != null)
        {
            var robloxButton = new Button(() =>
            {
                if (robloxExportDialog != null)
                    robloxExportDialog.Show();
            });
            robloxButton.name = "uv-roblox-btn";
            robloxButton.text = "Roblox...";
            robloxButton.tooltip = "Export the painted avatar as a Roblox Shirt / Pants / T-Shirt PNG";
            robloxButton.AddToClassList("uv-nav-btn");
            int robloxIndex = uvSaveButton.parent.IndexOf(uvSaveButton);
            uvSaveButton.parent.Insert(robloxIndex, robloxButton);
        }
        // The R15 rig builder reuses the dynamic head builder made above.
        var r15RigBuilder = GetOrAddUI<RobloxR15RigBuilder>();
        r15RigBuilder.headBuilder = dynamicHeadBuilder;
        var r15Guide = GetOrAddUI<RobloxR15Guide>();
        r15Guide.templateGuide = robloxTemplateGuide;
        var r15AnimationBuilder = GetOrAddUI<RobloxR15AnimationBuilder>();
        var r15Avatar = GetOrAddUI<RobloxR15AvatarController>();
        r15Avatar.appManager = appManager;
        r15Avatar.paintEngine = paintEngine;
        r15Avatar.layerManager = layerManager;
        r15Avatar.submeshVisibility = submeshVisibilityController;
        r15Avatar.statusBar = statusBar;
        r15Avatar.rigBuilder = r15RigBuilder;
        r15Avatar.r15Guide = r15Guide;
        r15Avatar.animationBuilder = r15AnimationBuilder;
        // The R15 avatar also holds the dynamic head controller.
        r15Avatar.dynamicHead = dynamicHead;
        if (newProjectWindow != null)
            newProjectWindow.r15Avatar = r15Avatar;
        var r15Exporter = GetOrAddUI<RobloxR15Exporter>();
        r15Exporter.paintEngine = paintEngine;
        r15Exporter.layerManager = layerManager;
        r15Exporter.layeredExporter = layeredExporter;
        r15Exporter.textureExporter = textureExporter;
        r15Exporter.avatar = r15Avatar;
        r15Exporter.statusBar = statusBar;
        // Also initialized in the coroutine. It is reachable from the export window, the menu bar
        // and the feature seeder.
        r15ExportDialog = GetOrAddUI<RobloxR15ExportDialogController>();
        r15ExportDialog.exporter = r15Exporter;
        r15ExportDialog.avatar = r15Avatar;
        r15ExportDialog.statusBar = statusBar;
        if (uvSaveButton != null && uvSaveButton.parent != null)
        {
            var r15Button = new Button(() =>
            {
                if (r15ExportDialog != null)
                    r15ExportDialog.Show();
            });
            r15Button.name = "uv-roblox-r15-btn";
            r15Button.text = "Roblox R15...";
            r15Button.tooltip = "Export the painted R15 avatar: Shirt / Pants PNG, head face texture, or a 15-part body kit";
            r15Button.AddToClassList("uv-nav-btn");
            int r15Index = uvSaveButton.parent.IndexOf(uvSaveButton);
            uvSaveButton.parent.Insert(r15Index, r15Button);
        }

        // Grass cards
        var grassCardBuilder = GetOrAddUI<GrassCardBuilder>();
        // The grass builder and guide are local and only reach the grass controller, the grass
        // exporter, the wind and the settings panel.
        var grassCardGuide = GetOrAddUI<GrassCardGuide>();
        grassController = GetOrAddUI<GrassController>();
        grassController.appManager = appManager;
        grassController.paintEngine = paintEngine;
        grassController.layerManager = layerManager;
        grassController.statusBar = statusBar;
        grassController.builder = grassCardBuilder;
        grassController.guide = grassCardGuide;
        // Grass reuses the shared resolution dialog.
        grassController.resolutionDialog = resolutionChoiceDialog;
        if (newProjectWindow != null)
            newProjectWindow.grass = grassController;
        grassExporter = GetOrAddUI<GrassExporter>();
        grassExporter.paintEngine = paintEngine;
        grassExporter.layerManager = layerManager;
        grassExporter.layeredExporter = layeredExporter;
        grassExporter.textureExporter = textureExporter;
        grassExporter.grass = grassController;
        grassExporter.builder = grassCardBuilder;
        grassExporter.statusBar = statusBar;

        // PBR + photo material / photo mesh
        pbrExporter = GetOrAddUI<PbrExporter>();
        // The PBR exporter shares the export dirty tracker with the layered exporter and the
        // project manager.
        pbrExporter.paintEngine = paintEngine;
        pbrExporter.layeredExporter = layeredExporter;
        pbrExporter.textureExporter = textureExporter;
        pbrExporter.appManager = appManager;
        pbrExporter.statusBar = statusBar;
        pbrExporter.exportDirty = exportDirtyTracker;
        // One depth model is shared by the photo material controller, its window and the photo
        // mesh builder.
        photoDepthModel = GetOrAddUI<MechaPaint.PBR.PhotoDepthModel>();
        photoDepthModel.statusBar = statusBar;
        // Its tile count is restored from preferences right after its fields are set.
        photoMaterial = GetOrAddUI<MechaPaint.PBR.PhotoMaterialController>();
        photoMaterial.depthModel = photoDepthModel;
        photoMaterial.paintEngine = paintEngine;
        photoMaterial.layerManager = layerManager;
        photoMaterial.statusBar = statusBar;
        photoMaterial.submeshSelection = submeshSelection;
        // Restores the saved tile count and defaults to 1 when none is stored.
        photoMaterial.SetPhotoTiles(UserPreferences.GetPhotoMaterialTiles(1));
        photoMaterialWindow = GetOrAddUI<PhotoMaterialWindowController>();
        photoMaterialWindow.photoMaterial = photoMaterial;
        photoMaterialWindow.paintEngine = paintEngine;
        photoMaterialWindow.statusBar = statusBar;
        photoMaterialWindow.depthModel = photoDepthModel;
        // The param sidebar, the material window and the mode controller point at one another
        // across the next lines.
        photoParamSidebar = GetOrAddUI<PhotoParamSidebarController>();
        photoParamSidebar.photoMaterial = photoMaterial;
        photoParamSidebar.modeController = modeController;
        photoParamSidebar.panelHeader = panelHeader;
        photoParamSidebar.statusBar = statusBar;
        photoParamSidebar.photoMaterialWindow = photoMaterialWindow;
        photoMaterialWindow.paramSidebar = photoParamSidebar;
        modeController.photoParamSidebar = photoParamSidebar;
        // The PBR settings and channel panels initialize in the coroutine.
        pbrSettingsPanel = GetOrAddUI<PbrSettingsPanel>();
        pbrSettingsPanel.photoMaterial = photoMaterial;
        pbrSettingsPanel.paintEngine = paintEngine;
        pbrSettingsPanel.statusBar = statusBar;
        pbrSettingsPanel.baseMaterial = submeshBaseMaterial;
        pbrSettingsPanel.submeshSelection = submeshSelection;
        pbrChannelsPanel = GetOrAddUI<PbrChannelsPanel>();
        pbrChannelsPanel.paintEngine = paintEngine;
        pbrChannelsPanel.submeshSelection = submeshSelection;
        pbrChannelsPanel.uvPreview = uvPreview;
        pbrChannelsPanel.photoMaterial = photoMaterial;
        pbrChannelsPanel.layerManager = layerManager;
        pbrChannelsPanel.statusBar = statusBar;
        pbrChannelsPanel.paramSidebar = photoParamSidebar;
        // The photo mesh builder is shared by the window, solidifier, face saver, auto PBR and
        // settings panel.
        photoMeshBuilder = GetOrAddUI<MechaPaint.PBR.PhotoMeshBuilder>();
        photoMeshBuilder.appManager = appManager;
        photoMeshBuilder.paintEngine = paintEngine;
        photoMeshBuilder.layerManager = layerManager;
        photoMeshBuilder.statusBar = statusBar;
        photoMeshBuilder.depthModel = photoDepthModel;
        photoMeshWindow = GetOrAddUI<PhotoMeshWindowController>();
        photoMeshWindow.meshBuilder = photoMeshBuilder;
        photoMeshWindow.statusBar = statusBar;
        if (newProjectWindow != null)
            newProjectWindow.photoMeshWindow = photoMeshWindow;
        photoMeshSolidifier = GetOrAddUI<MechaPaint.PBR.PhotoMeshSolidifier>();
        photoMeshSolidifier.meshBuilder = photoMeshBuilder;
        photoMeshSolidifier.appManager = appManager;
        photoMeshSolidifier.paintEngine = paintEngine;
        photoMeshSolidifier.layerManager = layerManager;
        photoMeshSolidifier.statusBar = statusBar;
        // The solidifier reaches the unwrap controller made earlier. That controller is only
        // initialized in the coroutine.
        photoMeshSolidifier.uvUnwrapController = uvUnwrapController;
        photoMeshFaceSaver = GetOrAddUI<MechaPaint.PBR.PhotoMeshFaceSaver>();
        photoMeshFaceSaver.meshBuilder = photoMeshBuilder;
        photoMeshFaceSaver.layeredExporter = layeredExporter;
        photoMeshFaceSaver.photoMeshWindow = photoMeshWindow;
        photoMeshFaceSaver.statusBar = statusBar;
        // The camera hold reaches the folder navigator and nothing else here.
        photoMeshCameraHold = GetOrAddUI<PhotoMeshCameraHold>();
        photoMeshCameraHold.orbitCamera = orbitCam;
        photoMeshFolderNavigator = GetOrAddUI<PhotoMeshFolderNavigator>();
        photoMeshFolderNavigator.photoMeshWindow = photoMeshWindow;
        photoMeshFolderNavigator.cameraHold = photoMeshCameraHold;
        photoMeshFolderNavigator.statusBar = statusBar;
        photoMeshAutoPbr = GetOrAddUI<PhotoMeshAutoPbr>();
        photoMeshAutoPbr.meshBuilder = photoMeshBuilder;
        photoMeshAutoPbr.photoMaterial = photoMaterial;
        photoMeshAutoPbr.photoMaterialWindow = photoMaterialWindow;
        photoMeshAutoPbr.photoMeshWindow = photoMeshWindow;
        photoMeshAutoPbr.statusBar = statusBar;
        // The settings panel is the only module holding all the photo mesh parts together.
        photoMeshSettingsPanel = GetOrAddUI<PhotoMeshSettingsPanel>();
        photoMeshSettingsPanel.meshBuilder = photoMeshBuilder;
        photoMeshSettingsPanel.folderNavigator = photoMeshFolderNavigator;
        photoMeshSettingsPanel.autoPbr = photoMeshAutoPbr;
        photoMeshSettingsPanel.solidifier = photoMeshSolidifier;
        photoMeshSettingsPanel.faceSaver = photoMeshFaceSaver;
        photoMeshSettingsPanel.photoMaterialWindow = photoMaterialWindow;
        photoMeshSettingsPanel.photoMeshWindow = photoMeshWindow;
        photoMeshSettingsPanel.statusBar = statusBar;

        // Export window
        exportTargetSettings = GetOrAddUI<ExportTargetSettings>();
        // The export window gathers the exporters and avatar controllers created above. It gets
        // copyImage later in Start.
        exportWindow = GetOrAddUI<ExportWindowController>();
        exportWindow.exportTargetSettings = exportTargetSettings;
        exportWindow.paintEngine = paintEngine;
        exportWindow.saveDialog = saveDialog;
        exportWindow.pbrExporter = pbrExporter;
        exportWindow.robloxExportDialog = robloxExportDialog;
        exportWindow.robloxAvatar = robloxAvatar;
        exportWindow.r15ExportDialog = r15ExportDialog;
        exportWindow.r15Avatar = r15Avatar;
        exportWindow.polytoriaExporter = polytoriaExporter;
        exportWindow.polytoriaAvatar = polytoriaAvatar;
        exportWindow.grassExporter = grassExporter;
        exportWindow.grassController = grassController;
        exportWindow.statusBar = statusBar;
        exportWindow.uvPreview = uvPreview;
        exportWindow.exportLink = textureExportLink;
        exportWindow.layeredExporter = layeredExporter;
        // Wind uses the same card builder and grass controller as the exporter.
        grassWind = GetOrAddUI<GrassWind>();
        grassWind.builder = grassCardBuilder;
        grassWind.grass = grassController;
        grassSettingsPanel = GetOrAddUI<GrassSettingsPanel>();
        grassSettingsPanel.grass = grassController;
        grassSettingsPanel.builder = grassCardBuilder;
        grassSettingsPanel.wind = grassWind;

        // Skybox
        var skyboxCubeBuilder = GetOrAddUI<SkyboxCubeBuilder>();
        // The interior view is wired from several places: camera, document, grid, projection,
        // radial grid and overlay toggles.
        var skyboxInteriorView = GetOrAddUI<SkyboxInteriorView>();
        skyboxInteriorView.orbitCamera = orbitCam;
        skyboxInteriorView.uiDocument = uiDoc;
        // May be null when no origin grid was found at startup.
        skyboxInteriorView.gridRenderer = originGridRenderer;
        skyboxInteriorView.projectionController = projectionController;
        var skyboxRadialGrid = GetOrAddUI<SkyboxRadialGrid>();
        skyboxInteriorView.radialGrid = skyboxRadialGrid;
        skyboxInteriorView.overlayToggles = viewportToggles;
        // The skybox controller gets its horizon painter, platform dialog and reference cube
        // further down.
        skyboxController = GetOrAddUI<SkyboxController>();
        skyboxController.appManager = appManager;
        skyboxController.paintEngine = paintEngine;
        skyboxController.layerManager = layerManager;
        skyboxController.statusBar = statusBar;
        skyboxController.builder = skyboxCubeBuilder;
        skyboxController.interiorView = skyboxInteriorView;
        if (newProjectWindow != null)
            newProjectWindow.skybox = skyboxController;
        skyHorizonPainter = GetOrAddUI<SkyHorizonPainter>();
        skyHorizonPainter.layerManager = layerManager;
        skyHorizonPainter.statusBar = statusBar;
        skyboxController.horizonPainter = skyHorizonPainter;
        skyboxViewportGuide = GetOrAddUI<SkyboxViewportGuide>();
        skyboxControlsPanel = GetOrAddUI<SkyboxControlsPanel>();
        skyboxControlsPanel.skybox = skyboxController;
        skyboxControlsPanel.horizonPainter = skyHorizonPainter;
        skyboxControlsPanel.viewportGuide = skyboxViewportGuide;
        skyboxControlsPanel.viewCamera = orbitCam != null ? orbitCam.GetComponent<Camera>() : null;
        // Copies the camera the controls panel just resolved, so both skybox modules use the orbit
        // camera's Camera.
        skyboxInteriorView.viewCamera = skyboxControlsPanel.viewCamera;
        skyboxPlatformDialog = GetOrAddUI<SkyboxPlatformDialog>();
        skyboxController.platformDialog = skyboxPlatformDialog;
        // The skybox exporter is also held by the controls panel and the menu bar.
        skyboxExporter = GetOrAddUI<SkyboxExporter>();
        skyboxExporter.paintEngine = paintEngine;
        skyboxExporter.layerManager = layerManager;
        skyboxExporter.layeredExporter = layeredExporter;
        skyboxExporter.textureExporter = textureExporter;
        skyboxExporter.skybox = skyboxController;
        skyboxExporter.statusBar = statusBar;
        // The layer importer and the reference cube are locals, reachable through the controls
        // panel and the skybox controller.
        var skyboxLayerImporter = GetOrAddUI<SkyboxLayerImporter>();
        skyboxLayerImporter.layerManager = layerManager;
        skyboxLayerImporter.skybox = skyboxController;
        skyboxLayerImporter.statusBar = statusBar;
        var skyboxReferenceCube = GetOrAddUI<SkyboxReferenceCube>();
        skyboxReferenceCube.skybox = skyboxController;
        skyboxReferenceCube.statusBar = statusBar;
        skyboxController.referenceCube = skyboxReferenceCube;
        skyboxControlsPanel.exporter = skyboxExporter;
        skyboxControlsPanel.layerImporter = skyboxLayerImporter;
        skyboxControlsPanel.referenceCube = skyboxReferenceCube;

        // Spherical painter
        var sphereCanvasBuilder = GetOrAddUI<MechaPaint.SpherePainter.SphereCanvasBuilder>();
        // Set right after AddComponent so the builder's own Start, which Unity runs later, sees
        // the flag.
        sphereCanvasBuilder.runValidateOnStart = true;
        // The fit dialog is held by the sphere painter and initialized in the coroutine.
        panoramaFitDialog = GetOrAddUI<MechaPaint.SpherePainter.PanoramaFitDialog>();
        // The sphere painter is also handed to the project manager and the feature extras seeder.
        sphericalPainter = GetOrAddUI<MechaPaint.SpherePainter.SphericalPainterController>();
        sphericalPainter.fitDialog = panoramaFitDialog;
        sphericalPainter.appManager = appManager;
        sphericalPainter.paintEngine = paintEngine;
        sphericalPainter.layerManager = layerManager;
        sphericalPainter.statusBar = statusBar;
        sphericalPainter.builder = sphereCanvasBuilder;
        sphericalPainter.orbitCamera = orbitCam;
        if (newProjectWindow != null)
            newProjectWindow.spherical = sphericalPainter;

        // This runs after the sphere painter setup, so the grass buttons are inserted after the
        // three avatar buttons.
        if (uvSaveButton != null && uvSaveButton.parent != null)
        {
            var grassMeshButton = new Button(() =>
            {
                if (grassExporter != null)
                    grassExporter.ExportCardMesh();
            });
            grassMeshButton.name = "uv-grass-mesh-btn";
            grassMeshButton.text = "Grass OBJ...";
            grassMeshButton.tooltip = "Export the grass card mesh as OBJ + MTL for the selected engine";
            grassMeshButton.AddToClassList("uv-nav-btn");
            // Both handlers read the grassExporter field when they are clicked.
            var grassTextureButton = new Button(() =>
            {
                if (grassExporter != null)
                    grassExporter.ExportTexture();
            });
            grassTextureButton.name = "uv-grass-texture-btn";
            grassTextureButton.text = "Grass PNG...";
            grassTextureButton.tooltip = "Export the painted grass card as a transparent cutout PNG";
            grassTextureButton.AddToClassList("uv-nav-btn");
            // Both grass buttons go in at the same index. The texture button, inserted second,
            // ends up before the mesh button.
            int grassIndex = uvSaveButton.parent.IndexOf(uvSaveButton);
            uvSaveButton.parent.Insert(grassIndex, grassMeshButton);
            uvSaveButton.parent.Insert(grassIndex, grassTextureButton);
        }

        // The per-target UV buttons are hidden; a single Export... button replaces them.
        if (uvSaveButton != null && uvSaveButton.parent != null)
        {
            // Every name below is looked up in this row only, not in the whole document.
            var uvButtonRow = uvSaveButton.parent;
            // Q takes the first match by name under the row. A second button with the same name
            // elsewhere in the row stays visible.
            foreach (var buttonName in new[] { "uv-polytoria-btn", "uv-roblox-btn", "uv-roblox-r15-btn", "uv-grass-mesh-btn", "uv-grass-texture-btn", "uv-save-btn" })
            {
                // Q searches the row's descendants, so the buttons inserted above are found by the
                // names they were given.
                var hiddenButton = uvButtonRow.Q<Button>(buttonName);
                if (hiddenButton != null)
                    hiddenButton.style.display = DisplayStyle.None;
            }
            // The handler reads the exportWindow field when clicked.
            var exportButton = new Button(() =>
            {
                if (exportWindow != null)
                    exportWindow.ExportVisibleTextureOnce();
            });
            exportButton.name = "uv-export-btn";
            exportButton.text = "Export...";
            exportButton.tooltip = "Export a copy of the texture shown here as a PNG. Asks where every time and does not change what the toolbar Export button writes.";
            exportButton.AddToClassList("uv-nav-btn");
            // The export button carries the uv-save-btn class, so styles aimed at the save button
            // now apply to it instead of the hidden original.
            exportButton.AddToClassList("uv-save-btn");
            exportButton.AddToClassList("save-opt-confirm");
            // Inserting at the hidden save button's index keeps Export... in the place the save
            // button had.
            int exportIndex = uvButtonRow.IndexOf(uvSaveButton);
            // uvSaveButton is still in the row, only hidden. Its index from the trace above, 6,
            // puts Export between the grass mesh button and the hidden save button.
            uvButtonRow.Insert(exportIndex, exportButton);
        }

        // Meshes panel + focus tools
        meshesPanel = GetOrAddUI<MeshesPanelController>();
        // The meshes panel takes visibility, preview, selection, unwrap, mode and opacity modules,
        // then is initialized in the coroutine.
        meshesPanel.paintEngine = paintEngine;
        meshesPanel.submeshVisibility = submeshVisibilityController;
        meshesPanel.uvPreview = uvPreview;
        meshesPanel.submeshSelection = submeshSelection;
        meshesPanel.appManager = appManager;
        meshesPanel.uvUnwrapController = uvUnwrapController;
        meshesPanel.modeController = modeController;
        // The priority controller initializes in Start with the engine. The unwrap baker also gets
        // it below.
        submeshPriority = GetOrAddUI<SubmeshPriorityController>();
        submeshPriority.Initialize(paintEngine);
        meshesPanel.submeshPriority = submeshPriority;
        meshesPanel.modelOpacity = modelOpacityController;
        if (uvUnwrapBaker != null)
            uvUnwrapBaker.submeshPriority = submeshPriority;
        // The focus mesh and pick bottom tools are initialized in the coroutine with the orbit
        // camera.
        focusMeshTool = GetOrAddUI<FocusMeshToolController>();
        focusMeshTool.appManager = appManager;
        focusMeshTool.paintEngine = paintEngine;
        focusMeshTool.orbitCamera = orbitCam;
        focusMeshTool.paintInputBlocker = inputBlocker;
        focusMeshTool.submeshVisibility = submeshVisibilityController;
        pickBottomTool = GetOrAddUI<PickBottomToolController>();
        pickBottomTool.appManager = appManager;
        pickBottomTool.paintEngine = paintEngine;
        pickBottomTool.orbitCamera = orbitCam;
        pickBottomTool.submeshVisibility = submeshVisibilityController;
        pickBottomTool.statusBar = statusBar;
        // The focus toolbar holds the face, focus mesh and pick bottom tools.
        focusToolbar = GetOrAddUI<FocusToolbarController>();
        focusToolbar.faceTool = faceTool;
        focusToolbar.focusMeshTool = focusMeshTool;
        focusToolbar.pickBottomTool = pickBottomTool;
        focusToolbar.paintInputBlocker = inputBlocker;
        // The tools panel gets the focus toolbar and the diagnostic tool late in Start. It is
        // initialized only in the coroutine.
        toolsPanel.focusToolbar = focusToolbar;
        toolsPanel.diagnosticTool = diagnosticTool;

        // Orientation gizmo
        var gizmo = GetOrAddBackend<OrientationGizmo>();
        // The gizmo stores its camera, mesh, material and layer now. Setup in the coroutine uses
        // them.
        gizmo.mainCamera = orbitCam.GetComponent<Camera>();
        gizmo.orbitCamera = orbitCam;
        gizmo.gizmoMesh = gizmoMesh;
        gizmo.gizmoMaterial = gizmoMaterial;
        // NameToLayer returns -1 when the layer is not defined. The gizmo still gets that value
        // and only a warning is logged.
        gizmo.gizmoLayer = LayerMask.NameToLayer("OrientationGizmo");
        // A missing layer leaves gizmoLayer at -1. Setup still runs with that value.
        if (gizmo.gizmoLayer < 0)
        {
            Debug.LogWarning("[TestSceneSetup] Layer 'OrientationGizmo' not found. Add it under Project Settings > Tags and Layers and remove it from the Main Camera culling mask, or the gizmo may show the scene.");
        }
        // The gizmo panel and the gizmo settings panel are initialized in the coroutine in that
        // order, because the settings panel takes the gizmo panel.
        var gizmoPanel = GetOrAddUI<OrientationGizmoPanel>();
        gizmoPanel.gizmo = gizmo;
        gizmoPanel.orbitCamera = orbitCam;
        helpLegend = GetOrAddUI<HelpLegendController>();
        bugReport = GetOrAddUI<BugReportController>();
        var gizmoSettingsPanel = GetOrAddUI<GizmoSettingsPanel>();
        // AddBackend, so a second run in non-spread mode would add a second manager.
        gradientManager = AddBackend<GradientManager>();
        // Gradients load from prefs before ColorPanel takes the manager, so the panel starts with
        // the saved gradients.
        gradientManager.LoadFromPrefs();
        colorPanel.gradientManager = gradientManager;
        // Initialized in the coroutine with the manager and the color panel.
        gradientPanel = GetOrAddUI<GradientPanel>();

        // --- Decal subsystem ---
        if (enableDecalSubsystem)
        {
            // Every component in this block is created with AddBackend or AddUI, so none of them
            // is reused from App or UIToolkit.
            var decalCompositor = AddBackend<DecalCompositor>();
            decalCompositor.alphaOverShader = decalAlphaOverShader;
            // The bridge is shared by the brush library, the decal manager and the pen input
            // panel.
            var decalBridge = AddBackend<DecalBridge>();
            decalBridge.paintEngine = paintEngine;
            // One DecalSettings component is the brush settings for nearly every tool and overlay.
            // It is null everywhere when this block does not run.
            decalSettings = AddBackend<DecalSettings>();
            // The decal brush doubles as the seam fix brush for the stamp, mirror, blur, smudge,
            // sharpen, dirt and reference tools.
            decalBrush = AddBackend<DecalBrushController>();
            decalBrush.viewCamera = orbitCam.GetComponent<Camera>();
            decalBrush.paintInputBlocker = inputBlocker;
            decalBrush.orbitCamera = orbitCam;
            decalBrush.gradientManager = gradientManager;
            // The capsule renderer, stroke renderer and path smoother are each used only by the
            // decal brush.
            var capsuleRenderer = AddBackend<CapsuleBrushRenderer>();
            decalBrush.capsuleRenderer = capsuleRenderer;
            var strokeRenderer = AddBackend<StrokeBufferRenderer>();
            decalBrush.strokeRenderer = strokeRenderer;
            var pathSmoother = AddBackend<StrokePathSmoother>();
            decalBrush.pathSmoother = pathSmoother;
            // The brush library and the brush point at each other. The brush's link is set before
            // the library initializes.
            var brushLibrary = AddBackend<BrushPresetLibrary>();
            brushLibrary.settings = decalSettings;
            brushLibrary.bridge = decalBridge;
            brushLibrary.brush = decalBrush;
            decalBrush.brushLibrary = brushLibrary;
            // The library initializes only after its settings, bridge and brush are assigned, and
            // after the brush links back to it.
            brushLibrary.Initialize();
            // The ABR importer reaches the stamp manager, the brush library and the decal
            // settings. The stamps panel and the new project window hold it.
            var abrImporter = AddBackend<AbrImporter>();
            abrImporter.stampManager = stampManager;
            abrImporter.brushPresetLibrary = brushLibrary;
            abrImporter.decalSettings = decalSettings;
            stampsPanel.abrImporter = abrImporter;
            if (newProjectWindow != null)
                newProjectWindow.abrImporter = abrImporter;
            // Lets the brush respond after each engine undo or redo. This handler is never
            // removed.
            paintEngine.AfterUndoRedo += decalBrush.OnUndoRedo;

            // The paint mask is handed to the brush, the layer manager, the stamp tool, the color
            // adjuster, the reference modules, the tools panel, the fill tools and the project
            // manager.
            paintMask = AddBackend<PaintMask>();
            // The mask needs the engine and LayerManager at Initialize time, so both have to exist
            // before the decal block.
            paintMask.Initialize(paintEngine, layerManager);
            decalBrush.paintMask = paintMask;
            decalBrush.wearTool = wearTool;
            // The layer manager and the paint mask are linked both ways: the mask got the manager
            // in Initialize.
            layerManager.paintMask = paintMask;
            stampTool.paintMask = paintMask;
            if (layerColorAdjuster != null)
                layerColorAdjuster.paintMask = paintMask;
            if (referenceProjectionPainter != null)
                referenceProjectionPainter.paintMask = paintMask;
            if (referenceDecalStamp != null)
                referenceDecalStamp.paintMask = paintMask;
            if (referenceImages != null)
            {
                referenceImages.paintMask = paintMask;
                paintMask.referenceImages = referenceImages;
            }
            // Like the paint mask, the transparency mask gets a history component that points back
            // at it.
            var maskHistory = AddBackend<MaskHistory>();
            maskHistory.paintMask = paintMask;
            // Mask and history point at each other, so the link is only finished once both exist.
            paintMask.history = maskHistory;
            // The transparency mask initializes immediately, with the same engine and layer
            // manager as the paint mask.
            transparencyMask = AddBackend<TransparencyMask>();
            transparencyMask.Initialize(paintEngine, layerManager);
            transparencyMask.opacityController = modelOpacityController;
            decalBrush.transparencyMask = transparencyMask;
            // This history is also handed to the tools panel and the keyboard shortcuts.
            transparencyHistory = AddBackend<TransparencyMaskHistory>();
            transparencyHistory.transparencyMask = transparencyMask;
            transparencyHistory.paintEngine = paintEngine;
            transparencyMask.history = transparencyHistory;
            // The applier is only reachable through its GameObject, because no field keeps it.
            AddBackend<TransparencyMaskApplier>().Initialize(paintEngine, transparencyMask);
            toolsPanel.paintMask = paintMask;
            toolsPanel.transparencyHistory = transparencyHistory;
            if (polygonFill != null)
                polygonFill.paintMask = paintMask;
            // The mask overlay is initialized through the mask panel and is hidden by the
            // screenshot capture.
            maskOverlay = AddBackend<PaintMaskOverlay>();
            maskOverlay.paintEngine = paintEngine;
            maskOverlay.paintMask = paintMask;
            maskOverlay.viewCamera = orbitCam.GetComponent<Camera>();
            // AddUI is used, not GetOrAddUI, so a second run of this code in non-spread mode would
            // add a duplicate panel.
            maskPanel = AddUI<MaskPanel>();
            // The panel gets the document now, in Start, unlike most panels.
            maskPanel.Initialize(uiDoc, paintMask, maskOverlay, paintEngine);
            toolsPanel.maskPanel = maskPanel;
            maskPanel.toolsPanel = toolsPanel;
            if (referenceImages != null)
                referenceImages.maskPanel = maskPanel;
            // The tape toolbar is initialized in the coroutine only when it exists, which requires
            // this block.
            tapeToolbar = AddUI<TapeToolbarController>();

            // These null checks keep the decal brush wiring tied to overlays that were created
            // outside this block.
            if (brushCursorOverlay != null)
            {
                brushCursorOverlay.decalBrush = decalBrush;
                brushCursorOverlay.brushSettings = decalSettings;
            }
            if (smoothFollowBrush != null && decalBrush != null)
                decalBrush.followBrush = smoothFollowBrush;
            if (shiftStrokeModifier != null && decalBrush != null)
                decalBrush.shiftStroke = shiftStrokeModifier;
            if (strokeDepthLock != null && decalBrush != null)
                decalBrush.depthLock = strokeDepthLock;
            if (smoothFollowOverlay != null)
                smoothFollowOverlay.decalBrush = decalBrush;
            if (eraseCursorOverlay != null)
            {
                eraseCursorOverlay.decalBrush = decalBrush;
                eraseCursorOverlay.brushSettings = decalSettings;
            }
            if (lineCursorOverlay != null)
                lineCursorOverlay.brushSettings = decalSettings;
            if (sprayCursorOverlay != null)
                sprayCursorOverlay.brushSettings = decalSettings;

            // Symmetry
            symmetry = AddBackend<SymmetrySettings>();
            // Symmetry takes the importer so it can follow model loads.
            symmetry.Initialize(modelImporter);
            // One symmetry component is shared by the brush, the depth lock, the stamp toggles,
            // the ghost outline, the symmetrizer, the reference painter, seed fill, the stamp tool
            // and the project manager.
            decalBrush.symmetry = symmetry;
            if (strokeDepthLock != null)
                strokeDepthLock.symmetry = symmetry;
            // The symmetry panel and the toolbar toggle are initialized in the coroutine, and only
            // when symmetry is not null.
            symmetryPanel = AddUI<SymmetrySettingsPanel>();
            // The plane overlay is initialized here. It is also handed to the stamp tool and the
            // screenshot capture.
            symmetryPlaneOverlay = AddBackend<SymmetryPlaneOverlay>();
            // Reads the snapshot from AppManager, which got it in the animation section above.
            symmetryPlaneOverlay.skinnedSnapshot = appManager.skinnedSnapshot;
            symmetryPlaneOverlay.Initialize(symmetry, paintEngine);
            // The toggles below each hold the stamp tool, and most also hold symmetry.
            symmetryToggle = AddUI<SymmetryToolbarToggle>();
            symmetryToggle.stampTool = stampTool;
            stampVAlign = AddUI<StampVAlignToggle>();
            stampVAlign.stampTool = stampTool;
            stampVAlign.symmetry = symmetry;
            stampMirrorAxis = AddUI<StampMirrorAxisToggle>();
            stampMirrorAxis.stampTool = stampTool;
            stampMirrorAxis.symmetry = symmetry;
            // The ghost outline button is initialized in the coroutine.
            ghostOutlineButton = AddUI<GhostOutlineButton>();
            ghostOutlineButton.decalBrush = decalBrush;
            ghostOutlineButton.symmetry = symmetry;
            // The mirror debug component reads the brush, symmetry, visibility, ghoster, engine
            // and camera. The brush and the reference painter hold it.
            var ghostMirrorDebug = AddBackend<GhostMirrorDebug>();
            ghostMirrorDebug.decalBrush = decalBrush;
            ghostMirrorDebug.symmetry = symmetry;
            ghostMirrorDebug.submeshVisibility = submeshVisibilityController;
            ghostMirrorDebug.meshGhoster = meshGhoster;
            ghostMirrorDebug.paintEngine = paintEngine;
            ghostMirrorDebug.viewCamera = orbitCam.GetComponent<Camera>();
            decalBrush.ghostMirrorDebug = ghostMirrorDebug;
            if (referenceProjectionPainter != null)
                referenceProjectionPainter.ghostMirrorDebug = ghostMirrorDebug;
            // The symmetrizer is shared by the layers panel and the mirror brush.
            var symmetrizer = AddBackend<SymmetrizeController>();
            symmetrizer.paintEngine = paintEngine;
            symmetrizer.layerManager = layerManager;
            symmetrizer.symmetry = symmetry;
            symmetrizer.rasterizer = meshBakeRasterizer;
            layersPanel.symmetrizer = symmetrizer;

            // Mirror / blur / smudge / sharpen / dirt brushes
            var mirrorBrush = GetOrAddUI<MirrorBrushController>();
            // The mirror brush gets the same core fields as the other brushes, plus the
            // symmetrizer.
            mirrorBrush.appManager = appManager;
            mirrorBrush.viewCamera = orbitCam.GetComponent<Camera>();
            mirrorBrush.paintEngine = paintEngine;
            mirrorBrush.layerManager = layerManager;
            mirrorBrush.orbitCamera = orbitCam;
            mirrorBrush.paintInputBlocker = inputBlocker;
            mirrorBrush.uiDocument = uiDoc;
            mirrorBrush.brushSettings = decalSettings;
            // The blur, smudge, sharpen, dirt and mirror brushes all reuse the main decal brush as
            // their seamFixBrush.
            mirrorBrush.seamFixBrush = decalBrush;
            mirrorBrush.symmetrize = symmetrizer;
            toolsPanel.mirrorBrush = mirrorBrush;
            if (mirrorCursorOverlay != null)
            {
                mirrorCursorOverlay.mirrorBrush = mirrorBrush;
                mirrorCursorOverlay.brushSettings = decalSettings;
            }
            // The blur, smudge and sharpen brushes take identical wiring. The settings panel in
            // the coroutine receives all three.
            blurBrush = GetOrAddUI<BlurBrushController>();
            blurBrush.appManager = appManager;
            blurBrush.viewCamera = orbitCam.GetComponent<Camera>();
            blurBrush.paintEngine = paintEngine;
            blurBrush.layerManager = layerManager;
            blurBrush.orbitCamera = orbitCam;
            blurBrush.paintInputBlocker = inputBlocker;
            blurBrush.uiDocument = uiDoc;
            blurBrush.brushSettings = decalSettings;
            blurBrush.seamFixBrush = decalBrush;
            blurBrush.shiftStroke = shiftStrokeModifier;
            blurBrush.depthLock = strokeDepthLock;
            toolsPanel.blurBrush = blurBrush;
            if (blurCursorOverlay != null)
            {
                blurCursorOverlay.blurBrush = blurBrush;
                blurCursorOverlay.brushSettings = decalSettings;
            }
            // The smudge brush follows the same wiring as blur.
            smudgeBrush = GetOrAddUI<SmudgeBrushController>();
            smudgeBrush.appManager = appManager;
            smudgeBrush.viewCamera = orbitCam.GetComponent<Camera>();
            smudgeBrush.paintEngine = paintEngine;
            smudgeBrush.layerManager = layerManager;
            smudgeBrush.orbitCamera = orbitCam;
            smudgeBrush.paintInputBlocker = inputBlocker;
            smudgeBrush.uiDocument = uiDoc;
            smudgeBrush.brushSettings = decalSettings;
            smudgeBrush.seamFixBrush = decalBrush;
            smudgeBrush.shiftStroke = shiftStrokeModifier;
            smudgeBrush.depthLock = strokeDepthLock;
            toolsPanel.smudgeBrush = smudgeBrush;
            if (smudgeCursorOverlay != null)
            {
                smudgeCursorOverlay.smudgeBrush = smudgeBrush;
                smudgeCursorOverlay.brushSettings = decalSettings;
            }
            // The sharpen brush follows the same wiring as blur.
            sharpenBrush = GetOrAddUI<SharpenBrushController>();
            sharpenBrush.appManager = appManager;
            sharpenBrush.viewCamera = orbitCam.GetComponent<Camera>();
            sharpenBrush.paintEngine = paintEngine;
            sharpenBrush.layerManager = layerManager;
            sharpenBrush.orbitCamera = orbitCam;
            sharpenBrush.paintInputBlocker = inputBlocker;
            sharpenBrush.uiDocument = uiDoc;
            sharpenBrush.brushSettings = decalSettings;
            sharpenBrush.seamFixBrush = decalBrush;
            sharpenBrush.shiftStroke = shiftStrokeModifier;
            sharpenBrush.depthLock = strokeDepthLock;
            toolsPanel.sharpenBrush = sharpenBrush;
            if (sharpenCursorOverlay != null)
            {
                sharpenCursorOverlay.sharpenBrush = sharpenBrush;
                sharpenCursorOverlay.brushSettings = decalSettings;
            }
            // The dirt tool also gets the dirt baker and the status bar, then loads its
            // preferences.
            dirtTool = GetOrAddUI<DirtToolController>();
            dirtTool.appManager = appManager;
            dirtTool.viewCamera = orbitCam.GetComponent<Camera>();
            dirtTool.paintEngine = paintEngine;
            dirtTool.layerManager = layerManager;
            dirtTool.orbitCamera = orbitCam;
            dirtTool.paintInputBlocker = inputBlocker;
            dirtTool.uiDocument = uiDoc;
            dirtTool.brushSettings = decalSettings;
            dirtTool.seamFixBrush = decalBrush;
            dirtTool.dirtBaker = dirtBaker;
            dirtTool.statusBar = statusBar;
            // Preferences load after every field is set.
            dirtTool.LoadPreferences();
            toolsPanel.dirtTool = dirtTool;
            if (dirtCursorOverlay != null)
            {
                dirtCursorOverlay.dirtTool = dirtTool;
                dirtCursorOverlay.brushSettings = decalSettings;
            }
            if (ghostTool != null)
                ghostTool.brushSettings = decalSettings;
            if (ghostCursor != null)
                ghostCursor.brushSettings = decalSettings;

            // The projector is handed only to the decal manager. It gets its brush angle cutoff
            // below.
            var patternProjector = AddBackend<PatternProjector>();
            patternProjector.patternShader = patternProjectShader;
            // The decal manager holds the bridge, compositor, brush, settings and projector. The
            // seam fix panel later initializes with it.
            decalManager = AddBackend<DecalManager>();
            decalManager.paintEngine = paintEngine;
            decalManager.layerManager = layerManager;
            decalManager.bridge = decalBridge;
            decalManager.compositor = decalCompositor;
            decalManager.brush = decalBrush;
            decalManager.settings = decalSettings;
            decalManager.projector = patternProjector;
            // Initialize runs last, after every collaborator above is assigned.
            decalManager.Initialize(uiDoc);
            // The pen panel gets the bridge and brush but is initialized in the coroutine.
            if (penInputPanel != null)
            {
                penInputPanel.bridge = decalBridge;
                penInputPanel.decalBrush = decalBrush;
            }
            toolsPanel.decalManager = decalManager;
            // The stamp manager and texture library only get brush settings when decals are on.
            // With decals off they stay unset.
            stampManager.decalSettings = decalSettings;
            // This runs only when decals are on.
            textureLibrary.decalSettings = decalSettings;

            // Fill tools
            bucketTool = GetOrAddUI<PaintBucketController>();
            // The bucket tool uses the shared mesh component resolver, the opacity controller and
            // the gradient manager.
            bucketTool.appManager = appManager;
            bucketTool.paintEngine = paintEngine;
            bucketTool.layerManager = layerManager;
            bucketTool.components = meshComponents;
            bucketTool.settings = decalSettings;
            bucketTool.opacity = modelOpacityController;
            bucketTool.orbitCamera = orbitCam;
            bucketTool.viewCamera = orbitCam.GetComponent<Camera>();
            bucketTool.paintInputBlocker = inputBlocker;
            bucketTool.gradientManager = gradientManager;
            toolsPanel.bucketTool = bucketTool;
            // Both crosshair assignments share the same null check and could only differ if the
            // overlay were destroyed between them.
            if (crosshairOverlay != null)
                crosshairOverlay.bucketTool = bucketTool;
            if (crosshairOverlay != null)
                crosshairOverlay.brushSettings = decalSettings;
            // Region fill takes the eyedropper, the reference images, the gradient manager and the
            // paint mask. The live region store and the region reference capture reach it later.
            regionFillTool = GetOrAddUI<RegionFillController>();
            regionFillTool.appManager = appManager;
            regionFillTool.paintEngine = paintEngine;
            regionFillTool.layerManager = layerManager;
            regionFillTool.settings = decalSettings;
            regionFillTool.opacity = modelOpacityController;
            regionFillTool.orbitCamera = orbitCam;
            regionFillTool.viewCamera = orbitCam.GetComponent<Camera>();
            regionFillTool.paintInputBlocker = inputBlocker;
            regionFillTool.eyedropper = eyedropper;
            regionFillTool.referenceController = referenceImages;
            regionFillTool.gradientManager = gradientManager;
            regionFillTool.paintMask = paintMask;
            // The live region store is shared by region fill, the live regions panel and the
            // project manager.
            liveRegionsStore = GetOrAddUI<LiveRegionsStore>();
            regionFillTool.liveRegionsStore = liveRegionsStore;
            toolsPanel.regionFillTool = regionFillTool;
            if (crosshairOverlay != null)
                crosshairOverlay.regionFill = regionFillTool;
            // Seed fill gets its angle cutoff, connected select, components, symmetry, polygon
            // fill and selection further down in this block.
            seedFillTool = GetOrAddUI<SeedFillController>();
            seedFillTool.appManager = appManager;
            seedFillTool.viewCamera = orbitCam.GetComponent<Camera>();
            seedFillTool.paintEngine = paintEngine;
            seedFillTool.layerManager = layerManager;
            seedFillTool.orbitCamera = orbitCam;
            seedFillTool.paintInputBlocker = inputBlocker;
            seedFillTool.uiDocument = uiDoc;
            seedFillTool.settings = decalSettings;
            seedFillTool.modelOpacity = modelOpacityController;
            seedFillTool.gradientManager = gradientManager;
            seedFillTool.paintMask = paintMask;
            toolsPanel.seedFillTool = seedFillTool;
            if (crosshairOverlay != null)
                crosshairOverlay.seedFill = seedFillTool;
            // Connected select initializes here in Start, after its fields are set.
            connectedSelectTool = GetOrAddUI<ConnectedSelectController>();
            connectedSelectTool.appManager = appManager;
            connectedSelectTool.viewCamera = orbitCam.GetComponent<Camera>();
            connectedSelectTool.paintEngine = paintEngine;
            connectedSelectTool.components = meshComponents;
            connectedSelectTool.paintMask = paintMask;
            connectedSelectTool.orbitCamera = orbitCam;
            connectedSelectTool.paintInputBlocker = inputBlocker;
            connectedSelectTool.uiDocument = uiDoc;
            connectedSelectTool.Initialize();
            toolsPanel.connectedSelectTool = connectedSelectTool;
            // The live regions panel is initialized in the coroutine.
            liveRegionsPanel = GetOrAddUI<LiveRegionsPanel>();
            liveRegionsPanel.store = liveRegionsStore;
            liveRegionsPanel.regionFill = regionFillTool;
            liveRegionsPanel.toolsPanel = toolsPanel;
            // The layers panel only gets brush settings when decals are on.
            layersPanel.brushSettings = decalSettings;

            // Settings panels + brush angle cutoff
            seamFixPanel = AddUI<SeamFixSettingsPanel>();
            // These panels are created with AddUI. Each is initialized in the coroutine only when
            // its collaborators exist.
            blurSmudgeSharpenSettingsPanel = AddUI<BlurSmudgeSharpenSettingsPanel>();
            grimeSettingsPanel = AddUI<GrimeSettingsPanel>();
            // The angle cutoff is shared by the brush, the projector, the reference modules,
            // region fill, seed fill, the stamp tool and the hover probe.
            brushAngleCutoff = AddBackend<BrushAngleCutoff>();
            brushAngleCutoff.settings = decalSettings;
            brushAnglePanel = AddUI<BrushAngleSettingsPanel>();
            depthPaintPanel = AddUI<DepthPaintSettingsPanel>();
            // The steep toggle holds the cutoff it switches.
            steepToggleButton = AddUI<SteepToggleButton>();
            steepToggleButton.cutoff = brushAngleCutoff;
            // This check and the ones below guard modules created outside the decal block.
            if (decalBrush != null)
                decalBrush.brushAngle = brushAngleCutoff;
            if (patternProjector != null)
                patternProjector.brushAngle = brushAngleCutoff;
            // The reference painter gets its brush-related fields here.
            if (referenceProjectionPainter != null)
            {
                referenceProjectionPainter.brushSettings = decalSettings;
                referenceProjectionPainter.seamFixBrush = decalBrush;
                referenceProjectionPainter.brushAngle = brushAngleCutoff;
                referenceProjectionPainter.symmetry = symmetry;
            }
            if (referenceDecalStamp != null)
            {
                referenceDecalStamp.brushSettings = decalSettings;
                referenceDecalStamp.seamFixBrush = decalBrush;
                referenceDecalStamp.brushAngle = brushAngleCutoff;
            }
            if (referenceOverlayCursorOverlay != null)
                referenceOverlayCursorOverlay.brushSettings = decalSettings;
            if (regionFillTool != null)
                regionFillTool.brushAngle = brushAngleCutoff;
            // Seed fill is only created in this block, so this check only guards a failed
            // GetOrAddUI.
            if (seedFillTool != null)
            {
                seedFillTool.brushAngle = brushAngleCutoff;
                seedFillTool.connectedSelect = connectedSelectTool;
                seedFillTool.components = meshComponents;
                seedFillTool.symmetry = symmetry;
                seedFillTool.polygonFill = polygonFill;
                seedFillTool.submeshSelection = submeshSelection;
            }
            // The stamp tool gets its brush-related fields and symmetry here.
            if (stampTool != null)
            {
                stampTool.brushSettings = decalSettings;
                stampTool.brushAngle = brushAngleCutoff;
                stampTool.seamFixBrush = decalBrush;
                stampTool.shiftStroke = shiftStrokeModifier;
                stampTool.depthLock = strokeDepthLock;
                stampTool.symmetry = symmetry;
                if (stampCursorOverlay != null)
                    stampCursorOverlay.brushSettings = decalSettings;
                // The stamp tool reaches the plane overlay made earlier in this block.
                stampTool.symmetryPlaneOverlay = symmetryPlaneOverlay;
            }
            // Only logged when the decal block ran.
            Debug.Log("[TestSceneSetup] Decal-based brush ready. Select Brush and drag the model.");
        }

        // ---- Projects ----
        projectManager = GetOrAddBackend<ProjectManager>();
        // The project manager gathers the state that a project saves. Many of its fields are null
        // when decals are off.
        projectManager.appManager = appManager;
        projectManager.modelImporter = modelImporter;
        projectManager.lwoContentAnnouncer = lwoContentAnnouncer;
        projectManager.paintEngine = paintEngine;
        projectManager.layerManager = layerManager;
        // With decals off, the transparency mask, paint mask and symmetry handed to the project
        // manager here are null.
        projectManager.transparencyMask = transparencyMask;
        // The layer manager and the project manager point at each other.
        layerManager.projectManager = projectManager;
        projectManager.paintMask = paintMask;
        projectManager.orbitCamera = orbitCam;
        // referenceImages is dereferenced without a check just below, so it has to exist by this
        // point.
        projectManager.referenceImages = referenceImages;
        projectManager.liveRegionsStore = liveRegionsStore;
        projectManager.symmetry = symmetry;
        projectManager.modelOpacity = modelOpacityController;
        projectManager.baseMaterial = submeshBaseMaterial;
        projectManager.projectionController = projectionController;
        projectManager.ghoster = meshGhoster;
        projectManager.ghostStore = ghostStore;
        projectManager.exportLink = textureExportLink;
        projectManager.exportDirty = exportDirtyTracker;
        projectManager.layeredExporter = layeredExporter;
        projectManager.exportTargetSettings = exportTargetSettings;
        // All three avatar controllers and the sphere painter are handed to the project manager.
        projectManager.robloxAvatar = robloxAvatar;
        projectManager.r15Avatar = r15Avatar;
        projectManager.polytoriaAvatar = polytoriaAvatar;
        projectManager.sphericalPainter = sphericalPainter;
        projectManager.textureLibrary = textureLibrary;
        // Adding a reference window, changing the texture library or changing the stamp library
        // marks project assets as dirty, so saving writes them out.
        referenceImages.OnWindowAdded += projectManager.MarkAssetsDirty;
        // Neither library subscription is removed later. Each event calls MarkAssetsDirty once.
        textureLibrary.OnLibraryChanged += projectManager.MarkAssetsDirty;
        stampManager.OnLibraryChanged += projectManager.MarkAssetsDirty;
        // AddBackend, so the save dirty set is always a new component.
        var saveDirty = AddBackend<SaveDirtySet>();
        saveDirty.paintEngine = paintEngine;
        saveDirty.transparencyMask = transparencyMask;
        saveDirty.undoJournal = paintEngine.undoJournal;
        saveDirty.paintMask = paintMask;
        // Initialize runs after all four sources are set. The paint mask and transparency mask are
        // null when decals are off.
        saveDirty.Initialize();
        // The save dirty set reaches the project manager only after its Initialize.
        projectManager.saveDirty = saveDirty;
        // AppManager gets the project manager after LateInit, as the earlier comment there lists.
        appManager.projectManager = projectManager;
        // The projects panel is initialized in the coroutine with the project manager and
        // AppManager.
        projectsPanel = GetOrAddUI<ProjectsPanelController>();
        projectsPanel.projectManager = projectManager;
        projectsPanel.appManager = appManager;
        // The save button, the save menu and the panel point at one another. All three are
        // initialized in the coroutine.
        projectSaveButton = GetOrAddUI<ProjectSaveButton>();
        projectSaveButton.projectManager = projectManager;
        projectSaveButton.projectsPanel = projectsPanel;
        projectSaveButton.paintEngine = paintEngine;
        projectSaveMenu = GetOrAddUI<ProjectSaveMenu>();
        projectSaveMenu.projectsPanel = projectsPanel;
        projectSaveMenu.projectManager = projectManager;
        projectSaveButton.saveMenu = projectSaveMenu;
        // The export menu holds the export window and the export link.
        exportMenu = GetOrAddUI<ExportMenu>();
        exportMenu.exportWindow = exportWindow;
        exportMenu.exportLink = textureExportLink;
        // The top toolbar icons hold the mesh, project, export and new project modules.
        topToolbarIcons = GetOrAddUI<TopToolbarIcons>();
        topToolbarIcons.meshPanel = meshPanel;
        topToolbarIcons.projectsPanel = projectsPanel;
        topToolbarIcons.appManager = appManager;
        topToolbarIcons.paintEngine = paintEngine;
        topToolbarIcons.exportWindow = exportWindow;
        topToolbarIcons.exportMenu = exportMenu;
        topToolbarIcons.newProjectWindow = newProjectWindow;
        // The export button tint reads the shared dirty tracker.
        exportButtonTint = GetOrAddUI<ExportButtonTint>();
        exportButtonTint.exportDirty = exportDirtyTracker;

        // ---- Registration ----
        registrationManager = GetOrAddBackend<RegistrationManager>();
        // The registration panel and the license panel share one registration manager.
        registrationPanel = GetOrAddUI<RegistrationPanelController>();
        registrationPanel.manager = registrationManager;
        licenseSettingsPanel = GetOrAddUI<LicenseSettingsPanel>();
        licenseSettingsPanel.manager = registrationManager;
        // The watermark reads the registration manager. It is attached to the texture exporter,
        // the R15 exporter, copy image and screenshot capture.
        var trialWatermark = GetOrAddBackend<TrialWatermark>();
        trialWatermark.registrationManager = registrationManager;
        // Watermarking is hooked into the texture exporter, the R15 exporter, copy-to-clipboard
        // and screenshots. Exporters that only go through layeredExporter get it only if that path
        // uses textureExporter.
        textureExporter.trialWatermark = trialWatermark;
        // r15Exporter was created unconditionally above, so this check only guards a failed
        // GetOrAddUI.
        if (r15Exporter != null)
            r15Exporter.trialWatermark = trialWatermark;

        // ---- Drag & drop, paste, copy ----
        GetOrAddBackend<CWDragDropReceiver>();
        // The drag-drop router sends drops to AppManager, the reference images, the UV preview and
        // the clipboard starter.
        var dragDropRouter = GetOrAddUI<DragDropRouter>();
        dragDropRouter.appManager = appManager;
        dragDropRouter.referenceImages = referenceImages;
        dragDropRouter.uvPreview = uvPreview;
        dragDropRouter.uiDocument = uiDoc;
        dragDropRouter.clipboardStarter = clipboardStarter;
        // The image cache is shared by paste image and the photo mesh window.
        var imageCache = GetOrAddBackend<ImageCacheManager>();
        var pasteImage = GetOrAddUI<PasteImageController>();
        pasteImage.referenceImages = referenceImages;
        pasteImage.imageCache = imageCache;
        pasteImage.uiDocument = uiDoc;
        pasteImage.clipboardStarter = clipboardStarter;
        if (photoMeshWindow != null)
            photoMeshWindow.imageCache = imageCache;
        // The paste button holds the paste controller.
        pasteButton = GetOrAddUI<PasteButtonController>();
        pasteButton.pasteController = pasteImage;
        pasteButton.uiDocument = uiDoc;
        // Copy image is shared by the layers panel, the UV preview, the export window, the menu
        // bar and the feature seeder.
        var copyImage = GetOrAddUI<CopyImageController>();
        copyImage.paintEngine = paintEngine;
        copyImage.layerManager = layerManager;
        copyImage.uvPreview = uvPreview;
        copyImage.statusBar = statusBar;
        copyImage.trialWatermark = trialWatermark;
        layersPanel.copyImage = copyImage;
        uvPreview.copyImage = copyImage;
        if (exportWindow != null)
            exportWindow.copyImage = copyImage;

        // ---- Screenshots ----
        screenshotCapture = GetOrAddBackend<ScreenshotCapture>();
        // The screenshot capture receives every overlay and highlight created above. Those
        // belonging to the decal block, such as the symmetry plane and mask overlays, are null
        // when decals are off.
        screenshotCapture.viewCamera = orbitCam.GetComponent<Camera>();
        screenshotCapture.appManager = appManager;
        screenshotCapture.statusBar = statusBar;
        screenshotCapture.textureExporter = textureExporter;
        screenshotCapture.trialWatermark = trialWatermark;
        screenshotCapture.symmetryPlaneOverlay = symmetryPlaneOverlay;
        screenshotCapture.wireframeOverlay = wireframeOverlay;
        screenshotCapture.uvSeamOverlay = uvSeamOverlay;
        screenshotCapture.paintingRig = paintingRig;
        screenshotCapture.ghostCursor = ghostCursor;
        screenshotCapture.paintMaskOverlay = maskOverlay;
        screenshotCapture.ghostMarkOverlay = ghostMarkOverlay;
        screenshotCapture.diagnosisMeshOverlay = diagnosisMeshOverlay;
        screenshotCapture.selectedSubmeshHighlight = selectedSubmeshHighlight;
        screenshotCapture.meshGroupHighlight = meshGroupHighlight;
        screenshotCapture.originGridRenderer = originGridRenderer;
        // In spread mode each GetOrAddBackend call makes a new object, so this rig is always new
        // there.
        screenshotCapture.depthRig = GetOrAddBackend<DepthCaptureRig>();
        screenshotCapture.modelImporter = modelImporter;
        // Like the depth rig, this is always a new component in spread mode.
        screenshotCapture.brandFooter = GetOrAddBackend<BrandFooterStamp>();

        // Region capture reuses the screenshot capture and reaches region fill only when decals
        // are on.
        regionReferenceCapture = GetOrAddBackend<RegionReferenceCapture>();
        regionReferenceCapture.screenshotCapture = screenshotCapture;
        regionReferenceCapture.referenceController = referenceImages;
        regionReferenceCapture.statusBar = statusBar;
        if (regionFillTool != null) regionFillTool.regionReferenceCapture = regionReferenceCapture;

        // The frame guide and the screenshot window are initialized in the coroutine with the
        // capture.
        screenshotFrameGuide = GetOrAddUI<ScreenshotFrameGuide>();
        screenshotWindow = GetOrAddUI<ScreenshotWindowController>();
        screenshotWindow.statusBar = statusBar;

        // The log buffer is handed to the console window here and in the coroutine.
        consoleLog = GetOrAddBackend<ConsoleLogBuffer>();
        consoleWindow = GetOrAddUI<ConsoleWindowController>();
        consoleWindow.logBuffer = consoleLog;

        // ---- Keyboard + menu bar ----
        var shortcuts = GetOrAddUI<KeyboardShortcuts>();
        // The shortcuts receive transparencyHistory and paintMask, which are null when decals are
        // off.
        shortcuts.paintEngine = paintEngine;
        shortcuts.transparencyHistory = transparencyHistory;
        shortcuts.appManager = appManager;
        shortcuts.referenceImages = referenceImages;
        shortcuts.uiDocument = uiDoc;
        shortcuts.ghostTool = ghostTool;
        shortcuts.paintMask = paintMask;
        shortcuts.meshOrientation = meshOrientationController;
        shortcuts.saveButton = projectSaveButton;
        shortcuts.projectsPanel = projectsPanel;
        shortcuts.newProjectWindow = newProjectWindow;
        shortcuts.exportWindow = exportWindow;
        shortcuts.statusBar = statusBar;
        // Keyboard navigation takes the camera and the document.
        var keyboardNav = GetOrAddUI<ViewportKeyboardNavigation>();
        keyboardNav.orbitCamera = orbitCam;
        keyboardNav.uiDocument = uiDoc;
        // The camera and keyboard navigation point at each other. The check only matters if
        // orbitCam were destroyed in between.
        if (orbitCam != null)
            orbitCam.keyboardNav = keyboardNav;
        // The menu bar holds shortcuts, copy and paste, panels, the exporters and the welcome
        // window.
        var menuBar = GetOrAddUI<CWMenuBarController>();
        menuBar.shortcuts = shortcuts;
        menuBar.copyImage = copyImage;
        menuBar.pasteImage = pasteImage;
        menuBar.layerManager = layerManager;
        menuBar.meshPanel = meshPanel;
        menuBar.newProjectWindow = newProjectWindow;
        menuBar.appManager = appManager;
        menuBar.projectsPanel = projectsPanel;
        menuBar.saveDialog = saveDialog;
        menuBar.robloxAvatar = robloxAvatar;
        menuBar.robloxExportDialog = robloxExportDialog;
        menuBar.r15Avatar = r15Avatar;
        menuBar.r15ExportDialog = r15ExportDialog;
        menuBar.skybox = skyboxController;
        menuBar.skyboxExporter = skyboxExporter;
        menuBar.toolsPanel = toolsPanel;
        menuBar.modeController = modeController;
        menuBar.referenceImages = referenceImages;
        menuBar.welcomeWindow = welcomeWindow;

        // ---- Feature finder ----
        featureRegistry = GetOrAddUI<FeatureRegistry>();
        // The revealer is shared by the search window and both seeders.
        featureReveal = GetOrAddUI<FeatureRevealHighlighter>();
        featureReveal.modeController = modeController;
        featureReveal.toolsPanel = toolsPanel;
        // Shortcuts reach the search window.
        featureSearch = GetOrAddUI<FeatureSearchWindow>();
        featureSearch.registry = featureRegistry;
        featureSearch.revealer = featureReveal;
        shortcuts.featureSearch = featureSearch;
        // The seeder gets its many targets now and runs Seed in the coroutine, after the UI is
        // initialized.
        featureSeeder = GetOrAddUI<FeatureRegistrySeeder>();
        featureSeeder.registry = featureRegistry;
        featureSeeder.revealer = featureReveal;
        featureSeeder.uiDocument = uiDoc;
        featureSeeder.toolsPanel = toolsPanel;
        featureSeeder.modeController = modeController;
        featureSeeder.appManager = appManager;
        featureSeeder.shortcuts = shortcuts;
        featureSeeder.copyImage = copyImage;
        featureSeeder.pasteImage = pasteImage;
        featureSeeder.layerManager = layerManager;
        featureSeeder.meshPanel = meshPanel;
        featureSeeder.projectsPanel = projectsPanel;
        featureSeeder.saveDialog = saveDialog;
        featureSeeder.exportWindow = exportWindow;
        featureSeeder.robloxAvatar = robloxAvatar;
        featureSeeder.r15Avatar = r15Avatar;
        featureSeeder.robloxExportDialog = robloxExportDialog;
        featureSeeder.r15ExportDialog = r15ExportDialog;
        featureSeeder.skybox = skyboxController;
        featureSeeder.skyboxExporter = skyboxExporter;
        featureSeeder.referenceImages = referenceImages;
        featureSeeder.welcomeWindow = welcomeWindow;
        featureSeeder.meshToolsWindow = meshToolsWindow;
        featureSeeder.modelReloadController = modelReloadController;
        featureSeeder.photoMaterialWindow = photoMaterialWindow;
        featureSeeder.consoleWindow = consoleWindow;
        featureSeeder.diagnosisKeyWindow = diagnosisKeyWindow;
        featureSeeder.animationLoader = animationFileLoader;
        // The extras seeder also seeds in the coroutine, after the main seeder.
        featureExtrasSeeder = GetOrAddUI<FeatureRegistryExtrasSeeder>();
        featureExtrasSeeder.registry = featureRegistry;
        featureExtrasSeeder.revealer = featureReveal;
        featureExtrasSeeder.uiDocument = uiDoc;
        featureExtrasSeeder.layerManager = layerManager;
        featureExtrasSeeder.meshToolsWindow = meshToolsWindow;
        featureExtrasSeeder.hueSatAdjustWindow = hueSatAdjustWindow;
        featureExtrasSeeder.pressureCalibWindow = pressureCalibWindow;
        featureExtrasSeeder.grassController = grassController;
        featureExtrasSeeder.exportWindow = exportWindow;
        featureExtrasSeeder.sphericalPainter = sphericalPainter;
        featureExtrasSeeder.patternMaker = patternMaker;

        // ---- Text decals ----
        var fontLibrary = AddBackend<RuntimeFontLibrary>();
        // The font library, generator and text decal manager are created with AddBackend.
        var textStampGenerator = AddBackend<TextStampGenerator>();
        // The text decal manager uses the stamp manager and the engine, and reaches the project
        // manager below.
        var textDecalManager = AddBackend<TextDecalManager>();
        textDecalManager.generator = textStampGenerator;
        textDecalManager.fontLibrary = fontLibrary;
        textDecalManager.stampManager = stampManager;
        textDecalManager.paintEngine = paintEngine;
        // The text window and the text tool point at each other. Both are initialized in the
        // coroutine.
        textDecalWindow = GetOrAddUI<TextDecalWindowController>();
        textDecalWindow.manager = textDecalManager;
        textDecalWindow.fontLibrary = fontLibrary;
        textDecalTool = GetOrAddUI<TextDecalToolController>();
        textDecalTool.manager = textDecalManager;
        textDecalTool.window = textDecalWindow;
        textDecalTool.stampManager = stampManager;
        textDecalTool.paintEngine = paintEngine;
        textDecalWindow.tool = textDecalTool;
        toolsPanel.textDecalTool = textDecalTool;
        // Created unconditionally above, so this check only guards a failed GetOrAddBackend.
        if (projectManager != null)
            projectManager.textDecals = textDecalManager;

        // Locals are passed as arguments because they only live in Start. Fields are read straight
        // from the coroutine instead.
        StartCoroutine(InitUIToolkitNextFrame(sidebar, toolbar, toolsPanel, brushSettingsPanel,
            resolutionPanel, colorPanel, vertexColorPanel, stampsPanel,
            layersPanel, uvPreview, statusBar, inputBlocker, paintingRig,
            lightingPanel, modeController, sliderStyler, lineTool, lineSettingsPanel,
            gizmo, gizmoPanel, gizmoSettingsPanel,
            uiDoc, paintEngine, stampManager, layerManager, modelImporter));

        // These debug components are added in every run, not only in development builds.
        AddBackend<ClickRayDebug>();
        AddBackend<XDPaintInputDebug>();

        // Order of precedence: auto-load off, then fastObjPath, then lwoTestPath, then the default
        // model. Only the first that applies runs.
        if (!autoLoadModelOnPlay)
        {
            Debug.Log("[TestSceneSetup] Startup model auto-load is OFF (autoLoadModelOnPlay = false). Import a model manually.");
        }
        else if (!string.IsNullOrWhiteSpace(fastObjPath))
        {
            // The delay is printed with two decimals, so 3 appears as 3.00.
            Debug.Log("[TestSceneSetup] Fast OBJ path set. Loading after " + fastObjLoadDelaySeconds.ToString("F2") + " seconds: " + fastObjPath);
            // The coroutine re-reads fastObjPath after the wait, so the path in effect is the
            // field value at load time.
            StartCoroutine(LoadFastObjAfterDelay(modelImporter));
        }
        else if (!string.IsNullOrWhiteSpace(lwoTestPath))
        {
            // The LWO load reuses the fast OBJ delay, as there is no separate LWO delay field.
            Debug.Log("[TestSceneSetup] LWO test path set. Loading after " + fastObjLoadDelaySeconds.ToString("F2") + " seconds: " + lwoTestPath);
            // Like the OBJ branch, the path is re-read after the wait.
            StartCoroutine(LoadLwoAfterDelay(modelImporter));
        }
        else if (loadDefaultModel)
        {
            // defaultModelPath is relative to the Assets folder. For example
            // "_Models/PaintBox.obj" becomes Assets/_Models/PaintBox.obj. The load starts right
            // away, before the UI coroutine's frame.
            var defaultPath = System.IO.Path.Combine(Application.dataPath, defaultModelPath);
            // Path.Combine on "_Models/PaintBox.obj" keeps the forward slash as written inside the
            // joined path.
            Debug.Log("[TestSceneSetup] Loading default model: " + defaultPath);
            // This loads through the importer directly, while the OBJ and LWO branches go through
            // AppManager.LoadModelFromPath.
            modelImporter.LoadModel(defaultPath);
        }

        // Logged in every branch, including when a load has only been scheduled by a coroutine.
        Debug.Log("[TestSceneSetup] Scene ready. Left=paint/rotate, Right=pan, Scroll=brush size, Alt/Cmd+Left=rotate, Alt/Cmd+Right=zoom, Alt/Cmd+Scroll=zoom, Middle=eyedropper, Alt/Cmd+Middle=recenter.");
    }

    /// <summary>
    /// Creates one named object per module for spread mode. A null parent leaves it at the scene
    /// root.
    /// </summary>
    GameObject NewModuleObject(string componentName, Transform parent)
    {
        // The object is named after the component type, so the Hierarchy shows one object per
        // module name.
        var moduleObj = new GameObject(componentName);
        if (parent != null)
            moduleObj.transform.SetParent(parent, false);
        return moduleObj;
    }

    /// <summary>
    /// Always adds a new component. In non-spread mode, calling this twice for the same type puts
    /// two copies on App.
    /// </summary>
    T AddBackend<T>() where T : Component
    {
        // AddComponent runs the new component's Awake and OnEnable immediately, so fields assigned
        // after this call are not yet set during those callbacks.
        if (spreadComponentsToOwnObjects)
            return NewModuleObject(typeof(T).Name, backendRoot).AddComponent<T>();
        // In non-spread mode appObj must already exist, which the block near the top of Start
        // guarantees.
        return appObj.AddComponent<T>();
    }

    /// <summary>
    /// In spread mode this never reuses anything, because each call makes a fresh object. Only
    /// non-spread mode returns an existing component.
    /// </summary>
    T GetOrAddBackend<T>() where T : Component
    {
        if (spreadComponentsToOwnObjects)
            return NewModuleObject(typeof(T).Name, backendRoot).AddComponent<T>();
        // GetComponent returns the first component of this type on App. Any extra copies added by
        // AddBackend are never returned here.
        var existing = appObj.GetComponent<T>();
        if (existing == null)
            return appObj.AddComponent<T>();
        return existing;
    }

    /// <summary>
    /// Needs uiObj in non-spread mode, so it must not be called before the UIDocument is resolved
    /// in Start.
    /// </summary>
    T AddUI<T>() where T : Component
    {
        // Spread mode only needs uiRoot, which exists from the top of Start. The call order
        // constraint applies only to non-spread mode.
        if (spreadComponentsToOwnObjects)
            return NewModuleObject(typeof(T).Name, uiRoot).AddComponent<T>();
        // Each call adds a fresh component, even when one of the same type is already on uiObj.
        return uiObj.AddComponent<T>();
    }

    /// <summary>
    /// In non-spread mode this reuses a component already on the UI object, including one placed in
    /// the scene. Its inspector values are kept and then overwritten by the wiring in Start.
    /// </summary>
    T GetOrAddUI<T>() where T : Component
    {
        if (spreadComponentsToOwnObjects)
            return NewModuleObject(typeof(T).Name, uiRoot).AddComponent<T>();
        // Returns the first matching component on uiObj when one exists.
        var existing = uiObj.GetComponent<T>();
        if (existing == null)
            return uiObj.AddComponent<T>();
        return existing;
    }

    /// <summary>
    /// Identifies the origin grid by its shader name, not by a tag or reference. Renaming the
    /// shader makes this return null.
    /// </summary>
    Renderer FindGridRenderer()
    {
        // FindObjectsOfType without arguments skips inactive objects, so a grid that is disabled
        // at startup is not found.
        foreach (var renderer in FindObjectsOfType<Renderer>())
        {
            // sharedMaterial is the first material slot only. A grid whose OriginGrid shader sits
            // on a later slot is not matched.
            var material = renderer.sharedMaterial;
            // The first renderer found with that shader wins.
            if (material != null && material.shader != null && material.shader.name == "Custom/OriginGrid")
                return renderer;
        }
        // Null means no grid; later code passes this null on to its users.
        return null;
    }

    /// <summary>
    /// Finds a UIDocument in the scene (inactive ones included) that already shows the given UXML
    /// or is named "PaintToolUI".
    /// </summary>
    /// <param name="uxml">The PaintTool UXML asset.</param>
    /// <returns>The existing UIDocument, or null.</returns>
    UIDocument FindExistingUIDocument(VisualTreeAsset uxml)
    {
        // The true argument includes inactive objects. The first match wins, whether it matched by
        // UXML or by the PaintToolUI name.
        foreach (var doc in FindObjectsOfType<UIDocument>(true))
            if (doc.visualTreeAsset == uxml || doc.gameObject.name == "PaintToolUI")
                return doc;
        // Unity does not promise an order for FindObjectsOfType. If two documents qualify, which
        // one is reused is not fixed.
        return null;
    }

    /// <summary>
    /// Runs from Start through StartCoroutine. The importer is passed in because it is a local in
    /// Start.
    /// </summary>
    System.Collections.IEnumerator LoadFastObjAfterDelay(ModelImporter modelImporter)
    {
        // Negative delays are treated as 0. With no wait, the coroutine reaches the load before
        // StartCoroutine returns, so the model loads inside Start.
        float delay = Mathf.Max(0f, fastObjLoadDelaySeconds);
        // WaitForSeconds counts scaled time, so with Time.timeScale at 0 the wait does not finish.
        if (delay > 0f)
            yield return new WaitForSeconds(delay);

        // Guards against the importer being destroyed while the coroutine waited.
        if (modelImporter == null)
            yield break;

        // Strips surrounding spaces and quotes, so a pasted path like "C:\m.obj" in quotes still
        // works. A path made only of those characters stops here.
        var configuredPath = fastObjPath.Trim().Trim('"');
        // The trims run in order. A value of quote, space, C:\m.obj, space, quote keeps its inner
        // spaces, because Trim('"') only strips quote characters.
        if (string.IsNullOrEmpty(configuredPath))
            yield break;

        Debug.Log("[TestSceneSetup] Starting fast OBJ import: " + configuredPath);
        // The fast OBJ test turns off height normalization and grounding, so the model keeps its
        // file placement. These are AppManager-wide flags and stay off for later imports too.
        appManager.autoNormalizeHeight = false;
        // Set right before the load call, so this import already uses the new values.
        appManager.groundModelOnImport = false;
        // Loads through AppManager, not the importer, so AppManager's import handling applies.
        appManager.LoadModelFromPath(configuredPath);
    }

    /// <summary>
    /// Same flow as the OBJ coroutine, but it reads lwoTestPath and changes no AppManager flags.
    /// </summary>
    System.Collections.IEnumerator LoadLwoAfterDelay(ModelImporter modelImporter)
    {
        // Uses the same clamped delay as the OBJ loader.
        float delay = Mathf.Max(0f, fastObjLoadDelaySeconds);
        if (delay > 0f)
            yield return new WaitForSeconds(delay);

        // The importer is only checked for destruction. The load goes through AppManager.
        if (modelImporter == null)
            yield break;

        // The same trimming as the OBJ path applies.
        var configuredPath = lwoTestPath.Trim().Trim('"');
        if (string.IsNullOrEmpty(configuredPath))
            yield break;

        Debug.Log("[TestSceneSetup] Starting native LWO3 import: " + configuredPath);
        // Unlike the OBJ path, this keeps AppManager's normalization and grounding settings.
        appManager.LoadModelFromPath(configuredPath);
    }

    /// <summary>
    /// Start's locals arrive as parameters, while fields are read directly. Calls later in this
    /// method generally come after the fields they need are set.
    /// </summary>
    System.Collections.IEnumerator InitUIToolkitNextFrame(
        SidebarController sidebar, ToolbarController toolbar,
        ToolsPanel toolsPanel, BrushSettingsPanel brushSettingsPanel,
        ResolutionPanel resolutionPanel, ColorPanel colorPanel, VertexColorPanel vertexColorPanel, StampsPanel stampsPanel,
        LayersPanel layersPanel, UVPreviewController uvPreview,
        StatusBarController statusBar, PaintInputBlocker inputBlocker,
        PaintingRigController paintingRig,
        LightingPanel lightingPanel, ModeController modeController, SliderStyler sliderStyler, LineToolController lineTool, LineSettingsPanel lineSettingsPanel,
        OrientationGizmo gizmo, OrientationGizmoPanel gizmoPanel, GizmoSettingsPanel gizmoSettingsPanel,
        UIDocument uiDoc, PaintEngine paintEngine, StampManager stampManager,
        LayerManager layerManager, ModelImporter modelImporter)
    {
        // Nothing below runs until the next frame, so every module added in Start has run its own
        // Start by the time these Initialize calls happen.
        yield return null; // Wait one frame for document styleSheets to be available

        // Load PaintTool.uss (explicit ref or Resources fallback).
        var uss = uiToolkitStyleSheet;
        if (uss == null)
            uss = Resources.Load<StyleSheet>("PaintTool");
        // A null sheet here only logs a warning, and initialization continues without styles.
        if (uss != null)
        {
            // Guards against adding the sheet twice when a reused document already has it.
            if (!uiDoc.rootVisualElement.styleSheets.Contains(uss))
                uiDoc.rootVisualElement.styleSheets.Add(uss);
        }
        else
        {
            Debug.LogWarning("[TestSceneSetup] PaintTool.uss was not assigned and Resources/PaintTool.uss was not found.");
        }

        // Sidebar and toolbar initialize first, ahead of every panel.
        sidebar.Initialize(uiDoc);
        // The toolbar's save dialog and UV preview fields were already set in Start.
        toolbar.Initialize(uiDoc, appManager);
        if (meshPanel != null) meshPanel.Initialize(uiDoc, appManager);
        if (newProjectWindow != null) newProjectWindow.Initialize(uiDoc, appManager);
        if (meshFileSection != null) meshFileSection.Initialize(uiDoc);
        if (normalSmoothPanel != null) normalSmoothPanel.Initialize(uiDoc);
        if (meshOrientationPanel != null) meshOrientationPanel.Initialize(uiDoc);
        {
            // In non-spread mode this reuses an existing transport panel. The braces only scope
            // the local.
            var animationTransportPanel = GetOrAddUI<AnimationTransportPanel>();
            // Created only now, in the coroutine. It takes the animation parts stored on
            // AppManager in Start.
            animationTransportPanel.Initialize(uiDoc, appManager.modelAnimation, appManager.poseLocker, animationFileLoader);
        }
        if (saveDialog != null) saveDialog.Initialize(uiDoc);
        if (robloxExportDialog != null) robloxExportDialog.Initialize(uiDoc);
        if (r15ExportDialog != null) r15ExportDialog.Initialize(uiDoc);
        if (exportWindow != null) exportWindow.Initialize(uiDoc);
        // Created in the coroutine and stored in a field. Its Initialize receives the export
        // settings and the export window.
        exportSettingsPanel = GetOrAddUI<ExportSettingsPanel>();
        exportSettingsPanel.Initialize(uiDoc, exportTargetSettings, exportWindow);
        // Passes the baker stored on the dialog in Start back into its own Initialize.
        if (bakeQualityDialog != null) bakeQualityDialog.Initialize(uiDoc, bakeQualityDialog.lightingBaker, statusBar);
        // The progress dialog is initialized before any bake panel that uses it is initialized
        // below.
        if (bakeProgressDialog != null) bakeProgressDialog.Initialize(uiDoc);
        if (colliderBakeDialog != null) colliderBakeDialog.Initialize(uiDoc, statusBar);
        if (bevelBakerController != null)
        {
            // Each baker gets its status bar just before its controller initializes with it.
            if (bevelNormalBaker != null) bevelNormalBaker.statusBar = statusBar;
            bevelBakerController.Initialize(uiDoc, appManager, bevelNormalBaker);
        }
        if (uvTransferController != null)
        {
            if (uvTransferBaker != null) uvTransferBaker.statusBar = statusBar;
            uvTransferController.statusBar = statusBar;
            // The transfer controller takes the transfer baker and the importer.
            uvTransferController.Initialize(uiDoc, appManager, uvTransferBaker, modelImporter);
        }
        if (modelReloadController != null)
        {
            if (modelReloadBaker != null) modelReloadBaker.statusBar = statusBar;
            // The reload controller gets its watcher, snapshot and baker only here. Those backends
            // sit idle until this frame.
            modelReloadController.Initialize(uiDoc, appManager, modelImporter, paintEngine, layerManager, statusBar, modelFileWatcher, modelSurfaceSnapshot, modelReloadBaker);
        }
        if (uvUnwrapController != null)
        {
            uvUnwrapController.statusBar = statusBar;
            uvUnwrapController.consoleWindow = consoleWindow;
            // The unwrap controller needs the transfer baker too, so uvTransferBaker must be set
            // before this call.
            uvUnwrapController.Initialize(uiDoc, appManager, uvUnwrapBaker, uvTransferBaker, layeredExporter, modelImporter);
        }
        if (uvCombineController != null)
        {
            uvCombineController.statusBar = statusBar;
            // The combine controller takes its baker and the importer.
            uvCombineController.Initialize(uiDoc, appManager, uvCombineBaker, modelImporter);
        }
        if (meshGroupExportWindow != null)
        {
            // Set before the window initializes with the exporter.
            if (meshGroupExporter != null) meshGroupExporter.statusBar = statusBar;
            if (meshGroupPicker != null)
                meshGroupPicker.Initialize(uiDoc);
            meshGroupExportWindow.statusBar = statusBar;
            // The picker is initialized first because the export window takes it as a dependency.
            meshGroupExportWindow.Initialize(
                uiDoc, appManager, paintEngine, meshGroupAssignment, meshGroupExporter,
                meshGroupPicker, meshGroupHighlight,
                inputBlocker, submeshVisibilityController);
        }
        // The tools window takes all five mesh controllers and the reload controller, all
        // initialized above.
        if (meshToolsWindow != null)
            meshToolsWindow.Initialize(uiDoc, appManager, bevelBakerController,
                uvTransferController, uvUnwrapController, uvCombineController, meshGroupExportWindow, modelReloadController);
        if (meshDiagnostics != null)
        {
            // Bind the shared services BEFORE the window Initialize so its initial refresh sees them.
            meshDiagnostics.submeshVisibility = submeshVisibilityController;
            meshDiagnostics.modelImporter = modelImporter;
        }
        if (meshDiagnosisWindow != null)
            meshDiagnosisWindow.Initialize(uiDoc, appManager, meshDiagnostics);
        // The diagnosis link is set after both windows are initialized, so the tools window's own
        // Initialize runs without it.
        if (meshToolsWindow != null)
            meshToolsWindow.diagnosisWindow = meshDiagnosisWindow;
        // The capture initializes before the frame guide and the window that take it.
        if (screenshotCapture != null) screenshotCapture.Initialize(uiDoc);
        if (screenshotFrameGuide != null) screenshotFrameGuide.Initialize(uiDoc, screenshotCapture);
        if (screenshotWindow != null) screenshotWindow.Initialize(uiDoc, screenshotCapture, screenshotFrameGuide);
        // The console window gets the same buffer it was handed in Start.
        if (consoleWindow != null) consoleWindow.Initialize(uiDoc, consoleLog);
        // tapeToolbar, paintMask and maskPanel are only set when decals are on. Otherwise the
        // check skips this.
        if (tapeToolbar != null) tapeToolbar.Initialize(uiDoc, paintMask, maskPanel);
        // The tools panel initializes after every tool was assigned to it in Start.
        toolsPanel.Initialize(uiDoc, paintEngine);
        // These two fields are set right before Initialize. decalBrush is null when decals are
        // off.
        brushSettingsPanel.layerManager = layerManager;
        brushSettingsPanel.decalBrush = decalBrush;
        // decalSettings and decalBrush are null when the decal subsystem is off, and are passed on
        // as such.
        brushSettingsPanel.Initialize(uiDoc, paintEngine, decalSettings);
        // Both panels only need the document and the engine.
        resolutionPanel.Initialize(uiDoc, paintEngine);
        colorPanel.Initialize(uiDoc, paintEngine);
        if (gradientPanel != null)
            gradientPanel.Initialize(uiDoc, gradientManager, colorPanel, paintEngine);

        // Created in the coroutine. Its settings field is null when decals are off.
        var paintOpacityController = GetOrAddUI<PaintOpacityController>();
        paintOpacityController.settings = decalSettings;
        paintOpacityController.opacityController = modelOpacityController;
        paintOpacityController.uvPreview = uvPreview;
        paintOpacityController.submeshSelection = submeshSelection;
        paintOpacityController.modelImporter = modelImporter;
        paintOpacityController.Initialize(uiDoc);
        // The preview gets the opacity controller only after it has been initialized.
        uvPreview.paintOpacity = paintOpacityController;

        // The swatch controller takes the tools panel before its Initialize.
        var colorSwatchController = GetOrAddUI<ColorSwatchController>();
        colorSwatchController.toolsPanel = toolsPanel;
        colorSwatchController.Initialize(uiDoc, paintEngine, stampManager);
        // Favourites take the gradient manager and panel before their Initialize.
        var colorFavoritesController = GetOrAddUI<ColorFavoritesController>();
        colorFavoritesController.gradientManager = gradientManager;
        colorFavoritesController.gradientPanel = gradientPanel;
        colorFavoritesController.Initialize(uiDoc, paintEngine, stampManager, stampsPanel);
        // Colour favourites exist only from this frame on, so the project manager cannot use them
        // during Start.
        if (projectManager != null)
            projectManager.colorFavorites = colorFavoritesController;

        // The stamps panel initializes first, and the window only after both links are set.
        stampsPanel.Initialize(uiDoc, stampManager);
        if (stampsWindow != null)
        {
            // Panel and window point at each other, so both links are set before the window
            // initializes.
            stampsPanel.stampsWindow = stampsWindow;
            stampsWindow.stampsPanel = stampsPanel;
            stampsWindow.Initialize(uiDoc);
        }
        if (texturesPanel != null)
        {
            // The textures panel initializes even when no window exists. The links are only set
            // when the window does.
            texturesPanel.Initialize(uiDoc, textureLibrary);
            if (texturesWindow != null)
            {
                texturesPanel.texturesWindow = texturesWindow;
                texturesWindow.texturesPanel = texturesPanel;
                texturesWindow.Initialize(uiDoc);
            }
        }

        // The brush option bar gathers the stamp, texture, swatch and brush modules. It is created
        // and initialized here.
        var brushOptionBar = GetOrAddUI<BrushOptionBar>();
        brushOptionBar.stampManager = stampManager;
        brushOptionBar.textureLibrary = textureLibrary;
        brushOptionBar.stampsWindow = stampsWindow;
        brushOptionBar.texturesWindow = texturesWindow;
        brushOptionBar.colorSwatch = colorSwatchController;
        brushOptionBar.decalBrush = decalBrush;
        brushOptionBar.followBrush = smoothFollowBrush;
        brushOptionBar.Initialize(uiDoc, toolsPanel, paintEngine, decalSettings);

        // The light option bar takes the lighting panel, which is itself initialized later.
        var lightOptionBar = GetOrAddUI<LightOptionBar>();
        lightOptionBar.Initialize(uiDoc, toolsPanel, paintEngine, lightingPanel);

        // Added without further wiring.
        GetOrAddUI<ToolSettingsEdgeTint>();

        // The text window and the text tool initialize in that order.
        if (textDecalWindow != null) textDecalWindow.Initialize(uiDoc);
        if (textDecalTool != null) textDecalTool.Initialize(uiDoc);

        // Runs after the other panels here are wired and before layersPanel.Initialize further
        // down, which works with this manager.
        layerManager.Initialize(paintEngine);

        if (hueSatAdjustWindow != null)
        {
            hueSatAdjustWindow.statusBar = statusBar;
            hueSatAdjustWindow.Initialize(uiDoc, layerColorAdjuster, paintEngine, layerManager, inputBlocker);
            layersPanel.adjustWindow = hueSatAdjustWindow;
        }
        // Runs after layerManager.Initialize and after the adjust window link.
        layersPanel.Initialize(uiDoc, layerManager);
        // The UV preview, status bar and input blocker initialize late in the coroutine.
        // Components that use them earlier in this frame see them uninitialized.
        uvPreview.Initialize(uiDoc, paintEngine, appManager);
        statusBar.Initialize(uiDoc, appManager);
        inputBlocker.Initialize(uiDoc, appManager);
        // The input blocker's camera is assigned after its Initialize, so Initialize itself runs
        // without it.
        inputBlocker.orbitCamera = orbitCam;
        // The line tool's camera and decal brush are set after its Initialize.
        lineTool.Initialize(uiDoc, paintEngine, appManager, inputBlocker);
        lineTool.orbitCamera = orbitCam;
        lineTool.decalBrush = decalBrush;

        if (sprayTool != null)
        {
            // The spray tool's camera and gradient manager are set after Initialize.
            sprayTool.Initialize(uiDoc, paintEngine, appManager, inputBlocker);
            sprayTool.orbitCamera = orbitCam;
            sprayTool.gradientManager = gradientManager;
        }

        if (eyedropper != null)
        {
            // The eyedropper's decal brush and settings are set after Initialize.
            eyedropper.Initialize(uiDoc, paintEngine);
            eyedropper.decalBrush = decalBrush;
            eyedropper.brushSettings = decalSettings;
        }

        if (eyedropperCursorOverlay != null)
            eyedropperCursorOverlay.Initialize(uiDoc);

        if (eyedropperModeBar != null)
            eyedropperModeBar.Initialize(uiDoc);

        if (eraserOptionBar != null)
            eraserOptionBar.Initialize(uiDoc);

        if (polygonFill != null)
        {
            // The settings are set before Initialize. They are null when decals are off.
            polygonFill.settings = decalSettings;
            polygonFill.Initialize(uiDoc);
        }

        if (bucketTool != null)
            bucketTool.Initialize(uiDoc);
        if (regionFillTool != null)
            regionFillTool.Initialize(uiDoc);

        // The crosshair gets polygonFill directly, while bucket, region and seed fill were
        // assigned in Start only when decals are on.
        if (crosshairOverlay != null)
            crosshairOverlay.Initialize(uiDoc, polygonFill);

        // The toggles take the overlays and the grid found in Start. The grid may be null.
        if (viewportToggles != null)
            viewportToggles.Initialize(uiDoc, wireframeOverlay, uvSeamOverlay, originGridRenderer);
        // Both wireframe components are created and initialized here in one step, without being
        // stored.
        GetOrAddUI<WireframeSettingsPanel>().Initialize(uiDoc, wireframeOverlay);
        GetOrAddUI<WireframeConfirmDialogController>().Initialize(uiDoc);

        if (grassSettingsPanel != null) grassSettingsPanel.Initialize(uiDoc);

        if (skyboxViewportGuide != null) skyboxViewportGuide.Initialize(uiDoc);
        if (skyboxControlsPanel != null) skyboxControlsPanel.Initialize(uiDoc);
        // The guide panel initializes after the skybox guide it takes.
        if (viewportGuideSettingsPanel != null) viewportGuideSettingsPanel.Initialize(uiDoc, skyboxViewportGuide);

        if (skyboxPlatformDialog != null) skyboxPlatformDialog.Initialize(uiDoc);
        if (panoramaFitDialog != null) panoramaFitDialog.Initialize(uiDoc);

        if (uiScalePanel != null)
        {
            uiScalePanel.Initialize(uiDoc);
        }

        // The welcome window initializes after the scale panel so it can use the scaling the panel
        // has set up.
        if (welcomeWindow != null)
            welcomeWindow.Initialize(uiDoc, uiScalePanel);

        if (importErrorDialog != null)
            importErrorDialog.Initialize(uiDoc);

        if (resolutionChoiceDialog != null)
            resolutionChoiceDialog.Initialize(uiDoc);

        // The scroll and rotation panels take the orbit camera.
        if (scrollPanel != null)
            scrollPanel.Initialize(uiDoc, orbitCam);

        if (rotationStylePanel != null)
            rotationStylePanel.Initialize(uiDoc, orbitCam);
        if (brushSlidersSidePanel != null)
            brushSlidersSidePanel.Initialize(uiDoc);
        if (brushCursorSettingsPanel != null)
        {
            brushCursorSettingsPanel.eraseCursorOverlay = eraseCursorOverlay;
            brushCursorSettingsPanel.mirrorCursorOverlay = mirrorCursorOverlay;
            brushCursorSettingsPanel.blurCursorOverlay = blurCursorOverlay;
            brushCursorSettingsPanel.smudgeCursorOverlay = smudgeCursorOverlay;
            brushCursorSettingsPanel.sharpenCursorOverlay = sharpenCursorOverlay;
            brushCursorSettingsPanel.referenceOverlayCursorOverlay = referenceOverlayCursorOverlay;
            // Every cursor overlay is assigned before the settings panel initializes with the
            // brush cursor.
            brushCursorSettingsPanel.Initialize(uiDoc, brushCursorOverlay);
        }
        if (submeshSelection != null)
            submeshSelection.Initialize(uiDoc);

        if (autoSelectPanel != null)
        {
            autoSelectPanel.highlight = selectedSubmeshHighlight;
            autoSelectPanel.Initialize(uiDoc, submeshSelection);
        }

        // The panel's own fields, set in Start, are passed back as arguments.
        if (aoPanel != null)
            aoPanel.Initialize(uiDoc, aoPanel.aoBaker, aoPanel.layerManager);
        if (bakeRegionWindow != null) bakeRegionWindow.Initialize(uiDoc);
        if (edgeWearRegionWindow != null) edgeWearRegionWindow.Initialize(uiDoc);
        if (smartWearRegionWindow != null) smartWearRegionWindow.Initialize(uiDoc);
        if (grimeRegionWindow != null) grimeRegionWindow.Initialize(uiDoc);
        if (edgeWearPanel != null)
            edgeWearPanel.Initialize(uiDoc, edgeWearPanel.edgeWearBaker, edgeWearPanel.layerManager);
        if (smartWearPanel != null)
            smartWearPanel.Initialize(uiDoc, smartWearPanel.wearBaker, smartWearPanel.layerManager);

        if (baseMaterialPanel != null)
            baseMaterialPanel.Initialize(uiDoc, baseMaterialPanel.baseMaterial, baseMaterialPanel.submeshSelection);

        if (heavyBakeConfirmDialog != null)
            heavyBakeConfirmDialog.Initialize(uiDoc);
        if (normalBakePanel != null)
            normalBakePanel.Initialize(uiDoc, normalBakePanel.bakeManager, normalBakePanel.bakeSource);
        if (breakupPanel != null)
            breakupPanel.Initialize(uiDoc, breakupPanel.noise);

        if (hoverInfoProbe != null)
        {
            // The probe's remaining fields are set here. Brush settings and angle cutoff are null
            // when decals are off.
            hoverInfoProbe.submeshVisibility = submeshVisibilityController;
            hoverInfoProbe.submeshSelection = submeshSelection;
            hoverInfoProbe.modelOpacity = modelOpacityController;
            hoverInfoProbe.brushSettings = decalSettings;
            hoverInfoProbe.brushAngle = brushAngleCutoff;
        }
        if (hoverInfoOverlay != null)
        {
            hoverInfoOverlay.statusBar = statusBar;
            hoverInfoOverlay.submeshSelection = submeshSelection;
            hoverInfoOverlay.modeController = modeController;
            // The overlay initializes after its three new fields are set.
            hoverInfoOverlay.Initialize(uiDoc);
        }

        if (paintDiagnosisController != null)
        {
            paintDiagnosisController.statusBar = statusBar;
            paintDiagnosisController.opacity = modelOpacityController;
            // Initializes after the status bar and opacity controller are assigned, so its first
            // run can use them.
            paintDiagnosisController.Initialize();
        }
        if (paintHiddenScanner != null)
            paintHiddenScanner.statusBar = statusBar;
        if (paintUnlitScanner != null)
            paintUnlitScanner.statusBar = statusBar;

        // The key window initializes before the diagnostic tool that holds it.
        if (diagnosisKeyWindow != null)
            diagnosisKeyWindow.Initialize(uiDoc);
        if (diagnosticTool != null)
        {
            diagnosticTool.statusBar = statusBar;
            diagnosticTool.Initialize(uiDoc);
        }

        if (hoverInfoSettingsPanel != null)
        {
            hoverInfoSettingsPanel.statusBar = statusBar;
            hoverInfoSettingsPanel.audit = modelPaintAudit;
            hoverInfoSettingsPanel.toolsPanel = toolsPanel;
            hoverInfoSettingsPanel.diagnosticTool = diagnosticTool;
            if (modelPaintAudit != null) modelPaintAudit.statusBar = statusBar;
            // The settings panel takes the overlay and the probe initialized above.
            hoverInfoSettingsPanel.Initialize(uiDoc, hoverInfoOverlay, hoverInfoProbe);
        }

        if (photoMaterialWindow != null) photoMaterialWindow.Initialize(uiDoc);
        if (pbrSettingsPanel != null) pbrSettingsPanel.Initialize(uiDoc);
        if (pbrChannelsPanel != null) pbrChannelsPanel.Initialize(uiDoc);
        if (photoMeshWindow != null) photoMeshWindow.Initialize(uiDoc);
        if (photoMeshSettingsPanel != null) photoMeshSettingsPanel.Initialize(uiDoc);
        if (penInputPanel != null) penInputPanel.Initialize(uiDoc);
        if (pressureCalibWindow != null) pressureCalibWindow.Initialize(uiDoc);
        if (defaultFoldersPanel != null) defaultFoldersPanel.Initialize(uiDoc);

        // The line tool was initialized earlier in this coroutine.
        lineSettingsPanel.Initialize(uiDoc, lineTool);
        if (spraySettingsPanel != null)
            spraySettingsPanel.Initialize(uiDoc, sprayTool, spraySettings);

        if (wearTool != null)
        {
            // The status bar is assigned after Initialize.
            wearTool.Initialize(uiDoc, paintEngine, appManager);
            wearTool.statusBar = statusBar;
        }
        if (wearSettingsPanel != null)
            wearSettingsPanel.Initialize(uiDoc, wearTool);

        // The painting rig initializes here and not in Start.
        paintingRig.Initialize(appManager, paintEngine);
        lightingPanel.Initialize(uiDoc);
        // The mode controller initializes after the lighting panel it holds.
        modeController.Initialize(uiDoc, appManager);
        if (panelHeader != null) panelHeader.Initialize(uiDoc);
        if (photoParamSidebar != null) photoParamSidebar.Initialize(uiDoc);
        if (meshesPanel != null)
            meshesPanel.Initialize(uiDoc, paintEngine, submeshVisibilityController);
        if (helpLegend != null) helpLegend.Initialize(uiDoc);
        if (bugReport != null) bugReport.Initialize(uiDoc);
        if (featureReveal != null) featureReveal.Initialize(uiDoc);
        if (featureSearch != null) featureSearch.Initialize(uiDoc);
        // Seeding runs after the panels and windows above are initialized, so registered entries
        // can refer to UI that already exists.
        if (featureSeeder != null) featureSeeder.Seed();
        // The extras seed runs after the main seed.
        if (featureExtrasSeeder != null) featureExtrasSeeder.Seed();
        if (referenceImages != null)
            referenceImages.Initialize(uiDoc, appManager);

        // ---- Projects panel + top-bar Paint save button ----
        if (projectsPanel != null)
            projectsPanel.Initialize(uiDoc, projectManager, appManager);
        // The save menu initializes before the save button that holds it.
        if (projectSaveMenu != null) projectSaveMenu.Initialize(uiDoc);
        if (projectSaveButton != null) projectSaveButton.Initialize(uiDoc);
        if (exportMenu != null) exportMenu.Initialize(uiDoc);
        if (topToolbarIcons != null) topToolbarIcons.Initialize(uiDoc);
        if (exportButtonTint != null) exportButtonTint.Initialize(uiDoc);
        if (registrationPanel != null) registrationPanel.Initialize(uiDoc, registrationManager);
        if (licenseSettingsPanel != null) licenseSettingsPanel.Initialize(uiDoc, registrationManager);
        if (updateSettingsPanel != null) updateSettingsPanel.Initialize(uiDoc, updateChecker);
        // The startup check runs after the status bar and update settings panel are initialized,
        // so its result has somewhere to show.
        if (updateChecker != null) updateChecker.StartupCheck();
        // Both are needed, since the ghoster is read from the store.
        if (ghostSaveDialog != null && ghostStore != null)
        {
            // The save dialog gets the ghoster through the store, so it is always the one assigned
            // to the store in Start.
            ghostSaveDialog.Initialize(uiDoc, ghostStore, ghostStore.ghoster);
        }
        if (refsLibraryPanel != null) refsLibraryPanel.Initialize(uiDoc);
        if (liveRegionsPanel != null) liveRegionsPanel.Initialize(uiDoc);

        // These take the orbit camera again in Initialize, even where it was already assigned as a
        // field in Start.
        if (projectionController != null) projectionController.Initialize(uiDoc, orbitCam);
        if (viewportRotation != null) viewportRotation.Initialize(uiDoc, orbitCam);
        if (faceTool != null) faceTool.Initialize(uiDoc, orbitCam);
        if (uiCursorManager != null) uiCursorManager.Initialize(uiDoc);
        if (runtimeTooltipManager != null) runtimeTooltipManager.Initialize(uiDoc);
        if (pasteButton != null) pasteButton.Initialize(uiDoc);
        if (focusMeshTool != null) focusMeshTool.Initialize(uiDoc, orbitCam);
        if (pickBottomTool != null) pickBottomTool.Initialize(uiDoc, orbitCam);
        if (focusToolbar != null) focusToolbar.Initialize(uiDoc);

        // The slider styler initializes here, near the end of the coroutine.
        sliderStyler.Initialize(uiDoc);
        // The gizmo sets itself up one frame in, after its camera, mesh, material and layer were
        // assigned in Start.
        gizmo.Setup();
        // The gizmo panel initializes after Setup.
        gizmoPanel.Initialize(uiDoc);
        gizmoSettingsPanel.Initialize(uiDoc, gizmoPanel);

        // This panel needs the decal manager, so it stays uninitialized when decals are off. The
        // panels below are skipped the same way.
        if (seamFixPanel != null && decalManager != null)
            seamFixPanel.Initialize(uiDoc, decalManager);

        // The three brushes are null when decals are off, yet the panel only exists when decals
        // are on.
        if (blurSmudgeSharpenSettingsPanel != null)
        {
            blurSmudgeSharpenSettingsPanel.toolsPanel = toolsPanel;
            blurSmudgeSharpenSettingsPanel.Initialize(uiDoc, blurBrush, smudgeBrush, sharpenBrush);
        }

        // The dirt baker always exists, so the dirt tool decides whether this runs.
        if (grimeSettingsPanel != null && dirtBaker != null && dirtTool != null)
            grimeSettingsPanel.Initialize(uiDoc, dirtBaker, dirtTool);

        if (brushAnglePanel != null && brushAngleCutoff != null)
            brushAnglePanel.Initialize(uiDoc, brushAngleCutoff);

        if (depthPaintPanel != null && strokeDepthLock != null)
            depthPaintPanel.Initialize(uiDoc, strokeDepthLock);

        if (symmetryPanel != null && symmetry != null)
            symmetryPanel.Initialize(uiDoc, symmetry);

        if (symmetryToggle != null && symmetry != null)
            symmetryToggle.Initialize(uiDoc, symmetry);

        // Unlike the symmetry toggle, this runs with symmetry even when it is null. It is only
        // reached when stampVAlign exists, which also needs decals on.
        if (stampVAlign != null)
            stampVAlign.Initialize(uiDoc, symmetry);
        if (stampMirrorAxis != null)
            stampMirrorAxis.Initialize(uiDoc, symmetry);

        if (ghostOutlineButton != null)
            ghostOutlineButton.Initialize(uiDoc);

        if (steepToggleButton != null)
            steepToggleButton.Initialize(uiDoc);

        if (sidebarResize != null)
            sidebarResize.Initialize(uiDoc);

        // Logged once the coroutine reaches its end.
        Debug.Log("[TestSceneSetup] UI Toolkit sidebar, toolbar, and panels initialized.");
    }
}
