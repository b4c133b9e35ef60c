/*
 * Holds the tracker that records paint made since the last export.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class ExportButtonTint : MonoBehaviour
{
    public ExportDirtyTracker exportDirty;

    public void Initialize(UIDocument doc) { }
}
