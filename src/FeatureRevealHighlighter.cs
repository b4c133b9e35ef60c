using UnityEngine;
using UnityEngine.UIElements;

public class FeatureRevealHighlighter : MonoBehaviour
{
    public ModeController modeController;
    public ToolsPanel toolsPanel;
    public VisualElement lastRevealed;
    UIDocument doc;

    public void Initialize(UIDocument doc) { this.doc = doc; }

    // Brings the named element on screen (switching to the sidebar that holds it) and marks it with
    // a highlight class until the next reveal.
    public void RevealElement(string elementName)
    {
        if (doc == null || doc.rootVisualElement == null || string.IsNullOrEmpty(elementName)) return;
        var el = doc.rootVisualElement.Q(elementName);
        if (el == null) return;
        if (modeController != null) modeController.ShowModeOf(el);
        if (lastRevealed != null) lastRevealed.RemoveFromClassList("feature-reveal");
        el.AddToClassList("feature-reveal");
        lastRevealed = el;
    }
}
