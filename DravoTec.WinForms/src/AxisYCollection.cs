using System;
using System.Diagnostics.CodeAnalysis;

namespace DravoTec.WinForms
{
    /// <summary>
    /// Represents a collection containing <see cref="AxisY">Y axes</see>.
    /// </summary>
    public sealed class AxisYCollection : AxisCollection, Internal.IRequiresAmbient
    {
        Pane pane;

        internal AxisYCollection(Internal.IAmbient ambient, Pane pane)
            : base(ambient, true)
        {
            this.pane = pane;
            // The main axis was created in the base constructor before pane was set, so it gets
            // its pane here.
            foreach (AxisY each in this)
                each.SetPane(this.pane);
        }

        void Internal.IRequiresAmbient.SetAmbient(Internal.IAmbient ambient)
        {
            // After the ambient changes, every axis is pointed at this collection's pane again.
            base.SetAmbient(ambient);
            foreach (AxisY each in this)
                each.SetPane(pane);
        }

        new public AxisY this[int index]
        {
            get { return (AxisY)base[index]; }
            // Goes through SetAxisAt, which copies Position from the replaced axis and notifies
            // the ambient.
            set { SetAxisAt(index, value); }
        }

        protected override object NewItem()
        {
            return new AxisY();
        }

        protected override Axis NewMainAxis()
        {
            return new AxisY(true);
        }

        protected override void PrepareItemBeforeAdding(object item, int index)
        {
            ((AxisY)item).SetPane(pane);
            base.PrepareItemBeforeAdding(item, index);
        }

        /// <summary>
        /// Adds the specified <see cref="AxisY"/> objects to the collection.
        /// </summary>
        public void AddRange(AxisY[] items)
        {
            // Each item goes through Add, so one with Index 0 replaces the main axis.
            foreach (var each in items)
                Add(each);
        }

        /// <summary>
        /// Adds an <see cref="AxisY"/> object to the collection.
        /// </summary>
        /// <param name="item">The <see cref="AxisY"/> object to add.</param>
        public void Add(AxisY item)
        {
            base.Add(item);
        }

        /// <summary>
        /// Inserts an <see cref="AxisY"/> object at the specified <i>positiion</i> in the array.
        /// </summary>
        /// <param name="index">The index where to insert the object.</param>
        /// <param name="item">The <see cref="AxisY"/> object to insert.</param>
        public void Insert(int index, AxisY item)
        {
            // An insert at 0 moves to 1 so the main axis stays first.
            if (index == 0)
                index = 1;
            base.Insert(index, item);
        }

        /// <summary>
        /// Copies all items in this collection to the array specified in <i>items</i>,
        /// starting at <i>item</i>.
        /// </summary>
        public void CopyTo(AxisY[] items, int item)
        {
            base.CopyTo(items, item);
        }

        /// <summary>
        /// Removes an <see cref="AxisY"/> object from the collection.
        /// </summary>
        public void Remove(AxisY item)
        {
            // Removing the main axis does nothing.
            if (item.Index != 0)
                base.Remove(item);
        }
    }
}
