using System;
using System.Collections.Generic;
using System.IO;
using TriLibCore.SFB;
using UnityEngine;
using UnityEngine.UIElements;

// NEW PROJECT WINDOW. Offers the ways to start a project: clear the scene, start
// from the clipboard, import files through the native file picker, or load one of
// the built-in shapes, avatars and painters.
public class NewProjectWindowController : MonoBehaviour
{
    // ---- Wiring ------------------------------------------------------------

    public AppManager        appManager;
    public ModelImporter     modelImporter;
    public PaintEngine       paintEngine;
    public ReferenceImageController referenceImages; // image-reference layers
    public ClipboardStarterController clipboardStarter; // routes dropped images
    public AbrImporter       abrImporter;      // Photoshop brushes -> stamps
    public StampsPanel       stampsPanel;      // refresh after an import
    public StampsWindowController stampsWindow;
    public ToolsPanel        toolsPanel;

    // Left empty, the theme is found at runtime.
    public UIThemeController  theme;
    public PolytoriaAvatarController polytoriaAvatar;
    public RobloxAvatarController    robloxAvatar;
    public RobloxR15AvatarController r15Avatar;
    public RobloxDynamicHeadController dynamicHead;
    public GrassController          grass;
    public SkyboxController         skybox;
    public MechaPaint.SpherePainter.SphericalPainterController spherical;
    public PhotoMeshWindowController photoMeshWindow;

    // ---- Last import tally -------------------------------------------------
    [HideInInspector] public int lastModelCount;
    [HideInInspector] public int lastImageCount;
    [HideInInspector] public int lastBrushFileCount;
    [HideInInspector] public int lastSkippedCount;

    // The file types the Import dialog lists. Files with any other extension are
    // still probed as images during the import.
    public string[] modelExtensions  =
        new string[] { "fbx", "obj", "lwo", "gltf", "glb", "stl", "ply", "3mf", "usd", "usda", "usdc" };
    public string[] imageExtensions = ImageFileExtensions.All;
    public string[] brushExtensions  = new string[] { "abr" };

    private static readonly int BaseMapId = Shader.PropertyToID("_BaseMap");
    private static readonly int MainTexId = Shader.PropertyToID("_MainTex");

    // ---- Runtime state -----------------------------------------------------

    private UIDocument     uiDocument;
    private VisualElement  appRoot;
    private VisualElement  panel;
    private VisualElement  header;
    private Button         closeBtn;

    // Wire whichever action buttons exist.
    private Button clearBtn, clipboardBtn, importBtn,
        squareBtn, boxBtn, sphereBtn, nineSquareBtn,
        polytoriaBtn, robloxBtn, r15Btn, dynamicHeadBtn, grassBtn, skyboxBtn, sphericalBtn, photoMeshBtn;

    private bool open;
    private bool dragging;
    private int  dragPointerId                = -1;
    private bool userMoved;
    private bool wantCenter;

    // Per-import batch state used by RouteImageFile.
    private bool batchHasModel;
    private bool batchMadePlane;

    // Model path whose load should receive a base-image fallback.
    private string pendingBaseImageModelPath = "";

    // ---- Setup -------------------------------------------------------------

    public void Initialize(UIDocument doc, AppManager app)
    {
        uiDocument = doc;
        appManager = app;
        // Inherit the app manager's importer when the Inspector slot was never assigned.
        if (modelImporter == null && appManager != null)
            modelImporter = appManager.modelImporter;

        VisualElement root = uiDocument.rootVisualElement;
        // Falls back to the document root when no element carries the "app" class.
        appRoot = root.Q(null, "app") ?? root;
        panel     = root.Q("newproject-panel");
        header    = root.Q("newproject-panel-header");

        // Close X on the LEFT; the pill toggles.
        closeBtn = WindowChromeButtons.CreateCloseButton(null, "Close the New Project window");
        // Inserted at index 0 so the close button sits at the left end of the header.
        header?.Insert(0, closeBtn);
        var pad = root.Q("newproject-header-pad");
        if (pad != null)
        {
            pad.style.width      = 24;
            pad.style.marginLeft = 0;
        }

        clearBtn        = root.Q<Button>("np-clear-btn");
        clipboardBtn    = root.Q<Button>("np-clipboard-btn");
        importBtn       = root.Q<Button>("np-import-btn");
        squareBtn       = root.Q<Button>("np-square-btn");
        boxBtn          = root.Q<Button>("np-box-btn");
        sphereBtn       = root.Q<Button>("np-sphere-btn");
        nineSquareBtn   = root.Q<Button>("np-ninesquare-btn");
        polytoriaBtn    = root.Q<Button>("np-polytoria-btn");
        robloxBtn       = root.Q<Button>("np-roblox-btn");
        r15Btn          = root.Q<Button>("np-r15-btn");
        dynamicHeadBtn  = root.Q<Button>("np-dynamichead-btn");
        grassBtn        = root.Q<Button>("np-grass-btn");
        skyboxBtn       = root.Q<Button>("np-skybox-btn");
        sphericalBtn    = root.Q<Button>("np-spherical-btn");
        photoMeshBtn    = root.Q<Button>("np-photomesh-btn");

        if (closeBtn    != null) closeBtn.clicked    += () => SetOpen(false);
        if (clearBtn    != null) clearBtn.clicked    += OnClear;
        if (clipboardBtn!= null) clipboardBtn.clicked+= OnClipboard;
        if (importBtn   != null) importBtn.clicked   += OnImport;
        if (squareBtn   != null) squareBtn.clicked   += OnSquare;
        if (boxBtn      != null) boxBtn.clicked      += OnBox;
        if (sphereBtn   != null) sphereBtn.clicked   += OnSphere;
        if (nineSquareBtn != null) nineSquareBtn.clicked += OnNineSquare;
        if (polytoriaBtn!= null) polytoriaBtn.clicked+= OnPolytoria;
        if (robloxBtn   != null) robloxBtn.clicked   += OnRoblox;
        if (r15Btn      != null) r15Btn.clicked      += OnRobloxR15;
        if (dynamicHeadBtn != null) dynamicHeadBtn.clicked += OnDynamicHead;
        if (grassBtn    != null) grassBtn.clicked    += OnGrass;
        if (skyboxBtn   != null) skyboxBtn.clicked   += OnSkybox;
        if (sphericalBtn!= null) sphericalBtn.clicked+= OnSpherical;
        if (photoMeshBtn!= null) photoMeshBtn.clicked+= OnPhotoMesh;

        // The clipboard button wears the paste-board icon (Resources/Icons/paste).
        // If the PNG is missing, SetGlyph puts a readable label back.
        SetGlyph(clipboardBtn, "Icons/paste", "Clipboard");

        // Accent hover treatment, scoped to each action button.
        if (theme == null)
            theme = FindObjectOfType<UIThemeController>(true);
        AccentHoverButton.AttachAll(theme,
            clipboardBtn, importBtn, squareBtn, boxBtn, sphereBtn, nineSquareBtn,
            polytoriaBtn, robloxBtn, r15Btn, dynamicHeadBtn, grassBtn, skyboxBtn, sphericalBtn, photoMeshBtn);

        // Header drag.
        if (header != null)
        {
            header.RegisterCallback<PointerDownEvent>(OnHeaderDown);
            header.RegisterCallback<PointerMoveEvent>(OnHeaderMove);
            header.RegisterCallback<PointerUpEvent>(OnHeaderUp);
        }

        // Self-centering once the panel has a real size.
        if (panel != null)
            panel.RegisterCallback<GeometryChangedEvent>(OnPanelGeometryChanged);

        // TrickleDown lets Escape close the window before a focused child can consume the key.
        appRoot.RegisterCallback<KeyDownEvent>(OnRootKeyDown, TrickleDown.TrickleDown);

        // Unsubscribed again in OnDestroy; without it the importer would keep calling into a
        // destroyed window.
        if (modelImporter != null)
            modelImporter.OnModelLoaded += HandleModelLoaded;

        // The window starts hidden; SetOpen(true) shows it and centers it.
        SetOpen(false);
    }

    void OnDestroy()
    {
        if (modelImporter != null)
            modelImporter.OnModelLoaded -= HandleModelLoaded;
    }

    // ---- Open/close --------------------------------------------------------

    public void Toggle() { SetOpen(!open); }

    public void SetOpen(bool value)
    {
        open = value;
        if (panel != null)
            panel.style.display = open ? DisplayStyle.Flex : DisplayStyle.None;

        if (open) ApplyDefaultPosition();
    }

    void ApplyDefaultPosition()
    {
        if (panel == null || userMoved) return;

        // Center on open until the user has moved the window.
        wantCenter = true;
        CenterPanel();
    }

    void CenterPanel()
    {
        if (panel == null || userMoved || !wantCenter) return;
        var parent = panel.parent;
        if (parent == null) return;

        float pw = panel.layout.width;
        float ph = panel.layout.height;
        float sw = parent.contentRect.width;
        float sh = parent.contentRect.height;
        // Before the first layout pass these sizes are NaN or near zero; centering is left pending
        // and retried from OnPanelGeometryChanged.
        if (float.IsNaN(pw) || float.IsNaN(ph) || pw <= 1f || ph <= 1f || sw <= 1f || sh <= 1f)
            return;

        // Example: a 1920x1080 parent and a 400x300 panel give left 760 and top 390. A panel
        // larger than its parent is pinned at 0.
        panel.style.left = Mathf.Max(0f, (sw - pw) * 0.5f);
        panel.style.top  = Mathf.Max(0f, (sh - ph) * 0.5f);
        // Centering runs once per opening; later geometry changes leave the position alone.
        wantCenter = false;
    }

    void OnPanelGeometryChanged(GeometryChangedEvent evt)
    {
        if (wantCenter) CenterPanel();
    }

    // ---- Header drag (pointer-captured, like other windows) ---------------

    void OnHeaderDown(PointerDownEvent evt)
    {
        // A press on the close button, or on any child of it, must not start a drag.
        if (IsWithin(evt.target as VisualElement, closeBtn)) return;

        dragging     = true;
        dragPointerId = evt.pointerId;
        PointerCaptureHelper.CapturePointer(header, evt.pointerId);
        evt.StopPropagation();
    }

    void OnHeaderMove(PointerMoveEvent evt)
    {
        // Only the pointer that started the drag moves the panel; other pointers are ignored.
        if (!dragging || evt.pointerId != dragPointerId) return;

        Vector2 delta = evt.deltaPosition;
        MovePanelBy(delta.x, delta.y);
        evt.StopPropagation();
    }

    void OnHeaderUp(PointerUpEvent evt)
    {
        if (!dragging || evt.pointerId != dragPointerId) return;

        dragging      = false;
        dragPointerId = -1;
        // The capture is released only if the header still holds it for this pointer.
        if (PointerCaptureHelper.HasPointerCapture(header, evt.pointerId))
            PointerCaptureHelper.ReleasePointer(header, evt.pointerId);
        evt.StopPropagation();
    }

    void MovePanelBy(float dx, float dy)
    {
        if (panel == null) return;

        // Once set, this is never reset, so later openings keep the user's position instead of
        // recentering.
        userMoved = true;

        float left = panel.resolvedStyle.left;
        float top  = panel.resolvedStyle.top;
        // resolvedStyle can be NaN before any style position has been set, so the position falls
        // back to the laid-out one.
        if (float.IsNaN(left)) left = panel.layout.x;
        if (float.IsNaN(top))  top  = panel.layout.y;

        left += dx;
        top  += dy;

        var parent = panel.parent;
        if (parent != null)
        {
            // The panel stays fully inside its parent. Example: parent 1000 wide, panel 400 wide
            // gives left in 0..600.
            float maxLeft = Mathf.Max(0f, parent.contentRect.width  - panel.layout.width);
            float maxTop  = Mathf.Max(0f, parent.contentRect.height - panel.layout.height);
            left = Mathf.Clamp(left, 0f, maxLeft);
            top  = Mathf.Clamp(top,  0f, maxTop);
        }

        panel.style.left = left;
        panel.style.top  = top;
    }

    void OnRootKeyDown(KeyDownEvent evt)
    {
        if (!open) return;
        if (evt.keyCode == KeyCode.Escape)
        {
            SetOpen(false);
            evt.StopPropagation();
        }
    }

    static bool IsWithin(VisualElement node, VisualElement ancestor)
    {
        if (ancestor == null) return false;
        while (node != null)
        {
            if (node == ancestor) return true;
            node = node.parent;
        }
        return false;
    }

    // Replace a button's content with an icon plus its original text as a label.
    // If the icon asset is missing, the button keeps (or gets) a plain text label
    // and a warning is logged.
    private void SetGlyph(Button btn, string iconResource, string fallbackLabel = null)
    {
        if (btn == null) return;

        var icon = Resources.Load<Texture2D>(iconResource);
        if (icon == null)
        {
            // The fallback label is used only when the button has no text of its own; existing
            // text is kept.
            if (string.IsNullOrEmpty(btn.text) && !string.IsNullOrEmpty(fallbackLabel))
            {
                btn.text = fallbackLabel;
                btn.RemoveFromClassList("np-icon-only");
            }

            Debug.LogWarning("[NewProject] Icon '" + iconResource + "' not found; '" + btn.text + "' keeps its plain text label.");
            return;
        }

        string label = btn.text;
        // The text is cleared so it is not drawn a second time next to the Label added below.
        btn.text = string.Empty;

        var glyph = new VisualElement();
        glyph.AddToClassList("np-btn-glyph");
        // The glyph ignores picking so clicks on it reach the button.
        glyph.pickingMode = PickingMode.Ignore;
        glyph.style.backgroundImage = new StyleBackground(icon);
        btn.Add(glyph);

        if (string.IsNullOrEmpty(label))
            return;

        var labelEl = new Label(label);
        labelEl.pickingMode = PickingMode.Ignore;
        btn.Add(labelEl);
    }

    // ---- Actions -----------------------------------------------------------

    void OnClipboard()
    {
        // Every action closes this window first, before the action runs.
        SetOpen(false);
        if (clipboardStarter != null)
            clipboardStarter.TryStartFromClipboard();
        else
            Debug.LogWarning("[NewProject] No ClipboardStarterController wired.");
    }

    public void OnClear()
    {
        SetOpen(false);

        if (appManager == null) return;

        // Confirmation is asked only in the Viewing and Painting states; any other state clears at
        // once.
        if (appManager.currentState == AppManager.AppState.Viewing ||
            appManager.currentState == AppManager.AppState.Painting)
        {
            ShowClearConfirm();
            return;
        }

        appManager.ClearScene();
    }

    void OnSquare()
    {
        SetOpen(false);
        if (appManager != null) appManager.LoadSquare();
    }

    void OnBox()
    {
        SetOpen(false);
        if (appManager != null) appManager.LoadBox();
    }

    void OnSphere()
    {
        SetOpen(false);
        if (appManager != null) appManager.LoadSphere();
    }

    void OnNineSquare()
    {
        SetOpen(false);
        if (appManager != null) appManager.LoadNineSquare();
    }

    void OnPolytoria()
    {
        SetOpen(false);
        if (polytoriaAvatar != null) polytoriaAvatar.OpenAvatar();
    }

    void OnRoblox()
    {
        SetOpen(false);
        if (robloxAvatar != null) robloxAvatar.OpenAvatar();
    }

    void OnRobloxR15()
    {
        SetOpen(false);
        if (r15Avatar != null) r15Avatar.OpenAvatar();
    }

    void OnDynamicHead()
    {
        SetOpen(false);
        if (dynamicHead != null) dynamicHead.OpenDynamicHead();
    }

    void OnGrass()
    {
        SetOpen(false);
        if (grass != null) grass.OpenGrass();
    }

    void OnSkybox()
    {
        SetOpen(false);
        if (skybox != null) skybox.OpenSkybox();
    }

    void OnSpherical()
    {
        SetOpen(false);
        if (spherical != null) spherical.OpenSphericalPainter();
    }

    void OnPhotoMesh()
    {
        SetOpen(false);
        if (photoMeshWindow != null) photoMeshWindow.SetOpen(true);
    }

    void OnImport()
    {
        SetOpen(false);
        // One native file picker for every format the app can load; the import
        // from this window starts a fresh project.
        OpenImportDialog(true);
    }

    public void OpenImportDialog()
    {
        OpenImportDialog(false);
    }

    public void OpenImportDialog(bool startFresh)
    {
        // "All Files" comes first so the picker starts unfiltered; files of any type can still be
        // chosen.
        var filters = new[]
        {
            new ExtensionFilter("All Files",      "*"),
            new ExtensionFilter("3D Models",      modelExtensions),
            new ExtensionFilter("Images",         imageExtensions),
            new ExtensionFilter("Photoshop Brushes", brushExtensions)
        };

        string modelsFolder = UserPreferences.GetModelsFolder();
        // The preference may hold a file path rather than a folder; in that case the picker opens
        // in that file's folder.
        if (!string.IsNullOrEmpty(modelsFolder) && File.Exists(modelsFolder))
            modelsFolder = Path.GetDirectoryName(modelsFolder);

        IList<ItemWithStream> selected = StandaloneFileBrowser.OpenFilePanel(
            "Import Files", modelsFolder, filters, true);

        if (selected == null || selected.Count == 0) return;

        var paths = new List<string>();
        for (int i = 0; i < selected.Count; i++)
            if (selected[i] != null && selected[i].HasData) paths.Add(selected[i].Name);

        ImportPaths(paths, startFresh);
    }

    // Import already-resolved file paths (from the native picker OR a file dropped on the app).
    public void ImportPaths(List<string> paths)
    {
        ImportPaths(paths, false);
    }

    // startFresh: clear the current scene first so the imported file becomes the new
    // project. False keeps the current scene and adds the batch to it.
    public void ImportPaths(List<string> paths, bool startFresh)
    {
        if (paths == null || paths.Count == 0) return;

        // The scene is cleared before any file is routed, so the first image in a model-free batch
        // finds an empty scene and becomes the plane.
        if (startFresh && appManager != null)
        {
            Debug.Log("[NewProject] Import from the New Project window: clearing the current scene so the imported file becomes the new project.");
            appManager.ClearScene();
        }

        lastModelCount     = 0;
        lastImageCount     = 0;
        lastBrushFileCount = 0;
        lastSkippedCount   = 0;

        string firstModel      = null;   // only the first model loads; the rest are skipped
        int    firstStampIndex = -1;     // grabbed from the first .abr; ALL ABRs still combine
        bool   sawBrushFile    = false;
        // Computed over the whole list before the loop, so an image listed ahead of the model
        // still loads as a reference layer instead of becoming a plane.
        batchHasModel   = BatchContainsModel(paths);
        batchMadePlane  = false;

        for (int i = 0; i < paths.Count; i++)
        {
            string path = paths[i];
            if (string.IsNullOrEmpty(path)) continue;

            string ext = GetExtension(path);

            // Checked before the model list so a .usdz is reported and counted as skipped instead
            // of falling through to the image probe.
            if (ext == "usdz")
            {
                lastSkippedCount++;
                Debug.LogWarning("[NewProject] USDZ packages are not supported yet. Export the model as .usd, .usda, or .usdc and import that file: " + path);
                OpenImportConsoleWarnings();
            }
            else if (IsIn(ext, modelExtensions))
            {
                // Only the first model path is kept; every later model in the same batch adds to
                // the skipped count.
                if (firstModel == null) { firstModel = path; lastModelCount++; }
                else { lastSkippedCount++; Debug.Log("[NewProject] Only one model loads per import; skipping: " + path); }
            }
            else if (IsIn(ext, imageExtensions))
            {
                if (RouteImageFile(path))
                    lastImageCount++;
                else
                    lastSkippedCount++;
            }
            else if (IsIn(ext, brushExtensions))
            {
                // Combine every ABR; remember the first tip index to show afterwards.
                if (abrImporter != null)
                {
                    int idx = abrImporter.ImportFromFile(path);
                    sawBrushFile = true;
                    lastBrushFileCount++;
                    // Keeps the first non-negative tip index across all ABR files; a file that
                    // returns a negative index still counts as a brush file.
                    if (idx >= 0 && firstStampIndex < 0) firstStampIndex = idx;
                }
                else lastSkippedCount++;
            }
            else
            {
                // An unknown extension may still hold readable image bytes, so probe it.
                if (RouteImageFile(path))
                {
                    lastImageCount++;
                }
                else
                {
                    lastSkippedCount++;
                    Debug.Log("[NewProject] MechaPaint could not read this file; skipping: " + path);
                }
            }
        }

        // After the whole batch, switch to the brush window and show the imported ABR tips.
        if (sawBrushFile) ShowImportedBrushes(firstStampIndex);

        // The model load is started after every image and brush in the batch has been handled,
        // whatever their order in the list.
        if (firstModel != null)
        {
            // HandleModelLoaded applies the base-image fallback once this model is loaded.
            pendingBaseImageModelPath = firstModel;
            if (appManager != null)
            {
                // Set before LoadModelFromPath so that this load is the one that asks for a
                // resolution.
                appManager.askResolutionOnNextLoad = true;
                appManager.LoadModelFromPath(firstModel);
            }
        }
    }

    // In a batch without a model, images go through the clipboard starter until one
    // of them has become the plane on an empty scene; after that, and whenever the
    // batch holds a model, images load as reference layers.
    private bool RouteImageFile(string path)
    {
        if (clipboardStarter != null && !batchHasModel && !batchMadePlane)
        {
            // Read before RouteImage, because routing the image can itself put a model in the
            // scene; reading it afterwards would never see an empty scene.
            bool sceneWasEmpty = !clipboardStarter.SceneHasModel();
            bool handled = clipboardStarter.RouteImage(path);
            // Only the image that lands on an empty scene ends clipboard routing; images handled
            // while a model was already present leave batchMadePlane false.
            if (handled && sceneWasEmpty)
                batchMadePlane = true;
            return handled;
        }

        // Returns false when there is no reference controller or the load yields null, so the
        // caller counts the file as skipped.
        return referenceImages != null && referenceImages.LoadReferenceFromFile(path) != null;
    }

    void OpenImportConsoleWarnings()
    {
        var console = FindObjectOfType<ConsoleWindowController>(true);
        if (console == null) return;
        console.SetFilter(ConsoleWindowController.Filter.Warnings);
        console.Open();
    }

    void ShowImportedBrushes(int firstStampIndex)
    {
        // Imported Photoshop tips render in their own color: reset the brush color to white.
        if (firstStampIndex >= 0 && paintEngine != null)
            paintEngine.SetBrushColorFromTool(Color.white);

        // Make Brush the active tool.
        if (toolsPanel != null) toolsPanel.SelectBrush();

        // Refresh the stamp list, select the first imported tip, and open the stamps window.
        if (stampsPanel != null && firstStampIndex >= 0)
            stampsPanel.RefreshAndSelect(firstStampIndex);
        if (stampsWindow != null)
            stampsWindow.SetOpen(true);
    }

    // Runs once for the model load started by an import; applies the base-image
    // fallback only when the loaded file is the one that import asked for.
    void HandleModelLoaded(GameObject model)
    {
        if (string.IsNullOrEmpty(pendingBaseImageModelPath)) return;
        string path = pendingBaseImageModelPath;
        // Cleared before the path check, so the fallback is attempted at most once per import and
        // a later, unrelated model load never receives it.
        pendingBaseImageModelPath = "";

        // Another load may finish first; the fallback applies only when the importer's current
        // file is the one this import requested.
        if (modelImporter == null || modelImporter.currentFilePath != path) return;
        ApplyBaseImageFallback(model, path);
    }

    // Gives an untextured model a base image: first the texture its .mtl names
    // (map_Kd), otherwise an image with the model's own name in the same folder.
    // Models that already carry any texture are left untouched.
    public void ApplyBaseImageFallback(GameObject model, string modelPath)
    {
        if (model == null || string.IsNullOrEmpty(modelPath)) return;

        var renderers = model.GetComponentsInChildren<Renderer>(true);
        // A model with no renderers has nowhere to put a base image.
        if (renderers == null || renderers.Length == 0) return;

        // Any textured slot anywhere = the model carries its own base.
        for (int r = 0; r < renderers.Length; r++)
        {
            Material[] mats = renderers[r] ? renderers[r].sharedMaterials : null;
            if (mats == null) continue;
            for (int m = 0; m < mats.Length; m++)
                if (GetBaseTexture(mats[m]) != null) return;
        }

        string folder = Path.GetDirectoryName(modelPath);
        string baseName = Path.GetFileNameWithoutExtension(modelPath);
        // A bare file name or a path ending in a separator gives no folder or name to search, so
        // the method stops.
        if (string.IsNullOrEmpty(folder) || string.IsNullOrEmpty(baseName)) return;

        string chosen = FindTextureViaMaterialFile(folder, baseName);
        // The image named by the .mtl wins; the same-name image is looked for only when no map_Kd
        // target exists on disk.
        if (chosen == null)
            chosen = FindSameNameImage(folder, baseName);
        if (chosen == null)
        {
            Debug.Log("[NewProject] No material or same-name base image found for '" + baseName + "'; keeping the white base.");
            return;
        }

        var tex = LoadImageFile(chosen);
        if (tex == null) { Debug.Log("[NewProject] Base image candidate could not be read: " + chosen); return; }

        int filled = 0;
        for (int r = 0; r < renderers.Length; r++)
        {
            Material[] mats = renderers[r] ? renderers[r].sharedMaterials : null;
            if (mats == null) continue;
            for (int m = 0; m < mats.Length; m++)
            {
                // Fill the base texture in place; the material itself stays.
                Material mat = mats[m];
                // Slots that already hold a texture keep it. sharedMaterials are edited directly,
                // so every renderer sharing a material gets the same texture.
                if (mat == null || GetBaseTexture(mat) != null) continue;
                // _BaseMap is tried before _MainTex, the same order GetBaseTexture reads them in;
                // a material with neither property stays unfilled and is not counted.
                if (mat.HasProperty(BaseMapId)) { mat.SetTexture(BaseMapId, tex); filled++; }
                else if (mat.HasProperty(MainTexId)) { mat.SetTexture(MainTexId, tex); filled++; }
            }
        }
        Debug.Log("[NewProject] Used '" + Path.GetFileName(chosen) + "' as the base image on "
                  + filled + " material(s) of '" + baseName + "'.");
    }

    // Reads <baseName>.mtl in the model's folder and returns the first existing
    // map_Kd target (the last token on the line). Relative paths join the model's folder.
    private string FindTextureViaMaterialFile(string folder, string baseName)
    {
        string mtlPath = Path.Combine(folder, baseName + ".mtl");
        if (!File.Exists(mtlPath)) return null;
        try
        {
            foreach (string raw in File.ReadAllLines(mtlPath))
            {
                string l = raw == null ? "" : raw.Trim();
                if (!l.StartsWith("map_Kd", StringComparison.OrdinalIgnoreCase)) continue;

                // The file name is the last token; options may precede it.
                string[] tk = l.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                // A bare "map_Kd" with no target is skipped and the next line is tried.
                if (tk.Length < 2) continue;
                string target = tk[tk.Length - 1];
                // Example: folder "C:/m" with target "tex/a.png" gives "C:/m/tex/a.png"; a rooted
                // target is used as written.
                string full = Path.IsPathRooted(target) ? target : Path.Combine(folder, target);
                if (File.Exists(full)) return full;
            }
        }
        catch (Exception e) { Debug.LogWarning("[NewProject] Could not read material file '" + mtlPath + "': " + e.Message); }
        return null;
    }

    // An image in the folder whose name (without extension) matches the model's.
    private string FindSameNameImage(string folder, string baseName)
    {
        try
        {
            foreach (string file in Directory.GetFiles(folder))
            {
                // The name match ignores case; among several matches the first one
                // Directory.GetFiles returns wins.
                if (string.Equals(Path.GetFileNameWithoutExtension(file), baseName, StringComparison.OrdinalIgnoreCase)
                    && IsIn(GetExtension(file), imageExtensions))
                    return file;
            }
        }
        catch (Exception e) { Debug.LogWarning("[NewProject] Could not scan folder '" + folder + "': " + e.Message); }
        return null;
    }

    private Texture2D LoadImageFile(string path)
    {
        try
        {
            Texture2D tex = ImageFileLoader.Load(path);
            if (tex == null)
            {
                Debug.LogWarning("[NewProject] Failed to load image '" + path + "': " + ImageFileLoader.LastError);
                return null;
            }
            // Repeat wrapping lets UVs outside 0..1 tile the image instead of stretching its edge
            // pixels.
            tex.wrapMode   = TextureWrapMode.Repeat;
            tex.filterMode = FilterMode.Bilinear;
            return tex;
        }
        catch (Exception e)
        {
            Debug.LogWarning("[NewProject] Failed to load image '" + path + "': " + e.Message);
            return null;
        }
    }

    private static Texture GetBaseTexture(Material mat)
    {
        if (mat == null) return null;
        if (mat.HasProperty(BaseMapId))
        {
            var a = mat.GetTexture(BaseMapId);
            if (a != null) return a;
        }
        if (mat.HasProperty(MainTexId))
        {
            var b = mat.GetTexture(MainTexId);
            if (b != null) return b;
        }
        return null;
    }

    private bool BatchContainsModel(List<string> paths)
    {
        if (paths == null) return false;
        for (int i = 0; i < paths.Count; i++)
        {
            if (string.IsNullOrEmpty(paths[i])) continue;
            if (IsIn(GetExtension(paths[i]), modelExtensions)) return true;
        }
        return false;
    }

    static string GetExtension(string path)
    {
        string e = Path.GetExtension(path);
        // Gives the extension lowercased and without its dot, e.g. "Model.FBX" gives "fbx"; no
        // extension gives "".
        return string.IsNullOrEmpty(e) ? "" : e.TrimStart('.').ToLowerInvariant();
    }

    static bool IsIn(string ext, string[] set)
    {
        // An empty extension never matches, so extensionless files always reach the unknown-type
        // probe.
        if (string.IsNullOrEmpty(ext) || set == null) return false;
        for (int i = 0; i < set.Length; i++)
            if (ext == set[i]) return true;
        return false;
    }

    // ---- Clear confirmation overlay ---------------------------------------

    private VisualElement clearConfirmOverlay;

    void ShowClearConfirm()
    {
        // Removes any earlier overlay first, so repeated calls never stack two dialogs.
        HideClearConfirm();

        clearConfirmOverlay = new VisualElement();
        clearConfirmOverlay.AddToClassList("modal-overlay");
        clearConfirmOverlay.focusable = true;
        clearConfirmOverlay.RegisterCallback<KeyDownEvent>(evt =>
        {
            if (evt.keyCode == KeyCode.Escape ||
                evt.keyCode == KeyCode.Return ||
                evt.keyCode == KeyCode.KeypadEnter ||
                (evt.keyCode == KeyCode.Period &&
                 (evt.commandKey || evt.ctrlKey)))
            {
                // Cmd/Ctrl+Period is the common cancel shortcut; focus sits on
                // Cancel, so Return cancels as well.
                HideClearConfirm();
                evt.StopPropagation();
            }
        });

        var box = new VisualElement();
        box.AddToClassList("modal-box");
        clearConfirmOverlay.Add(box);

        var head = new VisualElement();
        head.AddToClassList("modal-head");
        box.Add(head);

        var iconTile = new VisualElement();
        iconTile.AddToClassList("modal-icon-tile");

        var iconEl = new VisualElement();
        iconEl.AddToClassList("modal-icon-glyph");
        iconEl.pickingMode = PickingMode.Ignore;
        iconTile.Add(iconEl);
        head.Add(iconTile);

        var headTitle = new Label("Start a blank\nproject?");
        headTitle.AddToClassList("modal-title");
        headTitle.AddToClassList("modal-head-title");
        head.Add(headTitle);

        var msg = new Label(
            "This removes the model and ALL paint work: every layer, stroke, and color. This cannot be undone.");
        msg.AddToClassList("modal-message");
        box.Add(msg);

        var buttons = new VisualElement();
        buttons.AddToClassList("modal-buttons");
        box.Add(buttons);

        var okBtn = new Button();
        okBtn.text = "Clear Everything";
        okBtn.AddToClassList("modal-btn");
        okBtn.AddToClassList("modal-btn-danger");
        okBtn.clicked += () =>
        {
            HideClearConfirm();
            // The overlay is hidden first; ClearScene runs only when an app manager is wired.
            if (appManager != null)
                appManager.ClearScene();
        };
        buttons.Add(okBtn);

        var cancelBtn = new Button();
        cancelBtn.text = "Cancel";
        cancelBtn.AddToClassList("modal-btn");
        cancelBtn.AddToClassList("modal-btn-default");
        cancelBtn.clicked += HideClearConfirm;
        buttons.Add(cancelBtn);

        appRoot.Add(clearConfirmOverlay);
        // Focus goes to Cancel so the overlay's key handler receives Return and Escape, and both
        // cancel.
        cancelBtn.Focus();
    }

    void HideClearConfirm()
    {
        if (clearConfirmOverlay != null)
        {
            clearConfirmOverlay.RemoveFromHierarchy();
            clearConfirmOverlay = null;
        }
    }
}
