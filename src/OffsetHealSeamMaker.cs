/*
 * A MonoBehaviour in the pattern-maker namespace with no members of its own.
 */
using UnityEngine;

namespace MechaPaint.PatternMaker
{
    public class OffsetHealSeamMaker : MonoBehaviour
    {
    }
}
