/*
 * Supplies the selection buttons drawn along the matrix's grid columns. Each button gets a fixed
 * height from MatrixDefaults and a tooltip. A column backed by a MatrixColumn or a RowGrouping
 * also gets a context menu for that object. The button's width is bound either to the RDL object's
 * Width through LengthUnitConverter or, for the subtotal column, to the grid column's own width,
 * so it follows resizes with no further code. A click first selects the matrix itself when it is
 * not selected, then lets the base adorner handle the column.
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
        private class MatrixColSelectionAdorner : GridColumnSelectionAdorner
        {
            public MatrixColSelectionAdorner(MatrixControl matrixControl, AdornerType adornerType)
                : base(matrixControl)
            {
                _AdornerType = adornerType;
            }

            /// <summary>
            /// When the matrix is not selected, it is hit as a whole first, so the base handler's
            /// column selection applies to a selected control.
            /// </summary>
            protected override void SelectionButtonClicked(GridColumn item)
            {
                if (!AdornedMatrixCtrl.SelectionState)
                {
                    AdornedMatrixCtrl.OwnerReportControl.SelectionManager.ElementIsHit(AdornedMatrixCtrl);
                }
                base.SelectionButtonClicked(item);
            }

            /// <summary>
            /// Tried in order: a MatrixColumn tag, then a RowGrouping tag, then the subtotal
            /// column. Any other column keeps only the fixed height and gets no width binding,
            /// tooltip or menu.
            /// </summary>
            protected override void CustomizeSelectionButton(GridColumn item, Button button)
            {
                button.Height = MatrixDefaults.ColumnSelectorButtonHeight;

                Binding widthBinding = null;
                RDL.MatrixColumn matrixColumn = MatrixControl.GetMatrixColumnFromUIColumn(item);
                if (null != matrixColumn)
                {
                    button.ContextMenu = new MatrixColumnCM(AdornedMatrixCtrl, matrixColumn);
                    button.ToolTip = CommonResources.GetString("Designer.Matrix.MatrixColumn");

                    widthBinding = new Binding("Width");
                    widthBinding.Converter = LengthUnitConverter.Instance;
                    widthBinding.Source = matrixColumn;
                }
                else
                {
                    RowGrouping rowGrouping = MatrixControl.GetRowGroupingFromUIColumn(item);
                    if (null != rowGrouping)
                    {
                        button.ContextMenu = new MatrixColumnCM(AdornedMatrixCtrl, rowGrouping);
                        button.ToolTip = CommonResources.GetString("Designer.Matrix.MatrixRowGrouping");

                        widthBinding = new Binding("Width");
                        widthBinding.Converter = LengthUnitConverter.Instance;
                        widthBinding.Source = rowGrouping;
                    }
                    else if (AdornedMatrixCtrl.IsDynaimcColumnsSubtotalGridColumn(item))
                    {
                        button.ToolTip = CommonResources.GetString("Designer.Matrix.DynamicColumnSubtotal");
                        // The subtotal column has no RDL object, so the binding reads the
                        // GridColumn's Width.Value directly and needs no converter.
                        widthBinding = new Binding("Width.Value");
                        widthBinding.Source = item;
                    }
                }

                if (null != widthBinding)
                {
                    button.SetBinding(FrameworkElement.WidthProperty, widthBinding);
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
