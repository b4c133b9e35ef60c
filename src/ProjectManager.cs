using UnityEngine;

public class ProjectManager : MonoBehaviour
{
    public AppManager appManager;
    public ModelImporter modelImporter;
    public LwoContentAnnouncer lwoContentAnnouncer;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public TransparencyMask transparencyMask;
    public PaintMask paintMask;
    public OrbitCamera orbitCamera;
    public ReferenceImageController referenceImages;
    public LiveRegionsStore liveRegionsStore;
    public SymmetrySettings symmetry;
    public ModelOpacityController modelOpacity;
    public MechaPaint.PBR.SubmeshBaseMaterialController baseMaterial;
    public ProjectionController projectionController;
    public MeshGhoster ghoster;
    public GhostPaintStore ghostStore;
    public TextureExportLink exportLink;
    public ExportDirtyTracker exportDirty;
    public LayeredTextureExporter layeredExporter;
    public ExportTargetSettings exportTargetSettings;
    public RobloxAvatarController robloxAvatar;
    public RobloxR15AvatarController r15Avatar;
    public PolytoriaAvatarController polytoriaAvatar;
    public MechaPaint.SpherePainter.SphericalPainterController sphericalPainter;
    public TextureLibraryManager textureLibrary;
    public SaveDirtySet saveDirty;
    public TextDecalManager textDecals;
    public ColorFavoritesController colorFavorites;

    public void MarkAssetsDirty() { }
}
