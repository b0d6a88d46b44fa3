using System;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace DravoTec.WinForms
{
    /// <summary>
    /// The base class for all axes.
    /// </summary>
    public abstract partial class Axis : AxisSectionBase
    {
        /// <summary>
        /// Serialized only while AutoScale is off and Min differs from double.MaxValue.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)] public bool ShouldSerializeMin() { return ((axisStyles & AxisStyles.AutoScale) == 0) && (baseValue != double.MaxValue); }
        [EditorBrowsable(EditorBrowsableState.Never)] public bool ShouldSerializeMax() { return ((axisStyles & AxisStyles.AutoScale) == 0) && (defaultMax != Double.MinValue); }

        /// <summary>
        /// Sets the value of Min and Max automatically.
        /// </summary>
        public void AdjustScale()
        {
            axisStyles |= AxisStyles.AutoScale;
            // While Min is still double.MaxValue there is nothing to adjust, but the AutoScale flag
            // set above stays on.
            if (baseValue == double.MaxValue)
                return;
            // AdjustRange always gets the pair with Min <= Max; swapping back afterwards keeps a
            // reversed order (Min > Max) as it was.
            bool swapped = baseValue > defaultMax;
            if (swapped)
                DrawingHelpers.SwapDoubles(ref baseValue, ref defaultMax);
            CreateLabelFormatter(Ambient.ScaleInfo);
            labelFormatter.AdjustRange(ref baseValue, ref defaultMax);
            if (swapped)
                DrawingHelpers.SwapDoubles(ref baseValue, ref defaultMax);
            Repaint(repaintFlags | Internal.RepaintFlags.Range);
        }

        protected internal virtual Internal.AxisFlags Flags
        {
            get { return 0; }
        }


        /// <summary>
        /// The base version ignores point and returns xyDist unchanged.
        /// </summary>
        protected internal virtual int GetDistance(int xyDist, int point)
        {
            return xyDist;
        }

        protected internal virtual Internal.AttributesBase ApplyAttributes(Internal.AttributesBase attributes)
        {
            return null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePosition()
        {
            bool firstAxis = IsFirstAxis();
            // Serialized only when off the default: the first axis defaults to Near, any other
            // axis to a position other than Near.
            return firstAxis == (position != AxisPosition.Near);
        }

        private enum LabelTier
        {
            Initial = 0,
            Measuring = 1,
            Scaling = 2,
            Repainting = 3,
            Done = 4,
            Horizontal = 0,
            TwoLevels = 1,
            Angled = 2,
            Vertical = 3,
        }
   }
}
