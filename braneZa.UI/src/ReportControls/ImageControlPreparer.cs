using System;
using System.Text;
using System.Windows;
using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer;
using TorriRa.Sdk.Commands;
using TorriRa.Logging;
using TorriRa.UI.ValueConverters;
using TorriRa.UI.ReportControls.Primatives;

namespace TorriRa.UI.ReportControls
{
    public class ImageControlPreparer
    {
        private static readonly ILogger LOGGER = SDK.GetLogger(typeof(ImageControlPreparer));
        private ReportControl _reportControl;
        private Microsoft.Win32.OpenFileDialog _openDialog;

        public ImageControlPreparer(ReportControl reportControl)
        {
            _reportControl = reportControl;
            _openDialog = new Microsoft.Win32.OpenFileDialog();
            // Title and filter are set once, so later calls reuse the same dialog and its last
            // state.
            _openDialog.Title = TorriRa.Common.CommonResources.GetString("RibbonControl.InsertImageFileDialogTitle");
            _openDialog.Filter = TorriRa.Common.CommonResources.GetString("RibbonControl.RDLPictureFileDialogFilter");
        }

        public void CreateImage(ImageSource sourceType, ReportRegionBase region)
        {
            bool? resultDlg = false;
            IUndoableCommand command = null;

            if (sourceType == ImageSource.External)
            {
                resultDlg = _openDialog.ShowDialog();
                // CheckFileExists is a dialog option, not a test on the chosen file; actually
                // loading the file below is what checks it.
                if (resultDlg == true && _openDialog.CheckFileExists == true)
                {
                    //make sure we have a valid image file
                    System.Drawing.Image img = null;
                    try
                    {
                        // A file that cannot be read as an image ends the whole operation after
                        // telling the user.
                        img = System.Drawing.Image.FromFile(_openDialog.FileName);
                    }
                    catch (System.Exception ie)
                    {
                        LOGGER.Error("User attempted to create an image with an invalid image file?  Exception msg = " + ie.Message);
                        MessageBoxTools.ShowOKMessage(TorriRa.Common.CommonResources.GetString("Designer.Image.InvalidImageFile"), TorriRa.Common.CommonResources.GetString("Designer.Image.InvalidImageFileTitle"), MessageBoxTools.MessageBoxType.Error);
                        return;
                    }
                    double top = 0.0;
                    double left = 0.0;

                    //if our image is too wide place at 0, otherwise set it to a horizonal center placement
                    if (img.Width > _reportControl.RDLReport.Width.Pixels)
                        left = 0.0;
                    else
                        left = (_reportControl.RDLReport.Width.Pixels - img.Width) / 2;

                    // An image taller than the region is placed at the top; otherwise it gets the
                    // default top offset.
                    if (img.Height > region.RDLHeight.Pixels)
                        top = 0.0;
                    else
                        top = Constants.DefaultImageTopValue;

                    try
                    {
                        // Positions are computed in device-independent pixels and converted to
                        // inches for the command.
                        command = CreateAddImgCmdWithGridCellSelectionCheck(_reportControl, region, img, System.IO.Path.GetFileNameWithoutExtension(_openDialog.FileName), LengthUnitConverter.ConvertDiToInch(top), LengthUnitConverter.ConvertDiToInch(left));
                    }
                    catch (Exception e)
                    {
                        // A failure while building the command is shown to the user, and nothing
                        // is executed.
                        MessageBoxTools.ShowOKMessage(e, MessageBoxTools.MessageBoxType.Error);
                        command = null;
                    }


                }
            }

            // Cancelled dialogs, declined resizes and failures all leave command null, so nothing
            // is done.
            if (null != command)
                _reportControl.GetCommandManager().DoCommand(command);

        }

        /// <summary>
        /// this is a special wrapper to create an image.   We need to do special validation in this method if our grid control
        /// has a single rdlimage selected.  In that case the image is a child of that rdl image host.
        /// 
        /// Then additional this method contains logic to determine if the image does fit inside the current region.  It it does
        /// not we need to know if the embedded element should be created any way by instead creating the report port to 
        /// accommodate it.
        /// </summary>
        private IUndoableCommand CreateAddImgCmdWithGridCellSelectionCheck(ReportControl reportControl, ReportRegionBase region,
            System.Drawing.Image imageData, string embeddedImageName, double topInInches, double leftInInches)
        {
            // The grandparent of the selected item's RDL element is used as the container for the
            // new image.
            GridControl selectedGrid = reportControl.SelectionManager.SelectedElement as GridControl;
            if (selectedGrid != null && selectedGrid.SelectedItems.Count == 1)
            {
                IRdlReportItemControl rdlImage = selectedGrid.SelectedItems[0] as IRdlReportItemControl;
                if (rdlImage != null)
                {
                    if (rdlImage.RdlReportItem.ParentElement != null)
                    {
                        IReportItemContainer container = rdlImage.RdlReportItem.ParentElement.ParentElement as IReportItemContainer;
                        if (container != null)
                        {
                            //return a specialized image that will go inside that rdl cell.
                            return ReportItemCommandFactory.Instance.CreateAddEmbeddedImageCommand(container, imageData, embeddedImageName, topInInches, leftInInches);
                        }
                    }
                }
            }

            //not a valid grid parent selected so do what we always do.
            CompositeCommand regionPortResizeCommand = InteractionLogic.RegionResizingLogic.CheckRegionForRdlObjectFit(reportControl.RDLReport, region.RDLReportRegion, LengthUnitConverter.ConvertDiToInch(imageData.Height), LengthUnitConverter.ConvertDiToInch(imageData.Width), topInInches, leftInInches);
            if (null != regionPortResizeCommand)
            {
                MessageBoxResult dlgResult = MessageBoxTools.ShowYesNoMessage(TorriRa.Common.CommonResources.GetString("Designer.Warn.DropObjectDoesNotFit.Text"), TorriRa.Common.CommonResources.GetString("Designer.Warn.DropObjectDoesNotFit.Title"));
                // Declining the resize cancels the whole insertion.
                if (dlgResult != MessageBoxResult.Yes)
                    return null;
            }

            IUndoableCommand imgCmd = ReportItemCommandFactory.Instance.CreateAddEmbeddedImageCommand(region.RDLReportRegion, imageData, embeddedImageName, topInInches, leftInInches);
            if (null == imgCmd)
                return null;

            if (null != regionPortResizeCommand)
            {
                // The image is appended after the resize, so one undo reverts both and the region
                // has grown before the image is added.
                regionPortResizeCommand.Add(imgCmd);
                return regionPortResizeCommand;
            }
            return imgCmd;
        }


    }
}
