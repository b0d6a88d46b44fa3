/*
 * Copies, cuts, pastes and deletes report controls. Copying a report item clones its RDL item into
 * an in-memory map under a counter key, and only that key goes onto the Windows clipboard, under a
 * format name unique to this instance. Paste reads the key back, looks up the clones and adds a
 * fresh copy of each through one undoable composite command. When a textbox has a non-empty text
 * selection, plain text is copied instead and pasted into the selected textbox or textboxes. Each
 * public entry point first checks the parent report's matching permission flag. Single-element
 * calls first expand a control with selectable children into its selected children.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using TorriRa.UI.InteractionLogic;
using TorriRa.UI.ReportControls;

namespace TorriRa.UI {
    public class ClipBoardManager {
        /// <summary>
        /// Built from this instance's hash code, so Paste and ValidPasteObjectOnClipBoard only
        /// recognise keys that this instance wrote under the same format name.
        /// </summary>
        readonly string _rdlObjectClipboardFormat;
        readonly ReportControl _parentReport;
        /// <summary>
        /// Holds at most one entry, because StoreInKeyToCloneMap clears it before adding the new
        /// key; a key left on the clipboard by an earlier copy therefore no longer resolves.
        /// </summary>
        readonly Dictionary<string, IList<ReportItem>> _reportItemCloneMap = new Dictionary<string, IList<ReportItem>>();

        /// <summary>
        /// Incremented on every successful store, so each copy gets a new key: the first is "1",
        /// the next "2", and so on.
        /// </summary>
        private int keyCount;
        /// <summary>
        /// Offset in inches added to the Top and Left of pasted clones. A copy sets it to one step
        /// S and each successful paste adds S (S, 2S, 3S…), so repeated pastes don't land on top of
        /// each other; a cut sets it to 0 so the first paste returns to the original spot.
        /// </summary>
        private double _shiftDistance;

        /// <summary>
        /// Region of the first copied control. Paste uses its RDL region as the default target
        /// instead of the report body. A text copy leaves it unchanged.
        /// </summary>
        private ReportRegionBase _regionCopiedFrom;

        private static readonly ILogger LOGGER = SDK.GetLogger(typeof(ClipBoardManager));

        public ClipBoardManager(ReportControl parentReport) {
            _parentReport = parentReport;
            _rdlObjectClipboardFormat = GetHashCode().ToString();
        }

        #region Copy Methods
        /// <summary>
        /// A single element goes through the single-element path so it can be expanded into
        /// selected children; an empty list does nothing. For several elements, the region is taken
        /// from the first one only.
        /// </summary>
        public void Copy(IList<FrameworkElement> copiedControls) {
            if (!_parentReport.IsCopyAllowed) {
                LOGGER.Info("Copy(IList<FrameworkElement>) is aborting because Copy is not allowed at this moment.");
                return;
            }
            if (copiedControls.Count == 1)
            {
                Copy(copiedControls[0]);
                return;
            }
            if (copiedControls.Count > 1) {//we need to copy all controls into rdl items, store them in a Map, and put the mapkey in the windows clipboard 
                string mapKey = StoreInKeyToCloneMap(copiedControls);
                if (!string.IsNullOrEmpty(mapKey)) {
                    AddItemToWindowsClipboard(mapKey);
                    _regionCopiedFrom = InteractionLogicUtils.DetermineParentRegion(copiedControls[0]);
                }
            }
        }

        public void Copy(FrameworkElement copiedControl) {
            Copy(copiedControl, true);
        }

        /// <summary>
        /// With expansion on, an empty expansion falls back to the original control, one target is
        /// copied directly, and several go to the list overload; that list has more than one entry,
        /// so it is stored at once rather than expanded again.
        /// </summary>
        public void Copy(FrameworkElement copiedControl, bool getTargetElementsFromCtrlWithSelectableChildren) {
            if (!_parentReport.IsCopyAllowed) {
                LOGGER.Info("Copy(FrameworkElement) is aborting because Copy is not allowed at this moment.");
                return;
            }
            if (getTargetElementsFromCtrlWithSelectableChildren)
            {
                IList<FrameworkElement> targetElements = GetTargetElements(copiedControl);
                if (targetElements.Count <= 0)
                {
                    LOGGER.Error("Copy(): GetTargetElements() returned an empty list...");
                    CopyImpl(copiedControl);
                    return;
                }
                if (targetElements.Count == 1)
                {
                    CopyImpl(targetElements[0]);
                    return;
                }
                Copy(targetElements);
            }
            else
            {
                CopyImpl(copiedControl);
            }
        }
        #endregion

        #region Cut Methods
        /// <summary>
        /// Copies and then deletes, so the clones exist before the originals are removed. For more
        /// than one control, Delete(list) issues a single composite delete.
        /// </summary>
        public void Cut(IList<FrameworkElement> cutControls) {
            if (!_parentReport.IsCutAllowed) {
                LOGGER.Info("Cut(IList<FrameworkElement>) is aborting because Cut is not allowed at this moment.");
                return;
            }
            if (cutControls.Count == 1)
            {
                Cut(cutControls[0]);
                return;
            }
            if (cutControls.Count > 1) {
                Copy(cutControls);
                Delete(cutControls);
                // Reset after the copy has set it to one step, so the first paste after a cut
                // lands at the cut items' original position.
                _shiftDistance = 0;
            }
        }

        public void Cut(FrameworkElement cutControl) {
            Cut(cutControl, true);
        }

        public void Cut(FrameworkElement cutControl, bool getTargetElementsFromCtrlWithSelectableChildren) {
            if (!_parentReport.IsCutAllowed) {
                LOGGER.Info("Cut(FrameworkElement) is aborting because Cut is not allowed at this moment.");
                return;
            }
            // A null control ends the cut here without touching the clipboard, the map or the
            // shift distance.
            if (cutControl == null) {
                return;
            }
            if (getTargetElementsFromCtrlWithSelectableChildren)
            {
                IList<FrameworkElement> targetElements = GetTargetElements(cutControl);
                if (targetElements.Count <= 0)
                {
                    LOGGER.Error("Cut(): GetTargetElements() returned an empty list...");
                    CutImpl(cutControl);
                    return;
                }
                if (targetElements.Count == 1)
                {
                    CutImpl(targetElements[0]);
                    return;
                }
                Cut(targetElements);
            }
            else
            {
                CutImpl(cutControl);
            }
        }
        #endregion

        #region Paste Methods
        /// <summary>
        /// Report data takes priority over text: the instance format is checked first, and the text
        /// branch runs only when that format is absent.
        /// </summary>
        public void Paste() {
            if (!_parentReport.IsPasteAllowed) {
                LOGGER.Info("Paste() is aborting because Paste is not allowed at this moment.");
                return;
            }
            IReportItemContainer reportItemContainer;
            if (System.Windows.Clipboard.ContainsData(_rdlObjectClipboardFormat))
            {
                string reportItemKey = System.Windows.Clipboard.GetData(_rdlObjectClipboardFormat) as string;
                if (!string.IsNullOrEmpty(reportItemKey))
                {
                    // Target container order: the report body by default, then the region the
                    // items were copied from, then an RDLOneItemContainer that holds the single
                    // selected item.
                    reportItemContainer = _parentReport.BodyControl.RDLBody;
                    if (_regionCopiedFrom != null)
                    {
                        reportItemContainer = _regionCopiedFrom.RDLReportRegion;
                    }
                    if (_parentReport.SelectionManager.SelectedItems.Count == 1)
                    {
                        var container = GetTargetElement(_parentReport.SelectionManager.SelectedElement) as IRdlReportItemControl;
                        if (container != null)
                        {
                            // The item's container is its grandparent link
                            // (ParentElement.ParentElement); with no parent the owner stays null
                            // and the earlier choice stands.
                            IReportItemContainer selectedReportItemOwner = container.RdlReportItem.ParentElement == null ? null : (IReportItemContainer)container.RdlReportItem.ParentElement.ParentElement;
                            if (selectedReportItemOwner != null && selectedReportItemOwner is RDLOneItemContainer)
                            {
                                reportItemContainer = selectedReportItemOwner;
                            }
                        }
                    }
                    CompositeCommand command = null;
                    // Only the most recent key is in the map, so an older key read from the
                    // clipboard leaves command null and nothing is pasted.
                    if (_reportItemCloneMap.ContainsKey(reportItemKey))
                    {
                        command = new CompositeCommand();
                        foreach (ReportItem ri in _reportItemCloneMap[reportItemKey])
                        {
                            // Items that yield no command are left out; if none yield one, the
                            // count check below skips execution.
                            IUndoableCommand addReportItemCommand = CreateAddReportItemCommand(_parentReport.RDLReport, ri, reportItemContainer, _shiftDistance);
                            if (addReportItemCommand != null)
                            {
                                command.Add(addReportItemCommand);
                            }
                        }
                    }
                    if (command != null && command.Count > 0)
                    {
                        // All additions run as one command, so a single undo removes the whole
                        // paste.
                        this._parentReport.GetCommandManager().DoCommand(command);
                        _shiftDistance += Constants.PastedObjectShiftDistance;
                    }
                }
            }
            else if (System.Windows.Clipboard.ContainsText())
            {
                // Plain text replaces the current selection of the selected textbox or, for a
                // control with selectable children, of each editable textbox among its selected
                // children; read-only textboxes are left alone.
                if (_parentReport.SelectionManager.SelectedElement is TextboxControl)
                {
                    TextboxControl textBox = (TextboxControl)_parentReport.SelectionManager.SelectedElement;
                    if (!textBox.IsReadOnly)
                    {
                        textBox.Selection.Text = System.Windows.Clipboard.GetText();
                    }
                }
                else if (_parentReport.SelectionManager.SelectedElement is IControlWithSelectableChildren)
                {
                    IControlWithSelectableChildren selectedCtrlWithChildren = (IControlWithSelectableChildren)_parentReport.SelectionManager.SelectedElement;
                    if (selectedCtrlWithChildren.SelectedItems != null)
                    {
                        foreach (DependencyObject dependencyObject in selectedCtrlWithChildren.SelectedItems)
                        {
                            TextboxControl textBox = dependencyObject as TextboxControl;
                            if (textBox != null && !textBox.IsReadOnly)
                            {
                                textBox.Selection.Text = System.Windows.Clipboard.GetText();
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Delete Methods
        public void Delete(FrameworkElement item)
        {
            Delete(item, true);
        }

        /// <summary>
        /// Expansion mirrors Copy: an empty result deletes the original item, one target is deleted
        /// directly, and several go to the list overload as one composite command.
        /// </summary>
        public void Delete(FrameworkElement item, bool getTargetElementsFromCtrlWithSelectableChildren) {
            if (!_parentReport.IsDeleteAllowed) {
                LOGGER.Info("Delete(FrameworkElement) is aborting because Delete is not allowed at this moment.");
                return;
            }
            if (getTargetElementsFromCtrlWithSelectableChildren)
            {
                IList<FrameworkElement> targetElements = GetTargetElements(item);
                if (targetElements.Count <= 0)
                {
                    LOGGER.Error("Delete(): GetTargetElements() returned an empty list...");
                    DeleteImpl(item);
                    return;
                }
                if (targetElements.Count == 1)
                {
                    DeleteImpl(targetElements[0]);
                    return;
                }
                Delete(targetElements);
            }
            else
            {
                DeleteImpl(item);
            }
        }

        /// <summary>
        /// An empty list reaches DeleteImpl, where the composite has no entries, comes back null
        /// and nothing is executed.
        /// </summary>
        public void Delete(IList<FrameworkElement> items) {
            if (!_parentReport.IsDeleteAllowed) {
                LOGGER.Info("Delete(IList<FrameworkElement>) is aborting because Delete is not allowed at this moment.");
                return;
            }
            if (items.Count == 1)
            {
                Delete(items[0]);
                return;
            }
            DeleteImpl(items);
        }
        #endregion

        #region private methods
        /// <summary>
        /// Replaces the clipboard contents with a data object that holds only the key, resets the
        /// paste offset to one step and makes sure the ribbon's paste button is enabled.
        /// </summary>
        void AddItemToWindowsClipboard(string mapKey) {
            DataObject data = new DataObject(_rdlObjectClipboardFormat, mapKey);
            System.Windows.Clipboard.SetDataObject(data);
            _shiftDistance = Constants.PastedObjectShiftDistance;
            if (!_parentReport.UIEngine.RibbonControlPresenter.PasteButtonEnabled) {
                _parentReport.UIEngine.RibbonControlPresenter.PasteButtonEnabled = true;
            }
        }

        /// <summary>
        /// A textbox with a non-empty selection puts plain text on the clipboard and leaves the
        /// clone map and source region unchanged; a textbox with an empty selection is copied as a
        /// report item like any other control.
        /// </summary>
        void CopyImpl(FrameworkElement copiedControl) {
            TextboxControl textboxControl = copiedControl as TextboxControl;
            if (textboxControl != null) {
                TextRange selection = textboxControl.Selection;
                if (!selection.IsEmpty) {
                    System.Windows.Clipboard.SetText(selection.Text);
                    if (!_parentReport.UIEngine.RibbonControlPresenter.PasteButtonEnabled) {
                        _parentReport.UIEngine.RibbonControlPresenter.PasteButtonEnabled = true;
                    }
                    return;
                }
            }
            string mapKey = StoreInKeyToCloneMap(copiedControl);
            if (!string.IsNullOrEmpty(mapKey)) {
                AddItemToWindowsClipboard(mapKey);
                _regionCopiedFrom = InteractionLogicUtils.DetermineParentRegion(copiedControl);
            }
        }

        void CutImpl(FrameworkElement cutControl) {
            CopyImpl(cutControl);
            // The clipboard content decides what was copied. Text means the selection is cleared.
            // The cast runs only when the cut control is a textbox.
            if (System.Windows.Clipboard.ContainsText() && cutControl is TextboxControl) {
                TextboxControl textBox = (TextboxControl)cutControl;
                textBox.Selection.Text = string.Empty;
            } else if (System.Windows.Clipboard.ContainsData(_rdlObjectClipboardFormat)) {
                // The clipboard holds report data, so the original is deleted and the offset is
                // zeroed to match a multi-item cut.
                DeleteImpl(cutControl);
                _shiftDistance = 0;
            }
        }
        /// <summary>
        /// Controls that aren't report item controls yield no command and are ignored without
        /// error.
        /// </summary>
        void DeleteImpl(FrameworkElement item) {
            IUndoableCommand deleteReportItemCommand = CreateDeleteReportItemCommand(item);
            if (deleteReportItemCommand != null) {
                _parentReport.GetCommandManager().DoCommand(deleteReportItemCommand);
            }
        }
        void DeleteImpl(IList<FrameworkElement> items) {
            IUndoableCommand deleteReportItemCommand = CreateDeleteReportItemCommand(items);
            if (deleteReportItemCommand != null) {
                _parentReport.GetCommandManager().DoCommand(deleteReportItemCommand);
            }
        }

        /// <summary>
        /// True when the clipboard holds a key under this instance's format or any text; it does
        /// not check whether the key is still in the clone map.
        /// </summary>
        public bool ValidPasteObjectOnClipBoard() {
            DataObject data = (DataObject)System.Windows.Clipboard.GetDataObject();
            string rdlTextFormat = data.GetData(_rdlObjectClipboardFormat) as string;
            return (rdlTextFormat != null) || data.ContainsText();
        }

        string StoreInKeyToCloneMap(FrameworkElement control)
        {
            if (control != null)
            {
                IList<FrameworkElement> controls = new List<FrameworkElement>();
                controls.Add(control);
                return StoreInKeyToCloneMap(controls);
            }
            return null;
        }

        /// <summary>
        /// Null or empty input returns before the map is cleared, so the previous copy stays
        /// pasteable. Any other input clears the map, even when none of the controls turn out to be
        /// report items.
        /// </summary>
        string StoreInKeyToCloneMap(IList<FrameworkElement> controls)
        {
            if (controls == null || controls.Count == 0)
            {
                return null;
            }
            _reportItemCloneMap.Clear();
            var items = new List<ReportItem>();
            foreach (FrameworkElement control in controls)//loop through the selected items and pull out the ReportItems.
            {
                var ctrl = control as IRdlReportItemControl;
                // Non-report controls are skipped; if all are skipped, no key is made and null is
                // returned.
                if (ctrl != null)//only report items (the dataFeildControlContainter is of type IRdlReportItemControl
                {
                    ReportItem cloneReportItem = ctrl.RdlReportItem.Clone() as ReportItem;

                    if (!(control.Parent is ReportRegionBase))//this control is a child of another reportItem
                    {
                        // The clone is given an absolute position by summing Left and Top up the
                        // chain of report-item ancestors. Example: a child at Left 0.5 in inside a
                        // rectangle at Left 2 in, which sits directly in the body, gets Left 2.5
                        // in; the loop stops when the grandparent isn't a ReportItem.
                        ReportItem parentReportItem = ctrl.RdlReportItem;
                        Point parentLocation = new Point();
                        do
                        {
                            parentLocation.X += parentReportItem.Left.Inches;
                            parentLocation.Y += parentReportItem.Top.Inches;
                            parentReportItem = parentReportItem.ParentElement.ParentElement as ReportItem;
                        }
                        while (parentReportItem != null);
                        cloneReportItem.Left.Inches = parentLocation.X;
                        cloneReportItem.Top.Inches = parentLocation.Y;

                        var parentItemContainer = ctrl.RdlReportItem.ParentElement.ParentElement as RDLOneItemContainer;
                        if (parentItemContainer != null)//this is one of those controls that gets stretched to the parent's height and width (ColumnHeader/Footer etc.)
                        {
                            // Items that are stretched to fit their container take their rendered
                            // size, so the clone keeps the size it was shown at rather than its
                            // stored size.
                            cloneReportItem.Height.Pixels = Convert.ToInt32(control.ActualHeight);
                            cloneReportItem.Width.Pixels = Convert.ToInt32(control.ActualWidth);
                        }
                    }
                    items.Add(cloneReportItem);
                }
            }
            if (items.Count == 0)
            {
                return null;
            }
            keyCount++;
            _reportItemCloneMap.Add(keyCount.ToString(), items);
            return keyCount.ToString();
        }

        /// <summary>
        /// For containers that aren't RDLOneItemContainer, the position is the original plus the
        /// shift, clamped to fit: the bottom against the target region's height and the right edge
        /// against the report width. One-item containers get 0 for both.
        /// </summary>
        static IUndoableCommand CreateAddReportItemCommand(Report report, ReportItem reportItem, IReportItemContainer rItemContainer, double shiftDistance)
        {
            // Shift the top and left position
            // IF is not a OneItem containers (e.g.: body, pageheader, pagefooter..)
            double yLocation = 0;
            double xLocation = 0;
            if (!(rItemContainer is RDLOneItemContainer))
            {
                yLocation = reportItem.Top.Inches + shiftDistance;
                xLocation = reportItem.Left.Inches + shiftDistance;
                var parentReport = rItemContainer as IRdlReportRegion;
                if (parentReport != null) {
                    double height = reportItem.Height.Inches;
                    double width = reportItem.Width.Inches;
                    // Example: region height 2 in, item Top 1.5 in, height 1 in, shift 0.25 in: y
                    // = 1.75, and 1.75 + 1 > 2, so y becomes 2 - 1 = 1.0.
                    if (height > 0 && (yLocation + height) > parentReport.Height.Inches)
                    {
                        yLocation = parentReport.Height.Inches - height;
                    }
                    if (width > 0 && (xLocation + width) > report.Width.Inches)
                    {
                        xLocation = report.Width.Inches - width;
                    }
                }
            }
            var sizeAndPosition = new SizeAndPosition<double?>(yLocation, xLocation, null, null);
            // The stored clone is cloned again, so each paste inserts a distinct object and the
            // map entry stays reusable for later pastes.
            return ReportItemCommandFactory.Instance.CreateChangeParentCommand((ReportItem)reportItem.Clone(), rItemContainer, sizeAndPosition);
        }

        /// <summary>
        /// Sized to the input count; controls that give no delete command are dropped, and null is
        /// returned when none remain so callers run nothing.
        /// </summary>
        static IUndoableCommand CreateDeleteReportItemCommand(IList<FrameworkElement> reportItems) {
            var command = new CompositeCommand(reportItems.Count);
            // if command is null then there is something wrong with the reportItem passed in, just ignore it
            foreach (FrameworkElement control in reportItems) {
                IUndoableCommand deleteCommand = CreateDeleteReportItemCommand(control);
                if (deleteCommand != null) {
                    command.Add(deleteCommand);
                }
            }
            if (command.Count == 0) {
                return null;
            }
            return command;
        }

        static IUndoableCommand CreateDeleteReportItemCommand(FrameworkElement element) {
            var control = element as IRdlReportItemControl;

            if (control == null) {
                return null;
            }
            return new DeleteReportItemCommand(control.RdlReportItem);
        }

        /// <summary>
        /// Follows the first selected child that is a report item control down through nested
        /// selectable containers and returns the deepest one found; otherwise it returns the start
        /// element.
        /// </summary>
        static FrameworkElement GetTargetElement(FrameworkElement startElement)
        {
            var startingControlWithChildren = startElement as IControlWithSelectableChildren;
            if (startingControlWithChildren == null)
            {
                return startElement;
            }

            foreach (var child in startingControlWithChildren.SelectedItems)
            {
                if (child is IRdlReportItemControl && child is FrameworkElement)
                {
                    return GetTargetElement((FrameworkElement)child);
                }
            }
            return startElement;
        }

        /// <summary>
        /// Expands a container only when some, but not all, of its children are selected; with all
        /// children selected, or none, the container itself is the target. One selected child is
        /// expanded recursively, while several are returned as they are, without recursing, keeping
        /// only those that are FrameworkElements.
        /// </summary>
        static IList<FrameworkElement> GetTargetElements(FrameworkElement startElement)
        {
            var startingControlWithChildren = startElement as IControlWithSelectableChildren;
            if (startingControlWithChildren != null && startingControlWithChildren.SelectedItems.Count > 0 &&
                !startingControlWithChildren.IsAllChildrenSelected)
            {
                if (startingControlWithChildren.SelectedItems.Count == 1)
                    return GetTargetElements((FrameworkElement)startingControlWithChildren.SelectedItems[0]);

                var samples = new List<FrameworkElement>(startingControlWithChildren.SelectedItems.Count);
                foreach (var x in startingControlWithChildren.SelectedItems)
                {
                    var element = x as FrameworkElement;
                    if (element != null)
                        samples.Add(element);
                }
                return samples;
            }
            return new List<FrameworkElement>(1) { startElement };
        }
        #endregion
    }
}
