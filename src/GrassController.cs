using UnityEngine;

public class GrassController : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public StatusBarController statusBar;
    public GrassCardBuilder builder;
    public GrassCardGuide guide;
    public ResolutionChoiceDialogController resolutionDialog;
    // A grass card starts as a flat square to paint the blades on.
    public void OpenGrass()
    {
        if (appManager != null) appManager.LoadSquare();
    }
}
