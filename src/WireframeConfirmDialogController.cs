/*
 * Shows a modal confirmation before a wireframe setup, reporting the model's polygon count.
 * Initialize finds the element to attach to. Show builds an overlay and box, routes backdrop
 * presses and Escape through Cancel, and routes confirmation through its button. Hide tears the
 * overlay down. Only one dialog exists at a time, and at most one of its two callbacks runs.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UIElements;

public class WireframeConfirmDialogController : MonoBehaviour
{
    public UIThemeController theme;

    private UIDocument uiDocument;
    private VisualElement appRoot;
    private VisualElement overlay;
    private VisualElement box;
    /// <summary>
    /// Cancel callback of the open dialog; Hide clears it, so it is read before hiding.
    /// </summary>
    private Action pendingCancel;

    public void Initialize(UIDocument doc)
    {
        uiDocument = doc;
        if (uiDocument != null)
        {
            var root = uiDocument.rootVisualElement;
            // Attaches under the first element with class app, or under the document root if there
            // is none.
            appRoot = root.Q(null, "app") ?? root;
        }

        if (theme == null)
            theme = FindObjectOfType<UIThemeController>(true);
    }

    public void Show(int polygons, Action onConfirm, Action onCancel)
    {
        // Without a root the dialog cannot show, so the action proceeds as if confirmed.
        if (appRoot == null)
        {
            Debug.LogWarning("[WireframeConfirmDialog] Not initialized.");
            if (onConfirm != null) onConfirm();
            return;
        }

        // Removes any dialog still open; its cancel callback is dropped, not run.
        Hide();
        pendingCancel = onCancel;

        overlay = new VisualElement();
        overlay.AddToClassList("modal-overlay");
        overlay.RegisterCallback<PointerDownEvent>(evt =>
        {
            // Only presses on the backdrop cancel; presses inside the box have a different target.
            if (evt.target == overlay) Cancel();
        });
        overlay.RegisterCallback<KeyDownEvent>(evt =>
        {
            // Key events reach the overlay while focus is inside it, which the focused confirm
            // button provides.
            if (evt.keyCode == KeyCode.Escape) { Cancel(); evt.StopPropagation(); }
        });

        box = new VisualElement();
        box.AddToClassList("modal-box");
        overlay.Add(box);

        // Attached before the view is built, so the confirm button can take focus.
        appRoot.Add(overlay);

        BuildView(polygons, onConfirm);
    }

    public void Hide()
    {
        if (overlay != null)
        {
            overlay.RemoveFromHierarchy();
            overlay = null;
        }
        box = null;
        pendingCancel = null;
    }

    private void BuildView(int polygons, Action onConfirm)
    {
        box.Clear();

        var title = new Label("Set Up Wireframe?");
        title.AddToClassList("modal-title");
        box.Add(title);

        var msg = new Label(
            "MechaPaint wireframes are more than simple wireframes, so they take a moment to set up. " +
            "This model is " + FormatPolys(polygons) + " polygons, which could mean anywhere from " +
            "a few seconds to a couple of minutes the first time. If you didn't mean to, you can do " +
            "this another time.");
        msg.AddToClassList("modal-message");
        box.Add(msg);

        var buttons = new VisualElement();
        buttons.AddToClassList("modal-buttons");
        box.Add(buttons);

        var cancel = new Button();
        cancel.text = "Cancel";
        cancel.AddToClassList("modal-btn");
        cancel.clicked += Cancel;
        buttons.Add(cancel);

        var confirm = new Button();
        confirm.text = "Do it, I can wait";
        confirm.AddToClassList("modal-btn");
        confirm.AddToClassList("save-opt-confirm");
        confirm.clicked += () =>
        {
            // Cleared first so confirming never also runs the cancel callback.
            pendingCancel = null;
            Hide();
            if (onConfirm != null) onConfirm();
        };
        buttons.Add(confirm);

        confirm.Focus();
    }

    private void Cancel()
    {
        // Copied because Hide clears the field before the callback runs.
        var cancelAction = pendingCancel;
        pendingCancel = null;
        Hide();
        if (cancelAction != null) cancelAction();
    }

    private static string FormatPolys(int n)
    {
        // Uses invariant group separators, so 1234567 gives 1,234,567 regardless of locale.
        return n.ToString("N0", CultureInfo.InvariantCulture);
    }
}
