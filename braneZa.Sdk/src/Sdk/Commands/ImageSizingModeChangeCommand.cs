/*
 * Sets an image's Sizing mode and reverts it on undo to the mode captured when the command was
 * built; Execute and Unexecute both always report success.
 */
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public class ImageSizingModeChangeCommand : IUndoableCommand
    {
        private RDL.Image _imageToChangeSizing;
        private Sizing _originalSizingMode;
        private Sizing _newSizingMode;

        public ImageSizingModeChangeCommand(RDL.Image rdlImage, Sizing newSizingMode)
        {
            _imageToChangeSizing = rdlImage;
            _originalSizingMode = rdlImage.Sizing;
            _newSizingMode = newSizingMode;
		}

        #region IUndoableCommand Members

        public bool Unexecute()
        {
            _imageToChangeSizing.Sizing = _originalSizingMode;
            return true;
        }

        public bool Execute()
        {
            _imageToChangeSizing.Sizing = _newSizingMode;
            return true;
        }
        #endregion
    }
}
