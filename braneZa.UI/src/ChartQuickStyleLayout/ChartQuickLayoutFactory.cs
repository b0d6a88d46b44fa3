/*
 * Hands out ChartQuickLayout instances, building each chart type and layout number pair once and
 * returning the same cached instance on later calls. The cache is a static two-level dictionary
 * keyed first by chart type, then by layout number.
 */
using System.Collections.Generic;
using System.Collections;
using TorriRa.Logging;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;


namespace TorriRa.UI.ChartQuickStyleLayout
{
	internal sealed class ChartQuickLayoutFactory
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(ChartQuickLayoutFactory));

		static IDictionary<TorriRa.BusinessLayer.Report.ChartType, IDictionary<int, IChartQuickLayout>> _ChartQuickLayoutPool;

		static ChartQuickLayoutFactory()
		{
			_ChartQuickLayoutPool = new Dictionary<TorriRa.BusinessLayer.Report.ChartType, IDictionary<int, IChartQuickLayout>>();
		}

		public static IChartQuickLayout GetChartQuickLayout(TorriRa.BusinessLayer.Report.ChartType chartType, int layoutNumber)
		{
			if (_ChartQuickLayoutPool.ContainsKey(chartType))
			{
				IDictionary<int, IChartQuickLayout> layoutPool = _ChartQuickLayoutPool[chartType];
				if (layoutPool.ContainsKey(layoutNumber))
				{
					return layoutPool[layoutNumber];
				}

				// Numbers outside 1 to 5 each get their own cache entry, even though they share
				// the default table.
				IChartQuickLayout layout = new ChartQuickLayout(chartType, layoutNumber);
				layoutPool.Add(layoutNumber, layout);

				return layout;
			}
			else
			{
				IDictionary<int, IChartQuickLayout> newPool = new Dictionary<int, IChartQuickLayout>();
				_ChartQuickLayoutPool.Add(chartType, newPool);

				IChartQuickLayout newLayout = new ChartQuickLayout(chartType, layoutNumber);
				newPool.Add(layoutNumber, newLayout);

				return newLayout;
			}
		}
	}
}
