using System.Collections.Generic;
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command that adds a static series (its label, and one chart series with the given
	/// data values in each data point) at the end of a chart. Undo takes it out again and redo puts
	/// the same series back.
	/// </summary>
	public class AddChartStaticSeriesCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(AddChartStaticSeriesCommand));

		private readonly Chart _Chart;
		private readonly string _Label;
		private readonly ICollection<string> _DataValues;
		private ChartStaticMember _RemovedMember;
		private int _Index = -1;

		public AddChartStaticSeriesCommand(Chart chart, string label, ICollection<string> dataValues)
		{
			_Chart = chart;
			_Label = label;
			_DataValues = dataValues;
		}

		public bool Execute()
		{
			// The first run creates the series; a redo re-inserts the one taken out by undo.
			_Index = _RemovedMember == null
				? _Chart.AddStaticSeriesMember(_Label, _DataValues)
				: _Chart.AddStaticSeriesMember(_RemovedMember);
			if (LOGGER.IsInfoEnabled)
			{
				LOGGER.Info("On Execute: static series " + _Label + " added to " + _Chart.Name + " at " + _Index);
			}
			return true;
		}

		public bool Unexecute()
		{
			_RemovedMember = _Chart.RemoveStaticSeriesMember(_Index);
			if (LOGGER.IsInfoEnabled)
			{
				LOGGER.Info("On Unexecute: static series " + _Label + " removed from " + _Chart.Name);
			}
			return true;
		}
	}
}
