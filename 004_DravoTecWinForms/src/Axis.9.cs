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
        /// Serialized only while AutoScale is off and py differs from double.MaxValue.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)] public bool ShouldSerializeMin() { return ((px & AxisStyles.AutoScale) == 0) && (py != double.MaxValue); }
        [EditorBrowsable(EditorBrowsableState.Never)] public bool ShouldSerializeMax() { return ((px & AxisStyles.AutoScale) == 0) && (pz != Double.MinValue); }

        /// <summary>
        /// Sets the value of Min and Max automatically.
        /// </summary>
        public void AdjustScale()
        {
            px |= AxisStyles.AutoScale;
            // While py is still double.MaxValue there is nothing to adjust, but the AutoScale flag
            // set above stays on.
            if (py == double.MaxValue)
                return;
            // qh.a always gets the pair with py <= pz; swapping back afterwards keeps a reversed
            // order (py > pz) as it was.
            bool swapped = py > pz;
            if (swapped)
                DrawingHelpers.SwapDoubles(ref py, ref pz);
            e(Ambient.ScaleInfo);
            qh.a(ref py, ref pz);
            if (swapped)
                DrawingHelpers.SwapDoubles(ref py, ref pz);
            Repaint(pw | Internal.RepaintFlags.Range);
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
            return firstAxis == (ps != AxisPosition.Near);
        }

        private enum LabelTier
        {
            Initial = 0,
            Measuring = 1,
            Scaling = 2,
            Repainting = 3,
            Done = 4,
        }
   }
}
