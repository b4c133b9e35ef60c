using UnityEngine;
using UnityEngine.UIElements;

public class GrimeSettingsPanel : MonoBehaviour
{
    public void Initialize(UIDocument doc, DirtBaker dirtBaker, DirtToolController dirtToolController) { }
}
