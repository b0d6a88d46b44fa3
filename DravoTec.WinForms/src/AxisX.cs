using System;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms
{
    /// <summary>
    /// This class is used to represent an axis along the X dimension.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class AxisX : Axis
    {
        /// <summary>
        /// Initializes a new instance of class <b>AxisX</b> using default values.
        /// </summary>
        public AxisX()
            : this(false)
        {
        }

        internal AxisX(bool ambientIsMain) : base(false, ambientIsMain)
        {
        }

        /// <summary>
        /// Returns the text representation for this axis.
        /// </summary>
        public override string ToString()
        {
            // Indexes 0 and 1 have fixed names; from 2 on the number is one-based, so Index 2
            // gives "X Axis #3".
            if (Index == 0)
                return "Main X Axis";
            if (Index == 1)
                return "Secondary X Axis";
            var args = new object[]{this.Index + 1};
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "X Axis #{0}", args);
        }
   }
}
