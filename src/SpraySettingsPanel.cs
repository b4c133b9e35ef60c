/*
 * Initialize receives the UI document, the spray controller and the spray settings.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SpraySettingsPanel : MonoBehaviour
{
    public void Initialize(UIDocument doc, SprayCanController sprayCanController, SpraySettings spraySettings) { }
}
