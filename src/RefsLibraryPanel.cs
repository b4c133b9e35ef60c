/*
 * A MonoBehaviour holding one public ReferenceImageController reference for others to assign.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class RefsLibraryPanel : MonoBehaviour
{
    public ReferenceImageController controller;

    public void Initialize(UIDocument doc) { }
}
