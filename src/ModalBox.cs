using System;
using UnityEngine.UIElements;

// The modal overlay the program's dialogs share (as the first commit's confirm dialogs build it):
// a dim overlay on the app root holding a box with a title, an optional message and a button row.
public static class ModalBox
{
    // The element the overlays go on: the one with the "app" class, else the document root.
    public static VisualElement AppRoot(UIDocument doc)
    {
        if (doc == null || doc.rootVisualElement == null) return null;
        return doc.rootVisualElement.Q(null, "app") ?? doc.rootVisualElement;
    }

    public static VisualElement Open(VisualElement appRoot, string title, string message, out VisualElement box, out VisualElement buttons)
    {
        var overlay = new VisualElement();
        overlay.AddToClassList("modal-overlay");
        box = new VisualElement();
        box.AddToClassList("modal-box");
        overlay.Add(box);
        var head = new Label(title);
        head.AddToClassList("modal-title");
        box.Add(head);
        if (message != null)
        {
            var msg = new Label(message);
            msg.AddToClassList("modal-message");
            box.Add(msg);
        }
        buttons = new VisualElement();
        buttons.AddToClassList("modal-buttons");
        box.Add(buttons);
        appRoot.Add(overlay);
        return overlay;
    }

    public static Button AddButton(VisualElement buttons, string text, Action onClick)
    {
        var b = new Button(onClick) { text = text };
        b.AddToClassList("modal-btn");
        buttons.Add(b);
        return b;
    }
}
