/*
 * Fills a search registry with one entry per tool, command, window, gesture and sidebar section.
 * Each entry pairs a name, description, search keywords and a location hint with an action to run.
 * Seed is the entry point: it runs the category methods once, in a fixed order, and each of them
 * goes through Add, AddTool or AddSection, all of which end in registry.Register. An entry without
 * its own action gets a default that asks the revealer to highlight a named UI element, and
 * ClickButton builds actions that activate a button found by name in the UI document. Component
 * references are read only when an action runs, so each action checks its target for null at that
 * moment and not at registration.
 */
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Registers MechaPaint's UI commands and controls in the <see cref="FeatureRegistry"/> at startup.
///
/// One place decides, per feature, both the description and the action - so the search
/// window runs the same code the button would.
/// </summary>
public class FeatureRegistrySeeder : MonoBehaviour
{
    /// <summary>
    /// Required target of every entry. Seed stops with a warning while this is null, but Add,
    /// AddTool and AddSection dereference it without a check, so they must only be called once it
    /// is set.
    /// </summary>
    public FeatureRegistry registry;
    /// <summary>
    /// Used only by the default action Add builds for entries without their own action. It is read
    /// when that action runs, so it may be assigned after Seed, and while it is null those entries
    /// do nothing.
    /// </summary>
    public FeatureRevealHighlighter revealer;

    /// <summary>
    /// ClickButton searches this document's root each time one of its actions runs, not once at
    /// seeding.
    /// </summary>
    public UIDocument uiDocument;
    /// <summary>
    /// Target of every tool entry, the Shift gesture entries and OpenDiagnosisKey. While it is null
    /// those actions do nothing, but the entries stay registered and searchable.
    /// </summary>
    public ToolsPanel toolsPanel;
    public ModeController modeController;
    /// <summary>
    /// Each reference from here down is captured only inside the action lambdas below. Each lambda
    /// null-checks its target when it runs, so a missing reference turns its entries' actions into
    /// silent no-ops instead of failing at seeding.
    /// </summary>
    public AppManager appManager;
    public KeyboardShortcuts shortcuts;
    public CopyImageController copyImage;
    public PasteImageController pasteImage;
    /// <summary>
    /// Used only to read the active layer index at the moment Copy Layer to Clipboard runs.
    /// </summary>
    public LayerManager layerManager;
    public MeshPanelController meshPanel;
    public ProjectsPanelController projectsPanel;
    public SaveDialogController saveDialog;
    public ExportWindowController exportWindow;
    public RobloxAvatarController robloxAvatar;
    public RobloxR15AvatarController r15Avatar;
    public RobloxExportDialogController robloxExportDialog;
    public RobloxR15ExportDialogController r15ExportDialog;
    public SkyboxController skybox;
    public SkyboxExporter skyboxExporter;
    public ReferenceImageController referenceImages;
    public WelcomeWindowController welcomeWindow;
    public MeshToolsWindowController meshToolsWindow;
    public ModelReloadController modelReloadController;
    public PhotoMaterialWindowController photoMaterialWindow;
    public ConsoleWindowController consoleWindow;
    /// <summary>
    /// Opened by OpenDiagnosisKey, which is both the action and the reveal preparation of every
    /// diagnosis entry.
    /// </summary>
    public DiagnosisKeyWindow diagnosisKeyWindow;
    public AnimationFileLoader animationLoader;

    /// <summary>
    /// Guard for Seed. It turns true before any entries are registered, so a second Seed call
    /// returns at once instead of registering every entry again. It stays false when Seed bailed
    /// out on a null registry, so a later call can still seed.
    /// </summary>
    public bool seeded;

    /// <summary>
    /// Registers every entry by calling each category method in turn. It needs registry set, and it
    /// does its work at most once per component while seeded stays true.
    /// </summary>
    public void Seed()
    {
        // This is checked before the flag is set, so seeding with no registry is not recorded as
        // done and can be retried after the registry is assigned.
        if (registry == null)
        {
            Debug.LogWarning("[FeatureRegistrySeeder] registry is null.");
            return;
        }
        if (seeded) return;
        // The flag is set before the category methods run. If one of them throws partway through,
        // seeded is already true and a later Seed call will not try again.
        seeded = true;

        // The calls run in this order, so tool entries reach Register first and gesture entries
        // last.
        SeedTools();
        SeedFileCommands();
        SeedEditCommands();
        SeedModes();
        SeedWindows();
        SeedPaintSidebar();
        SeedMeshesSidebar();
        SeedLightingSidebar();
        SeedSettingsSidebar();
        SeedGestures();
    }

    /// <summary>
    /// Gestures are here so the search finds them - "what was that shortcut" needs the same
    /// words wherever you type.
    /// </summary>
    private void SeedGestures()
    {
        // Repeats Seed's null check here; the other category methods rely on Seed's check alone.
        if (registry == null) return;
        // No action is passed, so Add substitutes the default, and choosing this entry highlights
        // the "scroll-speed-slider" element.
        Add("Wheel Speed", "How far one scroll notch goes - camera zoom and the Ctrl+scroll model spin.",
            "scroll wheel speed zoom sensitivity notch faster slower mouse",
            "Settings > SCROLL WHEEL > Wheel Speed", null, "scroll-speed-slider");
        // Calls Register directly with no action, no element and no tool value. Going through Add
        // would have substituted a reveal action, which this entry has no element for.
        registry.Register("Spin Model On Screen",
            "Turn the model in the plane of the screen: Ctrl+scroll anywhere in the 3D viewport, "
            + "or drag the middle button sideways. Right / wheel-up = clockwise. "
            + "Hold Shift for the fine, slow rate.",
            "rotate spin roll twist ctrl scroll middle drag orientation screen space shift slow fine",
            "3D viewport gesture", null, null, null);
    }

    /// <summary>
    /// Registers one entry and returns what Register returns, so callers such as DiagnosisEntry can
    /// adjust it further. When invoke is null, a closure that reveals revealElement takes its
    /// place. revealElement is also stored on the entry in either case, and the tool value is
    /// always null here.
    /// </summary>
    public FeatureEntry Add(string name, string desc, string keys, string loc,
                            System.Action invoke, string revealElement)
    {
        // The fallback closure captures revealElement from this call and reads the revealer field
        // only when run, so every section entry gets its own target.
        return registry.Register(name, desc, keys, loc,
            invoke != null ? invoke : (() =>
            {
                // A null revealer makes the default action a silent no-op.
                if (revealer != null) revealer.RevealElement(revealElement);
            }),
            revealElement, null);
    }

    /// <summary>
    /// Registers a dock tool with a fixed location text, no reveal element and the given toolValue.
    /// Unlike Add, it substitutes no default for a null invoke and returns nothing, so tool entries
    /// cannot be given a revealPrepare.
    /// </summary>
    public void AddTool(string name, string desc, string keys, string toolValue, System.Action invoke)
    {
        // toolValue goes in the seventh slot, which Add always leaves null.
        registry.Register(name, desc, keys, "Tool dock (left edge)", invoke, null, toolValue);
    }

    /// <summary>
    /// Builds the location from the sidebar label and the entry name, for example "Paint sidebar" +
    /// " &gt; " + "Brush Settings" gives "Paint sidebar &gt; Brush Settings". Passing no action
    /// means activation falls to Add's default, which reveals sectionId.
    /// </summary>
    public void AddSection(string name, string desc, string keys, string sidebarLabel, string sectionId)
    {
        Add(name, desc, keys, sidebarLabel + " > " + name, null, sectionId);
    }

    /// <summary>
    /// Activates a button by sending a NavigationSubmit event straight at it, which is what a
    /// real activation does, with no pointer involved.
    /// </summary>
    public System.Action ClickButton(string buttonName)
    {
        // The closure looks the button up each time it runs, so a button created or rebuilt after
        // seeding is still found, and a missing one only logs a warning.
        return () =>
        {
            // Before the document or its visual tree exists there is nothing to search, so the
            // action quietly returns.
            if (uiDocument == null || uiDocument.rootVisualElement == null) return;
            // Q returns the first Button descendant whose name matches, so two buttons sharing a
            // name would leave the later one unreachable here.
            var btn = uiDocument.rootVisualElement.Q<Button>(buttonName);
            if (btn == null)
            {
                Debug.LogWarning("[FeatureRegistrySeeder] Button not found: " + buttonName);
                return;
            }
            // The event comes from UI Toolkit's pool; the using block disposes it after dispatch,
            // which returns it to the pool.
            using (var e = NavigationSubmitEvent.GetPooled())
            {
                // The target is set before SendEvent so the submit is dispatched to this button
                // instead of an arbitrary element.
                e.target = btn;
                btn.SendEvent(e);
            }
        };
    }

    // -------------------------------------------------------------------------- tools

    private void SeedTools()
    {
        // Each tool entry passes the dock value string as toolValue, and its action calls the
        // matching ToolsPanel selector after checking toolsPanel at run time.
        AddTool("Brush", "Paint on the model with the current color, brush and texture.",
            "paint draw color", "brush", () => { if (toolsPanel != null) toolsPanel.SelectBrush(); });
        AddTool("Text Decal", "Paint text onto the surface (Create Text Stamp opens the text window).",
            "font letters words type", "text", () => { if (toolsPanel != null) toolsPanel.SelectText(); });
        AddTool("Eraser", "Erase paint from the active layer.",
            "remove delete rub", "eraser", () => { if (toolsPanel != null) toolsPanel.SelectEraser(); });
        AddTool("Eyedropper", "Pick a color from the model surface.",
            "color picker sample", "eyedropper", () => { if (toolsPanel != null) toolsPanel.SelectEyedropper(); });
        AddTool("Line", "Draw straight lines between clicks.",
            "straight segment ruler", "line", () => { if (toolsPanel != null) toolsPanel.SelectLine(); });
        AddTool("Fill (Paint Bucket)",
            "Flood fill: Color floods the visible surface, Geometry fills the clicked piece, Poly fills whole triangles.",
            "bucket flood color geometry poly", "seedfill", () => { if (toolsPanel != null) toolsPanel.SelectSeedFill(); });
        AddTool("Region Fill", "Lasso a screen area, resize it, then fill it.",
            "lasso area select shape", "region", () => { if (toolsPanel != null) toolsPanel.SelectRegionFill(); });
        AddTool("Clone Stamp", "Copy paint from one part of the surface to another.",
            "duplicate copy clone", "stamp", () => { if (toolsPanel != null) toolsPanel.SelectStamp(); });
        AddTool("Mirror Brush", "Paint on both sides of the symmetry plane at once.",
            "symmetry both sides reflect", "mirror", () => { if (toolsPanel != null) toolsPanel.SelectMirror(); });
        // Blur, Smudge and Sharpen all register the same tool value "blur" and differ only in
        // which selector their action calls.
        AddTool("Blur Brush", "Soften paint under the brush (Smudge and Sharpen share this dock slot).",
            "soften smooth", "blur", () => { if (toolsPanel != null) toolsPanel.SelectBlur(); });
        AddTool("Smudge Brush", "Drag paint under the brush (in the Blur slot; switch in the top toolbar).",
            "drag smear finger", "blur", () => { if (toolsPanel != null) toolsPanel.SelectSmudge(); });
        AddTool("Sharpen Brush", "Accentuate paint under the brush (in the Blur slot; switch in the top toolbar).",
            "crisp detail enhance", "blur", () => { if (toolsPanel != null) toolsPanel.SelectSharpen(); });
        AddTool("Dirt", "Grime that settles into crevices under the brush; Dirt All grimes the whole model.",
            "grime dirty cavity weathering", "dirt", () => { if (toolsPanel != null) toolsPanel.SelectDirt(); });
        AddTool("Spray Can", "Hold to spray a stream of scattered dabs at the surface.",
            "airbrush spray paint splatter", "spray", () => { if (toolsPanel != null) toolsPanel.SelectSpray(); });
        AddTool("Wear (Reveal Metal)",
            "Chip through the paint to bare metal - writes metallic and roughness as well as color.",
            "chip scratch damage metal pbr weathering", "wear", () => { if (toolsPanel != null) toolsPanel.SelectWear(); });

        // No dock button - reached with the modifier key / the OPTIONS BAR.
        Add("Straight Line (Shift+Click)",
            "Shift+click while painting connects a straight run of dabs from the last point you "
            + "painted to the click, using the current brush, size, spacing and texture.",
            "shift line straight connect polyline segment", "Hold Shift and click while painting",
            () => { if (toolsPanel != null) toolsPanel.SelectBrush(); }, null);
        // These two gesture entries, like the straight-line entry before them, go through Add
        // instead of AddTool, which gives them a free-text location and no tool value. Their
        // action selects the Brush tool, and no reveal element is passed.
        Add("Constrain Stroke To An Axis (Shift+Drag)",
            "Hold Shift BEFORE you press and the stroke is locked to one screen axis - horizontal "
            + "or vertical, whichever you move first.",
            "shift constrain axis horizontal vertical straight lock",
            "Hold Shift, then press and drag",
            () => { if (toolsPanel != null) toolsPanel.SelectBrush(); }, null);
        // An explicit action is given, so the default reveal is not used. The
        // "paint-opacity-slider" name is still stored on the entry as its reveal element.
        Add("Paint See-Through (Transparency)",
            "Flag a mesh Transparent in the MESHES list, then the colour popup's Opacity slider "
            + "sets how see-through the brush paints - 1.00 is solid, 0 punches a hole. The colour "
            + "still goes down at full strength.",
            "transparent transparency alpha see through hole glass window opacity punch",
            "Mesh row > Transparent, then Paint Color > Opacity",
            () => { if (toolsPanel != null) toolsPanel.SelectBrush(); }, "paint-opacity-slider");

        // Light and Focus follow the same AddTool pattern, each with its own tool value.
        AddTool("Ghosting", "Hide meshes so you can paint behind them.",
            "hide transparent behind xray", "ghost", () => { if (toolsPanel != null) toolsPanel.SelectGhosting(); });
        AddTool("Light", "Position the key light by dragging on the model.",
            "lighting sun lamp direction", "light", () => { if (toolsPanel != null) toolsPanel.SelectLight(); });
        AddTool("Focus", "Camera focus, show one mesh, pick bottom.",
            "camera frame isolate zoom", "focus", () => { if (toolsPanel != null) toolsPanel.SelectFocus(); });
        // Registers tool value "diagnostic", the same tool OpenDiagnosisKey selects before opening
        // the key window.
        AddTool("Info (Mesh Readout)",
            "Read the mesh under the cursor: name, UVs, layers, and why it will or will not paint; click to pin.",
            "diagnostic inspect uv why not painting debug", "diagnostic",
            () => { if (toolsPanel != null) toolsPanel.SelectDiagnostic(); });
        // The action selects the tool directly, while the reveal element points at the Masking
        // Tape top-bar button, the same one the Masking Tape window entry clicks.
        Add("Select Connected", "Select the edge-connected piece you click (the Masking Tape click gesture).",
            "connected piece island mask", "Masking Tape window",
            () => { if (toolsPanel != null) toolsPanel.SelectConnectedSelect(); }, "tape-btn");

        // The diagnosis buttons live in a popup, so the reveal opens it first and then pulses
        // the button.
        DiagnosisEntry(Add("Diagnostic Paint", "Run the five whole-model checks and read what "
            + "every color on the model means. Drag it anywhere; it remembers where you put it.",
            "diagnosis diagnostic paint key legend colors checks window map what does this mean",
            "Info tool > options bar", OpenDiagnosisKey, "diagnosis-key-btn"));

        // Each diagnosis entry uses OpenDiagnosisKey as its action and, through DiagnosisEntry, as
        // its reveal preparation too. Choosing the entry or revealing its button both bring the
        // key window up first.
        DiagnosisEntry(Add("Paint Issues", "Check every polygon and paint the faults onto a "
            + "Diagnosis layer - bad geometry red, missing UVs magenta, UV overlap orange, "
            + "flipped faces cyan, open edges yellow.",
            "diagnose problems broken degenerate non-manifold overlap flipped normals unmapped red",
            "Diagnostic Paint window", OpenDiagnosisKey, "paint-issues-btn"));
        DiagnosisEntry(Add("Paint Hidden", "Mark black every polygon where some or all of the "
            + "painted area cannot be seen from outside, so you stop spending texture on it.",
            "interior inside unseen occluded invisible black wasted texture buried partly",
            "Diagnostic Paint window", OpenDiagnosisKey, "paint-hidden-btn"));
        DiagnosisEntry(Add("Paint Unlit", "Mark every polygon no light in the scene reaches - it "
            + "turns away from every light or sits in shadow, so detail painted there is never read.",
            "light lighting dark shadow ambient unlit black key",
            "Diagnostic Paint window", OpenDiagnosisKey, "paint-unlit-btn"));
        DiagnosisEntry(Add("Paint Unpainted", "The did-I-miss-a-spot check: marks in green every "
            + "polygon no paint layer has ever written a texel of.",
            "missed spot gap coverage untouched original texture green",
            "Diagnostic Paint window", OpenDiagnosisKey, "paint-unpainted-btn"));
        DiagnosisEntry(Add("Paint Texel Density", "Heat map of how many texture pixels cover one "
            + "unit of surface - blue is stretched thin and will look blurry, red is dense.",
            "resolution texel density stretched blurry soft heat map uv scale wasted pixels",
            "Diagnostic Paint window", OpenDiagnosisKey, "paint-density-btn"));
        DiagnosisEntry(Add("Paint Flipped Normals", "Mark in cyan every face whose winding disagrees "
            + "with its own vertex normals, so it shades as if it faced the other way. Experimental - "
            + "it can be wrong in both directions, so treat what it marks as a lead.",
            "flipped normals inverted inside out backwards winding reversed mirrored negative scale cyan",
            "Diagnostic Paint window", OpenDiagnosisKey, "paint-flipped-btn"));
        DiagnosisEntry(Add("Paint One-Sided Polygons", "Mark in yellow every polygon on an edge "
            + "that is not shared by exactly two faces - a hole, a border, or a fin. Normal on a "
            + "game mesh; it matters for printing, booleans and solid exports.",
            "one sided single sided open edge hole border non-manifold not closed watertight solid print yellow",
            "Diagnostic Paint window", OpenDiagnosisKey, "paint-one-sided-btn"));
        DiagnosisEntry(Add("Clear Diagnosis", "Put the model back after a check: the Diagnosis layer "
            + "goes solid white and the markings drawn on the mesh are removed. Does not delete "
            + "the layer.",
            "clear reset white remove diagnosis markings undo check tidy",
            "Diagnostic Paint window", OpenDiagnosisKey, "diagnosis-clear-btn"));
    }

    // The buttons are in a popup that shows only while the floater is open, so the search click
    // has to make the window visible first or there is nothing on screen to pulse.
    private void DiagnosisEntry(FeatureEntry entry)
    {
        // The null check guards against Register returning no entry; in that case nothing is
        // attached.
        if (entry != null) entry.revealPrepare = OpenDiagnosisKey;
    }

    private void OpenDiagnosisKey()
    {
        // Selects the Info tool before opening the key window, and either step is skipped when its
        // reference is null, so with no toolsPanel the window still opens.
        if (toolsPanel != null) toolsPanel.SelectDiagnostic();
        if (diagnosisKeyWindow != null) diagnosisKeyWindow.Open();
    }

    // -------------------------------------------------------------------------- file / edit

    private void SeedFileCommands()
    {
        // File commands pair an action on the owning controller with the element that launches it
        // in the UI. Several entries share one reveal element when they start from the same
        // control.
        Add("New / Clear Everything", "Wipe the scene and start over (asks first).",
            "new project clear close wipe reset", "Meshes sidebar > MESH ACTIONS",
            () => { if (meshPanel != null) meshPanel.ClearFromMenu(); }, "section-mesh-actions");
        // ImportModel runs when the entry is chosen, and the reveal points at the top-bar model
        // button.
        Add("Open Model (Import)", "Import a mesh file - FBX, OBJ, glTF, USD and more (Ctrl+I).",
            "import load fbx obj gltf usd mesh file", "Top bar > Model...",
            () => { if (appManager != null) appManager.ImportModel(); }, "mesh-btn");
        // Open Project and Projects Window both reveal "projects-btn" but call different methods:
        // OpenFromDialog goes straight to a file dialog, while Open shows the projects panel.
        Add("Open Project", "Open a .mpaint project folder or a .mpaintz project file. Ctrl/Cmd+O.",
            "load mpaint mpaintz folder file open ctrl+o cmd+o shortcut", "Top bar > Projects...",
            () => { if (projectsPanel != null) projectsPanel.OpenFromDialog(); }, "projects-btn");
        Add("Projects Window (Recent)", "Recent projects and in-app projects.",
            "recent history mpaint", "Top bar > Projects...",
            () => { if (projectsPanel != null) projectsPanel.Open(); }, "projects-btn");
        // SaveCurrentOrOpen is the one action here that may either save straight away or prompt
        // for a location, depending on whether the project has one.
        Add("Save Project", "Save the open project in place, or ask where to put it the first time. "
            + "Only the parts that changed are rewritten, so a big model saves quickly. Ctrl/Cmd+S.",
            "save mpaint fast incremental ctrl+s cmd+s shortcut", "Top bar > save button",
            () => { if (projectsPanel != null) projectsPanel.SaveCurrentOrOpen(); },
            "project-save-btn");
        Add("Save Project As", "Save to a new location, choosing a .mpaint folder or a single "
            + ".mpaintz file in the dialog's type dropdown.",
            "save as copy mpaint mpaintz folder zip format ctrl+shift+s cmd+shift+s shortcut",
            "Top bar > save button caret",
            () => { if (projectsPanel != null) projectsPanel.SaveAs(); }, "project-save-caret-btn");
        // Both texture export entries call saveDialog.Show and reveal "section-file"; they differ
        // only in text and keywords.
        Add("Save Images (Export Textures)", "Save the painted texture as PNG - all or one submesh, merged or separate layer files.",
            "export png texture save images composite", "Meshes sidebar > FILE",
            () => { if (saveDialog != null) saveDialog.Show(); }, "section-file");
        Add("Keep Saving To This File (Export Link)",
            "Tie the texture export to one file so later exports - and every project Save - "
            + "overwrite it with no dialog. On by default.",
            "export link overwrite same file re-export update png keep saving",
            "Export Texture Settings dialog > tick box",
            () => { if (saveDialog != null) saveDialog.Show(); }, "section-file");
        // This entry goes through the export window controller and reveals the caret beside the
        // export button, not the FILE section.
        Add("Export As... (change the export file)",
            "Reopen Export Texture Settings and point the texture export at a different file or options.",
            "export as change destination file name folder texture settings caret",
            "Top bar > export button caret",
            () => { if (exportWindow != null) exportWindow.ExportAs(); }, "tb-export-caret-btn");
        Add("Open Reference Image", "Load an image into a floating reference window (Ctrl+R).",
            "reference photo picture load import", "Paint sidebar > REFERENCES",
            () => { if (referenceImages != null) referenceImages.AddReferenceImage(); }, "section-refs");
        // Reuses the reference-image action and element of Open Reference Image, so this entry
        // exists to make the format names findable.
        Add("Open TGA, TIFF, PSD, EXR, HDR or BMP",
            "Open an image in any of 10 formats - PNG, JPG, TGA, TIF/TIFF, PSD, EXR, HDR, BMP. The "
            + "same list works in every image dialog: references, brush tips, textures, PBR material "
            + "sets, the skybox and drag-and-drop. PSD opens FLAT (the merged composite, no layers); "
            + "EXR and HDR are tone-mapped to 8-bit, so an HDRI is a paintable image and not scene "
            + "lighting.",
            "tga targa tiff tif psd photoshop exr openexr hdr hdri radiance bmp bitmap image format import open load texture picture file 16-bit float layered composite",
            "Any image dialog - Paint sidebar > REFERENCES, BRUSHES, TEXTURES, PBR, Skybox",
            () => { if (referenceImages != null) referenceImages.AddReferenceImage(); }, "section-refs");
        // Every starter and export entry from here on reveals "mesh-btn", while its action calls
        // its own controller.
        Add("New Roblox R6 Avatar", "Start a paintable Roblox R6 avatar.",
            "roblox r6 avatar starter", "File menu / starters",
            () => { if (robloxAvatar != null) robloxAvatar.OpenAvatar(); }, "mesh-btn");
        Add("New Roblox R15 Avatar", "Start a paintable Roblox R15 avatar (15-part rig).",
            "roblox r15 avatar starter rig", "File menu / starters",
            () => { if (r15Avatar != null) r15Avatar.OpenAvatar(); }, "mesh-btn");
        Add("Export Roblox Clothing", "Export the painted avatar as Roblox clothing templates.",
            "roblox shirt pants template export", "File menu / export",
            () => { if (robloxExportDialog != null) robloxExportDialog.Show(); }, "mesh-btn");
        Add("Export Roblox R15", "Export the painted R15 avatar parts.",
            "roblox r15 export body kit", "File menu / export",
            () => { if (r15ExportDialog != null) r15ExportDialog.Show(); }, "mesh-btn");
        Add("New Skybox", "Start a paintable skybox (paint the sky from inside).",
            "sky skybox panorama starter environment", "File menu / starters",
            () => { if (skybox != null) skybox.OpenSkybox(); }, "mesh-btn");
        Add("Export Skybox", "Export the painted sky - six faces or one panorama.",
            "sky skybox export panorama equirect", "File menu / export",
            () => { if (skyboxExporter != null) skyboxExporter.ExportSkybox(); }, "mesh-btn");
    }

    private void SeedEditCommands()
    {
        // Undo and Redo go through the keyboard shortcut component, so the search runs the same
        // path as the key press.
        Add("Undo", "Undo the last paint action (Ctrl+Z).",
            "back revert ctrl z", "Viewport > undo arrow",
            () => { if (shortcuts != null) shortcuts.Undo(); }, "undo-btn");
        Add("Redo", "Redo the last undone action (Ctrl+Y / Ctrl+Shift+Z).",
            "forward again ctrl y", "Viewport > redo arrow",
            () => { if (shortcuts != null) shortcuts.Redo(); }, "redo-btn");
        Add("Copy Merged to Clipboard", "Copy the painted merged texture to the OS clipboard.",
            "clipboard copy image texture", "Edit menu / UV panel",
            () => { if (copyImage != null) copyImage.CopyResultToClipboard(); }, "uvmap-btn");
        // Both references must be present. The active layer index is read when the action runs, so
        // the layer copied is the one active at that moment, not at seeding.
        Add("Copy Layer to Clipboard", "Copy the active layer's pixels to the OS clipboard.",
            "clipboard copy layer", "Meshes sidebar > LAYERS",
            () => { if (copyImage != null && layerManager != null) copyImage.CopyLayerToClipboard(layerManager.GetActiveLayerIndex()); }, "section-layers");
        // TryPasteImage decides between a new plane and a reference; this entry only triggers it.
        Add("Paste Image", "Paste a clipboard image (Ctrl+V) - becomes a paintable plane in an empty scene, a reference otherwise.",
            "clipboard paste ctrl v image", "Viewport > paste button",
            () => { if (pasteImage != null) pasteImage.TryPasteImage(); }, "paste-btn");
    }

    private void SeedModes()
    {
        // Each mode entry passes one ModeController.UIMode value and reveals the matching mode
        // pill button.
        Add("Paint Mode", "The paint sidebar: brush settings, brushes, textures, references.",
            "mode sidebar brush", "Top bar > mode pill",
            () => { if (modeController != null) modeController.SetMode(ModeController.UIMode.Paint); }, "paint-mode-btn");
        Add("Meshes Mode", "The meshes sidebar: file, meshes, layers, PBR, orientation, actions.",
            "mode sidebar model", "Top bar > mode pill",
            () => { if (modeController != null) modeController.SetMode(ModeController.UIMode.Meshes); }, "meshes-mode-btn");
        Add("Lighting Mode", "The lighting sidebar: lights, shadows, material, bakes.",
            "mode sidebar light", "Top bar > mode pill",
            () => { if (modeController != null) modeController.SetMode(ModeController.UIMode.Lighting); }, "lighting-mode-btn");
        Add("Settings Mode", "The settings sidebar: UI, input, folders, license, updates.",
            "mode sidebar preferences options user", "Top bar > mode pill",
            () => { if (modeController != null) modeController.SetMode(ModeController.UIMode.Settings); }, "settings-mode-btn");
    }

    // -------------------------------------------------------------------------- windows / views

    private void SeedWindows()
    {
        // SetOpen(true) only opens the window, so choosing the entry twice leaves it open; the
        // Welcome Window entry calls Toggle instead.
        Add("Mesh Tools Window", "Diagnosis, UV rebuild and repair tools for the loaded meshes.",
            "repair fix uv rebuild diagnose flask", "Top bar > flask button",
            () => { if (meshToolsWindow != null) meshToolsWindow.SetOpen(true); }, "mesh-tools-btn");
        // ReloadNow is called directly, and the reveal points at the reload button inside Mesh
        // Tools.
        Add("Reload Model", "Re-read the model file from disk and carry your painting onto the edited mesh.",
            "reload refresh model changed lightwave blender edit update re-import live link watch",
            "Mesh Tools > Reload Model (and the status bar prompt)",
            () => { if (modelReloadController != null) modelReloadController.ReloadNow(); },
            "mesh-tools-reload-btn");
        Add("PhotoPBR (Photo Material)", "Turn one photo into a full material - color, normal, roughness, metallic, AO, height - on the model.",
            "photo material pbr texture generate maps", "Settings sidebar > PHOTOPBR",
            () => { if (photoMaterialWindow != null) photoMaterialWindow.Show(); }, "photo-material-launch-btn");
        // Entries without a controller reference use ClickButton with the same name they reveal,
        // so the action and the highlight target the same button.
        Add("Photo To Mesh (PhotoMesh)", "Build a 3D relief mesh from a photo.",
            "photo mesh 3d relief depth generate", "Settings sidebar > PHOTOPBR",
            ClickButton("photo-mesh-launch-btn"), "photo-mesh-launch-btn");
        Add("Console Window", "The app log: warnings and errors, with copy.",
            "log errors warnings debug output", "Settings sidebar > CONSOLE",
            () => { if (consoleWindow != null) consoleWindow.Open(); }, "section-console");
        Add("Welcome Window", "The intro window: news, links, docs, tutorials.",
            "about intro start news help docs", "Top bar > brand logo",
            () => { if (welcomeWindow != null) welcomeWindow.Toggle(); }, "brand-logo");
        // Screenshot, Masking Tape, UV panel, Animation Transport, Controls Legend and bug report
        // all work through ClickButton, as does Photo To Mesh.
        Add("Screenshot", "Capture the viewport - stills, depth maps, Facebook 3D.",
            "capture picture camera export image", "Top bar > camera button",
            ClickButton("screenshot-btn"), "screenshot-btn");
        Add("Masking Tape", "Protect areas from paint with tape; click selects connected pieces.",
            "mask tape protect select region", "Top bar > tape button",
            ClickButton("tape-btn"), "tape-btn");
        Add("UV / Texture Panel", "Toggle the docked UV map and texture panel.",
            "uv map texture panel 2d", "Viewport > UV button (top left)",
            ClickButton("uvmap-btn"), "uvmap-btn");
        Add("Animation Transport", "Play the model's animations while painting.",
            "animate play clip pose", "Viewport > animation button",
            ClickButton("anim-btn"), "anim-btn");
        // Shares "anim-btn" as its reveal element with Animation Transport, but its action opens
        // the loader's file dialog instead of clicking the button.
        Add("Load Animation...", "Load an animation file onto the rigged model already on screen.",
            "animation import fbx clip take rig bones motion walk",
            "Viewport > animation button > Load...",
            () => { if (animationLoader != null) animationLoader.OpenFileDialog(); }, "anim-btn");
        Add("Controls Legend", "The mouse and keyboard controls popover.",
            "help keys mouse camera controls", "Viewport > ? button (bottom left)",
            ClickButton("help-button"), "help-button");
        Add("Report a Bug / Request a Feature", "Send a screenshot and note to the developer, anonymously.",
            "bug feedback feature request problem", "Viewport > ! button (bottom left)",
            ClickButton("bug-report-button"), "bug-report-button");
    }

    // -------------------------------------------------------------------------- sidebar sections

    private void SeedPaintSidebar()
    {
        // The sidebar label is kept in one local and reused as the location prefix for every
        // section entry in this method.
        string s = "Paint sidebar";
        AddSection("Brush Settings", "Size, opacity, hardness and the other brush controls.",
            "size opacity hardness flow", s, "section-brush-settings");
        // Uses Add to point at a single control, not a section, so the location is built by hand
        // from the label plus " > Brush Settings", and no action is passed.
        Add("Stick To Surface",
            "Wrap or Smooth - whether a stroke bends around curves the way the hover preview "
            + "shows, or stays a smooth ribbon inside the cursor.",
            "wrap smooth curve curvature preview mismatch does not match ribbon stroke renderer",
            s + " > Brush Settings", null, "stick-surface-seg");
        AddSection("Steepness Angle", "Limit painting by surface steepness.",
            "angle slope limit mask", s, "section-brush-angle");
        AddSection("Depth Paint",
            "Lock a drag stroke to the depth it started at, so paint cannot jump a ridge onto the surface behind it.",
            "depth lock distance occlude behind ridge fold terrain overlay projection clamp",
            s, "section-depth-paint");
        // As with every AddSection call, choosing this entry reveals its section id through Add's
        // default action.
        AddSection("Seam Fix", "Hide UV seam artifacts in strokes.", "seam uv gap artifact", s, "section-seamfix");
        AddSection("Brushes", "The brush shape library - pick or import brush tips.",
            "brush shapes tips library stamps", s, "section-stamps");
        AddSection("Textures", "Patterns the brush paints with - tiling and tile size live here.",
            "pattern tile tiling material", s, "section-textures");
        AddSection("References", "Floating reference image windows.", "reference image photo window", s, "section-refs");
        AddSection("Live Regions", "Regions that keep projecting a reference onto the model.",
            "region projection reference live", s, "section-live-regions");
    }

    private void SeedMeshesSidebar()
    {
        // The FILE and Mesh Actions sections reuse ids already revealed by earlier file command
        // entries.
        string s = "Meshes sidebar";
        AddSection("File", "Import, export and project file actions.", "import export save load", s, "section-file");
        AddSection("Meshes", "Every mesh in the scene - visibility, transparency, selection.",
            "list visibility hide transparency submesh", s, "section-meshes");
        AddSection("Layers", "Paint layers - add, delete, reorder, blend, opacity.",
            "layer stack blend opacity merge", s, "section-layers");
        AddSection("PBR", "PBR display and channels - metallic, roughness and friends.",
            "metallic roughness display channels material", s, "section-pbr");
        AddSection("Mesh Orientation", "Rotate the model upright - pick bottom, rotate, reset.",
            "rotate upright bottom flip", s, "section-mesh-orientation");
        AddSection("Normal Smoothing", "Smooth or split the model's shading normals.",
            "smooth flat shading normals", s, "section-normal-smooth");
        AddSection("Mesh Actions", "Clear, combine, unwrap and export operations.",
            "clear combine unwrap rebuild export", s, "section-mesh-actions");
    }

    private void SeedLightingSidebar()
    {
        // Every Lighting sidebar entry is a section reveal with no action of its own.
        string s = "Lighting sidebar";
        AddSection("Ambient Light", "The even fill light's color and strength.",
            "fill color strength", s, "section-ambient");
        AddSection("Key Light", "The main light's color and strength.",
            "main sun color strength", s, "section-keylight");
        AddSection("Key Light Direction", "Aim the main light.",
            "direction angle aim sun", s, "section-light-direction");
        AddSection("Key Light Shadows", "Shadows on or off, and how soft.",
            "shadow soft hard", s, "section-shadows");
        AddSection("Base Material", "The unpainted surface's base look.",
            "material default surface", s, "section-base-material");
        AddSection("Clay Preview", "View the model as untextured clay.",
            "clay matcap preview sculpt", s, "section-clay-preview");
        AddSection("Environment", "Background and environment settings.",
            "background sky environment", s, "section-environment");
        AddSection("Ambient Occlusion Bake", "Bake AO shading into a paint layer.",
            "ao bake occlusion shading", s, "section-ambient-occlusion");
        AddSection("Edge Wear Bake", "Bake worn edges into a paint layer.",
            "wear edges bake weathering", s, "section-edge-wear");
        AddSection("Smart Wear Bake", "Curvature-aware wear baking.",
            "wear curvature bake weathering smart", s, "section-smart-wear");
        AddSection("Bake From High-Poly", "Bake normals from a dense mesh onto a low one.",
            "normal bake high poly lod", s, "section-hpbake");
        AddSection("Break-Up Noise Bake", "Bake subtle noise to break up flat color.",
            "noise variation bake grain", s, "section-breakup");
    }

    private void SeedSettingsSidebar()
    {
        // Every Settings sidebar entry is likewise a section reveal; the last one shares
        // "section-console" with the Console Window entry.
        string s = "Settings sidebar";
        AddSection("UI Scale", "Make the whole interface bigger or smaller.",
            "interface size zoom scale dpi", s, "section-ui-scale");
        AddSection("Interface Color", "The accent color the UI is tinted with.",
            "accent theme color tint hue", s, "section-interface-color");
        AddSection("Scroll Wheel", "What the scroll wheel controls - zoom or brush size.",
            "mouse wheel zoom brush size", s, "section-scroll");
        AddSection("Rotation Style", "How dragging rotates the camera.",
            "camera orbit turntable trackball", s, "section-rotation-style");
        AddSection("Viewport Guide", "Aspect-ratio frame overlay - TikTok, portrait, custom.",
            "frame aspect ratio overlay tiktok guide", s, "section-viewport-guide");
        AddSection("Brush Sliders", "The floating brush size and opacity sliders.",
            "sliders viewport size opacity", s, "section-brush-sliders");
        AddSection("Brush Cursor", "How the brush cursor is drawn.",
            "cursor reticle circle pointer", s, "section-brush-cursor");
        AddSection("PhotoPBR Settings", "Photo-to-material and photo-to-mesh launch buttons.",
            "photo material mesh pbr launch", s, "section-photo-material");
        AddSection("Hover Info", "Name the mesh under the cursor and why it will or will not paint.",
            "hover readout why not painting info", s, "section-hover-info");
        AddSection("Mesh Selection", "Auto-select behavior when clicking meshes.",
            "auto select click pick", s, "section-auto-select");
        AddSection("Pen / Tablet", "Stylus and pen tablet input settings.",
            "stylus wacom pressure tablet pen", s, "section-pen-input");
        AddSection("Default Folders", "Where file dialogs open by default.",
            "folder path directory location", s, "section-default-folders");
        AddSection("Orientation Gizmo", "The corner orientation cube's settings.",
            "gizmo cube corner axis", s, "section-gizmo");
        AddSection("License", "Registration and license status.", "register key activation buy", s, "section-license");
        AddSection("Software Update", "Check for a newer MechaPaint.", "update version new check download", s, "section-update");
        // Shares its element id with the Console Window entry, but with no action it only
        // highlights the section, whereas that entry opens the window.
        AddSection("Console", "Open the log console; warning and error counts.", "log errors warnings debug", s, "section-console");
    }

}
