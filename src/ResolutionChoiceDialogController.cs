using System;
using UnityEngine;
using UnityEngine.UIElements;

public class ResolutionChoiceDialogController : MonoBehaviour
{
    // The canvas sizes the program paints at (as the UV rebuild offers them).
    static readonly int[] Sizes = { 512, 1024, 2048, 4096 };
    public PaintEngine paintEngine;
    VisualElement appRoot;
    VisualElement overlay;

    public void Initialize(UIDocument doc) { appRoot = ModalBox.AppRoot(doc); }

    // Asks for the canvas size and hands the chosen one on; without a document, the current one.
    public void Ask(int current, Action<int> chosen)
    {
        if (appRoot == null) { chosen(current); return; }
        if (overlay != null) overlay.RemoveFromHierarchy();
        overlay = ModalBox.Open(appRoot, "Canvas Size", "The paint texture size for this model, kept for later loads (now " + current + ").",
            out _, out VisualElement buttons);
        foreach (int size in Sizes)
        {
            int s = size;
            ModalBox.AddButton(buttons, s.ToString(), () =>
            {
                overlay.RemoveFromHierarchy();
                overlay = null;
                chosen(s);
            });
        }
    }
}
