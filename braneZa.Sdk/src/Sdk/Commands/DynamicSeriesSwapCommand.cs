using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command that swaps two dynamic series groupings of a chart. The indexes count the
	/// dynamic groupings only, in their order in the chart; a static grouping among them is
	/// skipped.
	/// </summary>
	public class DynamicSeriesSwapCommand : DynamicGroupingSwapCommand<SeriesGrouping>
	{
		public DynamicSeriesSwapCommand(Chart chart, int dynamicIndex1, int dynamicIndex2)
			: base(chart, "series", dynamicIndex1, dynamicIndex2)
		{
		}

		protected override RDLReadOnlyCollection<SeriesGrouping> Groupings
		{
			get { return Chart.SeriesGroupings; }
		}

		protected override bool IsDynamic(SeriesGrouping grouping)
		{
			return grouping.DynamicSeries != null;
		}
	}
}
