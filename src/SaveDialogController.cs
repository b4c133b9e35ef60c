using UnityEngine;
using UnityEngine.UIElements;

public class SaveDialogController : MonoBehaviour
{
    public LayeredTextureExporter exporter;
    public TextureExportLink exportLink;
    public UVPreviewController uvPreview;
    // The dialog's choices: every submesh or the shown one, merged or a file per layer, and the
    // "keep saving to this file" tick box (on by default).
    public bool allSubmeshes = true;
    public bool merge = true;
    public bool keepLink = true;
    VisualElement appRoot;
    VisualElement overlay;

    public void Initialize(UIDocument doc) { appRoot = ModalBox.AppRoot(doc); }

    // Export Texture Settings: asks for the three choices; Save then asks where through the file
    // dialog and writes with them, Cancel writes nothing. Without a document it saves at once.
    public void Show()
    {
        if (appRoot == null) { Save(); return; }
        Hide();
        overlay = ModalBox.Open(appRoot, "Export Texture Settings", null, out VisualElement box, out VisualElement buttons);
        var all = Choice(box, buttons, "All submeshes (off: the shown one)", allSubmeshes);
        var merged = Choice(box, buttons, "Merge layers (off: a file per layer)", merge);
        var keep = Choice(box, buttons, "Keep saving to this file", keepLink);
        ModalBox.AddButton(buttons, "Cancel", Hide);
        ModalBox.AddButton(buttons, "Save", () =>
        {
            allSubmeshes = all.value;
            merge = merged.value;
            keepLink = keep.value;
            Hide();
            Save();
        });
    }

    static Toggle Choice(VisualElement box, VisualElement buttons, string label, bool on)
    {
        var t = new Toggle(label) { value = on };
        box.Insert(box.IndexOf(buttons), t);
        return t;
    }

    void Save()
    {
        if (exporter != null) exporter.Export(allSubmeshes, merge, keepLink);
    }

    void Hide()
    {
        if (overlay != null) overlay.RemoveFromHierarchy();
        overlay = null;
    }
}
