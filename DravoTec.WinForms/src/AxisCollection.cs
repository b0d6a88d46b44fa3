/*
 * Keeps a list of axes with a main axis at slot 0, created in the constructor: RemoveAt ignores
 * index 0, Clear puts that axis back, and adding an axis whose Index is 0 replaces it. The
 * IListPersist members let persistence address items by one "index" key and grow the list on
 * demand while loading. Layout, painting, preparation and hit testing each walk the axes in
 * collection order.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace DravoTec.WinForms
{
    /// <summary>
    /// Base class for axis collection.
    /// </summary>
    public abstract class AxisCollection : Internal.RequiresAmbientCollection, Internal.IListPersist
    {
        bool allowRemove;

        protected abstract Axis NewMainAxis();

        internal AxisCollection(Internal.IAmbient ambient, bool allowRemove)
            : base(ambient, true, Internal.RepaintFlags.RangeAll)
        {
            this.allowRemove = allowRemove;
            // This virtual call runs before a derived constructor body, so derived fields are
            // still unset; AxisYCollection therefore sets the pane on its main axis afterwards.
            Axis item = NewMainAxis();
            Add(item);
        }

        int Internal.IListPersist.GetIndexes(out string[] name)
        {
            name = new string[] { "index" };
            return 1;
        }

        void Internal.IListPersist.SetItem(int[] indexes, object item)
        {
            Add((Axis)item);
        }

        void Internal.IListPersist.EnumeratedItemToIndex(object item, out int[] indexes, out object extra)
        {
            indexes = new int[1];
            extra = item;
            // A null item keeps index 0, the value the new array starts with.
            if (item != null)
            {
                indexes[0] = ((Axis)item).Index;
            }
        }

        object Internal.IListPersist.ItemFromIndex(int[] indexes)
        {
            int index = indexes[0];
            /* data will never empty because it always includes the main axis. */
            if (index >= Count)
                base.Add(NewItem());
            return this[index];
        }

        internal void LayoutAxes(Internal.ScaleInfoBase info, Internal.IGraphicsEx g, Internal.RepaintFlags repaint, ref Rectangle viewBounds)
        {
            Rectangle rest = viewBounds;
            // Each axis gets rest by ref, so the next axis sees any change the previous one made;
            // viewBounds receives the result only after all axes ran.
            foreach (Axis axis in this)
                axis.PaintAxis(info, g, ref rest, repaint);
            DrawingHelpers.CopyRectangle(out viewBounds, ref rest);
        }

        internal Internal.AxisPaint PaintAxes(SeriesMarkPainter g, Rectangle[] clip, Internal.AxisPaint pos)
        {
            Internal.AxisPaint ret = Internal.AxisPaint.None;
            Internal.RepaintFlags flags = 0;
            foreach (Axis ax in this)
            {
                AxisSection section;
                // Results from all axes are ORed together, and one flags variable is shared across
                // them.
                ret |= ax.PaintAxis(g, clip, ref flags, pos, out section);
            }
            return ret;
        }

        internal void PrepareAxes(SeriesMarkPainter g)
        {
            foreach (Axis axis in this)
            {
                axis.PaintSections(g);
            }
        }

        internal Internal.IUIObject HitTestAxes(SeriesMarkPainter g, Rectangle[] bounds, int xx, int yy, bool onlySelected)
        {
            Internal.IUIObject ret = null;
            Internal.RepaintFlags flags = 0;
            foreach (Axis ax in this)
            {
                Internal.IUIObject p = ax.HitTest(g, xx, yy, bounds, ref flags, onlySelected);
                if (p != null)
                {
                    ret = p;
                    // The first axis that reports a hit wins, so earlier axes take precedence.
                    break;
                }
            }
            return ret;
        }

        public override void RemoveAt(int index)
        {
            // Index 0 is silently ignored, which keeps the main axis.
            if (index != 0)
                base.RemoveAt(index);
        }

        protected void Add(Axis axis)
        {
            // An axis with Index 0 replaces the main axis instead of becoming a second one; the
            // first axis of an empty collection is simply appended.
            if (axis.Index != 0 || Count == 0)
                base.Add(axis);
            else
                this[0] = axis;
        }

        public override void Clear()
        {
            object mainAxis = this[0];
            base.Clear();
            base.Add(mainAxis);
        }

        /// <summary>
        /// Replaces axis in collection.
        /// </summary>
        /// <param name="index">The axis index in collection.</param>
        /// <param name="axis">The axis instance.</param>
        internal void SetAxisAt(int index, Axis axis)
        {
            if (index >= Count)
                throw new IndexOutOfRangeException();
            if (axis == null)
                throw new ArgumentNullException();
            var oldAxis = (Axis)this[index];
            this[index] = axis;
            // The replacement takes over the old axis's position before the ambient is told about
            // the swap.
            axis.Position = oldAxis.Position;
            Ambient.ReplaceAxis(oldAxis, axis);
        }
    }
}
