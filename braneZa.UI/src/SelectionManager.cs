namespace TorriRa.UI
{
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using TorriRa.RDL;
    using TorriRa.UI.Adorners;
    using TorriRa.UI.ReportControls;

    /// <summary>
    /// Keeps the selection of one report control: the report items selected on the design
    /// surface, and the grid-like control (table, matrix) whose children are selected. Each
    /// change is shown through the items' SelectionState and adorners, and announced through
    /// PropertyChanged.
    /// </summary>
    public class SelectionManager : INotifyPropertyChanged
    {
        /// <summary>
        /// Whether a hit element replaces the selection or is added to (toggled in) it.
        /// </summary>
        public enum Mode
        {
            SingleSelection,
            MultiSelection
        }

        public static readonly PropertyChangedEventArgs selectionChangedEventArgs = new PropertyChangedEventArgs("SelectedItems");
        public static readonly PropertyChangedEventArgs selectionContainerChangedEventArgs = new PropertyChangedEventArgs("SelectedContainerElement");

        private readonly ReportControl _reportControl;
        private readonly ObservableCollection<FrameworkElement> _selectedItems = new ObservableCollection<FrameworkElement>();
        private FrameworkElement _selectedContainerElement;
        private ReportRegionBase _selectedItemsRegion;
        private FrameworkElement _lastSelectedElement;
        private bool _canGroupItems;
        private bool _canUngroupItems;

        public event PropertyChangedEventHandler PropertyChanged;

        public SelectionManager(ReportControl reportControl)
        {
            _reportControl = reportControl;
            _selectedItems.CollectionChanged += HandleSelectedItemsChanged;
        }

        #region Properties
        /// <summary>
        /// The report items selected on the design surface, in the order they were selected.
        /// </summary>
        public ObservableCollection<FrameworkElement> SelectedItems
        {
            get { return _selectedItems; }
        }

        /// <summary>
        /// The item selected last, or null when nothing is selected.
        /// </summary>
        public FrameworkElement SelectedElement
        {
            get { return _selectedItems.Count > 0 ? _selectedItems[_selectedItems.Count - 1] : null; }
        }

        /// <summary>
        /// The grid-like control whose children were selected last, or null.
        /// </summary>
        public FrameworkElement SelectedContainerElement
        {
            get { return _selectedContainerElement; }
        }

        /// <summary>
        /// The region (body, page header or footer) that holds the selected items.
        /// </summary>
        public ReportRegionBase SelectedItemsRegion
        {
            get { return _selectedItemsRegion; }
        }

        /// <summary>
        /// True while report items of one region are selected, so they can be put in a rectangle.
        /// </summary>
        public bool CanGroupItems
        {
            get { return _canGroupItems; }
        }

        /// <summary>
        /// Grouping with data has the same condition as grouping.
        /// </summary>
        public bool CanGroupItemsWithData
        {
            get { return _canGroupItems; }
        }

        /// <summary>
        /// True while one grouping item (such as a rectangle) is selected alone.
        /// </summary>
        public bool CanUngroupItems
        {
            get { return _canUngroupItems; }
        }
        #endregion

        #region Static methods
        /// <summary>
        /// Holding Ctrl or Shift adds to the selection; otherwise a hit replaces it.
        /// </summary>
        public static Mode GetCurrentSelectionMode()
        {
            return (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != ModifierKeys.None
                ? Mode.MultiSelection
                : Mode.SingleSelection;
        }

        public static void UpdateAdorners(FrameworkElement element)
        {
            if (element == null)
                return;
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            if (layer != null)
            {
                UpdateAdorners(element, layer);
            }
        }

        /// <summary>
        /// Replaces the element's active and passive adorners with the ones that match its current
        /// selection state. Border adorners and adorners of other kinds stay.
        /// </summary>
        public static void UpdateAdorners(FrameworkElement element, AdornerLayer layer)
        {
            if (element == null || layer == null)
                return;

            Adorner[] adorners = layer.GetAdorners(element);
            if (adorners != null)
            {
                foreach (Adorner adorner in adorners)
                {
                    AdornerBase adornerBase = adorner as AdornerBase;
                    if (adornerBase != null &&
                        (adornerBase.AdornerType == AdornerType.ActiveAdorner || adornerBase.AdornerType == AdornerType.PassiveAdorner))
                    {
                        layer.Remove(adorner);
                    }
                }
            }

            ISelectableControl selectable = element as ISelectableControl;
            if (selectable != null)
            {
                System.Collections.Generic.IEnumerable<AdornerBase> newAdorners = selectable.GetSelectionStateAdorner();
                if (newAdorners != null)
                {
                    foreach (AdornerBase adorner in newAdorners)
                    {
                        if (adorner != null)
                        {
                            layer.Add(adorner);
                        }
                    }
                }
            }
        }
        #endregion

        #region Selection
        /// <summary>
        /// Makes the element the only selected item.
        /// </summary>
        public void SelectSingleElement(FrameworkElement element)
        {
            ElementIsHit(element, Mode.SingleSelection);
        }

        /// <summary>
        /// A hosted child given as a UIElement; every report item control is a FrameworkElement.
        /// </summary>
        public void ElementIsHit(UIElement element)
        {
            ElementIsHit(element as FrameworkElement);
        }

        public void ElementIsHit(UIElement element, Mode mode)
        {
            ElementIsHit(element as FrameworkElement, mode);
        }

        public void ElementIsHit(FrameworkElement element)
        {
            ElementIsHit(element, GetCurrentSelectionMode());
        }

        public void ElementIsHit(FrameworkElement element, Mode mode)
        {
            ElementIsHit(element, mode, FindAncestor<ReportRegionBase>(element));
        }

        /// <summary>
        /// Selects a hit element. An element inside a grid-like control is selected in that
        /// control, which itself becomes the selected item; any other element replaces the
        /// selection (single mode) or is toggled in it (multi mode).
        /// </summary>
        public void ElementIsHit(FrameworkElement element, Mode mode, ReportRegionBase region)
        {
            if (element == null)
                return;

            IControlWithSelectableChildren container = FindAncestor<IControlWithSelectableChildren>(element);
            if (container != null)
            {
                FrameworkElement containerElement = (FrameworkElement)container;
                if (_selectedItems.Count != 1 || _selectedItems[0] != containerElement)
                {
                    SelectOnly(containerElement, region);
                }
                container.SelectChild(element, mode);
                _selectedContainerElement = containerElement;
                OnPropertyChanged(selectionContainerChangedEventArgs);
                return;
            }

            if (mode == Mode.MultiSelection && _selectedItems.Count > 0 && region == _selectedItemsRegion)
            {
                if (_selectedItems.Contains(element))
                {
                    _selectedItems.Remove(element);
                }
                else
                {
                    _selectedItems.Add(element);
                }
            }
            else
            {
                SelectOnly(element, region);
            }
        }

        /// <summary>
        /// A click on a region itself, not on one of its items, clears the selection unless the
        /// user is adding to it.
        /// </summary>
        public void ProcessSelectionFromClick(ReportRegionBase region, MouseEventArgs e)
        {
            if (e.OriginalSource == region && GetCurrentSelectionMode() == Mode.SingleSelection)
            {
                _selectedItems.Clear();
                _selectedItemsRegion = region;
            }
        }

        private void SelectOnly(FrameworkElement element, ReportRegionBase region)
        {
            if (_selectedItems.Count == 1 && _selectedItems[0] == element)
                return;
            _selectedItemsRegion = region;
            _selectedItems.Clear();
            _selectedItems.Add(element);
        }
        #endregion

        #region Private methods
        private void HandleSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Clear gives no old items; the last known selection is deselected instead.
                foreach (FrameworkElement element in _deselectOnReset)
                {
                    SetSelectionState(element, false);
                }
            }
            else
            {
                if (e.OldItems != null)
                {
                    foreach (FrameworkElement element in e.OldItems)
                    {
                        SetSelectionState(element, false);
                    }
                }
                if (e.NewItems != null)
                {
                    foreach (FrameworkElement element in e.NewItems)
                    {
                        SetSelectionState(element, true);
                    }
                }
            }
            _deselectOnReset.Clear();
            _deselectOnReset.AddRange(_selectedItems);

            if (_selectedContainerElement != null && !_selectedItems.Contains(_selectedContainerElement))
            {
                _selectedContainerElement = null;
                OnPropertyChanged(selectionContainerChangedEventArgs);
            }

            OnPropertyChanged(selectionChangedEventArgs);
            if (SelectedElement != _lastSelectedElement)
            {
                _lastSelectedElement = SelectedElement;
                OnPropertyChanged(new PropertyChangedEventArgs("SelectedElement"));
            }
            UpdateGroupingStates();
        }

        private readonly System.Collections.Generic.List<FrameworkElement> _deselectOnReset = new System.Collections.Generic.List<FrameworkElement>();

        private static void SetSelectionState(FrameworkElement element, bool selected)
        {
            ISelectableControl selectable = element as ISelectableControl;
            if (selectable != null && selectable.SelectionState != selected)
            {
                selectable.SelectionState = selected;
            }
            UpdateAdorners(element);
        }

        private void UpdateGroupingStates()
        {
            bool canGroup = _selectedItems.Count > 0 && _selectedContainerElement == null;
            foreach (FrameworkElement element in _selectedItems)
            {
                if (!(element is IRdlReportItemControl) || FindAncestor<ReportRegionBase>(element) != _selectedItemsRegion)
                {
                    canGroup = false;
                    break;
                }
            }

            IRdlReportItemControl single = _selectedItems.Count == 1 ? _selectedItems[0] as IRdlReportItemControl : null;
            bool canUngroup = single != null && single.RdlReportItem is IRdlGrouping;

            if (canGroup != _canGroupItems)
            {
                _canGroupItems = canGroup;
                OnPropertyChanged(new PropertyChangedEventArgs("CanGroupItems"));
                OnPropertyChanged(new PropertyChangedEventArgs("CanGroupItemsWithData"));
            }
            if (canUngroup != _canUngroupItems)
            {
                _canUngroupItems = canUngroup;
                OnPropertyChanged(new PropertyChangedEventArgs("CanUngroupItems"));
            }
        }

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// The nearest visual ancestor of the element (the element itself excluded) that is a T.
        /// </summary>
        private static T FindAncestor<T>(DependencyObject element) where T : class
        {
            DependencyObject current = element == null ? null : VisualTreeHelper.GetParent(element);
            while (current != null)
            {
                T found = current as T;
                if (found != null)
                    return found;
                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }
        #endregion
    }
}
