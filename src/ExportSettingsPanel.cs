using UnityEngine;
using UnityEngine.UIElements;

public class ExportSettingsPanel : MonoBehaviour
{
    public void Initialize(UIDocument doc, ExportTargetSettings exportTargetSettings, ExportWindowController exportWindowController) { }
}
