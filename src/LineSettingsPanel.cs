using UnityEngine;
using UnityEngine.UIElements;

public class LineSettingsPanel : MonoBehaviour
{
    public void Initialize(UIDocument doc, LineToolController lineToolController) { }
}
