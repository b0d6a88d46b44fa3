using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command that removes a series grouping from a chart; undo puts it back at its
	/// position.
	/// </summary>
	public class RemoveSeriesGroupingCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(RemoveSeriesGroupingCommand));

		private readonly Chart _Chart;
		private readonly SeriesGrouping _SeriesGrouping;
		private int _Index = -1;

		public RemoveSeriesGroupingCommand(Chart chart, SeriesGrouping seriesGrouping)
		{
			_Chart = chart;
			_SeriesGrouping = seriesGrouping;
		}

		public bool Execute()
		{
			_Index = _Chart.SeriesGroupings.IndexOf(_SeriesGrouping);
			if (_Index < 0)
			{
				return false;
			}
			_Chart.RemoveSeriesGrouping(_SeriesGrouping);
			if (LOGGER.IsInfoEnabled)
			{
				LOGGER.Info("On Execute: series grouping " + _Index + " removed from " + _Chart.Name);
			}
			return true;
		}

		public bool Unexecute()
		{
			((IInternalCollection<SeriesGrouping>)_Chart.SeriesGroupings).Insert(_Index, _SeriesGrouping);
			if (LOGGER.IsInfoEnabled)
			{
				LOGGER.Info("On Unexecute: series grouping put back into " + _Chart.Name + " at " + _Index);
			}
			return true;
		}
	}
}
