/*
 * Receives change notifications from the RDL matrix through MatrixRDLWrapper and replays each one
 * on the owning MatrixControl, so the grid, its maps and the selection keep up with the RDL model.
 * Property handlers act only on the properties they check for — Height, Width, ReportItem and
 * Subtotal — and ignore or log the rest. Collection handlers handle Add and Remove and only log
 * other actions, such as Replace, Move or Reset. Size handlers throw when an RDL object has no
 * grid row or column. Structural handlers finish by recomputing layout that depends on the whole
 * structure.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using TorriRa.UI.ReportControls.Primatives;
using System.Collections.Specialized;
using TorriRa.UI.ValueConverters;
using TorriRa.RDL;

namespace TorriRa.UI.ReportControls
{
    partial class MatrixControl
    {
        /// <summary>
        /// Holds only its owner. MatrixControl creates a new one each time it builds a wrapper: in
        /// its constructor and after an unload.
        /// </summary>
        private class MatrixRDLEventsHandler : MatrixRDLWrapper.IMatrixRDLEventsHandler
        {
            //Variables
            private MatrixControl _OwnerCtrl;

            //Constructor
            public MatrixRDLEventsHandler(MatrixControl ownerCtrl)
            {
                _OwnerCtrl = ownerCtrl;
            }

            #region MatrixRDLWrapper.IMatrixRDLEventsHandler Implementation
            /// <summary>
            /// A Height change resizes the mapped grid row, then re-reads the subtotal row height
            /// from the wrapper. Other properties are ignored, and a MatrixRow with no grid row
            /// throws.
            /// </summary>
            public void MatrixRow_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "Height")
                {
                    RDL.MatrixRow matrixRow = (RDL.MatrixRow)sender;

                    GridRow gridRow = null;
                    if (_OwnerCtrl.TryGetGridRow(matrixRow, out gridRow))
                    {
                        gridRow.Height = new GridLength(LengthUnitConverter.ConvertToDi(matrixRow.Height));
                        _OwnerCtrl.UpdateUIDynamicRowsSubtotalRowHeight();
                    }
                    else
                    {
                        throw new Exception("RDL / UI matrix Row out of sync");
                    }
                }
            }//End method

            /// <summary>
            /// Column counterpart: a Width change resizes the mapped grid column and then re-reads
            /// the subtotal column width.
            /// </summary>
            public void MatrixColumn_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "Width")
                {
                    RDL.MatrixColumn matrixColumn = (RDL.MatrixColumn)sender;

                    GridColumn gridCol = null;
                    if (_OwnerCtrl.TryGetGridColumn(matrixColumn, out gridCol))
                    {
                        gridCol.Width = new GridLength(LengthUnitConverter.ConvertToDi(matrixColumn.Width));
                        _OwnerCtrl.UpdateUIDynamicColumnsSubtotalColumnWidth();
                    }
                    else
                    {
                        throw new Exception("RDL / UI matrix Column out of sync");
                    }
                }
            }//End method

            /// <summary>
            /// Each added row is created together with its detail cells, and each removed row is
            /// taken out with its cells removed from the map. The dynamic row-grouping hosts are
            /// resized to the new detail span, and the subtotal row height is refreshed, once per
            /// event rather than once per item.
            /// </summary>
            public void MatrixRows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach(RDL.MatrixRow newCollectionItem in e.NewItems)
                        {
                            if (null != newCollectionItem)
                            {
                                // Passing true places the cells right away, unlike the initial
                                // build, which places them in a second pass.
                                _OwnerCtrl.UpdateUIGrid(newCollectionItem, true);
                            }

                        }
                        // Done after the loop, so the wrapper's span covers all of the rows added
                        // in this event.
                        _OwnerCtrl.UpdateUIDynamicRowGroupingsSize();
                        _OwnerCtrl.UpdateUIDynamicRowsSubtotalRowHeight();
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (RDL.MatrixRow removedItem in e.OldItems)
                        {
                            if (null != removedItem)
                            {
                                _OwnerCtrl.RemoveUI(removedItem);
                            }
                        }
                        _OwnerCtrl.UpdateUIDynamicRowGroupingsSize();
                        _OwnerCtrl.UpdateUIDynamicRowsSubtotalRowHeight();
                        break;
                    default:
                        if (Logger.IsErrorEnabled)
                        {
                            Logger.Error("MatrixRows_CollectionChanged() unhandled action type: " + e.Action.ToString());
                        }
                        break;
                }
            }//End method

            /// <summary>
            /// UpdateUIGrid(MatrixColumn) places no cells, so the detail hosts for a new column
            /// arrive only through MatrixCells_CollectionChanged. The dynamic-column header hosts
            /// and the subtotal column width are recomputed after the loop.
            /// </summary>
            public void MatrixColumns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach(RDL.MatrixColumn newCollectionItem in e.NewItems)
                        {
                            if (null != newCollectionItem)
                            {
                                _OwnerCtrl.UpdateUIGrid(newCollectionItem);
                            }
                        }
                        _OwnerCtrl.UpdateUIDynamicColumnGroupingsSize();
                        _OwnerCtrl.UpdateUIDynamicColumnsSubtotalColumnWidth();
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (RDL.MatrixColumn removedItem in e.OldItems)
                        {
                            if (null != removedItem)
                            {
                                _OwnerCtrl.RemoveUI(removedItem);
                            }
                        }
                        _OwnerCtrl.UpdateUIDynamicColumnGroupingsSize();
                        _OwnerCtrl.UpdateUIDynamicColumnsSubtotalColumnWidth();
                        break;
                    default:
                        if (Logger.IsErrorEnabled)
                        {
                            Logger.Error("MatrixColumns_CollectionChanged() unhandled action type: " + e.Action.ToString());
                        }
                        break;
                }
            }//End method

            /// <summary>
            /// Only adds a static row's header host or removes it from the map; grid rows and
            /// columns are not touched.
            /// </summary>
            public void StaticRows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (RDL.StaticRow newCollectionItem in e.NewItems)
                        {
                            if (null != newCollectionItem)
                            {
                                _OwnerCtrl.AddUICellForStaticRow(newCollectionItem);
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (RDL.StaticRow removedItem in e.OldItems)
                        {
                            if (null != removedItem)
                            {
                                _OwnerCtrl.RemoveUICellFromStaticRow(removedItem);
                            }
                        }
                        break;
                    default:
                        if (Logger.IsErrorEnabled)
                        {
                            Logger.Error("StaticRows_CollectionChanged() unhandled action type: " + e.Action.ToString());
                        }
                        break;
                }
            }//End method

            /// <summary>
            /// A ReportItem change refreshes the selection for this container's host. A Subtotal
            /// change adds the subtotal host when one now exists, or otherwise removes the old one.
            /// </summary>
            public void DynamicRows_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                RDL.DynamicRows dynamicRows = (RDL.DynamicRows)sender;

                switch (e.PropertyName)
                {
                    case "ReportItem":
                        _OwnerCtrl.UpdateSelectedCellsAfterRemoveCellContent(dynamicRows);
                        break;
                    case "Subtotal":
                        if (dynamicRows.HasSubtotal)
                        {
                            _OwnerCtrl.UpdateUIDynamicRowsSubtotal(dynamicRows, true);
                        }
                        else
                        {
                            // The grouping no longer holds the old subtotal, so it comes from the
                            // typed event args. The cast throws unless the event was raised with
                            // SubTotalPropertyChangedEventArgs.
                            SubTotalPropertyChangedEventArgs typedArg = (SubTotalPropertyChangedEventArgs)e;
                            _OwnerCtrl.RemoveUICellFromDynamicRowsSubtotal(typedArg.OldValue);
                        }
                        break;
                    default:
                        if (Logger.IsWarnEnabled)
                        {
                            Logger.Warn("DynamicRows_PropertyChanged() unhandled event, property name = " + e.PropertyName);
                        }
                        break;
                }
            }//End method

            /// <summary>
            /// Column counterpart of StaticRows_CollectionChanged, adding a static column's header
            /// host or removing it from the map.
            /// </summary>
            public void StaticColumns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (RDL.StaticColumn newCollectionItem in e.NewItems)
                        {
                            if (null != newCollectionItem)
                            {
                                _OwnerCtrl.AddUICellForStaticColumn(newCollectionItem);
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (RDL.StaticColumn removedItem in e.OldItems)
                        {
                            if (null != removedItem)
                            {
                                _OwnerCtrl.RemoveUICellFromStaticColumn(removedItem);
                            }
                        }
                        break;
                    default:
                        if (Logger.IsErrorEnabled)
                        {
                            Logger.Error("StaticColumns_CollectionChanged() unhandled action type: " + e.Action.ToString());
                        }
                        break;
                }
            }//End method

            /// <summary>
            /// Same as DynamicRows_PropertyChanged, except that removal also takes the host out of
            /// its grid row, since the grouping's row stays in place.
            /// </summary>
            public void DynamicColumns_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                RDL.DynamicColumns dynamicColumns = (RDL.DynamicColumns)sender;

                switch (e.PropertyName)
                {
                    case "ReportItem":
                        _OwnerCtrl.UpdateSelectedCellsAfterRemoveCellContent(dynamicColumns);
                        break;
                    case "Subtotal":
                        if (dynamicColumns.HasSubtotal)
                        {
                            _OwnerCtrl.UpdateUIDynamicColumnsSubtotal(dynamicColumns, true);
                        }
                        else
                        {
                            SubTotalPropertyChangedEventArgs typedArg = (SubTotalPropertyChangedEventArgs)e;
                            // True asks for the host to be taken out of the grid row found from
                            // its Grid.Row value.
                            _OwnerCtrl.RemoveUICellFromDynamicColumnsSubtotal(typedArg.OldValue, true);
                        }
                        break;
                    default:
                        if (Logger.IsWarnEnabled)
                        {
                            Logger.Warn("DynamicColumns_PropertyChanged() unhandled event, property name = " + e.PropertyName);
                        }
                        break;
                }
            }//End method

            /// <summary>
            /// A row grouping owns a grid column, so only Width matters. Unlike the matrix-column
            /// handler, no subtotal width refresh follows.
            /// </summary>
            public void RowGrouping_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "Width")
                {
                    RDL.RowGrouping rowGrouping = (RDL.RowGrouping)sender;

                    GridColumn gridCol = null;
                    if (_OwnerCtrl.TryGetGridColumn(rowGrouping, out gridCol))
                    {
                        gridCol.Width = new GridLength(LengthUnitConverter.ConvertToDi(rowGrouping.Width));
                    }
                    else
                    {
                        throw new Exception("RDL / UI matrix RowGrouping out of sync");
                    }
                }
            }//End method

            /// <summary>
            /// A column grouping owns a grid row, so its Height drives that row's height. A
            /// grouping with no mapped row throws.
            /// </summary>
            public void ColumnGrouping_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "Height")
                {
                    RDL.ColumnGrouping columnGrouping = (RDL.ColumnGrouping)sender;

                    GridRow gridCol = null;
                    if (_OwnerCtrl.TryGetGridRow(columnGrouping, out gridCol))
                    {
                        gridCol.Height = new GridLength(LengthUnitConverter.ConvertToDi(columnGrouping.Height));
                    }
                    else
                    {
                        throw new Exception("RDL / UI matrix ColumnGrouping out of sync");
                    }
                }
            }//End method

            /// <summary>
            /// Groupings are added with their cells, or removed with their row and hosts. The
            /// corner is then reset to row 0, column 0 with spans recomputed by the wrapper,
            /// because adding or removing a header row changes how far the corner reaches.
            /// </summary>
            public void ColumnGroupings_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (RDL.ColumnGrouping newCollectionItem in e.NewItems)
                        {
                            if (null != newCollectionItem)
                            {
                                _OwnerCtrl.UpdateUIGrid(newCollectionItem, true);
                            }
                        }//End loop - retrive all ColumnGrouping objects being added
                        // Runs once after all additions, so the corner span covers every grouping
                        // added in this event.
                        _OwnerCtrl.UpdateUICornerSize();
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (RDL.ColumnGrouping removedItem in e.OldItems)
                        {
                            if (null != removedItem)
                            {
                                _OwnerCtrl.RemoveUI(removedItem);
                            }
                        }//End loop - retrive all ColumnGrouping objects being removed
                        _OwnerCtrl.UpdateUICornerSize();
                        break;
                    default:
                        if (Logger.IsErrorEnabled)
                        {
                            Logger.Error("ColumnGroupings_CollectionChanged() unhandled action type: " + e.Action.ToString());
                        }
                        break;
                }
            }//End method

            /// <summary>
            /// Column-axis counterpart of ColumnGroupings_CollectionChanged, likewise ending with a
            /// corner reset.
            /// </summary>
            public void RowGroupings_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (RDL.RowGrouping newCollectionItem in e.NewItems)
                        {
                            if (null != newCollectionItem)
                            {
                                _OwnerCtrl.UpdateUIGrid(newCollectionItem, true);
                            }
                        }//End loop - retrive all RowGrouping objects being added
                        _OwnerCtrl.UpdateUICornerSize();
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (RDL.RowGrouping removedItem in e.OldItems)
                        {
                            if (null != removedItem)
                            {
                                _OwnerCtrl.RemoveUI(removedItem);
                            }
                        }//End loop - retrive all RowGrouping objects being removed
                        _OwnerCtrl.UpdateUICornerSize();
                        break;
                    default:
                        if (Logger.IsErrorEnabled)
                        {
                            Logger.Error("RowGroupings_CollectionChanged() unhandled action type: " + e.Action.ToString());
                        }
                        break;
                }
            }//End method

            /// <summary>
            /// Only a content change matters here; the corner's size is handled by the grouping
            /// handlers.
            /// </summary>
            public void Corner_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                RDL.Corner corner = (RDL.Corner)sender;

                switch (e.PropertyName)
                {
                    case "ReportItem":
                        _OwnerCtrl.UpdateSelectedCellsAfterRemoveCellContent(corner);
                        break;
                    default:
                        if (Logger.IsWarnEnabled)
                        {
                            Logger.Warn("Corner_PropertyChanged() unhandled event, property name = " + e.PropertyName);
                        }
                        break;
                }
            }//End method

            /// <summary>
            /// An added cell finds its own row and column through its parents. A removed cell is no
            /// longer in the collection, so the sender's parent MatrixRow is passed with it.
            /// </summary>
            public void MatrixCells_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (RDL.MatrixCell newCollectionItem in e.NewItems)
                        {
                            if (null != newCollectionItem)
                            {
                                _OwnerCtrl.AddUICellInDetails(newCollectionItem);
                            }
                        }//End loop - retrive all MatrixCell objects being added
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        // The removal path needs sender to be a MatrixCells collection.
                        RDL.MatrixCells cellsCollection = sender as RDL.MatrixCells;
                        foreach (RDL.MatrixCell removedItem in e.OldItems)
                        {
                            if (null != removedItem)
                            {
                                _OwnerCtrl.RemoveUICellFromDetails((cellsCollection.ParentElement as RDL.MatrixRow), removedItem);
                            }
                        }//End loop - retrive all MatrixCell objects being removed
                        break;
                    default:
                        if (Logger.IsErrorEnabled)
                        {
                            Logger.Error("MatrixCells_CollectionChanged() unhandled action type: " + e.Action.ToString());
                        }
                        break;
                }
            }//End method
            #region MatrixCells handlers
            /// <summary>
            /// A content change in a detail cell only goes through selection bookkeeping; the host
            /// stays in place and mapped.
            /// </summary>
            public void MatrixCell_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                RDL.MatrixCell matrixCell = (RDL.MatrixCell)sender;

                switch (e.PropertyName)
                {
                    case "ReportItem":
                        _OwnerCtrl.UpdateSelectedCellsAfterRemoveCellContent(matrixCell);
                        break;
                    default:
                        if (Logger.IsWarnEnabled)
                        {
                            Logger.Warn("MatrixCell_PropertyChanged() unhandled event, property name = " + e.PropertyName);
                        }
                        break;
                }
            }//End method
            #endregion MatrixCells handlers

            /// <summary>
            /// Same handling as for detail cells: only a ReportItem change on a static row is acted
            /// on.
            /// </summary>
            public void StaticRow_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                RDL.StaticRow staticRow = (RDL.StaticRow)sender;

                switch (e.PropertyName)
                {
                    case "ReportItem":
                        _OwnerCtrl.UpdateSelectedCellsAfterRemoveCellContent(staticRow);
                        break;
                    default:
                        if (Logger.IsWarnEnabled)
                        {
                            Logger.Warn("StaticRow_PropertyChanged() unhandled event, property name = " + e.PropertyName);
                        }
                        break;
                }
            }//End method

            /// <summary>
            /// Static-column counterpart of StaticRow_PropertyChanged.
            /// </summary>
            public void StaticColumn_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                RDL.StaticColumn staticColumn = (RDL.StaticColumn)sender;

                switch (e.PropertyName)
                {
                    case "ReportItem":
                        _OwnerCtrl.UpdateSelectedCellsAfterRemoveCellContent(staticColumn);
                        break;
                    default:
                        if (Logger.IsWarnEnabled)
                        {
                            Logger.Warn("StaticColumn_PropertyChanged() unhandled event, property name = " + e.PropertyName);
                        }
                        break;
                }
            }//End method
            #endregion MatrixRDLWrapper.IMatrixRDLEventsHandler Implementation
        }
    }//End class
}
