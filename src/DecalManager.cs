/*
 * Holds the decal pipeline's components and two mode flags. Erasing implies brush mode: turning
 * erase on also turns brush mode on, and any SetBrushMode call turns erase off. Turning erase off
 * leaves brush mode as it is.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class DecalManager : MonoBehaviour
{
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public DecalBridge bridge;
    public DecalCompositor compositor;
    public DecalBrushController brush;
    public DecalSettings settings;
    public PatternProjector projector;
    public bool brushMode;
    public bool eraseMode;

    public void Initialize(UIDocument doc) { }

    public bool IsBrushMode() { return brushMode; }

    public void SetBrushMode(bool on)
    {
        brushMode = on;
        eraseMode = false;
    }

    public void SetEraseMode(bool on)
    {
        eraseMode = on;
        if (on) brushMode = true;
    }
}
