/*
 * Builds a toolbar button with the tbtn and tbtn-caret classes and a child element whose content
 * RefWindowGlyphs.DrawMenuCaret draws.
 */
using UnityEngine.UIElements;

public static class ToolbarCaretButton
{
    public static Button Create(string elementName, string tooltip)
    {
        var b = new Button { name = elementName, tooltip = tooltip };
        b.AddToClassList("tbtn");
        b.AddToClassList("tbtn-caret");
        var glyph = new VisualElement();
        glyph.AddToClassList("tbtn-caret-glyph");
        glyph.generateVisualContent += RefWindowGlyphs.DrawMenuCaret;
        b.Add(glyph);
        return b;
    }
}
