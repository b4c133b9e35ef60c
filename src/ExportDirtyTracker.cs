using UnityEngine;
using XDPaint;

// Paint made since the last export: cleared by an export, set again by each paint step,
// undo or redo the undo journal records.
public class ExportDirtyTracker : MonoBehaviour
{
    public PaintEngine paintEngine;
    public UndoJournal undoJournal;
    public bool isDirty;
    public string lastExportPath; // a file, or a "<dir>/<stem>_*.png" pattern for a set

    public void Initialize()
    {
        if (undoJournal == null) return;
        undoJournal.OnManagerTouched -= OnTouched;
        undoJournal.OnManagerTouched += OnTouched;
    }

    void OnTouched(PaintManager pm) { isDirty = true; }

    public void MarkExported(string path)
    {
        lastExportPath = path;
        isDirty = false;
    }
}
