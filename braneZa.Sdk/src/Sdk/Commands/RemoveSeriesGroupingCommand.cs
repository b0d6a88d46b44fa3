using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command that removes a series grouping from a chart; undo puts it back at its
	/// position.
	/// </summary>
	public class RemoveSeriesGroupingCommand : RemoveChartGroupingCommand<SeriesGrouping>
	{
		public RemoveSeriesGroupingCommand(Chart chart, SeriesGrouping seriesGrouping)
			: base(chart, "series", seriesGrouping)
		{
		}

		protected override RDLReadOnlyCollection<SeriesGrouping> Groupings
		{
			get { return Chart.SeriesGroupings; }
		}

		protected override void RemoveFromChart(SeriesGrouping grouping)
		{
			Chart.RemoveSeriesGrouping(grouping);
		}
	}
}
