/*
 * Keeps grass, builder and wind references; Initialize has no body.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class GrassSettingsPanel : MonoBehaviour
{
    public GrassController grass;
    public GrassCardBuilder builder;
    public GrassWind wind;

    public void Initialize(UIDocument doc) { }
}
