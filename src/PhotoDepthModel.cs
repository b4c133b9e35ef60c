/*
 * Holds a reference to the status bar controller for this model.
 */
using UnityEngine;

namespace MechaPaint.PBR
{
    public class PhotoDepthModel : MonoBehaviour
    {
        public StatusBarController statusBar;
    }
}
