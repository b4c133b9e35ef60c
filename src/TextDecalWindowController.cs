/*
 * Holds the decal manager, font library and decal tool; Initialize receives the UI document.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class TextDecalWindowController : MonoBehaviour
{
    public TextDecalManager manager;
    public RuntimeFontLibrary fontLibrary;
    public TextDecalToolController tool;

    public void Initialize(UIDocument doc) { }
}
