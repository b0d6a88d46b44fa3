/*
 * An undoable command that changes a Visibility's Hidden expression, its ToggleItem, or both. It
 * remembers the prior values so Unexecute can put them back. Execute records old values only for
 * the parts it actually changes, and Unexecute restores only those parts.
 */
using System;

using TorriRa.RDL;
using TorriRa.BusinessLayer;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
	public class VisibilityChangeCommand : IUndoableCommand
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(VisibilityChangeCommand));

		private readonly Visibility _Visibility;
		private readonly bool? _newHidden;
		/// <summary>
		/// Separates "set ToggleItem to null" from "leave ToggleItem alone", which a null
		/// _newToggleItem by itself cannot express.
		/// </summary>
		private readonly bool _hasNewToggleItem;
		private readonly string _newToggleItem;

		private bool? _oldHidden;
		private string _oldToggleItem;

		private VisibilityChangeCommand()
		{
		}

		public VisibilityChangeCommand(Visibility visibility, bool? hidden, string toggleItem)
		{
			_Visibility = visibility;
			_newHidden = hidden;
			_newToggleItem = toggleItem;
			_hasNewToggleItem = true;
		}

		/// <summary>
		/// Chains to the three-argument constructor and then clears the flag it set, so this form
		/// never touches ToggleItem.
		/// </summary>
		public VisibilityChangeCommand(Visibility visibility, bool? hidden) : this(visibility, hidden, null)
		{
			_hasNewToggleItem = false;
		}

		#region IUndoableCommand Members

		public bool Unexecute()
		{
			// _oldHidden has a value only after Execute changed Hidden; otherwise this step is
			// skipped.
			if (_oldHidden.HasValue)
			{
				_Visibility.Hidden.SetSourceAndValidate(_oldHidden.Value.ToString().ToLower());
				if (LOGGER.IsInfoEnabled)
					LOGGER.Info("On Unexecute: Visibility is changed from " + _newHidden.Value + " back to " + _oldHidden.Value);
			}
			if (_hasNewToggleItem)
			{
				_Visibility.ToggleItem = _oldToggleItem;
				if (LOGGER.IsInfoEnabled)
					LOGGER.Info("On Unexecute: Visibility is changed from " + _newToggleItem + " back to " + _oldToggleItem);
			}

			return true;
		}

		public bool Execute()
		{
			if (_newHidden.HasValue)
			{
				_oldHidden = _Visibility.Hidden.Value;
				// The boolean is written as lower-case text, so true becomes "true" rather than
				// "True".
				_Visibility.Hidden.SetSourceAndValidate(_newHidden.Value.ToString().ToLower());
				if (LOGGER.IsInfoEnabled)
					LOGGER.Info("On Execute: Visibility is changed from " + _oldHidden.Value + " to " + _newHidden.Value);
			}

			if (_hasNewToggleItem)
			{
				_oldToggleItem = _Visibility.ToggleItem;
				_Visibility.ToggleItem = _newToggleItem;
				if (LOGGER.IsInfoEnabled)
					LOGGER.Info("On Execute: ToggleItem is changed from " + _oldToggleItem + " to " + _newToggleItem);
			}

			// Returns false when there was nothing to change: hidden was null and no toggle item
			// was given.
			return _newHidden.HasValue || _hasNewToggleItem;
		}

		#endregion
	}
}
