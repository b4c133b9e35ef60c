/*
 * A component referencing the paint engine, the model importer and the status bar.
 */
using UnityEngine;

public class ModelPaintAudit : MonoBehaviour
{
    public PaintEngine paintEngine;
    public ModelImporter modelImporter;
    public StatusBarController statusBar;
}
