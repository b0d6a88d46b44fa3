/*
 * Hosts a ReportControl as its content and turns keyboard, mouse and routed command input into
 * plain events for an outer handler, which does the actual copy, delete, nudge and similar work. A
 * rubberband selection adorner is created when a document is set and removed when the document is
 * cleared; left clicks on empty document area start a selection with it. ChangeGridSize sizes the
 * host grid so the report body, header, footer, a margin and room for scrollbars fit. A separate
 * singleton drag initiator starts drag-and-drop from a ListView of RepoElement items, offering a
 * copy only for report items.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Forms.Integration;
using TorriRa.UI.ReportControls;
using TorriRa.UI.Adorners;
using static TorriRa.UI.Constants;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Diagnostics.Contracts;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using TorriRa.Logging;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Interaction logic for DocumentControl.xaml
    /// </summary>
    public partial class DocumentControl : UserControl, IDocumentControl
    {
        #region Constructor and Destructor

        /// <summary>
        /// Only creates and configures the WindowsFormsHost, stretched with no margin; callers
        /// reach it through WinformHost.
        /// </summary>
        public DocumentControl()
        {
            InitializeComponent();
            _host = new System.Windows.Forms.Integration.WindowsFormsHost();
            _host.Margin = new Thickness(0, 0, 0, 0);
            _host.HorizontalAlignment = HorizontalAlignment.Stretch;
            _host.VerticalAlignment = VerticalAlignment.Stretch;

            // Size changes of the inner content element are re-raised as
            // DocumentControlSizeChanged.
            _documentControl.SizeChanged += new SizeChangedEventHandler(_documentControl_SizeChanged);
        }

        #endregion Constructor  and Destructor

        #region Events

        public event EventHandler DeletePressed;
        public event EventHandler EscapePressed;
        public event EventHandler NudgeKeyPressed;
        public event EventHandler ExecuteCopyCommand;
        public event EventHandler ExecuteCutCommand;
        public event EventHandler ExecutePasteCommand;
        public event EventHandler ExecuteRedoCommand;
        public event EventHandler ExecuteUndoCommand;
        public event EventHandler MouseEntered;
        public event EventHandler DocumentControlSizeChanged;

        #endregion  Events

        #region Constants

        /// <summary>
        /// Pixels set aside for a scrollbar when ChangeGridSize decides one will show.
        /// </summary>
        private readonly double SCROLLBARADJUSTMENT = 20;
        /// <summary>
        /// Margin in pixels added to the report's body height and to its width in ChangeGridSize.
        /// </summary>
        private readonly double MARGINMODIFER = 50;

        #endregion Constants

        #region Fields

        private WindowsFormsHost _host;
        /// <summary>
        /// Present only while a non-null Document is set; HandleLeftMouseDown captures the mouse on
        /// it.
        /// </summary>
        private RubberbandSelectionAdorner _cropSelector;

        #endregion Fields

        #region Properties

        public ReportControl Document
        {
            // Returns null when the content is not a ReportControl.
            get { return _documentControl.Content as ReportControl; }
            set
            {
                // get the layer
                AdornerLayer currentAdornerLayer = AdornerLayer.GetAdornerLayer(_hostGrid);

                // add the adorner if not null
                if (value != null)
                {
                    // The adorner is built for this control but added to the adorner layer of
                    // _hostGrid.
                    _cropSelector = new RubberbandSelectionAdorner(this);
                    currentAdornerLayer.Add(_cropSelector);

                    // hide the rubberband by default so we don't see the adorner when drawing incorrectly
                    _cropSelector.Rubberband.Visibility = Visibility.Hidden;
                }
                // remove the adorner if it's null as we presume it's an old one
                else if (_cropSelector != null)
                {
                    // Clearing the document takes the adorner out of the layer and drops the
                    // reference, so a later click finds no adorner.
                    currentAdornerLayer.Remove(_cropSelector);
                    _cropSelector = null;
                }

                // Content is replaced after the adorner work, so the getter reports the new
                // document only once the adorner state matches it.
                _documentControl.Content = value;
            }
        }

        public WindowsFormsHost WinformHost { get { return _host; } }

        public Panel HostControl { get { return _hostGrid; } }

        #endregion Properties

        #region Event Handlers

        private void _documentControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (DocumentControlSizeChanged != null)
            {
                DocumentControlSizeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only Escape and the four arrow keys are handled; any other key is left unhandled for
        /// other handlers. Escape is marked handled even when nothing subscribes to EscapePressed.
        /// </summary>
        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (EscapePressed != null)
                {
                    EscapePressed(this, EventArgs.Empty);
                }

                e.Handled = true;

                return;

            }

            if (e.Key == Key.Left)
            {
                OnNudgeKeyPressed(ReportItemMoveDirection.Left);
                e.Handled = true;

                return;
            }

            if (e.Key == Key.Right)
            {
                OnNudgeKeyPressed(ReportItemMoveDirection.Right);
                e.Handled = true;

                return;
            }

            if (e.Key == Key.Down)
            {
                OnNudgeKeyPressed(ReportItemMoveDirection.Down);
                e.Handled = true;

                return;
            }

            if (e.Key == Key.Up)
            {
                OnNudgeKeyPressed(ReportItemMoveDirection.Up);
                e.Handled = true;

                return;
            }
        }

        /// <summary>
        /// Handle the mouse enter event, this event used to focus the document on mouse entering
        /// so Keyboard functions will work
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleMouseEnter(object sender, MouseEventArgs e)
        {
            // Raised only when neither this control nor any descendant holds keyboard focus, so
            // subscribers can focus it without repeating this on every mouse entry.
            if (MouseEntered != null && !IsFocused && !IsKeyboardFocusWithin)
            {
                MouseEntered(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears the selection and starts a rubberband only when a document is set, it is in
        /// ObjectSelect mode, and WPFUtils.FindTypeSpecificParent finds no ISelectableControl for
        /// the element directly under the mouse.
        /// </summary>
        private void HandleLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only clear the selection and start adorning if the mouse is down over the document control
            // this will ensure we don't clear the selection on a toolbar state change
            if (null != Document && Document.CursorMode == ReportControl.CursorModes.ObjectSelect &&
                WPFUtils.FindTypeSpecificParent<ISelectableControl>(Mouse.DirectlyOver, typeof(ReportControl)) == null)
            {
                // clear the selection
                if (SelectionManager.GetCurrentSelectionMode() != SelectionManager.Mode.MultiSelection)
                {
                    Document.SelectionManager.SelectedItems.Clear();
                }

                // Capture the mouse and start the selection process
                Point point = e.GetPosition(this);

                // Capturing lets the adorner keep receiving mouse moves and the button release
                // even if the pointer leaves it.
                _cropSelector.CaptureMouse();

                _cropSelector.StartSelection(point);
            }
        }

        /// <summary>
        /// Each routed command handler from here to HandleUndo only re-raises its command as a
        /// plain event with EventArgs.Empty; the control performs no clipboard or history work
        /// itself.
        /// </summary>
        public void HandleCopy(object sender, RoutedEventArgs e)
        {
            if (ExecuteCopyCommand != null)
            {
                ExecuteCopyCommand(this, EventArgs.Empty);
            }
        }


        public void HandleCut(object sender, RoutedEventArgs e)
        {           
                if (ExecuteCutCommand != null)
                {
                    ExecuteCutCommand(this, EventArgs.Empty);
                }           
        }

        public void HandleDelete(object sender, RoutedEventArgs e)
        {
            if (DeletePressed != null)
            {
                DeletePressed(this, EventArgs.Empty);
            }
        }


        public void HandlePaste(object sender, RoutedEventArgs e)
        {
                if (ExecutePasteCommand != null)
                {
                    ExecutePasteCommand(this, EventArgs.Empty);
                }          
        }

        public void HandleRedo(object sender, RoutedEventArgs e)
        {
            if (ExecuteRedoCommand != null)
            {
                ExecuteRedoCommand(this, EventArgs.Empty);
            }
        }

        public void HandleUndo(object sender, RoutedEventArgs e)
        {
            if (ExecuteUndoCommand != null)
            {
                ExecuteUndoCommand(this, EventArgs.Empty);
            }
        }

        #endregion Event Handlers

        #region Methods

        /// <summary>
        /// Example: width 800, height 600, body 500 + 50 margin + header 40 + footer 30 gives
        /// height 620; report width 700 + 50 gives 750. Since 620 &gt; 600, width drops to 780.
        /// Since 750 &lt;= 780, height becomes 640. Then 640 &gt; 600 sets the grid height to 640
        /// and the width stays 780. Nothing changes when no document is set.
        /// </summary>
        public void ChangeGridSize(double width, double height)
        {
            if (null != Document)
            {
                double newGridHeight = height;
                double newGridWidth = width;

                // The height of the report as if the horizontal scrollbar wasn't required
                double reportHeight = Document.RDLReport.Body.Height.Pixels + MARGINMODIFER;

                // Add in the header and footer height
                if (null != Document.RDLReport.PageHeader)
                {
                    reportHeight += Document.RDLReport.PageHeader.Height.Pixels;
                }
                if (null != Document.RDLReport.PageFooter)
                {
                    reportHeight += Document.RDLReport.PageFooter.Height.Pixels;
                }

                // The report width if no vertical scroll bar is required
                double reportWidth = Document.RDLReport.Width.Pixels + MARGINMODIFER;

                // Line the height of the report up with the height of the control to display
                if (reportHeight > newGridHeight)
                {
                    // The report is taller than the space, so a vertical scrollbar takes width
                    // from the grid.
                    newGridWidth -= SCROLLBARADJUSTMENT;
                }
                else
                {
                    // Otherwise the scrollbar allowance is added to the report width before the
                    // width test.
                    reportWidth += SCROLLBARADJUSTMENT;
                }

                // Now do the same with the width
                if (reportWidth > newGridWidth)
                {
                    // Same test across: a report wider than the space costs the grid a horizontal
                    // scrollbar's height.
                    newGridHeight -= SCROLLBARADJUSTMENT;
                }
                else
                {
                    reportHeight += SCROLLBARADJUSTMENT;
                }

                // Line up the report body with the control to display
                if (reportHeight > newGridHeight)
                {
                    newGridHeight = reportHeight;
                }

                if (reportWidth > newGridWidth)
                {
                    newGridWidth = reportWidth;
                }

                // Lastly, compare the new calculated control size to the current size to see if it has changed
                if (_hostGrid.Height != newGridHeight)
                {
                    _hostGrid.Height = newGridHeight;
                }

                if (_hostGrid.Width != newGridWidth)
                {
                    _hostGrid.Width = newGridWidth;
                }
            }

        }


        /// <summary>
        /// The direction travels in a MoveDirectionEventArgs, so subscribers must cast the
        /// EventArgs to read it.
        /// </summary>
        public virtual void OnNudgeKeyPressed(ReportItemMoveDirection moveDirection)
        {
            if (NudgeKeyPressed != null)
            {
                NudgeKeyPressed(this, new MoveDirectionEventArgs(moveDirection));
            }
        }

        public void Refocus()
        {
            Focus();
        }

        #endregion  Methods
    }

    /// <summary>
    /// Singleton callbacks for IDragInitiatorImpl that begin drag-and-drop from a ListView of
    /// RepoElement items; the drag is started inside OnDragConditionsSatisfied.
    /// </summary>
    internal class BrowseControlDragInitiatorImpl : IDragInitiatorImpl
    {
        #region implementation of IDragInitiatorImpl

        public static BrowseControlDragInitiatorImpl Instance
        {
            get { return s_singletonInstance; }
        }

        /// <summary>
        /// Returns the ListView's selected item as a RepoElement; null when the event source is not
        /// a ListView or the selection is another type.
        /// </summary>
        public object SelectDragCandidate(object eventSender, MouseEventArgs eventArgs)
        {
            ListView listView = eventArgs.Source as ListView;
            if (listView == null)
            {
                return null;
            }

            return listView.SelectedItem as RepoElement;
        }

        public bool CheckDragCandidateConditions(object eventSender, MouseEventArgs eventArgs, object dragCandidate)
        {
            // Places no extra condition: any candidate chosen by SelectDragCandidate may be
            // dragged.
            return true;
        }

        public object OnNewDragCandidate(object eventSender, MouseEventArgs eventArgs, object newDragCandidate)
        {
            // Returning null means OnDragConditionsSatisfied always receives null as
            // onNewDragCandidateData.
            return null;
        }

        public bool OnDragConditionsSatisfied(object eventSender, MouseEventArgs eventArgs, object dragItem, object onNewDragCandidateData)
        {
            RepoElement repoElement = dragItem as RepoElement;

            // The item's container, not the ListView, is passed to DoDragDrop as the drag source.
            DependencyObject sender =
                    (eventArgs.Source as ListView).ItemContainerGenerator.
                    ContainerFromItem(repoElement);
            
            // Items with AllowDrag false start no drag, yet the method still returns true.
            if (repoElement.AllowDrag)
            {
                if (UIEngine.IsReportItem(repoElement.RepositoryObject.Type))
                {
                    DataObject dragObject = new DataObject();
                    // The data is keyed by the library browser format name, so only drop targets
                    // that check for that format can read the SemanticElement.
                    dragObject.SetData(UIEngine.RdlLibraryBrowserDragAndDropFormat.Name, repoElement.SemanticElement);

                    DragDrop.DoDragDrop(sender, dragObject, DragDropEffects.Copy);
                }
                else
                {
                    // Other items start a drag that carries an empty string and allows no drop
                    // effect.
                    DragDrop.DoDragDrop(sender, "", DragDropEffects.None);
                }
            }

            return true;
        }

        #endregion implementation of IDragInitiatorImpl

        #region Constructors

        /// <summary>
        /// A private constructor keeps Instance the only instance.
        /// </summary>
        private BrowseControlDragInitiatorImpl()     // to prevent bogus instances
        {
        }

        #endregion

        #region Properties

        private static ILogger Logger
        {
            get
            {
                // The logger is fetched from BusinessLayer.SDK on first access and reused
                // afterwards.
                return s_logger ?? (s_logger = BusinessLayer.SDK.GetLogger(typeof(BrowseControlDragInitiatorImpl)));
            }
        }

        #endregion

        #region Data members

        /// <summary>
        /// Created once when the type is initialized.
        /// </summary>
        private static BrowseControlDragInitiatorImpl s_singletonInstance = new BrowseControlDragInitiatorImpl();

        private static ILogger s_logger = null;

        #endregion
    }
}
