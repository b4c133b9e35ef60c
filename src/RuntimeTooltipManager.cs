/*
 * A MonoBehaviour exposing an Initialize method that takes a UI document.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class RuntimeTooltipManager : MonoBehaviour
{
    public void Initialize(UIDocument doc) { }
}
