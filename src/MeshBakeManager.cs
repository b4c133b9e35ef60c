using UnityEngine;

public class MeshBakeManager : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public HighPolyBakeSource bakeSource;
    public HighPolyProjector projector;
    public MeshBakeRasterizer rasterizer;
    public NormalMapBaker normalBaker;
    public ColliderBaker colliderBaker;
    public StatusBarController statusBar;
}
