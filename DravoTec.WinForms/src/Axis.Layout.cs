/*
 * Handles the layout half of an axis: sizing its labels (including rotation), building the
 * per-paint AxisPaintInfo, setting the data range, working out scroll extents and hit-testing its
 * sections. Label sizing runs MeasureLabels or MeasureValueText, then RotateSize, and the result
 * feeds BuildPaintInfo and ComputeLabelSize. Range handling shares the fields dataMin/dataMax,
 * scaledMin/scaledMax and minScrollExtent/scrollExtent. ApplyAutoScale sets the data range, and
 * Recalculate then runs UpdateScale, which fills the extents, before UpdateScrollRange, which
 * turns them back into scaledMin/scaledMax. HitTest and FindSectionAt map a detection point to an
 * axis value and then to the section that holds it.
 */
using System;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
    abstract public partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack, Internal.Highlight.IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable
    {
        #region internal int Index
        /// <summary>
        /// Position of this axis in its collection; IsFirstAxis and IsPrimaryXAxis treat index 0 as
        /// the first axis.
        /// </summary>
        internal int Index
        {
            get { return axisIndex; }
        }
        #endregion internal int Index

        #region private ILabelCollection CreateLabels( ScaleInfoBase si, IGraphicsEx g, bool minmax, out Size szLabel )

        /// <summary>
        /// Measures the labels with the out-size overload of MeasureLabels, then, only for a
        /// non-zero labelAngle, replaces szLabel with the rotated bounding size for this axis's
        /// orientation.
        /// </summary>
        private ILabelCollection CreateLabels( ScaleInfoBase si, IGraphicsEx g, bool minmax, out Size szLabel )
        {
            ILabelCollection label = MeasureLabels( g, minmax, out szLabel );
            if ( labelAngle != 0 )
            {
                bool bAxisHorz = IsHorizontal( si );
                RotateSize( bAxisHorz, ref szLabel, labelAngle );
            }
            return label;
        }
        #endregion private ILabelCollection CreateLabels( ScaleInfoBase si, IGraphicsEx g, bool minmax, out Size szLabel )

        #region private static void RotateSize( bool bHorz, ref Size szLabel, int angle )
        /// <summary>
        /// Turns a label size into the space a label takes when turned by angle, using the absolute
        /// sin and cos. On a horizontal axis with a 40x10 label, sin 0.5 and cos 0.866: width =
        /// (int)(34.64+5) = 39, capped at 10/0.5 = 20; height = (int)(20 + 4.33) = 24, giving
        /// 20x24. On a vertical axis with the same input: height = 28, capped at (int)(10/0.866) =
        /// 11; width = 39, giving 39x11.
        /// </summary>
        private static void RotateSize( bool bHorz, ref Size szLabel, int angle )
        {
            if ( angle == 0 )
            {
                return;
            }
            double radians = GeometryUtils.ToRadians( angle );
            double sin = Math.Abs( Math.Sin( radians ) );
            double cos = Math.Abs( Math.Cos( radians ) );
            if ( bHorz )
            {
                int width = (int)( szLabel.Width * cos + szLabel.Height * sin );
                // The cap divides by sin, so it is skipped when sin is practically zero to avoid
                // an enormous or infinite quotient.
                if ( sin > 1e-13 )
                {
                    int maxWidth = (int)( szLabel.Height / sin );
                    if ( maxWidth < width )
                    {
                        width = maxWidth;
                    }
                }
                // Only half of the Height*cos term is added here; the vertical branch adds the
                // full term to its width.
                szLabel.Height = (int)( szLabel.Width * sin + szLabel.Height * cos / 2 );
                szLabel.Width = width;
            }
            else
            {
                int height = (int)( szLabel.Width * sin + szLabel.Height * cos );
                // Same guard as above, this time for the division by cos.
                if ( cos > 1e-13 )
                {
                    int maxHeight = (int)( szLabel.Height / cos );
                    if ( maxHeight < height )
                    {
                        height = maxHeight;
                    }
                }
                szLabel.Width = (int)( szLabel.Width * cos + szLabel.Height * sin );
                szLabel.Height = height;
            }
        }
        #endregion private static void RotateSize( bool bHorz, ref Size szLabel, int angle )

        #region private Size MeasureValueText( IGraphicsEx gr, Font font, double value, double fallBackValue, ValueFormat format )
        /// <summary>
        /// Gives the pixel size of one formatted value, or 0x0 when neither value nor fallBackValue
        /// passes IsValidScaleValue.
        /// </summary>
        private Size MeasureValueText( IGraphicsEx gr, Font font, double value, double fallBackValue, ValueFormat format )
        {
            if ( IsValidScaleValue( value ) )
            {
                // The value is scaled by labelValueStep / minorUnit before formatting, so the measured
                // text matches the displayed label rather than the raw value.
                String valueText = format.FormatNumber( value * labelValueStep / minorUnit );
                return gr.MeasureString( valueText, font ).ToSize();
            }
            else
            {
                if ( IsValidScaleValue( fallBackValue ) )
                {
                    value = fallBackValue;
                    // The recursion goes one level at most: fallBackValue has just passed
                    // IsValidScaleValue, so the inner call takes the first branch.
                    return MeasureValueText( gr, font, value, double.NaN, format );
                }
            }
            return new Size( 0, 0 );
        }

        #endregion private Size MeasureValueText( IGraphicsEx gr, Font font, double value, double fallBackValue, ValueFormat format )

        #region internal Size MeasureLabels( IGraphicsEx g, Font font, bool minmax )
        /// <summary>
        /// Returns a size large enough for both ends of the range, since either end's text may be
        /// the wider or taller one. For example, a max text of 30x12 and a min text of 42x12 give
        /// 42x12.
        /// </summary>
        internal Size MeasureLabels( IGraphicsEx g, Font font, bool minmax )
        {
            // With minmax set the active format is used; otherwise the axis's own valueFormat is
            // used.
            ValueFormat format = minmax ? GetActiveFormat() : valueFormat;
            if ( format.IsDateTime )
            {
                // Date-time formats go to the overload that takes a ValueFormat.
                return MeasureLabels( g, font, format );
            }
            else
            {
                double rawMax = defaultMax;
                double rawMin = baseValue;
                // An invalid dataMax falls back to defaultMax, and an invalid dataMin falls back
                // to baseValue, so an unset range still measures the default labels.
                Size szMax = MeasureValueText( g, font, dataMax, rawMax, format );
                Size szMin = MeasureValueText( g, font, dataMin, rawMin, format );
                return new Size( Math.Max( szMax.Width, szMin.Width ), Math.Max( szMax.Height, szMin.Height ) );
            }
        }
        #endregion internal Size MeasureLabels( IGraphicsEx g, Font font, bool minmax )

        #region private static Rectangle GetTextBounds( StringAlignment newYAlign, StringAlignment newXAlign, Size szLabel )
        /// <summary>
        /// Places a label rectangle relative to its anchor point at (0,0). newYAlign moves it
        /// horizontally and newXAlign moves it vertically. Near leaves the anchor at the top-left
        /// corner, and Far puts it at the right or bottom edge.
        /// </summary>
        private static Rectangle GetTextBounds( StringAlignment newYAlign, StringAlignment newXAlign, Size szLabel )
        {
            Rectangle rect = new Rectangle( 0, 0, szLabel.Width, szLabel.Height );
            if ( newYAlign == StringAlignment.Far )
            {
                rect.X = -szLabel.Width;
            }
            else if ( newYAlign == StringAlignment.Center )
            {
                rect.X = -szLabel.Width / 2;
            }

            if ( newXAlign == StringAlignment.Far )
            {
                rect.Y = -szLabel.Height;
            }
            else if ( newXAlign == StringAlignment.Center )
            {
                // Vertical centering is shifted down by one pixel. A height of 13 gives -13/2 + 1
                // = -6 + 1 = -5.
                rect.Y = -szLabel.Height / 2 + 1;
            }


            return rect;
        }
        #endregion private static Rectangle GetTextBounds( StringAlignment newYAlign, StringAlignment newXAlign, Size szLabel )

        #region private Size ComputeLabelSize( double step, bool useStep, bool bHorz, bool doubled, Size szLabel )
        /// <summary>
        /// With useStep, the size along the axis becomes the pixel length of one step instead of
        /// the measured label, doubled when asked. For example, a step of 25 pixels becomes 50,
        /// giving 50 x szLabel.Height on a horizontal axis. The size across the axis stays the
        /// measured one, and the result is then rotated by labelAngle like any label.
        /// </summary>
        private Size ComputeLabelSize( double step, bool useStep, bool bHorz, bool doubled, Size szLabel )
        {
            if ( !useStep )
            {
                return szLabel;
            }
            // Both the step and the pixel distance are made positive, so inverted or negative
            // steps still give a non-negative length.
            int pixels = Math.Abs( DistanceToPixel( Math.Abs( step ) ) );
            if ( doubled )
            {
                pixels *= 2;
            }
            Size size = default( Size );
            if ( bHorz )
            {
                size.Width = pixels;
                size.Height = szLabel.Height;
            }
            else
            {
                size.Height = pixels;
                size.Width = szLabel.Width;
            }
            RotateSize( bHorz, ref size, labelAngle );
            return size;
        }
        #endregion private Size ComputeLabelSize( double step, bool useStep, bool bHorz, bool doubled, Size szLabel )

        #region private AxisPaintInfo BuildPaintInfo( ScaleInfoBase scaleInfo, IGraphicsEx gx, bool bIs3D, Rectangle[] rectSurrounding )
        /// <summary>
        /// Gathers everything one paint pass needs: orientation, which side the axis sits on, tick
        /// and wall depths, scroll-bar room, title size and measured labels. rectSurrounding must
        /// have at least four entries, because indices 0 to 3 are read. The bottom of entry 1 is
        /// used for far horizontal axes, the top of entry 3 for near ones, the left of entry 2 for
        /// far vertical axes and the right of entry 0 for near ones.
        /// </summary>
        private AxisPaintInfo BuildPaintInfo( ScaleInfoBase scaleInfo, IGraphicsEx gx, bool bIs3D, Rectangle[] rectSurrounding )
        {
            AxisPaintInfo info = default( AxisPaintInfo );

            info.gx = gx;
            info.is3D = bIs3D;
            info.axisPaintRet = AxisPaint.None;
            info.bAxis2 = position == AxisPosition.Far;
            info.bHorz = IsHorizontal( scaleInfo );
            info.scrollBarVisible = ShouldShowScrollBar( scaleInfo );
            // The scroll bar is embedded only on a 3D chart with the ScrollBars style, for the
            // first axis on the near side.
            info.bEmbeddedScroll = info.scrollBarVisible && bIs3D && scaleInfo.IsStyle( ChartStyles.ScrollBars ) && !info.bAxis2 && IsFirstAxis();
            info.nGap = scaleInfo.LogicalToPhysical( 1 );
            info.nSeparation = scaleInfo.LogicalToPhysical( labelGap );

            // A visible scroll bar needs 8 pixels beside the axis, unless it is embedded in the 3D
            // wall, in which case zeroDegWall stays 0.
            int scrollSpace = info.scrollBarVisible ? 8 : 0;
            int zeroDegWall = info.bEmbeddedScroll ? 0 : scrollSpace;
            int wallWidth = scaleInfo.LogicalToPhysical( scaleInfo.m_wallWidth );

            // An embedded scroll bar has no ticks and needs a wall at least 8 logical units deep
            // to hold it. A 3D chart with no wall gets 6-unit ticks, and 2D charts always get
            // 6-unit ticks.
            if ( bIs3D && info.bEmbeddedScroll )
            {
                info.nTick = 0;
                info.nWall = scaleInfo.LogicalToPhysical( Math.Max( scaleInfo.m_wallWidth, 8 ) );
            }
            else if ( bIs3D )
            {
                info.nWall = wallWidth;
                info.nTick = ( info.nWall == 0 ) ? scaleInfo.LogicalToPhysical( 6 ) : 0;
            }
            else
            {
                info.nWall = 0;
                info.nTick = scaleInfo.LogicalToPhysical( 6 );
            }
            info.rightAligned = false;

            if ( info.bHorz )
            {
                if ( info.bAxis2 )
                {   // push to back
                    info.zAxis = scaleInfo.m_zWall;
                    // Far axes negate the tick so that ticks point away from the plot on the
                    // opposite side.
                    info.nTick = -info.nTick;
                    info.nRectangleIndex = 1;
                    info.xyAxis = rectSurrounding[info.nRectangleIndex].Bottom - zeroDegWall;
                }
                else
                {   // push to front
                    // A near horizontal axis with a floor sits at z 0 when m_zSig is positive,
                    // otherwise at m_zMax; without a floor it sits on the wall depth.
                    info.zAxis = scaleInfo.HasFloor ? ( scaleInfo.m_zSig > 0 ? 0 : scaleInfo.m_zMax ) : scaleInfo.m_zWall;
                    info.nRectangleIndex = 3;
                    info.xyAxis = rectSurrounding[info.nRectangleIndex].Top + zeroDegWall;
                }
            }
            else
            {
                if ( info.bAxis2 )
                {   // push to back
                    info.xyAxis = rectSurrounding[2].Left + zeroDegWall;
                    info.nTick = -info.nTick;
                    info.nRectangleIndex = 2;
                }
                else
                {   // push to front
                    info.xyAxis = rectSurrounding[0].Right - zeroDegWall;
                    info.nRectangleIndex = 0;
                }
                // rightAligned is taken from the position-based bAxis2 before the next line
                // overwrites it. For vertical axes, IsOnFarSide works out the same expression, so
                // the two fields end up equal here.
                info.rightAligned = info.bAxis2 != ( scaleInfo.m_zSig < 0 );
                info.bAxis2 = IsOnFarSide( scaleInfo );
                // `>` binds tighter than `!=`, so this compares bAxis2 with (m_x3DSig > 0). When
                // they differ, the axis goes to m_zMax; otherwise it goes to 0.
                info.zAxis = ( info.bAxis2 != scaleInfo.m_x3DSig > 0 )
                    ? scaleInfo.m_zMax : 0;
            }
            // The gap takes the same sign as the tick, so label spacing runs in the same direction
            // as the ticks.
            info.nGap = ( info.nTick < 0 ) ? -info.nGap : info.nGap;

            if ( title != null )
            {
                info.sizeTitle = title.GetHeight( gx );
            }
            else
            {
                info.sizeTitle = 0;
            }
            info.useTwoLevels = ( ( axisStyles & AxisStyles.Show2Levels ) != 0 );
            // Labels are clipped unless NotClipped is set, and only when the step is manual or
            // custom steps exist.
            info.clipped = ( ( axisStyles & AxisStyles.NotClipped ) == 0 ) && ( !IsAutoStep || customSteps != null );
            info.iDir = ( info.bAxis2 ) ? -1 : 1;

            // minmax is false, so the labels are measured with valueFormat rather than the active
            // format.
            info.pLabel = CreateLabels( scaleInfo, gx, false, out info.szLabel );

            bool isEmpty = info.pLabel.IsEmpty;

            info.hasLabels = !isEmpty;
            // labelPixels is the label thickness across the axis: its height on a horizontal axis
            // and its width on a vertical one.
            info.labelPixels = info.bHorz ? info.szLabel.Height : info.szLabel.Width;
            info.lastLabelIndex = -1;
            info.labelOffset = 0;
            {
                // paintMin is the smaller end of the range, which works for both normal and
                // inverted axes.
                info.paintMin = ( dataMin < dataMax ) ? dataMin : dataMax;
            }
            info.yGap = info.xGap = 0;
            info.gridOffset = 0;
            info.dataOffset = 0;

            return info;
        }
        #endregion private AxisPaintInfo BuildPaintInfo( ScaleInfoBase scaleInfo, IGraphicsEx gx, bool bIs3D, Rectangle[] rectSurrounding )

        #region internal void ApplyAutoScale( ScaleInfoBase si )
        /// <summary>
        /// Sets dataMin/dataMax before scaling. Every axis except the primary X axis, and a primary
        /// X axis that plots X data, gets baseValue to defaultMax. The primary X axis in category
        /// mode gets one unit per point, centred on the point indices. With AutoScale and 10
        /// points, dataMin = 1 - 0.5 = 0.5 and dataMax = 10.5.
        /// </summary>
        internal void ApplyAutoScale( ScaleInfoBase si )
        {
            if ( !IsPrimaryXAxis() || si.m_bUseXData )
            {
                dataMin = baseValue;
                dataMax = defaultMax;
                return;
            }

            if ( AutoScale )
            {
                dataMin = 1;
            }
            else
            {
                dataMin = baseValue;
            }
            dataMin -= .5;
            dataMax = dataMin + si.m_pointCount;
            // The Inverted style swaps the ends, so dataMin ends up greater than dataMax.
            if ( ( axisStyles & AxisStyles.Inverted ) != 0 )
            {
                DrawingHelpers.SwapDoubles( ref dataMin, ref dataMax );
            }
        }
        #endregion internal void ApplyAutoScale( ScaleInfoBase si )

        #region bool HasValidMax()

        /// <summary>
        /// False when all Hide bits are set, or when dataMin is still double.MaxValue or dataMax is
        /// still double.MinValue.
        /// </summary>
        private bool HasValidMax()
        {
            bool notHide = ( axisStyles & AxisStyles.Hide ) != AxisStyles.Hide;
            return notHide && ( dataMin != double.MaxValue ) && ( dataMax != double.MinValue );
        }
        #endregion bool HasValidMax()

        #region private bool IsRangeUnset()

        /// <summary>
        /// True when dataMin holds either extreme double value, and also whenever dataMin is
        /// greater than dataMax.
        /// </summary>
        private bool IsRangeUnset()
        {
            if ( dataMin == double.MaxValue )
            {
                return true;
            }
            if ( dataMin == double.MinValue )
            {
                return true;
            }
            return dataMin > dataMax;
        }
        #endregion private bool IsRangeUnset()

        #region protected bool IsHorizontal(ScaleInfoBase scaleInfo)

        /// <summary>
        /// Returns true if the axis is horizontal.
        /// </summary>
        /// <param name="scaleInfo">The scale information used to determine if the axis is horizontal.</param>
        /// <returns>True if the axis is horizontal.</returns>
        protected internal bool IsHorizontal(ScaleInfoBase scaleInfo)
        {
            // In effect this returns m_bHorizontal ? isYAxis : !isYAxis. m_bHorizontal swaps the
            // roles, making Y axes horizontal and X axes vertical.
            if (scaleInfo.m_bHorizontal && !isYAxis)
            {
                return false;
            }

            if (scaleInfo.m_bHorizontal && isYAxis)
            {
                return true;
            }

            return !isYAxis;
        }
        #endregion protected bool IsHorizontal(ScaleInfoBase scaleInfo)

        #region private bool ShouldMeasureRange( bool useXData )
        /// <summary>
        /// The same condition ApplyAutoScale uses for category mode. UpdateScrollRange uses it to
        /// decide whether to scroll the data itself.
        /// </summary>
        private bool ShouldMeasureRange( bool useXData )
        {
            return !useXData && IsPrimaryXAxis();
        }
        #endregion private bool ShouldMeasureRange( bool useXData )

        #region private bool IsPrimaryXAxis()
        private bool IsPrimaryXAxis()
        {
            return !isYAxis && IsFirstAxis();
        }
        #endregion private bool IsPrimaryXAxis()

        #region private bool IsOnFarSide(ScaleInfoBase scaleInfo)
        /// <summary>
        /// Position Far puts the axis on the far side. For vertical axes, a negative m_zSig
        /// reverses that.
        /// </summary>
        private bool IsOnFarSide(ScaleInfoBase scaleInfo)
        {
            bool beginsAtStart = ( position == AxisPosition.Far );

            if ( !IsHorizontal( scaleInfo ) )
            {
                if ( scaleInfo.m_zSig < 0 )
                   beginsAtStart = !beginsAtStart;
            }

            return beginsAtStart;
        }
        #endregion private bool IsOnFarSide(ScaleInfoBase scaleInfo)

        #region protected internal bool IsY()
        /// <summary>
        /// Represents if axis is an y axis or not.
        /// </summary>
        /// <returns></returns>
        protected internal bool IsY()
        {
            return isYAxis;
        }
        #endregion protected internal bool IsY()

        #region private bool IsFirstAxis()
        private bool IsFirstAxis()
        {
            return axisIndex == 0;
        }

        /// <summary>
        /// Returns null here; the method is virtual so that subclasses can supply a pane.
        /// </summary>
        internal virtual Pane GetPane()
        {
            return null;
        }
        #endregion private bool IsFirstAxis()

        #region internal bool HasZeroBreak()

        /// <summary>
        /// True only with the BreakZero style and a scaled range that crosses zero strictly. For
        /// example, -5..20 gives true, while 0..20 or -5..0 gives false.
        /// </summary>
        internal bool HasZeroBreak()
        {
            if ( ( axisStyles & AxisStyles.BreakZero ) == 0 )
                return false;
            double cntMin, cntMax; GetScaledRange( out cntMin, out cntMax, true );
            if ( cntMin < 0.0 )
                return cntMax > 0.0;
            return false;
        }
        #endregion internal bool HasZeroBreak()
        #region internal bool IsAutoStep
        /// <summary>
        /// innerSpacing carries the manual step: a positive value is a fixed step, and zero or
        /// negative counts as automatic. CurrentStep below returns its magnitude either way.
        /// </summary>
        internal bool IsAutoStep
        {
            get
            {
                return innerSpacing <= 0.0;
            }
        }
        #endregion

        #region internal double CurrentStep
        internal double CurrentStep
        {
            get
            {
                return Math.Abs(innerSpacing);
            }
        }
        #endregion internal double CurrentStep

        #region private bool HasScrollableRange(ScaleInfoBase scaleInfo)
        /// <summary>
        /// Scrolling needs all three of these: the Axis gallery property, scrolling allowed by
        /// chart style or isScrollEnabled, and a non-zero autoScrollExtent. Only the labels-on-top
        /// branch of UpdateScale sets that extent.
        /// </summary>
        private bool HasScrollableRange( ScaleInfoBase scaleInfo )
        {
            if ( ( scaleInfo.m_dwTypeProp & GalleryProp.Axis ) == 0 )
            {
                return false;
            }
            if ( !scaleInfo.IsStyle( ChartStyles.AllowScroll ) && !isScrollEnabled )
            {
                return false;
            }
            return ( autoScrollExtent != 0.0 );
        }
        #endregion private bool HasScrollableRange(ScaleInfoBase scaleInfo)

        #region public bool Zoomed
        /// <summary>
        /// Mirrors isScrollEnabled.
        /// </summary>
        internal bool Zoomed
        {
            get
            {
                return isScrollEnabled;
            }
        }
        #endregion

        #region public bool CalculateScrollFromMinMax

        /// <summary>
        /// Mirrors IsLabelsOnTop, the same flag that makes UpdateScale work out extents from the
        /// current scaledMin/scaledMax.
        /// </summary>
        internal bool CalculateScrollFromMinMax
        {
            get
            {
                return IsLabelsOnTop;
            }
        }
        #endregion
        #region internal void RoundStep()
        /// <summary>
        /// Positive pixelsPerUnit goes through RoundDownWithTolerance, and zero or negative values
        /// go through RoundUpWithTolerance.
        /// </summary>
        internal void RoundStep()
        {
            if (pixelsPerUnit > 0)
            {
                pixelsPerUnit = GeometryUtils.RoundDownWithTolerance(pixelsPerUnit);
            }
            else
            {
                pixelsPerUnit = GeometryUtils.RoundUpWithTolerance(pixelsPerUnit);
            }
        }
        #endregion internal void RoundStep()

        #region private void UpdateScale( ScaleInfoBase scaleInfo, int size, bool applyMargins )
        /// <summary>
        /// Works out, in whole steps, how far the visible range is scrolled in from each end.
        /// minScrollExtent counts the steps before the view, and scrollExtent counts all steps
        /// outside it.
        /// </summary>
        private void UpdateScale( ScaleInfoBase scaleInfo, int size, bool applyMargins )
        {
            if ( applyMargins )
            {
                size -= bottomMargin + endOffset;
            }

            // With no usable pixels, the extents are cleared and the view covers the whole range.
            if ( size <= 0 )
            {
                minScrollExtent = scrollExtent = 0;
                return;
            }

            double step = GetAbsoluteStep();
            // With no step, nothing can be counted in steps, so the previous extents are kept.
            if ( step == 0 )
            {
                return;
            }

            int oldScrollExtent = scrollExtent;
            if ( IsLabelsOnTop )
            {
                // Example, with ToLogValue returning its input: dataMin 0, dataMax 100, scaledMin
                // 20, scaledMax 70 and step 10 give minScrollExtent = 2 and scrollExtent = 2 + 3 =
                // 5. With size 408, autoScrollExtent = 400/50 = 8 pixels per unit, after reserving
                // the same 8 pixels BuildPaintInfo keeps for the scroll bar.
                minScrollExtent = (int)GeometryUtils.RoundDownWithTolerance( Math.Abs( ( scaledMin - ToLogValue( dataMin ) ) / ToLogValue( step ) ) );
                scrollExtent = minScrollExtent + (int)GeometryUtils.RoundUpWithTolerance( Math.Abs( ToLogValue( dataMax ) - scaledMax ) / ToLogValue( step ) );
                autoScrollExtent = ( size - 8 ) / Math.Abs( scaledMax - scaledMin );
            }
            else
            {
                scrollExtent = ComputeScaledCount( scaleInfo, size, step );
                // Keeps minScrollExtent no greater than scrollExtent, so the count after the view
                // (their difference) cannot go negative.
                minScrollExtent = System.Math.Min( minScrollExtent, scrollExtent );
            }

            // A repaint is requested only when scrolling switches on or off, not on every change
            // of extent.
            if ( ( scrollExtent == 0 ) != ( oldScrollExtent == 0 ) )
            {
                Repaint( repaintFlags );
            }
        }
        #endregion private void UpdateScale( ScaleInfoBase scaleInfo, int size, bool applyMargins )

        #region private void UpdateScrollRange( ScaleInfoBase scaleInfo )
        /// <summary>
        /// The reverse of UpdateScale: rebuilds scaledMin/scaledMax from the step extents.
        /// </summary>
        private void UpdateScrollRange( ScaleInfoBase scaleInfo )
        {
            double incr = GetAbsoluteStep();
            if ( dataMin > dataMax )
            {
                // The step takes the sign of the range direction, so an inverted axis scrolls
                // inward from both ends too.
                incr = -incr;
            }

            if ( incr == 0 )
            {
                scaledMin = ToLogValue( dataMin );
                scaledMax = ToLogValue( dataMax );
                return;
            }

            // With the numbers above: scaledMin = 0 + 2*10 = 20 and scaledMax = 100 - (5-2)*10 =
            // 70, which are the values UpdateScale started from.
            scaledMin = ToLogValue( dataMin ) + minScrollExtent * ToLogValue( incr );
            scaledMax = ToLogValue( dataMax ) - ( scrollExtent - minScrollExtent ) * ToLogValue( incr );

            if ( ShouldMeasureRange( scaleInfo.m_bUseXData ) )
            {
                // The category axis passes the whole-unit scroll offset on to the data. Here 20 -
                // 0 = 20, and any fraction is truncated by the cast.
                scaleInfo.ScrollDataTo( (int)( scaledMin - dataMin ) );
            }
        }

        /// <summary>
        /// Prefers the automatic step and falls back to the manual innerSpacing. The result is 0
        /// only when both are zero.
        /// </summary>
        private double GetAbsoluteStep()
        {
            double incr = Math.Abs(autoStep);
            if (incr == 0)
            {
                incr = Math.Abs(innerSpacing);
            }
            return incr;
        }
        #endregion private void UpdateScrollRange( ScaleInfoBase scaleInfo )

        #region internal void Recalculate( ScaleInfoBase si, int size, bool applyMargins )
        /// <summary>
        /// The order matters: UpdateScrollRange reads the extents that UpdateScale has just
        /// written.
        /// </summary>
        internal void Recalculate( ScaleInfoBase si, int size, bool applyMargins )
        {
            UpdateScale( si, size, applyMargins );
            UpdateScrollRange( si );
        }
        #endregion internal void Recalculate( ScaleInfoBase si, int size, bool applyMargins )

        /// <summary>
        /// Shows the full data range again, copying the values without the ToLogValue conversion
        /// used in UpdateScrollRange.
        /// </summary>
        private void ResetScrollRange()
        {
            scaledMax = dataMax;
            scaledMin = dataMin;
        }

        #region private AxisPaint HitTest( SeriesMarkPainter painter, ref AxisSection hitSection )
        /// <summary>
        /// When the detection point is inside bounds, it reports Detected even if no section is
        /// hit. A hit section is marked so it is not highlighted as well. Outside bounds,
        /// hitSection is left as passed in.
        /// </summary>
        private AxisPaint HitTest( SeriesMarkPainter painter, ref AxisSection hitSection )
        {
            if ( bounds.Contains( painter.m_xDetect, painter.m_yDetect ) )
            {
                hitSection = FindSectionAt( painter.m_xDetect, painter.m_yDetect );
                if ( hitSection != null )
                {
                    hitSection.skipHighlight = true;
                }
                return AxisPaint.Detected;
            }
            return AxisPaint.None;
        }


        #endregion private AxisPaint HitTest( SeriesMarkPainter painter, ref AxisSection hitSection )

        #region private AxisSection FindSectionAt( int x, int y )
        /// <summary>
        /// Converts the pixel along the axis (x for horizontal, y for vertical) into an axis value
        /// and returns the section holding it, with both ends inclusive. The search runs from last
        /// to first, so where sections overlap the later one wins. A section whose From is above
        /// its To never matches.
        /// </summary>
        private AxisSection FindSectionAt( int x, int y )
        {
            if ( sections == null )
                return null;
            int value = IsHorizontal( Ambient.ScaleInfo ) ? x : y;
            double axisValue = PixelToValue( value );
            int index = sections.Count - 1;
            while ( index >= 0 )
            {
                AxisSection section = sections[ index ];
                if ( ( axisValue >= section.From ) && ( axisValue <= section.To ) )
                    return section;
                --index;
            }
            return null;
        }
        #endregion private AxisSection FindSectionAt( int x, int y )
    }
}
