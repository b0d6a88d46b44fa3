/*
 * Represents one series/point pair of a chart as an interactive object: it resolves that point's
 * attributes, serves its context-menu commands, lets the user drag its data value with the mouse,
 * and picks how a hover highlight spreads. Attribute reads walk a small priority chain built in
 * the constructor and fall back to the chart-wide inherited value; writes go to whichever chain
 * entry already holds a value, else to the series or the point. A drag runs SetTrackState, then
 * MouseTrack as a gate, then BeginMouseTrack, repeated MouseTracking and EndMouseTrack, all
 * sharing the hit rectangle, gallery flags and the value offsets stored between calls.
 */
using System;
using System.Globalization;
using System.Drawing;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Gives a single data point to the chart's UI for tracking and highlighting; it holds indexes
	/// and attribute references only, and every data read or write goes through the chart's scale
	/// info.
	/// </summary>
	internal sealed class PointTrackObject : IUIObjectTrack, IHighlightObject
	{
        #region Attributes

        private Chart chart;
        private IAmbient ambient;

        /// <summary>
        /// Lookup chain in priority order: this series' own entry for the point, the point's entry
        /// for all series (series -1), then the series' attributes; unfilled slots stay null and
        /// are skipped.
        /// </summary>
        private PointAttributes[] pointAttributes;

        // properties
        private int nSeriesNum;
        private int nPointNum;
        private HitType hitType;

        // mouse track properties
        private GalleryProp galleryProp;
        private Rectangle rectHit;
        private int nSymSize;
        private bool bnLineConnected;
        /// <summary>
        /// Gap in axis units between the cursor and the point's value when the drag began,
        /// subtracted on every move so the point does not jump to the cursor; zero on logarithmic
        /// axes.
        /// </summary>
        private double valueOffsetY;
        private double valueOffsetX;
        #endregion


        #region Public Interface

        /// <summary>
        /// For series 2, point 5 with both collections present the chain is [Find(2,5), Find(-1,5),
        /// series 2]; with point -1 only the series slot is filled, and with series -1 only
        /// Find(-1,point) is.
        /// </summary>
        public PointTrackObject(Chart parent, int nSeriesNum, int nPointNum, bool bLabel, bool bDarken)
        {
            ambient = parent;
            chart = parent;
            SeriesAttributesCollection seriesAttrs = parent.Series;
            PointAttributesCollection pointAttrs = parent.Points;
            this.nSeriesNum = nSeriesNum;
            this.nPointNum = nPointNum;
            hitType = bLabel ? HitType.PointLabel : HitType.Point;
            this.bnLineConnected = bDarken;
            if ((pointAttrs != null) || (seriesAttrs != null))
            {
                int index = 0;
                pointAttributes = new PointAttributes[3];
                if ((pointAttrs != null) && (nPointNum != -1))
                {
                    if (nSeriesNum != -1)
                        pointAttributes[index++] = pointAttrs.Find(nSeriesNum, nPointNum);
                    pointAttributes[index++] = pointAttrs.Find(-1, nPointNum);
                }
                if ((seriesAttrs != null) && (nSeriesNum != -1))
                    pointAttributes[index++] = seriesAttrs.GetAttributesAt(nSeriesNum);
            }
        }

        private void Repaint(RepaintFlags internalFlags)
        {
            if (chart != null)
                chart.Repaint(internalFlags);
        }

        /// <summary>
        /// Must be called before MouseTrack and tracking, which read the hit rectangle, gallery
        /// flags and marker size kept here.
        /// </summary>
        public void SetTrackState(Rectangle rectHit, GalleryProp galleryProp, int markerSize)
        {
            this.rectHit = rectHit;
            this.galleryProp = galleryProp;
            this.nSymSize = markerSize;
        }

        /// <summary>
        /// Returns the first non-null value found along the chain; if no entry sets the attribute,
        /// the inherited value is asked of AllSeries for this series and point, with this object
        /// passed along.
        /// </summary>
        public object GetAttribute(AttributeCode attribute)
        {
            if (pointAttributes != null)
            {
                for (int i = 0; i < pointAttributes.Length; i++)
                {
                    PointAttributes attributes = pointAttributes[i];
                    if (attributes == null)
                        continue;
                    object attributeValue = attributes.GetAttribute(attribute, false);
                    if (attributeValue != null)
                        return attributeValue;
                }
            }

            return chart.AllSeries.GetInheritedAttribute(attribute, this.nSeriesNum, this.nPointNum, this);
        }

        /// <summary>
        /// Changes the entry that already supplies the value, so the override currently in effect
        /// is the one edited rather than hidden behind a new one.
        /// </summary>
        private void SetAttribute(AttributeCode attribute, object newValue)
        {
            if (pointAttributes != null)
            {
                for (int i = 0; i < pointAttributes.Length; i++)
                {
                    PointAttributes attributes = pointAttributes[i];
                    if (attributes == null)
                        continue;
                    if (attributes.GetAttribute(attribute, false) != null)
                    {
                        attributes.SetAttribute(attribute, newValue);
                        this.Repaint(RepaintFlags.Attributes | RepaintFlags.Invalidate);
                        return;
                    }
                }
            }

            // With no explicit entry, colour follows the rule below and every other attribute is
            // set on the series.
            if (attribute == AttributeCode.Color)
            {
                // Colour goes per point for multiple colors or a one-series gallery. Otherwise it goes per series, as
                // do all other attributes.
                if (chart.AllSeries.MultipleColors || (chart.AllSeries.TypeProp & GalleryProp.OneSeries) != 0)
                    chart.Points[this.nPointNum].Color = (Color)newValue;
                else
                    chart.Series[this.nSeriesNum].Color = (Color)newValue;
            }
            else
            {
                chart.Series[this.nSeriesNum].SetAttribute(attribute, newValue);
                this.Repaint(RepaintFlags.Attributes | RepaintFlags.Invalidate);
            }
        }

        #endregion

        #region Implementation Of IHitTestElement
        HitType IHitTestElement.HitType
        {
            get { return this.hitType; }
        }

        Object IHitTestElement.ContextData
        {
            get { return new SeriesPointIndex(nSeriesNum, nPointNum); }
        }
        #endregion

        #region Implementation Of IUIObject For Command 
        /// <summary>
        /// Enables the Gallery command only when scale info allows series gallery changes, and
        /// ticks PointLabels to match the labels' current visibility.
        /// </summary>
        int IUIObject.GetCommandMenu()
        {
            // Settings
            ambient.GetCommand(CommandId.Gallery).Enabled = ambient.ScaleInfo.IsChangeAllowed(AllowChanges.SeriesGallery);
            ambient.GetCommand(CommandId.PointLabels).Checked = (bool)this.GetAttribute(AttributeCode.PointLabels_Visible);
            return 33;
        }

        /// <summary>
        /// Commands not listed here set bContinue so that other handling can take them.
        /// </summary>
        void IUIObject.OnCommandEvent(Object sender, CommandsEventArgs e, ref bool bCallPropertiesDialog)
        {
            switch ((CommandId)e.nID)
            {
                case CommandId.BringSeriesToFront:
                    chart.Series[this.nSeriesNum].BringToFront();
                    break;
                case CommandId.Line:
                    // The gallery id is offset from the Line command id by the sub-id carried in
                    // nID2.
                    chart.ChangeGallery(this.nSeriesNum, (int)CommandId.Line + e.nID2);
                    break;
                case CommandId.Color:
                    // The palette entry picked by nID2 takes the alpha of the current colour, so
                    // an alpha of 128 stays 128 after a palette pick.
                    Color rawColor = (Color)this.GetAttribute(AttributeCode.Color);
                    Color newColor = ambient.GetPaletteColor(e.nID2);
                    newColor = Color.FromArgb(rawColor.A, newColor);
                    this.SetAttribute(AttributeCode.Color, newColor);
                    break;
                case CommandId.PointLabels:
                    this.SetAttribute(AttributeCode.PointLabels_Visible, (!(bool)this.GetAttribute(AttributeCode.PointLabels_Visible)));
                    break;
                case CommandId.Options:
                    // Opens the properties dialog for this object directly and clears the flag so
                    // the caller does not open it again.
                    bCallPropertiesDialog = false;
                    ambient.ShowPropertiesDialog(this, 1);
                    break;
                case CommandId.Gallery:
                    // Gallery notifications other than a click are ignored.
                    if (e.nNotify == CommandEventNotify.Click)
                        chart.ChangeGallery(this.nSeriesNum, e.nID2);
                    break;
                case CommandId.Font:
                    Font rawFont = (Font)this.GetAttribute(AttributeCode.PointLabels_Font);
                    // The new font is written only when the dialog returns a different Font
                    // reference from the current one.
                    Font newFont = DrawingHelpers.ShowFontDialog(rawFont, ref bCallPropertiesDialog);
                    if (newFont != rawFont)
                        this.SetAttribute(AttributeCode.PointLabels_Font, newFont);
                    break;
                case CommandId.TextColor:
                    rawColor = (Color)this.GetAttribute(AttributeCode.PointLabels_TextColor);
                    newColor = ambient.GetPaletteColor(e.nID2);
                    newColor = Color.FromArgb(rawColor.A, newColor);
                    this.SetAttribute(AttributeCode.PointLabels_TextColor, newColor);
                    break;
                case CommandId.SendSeriesToBack:
                    chart.Series[this.nSeriesNum].SendToBack();
                    break;
                default:
                    e.bContinue = true;
                    return;
            }
        }
        #endregion

        #region Implementation Of IUIObject
        /// <summary>
        /// Colour and link are read through the same chain as GetAttribute, so they show any point
        /// or series override.
        /// </summary>
        Object IUIObject.GetValue(UIValue valueId)
        {
            switch (valueId)
            {
                case UIValue.SeriesIndex:
                    return nSeriesNum;
                case UIValue.PointIndex:
                    return nPointNum;
                case UIValue.Color:
                    return (Color)GetAttribute(AttributeCode.Color);
                case UIValue.Link:
                    return (Link)GetAttribute(AttributeCode.Link);
                default:
                    return null;
            }
        }

        String IUIObject.GetString(UIString strId)
        {
            switch (strId)
            {
                case UIString.ToolTipText:
                    // Tooltips exist only when both indexes are real, non-negative positions.
                    if ((nSeriesNum >= 0) && (nPointNum >= 0))
                        return chart.GetInfoString(chart.ToolTipFormat, hitType, nSeriesNum, nPointNum, GetInfoStringFlag.Title);
                    else
                        return (null);
                case UIString.ItemName:
                    // Builds an item name from a P prefix and both indexes, e.g. series 2, point 5
                    // gives "P,2,5".
                    return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", 'P', this.nSeriesNum, this.nPointNum);
                default:
                    return (null);
            }
        }

        /// <summary>
        /// Dragging is refused when the raw data and the working data are different objects or drag
        /// changes are not allowed; otherwise it is allowed only for axis galleries and only inside
        /// the rectangle from SetTrackState.
        /// </summary>
        bool IUIObject.MouseTrack(int x, int y)
        {
            ScaleInfoBase sd = this.ambient.ScaleInfo;
            if (!ReferenceEquals(sd.m_dataRaw, sd.m_data)
                || !sd.IsChangeAllowed(AllowChanges.AllowDrag))
            {
                return false;
            }
            if ((this.galleryProp & GalleryProp.Axis) != 0)
                return this.rectHit.Contains(x, y);
            else
                return false;
        }

        UITrackDirection IUIObjectTrack.BeginMouseTrack(int x, int y)
        {
            ScaleInfoBase sd = ambient.ScaleInfo;
            // On horizontal charts the pixel pair is swapped so x is converted by the X axis and y
            // by the Y axis, as in vertical charts.
            if (sd.m_bHorizontal)
                DrawingHelpers.SwapInts(ref x, ref y);

            AxisX axisX;
            AxisY axisY;
            ambient.GetSeriesAxes(nSeriesNum, out axisX, out axisY);
            double valueX = axisX.PixelToValue(sd, x);
            double valueY = axisY.PixelToValue(sd, y);
            // Example: if the cursor maps to 105 and the point holds 100, the offset is 5, and a
            // later cursor value of 120 writes 115.
            if (axisY.LogBase == 0)
                this.valueOffsetY = valueY - sd.m_data.Y[this.nSeriesNum, this.nPointNum];
            else
                this.valueOffsetY = 0;

            if (sd.m_bUseXData)
            {
                if (axisX.LogBase == 0)
                    this.valueOffsetX = valueX - sd.m_data.X[this.nSeriesNum, this.nPointNum];
                else
                    this.valueOffsetX = 0;
            }

            // Label auto-arrange state is saved for the drag and restored in EndMouseTrack.
            chart.AllSeries.PointLabelOrganizer.SaveAutoArrange();
            // With X data the point moves on both axes; otherwise only along the value axis, which
            // is horizontal on horizontal charts.
            if (sd.m_bUseXData)
                return UITrackDirection.Both;
            if (sd.m_bHorizontal)
                return UITrackDirection.Horizontal;
            return UITrackDirection.Vertical;
        }

        void IUIObjectTrack.MouseTracking(int x, int y)
        {
            ScaleInfoBase sd = ambient.ScaleInfo;
            if (sd.m_bHorizontal)
                DrawingHelpers.SwapInts(ref x, ref y);
            AxisX axisX;
            AxisY axisY;
            ambient.GetSeriesAxes(nSeriesNum, out axisX, out axisY);
            double newX = axisX.PixelToValue(sd, x) - this.valueOffsetX;
            double newVal = axisY.PixelToValue(sd, y) - this.valueOffsetY;
            CultureInfo culture = ambient.Culture;
            // Each proposed value is first raised as a user-change event, formatted in the ambient
            // culture; a handler that sets Handled keeps the stored value, and newVal is read back
            // from the data.
            PointLabelEventArgs labelEventArgs = new PointLabelEventArgs(newVal.ToString(culture), nSeriesNum, nPointNum, axisY);
            chart.OnDataChangedByUser(labelEventArgs);
            bool changed = false;
            // Both writes fall inside one SuspendUpdate/ResumeUpdate pair, so X and Y change
            // together.
            sd.m_data.SuspendUpdate();
            if (labelEventArgs.Handled)
            {
                newVal = sd.m_data.Y[this.nSeriesNum, this.nPointNum];
            }
            else
            {
                sd.m_data.Y[this.nSeriesNum, this.nPointNum] = newVal;
                changed = true;
            }
            if (sd.m_bUseXData)
            {
                PointLabelEventArgs xLabelEventArgs = new PointLabelEventArgs(newX.ToString(culture), nSeriesNum, nPointNum, axisX);
                chart.OnDataChangedByUser(xLabelEventArgs);
                if (xLabelEventArgs.Handled)
                {
                    newX = sd.m_data.X[this.nSeriesNum, this.nPointNum];
                }
                else
                {
                    sd.m_data.X[this.nSeriesNum, this.nPointNum] = newX;
                    changed = true;
                }
            }
            sd.m_data.ResumeUpdate();
            // When handlers rejected every change, neither the tooltip nor the display is touched.
            if (!changed)
            {
                return;
            }

            // show values if tooltips are enabled
            if (sd.IsStyle(ChartStyles.ToolTips))
            {
                // The tooltip shows "x,y" with each axis's active number format when X data is
                // used, otherwise only the Y value.
                string ptText;
                if (sd.m_bUseXData)
                {
                    ptText = string.Format(
                        culture, "{0},{1}",
                        axisX.GetActiveFormat().FormatNumber(newX),
                        axisY.GetActiveFormat().FormatNumber(newVal));
                }
                else
                {
                    ptText = axisY.GetActiveFormat().FormatNumber(newVal);
                }

                chart.DrawWindow.UpdateTip(ptText);
            }

            // A moved X value can change the scale, so the whole chart is repainted; a Y-only
            // change invalidates just this point, covering connecting lines when the gallery is
            // connected and the point is not the one at the scroll position, and the marker size
            // only for marker galleries.
            if (sd.m_bUseXData)
                this.Repaint(RepaintFlags.Scale | RepaintFlags.Invalidate);
            else
                ((IDataAmbient)(object)ambient).InvalidatePoint(this.nPointNum, this.galleryProp, (this.galleryProp & (GalleryProp.Connected)) != 0 && !(this.nPointNum == sd.m_nScrollPos), false, (this.galleryProp & GalleryProp.Marker) != 0 ? this.nSymSize : 0);
        }

        /// <summary>
        /// Clearing the hit rectangle makes MouseTrack fail until SetTrackState supplies a new one.
        /// </summary>
        void IUIObjectTrack.EndMouseTrack(int x, int y)
        {
            ScaleInfoBase sd = ambient.ScaleInfo;
            this.rectHit = Rectangle.Empty;

            if (sd.IsStyle(ChartStyles.ToolTips))
            {
                chart.DrawWindow.HideTip();
            }

            chart.AllSeries.PointLabelOrganizer.RestoreAutoArrange();
        }
        #endregion

        #region IHighlightObject Members

        /// <summary>
        /// The tag must be a SeriesPointIndex; the series and point it holds are adjusted below to
        /// pick the highlight scope.
        /// </summary>
        bool IHighlightObject.IsHighlight(Chart chart, object tag, HighlightEventArgs e)
        {
            SeriesPointIndex i = (SeriesPointIndex)tag;
            int series = i.series;
            int point = i.point;

            // Explicit attributes stored for that exact point take priority, unless the chart's
            // highlight settings ignore point attributes.
            if (this.chart.ShouldSerializePoint()
                && !this.chart.Highlight.IgnorePointAttributes)
            {
                PointAttributes attributes = this.chart.Points.Find(series, point);
                if (attributes != null)
                    e.Resolver = new PointAttributesResolver(this.chart, attributes);
            }

            // Any resolver already present, set above or earlier, ends the search.
            if (e.Resolver != null)
                return true;

            Pane pane = null;
            ScaleInfoBase sd = this.ambient.ScaleInfo;

            // Single-series galleries, or charts whose series count is within the series the gallery requires,
            // highlight by point across all series, immediately.
            if ((sd.m_dwTypeProp & GalleryProp.OneSeries) != 0
                || sd.m_seriesCount <= this.chart.AllSeries.RequiredSeries)
            {
                e.Mode = HighlightModes.Immediate;
                series = -1;
            }
            else if (sd.m_paneInfo == null)
            {
                // Without pane info, charts flagged EachBar highlight by point; others highlight
                // the whole series.
                if (sd.IsFlag(AttributesFlags.EachBar))
                    series = -1;
                else
                    point = -1;
            }
            else
            {
                pane = this.chart.Series[series].Pane;
                // A pane holding only one series highlights by point within that pane, as does
                // EachBar.
                if (sd.m_paneInfo[pane.Index].count == 1)
                {
                    series = -1;
                }
                else if (sd.IsFlag(AttributesFlags.EachBar))
                {
                    series = -1;
                }
                else
                {
                    // Highlighting a whole series clears the pane so the resolver is not limited
                    // to one pane.
                    point = -1;
                    pane = null;
                }
            }

            // The resolver also receives whether the hit was the point itself rather than its
            // label, and the flag given as bDarken in the constructor.
            SeriesPointResolver resolver = new SeriesPointResolver(this.chart, series, point, true, hitType == HitType.Point, bnLineConnected);
            if (pane != null)
                resolver.Pane = pane;

            e.Resolver = resolver;
            return true;
        }
        #endregion 

        public int GetSeriesIndex()
        {
            return nSeriesNum;
        }

        public int GetPointIndex()
        {
            return nPointNum;
        }
    }
}
