using System;

using TorriRa.BusinessLayer;
using TorriRa.RDL;
using TorriRa.Logging;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// This command allows user to set "Value" of Textbox.
	/// This command will be created only if the value being set is DIFFERENT than what is already there.
	/// </summary>
	public class TextChangeCommand : IUndoableCommand, IAggregatableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(TextChangeCommand));

		private Textbox _TextBox;
		private String _oldText;
		private String _newText;
		// more properties
		private String _oldDisplayName;
		private ExpressionSubType _oldTextboxSubType;
		private ExpressionSubType? _newTextboxSubType = null;
		private bool _validate;
		private bool _mayAggregate;
		private bool _isExecuted;
		/// <summary>
		/// Set once old state is recorded, either by the first Execute or by aggregation, so a
		/// later Execute does not overwrite the earlier old state.
		/// </summary>
		private bool _hasBackedUpOldState;

		private TextChangeCommand (Textbox textBox, String newText, bool validate, bool mayAggregate, ExpressionSubType? newSubType)
		{
			_TextBox = textBox;
			_newText = newText;

			_newTextboxSubType = newSubType;
			_validate = validate;
			_mayAggregate = mayAggregate;
		}

		/// <summary>
		/// Returns null when the text equals the current source, so callers must handle a null
		/// command.
		/// </summary>
		public static IUndoableCommand CreateCommand (Textbox textbox, String newText)
		{
			return CreateCommand(textbox, newText, true);
		}

		/// <summary>
		/// Creates the command object.
		/// </summary>
		/// <param name="textbox">The textbox whose value is to be set.</param>
		/// <param name="newText">The text to be set as value.</param>
		/// <param name="validate">whether the source should be validated.</param>
		/// <returns></returns>
		public static IUndoableCommand CreateCommand(Textbox textbox, string newText, bool validate)
		{
			// The comparison is culture-sensitive and case-sensitive; an identical text yields
			// null instead of a command.
			if (string.Equals(textbox.Value.Source, newText, StringComparison.CurrentCulture))
				return null;

			return new TextChangeCommand(textbox, newText, validate, true, null);
		}

		/// <summary>
		/// Creates the command object for a textbox with a new sub-type
		/// </summary>
		/// <param name="textbox">The textbox whose value is to be set.</param>
		/// <param name="newText">The text to be set as value.</param>
		/// <param name="newSubType">The new textbox sub type.</param>
		/// <returns></returns>
		public static IUndoableCommand CreateCommand(Textbox textbox, string newText, ExpressionSubType newSubType)
		{
			if (string.Equals(textbox.Value.Source, newText, StringComparison.CurrentCulture))
				return null;

			return new TextChangeCommand(textbox, newText, true, true, newSubType);
		}

		/// <summary>
		/// Creates the command object for a textbox that may not be aggregated
		/// </summary>
		/// <param name="textbox">The textbox whose value is to be set.</param>
		/// <param name="newText">The text to be set as value.</param>
		/// <returns></returns>
		public static IUndoableCommand CreateNonAggregatingCommand(Textbox textbox, string newText)
		{
			if(string.Equals(textbox.Value.Source, newText, StringComparison.CurrentCulture))
				return null;

			return new TextChangeCommand(textbox, newText, true, false, null);
		}

		#region IUndoableCommand Members

		/// <summary>
		/// Returns false unless Execute has run, so a double undo does nothing.
		/// </summary>
		public bool Unexecute()
		{
			if (!_isExecuted)
				return false;

			_TextBox.Value.SetSourceAndValidate(_oldText);
			// The sub-type is forced back only when it differs, because Execute may have forced a
			// new one.
			if(_TextBox.SubType != _oldTextboxSubType)
			{
				_TextBox.ForceSubType(_oldTextboxSubType);
			}
			if(_TextBox.DisplayName != _oldDisplayName)
			{
				// If the old name is taken by another item, a new default name is used
				//  and an error is logged instead of throwing an exception.
				bool nameTaken = _TextBox.OwnerReport.IsNameUsed(IdentifiableKeyType.DisplayName, IdentifiableElementType.Textbox, _oldDisplayName);
				// Restoring a display name already in use would clash, so a default name derived
				// from the old one is used instead.
				if(!nameTaken)
				{
					_TextBox.DisplayName = _oldDisplayName;
				}
				else
				{
					String newDisplayName = _TextBox.OwnerReport.DefaultName(IdentifiableKeyType.DisplayName, IdentifiableElementType.Textbox, _oldDisplayName);
					LOGGER.Error("On Unexecute: Textbox's old DisplayName \"" + _oldDisplayName + "\" is taken by another item, gonna use a new DisplayName \"" + newDisplayName + "\"");
					_TextBox.DisplayName = newDisplayName;
				}
			}

			_isExecuted = false;
			if (LOGGER.IsInfoEnabled)
				LOGGER.Info("On Unexecute: Textbox "
				            + _TextBox.Name
				            + "'s text is changed from "
				            + _newText
				            + " back to "
				            + _oldText);

			return true;
		}

		public bool Execute()
		{
			// Guards against running twice; the flag is cleared again only by Unexecute.
			if (_isExecuted)
				return false;
			if (_TextBox == null)
				return false;

			// On redo, or after aggregation, the old state recorded earlier is kept, so undo
			// returns to the state before the first merged edit.
			if (!_hasBackedUpOldState)
				SetOldState(_TextBox.Value.Source, _TextBox.DisplayName, _TextBox.SubType);

			// Writing DisplayValue is expected to update Value.Source; the optional step after it
			// re-validates that source.
			_TextBox.DisplayValue = _newText;
			if (_validate)
			{
				_TextBox.Value.SetSourceAndValidate(_TextBox.Value.Source);
			}
			if (LOGGER.IsInfoEnabled)
				LOGGER.Info("On Execute: Textbox "
				            + _TextBox.Name
				            + "'s text is changed from "
				            + _oldText
				            + " to "
				            + _newText);
			// The sub-type is forced after the text is set, so the forced value is the one left on
			// the textbox.
			if (_newTextboxSubType.HasValue)
			{
				_TextBox.ForceSubType(_newTextboxSubType.Value);
			}
			_isExecuted = true;
			return true;
		}

		public bool CanAggregateWith(IUndoableCommand lastCommand)
		{
			// Both this command and the previous one must allow aggregation, and both must target
			// the same textbox.
			if (!_mayAggregate) return false; // modifications deemed to aggregate command are not allowed to aggregate

			TextChangeCommand tc = lastCommand as TextChangeCommand;
			if ((tc != null) && (tc._mayAggregate) && (tc._TextBox.Equals(_TextBox)))
				return true;

			return false;
		}

		/// <summary>
		/// Returns this command carrying the previous command's old state, or null when the two
		/// cannot merge.
		/// </summary>
		public IUndoableCommand AggregateWithCommand(IUndoableCommand lastCommand)
		{
			if (CanAggregateWith(lastCommand))
			{
				TextChangeCommand tc = lastCommand as TextChangeCommand;

				// Only the old state is taken over; the new text and sub-type stay those of this
				// command.
				SetOldState(tc._oldText, tc._oldDisplayName, tc._oldTextboxSubType);
				// we don't maintain the sub-type and/or new name here because the renaming should stand out of this aggregated command as well as the sub-type
				return this;
			}

			return null;
		}
		#endregion

		#region privates

		private void SetOldState(string oldText, string oldDisplayName, ExpressionSubType oldTextboxSubType)
		{
			_oldTextboxSubType = oldTextboxSubType;
			_oldText = oldText;
			_oldDisplayName = oldDisplayName;
			_hasBackedUpOldState = true;
		}
		#endregion
	}
}
