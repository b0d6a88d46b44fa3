using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command that removes a category grouping from a chart; undo puts it back at its
	/// position.
	/// </summary>
	public class RemoveCategoryGroupingCommand : RemoveChartGroupingCommand<CategoryGrouping>
	{
		public RemoveCategoryGroupingCommand(Chart chart, CategoryGrouping categoryGrouping)
			: base(chart, "category", categoryGrouping)
		{
		}

		protected override RDLReadOnlyCollection<CategoryGrouping> Groupings
		{
			get { return Chart.CategoryGroupings; }
		}

		protected override void RemoveFromChart(CategoryGrouping grouping)
		{
			Chart.RemoveCategoryGrouping(grouping);
		}
	}
}
