using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Per-submesh paint opacity slider row.
///
/// The row is enabled only when the active submesh is one
/// <see cref="ModelOpacityController.IsSubmeshTransparent"/> reports as transparent; on
/// opaque submeshes it is disabled, its value forced to 1 and
/// <see cref="DecalSettings.targetAlpha"/> pushed back to 1.
///
/// Dragging the slider writes <see cref="DecalSettings.targetAlpha"/> and remembers the
/// value; returning to a transparent submesh restores the remembered value.
/// </summary>
public class PaintOpacityController : MonoBehaviour
{
    /// <summary>
    /// Receives targetAlpha, which the bucket fill reads as its alpha.
    /// </summary>
    public DecalSettings settings;
    /// <summary>Transparency detection per submesh.</summary>
    public ModelOpacityController opacityController;
    /// <summary>Submesh preview; its current submesh index is the fallback selection.</summary>
    public UVPreviewController uvPreview;
    /// <summary>Submesh selection owner; its SelectedIndex wins when set.</summary>
    public SubmeshSelectionController submeshSelection;
    public ModelImporter modelImporter;

    /// <summary>
    /// The last value dragged on a transparent submesh. It is reset to 1 when a model loads.
    /// </summary>
    public float lastEnabledValue = 1f;

    private VisualElement row;
    private Slider slider;
    private Label valueLabel;
    private Label note;

    // Set only while pushing a non-user value onto the slider, so the value-changed
    // handler doesn't read it back as a user drag.
    private bool applying;

    public void Initialize(UIDocument doc)
    {
        if (doc == null || doc.rootVisualElement == null) return;
        VisualElement root = doc.rootVisualElement;

        row = root.Q<VisualElement>("paint-opacity-row");
        slider = root.Q<Slider>("paint-opacity-slider");
        valueLabel = root.Q<Label>("paint-opacity-value");
        note = root.Q<Label>("paint-opacity-note");

        if (slider != null)
            slider.RegisterValueChangedCallback(evt => OnSlider(evt.newValue));

        if (modelImporter != null)
            modelImporter.OnModelLoaded += OnModelLoaded;

        // Re-evaluate whenever the transparency detection changes.
        if (opacityController != null)
            opacityController.OnChanged += Refresh;

        Refresh();
    }

    void OnDestroy()
    {
        if (modelImporter != null) modelImporter.OnModelLoaded -= OnModelLoaded;
        if (opacityController != null) opacityController.OnChanged -= Refresh;
    }

    private void OnModelLoaded(GameObject model)
    {
        // New model: don't let one model's dragged value leak onto the next.
        lastEnabledValue = 1f;
        Refresh();
    }

    private void OnSlider(float v)
    {
        if (applying) return;
        float clamped = Mathf.Clamp01(v);
        lastEnabledValue = clamped;
        if (settings != null) settings.targetAlpha = clamped;
        if (valueLabel != null) valueLabel.text = clamped.ToString("0.00");
    }

    /// <summary>The active submesh: the selection owner's index when it has one,
    /// otherwise the preview panel's current submesh, otherwise 0.</summary>
    public int CurrentSubmesh()
    {
        if (submeshSelection != null)
        {
            // A negative value means nothing is selected.
            int selected = submeshSelection.SelectedIndex;
            if (selected >= 0) return selected;
        }
        if (uvPreview != null && uvPreview.previewPanel != null)
            return uvPreview.previewPanel.currentSubmeshIndex;
        return 0;
    }

    /// <summary>Re-evaluates the active submesh: enables the row and restores the
    /// remembered value on transparent submeshes, disables it and snaps to 1 otherwise.</summary>
    public void Refresh()
    {
        bool transparent = opacityController != null
            && opacityController.IsSubmeshTransparent(CurrentSubmesh());
        float value = transparent ? lastEnabledValue : 1f;

        // The slider is set without notify, but the flag also guards against any change callback
        // fired while refreshing.
        applying = true;

        if (slider != null) slider.SetValueWithoutNotify(value);

        // Disables the whole row when it exists, and otherwise only the slider.
        if (row != null) row.SetEnabled(transparent);
        else if (slider != null) slider.SetEnabled(transparent);

        // On opaque submeshes the alpha is forced to 1 even if a lower value was stored earlier.
        if (settings != null) settings.targetAlpha = value;
        if (valueLabel != null) valueLabel.text = transparent ? value.ToString("0.00") : "1.00";
        if (note != null) note.style.display = transparent ? DisplayStyle.None : DisplayStyle.Flex;

        applying = false;
    }
}
