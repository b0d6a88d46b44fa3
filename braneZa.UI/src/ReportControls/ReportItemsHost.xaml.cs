using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TorriRa.BusinessLayer.Repository;
using TorriRa.BusinessLayer.Report;
using TorriRa.Common;
using TorriRa.RDL;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using TorriRa.UI.Adorners;
using TorriRa.Logging;

namespace TorriRa.UI.ReportControls
{
    /// <summary>
    /// Represents the host of the 0..n items of a report item collection owner.  
    /// </summary>
    public partial class ReportItemsHost : Canvas, IReportItemContainerControl, IRdlReportChildControl
    {
        private static readonly ILogger Logger = BusinessLayer.SDK.GetLogger(typeof(ReportItemsHost));

        /// <summary>
        /// Set only by the collection constructor; null in single-child mode. Many members use this
        /// to tell the two modes apart.
        /// </summary>
        private readonly ReportItems _ReportItemCollection;
        /// <summary>
        /// Set only by the single-item constructor; null in multiple-child mode.
        /// </summary>
        private readonly RDLOneItemContainer _SingleReportItemHost;
        private readonly ReportControl _ReportControl;
        private readonly ReportItemsHostBehavior _Behavior;
        /// <summary>
        /// One control per report item. Add throws on a duplicate key, so each item must be removed
        /// before it is added again.
        /// </summary>
        private readonly Dictionary<ReportItem, FrameworkElement> _ReportItemToControlMap = new Dictionary<ReportItem, FrameworkElement>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportItemsHost"/> class.
        /// This constructor is used to contain a collection of 0..n report items.  
        /// The reportItems parameter may update the collection over time when report 
        /// items are added or removed.  No report items can be removed from this container via
        /// user drag and drop though.  I can later be changed to allow that.
        /// </summary>
        /// <param name="reportControl">The control used to render the report item and the Report.</param>
        /// <param name="reportItems">The report item collection.</param>
        public ReportItemsHost(ReportControl reportControl, ReportItems reportItems, ReportItemsHostBehavior behavior)
            : this( reportControl, behavior )
        {
            if (reportItems == null)
            {
                throw new ArgumentNullException("reportItems");
            }

            // SingleChild mode needs an RDLOneItemContainer, so this constructor rejects it and
            // takes only collection behaviors.
            if (behavior == ReportItemsHostBehavior.SingleChild)
            {
                throw new ArgumentException("behavior");
            }

            _ReportItemCollection = reportItems;

            // Existing items are drawn without being selected, so building the host does not
            // change the current selection.
            foreach (ReportItem ri in _ReportItemCollection)
            {
                AddReportItemToCollection(ri, false);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportItemsHost"/> class.
        /// This constructor is used to contain a single 0..1 report item where the 
        /// container manages how the single report item is swapped out when its 
        /// removed/replaced.  
        /// </summary>
        /// <param name="reportControl">The control used to render the report item and the Report.</param>
        /// <param name="reportItem">The report item collection.</param>
        public ReportItemsHost(ReportControl reportControl, RDLOneItemContainer reportItem )
            : this ( reportControl, ReportItemsHostBehavior.SingleChild )
        {
            if (reportItem == null)
            {
                throw new ArgumentNullException("reportItem");
            }

            _SingleReportItemHost = reportItem;
            // The hosted ReportItem is passed on without a null check, and
            // AddReportItemToCollection does nothing for a null item, so an empty container shows
            // no child.
            AddReportItemToCollection(_SingleReportItemHost.ReportItem, false);            
        }

        /// <summary>
        /// This is the common constructor code.
        /// </summary>
        /// <param name="reportControl">The report control owner.</param>
        /// <param name="behavior">The behavior of the controller.</param>
        private ReportItemsHost ( ReportControl reportControl, ReportItemsHostBehavior behavior )
            :base ()
        {
            InitializeComponent();
            _ReportControl = reportControl;
            _Behavior = behavior;
            // A single-child host accepts drops, while a multiple-child host starts insertion of a
            // new item on mouse down.
            switch (this.ReportItemsHostBehavior)
            {
                case ReportItemsHostBehavior.SingleChild:
                    {
                        Drop += SingleChild_Drop;
                        break;
                    }
                case ReportItemsHostBehavior.MultipleChild:
                    {
                        PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(HandlePreviewMouseLeftButtonDown);
                        break;
                    }
                default:
                    break;
            }
            // Event subscriptions to the model are made on Loaded and removed on Unloaded, so a
            // host that is unloaded does not stay referenced by the model.
            Loaded += new RoutedEventHandler(ReportItemsHost_Loaded);
            Unloaded += new RoutedEventHandler(ReportItemsHost_Unloaded);
        }


        #region public properties

        /// <summary>
        /// If this instance was constructed with the report item collection constructor, return it.
        /// Otherwise if it was constructed with the report item constructor, return null.
        /// </summary>
        public ReportItems ReportItemCollection
        {
            get
            {
                return _ReportItemCollection;
            }
        }

        /// <summary>
        /// If this instance was constructed with the report item collection constructor, return owner.
        /// Otherwise if it was constructed with the report item constructor, return null.
        /// </summary>
        public IHasReportItems MultiReportItemParent
        {
            get
            {
                if (_ReportItemCollection == null)
                {
                    return null;
                }
                return _ReportItemCollection.ParentElement as IHasReportItems;
            }
        }

        /// <summary>
        /// If this instance was constructed with the report item constructor, return owner.
        /// Otherwise if it was constructed with the report item collection constructor, return null.
        /// </summary>
        public RDLOneItemContainer SingleReportItemParent
        {
            get
            {
                return this._SingleReportItemHost;
            }
        }

        /// <summary>
        /// Returns the object that contains the report items.  This is usually a ReportItems 
        /// collection, but when dealing with headers/footers can also be a ReportItem.
        /// IReportItemContainer was used here becuase a RDL.Header or RDL.Footer
        /// object are different objects. 
        /// </summary>
        public IReportItemContainer RDLContainer
        {
            get
            {
                // Single-item mode wins; otherwise the owner of the collection is returned, which
                // can be null if that owner is not an IHasReportItems.
                IReportItemContainer c = _SingleReportItemHost;
                if (c == null)
                {
                    c = MultiReportItemParent;
                }
                return c;
            }
        }

        /// <summary>
        /// When used in SingleChild mode, this returns the UIElement of the ReportItem.  
        /// If not in single child mode, or in single child mode but there is no data contained 
        /// within, null is returned.
        /// </summary>
        public UIElement SingleItemHostChildUIElement
        {
            get
            {
                if ((this.ReportItemsHostBehavior != ReportItemsHostBehavior.SingleChild) ||
                    (Children.Count <= 0))
                {
                    return null;
                }
                // In single-child mode the hosted control is always the only child, at index 0.
                return Children[0];
            }
        }

        /// <summary>
        /// Gets the way this report items host is behaving.  I.e. the way in which it contains one or more
        /// ReportItems and how it handles adding, moving and removing of items from it.  
        /// This designer supports the ReportItems and RDLOneItemContainer approaches outlined by the RDL 
        /// designs, however the RDLOneItemContainer is also always wrapped within it.  The only way to tell
        /// the difference between if this is being used as a SingleHost or to host a ReportItems RDL type
        /// is to access the behavior property.  
        /// </summary>
        /// <value>The way this host is behaving with the object(s) that it manages.</value>
        public ReportItemsHostBehavior ReportItemsHostBehavior
        {
            get
            {
                return _Behavior;
            }
        }

        /// <summary>
        /// Fetches the report control that owns this object.
        /// </summary>
        public ReportControl OwnerReportControl
        {
            get
            {
                return _ReportControl;
            }
        }

        /// <summary>
        /// Gets the mapping between the report items collection and the childrens controls.  
        /// </summary>
        public Dictionary<ReportItem, FrameworkElement> ReportItemToControlMap
        {
            get
            {
                return _ReportItemToControlMap;
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// This returns the preview drop adorner.  This instance is unique to the object 
        /// type.  For example, when called on a TableCell it will return an implementation 
        /// of IDropPreviewAdorner that supports previewing inside a table cell.  When called on 
        /// a Matrix it gets something different.  This essentially abstracts each report object.
        /// </summary>
        /// <returns>The IDropPreviewAdorner implementation (always non-null to indicate support of this feature).</returns>
        public virtual IDropPreviewAdorner GetDropPreviewAdorner()
        {
            // Subclasses override this to give their own preview; the base always returns a new
            // adorner and never null.
            return new DropPreviewAdorner(this, this.OwnerReportControl);
        }
        #endregion

        /// <summary>
        /// Handles the ReportItemsHost Loaded event.  It will adjust the contents if hosting multiple items.  
        /// In short, this handles the case where report item collections are added or removed when it is not 
        /// directly related to the report item host. (Such as undo or redo). 
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void ReportItemsHost_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribed on every Loaded and removed on Unloaded, so repeated load and unload
            // cycles do not pile up handlers.
            OwnerReportControl.CursorModeChanged += new EventHandler(OwnerReportControl_CursorModeChanged);

            if (_ReportItemCollection != null)
            {
                // The approach here is necessary because the report items host can be recreated for the same 
                // report item(s).  This happens quite often for the TableRow/TableCell/ReportItems combo.
                // For example when viewing an empty table, its easy to enter data in a row/cell and then press
                // delete row (right-mouse/context menu).  Visually this deletes the only row, but it doesn't
                // remove the RDL.Table TableRow or TableCell because they are required.  Instead it simply adjusts
                // the ReportItems.Removed property to true (in the undoable datamodel).  So the prior tablerow/cell
                // and associated reportItemHosts are unloaded, and new ones are created/loaded, so this handler is 
                // hit each time.  The ReportItems are identical (ignoring the removed field).  
                // Now only the adding of items is necessary in our case where it puts together the controls, so
                // that logic was moved to the else, since by leveraging the fact that ReportItems.Removed did 
                // not get changed in our sample scenario above we have cut the controls down to size quite a bit!
                if ((_ReportItemCollection.Count > 0) || (Children.Count > 0))
                {
                    // Remove all items that have been removed externally (like through a command or undo).
                    List<ReportItem> drawnReportItems = new List<ReportItem>(Children.Count);
                    // The drawn items are copied into a list first, because removing children
                    // while enumerating Children would break the enumeration.
                    foreach (UIElement ue in this.Children)
                    {
                        IRdlReportItemControl rdlChild = ue as IRdlReportItemControl;
                        if (rdlChild != null)
                        {
                            drawnReportItems.Add(rdlChild.RdlReportItem);
                        }
                    }

                    foreach (ReportItem ri in drawnReportItems)
                    {
                        // Controls whose item has left the model since the last load are removed
                        // before any new controls are created.
                        if (!_ReportItemCollection.Contains(ri))
                        {
                            RemoveReportItemFromCollection(ri);
                        }
                    }

                    // Add all items that have been added externally (like through a command or undo).
                    foreach (ReportItem ri in _ReportItemCollection)
                    {
                        if (!drawnReportItems.Contains(ri))
                        {
                            // Items that were restored while the host was unloaded are added
                            // without selection, to avoid a selection jump when the host becomes
                            // visible.
                            AddReportItemToCollection(ri, false);
                        }
                    }
                }

                // Hook the collection changed event.
                _ReportItemCollection.CollectionChanged += HandleReportItemCollectionChanged;
            }

            if (_SingleReportItemHost != null )
            {
                // Check to see if this object is already hosting a ReportItem as a child. If it isn't then the collection changed
                // event will deal with creating one, otherwise, we have to make sure that the SingleReportItemParent.ReportItem is
                // the same as the child we have already created.  If they different we remove the one we created, and use the
                // new one.
                ReportItem hostedItem = null;
                foreach (UIElement ue in this.Children)
                {
                    IRdlReportItemControl rdlChild = ue as IRdlReportItemControl;
                    if (rdlChild != null)
                    {
                        hostedItem = rdlChild.RdlReportItem;
                        break;
                    }
                }

                // The match is by reference, so a replaced but equal-looking item still gets a
                // fresh control.
                if (!Object.ReferenceEquals(hostedItem, _SingleReportItemHost.ReportItem))
                {
                    if (hostedItem != null)
                    {
                        // The old control is removed before the new one is added, keeping one
                        // child and one map entry.
                        RemoveReportItemFromCollection(hostedItem);
                    }
                    AddReportItemToCollection(_SingleReportItemHost.ReportItem, false);
                }

                // Regardless of if we needed to add / redo the host.ReportItem, we still need to listen for changes
                // so we can do the redo later.
                _SingleReportItemHost.PropertyChanged += _SingleReportItemHost_PropertyChanged;
            }
        }

        /// <summary>
        /// Handles the ReportItemsHost Unloaded event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void ReportItemsHost_Unloaded(object sender, RoutedEventArgs e)
        {
            OwnerReportControl.CursorModeChanged -= OwnerReportControl_CursorModeChanged;

            if (_ReportItemCollection != null)
            {
                _ReportItemCollection.CollectionChanged -= HandleReportItemCollectionChanged;
            }
            if (_SingleReportItemHost != null)
            {
                _SingleReportItemHost.PropertyChanged -= _SingleReportItemHost_PropertyChanged;
            }
        }

        /// <summary>
        /// Handles the OwnerReportControl CursorModeChanged event.  
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event arguments.</param>
        void OwnerReportControl_CursorModeChanged(object sender, EventArgs e)
        {
            switch (OwnerReportControl.CursorMode)
            {
                case ReportControl.CursorModes.ObjectSelect:
                    // A null Cursor falls back to the cursor inherited from the parent.
                    Cursor = null; // This will default back to inheriting the cursor from an element.
                    break;
                case ReportControl.CursorModes.DragAndDrop:
                    // No matter what the mode is, when dragging, always leave the cursor alone.
                    break;
                case ReportControl.CursorModes.ResizingReportItem:
                    // While resizing, we leave the mouse alone too.
                    break;
                default:
                    // In insertion modes a single-child host shows an arrow, because inserting
                    // happens on multiple-child hosts, which show a cross.
                    if (this.ReportItemsHostBehavior == ReportItemsHostBehavior.SingleChild)
                    {
                        Cursor = Cursors.Arrow;
                    }
                    else
                    {
                        Cursor = Cursors.Cross;
                    }
                    break;
            }

            // This causes the mouse icon to change when we start inserting...
            ForceCursor = OwnerReportControl.IsCursorModeForReportItemInsertion();
        }

        /// <summary>
        /// Handles the Drop event when hosting a single child.
        /// </summary>
        /// <param name="args">the arguments.</param>
        private void SingleChild_Drop(object sender, DragEventArgs args)
        {
            // Handled is set by a child that has already processed the drop, so this returns early
            // to avoid handling the same drop twice.
            if (args.Handled)
            {
                // Since WPF dispatches events to the most specific
                // element first, the first element that can handle a Drop event
                // will get the event first. All controls that can be a child of a canvas
                // are currently handling this event so that no one else during the bubble
                // phase, namely the canvas, gets the event, but also to start the editing of the textbox
                // if we are in insert mode. 
                return;
            }

            // Figure out what was dropped.
            DraggableControlOriginInfo controlInfo = DragAndDropUtils.Instance.GetReportItemDragAndDropData( args);
            if (controlInfo != null)
            {
                // Make sure we're not moving control to same area...
                if ((controlInfo.DraggedRdlItem.ParentElement == null) ||
                    (controlInfo.DraggedRdlItem.ParentElement.ParentElement != _SingleReportItemHost))
                {
                    // Recalculate what we need to; update the model.
                    BusinessLayer.IUndoableCommand cmd = controlInfo.ReportItemCtrlMoveLogic.AdjustMoveResult(this, 0, 0).CreateCommandFromResult();

                    if (cmd != null)
                    {
                        OwnerReportControl.GetCommandManager().DoCommand(cmd);
                    }
                    else
                    {
                        Logger.Error("Failed to create command for handling drag-and-drop within report body!");
                    }
                }
                args.Handled = true;
            }
            else
            {
                // Figure out if a field was dropped.
                Field f = DragAndDropUtils.Instance.GetDataFieldDrapAndDropData(args);
                if (f != null )
                {

                    // A dropped field becomes a new textbox whose value is the field's default
                    // expression, placed here through an undoable change-parent command.
                    Textbox txtBox = (Textbox)ReportItemFactory.CreateReportItem(ReportItemType.TextBox);
                    txtBox.Value.SetSourceAndValidate(RDLUtil.GetDefaultFieldExpression(f, _SingleReportItemHost));

                    BusinessLayer.IUndoableCommand cmd = ReportItemCommandFactory.Instance.CreateChangeParentCommand(txtBox, _SingleReportItemHost);
                    if (cmd != null)
                    {
                        OwnerReportControl.GetCommandManager().DoCommand(cmd);
                    }
                    else
                    {
                        Logger.Error("Failed to create command for handling data field drag-and-drop!");
                    }
                    args.Handled = true;
                }
                else
                {
                    // The last case is a library browser element; drops of anything else are left
                    // unhandled so that they bubble up.
                    ISemanticElement semanticElement = DragAndDropUtils.Instance.GetLibraryBrowserDragAndDropData(args);
                    if ( semanticElement != null )
                    {
                        _ReportControl.UIEngine.DocumentControlPresenter.AddReportItemForSemantic(this.SingleReportItemParent, 
                            semanticElement,
                            new SizeAndPosition<double?>(0, 0, null, null), true);
                        args.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the CollectionChanged event of the report item collection.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void HandleReportItemCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (ReportItem item in e.NewItems)
                    {
                        AddReportItemToCollection(item, true);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (ReportItem item in e.OldItems)
                    {
                        RemoveReportItemFromCollection(item);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (ReportItem item in e.NewItems)
                    {
                        // On Replace the new items are added before the old ones are removed; if
                        // the same item were in both lists, the map's Add would throw.
                        AddReportItemToCollection(item, true);
                    }
                    foreach (ReportItem item in e.OldItems)
                    {
                        RemoveReportItemFromCollection(item);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // On Reset both the visual children and the map are cleared so that they stay
                    // in step, and no controls are rebuilt here.
                    Children.Clear();
                    _ReportItemToControlMap.Clear();
                    break;
                case NotifyCollectionChangedAction.Move:
                    // On Move nothing happens, since canvas position comes from the item and not
                    // from its order in the collection.
                    break;
            }
        }

        /// <summary>
        /// Handles the SingleReportItemParent property changed event.  This is always used in SingleChild mode.
        /// Clearing the children removes the existing containerized item, and then adding it back in 
        /// actually adds the new one.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void _SingleReportItemHost_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ReportItem":
                    {
                        // Handle re-doing of the child.  This newly hosted report item should be adjusted in size 
                        // to reflect what the hosted report item (SingleReportItemHost) is now pointing at:
                        // Additionally, it should not be placed into top/left zero since it would potentially overlap
                        // and be hard to get to if it did.  
                        this.Children.Clear();
                        _ReportItemToControlMap.Clear();
                        if (_SingleReportItemHost.ReportItem != null)
                        {
                            // Selection is requested, but AddReportItemToCollection does not
                            // select in SingleChild mode.
                            AddReportItemToCollection(_SingleReportItemHost.ReportItem, true);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Creates a new child ReportItem UI based upon the report item type, and puts it into the Children collection.  
        /// </summary>
        /// <param name="item">The report item to add.</param>
        /// <param name="selectNewItem">Whether or not the new item should be selected automatically.</param>
        private void AddReportItemToCollection(ReportItem item, bool selectNewItem)
        {
            FrameworkElement childControl = null;

            if (item is Chart)
            {
                childControl = new ChartControl((Chart)item, OwnerReportControl);
            }
            else if (item is RDL.Image)
            {
                childControl = new ImageControl((RDL.Image)item, OwnerReportControl);
            }
            else if (item is Line)
            {
                childControl = new LineControl((Line)item, OwnerReportControl);
            }
            else if (item is List)
            {
                childControl = new ListControl((List)item, OwnerReportControl);
            }
            else if (item is Matrix)
            {
                childControl = new MatrixControl((Matrix)item, OwnerReportControl);
            }
            else if (item is Rectangle)
            {
                childControl = new RectangleControl((Rectangle)item, OwnerReportControl);
            }
            else if (item is Table)
            {
                childControl = new TableControl((Table)item, OwnerReportControl);
            }
            else if (item is Textbox)
            {
                childControl = new TextboxControl((Textbox)item, OwnerReportControl);
            }
            else if (item is Subreport)
            {
                childControl = new UnsupportedControl(item, CommonResources.GetString("Designer.UnsupportedControl.Message.SubreportNotSupported"));
            }
            else if (item is CustomReportItem)
            {
                childControl = new UnsupportedControl(item, CommonResources.GetString("Designer.UnsupportedControl.Message.CustomItemNotSupported"));
            }
            else
            {
                // Unknown item types get no control and no map entry.
                return; // We should never get here.  
            }

            // Most controls set their own size, but some don't.  Make sure 
            childControl.MinHeight = 0;
            childControl.MinWidth = 0;
            // In general, its best to put them on top and left zero.
            childControl.Margin = new Thickness(0, 0, 0, 0);

            if (this.ReportItemsHostBehavior != ReportItemsHostBehavior.SingleChild)
            {
                // In collection mode the item's parent is set to this collection;
                // RemoveReportItemFromCollection clears it only if it still points here.
                item.ParentElement = ReportItemCollection;
            }

            Children.Add(childControl);
            // Add throws if the item already has a control, so callers must remove the item first.
            _ReportItemToControlMap.Add(item, childControl);
            // Keep the new item the Width and Height alocated to its container's Width and Height.
            if (this.ReportItemsHostBehavior == ReportItemsHostBehavior.SingleChild)
            {
                // The child tracks the host's actual size, so in single-child mode it always fills
                // its container.
                BindingCollection bindings = new BindingCollection();
                bindings.Add(this, "ActualHeight", childControl, HeightProperty, null);
                bindings.Add(this, "ActualWidth", childControl, WidthProperty, null);
            }

            // Unsupported placeholders and single-child hosts never take part in selection here.
            if (!(childControl is UnsupportedControl) && (this.ReportItemsHostBehavior != ReportItemsHostBehavior.SingleChild))
            {
                if (selectNewItem)
                {
                    OwnerReportControl.SelectionManager.SelectSingleElement(childControl);
                    if (childControl is TextboxControl)
                    {
                        childControl.Focus();
                    }
                }
                else
                {
                    // Items that are not selected still need their adorners refreshed to match the
                    // new control.
                    SelectionManager.UpdateAdorners(childControl);
                }
            }
        }

        /// <summary>
        /// Removes a child reportitem UIElement from the Children collection.
        /// </summary>
        /// <param name="item">The report item to remove.</param>
        private void RemoveReportItemFromCollection(ReportItem item)
        {
            FrameworkElement childElement;
            if (_ReportItemToControlMap.TryGetValue(item, out childElement))
            {
                if (childElement != null)
                {
                    // There are cases where the child ReportItems' parent contains it, then it should
                    // be removed from the report item's collection as well.  This is the only spot that we 
                    // can do this, since we cannot determine if an item is being removed from this 
                    // place in the UI as opposed to the list, but later when we visit the UI and 
                    // Verify the report object model, we remove the issue.  Don't remove references
                    // to the report items here, it is not neccessary to maintain the data model:
                    if (item.ParentElement == ReportItemCollection)
                    {
                        item.ParentElement = null;
                    }

                    // Remove the child report item from the selection manager if there.
                    if (_ReportControl.SelectionManager.SelectedItems.Contains(childElement))
                    {
                        _ReportControl.SelectionManager.SelectedItems.Remove(childElement);
                    }

                    Children.Remove(childElement);
                    _ReportItemToControlMap.Remove(item);
                }
            }
        }

        /// <summary>
        /// Called when the control detects a mouse left button down event in the 
        /// preview state.  This is overriden in the base class case to start 
        /// insertion.
        /// </summary>
        /// <param name="sender">The report items host that sent the event.</param>
        /// <param name="e">The event arguments.</param>
        protected virtual void HandlePreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }
            // Stop inserting if we are not inserting...
            if (!OwnerReportControl.IsCursorModeForReportItemInsertion())
            {
                return;
            }

            // Insertion runs against the nearest region control below ReportControl; if none is
            // found, only an error is logged.
            ReportRegionBase containerControl = WPFUtils.FindTypeSpecificParent<ReportRegionBase>(this, typeof(ReportControl));
            if (containerControl != null)
            {
                if (!OwnerReportControl.InsertionAdorner.StartInsertion(containerControl,containerControl, e, OwnerReportControl.CursorMode))
                {
                    Logger.Error("HandlePreviewMouseLeftButtonDown() failed to start insertion!");
                    // If insertion fails to start, the cursor mode drops back to object selection
                    // so that the user does not stay stuck in insert mode.
                    OwnerReportControl.CursorMode = ReportControl.CursorModes.ObjectSelect;
                }
            }
            else
            {
                Logger.Error("HandlePreviewMouseLeftButtonDown() failed to find parent region");
            }

            // The event is marked handled even on failure, so children do not act on a click meant
            // for insertion.
            e.Handled = true;
        }

        /// <summary>
        /// Sizes and positions the element on the canvas so that it fills the rectangle spanned by the two points.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="point1">The pt1.</param>
        /// <param name="point2">The pt2.</param>
        private static void PositionElementBetweenPoints(FrameworkElement element, Point point1, Point point2)
        {
            // The order of the points does not matter; for example, (10,40) and (30,20) give width
            // 20, height 20, left 10, top 20.
            element.Width = Math.Abs(point1.X - point2.X);
            element.Height = Math.Abs(point1.Y - point2.Y);

            Canvas.SetLeft(element, point1.X < point2.X ? point1.X : point2.X);
            Canvas.SetTop(element, point1.Y < point2.Y ? point1.Y : point2.Y);
        }

        /// <summary>
        /// Gets the command manager for the report object.
        /// </summary>
        /// <value>The command manager for this report item or report.</value>
        public TorriRa.BusinessLayer.ICommandManager GetCommandManager()
        {
            return OwnerReportControl.GetCommandManager();
        }
    }
}
