using System;
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the chart's 3D Inclination value. The previous value is captured at
	/// construction.
	/// </summary>
	public class ThreeDInclinationChangeCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(ThreeDInclinationChangeCommand));

		private readonly Chart _ChartItem;
		private int _OldValue;
		private int? _NewValue;

		#region Default constructor not allowed
		private ThreeDInclinationChangeCommand()
		{
		}
		#endregion

		/// <summary>
		/// Initializes a new instance of the ThreeDInclinationChangeCommand class.
		/// </summary>
		/// <param name="item">The associated ChartItem</param>
		public ThreeDInclinationChangeCommand(Chart item)
		{
			_ChartItem = item;
			// This snapshot is what Unexecute writes back, independent of whether Execute changed
			// anything.
			_OldValue = _ChartItem.ThreeDProperties.Inclination;
		}

		/// <summary>
		/// The ThreeDProperties Inclination value to set to
		/// </summary>
		public int NewInclination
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
			_ChartItem.ThreeDProperties.Inclination = _OldValue;
			// The restore is unconditional. The log line appears only when the requested value
			// differed from the snapshot.
			if (_NewValue.HasValue)
			{
				if (_NewValue.Value.Equals(_OldValue) == false)
				{
					if (LOGGER.IsInfoEnabled == true)
					{
						LOGGER.Info("On Unexecute: " + _ChartItem.ToString() + " - " + _ChartItem.Name + "'s ThreeDProperties Inclination has changed from " + _NewValue.Value + " back to " + _OldValue);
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
			// An unset or identical inclination leaves the chart untouched and returns false.
			if (_NewValue.HasValue)
			{
				if (_NewValue.Value.Equals(_OldValue) == false)
				{
					_ChartItem.ThreeDProperties.Inclination = _NewValue.Value;
					if (LOGGER.IsInfoEnabled == true)
					{
						LOGGER.Info("On Execute: " + _ChartItem.ToString() + " - " + _ChartItem.Name + "'s ThreeDProperties Inclination has changed from " + _OldValue + " to " + _NewValue.Value);
					}
					return true;
				}
			}
			return false;
		}
	}
}
