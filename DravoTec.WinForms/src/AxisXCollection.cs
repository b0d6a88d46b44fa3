using System;
using System.Diagnostics.CodeAnalysis;

namespace DravoTec.WinForms
{
    /// <summary>
    /// Represents a collection containing <see cref="AxisX">X axes</see>.
    /// </summary>
    public sealed class AxisXCollection : AxisCollection
    {
        /// <summary>
        /// Passes false for allowRemove; the Y collection passes true.
        /// </summary>
        internal AxisXCollection(Internal.IAmbient ambient)
            : base(ambient, false)
        { }

        new public AxisX this[int index]
        {
            get { return (AxisX)base[index]; }
            // Goes through SetAxisAt, which copies Position from the replaced axis and notifies
            // the ambient.
            set { SetAxisAt(index, value); }
        }

        protected override object NewItem()
        {
            return new AxisX();
        }

        protected override Axis NewMainAxis()
        {
            return new AxisX(true);
        }

        internal void LayoutAxes(Internal.ScaleInfoBase info, Internal.IGraphicsEx g, int pdwidth, int pdheight)
        {
            foreach (Axis axis in this)
            {
                // Every axis gets the same page size and zero offsets.
                axis.DrawRelative(info, g, pdwidth, pdheight, 0, 0);
            }
        }

        /// <summary>
        /// Adds the specified <see cref="AxisX"/> objects to the collection.
        /// </summary>
        public void AddRange(AxisX[] items)
        {
            // Each item goes through Add, so one with Index 0 replaces the main axis instead of
            // being appended.
            foreach (var each in items)
                Add(each);
        }

        /// <summary>
        /// Adds an <see cref="AxisX"/> object to the collection.
        /// </summary>
        /// <param name="item">The <see cref="AxisX"/> object to add.</param>
        public void Add(AxisX item)
        {
            base.Add(item);
        }

        /// <summary>
        /// Inserts an <see cref="AxisX"/> object at the specified <i>positiion</i> in the array.
        /// </summary>
        /// <param name="index">The index where to insert the object.</param>
        /// <param name="item">The <see cref="AxisX"/> object to insert.</param>
        public void Insert(int index, AxisX item)
        {
            // An insert at 0 moves to 1 so the main axis keeps index 0; the chart is then
            // repainted.
            if (index == 0) index = 1;
            base.Insert(index, item);
            Repaint();
        }

        /// <summary>
        /// Copies all items in this collection to the array specified in <i>items</i>,
        /// starting at <i>item</i>.
        /// </summary>
        public void CopyTo(AxisX[] items, int item)
        {
            base.CopyTo(items, item);
        }

        /// <summary>
        /// Removes an <see cref="AxisX"/> object from the collection.
        /// </summary>
        public void Remove(AxisX item)
        {
            // Removing the main axis does nothing.
            if (item.Index != 0)
                base.Remove(item);
        }
    }
}
