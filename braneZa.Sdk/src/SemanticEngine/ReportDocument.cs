/*
 * Splits a report-definition (RDL) report into separately saved repository elements and records
 * how they depend on each other. A `ReportDocument` is built from a file path, an existing
 * `Report`, or a stored semantic element. `Save` first calls `DecomposeDocument`. That method
 * passes selected top-level parts and then the report itself to `CreateOrUpdateRepoObject`.
 * `CreateOrUpdateRepoObject` wraps each RDL object in an `RdlSemanticElement`, caches it in a map
 * keyed by that object, and walks the object through the overloaded `GetSemanticDependencies`
 * methods to collect named references. Each reference is resolved in the report, gets an element
 * of its own through the same method, and is recorded in the element's metadata. `Save` then saves
 * every cached element, and elements owned by the current repository are also added to the
 * library.
 */
using System;
using System.IO;
using System.Collections.Generic;
using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer.Repository;
using TorriRa.Repository;
using TorriRa.RDL;
using System.Collections;
using Parameter = TorriRa.RDL.Parameter;
using Action = TorriRa.RDL.Action;

namespace TorriRa.SemanticEngine
{
    /// <summary>
    /// Holds one report and the map from its RDL objects to their semantic elements. Decomposition
    /// happens at most once per instance, so the map built by the first `Save` or
    /// `DecomposeDocument` call is what every later save works from.
    /// </summary>
    public class ReportDocument
    {
        /// <summary>
        /// The report being decomposed. `SaveAs` changes its `ObjectId` and `Name` in place before
        /// saving.
        /// </summary>
        private Report _report;
        private IRepositoryObjectCollection _objectFactory;
        /// <summary>
        /// Set to true only after `DecomposeDocument` finishes. From then on that method returns at
        /// once, so the save type of the first call is the one the elements were created with. For
        /// example, `Save(SaveForSharing)` followed by `Save(Owner)` does not redo the
        /// decomposition; the second call only saves again the elements built by the first.
        /// </summary>
        private bool _processed;
        /// <summary>
        /// Captured by `DecomposeDocument` before any element is created and handed to each new
        /// `RdlSemanticElement`. If `CreateOrUpdateRepoObject` runs before `DecomposeDocument`,
        /// elements get the enum's default value.
        /// </summary>
        private SaveType _saveType;
        /// <summary>
        /// Field initializers run before any constructor body, so every constructor below can
        /// already call `CreateNewRepositoryObjects` on this. Its `RepositoryId` is what `Save`
        /// compares each element's owner against.
        /// </summary>
        private IRepository _repository = Repository.RepositoryFactory.GetInstance();
        internal Report Report
        {
            get { return this._report; }
        }


        /// <summary>
        /// Cache from RDL object to its element. It serves both as the visited set that stops
        /// `CreateOrUpdateRepoObject` from creating an object twice and as the list `Save`
        /// iterates. Lookups use the keys' own `Equals` and `GetHashCode`.
        /// </summary>
        private Dictionary<IPersistible, ISemanticElement> _rdlObjects = new Dictionary<IPersistible, ISemanticElement>();
        internal Dictionary<IPersistible, ISemanticElement> RDLObjects
        {
            get { return _rdlObjects; }
        }

        /// <summary>
        /// Loads the report from a file path and names it after the file without folder or
        /// extension, so a path ending in `Sales.rdl` gives the name `Sales`.
        /// </summary>
        public ReportDocument(string filename)
        {
            this._processed = false;
            this._report = TorriRa.BusinessLayer.SDK.CreateReportFromFilename(filename, Path.GetFileNameWithoutExtension(filename));
            this._objectFactory = this._repository.CreateNewRepositoryObjects();
        }

        /// <summary>
        /// Wraps a report that is already loaded. No element is mapped yet; the report gets a new
        /// element when `DecomposeDocument` reaches it.
        /// </summary>
        public ReportDocument(Report report)
        {
            this._processed = false;
            this._report = report;
            this._objectFactory = this._repository.CreateNewRepositoryObjects();
        }

        /// <summary>
        /// Rebuilds the report from the stored XML and name of the element's repository object, and
        /// registers the given element as the report's own element.
        /// </summary>
        public ReportDocument(ISemanticElement element)
        {
            this._report = TorriRa.BusinessLayer.SDK.CreateReport(element.RepositoryObject.XmlData, element.RepositoryObject.Name);
            this._processed = false;
            this._objectFactory = _repository.CreateNewRepositoryObjects();
            // Because `CreateOrUpdateRepoObject` returns the mapped element when the key is
            // present, the final call on `_report` in `DecomposeDocument` reuses this element
            // instead of wrapping the report in a new `RdlSemanticElement`, and `Save` saves this
            // same element.
            _rdlObjects.Add(_report, element);
        }

        /// <summary>
        /// Decomposes on the first call only, then saves every element in the map, including ones
        /// added through dependency resolution and not only the top-level parts.
        /// </summary>
        public void Save(SaveType saveType)
        {
            // Must come first: the loop below only iterates what decomposition has put into
            // `_rdlObjects`.
            DecomposeDocument(saveType);
            SemanticElement repoElement;
            foreach (ISemanticElement element in _rdlObjects.Values)
            {
                repoElement = element as SemanticElement;
                // An element whose owner repository equals the current repository is flagged
                // `InMyLibrary` before it is saved and is then also written to the library.
                // Elements owned elsewhere are only saved. In both cases the flag passed to `Save`
                // is true only for `SaveType.SaveForSharing`.
                if (repoElement.RepositoryObject.OwnerRepository.Equals(_repository.RepositoryId))
                {
                    repoElement.RepositoryObject.InMyLibrary = true;
                    repoElement.Save(saveType == SaveType.SaveForSharing);
                    repoElement.SaveToMyLibrary();
                }
                else
                {
                    repoElement.Save(saveType == SaveType.SaveForSharing);
                }
            }
        }

        /// <summary>
        /// Gives the report a new identity and name, then runs the normal save.
        /// </summary>
        public void SaveAs(string name, SaveType saveType)
        {
            // Both changes happen before `Save`, so on a first save the report's element is
            // created from the renamed report with an empty id. If the document was already
            // decomposed, the existing elements are saved again as they are.
            this._report.ObjectId = Guid.Empty;
            this._report.Name = name;
            this.Save(saveType);
        }

        /// <summary>
        /// Fills `_rdlObjects` from the report. The order of steps here determines which call first
        /// creates a shared object. Creation never repeats, because `CreateOrUpdateRepoObject`
        /// returns the cached element for an object already seen.
        /// </summary>
        public void DecomposeDocument( SaveType saveType)
        {
            // Makes decomposition idempotent per instance; the `saveType` argument of any later
            // call is ignored.
            if (_processed)
            {
                return;
            }
            // Stored before any element is created, because `CreateOrUpdateRepoObject` passes it
            // into each new `RdlSemanticElement`.
            _saveType = saveType;
            // With `SaveType.Owner`, no section, image, source, data set or parameter is
            // decomposed on its own. Only the report and whatever its dependency walk reaches get
            // elements.
            if (saveType != SaveType.Owner)
            {
                if (_report.Body != null && _report.Body.ReportItems != null)
                {
                    // Body, header and footer items come first. Their dependency walks may already
                    // create elements for data sets or sources named below, and the later calls
                    // then just find them in the map.
                    DecomposeReportItems( _report.Body.ReportItems );
                }
                if (_report.PageHeader != null && _report.PageHeader.ReportItems != null)
                {
                    DecomposeReportItems( _report.PageHeader.ReportItems );
                }
                if (_report.PageFooter != null && _report.PageFooter.ReportItems != null)
                {
                    DecomposeReportItems( _report.PageFooter.ReportItems );
                }
                if (_report.EmbeddedImages != null)
                {
                    DecomposeEmbeddedImages(_report.EmbeddedImages);
                }
                if (_report.DataSources != null)
                {
                    DecomposeDataSources( _report.DataSources );
                }
                if (_report.DataSets != null)
                {
                    DecomposeDataSets( _report.DataSets );
                }
                if (_report.ReportParameters != null)
                {
                    DecomposeReportParameters(_report.ReportParameters);
                }
            }

            // The report itself is wrapped last, after all its parts, and in every save type.
            CreateOrUpdateRepoObject(_report);

            // Not reached if an exception is thrown above. In that case a later call decomposes
            // again, and objects already in the map are reused rather than recreated.
            _processed = true;
        }

        /// <summary>
        /// Each data source becomes its own element; a null collection adds nothing.
        /// </summary>
        protected void DecomposeDataSources( DataSources sources )
        {
            if( sources == null )
            {
                return;
            }
            foreach( DataSource source in sources )
            {
                CreateOrUpdateRepoObject( source );
            }
        }

        /// <summary>
        /// Each report parameter becomes its own element. Its dependencies on data sets come from
        /// the `ReportParameter` overload below.
        /// </summary>
        protected void DecomposeReportParameters(ReportParameters parameters)
        {
            if (parameters == null)
            {
                return;
            }

            foreach (ReportParameter parameter in parameters)
            {
                CreateOrUpdateRepoObject(parameter);
            }
        }

        /// <summary>
        /// Each data set becomes its own element. Its walk links it to its data source and to any
        /// data sets its expressions name.
        /// </summary>
        protected void DecomposeDataSets(DataSets sets)
        {
            if (sets == null)
            {
                return;
            }

            foreach (DataSet set in sets)
            {
                CreateOrUpdateRepoObject(set);
            }
        }

        /// <summary>
        /// Visits only the direct children of one section. Items nested inside rectangles, lists,
        /// tables or matrices are not decomposed here. Their dependencies are folded into the
        /// enclosing item by the `ReportItem` walk, and they get their own element only if another
        /// object's dependency resolves to them.
        /// </summary>
        protected void DecomposeReportItems( ReportItems items )
        {
            if( items == null )
            {
                return;
            }

            foreach( ReportItem item in items )
            {
                /* Only decompose containers if they are not empty, so that group containers with zero items are not turned into repository objects */ 
                if (item is DataRegion || item is Rectangle)
                {
                    // A data region or rectangle is always wrapped unless it implements
                    // `IRdlGrouping`; in that case it is wrapped only when it has at least one
                    // child item. A grouping container with 0 children is skipped, and one with 3
                    // children is wrapped.
                    if( !( item is IRdlGrouping ) || ( item as IHasReportItems ).ReportItems.Count != 0 )
                    {
                        CreateOrUpdateRepoObject( item );
                    }
                }
                else if (item is Textbox)
                {
                    // A textbox becomes an element only when its `SubType` is `Calculation`. Other
                    // textboxes, and item kinds such as images or subreports, get no element of
                    // their own at this level.
                    if (((Textbox)item).SubType == ExpressionSubType.Calculation)
                        CreateOrUpdateRepoObject(item);
                }
            }
        }

        /// <summary>
        /// Each embedded image becomes an element. Image items that name one by a static source
        /// link to it through the `EmbeddedImage` dependency built in the `Image` overload.
        /// </summary>
        protected void DecomposeEmbeddedImages( EmbeddedImages images )
        {
            if( images == null )
            {
                return;
            }
            foreach( EmbeddedImage image in images )
            {
                CreateOrUpdateRepoObject( image );
            }
        }

        #region Dependency Gathering

        /// <summary>
        /// Collects references from every expression-bearing part of a chart: series and category
        /// groupings, each series' data points, and the styles of legend, axes, title and plot
        /// area.
        /// </summary>
        private void GetSemanticDependencies(Chart rdlChart, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlChart.SeriesGroupings != null)
            {
                foreach (SeriesGrouping grouping in rdlChart.SeriesGroupings)
                {
                    GetSemanticDependencies(grouping, dependencies);
                }
            }
            if (rdlChart.CategoryGroupings != null)
            {
                foreach (CategoryGrouping grouping in rdlChart.CategoryGroupings)
                {
                    GetSemanticDependencies(grouping, dependencies);
                }
            }
            if (rdlChart.ChartData != null)
            {
                foreach (ChartSeries series in rdlChart.ChartData)
                {
                    GetSemanticDependencies(series, dependencies);
                }
            }
            // The `Has*` flags are checked before the nested object is touched. A legend or plot
            // area without a style contributes nothing.
            if (rdlChart.HasLegend && rdlChart.Legend.HasStyle)
            {
                GetSemanticDependencies(rdlChart.Legend.Style, dependencies);
            }
            if (rdlChart.HasCategoryAxis)
            {
                GetSemanticDependencies(rdlChart.CategoryAxis.Axis, dependencies);
            }
            if (rdlChart.HasValueAxis)
            {
                GetSemanticDependencies(rdlChart.ValueAxis.Axis, dependencies);
            }
            if (rdlChart.HasTitle)
            {
                GetSemanticDependencies(rdlChart.Title, dependencies);
            }
            if (rdlChart.HasPlotArea && rdlChart.PlotArea.HasStyle)
            {
                GetSemanticDependencies(rdlChart.PlotArea.Style, dependencies);
            }
        }

        /// <summary>
        /// An absent axis is ignored. Style, title and gridline styles are visited only when their
        /// flags are set.
        /// </summary>
        private void GetSemanticDependencies(Axis rdlAxis, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlAxis == null)
            {
                return;
            }
            if (rdlAxis.HasStyle)
            {
                GetSemanticDependencies(rdlAxis.Style, dependencies);
            }
            if (rdlAxis.HasTitle)
            {
                GetSemanticDependencies(rdlAxis.Title, dependencies);
            }
            if (rdlAxis.HasMajorGridLines && rdlAxis.MajorGridLines.HasStyle)
            {
                GetSemanticDependencies(rdlAxis.MajorGridLines.Style, dependencies);
            }
            if (rdlAxis.HasMinorGridLines && rdlAxis.MinorGridLines.HasStyle)
            {
                GetSemanticDependencies(rdlAxis.MinorGridLines.Style, dependencies);
            }
            // Intervals, `CrossAt`, `Min` and `Max` go to the `Expression` overload, which returns
            // on null, so unset values add nothing.
            GetSemanticDependencies(rdlAxis.MajorInterval, dependencies);
            GetSemanticDependencies(rdlAxis.MinorInterval, dependencies);
            GetSemanticDependencies(rdlAxis.CrossAt, dependencies);
            GetSemanticDependencies(rdlAxis.Min, dependencies);
            GetSemanticDependencies(rdlAxis.Max, dependencies);
        }

        /// <summary>
        /// Dynamic categories contribute their grouping, sorting and label. Static categories
        /// contribute only each label.
        /// </summary>
        private void GetSemanticDependencies(CategoryGrouping rdlCategoryGroup, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlCategoryGroup == null)
            {
                return;
            }
            GetSemanticDependencies(rdlCategoryGroup.DynamicCategories, dependencies);
            if (rdlCategoryGroup.StaticCategories != null)
            {
                foreach (StaticMember category in rdlCategoryGroup.StaticCategories)
                {
                    GetSemanticDependencies(category.Label, dependencies);
                }
            }
        }

        /// <summary>
        /// Walks every data point of the series; the point overload skips null entries.
        /// </summary>
        private void GetSemanticDependencies(ChartSeries rdlChartSeries, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlChartSeries == null)
            {
                return;
            }
            foreach (DataPoint point in rdlChartSeries.DataPoints)
            {
                GetSemanticDependencies(point, dependencies);
            }
        }

        /// <summary>
        /// Collects from each data value, the data label's value and style, the action, the point's
        /// style, and the marker style.
        /// </summary>
        private void GetSemanticDependencies(DataPoint rdlDataPoint, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlDataPoint == null)
            {
                return;
            }
            foreach (DataValue value in rdlDataPoint.DataValues)
            {
                GetSemanticDependencies(value.Value, dependencies);
            }
            if (rdlDataPoint.HasDataLabel)
            {
                if (rdlDataPoint.DataLabel.HasStyle)
                {
                    GetSemanticDependencies(rdlDataPoint.DataLabel.Style, dependencies);
                }
                GetSemanticDependencies(rdlDataPoint.DataLabel.Value, dependencies);
            }
            if (rdlDataPoint.HasAction)
            {
                GetSemanticDependencies(rdlDataPoint.Action, dependencies);
            }
            if (rdlDataPoint.HasStyle)
            {
                GetSemanticDependencies(rdlDataPoint.Style, dependencies);
            }
            if (rdlDataPoint.Marker.HasStyle)
            {
                GetSemanticDependencies(rdlDataPoint.Marker.Style, dependencies);
            }
        }

        /// <summary>
        /// Dynamic categories reduce to their grouping, sorting and label expression.
        /// </summary>
        private void GetSemanticDependencies(DynamicCategories rdlDynamicCategories, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlDynamicCategories == null)
            {
                return;
            }
            GetSemanticDependencies(rdlDynamicCategories.Grouping, dependencies);
            GetSemanticDependencies(rdlDynamicCategories.Sorting, dependencies);
            GetSemanticDependencies(rdlDynamicCategories.Label, dependencies);
        }

        /// <summary>
        /// Dynamic series are treated the same way as dynamic categories: grouping, sorting, then
        /// label.
        /// </summary>
        private void GetSemanticDependencies(DynamicSeries rdlDynamicSeries, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlDynamicSeries == null)
            {
                return;
            }
            GetSemanticDependencies(rdlDynamicSeries.Grouping, dependencies);
            GetSemanticDependencies(rdlDynamicSeries.Sorting, dependencies);
            GetSemanticDependencies(rdlDynamicSeries.Label, dependencies);
        }

        /// <summary>
        /// Dynamic series contribute grouping, sorting and label. Static series contribute only
        /// their labels.
        /// </summary>
        private void GetSemanticDependencies(SeriesGrouping rdlSeriesGroup, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlSeriesGroup == null)
            {
                return;
            }
            GetSemanticDependencies(rdlSeriesGroup.DynamicSeries, dependencies);
            if (rdlSeriesGroup.StaticSeries != null)
            {
                foreach (StaticMember series in rdlSeriesGroup.StaticSeries)
                {
                    GetSemanticDependencies(series.Label, dependencies);
                }
            }
        }

        /// <summary>
        /// Children are passed back through the `ReportItem` overload. Everything nested inside the
        /// list, however deep, therefore adds its references to the list's own dependency set.
        /// </summary>
        private void GetSemanticDependencies(List rdlList, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            GetSemanticDependencies(rdlList.Grouping, dependencies);
            GetSemanticDependencies(rdlList.Sorting, dependencies);
            if (rdlList.ReportItems != null)
            {
                foreach (ReportItem item in rdlList.ReportItems)
                {
                    GetSemanticDependencies(item, dependencies);
                }
            }
        }

        /// <summary>
        /// Gathers from the corner item, both kinds of column and row headings, and the item in
        /// every body cell. All of these count as dependencies of the matrix.
        /// </summary>
        private void GetSemanticDependencies(Matrix rdlMatrix, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlMatrix.Corner != null)
            {
                GetSemanticDependencies(rdlMatrix.Corner.ReportItem, dependencies);
            }
            foreach (ColumnGrouping columnGroup in rdlMatrix.ColumnGroupings)
            {
                GetSemanticDependencies(columnGroup.DynamicColumns, dependencies);
                if (columnGroup.StaticColumns != null)
                {
                    foreach (StaticColumn column in columnGroup.StaticColumns)
                    {
                        GetSemanticDependencies(column.ReportItem, dependencies);
                    }
                }
            }
            foreach (RowGrouping rowGroup in rdlMatrix.RowGroupings)
            {
                GetSemanticDependencies(rowGroup.DynamicRows, dependencies);
                if (rowGroup.StaticRows != null)
                {
                    foreach (StaticRow row in rowGroup.StaticRows)
                    {
                        GetSemanticDependencies(row.ReportItem, dependencies);
                    }
                }
            }
            // Every cell of every matrix row is walked, so a field used in any single cell makes
            // the matrix depend on that field's data set.
            foreach (MatrixRow matrixRow in rdlMatrix.MatrixRows)
            {
                foreach (MatrixCell cell in matrixRow.MatrixCells)
                {
                    GetSemanticDependencies(cell.ReportItem, dependencies);
                }
            }
        }

        /// <summary>
        /// Collects from the column grouping and sorting, the subtotal item and style when a
        /// subtotal exists, the heading item, and the visibility.
        /// </summary>
        private void GetSemanticDependencies(DynamicColumns rdlDynamicColumns, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlDynamicColumns == null)
            {
                return;
            }
            GetSemanticDependencies(rdlDynamicColumns.Grouping, dependencies);
            GetSemanticDependencies(rdlDynamicColumns.Sorting, dependencies);
            if (rdlDynamicColumns.HasSubtotal)
            {
                GetSemanticDependencies(rdlDynamicColumns.Subtotal.ReportItem, dependencies);
                if (rdlDynamicColumns.Subtotal.HasStyle)
                {
                    GetSemanticDependencies(rdlDynamicColumns.Subtotal.Style, dependencies);
                }
            }
            GetSemanticDependencies(rdlDynamicColumns.ReportItem, dependencies);
            GetSemanticDependencies(rdlDynamicColumns.Visibility, dependencies);
        }

        /// <summary>
        /// Same walk as for dynamic columns, applied to row headings.
        /// </summary>
        private void GetSemanticDependencies(DynamicRows rdlDynamicRows, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlDynamicRows == null)
            {
                return;
            }
            GetSemanticDependencies(rdlDynamicRows.Grouping, dependencies);
            GetSemanticDependencies(rdlDynamicRows.Sorting, dependencies);
            if (rdlDynamicRows.HasSubtotal)
            {
                GetSemanticDependencies(rdlDynamicRows.Subtotal.ReportItem, dependencies);
                if (rdlDynamicRows.Subtotal.HasStyle)
                {
                    GetSemanticDependencies(rdlDynamicRows.Subtotal.Style, dependencies);
                }
            }
            GetSemanticDependencies(rdlDynamicRows.ReportItem, dependencies);
            GetSemanticDependencies(rdlDynamicRows.Visibility, dependencies);
        }

        /// <summary>
        /// Collects column visibilities, then the header, each table group, the detail rows and the
        /// footer. Each part is visited only when its flag or collection is present.
        /// </summary>
        private void GetSemanticDependencies(Table rdlTable, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            foreach (TableColumn column in rdlTable.TableColumns)
            {
                GetSemanticDependencies(column.Visibility, dependencies);
            }
            if (rdlTable.HasHeader)
            {
                GetSemanticDependencies(rdlTable.Header, dependencies);
            }
            if (rdlTable.TableGroups != null)
            {
                foreach (TableGroup group in rdlTable.TableGroups)
                {
                    GetSemanticDependencies(group, dependencies);
                }
            }
            if (rdlTable.HasDetails)
            {
                GetSemanticDependencies(rdlTable.Details, dependencies);
            }
            if (rdlTable.HasFooter)
            {
                GetSemanticDependencies(rdlTable.Footer, dependencies);
            }
        }

        /// <summary>
        /// A cell contributes only the single item it holds, walked through the `ReportItem`
        /// overload.
        /// </summary>
        private void GetSemanticDependencies(TableCell rdlTableCell, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlTableCell == null)
            {
                return;
            }
            GetSemanticDependencies(rdlTableCell.ReportItem, dependencies);
        }

        /// <summary>
        /// Details contribute their rows, grouping, optional sorting and visibility.
        /// </summary>
        private void GetSemanticDependencies(Details rdlDetails, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlDetails == null)
            {
                return;
            }
            // The cast to `ITableRowSection` makes the compiler pick the row-section overload.
            // With the value's static type left as `Details`, the call would select this same
            // method and recurse without end.
            GetSemanticDependencies(rdlDetails as ITableRowSection, dependencies);
            GetSemanticDependencies(rdlDetails.Grouping, dependencies);
            if (rdlDetails.HasSorting)
            {
                GetSemanticDependencies(rdlDetails.Sorting, dependencies);
            }
            GetSemanticDependencies(rdlDetails.Visibility, dependencies);
        }

        private void GetSemanticDependencies(TableGroup rdlTableGroup, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlTableGroup == null)
            {
                return;
            }
            GetSemanticDependencies(rdlTableGroup.Grouping, dependencies);
            GetSemanticDependencies(rdlTableGroup.Sorting, dependencies);
            if (rdlTableGroup.HasHeader)
            {
                GetSemanticDependencies(rdlTableGroup.Header, dependencies);
            }
            if (rdlTableGroup.HasFooter)
            {
                GetSemanticDependencies(rdlTableGroup.Footer, dependencies);
            }
            GetSemanticDependencies(rdlTableGroup.Visibility, dependencies);
        }

        private void GetSemanticDependencies(TableRow rdlTableRow, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlTableRow == null)
            {
                return;
            }
            foreach (TableCell cell in rdlTableRow.TableCells)
            {
                GetSemanticDependencies(cell, dependencies);
            }
            GetSemanticDependencies(rdlTableRow.Visibility, dependencies);
        }

        /// <summary>
        /// Walks each row of a header, footer or detail section; each row then visits its cells and
        /// its own visibility.
        /// </summary>
        private void GetSemanticDependencies(ITableRowSection rdlTableRowSection, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlTableRowSection == null)
            {
                return;
            }
            foreach (TableRow tableRow in rdlTableRowSection.TableRows)
            {
                GetSemanticDependencies(tableRow, dependencies);
            }
        }

        /// <summary>
        /// A rectangle's children go back through the `ReportItem` overload, so their references
        /// are attributed to the rectangle.
        /// </summary>
        private void GetSemanticDependencies(Rectangle rdlRectangle, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlRectangle.ReportItems != null)
            {
                foreach (ReportItem child in rdlRectangle.ReportItems)
                {
                    GetSemanticDependencies(child, dependencies);
                }
            }
        }

        /// <summary>
        /// Collects from the value, the user-sort expression and the toggle image's initial state.
        /// </summary>
        private void GetSemanticDependencies(Textbox rdlTextBox, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            GetSemanticDependencies(rdlTextBox.Value, dependencies);
            if (rdlTextBox.HasUserSort)
            {
                GetSemanticDependencies(rdlTextBox.UserSort.SortExpression, dependencies);
            }
            if (rdlTextBox.HasToggleImage)
            {
                GetSemanticDependencies(rdlTextBox.ToggleImage.InitialState, dependencies);
            }

        }

        /// <summary>
        /// Handles the two ways an image can name its source, then always adds the MIME type
        /// expression.
        /// </summary>
        private void GetSemanticDependencies(Image rdlImage, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            // For an embedded image with a static, non-empty source such as `Logo`, the source is
            // a name, so the key becomes (`EmbeddedImage`, `Logo`). Any other case treats the
            // value as an expression and takes the references it carries.
            if (rdlImage.Source == ImageSource.Embedded && rdlImage.Value.SubType == ExpressionSubType.Text && !String.IsNullOrEmpty(rdlImage.Value.Source))
            {
                CreateDependencyByName(rdlImage.Value.Source, ReportElementType.EmbeddedImage, dependencies);
            }
            else
            {
                GetSemanticDependencies(rdlImage.Value, dependencies);
            }
            GetSemanticDependencies(rdlImage.MimeType, dependencies);
        }

        /// <summary>
        /// Links the item to its data set by name, then collects from filters, column and row data
        /// groupings, and every data value.
        /// </summary>
        private void GetSemanticDependencies(CustomReportItem rdlCustomReportItem, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlCustomReportItem.CustomData != null)
            {
                CreateDependencyByName(rdlCustomReportItem.CustomData.DataSetName, ReportElementType.DataSet, dependencies);

                if (rdlCustomReportItem.CustomData.Filters != null)
                {
                    foreach (Filter filter in rdlCustomReportItem.CustomData.Filters)
                    {
                        GetSemanticDependencies(filter, dependencies);
                    }
                }
                if (rdlCustomReportItem.CustomData.DataColumnGroupings != null)
                {
                    foreach (DataGrouping dataGroup in rdlCustomReportItem.CustomData.DataColumnGroupings.DataGroupings)
                    {
                        GetSemanticDependencies(dataGroup, dependencies);
                    }
                }
                if (rdlCustomReportItem.CustomData.DataRowGroupings != null)
                {
                    foreach (DataGrouping dataGroup in rdlCustomReportItem.CustomData.DataRowGroupings.DataGroupings)
                    {
                        GetSemanticDependencies(dataGroup, dependencies);
                    }
                }
                if (rdlCustomReportItem.CustomData.DataRows != null)
                {
                    foreach (DataRow dataRow in rdlCustomReportItem.CustomData.DataRows)
                    {
                        // Data rows are enumerated as cells and cells as values. Both the name and
                        // the value of each data value are treated as expressions.
                        foreach (DataCell dataCell in dataRow)
                        {
                            foreach (DataValue value in dataCell)
                            {
                                GetSemanticDependencies(value.Name, dependencies);
                                GetSemanticDependencies(value.Value, dependencies);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects from grouping, sorting and custom properties, then recurses into nested
        /// groupings.
        /// </summary>
        private void GetSemanticDependencies(DataGrouping rdlDataGrouping, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlDataGrouping == null)
            {
                return;
            }
            GetSemanticDependencies(rdlDataGrouping.Grouping, dependencies);
            GetSemanticDependencies(rdlDataGrouping.Sorting, dependencies);
            if (rdlDataGrouping.CustomProperties != null)
            {
                foreach (CustomProperty customProperty in rdlDataGrouping.CustomProperties)
                {
                    GetSemanticDependencies(customProperty, dependencies);
                }
            }
            // Recursion depth follows the nesting of data groupings, so every level contributes to
            // the same dependency set.
            if (rdlDataGrouping.DataGroupings != null)
            {
                foreach (DataGrouping dataGroup in rdlDataGrouping.DataGroupings)
                {
                    GetSemanticDependencies(dataGroup, dependencies);
                }
            }
        }

        /// <summary>
        /// A subreport contributes its no-rows message and, for each parameter, the value and omit
        /// expressions.
        /// </summary>
        private void GetSemanticDependencies(Subreport rdlSubReport, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            GetSemanticDependencies(rdlSubReport.NoRowsMessage, dependencies);
            if (rdlSubReport.Parameters != null)
            {
                foreach (Parameter parameter in rdlSubReport.Parameters)
                {
                    GetSemanticDependencies(parameter, dependencies);
                }
            }
        }

        /// <summary>
        /// Collects from field values, the query's data source name, command text, query parameter
        /// values and filters, then drops any reference to the data set itself.
        /// </summary>
        private void GetSemanticDependencies(DataSet rdlDataSet, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlDataSet.Fields != null)
            {
                foreach (Field field in rdlDataSet.Fields)
                {
                    GetSemanticDependencies(field.Value, dependencies);
                }
            }
            // The data source is linked by name only. An empty name adds nothing, because
            // `CreateDependencyByName` ignores it.
            CreateDependencyByName(rdlDataSet.Query.DataSourceName, ReportElementType.DataSource, dependencies);
            GetSemanticDependencies(rdlDataSet.Query.CommandText, dependencies);
            if (rdlDataSet.Query.QueryParameters != null)
            {
                foreach (QueryParameter queryParameter in rdlDataSet.Query.QueryParameters)
                {
                    GetSemanticDependencies(queryParameter.Value, dependencies);
                }
            }
            if (rdlDataSet.Filters != null)
            {
                foreach (Filter filter in rdlDataSet.Filters)
                {
                    GetSemanticDependencies(filter, dependencies);
                }
            }

            // A calculated field whose expression uses another field of the same data set produces
            // a field reference scoped to this data set's name. That in turn creates the key
            // (`DataSet`, own name). For data set `Sales`, that key and its field list are removed
            // here, so `Sales` never depends on itself.
            foreach (ObjectDependency dependency in dependencies.Keys)
            {
                if (dependency.Type == ReportElementType.DataSet && dependency.Name == rdlDataSet.Name)
                {
                    // Removing an entry changes the dictionary, and moving the enumerator on
                    // afterwards would throw. Leaving the loop at once avoids that, and at most
                    // one such key can exist.
                    dependencies.Remove(dependency);
                    break;
                }
            }

        }

        /// <summary>
        /// A data source contributes only the references in its connection string expression.
        /// </summary>
        private void GetSemanticDependencies(DataSource rdlDataSource, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlDataSource.ConnectionProperties != null)
            {
                GetSemanticDependencies(rdlDataSource.ConnectionProperties.ConnectString, dependencies);
            }
        }

        /// <summary>
        /// Only data set references in valid values and default values are collected, each by data
        /// set name; the parameter's other settings are not walked.
        /// </summary>
        private void GetSemanticDependencies(ReportParameter rdlParameter, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlParameter.HasValidValues)
            {
                if (rdlParameter.ValidValues.DataSetReference != null)
                {
                    CreateDependencyByName(rdlParameter.ValidValues.DataSetReference.DataSetName, ReportElementType.DataSet, dependencies);
                }
            }
            if (rdlParameter.HasDefaultValue)
            {
                if (rdlParameter.DefaultValue.DataSetReference != null)
                {
                    CreateDependencyByName(rdlParameter.DefaultValue.DataSetReference.DataSetName, ReportElementType.DataSet, dependencies);
                }
            }
        }

        /// <summary>
        /// Shared entry point for every kind of report item. It collects the properties all items
        /// have, then dispatches on the item's runtime type.
        /// </summary>
        private void GetSemanticDependencies(ReportItem reportItem, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (reportItem == null)
            {
                return;
            }
            if (reportItem.HasStyle)
            {
                GetSemanticDependencies(reportItem.Style, dependencies);
            }
            if (reportItem.HasAction)
            {
                GetSemanticDependencies(reportItem.Action, dependencies);
            }
            GetSemanticDependencies(reportItem.Visibility, dependencies);
            GetSemanticDependencies(reportItem.ToolTip, dependencies);
            GetSemanticDependencies(reportItem.Label, dependencies);
            GetSemanticDependencies(reportItem.Bookmark, dependencies);
            // `RepeatWith` names another report item. A null or empty name is ignored.
            CreateDependencyByName(reportItem.RepeatWith, ReportElementType.ReportItem, dependencies);
            if (reportItem.Custom != null)
            {
                foreach (CustomProperty custom in reportItem.Custom)
                {
                    GetSemanticDependencies(custom, dependencies);
                }
            }
            // Each `is` test is followed by an `as` cast, so the compiler binds the call to the
            // overload for that static type. Chart, List, Matrix and Table arrive through the
            // `DataRegion` branch. Item kinds that match no branch contribute only the common
            // properties above.
            if (reportItem is DataRegion)
            {
                GetSemanticDependencies(reportItem as DataRegion, dependencies);
            }
            else if (reportItem is Rectangle)
            {
                GetSemanticDependencies(reportItem as Rectangle, dependencies);
            }
            else if (reportItem is Textbox)
            {
                GetSemanticDependencies(reportItem as Textbox, dependencies);
            }
            else if (reportItem is Image)
            {
                GetSemanticDependencies(reportItem as Image, dependencies);
            }
            else if (reportItem is CustomReportItem)
            {
                GetSemanticDependencies(reportItem as CustomReportItem, dependencies);
            }
            else if (reportItem is Subreport)
            {
                GetSemanticDependencies(reportItem as Subreport, dependencies);
            }
        }

        /// <summary>
        /// Every data region links to its data set by name and adds its no-rows message and
        /// filters, then dispatches to the overload for its concrete kind.
        /// </summary>
        private void GetSemanticDependencies(DataRegion rdlDataRegion, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            GetSemanticDependencies(rdlDataRegion.NoRowsMessage, dependencies);
            CreateDependencyByName(rdlDataRegion.DataSetName, ReportElementType.DataSet, dependencies);
            if (rdlDataRegion.Filters != null)
            {
                foreach (Filter filter in rdlDataRegion.Filters)
                {
                    GetSemanticDependencies(filter, dependencies);
                }
            }
            if (rdlDataRegion is Chart)
            {
                GetSemanticDependencies(rdlDataRegion as Chart, dependencies);
            }
            else if (rdlDataRegion is List)
            {
                GetSemanticDependencies(rdlDataRegion as List, dependencies);
            }
            else if (rdlDataRegion is Matrix)
            {
                GetSemanticDependencies(rdlDataRegion as Matrix, dependencies);
            }
            else if (rdlDataRegion is Table)
            {
                GetSemanticDependencies(rdlDataRegion as Table, dependencies);
            }
        }

        /// <summary>
        /// Collects from the hyperlink, each drillthrough parameter value and the bookmark link.
        /// </summary>
        private void GetSemanticDependencies(Action rdlAction, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlAction == null)
            {
                return;
            }
            GetSemanticDependencies(rdlAction.Hyperlink, dependencies);
            if (rdlAction.Drillthrough != null)
            {
                if (rdlAction.Drillthrough.Parameters != null)
                {
                    foreach (Parameter param in rdlAction.Drillthrough.Parameters)
                    {
                        GetSemanticDependencies(param.Value, dependencies);
                    }
                }
            }
            GetSemanticDependencies(rdlAction.BookmarkLink, dependencies);
        }

        private void GetSemanticDependencies(CustomProperty rdlCustom, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlCustom == null)
            {
                return;
            }
            GetSemanticDependencies(rdlCustom.Name, dependencies);
            GetSemanticDependencies(rdlCustom.Value, dependencies);
        }

        /// <summary>
        /// Leaf of the walk. Every other overload finally reaches this one, and only the
        /// `ObjectDependencyList` already held on the expression supplies actual references.
        /// </summary>
        private void GetSemanticDependencies(Expression rdlExpression, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlExpression == null)
            {
                return;
            }
            if (rdlExpression.ObjectDependencyList != null && rdlExpression.ObjectDependencyList.Count > 0)
            {
                foreach (ObjectDependency dependency in rdlExpression.ObjectDependencyList)
                {
                    // A field reference is regrouped under the data set named by its scope. For
                    // example, `Amount` in scope `Sales` yields the key (`DataSet`, `Sales`) with
                    // `Amount` in its list. A second use of `Amount` is not added again.
                    if (dependency.Type == ReportElementType.Field)
                    {
                        ObjectDependency objRef = new ObjectDependency(ReportElementType.DataSet, dependency.Scope, null);
                        if (!dependencies.Keys.Contains(objRef))
                        {
                            dependencies.Add(objRef, null);
                        }
                        // The key may already exist with a null list, created by
                        // `CreateDependencyByName` or by a non-field reference to the same data
                        // set. The list is only created when the first field arrives.
                        if (dependencies[objRef] == null)
                        {
                            dependencies[objRef] = new List<ObjectDependency>();
                        }
                        if (!dependencies[objRef].Contains(dependency))
                        {
                            dependencies[objRef].Add(dependency);
                        }
                    }
                    else if (!dependencies.Keys.Contains(dependency))
                    {
                        // Any other reference type becomes a key with no sub-list, added once.
                        // Duplicate detection relies on the equality of `ObjectDependency`.
                        dependencies.Add(dependency, null);
                    }
                }
            }
        }

        /// <summary>
        /// Collects from the filter expression and every filter value.
        /// </summary>
        private void GetSemanticDependencies(Filter rdlFilter, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlFilter == null)
            {
                return;
            }
            GetSemanticDependencies(rdlFilter.FilterExpression, dependencies);
            if (rdlFilter.FilterValues != null)
            {
                foreach (Expression value in rdlFilter.FilterValues)
                {
                    GetSemanticDependencies(value, dependencies);
                }
            }
        }

        /// <summary>
        /// Collects from the label, each group expression, custom properties, filters and the
        /// parent expression.
        /// </summary>
        private void GetSemanticDependencies(Grouping rdlGrouping, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlGrouping == null)
            {
                return;
            }
            GetSemanticDependencies(rdlGrouping.Label, dependencies);
            if (rdlGrouping.GroupExpressions != null)
            {
                foreach (Expression expression in rdlGrouping.GroupExpressions)
                {
                    GetSemanticDependencies(expression, dependencies);
                }
            }
            if (rdlGrouping.Custom != null)
            {
                foreach (CustomProperty custom in rdlGrouping.Custom)
                {
                    GetSemanticDependencies(custom, dependencies);
                }
            }
            if (rdlGrouping.Filters != null)
            {
                foreach (Filter filter in rdlGrouping.Filters)
                {
                    GetSemanticDependencies(filter, dependencies);
                }
            }
            GetSemanticDependencies(rdlGrouping.Parent, dependencies);
        }

        private void GetSemanticDependencies(Parameter rdlParameter, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlParameter == null)
            {
                return;
            }
            GetSemanticDependencies(rdlParameter.Value, dependencies);
            GetSemanticDependencies(rdlParameter.Omit, dependencies);
        }

        /// <summary>
        /// Each sort key's expression is visited. A null `Sorting` adds nothing.
        /// </summary>
        private void GetSemanticDependencies(Sorting rdlSorting, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlSorting == null)
            {
                return;
            }
            foreach (SortBy sortBy in rdlSorting)
            {
                GetSemanticDependencies(sortBy.SortExpression, dependencies);
            }
        }

        /// <summary>
        /// Every style property is treated as a possibly dynamic expression, and border colors are
        /// read for the default and each of the four sides. Properties left unset are null and are
        /// skipped by the `Expression` overload.
        /// </summary>
        private void GetSemanticDependencies(Style rdlStyle, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlStyle == null)
            {
                return;
            }
            if (rdlStyle.BorderColor != null)
            {
                GetSemanticDependencies(rdlStyle.BorderColor.Default, dependencies);
                GetSemanticDependencies(rdlStyle.BorderColor.Left, dependencies);
                GetSemanticDependencies(rdlStyle.BorderColor.Right, dependencies);
                GetSemanticDependencies(rdlStyle.BorderColor.Top, dependencies);
                GetSemanticDependencies(rdlStyle.BorderColor.Bottom, dependencies);
            }
            GetSemanticDependencies(rdlStyle.BackgroundColor, dependencies);
            GetSemanticDependencies(rdlStyle.BackgroundGradientType, dependencies);
            GetSemanticDependencies(rdlStyle.BackgroundGradientEndColor, dependencies);
            if (rdlStyle.HasBackgroundImage)
            {
                GetSemanticDependencies(rdlStyle.BackgroundImage.MimeType, dependencies);
                GetSemanticDependencies(rdlStyle.BackgroundImage.Value, dependencies);
            }
            GetSemanticDependencies(rdlStyle.FontStyle, dependencies);
            GetSemanticDependencies(rdlStyle.FontFamily, dependencies);
            GetSemanticDependencies(rdlStyle.FontSize, dependencies);
            GetSemanticDependencies(rdlStyle.FontWeight, dependencies);
            GetSemanticDependencies(rdlStyle.Format, dependencies);
            GetSemanticDependencies(rdlStyle.TextDecoration, dependencies);
            GetSemanticDependencies(rdlStyle.TextAlign, dependencies);
            GetSemanticDependencies(rdlStyle.VerticalAlign, dependencies);
            GetSemanticDependencies(rdlStyle.Color, dependencies);
            GetSemanticDependencies(rdlStyle.PaddingLeft, dependencies);
            GetSemanticDependencies(rdlStyle.PaddingRight, dependencies);
            GetSemanticDependencies(rdlStyle.PaddingTop, dependencies);
            GetSemanticDependencies(rdlStyle.PaddingBottom, dependencies);
            GetSemanticDependencies(rdlStyle.LineHeight, dependencies);
            GetSemanticDependencies(rdlStyle.Direction, dependencies);
            GetSemanticDependencies(rdlStyle.WritingMode, dependencies);
            GetSemanticDependencies(rdlStyle.Language, dependencies);
            GetSemanticDependencies(rdlStyle.UnicodeBidirectional, dependencies);
            GetSemanticDependencies(rdlStyle.Calendar, dependencies);
            GetSemanticDependencies(rdlStyle.NumeralLanguage, dependencies);
            GetSemanticDependencies(rdlStyle.NumeralVariant, dependencies);
        }

        /// <summary>
        /// A title contributes its caption and, when present, its style.
        /// </summary>
        private void GetSemanticDependencies(Title rdlTitle, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlTitle == null)
            {
                return;
            }
            GetSemanticDependencies(rdlTitle.Caption, dependencies);
            if (rdlTitle.HasStyle)
            {
                GetSemanticDependencies(rdlTitle.Style, dependencies);
            }
        }

        /// <summary>
        /// Adds the hidden-state expression and, by name, the report item whose toggle controls
        /// this visibility.
        /// </summary>
        private void GetSemanticDependencies(Visibility rdlVisibility, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (rdlVisibility == null)
            {
                return;
            }
            GetSemanticDependencies(rdlVisibility.Hidden, dependencies);
            CreateDependencyByName(rdlVisibility.ToggleItem, ReportElementType.ReportItem, dependencies);
        }

        /// <summary>
        /// Adds a name-only reference with no sub-list, skipping null or empty names. An existing
        /// key is left untouched, so a field list already gathered for the same data set is kept.
        /// </summary>
        private void CreateDependencyByName(string name, ReportElementType type, IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies)
        {
            if (!String.IsNullOrEmpty(name))
            {
                ObjectDependency dependency = new ObjectDependency(type, name, null);
                if (!dependencies.Keys.Contains(dependency))
                {
                    dependencies.Add(dependency, null);
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns the element for an RDL object, creating it on first request. On creation it
        /// walks the object's references and links the new element to an element for each
        /// referenced object that the report can resolve, creating those recursively as well.
        /// </summary>
        internal ISemanticElement CreateOrUpdateRepoObject(IPersistible rdlObject)
        {
            if (!_rdlObjects.ContainsKey(rdlObject))
            {
                ISemanticElement element;
                // Created with whatever `_saveType` holds at this moment, which is set by
                // `DecomposeDocument`.
                element = new RdlSemanticElement(rdlObject, _saveType);
                // Mapped before the dependency walk and the recursion below. If a referenced
                // object leads back to this one, the inner call finds it in the map and returns
                // it, instead of recursing without end.
                _rdlObjects.Add(rdlObject, element);
                IDictionary<ObjectDependency, IList<ObjectDependency>> dependencies = new Dictionary<ObjectDependency, IList<ObjectDependency>>();
                // Only report items, data sets, data sources and report parameters have a walk.
                // Any other object, an embedded image for example, gets an element with no
                // dependencies.
                if (rdlObject is ReportItem)
                {
                    GetSemanticDependencies(rdlObject as ReportItem, dependencies);
                }
                else if (rdlObject is DataSet)
                {
                    GetSemanticDependencies(rdlObject as DataSet, dependencies);
                }
                else if (rdlObject is DataSource)
                {
                    GetSemanticDependencies(rdlObject as DataSource, dependencies);
                }
                else if (rdlObject is ReportParameter)
                {
                    GetSemanticDependencies(rdlObject as ReportParameter, dependencies);
                }
                IPersistible depObject;
                IReportLink parent;
                ISemanticElement depRepoObject = null;
                Dependency repoDependency = null;
                // Each collected reference is resolved by name and type inside this report. A name
                // the report cannot find adds no dependency.
                foreach (ObjectDependency objRef in dependencies.Keys)
                {

                    depObject = _report.FindByName(objRef.Name, objRef.Type);
                    if (depObject != null)
                    {
                        //This is to stop Semantic Dependency on an RDL Object that is an ancestor of another.
                        if (objRef.Type == ReportElementType.ReportItem)
                        {
                            // For report-item references, the walk climbs the parent chain
                            // starting at the referenced item itself. If it meets this object
                            // first, the target is this object or something inside it and is
                            // skipped, since its content is already part of this element. If it
                            // reaches a `Report`, the dependency is recorded. If the chain ends
                            // without either, nothing is added.
                            parent = depObject as IReportLink;
                            while (parent != null)
                            {
                                if (parent.Equals(rdlObject))
                                {
                                    break;
                                }
                                else if (parent is Report)
                                {
                                    // Creates or reuses the element for the referenced item, then
                                    // records the link by type, name and display name in this
                                    // element's metadata.
                                    depRepoObject = CreateOrUpdateRepoObject(depObject);
                                    repoDependency = ((MetaDataWrapper)element.MetaData).AddDependency(depRepoObject, objRef.Type, objRef.Name, depObject.DisplayName);
                                    break;
                                }
                                else
                                {
                                    parent = parent.ParentElement;
                                }
                            }
                        }
                        else
                        {
                            // Non-item references, such as data sets, data sources or embedded
                            // images, are linked directly without an ancestry check.
                            depRepoObject = CreateOrUpdateRepoObject(depObject);
                            repoDependency = ((MetaDataWrapper)element.MetaData).AddDependency(depRepoObject, objRef.Type, objRef.Name, depObject.DisplayName);
                        }
                        // Attaches the fields grouped under a data set key as sub-dependencies of
                        // the recorded link. For example, a table using `Amount` and `Region` from
                        // `Sales` gets one dependency on `Sales` with those 2 sub-dependencies.
                        if (repoDependency != null && dependencies[objRef] != null)
                        {
                            foreach (ObjectDependency subDependency in dependencies[objRef])
                            {
                                repoDependency.AddSubDependency(subDependency.Name, subDependency.Type);
                            }
                        }
                    }
                }
                return element;
            }
            else
            {
                // Already processed: the cached element is returned and its dependencies are not
                // walked again.
                return _rdlObjects[rdlObject];
            }

        }
    }
}
