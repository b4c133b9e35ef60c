using UnityEngine;

public class RegistrationManager : MonoBehaviour
{
}
