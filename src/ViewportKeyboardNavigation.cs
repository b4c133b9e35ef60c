/*
 * A component holding public OrbitCamera and UIDocument references, with no methods that use them.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class ViewportKeyboardNavigation : MonoBehaviour
{
    public OrbitCamera orbitCamera;
    public UIDocument uiDocument;
}
