/*
 * Decides, for each chart element, whether it is highlighted, dimmed or left normal while
 * something is selected, with one resolver class per kind of selection: series or point indices, a
 * point attributes instance, an axis, or an axis section. A caller wraps the element under test in
 * a probe (SeriesPointInfo, AxisValue, AxisSectionTest, or the element itself) and passes it with
 * a HighlightType to GetState, which compares it with the resolver's stored selection.
 * CanHighlight tells whether a resolver targets that kind of item, and for series, point and axis
 * probes it writes the resolver's own selection into the probe. GetHighlightingEventArgs packages
 * the selection for an event, and OnKey returns false in SeriesPointResolver,
 * PointAttributesResolver and AxisResolver. Each Equals compares only the selection fields, so two
 * resolvers built for the same target count as equal.
 */
namespace DravoTec.WinForms.Internal.Highlight
{
    using System.Windows.Forms;
    using DravoTec.WinForms;

    /// <summary>
    /// Resolver for all Series and Points, can act as point and series resolver
    /// </summary>
    public sealed class SeriesPointResolver : IHighlightResolver
    {
        /// <summary>
        /// Used for the pane lookups in GetState and passed on to the event args; when it is null,
        /// the series branch of GetState skips the pane comparison and dims.
        /// </summary>
        DravoTec.WinForms.Chart chart;
        int firstSeries;
        int pointIndex;
        int seriesEnd;
        DravoTec.WinForms.Pane pane;
        /// <summary>
        /// Set only in series mode (point == -1), from the selected series; GetState leaves these
        /// two axes normal as part of the selection.
        /// </summary>
        DravoTec.WinForms.Axis axisY, axisX;
        /// <summary>
        /// inPane limits dimming to items in the selected pane; inBetween and connectedMarkers
        /// steer the neighbour matching in SeriesCompare.
        /// </summary>
        bool inPane, inBetween, connectedMarkers;

        public SeriesPointResolver(DravoTec.WinForms.Chart chart, int series, int point, bool inPane, bool inBetween, bool connectedMarkers)
        {
            this.chart = chart;
            this.pointIndex = point;
            // firstSeries == -1 marks point mode, pointIndex == -1 marks series mode; both set means one
            // point of one series. The switches in GetState and CanHighlight branch on these two
            // sentinels.
            if (series == -1)
                firstSeries = -1;
            else
            {
                int seriesTo, seriesFrom;
                // The call fills seriesFrom and seriesTo, and seriesEnd is their sum, so the
                // matched series run from seriesFrom up to seriesEnd - 1. seriesEnd stays 0 when
                // series is -1.
                chart.GetSeriesGroup(series, out seriesFrom, out seriesTo);
                this.firstSeries = seriesFrom;
                this.seriesEnd = seriesFrom + seriesTo;
            }

            if (chart != null && point == -1)
            {
                DravoTec.WinForms.SeriesAttributes sa = chart.Series[series];
                this.pane = sa.Pane;
                this.axisY = sa.AxisY;
                this.axisX = sa.AxisX;
            }

            this.inPane = inPane;
            this.inBetween = inBetween;
            this.connectedMarkers = connectedMarkers;
        }

        /// <summary>
        /// Shorthand that turns off in-between and connected-marker matching, so SeriesCompare
        /// accepts only the exact point index.
        /// </summary>
        public SeriesPointResolver(DravoTec.WinForms.Chart chart, int series, int point, bool inPane) : this(chart, series, point, inPane, false, false)
        {
        }

        /// <summary>
        /// The constructor fills pane only in series mode; setting it here gives point mode a pane,
        /// which the SeriesPoint branch of GetState uses to leave points of other panes normal.
        /// </summary>
        public DravoTec.WinForms.Pane Pane
        {
            get { return pane; }
            set { pane = value; }
        }

        /// <summary>
        /// Equality compares only firstSeries, pointIndex and inBetween, so resolvers differing in pane,
        /// inPane or connectedMarkers count as equal. GetHashCode keeps the reference hash.
        /// </summary>
        public override bool Equals(object obj)
        {
            SeriesPointResolver o = obj as SeriesPointResolver;
            if (o == null)
                return false;
            if (this.pointIndex != o.pointIndex)
                return false;
            if (this.firstSeries != o.firstSeries)
                return false;
            return this.inBetween == o.inBetween;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #region IHighlightResolver Members

        /// <summary>
        /// Point match used when connected markers apply on both sides; a hovered gap between
        /// points highlights the two points around it. Example: pointIndex = 5 with inBetween false
        /// matches an in-between item whose Point is 5 or 4; with inBetween true, a plain point
        /// item matches at Point 5 or 6.
        /// </summary>
        private bool SeriesCompare(SeriesPointInfo value)
        {
            int point = value.Point;
            // -2 in the probe is a wildcard that matches any point.
            if (point == -2)
                return true;

            // Neighbour matching needs connected markers on both this resolver and the probe;
            // otherwise only the exact index counts.
            if (!connectedMarkers || !value.ConnectedMarkers)
                return point == this.pointIndex;

            // The selection is a plain point: a plain probe must match exactly, and a gap probe
            // matches when it starts at the point or one index before it.
            if (!inBetween)
            {
                if (!value.InBetween)
                    return point == this.pointIndex;
                if (point == this.pointIndex)
                    return true;
                return point == this.pointIndex - 1;
            }

            // The selection is a gap: a gap probe must match exactly, and a plain point matches at
            // the gap's start index or one after it.
            if (value.InBetween)
                return point == this.pointIndex;
            if (point == this.pointIndex)
                return true;
            return point - 1 == this.pointIndex;
        }

        /// <summary>
        /// Tests the probe's series against the half-open range from firstSeries to seriesEnd, with
        /// -2 matching any series. Example: firstSeries 3 and seriesEnd 5 match series 3 and 4 but
        /// not 5.
        /// </summary>
        private bool SeriesEquals(SeriesPointInfo value)
        {
            if (value.Series == -2)
                return true;
            if (value.Series < this.firstSeries)
                return false;
            return value.Series < this.seriesEnd;
        }

        /// <summary>
        /// Gets the current highlighting state
        /// </summary>
        DravoTec.WinForms.HighlightState IHighlightResolver.GetState(HighlightType itemType, object item)
        {
            // info is null when the item is not a SeriesPointInfo; only the Series, Point and
            // SeriesPoint branches read it.
            SeriesPointInfo info = item as SeriesPointInfo;
            switch (itemType)
            {
                case HighlightType.Series:
                    // A point or single-point selection never dims whole series.
                    if (this.pointIndex != -1)
                        return DravoTec.WinForms.HighlightState.Normal;

                    // Series mode: a series counts as highlighted when its index lies in the range
                    // from firstSeries up to, but not including, seriesEnd; -2 matches every series.
                    if (SeriesEquals(info))
                        return DravoTec.WinForms.HighlightState.Highlighted;

                    // Without inPane, a pane or a chart, every series outside the range is dimmed.
                    if (!this.inPane || this.pane == null || this.chart == null)
                        return DravoTec.WinForms.HighlightState.Dimmed;

                    // With inPane, only series sharing the selected pane are dimmed, and series
                    // drawn in other panes stay normal. Example: a selection in the top pane dims
                    // another series there but leaves a series in a lower pane normal.
                    if (this.pane == this.chart.Series[info.Series].Pane)
                        return DravoTec.WinForms.HighlightState.Dimmed;
                    return DravoTec.WinForms.HighlightState.Normal;

                case HighlightType.Point:
                    // Point highlighting applies only in point mode, where one point index is
                    // chosen regardless of series.
                    if (firstSeries != -1)
                        return DravoTec.WinForms.HighlightState.Normal;

                    if (SeriesCompare(info))
                        return DravoTec.WinForms.HighlightState.Highlighted;
                    return DravoTec.WinForms.HighlightState.Dimmed;

                case HighlightType.SeriesPoint:
                    // res starts true and is narrowed by the series range and, when a point is
                    // chosen, by the point match; series mode therefore highlights every point of
                    // the matched series and dims the rest.
                    bool res = true;
                    if (firstSeries == -1)
                    {
                        // In point mode with a pane set, points of series in any other pane stay
                        // normal instead of being dimmed.
                        if (this.pane != null && this.chart.Series[info.Series].Pane != this.pane)
                            return DravoTec.WinForms.HighlightState.Normal;
                    }
                    else
                        res &= SeriesEquals(info);

                    if (this.pointIndex != -1)
                        res &= SeriesCompare(info);
                    return res ? DravoTec.WinForms.HighlightState.Highlighted : DravoTec.WinForms.HighlightState.Dimmed;

                case HighlightType.Axis:
                case HighlightType.AxisValue:
                    // Axes react only in series mode; point and single-point selections leave
                    // every axis normal.
                    if (pointIndex != -1 || firstSeries == -1)
                        return DravoTec.WinForms.HighlightState.Normal;

                    // Both Axis and AxisValue items are cast to the AxisValue probe.
                    AxisValue value = (AxisValue)item;
                    // The selected series' own X and Y axes stay normal; other axes follow the
                    // same pane rule as series.
                    if (this.axisY == value.Axis || this.axisX == value.Axis)
                        return DravoTec.WinForms.HighlightState.Normal;

                    if (!this.inPane || this.pane == null)
                        return DravoTec.WinForms.HighlightState.Dimmed;

                    if (this.pane == value.Axis.GetPane())
                        return DravoTec.WinForms.HighlightState.Dimmed;
                    return DravoTec.WinForms.HighlightState.Normal;

                case HighlightType.AxisSection:
                    DravoTec.WinForms.AxisSection section = ((AxisSectionTest)item).Section;
                    // A section tied to a series (index >= 0) is highlighted only for a series
                    // starting at firstSeries; -3 keeps it normal and any other negative value dims it.
                    if (section.Series >= 0)
                    {
                        if (section.Series == this.firstSeries)
                            return HighlightState.Highlighted;
                        else
                            return HighlightState.Dimmed;
                    }

                    if (section.Series == -3)
                        return DravoTec.WinForms.HighlightState.Normal;
                    return DravoTec.WinForms.HighlightState.Dimmed;

                case HighlightType.AxisSectionText:
                    return DravoTec.WinForms.HighlightState.Normal;

                case HighlightType.Attributes:
                    return DravoTec.WinForms.HighlightState.Normal; // always normal

                case HighlightType.CustomGridLine:
                    DravoTec.WinForms.CustomGridLine gridLine = (DravoTec.WinForms.CustomGridLine)item;
                    // Same series rule as axis sections: a match on firstSeries highlights, -3 stays
                    // normal, any other value dims.
                    if (gridLine.Highlight.Series >= 0)
                    {
                        if (gridLine.Highlight.Series == this.firstSeries)
                            return DravoTec.WinForms.HighlightState.Highlighted;
                        return DravoTec.WinForms.HighlightState.Dimmed;
                    }
                    if (gridLine.Highlight.Series == -3)
                        return DravoTec.WinForms.HighlightState.Normal;

                    return DravoTec.WinForms.HighlightState.Dimmed;

                // Item types without a case fall through to Normal.
                default:
                    break;
            }

            return DravoTec.WinForms.HighlightState.Normal;
        }

        Highlightable IHighlightResolver.CanHighlight(HighlightType itemType, object item)
        {
            // Each branch accepts one selection mode and writes the resolver's indices into the
            // probe, so the caller gets back what the selection refers to; series mode writes
            // firstSeries, the first series of the matched range.
            SeriesPointInfo info = item as SeriesPointInfo;
            switch (itemType)
            {
                case HighlightType.Series:
                    if (this.firstSeries == -1)
                        return Highlightable.No;

                    if (this.pointIndex != -1)
                        return Highlightable.No;

                    info.Series = this.firstSeries;
                    return Highlightable.Yes;

                case HighlightType.Point:
                    if (this.pointIndex == -1)
                        return Highlightable.No;

                    if (this.firstSeries != -1)
                        return Highlightable.No;

                    // Point mode writes only the point index and leaves the probe's series as it
                    // was.
                    info.Point = this.pointIndex;
                    return Highlightable.Yes;

                case HighlightType.SeriesPoint:
                    if (this.pointIndex == -1)
                        return Highlightable.No;

                    if (this.firstSeries == -1)
                        return Highlightable.No;

                    info.Point = this.pointIndex;
                    info.Series = this.firstSeries;
                    return Highlightable.Yes;

                case HighlightType.Axis:
                    if (this.pointIndex != -1)
                        return Highlightable.No;

                    // Series mode answers Yes together with Unknown and writes nothing into the
                    // item; point selections answer No.
                    if (this.firstSeries != -1)
                        return Highlightable.Yes | Highlightable.Unknown;

                    return Highlightable.No;
            }

            return Highlightable.No;
        }

        bool IHighlightResolver.OnKey(bool down, KeyEventArgs args)
        {
            return false;
        }

        HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs()
        {
            // Passes the inverse of inBetween, together with the first series of the range and the
            // point index; -1 sentinels go through unchanged.
            return new HighlightingEventArgs(new DravoTec.WinForms.PointTrackObject(chart, firstSeries, pointIndex, !inBetween, connectedMarkers));
        }

        #endregion
    }

    /// <summary>
    /// Resolver for all Point attributes, cannot act as point resolver
    /// </summary>
    public sealed class PointAttributesResolver : IHighlightResolver
    {
        /// <summary>
        /// The selected attributes instance; points and Attributes items are compared with it by
        /// ==.
        /// </summary>
        DravoTec.WinForms.PointAttributes attributes;
        DravoTec.WinForms.Chart chart;

        public PointAttributesResolver(DravoTec.WinForms.Chart chart, DravoTec.WinForms.PointAttributes attributes)
        {
            this.chart = chart;
            this.attributes = attributes;
        }

        public override bool Equals(object obj)
        {
            PointAttributesResolver o = obj as PointAttributesResolver;
            if (o == null)
                return false;
            return this.attributes == o.attributes;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #region IHighlightResolver Members

        /// <summary>
        /// Series report Never and points Normal; only Attributes items and concrete series points
        /// are compared with the selection.
        /// </summary>
        DravoTec.WinForms.HighlightState IHighlightResolver.GetState(HighlightType itemType, object item)
        {
            switch (itemType)
            {
                case HighlightType.Series:
                    return DravoTec.WinForms.HighlightState.Never;

                case HighlightType.Point:
                    return DravoTec.WinForms.HighlightState.Normal;

                case HighlightType.Attributes:
                    DravoTec.WinForms.PointAttributes checkAttributes = (DravoTec.WinForms.PointAttributes)item;
                    if (checkAttributes == this.attributes)
                        return DravoTec.WinForms.HighlightState.Highlighted;
                    return DravoTec.WinForms.HighlightState.Dimmed;

                case HighlightType.SeriesPoint:
                    SeriesPointInfo p = (SeriesPointInfo)item;
                    // Only concrete indices are looked up; a probe with a negative series or
                    // point, such as -2, falls through to Normal.
                    if (p.Series >= 0 && p.Point >= 0)
                    {
                        // Points.Find returns the attributes stored for this series and point, and
                        // the point is highlighted only when they are the selected instance.
                        DravoTec.WinForms.PointAttributes value = this.chart.Points.Find(p.Series, p.Point);
                        if (value == this.attributes)
                            return DravoTec.WinForms.HighlightState.Highlighted;
                        return DravoTec.WinForms.HighlightState.Dimmed;
                    }
                    break;
            }
            return DravoTec.WinForms.HighlightState.Normal;
        }

        /// <summary>
        /// SeriesPoint answers Yes together with Unknown and, unlike SeriesPointResolver, leaves
        /// the probe unchanged.
        /// </summary>
        Highlightable IHighlightResolver.CanHighlight(HighlightType itemType, object item)
        {
            switch (itemType)
            {
                case HighlightType.SeriesPoint:
                    return Highlightable.Yes | Highlightable.Unknown;

                case HighlightType.Attributes:
                    return Highlightable.Yes;
            }

            return Highlightable.No;
        }

        bool IHighlightResolver.OnKey(bool down, KeyEventArgs args)
        {
            return false;
        }

        HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs()
        {
            return new HighlightingEventArgs(attributes);
        }

        #endregion
    }
    
    
    /// <summary>
    /// Mutable probe for series, point and series-point queries: callers fill it before GetState,
    /// and SeriesPointResolver.CanHighlight overwrites Series and Point with its selection. A new
    /// instance holds 0 in both indices, which matches series 0 and point 0 rather than the -2
    /// wildcard.
    /// </summary>
    public sealed class SeriesPointInfo
    {
        public SeriesPointInfo() {}

        int series, point;
        bool inBetween, connectedMarkers;

        public int Series
        {
            get { return series; }
            set { series = value;  }
        }

        public int Point
        {
            get { return point; }
            set { point = value;  }
        }

        public bool InBetween
        {
            get { return inBetween; }
            set { inBetween = value;  }
        }

        public bool ConnectedMarkers
        {
            get { return connectedMarkers; }
            set { connectedMarkers = value; }
        }
    }

    /// <summary>
    /// Highlights one axis: the axis itself is highlighted, other axes of the same orientation are
    /// dimmed, and the rest stay normal.
    /// </summary>
    public class AxisResolver : IHighlightResolver
    {
        DravoTec.WinForms.Axis axis;

        public AxisResolver(DravoTec.WinForms.Axis axis)
        {
            this.axis = axis;
        }

        public override bool Equals(object obj)
        {
            AxisResolver o = obj as AxisResolver;
            if (o == null)
                return false;
            return this.axis == o.axis;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #region IHighlightResolver Members

        DravoTec.WinForms.HighlightState IHighlightResolver.GetState(HighlightType itemType, object item)
        {
            switch (itemType)
            {
                case HighlightType.Axis:
                    AxisValue test = (AxisValue)item;
                    // Example: with a Y axis selected, another Y axis is dimmed while every X axis
                    // stays normal; item types other than Axis stay normal.
                    if (test.Axis == this.axis)
                        return DravoTec.WinForms.HighlightState.Highlighted;
                    else if (test.Axis.IsY() == this.axis.IsY())
                        return DravoTec.WinForms.HighlightState.Dimmed;
                    break;
            }

            return DravoTec.WinForms.HighlightState.Normal;
        }

        Highlightable IHighlightResolver.CanHighlight(HighlightType itemType, object item)
        {
            if (itemType == HighlightType.Axis)
            {
                AxisValue test = (AxisValue)item;
                // Writes the selected axis into the probe, so the caller learns which axis this
                // resolver targets.
                test.Axis = this.axis;
                return Highlightable.Yes;
            }
            return Highlightable.No;
        }

        bool IHighlightResolver.OnKey(bool down, KeyEventArgs args)
        {
            return false;
        }

        HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs()
        {
            return new HighlightingEventArgs(axis);
        }

        #endregion
    }

    /// <summary>
    /// Probe carrying an axis and a value for axis queries; AxisResolver and SeriesPointResolver
    /// read only Axis, and AxisResolver.CanHighlight overwrites it.
    /// </summary>
    public sealed class AxisValue
    {
        public AxisValue(DravoTec.WinForms.Axis axis, double value)
        {
            this.axis = axis;
            this.value = value;
        }

        /// <summary>
        /// Value keeps its default of 0 with this constructor.
        /// </summary>
        public AxisValue(DravoTec.WinForms.Axis axis) 
        {
            this.axis = axis;
        }
        
        DravoTec.WinForms.Axis axis;
        double value;
        public DravoTec.WinForms.Axis Axis
        {
            get { return axis; }
            set { axis = value; }
        }

        public double Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }

    /// <summary>
    /// Selects one axis section: data values are judged against the section's range through
    /// CheckDataValue, while sections, their text and axes get their own rules in GetState.
    /// </summary>
    public class AxisSectionResolver : AxisValueResolver
    {
        public override bool Equals(object obj)
        {
            AxisSectionResolver o = obj as AxisSectionResolver;
            if (o == null)
                return false;
            return o.section == this.section;
        }

        /// <summary>
        /// Hashes the section that Equals compares, so resolvers for the same section give the same
        /// hash.
        /// </summary>
        public override int GetHashCode()
        {
            return this.section.GetHashCode();
        }

        /// <summary>
        /// Copied from the section at construction, so later changes to its From and To do not move
        /// this resolver's range.
        /// </summary>
        double from, to;
        DravoTec.WinForms.AxisSection section;

        /// <summary>
        /// The base arguments are the same for every section; the range test comes from the
        /// CheckDataValue override below.
        /// </summary>
        public AxisSectionResolver(DravoTec.WinForms.Chart chart, DravoTec.WinForms.Axis axis, DravoTec.WinForms.AxisSection section)
            : base(chart, axis, 0, DravoTec.WinForms.HighlightCondition.GreaterThan, false)
        {
            this.from = section.From;
            this.to = section.To;
            this.section = section;
        }

        #region IHighlightResolver Members
        protected override DravoTec.WinForms.HighlightState CheckDataValue(double value)
        {
            // Both bounds are inclusive. Example: From 10 and To 20 highlight 10, 15 and 20 and
            // dim 20.5; NaN fails both comparisons and counts as outside.
            bool inSection = value >= this.from && value <= this.to;

            // ShiftHeld inverts the test, so with it set the same section highlights 25 and dims
            // 15.
            if (this.ShiftHeld)
                inSection = !inSection;

            if (inSection)
                return DravoTec.WinForms.HighlightState.Highlighted;

            return DravoTec.WinForms.HighlightState.Dimmed;
        }

        /// <summary>
        /// Section and section-text probes are matched against the selected section by ==, every
        /// axis is dimmed, and other item types go to the base class.
        /// </summary>
        public override DravoTec.WinForms.HighlightState GetState(HighlightType itemType, object item)
        {
            switch (itemType)
            {
                case HighlightType.AxisSection: // section of axis
                    AxisSectionTest test = (AxisSectionTest)item;
                    if (test.Section == this.section)
                        return DravoTec.WinForms.HighlightState.Highlighted;
                    else
                        return DravoTec.WinForms.HighlightState.Dimmed;

                case HighlightType.AxisSectionText: // section of axis
                    test = (AxisSectionTest)item;
                    if (test.Section == this.section)
                        return DravoTec.WinForms.HighlightState.Highlighted;
                    else
                        return DravoTec.WinForms.HighlightState.Dimmed;

                case HighlightType.Axis: // axis
                    return DravoTec.WinForms.HighlightState.Dimmed;
            }

            return base.GetState(itemType, item);
        }

        #endregion
    }

    /// <summary>
    /// Read-only probe pairing an axis section with its axis for AxisSection and AxisSectionText
    /// queries; the resolvers here read only Section.
    /// </summary>
    public sealed class AxisSectionTest
    {
        public AxisSectionTest(DravoTec.WinForms.Axis axis, DravoTec.WinForms.AxisSection section)
        {
            this.axis = axis;
            this.section = section;
        }

        DravoTec.WinForms.AxisSection section;
        public DravoTec.WinForms.AxisSection Section
        {
            get { return section; }
        }

        DravoTec.WinForms.Axis axis;
        public DravoTec.WinForms.Axis Axis
        {
            get { return axis; }
        }
    }
}
