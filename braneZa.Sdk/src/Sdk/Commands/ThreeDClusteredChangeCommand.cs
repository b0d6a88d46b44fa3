using System;
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the chart's 3D Clustered flag. The value to restore is read when the
	/// command is created.
	/// </summary>
	public class ThreeDClusteredChangeCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(ThreeDClusteredChangeCommand));

		private readonly Chart _ChartItem;
		private bool _OldValue;
		private bool? _NewValue;

		#region Default constructor not allowed
		private ThreeDClusteredChangeCommand()
		{
		}
		#endregion

		/// <summary>
		/// Initializes a new instance of the ThreeDClusteredChangeCommand class.
		/// </summary>
		/// <param name="item">The associated ChartItem</param>
		public ThreeDClusteredChangeCommand(Chart item)
		{
			_ChartItem = item;
			// Captured once. Unexecute writes it back even if Execute returned false.
			_OldValue = _ChartItem.ThreeDProperties.Clustered;
		}

		/// <summary>
		/// The ThreeDProperties Clustered value to set to
		/// </summary>
		public bool NewClustered
		{
			set
			{
				_NewValue = value;
			}
		}

		/// <summary>
		/// Implementation of IUndoableCommand
		/// </summary>
		/// <returns>returns true</returns>
		public bool Unexecute()
		{
			_ChartItem.ThreeDProperties.Clustered = _OldValue;
			// The flag is always restored. The log line requires a differing new value.
			if (_NewValue.HasValue)
			{
				if (_NewValue.Value.Equals(_OldValue) == false)
				{
					if (LOGGER.IsInfoEnabled == true)
					{
						LOGGER.Info("On Unexecute: " + _ChartItem.ToString() + " - " + _ChartItem.Name + "'s ThreeDProperties Clustered has changed from " + _NewValue.Value + " back to " + _OldValue);
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Implementation of IUndoableCommand
		/// </summary>
		/// <returns>
		/// true if execution was successful, 
		/// false otherwise
		/// </returns>
		public bool Execute()
		{
			// Returns false without touching the chart when NewClustered is unset or equals the
			// old flag.
			if (_NewValue.HasValue)
			{
				if (_NewValue.Value.Equals(_OldValue) == false)
				{
					_ChartItem.ThreeDProperties.Clustered = _NewValue.Value;
					if (LOGGER.IsInfoEnabled == true)
					{
						LOGGER.Info("On Execute: " + _ChartItem.ToString() + " - " + _ChartItem.Name + "'s ThreeDProperties Clustered has changed from " + _OldValue + " to " + _NewValue.Value);
					}
					return true;
				}
			}
			return false;
		}
	}
}
