/*
 * Holds public references to PaintEngine, TransparencyMask, UndoJournal and PaintMask components
 * for others to assign.
 */
using UnityEngine;

public class SaveDirtySet : MonoBehaviour
{
    public PaintEngine paintEngine;
    public TransparencyMask transparencyMask;
    public UndoJournal undoJournal;
    public PaintMask paintMask;

    public void Initialize() { }
}
