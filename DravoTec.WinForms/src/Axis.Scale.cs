/*
 * Works out the automatic label step, maps between values and pixels, and adjusts the range and
 * size of a chart axis. LayoutLabels picks a range, measures the labels and calls CalculateSteps,
 * which stores the step negated in innerSpacing and autoStep. When AutoLabelLayout is set it
 * retries CalculateSteps under each label tier through ApplyLabelMode. SetScaleFactor must run
 * before ValueToPixel and PixelToValue, because both rely on pixelsPerUnit, scaledMin and
 * bottomMargin, and ToLogValue and FromLogValue map between data and scale space on logarithmic
 * axes. PaintAxis refreshes the repaint flags through UpdateFormatFlags and then reserves room
 * using GetRequiredSize.
 */
using System;
using System.Drawing;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
    public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable
    {
        /// <summary>
        /// Holds the flag value chosen by UpdateFormatFlags for this axis's side and orientation.
        /// </summary>
        internal RepaintFlags AffectedMargins
        {
            get
            {
                return repaintFlags;
            }
        }

        internal void LayoutLabels(ScaleInfoBase scaleInfo, IGraphicsEx graphics, int length, bool useMargins)
        {
            // A negative autoStep is cleared to zero so that CalculateSteps, which only writes
            // autoStep when it is not positive, stores a fresh step.
            if (autoStep <= 0d)
            {
                autoStep = 0d;
            }
            if ((axisStyles & AxisStyles.Hide) != 0 || !IsAutoStep || !IsValidScaleValue(dataMin))
            {
                return;
            }
            // On a logarithmic axis the step is the power of the base at or below dataMin, e.g.
            // base 10 and dataMin 250 give floor(2.39) = 2 and innerSpacing -100.
            if (logBase != 0d)
            {
                innerSpacing = -Math.Pow(logBase, Math.Floor(ToLogValue(dataMin)));
                return;
            }
            if (useMargins)
            {
                // Margins are taken off the usable length, so labels are spaced only over the
                // drawn part of the axis.
                length -= bottomMargin + endOffset;
            }
            if (labelFormatter == null)
            {
                CreateLabelFormatter(scaleInfo);
            }
            double range;
            // The span measured depends on the mode: the default range when the formatter is
            // active and labels are not on top, the scaled span when labels are on top, and
            // otherwise the data span.
            if (labelFormatter.IsActive() && !IsLabelsOnTop)
            {
                if (!IsValidScaleValue(defaultMax) || !IsValidScaleValue(baseValue))
                {
                    return;
                }
                range = defaultMax - baseValue;
            }
            else if (IsLabelsOnTop)
            {
                range = Math.Abs(scaledMax - scaledMin);
            }
            else
            {
                range = Math.Abs(dataMax - dataMin);
            }
            if (length < 0)
            {
                // With no usable length, the whole range becomes a single step.
                innerSpacing = -Math.Abs(range);
                return;
            }
            range = ComputeScaledValue(scaleInfo, range, length);
            if (range == 0d)
            {
                innerSpacing = 0d;
                return;
            }
            Size labelSize;
            ILabelCollection labels = MeasureLabels(graphics, false, out labelSize);
            bool hasLabels = !labels.IsEmpty;
            AxisStyles oldStyles = axisStyles;
            int oldAngle = labelAngle;
            // Auto layout always starts from plain horizontal labels, so the first CalculateSteps
            // call gives the baseline spacing.
            if ((axisStyles & AxisStyles.AutoLabelLayout) != 0)
            {
                ApplyLabelMode(LabelTier.Horizontal);
            }
            CalculateSteps(scaleInfo, range, length, labelSize, hasLabels);
            if (!IsHorizontal(scaleInfo) || (axisStyles & AxisStyles.AutoLabelLayout) == 0 || !hasLabels)
            {
                return;
            }
            LabelTier best = LabelTier.Horizontal;
            // Each later tier is compared with the spacing the previous tier produced. It is
            // recorded as best when its step is smaller, meaning more labels fit.
            for (LabelTier tier = LabelTier.TwoLevels; tier <= LabelTier.Vertical; tier++)
            {
                double spacing = Math.Abs(innerSpacing);
                ApplyLabelMode(tier);
                CalculateSteps(scaleInfo, range, length, labelSize, hasLabels);
                if (Math.Abs(innerSpacing) < spacing)
                {
                    best = tier;
                }
            }
            ApplyLabelMode(best);
            // A repaint is requested only when the chosen tier changed the two-level flag or the
            // angle.
            if (axisStyles != oldStyles || oldAngle != labelAngle)
            {
                Repaint(repaintFlags);
            }
        }

        private void CalculateSteps(ScaleInfoBase scaleInfo, double range, int length, Size labelSize, bool hasLabels)
        {
            // Estimates how many labels fit along the axis and divides the range by that count to
            // get the step.
            bool horizontal = IsHorizontal(scaleInfo);
            int fontSize = scaleInfo.LogicalToPhysical((int)Font.Size);
            if ((axisStyles & AxisStyles.Show2Levels) != 0 && (!scaleInfo.m_rotatedView || !horizontal))
            {
                // Two label rows offer twice the room along the axis, so length is doubled and the
                // padding per label halved. This does not happen on a horizontal axis in a rotated
                // view.
                length *= 2;
                fontSize /= 2;
            }
            // Label width gets one font size of padding, and height is scaled by lastPhysical
            // before any rotation is applied.
            labelSize.Width += fontSize;
            labelSize.Height = (int)(labelSize.Height * lastPhysical);
            if (labelAngle != 0)
            {
                RotateSize(horizontal, ref labelSize, labelAngle);
            }
            int count;
            if (scaleInfo.m_rotatedView)
            {
                // In a rotated view the axis length is projected. The count comes from the screen
                // distance between the projected start and end points.
                Point3D point = default(Point3D);
                Point origin = scaleInfo.m_engine3D.Project(ref point);
                if (horizontal)
                {
                    point.x = length;
                }
                else
                {
                    point.y = length;
                }
                Point end = scaleInfo.m_engine3D.Project(ref point);
                count = Math.Abs(end.X - origin.X) / labelSize.Width;
                if (!horizontal || (axisStyles & AxisStyles.RotateText) == 0)
                {
                    // Vertical axes, and horizontal ones without RotateText, also count along
                    // screen Y, and the larger of the two counts is kept.
                    int verticalCount = Math.Abs(end.Y - origin.Y) / labelSize.Height;
                    count = Math.Max(verticalCount, count);
                }
            }
            else
            {
                // Example: length 400 and label width 50 give a count of 8, so a range of 100
                // gives a step of 12.5.
                count = length / (horizontal ? labelSize.Width : labelSize.Height);
            }
            // Math.Max keeps a zero count from dividing by zero, so the whole range becomes one
            // step.
            double step = Math.Abs(range / Math.Max(count, 1));
            step = Math.Max(step, minimumStep);
            double roundedStep = step;
            // The formatter rounds the step only for numeric labels, because explicit label
            // collections are handled by the labelValueStep rounding below.
            if (!hasLabels && (axisStyles & AxisStyles.RoundStep) != 0)
            {
                labelFormatter.AdjustStep(range, ref roundedStep, ref step);
            }
            if (roundedStep == 0d)
            {
                // A zero rounded step marks both fields as -1.
                autoStep = innerSpacing = -1d;
                return;
            }
            if (minorUnit != 1d)
            {
                // The step is made a whole multiple of minorUnit using the rounding in
                // GeometryUtils.RoundUpWithTolerance.
                roundedStep = GeometryUtils.RoundUpWithTolerance(roundedStep / minorUnit) * minorUnit;
            }
            // With explicit labels, or a label step other than 1, the step is also rounded up to a
            // multiple of labelValueStep, and the raw step follows it.
            if (hasLabels || labelValueStep != 1d)
            {
                step = roundedStep = GeometryUtils.RoundUpWithTolerance(roundedStep / labelValueStep) * labelValueStep;
            }
            // The step is stored negated, which is how LayoutLabels reads it back with Math.Abs.
            innerSpacing = -roundedStep;
            if (autoStep <= 0d)
            {
                // A positive autoStep is left as is. Only a cleared or negative one takes the raw
                // step.
                autoStep = -step;
            }
        }

        private void ApplyLabelMode(LabelTier tier)
        {
            // Changes only the Show2Levels flag and labelAngle. CalculateSteps reads both when it
            // measures the labels.
            switch (tier)
            {
                case LabelTier.TwoLevels:
                    axisStyles |= AxisStyles.Show2Levels;
                    labelAngle = 0;
                    return;
                case LabelTier.Horizontal:
                    axisStyles &= ~AxisStyles.Show2Levels;
                    labelAngle = 0;
                    return;
                case LabelTier.Angled:
                    axisStyles &= ~AxisStyles.Show2Levels;
                    labelAngle = 45;
                    return;
                case LabelTier.Vertical:
                    axisStyles &= ~AxisStyles.Show2Levels;
                    labelAngle = 90;
                    return;
            }
        }

        private void ResetRanges()
        {
            // Swaps each bound pair, turning ascending bounds into descending ones and back again.
            DrawingHelpers.SwapDoubles(ref baseValue, ref defaultMax);
            DrawingHelpers.SwapDoubles(ref dataMin, ref dataMax);
        }

        internal bool ExpandRange(double value)
        {
            bool changed = false;
            // Only auto-scaled axes grow, and hidden values never widen the range.
            if ((axisStyles & AxisStyles.AutoScale) == 0 || DataValues.IsHiddenValue(value))
            {
                return false;
            }
            // On inverted axes baseValue holds the larger end. The pair is swapped first when it
            // is in ascending order or baseValue still equals double.MaxValue.
            if ((axisStyles & AxisStyles.Inverted) != 0)
            {
                if (baseValue < defaultMax || baseValue == double.MaxValue)
                {
                    ResetRanges();
                }
                if (value < defaultMax)
                {
                    defaultMax = value;
                    changed = true;
                }
                if (value > baseValue)
                {
                    baseValue = value;
                    changed = true;
                }
            }
            else
            {
                // Example: bounds 0 to 10 and value 12 move defaultMax to 12 and return true. A
                // value of 5 changes nothing and returns false.
                if (value < baseValue)
                {
                    baseValue = value;
                    changed = true;
                }
                if (value > defaultMax)
                {
                    defaultMax = value;
                    changed = true;
                }
            }
            return changed;
        }

        internal ValueFormat GetActiveFormat()
        {
            // The auxiliary format takes precedence when it exists.
            return auxFormat == null ? valueFormat : auxFormat;
        }

        internal void GetScaledRange(out double min, out double max, bool unscale)
        {
            // Without unscale the raw scale-space bounds are returned. With it they are converted
            // back through FromLogValue and ordered so that min is not greater than max.
            if (!unscale)
            {
                min = scaledMin;
                max = scaledMax;
            }
            else if (scaledMin < scaledMax)
            {
                min = FromLogValue(scaledMin);
                max = FromLogValue(scaledMax);
            }
            else
            {
                min = FromLogValue(scaledMax);
                max = FromLogValue(scaledMin);
            }
        }

        private void SetScaleFactor(int length, bool useMargins)
        {
            if (useMargins)
            {
                length -= bottomMargin + endOffset;
            }
            // With no data yet, or a zero-width span, the factor falls back to 1 so that the
            // division cannot hit zero.
            if (dataMin == double.MaxValue || scaledMax == scaledMin)
            {
                pixelsPerUnit = 1d;
            }
            else
            {
                // Example: length 500 over a scaled span of 0 to 100 gives 5 pixels per unit.
                pixelsPerUnit = length / (scaledMax - scaledMin);
            }
        }

        protected internal virtual int ValueToPixel(ScaleInfoBase scaleInfo, double dValue)
        {
            // Adding 0.5 makes the later int cast round non-negative offsets to the nearest pixel.
            // The result is clamped so the cast stays within the int range.
            double pixel = (ToLogValue(dValue) - scaledMin) * pixelsPerUnit + 0.5;
            if (pixel > 1.073741823e+09)
            {
                pixel = 1.073741823e+09;
            }
            else if (pixel < -1.073741824e+09)
            {
                pixel = -1.073741824e+09;
            }
            // Example: value 20, scaledMin 0, 5 pixels per unit and bottomMargin 10 give 110
            // pixels, which the axis sign turns into an offset from the minimum pixel.
            pixel += bottomMargin;
            if (!isYAxis)
            {
                return scaleInfo.m_minXPix + scaleInfo.m_xSign * (int)pixel;
            }
            return scaleInfo.m_minYPix + scaleInfo.m_ySign * (int)pixel;
        }

        protected internal virtual double PixelToValue(ScaleInfoBase scaleInfo, int xyPixel)
        {
            // Reverses ValueToPixel by removing the origin and margin, dividing by the signed
            // factor and adding scaledMin. The scale-space result then goes through FromLogValue.
            double value;
            if (isYAxis)
            {
                value = (xyPixel - scaleInfo.m_minYPix - scaleInfo.m_ySign * bottomMargin) / (pixelsPerUnit * scaleInfo.m_ySign) + scaledMin;
            }
            else
            {
                value = (xyPixel - scaleInfo.m_minXPix + scaleInfo.m_ySign * bottomMargin) / (pixelsPerUnit * scaleInfo.m_xSign) + scaledMin;
            }
            return FromLogValue(value);
        }

        internal double FromLogValue(double value)
        {
            // A zero logBase means a linear axis, so values pass through unchanged.
            if (logBase == 0d)
            {
                return value;
            }
            // Base e uses Math.Exp, and other bases use Math.Pow.
            if (logBase == 2.718281828459045d)
            {
                return Math.Exp(value);
            }
            return Math.Pow(logBase, value);
        }

        internal double ToLogValue(double value)
        {
            if (logBase == 0d)
            {
                return value;
            }
            // Non-positive values have no logarithm, so they map to the negated decimal count of
            // the value format.
            if (value <= 0d)
            {
                return -valueFormat.Decimals;
            }
            // Base 10 and base e use the dedicated Math functions, and other bases go through
            // DrawingHelpers.LogBase.
            if (logBase == 10d)
            {
                return Math.Log10(value);
            }
            if (logBase == 2.718281828459045d)
            {
                return Math.Log(value);
            }
            return DrawingHelpers.LogBase(value, logBase);
        }

        internal void UpdateFormatFlags(ScaleInfoBase scaleInfo)
        {
            bool horizontal = IsHorizontal(scaleInfo);
            bool farSide = IsOnFarSide(scaleInfo);
            // The flag depends on both the side and the orientation, and it is copied to the
            // auxiliary format too so both formats report the same margin.
            if (farSide)
            {
                repaintFlags = (RepaintFlags)(horizontal ? 2 : 4);
            }
            else
            {
                repaintFlags = (RepaintFlags)(horizontal ? 8 : 1);
            }
            valueFormat.AffectedMargins = repaintFlags;
            if (auxFormat != null)
            {
                auxFormat.AffectedMargins = repaintFlags;
            }
        }

        private void SetMargins(int bottom, int end)
        {
            bottomMargin = bottom;
            endOffset = end;
        }

        internal void PaintAxis(ScaleInfoBase scaleInfo, IGraphicsEx graphics, ref Rectangle rect, RepaintFlags flags)
        {
            UpdateFormatFlags(scaleInfo);
            // Axes whose margin is not among the requested flags leave the rectangle untouched.
            if ((repaintFlags & flags) == 0)
            {
                return;
            }
            ApplyAutoScale(scaleInfo);
            // The rectangle is shrunk on this axis's side by the size the axis needs. Custom grid
            // lines may then adjust it further.
            DrawingHelpers.AdjustRectangleForRepaint(ref rect, repaintFlags, GetRequiredSize(scaleInfo, graphics));
            if (customGridLines == null)
            {
                return;
            }
            customGridLines.AdjustMargins(scaleInfo, this, flags, ref rect, graphics);
        }

        private void RequestRepaint()
        {
            Repaint((RepaintFlags)((int)repaintFlags | 16 | 32));
        }

        internal int GetRequiredSize(ScaleInfoBase scaleInfo, IGraphicsEx graphics)
        {
            // An axis without a valid maximum takes no room.
            if (!HasValidMax())
            {
                return 0;
            }
            Rectangle[] margins = scaleInfo.GetMarginsArray();
            AxisPaintInfo info = BuildPaintInfo(scaleInfo, graphics, scaleInfo.IsFlag(AttributesFlags.Show3D), margins);
            return GetAdjustedSize(info.labelPixels, ref info, true);
        }

        protected internal virtual int GetAdjustedSize(int labelSize, ref AxisPaintInfo info, bool includeScroll)
        {
            if ((axisStyles & AxisStyles.HideText) != 0)
            {
                labelSize = 0;
            }
            if ((axisStyles & AxisStyles.Show2Levels) != 0)
            {
                labelSize *= 2;
            }
            if (includeScroll && !info.bEmbeddedScroll && info.scrollBarVisible)
            {
                labelSize += 8;
            }
            // Example: labels of 20 shown in two levels give 40, and an external visible scroll
            // bar makes it 48. Adding separation 4, |gap -2| = 2, tick 5 and title 0 gives 59.
            return labelSize + info.nSeparation + Math.Abs(info.nGap) + Math.Abs(info.nTick) + info.sizeTitle;
        }

        internal ILabelCollection GetActiveLabels()
        {
            ILabelCollection labels = null;
            // Key labels win when they are present, then the plain label collection. With
            // IgnoreLabels set, or with neither available, a new empty collection is returned, so
            // the result is never null.
            if ((axisStyles & AxisStyles.IgnoreLabels) == 0)
            {
                labels = keyLabelCollection;
                bool hasKeyLabels = keyLabelCollection != null && !keyLabelCollection.IsEmpty;
                if (!hasKeyLabels)
                {
                    labels = labelCollection;
                }
            }
            if (labels == null)
            {
                labels = new LabelCollection(Ambient);
            }
            return labels;
        }

        private ILabelCollection MeasureLabels(IGraphicsEx graphics, bool measureRange, out Size size)
        {
            Size extent;
            ILabelCollection labels = GetActiveLabels();
            // Explicit labels are measured from their own text. Otherwise the overload estimates
            // the extent from the font and, if measureRange is set, the range.
            if (!labels.IsEmpty)
            {
                bool wrapped;
                extent = labels.GetTextExtent(graphics, Font, true, out wrapped);
            }
            else
            {
                extent = MeasureLabels(graphics, Font, measureRange);
            }
            // The extent is padded by two pixels in width and one in height.
            size = new Size(extent.Width + 2, extent.Height + 1);
            return labels;
        }
    }
}
