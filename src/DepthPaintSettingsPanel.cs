/*
 * Binds a depth-paint toggle and a tolerance slider to a StrokeDepthLock and to stored
 * preferences. Initialize reads the saved values, defaulting to the backend's current ones, pushes
 * them to the backend and then seeds the controls silently. User changes go through SetEnabled and
 * SetRadii, which update the backend, save the preference and resync the controls without firing
 * their callbacks again.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class DepthPaintSettingsPanel : MonoBehaviour
{
    public StrokeDepthLock depthLock;
    public UIThemeController theme;
    /// <summary>
    /// Slider step in multiples of the size; Snap treats anything below 0.01 as 0.01.
    /// </summary>
    public float snapRadii = 0.1f;

    private Toggle enableToggle;
    private Slider rangeSlider;
    private Label rangeValue;
    /// <summary>
    /// Current snapped tolerance, shown by RefreshLabel.
    /// </summary>
    private float radii = 1f;

    public void Initialize(UIDocument doc, StrokeDepthLock backend)
    {
        if (backend != null)
        {
            depthLock = backend;
        }
        if (doc == null || doc.rootVisualElement == null)
        {
            return;
        }
        VisualElement root = doc.rootVisualElement;
        if (theme == null)
        {
            theme = UnityEngine.Object.FindObjectOfType<UIThemeController>(true);
        }

        bool enabled = UserPreferences.GetDepthPaintEnabled(depthLock != null && depthLock.featureEnabled);
        // Snapping on load keeps an out-of-range saved value within 0.1 to 8.
        radii = Snap(UserPreferences.GetDepthPaintRadii(depthLock != null ? depthLock.toleranceRadii : 1f));
        if (depthLock != null)
        {
            depthLock.SetToleranceRadii(radii);
            depthLock.SetEnabled(enabled);
        }

        enableToggle = root.Q<Toggle>("depth-paint-enable");
        if (enableToggle != null)
        {
            // The silent set keeps loading from triggering SetEnabled and resaving the same value.
            enableToggle.SetValueWithoutNotify(enabled);
            enableToggle.RegisterValueChangedCallback(evt => SetEnabled(evt.newValue));
            CheckboxToggle.Attach(enableToggle, theme);
        }

        rangeSlider = root.Q<Slider>("depth-paint-slider");
        rangeValue = root.Q<Label>("depth-paint-value");
        if (rangeSlider != null)
        {
            rangeSlider.SetValueWithoutNotify(radii);
            rangeSlider.RegisterValueChangedCallback(evt => SetRadii(evt.newValue));
        }

        ApplyEnabledLook(enabled);
        RefreshLabel();
    }

    public void SetEnabled(bool on)
    {
        if (depthLock != null)
        {
            depthLock.SetEnabled(on);
        }
        UserPreferences.SaveDepthPaintEnabled(on);
        // Writes back only when the value differs, so a call from the toggle's own callback leaves
        // the toggle alone.
        if (enableToggle != null && enableToggle.value != on)
        {
            enableToggle.SetValueWithoutNotify(on);
            CheckboxToggle.Refresh(enableToggle, theme);
        }
        ApplyEnabledLook(on);
    }

    public void SetRadii(float value)
    {
        float snapped = Snap(value);
        // The slider reports unsnapped values; this moves the handle onto the snapped value
        // without re-entering SetRadii.
        if (rangeSlider != null && !Mathf.Approximately(rangeSlider.value, snapped))
        {
            rangeSlider.SetValueWithoutNotify(snapped);
        }
        radii = snapped;
        if (depthLock != null)
        {
            depthLock.SetToleranceRadii(snapped);
        }
        UserPreferences.SaveDepthPaintRadii(snapped);
        RefreshLabel();
    }

    private void ApplyEnabledLook(bool on)
    {
        // Dims the slider and its value label while the feature is off.
        float opacity = on ? 1f : 0.4f;
        if (rangeSlider != null)
        {
            rangeSlider.style.opacity = opacity;
        }
        if (rangeValue != null)
        {
            rangeValue.style.opacity = opacity;
        }
    }

    private float Snap(float value)
    {
        float step = Mathf.Max(0.01f, snapRadii);
        // Example with step 0.1: 1.27 / 0.1 = 12.7 rounds to 13, giving 1.3, while 12 clamps to 8.
        return Mathf.Clamp(Mathf.Round(value / step) * step, 0.1f, 8f);
    }

    private void RefreshLabel()
    {
        if (rangeValue != null)
        {
            // Shows one decimal place, such as "1.3 x size".
            rangeValue.text = radii.ToString("0.0") + " x size";
        }
    }
}
