/*
 * Implements the legend-item protocol for an axis whose points appear as legend entries, along
 * with a set of axis properties. BeforeLoop sets a first point, last point and step on the paint
 * object. Each NextItem call then advances m_currentPoint by one step, selects that point, and
 * returns its text and key until the last point has been returned. Legend text is taken, in order,
 * from labelCollection, from shared X values, from key labels, and finally from a numbered mask
 * string. Property setters store into backing fields and call Repaint with flags naming what must
 * be recomputed; some getters create their object on first read.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms {
    public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable {
        bool ILegendItemCollection.ShowInLegend {
            get {
                // CustomLegend is checked first, so it suppresses the entry even for OneSeries or
                // EachBar galleries; otherwise the axis appears only when key labels exist.
                if ((Ambient.ScaleInfo.m_dwTypeProp & GalleryProp.CustomLegend) != 0) {
                    return false;
                }
                if ((Ambient.ScaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != 0 || Ambient.ScaleInfo.IsFlag(AttributesFlags.EachBar)) {
                    return true;
                }
                return keyLabelCollection != null && keyLabelCollection.Count > 0;
            }
        }
        int ILegendItemCollection.CountVisible() {
            // True when at least one label is an empty string, since CountNotEmpty is then smaller
            // than Count.
            bool hasEmptyLabels = labelCollection != null && labelCollection.CountNotEmpty != labelCollection.Count;
            // When fewer marks are shown than there are points, only the scrolled window counts.
            // For example, with m_nNumMark 5, minScrollExtent 10 and labels 10..14 of which two
            // are empty, the result is 3.
            if (hasEmptyLabels && Ambient.ScaleInfo.m_nNumMark != Ambient.ScaleInfo.m_pointCount) {
                int nNumMark = Ambient.ScaleInfo.m_nNumMark;
                // The bound is exclusive, so this reads m_nNumMark labels starting at
                // minScrollExtent. That range must exist in labelCollection.
                for (int i = 0; i < Ambient.ScaleInfo.m_nNumMark; ++i) {
                    if (labelCollection[minScrollExtent + i].Length == 0) {
                        --nNumMark;
                    }
                }
                return nNumMark;
            }
            // With empty labels but the whole range shown, the collection-wide non-empty count is
            // used; with no empty labels, every mark counts.
            return hasEmptyLabels ? labelCollection.CountNotEmpty : Ambient.ScaleInfo.m_nNumMark;
        }
        bool ILegendItemCollection.HasKeyLegends {
            get { return HasKeyLegends; }
        }
        bool HasLegends {
            get {
                return labelCollection != null && labelCollection.Count > 0;
            }
        }
        bool HasKeyLegends {
            get {
                return keyLabelCollection != null && keyLabelCollection.Count > 0;
            }
        }

        /// <summary>
        /// Shared X values are used as legend text only when X data both exists and is marked
        /// shared.
        /// </summary>
        private static bool HasSharedXData(ScaleInfoBase scaleInfo) {
            return scaleInfo.m_data.X.HasData && scaleInfo.m_data.X.Shared;
        }

        bool ILegendItemCollection.DrawLine(PaintMarkBase paint) {
            // A line sample is drawn only for galleries that use a pen, and never in 3D.
            return (paint.m_dwTypeProp & GalleryProp.NeedPen) != 0 && !paint.IsFlag(AttributesFlags.Show3D);
        }
        /// <summary>
        /// visibleOnly runs m_nNumMark points from the scroll position. Otherwise it covers every
        /// point. When reversed, the bounds are swapped and the step becomes -1.
        /// </summary>
        void ILegendItemCollection.BeforeLoop(PaintMarkBase paint, bool reverse, bool visibleOnly, ref bool extra) {
            if (visibleOnly) {
                paint.m_firstPoint = Ambient.ScaleInfo.m_nScrollPos;
                paint.m_lastPoint = Ambient.ScaleInfo.m_nScrollPos + Ambient.ScaleInfo.m_nNumMark - 1;
            } else {
                paint.m_firstPoint = 0;
                paint.m_lastPoint = paint.m_scaleInfo.m_pointCount - 1;
            }
            if (reverse) {
                DrawingHelpers.SwapInts(ref paint.m_firstPoint, ref paint.m_lastPoint);
            }
            paint.m_pointSign = reverse ? -1 : 1;
            // Starting one step before m_firstPoint makes the first NextItem increment land
            // exactly on it. For example, reverse with visibleOnly, scroll position 3 and 4 marks
            // gives first 6, last 3, sign -1 and current 7.
            paint.m_currentPoint = paint.m_firstPoint - paint.m_pointSign;
        }
        void ILegendItemCollection.AfterLoop(PaintMarkBase paint) {
        }
        bool ILegendItemCollection.NextItem(PaintMarkBase paint, bool flag, out string key, out string text, out ILegendBoxItem item, out int index) {
            text = null;
            key = null;
            item = null;
            index = -1;
            
            // Equality ends the loop, so the ±1 step must reach m_lastPoint exactly. With zero
            // points, BeforeLoop leaves current equal to last (both -1), and no item is returned.
            if (paint.m_currentPoint == paint.m_lastPoint)
                return false;

            paint.m_currentPoint += paint.m_pointSign;

            index = paint.m_currentPoint;

            // Selecting the point and creating its GDI objects loads this point's attributes
            // before the marker shape is adjusted below.
            paint.SelectPoint(-1, paint.m_currentPoint, false);
            paint.SelectPointUIObject(paint.m_currentPoint);
            paint.CreateGDIObjects(false);

            // The marker is forced to a rectangle when the gallery has no markers, or when it is
            // drawn in 3D and is not a scatter.
            if ((paint.m_dwTypeProp & GalleryProp.Marker) == 0 ||
                (paint.IsFlag(AttributesFlags.Show3D) && paint.m_attributesThis.gallery != Gallery.Scatter))
                paint.m_attributesThis.markerShape = MarkerShape.Rect;

            // Axis labels take priority over formatted shared X values; key labels fill in only
            // when neither gave text.
            if (HasLegends) {
                text = labelCollection[paint.m_currentPoint];
            } else if (HasSharedXData(paint.m_scaleInfo)) {
                text = GetActiveFormat().FormatNumber(paint.m_scaleInfo.m_data.X[paint.m_currentPoint]);
            }

            if (HasKeyLegends) {
                key = keyLabelCollection[paint.m_currentPoint];
            }

            if (text == null) {
                text = key;
            }
            if (text == null) {
                // The mask receives a 1-based point number, so point 0 shows as 1; the key falls
                // back to that same number when none was set.
                text = string.Format(Ambient.Culture, Ambient.GetStringFromTable("LegMask.Values"), paint.m_currentPoint + 1);
                if (key == null) {
                    key = (paint.m_currentPoint + 1).ToString(Ambient.Culture);
                }
            }
            return true;
        }
        System.Drawing.Size ILegendItemCollection.GetTextExtent(IGraphicsEx graphics, Font font, out bool extentFlag, out System.Drawing.Size keySize) {
            // keySize comes from key labels when present. It is empty when text will come from
            // labels or shared X data. Otherwise it is measured on the integer part of dataMax,
            // matching the numeric keys NextItem generates.
            if (HasKeyLegends) {
                keySize = keyLabelCollection.GetTextExtent(graphics, font, true, out extentFlag);
            } else if (HasLegends || HasSharedXData(Ambient.ScaleInfo)) {
                keySize = System.Drawing.Size.Empty;
            } else {
                extentFlag = true;
                int points = (int)dataMax;
                string number = points.ToString(Ambient.Culture);
                keySize = graphics.MeasureString(number, font).ToSize();
            }

            // extentFlag may have been set by the key-label branch above, but each return path
            // below assigns it again.
            if (HasLegends) {
                return labelCollection.GetTextExtent(graphics, font, true, out extentFlag);
            }

            if (HasSharedXData(Ambient.ScaleInfo)) {
                extentFlag = false;
                return MeasureLabels(graphics, font, true);
            }
            extentFlag = true;
            // Measures the same mask NextItem fills, using (int)dataMax as the sample number.
            string text = string.Format(Ambient.Culture, Ambient.GetStringFromTable("LegMask.Values"), (int)dataMax);
            return graphics.MeasureString(text, font).ToSize();
        }
        bool ILegendItemCollection.GetHighlightArgs(Chart chart, int point, HighlightEventArgs args) {
            // Series -1 with the given point index. Immediate mode is added to whatever mode args
            // already carries, and the method always returns true.
            args.Resolver = new SeriesPointResolver(chart, -1, point, false);
            args.Mode |= HighlightModes.Immediate;
            return true;
        }
        ILabelCollection ILegendItemCollection.Labels {
            get {
                // Prefers axis labels, then key labels. If both are null, the Labels property
                // creates labelCollection, so a collection is always returned.
                ILabelCollection labels = labelCollection != null ? labelCollection : keyLabelCollection;
                if (labels == null) {
                    labels = Labels;
                }
                return labels;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ValueFormat DataFormat {
            get {
                // Created once against the current Ambient; later reads return the same instance.
                if (auxFormat == null) {
                    auxFormat = new ValueFormat(Ambient);
                }
                return auxFormat;
            }
        }

        [EldevexDescription("Axis.ScaleUnit")]
        [DefaultValue(1d)]
        [NotifyParentProperty(true)]
        public double ScaleUnit {
            get {
                return minorUnit;
            }
            set {
                // Zero is replaced by 1; negative values are stored as given.
                minorUnit = value == 0d ? 1d : value;
                Repaint(repaintFlags | RepaintFlags.Scale | RepaintFlags.Layout);
            }
        }

        [NotifyParentProperty(true)]
        [EldevexDescription("Axis.Step")]
        [DefaultValue(0d)]
        public double Step {
            get {
                // While in design mode with automatic stepping, 0 is reported instead of the
                // stored innerSpacing.
                if (IsAutoStep && Ambient != null && Ambient.DesignMode) {
                    return 0d;
                }
                return innerSpacing;
            }
            set {
                innerSpacing = value;
                // Negative values are stored, but no repaint is requested for them.
                if (value >= 0d) {
                    Repaint(RepaintFlags.Scale | RepaintFlags.Layout);
                }
            }
        }

        [DefaultValue(0d)]
        [EldevexDescription("Axis.MinorStep")]
        [NotifyParentProperty(true)]
        public double MinorStep {
            get {
                // A positive stored value is always returned. A zero or negative value reads as 0
                // in design mode, and as itself otherwise.
                if (autoStep > 0d) {
                    return autoStep;
                }
                if (Ambient != null && Ambient.DesignMode) {
                    return 0d;
                }
                return autoStep;
            }
            set {
                autoStep = value;
                Repaint(RepaintFlags.Scale | RepaintFlags.Layout);
            }
        }

        [NotifyParentProperty(true)]
        [EldevexDescription("Axis.LogBase")]
        [DefaultValue(0d)]
        public double LogBase {
            get {
                return logBase;
            }
            set {
                logBase = value;
                // Adds the LogScale flag to the usual scale and layout flags; no validation is
                // applied to the base.
                Repaint(repaintFlags | RepaintFlags.Scale | RepaintFlags.Layout | RepaintFlags.LogScale);
            }
        }

        [EldevexDescription("Axis.Font")]
        [NotifyParentProperty(true)]
        public Font Font {
            get {
                // The font is resolved through Ambient, so a font that was never set follows
                // whatever ambientFont.Get returns for the chart.
                return ambientFont.Get(Ambient);
            }
            set {
                ambientFont.Set(value);
                Repaint(repaintFlags | RepaintFlags.Layout);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AxisStyles Style {
            get {
                return axisStyles;
            }
            set {
                axisStyles = value;
                Repaint(repaintFlags | RepaintFlags.Scale | RepaintFlags.Layout | RepaintFlags.LabelSize);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public double PixelsPerUnit {
            get {
                return pixelsPerUnit;
            }
            set {
                autoScrollExtent = value;
                Repaint(RepaintFlags.Scale | RepaintFlags.Layout);
            }
        }

        [NotifyParentProperty(true)]
        [EldevexDescription("Axis.AutoScroll")]
        [DefaultValue(false)]
        public bool AutoScroll {
            get {
                // On exactly when autoScrollExtent is nonzero. Enabling assigns 40 only when the
                // extent is currently 0, so an existing extent is kept.
                return autoScrollExtent != 0d;
            }
            set {
                if (value) {
                    if (autoScrollExtent == 0d) {
                        autoScrollExtent = 40d;
                    }
                } else {
                    autoScrollExtent = 0d;
                }
                Repaint(repaintFlags | RepaintFlags.Layout);
            }
        }

        [NotifyParentProperty(true)]
        [DefaultValue(1d)]
        [EldevexDescription("Axis.LabelValue")]
        public double LabelValue {
            get {
                return labelValueStep;
            }
            set {
                // Zero is replaced by 1, as in ScaleUnit.
                labelValueStep = value == 0d ? 1d : value;
                Repaint(repaintFlags | RepaintFlags.Scale | RepaintFlags.Layout);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LabelCollection Labels {
            get {
                if (labelCollection == null) {
                    // Created on first read and cast to LabelCollection; this also makes
                    // HasLegends and the legend Labels property see a non-null collection
                    // afterwards.
                    labelCollection = CreateLabelCollection();
                }
                return (LabelCollection)labelCollection;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public LabelCollection KeyLabels {
            get {
                if (keyLabelCollection == null) {
                    // Same lazy creation as Labels. Reading KeyLabels alone does not turn on
                    // HasKeyLegends until an entry is added.
                    keyLabelCollection = CreateLabelCollection();
                }
                return (LabelCollection)keyLabelCollection;
            }
        }

        [EldevexDescription("Axis.LabelAngle")]
        [NotifyParentProperty(true)]
        public short LabelAngle {
            get {
                return labelAngle;
            }
            set {
                labelAngle = value;
                // The angle is normalized in place, and AutoLabelAngle is cleared so the style no
                // longer marks the angle as automatic.
                GeometryUtils.NormalizeAngleShort(ref labelAngle);
                axisStyles &= ~AxisStyles.AutoLabelAngle;
                Repaint(repaintFlags | RepaintFlags.Layout | RepaintFlags.LabelSize);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool AutoScale {
            get {
                return GetStyle(AxisStyles.AutoScale);
            }
            set {
                SetStyle(AxisStyles.AutoScale, value);
            }
        }

        [NotifyParentProperty(true)]
        [EldevexDescription("Axis.Notify")]
        [DefaultValue(false)]
        public bool Notify {
            get {
                return GetStyle(AxisStyles.Notify);
            }
            set {
                SetStyle(AxisStyles.Notify, value);
                Repaint();
            }
        }

        [DefaultValue(0)]
        [EldevexDescription("Axis.FirstLabel")]
        [NotifyParentProperty(true)]
        public int FirstLabel {
            get {
                return firstLabelValue;
            }
            set {
                firstLabelValue = value;
                Repaint(RepaintFlags.Layout);
            }
        }

        [EldevexDescription("Axis.Staggered")]
        [NotifyParentProperty(true)]
        public bool Staggered {
            get {
                return GetStyle(AxisStyles.Show2Levels);
            }
            set {
                SetStyle(AxisStyles.Show2Levels, value);
                // Turning staggered labels on or off also clears AutoLabelAngle, like setting
                // LabelAngle.
                axisStyles &= ~AxisStyles.AutoLabelAngle;
                Repaint(repaintFlags | RepaintFlags.Scale | RepaintFlags.Layout | RepaintFlags.LabelSize);
            }
        }

        [DefaultValue(false)]
        [EldevexDescription("Axis.Inverted")]
        [NotifyParentProperty(true)]
        public bool Inverted {
            get {
                return GetStyle(AxisStyles.Inverted);
            }
            set {
                // baseValue equal to double.MaxValue means no base is set. Otherwise ranges are
                // reset when the base lies on the wrong side of defaultMax for the new direction.
                // For example, inverting with base 5 and defaultMax 10 resets them.
                if (baseValue != double.MaxValue && (value ? baseValue < defaultMax : baseValue > defaultMax)) {
                    ResetRanges();
                }
                SetStyle(AxisStyles.Inverted, value);
                // Inversion flips orientation, so background, plot and data are redrawn as well as
                // layout.
                Repaint(RepaintFlags.Invalidate | RepaintFlags.Background | RepaintFlags.Plot | RepaintFlags.Data | RepaintFlags.Layout | RepaintFlags.Orientation);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Separation {
            get {
                return labelGap;
            }
            set {
                labelGap = value;
                Repaint(repaintFlags | RepaintFlags.Layout);
            }
        }

        [EldevexDescription("Axis.Line")]
        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Line Line {
            get {
                return axisLine;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ScrollPosition {
            get {
                return minScrollExtent;
            }
            set {
                int position = value;
                // Negative positions clamp to 0. An unchanged position returns without repainting.
                if (position < 0) {
                    position = 0;
                }
                if (position == minScrollExtent) {
                    return;
                }
                minScrollExtent = position;
                // While repainting is disabled, the new position is stored, but the scroll range
                // update and the repaint are both skipped.
                if (RepaintDisable != 0) {
                    return;
                }
                UpdateScrollRange(Ambient.ScaleInfo);
                Repaint(RepaintFlags.Scale | RepaintFlags.Layout);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int ScrollSize {
            get {
                // Every read refreshes the scale information before returning scrollExtent, so
                // reading this property has that cost.
                Ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
                return scrollExtent;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Horizontal {
            get {
                // Without an Ambient, orientation falls back to whether this is an X axis rather
                // than a Y axis.
                if (Ambient == null) {
                    return !isYAxis;
                }
                return IsHorizontal(Ambient.ScaleInfo);
            }
        }
    }
}
