using UnityEngine;
using UnityEngine.UIElements;

public class ScrollSettingsPanel : MonoBehaviour
{
    public void Initialize(UIDocument doc, OrbitCamera orbitCamera) { }
}
