/*
 * A MonoBehaviour that holds one public reference to a RegistrationManager component.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class RegistrationPanelController : MonoBehaviour
{
    public RegistrationManager manager;

    public void Initialize(UIDocument doc, RegistrationManager registrationManager) { }
}
