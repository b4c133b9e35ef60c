/*
 * Finds the hover-info label once, and Show sets or hides it; Initialize hides it straight away.
 * The other fields are references not used in this code.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class HoverInfoOverlay : MonoBehaviour
{
    public HoverInfoProbe probe;
    public PaintInputBlocker paintInputBlocker;
    public OrbitCamera orbitCamera;
    public StatusBarController statusBar;
    public SubmeshSelectionController submeshSelection;
    public ModeController modeController;

    Label label;

    public void Initialize(UIDocument doc)
    {
        if (doc != null && doc.rootVisualElement != null) label = doc.rootVisualElement.Q<Label>("hover-info-label");
        Show(null);
    }

    // The Info tool's reading in the label; null hides it.
    public void Show(string text)
    {
        if (label == null) return;
        // Only null hides the label: Show("") keeps it visible but blank.
        label.text = text ?? "";
        label.style.display = text != null ? DisplayStyle.Flex : DisplayStyle.None;
    }
}
