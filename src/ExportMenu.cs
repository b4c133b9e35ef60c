/*
 * Builds a popup holding Export and Export As... under the app root each time Toggle opens it, and
 * removes it when Toggle closes it. Choosing an item first toggles the menu shut through the
 * remembered anchor, then runs its export only if a window controller is set. Without an app root
 * the menu counts as open but shows nothing.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class ExportMenu : MonoBehaviour
{
    public ExportWindowController exportWindow;
    public TextureExportLink exportLink;
    public bool isOpen;
    public Button anchor;
    VisualElement appRoot;
    VisualElement popup;

    public void Initialize(UIDocument doc) { appRoot = ModalBox.AppRoot(doc); }

    // The export caret's menu: Export, and Export As... to choose another file or options.
    public void Toggle(Button anchor)
    {
        this.anchor = anchor;
        isOpen = !isOpen;
        if (popup != null) popup.RemoveFromHierarchy();
        popup = null;
        if (!isOpen || appRoot == null) return;
        popup = new VisualElement();
        popup.AddToClassList("dark-popup");
        Item("Export", () => exportWindow.Export());
        Item("Export As...", () => exportWindow.ExportAs());
        appRoot.Add(popup);
    }

    void Item(string text, System.Action run)
    {
        var b = new Button(() => { Toggle(anchor); if (exportWindow != null) run(); }) { text = text };
        b.AddToClassList("dark-popup-item");
        popup.Add(b);
    }
}
