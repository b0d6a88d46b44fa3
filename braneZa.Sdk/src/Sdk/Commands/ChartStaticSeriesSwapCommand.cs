using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command that swaps two static series of a chart: their labels and their chart
	/// series trade places together, so each label keeps its data.
	/// </summary>
	public class ChartStaticSeriesSwapCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(ChartStaticSeriesSwapCommand));

		private readonly Chart _Chart;
		private readonly int _Index1;
		private readonly int _Index2;

		public ChartStaticSeriesSwapCommand(Chart chart, int index1, int index2)
		{
			_Chart = chart;
			_Index1 = index1;
			_Index2 = index2;
		}

		public bool Execute()
		{
			if (_Index1 == _Index2)
			{
				return false;
			}
			Swap();
			return true;
		}

		public bool Unexecute()
		{
			Swap();
			return true;
		}

		private void Swap()
		{
			((IInternalCollection<StaticMember>)_Chart.StaticSeries).Swap(_Index1, _Index2);
			((IInternalCollection<ChartSeries>)_Chart.ChartData).Swap(_Index1, _Index2);
			if (LOGGER.IsInfoEnabled)
			{
				LOGGER.Info(_Chart.Name + ": static series " + _Index1 + " and " + _Index2 + " swapped");
			}
		}
	}
}
