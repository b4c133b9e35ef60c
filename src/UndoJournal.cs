/*
 * Groups paint state changes from several PaintManagers into shared undo steps. Each registered
 * manager's added state groups are counted in a pending entry. LateUpdate pushes that entry onto
 * the undo stack once per frame, unless a coalesce span is open. UndoStep and RedoStep replay an
 * entry's per-manager counts through each manager's StatesController and move the entry between
 * the two stacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XDPaint;
using XDPaint.States;

public class UndoJournal : MonoBehaviour
{
    /// <summary>
    /// Both lists are used as stacks, with the newest entry last.
    /// </summary>
    public List<UndoJournalEntry> undoEntries = new List<UndoJournalEntry>();
    public List<UndoJournalEntry> redoEntries = new List<UndoJournalEntry>();
    /// <summary>
    /// Holds the groups added since the last flush; after each push it is replaced with a new
    /// entry, never reused.
    /// </summary>
    private UndoJournalEntry pendingEntry = new UndoJournalEntry();
    /// <summary>
    /// Stores each handler so Unregister can detach the same delegate instance.
    /// </summary>
    private Dictionary<PaintManager, Action> subscriptions = new Dictionary<PaintManager, Action>();

    /// <summary>
    /// Managers actually moved by the latest UndoStep or RedoStep; the list is cleared at the start
    /// of each.
    /// </summary>
    public List<PaintManager> lastStepManagers = new List<PaintManager>();

    public bool LastStepTouched(PaintManager pm)
    {
        if (pm == null) return false;
        for (int i = 0; i < lastStepManagers.Count; i++)
            if (lastStepManagers[i] == pm) return true;
        return false;
    }
    public event Action<PaintManager> OnManagerTouched;
    /// <summary>
    /// While true, LateUpdate skips flushing, so groups from many frames share one entry.
    /// </summary>
    private bool coalescing;

    public void Register(PaintManager pm)
    {
        if (pm == null || subscriptions.ContainsKey(pm)) return;
        var sc = pm.StatesController as StatesController;
        if (sc == null) return;
        Action handler = () => HandleStateGroupAdded(pm);
        sc.OnStateGroupAdded += handler;
        subscriptions[pm] = handler;
    }

    /// <summary>
    /// Also strips the manager from all stored and pending entries, keeping managers and counts
    /// aligned by index; stored entries left empty are dropped.
    /// </summary>
    public void Unregister(PaintManager pm)
    {
        if (pm == null) return;
        if (subscriptions.TryGetValue(pm, out var handler))
        {
            var sc = pm.StatesController as StatesController;
            if (sc != null) sc.OnStateGroupAdded -= handler;
            subscriptions.Remove(pm);
        }
        RemoveManagerFromEntries(undoEntries, pm);
        RemoveManagerFromEntries(redoEntries, pm);
        int idx = pendingEntry.managers.IndexOf(pm);
        if (idx >= 0)
        {
            pendingEntry.managers.RemoveAt(idx);
            pendingEntry.counts.RemoveAt(idx);
        }
    }

    public void Clear()
    {
        undoEntries.Clear();
        redoEntries.Clear();
        pendingEntry = new UndoJournalEntry();
        lastStepManagers.Clear();
    }

    public bool CanUndo() => undoEntries.Count > 0 || !pendingEntry.IsEmpty;
    public bool CanRedo() => redoEntries.Count > 0;

    /// <summary>
    /// Flushes first so unflushed edits become the step that is undone. Entries in which no manager
    /// can undo are discarded, not moved to redo. Example: an entry with managers [A, B] and counts
    /// [2, 1] calls A's Undo twice and B's once, then goes onto the redo stack.
    /// </summary>
    public bool UndoStep()
    {
        FlushPending();
        lastStepManagers.Clear();
        while (undoEntries.Count > 0)
        {
            var entry = undoEntries[undoEntries.Count - 1];
            undoEntries.RemoveAt(undoEntries.Count - 1);
            bool any = false;
            for (int i = 0; i < entry.managers.Count; i++)
            {
                var pm = entry.managers[i];
                if (pm == null || !pm.Initialized || pm.StatesController == null) continue;
                bool managerTouched = false;
                for (int j = 0; j < entry.counts[i]; j++)
                {
                    // A count beyond the manager's remaining history undoes only what exists.
                    if (!pm.StatesController.CanUndo()) break;
                    pm.StatesController.Undo();
                    any = true;
                    managerTouched = true;
                }
                if (managerTouched) lastStepManagers.Add(pm);
                // Raised for every live manager in the entry, even if nothing was undone for it.
                if (OnManagerTouched != null) OnManagerTouched(pm);
            }
            if (any)
            {
                redoEntries.Add(entry);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Does not flush, because pushing a non-empty pending entry would clear this redo stack.
    /// </summary>
    public bool RedoStep()
    {
        lastStepManagers.Clear();
        while (redoEntries.Count > 0)
        {
            var entry = redoEntries[redoEntries.Count - 1];
            redoEntries.RemoveAt(redoEntries.Count - 1);
            bool any = false;
            for (int i = 0; i < entry.managers.Count; i++)
            {
                var pm = entry.managers[i];
                if (pm == null || !pm.Initialized || pm.StatesController == null) continue;
                bool managerTouched = false;
                for (int j = 0; j < entry.counts[i]; j++)
                {
                    if (!pm.StatesController.CanRedo()) break;
                    pm.StatesController.Redo();
                    any = true;
                    managerTouched = true;
                }
                if (managerTouched) lastStepManagers.Add(pm);
                if (OnManagerTouched != null) OnManagerTouched(pm);
            }
            if (any)
            {
                undoEntries.Add(entry);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Any new step clears redo history; an empty pending entry changes nothing.
    /// </summary>
    public void FlushPending()
    {
        if (pendingEntry.IsEmpty) return;
        undoEntries.Add(pendingEntry);
        redoEntries.Clear();
        pendingEntry = new UndoJournalEntry();
    }

    public void BeginCoalesce()
    {
        coalescing = true;
    }

    /// <summary>
    /// Flushes first so earlier edits don't join the tagged span.
    /// </summary>
    public void BeginCoalesce(string actionTag)
    {
        FlushPending();
        coalescing = true;
        pendingEntry.actionTag = actionTag;
    }

    /// <summary>
    /// Flushes now instead of waiting for LateUpdate.
    /// </summary>
    public void EndCoalesce()
    {
        coalescing = false;
        FlushPending();
    }

    /// <summary>
    /// Once flushed here, a pending entry counts as the top; a null tag matches an untagged entry.
    /// </summary>
    public bool IsTopAction(string actionTag)
    {
        FlushPending();
        return undoEntries.Count > 0 &&
               undoEntries[undoEntries.Count - 1].actionTag == actionTag;
    }

    private void LateUpdate()
    {
        if (!coalescing)
            FlushPending();
    }

    /// <summary>
    /// Repeated groups from one manager share a slot and raise its count.
    /// </summary>
    private void HandleStateGroupAdded(PaintManager pm)
    {
        pendingEntry.AddOrIncrement(pm);
        if (OnManagerTouched != null) OnManagerTouched(pm);
    }

    private void RemoveManagerFromEntries(List<UndoJournalEntry> entries, PaintManager pm)
    {
        for (int i = entries.Count - 1; i >= 0; i--)
        {
            var e = entries[i];
            int idx = e.managers.IndexOf(pm);
            if (idx >= 0)
            {
                e.managers.RemoveAt(idx);
                e.counts.RemoveAt(idx);
            }
            if (e.IsEmpty) entries.RemoveAt(i);
        }
    }
}

/// <summary>
/// Parallel lists: counts[i] is the number of state groups recorded for managers[i].
/// </summary>
public class UndoJournalEntry
{
    public List<PaintManager> managers = new List<PaintManager>();
    public List<int> counts = new List<int>();
    public string actionTag;

    public void AddOrIncrement(PaintManager pm)
    {
        int idx = managers.IndexOf(pm);
        if (idx >= 0) counts[idx]++;
        else
        {
            managers.Add(pm);
            counts.Add(1);
        }
    }

    public bool IsEmpty => managers.Count == 0;
}
