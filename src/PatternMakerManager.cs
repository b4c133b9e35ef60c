using UnityEngine;

namespace MechaPaint.PatternMaker
{
    public class PatternMakerManager : MonoBehaviour
    {
        /// <summary>
        /// EnsureMakers has no body, so repeat calls change nothing.
        /// </summary>
        public void EnsureMakers() { }
    }
}
