using UnityEngine;

/// <summary>
/// Holds the mask edit flag and references; TryUndo and TryRedo always return false.
/// </summary>
public class PaintMask : MonoBehaviour
{
    public bool maskEditMode;
    public ReferenceImageController referenceImages;
    public MaskHistory history;

    public void Initialize(PaintEngine paintEngine, LayerManager layerManager) { }
    public bool TryUndo() { return false; }
    public bool TryRedo() { return false; }
    public void SetMaskEditMode(bool on) { maskEditMode = on; }
}
