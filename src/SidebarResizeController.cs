/*
 * A MonoBehaviour exposing an Initialize method that takes the UI document.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SidebarResizeController : MonoBehaviour
{
    public void Initialize(UIDocument doc) { }
}
