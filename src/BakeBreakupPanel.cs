/*
 * Holds a breakup noise reference; Initialize has an empty body.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class BakeBreakupPanel : MonoBehaviour
{
    public BakeBreakupNoise noise;

    public void Initialize(UIDocument doc, BakeBreakupNoise bakeBreakupNoise) { }
}
