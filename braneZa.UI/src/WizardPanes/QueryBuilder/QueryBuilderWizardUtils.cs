/*
 * Static helpers shared by the query builder steps: resolving a data provider for a data source,
 * keeping a list highlight valid after a removal, turning the chosen tables, columns and filters
 * from the wizard's stateful data into a SQL string, and creating a report data set from command
 * text. BuildSqlStatement groups the chosen columns by owner table, has a visitor add each table
 * to the SQL builder, then adds that table's fields and a parameter for each filtered field.
 */
using System;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.DataAccess;
using TorriRa.BusinessLayer.DataAccess.Sql;
using TorriRa.BusinessLayer.DataAccess.Schema;
using TorriRa.RDL;
using TorriRa.Logging;
using System.Collections.Generic;

namespace TorriRa.UI.WizardPanes.QueryBuilder {
    public static class QueryBuilderWizardUtils {
        private static ILogger Logger = SDK.GetLogger(typeof(QueryBuilderWizardUtils));

        /// <summary>
        /// A null data source gives null; otherwise the engine decides the provider.
        /// </summary>
        public static DbDataProvider GetDataProviderForDataSrc(DataAccessEngine dataAccessEngine, DataSource dataSrc) {
            if (dataSrc == null) {
                return null;
            }

            return dataAccessEngine.GetDataProvider(dataSrc);
        }

        /// <summary>
        /// newItemCount is the list length after the removal. An empty list gives -1 (no
        /// selection); otherwise the old index is kept if still valid, else the last index is used,
        /// so a count of 2 with old index 2 gives 1.
        /// </summary>
        public static int CalculateNewSelectedIndexAfterSingleRemoveOnList(int newItemCount, int removedItemIndex) {
            if (newItemCount <= 0) {
                return -1;
            }

            if (newItemCount > removedItemIndex) {
                return removedItemIndex;
            }
            else {
                return newItemCount - 1;
            }
        }

        /// <summary>
        /// Requires a data source in stateful data and returns null when it has no DbDataProvider.
        /// The builder is cleared first so nothing from an earlier statement carries over.
        /// </summary>
        public static string BuildSqlStatement(QueryBuilderWizard wizard) {
            QueryBuilderStatefulData statefullData = wizard.StatefulData;

            DbDataProvider dbDataProvider = statefullData.DataSource.DbDataProvider;
            if (dbDataProvider == null) {
                return null;
            }

            dbDataProvider.Factory.CreateConnectionStringBuilder();

            SqlProvider sqlProvider = dbDataProvider.GetSqlProvider();
            SqlBuilder sqlBuilder = sqlProvider.GetSqlBuilder();
            sqlBuilder.Clear();

            // sort columns in the same order so they are properly constructed
            Dictionary<QueryBuilderTable, List<QueryBuilderColumn>> dataTableColumnDict =
                new Dictionary<QueryBuilderTable, List<QueryBuilderColumn>>(statefullData.SelectedDataTables.Count);
            List<QueryBuilderColumn> columnList;

            foreach (QueryBuilderColumn qbColumn in statefullData.SelectedDataColumns) {
                columnList = null;
                // Groups columns under their owner table; tables with no chosen column never enter
                // the dictionary and so are not added to the SQL.
                if (!dataTableColumnDict.TryGetValue(qbColumn.OwnerTable, out columnList)) {
                    columnList = new List<QueryBuilderColumn>();
                    dataTableColumnDict.Add(qbColumn.OwnerTable, columnList);
                }
                columnList.Add(qbColumn);
            }

            QueryDataSqlBuilderTableAddingVisitor dataSqlVisitor = new QueryDataSqlBuilderTableAddingVisitor(sqlBuilder);
            TorriRa.BusinessLayer.DataAccess.Sql.Table addedTable;

            foreach (QueryBuilderTable dataTable in dataTableColumnDict.Keys) {
                if (dataTable == null) {
                    continue;
                }

                // The table's data type dispatches to the visitor, which adds the table to the
                // builder; a result that is not a Sql.Table means that table's columns are
                // skipped.
                addedTable = dataTable.DataType.AcceptVisitor(dataSqlVisitor, dataTable) as TorriRa.BusinessLayer.DataAccess.Sql.Table;
                if (addedTable == null) {
                    continue;
                }

                columnList = dataTableColumnDict[dataTable];
                foreach (QueryBuilderColumn qbColumn in columnList) {
                    TableField field = addedTable.Fields.Add(qbColumn.Column);
                    if (qbColumn.Filter != null) {
                        // A filtered field becomes a builder parameter named after the field,
                        // carrying the filter's relation type.
                        sqlBuilder.Parameters.Add(field, qbColumn.Filter.RelationType, field.Name);
                    }
                }


            }
            return sqlBuilder.ToString();
        }

        public static TorriRa.RDL.DataSet CreateAndAddDataSet(Report ownerReport, string dataSetName, string dataSrcName, string commandText, System.Data.CommandType commandType) {
            return CreateAndAddDataSet(ownerReport, dataSetName, string.Empty, dataSrcName, commandText, commandType);
        }

        /// <summary>
        /// Null command text yields null without touching the report. If adding the set or updating
        /// its fields throws, the set is removed from the report again before rethrowing, so the
        /// report does not keep a half-built data set.
        /// </summary>
        public static TorriRa.RDL.DataSet CreateAndAddDataSet(Report ownerReport, string dataSetName, string dataSetLabel, string dataSrcName, string commandText, System.Data.CommandType commandType) {
            if (commandText == null) {
                return null;
            }

            RDL.DataSet dataSet = ReportItemFactory.CreateDataSet(string.Empty, dataSetName, dataSrcName, commandText, commandType);        
            if (dataSet != null) {
                try {
                    // The label overrides the display name only when non-empty; the shorter
                    // overload passes an empty label.
                    if (false == string.IsNullOrEmpty(dataSetLabel)) {
                        dataSet.DisplayName = dataSetLabel;
                    }
                    ownerReport.DataSets.Add(dataSet);

                    dataSet.UpdateFields();
                }
                catch (Exception) {
                    ownerReport.DataSets.Remove(dataSet);

                    throw;
                }
            }
            return dataSet;
        }
    }
}
