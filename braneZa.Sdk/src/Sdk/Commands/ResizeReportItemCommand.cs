/*
 * Resizes a report item by setting its Width and/or Height in inches, with undo. The constructor
 * captures the current size. New sizes come from the second constructor or the NewWidth and
 * NewHeight setters, and Execute leaves a null dimension alone. When Execute resizes an image
 * whose Sizing is not Fit, it switches the image to Fit and remembers the old mode. Unexecute
 * restores that mode after putting back both captured dimensions.
 */
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    internal class ResizeReportItemCommand : IUndoableCommand
    {
        private static ILogger LOGGER = SDK.GetLogger(typeof(ResizeReportItemCommand));
        private readonly ReportItem _ReportItem;
        private double _oldHeight;
        private double _oldWidth;
        private double? _newHeight = null;
        private double? _newWidth = null;
        /// <summary>
        /// Holds the image's Sizing mode from before Execute forced Fit; null when no switch
        /// happened, including for items that are not images.
        /// </summary>
        private Sizing? _originalImageSizingProperty = null;

        private ResizeReportItemCommand()
        {}

        public ResizeReportItemCommand(ReportItem item)
        {
            _ReportItem = item;
            _oldWidth = _ReportItem.Width.Inches;
            _oldHeight = _ReportItem.Height.Inches;
        }

        public ResizeReportItemCommand(ReportItem item, double? newHeightInInches, double? newWidthInInches)
            : this(item)
        {
            _newHeight = newHeightInInches;
            _newWidth = newWidthInInches;
        }

        public double NewWidth
        {
            set { _newWidth = value; }
        }

        public double NewHeight
        {
            set { _newHeight = value; }
        }

        public bool Unexecute()
        {
            _ReportItem.Height.Inches = _oldHeight;
            _ReportItem.Width.Inches = _oldWidth;
            if (_newWidth != null)
            {
                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("On Unexecute: " + _ReportItem.ToString() + " - " + _ReportItem.Name +
                        "'s width is changed from " + _newWidth.Value + " back to " + _oldWidth);
                }
            }
            if (_newHeight != null)
            {
                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("On Unexecute: " + _ReportItem.ToString() + " - " + _ReportItem.Name +
                        "'s height is changed from " + _newHeight.Value + " back to " + _oldHeight);
                }
            }
            // The cast holds because this field is set only when the item was an Image. Clearing
            // it afterwards stops a repeated Unexecute from writing the mode again, and a later
            // Execute records it afresh.
            if (_originalImageSizingProperty != null)
            {
                ((RDL.Image)_ReportItem).Sizing = _originalImageSizingProperty.Value;
                _originalImageSizingProperty = null;
            }
            return true;
        }

        public bool Execute()
        {
            if (_newWidth != null)
            {
                _ReportItem.Width.Inches = _newWidth.Value;
                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("On Execute: " + _ReportItem.ToString() + " - " + _ReportItem.Name +
                        "'s width is changed from " + _oldWidth + " to " + _newWidth.Value);
                }
            }
            if (_newHeight != null)
            {
                _ReportItem.Height.Inches = _newHeight.Value;
                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("On Execute: " + _ReportItem.ToString() + " - " + _ReportItem.Name +
                        "'s height is changed from " + _oldHeight + " to " + _newHeight.Value);
                }
            }

            // Example: an image at 2 x 1 inches with a Sizing other than Fit and only NewWidth =
            // 3. Execute sets the width to 3, records the old Sizing and sets Fit; Unexecute
            // restores 2 x 1 and the old Sizing. An image already at Fit records nothing.
            if ((_newWidth != null) || (_newHeight != null))
            {
                RDL.Image rdlImage = _ReportItem as RDL.Image;
                if ((rdlImage != null) && (rdlImage.Sizing != Sizing.Fit))
                {
                    _originalImageSizingProperty = rdlImage.Sizing;
                    rdlImage.Sizing = Sizing.Fit;
                }
                return true;
            }

            // No dimension was supplied, so nothing changed and the image's Sizing is left as it
            // is.
            return false;
        }
    }
}
