using System;
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the chart's 3D ProjectionMode. It follows the same
	/// capture-at-construction rule as the other 3D commands.
	/// </summary>
	public class ThreeDProjectionModeChangeCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(ThreeDProjectionModeChangeCommand));

		private readonly Chart _ChartItem;
		private ProjectionMode _OldValue;
		private ProjectionMode? _NewValue;

		#region Default constructor not allowed
		private ThreeDProjectionModeChangeCommand()
		{
		}
		#endregion

		/// <summary>
		/// Initializes a new instance of the ThreeDProjectionModeChangeCommand class.
		/// </summary>
		/// <param name="item">The associated ChartItem</param>
		public ThreeDProjectionModeChangeCommand(Chart item)
		{
			_ChartItem = item;
			// Snapshot of the mode at construction. Unexecute restores exactly this value,
			// whatever Execute did.
			_OldValue = _ChartItem.ThreeDProperties.ProjectionMode;
		}

		/// <summary>
		/// The ThreeDProperties ProjectionMode value to set to
		/// </summary>
		public ProjectionMode NewProjectionMode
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
			_ChartItem.ThreeDProperties.ProjectionMode = _OldValue;
			// The old mode is restored unconditionally. Logging happens only if a different mode
			// had been requested through NewProjectionMode.
			if (_NewValue.HasValue == true)
			{
				if (_NewValue.Value.Equals(_OldValue) == false)
				{
					if (LOGGER.IsInfoEnabled == true)
					{
						LOGGER.Info("On Unexecute: " + _ChartItem.ToString() + " - " + _ChartItem.Name + "'s ThreeDProperties ProjectionMode has changed from " + _NewValue.Value + " back to " + _OldValue);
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
			// A missing or unchanged mode yields false with no assignment, so setting the same
			// mode is reported as not executed.
			if (_NewValue.HasValue == true)
			{
				if (_NewValue.Value.Equals(_OldValue) == false)
				{
					_ChartItem.ThreeDProperties.ProjectionMode = _NewValue.Value;
					if (LOGGER.IsInfoEnabled == true)
					{
						LOGGER.Info("On Execute: " + _ChartItem.ToString() + " - " + _ChartItem.Name + "'s ThreeDProperties ProjectionMode has changed from " + _OldValue + " to " + _NewValue.Value);
					}
					return true;
				}
			}
			return false;
		}
	}
}
