/*
 * Works out and changes the drilldown setup of one table grouping. The targets are the next group,
 * or the table details when the grouping is the last one, plus the grouping's own footer rows. A
 * textbox in the grouping's header acts as the toggle item. The constructor finds the targets and
 * the toggle textbox once. The state properties read the targets' visibility back as one drill
 * value, and SetDrillState turns a drill value into a composite undoable command that rewrites
 * those visibilities.
 */
using System;
using TorriRa.RDL;
using TorriRa.BusinessLayer;
using TorriRa.Sdk.Commands;

namespace TorriRa.UI.Controls
{
   internal class TableDrilldownHelper
   {
      protected readonly Table _table;
      protected readonly TableGroup _grouping;
      protected readonly int _groupIndex;

      protected TableGroup _targetGroup;
      protected Details _targetDetails;
      protected Footer _targetFooter;
      protected Textbox _toggleItem;
      #region Construction
      internal TableDrilldownHelper(TableGroup grouping)
      {
         // The grouping's grandparent must be a Table, so a non-null grouping in the wrong place
         // also throws ArgumentNullException.
         if ((grouping == null) || (grouping.ParentElement == null) || ((grouping.ParentElement.ParentElement is Table) == false))
            throw new ArgumentNullException("grouping");
         _grouping = grouping;
         _table = grouping.ParentElement.ParentElement as Table;

         _groupIndex = _table.TableGroups.IndexOf(_grouping);
         // With three groups, index 0 targets group 1 and index 2 targets the details if they
         // exist. If they don't, the last group has no row target at all.
         if (_groupIndex < (_table.TableGroups.Count - 1))
         {
            _targetGroup = _table.TableGroups[_groupIndex + 1];
         }
         else if (_table.HasDetails)
            _targetDetails = _table.Details;

         if (_grouping.HasFooter)
         {
            _targetFooter = _grouping.Footer;
         }
         if (_grouping.HasHeader)
         {
            bool toggle = false;
            Textbox tb;
            // The first header textbox whose value source equals the first group expression's
            // source wins and ends the search. Failing that, the first textbox met is kept.
            // Without a header the toggle item stays null, so DrilldownPossible is false.
            foreach (TableRow row in _grouping.Header.TableRows)
            {
               foreach (TableCell cell in row.TableCells)
               {
                  tb = cell.ReportItem as Textbox;
                  if (tb != null)
                  {
                     if ((_grouping.Grouping.GroupExpressions.Count > 0)  && (tb.Value.Source == _grouping.Grouping.GroupExpressions[0].Source))
                     {
                        _toggleItem = tb;
                        toggle = true;
                     }
                     if (_toggleItem == null)
                        _toggleItem = tb;
                  }
                  if (toggle)
                     break;
               }
               if (toggle)
                  break;
            }

         }
      }
      #endregion Construction
      #region Properties
      /// <summary>
      /// Null when drilldown is impossible, when a target's state is null, or when details and
      /// group disagree. With only a footer target it also stays null, because currentType is never
      /// set.
      /// </summary>
      public TableGroupingDrillType? DrillState
      {
         get
         {
            if (DrilldownPossible == false)
               return null;
            TableGroupingDrillType? currentType = null;
            TableGroupingDrillType? type;
            if (_targetDetails != null)
            {
               type = GetStateForVisibility(_targetDetails.Visibility);
               if (type == null || (currentType != null && type.Value != currentType.Value))
                  return null;
               currentType = type;
            }
            if (_targetGroup != null)
            {
               type = GetStateForVisibility(_targetGroup.Visibility);
               if (type == null || (currentType != null && type.Value != currentType.Value))
                  return null;
               currentType = type;
            }
            return currentType;
         }
      }
      /// <summary>
      /// Every footer row must report the same state, or the result is null. A footer with no rows
      /// also yields null.
      /// </summary>
      public TableGroupingDrillType? FooterDrillState
      {
         get
         {
            if (_targetFooter == null)
               return null;
            TableGroupingDrillType? currentType = null;
            TableGroupingDrillType? type;
            foreach (TableRow row in _targetFooter.TableRows)
            {
               type = GetStateForVisibility(row.Visibility);
               if (type == null || (currentType != null && type.Value != currentType.Value))
               {
                  return null;
               }
               currentType = type;
            }
            return currentType;
         }
      }
      /// <summary>
      /// A visibility is None unless its ToggleItem equals the toggle textbox's name. It is then
      /// Collapsed only for a constant true Hidden value, so a non-constant Hidden expression
      /// counts as Expanded.
      /// </summary>
      internal TableGroupingDrillType? GetStateForVisibility(Visibility visibility)
      {
         TableGroupingDrillType drillState = TableGroupingDrillType.None;
         if (DrilldownPossible == false)
            return null;
         if (visibility.ToggleItem == ToggleItem.Name)
         {
            if (visibility.Hidden.IsConstant() && visibility.Hidden.Value)
               drillState = TableGroupingDrillType.Collapsed;
            else
               drillState = TableGroupingDrillType.Expanded;
         }
         return drillState;
      }
      #endregion Properties
      #region Methods
      internal IUndoableCommand SetDrillState(TableGroupingDrillType? drillType, bool includeFooter)
      {
         CompositeCommand commands = new CompositeCommand();
         // Returns an empty command rather than null, so callers can always run or undo the
         // result.
         if (drillType == null  || !DrilldownPossible)
            return commands;
         String toggle = String.Empty;
         Boolean isHidden = false;
         // None keeps the empty toggle name and shown rows, which detaches the targets from the
         // toggle textbox.
         if (drillType != TableGroupingDrillType.None)
         {
            toggle = ToggleItem.Name;
            isHidden = drillType == TableGroupingDrillType.Collapsed;
         }
         if (_targetDetails != null)
         {
            commands.Add(new VisibilityChangeCommand(_targetDetails.Visibility, isHidden, toggle));
         }
         if (_targetGroup != null)
         {
            commands.Add(new VisibilityChangeCommand(_targetGroup.Visibility, isHidden, toggle));
         }
         if (_targetFooter != null)
         {
            // Footer rows are hidden only when the footer is included and the state is Collapsed.
            // Without includeFooter the rows lose their toggle and are shown.
            bool isFooterHidden = (drillType.Value != TableGroupingDrillType.None) && includeFooter && (drillType.Value == TableGroupingDrillType.Collapsed);
            String footerToggle = includeFooter ? toggle : String.Empty;
            foreach (TableRow row in _targetFooter.TableRows)
            {
               commands.Add(new VisibilityChangeCommand(row.Visibility, isFooterHidden, footerToggle));
            }
         }
         // The toggle image starts as "false" when collapsed and "true" for Expanded or None.
         commands.Add(new UpdateExpressionCommand(ToggleItem.ToggleImage.InitialState, isHidden ? "false": "true"));
         return commands;
      }
      internal bool DrilldownPossible
      {
         get
         {
            // Needs at least one target and a toggle textbox.
            return (((_targetDetails != null) || (_targetFooter != null) || (_targetGroup != null)) && (ToggleItem != null));
         }
      }
      public Textbox ToggleItem { get { return _toggleItem; } }
      public Footer TargetFooter { get { return _targetFooter; } }
      public Details TargetDetails { get { return _targetDetails; } }
      public TableGroup TargetGroup { get { return _targetGroup; } }
      /// <summary>
      /// Produces commands only when the grouping's combined DrillState is Collapsed or Expanded.
      /// Footer rows are then reset too. A null state, including disagreeing targets, yields an
      /// empty command.
      /// </summary>
      internal static IUndoableCommand DisableDrilldown(TableGroup grouping)
      {
         TableDrilldownHelper helper = new TableDrilldownHelper(grouping);
         if (helper.DrilldownPossible)
         {
            if (helper.DrillState != null && helper.DrillState.Value != TableGroupingDrillType.None)
               return helper.SetDrillState(TableGroupingDrillType.None, true);

         }
         return new CompositeCommand();
      }
      #endregion Methods
   }
}
