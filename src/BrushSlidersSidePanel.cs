/*
 * A MonoBehaviour whose Initialize takes the UI document and does nothing with it.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class BrushSlidersSidePanel : MonoBehaviour
{
    public void Initialize(UIDocument doc) { }
}
