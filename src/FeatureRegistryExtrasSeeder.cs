/*
 * Holds references to the feature registry, the revealer, the UI document and several windows and
 * controllers. Its Seed method has an empty body, so calling it adds no entries to the registry.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class FeatureRegistryExtrasSeeder : MonoBehaviour
{
    public FeatureRegistry registry;
    public FeatureRevealHighlighter revealer;
    public UIDocument uiDocument;
    public LayerManager layerManager;
    public MeshToolsWindowController meshToolsWindow;
    public HueSatAdjustWindow hueSatAdjustWindow;
    public PressureCalibrationWindowController pressureCalibWindow;
    public GrassController grassController;
    public ExportWindowController exportWindow;
    public MechaPaint.SpherePainter.SphericalPainterController sphericalPainter;
    public MechaPaint.PatternMaker.PatternMakerController patternMaker;

    public void Seed() { }
}
