/*
 * Holds the stamp library passed to Initialize and selects entries in it; RefreshAndSelect has an
 * effect only after Initialize has stored that library.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class StampsPanel : MonoBehaviour
{
    public AbrImporter abrImporter;
    public StampsWindowController stampsWindow;
    StampManager stampManager;

    public void Initialize(UIDocument doc, StampManager stampManager) { this.stampManager = stampManager; }

    public void RefreshAndSelect(int index)
    {
        // An index of -1, an index equal to the texture count, or no library leaves
        // currentStampIndex unchanged.
        if (stampManager != null && index >= 0 && index < stampManager.stampTextures.Count) stampManager.currentStampIndex = index;
    }
}
