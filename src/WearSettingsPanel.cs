/*
 * Initialize receives a UI document and a WearToolController; its body is empty.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class WearSettingsPanel : MonoBehaviour
{
    public void Initialize(UIDocument doc, WearToolController wearToolController) { }
}
