using System;
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the chart's 3D WallThickness value. The value to restore is captured in
	/// the constructor.
	/// </summary>
	public class ThreeDWallThicknessChangeCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(ThreeDWallThicknessChangeCommand));

		private readonly Chart _ChartItem;
		private int _OldValue;
		private int? _NewValue;

		#region Default constructor not allowed
		private ThreeDWallThicknessChangeCommand()
		{
		}
		#endregion

		/// <summary>
		/// Initializes a new instance of the ThreeDWallThicknessChangeCommand class.
		/// </summary>
		/// <param name="item">The associated ChartItem</param>
		public ThreeDWallThicknessChangeCommand(Chart item)
		{
			_ChartItem = item;
			// Snapshot of the thickness. Undo writes this back unconditionally.
			_OldValue = _ChartItem.ThreeDProperties.WallThickness;
		}

		/// <summary>
		/// The ThreeDProperties WallThickness value to set to
		/// </summary>
		public int NewWallThickness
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
			_ChartItem.ThreeDProperties.WallThickness = _OldValue;
			// Restoration always occurs. The info message is written only for an actual change.
			if (_NewValue.HasValue)
			{
				if (_NewValue.Value.Equals(_OldValue) == false)
				{
					if (LOGGER.IsInfoEnabled == true)
					{
						LOGGER.Info("On Unexecute: " + _ChartItem.ToString() + " - " + _ChartItem.Name + "'s ThreeDProperties WallThickness has changed from " + _NewValue.Value + " back to " + _OldValue);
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
			// False, with no write, when NewWallThickness was never set or equals the snapshot.
			if (_NewValue.HasValue)
			{
				if (_NewValue.Value.Equals(_OldValue) == false)
				{
					_ChartItem.ThreeDProperties.WallThickness = _NewValue.Value;
					if (LOGGER.IsInfoEnabled == true)
					{
						LOGGER.Info("On Execute: " + _ChartItem.ToString() + " - " + _ChartItem.Name + "'s ThreeDProperties WallThickness has changed from " + _OldValue + " to " + _NewValue.Value);
					}
					return true;
				}
			}
			return false;
		}
	}
}
