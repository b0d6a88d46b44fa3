using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command that adds a dynamic category grouping to a chart. The grouping is made on the
	/// first run; undo takes it out and redo puts the same grouping back.
	/// </summary>
	public class AddDynamicCategoryGroupingCommand : AddDynamicChartGroupingCommand<CategoryGrouping>
	{
		public AddDynamicCategoryGroupingCommand(Chart chart, string groupingName, Expression groupExpression, string label)
			: base(chart, "category", groupingName, groupExpression, label)
		{
		}

		/// <summary>
		/// The grouping the command added, or null before it first ran.
		/// </summary>
		public CategoryGrouping NewCategoryGrouping
		{
			get { return NewGrouping; }
		}

		protected override CategoryGrouping AddToChart(string groupingName, Expression groupExpression, string label)
		{
			return Chart.AddCategoryGrouping(groupingName, groupExpression, label);
		}

		protected override void AddToChart(CategoryGrouping grouping)
		{
			Chart.AddCategoryGrouping(grouping);
		}

		protected override void RemoveFromChart(CategoryGrouping grouping)
		{
			Chart.RemoveCategoryGrouping(grouping);
		}
	}
}
