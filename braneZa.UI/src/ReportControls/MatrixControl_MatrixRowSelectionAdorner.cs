/*
 * Supplies the selection buttons drawn along the matrix's grid rows. Each button gets a fixed
 * width from MatrixDefaults and a tooltip. A row backed by a MatrixRow or a ColumnGrouping also
 * gets a context menu for that object. The button's height is bound either to the RDL object's
 * Height through LengthUnitConverter or, for the subtotal row, to the grid row's own height, so it
 * follows resizes with no further code. A click first selects the matrix itself when it is not
 * selected, then lets the base adorner handle the row.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.ComponentModel;

using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Sdk;
using static TorriRa.Sdk.Constants;
using TorriRa.Sdk.Commands;

using TorriRa.Common;
using TorriRa.UI.Adorners;
using TorriRa.UI.ValueConverters;
using TorriRa.UI.ReportControls.Primatives;
using TorriRa.UI.Controls;
using TorriRa.UI.ReportContextMenus;

namespace TorriRa.UI.ReportControls
{
    partial class MatrixControl
    {
        private class MatrixRowSelectionAdorner : GridRowSelectionAdorner
        {
            public MatrixRowSelectionAdorner(MatrixControl matrixControl, AdornerType adornerType)
                : base(matrixControl)
            {
                _AdornerType = adornerType;
            }

            /// <summary>
            /// When the matrix is not selected, it is hit as a whole first, so the base handler's
            /// row selection applies to a selected control.
            /// </summary>
            protected override void SelectionButtonClicked(GridRow item)
            {
                if (!AdornedMatrixCtrl.SelectionState)
                {
                    AdornedMatrixCtrl.OwnerReportControl.SelectionManager.ElementIsHit(AdornedMatrixCtrl);
                }
                base.SelectionButtonClicked(item);
            }

            /// <summary>
            /// Tried in order: a MatrixRow tag, then a ColumnGrouping tag, then the subtotal row.
            /// Any other row keeps only the fixed width and gets no height binding, tooltip or
            /// menu.
            /// </summary>
            protected override void CustomizeSelectionButton(GridRow item, Button button)
            {
                button.Width = MatrixDefaults.RowSelectorButtonWidth;

                Binding heightBinding = null;
                RDL.MatrixRow matrixRow = MatrixControl.GetMatrixRowFromUIRow(item);
                if (null != matrixRow)
                {
                    button.ContextMenu = new MatrixRowCM(AdornedMatrixCtrl, matrixRow);
                    button.ToolTip = CommonResources.GetString("Designer.Matrix.MatrixRow");

                    heightBinding = new Binding("Height");
                    heightBinding.Converter = LengthUnitConverter.Instance;
                    heightBinding.Source = matrixRow;
                }
                else
                {
                    ColumnGrouping columnGrouping = MatrixControl.GetColumnGroupingFromUIRow(item);
                    if (null != columnGrouping)
                    {
                        button.ContextMenu = new MatrixRowCM(AdornedMatrixCtrl, columnGrouping);
                        button.ToolTip = CommonResources.GetString("Designer.Matrix.MatrixColumnGrouping");

                        heightBinding = new Binding("Height");
                        heightBinding.Converter = LengthUnitConverter.Instance;
                        heightBinding.Source = columnGrouping;
                    }
                    else if (AdornedMatrixCtrl.IsDynamicRowsSubtotalGridRow(item))
                    {
                        button.ToolTip = CommonResources.GetString("Designer.Matrix.DynamicRowSubtotal");
                        // The subtotal row has no RDL object, so the binding reads the GridRow's
                        // Height.Value directly and needs no converter.
                        heightBinding = new Binding("Height.Value");
                        heightBinding.Source = item;
                    }
                }
                
                if (null != heightBinding)
                {
                    button.SetBinding(FrameworkElement.HeightProperty, heightBinding);
                }
            }

            /// <summary>
            /// The cast holds because the constructor only accepts a MatrixControl as the adorned
            /// element.
            /// </summary>
            public MatrixControl AdornedMatrixCtrl
            {
                get { return (MatrixControl)(this.AdornedElement); }
            }
        }
    }
}
