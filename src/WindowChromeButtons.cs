/*
 * Builds UI Toolkit title-bar buttons with inline styles and their own pointer feedback. The close
 * button shows a red glyph on a translucent plate of the same red, whose alpha steps from rest to
 * hover to pressed. Icon buttons show a tinted texture on a dark bordered plate that is brightened
 * by a multiplier. Each button keeps its hover and pressed flags in closure variables shared by
 * its pointer callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;

public static class WindowChromeButtons
{
    public static readonly Color CloseRed = new Color(1f, 0.42f, 0.471f, 1f);
    public static readonly Color IconGrey = new Color(0.5f, 0.5f, 0.5f, 1f);

    public static readonly Color IconRestPlate = Hex(34, 35, 35);
    public static readonly Color IconRestEdge = Hex(91, 93, 95);
    /// <summary>
    /// These are the close plate's alpha at rest, on hover and when pressed; the RGB always comes
    /// from CloseRed.
    /// </summary>
    public const float CloseRestAlpha = 0.16f;
    public const float CloseHoverAlpha = 0.28f;
    public const float CloseDownAlpha = 0.42f;

    /// <summary>
    /// Brightness multipliers for icon plates, where 1 is rest.
    /// </summary>
    public static readonly float HoverStep = 1.75f;
    public static readonly float DownStep = 2.625f;

    public const float CloseSize = 26f;
    public const float IconSize = 26f;
    public const float IconGlyphSize = 15f;
    /// <summary>
    /// Scales how far the border follows the plate: hover gives the edge 1 + 0.75 × 0.5 = 1.375,
    /// and press gives 1 + 1.625 × 0.5 = 1.8125.
    /// </summary>
    public const float EdgeStepDamping = 0.5f;
    /// <summary>
    /// Negative margin that pulls a button into the space beside it.
    /// </summary>
    public const float CornerInsetPull = -8f;
    /// <summary>
    /// Horizontal space the close button takes in a row: 26 wide + 6 right margin − 8 left margin =
    /// 24.
    /// </summary>
    public const float CloseBoxAdvance = CloseSize + 6f + CornerInsetPull;

    public static Button CreateCloseButton(Action onClick, string tooltip)
    {
        var btn = new Button();
        btn.name = "window-close-btn";
        btn.text = "X";
        // Falls back to Close for a null or empty tooltip.
        btn.tooltip = string.IsNullOrEmpty(tooltip) ? "Close" : tooltip;
        btn.style.width = CloseSize;
        btn.style.height = CloseSize;
        btn.style.paddingLeft = 0;
        btn.style.paddingRight = 0;
        btn.style.paddingTop = 0;
        btn.style.paddingBottom = 0;
        btn.style.marginLeft = CornerInsetPull;
        btn.style.marginRight = 6f;
        btn.style.marginTop = 0;
        btn.style.marginBottom = 0;
        btn.style.fontSize = 14;
        btn.style.unityFontStyleAndWeight = FontStyle.Bold;
        btn.style.unityTextAlign = TextAnchor.MiddleCenter;
        btn.style.borderTopWidth = 0;
        btn.style.borderRightWidth = 0;
        btn.style.borderBottomWidth = 0;
        btn.style.borderLeftWidth = 0;
        btn.style.borderTopLeftRadius = 6f;
        btn.style.borderTopRightRadius = 6f;
        btn.style.borderBottomLeftRadius = 6f;
        btn.style.borderBottomRightRadius = 6f;
        btn.style.color = CloseRed;
        SetPlate(btn, CloseRestAlpha);

        // Per-button state captured by the callbacks below; pressing and then leaving keeps the
        // pressed alpha until release.
        bool held = false;
        bool over = false;
        btn.RegisterCallback<PointerEnterEvent>(_ => { over = true; SetPlate(btn, held ? CloseDownAlpha : CloseHoverAlpha); });
        btn.RegisterCallback<PointerLeaveEvent>(_ => { over = false; SetPlate(btn, held ? CloseDownAlpha : CloseRestAlpha); });
        btn.RegisterCallback<PointerDownEvent>(_ => { held = true; SetPlate(btn, CloseDownAlpha); });
        btn.RegisterCallback<PointerUpEvent>(_ => { held = false; SetPlate(btn, over ? CloseHoverAlpha : CloseRestAlpha); });
        // Losing pointer capture also clears the pressed state.
        btn.RegisterCallback<PointerCaptureOutEvent>(_ => { held = false; SetPlate(btn, over ? CloseHoverAlpha : CloseRestAlpha); });

        if (onClick != null) btn.clicked += onClick;
        return btn;
    }

    public static Button CreateIconButton(string iconResourcePath, string tooltip, Action onClick, bool cornerPull)
    {
        var btn = new Button();
        btn.text = string.Empty;
        btn.tooltip = tooltip;
        btn.style.width = IconSize;
        btn.style.height = IconSize;
        btn.style.paddingLeft = 0;
        btn.style.paddingRight = 0;
        btn.style.paddingTop = 0;
        btn.style.paddingBottom = 0;
        btn.style.marginLeft = 0;
        // With cornerPull, the negative right margin draws the next element 8 units closer.
        btn.style.marginRight = cornerPull ? CornerInsetPull : 0f;
        btn.style.marginTop = 0;
        btn.style.marginBottom = 0;
        btn.style.alignItems = Align.Center;
        btn.style.justifyContent = Justify.Center;
        btn.style.backgroundColor = IconRestPlate;
        btn.style.borderTopWidth = 1f;
        btn.style.borderRightWidth = 1f;
        btn.style.borderBottomWidth = 1f;
        btn.style.borderLeftWidth = 1f;
        SetAllBorderColors(btn, IconRestEdge);
        btn.style.borderTopLeftRadius = 6f;
        btn.style.borderTopRightRadius = 6f;
        btn.style.borderBottomLeftRadius = 6f;
        btn.style.borderBottomRightRadius = 6f;

        var icon = new VisualElement();
        // Ignoring picks keeps pointer events on the button itself, so hover and press still fire
        // over the glyph.
        icon.pickingMode = PickingMode.Ignore;
        icon.style.width = IconGlyphSize;
        icon.style.height = IconGlyphSize;
        icon.style.flexShrink = 0;
        icon.style.unityBackgroundImageTintColor = IconGrey;
        var tex = Resources.Load<Texture2D>(iconResourcePath);
        // Resources.Load returns null for a missing asset, and the button then shows a dash
        // instead.
        if (tex != null) icon.style.backgroundImage = new StyleBackground(tex);
        else btn.text = "-";
        btn.Add(icon);

        bool held = false;
        bool over = false;
        Action paint = () =>
        {
            // Press wins over hover. Example at hover: the plate channel 34/255 ≈ 0.133 becomes ≈
            // 0.233.
            float a = held ? DownStep : over ? HoverStep : 1.0f;
            btn.style.backgroundColor = Brighten(IconRestPlate, a);
            SetAllBorderColors(btn, Brighten(IconRestEdge, 1.0f + (a - 1.0f) * EdgeStepDamping));
        };
        btn.RegisterCallback<PointerEnterEvent>(_ => { over = true; paint(); });
        btn.RegisterCallback<PointerLeaveEvent>(_ => { over = false; paint(); });
        btn.RegisterCallback<PointerDownEvent>(_ => { held = true; paint(); });
        btn.RegisterCallback<PointerUpEvent>(_ => { held = false; paint(); });
        btn.RegisterCallback<PointerCaptureOutEvent>(_ => { held = false; paint(); });

        if (onClick != null) btn.clicked += onClick;
        return btn;
    }

    private static Color Hex(int r, int g, int b) =>
        new Color(r / 255f, g / 255f, b / 255f, 1f);

    /// <summary>
    /// Scales RGB with each channel clamped to 1 and keeps alpha, so a factor above 1 cannot
    /// overflow.
    /// </summary>
    private static Color Brighten(Color c, float factor) =>
        new Color(Mathf.Clamp01(c.r * factor), Mathf.Clamp01(c.g * factor), Mathf.Clamp01(c.b * factor), c.a);

    private static void SetAllBorderColors(VisualElement e, Color c)
    {
        e.style.borderTopColor = c;
        e.style.borderRightColor = c;
        e.style.borderBottomColor = c;
        e.style.borderLeftColor = c;
    }

    /// <summary>
    /// Keeps CloseRed's hue and only swaps the alpha.
    /// </summary>
    private static void SetPlate(VisualElement e, float alpha)
    {
        e.style.backgroundColor = new Color(CloseRed.r, CloseRed.g, CloseRed.b, alpha);
    }
}
