using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command that removes a grouping from a chart; undo puts it back at its position.
	/// </summary>
	public abstract class RemoveChartGroupingCommand<T> : IUndoableCommand where T : IReportLink
	{
		private readonly ILogger _Logger;
		private readonly string _Kind;
		private readonly T _Grouping;
		private int _Index = -1;

		protected RemoveChartGroupingCommand(Chart chart, string kind, T grouping)
		{
			_Logger = SDK.GetLogger(GetType());
			Chart = chart;
			_Kind = kind;
			_Grouping = grouping;
		}

		protected Chart Chart { get; }

		/// <summary>The chart's groupings of this kind.</summary>
		protected abstract RDLReadOnlyCollection<T> Groupings { get; }

		/// <summary>Removes the grouping through the chart.</summary>
		protected abstract void RemoveFromChart(T grouping);

		public bool Execute()
		{
			_Index = Groupings.IndexOf(_Grouping);
			if (_Index < 0)
			{
				return false;
			}
			RemoveFromChart(_Grouping);
			if (_Logger.IsInfoEnabled)
			{
				_Logger.Info("On Execute: " + _Kind + " grouping " + _Index + " removed from " + Chart.Name);
			}
			return true;
		}

		public bool Unexecute()
		{
			((IInternalCollection<T>)Groupings).Insert(_Index, _Grouping);
			if (_Logger.IsInfoEnabled)
			{
				_Logger.Info("On Unexecute: " + _Kind + " grouping put back into " + Chart.Name + " at " + _Index);
			}
			return true;
		}
	}
}
