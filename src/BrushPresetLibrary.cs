/*
 * A component holding settings, bridge and brush references. Its Initialize has an empty body.
 */
using UnityEngine;

public class BrushPresetLibrary : MonoBehaviour
{
    public DecalSettings settings;
    public DecalBridge bridge;
    public DecalBrushController brush;

    public void Initialize() { }
}
