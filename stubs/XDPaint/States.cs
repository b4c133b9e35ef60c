// Stands in for the XDPaint asset (XDPaint.States): undo/redo groups that keep the texels a change overwrote.
using System;
using System.Collections.Generic;
using UnityEngine;
using XDPaint.Core.Layers;

namespace XDPaint.States
{
    public interface IStatesController
    {
        bool CanUndo();
        bool CanRedo();
        void Undo();
        void Redo();
    }

    public class StatesController : IStatesController
    {
        private class Change
        {
            public Layer layer;
            public int[] index;
            public Color[] before, after;
        }

        private readonly List<Change> groups = new List<Change>();
        private int position;
        private readonly Action render;
        public bool Enabled = true;
        public event Action OnStateGroupAdded;

        public StatesController(Action render)
        {
            this.render = render;
        }

        // Records one undoable group: `before` is the layer's pixels before the change just made.
        public void AddState(Layer layer, Color[] before)
        {
            if (!Enabled) return;
            var now = layer.Pixels;
            var index = new List<int>();
            for (int i = 0; i < now.Length; i++)
                if (now[i] != before[i]) index.Add(i);
            if (index.Count == 0) return;
            var c = new Change { layer = layer, index = index.ToArray(), before = new Color[index.Count], after = new Color[index.Count] };
            for (int k = 0; k < c.index.Length; k++)
            {
                c.before[k] = before[c.index[k]];
                c.after[k] = now[c.index[k]];
            }
            groups.RemoveRange(position, groups.Count - position);
            groups.Add(c);
            position = groups.Count;
            if (OnStateGroupAdded != null) OnStateGroupAdded();
        }

        public bool CanUndo() => position > 0;
        public bool CanRedo() => position < groups.Count;

        public void Undo()
        {
            if (!CanUndo()) return;
            Restore(groups[--position], true);
        }

        public void Redo()
        {
            if (!CanRedo()) return;
            Restore(groups[position++], false);
        }

        private void Restore(Change c, bool undo)
        {
            var src = undo ? c.before : c.after;
            var px = c.layer.Pixels;
            for (int k = 0; k < c.index.Length; k++) px[c.index[k]] = src[k];
            c.layer.Apply();
            render();
        }
    }
}
