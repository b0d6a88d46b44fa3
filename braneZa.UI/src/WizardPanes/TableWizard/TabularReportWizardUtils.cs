/*
 * Helpers for the tabular report wizard that build an RDL table, a default title textbox and a
 * page-number textbox, and place them in a report. CreateAndAddRdlTable runs its steps through the
 * wizard control's command manager, so they join the wizard's undo history. The other helpers run
 * commands directly through ExecuteCmd, which logs failures instead of throwing. A new table gets
 * one header, one detail and one footer row, and starts at a position computed from the body
 * height and the report width.
 */
namespace TorriRa.UI.WizardPanes.TableWizard {
	using System;

	using TorriRa.BusinessLayer;
	using TorriRa.BusinessLayer.Report;
	using TorriRa.Logging;
	using TorriRa.RDL;
	using TorriRa.Sdk.Commands;
	using Constants = TorriRa.UI.Constants;

	internal static class TabularReportWizardUtils {
		private static ILogger Logger = SDK.GetLogger( typeof( TabularReportWizardUtils ) );

		public static void CreateAndAddRdlTable( TabularReportWizardControl wizardCtrl, DataSet selectedRdlDataSetInReport, TabularReportWizardData wizardData ) {
			Report rdlReport = wizardData.RdlReportToAddTable;

			// Stops before anything is added, so a dataset from another report never becomes the
			// table's data source.
			if ( rdlReport.DataSets.Contains( selectedRdlDataSetInReport ) == false ) {
				Logger.Error( "CreateAndAddRdlTable() selected dataset is not in report!" );
				throw new Exception( "selected dataset is not in report!" );
			}

			// The table is linked to the dataset by name only.
			Table rdlTable = CreateRdlTable();
			rdlTable.DataSetName = selectedRdlDataSetInReport.Name;

			// do not use a composite command. if something goes wrong adding report to control i would like to remove it from the control

			wizardCtrl.WizardCommandManager.DoCommand( ReportItemCommandFactory.Instance.CreateChangeParentCommand( rdlTable, rdlReport.Body ) );
			// A null parent after the reparent command means the table never reached the body, so
			// the move below is not attempted.
			if ( rdlTable.ParentElement == null ) { // throw exception
				throw new Exception( "Failed to load RDL table into report." );
			}
			// The top comes from the body height and the left from the report width, both in
			// inches.
			wizardCtrl.WizardCommandManager.DoCommand( ReportItemCommandFactory.Instance.CreateMoveCommand( rdlTable, Constants.GetTableWizardInitialTopInInches( rdlReport.Body.Height.Inches ), Constants.GetTableWizardInitialLeftInInches( rdlReport.Width.Inches ) ) );

			wizardData.RdlTable = rdlTable;
		}


		/// <summary>
		/// Runs the move outside any command manager, so it does not enter the wizard's undo
		/// history; a null command is logged and the table stays where it is.
		/// </summary>
		public static void PositionNewTable( Table rdlTable ) {
			Report rdlReport = rdlTable.OwnerReport;
			double reportWidthInInches = rdlReport.Width.Inches;
			double reportHeightInInches = rdlReport.Body.Height.Inches;
			IUndoableCommand moveCommand = ReportItemCommandFactory.Instance.CreateMoveCommand( rdlTable, Constants.GetTableWizardInitialTopInInches( reportHeightInInches ), Constants.GetTableWizardInitialLeftInInches( reportWidthInInches ) );
			if ( moveCommand == null ) {
				Logger.Error( "tableWizardStateChooseTableGroupings_WizardNavigateFinish() failed to create move command for moving the table!" );
				return;
			}
			ExecuteCmd( moveCommand );
		}

		/// <summary>
		/// Each step goes through ExecuteCmd and its result is ignored, so a failed step is logged
		/// and the later steps still run. The resize passes null for one dimension and the report
		/// width for the other, making the title span the page; the move then places it at the
		/// header's origin.
		/// </summary>
		public static void AddDefaultTabularReportTitle( Report rdlReport ) {
			Textbox textbox = (Textbox) ReportItemFactory.CreateReportItem( ReportItemType.TextBox );
			textbox.Height.Inches = rdlReport.PageHeader.Height.Inches;

			ExecuteCmd( ReportItemCommandFactory.Instance.CreateChangeParentCommand( textbox, rdlReport.Body ) );
			ExecuteCmd( ReportItemCommandFactory.Instance.CreateChangeParentCommand( textbox, rdlReport.PageHeader ) );
			ExecuteCmd( ReportItemCommandFactory.Instance.CreateResizeCommand( textbox, null, rdlReport.Width.Inches ) );
			ExecuteCmd( ReportItemCommandFactory.Instance.CreateMoveCommand( textbox, 0, 0 ) );

			ExecuteCmd( TextChangeCommand.CreateCommand( textbox, "=Globals!ReportName", ExpressionSubType.Global ) );
		}

		/// <summary>
		/// Works like the title helper but places the textbox in the page footer, at the footer's
		/// height and the full report width.
		/// </summary>
		public static void AddDefaultTabularReportPageNumber( Report rdlReport ) {
			Textbox textbox = (Textbox) ReportItemFactory.CreateReportItem( ReportItemType.TextBox );
			textbox.Height.Inches = rdlReport.PageFooter.Height.Inches;

			ExecuteCmd( ReportItemCommandFactory.Instance.CreateChangeParentCommand( textbox, rdlReport.PageFooter ) );
			ExecuteCmd( ReportItemCommandFactory.Instance.CreateResizeCommand( textbox, null, rdlReport.Width.Inches ) );
			ExecuteCmd( ReportItemCommandFactory.Instance.CreateMoveCommand( textbox, 0, 0 ) );

			ExecuteCmd( TextChangeCommand.CreateCommand( textbox, "=Globals!PageNumber", ExpressionSubType.Global ) );
		}

		/// <summary>
		/// Each section gets a single row inserted at index 0 with the default table row size.
		/// </summary>
		private static Table CreateRdlTable() {
			Table rdlTable = (Table) ReportItemFactory.CreateReportItem( ReportItemType.Table );
			rdlTable.Header.TableRows.Add( 0, Sdk.Constants.TableDefaults.RowSize );
			rdlTable.Details.TableRows.Add( 0, Sdk.Constants.TableDefaults.RowSize );
			rdlTable.Footer.TableRows.Add( 0, Sdk.Constants.TableDefaults.RowSize );
			return rdlTable;
		}


		#region Static method - execute command by handling exceptions, if any
		/// <summary>
		/// With a manager, a null command is skipped silently; without one, the direct overload
		/// runs and logs the null command.
		/// </summary>
		public static void ExecuteCmd( IUndoableCommand cmd, ICommandManager cmdManager ) {
			if ( cmdManager == null ) {
				ExecuteCmd( cmd );
			} else {
				if ( cmd != null ) {
					cmdManager.DoCommand( cmd );
				}
			}
		}

		/// <summary>
		/// Returns true only when Execute finishes without throwing; any exception is caught and
		/// only its message is logged.
		/// </summary>
		public static bool ExecuteCmd( IUndoableCommand cmd ) {
			if ( cmd == null ) {
				Logger.Warn( "ExecuteCmd() cmd is null" );
				return false;
			}

			// with command executions, check for exception while running the command.  if there is an exception, stop and report that we failed
			try {
				cmd.Execute();
				return true;
			} catch ( Exception ex ) {
				Logger.Error( "ExecuteCmd() " + ex.Message );
			}

			return false;
		}
		#endregion Static method - execute command by handling exceptions, if any
	}
}
