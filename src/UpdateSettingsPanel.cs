/*
 * Initialize takes a UI document and an update checker; its body is empty.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class UpdateSettingsPanel : MonoBehaviour
{
    public void Initialize(UIDocument doc, UpdateChecker updateChecker) { }
}
