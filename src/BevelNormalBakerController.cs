/*
 * A component whose Initialize has an empty body.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class BevelNormalBakerController : MonoBehaviour
{
    public void Initialize(UIDocument doc, AppManager appManager, BevelNormalBaker bevelNormalBaker) { }
}
