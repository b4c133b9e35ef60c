using UnityEngine;

public class ExportDirtyTracker : MonoBehaviour
{
    public PaintEngine paintEngine;
    public UndoJournal undoJournal;
    public bool isDirty;
    public string lastExportPath;

    public void Initialize() { }

    public void MarkExported(string path)
    {
        lastExportPath = path;
        isDirty = false;
    }
}
