using System;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for a chart's type and subtype, changed together. The values to restore
	/// are read in the constructor; a part left unset keeps its current value.
	/// </summary>
	public class ChartTypeChangeCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(ChartTypeChangeCommand));

		private readonly Chart _ChartItem;
		private readonly ChartType _OldType;
		private readonly ChartSubtype _OldSubtype;
		private ChartType? _NewType;
		private ChartSubtype? _NewSubtype;

		/// <summary>
		/// Initializes a new instance of the ChartTypeChangeCommand class.
		/// </summary>
		/// <param name="item">The associated chart</param>
		public ChartTypeChangeCommand(Chart item)
		{
			_ChartItem = item;
			_OldType = _ChartItem.Type;
			_OldSubtype = _ChartItem.Subtype;
		}

		/// <summary>
		/// The chart type to set to
		/// </summary>
		public ChartType NewChartType
		{
			set { _NewType = value; }
		}

		/// <summary>
		/// The chart subtype to set to
		/// </summary>
		public ChartSubtype NewChartSubtype
		{
			set { _NewSubtype = value; }
		}

		/// <summary>
		/// Implementation of IUndoableCommand
		/// </summary>
		/// <returns>true if the type or the subtype changed, false otherwise</returns>
		public bool Execute()
		{
			ChartType newType = _NewType ?? _OldType;
			ChartSubtype newSubtype = _NewSubtype ?? _OldSubtype;
			if (newType == _OldType && newSubtype == _OldSubtype)
			{
				return false;
			}
			_ChartItem.Type = newType;
			_ChartItem.Subtype = newSubtype;
			if (LOGGER.IsInfoEnabled)
			{
				LOGGER.Info("On Execute: " + _ChartItem.Name + "'s type has changed from " + _OldType + "/" + _OldSubtype + " to " + newType + "/" + newSubtype);
			}
			return true;
		}

		/// <summary>
		/// Implementation of IUndoableCommand
		/// </summary>
		/// <returns>returns true</returns>
		public bool Unexecute()
		{
			_ChartItem.Type = _OldType;
			_ChartItem.Subtype = _OldSubtype;
			if (LOGGER.IsInfoEnabled)
			{
				LOGGER.Info("On Unexecute: " + _ChartItem.Name + "'s type has changed back to " + _OldType + "/" + _OldSubtype);
			}
			return true;
		}
	}
}
