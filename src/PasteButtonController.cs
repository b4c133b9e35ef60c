/*
 * Connects the document's paste button to the image paste controller; with no document or no such
 * button, nothing is wired.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class PasteButtonController : MonoBehaviour
{
    public PasteImageController pasteController;
    public UIDocument uiDocument;

    // The viewport's paste button pastes as Edit > Paste does.
    public void Initialize(UIDocument doc)
    {
        var paste = doc != null ? doc.rootVisualElement.Q<Button>("paste-btn") : null;
        // The controller is read at each click, so one assigned later still works, and while it is
        // null clicks do nothing.
        if (paste != null) paste.clicked += () => { if (pasteController != null) pasteController.TryPasteImage(); };
    }
}
