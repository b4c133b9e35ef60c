using UnityEngine;
using UnityEngine.UIElements;

public class PhotoMeshWindowController : MonoBehaviour
{
    public MechaPaint.PBR.PhotoMeshBuilder meshBuilder;
    public StatusBarController statusBar;
    public ImageCacheManager imageCache;
    public bool isOpen;

    public void Initialize(UIDocument doc) { }
    public void SetOpen(bool open) { isOpen = open; }
}
