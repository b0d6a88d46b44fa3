/*
 * Wraps one change of a style's FontFamily as an undoable command. The constructor records the
 * current source text and the write-only NewFontFamily supplies the target. Execute writes the
 * target only when it differs under culture-aware comparison, and Unexecute writes the recorded
 * text back.
 */
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using System.Globalization;
using System.Threading;

namespace TorriRa.Sdk.Commands
{
    public class FontFamilyChangeCommand : IUndoableCommand
    {
        readonly TorriRa.RDL.Style _Style;
        string _oldFontFamily;
        string _newFontFamily;

        private FontFamilyChangeCommand()
        {
        }

        public FontFamilyChangeCommand(TorriRa.RDL.Style item)
        {
            _Style = item;
            _oldFontFamily = _Style.FontFamily.Source;
        }

        #region Public Methods

        public string NewFontFamily
        {
            set
            {
                _newFontFamily = value;
            }
        }

        #endregion

        #region ICommand Members

        public bool Unexecute()
        {
            // Always restores the recorded family and returns true, whether or not Execute wrote
            // anything.
            _Style.FontFamily.SetSourceAndValidate(_oldFontFamily);
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Unexecute: Style FontFamily is changed from " + _newFontFamily + " back to " + _oldFontFamily);
            return true;
        }

        public bool Execute()
        {
        	// Compares with the current UI culture's CompareInfo and default options, so names
        	// equal under that culture's rules count as no change. .NET sorts null before any
        	// string, so two nulls also compare equal and give false.
        	if( Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare( _oldFontFamily, _newFontFamily ) != 0 )
        	{
	            _Style.FontFamily.SetSourceAndValidate(_newFontFamily);
	            if (LOGGER.IsInfoEnabled)
	                LOGGER.Info("On Execute: Style FontFamily is changed from " + _oldFontFamily + " to " + _newFontFamily);
	            return true;
        	}
        	return false;
        }
        #endregion

        private static ILogger LOGGER = SDK.GetLogger(typeof(FontFamilyChangeCommand));
    }
}
