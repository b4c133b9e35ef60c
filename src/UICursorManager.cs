/*
 * A component whose only member, Initialize, receives the UI document.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class UICursorManager : MonoBehaviour
{
    public void Initialize(UIDocument doc) { }
}
