using System;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal.Highlight
{
    /// <summary>
    /// Implements value highlighting logic.
    /// </summary>
    public class HighlightEventArgs : EventArgs
    {
        private HighlightModes mode;
        private IHighlightResolver resolver;
        private MouseButtons mouseButton;

        /// <summary>
        /// Initializes a new instance of the <see cref="HighlightEventArgs"/> class.
        /// </summary>
        public HighlightEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HighlightEventArgs"/> class.
        /// </summary>
        /// <param name="mode">A <see cref="HighlightModes"/> that specifies the operation mode.</param>
        public HighlightEventArgs(HighlightModes mode)
        {
            this.mode = mode;
        }

        /// <summary>
        /// An HighlightMode.
        /// </summary>
        public HighlightModes Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        /// <summary>
        /// An IHighlightResolver object which highlight should be applied,
        /// or null if the highlight should be removed.
        /// </summary>
        public IHighlightResolver Resolver
        {
            get { return resolver; }
            set { resolver = value; }
        }

        /// <summary>
        /// The <see cref="MouseButtons"/> value which triggered this event. This property is
        /// not significant for <see cref="Chart.BeforeHighlight"/> event, as it may only be
        /// triggered by a viable mouse event anyway, and it will always be <see cref="MouseButtons.Left"/>.
        /// </summary>
        public MouseButtons MouseButton
        {
            get { return mouseButton; }
            set { mouseButton = value; }
        }
    }

    /// <summary>
    /// Highlight resolver for data point values/axis values (i.e. axis gridlines).
    /// </summary>
    public class AxisValueResolver : IHighlightResolver
    {
        private Axis axis;
        private double value;
        private Chart chart;
        /// <summary>
        /// True while the Shift key is held, which inverts the highlight condition.
        /// </summary>
        protected bool ShiftHeld;
        private HighlightCondition valuesTest;
        private Pane pane;
        private bool showAxisValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="AxisValueResolver"/> class.
        /// </summary>
        /// <param name="chart">A Chart object.</param>
        /// <param name="axis">An Axis object.</param>
        /// <param name="value">A gridline or a datapoint value.</param>
        /// <param name="valuesTest">A HighlightCondition.</param>
        /// <param name="showAxisValue">True, if highlighting a gridline only, otherwise false.</param>
        public AxisValueResolver(Chart chart, Axis axis, double value, HighlightCondition valuesTest, bool showAxisValue)
        {
            this.chart = chart;
            this.axis = axis;
            this.value = value;
            this.valuesTest = valuesTest;
            this.showAxisValue = showAxisValue;
            // Shift is sampled once when the resolver is built, so the first state already
            // reflects a held key; OnKey keeps it current afterwards.
            this.ShiftHeld = Control.ModifierKeys.HasFlag(Keys.Shift);
            this.pane = this.axis.GetPane();
        }

        /// <summary>
        /// True if two AxisValueResolver objects are equal, otherwise false.
        /// </summary>
        /// <param name="obj">An AxisValueResolver object to test.</param>
        public override bool Equals(object obj)
        {
            AxisValueResolver rv = obj as AxisValueResolver;
            if (rv == null)
                return false;
            if (axis != rv.axis)
                return false;
            if (value != rv.value)
                return false;
            // ShiftHeld takes part in equality, so a resolver created with Shift held is treated
            // as different from the same axis and value without it. GetHashCode is not derived
            // from these fields.
            return ShiftHeld == rv.ShiftHeld;
        }

        /// <summary>
        /// Obtains a hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Only LessThan and GreaterThan have an opposite; every other condition is returned
        /// unchanged, which is what OnKey uses to decide whether Shift matters.
        /// </summary>
        private HighlightCondition InvertCondition(HighlightCondition condition)
        {
            switch (condition)
            {
                case HighlightCondition.LessThan:
                    return HighlightCondition.GreaterThan;
                case HighlightCondition.GreaterThan:
                    return HighlightCondition.LessThan;
            }
            return condition;
        }

        /// <summary>
        /// Tests the highlight value against the data point value, and determines a HighlightState.
        /// </summary>
        /// <param name="value">A data point value.</param>
        protected virtual HighlightState CheckDataValue(double value)
        {
            HighlightCondition condition = valuesTest;
            if (ShiftHeld)
                condition = InvertCondition(condition);
            // Any condition other than GreaterThan, including one that InvertCondition leaves
            // unchanged, falls through to the less-than test. Equal values are never dimmed: with
            // this.value 5, a point at 5 is highlighted under both tests.
            if (condition == HighlightCondition.GreaterThan)
            {
                if (value < this.value)
                    return HighlightState.Dimmed;
            }
            else
            {
                if (value > this.value)
                    return HighlightState.Dimmed;
            }
            return HighlightState.Highlighted;
        }

        /// <summary>
        /// This method is called by Chart.OnBeforeHighlight event, and its purpose is to determine
        /// an appropriate HighlightState of an element (the eleeement is described by its
        /// HighlightType and an object that defines it uniquely).
        /// </summary>
        /// <param name="itemType">The type of an itme to be highlighted</param>
        /// <param name="item">An object that uniquely identifies an item to be highlighted.</param>
        public virtual HighlightState GetState(HighlightType itemType, object item)
        {
            switch (itemType)
            {
                case HighlightType.Series:
                case HighlightType.SeriesPoint:
                    SeriesPointInfo pt = (SeriesPointInfo)item;
                    int series = pt.Series;
                    if (series < 0)
                        return HighlightState.Normal;
                    // A resolver bound to one series (Series >= 0) dims every other series before
                    // any pane, axis or value test runs.
                    if (Series >= 0 && series != Series)
                        return HighlightState.Dimmed;
                    SeriesAttributes sa = this.chart.Series[pt.Series];
                    // Series in another pane than the highlighted axis are left normal rather than
                    // dimmed, so unrelated panes look unchanged.
                    if (this.pane != null && this.pane != sa.Pane)
                        return HighlightState.Normal;
                    Axis seriesAxis;
                    IDataArray data;
                    // The series' own X or Y axis is picked to match the orientation of the
                    // highlighted axis, together with the matching data array.
                    if (!this.axis.IsY())
                    {
                        seriesAxis = sa.AxisX;
                        data = this.chart.Data.X;
                    }
                    else
                    {
                        seriesAxis = sa.AxisY;
                        data = this.chart.Data.Y;
                    }
                    // A series plotted against a different axis of the same orientation, such as a
                    // secondary Y axis, is dimmed.
                    if (this.axis != seriesAxis)
                        return HighlightState.Dimmed;
                    if (data.HasData == false)
                        return HighlightState.Normal;
                    if (this.valuesTest == HighlightCondition.Never)
                        return HighlightState.Normal;
                    // Whole series pass the checks above but are never value-tested; only
                    // individual points are compared against the value.
                    if (itemType != HighlightType.SeriesPoint)
                        return HighlightState.Normal;
                    int point = pt.Point;
                    // A negative point index stands for the series as a whole inside a point query
                    // and is highlighted once the series qualified.
                    if (point < 0)
                        return HighlightState.Highlighted;
                    HighlightState state = this.CheckDataValue(data[series, point]);
                    // For a segment drawn between connected markers, both ends must pass: the next
                    // point is tested only when the first end is highlighted and a next point
                    // exists. With this.value 10 under GreaterThan, points 12 and 8 give a dimmed
                    // segment.
                    if (pt.InBetween && pt.ConnectedMarkers && state == HighlightState.Highlighted && point + 1 < chart.Data.Points)
                        state = this.CheckDataValue(data[series, point + 1]);
                    return state;
                case HighlightType.Point:
                case HighlightType.Attributes:
                    return HighlightState.Normal;
                case HighlightType.Axis:
                case HighlightType.AxisValue:
                    AxisValue av = (AxisValue)item;
                    Axis other = av.Axis;
                    if (this.axis == other)
                    {
                        if (itemType != HighlightType.AxisValue)
                            return HighlightState.Highlighted;
                        if (!this.showAxisValue)
                            return HighlightState.Normal;
                        // The gridline itself is matched by exact double equality, so only the
                        // value passed to the constructor is highlighted and neighbouring
                        // gridlines are dimmed.
                        if (this.value == av.Value)
                            return HighlightState.Highlighted;
                        return HighlightState.Dimmed;
                    }
                    // Axes of the other orientation are left normal; only parallel axes sharing
                    // the pane are dimmed.
                    if (this.axis.IsY() != other.IsY())
                        return HighlightState.Normal;
                    if (this.axis.GetPane() != other.GetPane())
                        return HighlightState.Normal;
                    return HighlightState.Dimmed;
                case HighlightType.AxisSection:
                    // Axis sections are dimmed only when a single gridline is being shown, so they
                    // do not compete with it.
                    if (this.showAxisValue)
                        return HighlightState.Dimmed;
                    return HighlightState.Normal;
                case HighlightType.AxisSectionText:
                    AxisSectionTest sectionTest = (AxisSectionTest)item;
                    if (sectionTest.Axis == this.axis)
                        return HighlightState.Normal;
                    return HighlightState.Dimmed;
                case HighlightType.CustomGridLine:
                    CustomGridLine gl = (CustomGridLine)item;
                    if (gl.Axis.GetPane() == this.axis.GetPane())
                        return HighlightState.Dimmed;
                    return HighlightState.Normal;
            }
            return HighlightState.Normal;
        }

        /// <summary>
        /// Returns a -1 if this resolver does not manage series highlighting, or 0..n-1 if it does, where
        /// n is the series count.
        /// </summary>
        protected virtual int Series
        {
            get { return -1; }
        }

        /// <summary>
        /// Used before showing by Chart to determine whether an element may be highlighted. Use 'itemType'
        /// argument to determine the kind of the item. Use 'item' argument to obtain the item.
        /// Object 'item' is guaranteed to contain the same reference as so in
        /// Chart.BeforeHighlight/BeforeHighlightChanged event arguments, so it can be also used to determine
        /// an object that should be highlighted (for example in case of
        /// Axis.Section/SectionTest/SectionText, or CustomGridLine).
        /// </summary>
        /// <param name="itemType">The type of an itme to be highlighted</param>
        /// <param name="item">An object that uniquely identifies an itme to be highlighted. Is guaranteed to
        /// contain the same reference as so in Chart.BeforeHighlight/BeforeHighlightChanged event
        /// arguments.</param>
        public Highlightable CanHighlight(HighlightType itemType, object item)
        {
            switch (itemType)
            {
                case HighlightType.Series:
                    // Series are reported highlightable when no value test applies or when a
                    // single series is targeted; otherwise only SeriesPoint items are resolved.
                    if (this.valuesTest == HighlightCondition.Never)
                        return Highlightable.Yes | Highlightable.Unknown;
                    if (Series >= 0)
                        return Highlightable.Yes | Highlightable.Unknown;
                    break;
                case HighlightType.SeriesPoint:
                    if (this.valuesTest != HighlightCondition.Never)
                        return Highlightable.Yes | Highlightable.Unknown;
                    break;
                case HighlightType.Axis:
                case HighlightType.AxisValue:
                    if (itemType == HighlightType.AxisValue && !this.showAxisValue)
                        break;
                    AxisValue av = (AxisValue)item;
                    // The supplied AxisValue is filled in with this resolver's axis and value, so
                    // the caller receives the element to emphasize through the same reference.
                    av.Axis = this.axis;
                    av.Value = value;
                    return Highlightable.Yes;
            }
            return Highlightable.No;
        }

        bool IHighlightResolver.OnKey(bool downNotUp, KeyEventArgs e)
        {
            // When the condition has no inverse, Shift cannot change any state, so the key is
            // ignored and false means no refresh is needed.
            if (this.valuesTest == InvertCondition(this.valuesTest))
                return false;
            // Repeated key events with an unchanged Shift state report false, so a refresh happens
            // only when the state actually flips.
            if (this.ShiftHeld == e.Shift)
                return false;
            this.ShiftHeld = e.Shift;
            return true;
        }

        HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs()
        {
            return new HighlightingEventArgs(this.axis);
        }
    }
}
