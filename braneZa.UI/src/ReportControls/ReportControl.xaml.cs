using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Windows.Documents;
using WinForm = System.Windows.Forms;
using System.ComponentModel;

using TorriRa.Logging;
using TorriRa.Common;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.DataAccess;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.UI.Templates;
using TorriRa.UI.Controls;
using TorriRa.UI.Adorners;
using TorriRa.UI.ReportPropertyDialogs;
using TorriRa.UI.ReportContextMenus;


namespace TorriRa.UI.ReportControls
{
  /// <summary>
  /// ReportControl is the report canvas for authoring the report.
  /// </summary>
  /// <remarks>
  /// The initial size of this control will be default report page size: 8.5" by 11" (portrait)
  /// The content of this control will be dynamically created; it will not be part of 
  /// the UI's markup.
  /// </remarks>
  public partial class ReportControl : UserControl, ICommandPerformer
  {
    /// <summary>
    /// One logger shared by every ReportControl instance; reached through the Logger property.
    /// </summary>
    private static ILogger s_logger = SDK.GetLogger(typeof(ReportControl));
    
    /// <summary>
    /// Identifies the current report-creation state that the user has expressed.
    /// </summary>
    public enum CursorModes
    {
      /// <summary>
      /// User can select/move objects.
      /// </summary>
      ObjectSelect = 0,
      /// <summary>
      /// User may insert TextBox ReportItems
      /// </summary>
      TextBoxInsert,
      /// <summary>
      /// User may insert List ReportItems
      /// </summary>
      ListInsert,
      /// <summary>
      /// User may insert Rectangle ReportItems
      /// </summary>
      RectangleInsert,
      /// <summary>
      /// User may insert Line ReportItems
      /// </summary>
      LineInsert,
      /// <summary>
      /// User may insert Database Image ReportItems (image retrieved from a database field)
      /// </summary>
      DatabaseImageInsert,
      /// <summary>
      /// User may insert Embedded Image ReportItems (image embedded in the report)
      /// </summary>
      EmbeddedImageInsert,
      /// <summary>
      /// User may insert External Image ReportItems (image stored at a URI)
      /// </summary>
      ExternalImageInsert,
      /// <summary>
      /// User may insert Table ReportItems
      /// </summary>
      TableInsert,
      /// <summary>
      /// User may insert Chart ReportItems
      /// </summary>
      ChartInsert,
      /// <summary>
      /// User may insert Matrix ReportItems
      /// </summary>
      MatrixInsert,
      /// <summary>
      /// User may drag
      /// </summary>
      DragAndDrop,
      /// <summary>
      /// User may resize objects
      /// </summary>
      ResizingReportItem
    };


    /// <summary>
    /// CategoryList, core control for the Data Tool Window
    /// </summary>
    CategoryList _expressionList;
    /// <summary>
    /// Static counter shared by all instances. It gives each new report a distinct default name
    /// within the process. It only increases and is never reset, so the first new report gets 1,
    /// the next 2, and so on.
    /// </summary>
    private static int _ReportCount = 1;

    /// <summary>
    /// The fields below that hold the body and page header/footer controls stay null until
    /// HandleLoaded runs. Code that reaches them before the control is loaded must allow for null.
    /// </summary>
    private ImageControlPreparer _imageControlPreparer;
    private TorriRa.RDL.Report _RDLReport;
    private CursorModes _CursorMode;
    private BodyControl _BodyControl;
    private PageHeaderFooterControl _PageHeaderControl;
    private PageHeaderFooterControl _PageFooterControl;

    /// <summary>
    /// SingleControlHostForm is owner of _SizeAndPositionDialog, and it's the parent of _SizeAndPositionDialog window.
    /// </summary>          
    SingleControlHostForm _SizeAndPositionWindowHost;

    /// <summary>
    /// SizeAndPosDialog is  Size and Position dialog, a View holder of the SizeAndPositionDialogPropertyClass
    /// </summary>      
    SizeAndPosDialog _SizeAndPositionDialog;

    /// <summary>
    /// The selection and clipboard managers are created in the constructor and live as long as this
    /// control.
    /// </summary>
    SelectionManager _selectionManager;
    ClipBoardManager _clipBoardManager;
    UIEngine _engine;

    /// <summary>
    /// Default chart kind used for ChartInsert until a caller sets ChartType or ChartSubtype.
    /// </summary>
    BusinessLayer.Report.ChartType _chartType = BusinessLayer.Report.ChartType.Column;
    BusinessLayer.Report.ChartSubtype _chartSubType = BusinessLayer.Report.ChartSubtype.Plain;

    /// <summary>
    /// Boolean indicates if the user has specified name for this report.
    /// </summary>
    bool _hasUserSpecifiedReportName = false;

    /// <summary>
    /// Boolean indicates if a context menu being opened.
    /// </summary>
    bool _isContextMenuOpened = false;

    /// <summary>
    /// A transparent visual that gets layered above the report or adhorn.  It manages
    /// graphical display of magnetic alignment of ReportItems via visual feedback and assistance.
    /// </summary>
    InsertionAdorner _insertionAdorner;

    /// <summary>
    /// Each ReportControl owns its own command manager, so commands on one report never touch
    /// another report's history.
    /// </summary>
    ICommandManager _CommandManager = new UICommandManager();

        /// <summary>
        /// Raised when 'Cursor Mode' changed.
        /// </summary>
        public event EventHandler CursorModeChanged;

        /// <summary>
        /// Raised when the report body or page header/footer is clicked.
        /// </summary>
        /// <remarks>
        /// The MouseButtonDown event on report body or Page Header/Footer doesn't
        /// propagate up to report control, but "ReportRegionClicked" event does.
        /// </remarks>
        public event MouseEventHandler ReportRegionClicked;

        /// <summary>
        /// Raises when PageHeader or PageFooter created or removed.
        /// </summary>
        public event PropertyChangedEventHandler PageHeaderFooterChanged;

        /// <summary>
        /// Raises when 'PrintOnFirstPage', 'PrintOnLastPage' and/or 'Height' of Page Header/Footer is changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyOnPageHeaderFooterChanged;

        #region Constructor and related methods                        
        /// <summary>
        /// Construct Report control UI from the initial Report object 
        /// created by CreateInitialReport().
        /// </summary>
        public ReportControl(UIEngine engine)
            : this(CreateInitialReport(), engine)
        {
        }

        /// <summary>
        /// Construct Report control UI from Report object
        /// </summary>
        /// <param name="report"></param>
        /// <param name="engine"></param>
        public ReportControl(Report report, UIEngine engine)
        {
            // InitializeComponent must run first, so that _body, _header, _footer and the grid
            // rows exist before anything refers to them.
            InitializeComponent();

            // The selection manager must exist before SizeAndPosDialog is built, because that
            // dialog receives this.SelectionManager.
            _selectionManager = new SelectionManager(this);
            _clipBoardManager = new ClipBoardManager(this);
            _engine = engine;

            // The report is also the DataContext, so bindings in the markup resolve against the
            // RDL report object.
            _RDLReport = report;
            this.DataContext = _RDLReport;
            _imageControlPreparer = new ImageControlPreparer(this);

            // Create Size and Position Dialog Box for PropertyField - Size and position
            _SizeAndPositionDialog = new SizeAndPosDialog(this, this.SelectionManager);
            // Drag and drop is enabled on this control at construction, before it is loaded.
            DragAndDropUtils.Instance.EnableDragAndDropForReportControl(this);

            //Create Category List for the datatool windown
            this._expressionList = new CategoryList(_RDLReport.DataSets, _RDLReport.ReportParameters);

            // HandleLoaded and HandleUnloaded each unsubscribe themselves after running and
            // subscribe the other, so they alternate across load and unload.
            this.Loaded += new RoutedEventHandler(HandleLoaded);
            this.Unloaded += new RoutedEventHandler(this.HandleUnloaded);

            // An empty ObjectId marks a report that has never been stored. Its name may still be
            // replaced automatically. Any other id means the name came from storage and is treated
            // as user-chosen.
            if ( Guid.Empty == report.ObjectId )
            {
                // guid is Guid.Empty is regarded as a report that has not yet been saved to DB.
                // the name will be assigned later.
                _hasUserSpecifiedReportName = false;
            }
            else
            {
                // report name already assigned (it was retrieved from DB).
                _hasUserSpecifiedReportName = true;
            }
        }

        /// <summary>
        /// Create a Report Object whose body height and width are set to the page size.
        /// </summary>
        /// <returns></returns>
        internal static Report CreateInitialReport()
        {
            // Body height is set to page height and report width to page width, so a new report
            // fills one page.
            Report report = BusinessLayer.SDK.CreateReport();
            report.Body.Height.Inches = report.PageHeight.Inches;
            report.Width.Inches = report.PageWidth.Inches;

            // The name comes from a localized format string filled with the localized word for
            // report and the running counter.
            report.Name = string.Format(CommonResources.GetString("Designer.NewReportItemNameFormat"),
                                        CommonResources.GetString("Designer.Report"), _ReportCount);
            // The increment happens after formatting, so the first report uses the initial value
            // of 1.
            ++_ReportCount;

            return report;
        }

    #endregion //Constructor and related methods

    #region Properties
    public TorriRa.RDL.Report RDLReport
    {
      get { return _RDLReport; }
    }

    public ImageControlPreparer ImageControlPreparer
      {
      get {return _imageControlPreparer;}
      }

    public UIEngine UIEngine
    {
      get { return _engine; }
    }

    public SelectionManager SelectionManager
    {
      get { return _selectionManager; }
    }

    public ClipBoardManager ClipBoardManager
    {
      get { return _clipBoardManager; }
    }

    public BodyControl BodyControl
      {
      get { return _BodyControl; }
      }
    /// <summary>
    /// Setting CursorMode resets the insertion adorner, updates adorner hit testing and then raises
    /// CursorModeChanged, always in that order. Listeners therefore see the new mode and an adorner
    /// that is already reset.
    /// </summary>
    public CursorModes CursorMode
    {
      get 
      {
        return _CursorMode;
      }
      set
      {
        // Before HandleLoaded the adorner is null, so the reset is skipped.
        if ( null != _insertionAdorner)
        {
          _insertionAdorner.Reset();
        }
        _CursorMode = value;
        // The adorner layer can be null when the control is not yet in a visual tree. In that case
        // hit testing is left as it was.
        AdornerLayer layer=AdornerLayer.GetAdornerLayer(this);
        
        if(layer!=null)
        {
          // While inserting or dragging, the adorner layer stops taking hits, so mouse input
          // reaches the report regions underneath. In every other mode the adorners receive hits.
          layer.IsHitTestVisible=(!IsCursorModeForReportItemInsertion()) && (CursorMode!=CursorModes.DragAndDrop);
        }
        
        // The event is raised even when the new value equals the old one.
        if (null != this.CursorModeChanged)
        {
          this.CursorModeChanged(this, EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Gets/sets the active 2D chart type.
    /// </summary>
    public BusinessLayer.Report.ChartType ChartType
    {
      get { return _chartType; }
      set { _chartType = value; }
    }
    /// <summary>
    /// Gets/sets the active 2D chart sub-type.
    /// </summary>
    public BusinessLayer.Report.ChartSubtype ChartSubtype
    {
      get { return _chartSubType; }
      set { _chartSubType = value; }
    }

    /// <summary>
    /// Gets the boolean indicates if a context menu is opened.
    /// </summary>
    public bool IsContextMenuOpened
    {
      get { return _isContextMenuOpened; }
      private set { _isContextMenuOpened = value; }
    }

    /// <summary>
    /// gets the ExpressionList, should create in Constrcuor of the report Control
    /// </summary>
    public CategoryList ExpressionList
    {
        get { return _expressionList; }
    }

    /// <summary>
    /// Indicates if the user specified the Report's name.
    /// </summary>
    /// <remarks>
    /// If user hasn't specified report name, the report name will be dynamically and automatically
    /// changed to match with 'Filename' property which is always in sync with Document's URI.
    /// </remarks>
    public bool HasUserSpecifiedReportName
    {
      get { return _hasUserSpecifiedReportName; }
      set { _hasUserSpecifiedReportName = value; }
    }

    /// <summary>
    /// Is report item Deletion allowed on this ReportControl.
    /// Possible scenario that disallow report item Deletion is that ReportControl 
    /// is in the process of resizing a report item.
    /// </summary>
    public bool IsDeleteAllowed
    {
      // Delete, cut, copy, paste, undo and redo share one rule. Each is blocked only while an item
      // is being resized or dragged, because the item is in mid-change during those gestures.
      get { return (CursorMode != CursorModes.ResizingReportItem)
              && (CursorMode!=CursorModes.DragAndDrop); }
    }

    /// <summary>
    /// Is report item Cut allowed on this ReportControl.
    /// Possible scenario that disallow report item Cut is that ReportControl 
    /// is in the process of resizing a report item.
    /// </summary>
    public bool IsCutAllowed
    {
      get { return (CursorMode != CursorModes.ResizingReportItem)
              && (CursorMode!=CursorModes.DragAndDrop); }
    }

    public bool IsCopyAllowed
    {
      get { return (CursorMode != CursorModes.ResizingReportItem)
              && (CursorMode!=CursorModes.DragAndDrop); }
    }

    public bool IsPasteAllowed
    {
      get { return (CursorMode != CursorModes.ResizingReportItem)
              && (CursorMode!=CursorModes.DragAndDrop); }
    }

    public bool IsUndoAllowed
    {
      get { return (CursorMode != CursorModes.ResizingReportItem)
              && (CursorMode!=CursorModes.DragAndDrop); }
    }

    public bool IsRedoAllowed
    {
      get { return (CursorMode != CursorModes.ResizingReportItem)
              && (CursorMode!=CursorModes.DragAndDrop); }
    }

    internal InsertionAdorner InsertionAdorner
      {
      get { return _insertionAdorner; }
      }

    internal PageHeaderFooterControl PageFooter
      {
      get { return _PageFooterControl; }
      }

    internal PageHeaderFooterControl PageHeader
      {
      get { return _PageHeaderControl; }
      }

    /// <summary>
    /// Only the insert modes count as insertion. ObjectSelect, DragAndDrop and ResizingReportItem
    /// return false.
    /// </summary>
    public bool IsCursorModeForReportItemInsertion()
      {
      return ( CursorMode == CursorModes.TextBoxInsert ) ||
             ( CursorMode == CursorModes.ListInsert    ) ||
             ( CursorMode == CursorModes.RectangleInsert    ) ||
             ( CursorMode == CursorModes.LineInsert    ) ||
             ( CursorMode == CursorModes.DatabaseImageInsert    ) ||
             ( CursorMode == CursorModes.EmbeddedImageInsert    ) ||
             ( CursorMode == CursorModes.ExternalImageInsert ) ||
             ( CursorMode == CursorModes.TableInsert ) ||
             ( CursorMode == CursorModes.ChartInsert ) ||
             ( CursorMode == CursorModes.MatrixInsert ) ;
      }
    #endregion //Properties

    public ICommandManager GetCommandManager()
    {
        return _CommandManager;
    }

    #region Public Methods
        /// <summary>
        /// Register specified ContextMenu's Opened and Closed event
        /// to <see cref="HandleContextMenuOpened"/> and <see cref="HandleContextMenuClosed"/>.
        /// </summary>
        /// <param name="contextMenu"></param>
        public void RegisterContextMenuEventHandlers(ContextMenu contextMenu)
        {
            // A null menu is logged as an error and ignored rather than thrown.
            if( null == contextMenu )
            {
                Logger.Error("RegisterContextMenuEventHandlers: parameter is null!");
            }
            else
            {
                contextMenu.Opened += this.HandleContextMenuOpened;
                contextMenu.Closed += this.HandleContextMenuClosed;
            }
        }

        /// <summary>
        /// Unregister event handlers registered by <see cref="RegisterContextMenuEventHandlers"/>.
        /// </summary>
        /// <param name="contextMenu"></param>
        public void UnregisterContextMenuEventHandlers(ContextMenu contextMenu)
        {
            // The error text names the Register method, although this is the Unregister path.
            if( null == contextMenu )
            {
                Logger.Error("RegisterContextMenuEventHandlers: parameter is null!");
            }
            else
            {
                contextMenu.Opened -= this.HandleContextMenuOpened;
                contextMenu.Closed -= this.HandleContextMenuClosed;
            }
        }

    /// <summary>
    /// Select ReportItems contained within given Rect
    /// </summary>
    public void RubberBandSelectObjects( Rect bounds, Point anchorPoint )
      {
            // Every coordinate here is taken relative to the hosted document control, so bounds
            // and anchorPoint must be in that same space.
            Point originalPoint = new Point(0, 0);

            // region height calculation
            GeneralTransform transform = BodyControl.TransformToAncestor(_engine.DocumentControlHost.HostedDocumentControl.HostControl);
            Point regionRelative2Canvas = transform.Transform(originalPoint);
            double x = regionRelative2Canvas.X;
            double y = regionRelative2Canvas.Y;
            // The regions are stacked header, body, footer. The total height is the sum of the
            // three. For example, header 50 px, body 1056 px and footer 40 px give 1146 px, with
            // the footer starting at y + 1106.
            double regionHeight = RDLReport.Body.Height.Pixels;
            double regionWidth = RDLReport.Width.Pixels;
            double pageHeaderHeight = 0;
            double pageFooterHeight = 0;

            // take page header into consideration
            if (null != RDLReport.PageHeader)
            {
                if (null != _PageHeaderControl)
                {
                    // Calculate report region height and y-coordinate.
                    pageHeaderHeight = RDLReport.PageHeader.Height.Pixels;
                    regionHeight += RDLReport.PageHeader.Height.Pixels;

                    // When a header exists, y becomes the header's top instead of the body's, so y
                    // always marks the top of the whole report.
                    transform = PageHeader.TransformToAncestor(_engine.DocumentControlHost.HostedDocumentControl.HostControl);
                    regionRelative2Canvas = transform.Transform(originalPoint);
                    x = regionRelative2Canvas.X;
                    y = regionRelative2Canvas.Y;
                }
                else
                {
                    if (Logger.IsErrorEnabled)
                    {
                        Logger.Error("UI state does not match the document model. Page Header Control should exist but it doesn't.");
                    }
                }
            }

            // Take page footer into consideration.
            if (null != RDLReport.PageFooter)
            {
                // If the model has a footer but no footer control exists, the footer height stays
                // 0. The footer is then treated as absent for hit testing.
                if (null != _PageFooterControl)
                {
                    pageFooterHeight = RDLReport.PageFooter.Height.Pixels;
                    regionHeight += RDLReport.PageFooter.Height.Pixels;
                }
                else
                {
                    if (Logger.IsErrorEnabled)
                    {
                        Logger.Error("UI state does not match the document model. Page Footer Control should exist but it doesn't.");
                    }
                }
            }


            // Nothing to select when the rectangle lies completely outside the report.
            if (bounds.Left >= (x + regionWidth))
                return;

            // A rectangle that lies entirely outside the report on any side selects nothing and
            // leaves the selection unchanged.
            if (bounds.Top >= (y + regionHeight ))
                return;

            if (bounds.Right <= x)
                return;

            if (bounds.Bottom <= y)
                return;

            // perform hit testing
            if (anchorPoint.Y < y)
            {
                // anchor point is above the report
                if (0 != pageHeaderHeight && SelectItemsWithinRegion(_PageHeaderControl, bounds))
                {
                }
                else if (SelectItemsWithinRegion(_BodyControl, bounds))
                {
                }
                else if (pageFooterHeight <= 0)
                { /* page footer isn't defined */ }
                else if (bounds.Bottom <= (y + pageHeaderHeight + RDLReport.Body.Height.Pixels))
                { /* rectangle selection ends in body; no need to go to page footer */}
                else 
                { //rectangle selection passes body, goes to page footer
                    // The anchor point decides which region is tried first. Each branch stops at
                    // the first region that selects anything. A neighbouring region is tried only
                    // when the rectangle actually reaches into it.
                    SelectItemsWithinRegion(_PageFooterControl, bounds);
                }
            }
            else if (anchorPoint.Y >= (y+regionHeight ))
            {
                // anchor point is below the report
                if ( (0 != pageFooterHeight) && (SelectItemsWithinRegion(_PageFooterControl, bounds)))
                {
                }
                else if (SelectItemsWithinRegion(_BodyControl, bounds))
                {
                }
                else if ( pageHeaderHeight <= 0)
                { /* page header isn't defined */}
                else if ( bounds.Top >= (y + pageHeaderHeight))
                { /* rectangle selection starts below page header; no need to go to page header */}
                else
                { //rectangle selection passes body, goes to page header
                    // Below the report the search runs in reverse: footer first, then body, then
                    // header.
                    SelectItemsWithinRegion(_PageHeaderControl, bounds);
                }
            }
            else if ((pageHeaderHeight > 0) && (anchorPoint.Y < (y + pageHeaderHeight)))
            {
                // anchor point is in page header
                if (SelectItemsWithinRegion(_PageHeaderControl, bounds))
                {

                }
                else if (bounds.Bottom <= (y + pageHeaderHeight))
                { /* rectangle selection ends at page header; no need to go to Body or Page Footer*/}
                else if (SelectItemsWithinRegion(_BodyControl, bounds))
                { }
                else if (pageFooterHeight <= 0)
                { /* page footer isn't defined */}
                else if ( bounds.Bottom <= (y + pageHeaderHeight + RDLReport.Body.Height.Pixels))
                { /* rectangle selection ends in body; no need to go to page footer */}
                else
                {//rectangle selection passes body, goes to page footer
                    // From the header, the body and footer are tried only if the rectangle extends
                    // past the header's bottom edge.
                    SelectItemsWithinRegion(_PageFooterControl, bounds);
                }
            }
            else if ((pageFooterHeight > 0) && (anchorPoint.Y >= (y + pageHeaderHeight + RDLReport.Body.Height.Pixels)))
            {
                // anchor point is in page footer
                if (SelectItemsWithinRegion(_PageFooterControl, bounds))
                {
                }
                else if (bounds.Top >= (y + pageHeaderHeight + RDLReport.Body.Height.Pixels))
                { /* rectangle selection starts at page footer; no need to go to Body or Page Header*/}
                else if (SelectItemsWithinRegion(_BodyControl, bounds))
                { }
                else if (pageHeaderHeight <= 0)
                { /* page header isn't defined */}
                else if (bounds.Top >= (y + pageHeaderHeight))
                { /* rectangle selection starts in body; no need to go to page header */}
                else
                {//rectangle selection passes body, goes to page header
                    // From the footer, the header is tried only if the rectangle reaches above the
                    // body's top at y + header height.
                    SelectItemsWithinRegion(_PageHeaderControl, bounds);
                }
            }
            else
            {
                // anchor point is in BodyControl
                if (!SelectItemsWithinRegion(_BodyControl, bounds))
                {
                    // From the body, the header is preferred over the footer. The footer is tried
                    // only when the rectangle does not also reach into the header.
                    if ((pageHeaderHeight > 0) && ( bounds.Top < (y + pageHeaderHeight)))
                    {
                        // go into page header
                        SelectItemsWithinRegion(_PageHeaderControl, bounds);
                    }
                    else if ((pageFooterHeight > 0) && ( bounds.Bottom > ((y + pageHeaderHeight) + RDLReport.Body.Height.Pixels)))
                    {
                        // go into page footer
                        SelectItemsWithinRegion(_PageFooterControl, bounds);
                    }
                }
            }
        }

        /// <summary>
        /// Select items in region that enclosed in given bounds
        /// </summary>
        /// <param name="region"></param>
        /// <param name="bounds"></param>
        /// <returns>true: there is more than 0 items selected</returns>
        private bool SelectItemsWithinRegion(ReportRegionBase region, Rect bounds)
        {
            // In single-selection mode, the first enclosed element replaces the current selection.
            // The flag then switches to multi mode, so later enclosed elements are added to it
            // instead of replacing it.
            bool bMultiSelectMode = (TorriRa.UI.SelectionManager.GetCurrentSelectionMode() == TorriRa.UI.SelectionManager.Mode.MultiSelection);
            bool hasSelection = false;
            foreach (object o in region.Children)
            {
                FrameworkElement element = o as FrameworkElement;
                if (null != element)
                {
                    // Only ISelectableControl children are considered. Other children are skipped
                    // silently.
                    if (!(element is ISelectableControl))
                        continue;
                        
                    GeneralTransform trans = element.TransformToAncestor(_engine.DocumentControlHost.HostedDocumentControl.HostControl);//root
                    Point p = trans.Transform(new Point(0, 0));
                    // An element is picked only when it lies wholly inside the rectangle. A
                    // partial overlap does not count.
                    if (p.X >= bounds.X &&
                        p.Y >= bounds.Y &&
                        (p.X+element.ActualWidth) <= bounds.Right &&
                        (p.Y+element.ActualHeight) <= bounds.Bottom)
                    {
                        if (bMultiSelectMode)
                        {
                            this.SelectionManager.ElementIsHit(element, SelectionManager.Mode.MultiSelection, region);
                        }
                        else
                        {
                            this.SelectionManager.ElementIsHit(element, SelectionManager.Mode.SingleSelection, region);
                            // This switch lasts only for the rest of this call. The global
                            // selection mode is not changed.
                            bMultiSelectMode = true;
                        }
                        hasSelection = true;
                    }
                }
            }
            // The result is false for a region with no children.
            return hasSelection;
        }
        
        /// <summary>
        /// Given the output region's top-left corner coordinate relative to the canvas and the region's aspect ratio, 
        /// calculate the overlapping area between the region and a bounds given by the mouse's position.
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="relativePoint"></param>
        /// <param name="regionHeight"></param>
        /// <param name="regionWidth"></param>
        /// <returns></returns>
        private double ComputeArea(Rect bounds, Point relativePoint, RDLSize regionHeight, RDLSize regionWidth)
        {          
            // first, calculate the overlapped length of the two rectangles in the Y axis.
            double overlappedLengthY;
            // This assumes the two rectangles overlap. For example, a region at Y=100 with height
            // 200 and bounds 50..150 gives an overlap of 150 - 100 = 50.
            if (bounds.Top <= relativePoint.Y)
            {
                if (bounds.Bottom <= relativePoint.Y + regionHeight.Pixels)
                {
                    overlappedLengthY = bounds.Bottom - relativePoint.Y;
                }
                else
                {
                    overlappedLengthY = regionHeight.Pixels;
                }
            }
            else
            {
                if (bounds.Bottom <= relativePoint.Y + regionHeight.Pixels)
                {
                    overlappedLengthY = bounds.Height;
                }
                else
                {
                    overlappedLengthY = relativePoint.Y + regionHeight.Pixels - bounds.Top;
                }
            }
            
            // then, calculate the overlapped length of the two rectangles in the X axis.
            double overlappedLengthX;
            // The same four cases apply on the X axis. Bounds inside the region give bounds.Width.
            // Bounds covering the region give the region's width.
            if (bounds.Left <= relativePoint.X)
            {
                if (bounds.Right <= relativePoint.X + regionWidth.Pixels)
                {
                    overlappedLengthX = bounds.Right - relativePoint.X;
                }
                else
                {
                    overlappedLengthX = regionWidth.Pixels;
                }
            }
            else
            {
                if (bounds.Right <= relativePoint.X + regionWidth.Pixels)
                {
                    overlappedLengthX = bounds.Width;
                }
                else
                {
                    overlappedLengthX = relativePoint.X + regionWidth.Pixels - bounds.Left;
                }                
            }

            // multiply width with length to get the area.
            return overlappedLengthY * overlappedLengthX;
        }
            
    #endregion // Methods

    #region SizeAndPositionDialog
    /// <summary>
    /// Show Size and Position Dialog
    /// </summary>
    /// <remarks>
    /// InitSizeAndPositionDialogBox() is responsible for creation of the actual Size and Position Dialog
    /// </remarks>
    internal void SizeAndPositionDialogShow()
    {
      // The host window is created lazily on first show. After that it is reused until
      // SizeAndPositionDialogClose disposes it and clears the field.
      if (_SizeAndPositionWindowHost == null)
      {
        InitSizeAndPositionDialogBox();
      }
      _SizeAndPositionWindowHost.Show();
    }

    internal void SizeAndPositionDialogClose()
    {
      if (_SizeAndPositionWindowHost != null)
      {
        // The field is cleared after disposal, so the next show builds a fresh host around the
        // same dialog instance.
        _SizeAndPositionWindowHost.Close();
        _SizeAndPositionWindowHost.Dispose();
        _SizeAndPositionWindowHost = null;
      }
    }

    /// <summary>
    /// Create instance of Size and Position Dialog
    /// </summary>
    private void InitSizeAndPositionDialogBox()
    {
      WinForm.Integration.ElementHost host=new WinForm.Integration.ElementHost();

      host.Child = this._SizeAndPositionDialog;
      host.Dock = System.Windows.Forms.DockStyle.Fill; //Without this, the control would still work, but the window would not resize appropriately
      host.AutoSize = true;
      // The dialog is owned by the shell form, so it stays above that form and is not shown in the
      // taskbar.
      _SizeAndPositionWindowHost = new SingleControlHostForm(host);
      _SizeAndPositionWindowHost.Owner = this.UIEngine.WinFormShellWindow as WinForm.Form;
      _SizeAndPositionWindowHost.ShowInTaskbar = false;
      // The size is in pixels.
      _SizeAndPositionWindowHost.Size = new System.Drawing.Size(335, 383);
      _SizeAndPositionWindowHost.MinimizeBox = false;
      _SizeAndPositionWindowHost.MaximizeBox = false;//make them pop up as the style.
      _SizeAndPositionWindowHost.Text = CommonResources.GetString("UIControl.SizeAndPositionDialog.Title");
      // The FormClosing handler cancels the close, so closing the window by the user only hides
      // it.
      _SizeAndPositionWindowHost.FormClosing += _SizeAndPositionWindowHost_FormClosing;
      // The dialog keeps a reference to its host window.
      this._SizeAndPositionDialog.ParentHostWindow = _SizeAndPositionWindowHost;
    }

    /// <summary>
    /// Hide Dialogue window when closed.
    /// </summary>
    private static void _SizeAndPositionWindowHost_FormClosing(object sender, WinForm.FormClosingEventArgs e)
    {
      SingleControlHostForm window = sender as SingleControlHostForm;
      if (window != null && e.CloseReason == WinForm.CloseReason.UserClosing)
      {
            // Cancelling the close and hiding keeps the form and its hosted WPF dialog alive for
            // the next show.
            e.Cancel = true;
            window.Hide();
      }
    }
    #endregion //SizeAndPositionDialog

    #region Events
    private void HandleLoaded(object sender, EventArgs e)
    {
        if (null != _BodyControl)
        {
            // Loaded again after an unload: restore what HandleUnloaded released.
            _BodyControl.PreviewMouseDown += new MouseButtonEventHandler(ReportRegion_PreviewMouseDown);
            _RDLReport.PropertyChanged += this._RDLReport_PropertyChanged;
            _insertionAdorner = new InsertionAdorner(this);
            this.Unloaded += this.HandleUnloaded;
            this.Loaded -= this.HandleLoaded;
            return;
        }
        // The body and any header or footer are built only once the control is loaded, not in the
        // constructor.
        _BodyControl = new BodyControl(this);
        _BodyControl.PreviewMouseDown += new MouseButtonEventHandler(ReportRegion_PreviewMouseDown);
        _body.Content = _BodyControl;
        _body.DataContext = _RDLReport.Body;
        // Header and footer are added only if the model already has them. Later additions arrive
        // through _RDLReport_PropertyChanged.
        AddPageHeader();
        AddPageFooter();

        _RDLReport.PropertyChanged += this._RDLReport_PropertyChanged;
        // The insertion adorner is created after the regions, once the control can have an adorner
        // layer.
        _insertionAdorner = new InsertionAdorner(this);

        this.Loaded -= this.HandleLoaded;
    }

    private void HandleUnloaded(object sender, EventArgs e)
    {
        // This assumes HandleLoaded has already run, since _BodyControl is set there.
        _BodyControl.PreviewMouseDown -= ReportRegion_PreviewMouseDown;
        _RDLReport.PropertyChanged -= this._RDLReport_PropertyChanged;
        if (null != _insertionAdorner)
            _insertionAdorner.Close();
        this.Unloaded -= this.HandleUnloaded;
        this.Loaded += this.HandleLoaded;
    }

    /// <summary>
    /// Set IsContextMenuOpened flag to true when a context menu is opened.
    /// </summary>
    private void HandleContextMenuOpened(object sender, RoutedEventArgs e)
    {
        // The flag is set before the selection changes, so code reacting to the selection can
        // already see that a menu is open.
        IsContextMenuOpened = true;

        ContextMenuBase contextMenu = sender as ContextMenuBase;
        //only when the clicked region is report item, select it
        //if clicked on report body or something else, deselect currently selected
        if ( (null != contextMenu) && !(contextMenu.OwnerUIElement is ReportRegionBase))
        {
            // A menu opened on a report item selects just that item. A menu on a region, or from a
            // sender that is not a ContextMenuBase, clears the selection instead.
            this.SelectionManager.SelectSingleElement(contextMenu.OwnerUIElement);
        }
        else
        {
            this.SelectionManager.SelectedItems.Clear();
        }
    }

    /// <summary>
    /// Set IsContextMenuOpened flag to false when a context menu is closed.
    /// </summary>
    private void HandleContextMenuClosed(object sender, RoutedEventArgs e)
    {
        IsContextMenuOpened = false;
    }

    private void _RDLReport_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Any Name change after loading marks the name as user-specified, which stops automatic
        // renaming.
        if (e.PropertyName.Equals("Name") && ( false == _hasUserSpecifiedReportName ) )
        {
            _hasUserSpecifiedReportName = true;
        }
        else if (e.PropertyName.Equals("PageHeader"))
        {
            if (null != _RDLReport.PageHeader)
            {
                AddPageHeader();
            }
            else
            {
                // When a header is removed, the control is unhooked first, then the content is
                // cleared and the row collapsed to height 0.
                DisposeHeaderFooterControl(_PageHeaderControl);
                _header.Content = null;
                HeaderRow.Height = new GridLength(0);
            }

            // Listeners are notified after the UI already reflects the new header or footer state.
            if (null != PageHeaderFooterChanged)
            {
                PageHeaderFooterChanged(sender, e);
            }
        }
        else if (e.PropertyName.Equals("PageFooter"))
        {
            if (null != _RDLReport.PageFooter)
            {
                AddPageFooter();
            }
            else
            {
                DisposeHeaderFooterControl(_PageFooterControl);
                _footer.Content = null;
                FooterRow.Height = new GridLength(0);
            }

            if (null != PageHeaderFooterChanged)
            {
                PageHeaderFooterChanged(sender, e);
            }
        }
    }

    private void AddPageHeader()
    {
        if ( null != _RDLReport.PageHeader)
        {
            // Any previous header control is unhooked first, so re-adding never leaves two sets of
            // handlers on the header.
            DisposeHeaderFooterControl(_PageHeaderControl);
            _PageHeaderControl = PageHeaderFooterControl.CreatePageHeaderControl(this);
            _PageHeaderControl.PreviewMouseDown += new MouseButtonEventHandler(ReportRegion_PreviewMouseDown);
            _PageHeaderControl.RDLPageHeaderFooter.PropertyChanged += RegionPropertyChanged;
            _header.Content = _PageHeaderControl;
            // The grid row height follows the model height in pixels. RegionPropertyChanged keeps
            // it in step after that.
            HeaderRow.Height = new GridLength(_RDLReport.PageHeader.Height.Pixels);
        }
    }

    private void AddPageFooter()
    {
        if (null != _RDLReport.PageFooter)
        {
            // Any previous footer control is unhooked first, so re-adding never leaves two sets of
            // handlers on the footer.
            DisposeHeaderFooterControl(_PageFooterControl);
            _PageFooterControl = PageHeaderFooterControl.CreatePageFooterControl(this);
            _PageFooterControl.PreviewMouseDown += new MouseButtonEventHandler(ReportRegion_PreviewMouseDown);
            // This subscribes on the model's footer object, while the header path subscribes
            // through the control's RDLPageHeaderFooter.
            _RDLReport.PageFooter.PropertyChanged += RegionPropertyChanged;
            _footer.Content = _PageFooterControl;
            FooterRow.Height = new GridLength(_RDLReport.PageFooter.Height.Pixels);
        }
    }

    private void DisposeHeaderFooterControl(PageHeaderFooterControl control)
    {
        if (null != control)
        {
            control.PreviewMouseDown -= ReportRegion_PreviewMouseDown;
            control.RDLPageHeaderFooter.PropertyChanged -= RegionPropertyChanged;
            // Only the field that refers to the given control is cleared. Passing null does
            // nothing.
            if (ReferenceEquals(_PageHeaderControl, control))
            {
                _PageHeaderControl = null;
            }
            else if (ReferenceEquals(_PageFooterControl, control))
            {
                _PageFooterControl = null;
            }
        }
    }

    private void RegionPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // The type of the sender picks which grid row to resize on a Height change.
        if ((sender is PageHeader) && (e.PropertyName.Equals("Height")))
        {
            HeaderRow.Height = new GridLength(_RDLReport.PageHeader.Height.Pixels);
        }
        else if ((sender is PageFooter) && (e.PropertyName.Equals("Height")))
        {
            FooterRow.Height = new GridLength(_RDLReport.PageFooter.Height.Pixels);
        }

        // Only PrintOnFirstPage, PrintOnLastPage and Height are forwarded to
        // PropertyOnPageHeaderFooterChanged.
        if (e.PropertyName.Equals("PrintOnFirstPage") ||
            e.PropertyName.Equals("PrintOnLastPage") ||
            e.PropertyName.Equals("Height"))
        {
            if (null != this.PropertyOnPageHeaderFooterChanged)
            {
                this.PropertyOnPageHeaderFooterChanged(sender, e);
            }
        }
    }

    /// <summary>
    /// Register mouse button event handler to handle region selection
    /// </summary>
    private void ReportRegion_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        //
        // manage ReportRegion's active/inactive state
        //
        if (ReferenceEquals(sender, this.BodyControl))
        {
            // activate Report Body; deactivate page header/footer
            if (null != PageHeader)
            {
                // A body click deactivates the header and footer, so at most one region is active
                // at a time.
                PageHeader.IsActiveRegion = false;
            }
            if (null != PageFooter)
            {
                PageFooter.IsActiveRegion = false;
            }
        }
        else if (ReferenceEquals(sender, PageHeader))
        {
            // A header click activates the header and deactivates the footer.
            PageHeader.IsActiveRegion = true;
            // deactivate body; page footer
            if ( null != PageFooter)
            {
                PageFooter.IsActiveRegion = false;
            }
        }
        else if( ReferenceEquals(sender, PageFooter ))
        {
            // A footer click activates the footer and deactivates the header.
            PageFooter.IsActiveRegion = true;
            // deactivate body; page header
            if (null != PageHeader)
            {
                PageHeader.IsActiveRegion = false;
            }
        }

        //
        // raise corresponding event.
        //
        if (null != ReportRegionClicked)
        {
            // Every region click is forwarded whatever its effect on active state, because the
            // preview event does not bubble up to this control itself.
            ReportRegionClicked(sender, e);
        }
    }
    #endregion //Events
    
    /// <summary>
    /// Event handler for connection dialog box
    /// </summary>
    public void DataAccessNeedCredentialsHandler(object sender, NeedCredentialsEventArgs args)
    {
        // The credentials request may arrive on a worker thread. The dialog must be shown on the
        // UI thread.
        bool workerThread = (this.Dispatcher.Thread != System.Threading.Thread.CurrentThread);

        // Check if the event was raised from a worker thread
        if (workerThread)
        {
            // call this event handler again, this time in the UI thread by calling Invoke()
            Dispatcher.Invoke(DispatcherPriority.Input, new EventHandler<NeedCredentialsEventArgs>(DataAccessNeedCredentialsHandler), sender, args);
            // Dispatcher.Invoke is synchronous, so args.Cancel is already set when the raising
            // thread resumes after this call.
            return;
        }

        // A new presenter and modal host are created for each request. Nothing is cached between
        // requests.
        DbLogonControlPresenter logonPresenter = DbLogonControlPresenter.CreateInstance(args.DataSource);
        ModalDialogHost fohLogon = new ModalDialogHost(true, logonPresenter);
        this.UIEngine.AssociateDialogToParentWindow(fohLogon);
        fohLogon.ShowDialog();
        // The request is cancelled unless the presenter returns true.
        args.Cancel = !((bool)logonPresenter.ObjectToBeReturned);

    }

    private ILogger Logger { get { return s_logger; } }
  }  //end of class
}  //end of namespace
