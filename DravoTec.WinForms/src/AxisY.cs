using System;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms
{
    /// <summary>
    /// This class is used to represent an axis along the Y dimension.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class AxisY : Axis
    {
        /// <summary>
        /// Stays null until SetPane is called by the owning collection.
        /// </summary>
        Pane pane;

        internal AxisY(bool ambientIsMain) : base(true, ambientIsMain)
        {
        }

        /// <summary>
        /// Initializes a new instance of class <b>AxisY</b> using default values.
        /// </summary>
        public AxisY() : this(false)
        {
        }

        /// <summary>
        /// With an index of 0, AxisCollection.Add makes this axis replace the main axis instead of
        /// appending it.
        /// </summary>
        public AxisY(int index)
            : this(false)
        {
            ((Internal.IRequiresIndex)this).SetIndex(index);
        }

        internal override Pane GetPane()
        {
            return pane;
        }

        /// <summary>
        /// Read-only and hidden from the designer; the owning collection assigns the pane.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Pane Pane
        {
            get { return pane; }
        }

        internal void SetPane(Pane pane)
        {
            this.pane = pane;
        }

        /// <summary>
        /// Returns the text representation for this axis.
        /// </summary>
        public override string ToString()
        {
            // Same naming as AxisX: Index 3 gives "Y Axis #4".
            if (Index == 0)
                return "Main Y Axis";
            if (Index == 1)
                return "Secondary Y Axis";
            var args = new object[]{this.Index + 1};
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Y Axis #{0}", args);
        }
   }
}
