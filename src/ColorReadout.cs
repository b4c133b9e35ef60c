using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UIElements;

// Editable hex (#RRGGBB) and R/G/B fields for the active color.
// It does NOT drive the paint brush directly - it raises onColorEntered,
// and ColorPanel decides whether that routes to the main brush or to an
// active gradient color.
public class ColorReadout : MonoBehaviour
{
    private TextField hexField, rField, gField, bField;
    private Label floatLabel;

    /// <summary>
    /// Last accepted color; invalid input restores the fields to this.
    /// </summary>
    private Color current = Color.red;

    // Fired when the user types a complete valid color (Enter / defocus).
    public Action<Color> onColorEntered;

    public void Bind(TextField hex, TextField r, TextField g, TextField b, Label floats)
    {
        hexField = hex;
        rField = r; gField = g; bField = b;
        floatLabel = floats;

        if (hexField != null)
        {
            hexField.isDelayed = true; // only fire on Enter or focus loss
            hexField.RegisterValueChangedCallback(evt => OnHexEntered(evt.newValue));
        }
        WireRgb(rField);
        WireRgb(gField);
        WireRgb(bField);

        SetColor(current);
    }

    private void WireRgb(TextField f)
    {
        if (f == null) return;
        f.isDelayed = true;
        f.RegisterValueChangedCallback(evt => OnRgbEntered());
    }

    private void OnHexEntered(string text)
    {
        string s = text == null ? "" : text.Trim();
        // Accepts "FF8800" as well as "#FF8800" by adding the hash to text that does not parse as
        // it stands.
        if (s.Length > 0 && s[0] != '#' && !ColorUtility.TryParseHtmlString(s, out _)) s = "#" + s;

        // TryParseHtmlString also accepts named and short forms, so "red" or "#F80" are taken too
        // and rewritten as six-digit hex.
        if (ColorUtility.TryParseHtmlString(s, out Color c))
        {
            current = new Color(c.r, c.g, c.b, 1f);
            SetColor(current); // normalize the field (adds #, canonical hex)
            if (onColorEntered != null) onColorEntered(current);
        }
        else
        {
            SetColor(current); // invalid: restore last known good value
        }
    }

    private void OnRgbEntered()
    {
        // All three fields must parse; one bad field reverts all of them to the last good color.
        if (!TryParseByte(rField, out int r) ||
            !TryParseByte(gField, out int g) ||
            !TryParseByte(bField, out int b))
        {
            SetColor(current);
            return;
        }

        current = new Color(r / 255f, g / 255f, b / 255f, 1f);
        SetColor(current);
        if (onColorEntered != null) onColorEntered(current);
    }

    private static bool TryParseByte(TextField f, out int value)
    {
        value = 0;
        if (f == null) return false;
        if (!int.TryParse(f.value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v))
            return false;
        // Out-of-range numbers are clamped rather than rejected, so 300 becomes 255 and -5 becomes
        // 0.
        value = Mathf.Clamp(v, 0, 255);
        return true;
    }

    public void SetColor(Color c)
    {
        // Any color pushed in here gets its alpha forced to 1 before being
        // converted to hex / RGB, so alpha never leaks into the readout.
        current = new Color(c.r, c.g, c.b, 1f);

        // Clamped before scaling so HDR values above 1 show as 255; 0.5 rounds to 128.
        int r = Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255f);
        int g = Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255f);
        int b = Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255f);

        // SetValueWithoutNotify keeps this from firing the delayed change callbacks and looping
        // back into OnHexEntered or OnRgbEntered.
        if (hexField != null)
            hexField.SetValueWithoutNotify("#" + ColorUtility.ToHtmlStringRGB(current));
        if (rField != null) rField.SetValueWithoutNotify(r.ToString(CultureInfo.InvariantCulture));
        if (gField != null) gField.SetValueWithoutNotify(g.ToString(CultureInfo.InvariantCulture));
        if (bField != null) bField.SetValueWithoutNotify(b.ToString(CultureInfo.InvariantCulture));
        if (floatLabel != null)
        {
            floatLabel.text =
                (r / 255f).ToString("0.000", CultureInfo.InvariantCulture) + ",  " +
                (g / 255f).ToString("0.000", CultureInfo.InvariantCulture) + ",  " +
                (b / 255f).ToString("0.000", CultureInfo.InvariantCulture);
        }
    }
}
