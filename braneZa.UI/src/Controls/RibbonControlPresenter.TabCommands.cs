/*
 * Carries out ribbon commands for the report designer and its preview, acting on whichever report
 * item the current selection points at. Most handlers pick a target from `_selectedItem` or
 * `_selectedItemContainer`. They then have that control, or a command class, build an
 * IUndoableCommand, and run it through `GetCommandManager().DoCommand` so the edit goes through
 * the command manager. Preview and view-switch actions pass straight to `_engine`, sometimes after
 * reading or flipping a checked state on `_ribbonControl`. Chart handlers first check that the
 * ribbon's selected item type is Chart. They then map "horizontal" and "vertical" onto the
 * category or value axis depending on whether the chart is a bar chart.
 */
using System;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using TorriRa.UI.ReportControls;
using TorriRa.UI.InteractionLogic;
using System.Windows;
using System.Windows.Media;
using TorriRa.UI.Templates;
using Constants=TorriRa.Sdk.Constants;
using SdkConstants=TorriRa.Sdk.Constants;
using TorriRa.Common;

namespace TorriRa.UI.Controls
{
	public partial class RibbonControlPresenter: ICommandPerformer
	{ 
		#region Extra Report Tab Properties

		/// <summary>
		/// Bulk filters on a table or matrix or list or chart
		/// </summary>
		/// <param name="e"></param>
		void DataRegionFilter(ReportItemTypeEventArgs e)
		{
			// The region stays null unless the selected item or its container holds an RDL item
			// whose runtime class name equals the text of `e.Type`. For example, `e.Type` Matrix
			// matches only an RDL item whose class is named "Matrix". A matching item that is not
			// a DataRegion also leaves it null.
			DataRegion region = null;

            // Try to detect if the selected is the correct object type
            // Like in a matrix row/column header case where we need to filter on a matrix
			IRdlReportItemControl tempReportItem = _selectedItem as IRdlReportItemControl;
			// The selected item is tried first. Only when it does not match is the container
			// tried.
			if (tempReportItem != null && tempReportItem.RdlReportItem.GetType().Name.Equals(e.Type.ToString()))
			{
				region = tempReportItem.RdlReportItem as DataRegion;
			}

            // Try to detect if the selected container is the correct object type
			if (region == null)
			{
				// The container check covers the case where something inside the region is
				// selected rather than the region itself.
				tempReportItem = _selectedItemContainer as IRdlReportItemControl;
				if (tempReportItem != null && tempReportItem.RdlReportItem.GetType().Name.Equals(e.Type.ToString()))
				{
					region = tempReportItem.RdlReportItem as DataRegion;
				}
			}

			// When neither candidate matches, no dialog is shown and nothing changes.
			if (region == null)
			{
				return;
			}

			ICommandManager theCommandManager = GetCommandManager();
			// The presenter gets the designer's command manager. The using block disposes it once
			// the dialog has closed, on every result.
			using (DataFiltersControlPresenter dialogPresenter = new DataFiltersControlPresenter(region, theCommandManager))
			{
				ModalDialogHost theDialog = new ModalDialogHost(true, dialogPresenter);
				// The dialog's minimum size and the view's starting size come from the same two
				// constants, so the dialog opens at its smallest allowed size.
				theDialog.MinHeight = Constants.DataFilterControlDialogMinHeight;
				theDialog.MinWidth = Constants.DataFilterControlDialogMinWidth;
				dialogPresenter.View.Height = Constants.DataFilterControlDialogMinHeight;
				dialogPresenter.View.Width = Constants.DataFilterControlDialogMinWidth;
				// The dialog is tied to its parent window before ShowDialog, so the modal dialog
				// opens with that owner.
				this._engine.AssociateDialogToParentWindow(theDialog);
				bool? dialogResult = theDialog.ShowDialog();

				// Only an explicit false result calls UndoAll on the presenter. Both true and null
				// (ShowDialog returns bool?) leave whatever the dialog did in place.
				if (dialogResult == false)
				{
					dialogPresenter.UndoAll();
				}
			}
		}
        #endregion
        #region Rectangle nodes
        /// <summary>
        /// Removal is left entirely to the engine; this presenter checks nothing about the
        /// selection first.
        /// </summary>
        public void RectangleRemove()
        {
            this._engine.RemoveRectangle();

        }
        #endregion Rectangle nodes

		#region Report Preview

		public void SearchReportPreview()
		{
			this._engine.ShowSearchDialogForReportPreview();
		}

		public void ReportPreviewFitToWindow()
		{
			this._engine.FitReportPreviewToWindow();
		}

		public void ReportPreviewPrintPreview()
		{
			// The negation of the ribbon's current checked state is the state the button is moving
			// to. For example, unchecked (false) sends true, asking the engine to show print
			// preview.
			bool currentState = !_ribbonControl.ReportPreviewPrintPreviewChecked; //toggle
			this._engine.DisplayPrintPreviewForReportPreview(currentState);
		}

		public void PrintReportPreview()
		{
			this._engine.PrintReportPreview();
		}

		#region Page Navigation Buttons and Textbox

		/// <summary>
		/// This overload moves by a navigation direction; the other overload goes to a typed page
		/// number.
		/// </summary>
		internal void ReportPreviewPageSelection(Constants.PageNavigation direction)
		{
            _engine.ChangeReportPreviewPage(direction);
        }

		/// <summary>
		/// A null event argument is ignored.
		/// </summary>
		internal void ReportPreviewPageSelection(PageNumberChangeEventArgs e)
		{
			if (e != null)
			{
				// The engine reports whether the requested page exists. The ribbon's CurrentPage
				// takes the new number only when it does.
				bool goodPage = this._engine.ChangeReportPreviewPage(e.PageNumber);
				if (goodPage)
				{
					this._ribbonControl.CurrentPage = e.PageNumber;
				}
				else
				{
					//put the old value back, if not a good page
					this._ribbonControl.CurrentPage = _ribbonControl.CurrentPage;
				}
			}
		}

		#endregion

		public void ReportPreviewParameterPaneDisplay()
		{
			// Same toggle rule as print preview: the engine receives the opposite of the pane's
			// current checked state.
			bool currentState = !_ribbonControl.ReportPreviewParametersPaneChecked;
			this._engine.ToggleReportPreviewParameterPaneDisplay(currentState);
		}

		public void ReportPreviewPageSetup()
		{
			this._engine.ReportPreviewPageSetup();
		}

		public void ReportPreviewRefresh()
		{
			// `reset: true` is passed to the engine on every ribbon refresh.
			this._engine.RefreshReportPreview(reset: true);
		}

		public void ReportPreviewZoom()
		{
			this._engine.ShowZoomDialogForReportPreview();
		}

		public void CloseReportPreview()
		{
			// Closing the preview switches the display mode back to the designer view instead of
			// closing a window.
			this._engine.QuickSwitchDisplayMode(Constants.RibbonControlDisplayMode.DesignerView);
		}

		public void ReportPreviewDocumentMap()
		{
			// This toggle flips the ribbon's checked flag itself and passes the old value to
			// CollapseDocumentMap. For example, if the map button was checked (true), it becomes
			// unchecked and true is passed.
			bool currentState = _ribbonControl.ReportPreviewDocumentMapChecked;
			_ribbonControl.ReportPreviewDocumentMapChecked = !currentState; //toggle, so we make the corresponding event to match the changed button state
            this._engine.DocumentControlPresenter.CollapseDocumentMap(currentState);
		}

		public void UpdateCurrentPage(int currentPage)
		{
			// The ribbon is written only when the page differs, so an unchanged page causes no
			// property set.
			if (_ribbonControl.CurrentPage != currentPage)
			{
				_ribbonControl.CurrentPage = currentPage;
			}
		}

		#endregion

		public void ChangeReportView(object sender)
		{
			// The sender is read as a string. Anything but exactly "Preview", including null or a
			// non-string sender, leaves preview false and selects the non-preview mode.
			string whatView = sender as string;
			bool preview = false;
			if ("Preview".Equals(whatView))
			{
				preview = true;
			}

			_engine.ChangeViewMode(preview);
		}
       
        #region DataRegion Column/Row Properties
        /// <summary>
        /// Target rule shared by the subtotal handlers: use the selected item, but switch to the
        /// container when it is a MatrixControl and the event asks for Matrix. A target that is not
        /// a MatrixControl does nothing, and a null command is not executed.
        /// </summary>
        private void ColumnSubtotalsNone(ReportItemTypeEventArgs e)
        {
            IRdlReportItemControl tempReportItem = _selectedItem as IRdlReportItemControl;
            if (_selectedItemContainer is MatrixControl && e.Type == Constants.RdlObjectType.Matrix)
            {
                tempReportItem = _selectedItemContainer as IRdlReportItemControl;
            }
            MatrixControl matrix = tempReportItem as MatrixControl;
            if (matrix != null)
            {
                IUndoableCommand command = matrix.CreateDisableColumnSubtotalsCommand();
                if (command != null)
                {
                    GetCommandManager().DoCommand(command);
                }
                    
            }
        }
        
        /// <summary>
        /// SubtotalPosition.Before is passed here; ColumnSubtotalsRight passes After.
        /// </summary>
        private void ColumnSubtotalsLeft(ReportItemTypeEventArgs e)
        {
            IRdlReportItemControl tempReportItem = _selectedItem as IRdlReportItemControl;
            if (_selectedItemContainer is MatrixControl && e.Type == Constants.RdlObjectType.Matrix)
            {
                tempReportItem = _selectedItemContainer as IRdlReportItemControl;
            }
            MatrixControl matrix = tempReportItem as MatrixControl;
            if (matrix != null)
            {
                // The matrix builds the command itself from its current state. The presenter only
                // runs it when it is not null.
                IUndoableCommand command = matrix.CreateEnableColumnSubtotalsCommand(SubtotalPosition.Before);
                if (command != null)
                {
                    GetCommandManager().DoCommand(command);
                }
                
            }
        }

        /// <summary>
        /// Same target rule as ColumnSubtotalsNone, with subtotals placed after the columns.
        /// </summary>
        private void ColumnSubtotalsRight(ReportItemTypeEventArgs e)
        {
            IRdlReportItemControl tempReportItem = _selectedItem as IRdlReportItemControl;
            if (_selectedItemContainer is MatrixControl && e.Type == Constants.RdlObjectType.Matrix)
            {
                tempReportItem = _selectedItemContainer as IRdlReportItemControl;
            }
            MatrixControl matrix = tempReportItem as MatrixControl;
            if (matrix != null)
            {
                IUndoableCommand command = matrix.CreateEnableColumnSubtotalsCommand(SubtotalPosition.After);
                if (command != null)
                {
                    GetCommandManager().DoCommand(command);
                }
                
            }
        }

        /// <summary>
        /// Row counterpart of ColumnSubtotalsNone: same target rule, disabling row subtotals.
        /// </summary>
        private void RowSubtotalsNone(ReportItemTypeEventArgs e)
        {
            IRdlReportItemControl tempReportItem = _selectedItem as IRdlReportItemControl;
            if (_selectedItemContainer is MatrixControl && e.Type == Constants.RdlObjectType.Matrix)
            {
                tempReportItem = _selectedItemContainer as IRdlReportItemControl;
            }
            MatrixControl matrix = tempReportItem as MatrixControl;
            if (matrix != null)
            {
                IUndoableCommand command = matrix.CreateDisableRowSubtotalsCommand();
                if (command != null)
                {
                    GetCommandManager().DoCommand(command);
                }
                
            }
        }

        /// <summary>
        /// Before is passed here and After in RowSubtotalsBelow.
        /// </summary>
        private void RowSubtotalsAbove(ReportItemTypeEventArgs e)
        {
            IRdlReportItemControl tempReportItem = _selectedItem as IRdlReportItemControl;
            if (_selectedItemContainer is MatrixControl && e.Type == Constants.RdlObjectType.Matrix)
            {
                tempReportItem = _selectedItemContainer as IRdlReportItemControl;
            }
            MatrixControl matrix = tempReportItem as MatrixControl;
            if (matrix != null)
            {
                IUndoableCommand command = matrix.CreateEnableRowSubtotalsCommand(SubtotalPosition.Before);
                if (command != null)
                {
                    GetCommandManager().DoCommand(command);
                }
                
            }
        }

        /// <summary>
        /// Same target rule as the other row subtotal handlers, placing subtotals after the rows.
        /// </summary>
        private void RowSubtotalsBelow(ReportItemTypeEventArgs e)
        {
			IRdlReportItemControl tempReportItem = _selectedItem as IRdlReportItemControl;
            if (_selectedItemContainer is MatrixControl && e.Type == Constants.RdlObjectType.Matrix)
            {
                tempReportItem = _selectedItemContainer as IRdlReportItemControl;
            }
            MatrixControl matrix = tempReportItem as MatrixControl;
            if (matrix != null)
            {
                IUndoableCommand command = matrix.CreateEnableRowSubtotalsCommand(SubtotalPosition.After);
                if (command != null)
                {
                    GetCommandManager().DoCommand(command);
                }
                
            }
        }

        /// <summary>
        /// The container replaces the selected item when it is a TableControl for a Table event, or
        /// a MatrixControl for a Matrix event. The chosen target is then read as a TableControl,
        /// and only such a target gets a remove-row command.
        /// </summary>
        private void DeleteRow(ReportItemTypeEventArgs e)
        {
            IRdlReportItemControl tempReportItem = _selectedItem as IRdlReportItemControl;
            if ((_selectedItemContainer is TableControl && e.Type == Constants.RdlObjectType.Table) ||
                (_selectedItemContainer is MatrixControl && e.Type == Constants.RdlObjectType.Matrix))
            {
                tempReportItem = _selectedItemContainer as IRdlReportItemControl;
            }
			TableControl table = tempReportItem as TableControl;

			if (table != null)
			{
				// The row removed is chosen by the table from its current position, not by the
				// event.
				IUndoableCommand command = table.CreateRemoveRowAtCurrentCommand();
				if (command != null)
				{
					GetCommandManager().DoCommand(command);
				}
			}
        }

        /// <summary>
        /// Same target rule as DeleteRow; the table decides which column is current.
        /// </summary>
        private void DeleteColumn(ReportItemTypeEventArgs e)
        {
            IRdlReportItemControl tempReportItem = _selectedItem as IRdlReportItemControl;
            if ((_selectedItemContainer is TableControl && e.Type == Constants.RdlObjectType.Table) ||
                (_selectedItemContainer is MatrixControl && e.Type == Constants.RdlObjectType.Matrix))
            {
                tempReportItem = _selectedItemContainer as IRdlReportItemControl;
            }
			TableControl table = tempReportItem as TableControl;

			if (table != null)
			{
				IUndoableCommand command = table.CreateRemoveColumnAtCurrentCommand();
				if (command != null)
				{
					GetCommandManager().DoCommand(command);
				}
			}
        }

        /// <summary>
        /// Unlike the row and column handlers, this one ignores the event type. It acts when either
        /// the selected item or its container is a TableControl.
        /// </summary>
        private void DeleteTable()
        {
            if (_selectedItem is TableControl || _selectedItemContainer is TableControl)
            {
                // The engine performs the deletion of the container control itself.
                _engine.DeleteContainerControl();
            }
        }

        /// <summary>
        /// Same target rule as DeleteRow; position says where the new row goes relative to the
        /// current one.
        /// </summary>
        private void InsertRow(Constants.InsertPosition position, ReportItemTypeEventArgs e)
        {
            IRdlReportItemControl tempReportItem = _selectedItem as IRdlReportItemControl;
            if ((_selectedItemContainer is TableControl && e.Type == Constants.RdlObjectType.Table) || 
                (_selectedItemContainer is MatrixControl && e.Type == Constants.RdlObjectType.Matrix))
            {
                tempReportItem = _selectedItemContainer as IRdlReportItemControl;
            }
			TableControl table = tempReportItem as TableControl;

            if (table != null)
            {
                // The true argument is passed to the table's factory on every insert. A null
                // result means nothing is inserted.
                IUndoableCommand command = table.CreateInsertRowAtCurrentCommand(position, true);
                if (command != null)
                {
                    // The insert command is wrapped together with the owning report, the body's
                    // region and the table's RDL item. The wrapper, not the bare insert, is what
                    // DoCommand receives.
                    command = new RegionResizeAfterInnerCommandExecute(command, table.OwnerReportControl.RDLReport, table.OwnerReportControl.BodyControl.RDLReportRegion, table.RdlReportItem);
                    GetCommandManager().DoCommand(command);
                }
            }
        }

        /// <summary>
        /// Column version of InsertRow, with the same target rule and the same wrapping before
        /// execution.
        /// </summary>
        private void InsertColumn(Constants.InsertPosition position, ReportItemTypeEventArgs e)
        {
            IRdlReportItemControl tempReportItem = _selectedItem as IRdlReportItemControl;
            if ((_selectedItemContainer is TableControl && e.Type == Constants.RdlObjectType.Table) ||
                (_selectedItemContainer is MatrixControl && e.Type == Constants.RdlObjectType.Matrix))
            {
                tempReportItem = _selectedItemContainer as IRdlReportItemControl;
            }
			TableControl table = tempReportItem as TableControl;

            if (table != null)
            {
                IUndoableCommand command = table.CreateInsertColumnAtCurrentCommand(position, true);
                if (command != null)
                {
                    // The wrapper receives the same report, body region and table item as in
                    // InsertRow.
                    command = new RegionResizeAfterInnerCommandExecute(command, table.OwnerReportControl.RDLReport, table.OwnerReportControl.BodyControl.RDLReportRegion, table.RdlReportItem);
                    GetCommandManager().DoCommand(command);
                }
            }
        }
        #endregion
        #region DataTablix Cell Properties

        private void MergeCell()
        {
			// Merging looks only at the container, never at `_selectedItem`. It does nothing
			// unless the container is a TableControl.
			TableControl theTableColumn = this._selectedItemContainer as TableControl;
			if (theTableColumn != null)
			{
				IUndoableCommand command = theTableColumn.CreateMergeCellCommand();
				if (command != null)
				{
					GetCommandManager().DoCommand(command);
				}
			}
		}

        private void SplitCell()
        {
        }

        private void CellHeightChange()
        {
        }

        private void CellWidthChange()
        {
        }
        #endregion DataTablix Cell Properties

        #region Chart Tab Properties

        /// <summary>
        /// Chart type and data source changes both open dialogs through the matching Launch
        /// methods.
        /// </summary>
        private void SelectChartType()
        {
            LaunchChangeChartTypeDialog();
        }

        private void ChangeDataSource()
        {
            LaunchChangeDataSourceDialog();
        }

        private void ChartSelectedSubPartChange()
        {
            // Chart handlers test the ribbon's SelectedReportItemType and then read
            // `_selectedItem` as a ChartControl.
            if (_ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl tempChartControl = _selectedItem as ChartControl;
                // The ribbon's chosen sub part is read with `as IChartSubPart`, so a value of any
                // other type arrives as null.
                tempChartControl.SelectedSubPart = _ribbonControl.CurrentSelectedChartSubPart as IChartSubPart;
            }
        }

        private void ChartFormatElementClick()
        {
            if (this._ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl tempChartControl = _selectedItem as ChartControl;
                // The property dialog opened depends on the type of the sub part currently
                // selected on the chart.
                this.LaunchChartPropertyChangeDialog(tempChartControl.SelectedSubPart.SubPartType);
            }
        }

        private void HorizontalAxisLabelDisplay()
        {
            if (_ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl tempChartControl = _selectedItem as ChartControl;

                Axis theAxis;
                // Horizontal-axis handlers use the value axis for bar charts and the category axis
                // for all other types. The note at the `HorizontalAxisLabelDefault` branch gives
                // the reason.
                if (tempChartControl.RdlChart.Type == ChartType.Bar)
                    theAxis = tempChartControl.RdlChart.ValueAxis.Axis;
                else
                    theAxis = tempChartControl.RdlChart.CategoryAxis.Axis;
                // This handler always hides the labels: NewVisible is fixed at false.
                IUndoableCommand tempCommand = new AxisLabelsVisibleChangeCommand(theAxis) { NewVisible = false };
                GetCommandManager().DoCommand(tempCommand);
            }
        }

        private void HorizontalAxisLabelDefault()
        {
            if (this._ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl chart = this._selectedItem as ChartControl;
                
                Axis theAxis;
                if (chart.RdlChart.Type == ChartType.Bar)
                    theAxis = chart.RdlChart.ValueAxis.Axis;// Bar chart Category and Series axis is swaped
                else                
                    theAxis = chart.RdlChart.CategoryAxis.Axis;

                // Resetting the axis is delegated to SetAxisToDefault, using the same axis choice
                // as the other horizontal handlers.
                SetAxisToDefault(theAxis);
            }
        }

        /// <summary>
        /// Display or Hide the horizontal axis label.
        /// </summary>
        private void HorizontalAxisLabelWithLabel(bool visible)
        {
            if (this._ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl chart = this._selectedItem as ChartControl;

                Axis theAxis;
                if (chart.RdlChart.Type == ChartType.Bar)
                    theAxis = chart.RdlChart.ValueAxis.Axis;
                else
                    theAxis = chart.RdlChart.CategoryAxis.Axis;

                // Unlike HorizontalAxisLabelDisplay, the visibility here comes from the caller.
                IUndoableCommand tempCommand = new AxisLabelsVisibleChangeCommand(theAxis) { NewVisible = visible };
                GetCommandManager().DoCommand(tempCommand);
            }
        }

        /// <summary>
        /// Reverse the horizontal axis.
        /// </summary>
        /// <param name="reverse"></param>
        private void HorizontalAxisLabelReverse(bool reverse)
        {
            if (this._ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl chart = this._selectedItem as ChartControl;

                Axis theAxis;
                if (chart.RdlChart.Type == ChartType.Bar)
                    theAxis = chart.RdlChart.ValueAxis.Axis;
                else
                    theAxis = chart.RdlChart.CategoryAxis.Axis;

                // The chosen horizontal axis gets a reverse command carrying the requested value.
                IUndoableCommand tempCommand = new AxisReverseChangeCommand(theAxis) { NewReverse = reverse };
                GetCommandManager().DoCommand(tempCommand);
            }
        }

        /// <summary>
        /// Set the horizontal gridline.
        /// </summary>
        /// <param name="major"></param>
        /// <param name="minor"></param>
        private void HorizontalGridline(bool major, bool minor)
        {
            if (this._ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl chart = this._selectedItem as ChartControl;

                CompositeCommand compositeCommand = new CompositeCommand();

                Axis theAxis;
                // Gridline and interlace handlers pick the opposite axis from the horizontal-axis
                // handlers: the category axis for bar charts and the value axis otherwise.
                if (chart.RdlChart.Type == ChartType.Bar)
                    theAxis = chart.RdlChart.CategoryAxis.Axis;
                else
                    theAxis = chart.RdlChart.ValueAxis.Axis;

                // Major and minor gridline flags are passed through unchanged to
                // SetAxisGridLineVisibility.
                this.SetAxisGridLineVisibility(theAxis, major, minor);
            }
        }

        /// <summary>
        /// Set the horizontal interlaced.
        /// </summary>
        /// <param name="onOff"></param>
        private void HorizontalInterlaced(bool onOff)
        {
            if (this._ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl chart = this._selectedItem as ChartControl;

                CompositeCommand compositeCommand = new CompositeCommand();

                Axis theAxis;
                if (chart.RdlChart.Type == ChartType.Bar)
                    theAxis = chart.RdlChart.CategoryAxis.Axis;
                else
                    theAxis = chart.RdlChart.ValueAxis.Axis;
                
                // The on/off flag goes to SetAxisInterlaced for the axis chosen just above.
                this.SetAxisInterlaced(theAxis, onOff);
            }
        }

        private void LabelVisible(bool visible)
        {
            if (_ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl tempChartControl = _selectedItem as ChartControl;
                // IsInUpdate is raised while the command runs and cleared before
                // RefreshChartEngine. The chart engine is therefore refreshed explicitly once the
                // label change has been applied.
                tempChartControl.IsInUpdate = true;

                // A null position asks the command factory to change only visibility.
                GetCommandManager().DoCommand(CreateDataLabelVisibilityPositionChangeCommand(tempChartControl, visible, null));
                tempChartControl.IsInUpdate = false;
                tempChartControl.RefreshChartEngine();
            }
        }

        private void LabelPositionChange(DataLabelPosition position)
        {
            if (_ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl tempChartControl = _selectedItem as ChartControl;
                tempChartControl.IsInUpdate = true;
                // Choosing a position always passes visible true, so picking a placement also
                // shows the labels.
                GetCommandManager().DoCommand(CreateDataLabelVisibilityPositionChangeCommand(tempChartControl, true, position));
                tempChartControl.IsInUpdate = false;
                tempChartControl.RefreshChartEngine();
            }
        }

        private void LegendVisible(bool visible)
        {
            if (_ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl tempChartControl = _selectedItem as ChartControl;

                // Legend visibility is set directly on the chart's RDL legend through one command.
                IUndoableCommand command = new LegendVisibleChangeCommand(tempChartControl.RdlChart.Legend) { NewVisible = visible };
                GetCommandManager().DoCommand(command);
            }
        }

        private void LegendPositionChange(LegendPosition pos, bool insideArea)
        {
            if (_ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl tempChartControl = _selectedItem as ChartControl;

                // Showing the legend, setting its position and setting the inside-plot-area flag
                // are gathered in one CompositeCommand. That composite goes to DoCommand in a
                // single call.
                CompositeCommand compositeCommand = new CompositeCommand();

                // The legend is made visible first, so choosing a position also shows a hidden
                // legend.
                IUndoableCommand command = new LegendVisibleChangeCommand(tempChartControl.RdlChart.Legend) { NewVisible = true };
                compositeCommand.Add(command);

                command = new LegendPositionChangeCommand(tempChartControl.RdlChart.Legend) { NewPosition = pos };
                compositeCommand.Add(command);

                command = new LegendInsidePlotAreaChangeCommand(tempChartControl.RdlChart.Legend) { NewInsidePlotArea = insideArea };
                compositeCommand.Add(command);

                GetCommandManager().DoCommand(compositeCommand);
            }
        }
        
        /// <summary>
        /// Change the Horizontal AxisTitle Visibility property and Position property.
        /// </summary>
        /// <param name="displayTitle">Visiblilty property on that is to be changed.</param>
        /// <param name="position">Position value that is to be changed.</param>
        private void DisplayHAxisTitlePosition(bool displayTitle, TitlePosition position)
        {
            if (this._ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl chart = this._selectedItem as ChartControl;

                Axis theAxis;
                // The title stays empty when hiding. When showing, it takes the localized default
                // axis title.
                string title = string.Empty;

                if (displayTitle)
                    title = CommonResources.GetString("Designer.Chart.DefaultAxisTitle");

                if (chart.RdlChart.Type == ChartType.Bar)
                    theAxis = chart.RdlChart.ValueAxis.Axis;
                else
                    theAxis = chart.RdlChart.CategoryAxis.Axis;

                // ShowAxisTitle runs when hiding, or when the axis has no caption yet. For
                // example, displayTitle true with an existing caption "Sales" changes nothing,
                // including the position.
                if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(theAxis.Title.Caption.Source))
                {
                    this.ShowAxisTitle(theAxis, title, position);
                }
            }
        }

        /// <summary>
        /// Change the Vertical AxisTitle Visibility property and Position property.
        /// </summary>
        /// <param name="displayTitle">Visiblilty property on that is to be changed.</param>
        /// <param name="position">Position value that is to be changed.</param>
        private void DisplayVAxisTitlePosition(bool displayTitle, TitlePosition position)
        {
            if (this._ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl chart = this._selectedItem as ChartControl;

                Axis theAxis;
                string title = string.Empty;

                if (displayTitle)
                    title = CommonResources.GetString("Designer.Chart.DefaultAxisTitle");

                // Vertical means the category axis for bar charts and the value axis otherwise,
                // mirroring the horizontal handlers.
                if (chart.RdlChart.Type == ChartType.Bar)
                    theAxis = chart.RdlChart.CategoryAxis.Axis;
                else
                    theAxis = chart.RdlChart.ValueAxis.Axis;

                // Same rule as the horizontal title: an existing caption is not replaced by the
                // default text.
                if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(theAxis.Title.Caption.Source))
                {
                    this.ShowAxisTitle(theAxis, title, position);
                }
            }
        }

        /// <summary>
        /// Change the Title Visibility property.
        /// </summary>
        /// <param name="displayTitle"></param>
        private void DisplayTitle(bool displayTitle)
        {
            if (this._ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl chart = this._selectedItem as ChartControl;       
                // The title stays empty unless displayTitle asks for the localized default chart
                // title.
                string title = string.Empty;

                if (displayTitle)
                {
                    title = CommonResources.GetString("Designer.Chart.DefaultChartTitle");
                }

                // As with axis titles, the caption command runs only when clearing the title or
                // when the chart has no caption yet, so existing title text is kept.
                if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(chart.RdlChart.Title.Caption.Source))
                {
                    IUndoableCommand command = new TitleCaptionChangeCommand(chart.RdlChart.Title) { NewCaption = title };
                    GetCommandManager().DoCommand(command);
                }
            }
        }
        #endregion Chart Tab Properties
	}
}
