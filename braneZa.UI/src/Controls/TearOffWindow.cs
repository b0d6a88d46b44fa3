namespace TorriRa.UI.Controls {
    /// <summary>
    /// A Content Control which allows you to choose where to dock/position the content control in a given Layout.
    /// The user can choose where to position the Tearoff Window via these options FLOAT, HIDE, and DOCK, 
    /// and the TearOffStateChanged event lets you know when the user has changed one of these options.
    /// </summary>
    public partial class TearOffWindow : System.Windows.Controls.ContentControl {
	#region Static Properties

	public static readonly System.Windows.DependencyProperty TitleProperty =
	    System.Windows.DependencyProperty.Register("Title", typeof(string), typeof(System.Windows.Controls.ContentControl));

	public static readonly System.Windows.DependencyProperty TearOffStateProperty =
	    System.Windows.DependencyProperty.Register("TearOffState", typeof(TearOffState), typeof(System.Windows.Controls.ContentControl),
	    new System.Windows.PropertyMetadata(TearOffState.Docked, new System.Windows.PropertyChangedCallback(OnTearOffStateUpdated)));

	public static readonly System.Windows.DependencyProperty FloatingWindowStateProperty =
	    System.Windows.DependencyProperty.Register("FloatingWindowState", typeof(System.Windows.WindowState), typeof(System.Windows.Controls.ContentControl),
	    new System.Windows.PropertyMetadata(System.Windows.WindowState.Minimized));

	public static readonly System.Windows.DependencyProperty OwnerProperty =
	    System.Windows.DependencyProperty.Register("Owner", typeof(System.Windows.Forms.Form), typeof(System.Windows.Controls.ContentControl),
	    new System.Windows.PropertyMetadata(new System.Windows.PropertyChangedCallback(OnOwnerUpdated)));

	#endregion Static Properties

	#region Interface Properties

	public string Title {
	    get {
		return (string)GetValue(TearOffWindow.TitleProperty);
	    }
	    set {
		SetValue(TearOffWindow.TitleProperty, value);
	    }
	}

	/// <summary>
	/// An Enum that dictates the state in which the content control can open (How it's docked within a Window)
	/// </summary>
	public TearOffState TearOffState {
	    get {
		return (TearOffState)GetValue(TearOffWindow.TearOffStateProperty);
	    }
	    set {
		SetValue(TearOffWindow.TearOffStateProperty, value);
	    }
	}

	/// <summary>
	/// The floating window state property, which is the state at which the
	/// content control opens in a floating window.
	/// </summary>
	public System.Windows.WindowState FloatingWindowState {
	    get {
		return (System.Windows.WindowState)GetValue(TearOffWindow.FloatingWindowStateProperty);
	    }
	}

	/// <summary>
	/// The parent Window of the content control
	/// </summary>
	public System.Windows.Forms.Form Owner {
	    get {
		return (System.Windows.Forms.Form)GetValue(TearOffWindow.OwnerProperty);
	    }
	    set {
		SetValue(TearOffWindow.OwnerProperty, value);
	    }
	}

	/// <summary>
	/// The parent window of the content control when it is floating and hidden
	/// </summary>
	public System.Windows.Window DockingWindow {
	    get {
		return parentWhenFloating;
	    }
	}

	// Gets the Control Min Width
	public double ControlMinWidth {
	    get {
		return _minWidth;
	    }
	}

	// Gets the Current Position of the TearOffWindow in the ColumnDefinitions in the Grid
	public int GridColumn {
	    get {
		return _gridColumn;
	    }
	    set {
		_gridColumn = value;
	    }
	}

	// Gets the Current Column Span of the TearOffWindow in the Grid
	public int GridColumnSpan {
	    get {
		return _gridColumnSpan;
	    }
	    set {
		_gridColumnSpan = value;
	    }
	}

	// Gets the Current Position of the TearOffWindow in the RowDefinitions in the Grid
	public int GridRow {
	    get {
		return _gridRow;
	    }
	    set {
		_gridRow = value;
	    }
	}

	public int GridRowSpan {
	    get {
		return _gridRowSpan;
	    }
	    set {
		_gridRowSpan = value;
	    }
	}

	#endregion Interface Properties

	#region Private Properties

	public double PanelWidth {
	    get {
		return parentWhenFloating.Width;
	    }
	}
	private static bool _isDragging = false;

	private int _dockableChildIdx;
	// Columnspan & Rowspan for the Parent Grid
	private int _gridColumn;
	private int _gridColumnSpan;
	private int _gridRow;
	private int _gridRowSpan;
	private double _minWidth;

	// if _hidden = true, we will need to store the parent panel this ContentControl was docked in so it can be placed back into the same 
	// panel in the future
	private System.Windows.Controls.Panel parentWhenDocked;

	// the parent window of the content control when it is floating and hidden
	private System.Windows.Window parentWhenFloating;

	public event System.EventHandler TearOffStateChanged;

	#endregion Private Properties

	public TearOffWindow(System.Windows.Controls.Panel dockingPanel, int gridCol, int gridColSpan, int gridRow, int gridRowSpan, double minWidth)
	    : this() {
	    _gridColumn = gridCol;
	    _gridColumnSpan = gridColSpan;
	    _gridRow = gridRow;
	    _gridRowSpan = gridRowSpan;
	    _minWidth = minWidth;
	    parentWhenDocked = dockingPanel;
	}

	public TearOffWindow()
	    : base() {
	    InitializeComponent();

	    this.Style = this.Resources["TearOffWindowStyle"] as System.Windows.Style;
	}

	/// <summary>
	/// Makes the given TearOffWindow's window state Floating, which means that the contents of window will become
	/// resizable, dockable, and no longer the parent of it's black toolbar title will resurface
	/// </summary>
	private void HandleMakeWindowFloating(object sender, System.Windows.RoutedEventArgs e) {
	    TearOffState = TearOffState.Floating;
	}

	/// <summary>
	/// Makes the given TearOffWindow's window state Hidden
	/// </summary>
	private void HandleMakeWindowHiddenCommand(object sender, System.Windows.RoutedEventArgs e) {
	    TearOffState = TearOffState.Hidden;
	}

	/// <summary>
	/// Makes the given TearOffWindow's window state Docked
	/// </summary>
	private void HandleMakeWindowDockedCommand(object sender, System.Windows.RoutedEventArgs e) {
	    TearOffState = TearOffState.Docked;
	}

	private void HandleHeaderButtonClick(object sender, System.Windows.RoutedEventArgs e) {
	    System.Windows.Controls.Button b = sender as System.Windows.Controls.Button;
	    if (b == null) return;
	    System.Windows.Controls.Panel p = b.Parent as System.Windows.Controls.Panel;
	    if (p == null) return;

	    p.ContextMenu.IsOpen = true;

	}

	/// <summary>
	/// Ends the dragging sequence
	/// </summary>
	private void OnDragAreaMouseUp(object sender, System.Windows.Input.MouseEventArgs e) {
	    _isDragging = false;
	}

	/// <summary>
	/// Begins Dragging sequence and moves window
	/// </summary>
	private void OnDragAreaMouseMove(object sender, System.Windows.Input.MouseEventArgs e) {
	    // The static _isDragging flag is shared across all instances. The move only happens while
	    // the left button is still down, and the first move past a press turns a docked panel into
	    // a floating one before DragMove.
	    if (_isDragging == true && System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed) {
		TearOffState = TearOffState.Floating;
		parentWhenFloating.DragMove();
	    }
	}

	private void OnDragAreaMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
	    // A single click arms dragging. A double-click toggles between Docked and Floating, and a
	    // Hidden panel is left unchanged.
	    switch (e.ClickCount) {
		case 1:
		    _isDragging = true;
		    break;
		case 2:
		    if (TearOffState == TearOffState.Floating) {
			TearOffState = TearOffState.Docked;
		    } else if (TearOffState == TearOffState.Docked) {
			TearOffState = TearOffState.Floating;
		    }
		    break;
	    }
	}

	private void HandleMaximizeButtonClick(object sender, System.Windows.RoutedEventArgs e) {
	    // Minimized is left untouched. Only Normal and Maximized toggle.
	    if (parentWhenFloating.WindowState == System.Windows.WindowState.Normal) {
		parentWhenFloating.WindowState = System.Windows.WindowState.Maximized;
	    } else if (parentWhenFloating.WindowState == System.Windows.WindowState.Maximized) {
		parentWhenFloating.WindowState = System.Windows.WindowState.Normal; 
	    }
	}

	/// <summary>
	/// Shows the TearOffWindow in its previous position if it is docked or floating
	/// </summary>
	public void ShowInPreviousPosition() {
	    // This only acts when the state is Hidden. The previous location is inferred from where
	    // the control still sits, and the docked panel is checked first.
	    if (TearOffState == TearOffState.Hidden) {
		// search for it in the parentWhenDocked
		if (parentWhenDocked != null && parentWhenDocked.Children.Contains(this)) {
		    TearOffState = TearOffState.Docked;
		}
		// search for it in the floating window
		else if (parentWhenFloating != null && parentWhenFloating.Content == this) {
		    TearOffState = TearOffState.Floating;
		}
	    }
	}

	// Remember the position of this control so that we can restore the state later
	private void SaveDockingPanelPosition() {
	    // Grid position is only recorded for a Grid parent. Other panels rely on the child index
	    // alone.
	    if (parentWhenDocked is System.Windows.Controls.Grid) {
		System.Windows.Controls.Grid parentWhenDockedAsGrid = parentWhenDocked as System.Windows.Controls.Grid;

		_gridColumn = System.Windows.Controls.Grid.GetColumn(this);
		_gridColumnSpan = System.Windows.Controls.Grid.GetColumnSpan(this);
		_gridRow = System.Windows.Controls.Grid.GetRow(this);
		_gridRowSpan = System.Windows.Controls.Grid.GetRowSpan(this);

		// The column is set to Auto so it shrinks once the panel leaves.
		if (_gridColumn < parentWhenDockedAsGrid.ColumnDefinitions.Count) { // Should always be true
		    System.Windows.Controls.ColumnDefinition colDef = parentWhenDockedAsGrid.ColumnDefinitions[_gridColumn];
		    colDef.Width = System.Windows.GridLength.Auto;
		}
	    }
	}

	/// <summary>
	/// When the Owner is updated, we need to update the Owner of a floating tearoff so that Modal dialog windows work correctly
	/// </summary>
	private static void OnOwnerUpdated(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e) {
	    TearOffWindow window = sender as TearOffWindow;
	    if (window == null) return;
	    if (window.parentWhenFloating == null) return;
	    System.Windows.Forms.Form owner = e.NewValue as System.Windows.Forms.Form;
	    System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(window.parentWhenFloating);
	    helper.Owner = owner != null ? owner.Handle : System.IntPtr.Zero;
	}

	/// <summary>
	/// Runs on every TearOffState change, including the setter calls in the drag and menu handlers.
	/// It assumes Content is a UserControl, which is dereferenced without a null check. After the
	/// move it raises TearOffStateChanged with the new state.
	/// </summary>
	private static void OnTearOffStateUpdated(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e) {
	    TearOffWindow tearOffWindow = sender as TearOffWindow;
	    if (tearOffWindow == null) {
		return;
	    }

	    // Content is made visible first because the Hidden branch below sets it back to Hidden.
	    // Every other state has to undo an earlier hide.
	    System.Windows.Controls.UserControl userControl = tearOffWindow.Content as System.Windows.Controls.UserControl;
	    userControl.Visibility = System.Windows.Visibility.Visible;

	    // first make the content visible, then move this control to the correct docked, floating, or hidden parent

	    switch (tearOffWindow.TearOffState) {

		case TearOffState.Docked:
		    if (tearOffWindow.parentWhenDocked == null) {
			throw new System.NotImplementedException();
		    }
		    // remove this control from the floating window if necessary
		    if (tearOffWindow.parentWhenFloating != null) {
			tearOffWindow.parentWhenFloating.Content = null; // remove this control
			tearOffWindow.parentWhenFloating.Hide(); // hide the window
		    }

		    // Check if we are dealing with a Grid
		    System.Windows.Controls.Grid parentWhenDockedAsGrid = tearOffWindow.parentWhenDocked as System.Windows.Controls.Grid;
		    // Position is only restored into a Grid when both spans are at least 1. A zero span
		    // means no position was ever saved, so the control is just re-inserted.
		    if (parentWhenDockedAsGrid != null && tearOffWindow._gridColumnSpan > 0 && tearOffWindow._gridRowSpan > 0) {
			// The span is passed here as the column number. If the paired panel already sits at
			// that column and is not collapsed, this panel falls back to column 0.
			if (tearOffWindow.IsColumnOccupied(tearOffWindow._gridColumnSpan)) {
			    tearOffWindow._gridColumn = 0;
			}

			// Set the Rows and Columns of the TearOffWindow (in case they were reset while it was floating)
			System.Windows.Controls.Grid.SetColumn(tearOffWindow, tearOffWindow._gridColumn);
			System.Windows.Controls.Grid.SetColumnSpan(tearOffWindow, tearOffWindow._gridColumnSpan);
			System.Windows.Controls.Grid.SetRow(tearOffWindow, tearOffWindow._gridRow);
			System.Windows.Controls.Grid.SetRowSpan(tearOffWindow, tearOffWindow._gridRowSpan);

			System.Windows.GridLength defWidth = new System.Windows.GridLength(tearOffWindow.ControlMinWidth);
			// The column is re-widened to the minimum width, undoing the Auto width that
			// SaveDockingPanelPosition set when the panel left.
			parentWhenDockedAsGrid.ColumnDefinitions[tearOffWindow.GridColumn].Width = defWidth;
		    }

		    // make the parentWhenDocked visible again (because it got hidden as a floating window)
		    tearOffWindow.parentWhenDocked.Visibility = System.Windows.Visibility.Visible;

		    // if the content control is not in the parentWhenDocked, insert it in at the same index as previously
		    if (!tearOffWindow.parentWhenDocked.Children.Contains(tearOffWindow)) {
			// The index was captured just before removal, so siblings keep their order. If the
			// panel's children changed in the meantime, the index must still be no greater than
			// Children.Count or Insert throws.
			tearOffWindow.parentWhenDocked.Children.Insert(tearOffWindow._dockableChildIdx, tearOffWindow);
		    }

		    tearOffWindow.Visibility = System.Windows.Visibility.Visible;

		    // Only columns 0 and 1 have named splitters. For any other column this call does
		    // nothing.
		    tearOffWindow.ToggleSplitterVisibleState(tearOffWindow._gridColumn, true);
		    break;

		case TearOffState.Floating:
		    // The floating window is created lazily and reused on later floats. Its owner handle
		    // comes from Owner, so Owner must be set before the first float.
		    if (tearOffWindow.parentWhenFloating == null) {
			tearOffWindow.parentWhenFloating = new System.Windows.Window();

			// setup the window so that it has no title bar, is is not visible in the taskbar, and it has some default height and width
			tearOffWindow.parentWhenFloating.WindowStyle = System.Windows.WindowStyle.None;
			tearOffWindow.parentWhenFloating.ShowInTaskbar = false;
			System.Windows.Interop.WindowInteropHelper photo = new System.Windows.Interop.WindowInteropHelper(tearOffWindow.parentWhenFloating);
			photo.Owner = tearOffWindow.Owner.Handle;

			System.Windows.Data.Binding windowStateBinding = new System.Windows.Data.Binding("WindowState");
			windowStateBinding.Mode = System.Windows.Data.BindingMode.OneWay;
			windowStateBinding.Source = tearOffWindow.parentWhenFloating;

			// Binding the floating window's WindowState one way keeps FloatingWindowState current,
			// which drives the maximize glyph in the header.
			tearOffWindow.SetBinding(TearOffWindow.FloatingWindowStateProperty, windowStateBinding);
		    }

		    // if this content control is in a panel, then capture and store that panel as parentWhenDocked
		    // and also save the position of this control in the parentWhenDocked so that we can restore it later
		    System.Windows.Controls.Panel parentPanel = tearOffWindow.Parent as System.Windows.Controls.Panel;
		    if (parentPanel != null) {
			tearOffWindow.parentWhenDocked = parentPanel;

			// Make sure the new floating window is positioned directly over the the old window when we change from docking->floating
			if (((TearOffState)e.OldValue) == TearOffState.Docked && _isDragging) {
			    tearOffWindow.parentWhenFloating.Left = tearOffWindow.parentWhenDocked.PointToScreen(new System.Windows.Point(0, 0)).X;
			    tearOffWindow.parentWhenFloating.Top = tearOffWindow.parentWhenDocked.PointToScreen(new System.Windows.Point(0, 0)).Y;
			}

			// Size is taken from ActualHeight and ActualWidth before the control is removed from
			// the panel, because those values describe the docked layout.
			tearOffWindow.parentWhenFloating.Height = tearOffWindow.ActualHeight;
			tearOffWindow.parentWhenFloating.Width = tearOffWindow.ActualWidth;
			tearOffWindow.parentWhenFloating.MinWidth = tearOffWindow.ControlMinWidth;

			// The order matters here. Grid position and index are saved while the control is still
			// a child, and only then removed.
			tearOffWindow.SaveDockingPanelPosition();
			tearOffWindow.CheckPanelPosition();
			tearOffWindow._dockableChildIdx = tearOffWindow.parentWhenDocked.Children.IndexOf(tearOffWindow);

			// remove it from the parent, if any
			tearOffWindow.parentWhenDocked.Children.Remove(tearOffWindow);

			// An empty panel is hidden rather than collapsed, so it keeps its space. The Docked
			// branch makes it visible again.
			if (tearOffWindow.parentWhenDocked.Children.Count == 0) {
			    tearOffWindow.parentWhenDocked.Visibility = System.Windows.Visibility.Hidden;
			}
		    }

		    // add this control as the content of the floating window
		    tearOffWindow.parentWhenFloating.Content = tearOffWindow;
		    tearOffWindow.Visibility = System.Windows.Visibility.Visible;
		    tearOffWindow.parentWhenFloating.Show();
		    break;
		case TearOffState.Hidden:
		    userControl.Visibility = System.Windows.Visibility.Hidden;

		    // if this content control is in a panel, then capture and store that panel as parentWhenDocked
		    // and also save the position of this control in the parentWhenDocked so that we can restore it later
		    if (tearOffWindow.Parent is System.Windows.Controls.Panel) {
			System.Windows.Controls.Panel templateAsPanel = tearOffWindow.Parent as System.Windows.Controls.Panel;

			tearOffWindow.parentWhenDocked = templateAsPanel;

			tearOffWindow.SaveDockingPanelPosition();
			tearOffWindow.CheckPanelPosition();
			// if the content is also a child of the floatingWindow, hide the floatingWindow
		    } else if (tearOffWindow.parentWhenFloating != null) {
			tearOffWindow.parentWhenFloating.Hide();
		    }

		    tearOffWindow.Visibility = System.Windows.Visibility.Hidden;
		    break;
	    }

	    // notify anyone listening that this has changed
	    if (tearOffWindow.TearOffStateChanged != null) {
		tearOffWindow.TearOffStateChanged.Invoke(tearOffWindow, new TearOffWindowStateChangeEventArgs(tearOffWindow.TearOffState));
	    }
	}

	/// <summary>
	/// Column 0 is forced to Auto whenever any panel leaves the grid, not just the panel in column
	/// 0.
	/// </summary>
	private void CheckPanelPosition() {
	    // Get the 0th (Most left column)
	    System.Windows.Controls.Grid parentWhenDockedAsGrid = parentWhenDocked as System.Windows.Controls.Grid;
	    if (parentWhenDockedAsGrid != null) {
		parentWhenDockedAsGrid.ColumnDefinitions[0].Width = System.Windows.GridLength.Auto;
	    }
	}

	private System.Windows.Controls.GridSplitter FindGridSplitter(string name) {
	    foreach (System.Windows.UIElement elem in parentWhenDocked.Children) {
		if (elem is System.Windows.Controls.GridSplitter) {
		    System.Windows.Controls.GridSplitter gridSplitter = elem as System.Windows.Controls.GridSplitter;
		    if (gridSplitter.Name.Equals(name)) {
			return gridSplitter;
		    }
		}
	    }
	    return null;
	}

	private TearOffWindow FindTearOffWindow(string panelName) {
	    foreach (System.Windows.UIElement elem in parentWhenDocked.Children) {
		if (elem is TearOffWindow) {
		    TearOffWindow tearOffWindow = elem as TearOffWindow;
		    if (tearOffWindow.Title.Equals(panelName)) {
			return tearOffWindow;
		    }
		}
	    }
	    return null;
	}

	/// <summary>
	/// The parameter is compared with the other panel's column. Pairing relies on localized titles,
	/// so a rename of either resource string breaks the match.
	/// </summary>
	private bool IsColumnOccupied(int columnNumber) {
	    bool colOccupied = false;

	    TearOffWindow otherTearOffWindow = null;
	    if (this.Title.Equals(TorriRa.Common.CommonResources.GetString("UIControl.LibraryBrowserControl.Title"))) {
		otherTearOffWindow = FindTearOffWindow(TorriRa.Common.CommonResources.GetString("Designer.DatasetsControl.Title"));
	    } else if (this.Title.Equals(TorriRa.Common.CommonResources.GetString("Designer.DatasetsControl.Title"))) {
		otherTearOffWindow = FindTearOffWindow(TorriRa.Common.CommonResources.GetString("UIControl.LibraryBrowserControl.Title"));
	    }

	    if (otherTearOffWindow != null &&
		System.Windows.Controls.Grid.GetColumn(otherTearOffWindow) == columnNumber &&
		otherTearOffWindow.Visibility != System.Windows.Visibility.Collapsed) {
		colOccupied = true;
	    }

	    return colOccupied;
	}

	private void ToggleSplitterVisibleState(int colNumber, bool visible) {
	    System.Windows.Controls.GridSplitter gridSplitter = null;
	    switch (colNumber) {
		case 0:
		    gridSplitter = FindGridSplitter("FirstColumnSplitter");
		    break;
		case 1:
		    gridSplitter = FindGridSplitter("SecondColumnSplitter");
		    break;
	    }
	    if (gridSplitter != null) {
		if (visible) {
		    gridSplitter.Visibility = System.Windows.Visibility.Visible;
		} else {
		    gridSplitter.Visibility = System.Windows.Visibility.Collapsed;
		}
	    }
	}

	/// <summary>
	/// Pre-creates a hidden floating window with a default 240 by 515 size. The control becomes its
	/// Content but TearOffState is not changed, so a later Hidden-to-Floating restore can find it.
	/// Owner must be set first.
	/// </summary>
	public void InitFloatingWindow() {
	    parentWhenFloating = new System.Windows.Window();

	    // setup the window so that it has no title bar, is is not visible in the taskbar, and it has some default height and width
	    parentWhenFloating.WindowStyle = System.Windows.WindowStyle.None;
	    parentWhenFloating.ShowInTaskbar = false;
	    System.Windows.Interop.WindowInteropHelper photo = new System.Windows.Interop.WindowInteropHelper(parentWhenFloating);
	    photo.Owner = Owner.Handle;

	    System.Windows.Data.Binding windowStateBinding = new System.Windows.Data.Binding("WindowState");
	    windowStateBinding.Mode = System.Windows.Data.BindingMode.OneWay;
	    windowStateBinding.Source = parentWhenFloating;

	    this.SetBinding(TearOffWindow.FloatingWindowStateProperty, windowStateBinding);

	    // add this control as the content of the floating window
	    parentWhenFloating.Content = this;
	    this.Visibility = System.Windows.Visibility.Hidden;
	    parentWhenFloating.Height = 515;
	    parentWhenFloating.Width = 240;
	    parentWhenFloating.MinWidth = this.ControlMinWidth;
	}
    }

    
    /// <summary>
    /// Converter to be used by secondary property to determine if the tear off window can be maximised or not
    /// </summary>
    public class TearOffWindowConverter : System.Windows.Data.IValueConverter {

	/// <summary>
	/// Returns Visibility from the state for the maximize button's visibility, and a Marlett glyph
	/// code for its content. A maximized window gives 2, anything else gives 1. Any other target
	/// type gives null.
	/// </summary>
	public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
	    if (targetType == typeof(System.Windows.Visibility)) {
		TearOffState state = (TearOffState)value;
		if (state == TearOffState.Floating) {
		    return System.Windows.Visibility.Visible;
		} else {
		    return System.Windows.Visibility.Collapsed;
		}
	    } else if (targetType == typeof(object)) {
		System.Windows.WindowState state = (System.Windows.WindowState)value;
		if (state == System.Windows.WindowState.Maximized) {
		    return 2; // maximized
		} else {
		    return 1; // restored
		}
	    }
	    return null;
	}

	public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
	    throw new System.NotImplementedException();
	}
    }

    public abstract class TearOffStateToCheckedConverter : System.Windows.Data.IValueConverter {
	protected abstract TearOffState ReferenceTearOffState {
	    get;
	}

	/// <summary>
	/// Checks a menu item when the bound state equals this subclass's reference state. The binding
	/// is one way, so ConvertBack is never needed.
	/// </summary>
	public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
	    TearOffState tearOffState = (TearOffState)value;
	    return (tearOffState == this.ReferenceTearOffState);
	}

	public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
	    throw new System.NotSupportedException();
	}
    }

    public class DockedTearOffStateToCheckedConverter : TearOffStateToCheckedConverter {
	public static readonly System.Windows.Data.IValueConverter Instance = new DockedTearOffStateToCheckedConverter();

	protected override TearOffState ReferenceTearOffState {
	    get {
		return TearOffState.Docked;
	    }
	}
    }

    public class FloatingTearOffStateToCheckedConverter : TearOffStateToCheckedConverter {
	public static readonly System.Windows.Data.IValueConverter Instance = new FloatingTearOffStateToCheckedConverter();

	protected override TearOffState ReferenceTearOffState {
	    get {
		return TearOffState.Floating;
	    }
	}
    }

    public class HiddenTearOffStateToCheckedConverter : TearOffStateToCheckedConverter {
	public static readonly System.Windows.Data.IValueConverter Instance = new HiddenTearOffStateToCheckedConverter();

	protected override TearOffState ReferenceTearOffState {
	    get {
		return TearOffState.Hidden;
	    }
	}
    }

}
