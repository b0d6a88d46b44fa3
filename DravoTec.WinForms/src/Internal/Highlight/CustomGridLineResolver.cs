namespace DravoTec.WinForms.Internal.Highlight
{
    /// <summary>
    /// Highlight state resolver for custom gridlines.
    /// </summary>
    public sealed class CustomGridLineResolver : AxisValueResolver, IHighlightResolver
    {
        private CustomGridLine gridLine;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomGridLineResolver"/> class.
        /// </summary>
        /// <param name="chart">A Chart object.</param>
        /// <param name="gridLine">A CustomGridLine object.</param>
        public CustomGridLineResolver(Chart chart, CustomGridLine gridLine)
            : base(chart, gridLine.Axis, gridLine.Value, gridLine.Highlight.Condition, false)
        {
            this.gridLine = gridLine;
        }

        HighlightState IHighlightResolver.GetState(HighlightType itemType, object item)
        {
            // Among custom gridlines only this instance is highlighted, matched by reference;
            // every other custom gridline is dimmed regardless of pane.
            if (itemType == HighlightType.CustomGridLine)
            {
                if (item == (object)this.gridLine)
                    return HighlightState.Highlighted;
                return HighlightState.Dimmed;
            }
            // Calls through the interface reach this method first; everything except custom
            // gridlines goes to the base logic, which still sees the overridden Series.
            return GetState(itemType, item);
        }

        HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs()
        {
            return new HighlightingEventArgs(this.gridLine);
        }

        /// <summary>
        /// Get a series index of which highlight state this object resolves, or -1 for all.
        /// </summary>
        protected override int Series
        {
            // The gridline's highlight settings can limit dimming to one series; -1 applies the
            // value test to all series.
            get { return this.gridLine.Highlight.Series; }
        }
    }
}
