/*
 * Wraps one change of a style's FontSize as an undoable command. The old text is recorded at
 * construction and NewFontSize supplies the target, which Execute writes only when it differs.
 */
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using System.Globalization;
using System.Threading;

namespace TorriRa.Sdk.Commands
{
	public class FontSizeChangeCommand : IUndoableCommand
	{
		readonly TorriRa.RDL.Style _Style;
		string _oldFontSize;
		string _newFontSize;
		
		private FontSizeChangeCommand()
		{
		}
		
		public FontSizeChangeCommand(TorriRa.RDL.Style item)
		{
			_Style = item;
			// Taken from the property object's ToString rather than its Source, and this text is
			// both what Execute compares against and what Unexecute restores.
			_oldFontSize = _Style.FontSize.ToString();
		}
		
		#region Public Methods
		
		public string NewFontSize
		{
			set
			{
				_newFontSize = value;
			}
		}
		
		#endregion
		
		#region ICommand Members
		
		public bool Unexecute()
		{
			_Style.FontSize.SetSourceAndValidate( _oldFontSize );
			if ( LOGGER.IsInfoEnabled )
				LOGGER.Info( "On Unexecute: Style FontSize is changed from " + _newFontSize + " back to " + _oldFontSize );
			return true;
		}
		
		public bool Execute()
		{
			// Uses the same culture-aware test as the font family command: equal text under the
			// current UI culture writes nothing and returns false.
			if( Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare( _oldFontSize, _newFontSize ) != 0 )
			{
				_Style.FontSize.SetSourceAndValidate( _newFontSize );
				if ( LOGGER.IsInfoEnabled )
					LOGGER.Info( "On Execute: Style FontSize is changed from " + _oldFontSize + " to " + _newFontSize );
				return true;
			}
			return false;
		}
		#endregion
			
		private static ILogger LOGGER = SDK.GetLogger( typeof( FontSizeChangeCommand ) );
	}
}
