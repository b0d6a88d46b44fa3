using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command that removes a static series (its label and its chart series) from a chart;
	/// undo puts it back at the same position.
	/// </summary>
	public class RemoveChartStaticSeriesCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(RemoveChartStaticSeriesCommand));

		private readonly Chart _Chart;
		private readonly ChartSeries _ChartSeries;
		private ChartStaticMember _RemovedMember;

		public RemoveChartStaticSeriesCommand(Chart chart, ChartSeries chartSeries)
		{
			_Chart = chart;
			_ChartSeries = chartSeries;
		}

		public bool Execute()
		{
			int index = _Chart.ChartData.IndexOf(_ChartSeries);
			if (index < 0)
			{
				return false;
			}
			_RemovedMember = _Chart.RemoveStaticSeriesMember(index);
			if (LOGGER.IsInfoEnabled)
			{
				LOGGER.Info("On Execute: static series " + index + " removed from " + _Chart.Name);
			}
			return true;
		}

		public bool Unexecute()
		{
			int index = _Chart.AddStaticSeriesMember(_RemovedMember);
			if (LOGGER.IsInfoEnabled)
			{
				LOGGER.Info("On Unexecute: static series put back into " + _Chart.Name + " at " + index);
			}
			return true;
		}
	}
}
