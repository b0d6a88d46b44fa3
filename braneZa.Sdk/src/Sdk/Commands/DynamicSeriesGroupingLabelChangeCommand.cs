using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the label (an expression) of a dynamic series grouping.
	/// </summary>
	public class DynamicSeriesGroupingLabelChangeCommand : DynamicGroupingLabelChangeCommand<DynamicSeries>
	{
		public DynamicSeriesGroupingLabelChangeCommand(DynamicSeries item, string newLabel)
			: base(item, newLabel)
		{
		}
	}
}
