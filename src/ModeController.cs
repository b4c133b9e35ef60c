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

    public bool LightingControlsActive { get { return lightingActive; } }

    public void Initialize(UIDocument doc, AppManager appManager) { }

    public void SetMode(UIMode mode)
    {
        if (mode != UIMode.Lighting && lightingActive) DeactivateLightingControls(false);
        currentMode = mode;
    }

    public bool CanActivateLighting() { return lightingPanel != null; }

    public void ActivateLightingControls()
    {
        lightingActive = true;
        if (lightSourceModel != null) lightSourceModel.SetActive(true);
    }

    public void DeactivateLightingControls(bool backToPaint)
    {
        lightingActive = false;
        if (lightSourceModel != null) lightSourceModel.SetActive(false);
        if (backToPaint) currentMode = UIMode.Paint;
    }
}
