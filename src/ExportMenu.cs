using UnityEngine;
using UnityEngine.UIElements;

public class ExportMenu : MonoBehaviour
{
    public ExportWindowController exportWindow;
    public TextureExportLink exportLink;
    public bool isOpen;
    public Button anchor;

    public void Initialize(UIDocument doc) { }

    public void Toggle(Button anchor)
    {
        this.anchor = anchor;
        isOpen = !isOpen;
    }
}
