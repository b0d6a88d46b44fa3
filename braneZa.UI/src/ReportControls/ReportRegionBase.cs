using System;
using System.Linq;
using TorriRa.RDL;
using TorriRa.UI.ReportContextMenus;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using TorriRa.UI.ValueConverters;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.BusinessLayer.Repository;
using TorriRa.BusinessLayer;

namespace TorriRa.UI.ReportControls
{
    /// <summary>
    /// Defines an abstract class for RDL regions. Used as a base class for RDL Body and RDL page sections.
    /// </summary>
    public abstract class ReportRegionBase : ReportItemsHost
    {
        /// <summary>
        /// The logger
        /// </summary>
        protected ILogger LOGGER = null;

        /// <summary>
        /// Written by the preview drag-enter handler and read by the preview drag-over handler; it
        /// holds the verdict for the drag currently over this region.
        /// </summary>
        private bool _validDragDrop = false; /* False by default. It switches back to true, if the preview drag is valid so the drag can really happen. */

        /// <summary>
        /// Height of the region
        /// </summary>
        public abstract RDLSize RDLHeight { get; }
        /// <summary>
        /// RDL Region.
        /// </summary>
        public abstract IRdlReportRegion RDLReportRegion { get; }

        /// <summary>
        /// Checks whether an element from the library has a valid drag and drop agains this report region
        /// </summary>
        /// <param name="element">Element</param>
        /// <returns>True, of false.</returns>
        protected abstract bool IsValidDragDropFromLibrary(ISemanticElement element);
             
        /// <summary>
        /// Checks whether an item from the field browser has valid drag and drop agains this report region.
        /// </summary>
        /// <param name="fieldBrowserElement">Report link (Field).</param>
        /// <returns>True or false.</returns>
        protected abstract bool IsValidDragDropFromFieldBrowser(IReportLink fieldBrowserElement);
        
        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="report">Report control that is the current context</param>
        /// <param name="reportItems">Report items collection associated with the host</param>
        /// <param name="behaviour">Behaviour of the report items hosts: do they have to show single or multiple children?</param>
        public ReportRegionBase(ReportControl report, RDL.ReportItems reportItems, ReportItemsHostBehavior behaviour)
            : base(report, reportItems, behaviour)
        {
            // Initialize the body control (load the appropriate User Control XAML interface)
            // Depending on which constructor (body/page section) was used, the proper XAML will be loaded.
            InitializeComponent();

            // Setup background to white
            Background = Brushes.White;
            
            // Set as focusable, so it can be used to set focus away from textbox, when editing with the textbox.
            Focusable = true;
            // Remove the focus visual style, so the body doesn't get a dotted line around it.
            FocusVisualStyle = null;

            
            // Setup to allow for drag/drop of report items
            AllowDrop = true;
            
            // Add event handlers for drag/drop
            PreviewDragEnter += new DragEventHandler(ReportRegionBase_PreviewDragEnter);
            // Drag-over must be handled as well as drag-enter, because the Effects set on enter do
            // not persist across the later drag-over events.
            PreviewDragOver += new DragEventHandler(ReportRegionBase_PreviewDragOver);
            // PreviewDrop runs before the Drop handlers below, tunnelling down before Drop bubbles
            // up.
            PreviewDrop += DragAndDropUtils.Instance.HandlePreviewDropFromReportCtrlForRegions;
            // All three Drop handlers are attached together; each one is expected to act only on
            // its own data format, so their order matters only if one marks the event handled.
            Drop += DragAndDropUtils.Instance.HandleDropFromReportCtrlForMultipleChild;
            Drop += DragAndDropUtils.Instance.HandleDropFromLibraryBrowserForMultiChild;
            Drop += DragAndDropUtils.Instance.HandleDropFromFieldBrowserControlForMultiChild;
        }

        private void ReportRegionBase_PreviewDragEnter(object sender, DragEventArgs e)
        {
            // Reset on every enter, because the flag carries over from the previous drag; a drag
            // rejected earlier must not keep rejecting a later, valid one.
            _validDragDrop = true; /* Set this to true by default, toggle off when drop isn't valid. */
            /*
             * Validate Item being dragged from the library designer.
             */
            if (e.Data.GetDataPresent(UIEngine.RdlLibraryBrowserDragAndDropFormat.Name))
            {
                // Convert to an ISemanticElement element
                ISemanticElement element = e.Data.GetData(UIEngine.RdlLibraryBrowserDragAndDropFormat.Name) as ISemanticElement;
                // Check whether is valid
                if (element != null && !IsValidDragDropFromLibrary(element))
                {
                    // Disallow drop operation
                    e.Effects = DragDropEffects.None;
                    // Unlike the field-browser branch, a null library element leaves the drop
                    // allowed; only a non-null element that fails validation is refused.
                    _validDragDrop = false;
                }
            }
            else if (e.Data.GetDataPresent(UIEngine.DataFieldDrapAndDropFormat.Name))
            {
                // It is fields from the field browser (IReportLink).
                IReportLink element = e.Data.GetData(UIEngine.DataFieldDrapAndDropFormat.Name) as IReportLink;
                // Check whether is valid
                if (element == null || !IsValidDragDropFromFieldBrowser(element))
                {
                    // Disallow drop operation
                    e.Effects = DragDropEffects.None;
                    // A null field is refused here, as is a field that fails validation.
                    _validDragDrop = false;
                }
            }
            else if (e.Data.GetDataPresent(UIEngine.RdlReportItemDragAndDropFormat.Name))
            {
                // It may be report items.
                DraggableControlOriginInfo element = e.Data.GetData(UIEngine.RdlReportItemDragAndDropFormat.Name) as DraggableControlOriginInfo;

                // A null payload here falls through with the flag left true, so the drop is not
                // rejected by this handler; only a payload from a different report control is
                // refused.
                if (element != null)
                {
                    // Report items are moved only within the report control that started the drag;
                    // items dragged from another open report are refused.
                    if (!ReferenceEquals(element.InitiatingReportControl,
                        this.OwnerReportControl))
                    {
                        e.Effects = DragDropEffects.None;
                        _validDragDrop = false;
                    }
                }
            }
            else
            {
                // Any format other than library elements, data fields or report items is refused
                // outright.
                e.Effects = DragDropEffects.None;
                _validDragDrop = false;
            }
        }

        /// <summary>
        /// Validate the preview drop on this host. Used to add child as overlay
        /// </summary>
        private void ReportRegionBase_PreviewDragOver(object sender, DragEventArgs e)
        {
            // WPF raises DragOver repeatedly and resets Effects each time, so the decision made on
            // enter must be reapplied here or the cursor would show the drop as allowed again.
            if (!_validDragDrop)
            {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Handle mouse down operations, like to click to select.
        /// </summary>
        /// <param name="sender">Sender (Group control)</param>
        /// <param name="e">Event args</param>
        protected override void HandlePreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            // Selecting by click happens only in pointer mode; in other cursor modes the click
            // goes straight to the base handling.
            if (OwnerReportControl.CursorMode == ReportControl.CursorModes.ObjectSelect)
            {
                OwnerReportControl.SelectionManager.ProcessSelectionFromClick(this, e);
            }
            // The base handler is called after selection in every cursor mode, so base behaviour
            // is not skipped.
            base.HandlePreviewMouseLeftButtonDown(sender, e);
        }
    }

    /// <summary>
    /// Body control in report desisgner. Represent an RDL body, can contain report items, and has a particular height.
    /// </summary>
    public class BodyControl : ReportRegionBase
    {
        /// <summary>
        /// RDL Body.
        /// </summary>
        private readonly RDL.Body _RDLBody;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent"></param>
        internal BodyControl(ReportControl parent)
            : base(parent, parent.RDLReport.Body.ReportItems, ReportItemsHostBehavior.MultipleChild)
        {
            // Taken from the owner control's report rather than the constructor argument; both
            // refer to the same report, because the base constructor received parent as its owner.
            _RDLBody = OwnerReportControl.RDLReport.Body;
            // Set as the DataContext so bindings in the loaded XAML resolve against the RDL body.
            DataContext = RDLBody;

            /* Create data bindings from the RDL Body instance to _this_ UI's height and width. 
             * Note that Body has width defined in the page (Page is the owner of body).*/
            BindingCollection collection = new BindingCollection();
            // Height follows the body, but width follows the owning report, because in RDL the
            // body has no width of its own.
            collection.Add(RDLBody, "Height", this, HeightProperty, LengthUnitConverter.Instance);
            // The cast to ReportLink is needed to reach OwnerReport; the body must be a ReportLink
            // or this throws.
            collection.Add(RDLBody.OwnerReport, "Width", this, WidthProperty, LengthUnitConverter.Instance);
            
            // Create the context menu
            ContextMenu = new BodyContextMenu(this.OwnerReportControl);
        }

        /// <summary>
        /// Gets the RDL body behind this body control
        /// </summary>
        public RDL.Body RDLBody
        {
            get { return _RDLBody; }
        }

        /// <summary>
        /// Get the RDL height of this object/region
        /// </summary>
        public override RDLSize RDLHeight
        {
            get { return _RDLBody.Height; }
        }


        /// <summary>
        /// The same instance is returned by RDLBody, typed here as a region for the base class.
        /// </summary>
        public override IRdlReportRegion RDLReportRegion
        {
            get { return _RDLBody; }
        }


        /// <summary>
        /// Validate drag and drop operation from field browser
        /// </summary>
        /// <param name="fieldBrowserElement">Field from the field browser (IReportLink)</param>
        /// <returns>Returns true if the drag and drop is valid, false otherwise.</returns>
        protected override bool IsValidDragDropFromFieldBrowser(IReportLink fieldBrowserElement)
        {
            // Valid to drag and drop fields from the body, provided they're from this report.
            if (ReferenceEquals(fieldBrowserElement.OwnerReport, OwnerReportControl.RDLReport))
            {
                // Comparing by reference means only fields whose owner report is this exact report
                // instance are accepted, not an equal-looking copy of it.
                return true;
            } 
            else
            {
                // Elements from other reports are not YET valid for cross report drag drop.
                return false;
            }
        }

        /// <summary>
        /// Validate drag and drop operation from library browser
        /// </summary>
        /// <param name="element">Element from library (ISemanticElement)</param>
        /// <returns>Returns true if the drag and drop is valid, false otherwise.</returns>
        protected override bool IsValidDragDropFromLibrary(ISemanticElement element)
        {
            /* For the body, any element from the library may be dropped. */
            return true;
        }

        #region Logging related methods
        private ILogger Logger
        {
            get
            {
                // Created lazily on first use and cached in the shared field, keyed by the runtime
                // type so a subclass logs under its own name.
                if (LOGGER == null) LOGGER = LogManager.Instance.GetLogger(this.GetType());
                return LOGGER;
            }
        }
        #endregion
    }
}
