/*
 * Keeps status bar, audit, tools panel and diagnostic tool references. Initialize accepts the
 * overlay and probe but does nothing.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class HoverInfoSettingsPanel : MonoBehaviour
{
    public StatusBarController statusBar;
    public ModelPaintAudit audit;
    public ToolsPanel toolsPanel;
    public DiagnosticToolController diagnosticTool;

    public void Initialize(UIDocument doc, HoverInfoOverlay hoverInfoOverlay, HoverInfoProbe hoverInfoProbe) { }
}
