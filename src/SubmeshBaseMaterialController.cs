/*
 * Holds paint engine, model importer, app manager and status bar references in the PBR namespace,
 * with a parameterless Initialize.
 */
using UnityEngine;

namespace MechaPaint.PBR
{
    public class SubmeshBaseMaterialController : MonoBehaviour
    {
        public PaintEngine paintEngine;
        public ModelImporter modelImporter;
        public AppManager appManager;
        public StatusBarController statusBar;

        public void Initialize() { }
    }
}
