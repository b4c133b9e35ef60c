using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Keeps the favorites column in step with the favorites list; each Favorite owns its swatch
/// element, and removing one takes both out.
/// </summary>
public class ColorFavoritesController : MonoBehaviour
{
    public PaintEngine paintEngine;
    public StampManager stampManager;
    public StampsPanel stampsPanel;
    public GradientManager gradientManager;
    public GradientPanel gradientPanel;

    public VisualElement container;       // "color-favorites" (the column)
    public Button addButton;              // "+" (created once in UXML)

    public List<Favorite> favorites = new List<Favorite>();

    /// <summary>
    /// Snapshot of one swatch. A solid favorite uses color plus optional stamp, a gradient favorite
    /// uses the gradient fields only.
    /// </summary>
    public class Favorite
    {
        public Color color;               // for a solid favorite: the color; for a gradient favorite: gradientStart
        public int stampIndex;            // -1 if none
        public Texture2D stamp;           // may be null
        public bool preserveColor;
        // Gradient state. When hasGradient is true, stampIndex/stamp/preserveColor are ignored.
        public bool hasGradient;
        public Color gradientStart;
        public Color gradientEnd;
        public int gradientFillMode;      // GradientManager.FillMode as int
        public VisualElement element;     // the swatch in the column
    }

    /// <summary>
    /// If the UIDocument or either named element is missing, this returns early and container stays
    /// null, so AddCurrent and AddRestored then do nothing.
    /// </summary>
    public void Initialize(UIDocument uiDoc, PaintEngine engine, StampManager stamps, StampsPanel panel)
    {
        if (uiDoc == null) { Debug.LogWarning("[ColorFavoritesController] uiDoc is null."); return; }
        paintEngine = engine;
        stampManager = stamps;
        stampsPanel = panel;

        VisualElement root = uiDoc.rootVisualElement;
        container = root.Q("color-favorites");
        addButton = root.Q<Button>("color-fav-add");
        if (container == null || addButton == null)
        {
            Debug.LogWarning("[ColorFavoritesController] 'color-favorites' or 'color-fav-add' not found in UXML.");
            return;
        }
        // The handler is added on each call, so calling Initialize twice would add two favorites
        // per click.
        addButton.clicked += AddCurrent;

        // Enforce a strict square-swatch column layout.
        container.style.width = FavSwatchWidth;
        container.style.right = 7f;
        container.style.alignItems = Align.Center;

        addButton.style.width = SwatchWidth;
        addButton.style.minWidth = SwatchWidth;
        addButton.style.maxWidth = SwatchWidth;
    }

    const float RightInset = 12f;
    const float CenterFromEdge = 27f;

    // Snapshot the current color+stamp and add it to the column.
    public void AddCurrent()
    {
        if (container == null) return;
        Favorite fav = new Favorite();
        if (gradientManager != null && gradientManager.gradientOn)
        {
            fav.hasGradient = true;
            fav.gradientStart = gradientManager.startColor;
            fav.gradientEnd = gradientManager.endColor;
            fav.gradientFillMode = (int)gradientManager.fillMode;
            fav.color = gradientManager.startColor; // fallback swatch tint
            fav.stampIndex = -1;
        }
        else
        {
            // Alpha is forced to 1 so the swatch background is never see-through, whatever alpha
            // the brush carries.
            fav.color = paintEngine != null ? paintEngine.brushColor : Color.white;
            fav.color.a = 1f;
            // Stamp index is -1 whenever there is no stamp manager or the current index is out of
            // range; the stamp texture is then null.
            fav.stamp = GetCurrentStamp(out fav.stampIndex, out fav.preserveColor);
        }
        AddFavoriteElement(fav);
    }

    // Add a favorite from saved data (startup restore). No save-on-add here.
    public void AddRestored(Color color, int stampIndex, bool preserveColor,
                            bool hasGradient = false,
                            Color gradientStart = default, Color gradientEnd = default,
                            int gradientFillMode = 0)
    {
        if (container == null) return;
        Favorite fav = new Favorite();
        fav.color = color;
        fav.hasGradient = hasGradient;
        if (hasGradient)
        {
            fav.gradientStart = gradientStart;
            fav.gradientEnd = gradientEnd;
            fav.gradientFillMode = gradientFillMode;
            fav.stampIndex = -1;
        }
        else
        {
            fav.stampIndex = stampIndex;
            fav.preserveColor = preserveColor;
            fav.stamp = ResolveStamp(stampIndex);
        }
        AddFavoriteElement(fav);
    }

    const int GradientSwatchSteps = 48;
    const float SwatchWidth = 30f;
    const float FavSwatchWidth = 40f;

    /// <summary>
    /// The favorites list and the column keep the same order because every swatch goes just before
    /// "+", which stays last.
    /// </summary>
    void AddFavoriteElement(Favorite fav)
    {
        VisualElement el = new VisualElement();
        el.AddToClassList("color-fav-swatch");
        el.tooltip = fav.hasGradient ? "Click: use this gradient   Alt+click: remove"
                                     : "Click: use this color   Alt+click: remove";
        el.style.width = FavSwatchWidth;
        el.style.minWidth = FavSwatchWidth;
        el.style.maxWidth = FavSwatchWidth;

        PaintSwatch(el, fav);

        // The lambda captures this Favorite, so a click always acts on its own entry even after
        // others are removed.
        el.RegisterCallback<PointerDownEvent>(evt => OnSwatchDown(evt, fav));

        fav.element = el;
        favorites.Add(fav);

        // Insert BEFORE the "+" button if it's already parented to the column,
        // otherwise just add.
        int addIndex = container.IndexOf(addButton);
        if (addIndex >= 0) container.Insert(addIndex, el);
        else container.Add(el);
    }

    // Rules:
    //  - Alt+click removes the favorite (doesn't apply it).
    //  - A plain left click applies it.
    void OnSwatchDown(PointerDownEvent evt, Favorite fav)
    {
        // Only the primary button acts; right and middle clicks fall through without being
        // consumed.
        if (evt.button != 0) return;
        if (evt.altKey) Remove(fav);
        else Apply(fav);
        evt.StopPropagation();
    }

    /// <summary>
    /// A gradient favorite with no gradient manager falls through to the solid path and applies its
    /// start color, which color holds for gradient favorites.
    /// </summary>
    public void Apply(Favorite fav)
    {
        if (fav == null) return;
        // Gradient favorite: restore the saved gradient, through the panel when it is wired.
        if (fav.hasGradient && gradientManager != null)
        {
            // Any stored fill mode other than 1 is read as Linear, including values from unknown
            // or older data.
            var fillMode = fav.gradientFillMode == 1 ? GradientManager.FillMode.Radial
                                                     : GradientManager.FillMode.Linear;
            // The panel route is taken first so the panel's own controls update along with the
            // manager.
            if (gradientPanel != null) gradientPanel.ApplyGradientPreset(fav.gradientStart, fav.gradientEnd, fillMode);
            else
            {
                gradientManager.SetStartColor(fav.gradientStart);
                gradientManager.SetEndColor(fav.gradientEnd);
                gradientManager.SetFillMode(fillMode);
                gradientManager.SetGradientOn(true);
            }
            return;
        }

        // Solid favorite: turn gradient OFF so a stroke uses the plain brush color.
        if (gradientManager != null && gradientManager.gradientOn)
        {
            // Gradient is switched off before the brush color is set, so the stroke uses the plain
            // brush color.
            if (gradientPanel != null) gradientPanel.TurnOffToSolid();
            else gradientManager.SetGradientOn(false);                   // fallback (panel not wired)
        }

        // A favorite saved with a stamp selects that stamp again, with its preserve-color setting.
        if (fav.stamp != null && stampManager != null)
        {
            if (fav.stampIndex < stampManager.stampPreserveColor.Count)
                stampManager.stampPreserveColor[fav.stampIndex] = fav.preserveColor;
            if (stampsPanel != null) stampsPanel.RefreshAndSelect(fav.stampIndex);
            else stampManager.currentStampIndex = fav.stampIndex;
        }

        if (paintEngine != null)
            paintEngine.SetBrushColorFromTool(fav.color);
    }

    public void Remove(Favorite fav)
    {
        if (fav == null) return;
        if (fav.element != null) fav.element.RemoveFromHierarchy();
        favorites.Remove(fav);
    }

    // Solid: color + stamp (or a plain swatch if no stamp).
    // Gradient: from-color -> to-color as side-by-side bands.
    void PaintSwatch(VisualElement el, Favorite fav)
    {
        // Clearing first lets this be called again on the same element without stacking gradient
        // bands.
        el.Clear();

        if (fav.hasGradient)
        {
            el.style.backgroundImage = StyleKeyword.None;           // clear any stamp background image
            el.style.unityBackgroundImageTintColor = Color.white;
            el.style.backgroundColor = new Color(0f, 0f, 0f, 0f);
            el.style.flexDirection = FlexDirection.Row;             // bands side by side
            el.style.overflow = Overflow.Hidden;
            for (int i = 0; i < GradientSwatchSteps; i++)
            {
                // Steps - 1 makes the last band hit t = 1, so both ends show exactly the start and
                // end colors; with 48 bands, band 47 is gradientEnd.
                float t = i / (float)(GradientSwatchSteps - 1);
                VisualElement band = new VisualElement();
                band.pickingMode = PickingMode.Ignore;              // clicks go to the swatch
                band.style.flexGrow = 1f;
                band.style.backgroundColor = Color.Lerp(fav.gradientStart, fav.gradientEnd, t);
                el.Add(band);
            }
            return;
        }

        // Reset after a gradient paint, which set the row direction.
        el.style.flexDirection = FlexDirection.Column;
        el.style.backgroundColor = fav.color;
        if (fav.stamp != null)
        {
            el.style.backgroundImage = new StyleBackground(fav.stamp);
            // A color-preserving stamp keeps its own colors; otherwise it is tinted by the
            // favorite color.
            el.style.unityBackgroundImageTintColor = fav.preserveColor ? Color.white : fav.color;
        }
        else
        {
            el.style.backgroundImage = StyleKeyword.None;
            el.style.unityBackgroundImageTintColor = Color.white;
        }
    }

    // Returns the active stamp texture (if any) and reports its index/preserve flag.
    Texture2D GetCurrentStamp(out int index, out bool preserveColor)
    {
        index = -1;
        preserveColor = false;
        if (stampManager == null) return null;
        index = stampManager.currentStampIndex;
        if (index < 0 || index >= stampManager.stampTextures.Count) { index = -1; return null; }
        // The preserve-color list may be shorter than the texture list; missing entries count as
        // false.
        if (index < stampManager.stampPreserveColor.Count)
            preserveColor = stampManager.stampPreserveColor[index];
        return stampManager.stampTextures[index];
    }

    Texture2D ResolveStamp(int index)
    {
        if (stampManager == null || index < 0) return null;
        if (index >= stampManager.stampTextures.Count) return null;
        return stampManager.stampTextures[index];
    }

    public void ClearAll()
    {
        // Going backwards is not needed for removal here since the list is cleared after, but it
        // is harmless.
        for (int i = favorites.Count - 1; i >= 0; i--)
        {
            if (favorites[i] != null && favorites[i].element != null)
                favorites[i].element.RemoveFromHierarchy();
        }
        favorites.Clear();
    }
}
