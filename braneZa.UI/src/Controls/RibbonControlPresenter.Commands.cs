/*
 * Ribbon command handlers for the report designer. Each handler reads the ribbon's current state
 * from _ribbonControl and acts on the report through _engine and its DocumentControlPresenter,
 * ReportControl and RDLReport. Edits that change report items are built as IUndoableCommand
 * objects and run through GetCommandManager(). The font handlers share the selection fields
 * _selectedItemContainer, _selectedItem and _selectedItemStyle and try them in that order. Dialogs
 * created here are attached to the parent window before ShowDialog, and repository and add-in
 * failures are logged through LOGGER and shown with MessageBoxTools.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.IO;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.Utils;
using TorriRa.UI.WizardPanes;
using TorriRa.UI.WizardPanes.TableWizard;
using TorriRa.UI.WizardPanes.MatrixWizard;
using TorriRa.UI.WizardPanes.DatasetWizard;
using TorriRa.SemanticEngine;
using TorriRa.RDL;
using TorriRa.RDL.DataAccess;
using TorriRa.Repository;
using TorriRa.AddIns;
using TorriRa.Utils.Zip;
using TorriRa.UI.ReportPropertyDialogs;
using TorriRa.UI.ReportCommands;
using TorriRa.UI.ReportControls;
using TorriRa.UI.Templates;
using TorriRa.UI.InteractionLogic;
using TorriRa.Common;

namespace TorriRa.UI.Controls
{
	public partial class RibbonControlPresenter : ICommandPerformer
	{
		#region SaveAsFile method
		public void SaveAsFile()
		{
			// Without a loaded report there is no name to offer, so nothing happens.
			if(_engine.IsReportLoaded())
			{	
				// The save dialog is seeded with the current report name; an empty return string
				// means no name was chosen, and the save is skipped.
				String reportName = this._ribbonControl.SaveAsFileDialog(this._engine.DocumentControlPresenter.ReportControl.RDLReport.Name);
				if(reportName != String.Empty)
					this._engine.SaveReportAs(reportName);
			}
		}
		#endregion 
	
		#region SaveFile method
		public void SaveFile()
		{
			try
			{
				// Repository failures become a message box here, but any other exception is logged
				// and rethrown with "throw;", which keeps its original stack trace for the caller.
				_engine.SaveReport(SaveType.Save);
			}
			catch (RepositoryException ex)
			{
				LOGGER.Error("SqlException caught in SaveFile - error connecting to database", ex);
				MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.Error.RibbonControlPresenter.NoConnectionSave"), MessageBoxTools.MessageBoxType.Error);
			}
			catch (Exception ex)
			{
				LOGGER.Error("Exception caught in NewFile", ex);
				throw;
			}
		}
		#endregion 
	
		#region ShareMyContacts
		public void ShareMyContacts()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		#endregion
	
		#region ReuseByMe
		public void ReuseByMe() 
		{
			try
			{
				if (_engine.DocumentControlPresenter.IsReportLoaded)
				{
					bool? isPublished = false;

					// The dialog is built on the current ReportControl, so the name the user
					// enters applies to the loaded report before it is saved.
					ReportNameDialog dialog = new ReportNameDialog(_engine.DocumentControlPresenter.ReportControl);
					_engine.AssociateDialogToParentWindow(dialog);
					dialog.Title = CommonResources.GetString("UIControls.PublishToLibaryForReuse");
					dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

					// ShowDialog returns a nullable bool; only an explicit true leads to the save
					// with SaveType.SaveForReuse.
					isPublished = dialog.ShowDialog();

					// A false or null result leaves the report unsaved.
					if (isPublished.HasValue && isPublished.HasValue && isPublished.Value)
					{
						_engine.SaveReport(SaveType.SaveForReuse);
					}
				}
			}
			catch (RepositoryException ex)
			{
				LOGGER.Error("RepositoryException caught in ReuseByMe - error connecting to database", ex);
				MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.Error.RibbonControlPresenter.NoConnectionShare"), MessageBoxTools.MessageBoxType.Error);
			}
		}
		#endregion

		#region ShareEveryone
		public void ShareEveryone() 
		{
			try
			{
				if (_engine.DocumentControlPresenter.IsReportLoaded)
				{
					bool? isPublished = false;					

					// Same flow as ReuseByMe; only the dialog title and the SaveType passed to
					// SaveReport differ.
					ReportNameDialog dialog = new ReportNameDialog(_engine.DocumentControlPresenter.ReportControl);
					_engine.AssociateDialogToParentWindow(dialog);
					dialog.Title = CommonResources.GetString("UIControls.PublishToLibraryForSharing");
					dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

					isPublished = dialog.ShowDialog();

					// Only an explicit true from the dialog publishes the report for sharing.
					if (isPublished.HasValue && isPublished.HasValue && isPublished.Value)
					{
						_engine.SaveReport(SaveType.SaveForSharing);
					}
				}
			}
			catch (RepositoryException ex)
			{
				LOGGER.Error("RepositoryException caught in ShareEveryone - error connecting to database", ex);
				MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.Error.RibbonControlPresenter.NoConnectionShare"), MessageBoxTools.MessageBoxType.Error);
			}
		}
		#endregion
	
		#region ImportAddIn
		public void ImportAddIn()
		{							
			// The add-in path is taken from the ribbon, and an empty string means there is nothing
			// to import.
			String result = _ribbonControl.ImportAddInFileName;
			
			if (result != String.Empty)
			{
				try
				{
					// The success message is shown only if ImportAddIn returns without throwing.
					_engine.ImportAddIn(result);
					
					MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.Success.ImportAddIn"), MessageBoxTools.MessageBoxType.Information);
				}
				catch (FileNotFoundException ex)								
				{
					// Every catch below logs and shows the exception, and the final catch of
					// Exception means no import failure reaches the caller.
					LOGGER.Error("FileNotFoundException caught in ImportAddIn - error importing addIn", ex);
					MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
				}
				catch (FileLoadException ex)								
				{
					LOGGER.Error("FileLoadException caught in ImportAddIn - error importing addIn", ex);
					MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
				}
				catch (BadImageFormatException ex)
				{
					LOGGER.Error("BadImageFormatException caught in ImportAddIn - error importing addIn", ex);
					MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
				}
				catch (ZipException ex)								
				{
					LOGGER.Error("TorriRa.Utils.Zip.ZipException caught in ImportAddIn - error importing addIn", ex);
					MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
				}
				catch (ArgumentException ex)								
				{
					LOGGER.Error("ArgumentException caught in ImportAddIn - error importing addIn", ex);
					MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
				}
				catch (InvalidTemplateException ex)								
				{
					LOGGER.Error("InvalidTemplateException caught in ImportAddIn - error importing addIn", ex);
					MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
				}
				catch (ReflectionTypeLoadException ex)
				{
					LOGGER.Error("InvalidTemplateException caught in ImportAddIn - error importing addIn", ex);
					MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
				}
				catch(Exception ex)
				{
					LOGGER.Error("Exception caught in ImportAddIn - error importing addIn", ex);
					MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
				}
			}
		}
		#endregion 

		#region Copy
		public void Copy()
		{
			this._engine.Copy();
		}
		#endregion 

		#region Cut
		public void Cut()
		{
			this._engine.Cut();
		}
		#endregion 

		#region Paste
		public void Paste()
		{
			this._engine.Paste();
		}
		#endregion 

		#region DataSourceDialog		
		private void DataSourceDialog(DataProviderType sourceType, string oledbProvider)
		{						
			// An OLE DB source whose provider is not found is stopped here, before the dialog is
			// opened.
			if (sourceType == DataProviderType.OLEDB && !CommonTools.IsOleDBProviderExist(oledbProvider))
			{
				MessageBoxTools.ShowOKMessage(CommonResources.GetString("Designer.Datasource.OleDBProviderNotFound"), MessageBoxTools.MessageBoxType.Information);				
				return;
			}

			// The dialog gets the report, the chosen provider type and the command manager, so the
			// data source it creates is applied as a command on the report.
			DataSourceDialog dsDialog = new DataSourceDialog(this._engine.DocumentControlPresenter.ReportControl.RDLReport, sourceType, oledbProvider, _engine.DocumentControlPresenter.GetCommandManager());
			_engine.AssociateDialogToParentWindow(dsDialog);
			dsDialog.ShowDialog();			
		}
		#endregion 

		#region DataSetDialog
		private void DataSetDialog()
		{							
			if(_engine.DocumentControlPresenter.IsReportLoaded)
			{	
                IWizardControl w = new DatasetWizardControl(this._engine);
                w.EnterWizard();
			}
		}
		#endregion 

		#region EditDataSourceDialog
		private void EditDataSourceDialog(object sender, EventArgs e)
		{
            // These start as null so the checks after the try block see the values resolved inside
            // it.
            DataSource selectedDS = null;
            System.Data.Common.DbProviderFactory provider = null;
            string oledbProvider = null;
            bool isSupported;

            try
            {
                // The data source is looked up by the name of the ribbon button the user selected.
                selectedDS = _engine.DocumentControlPresenter.ReportControl.RDLReport.DataSources[_ribbonControl.SelectedDataSourceButtonName];

                provider = selectedDS.DbDataProvider.Factory;

                // Only SQL Client and OLE DB factories can be edited; any other factory raises
                // ConnectionTypeNotSupportedException, which is caught below.
                isSupported =
                    provider is System.Data.SqlClient.SqlClientFactory ||
                    provider is System.Data.OleDb.OleDbFactory;

                if (!isSupported)
                    throw new ConnectionTypeNotSupportedException();

                oledbProvider = selectedDS.ConnectionProperties.ConnectionStringHelper.Provider;
            }
            catch (Exception)
			{
                MessageBoxTools.ShowOKMessage(CommonResources.GetString("Designer.Datasource.NotSupported"), MessageBoxTools.MessageBoxType.Information);
				return;
			}
            
			// For OLE DB, the provider named in the connection string must be present on this
			// machine before the dialog opens.
			if (provider is System.Data.OleDb.OleDbFactory && !CommonTools.IsOleDBProviderExist(oledbProvider))
			{
				MessageBoxTools.ShowOKMessage(CommonResources.GetString("Designer.Datasource.OleDBProviderNotFound"), MessageBoxTools.MessageBoxType.Information);								
				return;
			}

			DataSourceDialog dsDialog = new DataSourceDialog(_engine.DocumentControlPresenter.ReportControl.RDLReport, _ribbonControl.SelectedDataSourceButtonName, _engine.DocumentControlPresenter.GetCommandManager());
			_engine.AssociateDialogToParentWindow(dsDialog);
			bool? dialogResult = dsDialog.ShowDialog();

			// The ribbon button is renamed only when the dialog returns true and reports a
			// non-empty changed display name.
			if (dialogResult.HasValue && dialogResult.Value == true && dsDialog.ChangedDataSourceDisplayName != string.Empty)
			{
				_ribbonControl.SelectedDataSourceButtonText = dsDialog.ChangedDataSourceDisplayName;
			}
		}
		#endregion 

		#region EditDataSetDialog
		private void EditDataSetDialog(object sender, EventArgs e)
		{
			// The data set to edit is identified by the name of the selected ribbon button.
			DataSetDialog dsDialog = new DataSetDialog(_engine.DocumentControlPresenter.ReportControl, _ribbonControl.SelectedDataSetButtonName);
			_engine.AssociateDialogToParentWindow(dsDialog);
			bool? dialogResult = dsDialog.ShowDialog();

			// As with data sources, the button text is updated only on a true result with a
			// non-empty label.
			if (dialogResult.HasValue && dialogResult.Value == true && dsDialog.ChangedDataSetLabel != string.Empty)
			{
				_ribbonControl.SelectedDataSetButtonText = dsDialog.ChangedDataSetLabel;
			}
		}		
		#endregion 

		#region EditFilterDialog
		private void EditFilterDialog(object sender, EventArgs e)
		{
			// The data set is looked up by the selected ribbon button's name, and its filters are
			// edited through a presenter that shares the report's command manager.
			DataSet selectedDS = _engine.DocumentControlPresenter.ReportControl.RDLReport.DataSets[_ribbonControl.SelectedDataSetButtonName];
			ICommandManager cmdMgr = GetCommandManager();
			// The using block disposes the presenter after the dialog closes and any undo has run.
			using (DataFiltersControlPresenter dataFiltersPresenter = new DataFiltersControlPresenter(selectedDS, cmdMgr))
			{
				ModalDialogHost dialog = new ModalDialogHost(true, dataFiltersPresenter);
				dialog.MinHeight = Constants.DataFilterControlDialogMinHeight;
				dialog.MinWidth = Constants.DataFilterControlDialogMinWidth;
				// The view is set to the dialog's minimum size so it opens at that size.
				dataFiltersPresenter.View.Height = Constants.DataFilterControlDialogMinHeight;
				dataFiltersPresenter.View.Width = Constants.DataFilterControlDialogMinWidth;
				_engine.AssociateDialogToParentWindow(dialog);
				bool? dialogResult = dialog.ShowDialog();

				// Undo all filter changes if not OK
				if (dialogResult == false)
				{
					// dialogResult == false holds only for an explicit false; a null result leaves
					// the filter changes in place.
					dataFiltersPresenter.UndoAll();
				}
			}
		}
		#endregion

		#region ShowDataFieldPane
		//The methd is called to show/hide Dataset Pane by clicking a checkbox
		private void ShowDataFieldPane()
		{
			// Passes the inverse of the checkbox's current state to the engine.
			_engine.ToggleDatasetPaneDisplay(!_ribbonControl.DatasetsPaneChecked);
		}
		#endregion

        #region FooterHeightChange
        public void FooterHeightChange()
		{
			// The ribbon value is rounded to Constants.UIDecimalAccuracy decimal places before it
			// reaches the engine.
			_engine.FooterHeightChange(System.Math.Round(_ribbonControl.FooterHeight, Constants.UIDecimalAccuracy));
		}
        #endregion

        #region HeaderHeightChange
        public void HeaderHeightChange()
		{
			_engine.HeaderHeightChange(System.Math.Round(_ribbonControl.HeaderHeight, Constants.UIDecimalAccuracy));
		}
		#endregion

		#region SetHeaderHeight
		public void SetHeaderHeight(double newHeight)
		{
			// Writes only the ribbon value; the engine is not called.
			_ribbonControl.HeaderHeight = newHeight;
		}
		#endregion

		#region SetFooterHeight
		public void SetFooterHeight(double newHeight)
		{
			_ribbonControl.FooterHeight = newHeight;
		}
		#endregion
				
		#region PrintFooterFirstPageChange
		public void PrintFooterFirstPageChange(Object sender)
		{
			// The new state comes from the presenter's PrintFooterFirstPageChecked property;
			// sender is not used.
			_engine.PrintFooterFirstPageChange(PrintFooterFirstPageChecked);
		}
		#endregion
		
		#region PrintFooterLastPageChange
		public void PrintFooterLastPageChange(Object sender)
		{
			// Reads PrintFooterLastPageChecked; sender is not used.
			_engine.PrintFooterLastPageChange(PrintFooterLastPageChecked);
		}
		#endregion
		
		#region PrintHeaderFirstPageChange
		public void PrintHeaderFirstPageChange(Object sender)
		{
			// Reads PrintHeaderFirstPageChecked; sender is not used.
			_engine.PrintHeaderFirstPageChange(PrintHeaderFirstPageChecked);
		}
		#endregion
		
		#region PrintHeaderLastPageChange
		public void PrintHeaderLastPageChange(Object sender)
		{
			// Reads PrintHeaderLastPageChecked; sender is not used.
			_engine.PrintHeaderLastPageChange(PrintHeaderLastPageChecked);
		}
		#endregion
				
		#region AddNewParameterToReport
		public void AddNewParameterToReport()
		{
			// The editor gets the engine, the report's data sets and the report, so new parameters
			// can draw their values from existing data sets.
			ParameterEditorControlPresenter w = new ParameterEditorControlPresenter(_engine, _engine.DocumentControlPresenter.ReportControl.RDLReport.DataSets, _engine.DocumentControlPresenter.ReportControl.RDLReport);
			ModalDialogHost dialog = new ModalDialogHost(true, w);
			dialog.MinHeight = Constants.ParameterEditorControlDialogMinHeight;
			dialog.MinWidth = Constants.ParameterEditorControlDialogMinWidth;								
			_engine.AssociateDialogToParentWindow(dialog);
			// The dialog result is not checked; what is applied depends only on the commands the
			// editor gathered.
			dialog.ShowDialog();			

            // The editor's changes are run as a single CompositeCommand, and only when it holds at
            // least one command.
            if (w.CompositeCommand.Count > 0)
            {
                _engine.DocumentControlPresenter.GetCommandManager().DoCommand(w.CompositeCommand);
            }
		}
		#endregion

		#region AddFooter
		public void AddFooter()
		{
			_engine.AddFooter();
		}
		#endregion 

		#region AddHeader
		public void AddHeader()
		{
			_engine.AddHeader();
		}
		#endregion 

		#region Bookmark
		public void Bookmark()
		{
		}
		#endregion 
				
		#region DrawChart
		public void DrawChart()
		{			
			// A chart needs a data set, so with none the user gets an error message instead of the
			// dialog.
			if(_engine.DocumentControlPresenter.ReportControl.RDLReport.DataSets.Count > 0)
			{				
				// The selection is reset to a plain column chart before each dialog, so the dialog
				// starts from that default.
				_selectedChartType = new ChartTypeElement(ChartType.Column, ChartSubtype.Plain);

                string title = CommonResources.GetString("UIControl.RibbonControlPresenter.ChartTypeDialog.Title");
				// The dialog is given this presenter, and SelectedChartType is read back after the
				// dialog closes.
				ChartTypePropDialog chartWizard = new ChartTypePropDialog(this, title);
                _engine.AssociateDialogToParentWindow(chartWizard);

				bool? dialogResult = chartWizard.ShowDialog();
				
				// If user selected to continue, draw chart.
				if (dialogResult.HasValue && dialogResult.Value == true)
				{
					// The chart type is set first, then the engine is switched to placing chart
					// items, and then the chart ribbon is updated to match the chosen type.
					_engine.ChangeChartType(SelectedChartType);

					_engine.SelectReportObjectType(ReportItemType.Chart);

                    // The quick layout style bar is refreshed using the chart type's enum name as
                    // text.
                    UpdateChartQuickLayoutStyleRibonBar(_selectedChartType.Type.ToString());

                    // Start: Reset ribbon bar for Chart-tab into initial state:
                    _ribbonControl.ResetToInitialChartLayoutRibbonLayout();
                    // Now need to enable Pie chart-layout type-ribbon:
                    if ((SelectedChartType.Type == ChartType.Pie) || (SelectedChartType.Type == ChartType.Doughnut))
                    {
                        // Pie and doughnut charts get their own layout ribbon, which is enabled
                        // only after the reset above.
                        _ribbonControl.EnablePieDoughnutChartLayoutRibbon();
                    }
                    // End: Reset ribbon bar for Chart-tab into initial state

				}
			}
			else
			{
				MessageBoxTools.ShowOKMessage(
					string.Format(CommonResources.GetString("Designer.RibbonControlPresenter.AtLeastOneDataSet"),
					CommonResources.GetString("Designer.Chart")),
					MessageBoxTools.MessageBoxType.Error);
			}
		}

		#endregion 

		#region DrawImage
		public void DrawImage(ImageSource type)
		{
			// The cursor is put into object-select mode before the image is drawn.
			_engine.DocumentControlPresenter.ReportControl.CursorMode = ReportControl.CursorModes.ObjectSelect;
			_engine.DrawImage(type);			
		}
		#endregion 
				
		#region DrawLine
		public void DrawLine()
		{
			// Only the type of item to place is chosen here; the line itself is placed later
			// through the engine.
			_engine.SelectReportObjectType(ReportItemType.Line);
		}
		#endregion 
				
		#region DrawList
		public void DrawList()
		{
			_engine.SelectReportObjectType(ReportItemType.List);
		}
		#endregion 

		#region DrawMatrix
		public void DrawMatrix()
		{
			_engine.DocumentControlPresenter.ReportControl.CursorMode = ReportControl.CursorModes.ObjectSelect;
			// Like DrawTable, this sets object-select mode and then hands control to a wizard that
			// builds the item.
			IWizardControl w = new TorriRa.UI.WizardPanes.MatrixWizard.MatrixWizardControl(this._engine);
			w.EnterWizard();
		}
		#endregion

		#region DrawRectangle
		public void DrawRectangle()
		{
			_engine.SelectReportObjectType(ReportItemType.Rectangle);
		}
		#endregion
		
		#region DrawNewRectangleGroup
		public void DrawNewRectangleGroup()
		{
			// Rectangle grouping goes through the same engine call as Group.
			_engine.Group();
		}
		#endregion

		#region DrawTable
		public void DrawTable()
		{						
			// The cursor is set to object-select mode before the table wizard starts.
			_engine.DocumentControlPresenter.ReportControl.CursorMode = ReportControl.CursorModes.ObjectSelect;			
			IWizardControl w = new TableWizardControl(this._engine);
			w.EnterWizard();
		}
		#endregion

		#region DrawTextBox
		public void DrawTextBox()
		{			
			// Chooses the text box as the type of item to place next.
			_engine.SelectReportObjectType(ReportItemType.TextBox);
		}
		#endregion 

		#region Hyperlink
		public void Hyperlink()
		{
		}
		#endregion

		#region LaunchReportItemSelectionDialog
		/// <summary>
		/// Launches a selection dialog containing all report items within the report that are of a certain type
		/// </summary>
		/// <param name="e"></param>
		public void LaunchReportItemSelectionDialog(EventArgs e) {
			// The argument must be a ReportItemTypeEventArgs; any other EventArgs, or the
			// ReportItemControl type, opens no dialog.
			ReportItemTypeEventArgs args = e as ReportItemTypeEventArgs;

			if (args != null && args.Type != TorriRa.Sdk.Constants.RdlObjectType.ReportItemControl) {
				// The dialog is built for one RDL object type and lists the report's items of that
				// type.
				ReportItemSelectionControl dialog = new ReportItemSelectionControl(args.Type, this._engine);
				this._engine.AssociateDialogToParentWindow(dialog);
				dialog.ShowDialog();
			}
		}
		#endregion

		#region RemoveFooter
		public void RemoveFooter()
		{
			_engine.RemoveFooter();
		}
		#endregion 

		#region RemoveHeader
		public void RemoveHeader()
		{
			_engine.RemoveHeader();
		}
		#endregion 

		#region Redo
		public void Redo()
		{
			_engine.Redo();
		}
		#endregion 

		#region Undo
		public void Undo()
		{
			_engine.Undo();
		}
		#endregion 

		#region ShowHideContactPane
		public void ShowHideContactPane()
		{
			// The ribbon flag is toggled first, and its new value decides whether the contact list
			// is shown or hidden.
			_ribbonControl.ContactListPaneChecked = !_ribbonControl.ContactListPaneChecked;
			if (_ribbonControl.ContactListPaneChecked)
			{
				UIEngine.ViewContactListControl();
			}
			else
			{
				UIEngine.UnviewContactListControl();
			}
		}
		#endregion

		#region ShowHideRepositoryBrowserPane
		public void ShowHideRepositoryBrowserPane()
		{
			// The flag is toggled before the work that can fail.
			_ribbonControl.RepositoryBrowserPaneChecked = !_ribbonControl.RepositoryBrowserPaneChecked;
			if (_ribbonControl.RepositoryBrowserPaneChecked)
			{
				try
				{
					// Browsing the local repository can raise RepositoryException when the store
					// cannot be reached.
					_engine.BrowseLocalRepository();
				}
				catch (RepositoryException ex)
				{
                    LOGGER.Error("SqlException caught in ShowHideRepositoryBrowserPane - error connecting to database", ex);
                    MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.Error.RibbonControlPresenter.NoConnectionRepoBrowser"), MessageBoxTools.MessageBoxType.Error);
                    // After a connection failure the browse control is hidden again.
                    _engine.UnviewBrowseControl();
                }
                catch (Exception ex)
                {
                    // Non-repository exceptions are logged and then thrown on to the caller.
                    LOGGER.Error("Exception caught in NewFile", ex);
                    throw ex;
                }
            }
			else
			{
				_engine.UnviewBrowseControl();
			}
		}
		#endregion
				
		#region HeightChange
		public void HeightChange(ReportItemTypeEventArgs e)
		{
            // By default the selected item is resized using the ribbon's general height box.
            IRdlReportItemControl rptCtrl = _selectedItem as IRdlReportItemControl;
            double newHValue = _ribbonControl.HeightProperty;

            if (e != null)
            {
                // For tables and matrices the container is resized instead, using the table- or
                // matrix-specific height box.
                if (e.Type == TorriRa.Sdk.Constants.RdlObjectType.Table || 
                    e.Type == TorriRa.Sdk.Constants.RdlObjectType.Matrix)
                {
                    rptCtrl = _selectedItemContainer as IRdlReportItemControl;
                    if (e.Type == TorriRa.Sdk.Constants.RdlObjectType.Table)
                        newHValue = _ribbonControl.TableHeightProperty;
                    else
                        newHValue = _ribbonControl.MatrixHeightProperty;
                }
            }
            
            if (rptCtrl != null)
            {
                // Both the new and the current height are rounded to the same precision, so a
                // value that only differs past that precision causes no command.
                double newHeight = System.Math.Round(newHValue, Constants.UIDecimalAccuracy);
                ICommandManager mgr = GetCommandManager();

                if (mgr != null && newHeight != System.Math.Round(rptCtrl.RdlReportItem.Height.Inches, Constants.UIDecimalAccuracy))
                {
                    IUndoableCommand cmd = null;
                    // Only the height is passed; null for the width leaves it unchanged. The
                    // resize logic may adjust the value or mark the operation invalid, in which
                    // case its reason is logged and no command runs.
                    IReportItemCtrlResizeResult result = InteractionLogicFacade.AdjustResizeResultUsingResizeLogic(rptCtrl, null, newHeight);
                    if (result != null)
                    {
                        if (result.IsInvalidOperation)
                        {
                            LOGGER.Error(result.AdjustmentReason);
                        }
                        else
                        {
                            cmd = result.CreateCommandFromResult();

                            if (cmd != null)
                            {
                                // The resize runs through the command manager.
                                mgr.DoCommand(cmd);
                            }
                        }
                    }

                    // The item's resulting height is written back so the ribbon shows what was
                    // applied, which can differ from the typed value when the resize was adjusted
                    // or rejected.
                    _ribbonControl.HeightProperty = rptCtrl.RdlReportItem.Height.Inches;
                }
            }
		}
		#endregion
		
		#region WidthChange
		public void WidthChange(ReportItemTypeEventArgs e)
		{
            // Same selection rules as HeightChange, but for width and the table- or
            // matrix-specific width boxes.
            IRdlReportItemControl rptCtrl = _selectedItem as IRdlReportItemControl;
            double newWValue = _ribbonControl.WidthProperty;

            if (e != null)
            {
                if (e.Type == TorriRa.Sdk.Constants.RdlObjectType.Table ||
                    e.Type == TorriRa.Sdk.Constants.RdlObjectType.Matrix)
                {
                    rptCtrl = _selectedItemContainer as IRdlReportItemControl;
                    if (e.Type == TorriRa.Sdk.Constants.RdlObjectType.Table)
                        newWValue = _ribbonControl.TableWidthProperty;
                    else
                        newWValue = _ribbonControl.MatrixWidthProperty;
                }
            }

            if (rptCtrl != null)
            {
                double newWidth = System.Math.Round(newWValue, Constants.UIDecimalAccuracy);
                ICommandManager mgr = GetCommandManager();

                // Rounding both sides means re-entering the current width issues no command.
                if (mgr != null && newWidth != System.Math.Round(rptCtrl.RdlReportItem.Width.Inches, Constants.UIDecimalAccuracy))
                {
                    IUndoableCommand cmd = null;
                    // Only the width is passed; null for the height leaves it unchanged.
                    IReportItemCtrlResizeResult result = InteractionLogicFacade.AdjustResizeResultUsingResizeLogic(rptCtrl, newWidth, null);
                    if (result != null)
                    {
                        if (result.IsInvalidOperation)
                        {
                            LOGGER.Error(result.AdjustmentReason);
                        }
                        else
                        {
                            cmd = result.CreateCommandFromResult();

                            if (cmd != null)
                            {
                                mgr.DoCommand(cmd);
                            }
                        }
                    }

                    // The applied width is written back into the ribbon's width box.
                    _ribbonControl.WidthProperty = rptCtrl.RdlReportItem.Width.Inches;
                }
            }
		}
		#endregion

		#region LaunchSizeDialog
		/// <summary>
		/// Show and position dialog for the selected report item.
		/// </summary>
		public void LaunchSizeDialog(ReportItemTypeEventArgs e)
		{
            // The event argument is not used; the report control opens the dialog for its own
            // current selection.
            _engine.DocumentControlPresenter.ReportControl.SizeAndPositionDialogShow();
		}
		#endregion

		#region Group
		/// <summary>
		/// Groups is meaningless when there are no report items inside report window so we just leave a place holder
		/// </summary>
		private void Grp()
		{			
		}			
		
		private void Group()
		{					
			// Forwards to the engine, which groups the current selection.
			_engine.Group();					
		}
		#endregion

		#region SelectionPane
		public void SelectionPane()
		{
		}
		#endregion
        
		#region ZIndexChange
		/// <summary>
		/// Only the sign of movement counts. Any positive value raises ZIndex by one, any negative
		/// value lowers it by one unless it is already zero, and zero does nothing.
		/// </summary>
		public void ZIndexChange(int movement)
		{
            // ZIndex is assigned on the RDL item directly, without the command manager used by the
            // resize and font handlers.
            IRdlReportItemControl rptCtrl = _selectedItem as IRdlReportItemControl;

            if (rptCtrl != null)
			{
                // The four branches give the rule from the summary: for example, 5 and 1 both add
                // one, while -1 and -5 subtract one only when ZIndex is above zero, so it never
                // goes below zero.
                if (movement > 1)
                {
                    rptCtrl.RdlReportItem.ZIndex += 1;
                }
				else if(movement == 1)
				{
                    rptCtrl.RdlReportItem.ZIndex += 1;
				}
				else if(movement == -1 && rptCtrl.RdlReportItem.ZIndex > 0)
				{
                    rptCtrl.RdlReportItem.ZIndex -= 1;
				}
                else if (movement < -1 && rptCtrl.RdlReportItem.ZIndex > 0)
                {
                    rptCtrl.RdlReportItem.ZIndex -= 1;
                }
			}
		}
		#endregion

		#region FontChange
        public void FontChange()
        {
            IUndoableCommand cmd = null;

            // Target order: the container first, then the selected item; a chart is styled through
            // _selectedItemStyle instead of the chart control itself.
            if (this._selectedItemContainer != null)
            {
                cmd = UICommandFactory.Instance.CreateFontFamilyChangeCommand(this._selectedItemContainer, this._ribbonControl.FontName);
            }
            else if (this._selectedItem != null)
            {
                if (this._selectedItem is ChartControl)
                    cmd = UICommandFactory.Instance.CreateFontFamilyChangeCommand(this._selectedItemStyle, this._ribbonControl.FontName);
                else
                    cmd = UICommandFactory.Instance.CreateFontFamilyChangeCommand(this._selectedItem, this._ribbonControl.FontName);
            }

            if (cmd != null)
            {
                GetCommandManager().DoCommand(cmd);
            }

            // Focus goes back to the document after the change, even when nothing was selected and
            // no command ran.
            this._engine.DocumentControlPresenter.Focus();
        }
        #endregion

        #region FontColourChange
        public void FontColourChange()
        {
            IUndoableCommand cmd = null;

            if (this._selectedItemContainer != null)
            {
                // Same target order as FontChange, using the ribbon's current colour.
                cmd = UICommandFactory.Instance.CreateFontColorChangeCommand(this._selectedItemContainer, this._ribbonControl.FontColor);
            }
            else if (this._selectedItem != null)
            {
                if (this._selectedItem is ChartControl)
                    cmd = UICommandFactory.Instance.CreateFontColorChangeCommand(this._selectedItemStyle, this._ribbonControl.FontColor);
                else
                    cmd = UICommandFactory.Instance.CreateFontColorChangeCommand(this._selectedItem, this._ribbonControl.FontColor);
            }

            if (cmd != null)
            {
                GetCommandManager().DoCommand(cmd);
            }
        }
        #endregion

        #region FontSizeChange
        public void FontSizeChange()
        {
            // The size is formatted with the invariant culture and suffixed with "pt", so 12
            // becomes "12pt" on any locale.
            string fontSize = this._ribbonControl.FontSize.ToString(System.Globalization.CultureInfo.InvariantCulture) + "pt";

            IUndoableCommand cmd = null;

            if (this._selectedItemContainer != null)
            {
                cmd = UICommandFactory.Instance.CreateFontSizeChangeCommand(this._selectedItemContainer, fontSize);
            }
            else if (this._selectedItem != null)
            {
                if (this._selectedItem is ChartControl)
                    cmd = UICommandFactory.Instance.CreateFontSizeChangeCommand(this._selectedItemStyle, fontSize);
                else
                    cmd = UICommandFactory.Instance.CreateFontSizeChangeCommand(this._selectedItem, fontSize);
            }

            if (cmd != null)
            {
                GetCommandManager().DoCommand(cmd);
            }

            // As in FontChange, focus returns to the document whether or not a command ran.
            this._engine.DocumentControlPresenter.Focus();
        }

		/// <summary>
		/// Steps the ribbon's font size up or down by an amount that grows with the size, clamps it
		/// to Constants.MinFontSize and Constants.MaxFontSize, and applies it through
		/// FontSizeChange().
		/// </summary>
		private void FontSizeChange(Constants.DirectionMovement direction)
		{
			//assume the font size zone input box has been caught by a other event to check that the input is valid

			int iSelectedFontSize = _ribbonControl.FontSize;
			// Despite the name, this holds the step for both directions.
			int iDecrementValue = 0;			
			switch(direction)
			{				
				case Constants.DirectionMovement.Increment:

					// Increments use half-open ranges starting at the lower bound: 9 goes to 10,
					// 10 goes to 12, 18 goes to 20, and 20 goes to 24.
					if (iSelectedFontSize < 10)
					{
						iDecrementValue = 1;
					}
					else if (iSelectedFontSize >= 10 && iSelectedFontSize < 20)
					{
						iDecrementValue = 2;
					}					
					else if (iSelectedFontSize >= 20 && iSelectedFontSize < 40)
					{
						iDecrementValue = 4;
					}
					else if (iSelectedFontSize >= 40 && iSelectedFontSize < 80)
					{
						iDecrementValue = 8;
					}
					else
					{
						iDecrementValue = 16;
					}

					iSelectedFontSize += iDecrementValue;
					break;
				case Constants.DirectionMovement.Decrement:

					// Decrements use ranges closed at the upper bound, so each step down undoes a
					// step up: 24 goes to 20, 20 goes to 18, and 12 goes to 10.
					if (iSelectedFontSize <= 10)
					{
						iDecrementValue = 1;
					}
					else if (iSelectedFontSize > 10 && iSelectedFontSize <= 20)
					{
						iDecrementValue = 2;
					}					
					else if (iSelectedFontSize > 20 && iSelectedFontSize <= 40)
					{
						iDecrementValue = 4;
					}
					else if (iSelectedFontSize > 40 && iSelectedFontSize <= 80)
					{
						iDecrementValue = 8;
					}
					else
					{
						iDecrementValue = 16;
					}
					
					iSelectedFontSize -= iDecrementValue;			
					break;				
			}
			
			// Clamping runs after either branch, and also when direction matches neither case, so
			// an out-of-range ribbon value is pulled back into range.
			if (iSelectedFontSize < Constants.MinFontSize)
			{
				iSelectedFontSize = Constants.MinFontSize;  
			}
			else if(iSelectedFontSize > Constants.MaxFontSize)
			{
				iSelectedFontSize = Constants.MaxFontSize;
			}

			// The ribbon value must be set before FontSizeChange(), which reads the size from the
			// ribbon.
			_ribbonControl.FontSize = iSelectedFontSize;
			FontSizeChange();			
		}
        #endregion
       				
        #region TextBoldChange
		public void TextBoldChange()
		{
            TorriRa.BusinessLayer.Report.FontWeight weight = TorriRa.BusinessLayer.Report.FontWeight.Normal;            
			
			// The checkbox is flipped first, and the weight follows its new state: unchecked
			// becomes checked, giving Bold, and checked becomes unchecked, giving Normal.
			_ribbonControl.BoldChecked = !_ribbonControl.BoldChecked;

			if (_ribbonControl.BoldChecked)
			{
				weight = TorriRa.BusinessLayer.Report.FontWeight.Bold;
			}
            
            IUndoableCommand cmd = null;

            // The target order is the same as for the other font handlers; with nothing selected,
            // only the checkbox changes.
            if (this._selectedItemContainer != null)
            {
                cmd = UICommandFactory.Instance.CreateFontWeightChangeCommand(this._selectedItemContainer, weight);
            }
            else if (this._selectedItem != null)
            {
                if (this._selectedItem is ChartControl)
                    cmd = UICommandFactory.Instance.CreateFontWeightChangeCommand(this._selectedItemStyle, weight);
                else
                    cmd = UICommandFactory.Instance.CreateFontWeightChangeCommand(this._selectedItem, weight);
            }

            if (cmd != null)
            {
                GetCommandManager().DoCommand(cmd);
            }
		}
		#endregion 
    }
}
