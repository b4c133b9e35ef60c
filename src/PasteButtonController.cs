using UnityEngine;
using UnityEngine.UIElements;

public class PasteButtonController : MonoBehaviour
{
    public PasteImageController pasteController;
    public UIDocument uiDocument;

    public void Initialize(UIDocument doc) { }
}
