/*
 * Holds references to a decal bridge and a decal brush controller.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class PenInputSettingsPanel : MonoBehaviour
{
    public DecalBridge bridge;
    public DecalBrushController decalBrush;

    public void Initialize(UIDocument doc) { }
}
