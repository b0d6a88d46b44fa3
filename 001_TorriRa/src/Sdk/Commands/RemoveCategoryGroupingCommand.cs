using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command that removes a category grouping from a chart; undo puts it back at its
	/// position.
	/// </summary>
	public class RemoveCategoryGroupingCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(RemoveCategoryGroupingCommand));

		private readonly Chart _Chart;
		private readonly CategoryGrouping _CategoryGrouping;
		private int _Index = -1;

		public RemoveCategoryGroupingCommand(Chart chart, CategoryGrouping categoryGrouping)
		{
			_Chart = chart;
			_CategoryGrouping = categoryGrouping;
		}

		public bool Execute()
		{
			_Index = _Chart.CategoryGroupings.IndexOf(_CategoryGrouping);
			if (_Index < 0)
			{
				return false;
			}
			_Chart.RemoveCategoryGrouping(_CategoryGrouping);
			if (LOGGER.IsInfoEnabled)
			{
				LOGGER.Info("On Execute: category grouping " + _Index + " removed from " + _Chart.Name);
			}
			return true;
		}

		public bool Unexecute()
		{
			((IInternalCollection<CategoryGrouping>)_Chart.CategoryGroupings).Insert(_Index, _CategoryGrouping);
			if (LOGGER.IsInfoEnabled)
			{
				LOGGER.Info("On Unexecute: category grouping put back into " + _Chart.Name + " at " + _Index);
			}
			return true;
		}
	}
}
