using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command that adds a dynamic series grouping to a chart. The grouping is made on the
	/// first run; undo takes it out and redo puts the same grouping back.
	/// </summary>
	public class AddDynamicSeriesGroupingCommand : AddDynamicChartGroupingCommand<SeriesGrouping>
	{
		public AddDynamicSeriesGroupingCommand(Chart chart, string groupingName, Expression groupExpression, string label)
			: base(chart, "series", groupingName, groupExpression, label)
		{
		}

		/// <summary>
		/// The grouping the command added, or null before it first ran.
		/// </summary>
		public SeriesGrouping NewSeriesGrouping
		{
			get { return NewGrouping; }
		}

		protected override SeriesGrouping AddToChart(string groupingName, Expression groupExpression, string label)
		{
			return Chart.AddSeriesGrouping(groupingName, groupExpression, label);
		}

		protected override void AddToChart(SeriesGrouping grouping)
		{
			Chart.AddSeriesGrouping(grouping);
		}

		protected override void RemoveFromChart(SeriesGrouping grouping)
		{
			Chart.RemoveSeriesGrouping(grouping);
		}
	}
}
