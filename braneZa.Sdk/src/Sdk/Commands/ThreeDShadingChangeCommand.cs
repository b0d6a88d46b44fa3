using System;
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the chart's 3D Shading mode. The old mode is read when the command is
	/// constructed.
	/// </summary>
	public class ThreeDShadingChangeCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(ThreeDShadingChangeCommand));

		private readonly Chart _ChartItem;
		private Shading _OldValue;
		private Shading? _NewValue;

		#region Default constructor not allowed
		private ThreeDShadingChangeCommand()
		{
		}
		#endregion

		/// <summary>
		/// Initializes a new instance of the ThreeDShadingChangeCommand class.
		/// </summary>
		/// <param name="item">The associated ChartItem</param>
		public ThreeDShadingChangeCommand(Chart item)
		{
			_ChartItem = item;
			// Captured once. Unexecute restores this mode even when Execute made no change.
			_OldValue = _ChartItem.ThreeDProperties.Shading;
		}

		/// <summary>
		/// The ThreeDProperties Shading value to set to
		/// </summary>
		public Shading NewShading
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
			_ChartItem.ThreeDProperties.Shading = _OldValue;
			// Shading is always set back. Logging needs NewShading to have been set to a different
			// mode.
			if (_NewValue.HasValue == true)
			{
				if (_NewValue.Value.Equals(_OldValue) == false)
				{
					if (LOGGER.IsInfoEnabled == true)
					{
						LOGGER.Info("On Unexecute: " + _ChartItem.ToString() + " - " + _ChartItem.Name + "'s ThreeDProperties Shading has changed from " + _NewValue.Value + " back to " + _OldValue);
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
			// No assignment, and a false result, when NewShading is unset or equal to the captured
			// mode.
			if (_NewValue.HasValue == true)
			{
				if (_NewValue.Value.Equals(_OldValue) == false)
				{
					_ChartItem.ThreeDProperties.Shading = _NewValue.Value;
					if (LOGGER.IsInfoEnabled == true)
					{
						LOGGER.Info("On Execute: " + _ChartItem.ToString() + " - " + _ChartItem.Name + "'s ThreeDProperties Shading has changed from " + _OldValue + " to " + _NewValue.Value);
					}
					return true;
				}
			}
			return false;
		}
	}
}
