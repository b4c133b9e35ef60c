/*
 * A MonoBehaviour in the SpherePainter namespace with one public flag, runValidateOnStart.
 */
using UnityEngine;

namespace MechaPaint.SpherePainter
{
    public class SphereCanvasBuilder : MonoBehaviour
    {
        public bool runValidateOnStart;
    }
}
