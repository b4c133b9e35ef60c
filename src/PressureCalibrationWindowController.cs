/*
 * Holds a reference to the pen input settings panel.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class PressureCalibrationWindowController : MonoBehaviour
{
    public PenInputSettingsPanel penInputPanel;

    public void Initialize(UIDocument doc) { }
}
