using UnityEngine;
using UnityEngine.UIElements;

namespace MechaPaint.SpherePainter
{
    /// <summary>
    /// Only Initialize, which takes the document and stores nothing.
    /// </summary>
    public class PanoramaFitDialog : MonoBehaviour
    {
        public void Initialize(UIDocument doc) { }
    }
}
