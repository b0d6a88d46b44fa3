/*
 * An undoable command that replaces a report item's tooltip expression source and restores the
 * previous source on undo. Both steps are logged at Info level.
 */
using System;
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
	public class TooltipChangeCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(TooltipChangeCommand));

		private ReportItem _RdlObject;
		private String _newTooltip;
		private String _oldTooltip;

		public TooltipChangeCommand(ReportItem RdlObject, String newTooltip)
		{
			_RdlObject = RdlObject;
			_newTooltip = newTooltip;
		}

		#region IUndoableCommand Members

		/// <summary>
		/// Depends on Execute having run first; until then _oldTooltip is still null, and that null
		/// is what gets passed on.
		/// </summary>
		public bool Unexecute()
		{
			_RdlObject.ToolTip.SetSourceAndValidate(_oldTooltip);
			if (LOGGER.IsInfoEnabled)
				LOGGER.Info("On Unexecute: " + _RdlObject.ToString() + " - " + _RdlObject.Name + "'s toottip is changed from "
				            + _newTooltip + " back to " + _oldTooltip);

			return true;
		}

		public bool Execute()
		{
			// Captured on every Execute, so a redo after an undo records the source as it stands
			// at that point.
			_oldTooltip = _RdlObject.ToolTip.Source;
			_RdlObject.ToolTip.SetSourceAndValidate(_newTooltip);
			if (LOGGER.IsInfoEnabled)
				LOGGER.Info("On Execute: " + _RdlObject.ToString() + " - " + _RdlObject.Name + "'s toottip is changed from "
				            + _oldTooltip + " to " + _newTooltip);

			return true;
		}

		#endregion
	}
}
