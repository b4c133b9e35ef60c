using UnityEngine;
using UnityEngine.UIElements;

public class DirtToolController : MonoBehaviour
{
    public bool dirtActive;
    public AppManager appManager;
    public Camera viewCamera;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public OrbitCamera orbitCamera;
    public PaintInputBlocker paintInputBlocker;
    public UIDocument uiDocument;
    public DecalSettings brushSettings;
    public DecalBrushController seamFixBrush;
    public DirtBaker dirtBaker;
    public StatusBarController statusBar;
    public void SetActive(bool active)
    {
        dirtActive = active;
        // The tool handles the pointer itself while it is on.
        if (paintInputBlocker != null) paintInputBlocker.dirtToolActive = active;
    }
    // Saved dirt settings go to the baker that uses them.
    public void LoadPreferences()
    {
        if (dirtBaker == null) return;
        dirtBaker.reachFraction = UserPreferences.GetDirtReach(dirtBaker.reachFraction);
        dirtBaker.amount = UserPreferences.GetDirtAmount(dirtBaker.amount);
        dirtBaker.tightness = UserPreferences.GetDirtTightness(dirtBaker.tightness);
        dirtBaker.grunge = UserPreferences.GetDirtGrunge(dirtBaker.grunge);
        dirtBaker.grainScale = UserPreferences.GetDirtGrain(dirtBaker.grainScale);
        dirtBaker.dirtColor = UserPreferences.GetDirtColor(dirtBaker.dirtColor);
        dirtBaker.convexAngleLimit = UserPreferences.GetDirtEdgeAngle(dirtBaker.convexAngleLimit);
    }
}
