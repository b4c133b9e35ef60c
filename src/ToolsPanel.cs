/*
 * Builds and drives the vertical tool toolbar of a UI Toolkit paint editor, and keeps a set of
 * scene tool controllers in step with the chosen tool. Initialize builds the segmented tool strip
 * from a fixed option list, moves a few toolbar rows into new parents, wires the undo/redo buttons
 * and events, then selects the brush. A segment pick flows through HandleToolChanged into one
 * Select method. That method sets the eyedropper flag, leaves lighting unless lighting is the
 * target, switches the other exclusive controllers off, sets the decal manager and paint engine
 * modes, and ends in SyncSegmented. SyncSegmented is the single place that updates the highlight,
 * the focus, spray, wear and diagnostic controllers, CurrentTool and OnToolChanged. Undo and redo
 * walk several histories in a fixed priority, and three static helpers draw pixel icons when an
 * icon asset cannot be loaded.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;
using XDPaint.Core;

public class ToolsPanel : MonoBehaviour
{
    /// <summary>
    /// Scene references to the per-tool controllers and helpers. Every use of them in this class,
    /// theme aside, is null-checked, so any left unassigned is skipped and the remaining tools
    /// still switch. paintEngine is overwritten by whatever engine Initialize receives.
    /// </summary>
    public PaintEngine paintEngine;
    public UIThemeController theme;
    public LineToolController lineTool;
    public PolygonFillController polygonFill;
    public StampToolController stampTool;
    public MirrorBrushController mirrorBrush;
    public BlurBrushController blurBrush;
    public SmudgeBrushController smudgeBrush;
    public SharpenBrushController sharpenBrush;
    public DirtToolController dirtTool;
    public SprayCanController sprayTool;
    public WearToolController wearTool;
    public GhostToolController ghostTool;
    public PaintMask paintMask;
    public TransparencyMaskHistory transparencyHistory;
    public MaskPanel maskPanel;
    public ReferenceImageController referenceImages;
    public MeshOrientationController meshOrientation;
    public PaintBucketController bucketTool;
    public RegionFillController regionFillTool;
    public SeedFillController seedFillTool;
    public ConnectedSelectController connectedSelectTool;
    public TextDecalToolController textDecalTool;
    public MeshGhoster ghoster;
    public DecalManager decalManager;
    public FocusToolbarController focusToolbar;
    public DiagnosticToolController diagnosticTool;

    // Caches the Ghosting tool segment's inner icon VisualElement, so the
    // hidden-state tint can be pushed to it from UpdateGhostIconTint() -
    // wired to MeshGhoster's OnHiddenChanged. Null until Initialize() builds
    // the toolbar, and UpdateGhostIconTint() null-checks it.
    private VisualElement ghostIcon;

    /// <summary>
    /// Color used to tint the Ghosting tool's icon while meshes are hidden
    /// (MeshGhoster.HasHidden). Otherwise the tint is cleared.
    /// </summary>
    public Color ghostHiddenCyan = new Color(0.18039216f, 0.9019608f, 0.7882353f, 1f);

    /// <summary>
    /// True only between SelectEyedropper and the next Select call, because every other Select
    /// method sets the backing flag to false.
    /// </summary>
    public bool EyedropperActive => eyedropperActive;
    /// <summary>
    /// Raised by SyncSegmented with the raw tool value, such as "smudge" rather than the "blur"
    /// segment it highlights. It fires only when the value differs from the previous CurrentTool.
    /// </summary>
    public event Action<string> OnToolChanged;
    /// <summary>
    /// Starts as ToolBrush, which is also the segment built as selected. So the SelectBrush call at
    /// the end of Initialize leaves CurrentTool unchanged and raises no OnToolChanged.
    /// </summary>
    public string CurrentTool { get; private set; } = ToolBrush;
    public ModeController modeController;
    /// <summary>
    /// These strings serve as segment option values, as switch cases in HandleToolChanged and as
    /// values of CurrentTool. Four of them (bucket, connected select, smudge and sharpen) have no
    /// option in the list Initialize builds. Smudge and sharpen are mapped onto the blur segment by
    /// SyncSegmented.
    /// </summary>
    public const string ToolBrush       = "brush";
    public const string ToolText        = "text";
    public const string ToolBucket      = "bucket";
    public const string ToolEraser      = "eraser";
    public const string ToolEyedropper  = "eyedropper";
    public const string ToolLine        = "line";
    public const string ToolRegionFill  = "region";
    public const string ToolStamp       = "stamp";
    public const string ToolSeedFill    = "seedfill";
    public const string ToolConnectedSelect = "connectedselect";
    public const string ToolMirror      = "mirror";
    public const string ToolBlur        = "blur";
    public const string ToolSmudge      = "smudge";
    public const string ToolSharpen     = "sharpen";
    public const string ToolDirt        = "dirt";
    public const string ToolSpray       = "spray";
    public const string ToolWear        = "wear";
    public const string ToolGhost       = "ghost";
    public const string ToolLight       = "light";
    public const string ToolFocus       = "focus";
    public const string ToolDiagnostic  = "diagnostic";

    /// <summary>
    /// Stays null when the document has no "tool-seg" element; SyncSegmented and GetToolIcon then
    /// skip all toolbar work.
    /// </summary>
    SegmentedControl toolSeg;
    Button undoBtn, redoBtn;
    bool eyedropperActive;
    // Fallbacks when the icon isn't present.
    static Texture2D dirtIconFallback;
    static Texture2D wearIconFallback;
    static Texture2D smudgeIconFallback;

    /// <summary>
    /// Sets up the whole panel and should run once the UIDocument's root exists. Until it runs,
    /// toolSeg is null and the Select methods move no highlight. It finishes by selecting the
    /// brush, so every controller starts in the brush state.
    /// </summary>
    public void Initialize(UIDocument doc, PaintEngine engine)
    {
        paintEngine = engine;
        var root = doc.rootVisualElement;

        // Looks the theme up only when none is assigned; the true argument makes FindObjectOfType
        // include inactive objects in the search.
        if (theme == null) theme = FindObjectOfType<UIThemeController>(true);

        var toolSegContainer = root.Q("tool-seg");
        if (toolSegContainer != null)
        {
            // onChange sends every segment pick to HandleToolChanged. The layout flags are set
            // before Build is called on the control.
            toolSeg = new SegmentedControl(theme);
            toolSeg.onChange = HandleToolChanged;
            toolSeg.vertical = true;
            toolSeg.useBrandForeground = true;

            // List order is the top-to-bottom order of the vertical strip, and separatorBefore
            // starts a new group at the Focus, Light and Diagnostic options. The seed fill option
            // carries the bucket icon, so the bucket glyph on the toolbar runs SelectSeedFill, not
            // SelectBucket. ToolBrush, passed after the list, is the value selected when built.
            var el = toolSeg.Build(new System.Collections.Generic.List<SegmentedControl.Option>
            {
                new SegmentedControl.Option{value = ToolBrush,       icon = Icon(ToolBrush),        tooltip = "Brush"},
                new SegmentedControl.Option{value = ToolText,        icon = Icon("TextTool"),       tooltip = "Text decal (paint text onto the surface)"},
                new SegmentedControl.Option{value = ToolEraser,      icon = Icon(ToolEraser),       tooltip = "Eraser"},
                new SegmentedControl.Option{value = ToolEyedropper,  icon = Icon(ToolEyedropper),   tooltip = "Eyedropper"},
                new SegmentedControl.Option{value = ToolLine,        icon = Icon("line-segment"),   tooltip = "Line"},
                new SegmentedControl.Option{value = ToolSeedFill,     icon = Icon(ToolBucket),       tooltip = "Fill (Color = flood the visible surface; Geometry = fill the clicked edge-connected piece, crossing UV seams; Poly = brush-drag to fill whole triangles)"},
                new SegmentedControl.Option{value = ToolRegionFill,   icon = Icon("polygon"),        tooltip = "Region fill (lasso a screen area, resize, then fill it)"},
                new SegmentedControl.Option{value = ToolStamp,        icon = Icon(ToolStamp),        tooltip = "Clone stamp"},
                new SegmentedControl.Option{value = ToolMirror,       icon = Icon("symmetry"),       tooltip = "Mirror brush"},
                new SegmentedControl.Option{value = ToolBlur,         icon = Icon(ToolBlur),         tooltip = "Blur / Smudge / Sharpen (soften, drag, or accentuate paint under the brush; switch among them in the top toolbar)"},
                new SegmentedControl.Option{value = ToolDirt,         icon = DirtIcon(),             tooltip = "Dirt (grime that settles into crevices under the brush; Dirt All grimes the whole model)"},
                new SegmentedControl.Option{value = ToolSpray,        icon = Icon("Spraypaint"),     tooltip = "Spray Can (hold to spray a stream of scattered dabs at the surface; uses the current color, or a random color along the gradient)"},
                new SegmentedControl.Option{value = ToolWear,         icon = WearIcon(),             tooltip = "Wear (Reveal Metal: chip through the paint to bare metal - writes metallic and roughness as well as color)"},
                new SegmentedControl.Option{value = ToolFocus,        icon = Icon("crosshair"),      tooltip = "Focus (camera / show one mesh / pick bottom)", separatorBefore = true},
                new SegmentedControl.Option{value = ToolGhost,        icon = Icon(ToolGhost),        tooltip = "Ghosting (hide to paint behind)"},
                new SegmentedControl.Option{value = ToolLight,        icon = Icon("lightbulb"),      tooltip = "Light", separatorBefore = true},
                new SegmentedControl.Option{value = ToolDiagnostic,   icon = Icon("info"),           tooltip = "Info (read the mesh under the cursor: name, UVs, layers, and why it will or will not paint; click to pin)", separatorBefore = true},
            }, ToolBrush);
            toolSegContainer.Add(el);

            // Wire the ghosting icon's tint once the SegmentedControl has
            // been built and added to the toolbar above, then apply the
            // current state right away.
            ghostIcon = toolSeg.GetOptionIcon(ToolGhost);
            // Subscribed only when the toolbar exists. OnDestroy removes the handler
            // unconditionally, and removing a handler that was never added is a no-op.
            if (ghoster != null)
                ghoster.OnHiddenChanged += UpdateGhostIconTint;
            UpdateGhostIconTint();
        }

        // The symmetry shortcuts live in the mode group, so the toolbar stops
        // owning the far-left slot.
        var symRow = root.Q("toolbar-symmetry");
        var topbar = root.Q("topbar");
        var modeGroup = root.Q("mode-group");
        // Moves the symmetry row into the top bar just before the mode group, or to the end of the
        // top bar when there is no mode group.
        if (symRow != null && topbar != null)
        {
            // Removing first means the index read next already excludes the row. With topbar
            // children [a, row, mode, b], removal leaves [a, mode, b], IndexOf gives 1, and Insert
            // puts the row straight back before the mode group.
            if (symRow.parent != null) symRow.parent.Remove(symRow);
            int modeIdx = modeGroup != null ? topbar.IndexOf(modeGroup) : topbar.childCount;
            topbar.Insert(modeIdx, symRow);
        }

        // The stroke-option row sits in the canvas now - a free-floating dock
        // over the viewport, not a chrome bar stealing vertical space from it.
        var toolbarCenter = root.Q("toolbar-center");
        var body = root.Q("body");
        if (toolbarCenter != null && body != null)
        {
            // The row is detached from its old parent, tagged with the toolbar-dock USS class that
            // styles it, and inserted as the first child of body.
            if (toolbarCenter.parent != null) toolbarCenter.parent.Remove(toolbarCenter);
            toolbarCenter.AddToClassList("toolbar-dock");
            body.Insert(0, toolbarCenter);
        }

        // Q<Button> returns null when no button has that name; SetButtonIcon and the click wiring
        // below both tolerate a null button.
        undoBtn = root.Q<Button>("undo-btn");
        redoBtn = root.Q<Button>("redo-btn");
        SetButtonIcon(undoBtn, "arrow-ccw");
        SetButtonIcon(redoBtn, "arrow-cw");

        if (undoBtn != null) undoBtn.clicked += OnUndo;
        if (redoBtn != null) redoBtn.clicked += OnRedo;

        // Removed again in OnDestroy, so the engine's event no longer refers to this panel after
        // it is destroyed.
        if (paintEngine != null)
            paintEngine.OnBrushColorChanged += HandleBrushColorChanged;

        // Puts all controllers in the brush state. CurrentTool already equals ToolBrush, so this
        // raises no OnToolChanged.
        SelectBrush();
    }

    /// <summary>
    /// Unhooks from both long-lived event sources, so neither keeps calling into a destroyed panel.
    /// Both removals are no-ops if Initialize never subscribed.
    /// </summary>
    void OnDestroy()
    {
        if (paintEngine != null)
            paintEngine.OnBrushColorChanged -= HandleBrushColorChanged;
        if (ghoster != null)
            ghoster.OnHiddenChanged -= UpdateGhostIconTint;
    }

    /// <summary>
    /// Runs on every MeshGhoster.OnHiddenChanged and once from Initialize. ghostHiddenCyan is read
    /// on each call, so an inspector change takes effect at the next hidden-state change.
    /// </summary>
    void UpdateGhostIconTint()
    {
        if (ghostIcon == null) return;
        if (ghoster != null && ghoster.HasHidden)
        {
            ghostIcon.style.unityBackgroundImageTintColor = ghostHiddenCyan;
            return;
        }
        // Assigning StyleKeyword.Null removes the inline tint, so the stylesheet's tint applies
        // again instead of a fixed colour being left behind.
        ghostIcon.style.unityBackgroundImageTintColor = StyleKeyword.Null;
    }

    /// <summary>
    /// Maps a segment value to its Select method. A value with no case is ignored and leaves the
    /// current tool and every controller as they were.
    /// </summary>
    void HandleToolChanged(string value)
    {
        switch (value)
        {
            case ToolBrush:       SelectBrush(); break;
            case ToolText:        SelectText(); break;
            case ToolBucket:      SelectBucket(); break;
            case ToolEraser:      SelectEraser(); break;
            case ToolEyedropper:  SelectEyedropper(); break;
            case ToolLine:        SelectLine(); break;
            case ToolRegionFill:  SelectRegionFill(); break;
            case ToolSeedFill:     SelectSeedFill(); break;
            case ToolConnectedSelect: SelectConnectedSelect(); break;
            case ToolStamp:       SelectStamp(); break;
            case ToolMirror:      SelectMirror(); break;
            case ToolBlur:        SelectBlur(); break;
            case ToolSmudge:      SelectSmudge(); break;
            case ToolSharpen:     SelectSharpen(); break;
            case ToolDirt:        SelectDirt(); break;
            case ToolSpray:       SelectSpray(); break;
            case ToolWear:        SelectWear(); break;
            case ToolGhost:       SelectGhosting(); break;
            case ToolLight:       SelectLight(); break;
            case ToolFocus:       SelectFocus(); break;
            case ToolDiagnostic:  SelectDiagnostic(); break;
        }
    }

    /// <summary>
    /// Used by every Select method except SelectLight, and acts only while lighting controls are
    /// active; the true argument is passed straight to DeactivateLightingControls.
    /// </summary>
    void ExitLightingIfActive()
    {
        if (modeController != null && modeController.LightingControlsActive)
            modeController.DeactivateLightingControls(true);
    }

    /// <summary>
    /// Every Select method follows one shape: set the eyedropper flag, leave lighting, switch each
    /// exclusive controller off except the chosen one, set the decal manager's mode (and for some
    /// tools the engine tool), then call SyncSegmented. A new exclusive controller has to be
    /// switched off in each Select method, or it stays active beside whichever tool is picked next.
    /// The brush has no controller of its own: it is the engine's Brush tool with the decal manager
    /// in brush mode.
    /// </summary>
    public void SelectBrush()
    {
        eyedropperActive = false;
        ExitLightingIfActive();
        if (lineTool != null) lineTool.SetActive(false);
        if (polygonFill != null) polygonFill.SetActive(false);
        if (stampTool != null) stampTool.SetActive(false);
        if (mirrorBrush != null) mirrorBrush.SetActive(false);
        if (blurBrush != null) blurBrush.SetActive(false);
        if (smudgeBrush != null) smudgeBrush.SetActive(false);
        if (sharpenBrush != null) sharpenBrush.SetActive(false);
        if (dirtTool != null) dirtTool.SetActive(false);
        if (ghostTool != null) ghostTool.SetActive(false);
        if (textDecalTool != null) textDecalTool.SetActive(false);
        // SetBrushMode(true) is passed only here and in SelectText and SelectWear. Every other
        // Select method passes false, or takes the erase path in SelectEraser.
        if (decalManager != null) decalManager.SetBrushMode(true);
        if (bucketTool != null) bucketTool.SetActive(false);
        if (regionFillTool != null) regionFillTool.SetActive(false);
        if (paintEngine != null) paintEngine.SetTool(PaintTool.Brush);
        if (seedFillTool != null) seedFillTool.SetActive(false);
        if (connectedSelectTool != null) connectedSelectTool.SetActive(false);
        SyncSegmented(ToolBrush);
    }

    // Text decal tool - the brush setup with the text decal tool switched on.
    public void SelectText()
    {
        eyedropperActive = false;
        ExitLightingIfActive();
        if (lineTool != null) lineTool.SetActive(false);
        if (polygonFill != null) polygonFill.SetActive(false);
        if (stampTool != null) stampTool.SetActive(false);
        if (mirrorBrush != null) mirrorBrush.SetActive(false);
        if (blurBrush != null) blurBrush.SetActive(false);
        if (smudgeBrush != null) smudgeBrush.SetActive(false);
        if (sharpenBrush != null) sharpenBrush.SetActive(false);
        if (dirtTool != null) dirtTool.SetActive(false);
        if (ghostTool != null) ghostTool.SetActive(false);
        if (bucketTool != null) bucketTool.SetActive(false);
        if (regionFillTool != null) regionFillTool.SetActive(false);
        if (decalManager != null) decalManager.SetBrushMode(true);
        // Leaves the engine and decal manager exactly as SelectBrush does; the text decal
        // controller is the only extra piece switched on.
        if (paintEngine != null) paintEngine.SetTool(PaintTool.Brush);
        if (textDecalTool != null) textDecalTool.SetActive(true);
        if (seedFillTool != null) seedFillTool.SetActive(false);
        if (connectedSelectTool != null) connectedSelectTool.SetActive(false);
        SyncSegmented(ToolText);
    }

    /// <summary>
    /// No toolbar option carries ToolBucket, so this runs only through a direct call or a
    /// HandleToolChanged value of "bucket". Like the other controller-based tools, it leaves the
    /// engine's PaintTool untouched.
    /// </summary>
    public void SelectBucket()
    {
        eyedropperActive = false;
        ExitLightingIfActive();
        if (lineTool != null) lineTool.SetActive(false);
        if (polygonFill != null) polygonFill.SetActive(false);
        if (stampTool != null) stampTool.SetActive(false);
        if (mirrorBrush != null) mirrorBrush.SetActive(false);
        if (blurBrush != null) blurBrush.SetActive(false);
        if (smudgeBrush != null) smudgeBrush.SetActive(false);
        if (sharpenBrush != null) sharpenBrush.SetActive(false);
        if (dirtTool != null) dirtTool.SetActive(false);
        if (ghostTool != null) ghostTool.SetActive(false);
        if (textDecalTool != null) textDecalTool.SetActive(false);
        if (decalManager != null) decalManager.SetBrushMode(false);
        if (bucketTool != null) bucketTool.SetActive(true);
        if (regionFillTool != null) regionFillTool.SetActive(false);
        if (seedFillTool != null) seedFillTool.SetActive(false);
        if (connectedSelectTool != null) connectedSelectTool.SetActive(false);
        SyncSegmented(ToolBucket);
    }

    public void SelectEraser()
    {
        eyedropperActive = false;
        ExitLightingIfActive();
        if (lineTool != null) lineTool.SetActive(false);
        if (polygonFill != null) polygonFill.SetActive(false);
        if (stampTool != null) stampTool.SetActive(false);
        if (mirrorBrush != null) mirrorBrush.SetActive(false);
        if (blurBrush != null) blurBrush.SetActive(false);
        if (smudgeBrush != null) smudgeBrush.SetActive(false);
        if (sharpenBrush != null) sharpenBrush.SetActive(false);
        if (dirtTool != null) dirtTool.SetActive(false);
        if (ghostTool != null) ghostTool.SetActive(false);
        if (textDecalTool != null) textDecalTool.SetActive(false);
        // With the engine's decal eraser enabled and a decal manager present, erasing goes through
        // decalManager.SetEraseMode(true) while the engine stays on Brush. Otherwise the decal
        // manager leaves brush mode and the engine switches to its own Erase tool.
        if (paintEngine != null && paintEngine.useDecalEraser && decalManager != null)
        {
            decalManager.SetEraseMode(true);
            if (paintEngine != null) paintEngine.SetTool(PaintTool.Brush);
        }
        else
        {
            if (decalManager != null) decalManager.SetBrushMode(false);
            if (paintEngine != null) paintEngine.SetTool(PaintTool.Erase);
        }
        if (bucketTool != null) bucketTool.SetActive(false);
        if (regionFillTool != null) regionFillTool.SetActive(false);
        if (seedFillTool != null) seedFillTool.SetActive(false);
        if (connectedSelectTool != null) connectedSelectTool.SetActive(false);
        SyncSegmented(ToolEraser);
    }

    public void SelectEyedropper()
    {
        // The only Select method that sets the flag true; it also puts the engine in its
        // Eyedropper tool below.
        eyedropperActive = true;
        ExitLightingIfActive();
        if (lineTool != null) lineTool.SetActive(false);
        if (polygonFill != null) polygonFill.SetActive(false);
        if (stampTool != null) stampTool.SetActive(false);
        if (mirrorBrush != null) mirrorBrush.SetActive(false);
        if (blurBrush != null) blurBrush.SetActive(false);
        if (smudgeBrush != null) smudgeBrush.SetActive(false);
        if (sharpenBrush != null) sharpenBrush.SetActive(false);
        if (dirtTool != null) dirtTool.SetActive(false);
        if (ghostTool != null) ghostTool.SetActive(false);
        if (textDecalTool != null) textDecalTool.SetActive(false);
        if (decalManager != null) decalManager.SetBrushMode(false);
        if (paintEngine != null) paintEngine.SetTool(PaintTool.Eyedropper);
        if (bucketTool != null) bucketTool.SetActive(false);
        if (regionFillTool != null) regionFillTool.SetActive(false);
        if (seedFillTool != null) seedFillTool.SetActive(false);
        if (connectedSelectTool != null) connectedSelectTool.SetActive(false);
        SyncSegmented(ToolEyedropper);
    }

    /// <summary>
    /// This method, like the other controller-based tools, never calls paintEngine.SetTool, so the
    /// engine keeps the last PaintTool set. For example, Eraser (non-decal path) followed by Line
    /// leaves the engine on PaintTool.Erase while lineTool is active.
    /// </summary>
    public void SelectLine()
    {
        eyedropperActive = false;
        ExitLightingIfActive();
        if (polygonFill != null) polygonFill.SetActive(false);
        if (stampTool != null) stampTool.SetActive(false);
        if (mirrorBrush != null) mirrorBrush.SetActive(false);
        if (blurBrush != null) blurBrush.SetActive(false);
        if (smudgeBrush != null) smudgeBrush.SetActive(false);
        if (sharpenBrush != null) sharpenBrush.SetActive(false);
        if (dirtTool != null) dirtTool.SetActive(false);
        if (ghostTool != null) ghostTool.SetActive(false);
        if (textDecalTool != null) textDecalTool.SetActive(false);
        if (decalManager != null) decalManager.SetBrushMode(false);
        if (lineTool != null) lineTool.SetActive(true);
        if (bucketTool != null) bucketTool.SetActive(false);
        if (regionFillTool != null) regionFillTool.SetActive(false);
        if (seedFillTool != null) seedFillTool.SetActive(false);
        if (connectedSelectTool != null) connectedSelectTool.SetActive(false);
        SyncSegmented(ToolLine);
    }

    public void SelectRegionFill()
    {
        eyedropperActive = false;
        ExitLightingIfActive();
        if (lineTool != null) lineTool.SetActive(false);
        if (polygonFill != null) polygonFill.SetActive(false);
        if (stampTool != null) stampTool.SetActive(false);
        if (mirrorBrush != null) mirrorBrush.SetActive(false);
        if (blurBrush != null) blurBrush.SetActive(false);
        if (smudgeBrush != null) smudgeBrush.SetActive(false);
        if (sharpenBrush != null) sharpenBrush.SetActive(false);
        if (dirtTool != null) dirtTool.SetActive(false);
        if (ghostTool != null) ghostTool.SetActive(false);
        if (textDecalTool != null) textDecalTool.SetActive(false);
        if (decalManager != null) decalManager.SetBrushMode(false);
        if (bucketTool != null) bucketTool.SetActive(false);
        if (seedFillTool != null) seedFillTool.SetActive(false);
        if (connectedSelectTool != null) connectedSelectTool.SetActive(false);
        if (regionFillTool != null) regionFillTool.SetActive(true);
        SyncSegmented(ToolRegionFill);
    }

    public void SelectSeedFill()
    {
        eyedropperActive = false;
        ExitLightingIfActive();
        if (lineTool != null) lineTool.SetActive(false);
        if (polygonFill != null) polygonFill.SetActive(false);
        if (stampTool != null) stampTool.SetActive(false);
        if (mirrorBrush != null) mirrorBrush.SetActive(false);
        if (blurBrush != null) blurBrush.SetActive(false);
        if (smudgeBrush != null) smudgeBrush.SetActive(false);
        if (sharpenBrush != null) sharpenBrush.SetActive(false);
        if (dirtTool != null) dirtTool.SetActive(false);
        if (ghostTool != null) ghostTool.SetActive(false);
        if (textDecalTool != null) textDecalTool.SetActive(false);
        if (decalManager != null) decalManager.SetBrushMode(false);
        if (bucketTool != null) bucketTool.SetActive(false);
        if (regionFillTool != null) regionFillTool.SetActive(false);
        if (connectedSelectTool != null) connectedSelectTool.SetActive(false);
        if (seedFillTool != null) seedFillTool.SetActive(true);
        SyncSegmented(ToolSeedFill);
    }

    /// <summary>
    /// No toolbar option carries ToolConnectedSelect; apart from that, it follows the same
    /// switch-off shape as seed fill.
    /// </summary>
    public void SelectConnectedSelect()
    {
        eyedropperActive = false;
        ExitLightingIfActive();
        if (lineTool != null) lineTool.SetActive(false);
        if (polygonFill != null) polygonFill.SetActive(false);
        if (stampTool != null) stampTool.SetActive(false);
        if (mirrorBrush != null) mirrorBrush.SetActive(false);
        if (blurBrush != null) blurBrush.SetActive(false);
        if (smudgeBrush != null) smudgeBrush.SetActive(false);
        if (sharpenBrush != null) sharpenBrush.SetActive(false);
        if (dirtTool != null) dirtTool.SetActive(false);
        if (ghostTool != null) ghostTool.SetActive(false);
        if (textDecalTool != null) textDecalTool.SetActive(false);
        if (decalManager != null) decalManager.SetBrushMode(false);
        if (bucketTool != null) bucketTool.SetActive(false);
        if (regionFillTool != null) regionFillTool.SetActive(false);
        if (seedFillTool != null) seedFillTool.SetActive(false);
        if (connectedSelectTool != null) connectedSelectTool.SetActive(true);
        SyncSegmented(ToolConnectedSelect);
    }

    public void SelectStamp()
    {
        eyedropperActive = false;
        ExitLightingIfActive();
        // Leave mask editing (closing the mask panel if it is open) and clear
        // the active reference overlay before the stamp tool takes over.
        if (maskPanel != null && maskPanel.IsOpen) maskPanel.Close();
        else if (paintMask != null && paintMask.maskEditMode) paintMask.SetMaskEditMode(false);
        // Of all the Select methods, only stamp touches the mask panel, the paint mask and the
        // reference images. The overlay is cleared on every call, including a re-selection of
        // stamp.
        if (referenceImages != null) referenceImages.ClearActiveOverlay();
        if (lineTool != null) lineTool.SetActive(false);
        if (polygonFill != null) polygonFill.SetActive(false);
        if (decalManager != null) decalManager.SetBrushMode(false);
        if (mirrorBrush != null) mirrorBrush.SetActive(false);
        if (blurBrush != null) blurBrush.SetActive(false);
        if (smudgeBrush != null) smudgeBrush.SetActive(false);
        if (sharpenBrush != null) sharpenBrush.SetActive(false);
        if (dirtTool != null) dirtTool.SetActive(false);
        if (ghostTool != null) ghostTool.SetActive(false);
        if (textDecalTool != null) textDecalTool.SetActive(false);
        if (stampTool != null) stampTool.SetActive(true);
        if (bucketTool != null) bucketTool.SetActive(false);
        if (regionFillTool != null) regionFillTool.SetActive(false);
        if (seedFillTool != null) seedFillTool.SetActive(false);
        if (connectedSelectTool != null) connectedSelectTool.SetActive(false);
        SyncSegmented(ToolStamp);
    }

    public void SelectMirror()
    {
        eyedropperActive = false;
        ExitLightingIfActive();
        if (lineTool != null) lineTool.SetActive(false);
        if (polygonFill != null) polygonFill.SetActive(false);
        if (stampTool != null) stampTool.SetActive(false);
        if (ghostTool != null) ghostTool.SetActive(false);
        if (textDecalTool != null) textDecalTool.SetActive(false);
        if (decalManager != null) decalManager.SetBrushMode(false);
        if (mirrorBrush != null) mirrorBrush.SetActive(true);
        if (blurBrush != null) blurBrush.SetActive(false);
        if (smudgeBrush != null) smudgeBrush.SetActive(false);
        if (sharpenBrush != null) sharpenBrush.SetActive(false);
        if (dirtTool != null) dirtTool.SetActive(false);
        if (bucketTool != null) bucketTool.SetActive(false);
        if (regionFillTool != null) regionFillTool.SetActive(false);
        if (seedFillTool != null) seedFillTool.SetActive(false);
        if (connectedSelectTool != null) connectedSelectTool.SetActive(false);
        SyncSegmented(ToolMirror);
    }

    /// <summary>
    /// Blur, smudge and sharpen share the Blur segment. Each of the three switches the other two
    /// brushes off, so moving among them leaves just one of the three on.
    /// </summary>
    public void SelectBlur()
    {
        eyedropperActive = false;
        ExitLightingIfActive();
        if (lineTool != null) lineTool.SetActive(false);
        if (polygonFill != null) polygonFill.SetActive(false);
        if (stampTool != null) stampTool.SetActive(false);
        if (mirrorBrush != null) mirrorBrush.SetActive(false);
        if (ghostTool != null) ghostTool.SetActive(false);
        if (textDecalTool != null) textDecalTool.SetActive(false);
        if (decalManager != null) decalManager.SetBrushMode(false);
        if (sharpenBrush != null) sharpenBrush.SetActive(false);
        if (smudgeBrush != null) smudgeBrush.SetActive(false);
        if (dirtTool != null) dirtTool.SetActive(false);
        if (blurBrush != null) blurBrush.SetActive(true);
        if (bucketTool != null) bucketTool.SetActive(false);
        if (regionFillTool != null) regionFillTool.SetActive(false);
        if (seedFillTool != null) seedFillTool.SetActive(false);
        if (connectedSelectTool != null) connectedSelectTool.SetActive(false);
        SyncSegmented(ToolBlur);
    }

    public void SelectSmudge()
    {
        eyedropperActive = false;
        ExitLightingIfActive();
        if (lineTool != null) lineTool.SetActive(false);
        if (polygonFill != null) polygonFill.SetActive(false);
        if (stampTool != null) stampTool.SetActive(false);
        if (mirrorBrush != null) mirrorBrush.SetActive(false);
        if (ghostTool != null) ghostTool.SetActive(false);
        if (textDecalTool != null) textDecalTool.SetActive(false);
        if (decalManager != null) decalManager.SetBrushMode(false);
        if (blurBrush != null) blurBrush.SetActive(false);
        if (sharpenBrush != null) sharpenBrush.SetActive(false);
        if (dirtTool != null) dirtTool.SetActive(false);
        if (smudgeBrush != null) smudgeBrush.SetActive(true);
        if (bucketTool != null) bucketTool.SetActive(false);
        if (regionFillTool != null) regionFillTool.SetActive(false);
        if (seedFillTool != null) seedFillTool.SetActive(false);
        if (connectedSelectTool != null) connectedSelectTool.SetActive(false);
        // SyncSegmented keeps the Blur segment highlighted while CurrentTool becomes "smudge".
        SyncSegmented(ToolSmudge);
    }

    public void SelectSharpen()
    {
        eyedropperActive = false;
        ExitLightingIfActive();
        if (lineTool != null) lineTool.SetActive(false);
        if (polygonFill != null) polygonFill.SetActive(false);
        if (stampTool != null) stampTool.SetActive(false);
        if (mirrorBrush != null) mirrorBrush.SetActive(false);
        if (blurBrush != null) blurBrush.SetActive(false);
        if (smudgeBrush != null) smudgeBrush.SetActive(false);
        if (ghostTool != null) ghostTool.SetActive(false);
        if (textDecalTool != null) textDecalTool.SetActive(false);
        if (decalManager != null) decalManager.SetBrushMode(false);
        if (dirtTool != null) dirtTool.SetActive(false);
        if (sharpenBrush != null) sharpenBrush.SetActive(true);
        if (bucketTool != null) bucketTool.SetActive(false);
        if (regionFillTool != null) regionFillTool.SetActive(false);
        if (seedFillTool != null) seedFillTool.SetActive(false);
        if (connectedSelectTool != null) connectedSelectTool.SetActive(false);
        // Same as smudge: the highlight stays on Blur and CurrentTool becomes "sharpen".
        SyncSegmented(ToolSharpen);
    }

    public void SelectDirt()
    {
        eyedropperActive = false;
        ExitLightingIfActive();
        if (lineTool != null) lineTool.SetActive(false);
        if (polygonFill != null) polygonFill.SetActive(false);
        if (stampTool != null) stampTool.SetActive(false);
        if (mirrorBrush != null) mirrorBrush.SetActive(false);
        if (blurBrush != null) blurBrush.SetActive(false);
        if (smudgeBrush != null) smudgeBrush.SetActive(false);
        if (sharpenBrush != null) sharpenBrush.SetActive(false);
        if (ghostTool != null) ghostTool.SetActive(false);
        if (textDecalTool != null) textDecalTool.SetActive(false);
        if (decalManager != null) decalManager.SetBrushMode(false);
        if (bucketTool != null) bucketTool.SetActive(false);
        if (regionFillTool != null) regionFillTool.SetActive(false);
        if (seedFillTool != null) seedFillTool.SetActive(false);
        if (connectedSelectTool != null) connectedSelectTool.SetActive(false);
        // Dirt's controller is turned on last, after all the other controllers are off.
        if (dirtTool != null) dirtTool.SetActive(true);
        SyncSegmented(ToolDirt);
    }

    // Spray Can - the spray tool itself is switched on by SyncSegmented().
    public void SelectSpray()
    {
        eyedropperActive = false;
        ExitLightingIfActive();
        if (lineTool != null) lineTool.SetActive(false);
        if (polygonFill != null) polygonFill.SetActive(false);
        if (stampTool != null) stampTool.SetActive(false);
        if (mirrorBrush != null) mirrorBrush.SetActive(false);
        if (blurBrush != null) blurBrush.SetActive(false);
        if (smudgeBrush != null) smudgeBrush.SetActive(false);
        if (sharpenBrush != null) sharpenBrush.SetActive(false);
        if (dirtTool != null) dirtTool.SetActive(false);
        if (ghostTool != null) ghostTool.SetActive(false);
        if (textDecalTool != null) textDecalTool.SetActive(false);
        if (decalManager != null) decalManager.SetBrushMode(false);
        if (bucketTool != null) bucketTool.SetActive(false);
        if (regionFillTool != null) regionFillTool.SetActive(false);
        if (seedFillTool != null) seedFillTool.SetActive(false);
        if (connectedSelectTool != null) connectedSelectTool.SetActive(false);
        // Nothing in the body turns a tool on. sprayTool is enabled only by the value check in
        // SyncSegmented, and the decal manager is put in non-brush mode here.
        SyncSegmented(ToolSpray);
    }

    /// <summary>
    /// The body sets the same decal and engine state as SelectBrush. The wear controller itself is
    /// switched on by SyncSegmented, as with spray.
    /// </summary>
    public void SelectWear()
    {
        eyedropperActive = false;
        ExitLightingIfActive();
        if (lineTool != null) lineTool.SetActive(false);
        if (polygonFill != null) polygonFill.SetActive(false);
        if (stampTool != null) stampTool.SetActive(false);
        if (mirrorBrush != null) mirrorBrush.SetActive(false);
        if (blurBrush != null) blurBrush.SetActive(false);
        if (smudgeBrush != null) smudgeBrush.SetActive(false);
        if (sharpenBrush != null) sharpenBrush.SetActive(false);
        if (dirtTool != null) dirtTool.SetActive(false);
        if (ghostTool != null) ghostTool.SetActive(false);
        if (textDecalTool != null) textDecalTool.SetActive(false);
        if (decalManager != null) decalManager.SetBrushMode(true);
        if (bucketTool != null) bucketTool.SetActive(false);
        if (regionFillTool != null) regionFillTool.SetActive(false);
        if (paintEngine != null) paintEngine.SetTool(PaintTool.Brush);
        if (seedFillTool != null) seedFillTool.SetActive(false);
        if (connectedSelectTool != null) connectedSelectTool.SetActive(false);
        SyncSegmented(ToolWear);
    }

    /// <summary>
    /// ghostTool is the painting controller switched on here. The MeshGhoster hidden state that
    /// tints the icon is not touched by any Select method, so leaving ghosting keeps the tint as it
    /// is.
    /// </summary>
    public void SelectGhosting()
    {
        eyedropperActive = false;
        ExitLightingIfActive();
        if (lineTool != null) lineTool.SetActive(false);
        if (polygonFill != null) polygonFill.SetActive(false);
        if (stampTool != null) stampTool.SetActive(false);
        if (mirrorBrush != null) mirrorBrush.SetActive(false);
        if (blurBrush != null) blurBrush.SetActive(false);
        if (smudgeBrush != null) smudgeBrush.SetActive(false);
        if (sharpenBrush != null) sharpenBrush.SetActive(false);
        if (dirtTool != null) dirtTool.SetActive(false);
        if (textDecalTool != null) textDecalTool.SetActive(false);
        if (decalManager != null) decalManager.SetBrushMode(false);
        if (bucketTool != null) bucketTool.SetActive(false);
        if (regionFillTool != null) regionFillTool.SetActive(false);
        if (ghostTool != null) ghostTool.SetActive(true);
        if (seedFillTool != null) seedFillTool.SetActive(false);
        if (connectedSelectTool != null) connectedSelectTool.SetActive(false);
        SyncSegmented(ToolGhost);
    }

    // Falls back to the brush when lighting controls can't be activated.
    public void SelectLight()
    {
        // Does not call ExitLightingIfActive, since lighting is the target. It switches the
        // painting controllers off first, then activates lighting, turns off seed fill and
        // connected select, and syncs only when CanActivateLighting reports true.
        eyedropperActive = false;
        if (lineTool != null) lineTool.SetActive(false);
        if (polygonFill != null) polygonFill.SetActive(false);
        if (stampTool != null) stampTool.SetActive(false);
        if (mirrorBrush != null) mirrorBrush.SetActive(false);
        if (blurBrush != null) blurBrush.SetActive(false);
        if (smudgeBrush != null) smudgeBrush.SetActive(false);
        if (sharpenBrush != null) sharpenBrush.SetActive(false);
        if (dirtTool != null) dirtTool.SetActive(false);
        if (ghostTool != null) ghostTool.SetActive(false);
        if (textDecalTool != null) textDecalTool.SetActive(false);
        if (decalManager != null) decalManager.SetBrushMode(false);
        if (bucketTool != null) bucketTool.SetActive(false);
        if (regionFillTool != null) regionFillTool.SetActive(false);
        // A null modeController counts as unable to light. The SelectBrush fallback then repeats
        // the switch-off for every controller and selects the brush.
        if (modeController != null && modeController.CanActivateLighting())
        {
            modeController.ActivateLightingControls();
            if (seedFillTool != null) seedFillTool.SetActive(false);
            if (connectedSelectTool != null) connectedSelectTool.SetActive(false);
            SyncSegmented(ToolLight);
            return;
        }
        SelectBrush();
    }

    /// <summary>
    /// Switches every painting controller off; the focus toolbar itself is turned on by
    /// SyncSegmented because the value is ToolFocus.
    /// </summary>
    public void SelectFocus()
    {
        eyedropperActive = false;
        ExitLightingIfActive();
        if (lineTool != null) lineTool.SetActive(false);
        if (polygonFill != null) polygonFill.SetActive(false);
        if (stampTool != null) stampTool.SetActive(false);
        if (mirrorBrush != null) mirrorBrush.SetActive(false);
        if (blurBrush != null) blurBrush.SetActive(false);
        if (smudgeBrush != null) smudgeBrush.SetActive(false);
        if (sharpenBrush != null) sharpenBrush.SetActive(false);
        if (dirtTool != null) dirtTool.SetActive(false);
        if (ghostTool != null) ghostTool.SetActive(false);
        if (textDecalTool != null) textDecalTool.SetActive(false);
        if (decalManager != null) decalManager.SetBrushMode(false);
        if (bucketTool != null) bucketTool.SetActive(false);
        if (regionFillTool != null) regionFillTool.SetActive(false);
        if (seedFillTool != null) seedFillTool.SetActive(false);
        if (connectedSelectTool != null) connectedSelectTool.SetActive(false);
        SyncSegmented(ToolFocus);
    }

    /// <summary>
    /// Same switch-off as focus. diagnosticTool is enabled by SyncSegmented's value check rather
    /// than in this body.
    /// </summary>
    public void SelectDiagnostic()
    {
        eyedropperActive = false;
        ExitLightingIfActive();
        if (lineTool != null) lineTool.SetActive(false);
        if (polygonFill != null) polygonFill.SetActive(false);
        if (stampTool != null) stampTool.SetActive(false);
        if (mirrorBrush != null) mirrorBrush.SetActive(false);
        if (blurBrush != null) blurBrush.SetActive(false);
        if (smudgeBrush != null) smudgeBrush.SetActive(false);
        if (sharpenBrush != null) sharpenBrush.SetActive(false);
        if (dirtTool != null) dirtTool.SetActive(false);
        if (ghostTool != null) ghostTool.SetActive(false);
        if (textDecalTool != null) textDecalTool.SetActive(false);
        if (decalManager != null) decalManager.SetBrushMode(false);
        if (bucketTool != null) bucketTool.SetActive(false);
        if (regionFillTool != null) regionFillTool.SetActive(false);
        if (seedFillTool != null) seedFillTool.SetActive(false);
        if (connectedSelectTool != null) connectedSelectTool.SetActive(false);
        SyncSegmented(ToolDiagnostic);
    }

    // Pick/unpick the diagnostic tool.
    public void ToggleDiagnostic()
    {
        // Returns to the brush, not to whichever tool was active before diagnostic was picked.
        if (CurrentTool == ToolDiagnostic) SelectBrush();
        else SelectDiagnostic();
    }

    // Undo/redo dispatch in priority order: mask first, then ghost-tool
    // strokes, then orientation nudges, then paint history.
    public void OnUndo()
    {
        // The first of mask, ghost tool and orientation whose TryUndo reports true consumes the
        // click. Only when none does do the coverage and paint histories step.
        if (paintMask != null && paintMask.TryUndo()) return;
        if (ghostTool != null && ghostTool.TryUndo()) return;
        if (meshOrientation != null && meshOrientation.TryUndo()) return;
        // Both the transparency history and the paint engine step on the same click. Coverage
        // steps back before the paint undo, the reverse of the order OnRedo uses.
        if (transparencyHistory != null) transparencyHistory.StepUndoWithPaint();
        if (paintEngine != null) paintEngine.Undo();
    }
    public void OnRedo()
    {
        if (paintMask != null && paintMask.TryRedo()) return;
        if (ghostTool != null && ghostTool.TryRedo()) return;
        if (meshOrientation != null && meshOrientation.TryRedo()) return;
        // Paint first, coverage after.
        if (paintEngine != null) paintEngine.Redo();
        if (transparencyHistory != null) transparencyHistory.StepRedoWithPaint();
    }

    void HandleBrushColorChanged(Color color)
    {
    }

    // Returns the live icon element for a tool, or null before the toolbar
    // has been built.
    public VisualElement GetToolIcon(string toolValue)
    {
        // For example, GetToolIcon(ToolGhost) returns the same element Initialize caches in
        // ghostIcon.
        return toolSeg == null ? null : toolSeg.GetOptionIcon(toolValue);
    }

    void SyncSegmented(string value)
    {
        // All three blur brushes live on the Blur segment - selecting Smudge
        // or Sharpen must not drop the highlight.
        string segmentValue = (value == ToolSmudge || value == ToolSharpen) ? ToolBlur : value;
        // The Value check skips SetValue when the highlight already matches. Going from Blur to
        // Smudge leaves the segment on "blur" untouched.
        if (toolSeg != null && toolSeg.Value != segmentValue) toolSeg.SetValue(segmentValue);
        // These four controllers are enabled here rather than in their Select methods. Each is set
        // on every call, true only for its own value, so selecting any other tool switches them
        // off.
        if (focusToolbar != null) focusToolbar.SetActive(value == ToolFocus);
        if (sprayTool != null) sprayTool.SetActive(value == ToolSpray);
        if (wearTool != null) wearTool.SetActive(value == ToolWear);
        if (diagnosticTool != null) diagnosticTool.SetActive(value == ToolDiagnostic);
        // changed is computed before CurrentTool is overwritten. Going from blur to smudge raises
        // OnToolChanged("smudge") although the highlight did not move, while a repeated
        // SelectBrush raises nothing.
        bool changed = CurrentTool != value;
        CurrentTool = value;
        if (changed) OnToolChanged?.Invoke(value);
    }

    /// <summary>
    /// Loads by name from an Icons folder under any Resources folder. Resources.Load returns null
    /// when no asset matches, and callers treat null as "no icon".
    /// </summary>
    static Texture2D Icon(string name)
        => Resources.Load<Texture2D>("Icons/" + name);

    // Dirt loads its icon from Resources; the fallback below is drawn as
    // pixels, used only if the asset is missing.
    static Texture2D DirtIcon()
    {
        var icon = Icon(ToolDirt);
        if (icon != null) return icon;
        // The fallback is cached in a static field, so it is drawn once and reused by every later
        // call and every panel instance.
        if (dirtIconFallback != null) return dirtIconFallback;
        // 64 by 64 RGBA32 with mipmaps disabled by the false argument.
        dirtIconFallback = new Texture2D(64, 64, TextureFormat.RGBA32, false);
        // A new Color32 array is all zero, that is fully transparent, so only plotted pixels show.
        var px = new Color32[64 * 64];
        var w = new Color32(255, 255, 255, 255);
        System.Action<int, int> dot = (x, y) =>
        {
            if (x < 0 || x >= 64 || y < 0 || y >= 64) return;
            // Unity stores SetPixels32 rows bottom-up, so indexing row 63 - y makes y count
            // downward from the top edge. dot(0, 0) writes index 4032, the top-left pixel.
            px[(63 - y) * 64 + x] = w;
        };
        System.Action<int, int, int, int, int> line = (x0, y0, x1, y1, halfW) =>
        {
            // steps is the longer axis length, so consecutive samples are at most one pixel apart.
            // Max(1, steps) avoids dividing by zero on a zero-length line, which then stamps a
            // single square at its start point.
            int steps = Mathf.Max(Mathf.Abs(x1 - x0), Mathf.Abs(y1 - y0));
            for (int s = 0; s <= steps; s++)
            {
                // Integer interpolation: for line(8, 14, 32, 46, 2), steps is 32, and at s = 16
                // the centre is (8 + 24*16/32, 14 + 32*16/32) = (20, 30). halfW 2 stamps a 5 by 5
                // square there.
                int cx = x0 + (x1 - x0) * s / Mathf.Max(1, steps);
                int cy = y0 + (y1 - y0) * s / Mathf.Max(1, steps);
                for (int dy = -halfW; dy <= halfW; dy++)
                for (int dx = -halfW; dx <= halfW; dx++) dot(cx + dx, cy + dy);
            }
        };
        // Two thick strokes from the upper corners meet at (32, 46), forming a V.
        line(8, 14, 32, 46, 2);
        line(56, 14, 32, 46, 2);
        // A filled wedge whose rows shrink from x 22..42 at y 36 to a single pixel at x 32 on y
        // 49. At y 42, t is 6/13, giving x 27..37.
        for (int y = 36; y <= 49; y++)
        {
            float t = (y - 36f) / 13f;
            int l = Mathf.RoundToInt(Mathf.Lerp(22f, 32f, t));
            int r = Mathf.RoundToInt(Mathf.Lerp(42f, 32f, t));
            for (int x = l; x <= r; x++) dot(x, y);
        }
        // Zero-length lines act as filled squares: halfW 3 gives a 7 by 7 block at (32, 15), and
        // halfW 2 gives 5 by 5 blocks.
        line(32, 15, 32, 15, 3);
        line(40, 24, 40, 24, 2);
        line(25, 26, 25, 26, 2);
        // SetPixels32 copies the array into the texture, and Apply uploads it to the GPU so the
        // drawing appears when the texture is used.
        dirtIconFallback.SetPixels32(px);
        dirtIconFallback.Apply();
        return dirtIconFallback;
    }

    // Wear uses the "hammer" icon asset directly. The fallback below is a
    // pixel hammer, used only if the asset is missing.
    static Texture2D WearIcon()
    {
        var icon = Icon("hammer");
        if (icon != null) return icon;
        // Cached in a static field like the dirt fallback, so it is drawn only once.
        if (wearIconFallback != null) return wearIconFallback;
        wearIconFallback = new Texture2D(64, 64, TextureFormat.RGBA32, false);
        var px = new Color32[64 * 64];
        var fill = new Color32(255, 255, 255, 255);
        var clear = new Color32(0, 0, 0, 0);
        // plot can clear as well as fill, so a later pass can cut into an earlier one; rows use
        // the same bottom-up flip as DirtIcon.
        System.Action<int, int, bool> plot = (x, y, on) =>
        {
            if (x < 0 || x >= 64 || y < 0 || y >= 64) return;
            px[(63 - y) * 64 + x] = on ? fill : clear;
        };
        // Hammerhead: a wide block across the top rows, its right end
        // tapering toward the first and last rows.
        for (int y = 8; y <= 28; y++)
        {
            // Rows 14..22 run x 14..52; above and below, right shrinks by one per row, so y 8 ends
            // at 46, y 13 at 51, y 23 at 51 and y 28 at 46.
            int right = 52;
            if (y < 14) right = 46 + (y - 8);
            else if (y > 22) right = 46 + (28 - y);
            for (int x = 14; x <= right; x++) plot(x, y, true);
        }
        // Claw: a notch carved out of the head's left end.
        for (int x = 12; x <= 30; x++)
        {
            // Must run after the head, since it clears pixels. half shrinks linearly from 5.5 at x
            // 12 to 0 at x 30, so x 12 clears y 13..23, x 21 clears y 16..20, and x 30 clears only
            // y 18. Columns 12 and 13 lie left of the head and change nothing.
            float t = (x - 12f) / 18f;
            float half = Mathf.Lerp(5.5f, 0f, t);
            for (int y = 12; y <= 24; y++)
                if (Mathf.Abs(y - 18f) <= half) plot(x, y, false);
        }
        // Handle: tapered haft.
        for (int y = 28; y <= 60; y++)
        {
            // Each row spans a..b: y 28 gives x 29..39 (11 pixels) and y 60 gives x 31..37 (7
            // pixels). Row 28 overlaps the head's last row, and the claw's rows 12..24 never reach
            // the handle.
            float t = (y - 28f) / 32f;
            int a = Mathf.RoundToInt(Mathf.Lerp(29f, 31f, t));
            int b = Mathf.RoundToInt(Mathf.Lerp(39f, 37f, t));
            for (int x = a; x <= b; x++) plot(x, y, true);
        }
        wearIconFallback.SetPixels32(px);
        wearIconFallback.Apply();
        return wearIconFallback;
    }

    // Smudge uses the "smudge" icon asset directly. The fallback below is a
    // pixel approximation, used only if the asset is missing: a fat blob
    // trailing off in smaller dots toward its lower-left.
    static Texture2D SmudgeIcon()
    {
        var icon = Icon(ToolSmudge);
        if (icon != null) return icon;
        // Cached in a static field like the other fallbacks, so it is drawn only once.
        if (smudgeIconFallback != null) return smudgeIconFallback;
        smudgeIconFallback = new Texture2D(64, 64, TextureFormat.RGBA32, false);
        var px = new Color32[64 * 64];
        var w = new Color32(255, 255, 255, 255);
        System.Action<int, int> dot = (x, y) =>
        {
            if (x < 0 || x >= 64 || y < 0 || y >= 64) return;
            px[(63 - y) * 64 + x] = w;
        };
        // Fills every pixel whose integer offset satisfies dx*dx + dy*dy <= r*r; radius 9 at (44,
        // 20) reaches x 35..53 and y 11..29 at its widest.
        System.Action<int, int, int> disc = (cx, cy, r) =>
        {
            for (int dy = -r; dy <= r; dy++)
                for (int dx = -r; dx <= r; dx++)
                    if (dx * dx + dy * dy <= r * r) dot(cx + dx, cy + dy);
        };
        // The first three centres are 12.7 and 11.3 apart against radius sums of 16 and 13, so
        // they merge into one blob. The last two gaps, about 10.6 and 8.5 against sums of 10 and
        // 7, leave separate dots.
        disc(44, 20, 9);
        disc(35, 29, 7);
        disc(27, 37, 6);
        disc(20, 45, 4);
        disc(14, 51, 3);
        smudgeIconFallback.SetPixels32(px);
        smudgeIconFallback.Apply();
        return smudgeIconFallback;
    }

    /// <summary>
    /// Replaces the button's label with a glyph child styled by the btn-glyph class. Picking is
    /// ignored on the glyph, so pointer events reach the button itself. When the icon cannot be
    /// loaded, the empty glyph is still added and the text stays cleared.
    /// </summary>
    void SetButtonIcon(Button btn, string iconName)
    {
        if (btn == null) return;
        btn.text = string.Empty;
        var gl = new VisualElement();
        gl.AddToClassList("btn-glyph");
        gl.pickingMode = PickingMode.Ignore;
        var icon = Icon(iconName);
        if (icon != null) gl.style.backgroundImage = new StyleBackground(icon);
        btn.Add(gl);
    }
}
