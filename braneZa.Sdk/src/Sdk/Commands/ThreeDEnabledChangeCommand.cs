using System;
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command that switches a chart's 3D Enabled flag. The value to restore is read when
	/// the command is constructed, not when it is executed.
	/// </summary>
	public class ThreeDEnabledChangeCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(ThreeDEnabledChangeCommand));

		private readonly Chart _ChartItem;
		private bool _OldValue;
		private bool? _NewValue;

		#region Default constructor not allowed
		private ThreeDEnabledChangeCommand()
		{
		}
		#endregion

		/// <summary>
		/// Initializes a new instance of the ThreeDEnabledChangeCommand class.
		/// </summary>
		/// <param name="item">The associated ChartItem</param>
		public ThreeDEnabledChangeCommand(Chart item)
		{
			_ChartItem = item;
			// The old value is captured here, so it reflects the chart as it was when the command
			// was built. Changes made between construction and Execute are overwritten by
			// Unexecute.
			_OldValue = _ChartItem.ThreeDProperties.Enabled;
		}

		/// <summary>
		/// The ThreeDProperties Enabled value to set to
		/// </summary>
		public bool NewThreeDEnabled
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
			_ChartItem.ThreeDProperties.Enabled = _OldValue;
			// Unexecute always writes the old value back. The log entry is written only when a new
			// value was set and it differs from the old one.
			if (_NewValue.HasValue)
			{
				if (_NewValue.Value.Equals(_OldValue) == false)
				{
					if (LOGGER.IsInfoEnabled == true)
					{
						LOGGER.Info("On Unexecute: " + _ChartItem.ToString() + " - " + _ChartItem.Name + "'s ThreeDProperties Enabled has changed from " + _NewValue.Value + " back to " + _OldValue);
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
			// Returns false, and leaves the chart untouched, when no new value was assigned or the
			// new value equals the captured old value. Callers can use this to skip recording a
			// no-op.
			if (_NewValue.HasValue)
			{
				if (_NewValue.Value.Equals(_OldValue) == false)
				{
					_ChartItem.ThreeDProperties.Enabled = _NewValue.Value;
					if (LOGGER.IsInfoEnabled == true)
					{
						LOGGER.Info("On Execute: " + _ChartItem.ToString() + " - " + _ChartItem.Name + "'s ThreeDProperties Enabled has changed from " + _OldValue + " to " + _NewValue.Value);
					}
					return true;
				}
			}
			return false;
		}
	}
}
