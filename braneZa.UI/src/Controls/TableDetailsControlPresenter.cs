#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Common;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using static TorriRa.Sdk.Constants;
using TorriRa.UI.Appearance;
using TorriRa.UI.Templates;
using TorriRa.UI.ValueConverters;

#endregion

namespace TorriRa.UI.Controls
{
	/// <summary>
	/// The presenter for the table detail control
	/// </summary>
	public class TableDetailsControlPresenter
	{
		#region Initializer

		/// <summary>
		/// Initializes a new instance of the <see cref="TableDetailsControlPresenter"/> class.
		/// </summary>
		/// <param name="rdlTable">The RDL table.</param>
		/// <param name="cmdMgr">The command manager.</param>
		/// <param name="ownerWindow">The window that acts as the owner for the data tag control.</param>
		/// <param name="tableDetailsControl">The viewer.</param>
		public TableDetailsControlPresenter(Table rdlTable, ICommandManager cmdMgr, Window ownerWindow, TableDetailsControl tableDetailsControl)
		{
			_view = tableDetailsControl;
			_rdlTable = rdlTable;
			_ownerWindow = ownerWindow;
			_cmdMgr = cmdMgr;

			// Looked up by the table's DataSetName; may be null when no dataset has that name, and
			// later code reads its Fields without a null check.
			_rdlDataSetForTable = _rdlTable.OwnerReport.DataSets[_rdlTable.DataSetName];
			// Shared mapping owned by the converter singleton, not copied; entries added or
			// removed here are seen by every user of that converter.
			_textboxDisplayNameToFieldNameMap = TextboxToDisplayTextConverter.Instance.MappingDictionary;

			/////
			/// Debug logging
			/// Logs the available datasets when the dataset of the table cannot be found.
			///
			if (_rdlDataSetForTable == null)
			{
				if (Logger.IsDebugEnabled)
				{
					Logger.Error("The RDL dataset \"" + _rdlTable.DataSetName + "\" is null.");
					Logger.Error("The dataset count is " + _rdlTable.OwnerReport.DataSets.Count);
					Logger.Error("List of all dataset names");
					foreach (DataSet ds in _rdlTable.OwnerReport.DataSets)
					{
						Logger.Error(ds.Name);
					}
				}
			}
			// Every handler indexes TableRows[_targetRow], so the details section must hold at
			// least one row before bindings and handlers are set up.
			if (this._rdlTable.Details.TableRows.Count == 0)
			{
				Logger.Info("Table does not have any row.  Adding a row.");
				// Goes through the command manager, so inserting this row is itself an undoable
				// step.
				IUndoableCommand cmd = TableCommandFactory.CreateInsertDetailsRowCommand(this._rdlTable, TableDefaults.RowSize, 0, InsertPosition.After);
				this._cmdMgr.DoCommand(cmd);
			}

			this._view._browseFieldValuesButton.IsEnabled = false;

			this.InitDataBinding();
			this.InitEventHandlers();
			this.InitButtonsBinding();
		}
		#endregion

		#region Read-only Members

		/// <summary>
		/// True if <see cref="Close()"/> has been called.
		/// </summary>
		public bool IsClosed
		{
			get { return null == _view; }
		}

		#endregion

		#region Member Functions

		/// <summary>
		/// Closes instance by disposing the list views' collection views
		/// </summary>
		public void Close()
		{
			if (IsClosed)
			{
				return;
			}

			// Disposes the collection views wrapping the RDL collections; the ItemsSource is then
			// cleared so the list views stop reading them.
			var availableListView = this._view._availableFieldsListView.ItemsSource as DisposableListCollectionView;
			if (availableListView != null)
			{
				availableListView.Dispose();
			}
			else
			{
				Logger.Warn("Close() _view._availableFieldsListView is not a DisposableListCollectionView.");
			}
			availableListView = this._view._selectedFieldsListView.ItemsSource as DisposableListCollectionView;
			if (availableListView != null)
			{
				availableListView.Dispose();
			}
			else
			{
				Logger.Warn("Close() _view._selectedFieldsListView is not a DisposableListCollectionView.");
			}
			this._view._availableFieldsListView.ItemsSource = null;
			this._view._selectedFieldsListView.ItemsSource = null;

			// Null view, which means this instance is closed.
			_view = null;
		}		
		#endregion

		#region Helpers

		/// <summary>
		/// Initializes the event handlers for the <see cref="TableDetailsControl"/> owned by this presenter
		/// </summary>
		private void InitEventHandlers()
		{
			_view._addButton.Click += AddButton_Click;
			_view._removeButton.Click += RemoveButton_Click;
			_view._moveupButton.Click += MoveUpButton_Click;
			_view._movedownButton.Click += MoveDownButton_Click;
			_view._addCalculatedFieldButton.Click += AddCalculatedFieldButton_Click;
			_view._browseFieldValuesButton.Click += BrowseFieldValuesButton_Click;
			// Context menus are attached per container, so they are reassigned each time the
			// generator finishes building containers.
			_view._selectedFieldsListView.ItemContainerGenerator.StatusChanged += (sender,e) => { SelectedFieldsListViewChanged(sender, e); };
		}

		/// <summary>
		/// Initializes the buttons binding for the <see cref="TableDetailsControl"/> owned by this presenter
		/// </summary>
		private void InitButtonsBinding()
		{
			// Enabled command buttons based on item selection
			var addButtonBind = new Binding("SelectedItem");
			addButtonBind.Converter = ValueIsNotNullConverter.Instance;
			addButtonBind.Source = _view._availableFieldsListView;
			this._view._addButton.SetBinding(UserControl.IsEnabledProperty, addButtonBind);
			// One binding instance is shared by the four buttons that act on the selected cell, so
			// all of them are enabled only while a cell is selected.
			var buttonBind = new Binding("SelectedItem");
			buttonBind.Converter = ValueIsNotNullConverter.Instance;
			buttonBind.Source = _view._selectedFieldsListView;
			this._view._browseFieldValuesButton.SetBinding(UserControl.IsEnabledProperty, buttonBind);
			this._view._removeButton.SetBinding(UserControl.IsEnabledProperty, buttonBind);
			this._view._moveupButton.SetBinding(UserControl.IsEnabledProperty, buttonBind);
			this._view._movedownButton.SetBinding(UserControl.IsEnabledProperty, buttonBind);
		}

		/// <summary>
		/// Initializes the data binding for the <see cref="TableDetailsControl"/> owned by this presenter
		/// </summary>
		private void InitDataBinding()
		{
			_view._availableFieldsListView.ItemTemplate = DataTemplates.DataFieldTemplate;

			// Empty detail should get the rdl _dataset
			// Fill details get _rdlTable.Details.
			// Both style can use this control.
			if (_rdlDataSetForTable != null)
			{
				var listView = new DisposableListCollectionView(_rdlDataSetForTable.Fields);
				// Hides fields whose display name already maps to a textbox in the target row; the
				// view must be refreshed after each change since the filter is not re-run on its own.
				listView.Filter = IsDataFieldNotInDetails;
				this._view._availableFieldsListView.ItemsSource = listView;
			}
			var listView2 = new DisposableListCollectionView(_rdlTable.Details.TableRows[_targetRow].TableCells);
			// Empty textboxes such as the placeholder in a new default table are hidden, so the
			// selected list shows only real columns.
			listView2.Filter = IsTableCellNotEmpty;
			this._view._selectedFieldsListView.ItemsSource = listView2;
			this._view._selectedFieldsListView.ItemTemplate = _view.TableCellTemplate;
		}

		/// <summary>
		/// This method returns true if the obj is of the type expected and if the internal Value
		/// of the RDL Field object is not already in use in the details
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		private bool IsDataFieldNotInDetails(object obj)
		{
			// The collection views may still call their filter after Close; returning false avoids
			// touching the nulled view.
			if (IsClosed)
			{
				Logger.Warn("The filter method IsDataFieldNotInDetails(object) is still being called after presenter is closed!");
				return false;
			}

			if (!(obj is Field))
			{
				return false;
			}

			Field field = obj as Field;
			foreach (TableCell tableCell in _rdlTable.Details.TableRows[_targetRow].TableCells)
			{
				if (IsTableCellNotEmpty(tableCell))
				{
					Textbox textbox = tableCell.ReportItem as Textbox;
					// Textboxes without a mapping entry throw KeyNotFoundException here; that is
					// swallowed and the cell counts as not matching.
					try
					{
						if (_textboxDisplayNameToFieldNameMap[textbox.DisplayName].Equals(field.DisplayName))
						{
							return false;
						}
					}
					catch { }
				}
			}
			return true;
		}

		/// <summary>
		/// This method returns true if the obj is of the type expected (TableCell) and is not empty
		/// An empty table cell is one who's ReportItem is a TextBox and has no expression
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		private bool IsTableCellNotEmpty(Object obj)
		{
			if (IsClosed)
			{
				Logger.Warn("The filter method IsTableCellNotEmpty(object) is still being called after presenter is closed!");
				return false;
			}

			if (!(obj is TableCell))
			{
				return false;
			}
			// A cell holding any report item other than a Textbox is never empty.
			Textbox textbox = (obj as TableCell).ReportItem as Textbox;
			if (textbox == null)
			{
				return true;
			}
			if (textbox.Value.Source.Equals(string.Empty))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Puts the expression into the single empty textbox of a default table; otherwise inserts a new COLUMN holding the expression
		/// </summary>
		/// <param name="expression"></param>
		/// <param name="theTargetRow"></param>
		private Textbox AddExpressionToTableColumn(string expression, int theTargetRow)
		{
			// Only the first cell is inspected, to detect the default table with a single empty
			// textbox.
			Textbox textbox = _rdlTable.Details.TableRows[theTargetRow].TableCells[0].ReportItem as Textbox;
			if (textbox == null)
			{
				return null;
			}

			int numberOfTableColumnsOriginal = _rdlTable.TableColumns.Count;

			//	This checks to see if the table is a default table with one empty textbox
			if (_rdlTable.TableColumns.Count == 1 && textbox.Value.Source.Equals(string.Empty))
			{
				//	goal is to add an expression to this existing cell and we are done
				IUndoableCommand cmd = TextChangeCommand.CreateCommand(textbox, expression);
				if (cmd != null)
				{
					this._cmdMgr.DoCommand(cmd);
				}
				return textbox;
			}
			else  //	This code block adds a table column
			{
				//	Composite Command Allows for the Undo of multiple commands - TableInsertColumn and textbox with expression = field
				CompositeCommand compositeCommand = new CompositeCommand(2);
				
				IUndoableCommand cmd = TableCommandFactory.CreateInsertColumnCommand(this._rdlTable, TableDefaults.ColumnSize, numberOfTableColumnsOriginal, InsertPosition.After);
				cmd.Execute();
				compositeCommand.Add(cmd);
				
				
				// The new column was inserted after the last original column, so its cell index
				// equals the original column count; with 3 columns the new cell is index 3.
				textbox = this._rdlTable.Details.TableRows[theTargetRow].TableCells[numberOfTableColumnsOriginal].ReportItem as Textbox;
				if (textbox == null)
				{
					return null;
				}
				
				cmd = TextChangeCommand.CreateCommand(textbox, expression);
				if (cmd != null)
				{
					cmd.Execute();
					compositeCommand.Add(cmd);
				}
				this._cmdMgr.DoCommandNonExecute(compositeCommand);

				return textbox;
			}
		}

		/// <summary>
		/// put the display name and field name into the map if the display name does not exist, replace otherwise
		/// </summary>
		/// <param name="displayName"></param>
		/// <param name="fieldName"></param>
		private void AddToTextboxDisplayNameToFieldNameMap(string displayName, string fieldName)
		{

			try
			{
				if (displayName != null)
				{
					// Removing first makes Add act as an overwrite, so a repeated display name
					// replaces the old mapping instead of throwing.
					this._textboxDisplayNameToFieldNameMap.Remove(displayName);
					this._textboxDisplayNameToFieldNameMap.Add(displayName, fieldName);
				}
				
			}
			catch (System.Exception ex)
			{
				Logger.Error(ex.Message);
			}
		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// Add button click, for each selected field, add a corresponding column.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AddButton_Click(object sender, RoutedEventArgs e)
		{
			this._view.Cursor = Cursors.Wait;

			//	For each selected field - Default(ColumnHeaderText), Same Length, Column is added
			int maxIndex = -1;
			Textbox textbox;
			// Count and highest index of the selected items are captured before adding, because
			// the filter then hides those fields and the selection changes.
			int itemCountBefore = _view._availableFieldsListView.SelectedItems.Count;
			try
			{
				foreach (Field field1 in this._view._availableFieldsListView.SelectedItems)
				{
					string expression = RDLUtil.GetDefaultFieldExpression(field1, _rdlTable.Details);
					this.AddExpressionToTableColumn(expression, _targetRow);
					// The last column is read because the expression lands either in the single
					// default cell or in a newly appended last column.
					textbox = this._rdlTable.Details.TableRows[this._targetRow].TableCells[this._rdlTable.TableColumns.Count - 1].ReportItem as Textbox;
					if (textbox != null)
					{
						AddToTextboxDisplayNameToFieldNameMap(textbox.DisplayName, field1.DisplayName);
					}
					if (this._view._availableFieldsListView.Items.IndexOf(field1) > maxIndex)
					{
						maxIndex = this._view._availableFieldsListView.Items.IndexOf(field1);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex.Message);
			}
			finally
			{
				this._view.Cursor = null;
			}

			this.RefreshListViews();

			// Re-selects a neighbour of the removed items, computed from the counts before and
			// after the refresh.
			this._view._availableFieldsListView.SelectedIndex = CommonTools.GetNewSelectedIndexOnListViewItemRemove(itemCountBefore, maxIndex, this._view._availableFieldsListView.Items.Count);
		}

		/// <summary>
		/// For each selected table cell - remove
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RemoveButton_Click(object sender, RoutedEventArgs e)
		{
			this._view.Cursor = Cursors.Wait;
			try
			{
				// The sorted list orders the selected indices ascending; walking it backwards
				// removes later columns first so earlier indices stay valid.
				this._sortedList.Clear();
				foreach (var item in _view._selectedFieldsListView.SelectedItems)
				{
					// Add throws on a duplicate key; each selected item has a distinct index, so
					// none is expected.
					this._sortedList.Add(_view._selectedFieldsListView.Items.IndexOf(item), null);
				}

				//	for each value located inside sorted list ... ... ... remove
				IList<int> indexList = this._sortedList.Keys;
				string key;
				for (int i = indexList.Count - 1; i >= 0; i--)
				{
					TableCell tableCell = this._view._selectedFieldsListView.Items[indexList[i]] as TableCell;
					if (tableCell != null)
					{
						IUndoableCommand cmd;
						int index = this.GetTableCellColumnIndex(tableCell);

						//	so if the field is being sorted and the field is the only one on the details row
						//	set the sortby to empty string so there is no exception
						if (this._rdlTable.Details.Sorting != null
								&& this._rdlTable.Details.Sorting.Count > 0
								&& this._rdlTable.Details.Sorting[0].SortExpression.Source.Equals(((Textbox)tableCell.ReportItem).Value.Source))
						{
							this._rdlTable.Details.Sorting[0].SortExpression.SetSourceAndValidate(string.Empty);
						}

						key = ((Textbox)tableCell.ReportItem).DisplayName;

						//	special case - if there is only one table column, insert an empty string
						//	inside the textbox instead of removing the table column
						if (this._rdlTable.TableColumns.Count == 1)
						{
							//	textbox exists at this point
							cmd = TextChangeCommand.CreateCommand((Textbox)tableCell.ReportItem, string.Empty, ExpressionSubType.Text);
							if (cmd != null)
							{
								this._cmdMgr.DoCommand(cmd);
							}
						}
						else
						{
							cmd = TableCommandFactory.CreateRemoveColumnCommand(this._rdlTable.TableColumns[index]);
							if (cmd != null)
							{
								this._cmdMgr.DoCommand(cmd);
							}
						}

						if (key != null)
						{
							this._textboxDisplayNameToFieldNameMap.Remove(key);
						}
					}
				}
			}
			finally
			{
				this._view.Cursor = null;
			}

			this.RefreshListViews();
		}

		/// <summary>
		/// swapping the current one with the one before it - for instasnce 3rd one becomes second one
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MoveUpButton_Click(object sender, RoutedEventArgs e)
		{
			//	Get the table cell for the selected field 
			TableCell tableCell = this._view._selectedFieldsListView.SelectedItem as TableCell;
			// The column is found by matching Value.Source, so two cells with the same expression
			// resolve to the first one.
			int index = this.GetTableCellColumnIndex(tableCell);

			//	Get the Collcection of table cell to compare the indeces
			TableCells tableCells = tableCell.ParentElement as TableCells;

			//	if index (location of table cell collected) is
			//   less than or equal to zero/0
			//   greater than or equal to the cell count

			if (index <= 0 || index >= tableCells.Count)
			{
				return;
			}

			//	do the swap
			this.MoveFields(index, index - 1);

			//	refresh list views
			this.RefreshListViews();

			// Selection follows the moved cell; the refresh would otherwise clear or shift it.
			this._view._selectedFieldsListView.SelectedIndex = index - 1;
		}

		/// <summary>
		/// Swapping the current one with the one after it - for instance the third one becomes a fourth one
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MoveDownButton_Click(object sender, RoutedEventArgs e)
		{
			TableCell tableCell = this._view._selectedFieldsListView.SelectedItem as TableCell;
			int index = this.GetTableCellColumnIndex(tableCell);
			TableCells tableCells = tableCell.ParentElement as TableCells;
			// The last cell cannot move down, so the upper bound is Count - 1.
			if (index < 0 || index >= tableCells.Count - 1)
			{
				return;
			}
			this.MoveFields(index, index + 1);
			this.RefreshListViews();
			this._view._selectedFieldsListView.SelectedIndex = index + 1;
		}

		/// <summary>
		/// Given the TableCell, this method searches the Details Table Row to find the respective column index
		/// </summary>
		/// <param name="tableCellToFind"></param>
		/// <returns>returns the index if found; otherwise, throw an exception</returns>
		private int GetTableCellColumnIndex(TableCell tableCellToFind)
		{
			TableCells tableCells = this._rdlTable.Details.TableRows[this._targetRow].TableCells;
			int count = 0;
			foreach (TableCell tableCell in tableCells)
			{
				// tableCell is different from REF tableCell but Value.source is the same
				if (((Textbox)tableCellToFind.ReportItem).Value.Source.Equals(((Textbox)tableCell.ReportItem).Value.Source))
				{
					return count;
				}
				count++;
			}
			// Thrown when no cell in the target row has the same expression; callers do not catch
			// it.
			throw new Exception("item not found");
		}

		/// <summary>
		/// Goal of this method is to add a new entry to the fields collection
		/// This fields entry has a name and calculation using this name and calculation
		/// appropriate commands are executed to parity undo
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AddCalculatedFieldButton_Click(object sender, RoutedEventArgs e)
		{
			GetNameControlPresenter getCalculationName;
			string calculationName = string.Empty;
			Field field = null;

			//	1. Prompt User for Calculation name
			bool continueLoop = true;
			// Repeats the name prompt until the field is added; any exception, for example from
			// adding a field with a used name, is shown and the prompt reopens.
			while (continueLoop)
			{
				// want to know if deriving from one of those two and will throw exceptions based on report item vs report link
				try
				{
					getCalculationName = new GetNameControlPresenter();
					ModalDialogHost host = new ModalDialogHost(true, getCalculationName);
					host.Owner = this._ownerWindow;
					//	if they did not hit ok = return;
					if (host.ShowDialog() == false)
					{
						return;
					}
					calculationName = getCalculationName.ObjectToBeReturned as string;
					//	Add a field - empty default gets modified and used in the
					this._rdlDataSetForTable.Fields.AddUsingDisplayName(
							calculationName,
							string.Empty,
							CommonResources.GetString("Designer.TextBoxDefaultText"));
					// Grab the instance that was created from above method call
					field = this._rdlDataSetForTable.Fields[this._rdlDataSetForTable.Fields.Count - 1];

					continueLoop = false;
				}
				catch (Exception ex)
				{
					MessageBoxTools.ShowOKMessage(ex.Message, MessageBoxTools.MessageBoxType.Information);
				}
			}

			//	Built in Expression Editor that we can set the default expression with
			//	handles undo of calculated field
			if (field != null)
			{
				string calculationLabel = CommonResources.GetString("Designer.TextBoxDefaultText");
				ExpressionEditorControl editor = new ExpressionEditorControl(
						calculationLabel,
						new CategoryList(this._rdlTable.OwnerReport.DataSets, null),
						field);
				editor.Owner = Window.GetWindow(this._view);
				//	user just presses cancel
				bool? result = editor.ShowDialog();
				// The placeholder is always removed, whether the editor was confirmed or
				// cancelled, and re-added with the edited expression only on OK; this assumes it
				// is still the last field.
				this._rdlDataSetForTable.Fields.RemoveAt(this._rdlDataSetForTable.Fields.Count - 1);
				if ((result.HasValue) && (result.Value))
				{
					this._rdlDataSetForTable.Fields.AddUsingDisplayName(
							calculationName,
							string.Empty,
							editor.ExpressionString);
				}
				this.RefreshListViews();
			}
		}

		private string PromptUserForCalculationName()
		{
			GetNameControlPresenter getCalculationName;
			string calculationName = string.Empty;
			bool continueLoop = true;
			while (continueLoop)
			{
				getCalculationName = new GetNameControlPresenter();
				ModalDialogHost host = new ModalDialogHost(true, getCalculationName);
				host.Owner = this._ownerWindow;

				//	if they did not hit ok
				if (host.ShowDialog() == false)
				{
					// Null signals that the user cancelled, as distinct from an entered name.
					return null;
				}
				calculationName = getCalculationName.ObjectToBeReturned as string;

				Report report = this._rdlTable.OwnerReport;
				// Only names not already used by a report parameter are accepted; otherwise the
				// user is told and asked again.
				if (!report.IsNameUsed(IdentifiableKeyType.Name, IdentifiableElementType.ReportParameter, calculationName))
				{
					continueLoop = false;
				}
				else
				{
					MessageBoxTools.ShowOKMessage(
							string.Format(CommonResources.GetString("UIControl.Error.TableDetailsControlPresenter.NameUsed"),
								calculationName),
							MessageBoxTools.MessageBoxType.Information);
				}
			}
			return calculationName;
		}

		/// <summary>
		/// Open up expression editor to find out details for that field
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BrowseFieldValuesButton_Click(object sender, RoutedEventArgs e)
		{
			var tableCell = (TableCell)this._view._selectedFieldsListView.SelectedItem;
			var textbox = tableCell.ReportItem as Textbox;
			if (textbox != null)
			{
				string fieldName;
				// Only cells added through this panel have a map entry; without one there is no
				// field to look up and nothing is shown.
				if (textbox.DisplayName == null || !this._textboxDisplayNameToFieldNameMap.TryGetValue(textbox.DisplayName, out fieldName))
				{
					return;
				}
				var field = this._rdlDataSetForTable.Fields[fieldName];
				if (field != null)
				{
					try
					{
						// Sample data retrieval may fail; the error is shown to the user instead
						// of being thrown out of the handler.
						var table = field.GetSampleData();
						if (table != null)
						{
							SampleValueBrowseControlPresenter p = new SampleValueBrowseControlPresenter(fieldName, table);
							var host =
									new ModalDialogHost(true, p)
									{
										IsCancelButtonEnabled = false,
										IsCancelButtonVisible = false,
										MaxHeight = 300,
										MinHeight = 300,
										MinWidth = 200,
										Owner = this._ownerWindow,
									};
							host.ShowDialog();
						}
					}
					catch (Exception ex)
					{
						MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Information);
					}
				}
			}
		}

		/// <summary>
		/// Assign the context menu to each one of the selected fields listview items so when each item or items are selected and the user
		/// right mouse clicks, the context menu will appear.  Other ways of handling this are either too complicated (multi source binding) or
		/// have more code (add event handlers for manipulation, etc)
		/// 
		/// Also, no need to unsubscribe from the event because it doesn't do it...
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SelectedFieldsListViewChanged(object sender, EventArgs e)
		{
			if (this._view._selectedFieldsListView.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
			{
				for (int i = 0; i < this._view._selectedFieldsListView.Items.Count; i++)
				{
					ListViewItem item = this._view._selectedFieldsListView.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
					if (item != null)
					{
						item.ContextMenu = new TableDetailContextMenu(this._view._selectedFieldsListView, this._cmdMgr);
					}
				}
			}
		}
		#endregion

		#region Move Selected Fields

		/// <summary>
		/// MOVE SELECTED FIELDS Swap
		/// </summary>
		/// <param name="srcIndex"></param>
		/// <param name="destIndex"></param>
		private void MoveFields(int srcIndex, int destIndex)
		{

			// Swapping a cell with itself would be a useless undo entry, so it is skipped.
			if (srcIndex == destIndex)
			{
				return;
			}

			TableCell tableCellSrc = this._rdlTable.Details.TableRows[this._targetRow].TableCells[srcIndex];
			TableCell tableCellDest = this._rdlTable.Details.TableRows[this._targetRow].TableCells[destIndex];

			//	Both Table Cells are not Empty then we can do the swap action
			if (tableCellSrc != null && tableCellDest != null)
			{
				// Goes through the command manager so the swap can be undone.
				IUndoableCommand cmd = new TableSwapCellCommand(this._rdlTable.Details.TableRows[this._targetRow], tableCellSrc, tableCellDest);
				if (cmd != null)
				{
					this._cmdMgr.DoCommand(cmd);
				}
			}
		}

		/// <summary>
		/// Refreshes both list views so that their filters are applied again
		/// </summary>
		private void RefreshListViews()
		{
			// Refresh re-runs both filters; needed after every change to the row or fields, since
			// the filters depend on the row's cells and the mapping.
			if (this._view._availableFieldsListView.ItemsSource is ICollectionView)
			{
				(this._view._availableFieldsListView.ItemsSource as ICollectionView).Refresh();
			}
			if (this._view._selectedFieldsListView.ItemsSource is ICollectionView)
			{
				(this._view._selectedFieldsListView.ItemsSource as ICollectionView).Refresh();
			}
		}
		#endregion

		#region Member Variables

		private static ILogger Logger = BusinessLayer.SDK.GetLogger(typeof(TableDetailsControlPresenter));

		/// <summary>
		/// View of the presented instance.
		/// </summary>
		private TableDetailsControl _view;

		private Table _rdlTable;
		private Window _ownerWindow;
		private DataSet _rdlDataSetForTable;
		private ICommandManager _cmdMgr;
		/// <summary>
		/// Never assigned, so it stays 0 and every operation works on the first details row.
		/// </summary>
		private int _targetRow;
		private readonly SortedList<int, string> _sortedList = new SortedList<int, string>();
		IDictionary<string, string> _textboxDisplayNameToFieldNameMap;
		#endregion
	}
}
