using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Collections;

using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer.DataAccess.Sql;
using TorriRa.BusinessLayer.DataAccess.Schema;
using TorriRa.Common;
using TorriRa.UI.Appearance;
using TorriRa.UI.Controls.Internals;
using TorriRa.UI.Controls.Primatives;
using TorriRa.UI.Templates;
using TorriRa.UI.WizardPanes.QueryBuilder;
using TorriRa.RDL;
using DataRow = System.Data.DataRow;
using Table = TorriRa.BusinessLayer.DataAccess.Sql.Table;
using Parameter = TorriRa.BusinessLayer.DataAccess.Sql.Parameter;

namespace TorriRa.UI.Controls
{
	/// <summary>
	/// Implements the Presenter aspects of the QueryBuilder.  See the MVC pattern.
	/// </summary>
	internal sealed class DatasourceContentSelectorPresenter : IControlPresenter, IDisposable
	{
		public event EventHandler DatasetNameChanged;
		
		public event EventHandler FilteredFieldsChanged;

		private DataSource							_dataSource;
		private SchemaProvider						_schemaProvider;
		private DatasourceContentSelector			_view;

		private Dictionary<DataTable, string>	_tableColumnsToSchema = new Dictionary<DataTable, string>();
		private Dictionary<ParameterQueryDataRow, DataTable> _parametersToTableSchema = new Dictionary<ParameterQueryDataRow, DataTable>();
		private TreeViewDelayLoadChildren			_dbTree;
		private QueryBuilderStatefulData			_queryBuilderData;
		private EnumerableObservableCollection<DataColumn> _selectedFields = new EnumerableObservableCollection<DataColumn>();
		private ObservableCollection<DataColumn>	_filteredFields = new ObservableCollection<DataColumn>();
		private ObservableCollection<object>		_dbViews;
		private ObservableCollection<object>		_dbTables;
		private readonly DataRowComparer _dataRowSorter = new DataRowComparer();
		private readonly ParameterQueryDataRowComparer _spDataRowSorter = new ParameterQueryDataRowComparer();
		private TreeViewItem						_storedProceduresNode;
		private TreeViewItem						_tableFunctionsNode;
		private TreeViewItem						_tablesNode;
		private TreeViewItem						_viewsNode;
		private TreeViewItem						_activeParameterQueryDataRow;
		
		//there are three possible types of SQL queries that can be defined using this control:
		//the user can either create a plain selection of table and columns to create the metadata (result set schema)
		//or the user can get the schema (result set) by supplying input parameters to a SP, a TVF or both of them
		private enum QueryType
		{
			EnableAll,
			NonStoredProcedureQuery,
			StoredProcedures,
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DatasourceContentSelectorPresenter"/> class for the
		/// specified DbDataSourceElement.
		/// </summary>
		internal DatasourceContentSelectorPresenter(DataSource dataSource)
		{
			if (null == dataSource)
			{
				throw new ArgumentNullException();
			}

			_dataSource = dataSource;

			// Obtain a SchemaProvider once and reuse it for the lifetime of this presenter instance.
			// GetSchemaProvider() is typically backed by a DataConnection that must only be opened one time
			// and shared across all Sql operation on this DataSource, for performance reasons.
			// The corresponding data connection will be automatically closed when the Report document is closed.
			//
			_schemaProvider = _dataSource.DbDataProvider.GetSchemaProvider();

			_queryBuilderData = new QueryBuilderStatefulData(null);
			_queryBuilderData.DataSource = _dataSource;

			_filteredFields.CollectionChanged += new NotifyCollectionChangedEventHandler(filteredFields_CollectionChanged);

			_view = new DatasourceContentSelector();
			_view.SetUpdateItemIsCheckedCallback(new UpdateItemIsCheckedCallback(HandleSetIsItemChecked));
			_view.EditParameterQueryClick += new RoutedEventHandler(_view_EditParameterClick);
			_view.ParameterQueryTypeItemContextMenuOpen += new RoutedEventHandler(_view_TableFunctionsTypeItemContextMenuOpen);
			_view.CreatingItemAlias += new EventHandler(_view_CreatingItemAlias);

			_dbTree = new TreeViewDelayLoadChildren(LoadItemChildren, HandleGetItemInfo);
			
			_dbTree.ItemTemplateSelector = new DatasourceContentTemplateSelector(_view);

			_dbTree.SelectedItems.CollectionChanged += new NotifyCollectionChangedEventHandler(SelectedItems_CollectionChanged);
			// The four QueryDataType groups are the roots. HandleGetItemInfo makes them
			// uncheckable.
			_dbTree.ItemsSource = QueryDataType.GetAllTypes();
			_dbTree.Loaded += TreeViewControlLoaded;
			_view._treeContainer.Content = _dbTree;

			_view._txtDatasetName.Text = _dataSource.OwnerReport.DefaultName(IdentifiableKeyType.Name,
																			 IdentifiableElementType.DataSet,
																			 CommonResources.FormatString("Designer.Dataset.DefaultNameFmt", _dataSource.DisplayName));
			// The handler is attached after the default name is set, so the initial name does not
			// raise DatasetNameChanged.
			_view._txtDatasetName.TextChanged += _txtDatasetName_TextChanged;
		}

		public string DatasetName
		{
			get { return _view._txtDatasetName.Text; }
		}

		public DataSource DataSource
		{
			get { return _dataSource; }
		}

		public bool IsStoredProcedureSelected
		{
			get { return _activeParameterQueryDataRow != null; }
		}

		public IObservableEnumerableWithCount<DataColumn> SelectedFields
		{
			get
			{
				return _selectedFields;
			}
		}

		/// <summary>
		/// Returns true when every selected column belongs to the same DataTable. No selection
		/// gives false, and exactly one column gives true.
		/// </summary>
		internal bool IsSelectionOnSingleIntermediateNode()
		{
			if (SelectedFields.Count <= 0)
			{
				return false;
			}
			else if (SelectedFields.Count == 1)
			{
				return true;
			}
			else
			{
				DataTable tempDataTable = null;

				foreach (DataColumn dataColumn in SelectedFields)
				{
					if (tempDataTable == null)
					{
						tempDataTable = dataColumn.Table;
					}
					else if (tempDataTable != dataColumn.Table)
					{
						return false;
					}
				}

				return true;
			}
		}

		/// <summary>
		/// The row must have table_schema and table_name columns. A missing column throws inside
		/// the try and yields false.
		/// </summary>
		internal static bool TryGetTableNameAndSchema(DataRow dataRow, out string tableName, out string tableSchema)
		{
			try
			{
				tableSchema = dataRow["table_schema"].ToString();
				tableName = dataRow["table_name"].ToString();
				return true;
			}
			catch
			{
				tableSchema = null;
				tableName = null;
				return false;
			}
		}

		internal static bool TryGetTableNameAndSchema(object tableInfo, out string tableName, out string tableSchema)
		{
			DataRow dataRow = tableInfo as DataRow;

			if (dataRow != null)
			{
				return TryGetTableNameAndSchema(dataRow, out tableName, out tableSchema);
			}
			else
			{
				ClonedDataTable clonedDataTable = tableInfo as ClonedDataTable;
				if (clonedDataTable != null)
				{
					// For a clone, the name returned is the alias, not the original table name.
					tableName = clonedDataTable.ClonedTable.TableName;
					tableSchema = clonedDataTable.OriginalTableInfo["table_schema"].ToString();
					return true;
				}
			}

			tableName = null;
			tableSchema = null;
			return false;
		}

		internal bool TryGetTableSchemaNames(DataTable dataTable, out string tableName, out string tableSchema, out string tableAlias)
		{
			tableName = null;
			tableAlias = null;

			try
			{
				//1. is this DataTable used in one of the Stored Procedures node?
				if (_tableColumnsToSchema.TryGetValue(dataTable, out tableSchema))
				{
					tableName = dataTable.TableName;
					tableAlias = null;
					return true;
				}

				//2. is this DataTable used in one of the Tables or Views nodes?
				return FindTableNameSchemaInList(dataTable, ref tableName, ref tableSchema, ref tableAlias, _dbTables) ||
					   FindTableNameSchemaInList(dataTable, ref tableName, ref tableSchema, ref tableAlias, _dbViews);
			}
			catch
			{
			}

			tableSchema = null;
			return false;
		}

		private static bool FindTableNameSchemaInList(DataTable dataTable, ref string tableName, ref string tableSchema, ref string tableAlias, IEnumerable list)
		{
			if (list != null)
			{
				foreach (object o in list)
				{
					ClonedDataTable clonedDataTable = o as ClonedDataTable;
					if (clonedDataTable != null &&
						object.ReferenceEquals(clonedDataTable.ClonedTable, dataTable))
					{
						tableSchema = clonedDataTable.OriginalTableInfo["table_schema"].ToString();
						tableName = clonedDataTable.OriginalTableInfo["table_name"].ToString();
						tableAlias = clonedDataTable.ClonedTable.TableName;
						return true;
					}
				}
			}

			return false;
		}

		private bool TryGetTableToParamters(DataTable dataTable, out ParameterQueryDataRow parameterQueryRow)
		{
			// ContainsValue rules out a missing table before the linear search for its key.
			if (_parametersToTableSchema.ContainsValue(dataTable))
			{
				foreach (KeyValuePair<ParameterQueryDataRow, DataTable> pair in _parametersToTableSchema)
				{
					if (object.ReferenceEquals(pair.Value, dataTable))
					{
						parameterQueryRow = pair.Key;
						return true;
					}
				}
			}

			parameterQueryRow = null;
			return false;
		}

		internal static bool TryGetColumnName(DataColumn dataColumn, out string columnName)
		{
			try
			{
				//we cannot use here clonedDataTable.OriginalTableInfo["column_name"].ToString() - it is returning the alias and not the original column name
				columnName = dataColumn.ColumnName;
				return true;
			}
			catch
			{
				columnName = null;
				return false;
			}
		}

		public void GenerateSqlQuery(out string sqlQuery, out CommandType queryCommandType, bool doAutoJoin)
		{
			// The command type is always Text, even when the builder holds a stored procedure.
			sqlQuery = SetupSqlBuilder(doAutoJoin).ToString();
			//for the moment we are not sending any stored procedure execution queries
			queryCommandType = CommandType.Text;
		}

		public SqlBuilder SetupSqlBuilder(bool doAutoJoin)
		{
			SqlProvider sqlProvider = _dataSource.DbDataProvider.GetSqlProvider();
			SqlBuilder sqlBuilder = sqlProvider.GetSqlBuilder();

			// The builder starts empty, so nothing left from earlier use goes into this query.
			sqlBuilder.Clear();

			SetupSqlBuilderCore(sqlBuilder);

			if (doAutoJoin)
			{
				sqlBuilder.AutoJoin(_schemaProvider);
			}

			return sqlBuilder;
		}

		/// <summary>
		/// Tables and parameters are rebuilt from the current selection. Relations are kept as they
		/// are unless updateRelations is true.
		/// </summary>
		public void SetupSqlBuilderTablesAndParameters(SqlBuilder sqlBuilder, bool updateRelations)
		{
			sqlBuilder.Tables.Clear();
			sqlBuilder.Parameters.Clear();
			SetupSqlBuilderCore(sqlBuilder);

			if (updateRelations)
			{
				UpdateSqlBuilderRelations(sqlBuilder);
			}
		}

		/// <summary>
		/// A tree node represents parameter query row. It need to be linked to a table schema
		/// so that the fields of the active node to be generated. Also every DataColumn generated needs to point the
		/// this ParameterQueryDataRow.
		/// </summary>
		/// <param name="row"></param>
		/// <param name="dataColumnCollection"></param>
		private void BindDataColumnsToParameterQueryDataRow(ParameterQueryDataRow row, out DataColumnCollection dataColumnCollection)
		{
			//if previously the user supplied the needed parameters:
			//0. ParameterQueryDataRow exits in _parametersToTableSchema if user supplied the parameters
			//1. unlink the parameter from the previously generated table schema
			//2. link the parameter to the new table schema
			if (row.DataTable != null)
			{
				// The first bind records the row-to-table mapping. A rebind first removes the
				// previous schema table from _tableColumnsToSchema, so each procedure or function
				// row maps to only one schema table.
				if (!_parametersToTableSchema.ContainsKey(row))
				{
					_parametersToTableSchema.Add(row, row.DataTable);
				}
				else
				{
					if (_parametersToTableSchema[row] != null)
					{
						_tableColumnsToSchema.Remove(_parametersToTableSchema[row]);							
					}

					_parametersToTableSchema[row] = row.DataTable;
				}

				// row[1] is the schema value that is also passed as the first argument to the
				// parameter lookups. Dictionary.Add throws if this DataTable is already a key, so
				// callers only bind a table that is not yet mapped to any row.
				_tableColumnsToSchema.Add(row.DataTable, row[1].ToString());
				dataColumnCollection = row.DataTable.Columns;
			}
			else
			{
				if (_parametersToTableSchema.ContainsKey(row))
				{
					if (_parametersToTableSchema[row] != null)
					{
						_tableColumnsToSchema.Remove(_parametersToTableSchema[row]);
						_parametersToTableSchema[row] = row.DataTable;
					}
				}

				dataColumnCollection = null;
			}
		}

		/// <summary>
		/// Despite the name, EnableAll turns everything back on. A table, view or table function
		/// selection disables only the stored procedure group, so those can be combined. A stored
		/// procedure selection disables every other group. The group nodes are assigned in
		/// TreeViewControlLoaded, so this must not run before the tree has loaded.
		/// </summary>
		private void DisableQueryTypes(QueryType type)
		{
			const bool disabled = false;
			const bool enabled = true;

			switch (type)
			{
				case QueryType.NonStoredProcedureQuery:
					_storedProceduresNode.IsEnabled = disabled;
					break;

				case QueryType.StoredProcedures:
					_tableFunctionsNode.IsEnabled = disabled;
					_tablesNode.IsEnabled = disabled;
					_viewsNode.IsEnabled = disabled;
					break;

				case QueryType.EnableAll:
				default:
					_storedProceduresNode.IsEnabled = enabled;
					_tableFunctionsNode.IsEnabled = enabled;
					_tablesNode.IsEnabled = enabled;
					_viewsNode.IsEnabled = enabled;
					break;
			}
		}

		/// <summary>
		/// A null argument re-enables the siblings of the active procedure and clears the active
		/// state. A non-null argument has an effect only while no procedure is active, so the first
		/// procedure chosen stays the active one.
		/// </summary>
		private void DisableSiblingParameterQueryTypes(TreeViewItem dataRow)
		{
			const bool disabled = false;
			const bool enabled = true;

			if (dataRow == null && _activeParameterQueryDataRow != null)
			{
				for (int i = 0; i < _activeParameterQueryDataRow.Items.Count; i++)
				{
					((TreeViewItem)_activeParameterQueryDataRow.ItemContainerGenerator.ContainerFromIndex(i)).IsEnabled = enabled;
				}

				_activeParameterQueryDataRow = null;
			}
			else if (_activeParameterQueryDataRow == null && dataRow != null)
			{
				// The field stores the parent group node, not the chosen procedure item.
				// IsStoredProcedureSelected depends only on it being non-null.
				_activeParameterQueryDataRow = (ItemsControl.ItemsControlFromItemContainer(dataRow) as TreeViewItem);
				for (int i = 0; i < _activeParameterQueryDataRow.Items.Count; i++)
				{
					TreeViewItem uiRow = (_activeParameterQueryDataRow.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem);
					if (!object.ReferenceEquals(dataRow, uiRow))
					{
						uiRow.IsEnabled = disabled;
					}
				}
			}
		}

		//opens the parameter prompt control & resolve the DataTable holding the stored procedure's result set schema
		private DataTable DisplayStoredProcedureParameterPromptControl(ParameterQueryDataRow row)
		{
			StoredProcedureParameterPromptControlPresenter spParametersPromptControl = new StoredProcedureParameterPromptControlPresenter(
																			row.ParametersList,
																			row.DataTable,
																			row.DbCommand,
																			row.QueryDataType,
																			_schemaProvider);

			ModalDialogHost modalDialogHost = new ModalDialogHost(true, spParametersPromptControl);
			modalDialogHost.Owner = Window.GetWindow(_view);
			modalDialogHost.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			modalDialogHost.ShowDialog();

			return (DataTable) spParametersPromptControl.ObjectToBeReturned;
		}

		private void HandleGetItemInfo(object item, out bool isCheckable)
		{
			isCheckable = !(item is QueryDataType);
		}

		/// <summary>
		/// An itemChildrenSource that is not null means the node is already populated. Setting
		/// continueStateChange to false cancels the pending check or expand. Any exception is shown
		/// to the user and also cancels the change.
		/// </summary>
		private void LoadItemChildren(object item, ref IEnumerable itemChildrenSource, out bool continueStateChange)
		{
			continueStateChange = true;

			if (itemChildrenSource != null)
			{
				//the item is already populated - do not bother loading them again
				return;
			}

			try
			{
				if (item is QueryDataType)
				{
					if (object.ReferenceEquals(item, QueryDataType.Tables))
					{
						DataRowCollection dataRowCollection = _schemaProvider.GetTables().Rows;
						List<DataRow> rows = new List<DataRow>(dataRowCollection.Count);

						foreach (DataRow row in dataRowCollection)
						{
							rows.Add(row);
						}

						// The rows are copied into a list because DataRowCollection cannot be
						// sorted. The result is kept in an ObservableCollection so that aliased
						// clones inserted later appear in the tree.
						rows.Sort(_dataRowSorter);

						itemChildrenSource = _dbTables = new ObservableCollection<object>();
						foreach (DataRow row in rows)
						{
							_dbTables.Add(row);
						}

						rows.Clear();
					}
					else if (object.ReferenceEquals(item, QueryDataType.Views))
					{
						DataRowCollection dataRowCollection = _schemaProvider.GetViews().Rows;
						List<DataRow> rows = new List<DataRow>(dataRowCollection.Count);

						foreach (DataRow row in dataRowCollection)
						{
							rows.Add(row);
						}

						rows.Sort(_dataRowSorter);

						itemChildrenSource = _dbViews = new ObservableCollection<object>();
						foreach (DataRow row in rows)
						{
							_dbViews.Add(row);
						}

						rows.Clear();
					}
					//parameter based
					else if (object.ReferenceEquals(item, QueryDataType.StoredProcedures))
					{
						DataRowCollection dataRowCollection = _schemaProvider.GetProcedures().Rows;
						List<ParameterQueryDataRow> rows = new List<ParameterQueryDataRow>(dataRowCollection.Count);
						foreach (DataRow row in dataRowCollection)
						{
							rows.Add(new ParameterQueryDataRow(row, QueryDataType.StoredProcedures));
						}
						
						rows.Sort(_spDataRowSorter);
						itemChildrenSource = rows;
					}
					else if (object.ReferenceEquals(item, QueryDataType.TableFunctions))
					{
						DataRowCollection dataRowCollection = _schemaProvider.GetTableValuedFunctions().Rows;
						List<ParameterQueryDataRow> rows = new List<ParameterQueryDataRow>(dataRowCollection.Count);
						foreach (DataRow row in dataRowCollection)
						{
							rows.Add(new ParameterQueryDataRow(row, QueryDataType.TableFunctions));
						}

						rows.Sort(_spDataRowSorter);
						itemChildrenSource = rows;
					}
				}
				else if (item is DataRow)
				{
					DataRow tableInfo = (DataRow)item;

					string tableType = tableInfo.Table.TableName;
					if (StringComparer.InvariantCultureIgnoreCase.Equals(tableType, SqlClientMetaDataCollectionNames.Tables) ||
						StringComparer.InvariantCultureIgnoreCase.Equals(tableType, SqlClientMetaDataCollectionNames.Views))
					{
						string tableName;
						string tableSchema;
						if (TryGetTableNameAndSchema(tableInfo, out tableName, out tableSchema))
						{
							DataTable tableSchemaInfo = _schemaProvider.GetTableSchema(tableSchema, tableName);
							// The schema is recorded here so TryGetTableSchemaNames can resolve
							// the columns' table. Dispose also disposes every key in this map.
							_tableColumnsToSchema.Add(tableSchemaInfo, tableSchema);
							itemChildrenSource = tableSchemaInfo.Columns;
						}
					}
				}
				else
				{
					ParameterQueryDataRow parameterQueryRow = item as ParameterQueryDataRow;

					if (parameterQueryRow != null)
					{
						//0. check and initialize DbCommand entry
						if (parameterQueryRow.DbCommand == null)
						{
							if (parameterQueryRow.QueryDataType == QueryDataType.StoredProcedures)
							{
								parameterQueryRow.DbCommand = _schemaProvider.GetStoredProcedureParameters(parameterQueryRow[1].ToString(), parameterQueryRow[2].ToString());
							}
							else
							{
								parameterQueryRow.DbCommand = _schemaProvider.GetTableValuedFunctionParameters(parameterQueryRow[1].ToString(), parameterQueryRow[2].ToString());
							}
						}

						//1. try to get table schema for the stored procedure that was selected
						//1a. get the input columns and ask the user to set their required values (which will be used to get the result set schema) 
						if (parameterQueryRow.DataTable == null)
						{
							if (parameterQueryRow.HasInputParameters)
							{
								parameterQueryRow.DataTable = DisplayStoredProcedureParameterPromptControl(parameterQueryRow);
							}
							else
							{
								//1b. if the SP/TVF has no input parameters try to get its schema
								parameterQueryRow.DataTable = parameterQueryRow.QueryDataType == QueryDataType.TableFunctions
																		? _schemaProvider.GetTableValuedFunctionSchema(parameterQueryRow.DbCommand)
																		: _schemaProvider.GetStoredProcedureSchema(parameterQueryRow.DbCommand);
							}
						}

						// A schema table already bound to a row is not bound again. That path
						// falls through to the else branch, which cancels the change.
						if (parameterQueryRow.DataTable != null && !_parametersToTableSchema.ContainsValue(parameterQueryRow.DataTable))
						{
							DataColumnCollection dataColumnCollection;
							BindDataColumnsToParameterQueryDataRow(parameterQueryRow, out dataColumnCollection);
							if (dataColumnCollection != null)
							{
								if (dataColumnCollection.Count > 0)
								{
									itemChildrenSource = dataColumnCollection;
								}
								else
								{
									// A procedure or function that returns no columns cannot
									// supply fields, so the check or expand is cancelled after the
									// message.
									MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.QueryBuilder.StoredProcedureNoFieldMessage"), MessageBoxTools.MessageBoxType.Information);
									continueStateChange = false;
								}
							}
							else
							{
								continueStateChange = false;
							}
						}
						else
						{
							//inform user that no fields are associated with the selected stored procedure
							if (parameterQueryRow.DataTable != null && parameterQueryRow.DataTable.Columns.Count < 1)
							{
								MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.QueryBuilder.StoredProcedureNoFieldMessage"), MessageBoxTools.MessageBoxType.Information);
							}

							continueStateChange = false;
						}
					}
					else
					{
						ClonedDataTable tableInfo = item as ClonedDataTable;

						if (tableInfo != null)
						{
							//tableInfo.ClonedTable has all the column info.  Use that
							itemChildrenSource = tableInfo.ClonedTable.Columns;
						}

						//else: we have some kind of unknown item - we are not supposed to reach this point.
					}
				}
			}
			catch (Exception ex)
			{
				MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
				continueStateChange = false;
			}
		}

		private void SetupSqlBuilderCore(SqlBuilder sqlBuilder)
		{
			//first get a list containing only the DataTable instances (there can be columns from the same DataTable)
			List<DataTable> dataTables = new List<DataTable>();
			// Tables are processed in the order their first selected column appears, and each
			// DataTable is processed only once.
			foreach (DataColumn dataColumn in _selectedFields)
			{
				if (!dataTables.Contains(dataColumn.Table))
				{
					dataTables.Add(dataColumn.Table);
				}
			}

			//second start building the queries and the parameters
			foreach (DataTable dataTable in dataTables)
			{
				//get the table full (schema\name) and possible alias
				string tableName;
				string tableSchema;
				string tableAlias;
				if (TryGetTableSchemaNames(dataTable, out tableName, out tableSchema, out tableAlias))
				{
					Table sqlBuilderTable;

					//1. update SqlBuilder tables
					ParameterQueryDataRow parameterQueryRow;
					if (TryGetTableToParamters(dataTable, out parameterQueryRow))
					{
						if (parameterQueryRow.QueryDataType == QueryDataType.TableFunctions)
						{
							TableValuedFunction tvf = sqlBuilder.Tables.AddTableValuedFunction(tableSchema, tableName);
							tvf.Parameters = parameterQueryRow.DbCommand.Parameters;
							sqlBuilderTable = tvf;
						}
						else
						{
							StoredProcedure spTable = sqlBuilder.Tables.AddStoredProcedure(tableSchema, tableName);
							spTable.Parameters = parameterQueryRow.DbCommand.Parameters;
							sqlBuilderTable = spTable;
						}
					}
					else
					{
						sqlBuilderTable = sqlBuilder.Tables.Add(tableSchema, tableName, tableAlias);
					}

					//2. update SqlBuilder fields
					foreach (DataColumn dataColumn in dataTable.Columns)
					{
						TableField sqlBuilderTableField = sqlBuilderTable.Fields.Add(dataColumn);

						//if this is in the SELECT list...
						sqlBuilderTableField.InSelectList = _selectedFields.Contains(dataColumn);

						//...then add it to the query parameters if needed
						if (sqlBuilderTableField.InSelectList && _filteredFields.Contains(dataColumn))
						{
							Parameter param = sqlBuilder.Parameters[sqlBuilderTableField];
							if (param == null)
							{
								sqlBuilder.Parameters.Add(sqlBuilderTableField, RelationType.Equal, sqlBuilderTableField.Name);
							}
						}
					}
				}
			}
		}

		private void UpdateSqlBuilderRelations(SqlBuilder sqlBuilder)
		{
			// Copy before Clear, because Clear empties the same collection. A null copy means
			// there was nothing to restore.
			List<TableRelation> oldRelations = sqlBuilder.Relations.Count > 0 ? new List<TableRelation>(sqlBuilder.Relations) : null;
			sqlBuilder.Relations.Clear();
			sqlBuilder.AutoJoin(_schemaProvider);

			if (oldRelations != null)
			{
				int oldRelationsSearchIndex = sqlBuilder.Relations.Count - 1;

				foreach (TableRelation oldRelation in oldRelations)
				{
					Table fromTable = null;
					Table toTable = null;

					// Tables are matched by schema and name. An old relation whose tables are no
					// longer selected is silently dropped.
					fromTable = sqlBuilder.Tables[oldRelation.FromTable.Schema, oldRelation.FromTable.Name];
					if (fromTable != null)
					{
						toTable = sqlBuilder.Tables[oldRelation.ToTable.Schema, oldRelation.ToTable.Name];
						if (toTable != null)
						{
							// The search covers only indexes 0 through the last relation that
							// AutoJoin just produced. The index is captured before the loop, so
							// relations re-added by this loop are not matched again. When AutoJoin
							// produced no relations, the index is -1 and every old relation whose
							// tables still exist is recreated.
							TableRelation newRelation = oldRelationsSearchIndex < 0 ? null : FindRelation(sqlBuilder, oldRelation.FromTable, oldRelation.ToTable, 0, oldRelationsSearchIndex);
							if (newRelation == null)
							{
								//if no automatically created relation was identified from the old relation
								//by joining the involved tables - create a new one
								newRelation = sqlBuilder.Relations.Add(null, fromTable, toTable, oldRelation.JoinType);
							}
							else if (SqlTableComparer.AreTablesEqual(newRelation.FromTable, oldRelation.ToTable))
							{
								//join the involved tables - notice the inverted parameter order
								//if the tables are in the same order - everything is just fine.
								//if the order is inverted remove the newRelation & create a new one
								//the correct FromTable - ToTable tables must be also applied to the links
								sqlBuilder.Relations.Remove(newRelation);
								newRelation = sqlBuilder.Relations.Add(null, fromTable, toTable, oldRelation.JoinType);
							}

							//remove the links automatically created by the sqlBuilder "generative" mechanism
							newRelation.Links.Clear();

							//let's start adding links
							foreach (LinkPair oldField in oldRelation.Links)
							{
								newRelation.Links.Add(FindFieldByName(fromTable, oldField.FromField.Name), FindFieldByName(toTable, oldField.ToField.Name));
							}
						}
					}
				}
			}
		}

		//the relation we are looking for can be even inverted (i.e. newRelation.FromTable equals oldRelation.ToTable and newRelation.ToTable equals oldRelation.FromTable)
		private static TableRelation FindRelation(SqlBuilder sqlBuilder, Table table1, Table table2, int checkFromIndex, int checkToIndex)
		{
			for (int i = checkFromIndex; i <= checkToIndex; i++)
			{
				TableRelation relation = sqlBuilder.Relations[i];
				if (SqlTableComparer.AreTablesEqual(table1, relation.FromTable) && SqlTableComparer.AreTablesEqual(table2, relation.ToTable) ||
					SqlTableComparer.AreTablesEqual(table2, relation.FromTable) && SqlTableComparer.AreTablesEqual(table1, relation.ToTable))
				{
					return relation;
				}
			}

			return null;
		}

		//this method doesn't do any validation checks because they are expected to be done before actually invoking this method
		private static TableField FindFieldByName(Table table, string fieldName)
		{
			foreach (TableField field in table.Fields.Values)
			{
				if (field.Name == fieldName)
				{
					return field;
				}
			}

			//this line should never be executed
			throw new KeyNotFoundException("field name = \"" + fieldName + "\"");
		}

		private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					foreach (TreeViewItem uiItem in e.NewItems)
					{
						object item = uiItem.Header;
						if (item is DataRow || item is ClonedDataTable)
						{
							//1. Check if this node has subnodes - generate columns if no subnodes are present
							bool continueStateChange = true;
							IEnumerable itemChildrenSource = uiItem.ItemsSource;
							LoadItemChildren(item, ref itemChildrenSource, out continueStateChange);

							if (continueStateChange)
							{
								//2. Disable stored procedure selection for a non stored procedure query type
								DisableQueryTypes(QueryType.NonStoredProcedureQuery);

								//3. Let's include all fields
								uiItem.ItemsSource = itemChildrenSource;

								if (itemChildrenSource != null)
								{
									foreach (DataColumn child in itemChildrenSource)
									{
										if (!_selectedFields.Contains(child))
										{
											_selectedFields.Add(child);
										}
									}
								}
							}
						}
						else
						{
							ParameterQueryDataRow parameterQueryRow = item as ParameterQueryDataRow;

							if (parameterQueryRow != null)
							{
								//1. Check if this node has subnodes - generate columns if no subnodes are present
								bool continueStateChange = true;
								IEnumerable itemChildrenSource = uiItem.ItemsSource;
								LoadItemChildren(item, ref itemChildrenSource, out continueStateChange);

								if (continueStateChange)
								{
									//2. Disable stored procedures for non stored procedures datasource selection criteria - and vice versa
									if (parameterQueryRow.QueryDataType == QueryDataType.StoredProcedures)
									{
										DisableQueryTypes(QueryType.StoredProcedures);
										DisableSiblingParameterQueryTypes(uiItem);
									}
									else
									{
										DisableQueryTypes(QueryType.NonStoredProcedureQuery);
									}

									//3. Include all fields
									uiItem.ItemsSource = itemChildrenSource;

									if (itemChildrenSource != null)
									{
										foreach (DataColumn child in itemChildrenSource)
										{
											if (!_selectedFields.Contains(child))
											{
												_selectedFields.Add(child);
											}
										}
									}
								}
							}
							else
							{
								DataColumn dataColumn = item as DataColumn;
								if (dataColumn != null)
								{
									TreeViewItem uiExpectedParentForDataColumn = ItemsControl.ItemsControlFromItemContainer(uiItem) as TreeViewItem;
									// The parent node's DataContext decides the query type.
									// Anything that is not a table, view or clone is cast as a
									// ParameterQueryDataRow, and any other type throws here.
									if (uiExpectedParentForDataColumn.DataContext is DataRow ||
										uiExpectedParentForDataColumn.DataContext is ClonedDataTable)
									{
										DisableQueryTypes(QueryType.NonStoredProcedureQuery);
									}
									else if (((ParameterQueryDataRow)uiExpectedParentForDataColumn.DataContext).QueryDataType == 
											 QueryDataType.StoredProcedures)
									{
										DisableQueryTypes(QueryType.StoredProcedures);
										DisableSiblingParameterQueryTypes(uiExpectedParentForDataColumn);
									}
									else
									{
										DisableQueryTypes(QueryType.NonStoredProcedureQuery);
									}

									if (!_selectedFields.Contains(dataColumn))
									{
										_selectedFields.Add(dataColumn);
									}
								}

								//else: we have some kind of unknown item - we are not supposed to reach this point.
							}
						}
					}
					break;

				case NotifyCollectionChangedAction.Remove:
					//we need to remove all the DataColumns for the items being removed
					foreach (TreeViewItem uiItem in e.OldItems)
					{
						object item = uiItem.Header;
						if (item is DataRow || item is ClonedDataTable)
						{
							if (uiItem.ItemsSource != null)
							{
								foreach (DataColumn child in uiItem.ItemsSource)
								{
									if (_selectedFields.Contains(child))
									{
										_selectedFields.Remove(child);
									}
								}
							}
						}
						else
						{
							ParameterQueryDataRow parameterQueryRow = item as ParameterQueryDataRow;
							if (parameterQueryRow != null)
							{
								if (uiItem.ItemsSource != null)
								{
									foreach (DataColumn child in uiItem.ItemsSource)
									{
										if (_selectedFields.Contains(child))
										{
											_selectedFields.Remove(child);
										}
									}
								}
							}
							else
							{
								DataColumn dataColumn = item as DataColumn;
								if (dataColumn != null)
								{
									if (_selectedFields.Contains(dataColumn))
									{
										_selectedFields.Remove(dataColumn);
									}
								}

								//else: we have some kind of unknown item - we are not supposed to reach this point,
							}
						}
					}

					//enable all query types if there are no selected fields
					if (_selectedFields.Count < 1)
					{
						DisableQueryTypes(QueryType.EnableAll);
						DisableSiblingParameterQueryTypes(null);
					}
					break;
			}
		}

		/// <summary>
		/// Group containers exist only once the tree has loaded. DisableQueryTypes depends on these
		/// fields.
		/// </summary>
		private void TreeViewControlLoaded(object sender, RoutedEventArgs e)
		{
			_storedProceduresNode = _dbTree.ItemContainerGenerator.ContainerFromItem(QueryDataType.StoredProcedures) as TreeViewItem;
			_tableFunctionsNode = _dbTree.ItemContainerGenerator.ContainerFromItem(QueryDataType.TableFunctions) as TreeViewItem;
			_tablesNode = _dbTree.ItemContainerGenerator.ContainerFromItem(QueryDataType.Tables) as TreeViewItem;
			_viewsNode = _dbTree.ItemContainerGenerator.ContainerFromItem(QueryDataType.Views) as TreeViewItem;
		}

		private void _txtDatasetName_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (DatasetNameChanged != null)
			{
				DatasetNameChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// This is a tri-state result for a column's filter box. null means the column is not
		/// selected and cannot be filtered, and true or false is its filter state. A null isChecked
		/// only queries the current state. Items that are not columns always get false.
		/// </summary>
		private bool? HandleSetIsItemChecked(object item, bool? isChecked)
		{
			DataColumn dbFieldDataContext = item as DataColumn;

			if (dbFieldDataContext == null)
			{
				return false;
			}
			else if (isChecked != null)
			{
				if (!_selectedFields.Contains(dbFieldDataContext))
				{
					//remove it if it was incorrectly added to the filtered items
					if (_filteredFields.Contains(dbFieldDataContext))
					{
						_filteredFields.Remove(dbFieldDataContext);
					}

					//if it's not in the _selectedItems and we try to set its IsChecked to something rather than null - forbid it
					return null;
				}
				else if (_filteredFields.Contains(dbFieldDataContext))
				{
					//if the user tries to uncheck it - remove it from the _filteredItems
					if (!isChecked.GetValueOrDefault())
					{
						_filteredFields.Remove(dbFieldDataContext);
						isChecked = false;
					}
				}
				else
				{
					//if the user tries to check it - add it to the _filteredItems
					if (isChecked.GetValueOrDefault())
					{
						_filteredFields.Add(dbFieldDataContext);
						isChecked = true;
					}
				}
			}

			if (!_selectedFields.Contains(dbFieldDataContext))
			{
				return null;
			}
			else
			{
				return _filteredFields.Contains(dbFieldDataContext);
			}
		}

		private void _view_EditParameterClick(object sender, RoutedEventArgs e)
		{
			MenuItem menuItem = (MenuItem)sender;
			ContentPresenter contentPresenter = menuItem.TemplatedParent as ContentPresenter;

			// Menu items not hosted in a ContentPresenter are ignored.
			if (contentPresenter != null)
			{
				ParameterQueryDataRow parameterQueryRow = contentPresenter.Content as ParameterQueryDataRow;
				TreeViewItem uiStoredProcedure = ((CheckableControl)contentPresenter.TemplatedParent).TemplatedParent as TreeViewItem;

				if (parameterQueryRow != null && uiStoredProcedure != null)
				{
					//1. get the table schema for the selected stored procedure again (user may have entered different parameter values) 
					parameterQueryRow.DataTable = DisplayStoredProcedureParameterPromptControl(parameterQueryRow);
					if (parameterQueryRow.DataTable != null && !_parametersToTableSchema.ContainsValue(parameterQueryRow.DataTable))
					{
						DataColumnCollection spDataColumnCollection;
						BindDataColumnsToParameterQueryDataRow(parameterQueryRow, out spDataColumnCollection);

						if (uiStoredProcedure.ItemsSource != null)
						{
							//clean previous hierarchies (save disposable resources)
							_dbTree.ResetNode(uiStoredProcedure);
						}

						if (spDataColumnCollection.Count > 0)
						{
							uiStoredProcedure.ItemsSource = spDataColumnCollection;
						}
						else
						{
							//inform user that no fields are associated with the selected stored procedure
							MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.QueryBuilder.StoredProcedureNoFieldMessage"), MessageBoxTools.MessageBoxType.Information);
						}

						//catch the user's attention that no fields have been generated
						if (spDataColumnCollection == null || spDataColumnCollection.Count < 1)
						{
							uiStoredProcedure.IsExpanded = false;
						}
					}
				}
			}
		}

		private void _view_TableFunctionsTypeItemContextMenuOpen(object sender, RoutedEventArgs e)
		{
			//1. retrieve the row containing the parameter query to the stored procedure or TVF
			FrameworkElement elem = (FrameworkElement)sender;
			ContextMenu cmenu = elem.ContextMenu;
			MenuItem menuItem = (MenuItem)cmenu.Items[0];
			
			ContentPresenter contentPresenter = (ContentPresenter)menuItem.TemplatedParent;
			ParameterQueryDataRow parameterQueryRow = contentPresenter.DataContext as ParameterQueryDataRow;
			if (parameterQueryRow != null)
			{
				//2. construct the DbCommand object if needed
				if (parameterQueryRow.DbCommand == null)
				{
					if (parameterQueryRow.QueryDataType == QueryDataType.StoredProcedures)
					{
						parameterQueryRow.DbCommand = _schemaProvider.GetStoredProcedureParameters(parameterQueryRow[1].ToString(), parameterQueryRow[2].ToString());
					}
					else
					{
						parameterQueryRow.DbCommand = _schemaProvider.GetTableValuedFunctionParameters(parameterQueryRow[1].ToString(), parameterQueryRow[2].ToString());
					}
				}

				//3. enable the context menu entry if the SP or TVF instance has input parameters
				menuItem.IsEnabled = parameterQueryRow.HasInputParameters;
			}
		}

		private void _view_CreatingItemAlias(object sender, EventArgs e)
		{
			Cursor previousCursor = _view.Cursor;
			_view.Cursor = Cursors.Wait;

			try
			{
				TreeViewItem uiItem = (TreeViewItem)sender;

				//1. first clone the relevant information
				//nb: we need to force the data content to be loaded, otherwise it's not there
				_dbTree.LoadItemChildren(uiItem);

				if (uiItem.Items.Count > 0)
				{
					//2. generate the DataSchemaNode to be set to the tree

					//2a. the first contained item is necessary to retrieve the table (StringComparer.InvariantCultureIgnoreCase.Equals(tableType == DataSet.DataTableTableType...) and table schema entry names
					DataColumn columnInfo = uiItem.Items[0] as DataColumn;
					if (columnInfo != null)
					{
						IList<object> coll;
						// The header is cast to DataRow, so an alias can only be created from an
						// original table or view row. Only _dbTables and _dbViews can take clones,
						// because procedure and function lists are not kept in fields.
						DataRow tableInfo = (DataRow)uiItem.Header;
						DataTable columnTable = columnInfo.Table;

						string tableType = tableInfo.Table.TableName;
						if (StringComparer.InvariantCultureIgnoreCase.Equals(tableType, SqlClientMetaDataCollectionNames.Tables))
						{
							coll = _dbTables;
						}
						else if (StringComparer.InvariantCultureIgnoreCase.Equals(tableType, SqlClientMetaDataCollectionNames.Views))
						{
							coll = _dbViews;
						}
						else
						{
							return;
						}

						//index where the clone has to be inserted is under the current item (its index +1)...
						int cloneIndex = coll.IndexOf(tableInfo) + 1;
						//...and if there are others clones under it - they are sorted (remember the logic of the cloning?) so we need to get to the last one and insert the current one after that spot
						while (cloneIndex < coll.Count && coll[cloneIndex] is ClonedDataTable)
						{
							++cloneIndex;
						}

						//2b. given the information retrieved by us - specify an alias for the cloned table and create it
						DataTable dataTableClone = columnTable.Clone();
						// The clone's TableName is the alias. FindTableNameSchemaInList returns it
						// as the SQL alias, while the real name and schema come from the original
						// row.
						dataTableClone.TableName = CreateClonedTableName(columnTable.TableName);

						//2c. wrap the newly created information and append it in the collection
						//Information in the Table (& schema) from the cloned DataTable instance - that's in "tableInfoClone.ItemIndex" data row - is used to generate the DataColumn's fully qualified names
						//For the generated DataTable - the provided alias will be presented - that's in "dbColumnClone.Table.TableName" (which is the same as "dataTableClone.TableName")
						coll.Insert(cloneIndex, new ClonedDataTable(tableInfo, dataTableClone));
					}
					//else: we have some kind of unknown item - we are not supposed to reach this point,
				}
			}
			finally
			{
				_view.Cursor = previousCursor;
			}
		}

		private string CreateClonedTableName(string baseName)
		{
			List<string> conflictingNames = new List<string>();

			//we need to check both the DBTables and the DBViews lists for potentialy conflicting clones
			FindPotentialNameConflicts(baseName, conflictingNames, _dbTables);
			FindPotentialNameConflicts(baseName, conflictingNames, _dbViews);

			//alright, let's create a new alias - something that is not conflicting
			string newName = baseName;

			// The first suffix number whose formatted alias matches no existing name wins. For
			// example, if the aliases for 1 and 2 are already present, 3 is used. The formatted
			// name becomes the DataTable name that the cloned columns refer to, so it must stay
			// unique among tables, views and their clones.
			for (int i = 1; i < Int32.MaxValue; i++)
			{
				//we should keep in mind that the result set and its query should NOT be affected - there are DataColumns who depend on the name generated here 
				newName = CommonResources.FormatString("Designer.DataSet.DataTableAliasFmt", baseName, i.ToString());

				//compare case insensitively - this is what is actually shown at the end
				bool isBreak = false;
				foreach (string conflictName in conflictingNames)
				{
					if (StringComparer.InvariantCultureIgnoreCase.Equals(conflictName, newName))
					{
						isBreak = true;
						break;
					}
				}

				if (!isBreak)
				{
					break;
				}
			}

			return newName;
		}

		private static void FindPotentialNameConflicts(string baseName, List<string> conflictingNames, IEnumerable items)
		{
			if (items == null)
			{
				return;
			}

			foreach (object item in items)
			{
				//regular DataRow table name...
				string tableName = null;

				DataRow row = item as DataRow;
				if (row != null)
				{
					tableName = row["table_name"].ToString();
				}

				//...or cloned one
				ClonedDataTable clone = item as ClonedDataTable;
				if (clone != null)
				{
					tableName = clone.ClonedTable.TableName;
				}

				if (!String.IsNullOrEmpty(tableName) && tableName.StartsWith(baseName))
				{
					conflictingNames.Add(tableName);
				}
			}
		}

		private void filteredFields_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (FilteredFieldsChanged != null)
			{
				FilteredFieldsChanged(this, EventArgs.Empty);
			}
		}

		#region View
		public FrameworkElement View
		{
			get { return _view; }
		}
		#endregion

		#region IDisposable Members
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			// The order matters. Both field lists are cleared first, then each distinct disposable
			// is collected from the tree headers and the cached schema tables. Headers and
			// ItemsSource are detached before disposal so the tree no longer binds to disposed
			// tables. Each object is disposed exactly once.
			if (disposing)
			{
				//1. unsubscribe events
				_dbTree.SelectedItems.CollectionChanged		-= new NotifyCollectionChangedEventHandler(SelectedItems_CollectionChanged);
				_view._txtDatasetName.TextChanged			-= new TextChangedEventHandler(_txtDatasetName_TextChanged);

				//2. Clear both the SelectedFields and the FilteredFields; they both are containing DataColumn objects that are disposed below
				_selectedFields.Clear();
				_filteredFields.Clear();

				//3. Release resources - loop through both primitives like the list of Table objects and the list of DataColumn objects
				List<IDisposable> disposables = new List<IDisposable>();
				foreach (TreeViewItem uiParent in _dbTree.GetTreeNodes())
				{
					IDisposable disposable = GetDisposablePart(uiParent);
					if (disposable != null && !disposables.Contains(disposable))
					{
						disposables.Add(disposable);
					}
				}

				foreach (DataTable tableSchemaCache in _tableColumnsToSchema.Keys)
				{
					if (!disposables.Contains(tableSchemaCache))
					{
						disposables.Add(tableSchemaCache);
					}
				}
				
				//4. Invalidate the treeview - it needs to clear its resources associated too
				foreach (TreeViewItem uiParent in _dbTree.GetTreeNodes())
				{
					uiParent.Header = null;
					uiParent.ItemsSource = null;
				}

				//5. Each of the group of IDisposable objects are disposed - each object in the group should be disposed one time only
				foreach (IDisposable disposable in disposables)
				{
					disposable.Dispose();
				}

				//6. Finalizes the list
				disposables.Clear();
				disposables = null;
			}
		}

		/// <summary>
		/// A row or column header yields its owning DataTable, and any other header yields null.
		/// </summary>
		private static IDisposable GetDisposablePart(TreeViewItem uiItem)
		{
			DataRow handleRow = uiItem.Header as DataRow;
			if (handleRow != null)
			{
				return handleRow.Table;
			}
			else
			{
				DataColumn handleCol = uiItem.Header as DataColumn;
				if (handleCol != null)
				{
					return handleCol.Table;
				}
			}

			return null;
		}
		#endregion

		#region Template Selector
		private sealed class DatasourceContentTemplateSelector : DataTemplateSelector
		{
			private DatasourceContentSelector _parent;

			internal DatasourceContentTemplateSelector(DatasourceContentSelector parent)
			{
				_parent = parent;
			}

			/// <summary>
			/// The checks run in this order. Clones are matched last and take their template from
			/// the type of their original row.
			/// </summary>
			public override DataTemplate SelectTemplate(object item, DependencyObject container)
			{
				//1. check for tables and views
				DataRow rowValue = item as DataRow;
				if (rowValue != null)
				{
					string tableType = rowValue.Table.TableName;

					if (StringComparer.InvariantCultureIgnoreCase.Equals(tableType, SqlClientMetaDataCollectionNames.Tables))
					{
						return (DataTemplate)_parent.Resources["DataSetTableTypeItemTemplate"];
					}
					else if (StringComparer.InvariantCultureIgnoreCase.Equals(tableType, SqlClientMetaDataCollectionNames.Views))
					{
						return (DataTemplate)_parent.Resources["DataSetViewTypeItemTemplate"];
					}
				}

				//2. let's check for DataColumn instances
				DataColumn columnValue = item as DataColumn;
				if (columnValue != null)
				{
					return (DataTemplate)_parent.Resources["QueryBuilderColumnFieldNameDataTemplate"];
				}

				//3. let's check the query data types
				QueryDataType qType = item as QueryDataType;
				if (qType != null)
				{
					return DataTemplates.DatabaseQueryDataTypeTemplate;
				}

				//4. let's check the parameter query items:
				ParameterQueryDataRow parameterQueryRow = item as ParameterQueryDataRow;
				if (parameterQueryRow != null)
				{
					if (parameterQueryRow.QueryDataType == QueryDataType.StoredProcedures)
					{
						return (DataTemplate)_parent.Resources["DataSetStoredProceduresTypeItemTemplate"];
					}
					else if (parameterQueryRow.QueryDataType == QueryDataType.TableFunctions)
					{
						return (DataTemplate)_parent.Resources["DataSetTableFunctionsTypeItemTemplate"];
					}
				}

				//5. then check the cloned tables
				ClonedDataTable clonedTable = item as ClonedDataTable;
				if (clonedTable != null)
				{
					string tableType = clonedTable.OriginalTableInfo.Table.TableName;
					if (StringComparer.InvariantCultureIgnoreCase.Equals(tableType, SqlClientMetaDataCollectionNames.Tables))
					{
						return DataTemplates.DataSetTableTypeItemTemplate;
					}
					else if (StringComparer.InvariantCultureIgnoreCase.Equals(tableType, SqlClientMetaDataCollectionNames.Views))
					{
						return DataTemplates.DataSetViewTypeItemTemplate;
					}
				}

				return base.SelectTemplate(item, container);
			}
		}
		#endregion

		#region ParameterQueryDataRow
		private sealed class ParameterQueryDataRow
		{
			private DataTable _dataTable;
			private bool _hasInputParameters;
			//input & input/output parameters for the stored procedure or the table valued function
			private List<DbParameter> _parametersList;
			private QueryDataType _queryDataType;
			private DataRow _dataRow;
			private DbCommand _cmd;

			internal ParameterQueryDataRow(DataRow dataRow, QueryDataType queryDataType)
			{
				_dataRow = dataRow;
				_queryDataType = queryDataType;
			}

			public List<DbParameter> ParametersList
			{
				get { return _parametersList; }
			}

			public DbCommand DbCommand
			{
				get { return _cmd; }
				// Only Input and InputOutput parameters go into ParametersList for the prompt.
				// HasInputParameters becomes true only when at least one such parameter exists, so
				// Output and ReturnValue parameters never trigger the prompt.
				set
				{
					_cmd = value;

					if (_cmd != null && _cmd.Parameters.Count > 0)
					{
						if (_parametersList == null)
						{
							_parametersList = new List<DbParameter>();
						}

						foreach (DbParameter param in _cmd.Parameters)
						{
							//we should never add output parameters to the list and let the user specify them
							if (param.Direction == ParameterDirection.Input || param.Direction == ParameterDirection.InputOutput)
							{
								_parametersList.Add(param);
								_hasInputParameters = true;
							}
						}
					}
				}
			}

			public DataRow DataRow
			{
				get { return _dataRow; }
				set { _dataRow = value; }
			}

			public DataTable DataTable
			{
				get { return _dataTable; }
				set { _dataTable = value; }
			}

			public bool HasInputParameters
			{
				get { return _hasInputParameters; }
			}
			
			public object this[string index]
			{
				get { return _dataRow[index]; }
			}

			public object this[int index]
			{
				get { return _dataRow[index]; }
			}

			public QueryDataType QueryDataType
			{
				get { return _queryDataType; }
			}
		}
		#endregion

		#region DataRowComparer
		private sealed class DataRowComparer : IComparer<DataRow>
		{
			#region IComparer<DataRow> Members

			/// <summary>
			/// Table and view rows are ordered by table name, then schema, using a current-culture,
			/// case-insensitive comparison; rows without those columns by their first column.
			/// </summary>
			public int Compare(DataRow x, DataRow y)
			{
				string xName, xSchema, yName, ySchema;
				if (TryGetTableNameAndSchema(x, out xName, out xSchema) && TryGetTableNameAndSchema(y, out yName, out ySchema))
				{
					int result = this.currICCmp.Compare(xName, yName);
					return result != 0 ? result : this.currICCmp.Compare(xSchema, ySchema);
				}
				return this.currICCmp.Compare(x.ItemArray[0], y.ItemArray[0]);
			}

			#endregion

			private StringComparer currICCmp = StringComparer.CurrentCultureIgnoreCase;
		}
		#endregion

		#region ParameterQueryDataRowComparer
		private sealed class ParameterQueryDataRowComparer : IComparer<ParameterQueryDataRow>
		{
			#region IComparer<ParameterQueryDataRow> Members

			/// <summary>
			/// Rows are ordered by the first column of their metadata row, using a current-culture,
			/// case-insensitive comparison.
			/// </summary>
			public int Compare(ParameterQueryDataRow x, ParameterQueryDataRow y)
			{
				return this.currICCmp.Compare(x.DataRow.ItemArray[0], y.DataRow.ItemArray[0]);
			}

			#endregion

			private StringComparer currICCmp = StringComparer.CurrentCultureIgnoreCase;
		}
		#endregion

		#region DataTableCloneInfo
		//wraps a cloned (aliased) table together with the schema row of the original table
		private sealed class ClonedDataTable
		{
			public readonly DataTable ClonedTable;
			public readonly DataRow OriginalTableInfo;
		
			public ClonedDataTable(DataRow original, DataTable clone)
			{
				OriginalTableInfo = original;
				ClonedTable = clone;
			}
		}
		#endregion

	}
}
