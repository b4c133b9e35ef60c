/*
 * Holds the textures panel; Initialize receives the UI document.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class TexturesWindowController : MonoBehaviour
{
    public TexturesPanel texturesPanel;

    public void Initialize(UIDocument doc) { }
}
