/*
 * Wraps one change of a style's Format string as an undoable command. The target is given to the
 * constructor, and NewFormat can still replace it before Execute.
 */
using System;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
	public class FormatChangeCommand : IUndoableCommand
	{
		readonly TorriRa.RDL.Style _Style;
		string _oldFormat;
		string _newFormat;
		public FormatChangeCommand(TorriRa.RDL.Style item, string format)
		{
			_Style = item;
			_oldFormat = _Style.Format.Source;
			_newFormat = format;
		}

		#region Public Methods

		public string NewFormat
		{
			get { return _newFormat; }
			set { _newFormat = value; }
		}

		#endregion
		
		#region ICommand Members
		
		public bool Unexecute()
		{
			// Restores the format captured by the constructor and always returns true.
			_Style.Format.SetSourceAndValidate(_oldFormat);
			if (LOGGER.IsInfoEnabled)
				LOGGER.Info("On Unexecute: Style Format is changed from " + _newFormat + " back to " + _oldFormat);
			return true;
		}
		
		public bool Execute()
		{
			// Uses ordinal equality, so "N2" against "n2" counts as a change and is written. A
			// null old format always causes a write.
			if(_oldFormat == null || !_oldFormat.Equals(_newFormat))
			{
				_Style.Format.SetSourceAndValidate(_newFormat);
				if (LOGGER.IsInfoEnabled)
					LOGGER.Info("On Execute: Style Format is changed from " + _oldFormat + " to " + _newFormat);
				return true;
			}
			return false;
		}
		
		#endregion
		
		private static ILogger LOGGER = SDK.GetLogger(typeof(FormatChangeCommand));
	}
}
