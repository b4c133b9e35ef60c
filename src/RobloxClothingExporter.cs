/*
 * Holds public references to the paint engine, layer manager, both texture exporters, avatar
 * controller and status bar.
 */
using UnityEngine;

public class RobloxClothingExporter : MonoBehaviour
{
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public LayeredTextureExporter layeredExporter;
    public TextureExporter textureExporter;
    public RobloxAvatarController avatar;
    public StatusBarController statusBar;
}
