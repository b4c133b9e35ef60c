/*
 * A MonoBehaviour whose Initialize method takes the UI document.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SliderStyler : MonoBehaviour
{
    public void Initialize(UIDocument doc) { }
}
