/*
 * A panel component holding the status bar, heavy-bake confirmation, progress dialog, bake
 * manager, high-poly source and normal baker. Initialize receives the document, the bake manager
 * and the source.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class NormalBakePanel : MonoBehaviour
{
    public StatusBarController statusBar;
    public HeavyBakeConfirmDialogController heavyConfirm;
    public BakeProgressDialogController bakeProgress;
    public MeshBakeManager bakeManager;
    public HighPolyBakeSource bakeSource;
    public NormalMapBaker normalBaker;

    public void Initialize(UIDocument doc, MeshBakeManager meshBakeManager, HighPolyBakeSource highPolyBakeSource) { }
}
