using UnityEngine;
using UnityEngine.UIElements;

// Wires up the color section of the Tools panel:
//   - the saturation/value square and the hue stripe
//   - the red/green/blue/hex readout (auto-fills from clicks, editable)
public class ColorPanel : MonoBehaviour
{
    public GradientManager gradientManager; // optional: gradient colors route through here while gradient is on

    PaintEngine paintEngine;
    VisualElement colorPreview;

    ColorSquare square;
    ColorReadout readout;

    /// <summary>
    /// Only curVal starts at 1; curHue and curSat start at 0.
    /// </summary>
    float curHue, curSat, curVal = 1f;

    /// <summary>
    /// Pushing a color to the engine raises OnBrushColorChanged, which calls back into ApplyColor;
    /// this flag drops that nested call.
    /// </summary>
    bool applying;   // re-entrancy guard while we push a color out to other widgets

    public void Initialize(UIDocument uiDoc, PaintEngine engine)
    {
        paintEngine = engine;

        VisualElement root = uiDoc.rootVisualElement;

        colorPreview = root.Q("color-preview");

        VisualElement squareEl = root.Q("brush-square");
        VisualElement squareKnobEl = root.Q("brush-square-knob");
        VisualElement stripeEl = root.Q("brush-hue-stripe");
        VisualElement stripeKnobEl = root.Q("brush-hue-knob");
        if (squareEl != null && squareKnobEl != null && stripeEl != null && stripeKnobEl != null)
        {
            square = GetComponent<ColorSquare>();
            if (square == null) square = gameObject.AddComponent<ColorSquare>();
            square.Bind(squareEl, squareKnobEl, stripeEl, stripeKnobEl);
            square.onSatValChanged = OnBoxSatVal;
            square.onHueChanged = OnHueChanged;
        }

        readout = GetComponent<ColorReadout>();
        if (readout == null) readout = gameObject.AddComponent<ColorReadout>();
        // No float label is passed, so the readout shows only hex and RGB.
        readout.Bind(
            root.Q<TextField>("brush-hex-field"),
            root.Q<TextField>("brush-r-field"), root.Q<TextField>("brush-g-field"), root.Q<TextField>("brush-b-field"),
            null);
        readout.onColorEntered = OnReadoutColor;

        // Subscribed here and removed in OnDestroy; paintEngine must be non-null here or this
        // throws.
        paintEngine.OnBrushColorChanged += HandleBrushColorChanged;
        ApplyColor(paintEngine.brushColor, ColorSource.External);
    }

    void OnDestroy()
    {
        if (paintEngine != null)
            paintEngine.OnBrushColorChanged -= HandleBrushColorChanged;
    }

    void OnBoxSatVal(float sat, float val)
    {
        curSat = sat;
        curVal = val;
        ApplyColor(Color.HSVToRGB(curHue, sat, val), ColorSource.Box);
    }

    void OnHueChanged(float hue)
    {
        curHue = hue;
        ApplyColor(Color.HSVToRGB(hue, curSat, curVal), ColorSource.Hue);
    }

    void OnReadoutColor(Color c) { ApplyColor(c, ColorSource.Readout); }
    void HandleBrushColorChanged(Color c) { ApplyColor(c, ColorSource.External); }

    // Push a color to the picker.
    public void ShowColorInPicker(Color c) { ApplyColor(c, ColorSource.External); }

    void ApplyColor(Color color, ColorSource source)
    {
        if (applying) return;
        applying = true;

        // Force the color to be fully opaque before pushing it anywhere, so
        // what the fields display is what actually gets set as the color.
        Color pureColor = new Color(color.r, color.g, color.b, 1f);

        // Box and Hue sources keep the stored hue/sat/val instead of recomputing them, so hue is
        // not lost at grey or black, where RGB to HSV gives hue 0.
        if (source == ColorSource.External || source == ColorSource.Readout)
            Color.RGBToHSV(pureColor, out curHue, out curSat, out curVal);

        // While a gradient is on, picked colors edit the gradient's active color and leave the
        // brush color alone.
        if (gradientManager != null && gradientManager.gradientOn)
            gradientManager.SetActiveEditColor(pureColor);
        else if (paintEngine != null)
            paintEngine.SetBrushColor(pureColor);

        if (colorPreview != null) colorPreview.style.backgroundColor = pureColor;

        if (square != null)
        {
            square.SetHue(curHue);
            square.MoveSquareKnob(curSat, curVal);
            square.MoveHueMarker(curHue);
        }
        // The readout is not pushed back to when it was the source, so the field keeps what was
        // typed until its own SetColor runs.
        if (readout != null && source != ColorSource.Readout)
            readout.SetColor(pureColor);

        applying = false;
    }

    enum ColorSource
    {
        External,  // the brush color was changed elsewhere (e.g. eyedropper)
        Box,       // picked within the square
        Hue,       // dragged on the hue stripe
        Readout,   // typed in the hex/RGB readout
    }
}
