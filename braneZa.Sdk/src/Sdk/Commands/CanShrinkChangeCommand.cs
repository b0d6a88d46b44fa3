/*
 * An undoable command that toggles a textbox's CanShrink flag. CreateCommand records the flag's
 * present value as the value to restore. Execute applies the requested value and Unexecute puts
 * the recorded one back. Both log at Info level and report success unconditionally.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// This command allows user to set "CanShrink" of Textbox.
	/// This command will be created only if the value being set is DIFFERENT than what is already there.
	/// </summary>
	public class CanShrinkChangeCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(CanShrinkChangeCommand));

		private Textbox _TextBox;
		private bool _oldValue;
		private bool _newValue;

		/// <summary>
		/// The restore value comes from textBox.CanShrink at the moment the command is built. A
		/// later Unexecute therefore returns the flag to that moment's state, whatever happened in
		/// between.
		/// </summary>
		private CanShrinkChangeCommand(Textbox textBox, bool newValue)
			: this(textBox, newValue, textBox.CanShrink)
		{
		}

		private CanShrinkChangeCommand(Textbox textBox, bool newValue, bool oldValue)
		{
			_TextBox = textBox;
			_oldValue = oldValue;
			_newValue = newValue;
		}

		public static CanShrinkChangeCommand CreateCommand(Textbox textbox, bool newValue)
		{
			return new CanShrinkChangeCommand(textbox, newValue);
		}

		#region IUndoableCommand Members

		/// <summary>
		/// There is no guard against running this before Execute; that would simply write the
		/// construction-time value.
		/// </summary>
		public bool Unexecute()
		{
			_TextBox.CanShrink = _oldValue;
			if (LOGGER.IsInfoEnabled)
				LOGGER.Info("On Unexecute: Textbox "
				            + _TextBox.Name
				            + "'s CanShrink is changed from "
				            + _newValue.ToString()
				            + " back to "
				            + _oldValue.ToString());

			return true;
		}

		public bool Execute()
		{
			_TextBox.CanShrink = _newValue;
			if (LOGGER.IsInfoEnabled)
				LOGGER.Info("On Execute: Textbox "
				            + _TextBox.Name
				            + "'s CanShrink is changed from "
				            + _oldValue.ToString()
				            + " to "
				            + _newValue.ToString());

			return true;
		}

		#endregion
	}
}
