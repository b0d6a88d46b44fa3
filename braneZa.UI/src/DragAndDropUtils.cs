using System;
using System.Windows;
using System.Windows.Input;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer.Repository;
using TorriRa.Common;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using TorriRa.UI.Adorners;
using TorriRa.UI.InteractionLogic;
using TorriRa.UI.ReportControls;
using TorriRa.UI.ValueConverters;

namespace TorriRa.UI
{
    /// <summary>
    /// Single shared instance reached through Instance; the constructor is protected, so other code
    /// can only create one through a subclass.
    /// </summary>
    public class DragAndDropUtils
    {
        #region Singleton Property and Member

        private static readonly DragAndDropUtils s_singletonInstance =
            new DragAndDropUtils();

        public static DragAndDropUtils Instance
        {
            get
            {
                return s_singletonInstance;
            }
        }

        #endregion

        #region Logger

        /// <summary>
        /// Created lazily on first use of Logger and then reused for the instance.
        /// </summary>
        private static ILogger s_logger = null;

        private ILogger Logger
        {
            get
            {
                if (s_logger == null)
                {
                    // The logger is named after the runtime type, so a subclass logs under its own
                    // name.
                    return s_logger = SDK.GetLogger(GetType());
                }
                return s_logger;
            }
        }

        #endregion

        #region External Methods

        #region Register For Drag And Drop

        /// <summary>
        /// Adding implicit drag and drop functionality for the adorner. needs to be called for
        /// each new adorner that is created.
        /// </summary>
        /// <param name="adorner">adorner instance.</param>
        public void EnableDragAndDropForAdorner(AdornerBase adorner)
        {
            if (adorner == null)
            {
                Logger.Error("adorner must not be null");
                return;
            }

            // The mouse handlers below cast AdornedElement to IDraggableReportItemControl without
            // checking, so an adorner that fails this test must never get them.
            if (!(adorner.AdornedElement is IDraggableReportItemControl))
            {
                Logger.Error("adorned element needs to implement the draggable ctrl interface");
                return;
            }

            // Both checks must pass before handlers are attached; on failure the adorner is only
            // logged and left without drag support.
            if (!(adorner.AdornedElement is FrameworkElement))
            {
                Logger.Error("adorned element is not a FrameworkElement...?!");
                return;
            }

            // Each call adds the handlers again, so calling this twice for one adorner sends every
            // mouse event to the owner report control twice.
            adorner.MouseLeftButtonDown += adorner_MouseLeftButtonDown;
            adorner.MouseMove += adorner_MouseMove;
        }

        /// <summary>
        /// Adding the requested functionality to the report control. needs to 
        /// be called for each new report control that is created.
        /// </summary>
        /// <param name="reportControl">report control instance.</param>
        public void EnableDragAndDropForReportControl(
            ReportControl reportControl)
        {
            if (reportControl == null)
            {
                Logger.Error("EnableDragAndDropForReportControl(): report control is null");
                return;
            }

            // The returned initiator is dropped; the drag source stays registered through the
            // handlers DefaultDragInitiator attaches to the control.
            RegisterDragInitiator(
                reportControl,
                new ReportCtrlDragInitiatorImpl(reportControl));

            // Drag source and drop target are both registered, so a report control can take drops
            // of its own items.
            ReportControlDropHelper.RegisterReportControlDropHelper(reportControl);
        }

        /// <summary>
        /// Register a source for the drag and drop operation. The registration 
        /// enables a selection adorner for the control, and ataches mouse event
        /// handlers for left button down and move.
        /// </summary>
        /// <param name="mouseEventSrc">control to register with.</param>
        /// <param name="implObj">contains implementation of the drag and 
        /// drop operation (i.e. how to retreive the drag and drop data).
        /// </param>
        /// <returns></returns>
        public IDragInitiator RegisterDragInitiator(
            FrameworkElement mouseEventSrc,
            IDragInitiatorImpl implObj)
        {
            // A new initiator is built on every call, so registering the same element twice gives
            // it two initiators.
            return new DefaultDragInitiator(mouseEventSrc, implObj);
        }

        #endregion

        #region Retrieve Data during drop

        /// <summary>
        /// Retrieve the drag and drop data into an item of this type.
        /// </summary>
        /// <param name="args"></param>
        /// <returns>if null then the drag and drop data is NOT from our application
        /// OR from this report control</returns>
        public DraggableControlOriginInfo GetReportItemDragAndDropData(DragEventArgs args)
        {
            // The "as" cast returns null for data of another type. A missing format also gives
            // null, so the result must be checked before use.
            return args.Data.GetData(
                    UIEngine.RdlReportItemDragAndDropFormat.Name)
                    as DraggableControlOriginInfo;
        }

        /// <summary>
        /// Retrieve the drag and drop data into an item of this type.
        /// </summary>
        /// <param name="args"></param>
        /// <returns>if null then something bad happened; error out.
        /// </returns>
        public ISemanticElement GetLibraryBrowserDragAndDropData(DragEventArgs args)
        {
            return args.Data.GetData(
                    UIEngine.RdlLibraryBrowserDragAndDropFormat.Name)
                    as ISemanticElement;
        }

        /// <summary>
        /// Retrieve the drag and drop data into an item of this type.
        /// </summary>
        /// <param name="args"></param>
        /// <returns>if null then something bad happened; error out.
        /// </returns>
        public Field GetDataFieldDrapAndDropData(DragEventArgs args)
        {
            return args.Data.GetData(
                    UIEngine.DataFieldDrapAndDropFormat.Name)
                    as Field;
        }

        #endregion

        #region Find The Container Ctrl For Event

        /// <summary>
        /// This method is the opposite of FindFirstRdlReportItemCtrlInAncestors. it 
        /// first finds the report item control that currently "owns the mouse" (i.e. 
        /// the place where the mouse cursor is currently displayed), then gets that ctrl's 
        /// parent AND THEN uses that parent to search the tree towards the root of the control hierarchy.
        /// </summary>
        /// <remarks>
        /// the original control created with the event can't be used directly because of the way rectangle 
        /// controls are setup: rect has a body control, that body control contains either items or a table.
        /// the body control is 'invisible' during drag and drop, so the mouse will never be found above that 
        /// control (because it's not there, as far as the UI is concerned).
        /// </remarks>
        /// <param name="sender">drop sender param</param>
        /// <param name="eventArgs">drop event param</param>
        /// <returns></returns>
        public IReportItemContainerControl FindReportItemContainerCtrlForEventSrc(
            object sender,
            DragEventArgs eventArgs)
        {
            // The body control is not hit-tested during drag and drop, so a drop reported on it
            // has no usable container and gives null.
            if (eventArgs.OriginalSource is BodyControl)
            {
                Logger.Info("FindReportItemContainerCtrlForEventSrc() " +
                             "event's original source is BodyControl, returning null.");
                return null;
            }

            IReportItemContainerControl reportItemsCtrl = null;
            FrameworkElement fwElement = eventArgs.OriginalSource as FrameworkElement;

            if (null == fwElement)
            {
                // Content elements such as text runs are not FrameworkElements, so their logical
                // parents are followed up to the first FrameworkElement.
                FrameworkContentElement fwContentElement =
                    eventArgs.OriginalSource as FrameworkContentElement;
                // The loop ends when a FrameworkElement is found or the chain of content elements
                // runs out, which leaves fwElement null.
                while (null == fwElement &&
                       fwContentElement != null)
                {
                    fwElement = fwContentElement.Parent as FrameworkElement;
                    if (Logger.IsInfoEnabled &&
                        fwElement != null)
                    {
                        Logger.Info("FindReportItemContainerCtrlForEventSrc() drag event source " +
                                     "is adjusted to the Parent of " + fwContentElement.GetType() +
                                     ", which is a " + fwElement.GetType());
                    }

                    if (null == fwElement)
                    {
                        if (Logger.IsInfoEnabled &&
                            (fwContentElement.Parent is FrameworkContentElement))
                        {
                            Logger.Info("FindReportItemContainerCtrlForEventSrc() trying " +
                                        "to find a valid event source by tracing to " +
                                         fwContentElement.GetType() + "'s parent, " +
                                         "which is a " +
                                         (fwContentElement.Parent as FrameworkContentElement).GetType());
                        }
                        fwContentElement = fwContentElement.Parent as FrameworkContentElement;
                    }
                }
            }

            if (null == fwElement)
            {
                if (Logger.IsErrorEnabled)
                {
                    Logger.Error("FindReportItemContainerCtrlForEventSrc() " +
                                 "drag event original source is not a FrameworkElement " +
                                 "or FrameworkContentElement; " +
                                 "it is a " + eventArgs.OriginalSource.GetType());
                }
                return null;
            }

            // Walks the logical Parent chain, not the visual tree, until an
            // IReportItemContainerControl is found. If the root is reached without one, the result
            // is null.
            while (null == reportItemsCtrl)
            {
                reportItemsCtrl = fwElement as IReportItemContainerControl;

                if (null == reportItemsCtrl)
                {
                    fwElement = fwElement.Parent as FrameworkElement;
                    if (null == fwElement)
                    {
                        if (Logger.IsErrorEnabled)
                        {
                            Logger.Error("FindReportItemContainerCtrlForEventSrc() " +
                                        "none of " +
                                        "originalSource's ancestors is an " +
                                        "IReportItemsContainer?! DragEvent source=" +
                                        eventArgs.Source.GetType().Name +
                                        ", original source=" +
                                        eventArgs.OriginalSource.GetType().Name);
                        }
                        return null;
                    }
                }
            }

            return reportItemsCtrl;
        }

        #endregion

        #region Handlers For Specific Destination Types

        /// <summary>
        /// Handler for drops on regions (rects or groupings).
        /// Check that the drag and drop is from this report control BUT 
        /// from a region OTHER than this region.
        /// </summary>
        public void HandlePreviewDropFromReportCtrlForRegions(object sender, DragEventArgs args)
        {
            DraggableControlOriginInfo originInfo = null;

            if (!args.Handled)
            {
                originInfo = GetReportItemDragAndDropData(args);
                // Only drags that start in a region other than the sender are taken. Drags inside
                // the same region are left to the other handlers.
                if ((originInfo != null) &&
                    !ReferenceEquals(
                        originInfo.InitiatingRegion,
                        sender))
                {
                    // the event is handled at the destination UILayout.
                    // (the ctrl that has the focus at time of drag). 
                    // but we need to deal with the drag being from our HWND 
                    // and being dropped onto a different HWND.
                    args.Handled = true;

                    // The drop goes to the sender region, and positions are measured against that
                    // region.
                    ReportItemDropToContainer(args, originInfo, sender as IReportItemContainerControl);
                }
            }
        }

        /// <summary>
        /// Handler for drops into multi-child controls (such as rect, grouping).
        /// </summary>
        public void HandleDropFromReportCtrlForMultipleChild(object sender, DragEventArgs args)
        {
            DraggableControlOriginInfo originInfo = null;

            if (!args.Handled)
            {
                originInfo = GetReportItemDragAndDropData(args);

                if (originInfo != null)
                {
                    // If sender is not a container, the cast gives null and
                    // ReportItemDropToContainer logs the error and returns without marking the
                    // event handled.
                    ReportItemDropToContainer(
                        args,
                        originInfo,
                        sender as IReportItemContainerControl);
                }
            }
        }

        /// <summary>
        /// Handle drop from report control into the grouping container.
        /// </summary>
        public void HandleDropFromReportCtrlForGroupingContainer(object sender, DragEventArgs args)
        {
            DraggableControlOriginInfo originInfo = null;
            if (!args.Handled)
            {
                if ((originInfo = GetReportItemDragAndDropData(args)) != null)
                {
                    IRdlReportItemControl rdlCtrl = sender as IRdlReportItemControl;
                    // Only senders that are RDL report item controls take the drop; others leave
                    // the event unhandled.
                    if (rdlCtrl != null)
                    {
                        ReportItemDropToContainer(
                            args,
                            originInfo,
                            sender as IReportItemContainerControl);
                    }

                }
            }
        }

        #endregion

        #region Handlers For Drag From Library Browser

        /// <summary>
        /// Handle drop from library browser into a multi-child control.
        /// </summary>
        public void HandleDropFromLibraryBrowserForMultiChild(object sender, DragEventArgs args)
        {
            ISemanticElement liveElement = null;

            if (!args.Handled)
            {
                // If both checks below fail, the event is marked handled with no effects, so the
                // drop is refused and no other handler tries it.
                if ((liveElement = GetLibraryBrowserDragAndDropData(args)) != null)
                {
                    IInputElement inputElement = sender as IInputElement;
                    ReportRegionBase regionCtrl = sender as ReportRegionBase;

                    if (inputElement == null)
                    {
                        //error out event since we don't know how to deal with it while in this state
                        if (Logger.IsErrorEnabled)
                        {
                            Logger.Error("HandleDropFromLibraryBrowserForMultiChild() " +
                                         "sender does not implmenet IInputElement; it's a " +
                                         sender.GetType());
                        }

                        args.Handled = true;
                        args.Effects = DragDropEffects.None;
                        return;
                    }


                    if (regionCtrl == null)
                    {
                        //error out event since we don't know how to deal with it while in this state
                        if (Logger.IsErrorEnabled)
                        {
                            Logger.Error("HandleDropFromLibraryBrowserForMultiChild() " +
                                         "sender is not a ReportRegionBase; it's a " +
                                         sender.GetType());
                        }

                        args.Handled = true;
                        args.Effects = DragDropEffects.None;
                        return;
                    }

                    // The drop point is converted from device-independent units to inches for the
                    // RDL position. Width and height stay null, so the presenter picks the size.
                    Point dropPoint = args.GetPosition(inputElement);

                    SizeAndPosition<double?> sizeAndPos = new SizeAndPosition<double?>(
                        LengthUnitConverter.ConvertDiToInch(dropPoint.Y),
                        LengthUnitConverter.ConvertDiToInch(dropPoint.X),
                        null,
                        null);

                    regionCtrl.OwnerReportControl.UIEngine.DocumentControlPresenter.AddReportItemForSemantic(
                        regionCtrl.RDLReportRegion,
                        liveElement,
                        sizeAndPos,
                        true);

                    // The effect is Copy because the library item is added, not moved.
                    args.Handled = true;
                    args.Effects = DragDropEffects.Copy;
                }
            }
        }

        # region data field drag and drop

        /// <summary>
        /// Handle drop from field browser control into a multi-child control.
        /// </summary>
        public void HandleDropFromFieldBrowserControlForMultiChild(object sender, DragEventArgs args)
        {
            ReportRegionBase regionCtrl = sender as ReportRegionBase;
            IReportLink field = args.Data.GetData(UIEngine.DataFieldDrapAndDropFormat.Name) as IReportLink;

            // Fields or parameters from another report are ignored, and the event is left
            // unhandled.
            if (regionCtrl != null &&
                field != null &&
                ReferenceEquals(
                    field.OwnerReport,
                    regionCtrl.OwnerReportControl.RDLReport))
            {
                //field OR parameter..? if yes, we need to create the expression
                string expressionString = string.Empty;
                System.Drawing.SizeF strSize = new System.Drawing.SizeF();
                if (field is Field)
                {
                    expressionString = RDLUtil.GetDefaultFieldExpression(
                                            (Field)field,
                                            regionCtrl.ReportItemCollection);
                    strSize = CommonTools.MeasureString(expressionString);
                }
                else if (field is ReportParameter)
                {
                    expressionString = string.Format(
                                            CommonResources.GetString(
                                                "UIControl.ParameterRDLFormat"),
                                                ((ReportParameter)field).Name);
                    // A parameter is measured by its name alone, not by the full expression, so
                    // the box size does not follow the format text.
                    strSize = CommonTools.MeasureString(((ReportParameter)field).Name);

                    // Multi-value parameters get "(0)" added to the expression.
                    if (((ReportParameter)field).MultiValue)
                    {
                        expressionString += "(0)";
                    }
                }

                // Stays empty when the link is neither a Field nor a ReportParameter, and then
                // nothing is added.
                if (!expressionString.Equals(string.Empty))
                {
                    Point dropPoint = args.GetPosition(regionCtrl);

                    double top = LengthUnitConverter.ConvertDiToInch(dropPoint.Y);
                    double left = LengthUnitConverter.ConvertDiToInch(args.GetPosition(regionCtrl).X);
                    // Height is taken from the measured width and width from the measured height
                    // plus 10. The command gets them as width, height, and the fit check gets them
                    // in the same order.
                    double height = LengthUnitConverter.ConvertDiToInch(strSize.Width);
                    double width = LengthUnitConverter.ConvertDiToInch(strSize.Height + 10);

                    IUndoableCommand command = null;
                    try
                    {
                        command =
                            ReportItemCommandFactory.Instance.CreateAddTextboxCommand(
                                regionCtrl.ReportItemCollection,
                                expressionString,
                                top,
                                left,
                                width,
                                height);
                    }
                    catch (Exception ex)
                    {
                        MessageBoxTools.ShowOKMessage(
                            ex,
                            MessageBoxTools.MessageBoxType.Error);
                        args.Handled = true;
                        return;
                    }

                    // The event is marked handled before the fit check, so saying No to resizing
                    // still uses up the drop.
                    args.Handled = true;

                    // A non-null result means the textbox does not fit the region, and the command
                    // holds the resize steps needed.
                    CompositeCommand regionResizeCommand =
                        RegionResizingLogic.CheckRegionForRdlObjectFit(
                            regionCtrl.OwnerReportControl.RDLReport,
                            regionCtrl.RDLReportRegion,
                            width,
                            height,
                            top,
                            left);

                    if (regionResizeCommand != null)
                    {
                        MessageBoxResult result =
                            MessageBoxTools.ShowYesNoMessage(
                                CommonResources.GetString(
                                    "Designer.Warn.DropObjectDoesNotFit.Text"),
                                CommonResources.GetString(
                                    "Designer.Warn.DropObjectDoesNotFit.Title"));

                        if (result == MessageBoxResult.Yes)
                        {
                            // The textbox command is added after the resize steps, so one undo
                            // reverses both.
                            regionResizeCommand.Add(command);
                            command = regionResizeCommand;
                        }
                        else
                        {
                            return;
                        }
                    }

                    regionCtrl.OwnerReportControl.GetCommandManager().DoCommand(command);
                }
            }
        }

        /// <summary>
        /// Group table/matrix and list control preview drag event handler 
        /// </summary>
        public void HandlePreviewDragEnterForDataRegions(object sender, DragEventArgs args, out bool validDropFlag)
        {
            // Stays true for senders that are not data regions and for data that is not a field or
            // report item.
            validDropFlag = true;
            DataRegion datasetControl;

            if (sender is TableControl)
            {
                datasetControl = ((TableControl)sender).RdlTable;

            }
            else if (sender is MatrixControl)
            {
                datasetControl = ((MatrixControl)sender).RdlMatrix;

            }
            else if (sender is ListControl)
            {
                datasetControl = ((ListControl)sender).RdlList;
            }
            else
            {
                return;
            }

            Field dragedSourceData = args.Data.GetData(UIEngine.DataFieldDrapAndDropFormat.Name) as Field;

            if (dragedSourceData != null)
            {
                //data field
                if (dragedSourceData.ParentElement.ParentElement is DataSet &&
                   !((DataSet)dragedSourceData.ParentElement.ParentElement).Name.Equals(datasetControl.DataSetName))
                {
                    args.Effects = DragDropEffects.None;
                    validDropFlag = false;
                    return;
                }
            }
            else if (args.Data.GetDataPresent(UIEngine.RdlReportItemDragAndDropFormat.Name))
            {
                //report item
                DraggableControlOriginInfo rdldragedSource = args.Data.GetData(
                    UIEngine.RdlReportItemDragAndDropFormat.Name) as DraggableControlOriginInfo;

                if (rdldragedSource != null)
                {
                    string dataSetName = null;

                    // Only textboxes are checked, through the data set their value expression
                    // points to. Other items, or a null data set name, are always allowed.
                    if (rdldragedSource.DraggedRdlItem is Textbox)
                        dataSetName = ((Textbox)rdldragedSource.DraggedRdlItem)
                                        .Value.GetScopesDataSet();

                    if (dataSetName != null &&
                        !dataSetName.Equals(datasetControl.DataSetName))
                    {
                        args.Effects = DragDropEffects.None;
                        validDropFlag = false;
                    }
                }
            }
        }

        /// <summary>
        /// Group table/matrix control preview drag over event handler 
        /// </summary>
        public void HandlePreviewDragOverForDataRegions(DragEventArgs args, bool validDropFlag)
        {
            // The flag set at drag enter is reused on every drag over, so a refused drop stays
            // refused until the next drag enter.
            if (!validDropFlag)
            {
                args.Effects = DragDropEffects.None;
                args.Handled = true;
            }
        }

        #endregion

        #endregion

        #region Handlers For Drag From Table/Matrix Tablix control

        /// <summary>
        /// handler for drop event raised to table row, or table column group headers
        /// </summary>
        /// <param name="sender"> table row control or table column group header control</param>
        /// <param name="args">event argument</param>
        public void HandlePreviewDropFromReportCtrlForGridCtrl(object sender, DragEventArgs args)
        {
            DraggableControlOriginInfo originInfo = null;
            if (!args.Handled)
            {
                if ((originInfo = GetReportItemDragAndDropData(args)) != null)
                {
                    IRdlReportItemControl rdlCtrl = sender as IRdlReportItemControl;
                    // The sender's control must be the dragged item, so this only moves an item
                    // out of its own cell. The target is the logical parent container.
                    if (rdlCtrl != null &&
                        ReferenceEquals(rdlCtrl.RdlReportItem, originInfo.DraggedRdlItem))
                    {
                        ReportItemDropToContainer(
                            args,
                            originInfo,
                            ((sender as FrameworkElement).Parent) as IReportItemContainerControl);
                    }
                }
            }
        }

        #endregion

        #endregion

        #region Main Event Handlers

        /// <summary>
        /// Mouse input on the adorner is passed on to the owner report control so that its drag
        /// initiator sees it. Registration makes sure AdornedElement can be cast.
        /// </summary>
        static void adorner_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IDraggableReportItemControl ctrl =
                (IDraggableReportItemControl)((TorriRa.UI.Adorners.AdornerBase)sender).AdornedElement;

            ctrl.OwnerReportControl.RaiseEvent(e);
        }

        static void adorner_MouseMove(object sender, MouseEventArgs e)
        {
            IDraggableReportItemControl ctrl =
                (sender as TorriRa.UI.Adorners.AdornerBase).AdornedElement as IDraggableReportItemControl;

            ctrl.OwnerReportControl.RaiseEvent(e);
        }

        #endregion

        #region Constructor

        protected DragAndDropUtils()
        {
        }

        #endregion

        #region ReportItem Drop To Container

        /// <summary>
        /// Change report item owner from original owner ctrl to new 
        /// owner.
        /// </summary>
        /// <param name="args">drag and drop event args</param>
        /// <param name="originInfo">contains information about the event source ctrl</param>
        /// <param name="newOwnerReportItemsContainer">ctrl that owns the event destination</param>
        protected void ReportItemDropToContainer(
            DragEventArgs args,
            DraggableControlOriginInfo originInfo,
            IReportItemContainerControl newOwnerReportItemsContainer)
        {
            if (args == null)
            {
                Logger.Error("ReportItemDropToContainer() args is null");
                return;
            }

            if (newOwnerReportItemsContainer == null)
            {
                Logger.Error("ReportItemDropToContainer() newOwnerReportItemsContainer is null");
                return;
            }

            // originInfo is used without a null check. Every handler here only calls this after
            // checking it.
            ReportItem draggedRdlItem = originInfo.DraggedRdlItem;

            // find the adjusted move response related to the drop destination
            Point dropPoint = args.GetPosition(newOwnerReportItemsContainer as IInputElement);

            // The new top keeps the offset between the grab point and the item's edge. Example:
            // top 1.0 in, grab at 0.5 in, drop at 2.0 in gives 1.0 - 0.5 + 2.0 = 2.5 in.
            double moveRdlItemCtrlTop = draggedRdlItem.Top.Inches -
                LengthUnitConverter.ConvertDiToInch(originInfo.DragOrigin.Y) +
                LengthUnitConverter.ConvertDiToInch(dropPoint.Y);

            double moveRdlItemCtrlLeft = draggedRdlItem.Left.Inches -
                LengthUnitConverter.ConvertDiToInch(originInfo.DragOrigin.X) +
                LengthUnitConverter.ConvertDiToInch(dropPoint.X);

            // The move logic may clamp or change the position for the destination. A null result
            // stops the drop without marking it handled.
            IReportItemCtrlMoveResult moveResult = originInfo.ReportItemCtrlMoveLogic.
                AdjustMoveResult(
                    newOwnerReportItemsContainer,
                    moveRdlItemCtrlTop,
                    moveRdlItemCtrlLeft);

            if (moveResult == null)
            {
                Logger.Error("ReportItemDropToContainer() - failed to get adjusted move result");
                return;
            }

            IUndoableCommand cmd = moveResult.CreateCommandFromResult();

            if (cmd != null)
            {
                //whether need to resize the control..
                if (draggedRdlItem.ParentElement != null &&
                    draggedRdlItem.ParentElement.ParentElement is RDLOneItemContainer)
                {
                    CompositeCommand compCmd = new CompositeCommand();
                    compCmd.Add(cmd);

                    compCmd.Add(
                        ReportItemCommandFactory.Instance.CreateResizeCommand(
                            draggedRdlItem,
                            LengthUnitConverter.ConvertDiToInch(originInfo.OriginalControlSize.Height),
                            LengthUnitConverter.ConvertDiToInch(originInfo.OriginalControlSize.Width)));

                    cmd = compCmd;
                }

                // The command runs through the initiating control's command manager, so undo
                // belongs to the report the drag began in.
                originInfo.InitiatingReportControl.GetCommandManager().DoCommand(cmd);
            }

            // Marked handled even when there is no command, so an empty move still uses up the
            // drop.
            args.Handled = true;
        }

        #endregion
    }
}
