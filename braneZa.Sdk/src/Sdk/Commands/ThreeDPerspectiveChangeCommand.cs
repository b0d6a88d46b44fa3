using System;
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the chart's 3D Perspective value. The previous value is taken from the
	/// chart when the command is created.
	/// </summary>
	public class ThreeDPerspectiveChangeCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(ThreeDPerspectiveChangeCommand));

		private readonly Chart _ChartItem;
		private int _OldValue;
		private int? _NewValue;

		#region Default constructor not allowed
		private ThreeDPerspectiveChangeCommand()
		{
		}
		#endregion

		/// <summary>
		/// Initializes a new instance of the ThreeDPerspectiveChangeCommand class.
		/// </summary>
		/// <param name="item">The associated ChartItem</param>
		public ThreeDPerspectiveChangeCommand(Chart item)
		{
			_ChartItem = item;
			// Captured once. Unexecute writes this value back even if Execute returned false.
			_OldValue = _ChartItem.ThreeDProperties.Perspective;
		}

		/// <summary>
		/// The ThreeDProperties Perspective value to set to
		/// </summary>
		public int NewPerspective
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
			_ChartItem.ThreeDProperties.Perspective = _OldValue;
			// Restoring happens first and always. The message is logged only for a real change.
			if (_NewValue.HasValue)
			{
				if (_NewValue.Value.Equals(_OldValue) == false)
				{
					if (LOGGER.IsInfoEnabled == true)
					{
						LOGGER.Info("On Unexecute: " + _ChartItem.ToString() + " - " + _ChartItem.Name + "'s ThreeDProperties Perspective has changed from " + _NewValue.Value + " back to " + _OldValue);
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
			// Without NewPerspective, or with a value equal to the old one, nothing is written and
			// false is returned.
			if (_NewValue.HasValue)
			{
				if (_NewValue.Value.Equals(_OldValue) == false)
				{
					_ChartItem.ThreeDProperties.Perspective = _NewValue.Value;
					if (LOGGER.IsInfoEnabled == true)
					{
						LOGGER.Info("On Execute: " + _ChartItem.ToString() + " - " + _ChartItem.Name + "'s ThreeDProperties Perspective has changed from " + _OldValue + " to " + _NewValue.Value);
					}
					return true;
				}
			}
			return false;
		}
	}
}
