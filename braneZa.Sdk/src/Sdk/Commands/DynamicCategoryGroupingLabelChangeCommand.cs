using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the label (an expression) of a dynamic category grouping.
	/// </summary>
	public class DynamicCategoryGroupingLabelChangeCommand : DynamicGroupingLabelChangeCommand<DynamicCategories>
	{
		public DynamicCategoryGroupingLabelChangeCommand(DynamicCategories item, string newLabel)
			: base(item, newLabel)
		{
		}
	}
}
