using UnityEngine;
using UnityEngine.UIElements;

public class DiagnosisKeyWindow : MonoBehaviour
{
    public PaintDiagnosisController diagnosis;
    public bool isOpen;

    public void Initialize(UIDocument doc) { }
    public void Open() { isOpen = true; }
}
