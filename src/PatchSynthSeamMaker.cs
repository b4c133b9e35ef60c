using UnityEngine;

namespace MechaPaint.PatternMaker
{
    /// <summary>
    /// A component with no fields or methods.
    /// </summary>
    public class PatchSynthSeamMaker : MonoBehaviour
    {
    }
}
