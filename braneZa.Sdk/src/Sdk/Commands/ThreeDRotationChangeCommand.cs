using System;
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the chart's 3D Rotation value. The value to restore is read in the
	/// constructor.
	/// </summary>
	public class ThreeDRotationChangeCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(ThreeDRotationChangeCommand));

		private readonly Chart _ChartItem;
		private int _OldValue;
		private int? _NewValue;

		#region Default constructor not allowed
		private ThreeDRotationChangeCommand()
		{
		}
		#endregion

		/// <summary>
		/// Initializes a new instance of the ThreeDRotationChangeCommand class.
		/// </summary>
		/// <param name="item">The associated ChartItem</param>
		public ThreeDRotationChangeCommand(Chart item)
		{
			_ChartItem = item;
			// Snapshot used by Unexecute. Later edits to Rotation made outside this command are
			// lost on undo.
			_OldValue = _ChartItem.ThreeDProperties.Rotation;
		}

		/// <summary>
		/// The ThreeDProperties Rotation value to set to
		/// </summary>
		public int NewRotation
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
			_ChartItem.ThreeDProperties.Rotation = _OldValue;
			// Rotation is reset to the snapshot regardless. Logging requires a differing new
			// value.
			if (_NewValue.HasValue)
			{
				if (_NewValue.Value.Equals(_OldValue) == false)
				{
					if (LOGGER.IsInfoEnabled == true)
					{
						LOGGER.Info("On Unexecute: " + _ChartItem.ToString() + " - " + _ChartItem.Name + "'s ThreeDProperties Rotation has changed from " + _NewValue.Value + " back to " + _OldValue);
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
			// Returns true only when a new, different rotation was applied. Otherwise the chart is
			// left as is.
			if (_NewValue.HasValue)
			{
				if (_NewValue.Value.Equals(_OldValue) == false)
				{
					_ChartItem.ThreeDProperties.Rotation = _NewValue.Value;
					if (LOGGER.IsInfoEnabled == true)
					{
						LOGGER.Info("On Execute: " + _ChartItem.ToString() + " - " + _ChartItem.Name + "'s ThreeDProperties Rotation has changed from " + _OldValue + " to " + _NewValue.Value);
					}
					return true;
				}
			}
			return false;
		}
	}
}
