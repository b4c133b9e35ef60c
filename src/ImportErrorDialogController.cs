/*
 * Shows a one-button modal error built by ModalBox over the app root. Show first closes any open
 * dialog, so at most one overlay exists, and title, message and isOpen stay readable afterwards.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class ImportErrorDialogController : MonoBehaviour
{
    public bool isOpen;
    public string title;
    public string message;
    VisualElement appRoot;
    VisualElement overlay;

    public void Initialize(UIDocument doc) { appRoot = ModalBox.AppRoot(doc); }

    // Shows the title and message in the document until OK closes it.
    public void Show(string title, string message)
    {
        Close();
        this.title = title;
        this.message = message;
        isOpen = true;
        // Without an app root the dialog is still recorded as open, but nothing is drawn.
        if (appRoot == null) return;
        overlay = ModalBox.Open(appRoot, title, message, out _, out VisualElement buttons);
        ModalBox.AddButton(buttons, "OK", Close);
    }

    public void Close()
    {
        isOpen = false;
        // Close is also OK's handler, and it can be called repeatedly with no overlay present.
        if (overlay != null) overlay.RemoveFromHierarchy();
        overlay = null;
    }
}
