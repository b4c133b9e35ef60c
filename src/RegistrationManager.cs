using UnityEngine;

// No registration exists in this build: the program is always unregistered (trial).
public class RegistrationManager : MonoBehaviour
{
    public bool IsRegistered() { return false; }
}
