/*
 * Edits a report's list of RDL filters: the expression each filter tests, its operator, its
 * values, and whether each value slot prompts the user through a report parameter. Almost every
 * edit is passed to the seven handler delegates given to the constructor, and the control then
 * refreshes its UI from their results. Each templated element finds its filter through its
 * ContentPresenter's Content, and the operator combo boxes and value controls are recorded per
 * filter as they load. A field becomes a new filter by double-click or by dragging it onto the
 * filter list, either of which raises RequestingFieldFilter. Many handlers walk the visual tree by
 * fixed child indexes, and use element names ending in "1" to pick value slot 1 instead of slot 0,
 * so they depend on the XAML layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using BusinessLayer = TorriRa.BusinessLayer;
using RDL = TorriRa.RDL;
using DataAccess = TorriRa.RDL.DataAccess;
using System.Windows.Data;
using UI = TorriRa.UI;

namespace TorriRa.UI.Controls
	{
	public sealed partial class DataFiltersControl : UserControl
		{
		#region fields

		/// <summary>
		/// Filled by HandleDataFilterValueControlLoaded; GetFilterValueCtrl throws
		/// KeyNotFoundException for a filter whose value control has not loaded yet.
		/// </summary>
		Dictionary<RDL.Filter, DataFilterValueControl> _FilterToFilterValueCtrl = new Dictionary<RDL.Filter, DataFilterValueControl>();
		/// <summary>
		/// Filled as each operator combo box loads, so that ReloadFilterOperators(filter) can
		/// refresh it after the filter's expression changes.
		/// </summary>
		Dictionary<RDL.Filter, ComboBox> _FilterToOperatorSelector = new Dictionary<RDL.Filter, ComboBox>();
		/// <summary>
		/// Set by a single left press on a field and cleared by a double-click, by mouse-up, or
		/// once a drag ends; HandleDataFieldMouseMove starts a drag only while it is set.
		/// </summary>
		bool _inDragMode = false;
		/// <summary>
		/// True while the load handler assigns IsChecked, so that the Checked/Unchecked handler
		/// this assignment fires returns early instead of writing the value back through
		/// _filterSetIsPrompting.
		/// </summary>
		bool _isCheckboxLoading = false;
		FilterChangeHandler _filterDeletionHandler;
		FilterOperatorChangeHandler _filterOperatorChangeHandler;
		FilterValueChangeHandler _filterValueChangeHandler;
		FilterLoadValuesHandler _filterLoadValuesHandler;
		FilterMoveHandler _filterMoveHandler;
		GetIsFilterValueReportParameterHandler _filterGetIsPrompting;
		TrySetIsFilterValueReportParameterHandler _filterSetIsPrompting;

		#endregion fields

		#region constructors

		public DataFiltersControl(FilterOperatorChangeHandler filterOperatorChangeHandler,
												  FilterChangeHandler filterDeletionHandler,
												  FilterValueChangeHandler filterValueChangeHandler,
												  FilterLoadValuesHandler filterLoadValuesHandler,
												  FilterMoveHandler filterMoveHandler,
												  GetIsFilterValueReportParameterHandler filterGetIsPrompting,
												  TrySetIsFilterValueReportParameterHandler filterSetIsPrompting)
			{
			// The handlers are invoked later without null checks, so all seven are required here.
			if (null == filterOperatorChangeHandler)
				throw new ArgumentNullException("filterOperatorChangeHandler");
			if (null == filterDeletionHandler)
				throw new ArgumentNullException("filterDeletionHandler");
			if (null == filterValueChangeHandler)
				throw new ArgumentNullException("filterValueChangeHandler");
			if (null == filterLoadValuesHandler)
				throw new ArgumentNullException("filterLoadValuesHandler");
			if (null == filterMoveHandler)
				throw new ArgumentNullException("filterMoveHandler");
			if (null == filterGetIsPrompting)
				throw new ArgumentNullException("filterGetIsPrompting");
			if (null == filterSetIsPrompting)
				throw new ArgumentNullException("filterSetIsPrompting");

			this._filterOperatorChangeHandler = filterOperatorChangeHandler;
			this._filterDeletionHandler = filterDeletionHandler;
			this._filterValueChangeHandler = filterValueChangeHandler;
			this._filterLoadValuesHandler = filterLoadValuesHandler;
			this._filterMoveHandler = filterMoveHandler;
			this._filterGetIsPrompting = filterGetIsPrompting;
			this._filterSetIsPrompting = filterSetIsPrompting;

			InitializeComponent();

			this._filtersList.AllowDrop = true;
			// InitializeComponent must run first because _filtersList comes from the XAML.
			this._filtersList.Drop += new DragEventHandler(_filtersList_Drop);
			}

		#endregion constructors

		#region events

		public event RequestingFieldFilterHandler RequestingFieldFilter;
		public event FilterExpressionChangeHandler FilterExpressionChange;

		#endregion events

		#region event handlers

		private void HandleFilterOperatorComboBoxLoaded(object sender, RoutedEventArgs args)
			{
			ComboBox cb = (ComboBox)sender;
			RDL.Filter filter = (RDL.Filter)((ContentPresenter)cb.TemplatedParent).Content;
			_FilterToOperatorSelector[filter] = cb;
			// The combo box is registered before it is filled, so a later expression change can
			// reach it.
			ReloadFilterOperators(filter, cb);
			}

		/// <summary>
		/// Does nothing if no operator combo box has loaded for this filter.
		/// </summary>
		private void ReloadFilterOperators(RDL.Filter filter)
			{
			ComboBox cb;
			if (this._FilterToOperatorSelector.TryGetValue(filter, out cb))
				{
				ReloadFilterOperators(filter, cb);
				}
			}

		static private void ReloadFilterOperators(RDL.Filter filter, ComboBox ctrl)
			{
			// The current ItemsSource goes in by ref so the converter can reuse or replace it.
			// Clearing it before reassigning forces WPF to rebuild the items even when the same
			// collection instance comes back.
			IEnumerable itemSource = ctrl.ItemsSource;
			int selectedIndex;
			UI.ValueConverters.DataFieldConverter.GetFilterOperatorsAndCurrentIndex(filter, ref itemSource, out selectedIndex);
			ctrl.ItemsSource = null;
			ctrl.ItemsSource = itemSource;
			ctrl.SelectedIndex = selectedIndex;
			}

		private void HandleSampleFilterDataRequested(object sender, RoutedEventArgs args)
			{
			DataFilterValueControl ctrl = (DataFilterValueControl)sender;
			// Selection is cleared around the value load (with sample data) and restored only if
			// the load succeeds; a ConnectionException is shown as an information message.
			ctrl.WpfBugWorkaroundUnselectEverything();
			try
				{
				this.LoadDataFilterValues(ctrl, true);
				ctrl.WpfBugWorkaroundReselectEverything();
				}
			catch (RDL.DataAccess.ConnectionException e)
				{
				MessageBoxTools.ShowOKMessage(e, MessageBoxTools.MessageBoxType.Information);
				}
			}

		private void HandlePopupKeyDown(object sender, KeyEventArgs args)
			{
			Popup popup = (Popup)sender;
			// Return commits the chosen parameter and Escape only closes the popup. Any other key
			// returns without marking the event handled, so it keeps routing.
			switch (args.Key)
				{
				case Key.Return:
					CommitPopupChanges(popup);
					break;

				case Key.Escape:
					break;

				default:
					return;
				}

			popup.IsOpen = false;
			args.Handled = true;
			}

		private void HandleFilterExpressionSelectionChanged(object sender, RoutedEventArgs args)
			{
			ComboBox cb = (ComboBox)sender;
			// The event is raised only when the selected source differs from the current one
			// (invariant-culture, case-sensitive comparison). The operator list is reloaded
			// afterwards, and both steps are skipped when there are no subscribers.
			string expr = UI.ValueConverters.DataFieldConverter.GetFilterValueSelectionExpression(cb.SelectedItem);
			DateTimeFieldOperation? operation = UI.ValueConverters.DataFieldConverter.GetFilterValueSelectionOperation(cb.SelectedItem);
			RDL.Expression filterExpr = ((ContentPresenter)cb.TemplatedParent).Content as RDL.Expression;
			if (null != filterExpr)
				{
				RDL.Filter filter = filterExpr.ParentElement as RDL.Filter;
				if ((null != filter) &&
					!string.Equals(filter.FilterExpression.Source, expr, StringComparison.InvariantCulture))
					{
					if (null != FilterExpressionChange)
						{
						this.FilterExpressionChange(this, new FilterExpressionChangeEventArgs(filter, expr, operation));
						this.ReloadFilterOperators(filter);
						}
					}
				}
			}

		void HandlePromptForFilterValueCheckboxLoaded(object sender, RoutedEventArgs args)
			{
			CheckBox cb = (CheckBox)sender;

			this._isCheckboxLoading = true;
			try
				{
				RDL.Filter filter = (RDL.Filter)((ContentPresenter)cb.TemplatedParent).Content;
				int index = 0;
				// The checkbox named PromptForFilterValueCheckbox1 controls value slot 1; every
				// other checkbox controls slot 0.
				if (cb.Name == "PromptForFilterValueCheckbox1")
					index = 1;
				bool isPrompt = this._filterGetIsPrompting(filter, index);
				cb.IsChecked = isPrompt;
				}
			finally
				{
				this._isCheckboxLoading = false;
				}
			}

		void HandlePromptForFilterValueCheckboxChangeState(object sender, RoutedEventArgs args)
			{
			CheckBox cb = (CheckBox)sender;
			RDL.Filter filter = (RDL.Filter)((ContentPresenter)cb.TemplatedParent).Content;
			// An indeterminate (null) IsChecked counts as unchecked.
			UpdatePromptForFilterCheckboxState(cb, filter, cb.IsChecked.HasValue && cb.IsChecked.Value);
			}

		private void HandleFilterValueChooseParameterClick(object sender, RoutedEventArgs args)
			{
			// Open the popup to select which parameter name you want to go with.
			FrameworkElement btn = (FrameworkElement)sender;
			Panel parent = (Panel)btn.Parent;
			// The popup must be the third child of the button's parent panel; each click toggles
			// it open or closed.
			Popup popup = (Popup)parent.Children[2];
			popup.IsOpen = !popup.IsOpen;
			}

		/// <summary>
		/// Reads the ReportParameter selected in the ListView at DockPanel child 1 inside the
		/// popup's Border. The slot index comes from the enclosing StackPanel's name. It then asks
		/// _filterSetIsPrompting to turn prompting on with that parameter, and the checkbox at
		/// child 0 shows whether the handler accepted it.
		/// </summary>
		void CommitPopupChanges(Popup ctrl)
			{
			ctrl.IsOpen = false;
			Border border = (Border)ctrl.Child;
			DockPanel dockPanel = (DockPanel)border.Child;
			ListView lvParams = (ListView)dockPanel.Children[1];
			RDL.ReportParameter rptParam = (RDL.ReportParameter)lvParams.SelectedItem;
			StackPanel buttonsStackPanel = CommonTools.FindFirstAncestor<StackPanel>(ctrl);
			int index = 0;
			if (buttonsStackPanel.Name.EndsWith("1"))
				index = 1;
			RDL.Filter filter = (RDL.Filter)((ContentPresenter)ctrl.TemplatedParent).Content;
			CheckBox cb = (CheckBox)buttonsStackPanel.Children[0];
			bool changed = this._filterSetIsPrompting(filter, index, true, rptParam);
			cb.IsChecked = changed;
			}

		private void HandleSingleValuePickerLoaded(object sender, RoutedEventArgs args)
			{
			ListView lv = (ListView)sender;
			RDL.Filter filter = (RDL.Filter)((ContentPresenter)lv.TemplatedParent).Content;
			// The list shows the report's parameters. If the slot's current value expression
			// references one of them, that parameter is preselected; a slot index at or past
			// FilterValues.Count leaves nothing selected.
			lv.ItemTemplate = (DataTemplate)(UI.Appearance.DataTemplates.Instance["ReportParameterTemplate"]);
			lv.ItemsSource = filter.OwnerReport.ReportParameters;
			// hack alert
			StackPanel stackPanel = CommonTools.FindFirstAncestor<StackPanel>(lv);
			int index = 0;
			if (stackPanel.Name.EndsWith("1"))
				index = 1;
			if (index < filter.FilterValues.Count)
				{
				RDL.Expression expr = filter.FilterValues[index];
				RDL.FunctionReportParameter parameter;
				if ((DataFiltersControlPresenter.TryGetFunctionReportParameterFromExpr(expr, out parameter)) &&
					(null != parameter.Parameter))
					{
					lv.SelectedItem = parameter.Parameter;
					}
				}
			// Focus moves into the list so keyboard input reaches it while the popup is open.
			lv.Focus();
			}

		/// <summary>
		/// When the slot's value already references a report parameter, that parameter is passed
		/// on; otherwise null is passed. The checkbox then shows what the handler reports as
		/// committed, so a refused change flips the box back. After that, the first
		/// DataFilterValueControl in the first child DockPanel of the nearest DockPanel ancestor
		/// reloads its values without sample data.
		/// </summary>
		void UpdatePromptForFilterCheckboxState(CheckBox cb, RDL.Filter filter, bool desiredState)
			{
			if (this._isCheckboxLoading)
				return;
			int index = 0;
			if (cb.Name == "PromptForFilterValueCheckbox1")
				index = 1;
			RDL.ReportParameter reportParam = null;
			if (index < filter.FilterValues.Count)
				{
				RDL.Expression expr = filter.FilterValues[index];
				RDL.FunctionReportParameter fxnParam;
				if (DataFiltersControlPresenter.TryGetFunctionReportParameterFromExpr(expr, out fxnParam))
					reportParam = fxnParam.Parameter;
				}
			bool changesCommitted = this._filterSetIsPrompting(filter, index, desiredState, reportParam);
			cb.IsChecked = changesCommitted;
			DockPanel dp = CommonTools.FindFirstAncestor<DockPanel>(cb);
			DockPanel dp2 = (DockPanel)dp.Children[0];
			foreach (UIElement uiElem in dp2.Children)
				{
				DataFilterValueControl dfvc = uiElem as DataFilterValueControl;
				if (null != dfvc)
					{
					this.LoadDataFilterValues(dfvc, false);
					break;
					}
				}
			}

		private void HandleOperatorSelectionChanged(object sender, SelectionChangedEventArgs e)
			{
			Selector op = (Selector)sender;
			UI.ValueConverters.DataFieldConverter.FilterOperatorWrapper wrapped = op.SelectedItem as UI.ValueConverters.DataFieldConverter.FilterOperatorWrapper;
			if (null != wrapped)
				{
				RDL.Filter filter = wrapped.Owner.Filter;
				// This also stops the handler from acting on the SelectionChanged that
				// ReloadFilterOperators fires when it sets SelectedIndex.
				if (filter.Operator == wrapped.Operator)
					return; // this operator is already set.

				DockPanel dockPanel = CommonTools.FindFirstAncestor<DockPanel>(op);
				DockPanel dockPanel1 = (DockPanel)dockPanel.Parent;
				// The two prompt checkboxes sit in the first child of each panel inside the second
				// child of the outer DockPanel, for slot 0 and slot 1.
				StackPanel stackPanel1 = (StackPanel)dockPanel1.Children[1];
				CheckBox ptl = (CheckBox)((Panel)stackPanel1.Children[0]).Children[0];
				CheckBox pth = (CheckBox)((Panel)stackPanel1.Children[1]).Children[0];
				bool wasPromptingLow = ptl.IsChecked.Value;
				// When leaving Between, both prompts are cleared before the operator changes.
				// Afterwards slot 0 gets back its earlier prompt state. If the new operator is
				// Between, slot 1 copies that state too; for example, going from a prompting
				// single-value operator to Between makes both slots prompt.
				if (filter.Operator == TorriRa.BusinessLayer.Report.FilterOperator.Between)
					{
					// turn off both prompt boxes before changing...
					this.UpdatePromptForFilterCheckboxState(ptl, filter, false);
					this.UpdatePromptForFilterCheckboxState(pth, filter, false);
					}

				this._filterOperatorChangeHandler(this, new FilterOperatorChangeEventArgs(filter, wrapped.Operator));
				this.UpdatePromptForFilterCheckboxState(ptl, filter, wasPromptingLow);
				if (filter.Operator == TorriRa.BusinessLayer.Report.FilterOperator.Between)
					{
					this.UpdatePromptForFilterCheckboxState(pth, filter, wasPromptingLow);
					}
				}
			}

		private void HandleFilterValueChanged(object sender, FilterValueChangedEventArgs args)
			{
			DataFilterValueControl ctrl = (DataFilterValueControl)sender;
			ctrl.WpfBugWorkaroundUnselectEverything();
			// The same selection clear/restore bracket surrounds the value-change handler.
			this._filterValueChangeHandler(sender, args);
			ctrl.WpfBugWorkaroundReselectEverything();
			}

		private void HandleDataFilterValueControlLoaded(object sender, RoutedEventArgs args)
			{
			DataFilterValueControl ctrl = (DataFilterValueControl)sender;
			this.LoadDataFilterValues(ctrl, false);
			// The map entry is added after the values load; its key is ctrl.GetFilter(), while
			// loading uses ctrl.DataContext.
			this._FilterToFilterValueCtrl[ctrl.GetFilter()] = ctrl;
			}

		private void HandleFilterItemDeleteClicked(object sender, RoutedEventArgs args)
			{
			RDL.Filter filter = null;
			// A context-menu click finds its filter through the menu item's DataContext. Any other
			// routed event uses the list's current selection, and nothing happens when that
			// selection is not a filter.
			if (object.ReferenceEquals(args.RoutedEvent, MenuItem.ClickEvent))
				{
				FrameworkElement el = (FrameworkElement)sender;
				filter = (RDL.Filter)el.DataContext;
				}
			else // must be the delete button clicked
				{
				filter = _filtersList.SelectedItem as RDL.Filter;
				}

			if (null != filter)
				this._filterDeletionHandler(this, new FilterEventArgs(filter));
			}

		private void HandleFilterMoveUpClicked(object sender, RoutedEventArgs args)
			{
			RDL.Filter filter = (RDL.Filter)this._filtersList.SelectedItem;
			this._filterMoveHandler(this, new FilterMoveEventArgs(filter, true));
			// Reselecting after the move keeps the moved filter selected.
			this._filtersList.SelectedItem = filter;
			}

		private void HandleFilterMoveDownClicked(object sender, RoutedEventArgs args)
			{
			RDL.Filter filter = (RDL.Filter)this._filtersList.SelectedItem;
			this._filterMoveHandler(this, new FilterMoveEventArgs(filter, false));
			this._filtersList.SelectedItem = filter;
			}

		private void _filtersList_Drop(object sender, DragEventArgs e)
			{
			// Only data in the field-to-filter format is accepted; the dropped field is turned
			// into a request, not added here.
			if (e.Data.GetDataPresent(UI.UIEngine.DataFieldToFilterDragAndDropFormat.Name))
				{
				RDL.Field field = (RDL.Field)e.Data.GetData(UI.UIEngine.DataFieldToFilterDragAndDropFormat.Name);
				if (null != this.RequestingFieldFilter)
					this.RequestingFieldFilter(this, new RequestingFieldFilterEventArgs(field));
				}
			}

		private void HandleDataFieldMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
			{
			// A double-click requests a filter at once and disarms dragging; any other press arms
			// a drag.
			if (e.ClickCount == 2)
				{
				this._inDragMode = false;
				FrameworkElement sdr = sender as FrameworkElement;
				if (null != sdr)
					{
					ContentPresenter listViewItem = (ContentPresenter)sdr.TemplatedParent;
					RDL.Field fld = listViewItem.Content as RDL.Field;
					if (null != fld && null != RequestingFieldFilter)
						this.RequestingFieldFilter(this, new RequestingFieldFilterEventArgs(fld));
					}
				}
			else
				{
				this._inDragMode = true;
				}
			}

		private void HandleDataFieldMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
			{
			this._inDragMode = false;
			}

		private void HandleDataFieldMouseMove(object sender, MouseEventArgs e)
			{
			UIElement ctrl = (UIElement)sender;
			bool isFieldSelected = (_fieldsList.SelectedItem is RDL.Field);

			// The drag needs the armed flag, the left button still down, and a Field selected in
			// _fieldsList. The payload is that selected field, not necessarily the element under
			// the mouse.
			if (_inDragMode && e.LeftButton == MouseButtonState.Pressed && isFieldSelected)
				{
				// start dragging and moving stuff around
				DataObject dataObj = new DataObject();
				dataObj.SetData(UI.UIEngine.DataFieldToFilterDragAndDropFormat.Name, _fieldsList.SelectedItem);
				DragDrop.DoDragDrop(ctrl, dataObj, DragDropEffects.Copy);

				// must reset the _inDragMode variable here!!!
				this._inDragMode = false;
				}
			}

		#endregion event handlers

		#region methods

		private void LoadDataFilterValues(DataFilterValueControl ctrl, bool includeSampleData)
			{
			// Load potential filter values
			IEnumerable filterValues;
			// The handler supplies the candidate values for the filter in ctrl.DataContext; sample
			// data is included only when it is asked for explicitly.
			_filterLoadValuesHandler((RDL.Filter)ctrl.DataContext, includeSampleData, out filterValues);
			ctrl.PotentialFilterValues = filterValues;
			}

		internal DataFilterValueControl GetFilterValueCtrl(RDL.Filter filter)
			{
			return this._FilterToFilterValueCtrl[filter];
			}

		private void OnPopupMouseMove(object sender, MouseEventArgs e)
			{
			// Mouse moves inside the popup are marked handled, so ancestor MouseMove handlers do
			// not receive them.
			e.Handled = true;
			}

		private void HandleClosePopupClicked(object sender, RoutedEventArgs e)
			{
			Button btn = (Button)sender;
			// The close button commits the selection, the same as pressing Return.
			Popup popup = CommonTools.FindFirstAncestor<Popup>(btn);
			this.CommitPopupChanges(popup);
			}

		#endregion methods
		}
	}
