using UnityEngine;
using UnityEngine.UIElements;

public class TapeToolbarController : MonoBehaviour
{
    public void Initialize(UIDocument doc, PaintMask paintMask, MaskPanel maskPanel) { }
}
