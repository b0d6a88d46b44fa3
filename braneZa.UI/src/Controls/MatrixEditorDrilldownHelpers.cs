/*
 * Adds drilldown and sorting submenus to a matrix designer context menu and keeps their check and
 * enabled states in sync with the report model. A generic base helper works out which sibling
 * grouping a given row or column grouping would toggle. It does this by looking at the next entry
 * in the parent groupings collection. It then reads or writes that target's visibility through
 * undoable-style commands on the command manager. Context menu helpers subscribe to the helper's
 * PropertyChanged notifications to refresh their items. The sorting helper uses one-way WPF
 * bindings and multi-bindings instead, and rebuilds them whenever the sorting entry they point at
 * may have been created or removed.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TorriRa.RDL;
using TorriRa.BusinessLayer;
using TorriRa.Sdk.Commands;
using TorriRa.UI.Controls.Internals;
using TorriRa.Common;

namespace TorriRa.UI.Controls
{
  #region base drilldown helpers
  /// <summary>
  /// Internal helper class used by <see cref="MatrixColumnDrilldownHelper"/> and <see cref="MatrixRowDrilldownHelper"/>.
  /// </summary>
  /// <typeparam name="GroupingType">Grouping type used by the drilldown</typeparam>
  /// <typeparam name="GroupingsType">Grouping collection type corresponding to <typeparamref name="GroupingType"/>.</typeparam>
  internal abstract partial class MatrixDrilldownHelper<
    GroupingType,
    GroupingsType>
    : INotifyPropertyChanged
    where GroupingType : ReportLink
    where GroupingsType : ReportLinkCollection<GroupingType>
  {
    #region INotifyPropertyChanged members
    /// <summary>
    /// Raised with "DrilldownPossible" and "DrillState" when the drill target changes, and with
    /// "DrillState" when the target's visibility changes or the state is set.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    protected readonly ICommandManager _CmdMgr;
    protected readonly GroupingsType _groupings;
    protected readonly GroupingType _grouping;

    /// <summary>
    /// The grouping's parent is the groupings collection it sits in; the drill target follows
    /// that collection's changes from here on.
    /// </summary>
    protected MatrixDrilldownHelper(ICommandManager CmdMgr, GroupingType grouping)
    {
      _CmdMgr = CmdMgr;
      _grouping = grouping;
      // The cast assumes the grouping's parent element is the groupings collection of the matching
      // type; anything else throws InvalidCastException here.
      _groupings = (GroupingsType)grouping.ParentElement;
      // Subscribing before the initial call means later insertions or removals re-evaluate the
      // target. The direct call with null args seeds _drillTarget. It runs the derived
      // GetDrillTarget during base construction, which is workable only because _grouping and
      // _groupings are already assigned above. No one can have subscribed to PropertyChanged yet,
      // so no notification is raised.
      _groupings.CollectionChanged += _groupings_CollectionChanged;
      _groupings_CollectionChanged(_groupings, null);
    }

    #region drill properties and state management

    internal abstract bool DrilldownPossible { get; }
    internal abstract Textbox ToggleItem { get; }
    protected abstract BaseRowsColumnsGrouping GetDrillTarget();

    /// <summary>
    /// Cached target whose Visibility this helper is subscribed to; it must be kept in step with
    /// the subscription, so it is only replaced inside the collection-changed handler.
    /// </summary>
    protected BaseRowsColumnsGrouping _drillTarget;
    void _groupings_CollectionChanged(
      object sender,
      System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      // Only an actual change of target swaps the visibility subscription, so repeated collection
      // events with the same target do not stack handlers.
      BaseRowsColumnsGrouping newTarget = GetDrillTarget();
      if (newTarget != _drillTarget)
      {
        if (_drillTarget != null)
          _drillTarget.Visibility.PropertyChanged -= TargetVisibility_PropertyChanged;
        _drillTarget = newTarget;
        if (_drillTarget != null)
          _drillTarget.Visibility.PropertyChanged += TargetVisibility_PropertyChanged;

        if (PropertyChanged != null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs("DrilldownPossible"));
          PropertyChanged(this, new PropertyChangedEventArgs("DrillState"));
        }
      }
    }

    void TargetVisibility_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs("DrillState"));
    }

    /// <summary>
    /// Gets or sets the drill state
    /// </summary>
    /// <value>An empty value will be returned if drilldown is not possible.
    /// Setting a null value is ignored.</value>
    internal MatrixEditorDrillType? DrillState
    {
      get
      {
        if (!DrilldownPossible)
          return null;
        MatrixEditorDrillType drill = MatrixEditorDrillType.None;
        // Drilldown counts as configured only when the target's visibility is toggled by this
        // grouping's textbox; a different or empty toggle item reads as None.
        if (DrillTarget.Visibility.ToggleItem == ToggleItem.Name)
        {
          // Collapsed needs Hidden to be the constant true; a non-constant Hidden expression or
          // constant false is reported as Expanded.
          if (DrillTarget.Visibility.Hidden.IsConstant() && DrillTarget.Visibility.Hidden.Value)
            drill = MatrixEditorDrillType.Collapsed;
          else
            drill = MatrixEditorDrillType.Expanded;
        }
        return drill;
      }
      set
      {
        if (value == null || !DrilldownPossible)
          return;
        // Mapping: None clears the toggle item and leaves Hidden false, Collapsed sets the toggle
        // item with Hidden true, Expanded sets the toggle item with Hidden false.
        string newToggleItem = string.Empty;

        bool newCompareHidden = false;
        if (value != MatrixEditorDrillType.None)
        {
          newToggleItem = ToggleItem.Name;
          newCompareHidden = value == MatrixEditorDrillType.Collapsed;
        }
        _CmdMgr.DoCommand(new VisibilityChangeCommand(
          DrillTarget.Visibility,
          newCompareHidden,
          newToggleItem));
        // The toggle image's initial state is the opposite of Hidden. Collapsed writes "false" and
        // Expanded writes "true"; None also writes "true" because newCompareHidden stays false.
        _CmdMgr.DoCommand(new UpdateExpressionCommand(
          ToggleItem.ToggleImage.InitialState,
          newCompareHidden ? "false" : "true"));

        // Raised explicitly after both commands, so listeners refresh even if the visibility
        // object raises no change of its own.
        if (PropertyChanged != null)
          PropertyChanged(this, new PropertyChangedEventArgs("DrillState"));
      }
    }

    internal BaseRowsColumnsGrouping DrillTarget
    {
      get { return _drillTarget; }
    }
    #endregion
  }
  #endregion

  #region column specific helpers
  /// <summary>
  /// Direct access helper class to determine drilldown and to set the drilldown state,
  /// no need to preserve state between calls
  /// </summary>
  internal class MatrixColumnDrilldownHelper
    : MatrixDrilldownHelper<ColumnGrouping, ColumnGroupings>
  {
    internal MatrixColumnDrilldownHelper(
      ICommandManager CmdMgr,
      ColumnGrouping grouping)
      : base(CmdMgr, grouping) { }

    #region drill properties and state management

    /// <summary>
    /// Gets whether drill operation is possibile on selected item
    /// </summary>
    internal override bool DrilldownPossible
    {
      get
      {
        // Drilldown needs a dynamic grouping inside this one plus a textbox header. For example,
        // with groupings at indices 0..2 and the innermost dynamic one at 2, grouping 1 qualifies
        // (2 > 1) while grouping 2 does not.
        return MatrixEditorUtils.GetInnerMostDynamicColumnGroupingIndex(_groupings)
          > _groupings.IndexOf(_grouping)
          && ToggleItem != null;
      }
    }
    /// <summary>
    /// Gets the textbox which represents the drilldown toggle item
    /// </summary>
    /// <remarks>Do not consider this a public property</remarks>
    internal override Textbox ToggleItem
    {
      // The header report item of this grouping's dynamic columns; null when that item is not a
      // Textbox, which makes drilldown impossible.
      get { return _grouping.DynamicColumns.ReportItem as Textbox; }
    }
    /// <summary>
    /// Gets the column which would be controlled by <see cref="DrillState"/>, useful for binding
    /// purposes
    /// </summary>
    protected override BaseRowsColumnsGrouping GetDrillTarget()
    {
      if (!DrilldownPossible)
        return null;
      // The target is the immediately next grouping's dynamic columns, not necessarily the
      // innermost one; DrilldownPossible above guarantees index + 1 exists.
      return _groupings[_groupings.IndexOf(_grouping) + 1].DynamicColumns;
    }
    #endregion

    internal static void DisableDrilldown(
      ICommandManager CmdMgr,
      ColumnGrouping grouping)
    {
      // A throwaway helper; its constructor still subscribes to the groupings collection, so the
      // instance stays referenced by that event.
      MatrixColumnDrilldownHelper helper = new MatrixColumnDrilldownHelper(
        CmdMgr,
        grouping);
      if (helper.DrilldownPossible)
      {
        MatrixEditorDrillType? drill = helper.DrillState;
        // When drilldown is possible the getter never returns null, so this only skips the write
        // when the state is already None.
        if (drill != MatrixEditorDrillType.None)
          helper.DrillState = MatrixEditorDrillType.None;
      }
    }
  }
  #endregion

  #region row specific helpers
  /// <summary>
  /// Direct access helper class to determine drilldown and to set the drilldown state,
  /// no need to preserve state between calls
  /// </summary>
  internal class MatrixRowDrilldownHelper
    : MatrixDrilldownHelper<RowGrouping, RowGroupings>
  {
    internal MatrixRowDrilldownHelper(
      ICommandManager CmdMgr,
      RowGrouping grouping)
      : base(CmdMgr, grouping) { }

    #region drill properties and state management
    internal override bool DrilldownPossible
    {
      get
      {
        return MatrixEditorUtils.GetInnerMostDynamicRowGroupingIndex(_groupings)
          > _groupings.IndexOf(_grouping)
          && ToggleItem != null;
      }
    }
    internal override Textbox ToggleItem
    {
      get { return _grouping.DynamicRows.ReportItem as Textbox; }
    }
    protected override BaseRowsColumnsGrouping GetDrillTarget()
    {
      if (!DrilldownPossible)
        return null;
      // Same rule as for columns: the next row grouping's dynamic rows are toggled, and
      // DrilldownPossible ensures the index is in range.
      return _groupings[_groupings.IndexOf(_grouping) + 1].DynamicRows;
    }
    #endregion

    internal static void DisableDrilldown(
      ICommandManager CmdMgr,
      RowGrouping grouping)
    {
      MatrixRowDrilldownHelper helper = new MatrixRowDrilldownHelper(
        CmdMgr,
        grouping);
      if (helper.DrilldownPossible)
      {
        MatrixEditorDrillType? drill = helper.DrillState;
        if (drill != MatrixEditorDrillType.None)
          helper.DrillState = MatrixEditorDrillType.None;
      }
    }
  }
  #endregion

  #region context menu helpers
  #region base
  internal abstract class DrilldownContextMenuHelper<
    GroupingType,
    GroupingsType>
    where GroupingType : ReportLink
    where GroupingsType : ReportLinkCollection<GroupingType>
  {
    /// <summary>
    /// Shared with the menu item handlers and the PropertyChanged subscription; those subscriptions
    /// keep this helper alive after the static factory discards its reference.
    /// </summary>
    protected MatrixDrilldownHelper<GroupingType, GroupingsType> _helper;

    /// <summary>
    /// Parent submenu added to the caller's menu; its three checkable children are built in the
    /// constructor in the order Collapsed, Expanded, None.
    /// </summary>
    protected readonly MenuItem _drilldown;
    protected readonly MenuItem _none;
    protected readonly MenuItem _collapsed;
    protected readonly MenuItem _expanded;

    protected DrilldownContextMenuHelper(
      MatrixDrilldownHelper<GroupingType, GroupingsType> helper,
      ContextMenu menu)
    {
      _helper = helper;
      _drilldown = new MenuItem();
      _drilldown.Header = CommonResources.GetString("Designer.Drilldown");
      _drilldown.Name = "Drilldown";

      _collapsed = new MenuItem();
      _collapsed.Header = CommonResources.GetString("Designer.Collapsed");
      _collapsed.Name = "Collapsed";
      WPFUtils.SetContextMenuItemCheckable(_collapsed);
      _collapsed.Click += new RoutedEventHandler(HandleDrilldownCollapsed);
      _drilldown.Items.Add(_collapsed);

      _expanded = new MenuItem();
      _expanded.Header = CommonResources.GetString("Designer.Expanded");
      _expanded.Name = "Expanded";
      WPFUtils.SetContextMenuItemCheckable(_expanded);
      _expanded.Click += new RoutedEventHandler(HandleDrilldownExpanded);
      _drilldown.Items.Add(_expanded);

      _none = new MenuItem();
      _none.Header = CommonResources.GetString("Designer.None");
      _none.Name = "None";
      WPFUtils.SetContextMenuItemCheckable(_none);
      _none.Click += new RoutedEventHandler(HandleDrilldownNone);
      _drilldown.Items.Add(_none);

      menu.Items.Add(_drilldown);
      // Must run after all menu items exist, because it immediately pushes the current state into
      // them.
      CreateBindings();
    }

    void HandleDrilldownNone(object sender, RoutedEventArgs e)
    {
      // Each handler rechecks DrilldownPossible because the menu may still be open after the
      // groupings changed.
      if (_helper.DrilldownPossible)
        _helper.DrillState = MatrixEditorDrillType.None;
    }

    void HandleDrilldownCollapsed(object sender, RoutedEventArgs e)
    {
      if (_helper.DrilldownPossible)
        _helper.DrillState = MatrixEditorDrillType.Collapsed;
    }


    void HandleDrilldownExpanded(object sender, RoutedEventArgs e)
    {
      if (_helper.DrilldownPossible)
        _helper.DrillState = MatrixEditorDrillType.Expanded;
    }

    void CreateBindings()
    {
      _helper.PropertyChanged += new PropertyChangedEventHandler(_helper_PropertyChanged);
      // Replays both notifications so the submenu starts with the right enabled and checked states
      // before any model change occurs.
      _helper_PropertyChanged(_helper, new PropertyChangedEventArgs("DrilldownPossible"));
      _helper_PropertyChanged(_helper, new PropertyChangedEventArgs("DrillState"));
    }

    void _helper_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName.Equals("DrillState"))
      {//update context menu check states
        // When DrillState is null (drilldown impossible) all three items end up unchecked.
        _expanded.IsChecked = _helper.DrillState.HasValue && _helper.DrillState.Value == MatrixEditorDrillType.Expanded;
        _collapsed.IsChecked = _helper.DrillState.HasValue && _helper.DrillState.Value == MatrixEditorDrillType.Collapsed;
        _none.IsChecked = _helper.DrillState.HasValue && _helper.DrillState.Value == MatrixEditorDrillType.None;
      }
      else if (e.PropertyName.Equals("DrilldownPossible"))
      {//update context menu enabled state
        // Disabling the parent submenu blocks all three choices at once when no drill target
        // exists.
        _drilldown.IsEnabled = _helper.DrilldownPossible;
      }
    }
  }
  #endregion

  #region column specific helpers
  internal class ColumnDrilldownContextMenuHelper
    : DrilldownContextMenuHelper<ColumnGrouping, ColumnGroupings>
  {
    ColumnDrilldownContextMenuHelper(
      ColumnGrouping grouping,
      ContextMenu menu,
      ICommandManager cmdMgr)
      : base(
      new MatrixColumnDrilldownHelper(cmdMgr, grouping),
      menu)
    { }
    public static void AddDrilldownItemsToContextMenu(
      ColumnGrouping grouping,
      ContextMenu menu,
      ICommandManager cmdMgr)
    {
      // The instance is not kept; the menu item Click handlers and helper subscription hold it
      // alive.
      new ColumnDrilldownContextMenuHelper(grouping, menu, cmdMgr);
    }
  }
  #endregion

  #region row specific helpers
  internal class RowDrilldownContextMenuHelper
    : DrilldownContextMenuHelper<RowGrouping, RowGroupings>
  {
    RowDrilldownContextMenuHelper(
      RowGrouping grouping,
      ContextMenu menu,
      ICommandManager cmdMgr)
      : base(
      new MatrixRowDrilldownHelper(cmdMgr, grouping),
      menu)
    { }
    public static void AddDrilldownItemsToContextMenu(
      RowGrouping grouping,
      ContextMenu menu,
      ICommandManager cmdMgr)
    {
      new RowDrilldownContextMenuHelper(grouping, menu, cmdMgr);
    }
  }
  #endregion

  #region sorting helpers
  /// <summary>
  /// Controls sorting for all formats of the designer.
  /// </summary>
  internal class SortingContextMenuHelper
  {
    /// <summary>
    /// Commands are routed through this manager; the menu never writes the model directly.
    /// </summary>
    private readonly ICommandManager _CmdMgr;
    private readonly BusinessLayer.Report.ISortable _Owner;

    private readonly MenuItem _SortNone = new MenuItem();
    private readonly MenuItem _SortAscending = new MenuItem();
    private readonly MenuItem _SortDescending = new MenuItem();
    /// <summary>
    /// Shown but never wired to a handler or binding, and disabled in the constructor.
    /// </summary>
    private readonly MenuItem _SortCustom = new MenuItem();

    #region ctor
    private SortingContextMenuHelper(
      BusinessLayer.Report.ISortable sortable,
      ContextMenu contextMenu,
      ICommandManager cmdMgr)
    {
      if (sortable == null)
        throw new ArgumentNullException("sortable");
      if (contextMenu == null)
        throw new ArgumentNullException("contextMenu");
      if (cmdMgr == null)
        throw new ArgumentNullException("cmdMgr");

      _Owner = sortable;
      _CmdMgr = cmdMgr;

      MenuItem topItem = new MenuItem();
      topItem.Header = CommonResources.GetString("Designer.Sorting");
      contextMenu.Items.Add(topItem);

      //populate contextmenu with items
      WPFUtils.SetContextMenuItemCheckable(_SortNone);
      _SortNone.Header = CommonResources.GetString("Designer.Sorting.Unspecified");
      _SortNone.Click += new RoutedEventHandler(HandleSortUnspecified);
      topItem.Items.Add(_SortNone);

      WPFUtils.SetContextMenuItemCheckable(_SortAscending);
      _SortAscending.Header = CommonResources.GetString("Designer.Sorting.Ascending");
      _SortAscending.Click += new RoutedEventHandler(HandleSortAscending);
      topItem.Items.Add(_SortAscending);

      WPFUtils.SetContextMenuItemCheckable(_SortDescending);
      _SortDescending.Header = CommonResources.GetString("Designer.Sorting.Descending");
      _SortDescending.Click += new RoutedEventHandler(HandleSortDescending);
      topItem.Items.Add(_SortDescending);

      WPFUtils.SetContextMenuItemCheckable(_SortCustom);
      _SortCustom.Header = CommonResources.GetString("Designer.Sorting.Custom");
      _SortCustom.IsEnabled = false;
      topItem.Items.Add(_SortCustom);

      //turn context menu value into a one way binding
      CreateBindings();
    }
    #endregion

    public static void AddSortingItemsToContextMenu(
      BusinessLayer.Report.ISortable sortableItem,
      ContextMenu menu,
      ICommandManager cmdMgr)
    {
      // The instance survives through its Click handlers on the menu items.
      new SortingContextMenuHelper(sortableItem, menu, cmdMgr);
    }

    private void DoCmdHelper(IUndoableCommand cmd)
    {
      // CreateCommand may yield null, meaning there is nothing to do; such a result is skipped
      // instead of being passed on.
      if (cmd == null)
        return;
      _CmdMgr.DoCommand(cmd);
    }

    #region context menu event handlers
    private void HandleSortUnspecified(object sender, RoutedEventArgs e)
    {
      // Null expression and direction request removal of sorting. Bindings are rebuilt afterwards
      // so the direction bindings no longer point at the removed sort entry.
      DoCmdHelper(SortingChangeCommand.CreateCommand(
        _Owner,
        null,
        null));
      CreateBindings();
    }

    private void HandleSortAscending(object sender, RoutedEventArgs e)
    {
      CreateOrUpdateSorting(BusinessLayer.Report.DirectionSortBy.Ascending);
    }

    private void HandleSortDescending(object sender, RoutedEventArgs e)
    {
      CreateOrUpdateSorting(BusinessLayer.Report.DirectionSortBy.Descending);
    }

    #endregion

    private void CreateOrUpdateSorting(BusinessLayer.Report.DirectionSortBy sortDirection)
    {
      // Captured before the command runs, because the command may create the Sorting collection
      // and the bindings then need to target its new first entry.
      bool needsNewBindings = _Owner.Sorting == null;
      DoCmdHelper(SortingChangeCommand.CreateCommand(
          _Owner,
          _Owner.Grouping.GroupExpressions[0].ToString(),
          sortDirection));
      if (needsNewBindings)
        CreateBindings();
    }

    #region context menu helpers
    private void CreateBindings()
    {
      // _SortNone is checked exactly when Sorting is null, through the null-test converter.
      Binding noneBinding = new Binding("Sorting");
      noneBinding.Mode = BindingMode.OneWay;
      noneBinding.Source = _Owner;
      noneBinding.Converter = ValueConverters.ValueIsNullConverter.Instance;
      _SortNone.SetBinding(MenuItem.IsCheckedProperty, noneBinding);

      Binding directionBinding = null;
      // The direction binding is fixed to the current first sort entry. If that entry is replaced,
      // this method has to run again, which the handlers above do.
      if (_Owner.Sorting != null && _Owner.Sorting.Count > 0)
      {
        directionBinding = new Binding("Direction");
        directionBinding.Source = _Owner.Sorting[0];
      }
      MultiBinding binding = new MultiBinding();
      binding.Mode = BindingMode.OneWay;
      // The same noneBinding instance is shared by both multi-bindings; it always supplies
      // values[0] to the converter, and the direction, when present, is values[1].
      binding.Bindings.Add(noneBinding);
      if (directionBinding != null)
        binding.Bindings.Add(directionBinding);
      binding.Converter = SortByDirectionMatchConverter.AscendingConverter;
      _SortAscending.SetBinding(MenuItem.IsCheckedProperty, binding);

      binding = new MultiBinding();
      binding.Mode = BindingMode.OneWay;
      binding.Bindings.Add(noneBinding);
      if (directionBinding != null)
        binding.Bindings.Add(directionBinding);
      binding.Converter = SortByDirectionMatchConverter.DescendingConverter;
      _SortDescending.SetBinding(MenuItem.IsCheckedProperty, binding);
    }

    private class SortByDirectionMatchConverter : System.Windows.Data.IMultiValueConverter
    {
      public static readonly System.Windows.Data.IMultiValueConverter AscendingConverter = new SortByDirectionMatchConverter(BusinessLayer.Report.DirectionSortBy.Ascending);
      public static readonly System.Windows.Data.IMultiValueConverter DescendingConverter = new SortByDirectionMatchConverter(BusinessLayer.Report.DirectionSortBy.Descending);
      private readonly BusinessLayer.Report.DirectionSortBy _dir;

      private SortByDirectionMatchConverter(BusinessLayer.Report.DirectionSortBy dir)
      {
        _dir = dir;
      }

      #region IMultiValueConverter Members

      public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
        // values[0] comes from the null-test binding. When sorting is absent, or no direction
        // binding was added, the item is unchecked.
        bool isNone = (bool)values[0];
        if (isNone || values.Length < 2)
          return false;
        // For example, AscendingConverter with [false, Ascending] returns true, while [false,
        // Descending] or [true, Ascending] returns false.
        BusinessLayer.Report.DirectionSortBy? dir = (BusinessLayer.Report.DirectionSortBy?)values[1];
        if (dir == null || dir.Value != _dir)
          return false;
        return true;
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
      {
        // The bindings are one-way, so conversion back is never requested.
        throw new NotSupportedException();
      }

      #endregion
    }
    #endregion
  }
  #endregion
  #endregion
}
