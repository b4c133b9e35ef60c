/*
 * A MonoBehaviour whose Initialize method takes a UI document and an OrbitCamera.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class RotationStyleSettingsPanel : MonoBehaviour
{
    public void Initialize(UIDocument doc, OrbitCamera orbitCamera) { }
}
