/*
 * Declares an empty component in the pattern maker namespace.
 */
using UnityEngine;

namespace MechaPaint.PatternMaker
{
    public class ProceduralPatternMaker : MonoBehaviour
    {
    }
}
