using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command that adds a dynamic category grouping to a chart. The grouping is made on the
	/// first run; undo takes it out and redo puts the same grouping back.
	/// </summary>
	public class AddDynamicCategoryGroupingCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(AddDynamicCategoryGroupingCommand));

		private readonly Chart _Chart;
		private readonly string _GroupingName;
		private readonly Expression _GroupExpression;
		private readonly string _Label;
		private CategoryGrouping _NewCategoryGrouping;
		private bool _IsExecuted;

		public AddDynamicCategoryGroupingCommand(Chart chart, string groupingName, Expression groupExpression, string label)
		{
			_Chart = chart;
			_GroupingName = groupingName;
			_GroupExpression = groupExpression;
			_Label = label;
		}

		/// <summary>
		/// The grouping the command added, or null before it first ran.
		/// </summary>
		public CategoryGrouping NewCategoryGrouping
		{
			get { return _NewCategoryGrouping; }
		}

		public bool IsNotExcecuted
		{
			get { return !_IsExecuted; }
		}

		public bool Execute()
		{
			if (_IsExecuted)
			{
				return false;
			}
			if (_NewCategoryGrouping == null)
			{
				_NewCategoryGrouping = _Chart.AddCategoryGrouping(_GroupingName, _GroupExpression, _Label);
			}
			else
			{
				_Chart.AddCategoryGrouping(_NewCategoryGrouping);
			}
			_IsExecuted = true;
			if (LOGGER.IsInfoEnabled)
			{
				LOGGER.Info("On Execute: category grouping " + _GroupingName + " added to " + _Chart.Name);
			}
			return true;
		}

		public bool Unexecute()
		{
			if (!_IsExecuted)
			{
				return false;
			}
			_Chart.RemoveCategoryGrouping(_NewCategoryGrouping);
			_IsExecuted = false;
			if (LOGGER.IsInfoEnabled)
			{
				LOGGER.Info("On Unexecute: category grouping " + _GroupingName + " removed from " + _Chart.Name);
			}
			return true;
		}
	}
}
