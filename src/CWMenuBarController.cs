/*
 * Builds a native menu bar from a tree of labelled items that carry string tokens, installs it
 * through CWMenuBarBridge, and turns clicks back into calls on the scene components referenced
 * below. Start subscribes to the bridge's command event and then tries to install. Update keeps
 * retrying the install for a limited budget, and each frame it drains a lock-guarded queue that
 * HandleNativeCommand fills, handing every token to Dispatch on the main thread. While the menu is
 * installed, CWMenuBarShortcutGate.SuppressMenuOwnedShortcuts is held true. The flag is cleared
 * again on uninstall in OnDestroy or OnApplicationQuit, and only one controller instance is kept.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the native macOS menu bar and routes menu commands into the app.
///
/// Menu items carry string tokens. Native clicks are pushed into a thread-safe
/// queue and dispatched on the Unity main thread in Update.
///
/// Drop this on the main UI canvas GameObject.
/// </summary>
public class CWMenuBarController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the first controller to wake. Any later controller removes its own
    /// component, and OnDestroy clears the field only while it still points at this instance.
    /// </summary>
    public static CWMenuBarController Instance;
    [Header("Refs")]
    public CWMenuBarBackend Backend;
    public KeyboardShortcuts shortcuts;
    public CopyImageController copyImage;
    public PasteImageController pasteImage;
    public LayerManager layerManager;
    public MeshPanelController meshPanel;
    public NewProjectWindowController newProjectWindow;
    public AppManager appManager;
    public ProjectsPanelController projectsPanel;
    public SaveDialogController saveDialog; // image export dialog
    public RobloxAvatarController robloxAvatar;
    public RobloxExportDialogController robloxExportDialog;
    public RobloxR15AvatarController r15Avatar; // R15 avatar mode
    public RobloxR15ExportDialogController r15ExportDialog; // R15 export dialog
    public SkyboxController skybox; // skybox creator / paintable sky cube
    public SkyboxExporter skyboxExporter; // exporting skybox
    public ToolsPanel toolsPanel;
    public ModeController modeController; // views: Paint, Mesh, Lighting, Settings
    public ReferenceImageController referenceImages; // reference images open
    public WelcomeWindowController welcomeWindow;

    /// <summary>
    /// With AutoInstall off, neither Start nor Update installs anything, so TryInstallNow must be
    /// called by other code.
    /// </summary>
    [Header("Options")]
    public bool AutoInstall = true;
    /// <summary>
    /// Used as a shrinking budget: Update subtracts RetryInterval from this public field on every
    /// attempt. With the defaults of 5 and 0.25, Update makes 20 attempts after the one in Start,
    /// and the field reads 0 afterwards.
    /// </summary>
    public float RetrySeconds = 5f; // total time to keep retrying the install at startup
    public float RetryInterval = 0.25f; // seconds between install retries

    /// <summary>
    /// Becomes true only when Install returns 1. It stops the retries and guards uninstall, so
    /// uninstall runs at most once between OnDestroy and OnApplicationQuit.
    /// </summary>
    private bool installed;
    private float retryTimer;
    /// <summary>
    /// Written by HandleNativeCommand and read by Update, always under pendingLock. drainBuffer is
    /// reused each frame so draining does not allocate.
    /// </summary>
    private readonly Queue<string> pending = new Queue<string>();
    private readonly object pendingLock = new object();
    private readonly List<string> drainBuffer = new List<string>();

    public void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // Destroys only this component, not its GameObject, so the existing Instance keeps
            // serving the menu.
            Destroy(this);
            return;
        }
        Instance = this;
        CWMenuBarBridge.Backend = Backend;
    }

    /// <summary>
    /// Subscribing happens here rather than in Awake, so every controller that survives Awake is
    /// the one that listens.
    /// </summary>
    public void Start()
    {
        // Subscribe before installing so no click is missed.
        CWMenuBarBridge.OnMenuCommand += HandleNativeCommand;

        if (AutoInstall)
            TryInstallNow();
    }

    /// <summary>
    /// Unsubscribing from the static event stops the bridge from holding and calling a destroyed
    /// component.
    /// </summary>
    public void OnDestroy()
    {
        CWMenuBarBridge.OnMenuCommand -= HandleNativeCommand;
        if (installed)
        {
            CWMenuBarBridge.Uninstall();
            installed = false;
            // Once the native menu is gone, shortcuts that the gate suppressed while the menu
            // owned them are no longer suppressed.
            CWMenuBarShortcutGate.SuppressMenuOwnedShortcuts = false;
        }
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// Does the same uninstall as OnDestroy. Because installed is reset, whichever callback runs
    /// second skips the uninstall.
    /// </summary>
    public void OnApplicationQuit()
    {
        if (installed)
        {
            CWMenuBarBridge.Uninstall();
            installed = false;
            CWMenuBarShortcutGate.SuppressMenuOwnedShortcuts = false;
        }
    }

    public void Update()
    {
        // Retry installing for a limited time until the native menu can be built.
        if (!installed && AutoInstall)
        {
            // Unscaled time keeps retries running even when Time.timeScale is 0.
            retryTimer += Time.unscaledDeltaTime;
            if (retryTimer >= RetryInterval)
            {
                // The timer resets on every tick. Once RetrySeconds reaches 0 the ticks continue,
                // but no install attempt is made.
                retryTimer = 0f;
                if (RetrySeconds > 0f)
                {
                    RetrySeconds -= RetryInterval;
                    TryInstallNow();
                }
            }
        }

        // Drain queued native clicks on the main thread.
        drainBuffer.Clear();
        // Only the copy happens under the lock, so native callbacks are not blocked while handlers
        // run. Tokens queued during Dispatch wait for the next frame.
        lock (pendingLock)
        {
            while (pending.Count > 0) drainBuffer.Add(pending.Dequeue());
        }
        // Dispatch runs on the main thread here, which is what lets handlers call Unity APIs.
        for (int i = 0; i < drainBuffer.Count; i++)
            Dispatch(drainBuffer[i]);
    }

    /// <summary>
    /// Try to install the native menu bar.
    /// </summary>
    public bool TryInstallNow()
    {
        // Any return value other than 1 leaves installed false, and Update retries while the
        // budget lasts.
        int rc = CWMenuBarBridge.Install();
        if (rc == 1)
        {
            installed = true;
            // The whole tree is serialized to JSON and sent once. PushInitialState has to come
            // after this, because SetEnabled addresses items by token, and those items exist only
            // once the menu is set.
            CWMenuBarBridge.SetMenu(CWMenuNode.MenusToJson(BuildDefaultMenus()));
            PushInitialState();
            // Set only after a successful install. Shortcuts such as cmd+z are then owned by the
            // native menu items that declare them.
            CWMenuBarShortcutGate.SuppressMenuOwnedShortcuts = true;
            Debug.Log("[CWMenuBarController] Installed native menu bar. " + CWMenuBarBridge.GetVersion());
        }
        // Reports the current flag, so a call made after an earlier success also returns true.
        return installed;
    }

    // ---------------- default menu tree ----------------

    /// <summary>
    /// The predefined menu structure: File, Edit, Tools, View, Window, Help.
    /// Shortcut letters are lowercase; modifier tokens: cmd, shift, alt.
    /// </summary>
    public List<CWMenuNode> BuildDefaultMenus()
    {
        // Items appear in the order they are added. Each Command token must match a case in
        // Dispatch, or clicks are only logged as unhandled.
        var menus = new List<CWMenuNode>();

        var file = CWMenuNode.Menu("File");
        file.Add(CWMenuNode.Command("New", "file.new", "n", "cmd"));
        file.Add(CWMenuNode.Separator());
        file.Add(CWMenuNode.Command("Open Model...", "file.openmodel", null, null));
        file.Add(CWMenuNode.Command("Open Project...", "file.openproject", "o", "cmd"));
        file.Add(CWMenuNode.Command("Recent Projects...", "file.recentprojects", null, null));
        file.Add(CWMenuNode.Command("Open Reference Image...", "file.openref", null, null));
        file.Add(CWMenuNode.Separator());
        file.Add(CWMenuNode.Command("Save", "file.save", "s", "cmd"));
        // Save and Save As share the letter s and differ only by the shift modifier, the same
        // pairing used by Undo and Redo.
        file.Add(CWMenuNode.Command("Save As...", "file.saveas", "s", "cmd+shift"));
        file.Add(CWMenuNode.Command("Save Images...", "file.saveimages", null, null));
        file.Add(CWMenuNode.Separator());
        file.Add(CWMenuNode.Command("New Roblox R6 Avatar", "file.robloxavatar", null, null));
        file.Add(CWMenuNode.Command("New Roblox R15 Avatar", "file.robloxr15avatar", null, null));
        file.Add(CWMenuNode.Command("New Skybox", "file.skybox", null, null));
        file.Add(CWMenuNode.Command("Export Skybox...", "file.skyboxexport", null, null));
        file.Add(CWMenuNode.Command("Export Roblox Clothing...", "file.robloxexport", null, null));
        file.Add(CWMenuNode.Command("Export Roblox R15...", "file.robloxr15export", null, null));
        file.Add(CWMenuNode.Separator());
        file.Add(CWMenuNode.Command("Close", "file.close", "w", "cmd"));
        menus.Add(file);

        var edit = CWMenuNode.Menu("Edit");
        edit.Add(CWMenuNode.Command("Undo", "edit.undo", "z", "cmd"));
        edit.Add(CWMenuNode.Command("Redo", "edit.redo", "z", "cmd+shift"));
        edit.Add(CWMenuNode.Separator());
        edit.Add(CWMenuNode.Command("Cut", "edit.cut", "x", "cmd"));
        edit.Add(CWMenuNode.Command("Copy", "edit.copy", "c", "cmd"));
        edit.Add(CWMenuNode.Command("Paste", "edit.paste", "v", "cmd"));
        edit.Add(CWMenuNode.Command("Copy Layer to Clipboard", "edit.copylayer", null, null));
        edit.Add(CWMenuNode.Separator());
        edit.Add(CWMenuNode.Command("Clear", "edit.clear", null, null));
        menus.Add(edit);

        var tools = CWMenuNode.Menu("Tools");
        tools.Add(CWMenuNode.Command("Brush", "tool.brush", null, null));
        tools.Add(CWMenuNode.Command("Text Decal", "tool.text", null, null));
        tools.Add(CWMenuNode.Command("Eraser", "tool.eraser", null, null));
        tools.Add(CWMenuNode.Command("Eyedropper", "tool.eyedropper", null, null));
        tools.Add(CWMenuNode.Command("Line", "tool.line", null, null));
        // The label "Fill" maps to the tool.seedfill token, which Dispatch sends to
        // SelectSeedFill.
        tools.Add(CWMenuNode.Command("Fill", "tool.seedfill", null, null));
        tools.Add(CWMenuNode.Command("Region Fill", "tool.regionfill", null, null));
        tools.Add(CWMenuNode.Command("Clone Stamp", "tool.stamp", null, null));
        tools.Add(CWMenuNode.Command("Mirror Brush", "tool.mirror", null, null));
        tools.Add(CWMenuNode.Command("Blur Brush", "tool.blur", null, null));
        tools.Add(CWMenuNode.Command("Sharpen Brush", "tool.sharpen", null, null));
        tools.Add(CWMenuNode.Command("Dirt", "tool.dirt", null, null));
        tools.Add(CWMenuNode.Separator());
        tools.Add(CWMenuNode.Command("Select Connected", "tool.connectedselect", null, null));
        tools.Add(CWMenuNode.Command("Focus", "tool.focus", null, null));
        tools.Add(CWMenuNode.Command("Ghosting", "tool.ghost", null, null));
        tools.Add(CWMenuNode.Separator());
        tools.Add(CWMenuNode.Command("Light", "tool.light", null, null));
        menus.Add(tools);

        var view = CWMenuNode.Menu("View");
        view.Add(CWMenuNode.Command("Paint Settings", "view.paint", null, null));
        view.Add(CWMenuNode.Command("Mesh Settings", "view.meshes", null, null));
        view.Add(CWMenuNode.Command("Light Settings", "view.lighting", null, null));
        view.Add(CWMenuNode.Command("User Settings", "view.settings", null, null));
        menus.Add(view);

        var windowMenu = CWMenuNode.Menu("Window");
        // Selector items carry selector names instead of tokens, so they have no case in Dispatch.
        windowMenu.Add(CWMenuNode.Selector("Minimize", "performMiniaturize:", "m", "cmd"));
        windowMenu.Add(CWMenuNode.Selector("Zoom", "performZoom:", null, null));
        windowMenu.Add(CWMenuNode.Separator());
        windowMenu.Add(CWMenuNode.Command("Welcome Window", "window.welcome", null, null));
        windowMenu.Add(CWMenuNode.Separator());
        windowMenu.Add(CWMenuNode.Selector("Bring All to Front", "arrangeInFront:", null, null));
        menus.Add(windowMenu);

        var help = CWMenuNode.Menu("Help");
        help.Add(CWMenuNode.Command("MechaPaint Help / Docs", "help.docs", null, null));
        help.Add(CWMenuNode.Command("Video Tutorials", "help.youtube", null, null));
        menus.Add(help);

        return menus;
    }

    /// <summary>
    /// Sets the enabled state of a few items just after installation.
    /// </summary>
    private void PushInitialState()
    {
        // Cut stays disabled, because there's no cut functionality.
        CWMenuBarBridge.SetEnabled("edit.cut", false);

        // Seed Undo/Redo as enabled.
        SetUndoAvailable(true);
        // Both items start enabled no matter the actual history until SetUndoAvailable or
        // SetRedoAvailable is called again.
        SetRedoAvailable(true);
    }

    /// <summary>
    /// Call these from wherever undo/redo availability changes.
    /// </summary>
    public void SetUndoAvailable(bool available)
    {
        // The token string must stay identical to the one given to the Undo item in
        // BuildDefaultMenus.
        CWMenuBarBridge.SetEnabled("edit.undo", available);
    }

    public void SetRedoAvailable(bool available)
    {
        CWMenuBarBridge.SetEnabled("edit.redo", available);
    }

    // ---------------- native dispatch ----------------

    private void HandleNativeCommand(string token)
    {
        // Null or empty tokens are dropped before they reach the queue.
        if (string.IsNullOrEmpty(token)) return;
        // Only enqueues, with no Unity API calls, so this is fine from whatever thread the bridge
        // raises the event on.
        lock (pendingLock) pending.Enqueue(token);
    }

    private void Dispatch(string token)
    {
        // Every case null-checks its target, so an unassigned reference makes that menu item do
        // nothing, silently.
        switch (token)
        {
            // --- app ---

            case "app.about":
                // app.about is not among the tokens BuildDefaultMenus creates. It opens the
                // welcome window, while window.welcome toggles it.
                if (welcomeWindow != null) welcomeWindow.SetOpen(true);
                break;

            // --- file ---

            case "file.new":
                // Falls back to clearing the mesh panel when no new-project window is assigned.
                // This is the same action used by file.close and edit.clear.
                if (newProjectWindow != null) newProjectWindow.SetOpen(true);
                else if (meshPanel != null) meshPanel.ClearFromMenu();
                break;
            case "file.openmodel":
                if (appManager != null) appManager.ImportModel();
                break;
            case "file.openproject":
                if (projectsPanel != null) projectsPanel.OpenFromDialog();
                break;
            case "file.recentprojects":
                if (projectsPanel != null) projectsPanel.Open();
                break;
            case "file.save":
                if (projectsPanel != null) projectsPanel.SaveCurrentOrOpen();
                break;
            case "file.saveas":
                if (projectsPanel != null) projectsPanel.SaveAs();
                break;
            case "file.close":
                if (meshPanel != null) meshPanel.ClearFromMenu();
                break;
            case "file.openref":
                if (referenceImages != null) referenceImages.AddReferenceImage();
                break;
            case "file.saveimages":
                if (saveDialog != null) saveDialog.Show();
                break;
            case "file.robloxavatar":
                if (robloxAvatar != null) robloxAvatar.OpenAvatar();
                break;
            case "file.robloxexport":
                if (robloxExportDialog != null) robloxExportDialog.Show();
                break;
            case "file.robloxr15avatar":
                if (r15Avatar != null) r15Avatar.OpenAvatar();
                break;
            case "file.robloxr15export":
                if (r15ExportDialog != null) r15ExportDialog.Show();
                break;
            case "file.skybox":
                if (skybox != null) skybox.OpenSkybox();
                break;
            case "file.skyboxexport":
                if (skyboxExporter != null) skyboxExporter.ExportSkybox();
                break;

            // --- edit ---

            case "edit.undo":
                if (shortcuts != null) shortcuts.Undo();
                break;
            case "edit.redo":
                if (shortcuts != null) shortcuts.Redo();
                break;
            case "edit.copy":
                if (copyImage != null) copyImage.CopyResultToClipboard();
                break;
            case "edit.paste":
                if (pasteImage != null) pasteImage.TryPasteImage();
                break;
            case "edit.copylayer":
                // Both references are required, because the active layer index comes from
                // layerManager and is passed to copyImage.
                if (copyImage != null && layerManager != null)
                    copyImage.CopyLayerToClipboard(layerManager.GetActiveLayerIndex());
                break;
            case "edit.clear":
                if (meshPanel != null) meshPanel.ClearFromMenu();
                break;

            // --- tools ---

            case "tool.brush":
                if (toolsPanel != null) toolsPanel.SelectBrush();
                break;
            case "tool.text":
                if (toolsPanel != null) toolsPanel.SelectText();
                break;
            case "tool.eraser":
                if (toolsPanel != null) toolsPanel.SelectEraser();
                break;
            case "tool.eyedropper":
                if (toolsPanel != null) toolsPanel.SelectEyedropper();
                break;
            case "tool.line":
                if (toolsPanel != null) toolsPanel.SelectLine();
                break;
            case "tool.regionfill":
                if (toolsPanel != null) toolsPanel.SelectRegionFill();
                break;
            case "tool.seedfill":
                if (toolsPanel != null) toolsPanel.SelectSeedFill();
                break;
            case "tool.connectedselect":
                if (toolsPanel != null) toolsPanel.SelectConnectedSelect();
                break;
            case "tool.stamp":
                if (toolsPanel != null) toolsPanel.SelectStamp();
                break;
            case "tool.mirror":
                if (toolsPanel != null) toolsPanel.SelectMirror();
                break;
            case "tool.blur":
                if (toolsPanel != null) toolsPanel.SelectBlur();
                break;
            case "tool.sharpen":
                if (toolsPanel != null) toolsPanel.SelectSharpen();
                break;
            case "tool.dirt":
                if (toolsPanel != null) toolsPanel.SelectDirt();
                break;
            case "tool.focus":
                if (toolsPanel != null) toolsPanel.SelectFocus();
                break;
            case "tool.ghost":
                if (toolsPanel != null) toolsPanel.SelectGhosting();
                break;
            case "tool.light":
                if (toolsPanel != null) toolsPanel.SelectLight();
                break;

            // --- view ---

            case "view.paint":
                // Each view token selects one ModeController.UIMode value, matching the View
                // menu's four items.
                if (modeController != null) modeController.SetMode(ModeController.UIMode.Paint);
                break;
            case "view.meshes":
                if (modeController != null) modeController.SetMode(ModeController.UIMode.Meshes);
                break;
            case "view.lighting":
                if (modeController != null) modeController.SetMode(ModeController.UIMode.Lighting);
                break;
            case "view.settings":
                if (modeController != null) modeController.SetMode(ModeController.UIMode.Settings);
                break;
            
            // --- window ---

            case "window.welcome":
                if (welcomeWindow != null) welcomeWindow.Toggle();
                break;

            // --- help ---

            case "help.docs":
                // URLs are read from the welcome window at click time, and a null or empty URL
                // opens nothing.
                if (welcomeWindow != null && !string.IsNullOrEmpty(welcomeWindow.documentationUrl))
                    Application.OpenURL(welcomeWindow.documentationUrl);
                break;
            case "help.youtube":
                if (welcomeWindow != null && !string.IsNullOrEmpty(welcomeWindow.youtubeUrl))
                    Application.OpenURL(welcomeWindow.youtubeUrl);
                break;

            // Cut has no handler; the item stays disabled.
            case "edit.cut":
                // An explicit empty case keeps Cut clicks out of the unhandled-token log in the
                // default branch.
                break;

            default:
                // Any token without a case lands here, including tokens added to the menu tree
                // without a matching case.
                Debug.Log("[CWMenuBarController] Unhandled menu token: " + token);
                break;
        }
    }
}
