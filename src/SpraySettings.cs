/*
 * A MonoBehaviour with no fields or methods, referenced as settings by the spray components.
 */
using UnityEngine;

public class SpraySettings : MonoBehaviour
{
}
