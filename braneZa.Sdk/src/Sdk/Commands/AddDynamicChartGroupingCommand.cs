using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command that adds a dynamic grouping to a chart. The grouping is made on the first
	/// run; undo takes it out and redo puts the same grouping back.
	/// </summary>
	public abstract class AddDynamicChartGroupingCommand<T> : IUndoableCommand where T : class
	{
		private readonly ILogger _Logger;
		private readonly string _Kind;
		private readonly string _GroupingName;
		private readonly Expression _GroupExpression;
		private readonly string _Label;
		private T _NewGrouping;
		private bool _IsExecuted;

		protected AddDynamicChartGroupingCommand(Chart chart, string kind, string groupingName, Expression groupExpression, string label)
		{
			_Logger = SDK.GetLogger(GetType());
			Chart = chart;
			_Kind = kind;
			_GroupingName = groupingName;
			_GroupExpression = groupExpression;
			_Label = label;
		}

		protected Chart Chart { get; }

		/// <summary>
		/// The grouping the command added, or null before it first ran.
		/// </summary>
		protected T NewGrouping
		{
			get { return _NewGrouping; }
		}

		public bool IsNotExcecuted
		{
			get { return !_IsExecuted; }
		}

		/// <summary>Makes a new grouping in the chart.</summary>
		protected abstract T AddToChart(string groupingName, Expression groupExpression, string label);

		/// <summary>Puts a grouping made before back into the chart.</summary>
		protected abstract void AddToChart(T grouping);

		protected abstract void RemoveFromChart(T grouping);

		public bool Execute()
		{
			if (_IsExecuted)
			{
				return false;
			}
			if (_NewGrouping == null)
			{
				_NewGrouping = AddToChart(_GroupingName, _GroupExpression, _Label);
			}
			else
			{
				AddToChart(_NewGrouping);
			}
			_IsExecuted = true;
			if (_Logger.IsInfoEnabled)
			{
				_Logger.Info("On Execute: " + _Kind + " grouping " + _GroupingName + " added to " + Chart.Name);
			}
			return true;
		}

		public bool Unexecute()
		{
			if (!_IsExecuted)
			{
				return false;
			}
			RemoveFromChart(_NewGrouping);
			_IsExecuted = false;
			if (_Logger.IsInfoEnabled)
			{
				_Logger.Info("On Unexecute: " + _Kind + " grouping " + _GroupingName + " removed from " + Chart.Name);
			}
			return true;
		}
	}
}
