/*
 * Builds the general tab of a grouping property dialog, loading the grouping's name, page breaks
 * and parent-group expression into controls and later turning edits into undoable commands. The
 * ISortable constructor does the shared setup; the TableGroup constructor chains to it and then
 * adds repeat-on-new-page, footer auto-aggregation and drilldown options. ComputeDefaultSummaries
 * fills two column-indexed dictionaries that GetAutoAggrState and CommitChanges read, so it must
 * run before either. Nothing touches the report until CommitChanges, which compares control states
 * with the values captured at construction and sends only the differences to the command manager
 * as one composite command.
 */
#pragma warning disable 1591

namespace TorriRa.UI.ReportPropertyDialogs.TabItems
{
	using System;
	using System.Windows;
	using System.Windows.Documents;
	using System.Windows.Media.Animation;
	using System.Windows.Controls;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Windows.Markup;
	using TorriRa.BusinessLayer;
	using TorriRa.BusinessLayer.Report;
	using TorriRa.RDL;
	using TorriRa.Sdk.Commands;
	using TorriRa.UI.Appearance;
	using TorriRa.UI.Controls;
	using Expression = TorriRa.RDL.Expression;
	using Table = TorriRa.RDL.Table;
	using TableRow = TorriRa.RDL.TableRow;
	using TableCell = TorriRa.RDL.TableCell;
	using Visibility = System.Windows.Visibility;

	/// <summary>
	/// Interaction logic for GroupingGeneralTab.xaml
	/// </summary>
	public partial class GroupingGeneralTab : TabItem, ITabItem
    {
		
		#region Fields

        /// <summary>
        /// The grouping being edited; every read and every generated command goes through its
        /// Grouping or, for tables, its TableGroup header and footer.
        /// </summary>
        private readonly ISortable _groupingOwner;
        /// <summary>
        /// Free-text parent expressions shown alongside dataset fields in the parent combo; new
        /// ones are inserted at index 0.
        /// </summary>
        readonly ObservableCollection<Expression> _exprList;
        /// <summary>
        /// Set as owner of the expression editor window this tab opens.
        /// </summary>
        private readonly Window _ownerWindow;

        #region Fields - Footer Aggregation

        /// <summary>
        /// AutoAggr states:
        ///		null			There are no Tablix group footer cell values.
        ///		true			All footer cell values are default expressions.
        ///		false			One or more footer cell values has been explicitly defined, at least one as empty.
        /// </summary>
        private readonly bool? _initialTableGroupAggrValue;
        /// <summary>
        /// Stays null unless the TableGroup constructor runs, which is why CommitChanges checks it
        /// before committing drilldown.
        /// </summary>
        private TableDrilldownHelper _drilldownHelper = null;

        #endregion

        #region Fields - Drilldown Options

        // The initial state of the drilldown. If it's null here (in a single TableGroup propdialog)
        // it means that the value we were provided by the TableDrilldownHelper was incomplete,
        // and so if we do save we will send over None.
        private readonly bool? _initialDrilldownValue;

        /// <summary>
        /// Only set when the helper reported a definite drill state; otherwise stays null like the
        /// footer value below.
        /// </summary>
        private readonly bool? _initialExpandedValue;

        /// <summary>
        /// True only when the helper reports a footer drill state that is present and not None.
        /// </summary>
        private readonly bool? _initialDrillFooterValue;

        #endregion

        #endregion

        #region Constructor

        /// <summary>
	    /// GroupingGeneralTab constructor for TableGroups. These group tabs have extra features
	    /// like auto-aggregation and table header/footer repeat on new page.
	    /// </summary>
        public GroupingGeneralTab(TableGroup tableGroup, Window ownerWindow) : this(tableGroup as ISortable, ownerWindow)
        {
            // Repeat-on-new-page exists only on table headers and footers, so the panel stays
            // hidden for other grouping owners.
            _repeatOnNewPagePanel.Visibility = Visibility.Visible;
            _headerRepeatOnNewPage.IsChecked = tableGroup.Header.RepeatOnNewPage;
            _footerRepeatOnNewPage.IsChecked = tableGroup.Footer.RepeatOnNewPage;

            // Footer aggregation checkbox
            if (tableGroup.Footer.TableRows.Count > 0)
            {
                _autoAggrPanel.Visibility = Visibility.Visible;
                // Valid here only because the chained constructor already ran
                // ComputeDefaultSummaries and filled the footer dictionaries.
                _initialTableGroupAggrValue = GetAutoAggrState();
                _autoAggr.IsChecked = _initialTableGroupAggrValue;
                // A null state, meaning no default footer expression could be computed, leaves the
                // checkbox indeterminate and disabled.
                _autoAggr.IsEnabled = _initialTableGroupAggrValue.HasValue;
            }

            _drilldownHelper = new TableDrilldownHelper(tableGroup);
            if (_drilldownHelper.DrilldownPossible)
            {
                // Drilldown controls appear only when the helper says drilldown is possible, so
                // CommitChanges still sees them at their defaults otherwise.
                _drilldownPanel.Visibility = drilldownPanel.Visibility = Visibility.Visible;

                var drillTypeToEnable = _drilldownHelper.DrillState;
                var drillTypeToEnableFooter = _drilldownHelper.FooterDrillState;
                // Everything is checked, or everything is unchecked.
                // There are N cases where we can't set the value of this checkbox:
                // - We had more than one group selected
                // - We had a group selected but no reportitem enclosed in it
                if (drillTypeToEnable.HasValue)
                {
                    // Example: a Collapsed state gives drilldown true and expanded false; an
                    // Expanded state gives both true.
                    _initialDrilldownValue = (drillTypeToEnable.Value != TableGroupingDrillType.None);
                    _initialExpandedValue = drillTypeToEnable.Value == TableGroupingDrillType.Expanded;
                    _initialDrillFooterValue = drillTypeToEnableFooter.HasValue && drillTypeToEnableFooter.Value != TableGroupingDrillType.None;
                }
                else
                {
                    // The expanded and footer values stay null too, so all three checkboxes start
                    // indeterminate.
                    _initialDrilldownValue = null;
                }

                _drilldown.IsChecked = _initialDrilldownValue;
                _drilldownExpanded.IsChecked = _initialExpandedValue;
                _drilldownFooter.IsChecked = _initialDrillFooterValue;

                // Called directly with null arguments, which its body ignores, to apply the
                // enabled states for the initial checkbox value.
                CheckEnableDrill(null, null); // Set enable states correctly
            }
        }

        /// <summary>
        /// Keyed by the table column index computed in ComputeDefaultSummaries; holds the footer
        /// row's textboxes.
        /// </summary>
        private readonly IDictionary<int, Textbox> _footerTextboxes = new Dictionary<int, Textbox>();
        /// <summary>
        /// Same column keys as the footer textboxes, but only for columns whose detail cell gets a
        /// default aggregate; its keys are always a subset of those of the textbox map.
        /// </summary>
        private readonly IDictionary<int, string> _footerExpressions = new Dictionary<int, string>();

        public GroupingGeneralTab(ISortable groupingOwner, Window ownerWindow)
        {
            InitializeComponent();
            _groupingOwner = groupingOwner;
            _ownerWindow = ownerWindow;
            // All controls are loaded from the grouping here, so CommitChanges can compare their
            // later states against the model.
            _nameTextBox.Text = _groupingOwner.Grouping.DisplayName;
            _pageBreakAtStart.IsChecked = _groupingOwner.Grouping.PageBreakAtStart;
            _pageBreakAtEnd.IsChecked = _groupingOwner.Grouping.PageBreakAtEnd;
            if (_groupingOwner.Grouping.Parent == null) _groupingOwner.Grouping.Parent.SetSourceAndValidate(string.Empty);

            _exprList = new ObservableCollection<Expression>();

            DataRegion dataRegion = RDLUtil.GetFirstAncestor<DataRegion>(groupingOwner);
            if (dataRegion != null)
            {
                DataSet set;

                if ((set = dataRegion.OwnerReport.DataSets[dataRegion.DataSetName]) != null)
                {
                    // The combo lists the free-text expressions and the dataset's fields together;
                    // the combo stays empty when the data region has no ancestor or no matching
                    // dataset.
                    _parentGroupList.ItemsSource = new CombinedList<Expression, Field>(_exprList, set.Fields);

                    // A field-type parent is shown by selecting the matching dataset field; any
                    // other parent expression is added to the expression list and selected.
                    if (_groupingOwner.Grouping.Parent.SubType == ExpressionSubType.Field)
                    {
                        // Find the field in the dataset corresponding to the current parent value and select that
                        string fieldRef;
                        foreach (Field f in set.Fields)
                        {
                            fieldRef = RDLUtil.GetFieldRdlString(f);
                            if (string.Equals(fieldRef, _groupingOwner.Grouping.Parent.Source, System.StringComparison.CurrentCulture))
                            {
                                // If no field's RDL string matches, nothing is selected and
                                // CommitChanges leaves the parent unchanged.
                                _parentGroupList.SelectedItem = f;
                                break;
                            }
                        }
                    }
                    else
                    {
                        _exprList.Add(_groupingOwner.Grouping.Parent);
                        _parentGroupList.SelectedItem = _groupingOwner.Grouping.Parent;
                    }
                }
            }

            // Runs for every owner but returns at once for anything that is not a TableGroup.
            ComputeDefaultSummaries();

            _parentGroupList.ItemTemplateSelector = ParentExprDataTemplateSelector.Instance;
            _parentGroupExprBtn.Click += _parentGroupExprBtn_Click;
        }

        private void ComputeDefaultSummaries()
        {
            // Only table groups have footer rows to aggregate into.
            if (!(_groupingOwner is TableGroup))
                return;

            Table table = RDLUtil.GetFirstAncestor<Table>(_groupingOwner);
            // Find the footer cells we know how to work with.
            TableGroup tablixGroup = (TableGroup)_groupingOwner;
            // Only the first footer row and first detail row are examined; any empty row or
            // missing table leaves both dictionaries empty.
            if (tablixGroup.Footer.TableRows.Count == 0 || tablixGroup.Footer.TableRows[0].TableCells.Count == 0)
                return;

            if (table == null || table.Details.TableRows.Count == 0 || table.Details.TableRows[0].TableCells.Count == 0)
                return;

            TableRow footerRow = tablixGroup.Footer.TableRows[0];
            TableRow detailRow = table.Details.TableRows[0];

            // Skip colspans (the colspan is the column index !)
            int current = -1;
            Textbox footerTextbox;
            foreach (TableCell cell in footerRow.TableCells)
            {
                // The same running index is computed for the detail row below so footer and detail
                // cells line up by column.
                current += cell.ColSpan;
                if ((footerTextbox = cell.ReportItem as Textbox) != null)
                    _footerTextboxes[current] = footerTextbox;
            }

            current = -1;
            Textbox itemTextblock;
            foreach (TableCell cell in detailRow.TableCells)
            {
                current += cell.ColSpan;
                // A detail cell is considered only when a footer textbox ends on the same column.
                if (_footerTextboxes.ContainsKey(current))
                {
                    if ((itemTextblock = cell.ReportItem as Textbox) != null
                        && itemTextblock.Value.SubType == ExpressionSubType.Field)
                    {
                        Field rdlOriginal = RDLUtil.GetReferencedField(itemTextblock.Value);

                        // Only numeric fields referenced directly by a detail textbox get a
                        // default summary.
                        if (CommonTools.IsNumericField(rdlOriginal))
                        {
                            // Check if the detail textblock is in some group other than ourselves
                            bool dontAutoAggr = false;
                            // Skips the column when the detail field is the first group expression
                            // of any table group in the table.
                            foreach (TableGroup g in table.TableGroups)
                            {
                                if (itemTextblock.Value.Source.Equals(
                                    g.Grouping.GroupExpressions[0].Source, System.StringComparison.CurrentCulture))
                                {
                                    dontAutoAggr = true;
                                    break;
                                }
                            }

                            if (!dontAutoAggr)
                                _footerExpressions[current] = RDLUtil.GetDefaultFieldExpression(
                                    rdlOriginal, _footerTextboxes[current]);
                        }
                    }
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Opens an expression editor for a custom grouping expression
        /// </summary>
        void _parentGroupExprBtn_Click(object sender, RoutedEventArgs e)
        {
            // The editor starts from the selected field's RDL string, or the selected item's
            // string form when it is an expression; with nothing selected Convert.ToString gives
            // an empty string.
            string initialValue = null;
            Field f = (_parentGroupList.SelectedItem as Field);
            if (f == null)
                initialValue = Convert.ToString(_parentGroupList.SelectedItem);
            else
                initialValue = RDLUtil.GetFieldRdlString(f);

            ExpressionEditorControl expEd = new ExpressionEditorControl(initialValue,
                new CategoryList(_groupingOwner.OwnerReport.DataSets, _groupingOwner.OwnerReport.ReportParameters),
                _groupingOwner.Grouping)
                {
                    Owner = _ownerWindow
                };

            // A cancelled editor leaves the list and selection untouched.
            if (expEd.ShowDialog().GetValueOrDefault() == true)
            {
                string newGroupExpr = expEd.ExpressionString;

                // Do not introduce duplicates.
                foreach (Expression existingExpr in _exprList)
                    if (string.Equals(existingExpr.Source, newGroupExpr, System.StringComparison.CurrentCulture))
                        return;

                // Do not add an Expression equivalent to a Field
                DataRegion dataRegion = RDLUtil.GetFirstAncestor<DataRegion>(_groupingOwner);
                if (dataRegion != null)
                {
                    DataSet set;

                    if ((set = dataRegion.OwnerReport.DataSets[dataRegion.DataSetName]) != null)
                    {
                        // Text equal to a field's RDL string is rejected, since that field is
                        // already in the combo.
                        foreach (Field field in set.Fields)
                            if (string.Equals(RDLUtil.GetFieldRdlString(field), newGroupExpr,
                                              System.StringComparison.CurrentCulture))
                                return;
                    }
                }

                // New expressions go to the front of the list and become the selection.
                // ExpressionType.Variant is passed because no type is known for free text.
                _exprList.Insert(0, ExpressionFactory.CreateExpression(newGroupExpr, ExpressionType.Variant));
                _parentGroupList.SelectedItem = _exprList[0];
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The initial state of the auto-aggregation state
        /// </summary>
        private bool? GetAutoAggrState()
        {
            // Null when no column got a default expression, which disables the auto-aggregation
            // checkbox.
            if (_footerExpressions.Count == 0)
                return null;

            foreach (int i in _footerExpressions.Keys)
                if (_footerTextboxes[i].Value.Source != _footerExpressions[i])
                    return false;

            return true;
        }

        /// <summary>
        /// Sub-options are only meaningful while drilldown is checked; an indeterminate drilldown
        /// counts as unchecked.
        /// </summary>
        private void CheckEnableDrill(object sender, RoutedEventArgs e)
        {
            if (_drilldown.IsChecked.GetValueOrDefault())
            {
                _drilldownExpanded.IsEnabled = true;
                // The footer option is enabled only when the helper found a footer to target.
                _drilldownFooter.IsEnabled = _drilldownHelper.TargetFooter != null;
                _drilldownExpanded.Focus();
            }
            else
            {
                _drilldownExpanded.IsEnabled = false;
                _drilldownFooter.IsEnabled = false;
            }
        }
        #endregion

        #region Public Methods

        public void CommitChanges(ICommandManager cmdMgr)
        {
            #region Step 1: Collect commands

            CompositeCommand commands = new CompositeCommand(8);

            // A null checkbox state means undetermined and produces no command; otherwise a
            // command is added only when the value differs from the model.
            if (_pageBreakAtStart.IsChecked != null && _pageBreakAtStart.IsChecked != _groupingOwner.Grouping.PageBreakAtStart)
            {
                commands.Add(new PageBreakAtStartChangeCommand(_groupingOwner.Grouping, _pageBreakAtStart.IsChecked.Value));
            }

            if (_pageBreakAtEnd.IsChecked != null && _pageBreakAtEnd.IsChecked != _groupingOwner.Grouping.PageBreakAtEnd)
            {
                commands.Add(new PageBreakAtEndChangeCommand(_groupingOwner.Grouping, _pageBreakAtEnd.IsChecked.Value));
            }

            // The display name command is added unconditionally, unlike the page-break commands
            // above.
            commands.Add(new DisplayNameChangeCommand(_groupingOwner.Grouping, _nameTextBox.Text));

            TableGroup tg = _groupingOwner as TableGroup;
            if (tg != null)
            {
                if (_headerRepeatOnNewPage.IsChecked != null && _headerRepeatOnNewPage.IsChecked != tg.Header.RepeatOnNewPage)
                {
                    commands.Add(new TableHeaderFooterRepeatOnNewPageCommand(tg.Header, _headerRepeatOnNewPage.IsChecked.Value));
                }
                if (_footerRepeatOnNewPage.IsChecked != null && _footerRepeatOnNewPage.IsChecked != tg.Footer.RepeatOnNewPage)
                {
                    commands.Add(new TableHeaderFooterRepeatOnNewPageCommand(tg.Footer, _footerRepeatOnNewPage.IsChecked.Value));
                }
            }

            // Auto-aggregation

            // Only issue commands for a change
            if (_initialTableGroupAggrValue.GetValueOrDefault() != _autoAggr.IsChecked.GetValueOrDefault()
                || _initialTableGroupAggrValue.HasValue != _autoAggr.IsChecked.HasValue)
            {
                foreach (int index in _footerExpressions.Keys)
                {
                    // Checked
                    if (_autoAggr.IsChecked.GetValueOrDefault() && _autoAggr.IsChecked.HasValue
                        && _footerTextboxes[index].Value.Source != _footerExpressions[index])
                    {
                        IUndoableCommand textChange = TextChangeCommand.CreateCommand(
                            _footerTextboxes[index], _footerExpressions[index]);

                        if (textChange != null)
                            commands.Add(textChange);
                    }
                    // Unchecked
                    else if (!_autoAggr.IsChecked.GetValueOrDefault() && _autoAggr.IsChecked.HasValue
                        && _footerTextboxes[index].Value.Source == _footerExpressions[index])
                    {
                        commands.Add(TextChangeCommand.CreateCommand(_footerTextboxes[index], String.Empty));
                    }
                }
            }

            #region Parent Group

            // A selected expression commits its source; a selected field commits its RDL string;
            // with nothing selected the parent expression is not touched.
            var parentGroup = _parentGroupList.SelectedItem as Expression;
            if (parentGroup != null)
            {
                commands.Add(new UpdateExpressionCommand(_groupingOwner.Grouping.Parent, parentGroup.Source));
            }
            else
            {
                var parentGroupField = _parentGroupList.SelectedItem as Field;
                if (parentGroupField != null)
                {
                    commands.Add(new UpdateExpressionCommand(_groupingOwner.Grouping.Parent, RDLUtil.GetFieldRdlString(parentGroupField)));
                }
            }
            #endregion

            #region Drilldown

            bool? newDrilldownValue = _drilldown.IsChecked;
            // Unchanged when the drilldown checkbox matches its initial value and, if it is
            // checked, both sub-options also match; while unchecked the sub-options are ignored.
            // Example: initial checked and expanded, then expanded cleared, counts as a change.
            bool drilldownUnchanged = newDrilldownValue == _initialDrilldownValue
                && (newDrilldownValue != true
                    || (_drilldownExpanded.IsChecked == _initialExpandedValue
                        && _drilldownFooter.IsChecked == _initialDrillFooterValue));

            if (!drilldownUnchanged && _drilldownHelper != null)
            {
                // None unless drilldown is checked
                TableGroupingDrillType drillStateToCommit = TableGroupingDrillType.None;
                if (_drilldown.IsChecked != null && _drilldown.IsChecked.Value)
                {
                    bool? expandedState = _drilldownExpanded.IsChecked;
                    // An indeterminate expanded box commits Collapsed.
                    drillStateToCommit = expandedState != null && expandedState.Value ? TableGroupingDrillType.Expanded : TableGroupingDrillType.Collapsed;
                }

                // Turning drilldown off always passes true for the footer, so the footer is
                // committed with None along with the group.
                bool commitFooter = (drillStateToCommit == TableGroupingDrillType.None) ? true
                    : _drilldownFooter.IsChecked != null && _drilldownFooter.IsChecked.Value;
                // The helper builds the drill command; a null result adds nothing.
                IUndoableCommand drillCommand = _drilldownHelper.SetDrillState(drillStateToCommit, commitFooter);
                if (drillCommand != null)
                    commands.Add(drillCommand);
            }

            #endregion

            // All collected commands go to the command manager in one call as a single composite.
            if (commands.Count > 0)
                cmdMgr.DoCommand(commands);

            #endregion
        }
        #endregion

        #region Data Template Selector / Converters
        
        /// <summary>
        /// Used to select the appropriate template for the expressions in the combo box
        /// </summary>
        private class ParentExprDataTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// A single shared instance is assigned to the parent combo as its template selector.
            /// </summary>
            public static readonly DataTemplateSelector Instance = new ParentExprDataTemplateSelector();

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                // Free-text expressions get the template without an icon, dataset fields get the
                // field template, and anything else falls back to the base selector.
                if (item is Expression)
                {
                    return DataTemplates.ExpressionTemplateWithNoIcon;
                }

                if (item is Field)
                {
                    return DataTemplates.DataFieldTemplate;
                }

                return base.SelectTemplate(item, container);
            }
        }
        #endregion

    }
}
#pragma warning restore 1591
