using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command that swaps two dynamic series groupings of a chart. The indexes count the
	/// dynamic groupings only, in their order in the chart; a static grouping among them is
	/// skipped.
	/// </summary>
	public class DynamicSeriesSwapCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(DynamicSeriesSwapCommand));

		private readonly Chart _Chart;
		private readonly int _Index1;
		private readonly int _Index2;

		public DynamicSeriesSwapCommand(Chart chart, int dynamicIndex1, int dynamicIndex2)
		{
			_Chart = chart;
			_Index1 = dynamicIndex1;
			_Index2 = dynamicIndex2;
		}

		public bool Execute()
		{
			return Swap();
		}

		public bool Unexecute()
		{
			return Swap();
		}

		private bool Swap()
		{
			int index1 = ToGroupingIndex(_Index1);
			int index2 = ToGroupingIndex(_Index2);
			if (index1 < 0 || index2 < 0 || index1 == index2)
			{
				return false;
			}
			((IInternalCollection<SeriesGrouping>)_Chart.SeriesGroupings).Swap(index1, index2);
			if (LOGGER.IsInfoEnabled)
			{
				LOGGER.Info(_Chart.Name + ": dynamic series groupings " + _Index1 + " and " + _Index2 + " swapped");
			}
			return true;
		}

		/// <summary>
		/// Position in the chart's groupings of the dynamicIndex-th dynamic grouping, or -1.
		/// </summary>
		private int ToGroupingIndex(int dynamicIndex)
		{
			int dynamicCount = 0;
			for (int i = 0; i < _Chart.SeriesGroupings.Count; i++)
			{
				if (_Chart.SeriesGroupings[i].DynamicSeries == null)
					continue;
				if (dynamicCount == dynamicIndex)
					return i;
				dynamicCount++;
			}
			return -1;
		}
	}
}
