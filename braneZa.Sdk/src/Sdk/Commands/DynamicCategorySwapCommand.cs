using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command that swaps two dynamic category groupings of a chart. The indexes count the
	/// dynamic groupings only, in their order in the chart; a static grouping among them is
	/// skipped.
	/// </summary>
	public class DynamicCategorySwapCommand : DynamicGroupingSwapCommand<CategoryGrouping>
	{
		public DynamicCategorySwapCommand(Chart chart, int dynamicIndex1, int dynamicIndex2)
			: base(chart, "category", dynamicIndex1, dynamicIndex2)
		{
		}

		protected override RDLReadOnlyCollection<CategoryGrouping> Groupings
		{
			get { return Chart.CategoryGroupings; }
		}

		protected override bool IsDynamic(CategoryGrouping grouping)
		{
			return grouping.DynamicCategories != null;
		}
	}
}
