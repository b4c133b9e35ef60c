/*
 * Links the scroll-speed slider to the orbit camera's wheelSpeed and to UserPreferences, loading
 * the stored value once at start and saving each later change.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class ScrollSettingsPanel : MonoBehaviour
{
    // Wheel Speed: how far one notch zooms, kept across starts.
    public void Initialize(UIDocument doc, OrbitCamera orbitCamera)
    {
        var slider = doc.rootVisualElement.Q<Slider>("scroll-speed-slider");
        // Does nothing if the document has no such slider or no camera is given.
        if (slider == null || orbitCamera == null) return;
        orbitCamera.wheelSpeed = UserPreferences.GetWheelSpeed(slider.value);
        // Without notify, so showing the loaded value does not fire the callback and save it
        // again.
        slider.SetValueWithoutNotify(orbitCamera.wheelSpeed);
        slider.RegisterValueChangedCallback(evt =>
        {
            orbitCamera.wheelSpeed = evt.newValue;
            UserPreferences.SaveWheelSpeed(evt.newValue);
        });
    }
}
