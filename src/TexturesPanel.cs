using UnityEngine;
using UnityEngine.UIElements;

public class TexturesPanel : MonoBehaviour
{
    public TexturesWindowController texturesWindow;

    public void Initialize(UIDocument doc, TextureLibraryManager textureLibraryManager) { }
}
