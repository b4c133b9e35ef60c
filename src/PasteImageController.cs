using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

/// <summary>
/// Ctrl+V (or Cmd+V) pastes a clipboard image here as a native reference window. The clipboard
/// bridge returns PNG bytes, which we persist to the image cache and load as a regular
/// reference through the Reference Images controller, so multiple pasted references can
/// exist at once.
/// </summary>
public class PasteImageController : MonoBehaviour
{
    [Tooltip("The Reference Images controller that owns the UI Toolkit image host where the pasted window lands.")]
    public ReferenceImageController referenceImages;

    [Tooltip("The app's image cache, used to write the pasted image so the existing PNG-path load pipeline can build it.")]
    public ImageCacheManager imageCache;

    [Tooltip("The scene's UI Document, used to skip paste while a text field is focused (so Ctrl+V can't duplicate a UI image into a text box).")]
    public UIDocument uiDocument;

    [Tooltip("Master switch for the Ctrl+V paste hotkey. Off leaves clipboard paste out entirely.")]
    public bool pasteEnabled = true;

    [Tooltip("Max width/height of a pasted reference window, in pixels. Larger clipboard images are scaled down to fit within this box (preserving aspect). The source texture stays at full resolution; only the displayed window is capped.")]
    public float pasteBox = 300f;

    [Tooltip("Inset, in pixels, from the UI image host's edges for pasted reference windows. A window reaches a host edge only if a large displayed size forces it; normal pastes stay inset.")]
    public float pasteEdgeMargin = 10f;

    [Tooltip("When the app is unfocused during an automated paste, place each pasted reference in a top-left cascade instead of trying to read the cursor position. Otherwise the paste is placed at the cursor.")]
    public bool placeInCornerWhenUnfocused = true;

    [Tooltip("Step, in pixels, between successive top-left-cascaded pasted references.")]
    public float pasteCornerCascade = 24f;

    [Tooltip("Optional. If a manual paste arrives with no model in the scene, the clipboard image is handed to this starter first.")]
    public ClipboardStarterController clipboardStarter;

    private int cornerCascadeIndex;
    private bool loggedVersion;

    void Update()
    {
        if (!pasteEnabled) return;

        // The menu bar gate takes priority, so the hotkey yields while the menu bar owns
        // shortcuts.
        if (CWMenuBarShortcutGate.SuppressMenuOwnedShortcuts) return;

        var kb = Keyboard.current;
        if (kb == null) return;
        if (!kb.vKey.wasPressedThisFrame) return;
        bool cmd = kb.leftCtrlKey.isPressed || kb.rightCtrlKey.isPressed ||
                   kb.leftCommandKey.isPressed || kb.rightCommandKey.isPressed;
        if (!cmd) return;
        // Checked last so the focus walk runs only on an actual Ctrl/Cmd+V press.
        if (IsTextInputFocused()) return;

        TryPasteImage();
    }

    /// <summary>
    /// Create a native reference window from the clipboard image, if one is present.
    /// Returns the created window, or null when no image was available.
    /// </summary>
    public ReferenceImageWindow TryPasteImage()
    {
        return TryPasteImage(false);
    }

    /// <summary>
    /// Create a native reference window from the clipboard image. Manual paths may use the
    /// Starter; automated paths set <paramref name="automated"/> so the Starter is skipped.
    /// </summary>
    public ReferenceImageWindow TryPasteImage(bool automated)
    {
        if (referenceImages == null)
        {
            Debug.LogWarning("[PasteImageController] No ReferenceImageController wired.");
            return null;
        }

        if (!CWClipboardBridge.HasImage())
        {
            Debug.Log("[PasteImageController] Clipboard has no image to paste.");
            return null;
        }

        // Only a manual paste into an empty scene goes to the starter; if the starter takes the
        // clipboard, no reference window is made.
        if (!automated && clipboardStarter != null && !clipboardStarter.SceneHasModel())
        {
            if (clipboardStarter.TryStartFromClipboard())
                return null;
        }

        if (!CWClipboardBridge.TryGetImagePng(out byte[] png))
        {
            Debug.Log("[PasteImageController] Could not read a clipboard image (native plugin missing or decode failed).");
            return null;
        }

        // The backend version is logged once per component, on the first successful read.
        if (!loggedVersion)
        {
            loggedVersion = true;
            Debug.Log($"[PasteImageController] Clipboard backend: {CWClipboardBridge.GetVersion()}");
        }

        if (imageCache == null)
        {
            Debug.LogWarning("[PasteImageController] No ImageCacheManager wired; cannot persist the pasted image.");
            return null;
        }

        // SaveBytes writes the PNG to the cache and returns the file path, which
        // LoadReferenceFromFile then loads as a reference window.
        string path = imageCache.SaveBytes(png, "png");
        if (string.IsNullOrEmpty(path))
        {
            Debug.LogWarning("[PasteImageController] Failed to write the pasted image to the cache.");
            return null;
        }

        var win = referenceImages.LoadReferenceFromFile(path);
        if (win == null)
        {
            Debug.LogWarning("[PasteImageController] Failed to create a reference window from the pasted image.");
            return null;
        }

        PlacePasted(win, automated);
        Debug.Log($"[PasteImageController] Pasted clipboard image as a reference (cached at {path}).");
        return win;
    }

    // Scale the pasted window into a manageable box and place it: at the cursor, or, for an
    // automated paste while the app is unfocused, in a cascade from the top-left corner.
    // The source texture keeps its full resolution; only the displayed window is capped to pasteBox.
    private void PlacePasted(ReferenceImageWindow win, bool automated)
    {
        IPanel panel = uiDocument != null && uiDocument.rootVisualElement != null
            ? uiDocument.rootVisualElement.panel : null;
        VisualElement host = referenceImages.Host;
        // Without a panel, host or texture the window is still returned by TryPasteImage, just
        // left unsized and unplaced.
        if (panel == null || host == null || win.texture == null) return;

        // Sizing comes before placement because the clamp and the centring on the cursor both use
        // the new width and height.
        SizePasted(win);

        // Floored at 1 so an unresolved layout (width 0 or NaN-free zero) still gives a usable
        // clamp range.
        float hostW = Mathf.Max(1f, host.resolvedStyle.width);
        float hostH = Mathf.Max(1f, host.resolvedStyle.height);

        // Corner placement needs all three conditions; a manual paste always goes to the cursor.
        bool useCorner = automated && placeInCornerWhenUnfocused && !Application.isFocused;
        if (!useCorner)
        {
            // Cursor known — centre the window on it in host-local coordinates.
            Vector2 sp = GetCursorScreenPosition();
            Vector2 panelPos = RuntimePanelUtils.ScreenToPanel(panel,
                new Vector2(sp.x, Screen.height - sp.y));
            Rect hostBounds = host.worldBound;
            float localX = panelPos.x - hostBounds.x;
            float localY = panelPos.y - hostBounds.y;

            win.posX = ClampWithMargin(localX - win.width * 0.5f, win.width, hostW, pasteEdgeMargin);
            win.posY = ClampWithMargin(localY - win.height * 0.5f, win.height, hostH, pasteEdgeMargin);
        }
        else
        {
            // No cursor to read — cascade from the top-left corner.
            float off = pasteCornerCascade * (cornerCascadeIndex++ % 8);
            win.posX = ClampWithMargin(pasteEdgeMargin + off, win.width, hostW, pasteEdgeMargin);
            win.posY = ClampWithMargin(pasteEdgeMargin + off, win.height, hostH, pasteEdgeMargin);
        }
        // Placement sets posX and posY directly, so the window's own clamp runs last to reconcile
        // them with its rules.
        win.ApplyClamp();
    }

    // Keep the largest clipboard image DIMENSION within pasteBox (aspect preserved), and lower
    // the minimum size if needed so it does not exceed the displayed size.
    private void SizePasted(ReferenceImageWindow win)
    {
        int texW = Mathf.Max(1, win.texture.width);
        int texH = Mathf.Max(1, win.texture.height);

        float dispW = texW;
        float dispH = texH;
        // Images that fit the box keep their native size; smaller images are never scaled up.
        if (texW > pasteBox || texH > pasteBox)
        {
            // The smaller ratio decides, e.g. 1200x600 with a box of 300 gives scale 0.25 and a
            // 300x150 window.
            float scale = Mathf.Min(pasteBox / texW, pasteBox / texH);
            dispW = texW * scale;
            dispH = texH * scale;
        }
        win.width = dispW;
        win.height = dispH;
        // The minimum is only ever lowered, so a small paste is not forced back up to the default
        // minimum size.
        win.minWidth = Mathf.Min(win.minWidth, dispW);
        win.minHeight = Mathf.Min(win.minHeight, dispH);
    }

    // Clamp so the window sits pasteEdgeMargin in from the host edge. If the window plus margins
    // cannot fit, centre it instead of forcing an edge, keeping the corner gap symmetric.
    private float ClampWithMargin(float pos, float size, float host, float margin)
    {
        float min = margin;
        // Example: host 800, size 300, margin 10 gives a range of 10 to 490.
        float max = host - size - margin;
        if (max < min)
            return (host - size) * 0.5f;

        return Mathf.Clamp(pos, min, max);
    }

    // Skip the paste while a text field is focused so Ctrl+V pastes text rather than an image.
    private bool IsTextInputFocused()
    {
        if (uiDocument == null || uiDocument.rootVisualElement == null) return false;
        var focused = uiDocument.rootVisualElement.focusController?.focusedElement as VisualElement;
        // Walks up from the focused element because focus can sit on an inner child of a TextField
        // rather than on the field itself.
        for (var v = focused; v != null; v = v.parent)
        {
            if (v is TextField) return true;
        }
        return false;
    }

    // New Input System only; this project assembly is Player-scoped and must compile without Editor.
    private Vector2 GetCursorScreenPosition()
    {
        if (Mouse.current != null)
            return Mouse.current.position.ReadValue();
        if (Pointer.current != null)
            return Pointer.current.position.ReadValue();
        // With no mouse or pointer device the paste falls back to the screen centre.
        return new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
    }
}
