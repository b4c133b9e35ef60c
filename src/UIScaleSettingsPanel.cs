/*
 * A component whose only member, Initialize, receives the UI document.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class UIScaleSettingsPanel : MonoBehaviour
{
    public void Initialize(UIDocument doc) { }
}
