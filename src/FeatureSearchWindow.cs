using UnityEngine;
using UnityEngine.UIElements;

public class FeatureSearchWindow : MonoBehaviour
{
    public FeatureRegistry registry;
    public FeatureRevealHighlighter revealer;

    public void Initialize(UIDocument doc) { }
}
