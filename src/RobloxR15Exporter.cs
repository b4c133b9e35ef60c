/*
 * Holds public references to the paint engine, layer manager, two texture exporters, R15 avatar,
 * status bar and trial watermark.
 */
using UnityEngine;

public class RobloxR15Exporter : MonoBehaviour
{
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public LayeredTextureExporter layeredExporter;
    public TextureExporter textureExporter;
    public RobloxR15AvatarController avatar;
    public StatusBarController statusBar;
    public TrialWatermark trialWatermark;
}
