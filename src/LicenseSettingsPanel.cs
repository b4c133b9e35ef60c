using UnityEngine;
using UnityEngine.UIElements;

public class LicenseSettingsPanel : MonoBehaviour
{
    public RegistrationManager manager;

    public void Initialize(UIDocument doc, RegistrationManager registrationManager) { }
}
