/*
 * Wraps an RDL matrix model so a report control can lay it out on one absolute grid and hear about
 * every edit to it. Column groupings take the top rows, one row each, and row groupings take the
 * left columns, one column each, so the corner spans both blocks. Matrix rows start below the
 * column-grouping rows, matrix columns start right of the row-grouping columns, and the subtotal
 * row and column come straight after them. The constructor subscribes to the matrix and every
 * nested grouping, row, column and cell, and the collection handlers attach or detach items as
 * they are added or removed. Each event is logged and then forwarded to the single
 * IMatrixRDLEventsHandler. Close must be called to detach everything and drop the handler.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.UI.ReportControls.Primatives
{
    /// <summary>
    /// Handles RDL matrix +
    ///    * static and dynamic column and row groupings
    ///    * matrix column and rows
    ///    * matrix cells
    ///    * matrix corner opposite static column groupings and static row groupings
    /// </summary>
    internal class MatrixRDLWrapper
    {
        /// <summary>
        /// Receiver for every change notification the wrapper relays. Each method gets the original
        /// sender and event args unchanged. For collection events it is called only after the
        /// wrapper has already attached to added items or detached from removed ones.
        /// </summary>
        public interface IMatrixRDLEventsHandler
        {
            /// <summary>
            /// Sender is the RDL.MatrixRow whose property changed; the cell events further down
            /// carry the individual RDL.MatrixCell instead.
            /// </summary>
            void MatrixRow_PropertyChanged(object sender, PropertyChangedEventArgs e);
            void MatrixColumn_PropertyChanged(object sender, PropertyChangedEventArgs e);
            /// <summary>
            /// Called for changes to the matrix's MatrixRows collection itself, after new rows and
            /// their cells have been wired.
            /// </summary>
            void MatrixRows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e);
            void MatrixColumns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e);
            /// <summary>
            /// Raised by the StaticRows collection of any row grouping whose DynamicRows is null;
            /// sender tells which grouping's list changed.
            /// </summary>
            void StaticRows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e);
            void DynamicRows_PropertyChanged(object sender, PropertyChangedEventArgs e);
            void StaticColumns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e);
            void DynamicColumns_PropertyChanged(object sender, PropertyChangedEventArgs e);
            void RowGrouping_PropertyChanged(object sender, PropertyChangedEventArgs e);
            void ColumnGrouping_PropertyChanged(object sender, PropertyChangedEventArgs e);
            void ColumnGroupings_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e);
            void RowGroupings_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e);
            /// <summary>
            /// Fires only if the matrix had a non-null Corner when the wrapper was constructed.
            /// </summary>
            void Corner_PropertyChanged(object sender, PropertyChangedEventArgs e);
            void MatrixCells_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e);
            void MatrixCell_PropertyChanged(object sender, PropertyChangedEventArgs e);
            void StaticRow_PropertyChanged(object sender, PropertyChangedEventArgs e);
            void StaticColumn_PropertyChanged(object sender, PropertyChangedEventArgs e);
        }

        /// <summary>
        /// Static and shared by all instances, because the static traversal helpers also log
        /// through it.
        /// </summary>
        private static TorriRa.Logging.ILogger Logger = BusinessLayer.SDK.GetLogger(typeof(MatrixRDLWrapper));

        /// <summary>
        /// The wrapped model, fixed for the wrapper's lifetime. Every span and index below is
        /// computed from its current collection counts on each call, so results track edits without
        /// any caching.
        /// </summary>
        private RDL.Matrix _rdlMatrix;
        /// <summary>
        /// Target for forwarded events. Close sets it to null, and any event that arrives after
        /// that is logged as an error instead of forwarded.
        /// </summary>
        private IMatrixRDLEventsHandler _eventsHandler;

        /// <summary>
        /// Subscribes before returning, so the handler can be called as soon as construction
        /// finishes. The matrix and its RowGroupings, ColumnGroupings, MatrixRows and MatrixColumns
        /// collections must be non-null here.
        /// </summary>
        public MatrixRDLWrapper(RDL.Matrix rdlMatrix, IMatrixRDLEventsHandler eventsHandler)
        {
            _rdlMatrix = rdlMatrix;
            _eventsHandler = eventsHandler;

            SubscribeRDLEvents();
        }

        /// <summary>
        /// One grid column per row grouping; with 3 row groupings the corner is 3 columns wide.
        /// </summary>
        public int CornerColumnSpan
        {
            get { return _rdlMatrix.RowGroupings.Count; }
        }

        /// <summary>
        /// One grid row per column grouping; with 2 column groupings the corner is 2 rows tall.
        /// </summary>
        public int CornerRowSpan
        {
            get { return _rdlMatrix.ColumnGroupings.Count; }
        }

        /// <summary>
        /// Returns the absolute row index from which row groupings row indexes start.
        /// </summary>
        public int RowGroupingsStartingAbsRowIndex
        {
            // Delegates to the static helper so callers without an instance get the same answer.
            // This equals CornerRowSpan, because row groupings begin directly below the corner.
            get { return GetRowGroupingsStartingAbsRowIndex(_rdlMatrix); }
        }

        /// <summary>
        /// Returns the absolute column index from which column groupings column indexes start.
        /// </summary>
        public int ColumnGroupingsStartingAbsColumnIndex
        {
            // Equals CornerColumnSpan, because column groupings begin directly right of the
            // corner.
            get { return GetColumnGroupingsStartingAbsColumnIndex(_rdlMatrix); }
        }

        /// <summary>
        /// Number of rows used for rendering each row in dynamic rows.
        /// </summary>
        public int RowGroupingDynamicRowsRowSpan
        {
            // Each instance of a dynamic row group is drawn as one grid row per MatrixRow; with 2
            // MatrixRows every group instance occupies 2 rows.
            get { return _rdlMatrix.MatrixRows.Count; }
        }

        /// <summary>
        /// Number of columns used for rendering each column in dynamic columns.
        /// </summary>
        public int ColumnGroupingDynamicColumnsColumnSpan
        {
            // Each instance of a dynamic column group is drawn as one grid column per
            // MatrixColumn.
            get { return _rdlMatrix.MatrixColumns.Count; }
        }

        /// <summary>
        /// The starting row index, based on the full matrix of row, of the MatrixRow for dynamic rows grouping.
        /// </summary>
        public int MatrixRowsSectionStartingAbsRowIndex
        {
            // Matrix rows sit right under the column-grouping rows, so their first absolute row is
            // the corner height.
            get { return CornerRowSpan; }
        }

        /// <summary>
        /// The starting column index, based on the full matrix of columns, of the MatrixColumn for the dynamic column grouping.
        /// </summary>
        public int MatrixColumnsSectionStartingAbsColumnIndex
        {
            // Matrix columns sit right of the row-grouping columns, so their first absolute column
            // is the corner width.
            get { return CornerColumnSpan; }
        }

        /// <summary>
        /// Height in dynamic rows subtotal inferred by the heights of the MatrixRows.
        /// </summary>
        public double DynamicRowsSubtotalRowHeight
        {
            // Adds up the pixel heights of all matrix rows, so the subtotal row is as tall as one
            // full dynamic row instance. With heights 20 and 25 the result is 45; with no matrix
            // rows it is 0.
            get
            {
                double height = 0;
                foreach (MatrixRow matrixRow in _rdlMatrix.MatrixRows)
                {
                    height += matrixRow.Height.Pixels;
                }

                return height;
            }
        }

        /// <summary>
        /// The dynamics rows subtotal row index.  It's value will be equal to the number of rows in the
        /// full matrix of rows up to but not including the subtotal row.
        /// </summary>
        public int DynamicRowsSubtotalStartingAbsRowIndex
        {
            // Counts the column-grouping rows plus the matrix rows above the subtotal. With 2
            // column groupings and 4 matrix rows, matrix rows fill absolute rows 2 to 5 and the
            // subtotal row is 6.
            get { return _rdlMatrix.ColumnGroupings.Count + _rdlMatrix.MatrixRows.Count; }
        }

        /// <summary>
        /// Width in dynamic columns subtotal inferred by the widths of the MatrixColumns.
        /// </summary>
        public double DynamicColumnsSubtotalColumnWidth
        {
            // Adds up the pixel widths of all matrix columns; an empty collection gives 0.
            get
            {
                double width = 0;
                foreach (MatrixColumn matrixColumn in _rdlMatrix.MatrixColumns)
                {
                    width += matrixColumn.Width.Pixels;
                }

                return width;
            }
        }

        /// <summary>
        /// The dynamics columns subtotal colun index.  It's value will be equal to the number of columns in the
        /// full matrix of columns up to but not including the subtotal column.
        /// </summary>
        public int DynamicColumnsSubtotalStartingAbsColumnIndex
        {
            // With 3 row groupings and 5 matrix columns, matrix columns fill absolute columns 3 to
            // 7 and the subtotal column is 8.
            get { return _rdlMatrix.RowGroupings.Count + _rdlMatrix.MatrixColumns.Count; }
        }

        /// <summary>
        /// Static form used by the instance property; it reads only the live ColumnGroupings count.
        /// </summary>
        public static int GetRowGroupingsStartingAbsRowIndex(RDL.Matrix matrix)
        {
            return matrix.ColumnGroupings.Count;
        }

        /// <summary>
        /// Static form used by the instance property; it reads only the live RowGroupings count.
        /// </summary>
        public static int GetColumnGroupingsStartingAbsColumnIndex(RDL.Matrix matrix)
        {
            return matrix.RowGroupings.Count;
        }

        /// <summary>
        /// Handles column groupings in a traversal of the column row groupings.  The handler is called back
        /// for each column grouping, with either static columns or dynamic columns.
        /// </summary>
        public static void TraverseColumnGroupings(
            ColumnGroupings columnGroupings,
            HandleStaticColumnsCallback staticColumnsCallback,
            HandleDynamicColumnsCallback dynamicColumnsCallback
        )
        {
            // step through each column grouping for row/col matrix
            for (int sectionalColumnIndex = 0; sectionalColumnIndex < columnGroupings.Count; sectionalColumnIndex++)
            {
                // The loop index is both the grouping's sectional index and its absolute grid row,
                // since column groupings start at row 0.
                ColumnGrouping columnGrouping = columnGroupings[sectionalColumnIndex];
                // DynamicColumns is checked first, so a grouping with both parts set is reported
                // only as dynamic.
                if (columnGrouping.DynamicColumns != null)
                {
                    // A null callback skips that kind of grouping. The index still advances, so
                    // later groupings keep their true positions.
                    if (dynamicColumnsCallback != null)
                    {
                        dynamicColumnsCallback(sectionalColumnIndex, columnGrouping, columnGrouping.DynamicColumns);
                    }
                    continue;
                }

                if (columnGrouping.StaticColumns != null)
                {
                    if (staticColumnsCallback != null)
                    {
                        staticColumnsCallback(sectionalColumnIndex, columnGrouping, columnGrouping.StaticColumns);
                    }
                    continue;
                }

                // A grouping with neither part gets no callback. It is logged and the traversal
                // goes on to the next grouping.
                Logger.Error("TraverseColumnGroupings() column grouping #" + sectionalColumnIndex + " has neither DynamicColumns nor StaticColumns");
            }
        }

        /// <summary>
        /// Handles row groupings in a traversal of the row groupings.  The handler is called back
        /// for each row grouping, with either static rows or dynamic rows.
        /// </summary>
        public static void TraverseRowGroupings(
            RowGroupings rowGroupings,
            HandleStaticRowsCallback staticRowsCallback,
            HandleDynamicRowsCallback dynamicRowsCallback
        )
        {
            // step through each row grouping for row/col matrix
            for (int sectionalRowIndex = 0; sectionalRowIndex < rowGroupings.Count; sectionalRowIndex++)
            {
                // The loop index is both the sectional index and the absolute grid column, since
                // row groupings start at column 0.
                RowGrouping rowGrouping = rowGroupings[sectionalRowIndex];
                // Dynamic rows take precedence over static rows, mirroring the column traversal
                // and the subscription code.
                if (rowGrouping.DynamicRows != null)
                {
                    if (dynamicRowsCallback != null)
                    {
                        // A null callback skips dynamic groupings without disturbing the index
                        // sequence.
                        dynamicRowsCallback(sectionalRowIndex, rowGrouping, rowGrouping.DynamicRows);
                    }
                    continue;
                }

                if (rowGrouping.StaticRows != null)
                {
                    if (staticRowsCallback != null)
                    {
                        staticRowsCallback(sectionalRowIndex, rowGrouping, rowGrouping.StaticRows);
                    }
                    continue;
                }

                // Reached only when both DynamicRows and StaticRows are null; no callback runs for
                // this index.
                Logger.Error("TraverseRowGroupings() row grouping #" + sectionalRowIndex + " has neither DynamicRows nor StaticRows");
            }
        }

        /// <summary>
        /// Detaches from the model first, while the subscription tree can still be walked, and then
        /// drops the handler. After this, the wrapper forwards nothing.
        /// </summary>
        public void Close()
        {
            UnsubscribeRDLEvents();
            _eventsHandler = null;
        }

        /// <summary>
        /// Gets the sectional based column index of a row grouping, that is, the index relative to the first
        /// row grouping.
        /// </summary>
        public int GetSectionalColumnIndex(RDL.RowGrouping rowGrouping)
        {
            // Position within RowGroupings, which here is also the grid column of that grouping. A
            // grouping not in the collection yields whatever IndexOf reports, and that passes
            // through unchanged.
            return _rdlMatrix.RowGroupings.IndexOf(rowGrouping);
        }

        /// <summary>
        /// Gets the absolute column index of a row grouping's sectional column index.  Absolute column indexes
        /// take into account corner spans and any sectional index.  For row groupings, this value happens
        /// to be a 0-based value, since there is no other section to the left of row groupings, i.e., only
        /// the matrix corner.
        /// </summary>
        public int GetAbsoluteColumnIndexFromRowGroupingSectionalIndex(int rowGroupingSectionalColumnIndex)
        {
            // Identity mapping: only the corner lies left of the row groupings and it starts at
            // the same column 0, so sectional index 2 is absolute column 2.
            return rowGroupingSectionalColumnIndex;
        }

        /// <summary>
        /// Gets the absolute column index of a row grouping, corresponding to the sectional index of the given row grouping.
        /// </summary>
        public int GetAbsoluteColumnIndex(RDL.RowGrouping rowGrouping)
        {
            // Chains the lookup and the mapping; a not-found index from the lookup is returned as
            // is.
            return GetAbsoluteColumnIndexFromRowGroupingSectionalIndex(GetSectionalColumnIndex(rowGrouping));
        }

        /// <summary>
        /// Gets the sectional based column index of a matrix column, that is, the index relative to the first
        /// matrix column.
        /// </summary>
        public int GetSectionalColumnIndex(RDL.MatrixColumn matrixColumn)
        {
            // Position within MatrixColumns; this is also the cell position used inside each row's
            // MatrixCells.
            return _rdlMatrix.MatrixColumns.IndexOf(matrixColumn);
        }

        /// <summary>
        /// Gets the absolute column index of a matrix column's sectional column index.  Absolute column indexes
        /// take into account corner spans and any sectional index.  For matrix columns, this value happens
        /// to be MatrixColumnsSectionStartingAbsColumnIndex + matrixColumnSectionalColumnIndex, since there is
        /// another section to the left of matrix columns, i.e., row groupings.
        /// </summary>
        public int GetAbsoluteColumnIndexFromMatrixColumnSectionalIndex(int matrixColumnSectionalColumnIndex)
        {
            // Shifts by the row-grouping width. With 3 row groupings, sectional index 1 becomes
            // absolute column 4.
            return this.MatrixColumnsSectionStartingAbsColumnIndex + matrixColumnSectionalColumnIndex;
        }

        /// <summary>
        /// Gets the absolute column index of a matrix column, corresponding to the sectional index of the given matrix column.
        /// </summary>
        public int GetAbsoluteColumnIndex(RDL.MatrixColumn matrixColumn)
        {
            // A matrix column missing from the collection gives its not-found index plus the
            // corner width.
            return GetAbsoluteColumnIndexFromMatrixColumnSectionalIndex(GetSectionalColumnIndex(matrixColumn));
        }

        /// <summary>
        /// Gets the sectional based row index of a column grouping, that is, the index relative to the first
        /// column grouping.
        /// </summary>
        public int GetSectionalRowIndex(RDL.ColumnGrouping columnGrouping)
        {
            // Position within ColumnGroupings, which here is also the grid row of that grouping.
            return _rdlMatrix.ColumnGroupings.IndexOf(columnGrouping);
        }

        /// <summary>
        /// Gets the absolute row index of a column grouping's sectional row index.  Absolute row indexes
        /// take into account corner spans and any sectional index.  For column groupings, this value happens
        /// to be a 0-based value, since there is no other section above column groupings, i.e., only
        /// the matrix corner.
        /// </summary>
        public int GetAbsoluteRowIndexFromColumnGroupingSectionalIndex(int columnGroupingSectionalRowIndex)
        {
            // Identity mapping, because column groupings start at absolute row 0.
            return columnGroupingSectionalRowIndex;
        }

        /// <summary>
        /// Gets the absolute row index of a column grouping's sectional row index.  Absolute row indexes
        /// take into account corner spans and any sectional index.  For column grouping rows, this value happens
        /// to be a 0-based value, since there is no other section above column groupings, i.e., only
        /// the matrix corner.
        /// </summary>
        public int GetAbsoluteRowIndex(RDL.ColumnGrouping columnGrouping)
        {
            // Looks up the grouping's index and maps it; for column groupings the two values are
            // the same.
            return GetAbsoluteRowIndexFromColumnGroupingSectionalIndex(GetSectionalRowIndex(columnGrouping));
        }

        /// <summary>
        /// Gets the sectional based row index of a matrix row, that is, the index relative to the first
        /// matrix row.
        /// </summary>
        public int GetSectionalRowIndex(RDL.MatrixRow matrixRow)
        {
            // Position within MatrixRows, counted from the first matrix row rather than from the
            // top of the grid.
            return _rdlMatrix.MatrixRows.IndexOf(matrixRow);
        }

        /// <summary>
        /// Gets the absolute row index of a matrix row's sectional row index.  Absolute row indexes
        /// take into account corner spans and any sectional index.  For matrix rows, this value happens
        /// to be MatrixRowsSectionStartingAbsRowIndex + matrixRowSectionalRowIndex, since there is
        /// another section above matrix rows, i.e., column groupings.
        /// </summary>
        public int GetAbsoluteRowIndexFromMatrixRowSectionalIndex(int matrixRowSectionalRowIndex)
        {
            // Shifts by the column-grouping height. With 2 column groupings, matrix row 0 becomes
            // absolute row 2.
            return this.MatrixRowsSectionStartingAbsRowIndex + matrixRowSectionalRowIndex;
        }

        /// <summary>
        /// Gets the absolute row index of a matrix row, corresponding to the sectional index of the given matrix row.
        /// </summary>
        public int GetAbsoluteRowIndex(RDL.MatrixRow matrixRow)
        {
            // Combines lookup and shift; the row must belong to this wrapper's matrix for the
            // result to be meaningful.
            return GetAbsoluteRowIndexFromMatrixRowSectionalIndex(GetSectionalRowIndex(matrixRow));
        }

        /// <summary>
        /// Gets the matrix cell that intersects the given row and column.
        /// 
        /// This value can only be found by using the index of the column within the _rdlMatrix column's collection while
        /// traversing the given row's collection (of cells).  Stated another way, if a row of a matrix is thought of as an
        /// iteration, then a column iteration is performed for each row.
        /// </summary>
        public MatrixCell GetIntersectionGridCell(MatrixRow row, MatrixColumn column)
        {
            // Cells inside a row are stored in column order, so the column's position in
            // MatrixColumns is the index into that row's MatrixCells.
            int matrixColumnIndex = _rdlMatrix.MatrixColumns.IndexOf(column);
            // A negative index means the column was not found in this matrix; the method logs and
            // returns null instead of indexing.
            if (matrixColumnIndex < 0)
            {
                Logger.Error("GetIntersectionGridCell() failed to get the column index; " + matrixColumnIndex);
                return null;
            }

            // Guards a row that has fewer cells than there are columns. For example, column index
            // 2 in a row with 2 cells logs an error and returns null.
            if (matrixColumnIndex >= row.MatrixCells.Count)
            {
                Logger.Error("GetIntersectionGridCell() column index (" + matrixColumnIndex + ") >= row cell count (" + row.MatrixCells.Count + ")");
                return null;
            }

            return row.MatrixCells[matrixColumnIndex];
        }

        /// <summary>
        /// Mirrors SubscribeRDLEvents step by step. Removal uses delegates built from the same
        /// instance methods, which compare equal to the ones added, so the right subscriptions come
        /// off. It walks the collections as they stand now.
        /// </summary>
        private void UnsubscribeRDLEvents()
        {
            // Same null test as at subscription; a corner that was null then had nothing attached.
            if (_rdlMatrix.Corner != null)
            {
                _rdlMatrix.Corner.PropertyChanged -= new PropertyChangedEventHandler(Corner_PropertyChanged);
            }
            _rdlMatrix.RowGroupings.CollectionChanged -= new NotifyCollectionChangedEventHandler(RowGroupings_CollectionChanged);
            _rdlMatrix.ColumnGroupings.CollectionChanged -= new NotifyCollectionChangedEventHandler(ColumnGroupings_CollectionChanged);
            // Each grouping's cleanup also detaches its dynamic part, or its static list and every
            // static item in it.
            foreach (RDL.ColumnGrouping columnGrouping in _rdlMatrix.ColumnGroupings)
            {
                CleanupColumnGroupingEventHandlers(columnGrouping);
            }
            foreach (RDL.RowGrouping rowGrouping in _rdlMatrix.RowGroupings)
            {
                CleanupRowGroupingEventHandlers(rowGrouping);
            }

            _rdlMatrix.MatrixColumns.CollectionChanged -= new NotifyCollectionChangedEventHandler(MatrixColumns_CollectionChanged);
            _rdlMatrix.MatrixRows.CollectionChanged -= new NotifyCollectionChangedEventHandler(MatrixRows_CollectionChanged);
            // Row cleanup also detaches the row's cell collection and each cell, so nothing under
            // a row keeps calling back.
            foreach (RDL.MatrixColumn column in _rdlMatrix.MatrixColumns)
            {
                CleanupMatrixColumnEventHandlers(column);
            }
            foreach (RDL.MatrixRow row in _rdlMatrix.MatrixRows)
            {
                CleanupMatrixRowAndCellsEventHandlers(row);
            }
        }

        /// <summary>
        /// Collection-level handlers go on first, then every existing item, so items present now
        /// and items added later by collection events end up wired the same way.
        /// </summary>
        private void SubscribeRDLEvents()
        {
            // The corner is observed only if it exists at this moment; nothing here watches for a
            // corner being set later.
            if (_rdlMatrix.Corner != null)
            {
                _rdlMatrix.Corner.PropertyChanged += new PropertyChangedEventHandler(Corner_PropertyChanged);
            }

            _rdlMatrix.RowGroupings.CollectionChanged += new NotifyCollectionChangedEventHandler(RowGroupings_CollectionChanged);
            _rdlMatrix.ColumnGroupings.CollectionChanged += new NotifyCollectionChangedEventHandler(ColumnGroupings_CollectionChanged);
            // Existing column groupings are wired here; later additions arrive through
            // ColumnGroupings_CollectionChanged.
            foreach (RDL.ColumnGrouping columnGrouping in _rdlMatrix.ColumnGroupings)
            {
                SetupColumnGroupingEventHandlers(columnGrouping);
            }
            foreach (RDL.RowGrouping rowGrouping in _rdlMatrix.RowGroupings)
            {
                SetupRowGroupingEventHandlers(rowGrouping);
            }

            _rdlMatrix.MatrixColumns.CollectionChanged += new NotifyCollectionChangedEventHandler(MatrixColumns_CollectionChanged);
            _rdlMatrix.MatrixRows.CollectionChanged += new NotifyCollectionChangedEventHandler(MatrixRows_CollectionChanged);
            // Existing columns get property handlers here; additions go through
            // MatrixColumns_CollectionChanged.
            foreach (RDL.MatrixColumn column in _rdlMatrix.MatrixColumns)
            {
                SetupMatrixColumnEventHandlers(column);
            }
            // Each row brings its own cell collection, which is wired along with the row.
            foreach (RDL.MatrixRow row in _rdlMatrix.MatrixRows)
            {
                SetupMatrixRowAndCellsEventHandlers(row);
            }
        }

        private void SetupStaticColumnEventHandler(RDL.StaticColumn rdlStaticColumn)
        {
            // One PropertyChanged subscription per static column; the matching cleanup removes the
            // same delegate.
            rdlStaticColumn.PropertyChanged += new PropertyChangedEventHandler(StaticColumn_PropertyChanged);
        }

        private void CleanupStaticColumnEventHandler(RDL.StaticColumn rdlStaticColumn)
        {
            rdlStaticColumn.PropertyChanged -= new PropertyChangedEventHandler(StaticColumn_PropertyChanged);
        }

        /// <summary>
        /// The grouping's own PropertyChanged is always attached. After that only one of its two
        /// parts is wired, with dynamic chosen over static.
        /// </summary>
        private void SetupColumnGroupingEventHandlers(RDL.ColumnGrouping columnGrouping)
        {
            columnGrouping.PropertyChanged += new PropertyChangedEventHandler(ColumnGrouping_PropertyChanged);
            if (columnGrouping.DynamicColumns != null)
            {
                // Return right away, so a grouping that also has StaticColumns does not get its
                // static list observed.
                columnGrouping.DynamicColumns.PropertyChanged += new PropertyChangedEventHandler(DynamicColumns_PropertyChanged);
                return;
            }

            if (columnGrouping.StaticColumns != null)
            {
                // The static list is watched so that later additions and removals of static
                // columns adjust their subscriptions.
                columnGrouping.StaticColumns.CollectionChanged += new NotifyCollectionChangedEventHandler(StaticColumns_CollectionChanged);
                foreach (RDL.StaticColumn rdlStaticColumn in columnGrouping.StaticColumns)
                {
                    this.SetupStaticColumnEventHandler(rdlStaticColumn);
                }
                return;
            }

            // The grouping's PropertyChanged stays attached even in this error case.
            Logger.Error("SetupColumnGroupingEventHandlers() a column grouping has neither dynamic columns nor static columns");
        }

        /// <summary>
        /// Picks its branch from the grouping's DynamicColumns and StaticColumns at the time of the
        /// call. It therefore removes exactly what setup added only if that dynamic or static
        /// choice has not changed in between.
        /// </summary>
        private void CleanupColumnGroupingEventHandlers(RDL.ColumnGrouping columnGrouping)
        {
            columnGrouping.PropertyChanged -= new PropertyChangedEventHandler(ColumnGrouping_PropertyChanged);

            if (columnGrouping.DynamicColumns != null)
            {
                // Mirrors the early return in setup, so static columns are left untouched when a
                // dynamic part exists.
                columnGrouping.DynamicColumns.PropertyChanged -= new PropertyChangedEventHandler(DynamicColumns_PropertyChanged);
                return;
            }

            if (columnGrouping.StaticColumns != null)
            {
                columnGrouping.StaticColumns.CollectionChanged -= new NotifyCollectionChangedEventHandler(StaticColumns_CollectionChanged);
                // Every static column currently in the list is detached along with the list
                // handler.
                foreach (RDL.StaticColumn rdlStaticColumn in columnGrouping.StaticColumns)
                {
                    this.CleanupStaticColumnEventHandler(rdlStaticColumn);
                }
                return;
            }

            Logger.Error("CleanupColumnGroupingEventHandlers() a column grouping has neither dynamic columns nor static columns");
        }

        private void SetupStaticRowEventHandler(RDL.StaticRow rdlStaticRow)
        {
            // Counterpart of SetupStaticColumnEventHandler for the row side.
            rdlStaticRow.PropertyChanged += new PropertyChangedEventHandler(StaticRow_PropertyChanged);
        }

        private void CleanupStaticRowEventHandler(RDL.StaticRow rdlStaticRow)
        {
            rdlStaticRow.PropertyChanged -= new PropertyChangedEventHandler(StaticRow_PropertyChanged);
        }

        /// <summary>
        /// Same scheme as the column side: always the grouping's PropertyChanged, then dynamic rows
        /// in preference to static rows.
        /// </summary>
        private void SetupRowGroupingEventHandlers(RDL.RowGrouping rowGrouping)
        {
            rowGrouping.PropertyChanged += new PropertyChangedEventHandler(RowGrouping_PropertyChanged);

            if (rowGrouping.DynamicRows != null)
            {
                // Only DynamicRows is observed for this grouping; any StaticRows on it stays
                // unwired.
                rowGrouping.DynamicRows.PropertyChanged += new PropertyChangedEventHandler(DynamicRows_PropertyChanged);
                return;
            }

            if (rowGrouping.StaticRows != null)
            {
                // Watching the static list keeps later-added static rows subscribed through
                // StaticRows_CollectionChanged.
                rowGrouping.StaticRows.CollectionChanged += new NotifyCollectionChangedEventHandler(StaticRows_CollectionChanged);
                foreach (RDL.StaticRow rdlStaticRow in rowGrouping.StaticRows)
                {
                    this.SetupStaticRowEventHandler(rdlStaticRow);
                }
                return;
            }

            Logger.Error("SetupRowGroupingEventHandlers() a row grouping has neither dynamic rows nor static rows");
        }

        private void CleanupRowGroupingEventHandlers(RDL.RowGrouping rowGrouping)
        {
            // Detaches the grouping handler even when the grouping turns out to have neither part.
            rowGrouping.PropertyChanged -= new PropertyChangedEventHandler(RowGrouping_PropertyChanged);

            if (rowGrouping.DynamicRows != null)
            {
                rowGrouping.DynamicRows.PropertyChanged -= new PropertyChangedEventHandler(DynamicRows_PropertyChanged);
                return;
            }

            if (rowGrouping.StaticRows != null)
            {
                // Removes the list handler first, then each static row currently in the list.
                rowGrouping.StaticRows.CollectionChanged -= new NotifyCollectionChangedEventHandler(StaticRows_CollectionChanged);
                foreach (RDL.StaticRow rdlStaticRow in rowGrouping.StaticRows)
                {
                    this.CleanupStaticRowEventHandler(rdlStaticRow);
                }
                return;
            }

            Logger.Error("CleanupRowGroupingEventHandlers() a row grouping has neither dynamic rows nor static rows");
        }

        private void SetupMatrixColumnEventHandlers(RDL.MatrixColumn column)
        {
            // Matrix columns have no child collection here, so a single property handler covers
            // them.
            column.PropertyChanged += new PropertyChangedEventHandler(MatrixColumn_PropertyChanged);
        }

        private void CleanupMatrixColumnEventHandlers(RDL.MatrixColumn column)
        {
            column.PropertyChanged -= new PropertyChangedEventHandler(MatrixColumn_PropertyChanged);
        }

        private void SetupMatrixCellEventHandlers(RDL.MatrixCell rdlCell)
        {
            // Cells are watched one by one, because cell property changes go to the handler
            // separately from row changes.
            rdlCell.PropertyChanged += new PropertyChangedEventHandler(MatrixCell_PropertyChanged);
        }

        private void CleanupMatrixCellEventHandlers(RDL.MatrixCell rdlCell)
        {
            rdlCell.PropertyChanged -= new PropertyChangedEventHandler(MatrixCell_PropertyChanged);
        }

        private void SetupMatrixRowAndCellsEventHandlers(RDL.MatrixRow row)
        {
            // A row owns its MatrixCells, so attaching to a row also means watching its cell list
            // and every cell already in it.
            row.PropertyChanged += new PropertyChangedEventHandler(MatrixRow_PropertyChanged);
            row.MatrixCells.CollectionChanged += new NotifyCollectionChangedEventHandler(MatrixCells_CollectionChanged);
            foreach (RDL.MatrixCell cell in row.MatrixCells)
            {
                SetupMatrixCellEventHandlers(cell);
            }
        }

        private void CleanupMatrixRowAndCellsEventHandlers(RDL.MatrixRow row)
        {
            // Detaches in the same order it was attached; cells removed from the row earlier were
            // already detached by MatrixCells_CollectionChanged.
            row.PropertyChanged -= new PropertyChangedEventHandler(MatrixRow_PropertyChanged);
            row.MatrixCells.CollectionChanged -= new NotifyCollectionChangedEventHandler(MatrixCells_CollectionChanged);
            foreach (RDL.MatrixCell cell in row.MatrixCells)
            {
                CleanupMatrixCellEventHandlers(cell);
            }
        }

        /// <summary>
        /// Every property relay below follows this pattern: log at debug level, then forward if a
        /// handler is set, else log an error. The IsDebugEnabled test skips building the message
        /// when debug logging is off.
        /// </summary>
        private void MatrixRow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug("MatrixRow_PropertyChanged() " + e.PropertyName);
            }

            // Null only after Close, or if the constructor was given null.
            if (_eventsHandler != null)
            {
                _eventsHandler.MatrixRow_PropertyChanged(sender, e);
                return;
            }

            // Reached when an event fires after Close, for example from an object whose
            // subscription was not found during unsubscribe.
            Logger.Error("MatrixRow_PropertyChanged() event received when handler is null");
        }

        /// <summary>
        /// Sender is the RDL.MatrixColumn that changed.
        /// </summary>
        private void MatrixColumn_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug("MatrixColumn_PropertyChanged() " + e.PropertyName);
            }

            if (_eventsHandler != null)
            {
                _eventsHandler.MatrixColumn_PropertyChanged(sender, e);
                return;
            }

            Logger.Error("MatrixColumn_PropertyChanged() event received when handler is null");
        }

        /// <summary>
        /// Collection relays first keep the subscription tree in step with the collection and only
        /// then forward, so the handler never sees a new row whose events are not yet wired.
        /// </summary>
        private void MatrixRows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Logger.IsDebugEnabled)
            {
                // Null item lists are printed as "null" instead of being dereferenced, since some
                // actions leave NewItems or OldItems unset.
                Logger.Debug("MatrixRows_CollectionChanged() " + e.Action + ", new_items=" + ((e.NewItems == null) ? "null" : e.NewItems.Count.ToString()) + ", old_items=" + ((e.OldItems == null) ? "null" : e.OldItems.Count.ToString()));
            }

            switch (e.Action)
            {
                // Each added row is wired together with its cells. Items must be RDL.MatrixRow, or
                // the cast in the foreach throws.
                case NotifyCollectionChangedAction.Add:
                    foreach (RDL.MatrixRow row in e.NewItems)
                    {
                        SetupMatrixRowAndCellsEventHandlers(row);
                    }
                    break;
                // Removed rows and their cells are detached, so edits to rows no longer in the
                // matrix stop reaching the handler.
                case NotifyCollectionChangedAction.Remove:
                    foreach (RDL.MatrixRow row in e.OldItems)
                    {
                        CleanupMatrixRowAndCellsEventHandlers(row);
                    }
                    break;
                // Replace, Move and Reset change no subscriptions here. They are logged as errors
                // and still forwarded to the handler below.
                default:
                    if (Logger.IsErrorEnabled)
                    {
                        Logger.Error("MatrixRows_CollectionChanged() unhandled event: " + e.Action + ", new_items=" + ((e.NewItems == null) ? "null" : e.NewItems.Count.ToString()) + ", old_items=" + ((e.OldItems == null) ? "null" : e.OldItems.Count.ToString()));
                    }
                    break;
            }

            // Forwarding happens for every action, handled or not.
            if (_eventsHandler != null)
            {
                _eventsHandler.MatrixRows_CollectionChanged(sender, e);
                return;
            }

            Logger.Error("MatrixRows_CollectionChanged() event received when handler is null");
        }

        /// <summary>
        /// Same add/remove bookkeeping as for matrix rows, but only a column-level property handler
        /// is involved.
        /// </summary>
        private void MatrixColumns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug("MatrixColumns_CollectionChanged() " + e.Action + ", new_items=" + ((e.NewItems == null) ? "null" : e.NewItems.Count.ToString()) + ", old_items=" + ((e.OldItems == null) ? "null" : e.OldItems.Count.ToString()));
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (RDL.MatrixColumn column in e.NewItems)
                    {
                        // Newly added columns are wired before the handler hears about them.
                        SetupMatrixColumnEventHandlers(column);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (RDL.MatrixColumn column in e.OldItems)
                    {
                        // Detaching prevents property events from columns that are no longer in
                        // the matrix.
                        CleanupMatrixColumnEventHandlers(column);
                    }
                    break;
                default:
                    if (Logger.IsErrorEnabled)
                    {
                        Logger.Error("MatrixColumns_CollectionChanged() unhandled event: " + e.Action + ", new_items=" + ((e.NewItems == null) ? "null" : e.NewItems.Count.ToString()) + ", old_items=" + ((e.OldItems == null) ? "null" : e.OldItems.Count.ToString()));
                    }
                    break;
            }

            if (_eventsHandler != null)
            {
                _eventsHandler.MatrixColumns_CollectionChanged(sender, e);
                return;
            }

            Logger.Error("MatrixColumns_CollectionChanged() event received when handler is null");
        }

        /// <summary>
        /// Raised by whichever row grouping's static list changed; the sender is that list, not the
        /// grouping.
        /// </summary>
        private void StaticRows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug("StaticRows_CollectionChanged() " + e.Action + ", new_items=" + ((e.NewItems == null) ? "null" : e.NewItems.Count.ToString()) + ", old_items=" + ((e.OldItems == null) ? "null" : e.OldItems.Count.ToString()));
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (RDL.StaticRow rdlStaticRow in e.NewItems)
                    {
                        // New static rows get a property handler so their edits are relayed
                        // through StaticRow_PropertyChanged.
                        this.SetupStaticRowEventHandler(rdlStaticRow);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (RDL.StaticRow rdlStaticRow in e.OldItems)
                    {
                        // Removed static rows are detached before the handler is told about the
                        // removal.
                        this.CleanupStaticRowEventHandler(rdlStaticRow);
                    }
                    break;
                default:
                    if (Logger.IsErrorEnabled)
                    {
                        Logger.Error("StaticRows_CollectionChanged() unhandled event: " + e.Action + ", new_items=" + ((e.NewItems == null) ? "null" : e.NewItems.Count.ToString()) + ", old_items=" + ((e.OldItems == null) ? "null" : e.OldItems.Count.ToString()));
                    }
                    break;
            }

            if (_eventsHandler != null)
            {
                _eventsHandler.StaticRows_CollectionChanged(sender, e);
                return;
            }

            Logger.Error("StaticRows_CollectionChanged() event received when handler is null");
        }

        /// <summary>
        /// Sender is a row grouping's DynamicRows object, which is observed only for property
        /// changes and has no collection bookkeeping.
        /// </summary>
        private void DynamicRows_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug("DynamicRows_PropertyChanged() " + e.PropertyName);
            }

            if (_eventsHandler != null)
            {
                _eventsHandler.DynamicRows_PropertyChanged(sender, e);
                return;
            }

            Logger.Error("DynamicRows_PropertyChanged() event received when handler is null");
        }

        /// <summary>
        /// Column counterpart of StaticRows_CollectionChanged, adjusting per-column subscriptions
        /// on add and remove.
        /// </summary>
        private void StaticColumns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug("StaticColumns_CollectionChanged() " + e.Action + ", new_items=" + ((e.NewItems == null) ? "null" : e.NewItems.Count.ToString()) + ", old_items=" + ((e.OldItems == null) ? "null" : e.OldItems.Count.ToString()));
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (RDL.StaticColumn rdlStaticColumn in e.NewItems)
                    {
                        this.SetupStaticColumnEventHandler(rdlStaticColumn);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (RDL.StaticColumn rdlStaticColumn in e.OldItems)
                    {
                        this.CleanupStaticColumnEventHandler(rdlStaticColumn);
                    }
                    break;
                default:
                    if (Logger.IsErrorEnabled)
                    {
                        Logger.Error("StaticColumns_CollectionChanged() unhandled event: " + e.Action + ", new_items=" + ((e.NewItems == null) ? "null" : e.NewItems.Count.ToString()) + ", old_items=" + ((e.OldItems == null) ? "null" : e.OldItems.Count.ToString()));
                    }
                    break;
            }

            if (_eventsHandler != null)
            {
                _eventsHandler.StaticColumns_CollectionChanged(sender, e);
                return;
            }

            Logger.Error("StaticColumns_CollectionChanged() event received when handler is null");
        }

        /// <summary>
        /// Property changes on a column grouping's DynamicColumns object, passed straight through.
        /// </summary>
        private void DynamicColumns_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug("DynamicColumns_PropertyChanged() " + e.PropertyName);
            }

            if (_eventsHandler != null)
            {
                _eventsHandler.DynamicColumns_PropertyChanged(sender, e);
                return;
            }

            Logger.Error("DynamicColumns_PropertyChanged() event received when handler is null");
        }

        /// <summary>
        /// Raised by the grouping object itself, separately from changes to its dynamic or static
        /// part.
        /// </summary>
        private void RowGrouping_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug("RowGrouping_PropertyChanged() " + e.PropertyName);
            }

            if (_eventsHandler != null)
            {
                _eventsHandler.RowGrouping_PropertyChanged(sender, e);
                return;
            }

            Logger.Error("RowGrouping_PropertyChanged() event received when handler is null");
        }

        /// <summary>
        /// Grouping-level property change on the column side; no subscriptions are adjusted here.
        /// </summary>
        private void ColumnGrouping_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug("ColumnGrouping_PropertyChanged() " + e.PropertyName);
            }

            if (_eventsHandler != null)
            {
                _eventsHandler.ColumnGrouping_PropertyChanged(sender, e);
                return;
            }

            Logger.Error("ColumnGrouping_PropertyChanged() event received when handler is null");
        }

        /// <summary>
        /// Added groupings are wired with their dynamic or static parts; removed ones are detached
        /// the same way. Because every column grouping takes one grid row, such changes also move
        /// CornerRowSpan and every absolute row index below it.
        /// </summary>
        private void ColumnGroupings_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug("ColumnGroupings_CollectionChanged() " + e.Action + ", new_items=" + ((e.NewItems == null) ? "null" : e.NewItems.Count.ToString()) + ", old_items=" + ((e.OldItems == null) ? "null" : e.OldItems.Count.ToString()));
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (RDL.ColumnGrouping columnGrouping in e.NewItems)
                    {
                        // Setup picks dynamic or static for each new grouping based on its state
                        // at the moment it is added.
                        SetupColumnGroupingEventHandlers(columnGrouping);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (RDL.ColumnGrouping columnGrouping in e.OldItems)
                    {
                        // Detaches each removed grouping along with whichever part it currently
                        // has.
                        CleanupColumnGroupingEventHandlers(columnGrouping);
                    }
                    break;
                default:
                    if (Logger.IsErrorEnabled)
                    {
                        Logger.Error("ColumnGroupings_CollectionChanged() unhandled event: " + e.Action + ", new_items=" + ((e.NewItems == null) ? "null" : e.NewItems.Count.ToString()) + ", old_items=" + ((e.OldItems == null) ? "null" : e.OldItems.Count.ToString()));
                    }
                    break;
            }

            if (_eventsHandler != null)
            {
                _eventsHandler.ColumnGroupings_CollectionChanged(sender, e);
                return;
            }

            Logger.Error("ColumnGroupings_CollectionChanged() event received when handler is null");
        }

        /// <summary>
        /// Row groupings set the corner width, so adding or removing one shifts
        /// MatrixColumnsSectionStartingAbsColumnIndex and the subtotal column index.
        /// </summary>
        private void RowGroupings_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug("RowGroupings_CollectionChanged() " + e.Action + ", new_items=" + ((e.NewItems == null) ? "null" : e.NewItems.Count.ToString()) + ", old_items=" + ((e.OldItems == null) ? "null" : e.OldItems.Count.ToString()));
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (RDL.RowGrouping rowGrouping in e.NewItems)
                    {
                        // Each new row grouping gets its grouping handler plus dynamic or static
                        // subscriptions.
                        SetupRowGroupingEventHandlers(rowGrouping);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (RDL.RowGrouping rowGrouping in e.OldItems)
                    {
                        // Removed row groupings lose their grouping, dynamic or static-list, and
                        // static-row handlers.
                        CleanupRowGroupingEventHandlers(rowGrouping);
                    }
                    break;
                default:
                    if (Logger.IsErrorEnabled)
                    {
                        Logger.Error("RowGroupings_CollectionChanged() unhandled event: " + e.Action + ", new_items=" + ((e.NewItems == null) ? "null" : e.NewItems.Count.ToString()) + ", old_items=" + ((e.OldItems == null) ? "null" : e.OldItems.Count.ToString()));
                    }
                    break;
            }

            if (_eventsHandler != null)
            {
                _eventsHandler.RowGroupings_CollectionChanged(sender, e);
                return;
            }

            Logger.Error("RowGroupings_CollectionChanged() event received when handler is null");
        }

        /// <summary>
        /// Relays property changes of the corner object that existed at construction.
        /// </summary>
        private void Corner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug("Corner_PropertyChanged() " + e.PropertyName);
            }

            if (_eventsHandler != null)
            {
                _eventsHandler.Corner_PropertyChanged(sender, e);
                return;
            }

            Logger.Error("Corner_PropertyChanged() event received when handler is null");
        }

        /// <summary>
        /// Raised by one row's MatrixCells list; every row's list shares this handler, and the
        /// sender identifies the row's collection.
        /// </summary>
        private void MatrixCells_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug("MatrixCells_CollectionChanged() " + e.Action + ", new_items=" + ((e.NewItems == null) ? "null" : e.NewItems.Count.ToString()) + ", old_items=" + ((e.OldItems == null) ? "null" : e.OldItems.Count.ToString()));
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (RDL.MatrixCell rdlCell in e.NewItems)
                    {
                        // New cells are wired individually so their property changes reach
                        // MatrixCell_PropertyChanged.
                        SetupMatrixCellEventHandlers(rdlCell);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (RDL.MatrixCell rdlCell in e.OldItems)
                    {
                        // Removed cells are detached before forwarding, mirroring the other
                        // collection relays.
                        CleanupMatrixCellEventHandlers(rdlCell);
                    }
                    break;
                default:
                    if (Logger.IsErrorEnabled)
                    {
                        Logger.Error("MatrixCells_CollectionChanged() unhandled event: " + e.Action + ", new_items=" + ((e.NewItems == null) ? "null" : e.NewItems.Count.ToString()) + ", old_items=" + ((e.OldItems == null) ? "null" : e.OldItems.Count.ToString()));
                    }
                    break;
            }

            if (_eventsHandler != null)
            {
                _eventsHandler.MatrixCells_CollectionChanged(sender, e);
                return;
            }

            Logger.Error("MatrixCells_CollectionChanged() event received when handler is null");
        }

        /// <summary>
        /// Sender is the RDL.MatrixCell that changed; use GetIntersectionGridCell or the row's cell
        /// list to place it on the grid.
        /// </summary>
        private void MatrixCell_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug("MatrixCell_PropertyChanged() " + e.PropertyName);
            }

            if (_eventsHandler != null)
            {
                _eventsHandler.MatrixCell_PropertyChanged(sender, e);
                return;
            }

            Logger.Error("MatrixCell_PropertyChanged() event received when handler is null");
        }

        /// <summary>
        /// Fires for any static row in any static row grouping that was wired through setup or a
        /// collection add.
        /// </summary>
        private void StaticRow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug("StaticRow_PropertyChanged() " + e.PropertyName);
            }

            if (_eventsHandler != null)
            {
                _eventsHandler.StaticRow_PropertyChanged(sender, e);
                return;
            }

            Logger.Error("StaticRow_PropertyChanged() event received when handler is null");
        }

        /// <summary>
        /// Column counterpart of StaticRow_PropertyChanged, forwarded unchanged.
        /// </summary>
        private void StaticColumn_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug("StaticColumn_PropertyChanged() " + e.PropertyName);
            }

            if (_eventsHandler != null)
            {
                _eventsHandler.StaticColumn_PropertyChanged(sender, e);
                return;
            }

            Logger.Error("StaticColumn_PropertyChanged() event received when handler is null");
        }

        /// <summary>
        /// Called by TraverseColumnGroupings. The index is the grouping's position in
        /// ColumnGroupings, which is also its absolute grid row.
        /// </summary>
        public delegate void HandleStaticColumnsCallback(int columnGroupingIndex, ColumnGrouping parentColumnGrouping, StaticColumns staticColumns);
        /// <summary>
        /// Given the grouping's DynamicColumns, which is never null when this is called.
        /// </summary>
        public delegate void HandleDynamicColumnsCallback(int columnGroupingIndex, ColumnGrouping parentColumnGrouping, DynamicColumns dynamicColumns);
        /// <summary>
        /// Called by TraverseRowGroupings. The index is the grouping's position in RowGroupings,
        /// which is also its absolute grid column.
        /// </summary>
        public delegate void HandleStaticRowsCallback(int rowGroupingIndex, RowGrouping parentRowGrouping, StaticRows staticRows);
        /// <summary>
        /// Used only when DynamicRows is non-null; such a grouping never gets the static callback
        /// as well.
        /// </summary>
        public delegate void HandleDynamicRowsCallback(int rowGroupingIndex, RowGrouping parentRowGrouping, DynamicRows dynamicRows);
    }
}
