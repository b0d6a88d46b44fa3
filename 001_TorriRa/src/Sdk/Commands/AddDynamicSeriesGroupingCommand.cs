using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command that adds a dynamic series grouping to a chart. The grouping is made on the
	/// first run; undo takes it out and redo puts the same grouping back.
	/// </summary>
	public class AddDynamicSeriesGroupingCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(AddDynamicSeriesGroupingCommand));

		private readonly Chart _Chart;
		private readonly string _GroupingName;
		private readonly Expression _GroupExpression;
		private readonly string _Label;
		private SeriesGrouping _NewSeriesGrouping;
		private bool _IsExecuted;

		public AddDynamicSeriesGroupingCommand(Chart chart, string groupingName, Expression groupExpression, string label)
		{
			_Chart = chart;
			_GroupingName = groupingName;
			_GroupExpression = groupExpression;
			_Label = label;
		}

		/// <summary>
		/// The grouping the command added, or null before it first ran.
		/// </summary>
		public SeriesGrouping NewSeriesGrouping
		{
			get { return _NewSeriesGrouping; }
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
			if (_NewSeriesGrouping == null)
			{
				_NewSeriesGrouping = _Chart.AddSeriesGrouping(_GroupingName, _GroupExpression, _Label);
			}
			else
			{
				_Chart.AddSeriesGrouping(_NewSeriesGrouping);
			}
			_IsExecuted = true;
			if (LOGGER.IsInfoEnabled)
			{
				LOGGER.Info("On Execute: series grouping " + _GroupingName + " added to " + _Chart.Name);
			}
			return true;
		}

		public bool Unexecute()
		{
			if (!_IsExecuted)
			{
				return false;
			}
			_Chart.RemoveSeriesGrouping(_NewSeriesGrouping);
			_IsExecuted = false;
			if (LOGGER.IsInfoEnabled)
			{
				LOGGER.Info("On Unexecute: series grouping " + _GroupingName + " removed from " + _Chart.Name);
			}
			return true;
		}
	}
}
