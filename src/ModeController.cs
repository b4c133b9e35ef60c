using UnityEngine;
using UnityEngine.UIElements;

public class ModeController : MonoBehaviour
{
    public enum UIMode { Paint, Meshes, Lighting, Settings }

    public LightingPanel lightingPanel;
    public PaintInputBlocker paintInputBlocker;
    public GameObject lightSourceModel;
    public ToolsPanel toolsPanel;
    public PhotoParamSidebarController photoParamSidebar;
    public UIMode currentMode = UIMode.Paint;
    bool lightingActive;
    // Per mode: its pill button and the sidebar column, found as the parent of the mode's first section.
    static readonly string[] pillNames = { "paint-mode-btn", "meshes-mode-btn", "lighting-mode-btn", "settings-mode-btn" };
    static readonly string[] firstSections = { "section-brush-settings", "section-file", "section-ambient", "section-ui-scale" };
    readonly Button[] pills = new Button[4];
    readonly VisualElement[] columns = new VisualElement[4];

    public bool LightingControlsActive { get { return lightingActive; } }

    public void Initialize(UIDocument doc, AppManager appManager)
    {
        if (doc == null || doc.rootVisualElement == null) return;
        var root = doc.rootVisualElement;
        for (int i = 0; i < 4; i++)
        {
            var mode = (UIMode)i;
            pills[i] = root.Q<Button>(pillNames[i]);
            if (pills[i] != null) pills[i].clicked += () => SetMode(mode);
            var section = root.Q(firstSections[i]);
            columns[i] = section != null ? section.parent : null;
        }
        SetMode(currentMode);
    }

    // Shows the mode's sidebar column and highlights its pill; the other columns are hidden.
    public void SetMode(UIMode mode)
    {
        if (mode != UIMode.Lighting && lightingActive) DeactivateLightingControls(false);
        currentMode = mode;
        for (int i = 0; i < 4; i++)
        {
            bool on = i == (int)mode;
            if (columns[i] != null) columns[i].style.display = on ? DisplayStyle.Flex : DisplayStyle.None;
            if (pills[i] != null) pills[i].EnableInClassList("mode-pill--active", on);
        }
    }

    // Switches to the mode whose sidebar column holds the element, if any.
    public void ShowModeOf(VisualElement element)
    {
        for (int i = 0; i < 4; i++)
            if (columns[i] != null && columns[i].Contains(element)) SetMode((UIMode)i);
    }

    public bool CanActivateLighting() { return lightingPanel != null; }

    // The Light tool: the lighting sidebar with the light source shown for dragging.
    public void ActivateLightingControls()
    {
        SetMode(UIMode.Lighting);
        lightingActive = true;
        if (lightSourceModel != null) lightSourceModel.SetActive(true);
    }

    public void DeactivateLightingControls(bool backToPaint)
    {
        lightingActive = false;
        if (lightSourceModel != null) lightSourceModel.SetActive(false);
        if (backToPaint) SetMode(UIMode.Paint);
    }
}
