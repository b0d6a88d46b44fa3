/*
 * Edits a chart's data: its static series members, its dynamic category and series groupings, and
 * the data set it is bound to. The constructor splits the chart's series groupings into one
 * static-members grouping plus a local list of dynamic ones, and pairs static members with
 * ChartData series by position. It then wires the handlers and fills the controls. Each edit
 * becomes a command that goes both into a composite exposed to the caller and into a private
 * command manager. Commands from nested dialogs are recorded the same way. Collection-change
 * handlers on the chart keep the local lists and the member-to-series map in step, and closing
 * without OK undoes everything in the private manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Specialized;
using System.ComponentModel;

using TorriRa.Logging;
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using TorriRa.Sdk.Commands;
using TorriRa.UI.ReportControls;
using TorriRa.UI.GroupingSortingAdaptors;
using TorriRa.UI.Appearance;
using TorriRa.Common;
using System.Threading;
namespace TorriRa.UI.ReportPropertyDialogs
{
	/// <summary>
	/// Interaction logic for ChartChangeDataDialog.xaml
	/// </summary>
	public partial class ChartChangeDataDialog : Window
	{
		/// <summary>
		/// Chart control whose IsInUpdate flag is raised around model changes here, followed by a
		/// single RefreshChartEngine call once the flag is lowered.
		/// </summary>
		private ChartControl _ChartControl;
		private Chart _RdlChart;
		/// <summary>
		/// Series grouping whose StaticSeries is set; if several qualify, the constructor keeps the
		/// last one found.
		/// </summary>
		private SeriesGrouping _RdlStaticMembersSeriesGrouping;
		private StaticMembers _RdlStaticMembers;
		/// <summary>
		/// Local copies of the dynamic groupings shown in the list boxes; they are kept in step by
		/// hand, not rebuilt from the chart.
		/// </summary>
		private ObservableCollection<SeriesGrouping> _RdlDynamicSeriesGroupings;
		private ObservableCollection<CategoryGrouping> _RdlDynamicCategoryGroupings;
		/// <summary>
		/// Links each static member to its ChartSeries; Edit, Remove and Up/Down do nothing useful
		/// for a member that has no entry.
		/// </summary>
		private IDictionary<StaticMember, ChartSeries> _RdlStaticMemberToChartSeriesMap;
		/// <summary>
		/// Members added to StaticSeries that still wait for their ChartSeries;
		/// HandleChartValuesCollectionChanged takes them from the front in FIFO order.
		/// </summary>
		private IList<StaticMember> _StaticMembersWaitingForMapping;
		/// <summary>
		/// Accumulates every command run or received here, in the order applied; the caller reads
		/// it through ExecutedCommand.
		/// </summary>
		private CompositeCommand _ExecuteCommand;
		/// <summary>
		/// Private manager holding this dialog's undo stack; HandleClosing drains it when the
		/// dialog is not confirmed.
		/// </summary>
		private CommandManager _CommandManager;
		private ReportControl _ReportControl;

		private static readonly ILogger LOGGER = BusinessLayer.SDK.GetLogger(typeof(ChartChangeDataDialog));

		public ChartChangeDataDialog(ChartControl chartControl, ReportControl reportControl)
		{
			// Must run first, since the named controls used below are created by it.
			InitializeComponent();

			_ReportControl = reportControl;
			_ChartControl = chartControl;
			_RdlChart = _ChartControl.RdlChart;

			_CommandManager = new UICommandManager();

			Background = new SolidColorBrush(Styles.PropertyDialogBox_BackgroundColor);

			_ExecuteCommand = new CompositeCommand();
			_RdlDynamicSeriesGroupings = new ObservableCollection<SeriesGrouping>();
			_RdlDynamicCategoryGroupings = new ObservableCollection<CategoryGrouping>();
			_RdlStaticMemberToChartSeriesMap = new Dictionary<StaticMember, ChartSeries>();
			_StaticMembersWaitingForMapping = new List<StaticMember>();

			// A grouping with StaticSeries is taken as the static one; one with only DynamicSeries
			// joins the dynamic list; one with neither is ignored.
			foreach (SeriesGrouping seriesGrouping in _RdlChart.SeriesGroupings)
			{
				if (seriesGrouping.StaticSeries != null)
				{
					_RdlStaticMembersSeriesGrouping = seriesGrouping;
					_RdlStaticMembers = seriesGrouping.StaticSeries;
				}
				else if (seriesGrouping.DynamicSeries != null)
				{
					_RdlDynamicSeriesGroupings.Add(seriesGrouping);
				}
			}

			foreach (CategoryGrouping categoryGrouping in _RdlChart.CategoryGroupings)
			{
				if (categoryGrouping.DynamicCategories != null)
				{
					_RdlDynamicCategoryGroupings.Add(categoryGrouping);
				}
			}

			// The chart is required to have a static-members grouping: this line and
			// SubscribeEventHandlers dereference _RdlStaticMembers and its grouping.
			if (_RdlChart.ChartData.Count != _RdlStaticMembers.Count)
			{
				if (LOGGER.IsWarnEnabled)
				{
					LOGGER.Warn("RDL warning: Number of static series grouping not equal to number of chart series.");
				}
			}

			// Example: 3 static members and 2 series give staticCount 2, so the third member stays
			// unmapped.
			int staticCount = Math.Min(_RdlStaticMembers.Count, _RdlChart.ChartData.Count);
			for (int i = 0; i < staticCount; i++)
			{
				// Pairs members and series by position: the i-th static member maps to the i-th
				// entry of ChartData. The loop runs over the smaller of the two counts, so members
				// without a matching series get no entry.
				_RdlStaticMemberToChartSeriesMap.Add(_RdlStaticMembers[i], _RdlChart.ChartData[i]);
			}

			 // Handlers are wired before the controls are filled, so the selections set below
			 // already run the selection handlers that enable the buttons. Selecting the current
			 // data set raises the combo handler, but equal names add no command.
			 SubscribeEventHandlers();
			 InitializeCmbDataSet();
			InitializeLstChartSeries();
			InitializeLstCategoryGroups();
			InitializeLstSeriesGroups();
		}

		private void InitializeCmbDataSet()
		{
			// Selects the first data set whose name equals the chart's DataSetName under the
			// current UI culture's comparison; with no name set, nothing is selected.
			cmbDataSetName.ItemsSource = _RdlChart.OwnerReport.DataSets;

			if (!string.IsNullOrEmpty(_RdlChart.DataSetName))
			{
				for (int i = 0; i < cmbDataSetName.Items.Count; i++)
				{
					DataSet dataSet = cmbDataSetName.Items[i] as DataSet;
					if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(dataSet.Name, _RdlChart.DataSetName) == 0)
					{
						cmbDataSetName.SelectedIndex = i;
						break;
					}
				}
			}
		}

		private void InitializeLstChartSeries()
		{
			// The list binds to the model's StaticMembers directly, so it follows model changes
			// without manual updates.
			lstChartDataValues.ItemsSource = _RdlStaticMembers;
			if ((_RdlStaticMembers != null) && (_RdlStaticMembers.Count > 0))
			{
				lstChartDataValues.SelectedIndex = 0;
			}
		}

		private void InitializeLstCategoryGroups()
		{
			lstCategoryGroups.ItemsSource = _RdlDynamicCategoryGroupings;
			if ((_RdlDynamicCategoryGroupings != null) && (_RdlDynamicCategoryGroupings.Count > 0))
			{
				lstCategoryGroups.SelectedIndex = 0;
			}
		}

		private void InitializeLstSeriesGroups()
		{
			lstSeriesGroups.ItemsSource = _RdlDynamicSeriesGroupings;
			if ((_RdlDynamicSeriesGroupings != null) && (_RdlDynamicSeriesGroupings.Count > 0))
			{
				lstSeriesGroups.SelectedIndex = 0;
			}
		}

		private void SubscribeEventHandlers()
		{
			// Add and Edit share one handler, told apart by the boolean; Up and Down likewise pass
			// true for up.
			btnChartDataValuesAdd.Click += (sender, e) => { HandleChartDataValuesAddEditClick(sender, e, true); };
			btnChartDataValuesEdit.Click += (sender, e) => { HandleChartDataValuesAddEditClick(sender, e, false); };
			btnChartDataValuesRemove.Click += HandleChartDataValuesRemoveClick;
			btnChartDataValuesUp.Click += (sender, e) => { HandleChartDataValuesUpDownClick(true); };
			btnChartDataValuesDown.Click += (sender, e) => { HandleChartDataValuesUpDownClick(false); };

			btnCategoryGroupsAdd.Click += (sender, e) => { HandleCategoryAddEditClick(sender, e, true); };
			btnCategoryGroupsEdit.Click += (sender, e) => { HandleCategoryAddEditClick(sender, e, false); };
			btnCategoryGroupsRemove.Click += HandleCategoryRemoveClick;
			btnCategoryGroupsUp.Click += (sender, e) => { HandleCategoryUpDownClick(true); };
			btnCategoryGroupsDown.Click += (sender, e) => { HandleCategoryUpDownClick(false); };

			btnSeriesGroupsAdd.Click += (sender, e) => { HandleSeriesAddEditClick(sender, e, true); };
			btnSeriesGroupsEdit.Click += (sender, e) => { HandleSeriesAddEditClick(sender, e, false); };
			btnSeriesGroupsRemove.Click += HandleSeriesRemoveClick;
			btnSeriesGroupsUp.Click += (sender, e) => { HandleSeriesUpDownClick(true); };
			btnSeriesGroupsDown.Click += (sender, e) => { HandleSeriesUpDownClick(false); };

			lstChartDataValues.SelectionChanged += new SelectionChangedEventHandler(HandleListChartDataValuesSelectionChanged);
			lstCategoryGroups.SelectionChanged += new SelectionChangedEventHandler(HandleListCategorySelectionChanged);
			lstSeriesGroups.SelectionChanged += new SelectionChangedEventHandler(HandleListSeriesSelectionChanged);

			cmbDataSetName.SelectionChanged += new SelectionChangedEventHandler(HandleComboDataSetNameSelectionChanged);

			Closing += new System.ComponentModel.CancelEventHandler(HandleClosing);
			_btnOk.Click += new RoutedEventHandler(HandleOk);
			_btnClose.Click += new RoutedEventHandler(HandleClose);

			KeyDown += new System.Windows.Input.KeyEventHandler(HandleKeyDown);
			PreviewKeyDown += new System.Windows.Input.KeyEventHandler(HandlePreviewKeyDown);

			// These model subscriptions keep the map and local lists current while the dialog is
			// open; HandleClosing removes them before any undo runs.
			_RdlStaticMembersSeriesGrouping.StaticSeries.CollectionChanged += new NotifyCollectionChangedEventHandler(HandleStaticSeriesCollectionChanged);
			_RdlChart.ChartData.CollectionChanged += new NotifyCollectionChangedEventHandler(HandleChartValuesCollectionChanged);
			_RdlChart.CategoryGroupings.CollectionChanged += new NotifyCollectionChangedEventHandler(HandleDynamicCategoriesCollectionChanged);
			_RdlChart.SeriesGroupings.CollectionChanged += new NotifyCollectionChangedEventHandler(HandleDynamicSeriesCollectionChanged);
		}

		private void UnSubscribeEventHandlers()
		{
			// Removing with new delegate instances works because delegates equal to the subscribed
			// ones, with the same target and method, are matched.
			_RdlStaticMembersSeriesGrouping.StaticSeries.CollectionChanged -= new NotifyCollectionChangedEventHandler(HandleStaticSeriesCollectionChanged);
			_RdlChart.ChartData.CollectionChanged -= new NotifyCollectionChangedEventHandler(HandleChartValuesCollectionChanged);
			_RdlChart.CategoryGroupings.CollectionChanged -= new NotifyCollectionChangedEventHandler(HandleDynamicCategoriesCollectionChanged);
			_RdlChart.SeriesGroupings.CollectionChanged -= new NotifyCollectionChangedEventHandler(HandleDynamicSeriesCollectionChanged);
		}

		public CompositeCommand ExecutedCommand
		{
			// The composite holds both commands run here and the composite commands of nested
			// dialogs.
			get { return _ExecuteCommand; }
		}

		private void HandleComboDataSetNameSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox comboBox = sender as ComboBox;
			if (comboBox == null)
			{
				return;
			}

			DataSet dataSet = comboBox.SelectedItem as DataSet;

			// Only add command if there is a set name change
			if ((dataSet != null) && (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(dataSet.Name, _RdlChart.DataSetName) != 0))
			{
				// Registered in both the composite and the private manager, so a cancelled dialog
				// can undo it.
				DataSetNameChangeCommand command = new DataSetNameChangeCommand(_RdlChart);
				command.NewDataSetName = dataSet.Name;
				_ExecuteCommand.Add(command);
				_CommandManager.DoCommand(command);
			}
		}

		private void HandleChartDataValuesAddEditClick(object sender, RoutedEventArgs e, bool addOrEdit)
		{
			if (addOrEdit)
			{
				// Case that add button is clicked

				ChartDataValuesDialog chartDataValuesDialog = new ChartDataValuesDialog(_RdlChart, _RdlStaticMembersSeriesGrouping, _ReportControl, _ChartControl);
				chartDataValuesDialog.Owner = this;
				chartDataValuesDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				// ShowDialog blocks until the nested dialog closes; its commands are recorded only
				// when it returns true and produced at least one command.
				bool? result = chartDataValuesDialog.ShowDialog();

				if (result.HasValue && result.Value)
				{
					if (chartDataValuesDialog.ExecutedCommand.Count > 0)
					{
						// The nested composite goes to the private manager through
						// DoCommandNonExecute and is appended to this composite, so the undo loop
						// on cancel can reach it.
						_CommandManager.DoCommandNonExecute(chartDataValuesDialog.ExecutedCommand);
						_ExecuteCommand.Add(chartDataValuesDialog.ExecutedCommand);
						// The list may have gained an item, so the up/down state is recomputed for
						// the current selection.
						EnablesUpDownButtons(lstChartDataValues, btnChartDataValuesUp, btnChartDataValuesDown);
					}
				}

			}
			else
			{
				// Case the edit button is clicked

				StaticMember staticMember = lstChartDataValues.SelectedItem as StaticMember;
				if (staticMember != null)
				{
					ChartSeries chartSeries;
					// A member with no mapped series, for example one beyond the positional
					// pairing count, leaves the edit dialog unopened.
					_RdlStaticMemberToChartSeriesMap.TryGetValue(staticMember, out chartSeries);

					if (chartSeries != null)
					{
						ChartDataValuesDialog chartDataValuesDialog = new ChartDataValuesDialog(_RdlChart, _RdlStaticMembersSeriesGrouping, staticMember, chartSeries, _ReportControl, _ChartControl);
						chartDataValuesDialog.Owner = this;
						chartDataValuesDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
						bool? result = chartDataValuesDialog.ShowDialog();

						if (result.HasValue && result.Value)
						{
							if (chartDataValuesDialog.ExecutedCommand.Count > 0)
							{
								_CommandManager.DoCommandNonExecute(chartDataValuesDialog.ExecutedCommand);
								_ExecuteCommand.Add(chartDataValuesDialog.ExecutedCommand);
								// Don't need to enables up/down button since has all been appropriately set
							}
						}
					}

				}
			}

			this.Focus();
		}

		private void HandleChartDataValuesRemoveClick(object sender, RoutedEventArgs e)
		{
			// The last remaining item cannot be removed; the user gets an informational message
			// instead.
			if (lstChartDataValues.Items.Count > 1)
			{
				StaticMember staticMember = lstChartDataValues.SelectedItem as StaticMember;
				if (staticMember != null)
				{
					ChartSeries chartSeries;
					_RdlStaticMemberToChartSeriesMap.TryGetValue(staticMember, out chartSeries);

					if (chartSeries == null)
					{
						if (LOGGER.IsWarnEnabled)
						{
							LOGGER.Warn("RDL warning: The static series grouping to be removed does not associate with a chart series.");
						}
						return;
					}

					// The command takes the mapped ChartSeries rather than the member itself.
					RemoveChartStaticSeriesCommand command = new RemoveChartStaticSeriesCommand(_RdlChart, chartSeries);
					_ExecuteCommand.Add(command);
					_CommandManager.DoCommand(command);
					// HandleStaticSeriesCollectionChanged may already have dropped this key;
					// Dictionary.Remove on a missing key just returns false.
					_RdlStaticMemberToChartSeriesMap.Remove(staticMember);
				}
			}
			else
			{
				string strMessage = CommonResources.GetString("Designer.ChartChangeDataDialog.AtLeastOneSeriesError");
				MessageBoxTools.ShowOKMessage(strMessage, MessageBoxTools.MessageBoxType.Information);
			}
		}

		private void HandleChartDataValuesUpDownClick(bool upOrDown)
		{
			StaticMember staticMember = lstChartDataValues.SelectedItem as StaticMember;
			if (staticMember != null)
			{
				ChartSeries chartSeries;
				_RdlStaticMemberToChartSeriesMap.TryGetValue(staticMember, out chartSeries);

				if (chartSeries == null)
				{
					if (LOGGER.IsWarnEnabled)
					{
						LOGGER.Warn("RDL warning: The static series grouping to be removed does not associate with a chart series.");
					}
					return;
				}

				// Example: 4 items with index 3 selected; Down gives toIndex 4, which fails the
				// bounds check, so nothing moves.
				int toIndex = -1;
				if (upOrDown)
				{
					toIndex = lstChartDataValues.SelectedIndex - 1;
				}
				else
				{
					toIndex = lstChartDataValues.SelectedIndex + 1;
				}
				if ((toIndex > -1) && (toIndex < lstChartDataValues.Items.Count))
				{
					// IsInUpdate is held across the command and lowered before one explicit
					// refresh.
					_ChartControl.IsInUpdate = true;
					ChartStaticSeriesSwapCommand command = new ChartStaticSeriesSwapCommand(_RdlChart, lstChartDataValues.SelectedIndex, toIndex);
					_CommandManager.DoCommand(command);
					_ExecuteCommand.Add(command);
					_ChartControl.IsInUpdate = false;
					_ChartControl.RefreshChartEngine();
					// The map is keyed by member object, so a swap needs no map change; only the
					// selection is restored to the moved member.
					lstChartDataValues.SelectedItem = staticMember;
				}
			}
		}

		private void HandleListChartDataValuesSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ListBox listBox = sender as ListBox;

			// No selection disables Edit, Remove and both move buttons; otherwise the move buttons
			// depend on position.
			if (listBox.SelectedItem != null)
			{
				btnChartDataValuesEdit.IsEnabled = true;
				btnChartDataValuesRemove.IsEnabled = true;

				EnablesUpDownButtons(listBox, btnChartDataValuesUp, btnChartDataValuesDown);
			}
			else
			{
				btnChartDataValuesEdit.IsEnabled = false;
				btnChartDataValuesRemove.IsEnabled = false;
				btnChartDataValuesUp.IsEnabled = false;
				btnChartDataValuesDown.IsEnabled = false;
			}
		}

		private void HandleCategoryAddEditClick(object sender, RoutedEventArgs e, bool addOrEdit)
		{
			if (addOrEdit)
			{
				// Case that add button is clicked
				RDLDynamicCategoryGroupingAdaptor groupingAdaptor = new RDLDynamicCategoryGroupingAdaptor(_RdlChart);
				GroupingSortingDialog groupingDialog = new GroupingSortingDialog(_RdlChart, groupingAdaptor, _ReportControl);
				groupingDialog.Owner = this;
				groupingDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				bool? result = groupingDialog.ShowDialog();

				if (result.HasValue && result.Value)
				{
					if (groupingDialog.ExecutedCommand.Count > 0)
					{
						_CommandManager.DoCommandNonExecute(groupingDialog.ExecutedCommand);
						_ExecuteCommand.Add(groupingDialog.ExecutedCommand);
						// will be in update, should not refresh

						// add manually, since it is not added until rerender
						_RdlDynamicCategoryGroupings.Add(groupingAdaptor.RdlGrouping as CategoryGrouping);

						EnablesUpDownButtons(lstCategoryGroups, btnCategoryGroupsUp, btnCategoryGroupsDown);
					}
				}

			}
			else
			{
				// Case the edit button is clicked

				CategoryGrouping rdlMatchingGrouping = lstCategoryGroups.SelectedItem as CategoryGrouping;
				if (rdlMatchingGrouping != null)
				{
					RDLDynamicCategoryGroupingAdaptor groupingAdaptor = new RDLDynamicCategoryGroupingAdaptor(_RdlChart, rdlMatchingGrouping);
					GroupingSortingDialog groupingDialog = new GroupingSortingDialog(_RdlChart, groupingAdaptor, _ReportControl);
					groupingDialog.Owner = this;
					groupingDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
					bool? result = groupingDialog.ShowDialog();

					if (result.HasValue && result.Value)
					{
						if (groupingDialog.ExecutedCommand.Count > 0)
						{
							_CommandManager.DoCommandNonExecute(groupingDialog.ExecutedCommand);
							_ExecuteCommand.Add(groupingDialog.ExecutedCommand);
							// will be in update, should not refresh
						}
					}
				}
			}

			this.Focus();
		}

		private void HandleCategoryRemoveClick(object sender, RoutedEventArgs e)
		{
			CategoryGrouping categoryGrouping = lstCategoryGroups.SelectedItem as CategoryGrouping;
			if (categoryGrouping != null)
			{
				// The list entry is not removed here; the CategoryGroupings Remove event removes
				// it in HandleDynamicCategoriesCollectionChanged.
				IUndoableCommand command = new RemoveCategoryGroupingCommand(_RdlChart, categoryGrouping);
				_ExecuteCommand.Add(command);
				_CommandManager.DoCommand(command);
			}
		}

		private void HandleCategoryUpDownClick(bool upOrDown)
		{
			int toIndex = -1;
			if (upOrDown)	
			{
				toIndex = lstCategoryGroups.SelectedIndex - 1;
			}
			else 
			{
				toIndex = lstCategoryGroups.SelectedIndex + 1;
			}
			// Example: list A, B, C with B at index 1 and Up pressed; toIndex 0 passes the check
			// and the command swaps indexes 1 and 0.
			if ((toIndex > -1) && (toIndex < lstCategoryGroups.Items.Count))
			{
				_ChartControl.IsInUpdate = true;
				DynamicCategorySwapCommand command = new DynamicCategorySwapCommand(_RdlChart, lstCategoryGroups.SelectedIndex, toIndex);
				_CommandManager.DoCommand(command);
				_ExecuteCommand.Add(command);

				// Remember the set
				CategoryGrouping selectedGrouping = lstCategoryGroups.SelectedItem as CategoryGrouping;
				// The local list is swapped by hand to mirror the model; in the example above it
				// becomes B, A, C. The selected grouping was captured first, because replacing
				// items can change the list box's selection.
				CategoryGrouping toSelect = _RdlDynamicCategoryGroupings[toIndex];
				_RdlDynamicCategoryGroupings[lstCategoryGroups.SelectedIndex] = toSelect;
				_RdlDynamicCategoryGroupings[toIndex] = selectedGrouping;

				_ChartControl.IsInUpdate = false;
				_ChartControl.RefreshChartEngine();
				// Reselects the moved grouping, which now sits at toIndex.
				lstCategoryGroups.SelectedItem = selectedGrouping;
			}
		}

		private void HandleListCategorySelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ListBox listBox = sender as ListBox;

			if (listBox.SelectedItem != null)
			{
				btnCategoryGroupsEdit.IsEnabled = true;
				btnCategoryGroupsRemove.IsEnabled = true;
				EnablesUpDownButtons(listBox, btnCategoryGroupsUp, btnCategoryGroupsDown);
			}
			else
			{
				btnCategoryGroupsEdit.IsEnabled = false;
				btnCategoryGroupsRemove.IsEnabled = false;
				btnCategoryGroupsUp.IsEnabled = false;
				btnCategoryGroupsDown.IsEnabled = false;
			}
		}

		private void HandleSeriesAddEditClick(object sender, RoutedEventArgs e, bool addOrEdit)
		{
			if (addOrEdit)
			{
				// Case that add button is clicked

				IGroupingSortingAdaptor groupingAdaptor = new RDLDynamicSeriesGroupingAdaptor(_RdlChart);
				GroupingSortingDialog groupingDialog = new GroupingSortingDialog(_RdlChart, groupingAdaptor, _ReportControl);
				groupingDialog.Owner = this;
				groupingDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				bool? result = groupingDialog.ShowDialog();

				if (result.HasValue && result.Value)
				{
					if (groupingDialog.ExecutedCommand.Count > 0)
					{
						_CommandManager.DoCommandNonExecute(groupingDialog.ExecutedCommand);
						_ExecuteCommand.Add(groupingDialog.ExecutedCommand);
						// will be in update, should not refresh

						// add manually, since it is not added until rerender
						_RdlDynamicSeriesGroupings.Add(groupingAdaptor.RdlGrouping as SeriesGrouping);

						EnablesUpDownButtons(lstSeriesGroups, btnSeriesGroupsUp, btnSeriesGroupsDown);
					}
				}

			}
			else
			{
				// Case the edit button is clicked

				SeriesGrouping rdlMatchingGrouping = lstSeriesGroups.SelectedItem as SeriesGrouping;
				if (rdlMatchingGrouping != null)
				{
					IGroupingSortingAdaptor groupingAdaptor = new RDLDynamicSeriesGroupingAdaptor(_RdlChart, rdlMatchingGrouping);
					GroupingSortingDialog groupingDialog = new GroupingSortingDialog(_RdlChart, groupingAdaptor, _ReportControl);
					groupingDialog.Owner = this;
					groupingDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
					bool? result = groupingDialog.ShowDialog();

					if (result.HasValue && result.Value)
					{
						if (groupingDialog.ExecutedCommand.Count > 0)
						{
							_CommandManager.DoCommandNonExecute(groupingDialog.ExecutedCommand);
							_ExecuteCommand.Add(groupingDialog.ExecutedCommand);
							// will be in update, should not refresh
						}
					}
				}
			}

			this.Focus();
		}

		private void HandleSeriesRemoveClick(object sender, RoutedEventArgs e)
		{
			SeriesGrouping seriesGrouping = lstSeriesGroups.SelectedItem as SeriesGrouping;
			if (seriesGrouping != null)
			{
				// The local list drops this grouping when the SeriesGroupings Remove event reaches
				// HandleDynamicSeriesCollectionChanged.
				IUndoableCommand command = new RemoveSeriesGroupingCommand(_RdlChart, seriesGrouping);
				_ExecuteCommand.Add(command);
				_CommandManager.DoCommand(command);
			}
		}

		private void HandleSeriesUpDownClick(bool upOrDown)
		{
			int toIndex = -1;
			if (upOrDown)
			{
				toIndex = lstSeriesGroups.SelectedIndex - 1;
			}
			else
			{
				toIndex = lstSeriesGroups.SelectedIndex + 1;
			}
			// Same bounds rule as the category move: the target index must lie within 0 through
			// Items.Count - 1.
			if ((toIndex > -1) && (toIndex < lstSeriesGroups.Items.Count))
			{
				_ChartControl.IsInUpdate = true;
				DynamicSeriesSwapCommand command = new DynamicSeriesSwapCommand(_RdlChart, lstSeriesGroups.SelectedIndex, toIndex);
				_CommandManager.DoCommand(command);
				_ExecuteCommand.Add(command);

				// Remember the set
				SeriesGrouping selectedGrouping = lstSeriesGroups.SelectedItem as SeriesGrouping;
				// Mirrors the model swap in the local list; the selected grouping was captured
				// above before any item was replaced.
				SeriesGrouping toSelect = _RdlDynamicSeriesGroupings[toIndex];
				_RdlDynamicSeriesGroupings[lstSeriesGroups.SelectedIndex] = toSelect;
				_RdlDynamicSeriesGroupings[toIndex] = selectedGrouping;

				_ChartControl.IsInUpdate = false;
				_ChartControl.RefreshChartEngine();
				lstSeriesGroups.SelectedItem = selectedGrouping;
			}
		}

		private void HandleListSeriesSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ListBox listBox = sender as ListBox;

			if (listBox.SelectedItem != null)
			{
				btnSeriesGroupsEdit.IsEnabled = true;
				btnSeriesGroupsRemove.IsEnabled = true;
				EnablesUpDownButtons(listBox, btnSeriesGroupsUp, btnSeriesGroupsDown);
			}
			else
			{
				btnSeriesGroupsEdit.IsEnabled = false;
				btnSeriesGroupsRemove.IsEnabled = false;
				btnSeriesGroupsUp.IsEnabled = false;
				btnSeriesGroupsDown.IsEnabled = false;
			}
		}

		private void HandleClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Unsubscribing first keeps the undo steps below from changing the map or local lists
			// through the collection handlers.
			UnSubscribeEventHandlers();

			// Only an explicit true keeps the changes; false or no result, as when the window is
			// closed directly, falls through to the undo.
			if (DialogResult.HasValue)
			{
				if (DialogResult.Value)
				{
					return;
				}
			}

			if (_CommandManager.CanUndo)
			{
				// Every command in the private manager is undone, newest first as the undo stack
				// yields them, with the chart held in update and refreshed once at the end.
				_ChartControl.IsInUpdate = true;

				while (_CommandManager.CanUndo)
				{
					_CommandManager.Undo();
				}

				_ChartControl.IsInUpdate = false;
				_ChartControl.RefreshChartEngine();
			}
		}

		private void HandleOk(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult on a window shown by ShowDialog closes it, which raises Closing
			// with a true result.
			DialogResult = new Nullable<bool>(true);
		}

		private void HandleClose(object sender, RoutedEventArgs e)
		{
			DialogResult = new Nullable<bool>(false);
			Close();
		}

		private void HandleKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Escape)
			{
				// Escape behaves like the Close button, so the Closing handler undoes the changes.
				HandleClose(sender, e);
			}
		}

		private void HandlePreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Prevent return from closing the dialog if focus is not cancel or ok
			if (e.Key == System.Windows.Input.Key.Return)
			{
				// Return is marked handled during the tunnelling preview only while OK or Close
				// has focus, so handlers that skip handled events do not see it.
				if (_btnOk.IsFocused || _btnClose.IsFocused)
				{
					e.Handled = true;
				}
			}
		}

		private void HandleStaticSeriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Only StaticMembers senders are handled; Replace, Move and Reset events change
			// nothing here.
			if (!(sender is StaticMembers))
			{
				return;
			}

			switch(e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					// New members are queued rather than mapped, because their series arrive
					// separately through ChartData.
					foreach (StaticMember staticMem in e.NewItems)
					{
						_StaticMembersWaitingForMapping.Add(staticMem);
					}
					break;

				case NotifyCollectionChangedAction.Remove:
					foreach (StaticMember staticMem in e.OldItems)
					{
						// Drops the mapping for each removed member so stale pairs do not remain.
						_RdlStaticMemberToChartSeriesMap.Remove(staticMem);
					}
					break;

				default:
					break;
			}
		}

		private void HandleChartValuesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			ChartData chartData = sender as ChartData;
			if (chartData == null)
			{
				return;
			}

			switch(e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					foreach (ChartSeries chartSeries in e.NewItems)
					{
						// Pairs each new series with the oldest queued member. Example:
						// StaticSeries adds M, so the queue holds M; ChartData then adds S, the
						// map gains M to S, and the queue empties. A series added while the queue
						// is empty fails here, so a member must be added before its series.
						_RdlStaticMemberToChartSeriesMap.Add(_StaticMembersWaitingForMapping[0], chartSeries);
						_StaticMembersWaitingForMapping.RemoveAt(0);
					}
					break;

				case NotifyCollectionChangedAction.Remove:
					// Series removals need no action; map entries are removed through StaticSeries
					// events or by the Remove button handler.
					break;

				default:
					break;
			}
		}

		private void HandleDynamicSeriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			SeriesGroupings seriesGroupings = sender as SeriesGroupings;
			if (seriesGroupings == null)
			{
				return;
			}

			switch(e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					break;

				case NotifyCollectionChangedAction.Remove:
					foreach (SeriesGrouping seriesGrouping in e.OldItems)
					{
						// Matches the constructor's filter: only groupings with DynamicSeries were
						// listed, so only those are removed.
						if (seriesGrouping.DynamicSeries != null)
						{
							_RdlDynamicSeriesGroupings.Remove(seriesGrouping);
						}
					}
					break;

				default:
					break;
			}
		}

		private void HandleDynamicCategoriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			CategoryGroupings categoryGroupings = sender as CategoryGroupings;
			if (categoryGroupings == null)
			{
				return;
			}

			switch(e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					break;

				case NotifyCollectionChangedAction.Remove:
					foreach (CategoryGrouping categoryGrouping in e.OldItems)
					{
						// Only groupings with DynamicCategories were listed by the constructor, so
						// only those are removed.
						if (categoryGrouping.DynamicCategories != null)
						{
							_RdlDynamicCategoryGroupings.Remove(categoryGrouping);
						}
					}
					break;

				default:
					break;
			}
		}

		private void EnablesUpDownButtons(ListBox list, Button btnUp, Button btnDown)
		{
			// With fewer than two items, or with no selection, neither button's state is changed.
			if (list.Items.Count > 1)
			{
				// Example with 3 items: index 0 enables only Down, index 1 enables both, and index
				// 2 enables only Up.
				if (list.SelectedIndex == 0)
				{
					btnUp.IsEnabled = false;
					btnDown.IsEnabled = true;
				}
				else if (list.SelectedIndex > 0 && list.SelectedIndex != (list.Items.Count - 1))
				{
					btnUp.IsEnabled = true;
					btnDown.IsEnabled = true;
				}
				else if (list.SelectedIndex > 0 && list.SelectedIndex == (list.Items.Count - 1))
				{
					btnUp.IsEnabled = true;
					btnDown.IsEnabled = false;
				}
			}
		}
	}
}
