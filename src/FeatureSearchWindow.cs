/*
 * Initialize binds three named elements and subscribes Refresh to every edit of the field. Open
 * shows the window and focuses the field, and Close hides it through the base window. Refresh
 * rebuilds the result buttons from scratch on each change, and a chosen button closes the window
 * before acting.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;

// The feature finder: a search field over the registry's entries, listing those whose name,
// description, keywords or place hold every typed word. Choosing one runs it, or reveals its control.
public class FeatureSearchWindow : ToggledWindow
{
    public FeatureRegistry registry;
    public FeatureRevealHighlighter revealer;
    TextField field;
    VisualElement results;

    public void Initialize(UIDocument doc)
    {
        // Returns early once the window is bound, so a second call does not add a second
        // value-changed callback.
        if (doc == null || doc.rootVisualElement == null || window != null) return;
        window = doc.rootVisualElement.Q("feature-search-window");
        field = doc.rootVisualElement.Q<TextField>("feature-search-field");
        results = doc.rootVisualElement.Q("feature-search-results");
        // If any of the three elements is missing, nothing is subscribed, though window may
        // already be set.
        if (window == null || field == null || results == null) return;
        field.RegisterValueChangedCallback(e => Refresh());
        SetOpen(false);
    }

    public void Open()
    {
        SetOpen(true);
        if (field != null) field.Focus();
    }

    public void Close() { SetOpen(false); }

    void Refresh()
    {
        results.Clear();
        // Splits on spaces with empty pieces dropped: "  Brush  size" gives ["brush","size"], and
        // a blank field gives none and leaves the list empty.
        var words = field.value.ToLowerInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || registry == null) return;
        foreach (var entry in registry.entries)
        {
            // The words never contain spaces, so each one must match inside a single field rather
            // than across two. Null fields join as empty text.
            string text = (entry.name + " " + entry.description + " " + entry.keywords + " " + entry.location).ToLowerInvariant();
            // Every word must appear as a substring, so "bru siz" matches "Brush Size".
            if (Array.TrueForAll(words, w => text.Contains(w)))
                results.Add(new Button(() => Choose(entry)) { text = entry.name, tooltip = entry.location + ": " + entry.description });
        }
    }

    void Choose(FeatureEntry entry)
    {
        Close();
        // An action wins: when invoke is set, revealPrepare and the reveal are both skipped.
        if (entry.invoke != null) { entry.invoke(); return; }
        if (entry.revealPrepare != null) entry.revealPrepare();
        if (revealer != null) revealer.RevealElement(entry.revealElement);
    }
}
