using System;
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the chart's 3D DrawingStyle. The previous style is captured at
	/// construction time.
	/// </summary>
	public class ThreeDDrawingStyleChangeCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(ThreeDDrawingStyleChangeCommand));

		private readonly Chart _ChartItem;
		private DrawingStyle _OldValue;
		private DrawingStyle? _NewValue;

		#region Default constructor not allowed
		private ThreeDDrawingStyleChangeCommand()
		{
		}
		#endregion

		/// <summary>
		/// Initializes a new instance of the ThreeDDrawingStyleChangeCommand class.
		/// </summary>
		/// <param name="item">The associated ChartItem</param>
		public ThreeDDrawingStyleChangeCommand(Chart item)
		{
			_ChartItem = item;
			// Snapshot restored by Unexecute, whether or not Execute applied a new style.
			_OldValue = _ChartItem.ThreeDProperties.DrawingStyle;
		}

		/// <summary>
		/// The ThreeDProperties DrawingStyle value to set to
		/// </summary>
		public DrawingStyle NewDrawingStyle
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
			_ChartItem.ThreeDProperties.DrawingStyle = _OldValue;
			// The style is reset first and unconditionally. Logging only reports a style that
			// differed.
			if (_NewValue.HasValue == true)
			{
				if (_NewValue.Value.Equals(_OldValue) == false)
				{
					if (LOGGER.IsInfoEnabled == true)
					{
						LOGGER.Info("On Unexecute: " + _ChartItem.ToString() + " - " + _ChartItem.Name + "'s ThreeDProperties DrawingStyle has changed from " + _NewValue.Value + " back to " + _OldValue);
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
			// An unset or identical style is reported as false and leaves the chart unchanged.
			if (_NewValue.HasValue == true)
			{
				if (_NewValue.Value.Equals(_OldValue) == false)
				{
					_ChartItem.ThreeDProperties.DrawingStyle = _NewValue.Value;
					if (LOGGER.IsInfoEnabled == true)
					{
						LOGGER.Info("On Execute: " + _ChartItem.ToString() + " - " + _ChartItem.Name + "'s ThreeDProperties DrawingStyle has changed from " + _OldValue + " to " + _NewValue.Value);
					}
					return true;
				}
			}
			return false;
		}
	}
}
