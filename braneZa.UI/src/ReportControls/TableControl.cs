/*
 * Displays an RDL table in the report designer as a WPF grid and keeps its rows, columns and cells
 * in step with the RDL model. The constructor wraps the table in a TableRDLWrapper whose nested
 * TableRDLEventsHandler forwards model changes to the Update/Remove methods. Those methods create
 * or drop GridRow, GridColumn and ReportItemsHost objects and record them in three maps keyed by
 * the RDL objects. Cell selection is held as SelectedItems plus an RDL range (RdlCellsSelection),
 * and selection changes that go through ClearCellSelection, SelectChild or
 * DoSelectChildForMultiSelect end in UpdateSelectedRowProperty, which may raise
 * SelectedGridRowChanged. Context menu handlers and the Create...Command methods turn the current
 * selection into undoable commands instead of editing the model in place. Loaded and Unloaded
 * reopen and close the wrapper and attach adorners and drag handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Drawing;
using System.Collections;
using System.Globalization;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows.Controls.Primitives;

using TorriRa.UI.Adorners;
using TorriRa.UI.ReportControls.Primatives;

using BusinessLayer = TorriRa.BusinessLayer;
using BLReport = TorriRa.BusinessLayer.Report;
using Constants = TorriRa.Sdk.Constants;
using RDL = TorriRa.RDL;

using TorriRa.Sdk.Commands;
using TorriRa.Logging;
using TorriRa.Common;

using TorriRa.UI.ReportContextMenus;

namespace TorriRa.UI.ReportControls
{
	/// <summary>
	/// Grid control for one RDL table, acting as a selectable, draggable, styled report item whose
	/// children are the cell hosts.
	/// </summary>
	public class TableControl : GridControl, BusinessLayer.ICommandPerformer, IDraggableReportItemControl, IHasStyle, IRdlReportItemControl, ISelectableControl, IRdlReportChildControl
	{
		static ILogger Logger = BusinessLayer.SDK.GetLogger( typeof( TableControl ) );

		#region row traversing

		/// <summary>
		/// Called once per RDL row by TraverseAllRowsInTable and TraverseAllRowsInTableSection.
		/// </summary>
		public delegate void TraverseTableRowCallback( RDL.TableRow rdlRow );

		/// <summary>
		/// Reads the RDL row stored in the GridRow's Tag by UpdateUIRow. The result is always true;
		/// a null Tag yields a null row, and callers such as the SelectedGridRow setter check for
		/// that separately.
		/// </summary>
		internal bool TryGetRdlTableRow(GridRow uiRow, out RDL.TableRow rdlRow)
		{		
			rdlRow = (RDL.TableRow)uiRow.Tag;
			return true;
		}

		/// <summary>
		/// Reads the RDL column stored in the GridColumn's Tag by UpdateUIColumn; like the row
		/// variant it always returns true.
		/// </summary>
		internal bool TryGetRdlTableColumn(GridColumn uiCol, out RDL.TableColumn rdlCol)
		{
			rdlCol = (RDL.TableColumn)uiCol.Tag;
			return true;
		}

		/// <summary>
		/// Called once per row section (table header, group header, details, group footer, table
		/// footer) by TraverseAllRowSectionsInTable.
		/// </summary>
		public delegate void TraverseTableRowSectionCallback( BLReport.ITableRowSection rdlRowSection );

		/// <summary>
		/// traverse header rows, groups, detail rows and footer rows in that order
		/// </summary>
		public static void TraverseAllRowSectionsInTable( RDL.Table rdlTable, TraverseTableRowSectionCallback cb )
		{
			// Must traverse in this order:
			// TableHeader, TableGroup[0] Header, ..., TableGroup[n].Header, Details, TableGroup[n].Footer, ..., TableGroup[0].Footer, TableFooter

			if (rdlTable.HasHeader)
			{
				cb(rdlTable.Header);
			}

			// Group headers are visited from index 0 upward, and the group footer loop further
			// down runs from the last group back to index 0, so footers mirror the headers around
			// the details. With groups G0 and G1 the order is G0 header, G1 header, details, G1
			// footer, G0 footer.
			for (int i=0; i<rdlTable.TableGroups.Count; i++)
			{
				if (rdlTable.TableGroups[i].HasHeader)
				{
					cb(rdlTable.TableGroups[i].Header);
				}
			}

			if (rdlTable.HasDetails)
			{
				cb(rdlTable.Details);
			}

			for (int i=rdlTable.TableGroups.Count-1; 0<=i; i--)
			{
				if (rdlTable.TableGroups[i].HasFooter)
				{
					cb(rdlTable.TableGroups[i].Footer);
				}
			}

			if (rdlTable.HasFooter)
			{
				cb(rdlTable.Footer);
			}
		}

		/// <summary>
		/// Adapts a per-row callback into a per-section callback, so rows come out in display
		/// order: sections in the traversal order above and rows within a section in TableRows
		/// order.
		/// </summary>
		public static void TraverseAllRowsInTable( RDL.Table rdlTable, TraverseTableRowCallback rowCb )
		{
			TraverseTableRowSectionCallback tblRowSectionCb = delegate( BLReport.ITableRowSection sec )
			{	
				TraverseAllRowsInTableSection( sec, rowCb );
			};

			TraverseAllRowSectionsInTable( rdlTable, tblRowSectionCb );
		}

		public static void TraverseAllRowsInTableSection( BLReport.ITableRowSection section, TraverseTableRowCallback cb )
		{
			foreach (RDL.TableRow row in section.TableRows)
			{		
				cb(row);
			}
		}

		/// <summary>
		/// Computes a row's position in the flat display order by adding up the row counts of every
		/// section that precedes the row's section, then adding the row's index within its section.
		/// Example: header 2 rows, G0 and G1 headers 1 row each, details 3, G1 footer 1, G0 footer
		/// 2. The second G0 footer row gets 2 + 2 + 3 + 1 + 1 = 9. UpdateUIRow uses this value as
		/// the GridRows insert position.
		/// </summary>
		public static int GetAbsoluteRowIndex( RDL.Table rdlTable, RDL.TableRow rdlRow )
		{
			// A row's parent is its TableRows collection, and that collection's parent is the
			// section (Header, Details or Footer). The section's parent is a TableGroup only for
			// group sections, which is how table-level and group-level sections are told apart
			// below.
			BLReport.IReportLink rowSection = rdlRow.ParentElement.ParentElement;

			RDL.TableGroup sectionGroup = rowSection.ParentElement as RDL.TableGroup;

			int retVal = 0;

			// Nothing precedes the table header, so its rows start at index 0.
			if (rowSection is RDL.Header && null == sectionGroup)
			{
				retVal += rdlTable.Header.TableRows.IndexOf( rdlRow );
				return retVal;
			}

			// Every section after this point is preceded by all table header rows.
			if (rdlTable.HasHeader)
			{
				retVal += rdlTable.Header.TableRows.Count;
			}

			// A group header follows the headers of every group with a lower index, which are the
			// ones added by the loop.
			if (rowSection is RDL.Header && null != sectionGroup)
			{
				for (int i=0; i<rdlTable.TableGroups.IndexOf( sectionGroup ); i++)
				{
					if (rdlTable.TableGroups[i].HasHeader)
					{
						retVal += rdlTable.TableGroups[i].Header.TableRows.Count;
					}
				}

				retVal += sectionGroup.Header.TableRows.IndexOf( rdlRow );		
				return retVal;
			}

			// Reaching here means the row is in the details or a footer, both of which come after
			// every group header.
			foreach (RDL.TableGroup rdlTableGroup in rdlTable.TableGroups)
			{
				if (rdlTableGroup.HasHeader)
				{
					retVal += rdlTableGroup.Header.TableRows.Count;
				}
			}

			if (rowSection is RDL.Details)
			{
				retVal += rdlTable.Details.TableRows.IndexOf( rdlRow );	
				return retVal;
			}

			if (rdlTable.HasDetails)
			{
				retVal += rdlTable.Details.TableRows.Count;
			}

			// A group footer follows the footers of groups with a higher index, because footers
			// run in reverse group order. For G0 in a two-group table, G1's footer rows are
			// counted first.
			if (rowSection is RDL.Footer && null != sectionGroup)
			{
				for (int i=rdlTable.TableGroups.IndexOf( sectionGroup ) + 1; i<rdlTable.TableGroups.Count; i++)
				{
					if (rdlTable.TableGroups[i].HasFooter)
					{
						retVal += rdlTable.TableGroups[i].Footer.TableRows.Count;
					}
				}

				retVal += sectionGroup.Footer.TableRows.IndexOf( rdlRow );		
				return retVal;
			}

			// Only the table footer is left, and it comes after every group footer.
			foreach (RDL.TableGroup rdlTableGroup in rdlTable.TableGroups)
			{
				if (rdlTableGroup.HasFooter)
				{
					retVal += rdlTableGroup.Footer.TableRows.Count;
				}
			}

			if (rowSection is RDL.Footer && null == sectionGroup)
			{
				retVal += rdlTable.Footer.TableRows.IndexOf( rdlRow );	
				return retVal;
			}

			// should not happen...
			Logger.Error( "GetAbsoluteRowIndex() unexpected case!" );
			// Reached when the row's section matches none of the cases above; UpdateUIRow treats a
			// negative index as "do not add this row".
			return -1;
		}
		#endregion //row traversing

		/// <summary>
		/// Raised by UpdateSelectedRowProperty with the old and new row whenever the derived
		/// selected row changes.
		/// </summary>
		internal event EventHandler<PropertyChangedEventArgs<GridRow>> SelectedGridRowChanged;

		/// <summary>
		/// Sets up the control for one RDL table. The owner's SelectionManager is handed to the
		/// grid base class, and the owner supplies context menu registration, command manager and
		/// UI engine.
		/// </summary>
		public TableControl( RDL.Table table, ReportControl ownerReportControl ) : base( ownerReportControl.SelectionManager )
		{
			InitializeComponent();

			// initialize member variables
			this._RdlTable = table;
			// The owner must be stored before the context menu is registered, because the
			// registration goes through the OwnerReportControl property.
			this._OwnerReportControl = ownerReportControl;

			// wrap the table object
			_RdlWrapper = new Primatives.TableRDLWrapper( _RdlTable, new TableRDLEventsHandler( this ) );

			// setup styles and context menu
			this.ContextMenu = new ReportContextMenus.TableCM( this );
			// This registration is undone in Unloaded and repeated in Loaded only after an unload,
			// so the first Loaded does not register the menu a second time.
			OwnerReportControl.RegisterContextMenuEventHandlers( this.ContextMenu );

			// setup bindings, size and do initializations
			ReportItemHelper.AddReportItemBindings( this.RdlReportItem, this );
			// Style bindings read RdlStyle, which is the table's own Style through RdlReportItem.
			ReportItemHelper.AddStyleBindings( RdlStyle, this );	
			// NaN is the WPF value for automatic width, so the control takes its width from its
			// columns instead of a fixed size.
			this.Width = double.NaN;

			this.Loaded += new RoutedEventHandler( TableControl_Loaded );
			this.Unloaded += new RoutedEventHandler( TableControl_Unloaded );
	
			// Runs last because building cells reads RdlWrapper and OwnerReportControl, which are
			// assigned above.
			InitializeTableUI();
		}

		/// <summary>
		/// Overrides the shared Top and Left property metadata for this type, so changes to either
		/// value on a TableControl go to the generic ReportItemHelper handlers closed over
		/// TableControl.
		/// </summary>
		static TableControl()
		{
			ReportItemHelper.UpdateFrameworkPropertyMetadata( ReportItemHelper.TopProperty, 
							typeof( TableControl ), new FrameworkPropertyMetadata( new PropertyChangedCallback( ReportItemHelper.UpdateTopHandler<TableControl> ) ) );
			ReportItemHelper.UpdateFrameworkPropertyMetadata( ReportItemHelper.LeftProperty, 
							typeof( TableControl ), new FrameworkPropertyMetadata( new PropertyChangedCallback( ReportItemHelper.UpdateLeftHandler<TableControl> ) ) );
		}

		#region internal maps
		/// <summary>
		/// The three maps pair each RDL column, row and cell with its single UI counterpart. Every
		/// Update method looks here first, so calling it again for an object that is already mapped
		/// only refreshes sizes or spans instead of adding a duplicate.
		/// </summary>
		private Dictionary<RDL.TableColumn, GridColumn> _ColumnMap = new Dictionary<RDL.TableColumn, GridColumn>();
		private Dictionary<RDL.TableRow, GridRow> _RowMap = new Dictionary<RDL.TableRow, GridRow>();
		private Dictionary<RDL.RDLOneItemContainer, ReportItemsHost> _CellMap = new Dictionary<RDL.RDLOneItemContainer, ReportItemsHost>();
		#endregion //internal maps

		private readonly ReportControl _OwnerReportControl;
		private TableRDLWrapper _RdlWrapper;
		/// <summary>
		/// True between Unloaded, which closes the wrapper, and the next Loaded, which builds a new
		/// one.
		/// </summary>
		private bool _WrapperClosed;
		private ReportItemCtrlAdornerSelector _AdornerSelector;
		/// <summary>
		/// RDL range for a multi-cell selection, from the anchor StartCell to the latest EndCell.
		/// It is null for no selection or a single-cell selection, except when
		/// CreateChangeBorderOnSelectedGridRegionCommand stores a one-cell range.
		/// </summary>
		private RDL.UIStyledCells _RdlCellsSelection;
		/// <summary>
		/// Last value computed by GetSelectedGridRow. Only UpdateSelectedRowProperty writes it; the
		/// SelectedGridRow setter selects cells rather than assigning this field.
		/// </summary>
		private GridRow _SelectedGridRow;
		/// <summary>
		/// Set by the drag-enter handler and read by each drag-over that follows, so one verdict
		/// covers a whole drag.
		/// </summary>
		private bool _ValidFieldDropFlag;

		/// <summary>
		/// RDL wrapper
		/// </summary>
		private TableRDLWrapper RdlWrapper
		{
			get
			{
				return _RdlWrapper;
			}
		}

		/// <summary>
		/// describes the selected cells
		/// selected range is defined by the starting cell and the dragged cell
		/// </summary>
		private RDL.UIStyledCells RdlCellsSelection
		{
			get
			{
				return _RdlCellsSelection;
			}
			set
			{
				if (value == _RdlCellsSelection)
				{
					return;
				}				
			
				this._RdlCellsSelection = value;
			}
		}

		#region ReportItemControl
		/// <summary>
		/// Compares counts only: it is true when SelectedItems holds at least as many entries as
		/// there are mapped cells, for example 6 selected items for a table with 6 cells.
		/// SelectAllChildren uses it to skip a redundant selection.
		/// </summary>
		public override bool IsAllChildrenSelected
		{
			get
			{
				return this._CellMap.Count <= this.SelectedItems.Count;
			}
		}
		
		public ReportControl OwnerReportControl
		{
			get
			{
				return _OwnerReportControl;
			}
		}

		private RDL.Table _RdlTable;

		public RDL.Table RdlTable
		{
			get
			{
				return _RdlTable;
			}
		}
		
		public RDL.ReportItem RdlReportItem
		{
			get
			{
				return _RdlTable;
			}
		}
		
		/// <summary>
		/// Stored in ReportItemHelper.TopProperty, whose metadata for this type is replaced in the
		/// static constructor; Left below works the same way.
		/// </summary>
		public double Top
		{
			get 
			{
				return (double)GetValue( ReportItemHelper.TopProperty );			
			}
			set 
			{
				SetValue( ReportItemHelper.TopProperty, value );
			}
		}

		public double Left
		{
			get
			{
				return (double)GetValue( ReportItemHelper.LeftProperty );
			}
			set
			{
				SetValue( ReportItemHelper.LeftProperty, value );
			}
		}

		public RDL.Style RdlStyle
		{
			get
			{
				return RdlReportItem.Style;
			}
		}

		/// <summary>
		/// Selecting a row means selecting its cells. The first cell gets a plain hit and the last
		/// cell a multi-selection hit, the same anchor-then-extend pattern
		/// DoSelectChildForMultiSelect turns into a range. The getter then reports the row through
		/// GetSelectedGridRow.
		/// </summary>
		internal override GridRow SelectedGridRow
		{
			get
			{
				return _SelectedGridRow;
			}
			set
			{
				// A null row clears the whole cell selection and refreshes the cached row.
				if (null == value)
				{
					this.ClearCellSelection();
					return;
				}				
				
				if (0 < value.Cells.Count)
				{
					// multi select all cells in the row
					ReportItemsHost first = (ReportItemsHost)value.Cells[0];
					if (null == first)
					{
						Logger.Error( "set_SelectedGridRow() failed to find first cell..." );
						return;
					}

					// Hits the child element hosted in the first cell, not the host itself,
					// because selection items are the hosted report item controls.
					this.OwnerReportControl.SelectionManager.ElementIsHit( first.SingleItemHostChildUIElement );

					RDL.TableRow rdlRow = null;
					if (!TryGetRdlTableRow( value, out rdlRow ) || null == rdlRow)
					{
						Logger.Error( "set_SelectedGridRow() failed to get RDL row..." );
						this.RdlCellsSelection = null;
						this.UpdateSelectedRowProperty();		
						return;
					}

					// A row with a single cell is fully selected by the first hit; only wider rows
					// need the second hit on the last RDL cell.
					if (1 < rdlRow.TableCells.Count)
					{
						// multiselect 
						RDL.TableCell lastCell = rdlRow.TableCells[rdlRow.TableCells.Count-1];
						if (null == lastCell)
						{
							Logger.Error( "set_SelectedGridRow() RDL cell is null when trying to get last cell in row..." );
							this.RdlCellsSelection = null;
							this.UpdateSelectedRowProperty();		
							return;
						}

						ReportItemsHost lastCellUI = null;
						// The last cell is found through the cell map because the RDL row only
						// knows its RDL cells.
						if (!this._CellMap.TryGetValue( lastCell, out lastCellUI ))
						{
							Logger.Error( "set_SelectedGridRow() RDL cell is not in cell map...?!" );
							this.RdlCellsSelection = null;
							this.UpdateSelectedRowProperty();		
							return;
						}

						this.OwnerReportControl.SelectionManager.ElementIsHit( lastCellUI.SingleItemHostChildUIElement, SelectionManager.Mode.MultiSelection );					
					}
				}
				else
				{
					Logger.Error( "set_SelectedGridRow() a row with no cells..." );
					this.RdlCellsSelection = null;
					this.UpdateSelectedRowProperty();		
				}
			}
		}
		#endregion //ReportItemControl

		#region IReportGridControl
		/// <summary>
		/// Selects a column by hitting a cell in the first grid row at the column's position and
		/// then, in multi-selection mode, a cell in the same column of a lower row.
		/// </summary>
		internal override GridColumn SelectedGridColumn
		{
			set
			{
				if (null == value)
				{
					this.ClearCellSelection();
					return;
				}				
				
				if (0 < this.GridRows.Count)
				{
					// find the first cell in selected col
					int idx = this.GridColumns.IndexOf( value );
					if (idx < 0)
					{
						Logger.Error( "set_SelectedGridColumn() param column is not in this grid?!" );
						return;
					}

					ReportItemsHost first = null;
					// Walks leftward through the first row's Cells from idx toward 0 and stops at
					// the first non-null entry. Trace for idx 2: it reads Cells[2], then Cells[1]
					// if that was null, then Cells[0].
					for (int t=idx; 0<=t && null == first; first = ((ReportItemsHost)this.GridRows[0].Cells[t]), t--)
					{}

					if (null == first)
					{
						Logger.Error( "set_SelectedGridColumn() failed to find first cell..." );
						return;
					}

					this.OwnerReportControl.SelectionManager.ElementIsHit( first.SingleItemHostChildUIElement );

					if (1 < this.GridRows.Count)
					{
						ReportItemsHost last = null;
						// Reads the same column index idx from the bottom row upward and stops at
						// the first non-null entry or after row 1. Row 0 is not read because it
						// already supplied the anchor.
						for (int t=this.GridRows.Count-1; 1<=t && null == last; last = ((ReportItemsHost)this.GridRows[t].Cells[idx]), t--)
						{}

						if (null != last)
						{
							this.OwnerReportControl.SelectionManager.ElementIsHit( last.SingleItemHostChildUIElement, SelectionManager.Mode.MultiSelection );
						}
					}
				}
				else
				{
					Logger.Error( "set_SelectedGridColumn() this table has no rows...?" );
					this.RdlCellsSelection = null;
					this.UpdateSelectedRowProperty();	
				}
			}
		}
		#endregion //IReportGridControl

		/// <summary>
		/// The row's RDL minimum height in pixels, never below the table default minimum cell
		/// height; if the row cannot be resolved, the default alone is used.
		/// </summary>
		internal override double GetMinRowHeight( GridRow uiRow )
		{
			RDL.TableRow rdlRow = null;
			if (TryGetRdlTableRow( uiRow, out rdlRow ))
			{
				return Math.Max( rdlRow.MinHeight().Pixels, Constants.TableDefaults.MinCellHeightInDiUnits );
			}
			return Constants.TableDefaults.MinCellHeightInDiUnits;
		}

		#region handling for rdl events
		/// <summary>
		/// Receives change notifications from TableRDLWrapper and turns each one into calls on the
		/// owning control's Update/Remove methods. Property names and actions that are not handled
		/// are only logged.
		/// </summary>
		private class TableRDLEventsHandler : TableRDLWrapper.ITableRDLEventsHandler
		{
			private TableControl _OwnerCtrl;
			private static ILogger Logger = BusinessLayer.SDK.GetLogger( typeof( TableRDLEventsHandler ) );

			public TableRDLEventsHandler( TableControl ownerCtrl )
			{
				this._OwnerCtrl = ownerCtrl;
			}

			#region TableRDLWrapper.ITableRDLEventsHandler
			/// <summary>
			/// Only a background image change is acted on; other style properties are logged as
			/// unhandled.
			/// </summary>
			public void Style_PropertyChanged( RDL.Style sender, System.ComponentModel.PropertyChangedEventArgs e )
			{
				switch (e.PropertyName)
				{
					case "BackgroundImage":
						_OwnerCtrl.UpdateTableStyleBackgroundImage();
					break;
					default:
					{
						if (Logger.IsErrorEnabled)
						{
							Logger.Error( "Style_PropertyChanged() unhandled property: " + e.PropertyName );
						}
					}
					break;
				}
			}

            public void Table_PropertyChanged( RDL.Table sender, System.ComponentModel.PropertyChangedEventArgs e )
			{
				switch (e.PropertyName)
				{
					// handled in grid ctrl base class
					case "Top":
					case "Left":
					case "Height":
					case "Width":
					break;
					default:
					{
						if (Logger.IsErrorEnabled)
						{
							Logger.Error( "Table_PropertyChanged() unhandled property: " + e.PropertyName );
						}
					}
					break;
				}
			}
			
			/// <summary>
			/// Added columns are created and placed by UpdateUIColumn at their RDL index; removed
			/// columns are taken out of the map and grid. Other actions such as Replace or Reset
			/// are only logged.
			/// </summary>
			public void TableColumns_CollectionChanged( RDL.TableColumns sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
            {
				switch (e.Action)
				{
					case NotifyCollectionChangedAction.Add:
					{
						foreach (RDL.TableColumn col in e.NewItems)
						{
							_OwnerCtrl.UpdateUIColumn( col );
						}
						break;
					}
					case NotifyCollectionChangedAction.Remove:
					{
						foreach (RDL.TableColumn col in e.OldItems)
						{
							_OwnerCtrl.RemoveUIColumn( col );
						}
						break;
					}
					default:
					{
						if (Logger.IsErrorEnabled)
						{
							Logger.Error( "TableColumns_CollectionChanged() unhandled action type: " + e.Action.ToString() );
						}
					}
					break;
				}
			}

			/// <summary>
			/// Rows are added through UpdateUIRowAndCells, which also builds their cells, and
			/// removed through RemoveUIRowAndCells, which also clears their cell map entries.
			/// </summary>
			public void TableRows_CollectionChanged( RDL.TableRows sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
            {
				switch (e.Action)
				{
					case NotifyCollectionChangedAction.Add:
					{
						foreach (RDL.TableRow row in e.NewItems)
						{
							_OwnerCtrl.UpdateUIRowAndCells( row );
						}
						break;
					}
					case NotifyCollectionChangedAction.Remove:
					{
						foreach (RDL.TableRow row in e.OldItems)
						{
							_OwnerCtrl.RemoveUIRowAndCells( row );
						}
						break;
					}
					default:
					{
						if (Logger.IsErrorEnabled)
						{
							Logger.Error( "TableRows_CollectionChanged() unhandled action type: " + e.Action.ToString() );
						}
					}
					break;
				}
			}

			/// <summary>
			/// A group's rows live in its header and footer sections, so adding or removing a group
			/// adds or removes the rows of both sections. Header rows are handled before footer
			/// rows, matching their display order.
			/// </summary>
			public void TableGroups_CollectionChanged( RDL.TableGroups sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
            {
				switch (e.Action)
				{
					case NotifyCollectionChangedAction.Add:
					{
						foreach (RDL.TableGroup group in e.NewItems)
						{
							if (group.HasHeader && null != group.Header.TableRows && 0 < group.Header.TableRows.Count)
							{
								foreach (RDL.TableRow row in group.Header.TableRows)
								{
									_OwnerCtrl.UpdateUIRowAndCells( row );
								}
							}

							if (group.HasFooter && null != group.Footer.TableRows && 0 < group.Footer.TableRows.Count)
							{
								foreach (RDL.TableRow row in group.Footer.TableRows)
								{
									_OwnerCtrl.UpdateUIRowAndCells( row );
								}
							}
						}
						break;
					}
					case NotifyCollectionChangedAction.Remove:
					{
						foreach (RDL.TableGroup group in e.OldItems)
						{
							if (group.HasHeader && null != group.Header.TableRows && 0 < group.Header.TableRows.Count)
							{
								foreach (RDL.TableRow row in group.Header.TableRows)
								{
									_OwnerCtrl.RemoveUIRowAndCells( row );
								}
							}

							if (group.HasFooter && null != group.Footer.TableRows && 0 < group.Footer.TableRows.Count)
							{
								foreach (RDL.TableRow row in group.Footer.TableRows)
								{
									_OwnerCtrl.RemoveUIRowAndCells( row );
								}
							}
						}
						break;
					}
					default:
					{
						if (Logger.IsErrorEnabled)
						{
							Logger.Error( "TableGroups_CollectionChanged() unhandled action type: " + e.Action.ToString() );
						}
					}
					break;
				}
			}

			/// <summary>
			/// When a group's Header or Footer is set, its rows are added; rows that are already
			/// mapped only have their heights and cells refreshed.
			/// </summary>
			public void TableGroup_PropertyChanged( RDL.TableGroup sender, PropertyChangedEventArgs e )
			{
				switch (e.PropertyName)
				{
					case "Header":
					{	
						if (sender.HasHeader)
						{
							foreach (RDL.TableRow row in sender.Header.TableRows)
							{
								_OwnerCtrl.UpdateUIRowAndCells( row );
							}	
						}
					}
					break;
					case "Footer":
					{	
						if (sender.HasFooter)
						{
							foreach (RDL.TableRow row in sender.Footer.TableRows)
							{
								_OwnerCtrl.UpdateUIRowAndCells( row );
							}	
						}
					}
					break;
					default:
					{
						if (Logger.IsWarnEnabled)
						{
							Logger.Warn( "TableGroup_PropertyChanged() unhandled property changed event: " + e.PropertyName );
						}
					}
					break;
				}
			}

			/// <summary>
			/// Width is the only column property acted on; the grid column's width is recomputed
			/// from it.
			/// </summary>
			public void TableColumn_PropertyChanged( RDL.TableColumn sender, System.ComponentModel.PropertyChangedEventArgs e )
			{
				switch (e.PropertyName)
				{
					case "Width":
					{
						_OwnerCtrl.UpdateUIColumn( sender );
					}
					break;
					default:
					{
						if (Logger.IsErrorEnabled)
						{
							Logger.Error( "TableColumn_PropertyChanged() unhandled property: " + e.PropertyName );
						}
					}
					break;
				}
			}

			/// <summary>
			/// Only the row's height is refreshed (updateCells is false), so its cells are left as
			/// they are.
			/// </summary>
			public void TableRow_PropertyChanged( RDL.TableRow sender, System.ComponentModel.PropertyChangedEventArgs e )
			{
				switch (e.PropertyName)
				{
					case "Height":
					{
						_OwnerCtrl.UpdateUIRow( sender, false );
					}
					break;
					default:
					{
						if (Logger.IsErrorEnabled)
						{
							Logger.Error( "TableRow_PropertyChanged() unhandled property: " + e.PropertyName );
						}
					}
					break;
				}
			}

			public void TableCell_PropertyChanged( RDL.TableCell sender, System.ComponentModel.PropertyChangedEventArgs e )
			{
				switch (e.PropertyName)
				{
					// This overload finds the row through the cell's grandparent; for a mapped
					// cell it only resets the column span.
					case "ColSpan":
					{
						_OwnerCtrl.UpdateUICell( sender );
						break;
					}
					// The host stays mapped when its report item is replaced. It goes through the
					// same selection update that runs when a cell is removed.
					case "ReportItem":
					{
						ReportItemsHost existingUITableCell = null;
						if (_OwnerCtrl._CellMap.TryGetValue( sender, out existingUITableCell ))
						{
							_OwnerCtrl.UpdateSelectedCellsAfterRemoveUICell( existingUITableCell );
						}
						break;
					}
					default:
					{
						if (Logger.IsErrorEnabled)
						{
							Logger.Error( "TableCell_PropertyChanged() unhandled property: " + e.PropertyName );
						}
					}
					break;
				}                
			}

			public void TableCells_CollectionChanged( RDL.TableCells sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
            {
				switch (e.Action)
                {
					case NotifyCollectionChangedAction.Add:
					{	
						foreach (RDL.TableCell cell in e.NewItems)
						{
							_OwnerCtrl.UpdateUICell( cell );
						}					
						break;
					}
					case NotifyCollectionChangedAction.Remove:
					{
						foreach (RDL.TableCell cell in e.OldItems)
						{
							// The cell has already left the collection, so its old row is taken
							// from the collection's parent rather than from the cell.
							_OwnerCtrl.RemoveUICell( (RDL.TableRow)sender.ParentElement, cell );
						}
						break;
					}
					case NotifyCollectionChangedAction.Replace:
					{
						foreach (RDL.TableCell cell in e.NewItems)
						{
							// For a replace, the new starting index is passed on so the existing
							// host can be moved to the grid column derived from that position.
							_OwnerCtrl.UpdateUICell( (RDL.TableRow)sender.ParentElement, cell, e.NewStartingIndex );
						}
						break;
					}
					default:
					{
						if (Logger.IsErrorEnabled)
						{
							Logger.Error( "TableCells_CollectionChanged() unhandled action type: " + e.Action.ToString() );
						}
					}
					break;
				}
			}
			#endregion //TableRDLWrapper.ITableRDLEventsHandler
	

		}
		#endregion //handling for rdl events

		/// <summary>
		/// The first load finds the wrapper and menu registration made in the constructor; after an
		/// unload the wrapper was closed, so a new one is built and the menu handlers are
		/// registered again.
		/// </summary>
		private void TableControl_Loaded( object sender, RoutedEventArgs e )
		{
			if (_WrapperClosed)
			{
				_RdlWrapper = new Primatives.TableRDLWrapper( _RdlTable, new TableRDLEventsHandler( this ) );
				OwnerReportControl.RegisterContextMenuEventHandlers( this.ContextMenu );
				_WrapperClosed = false;
			}

			// Row and column selector adorners need an adorner layer above the control; if none is
			// found they are not attached and the failure is logged.
			AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer( this );
			if (null != adornerLayer)
			{
				adornerLayer.Add( new TableRowSelectionAdorner( this, AdornerType.Others ) );
				adornerLayer.Add( new TableColSelectionAdorner( this, AdornerType.Others ) );
			}
			else
			{
				Logger.Error( "Unable to attach adorners to TableControl!" );
			}

			// Drag handlers are attached here and detached in Unloaded, so each load is paired
			// with one unload.
			this.PreviewDragEnter += TableControl_PreviewDragEnter;
			this.PreviewDragOver += TableControl_PreviewDragOver;
		}

		/// <summary>
		/// Reverses Loaded: detaches drag handlers, unregisters menu handlers and closes the
		/// wrapper so it stops forwarding model events; the flag tells the next Loaded to rebuild
		/// it.
		/// </summary>
		private void TableControl_Unloaded( object sender, RoutedEventArgs e )
		{
			this.PreviewDragEnter -= TableControl_PreviewDragEnter;
			this.PreviewDragOver -= TableControl_PreviewDragOver;

			OwnerReportControl.UnregisterContextMenuEventHandlers( this.ContextMenu );
			RdlWrapper.Close();
			_WrapperClosed = true;
		}

		private void TableControl_PreviewDragEnter( object dragSender, DragEventArgs dragEvent )
		{
			// Data-region drop handling is shared through DragAndDropUtils; it reports through the
			// out flag whether the dragged data is a valid field drop.
			DragAndDropUtils.Instance.HandlePreviewDragEnterForDataRegions( dragSender, dragEvent, out _ValidFieldDropFlag );
		}

		private void TableControl_PreviewDragOver( object dragSender, DragEventArgs dragEvent )
		{
			DragAndDropUtils.Instance.HandlePreviewDragOverForDataRegions( dragEvent, _ValidFieldDropFlag );
		}

		/// <summary>
		/// Builds the whole grid from the model. Columns come first because creating a cell reads
		/// its grid column from the column map with the indexer. Rows are visited in display order,
		/// so each absolute index equals the current row count and every insert appends.
		/// </summary>
		private void InitializeTableUI()
		{
			UpdateTableStyleBackgroundImage();

			// fill ui col collection... modifies rows and cells sharing col spans
			for (int i=0; i<this.RdlTable.TableColumns.Count; i++)
			{
				UpdateUIColumn( this.RdlTable.TableColumns[i] );
			}
			
			TraverseAllRowsInTable( RdlTable, delegate( RDL.TableRow rdlRow )
			{	
				UpdateUIRowAndCells( rdlRow );
			});		
		}		

		private void UpdateUIRowAndCells( RDL.TableRow rdlRow )
		{
			UpdateUIRow( rdlRow, true );
		}
		
		/// <summary>
		/// Creates the grid row for an RDL row or, when it exists, updates its height; with
		/// updateCells it then creates or updates every cell of the row. The row is mapped and
		/// inserted before any cell, because cell creation reads the row map with the indexer.
		/// </summary>
		private void UpdateUIRow( RDL.TableRow rdlRow, bool updateCells )
		{		
			// RDL heights are converted to device-independent units before they become a
			// GridLength.
			GridLength rowHeight = new GridLength( ValueConverters.LengthUnitConverter.ConvertToDi( rdlRow.Height ) );

			GridRow uiRow = null;
			if (!this._RowMap.TryGetValue( rdlRow, out uiRow ))
			{
				// add a new row
				uiRow = new GridRow( this );
				uiRow.Tag = rdlRow;
				uiRow.Height = rowHeight;

				// The absolute index from the RDL model is the insert position. It is only valid
				// when every row before it is already in GridRows, which the display-order
				// traversal and later single-row additions keep true.
				int rowIdx = GetAbsoluteRowIndex( this.RdlTable, rdlRow );
				if (rowIdx < 0)
				{
					Logger.Error( "failed to find row index, not adding this row to UI" );
					return;
				}

				this._RowMap.Add( rdlRow, uiRow );	
				this.GridRows.Insert( rowIdx, uiRow );	

				// A new row shifts grid positions, so a multi-cell selection is dropped.
				this.UpdateSelectedCellsOnGridExpands();
			}
			else if (uiRow.Height.Value != rowHeight.Value)
			{
				uiRow.Height = rowHeight;
			}

			if (updateCells)
			{
				// update the row cells
				if (0 < rdlRow.TableCells.Count)
				{
					foreach (RDL.TableCell rdlCell in rdlRow.TableCells)
					{
						UpdateUICell( rdlRow, rdlCell );
					}				
				}
			}
		}

		/// <summary>
		/// Resolves the row from the cell's grandparent, which is the row for a cell held in its
		/// row's TableCells.
		/// </summary>
		private void UpdateUICell( RDL.TableCell rdlCell )
		{
			UpdateUICell( (RDL.TableRow)rdlCell.ParentElement.ParentElement, rdlCell, null );
		}

		private void UpdateUICell( RDL.TableRow rdlRow, RDL.TableCell rdlCell )
		{
			UpdateUICell( rdlRow, rdlCell, null );
		}
		
		/// <summary>
		/// For an unmapped cell, creates a ReportItemsHost, maps it and inserts it into its grid
		/// row at the cell's grid column with the cell's ColSpan. For a mapped cell, optionally
		/// moves it to the column for newIndexInCellCollection and resets its span.
		/// </summary>
		private void UpdateUICell( RDL.TableRow rdlRow, RDL.TableCell rdlCell, int? newIndexInCellCollection )
		{
			ReportItemsHost uiCell = null;
			if (!this._CellMap.TryGetValue( rdlCell, out uiCell ))
			{
				uiCell = new ReportItemsHost( this.OwnerReportControl, rdlCell );

				// Both lookups use indexers, so the row and the cell's column must already be
				// mapped.
				GridRow gridRow = this._RowMap[rdlRow];
				RDL.TableColumn rdlCol = this.RdlWrapper.GetColumnOfCell( rdlRow, rdlCell );
				GridColumn gridCol = this._ColumnMap[rdlCol];
				
				uiCell.HorizontalAlignment = HorizontalAlignment.Stretch;
				uiCell.VerticalAlignment = VerticalAlignment.Stretch;
				uiCell.Margin = new Thickness( 0 );

				this._CellMap.Add( rdlCell, uiCell );
				gridRow.Cells.Insert( gridCol, uiCell, 1, rdlCell.ColSpan );				
				this.UpdateSelectedCellsOnGridExpands();
			}
			else
			{
				if (null != newIndexInCellCollection)
				{
					// The cell's position in the row's cell list is turned into a grid column
					// index by the table, since earlier cells can span several columns.
					Grid.SetColumn( uiCell, this.RdlTable.GetRowCellColumnBasedIndex( newIndexInCellCollection.Value, rdlRow ) );
				}
				Grid.SetColumnSpan( uiCell, rdlCell.ColSpan ); 
				UpdateSelectedCellsOnGridCellChanges();
			}
		}

		/// <summary>
		/// Creates the grid column for an RDL column at the same index as in TableColumns, or
		/// updates its width if it already exists. The same index is what
		/// CreateChangeFillColorCommand and the resize commands rely on when they move between grid
		/// and RDL columns.
		/// </summary>
		private void UpdateUIColumn( RDL.TableColumn rdlColumn )
		{
			GridLength colWidth = new GridLength( ValueConverters.LengthUnitConverter.ConvertToDi( rdlColumn.Width ) );
			
			GridColumn col = null;
			if (!this._ColumnMap.TryGetValue( rdlColumn, out col ))
			{
				col = new GridColumn();
				col.Tag = rdlColumn;
				col.Width = colWidth;
				this._ColumnMap.Add( rdlColumn, col );
				
				this.GridColumns.Insert( this.RdlTable.TableColumns.IndexOf( rdlColumn ), col );
				this.UpdateSelectedCellsOnGridExpands();
			}
			else if (col.Width.Value != colWidth.Value)
			{
				col.Width = colWidth;
			}						
		}

		
		/// <summary>
		/// Removes the grid row and then clears the map entries of the row's cells. The hosts are
		/// not taken out of a Cells collection here; they go with their row. The selection is
		/// updated for each removed cell.
		/// </summary>
		private void RemoveUIRowAndCells( RDL.TableRow rdlRowRemoved )
		{
			// remove the row
			GridRow uiRow = null;
			if (this._RowMap.TryGetValue( rdlRowRemoved, out uiRow ))
			{
				this._RowMap.Remove( rdlRowRemoved );
				this.GridRows.Remove( uiRow );		
			}

			// remove the cells
			if (0 < rdlRowRemoved.TableCells.Count)
			{
				ReportItemsHost uiCell;
				foreach (RDL.TableCell rCell in rdlRowRemoved.TableCells)
				{
					if (this._CellMap.TryGetValue( rCell, out uiCell ))
					{
						this._CellMap.Remove( rCell );
						UpdateSelectedCellsAfterRemoveUICell( uiCell );						
					}
				}
			}		
		}

		/// <summary>
		/// Removes one cell from its row's grid cells and from the map. Nothing happens unless both
		/// the row and the cell are mapped.
		/// </summary>
		private void RemoveUICell( RDL.TableRow oldParentRow, RDL.TableCell rdlCellRemoved )
		{
			// remove the cell
			GridRow rowOfCellRemoved = null;
			if (this._RowMap.TryGetValue( oldParentRow, out rowOfCellRemoved ))
			{
				ReportItemsHost uiCellRemoved = null;
				if (this._CellMap.TryGetValue( rdlCellRemoved, out uiCellRemoved ))
				{
					this._CellMap.Remove( rdlCellRemoved );
					rowOfCellRemoved.Cells.Remove( uiCellRemoved );		
					UpdateSelectedCellsAfterRemoveUICell( uiCellRemoved );						
				}
			}			
		}

		private void UpdateSelectedCellsAfterRemoveUICell( ReportItemsHost uiCell )
		{
			GridControlUtils.UpdateSelectedCellsAfterRemoveUICell( this, uiCell );
		}

		/// <summary>
		/// A multi-cell selection is built from the RdlCellsSelection range, so any grid change
		/// clears it; a single selected item is kept.
		/// </summary>
		private void UpdateSelectedCellsOnGridExpands()
		{
			if (1 < this.SelectedItems.Count)
			{
				this.ClearCellSelection();
			}
		}

		private void UpdateSelectedCellsOnGridCellChanges()
		{
			UpdateSelectedCellsOnGridExpands();
		}		

		private void RemoveUIColumn( RDL.TableColumn rdlColumnRemoved )
		{
			GridColumn uiCellRemoved = null;
			if (this._ColumnMap.TryGetValue( rdlColumnRemoved, out uiCellRemoved ))
			{
				this._ColumnMap.Remove( rdlColumnRemoved );
				this.GridColumns.Remove( uiCellRemoved );
			}
		}

		private void UpdateTableStyleBackgroundImage()
		{
			System.Drawing.Image newImage = null;

			RDL.BackgroundImage rdlBgImg = null;
			if (RdlStyle.HasBackgroundImage)
			{
				rdlBgImg = RdlStyle.BackgroundImage;
			}			

			if (null != rdlBgImg && null != rdlBgImg.Value)
			{
				switch (rdlBgImg.Source)
				{
					case BLReport.ImageSource.Database:
					break;
					case BLReport.ImageSource.External:
					break;
					case BLReport.ImageSource.Embedded:
					break;
				}
			}
			if (null == newImage)
			{
			}
		}
		
		#region internal helpers
		/// <summary>
		/// Maps a selected child element to the grid column at the right edge of its cell's span.
		/// Example: a cell starting at column 1 with ColSpan 3 returns GridColumns[3]. Returns null
		/// when the element is not inside a table cell.
		/// </summary>
		private GridColumn GetSelectedGridColumn( DependencyObject selectedUIObj )
		{
			RDL.TableRow rdlRow = null;
			RDL.TableCell rdlCell = null;
			if (TryGetRdlRowAndCell( selectedUIObj, out rdlRow, out rdlCell ))
			{
				int rdlColumnIdx = this.RdlWrapper.GetColumnIndexOfCell( rdlRow, rdlCell );
				if (1 < rdlCell.ColSpan)
				{
					rdlColumnIdx += (rdlCell.ColSpan - 1);
				}
				return this.GridColumns[rdlColumnIdx];
			}
			return null;
		}

		
		/// <summary>
		/// Maps a selected child element to the grid row of its cell, or null when the element is
		/// not in a mapped table cell.
		/// </summary>
		private GridRow GetSelectedGridRow( DependencyObject selectedUIObj )
		{
			GridRow retVal = null;
			
			RDL.TableRow rdlRow = null;
			RDL.TableCell rdlCell = null;
			if (TryGetRdlRowAndCell( selectedUIObj, out rdlRow, out rdlCell ))
			{
				this._RowMap.TryGetValue( rdlRow, out retVal );
			}
			return retVal;
		}

		/// <summary>
		/// Derives the selected row from the current cell selection. A single selected item counts
		/// as its row only when that row has one cell. A multi-cell selection counts only when its
		/// range runs from the first cell to the last cell of one row. Anything else returns null.
		/// </summary>
		private GridRow GetSelectedGridRow()
		{
			#region common verifications
			if (0 >= this.SelectedItems.Count)
			{
				return null;
			}

			RDL.TableCell cell;
			RDL.TableRow row;
			GridRow retVal;
			#endregion //common verifications

			// selection is a single cell
			if (1 == this.SelectedItems.Count)
			{			
				cell = GetRdlTableCellFromUIChildItem( SelectedItems[0] );
				if (null == cell)
				{
					Logger.Error( "get_SelectedGridRow() failed to retrieve RDL cell." );
					return null;
				}
			
				row = RDLTableUtils.GetParentRow( cell );
				if (null == row)
				{
					Logger.Error( "get_SelectedGridRow() failed to get parent RDL row." );
					return null;
				}

				// In a one-cell row, selecting that cell is the same as selecting the whole row.
				if (1 == row.TableCells.Count)
				{
					// we need to retrieve the UI row
					retVal = null;
					if (!this._RowMap.TryGetValue( row, out retVal ))
					{
						Logger.Error( "get_SelectedGridRow() failed to get UI row from row map!" );
					}	
					return retVal;
				}

				return null;
			}

			#region multiple cells selected...
			// With two or more selected items the range is needed to know which cells form the
			// ends.
			if (null == this.RdlCellsSelection)
			{
				Logger.Error( "get_SelectedGridRow() (SelectedItems.Count >= 1) but (null == RdlCellsSelection)" );
				return null;
			}

			// multiple cells selected...
			GridRow selectedGridRow = null;
			
			// check the number of columns in the parent row of the start cell
			RDL.TableRow startCellRow = RDLTableUtils.GetParentRow( this.RdlCellsSelection.StartCell );
			// cannot determine, return null
			if (null == startCellRow)
			{
				Logger.Error( "get_SelectedGridRow() failed to get parent row of StartCell!" );
				return selectedGridRow;	
			}

			// return null if it's not multi row in selection
			if (1 >= startCellRow.TableCells.Count)
			{
				return selectedGridRow;
			}

			// make sure the start and end cell are within the same row
			RDL.TableRow endCellRow = RDLTableUtils.GetParentRow( this.RdlCellsSelection.EndCell );
			// Start and end may be the first and last cells in either order; for a row with cells
			// A, B and C, a drag from C to A also selects the row.
			if (startCellRow == endCellRow)
			{
				bool isRowSelection = 
							(startCellRow.TableCells[0] == this.RdlCellsSelection.StartCell
							&& startCellRow.TableCells[startCellRow.TableCells.Count-1] == this.RdlCellsSelection.EndCell)
						||  (startCellRow.TableCells[0] == this.RdlCellsSelection.EndCell
							&& startCellRow.TableCells[startCellRow.TableCells.Count-1] == this.RdlCellsSelection.StartCell);
				
				if (isRowSelection)
				{
					GridRow gridRowHitByChildItem = null;
					if (!this._RowMap.TryGetValue( startCellRow, out gridRowHitByChildItem ))
					{
						Logger.Error( "get_SelectedGridRow() failed to get UI row from row map!" );						
					}
					else
					{
						return gridRowHitByChildItem;
					}
				}
			}

			return null;
			
			#endregion //multiple cells selected...		
		}

		/// <summary>
		/// Returns how many grid columns the selection spans and sets the leftmost and rightmost
		/// column indices; returns 0 with both at -1 when nothing qualifies. Example: selected
		/// cells covering columns 1-2 and 3 give left 1, right 3 and a result of 3.
		/// </summary>
		private int GetSelectedColumnIndices( out int leftColumnIndex, out int rightColumnIndex )
		{
			leftColumnIndex = -1;
			rightColumnIndex = -1;

			// single selection
			if (1 == this.SelectedItems.Count)
			{
				// A single selection is measured from the host's Grid attached properties; a
				// multi-selection is measured from the RDL cells in the range.
				return GetCellColumnIndices( GetUICellFromUIChildItem( SelectedItems[0] ), out leftColumnIndex, out rightColumnIndex );
			}

			// multi selection
			if (1 < this.SelectedItems.Count)
			{
				if (null != RdlCellsSelection)
				{
					foreach (RDL.StyledCell[] styledCells in RdlCellsSelection.SelectedStyledCells)
					{
						if (null == styledCells)
						{
							Logger.Info( "GetSelectedColumnIndices() null styledCells..." );
							continue;
						}

						foreach (RDL.StyledCell styledCell in styledCells)
						{
							if (null == styledCell.RDLOneItemContainer)
							{
								continue;
							}

							int tmpLeftColIdx = -1;
							int tmpRightColIdx = -1;

							GetCellColumnIndices( (RDL.TableCell)styledCell.RDLOneItemContainer, out tmpLeftColIdx, out tmpRightColIdx );
							// A negative running value means no cell has been seen yet, so the
							// first cell sets both edges.
							if (0 > leftColumnIndex || tmpLeftColIdx < leftColumnIndex)
							{
								leftColumnIndex = tmpLeftColIdx;
							}

							if (0 > rightColumnIndex || tmpRightColIdx > rightColumnIndex)
							{
								rightColumnIndex = tmpRightColIdx;
							}
						}
					}
				}
				else
				{
					Logger.Error( "GetSelectedColumnIndices() (SelectedItems.Count > 1) but (null == this.RdlCellsSelection)" );
				}
			}

			if (0 > leftColumnIndex)
			{
				return 0;
			}
			return (rightColumnIndex - leftColumnIndex + 1);
		}

		/// <summary>
		/// Like GetSelectedColumnIndices but for grid rows. It also returns the cells that hold the
		/// top and bottom rows, which CreateInsertRowAtCurrentCommand uses to find the section to
		/// insert into. Example: cells in grid rows 4 and 6 give top 4, bottom 6 and a result of 3.
		/// </summary>
		private int GetSelectedRowIndices( out int topRowIndex, out RDL.TableCell cellWithTopRowIndex, out int bottomRowIndex, out RDL.TableCell cellWithBottomRowIndex )
		{
			topRowIndex = -1;
			bottomRowIndex = -1;
			
			cellWithTopRowIndex = null;
			cellWithBottomRowIndex = null;

			// single selection
			if (1 == SelectedItems.Count)
			{
				cellWithTopRowIndex = GetRdlTableCellFromUIChildItem( SelectedItems[0] );
				cellWithBottomRowIndex = cellWithTopRowIndex;

				topRowIndex = GetCellRowIndex( cellWithTopRowIndex );
				bottomRowIndex = topRowIndex;

				// A single selection always counts as one row; its top and bottom both come from
				// the one cell.
				return 1;
			}

			// multi selection
			if (1 < SelectedItems.Count)
			{
				if (null != RdlCellsSelection)
				{
					foreach (RDL.StyledCell[] styledCells in RdlCellsSelection.SelectedStyledCells)
					{
						if (null == styledCells)
						{
							Logger.Info( "GetSelectedRowIndices() null styledCells..." );
							continue;
						}

						foreach (RDL.StyledCell styledCell in styledCells)
						{
							if (null == styledCell.RDLOneItemContainer)
							{
								continue;
							}

							RDL.TableCell cell = (RDL.TableCell)styledCell.RDLOneItemContainer;
							int tmpRowIdx = GetCellRowIndex( cell );
							if (0 > topRowIndex || tmpRowIdx < topRowIndex)
							{
								topRowIndex = tmpRowIdx;
								cellWithTopRowIndex = cell;
							}

							if (0 > bottomRowIndex || tmpRowIdx > bottomRowIndex)
							{
								bottomRowIndex = tmpRowIdx;
								cellWithBottomRowIndex = cell;
							}
						}
					}
				}
				else
				{
					Logger.Error( "GetSelectedRowIndices() (SelectedItems.Count > 1) but (null == this.RdlCellsSelection)" );
				}
			}

			if (0 > topRowIndex)
			{
				return 0;
			}

			return (bottomRowIndex - topRowIndex + 1);
		}

		/// <summary>
		/// Reads the host's Grid column and span. Example: column 2 with span 3 gives left 2, right
		/// 4 and returns 3.
		/// </summary>
		private int GetCellColumnIndices( ReportItemsHost uiCell, out int leftColumnIndex, out int rightColumnIndex )
		{
			leftColumnIndex = Grid.GetColumn( uiCell );
			int colSpan = Grid.GetColumnSpan( uiCell );
			rightColumnIndex = colSpan + leftColumnIndex - 1;
			
			return colSpan;
		}

		/// <summary>
		/// Same result computed from the RDL model: the cell's position in its row is turned into a
		/// grid column by the parent table, and the span is added.
		/// </summary>
		private int GetCellColumnIndices( RDL.TableCell rdlCell, out int leftColumnIndex, out int rightColumnIndex )
		{	
			RDL.TableRow ownerRow = RDLTableUtils.GetParentRow( rdlCell );
			RDL.Table ownerTable = RDLTableUtils.GetParentTable( ownerRow );

			// from 0 to n-1
			leftColumnIndex = ownerTable.GetRowCellColumnBasedIndex( ownerRow.TableCells.IndexOf( rdlCell ), ownerRow );
			rightColumnIndex = leftColumnIndex + rdlCell.ColSpan - 1;

			return rdlCell.ColSpan;
		}

		private int GetCellRowIndex( ReportItemsHost uiCell )
		{
			return Grid.GetRow( uiCell );
		}

		/// <summary>
		/// The cell must already be in the cell map, because the dictionary indexer throws for a
		/// missing key; the row index then comes from the host's Grid row.
		/// </summary>
		private int GetCellRowIndex( RDL.RDLOneItemContainer rdlCell )
		{
			ReportItemsHost uiCell = this._CellMap[rdlCell];
			if (null != uiCell)
			{
				return GetCellRowIndex( uiCell );
			}
			return -1;
		}

		/// <summary>
		/// Items and range are cleared before the cached row is recomputed, so GetSelectedGridRow
		/// sees an empty selection and returns null.
		/// </summary>
		private void ClearCellSelection()
		{
			this.SelectedItems.Clear();
			this.RdlCellsSelection = null;
			this.UpdateSelectedRowProperty();
		}

		/// <summary>
		/// Recomputes the selected row and raises SelectedGridRowChanged only when it differs from
		/// the cached value.
		/// </summary>
		private void UpdateSelectedRowProperty()
		{
			GridRow newSelectedRow = GetSelectedGridRow();
			if (newSelectedRow != this._SelectedGridRow)
			{
				// Event args are built before the field is overwritten so they carry the previous
				// row as the old value.
				PropertyChangedEventArgs<GridRow> e = null;
				if (null != SelectedGridRowChanged)
				{
					e = new PropertyChangedEventArgs<GridRow>( "SelectedGridRow", this._SelectedGridRow, newSelectedRow );
				}

				this._SelectedGridRow = newSelectedRow;

				if (null != SelectedGridRowChanged)
				{
					SelectedGridRowChanged( this, e );
				}
			}
		}

		/// <summary>
		/// Walks from a selected element to its hosting container, from the container's single
		/// report item parent to the table cell, and from the cell's grandparent to the row. It
		/// returns false as soon as any step is not of the expected type.
		/// </summary>
		private bool TryGetRdlRowAndCell( DependencyObject selectedUIElement, out RDL.TableRow outRdlRow, out RDL.TableCell outRdlCell )
		{
			outRdlRow = null;
			outRdlCell = null;

			FrameworkElement feSelect = selectedUIElement as FrameworkElement;
			if (null != feSelect)
			{
				IReportItemContainerControl container = feSelect.Parent as IReportItemContainerControl;
				if (null != container && null != container.SingleReportItemParent)
				{
					RDL.TableCell cell = container.SingleReportItemParent as RDL.TableCell;
					if (null != cell && null != cell.ParentElement)
					{
						RDL.TableRow row = (cell.ParentElement.ParentElement) as RDL.TableRow;
						if (null != row)
						{
							outRdlRow = row;
							outRdlCell = cell;
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// for composite selection of multiple cells / rows
		/// selection rectangle is defined by SelectedItems[0] and the selected item
		/// </summary>
		private void DoSelectChildForMultiSelect( DependencyObject childItemToSelect )
		{
			// first multiselected cell
			if (0 >= SelectedItems.Count)
			{
				// The first item in a multi-selection becomes the anchor; no range exists until a
				// second item arrives.
				SelectedItems.Add( childItemToSelect );
				RdlCellsSelection = null;
				this.UpdateSelectedRowProperty();		
				return;
			}

			#region verify args etc
			RDL.TableCell cell;
			ReportItemsHost styledUICell;

			if (1 == SelectedItems.Count)
			{
				// Multi-selecting the anchor again toggles the whole selection off.
				if (SelectedItems[0] == childItemToSelect)
				{
					ClearCellSelection();
					return;
				}

				RDL.TableCell startCell = GetRdlTableCellFromUIChildItem( SelectedItems[0] );
				RDL.TableCell endCell = GetRdlTableCellFromUIChildItem( childItemToSelect );
				if (null == startCell)
				{
					Logger.Error( "DoSelectChildForMultiSelect() failed to get RDL tabel cell for the first selected item!" );
					return;
				}

				if (null == endCell)
				{
					Logger.Error( "DoSelectChildForMultiSelect() failed to get RDL tabel cell for the next selected item! (1)" );
					return;
				}
				
				// Builds the rectangular range from the anchor cell to the new cell and appends
				// every cell in it except the anchor, which stays at SelectedItems[0].
				this.RdlCellsSelection = RdlTable.GetSelectedCells( startCell, endCell );
				foreach (RDL.StyledCell[] styledCells in this.RdlCellsSelection.SelectedStyledCells)
				{
					if (null == styledCells)
					{
						Logger.Warn( "DoSelectChildForMultiSelect() styledCells is null... (1)" );
						continue;
					}

					foreach (RDL.StyledCell styledCell in styledCells)
					{
						if (null == styledCell.RDLOneItemContainer)
						{
							Logger.Info( "DoSelectChildForMultiSelect() styledCell.RDLOneItemContainer is null... (1)" );
							continue;
						}		

						styledUICell = null;
						if (this._CellMap.TryGetValue( styledCell.RDLOneItemContainer, out styledUICell ))
						{
							if (SelectedItems[0] != styledUICell.SingleItemHostChildUIElement)
							{
								SelectedItems.Add( styledUICell.SingleItemHostChildUIElement );
							} 
						}
						else
						{
							Logger.Error( "DoSelectChildForMultiSelect() table cell not in cell map (1)..." );
						}
					}
				}
				this.UpdateSelectedRowProperty();
				return;
			}
			
			// Beyond two items the anchor is kept in RdlCellsSelection.StartCell, so the range is
			// required here.
			if (null == this.RdlCellsSelection)
			{
				Logger.Error( "DoSelectChildForMultiSelect() (SelectedItems.Count > 1) but (null == RdlCellsSelection)" );
				return;
			}

			cell = GetRdlTableCellFromUIChildItem(childItemToSelect);
			if (null == cell)
			{
				Logger.Error( "DoSelectChildForMultiSelect() failed to get RDL tabel cell for the next selected item! (2)" );
				return;
			}

			// already latest selected cell?
			if (RdlCellsSelection.EndCell == cell)
			{
				// The same end cell again leaves the selection as it is.
				return;
			}

			#endregion // //verify args etc			

			// The range is rebuilt from the stored anchor to the new end, so it can grow or
			// shrink. SelectedItems is then refilled from scratch with every cell in the new
			// range, including the anchor.
			RdlCellsSelection = RdlTable.GetSelectedCells((RDL.TableCell)RdlCellsSelection.StartCell, cell);
			
			SelectedItems.Clear();
			foreach (RDL.StyledCell[] styledCells in this.RdlCellsSelection.SelectedStyledCells)
			{
				if (null == styledCells)
				{
					Logger.Warn( "DoSelectChildForMultiSelect() styledCells is null... (2)" );
					continue;
				}

				foreach (RDL.StyledCell styledCell in styledCells)
				{			
					if (null == styledCell.RDLOneItemContainer)
					{
						Logger.Info( "DoSelectChildForMultiSelect() styledCell.RDLOneItemContainer is null... (2)" );							
						continue;
					}						

					styledUICell = null;
					if (this._CellMap.TryGetValue( styledCell.RDLOneItemContainer, out styledUICell ))
					{						
						SelectedItems.Add( styledUICell.SingleItemHostChildUIElement );
					}
					else
					{
						Logger.Error( "DoSelectChildForMultiSelect() table cell not in cell map (2)..." );
					}
				}
			}
			this.UpdateSelectedRowProperty();
		}

		private RDL.TableCell GetRdlTableCellFromUIChildItem(DependencyObject childItem)
		{
			return GetRdlCellFromUIChildItem(childItem) as RDL.TableCell;
		}

		/// <summary>
		/// Steps from a child control's RDL report item up two parent levels to the container that
		/// holds it, such as a TableCell; null when the control has no RDL report item parent.
		/// </summary>
		private RDL.RDLOneItemContainer GetRdlCellFromUIChildItem(DependencyObject childItem)
		{
			IRdlReportItemControl iRdlRIControl = childItem as IRdlReportItemControl;
			if (null == iRdlRIControl || null == iRdlRIControl.RdlReportItem.ParentElement)
			{
				return null;
			}
			return iRdlRIControl.RdlReportItem.ParentElement.ParentElement as RDL.RDLOneItemContainer;
		}

		private ReportItemsHost GetUICellFromUIChildItem( DependencyObject childItem )
		{			
			if (null == childItem)
			{
				return null;
			}

			// The child must be a FrameworkElement, because the cast throws for other types; its
			// visual Parent is the host when it sits directly in a cell.
			return ((FrameworkElement)childItem).Parent as ReportItemsHost;
		}
		#endregion //internal helpers

		#region adorner related
		/// <summary>
		/// Row selector buttons along the table's edge. Each button shows which section its row
		/// belongs to, opens a row context menu and tracks the row's height and visibility.
		/// </summary>
		private class TableRowSelectionAdorner : GridRowSelectionAdorner
		{
			public TableRowSelectionAdorner( TableControl tableControl, AdornerType adornerType ) :
					base ( tableControl )
			{	
				_AdornerType = adornerType;				
			}	

			public TableControl AdornedTableCtrl
			{
				get
				{
					return (TableControl)this.AdornedElement;
				}
			}

			protected override void SelectionButtonClicked( GridRow item )
			{
				// Clicking a row selector while the table itself is not selected first hits the
				// table, so the row is selected inside a selected table.
				if (!AdornedTableCtrl.SelectionState)
				{
					// add the table to selection...
					AdornedTableCtrl.OwnerReportControl.SelectionManager.ElementIsHit( AdornedTableCtrl );
				}

				base.SelectionButtonClicked (item);
			}

			protected override void CustomizeSelectionButton(GridRow item, Button button)
			{
				RDL.TableRow rdlTableRow;
				this.AdornedTableCtrl.TryGetRdlTableRow( item, out rdlTableRow );
				// The row's collection, its parent section and that section's optional TableGroup
				// tell the table header, group header, details, group footer and table footer
				// apart.
				RDL.TableRows ownerContainerOfCurrentRow = (RDL.TableRows)rdlTableRow.ParentElement;
				BLReport.IReportLink ownerRowGroup = ownerContainerOfCurrentRow.ParentElement;
				RDL.TableGroup ownerTableGroup = ownerRowGroup.ParentElement as RDL.TableGroup;

				Bitmap bmpTooltipImage = null;
				if (ownerRowGroup is RDL.Header)
				{
					if (null == ownerTableGroup)
					{
						bmpTooltipImage = UI.Properties.Resources.TableHeader;
						button.ToolTip = CommonResources.GetString( "Designer.TableHeader.Tooltip" );							
					}
					else
					{												
						// Group header and footer tooltips are bound to the grouping's Label and
						// GroupExpressions, so they follow edits to the group. Table-level
						// sections get a fixed tooltip and an icon instead.
						MultiBinding mb = new MultiBinding();
	
						Binding labelBinding = new Binding( "Label" );
						labelBinding.Source = ownerTableGroup.Grouping;
						mb.Bindings.Add( labelBinding );

						Binding expressionBinding = new Binding( "GroupExpressions" );
						expressionBinding.Source = ownerTableGroup.Grouping;
						mb.Bindings.Add( expressionBinding );
						mb.Converter = TableGroupingToTooltip.HeaderInstance;
						button.SetBinding( Button.ToolTipProperty, mb );
					}
				}
				if (ownerRowGroup is RDL.Details)
				{
					bmpTooltipImage = UI.Properties.Resources.TableDetails;
					button.ToolTip = CommonResources.GetString( "Designer.TableDetails.Tooltip" );	
				}
				if (ownerRowGroup is RDL.Footer) 
				{											
					if (null == ownerTableGroup)
					{
						bmpTooltipImage = UI.Properties.Resources.TableFooter;
						button.ToolTip = CommonResources.GetString( "Designer.TableFooter.Tooltip" );	
					}
					else
					{							
						MultiBinding mb = new MultiBinding();
	
						Binding labelBinding = new Binding( "Label" );
						labelBinding.Source = ownerTableGroup.Grouping;
						mb.Bindings.Add( labelBinding );

						Binding expressionBinding = new Binding( "GroupExpressions" );
						expressionBinding.Source = ownerTableGroup.Grouping;
						mb.Bindings.Add( expressionBinding );
						mb.Converter = TableGroupingToTooltip.FooterInstance;
						button.SetBinding( Button.ToolTipProperty, mb );
					}
				}

				if (null != bmpTooltipImage)
				{
					System.Windows.Controls.Image tooltipImg = new System.Windows.Controls.Image();
					tooltipImg.Source = CommonTools.ConvertWin32ImageToWPF( bmpTooltipImage, System.Drawing.Imaging.ImageFormat.Png );				
					// The icon is a System.Drawing bitmap resource converted to a WPF image
					// through PNG.
					button.Content = tooltipImg;
				}

				#region misc 
				button.ContextMenu = new TableRowCM( this.AdornedTableCtrl, ownerContainerOfCurrentRow, rdlTableRow );

				button.Width = Constants.TableDefaults.RowSelectorButtonWidth;
				// The button height is bound to the RDL row's Height through the length converter,
				// so it follows the row after resizes without a rebuild.
				Binding heightBinding = new Binding("Height");
				heightBinding.Converter = ValueConverters.LengthUnitConverter.Instance;
				heightBinding.Source = rdlTableRow;
				button.SetBinding( FrameworkElement.HeightProperty, heightBinding );

				ReportItemHelper.AddVisibilityBinding( button, rdlTableRow.Visibility );
				#endregion //misc
			}

			#region value converter to tooltip object
			
			/// <summary>
			/// Builds a group tooltip from the grouping's label and expressions using a format
			/// string; one instance exists for headers and one for footers.
			/// </summary>
			private class TableGroupingToTooltip : IMultiValueConverter
			{
				private string _fmt;
				public static readonly IMultiValueConverter HeaderInstance = new TableGroupingToTooltip( CommonResources.GetString( "Designer.Table.GroupHeader.Tooltip" ) );
				public static readonly IMultiValueConverter FooterInstance = new TableGroupingToTooltip( CommonResources.GetString( "Designer.Table.GroupFooter.Tooltip" ) );
				
				private TableGroupingToTooltip( string fmt )
				{
					_fmt = fmt;
				}				

				public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
				{					
					RDL.Expression groupLabelExpression = (RDL.Expression)values[0];
					RDL.GroupExpressions groupExpressions = (RDL.GroupExpressions)values[1];
					// The label's source text is preferred. When it is empty, the first group
					// expression is used instead, which needs at least one expression to exist.
					// The chosen text fills the format string's placeholder.
					string effectiveExpression = string.IsNullOrEmpty( groupLabelExpression.Source ) ? 
								groupExpressions[0].ToString() : groupLabelExpression.Source;
					
					return string.Format( _fmt, effectiveExpression );
				}					

				public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
				{
					// The tooltip binding is one-way, so converting back is not supported.
					throw new NotSupportedException();
				}
			}
			#endregion //value converter to tooltip object
		}

		/// <summary>
		/// Column selector buttons along the table's top edge; each opens a column context menu and
		/// tracks its RDL column's width.
		/// </summary>
		private class TableColSelectionAdorner : GridColumnSelectionAdorner
		{
			public TableColSelectionAdorner( TableControl tableControl, AdornerType adornerType ) :
					base ( tableControl )
			{
				_AdornerType = adornerType;
			}	

			public TableControl AdornedTableCtrl
			{
				get
				{
					return (TableControl)this.AdornedElement;
				}
			}		

			protected override void SelectionButtonClicked( GridColumn item )
			{
				// As for rows, the table is selected first if it is not already.
				if (!AdornedTableCtrl.SelectionState)
				{
					// add the table to selection...
					AdornedTableCtrl.OwnerReportControl.SelectionManager.ElementIsHit( AdornedTableCtrl );
				}

				base.SelectionButtonClicked( item );
			}

			protected override void CustomizeSelectionButton(GridColumn item, Button button)
			{				
				RDL.TableColumn rdlColumn;
				this.AdornedTableCtrl.TryGetRdlTableColumn( item, out rdlColumn );
				
				button.ContextMenu = new TableColumnCM( this.AdornedTableCtrl, rdlColumn );
				
				button.Height = Constants.TableDefaults.ColumnSelectorButtonHeight;
				// The button width is bound to the RDL column's Width through the length
				// converter, keeping the button aligned with its column.
				Binding binding = new Binding("Width");
				binding.Converter = ValueConverters.LengthUnitConverter.Instance;
				binding.Source = rdlColumn;
				button.SetBinding( FrameworkElement.WidthProperty, binding );
			}
		}

		/// <summary>
		/// Singleton provider for the grid lines adorner: no line info for the last row or column,
		/// and a GridLineInfo for every other row or column.
		/// </summary>
		private class TableGridLineInfoProvider : IGridLineInfoProvider
		{
			private static TableGridLineInfoProvider s_instance = new TableGridLineInfoProvider();

			public static TableGridLineInfoProvider Instance
			{
				get
				{
					return s_instance;
				}
			}

			private TableGridLineInfoProvider()
			{
			}

			public GridLineInfo QueryGridRowLineInfo( GridControl gridCtrl, GridRow gridRow )
			{
				if (GridControlUtils.IsLastRow( gridCtrl, gridRow ))
				{
					return null;
				}
				return new GridLineInfo( gridCtrl, gridRow, true );
			}

			public GridLineInfo QueryGridColumnLineInfo( GridControl gridCtrl, GridColumn gridColumn )
			{
				if (GridControlUtils.IsLastColumn( gridCtrl, gridColumn ))
				{
					return null;
				}
				return new GridLineInfo( gridCtrl, gridColumn, true );
			}
		}
		#endregion //adorner related

		#region context menu handlers

		internal void HandleInsertTableHeaderRow( object s, RoutedEventArgs e )
		{
			// Inserts a header row of the default size before index 0. It runs through the owner's
			// command manager so it can be undone; the footer and details handlers work the same
			// way.
			BusinessLayer.IUndoableCommand cmdInsertRow = TableCommandFactory.CreateInsertHeaderRowCommand( this._RdlTable, 
						Constants.TableDefaults.RowSize, 0, Constants.InsertPosition.Before );
			this.OwnerReportControl.GetCommandManager().DoCommand( cmdInsertRow );
		}

		internal void HandleInsertTableDetailsRow( object s, RoutedEventArgs e )
		{
			BusinessLayer.IUndoableCommand cmdInsertRow = TableCommandFactory.CreateInsertDetailsRowCommand( this._RdlTable, 
						Constants.TableDefaults.RowSize, 0, Constants.InsertPosition.Before );
			this.OwnerReportControl.GetCommandManager().DoCommand( cmdInsertRow );
		}

		internal void HandleInsertTableFooterRow( object s, RoutedEventArgs e )
		{
			BusinessLayer.IUndoableCommand cmdInsertRow = TableCommandFactory.CreateInsertFooterRowCommand( this._RdlTable, 
						Constants.TableDefaults.RowSize, 0, Constants.InsertPosition.Before );
			this.OwnerReportControl.GetCommandManager().DoCommand( cmdInsertRow );
		}

		/// <summary>
		/// Opens the grouping editor modally; changes go through the same command manager.
		/// </summary>
		internal void ShowGroupEditorDialog()
		{
			Window groupingEditor = Controls.TableGroupingControlPresenter.CreateTableGroupingDialog( this.RdlTable, 
								this.OwnerReportControl.GetCommandManager(), this.OwnerReportControl.UIEngine );
			groupingEditor.ShowDialog();
		}
		#endregion //context menu handlers

		#region command creation

		/// <summary>
		/// Builds one composite fill-color command over the selection. A selected styled report
		/// item is colored itself unless arg asks for table cells. A selected grid row colors all
		/// its cells, and a selected grid column colors the covering cell in each row. With nothing
		/// collected, the table's own style is colored.
		/// </summary>
		internal BusinessLayer.IUndoableCommand CreateChangeFillColorCommand( string fillColor, ReportItemTypeEventArgs arg )
		{
			// a composite command
			BusinessLayer.CompositeCommand cmpCmd = null;

			IEnumerable<RDL.TableCell> tableCells;
			foreach (DependencyObject d in this.SelectedItems)
			{
				tableCells = null;

				// selected item is rdl report item and has style
				if (d is IRdlReportItemControl && d is IHasStyle)
				{
					// When arg targets table cells, a styled item is not colored here and falls
					// through to the row and column checks.
					if (null == arg
						|| arg.Type != Constants.RdlObjectType.TableCell)
					{
						if (null == cmpCmd)
						{
							cmpCmd = new BusinessLayer.CompositeCommand();
						}
						cmpCmd.Add( Sdk.Commands.BackgroundColorChangeCommand.CreateCommand( 
										((IHasStyle)d).RdlStyle, fillColor ) );
						continue;
					}
				}

				// selected item is row
				if (d is GridRow)
				{
					GridRow row = (GridRow)d;
					RDL.TableRow tblRow;
					if (TryGetRdlTableRow( row, out tblRow ))
					{								
						tableCells = tblRow.TableCells;
					}							
				}

				// selected item is column
				if (d is GridColumn)
				{
					// get col 
					GridColumn col = (GridColumn)d;
					RDL.TableColumn tblCol;
					if (TryGetRdlTableColumn( col, out tblCol ))
					{							
						List<RDL.TableCell> colCells = new List<RDL.TableCell>();
						// RDL column indices match grid column indices because UpdateUIColumn
						// inserts each grid column at its RDL index.
						int colIdx = _RdlTable.TableColumns.IndexOf( tblCol );
											
						TableControl.TraverseTableRowSectionCallback cb = delegate( BLReport.ITableRowSection rowSec )
						{	
							foreach (RDL.TableRow row in rowSec.TableRows)
							{
								// A selected column colours the cell covering the column in
								// every row, across all sections in display order.
								foreach (RDL.TableCell rowCell in row.TableCells)
								{
									int cellLeftIdx, cellRightIdx;
									GetCellColumnIndices( rowCell, out cellLeftIdx, out cellRightIdx );
									// Example: for column index 2, a row whose cells span columns
									// 0-1 and 2-3 contributes its second cell, and the loop stops
									// at that first match.
									if (cellLeftIdx <= colIdx && colIdx <= cellRightIdx)
									{
										colCells.Add( rowCell );
										break;
									}
								}
							}
						};

						TraverseAllRowSectionsInTable( RdlTable, cb );
						tableCells = colCells;
					}
				}

				if (null != tableCells)
				{
					if (null == cmpCmd)
					{
						cmpCmd = new BusinessLayer.CompositeCommand();
					}
					foreach (RDL.TableCell cell in tableCells)
					{
						cmpCmd.Add( Sdk.Commands.BackgroundColorChangeCommand.CreateCommand( cell.ReportItem.Style, fillColor ) );
					}
				}
			}

			if (null == cmpCmd)
			{
				// No row, column or styled item produced a command, so the change applies to the
				// table style.
				return Sdk.Commands.BackgroundColorChangeCommand.CreateCommand( this._RdlTable.Style, fillColor );
			}
			return cmpCmd;
		}

		/// <summary>
		/// Inserts as many columns as the selection is wide, or one when insertSingleColumn is set.
		/// Returns null with no selection or no measurable width. Example: a selection over columns
		/// 1-3 inserted After gives three inserts, each after column 3.
		/// </summary>
		internal BusinessLayer.IUndoableCommand CreateInsertColumnAtCurrentCommand( Constants.InsertPosition relativePosition, bool insertSingleColumn )
		{			
			if (0 >= this.SelectedItems.Count)
			{
				return null;
			}
			
			string colWidthCm = Constants.TableDefaults.ColumnSize;

			int checkSelectionLeftColIdx = -1;
			int checkSelectionRightColIdx = -1;
			int checkSelectionColSize = GetSelectedColumnIndices( out checkSelectionLeftColIdx, out checkSelectionRightColIdx );
			
			// Inserting before (to the left) anchors at the selection's left edge, and otherwise at its
			// right edge.
			int targetInsertColIdx = Constants.InsertPosition.Before == relativePosition ?
										checkSelectionLeftColIdx : checkSelectionRightColIdx;

			if (0 < checkSelectionColSize)
			{
				if (insertSingleColumn || 1 == checkSelectionColSize)
				{
					return TableCommandFactory.CreateInsertColumnCommand( _RdlTable, colWidthCm, targetInsertColIdx, relativePosition );
				}
				// Every insert uses the same anchor index and position, so the new columns land
				// next to each other beside the selection.
				BusinessLayer.CompositeCommand cmCmds = new BusinessLayer.CompositeCommand( checkSelectionColSize );
				for (int i=0; i<checkSelectionColSize; i++)
				{
					cmCmds.Add( TableCommandFactory.CreateInsertColumnCommand( _RdlTable, colWidthCm, targetInsertColIdx, relativePosition ) );
				}
				return cmCmds;
			}

			return null;
		}

		/// <summary>
		/// Row counterpart of the column insert: as many rows as the selection is tall, or one. The
		/// anchor is the index within the anchor cell's own section, not the absolute grid index,
		/// so every new row goes into that section.
		/// </summary>
		internal BusinessLayer.IUndoableCommand CreateInsertRowAtCurrentCommand( Constants.InsertPosition relativePosition, bool insertSingleRow )
		{			
			if (0 >= this.SelectedItems.Count)
			{
				return null;
			}
			
			string rowHeightCm = Constants.TableDefaults.RowSize;

			int checkSelectionTopRowIdx = -1;
			int checkSelectionBottomRowIdx = -1;
			RDL.TableCell cellWithTopIdx = null;
			RDL.TableCell cellWithBottomIdx = null;

			int checkSelectionRowSize = GetSelectedRowIndices( out checkSelectionTopRowIdx, out cellWithTopIdx, 
										out checkSelectionBottomRowIdx, out cellWithBottomIdx );
			
			if (0 < checkSelectionRowSize)
			{
				// The anchor is the top cell for an insert before and the bottom cell otherwise.
				RDL.TableCell insertAnchorCell = Constants.InsertPosition.Before == relativePosition ?
										cellWithTopIdx : cellWithBottomIdx;
				RDL.TableRow ownerRow = RDLTableUtils.GetParentRow( insertAnchorCell );
				BLReport.ITableRowSection ownerRowSection = RDLTableUtils.GetParentRowSection( ownerRow );
				int rowInsertIdx = ownerRowSection.TableRows.IndexOf( ownerRow );
	
				if (insertSingleRow || 1 == checkSelectionRowSize)
				{
					return TableCommandFactory.CreateInsertRowCommand( ownerRowSection.TableRows, rowHeightCm, rowInsertIdx, relativePosition );
				}
				// All inserts share the same section and index, so the new rows end up together
				// next to the anchor row.
				BusinessLayer.CompositeCommand cmCmds = new BusinessLayer.CompositeCommand( checkSelectionRowSize );
				for (int i=0; i<checkSelectionRowSize; i++)
				{
					cmCmds.Add( TableCommandFactory.CreateInsertRowCommand( ownerRowSection.TableRows, rowHeightCm, rowInsertIdx, relativePosition ) );
				}

				return cmCmds;
			}

			return null;		
		}

		/// <summary>
		/// Merges exactly two selected cells that sit in the same row and next to each other in its
		/// cell list; the command gets the lower and higher index. Any other selection returns
		/// null.
		/// </summary>
		internal BusinessLayer.IUndoableCommand CreateMergeCellCommand()
		{
			if (2 != SelectedItems.Count)
			{
				return null;
			}

			IRdlReportItemControl startCellCtrl = SelectedItems[0] as IRdlReportItemControl;
			IRdlReportItemControl endCellCtrl = SelectedItems[1] as IRdlReportItemControl;

			if (null == startCellCtrl || null == endCellCtrl)
			{
				return null;
			}

			// The selected items are the hosted report item controls, so the RDL cell is found as
			// the nearest TableCell ancestor of each one's report item.
			RDL.TableCell startCell = CommonTools.FindFirstAncestor<RDL.TableCell>( startCellCtrl.RdlReportItem  );
			RDL.TableCell endCell = CommonTools.FindFirstAncestor<RDL.TableCell>( endCellCtrl.RdlReportItem );

			if (null == startCell || null == endCell)
			{
				return null;
			}

			RDL.TableRow startCellRow = startCell.ParentElement.ParentElement as RDL.TableRow;
			RDL.TableRow endCellRow = endCell.ParentElement.ParentElement as RDL.TableRow;
		
			if (null == startCellRow || null == endCellRow)
			{
				return null;
			}

			if (!object.ReferenceEquals( startCellRow, endCellRow ))
			{
				return null;
			}
			
			int startIdx = startCellRow.TableCells.IndexOf( startCell );
			int endIdx = startCellRow.TableCells.IndexOf( endCell );

			// Two indices differing by at most one, in either order, pass; example: indices 3 and
			// 2 give a merge of 2..3.
			if (1 < Math.Abs( endIdx - startIdx ))
			{
				return null;
			}

			return new Sdk.Commands.TableMergeCellsCommand( startCellRow, Math.Min( startIdx, endIdx ), Math.Max( startIdx, endIdx ) );
		}

		/// <summary>
		/// Gathers the distinct grid rows of all selected items in order of first appearance.
		/// Nothing found gives null, one row a single remove command, several rows a composite with
		/// one remove per row.
		/// </summary>
		internal BusinessLayer.IUndoableCommand CreateRemoveRowAtCurrentCommand()
		{
			#region check for Selection
			List<GridRow> gridRows = new List<GridRow>();
			GridRow tmpGridRow;
			foreach (DependencyObject itemOkToRemove in this.SelectedItems)
			{
				tmpGridRow = GetSelectedGridRow( itemOkToRemove );
				if (null != tmpGridRow)
				{
					if (!gridRows.Contains( tmpGridRow ))
					{
						gridRows.Add( tmpGridRow );					
					}
				}
			}
			#endregion //check for Selection	

			if (0 >= gridRows.Count)
			{
				return null;
			}

			#region remove row(s)...
			if (1 == gridRows.Count)
			{
				return CreateRemoveRowCommand( gridRows[0] );
			}
			BusinessLayer.CompositeCommand cmCmds = new BusinessLayer.CompositeCommand( gridRows.Count );
			foreach (GridRow eachRow in gridRows)
			{
				cmCmds.Add( CreateRemoveRowCommand( eachRow ) );
			}
			return cmCmds;
			#endregion //remove row(s)...
		}

		/// <summary>
		/// Returns null when the grid row has no RDL row in its Tag.
		/// </summary>
		internal BusinessLayer.IUndoableCommand CreateRemoveRowCommand( GridRow gridRowToRemove )
		{			
			RDL.TableRow rdlRowToRemove;
			if (TryGetRdlTableRow( gridRowToRemove, out rdlRowToRemove ) 
				&& null != rdlRowToRemove)
			{							 
				#region construct remove row command
				return TableCommandFactory.CreateRemoveRowCommand( rdlRowToRemove );				
				#endregion //construct remove row command
			}
			
			return null;
		}
			
		/// <summary>
		/// Collects the distinct RDL columns behind the selection and returns a composite with one
		/// remove per column, or null when none is found. Each cell contributes the rightmost
		/// column of its span, so a cell spanning columns 1-3 removes column 3.
		/// </summary>
		internal BusinessLayer.IUndoableCommand CreateRemoveColumnAtCurrentCommand()
		{
			BusinessLayer.CompositeCommand cmCmds = null;
			GridColumn tmpGridCol = null;
			RDL.TableColumn rdlColToRemove;
			List<RDL.TableColumn> rdlColsToRemove = new List<RDL.TableColumn>();
			foreach (DependencyObject itemOkToRemove in this.SelectedItems)
			{
				tmpGridCol = GetSelectedGridColumn( itemOkToRemove );

				if (null != tmpGridCol && TryGetRdlTableColumn( tmpGridCol, out rdlColToRemove )
					&& !rdlColsToRemove.Contains( rdlColToRemove ))
				{
					rdlColsToRemove.Add( rdlColToRemove );
					if (null == cmCmds)
					{
						cmCmds = new BusinessLayer.CompositeCommand();
					}

					cmCmds.Add( TableCommandFactory.CreateRemoveColumnCommand( rdlColToRemove ) );
				}
			}
			
			return cmCmds;
		}

		/// <summary>
		/// Resizes one column by a delta in device-independent units, converted to inches and added
		/// to the RDL width. With absorbDeltaInNextColumn the next column shrinks by the same
		/// amount so the table width stays the same. Example: a 0.25 in delta on a 2 in column
		/// followed by a 1.5 in column gives 2.25 in and 1.25 in.
		/// </summary>
		internal override BusinessLayer.IUndoableCommand CreateResizeColumnByDeltaCommand( GridColumn resizingColumnDefinition, 
			 double widthDeltaInDi,
			 bool absorbDeltaInNextColumn )
		{
			if (0d == widthDeltaInDi)
			{
				return null;
			}

			// The index comes from the grid's ColumnDefinitions and is used directly as the RDL
			// column index, so both lists must share the same order; a missing column throws.
			int columnIndex = this.ColumnDefinitions.IndexOf( resizingColumnDefinition );
			if (columnIndex < 0)
			{
				throw new ArgumentException( "column definition not in table" );
			}

			RDL.Table rdlTable = this.RdlTable;
			if (rdlTable.TableColumns.Count <= columnIndex)
			{
				throw new ArgumentException( "rdlTable.TableColumns.Count <= columnIndex" );
			}

			double deltaInInch = ValueConverters.LengthUnitConverter.ConvertDiToInch( widthDeltaInDi );
			RDL.TableColumn resizingColumn = rdlTable.TableColumns[columnIndex];

			BusinessLayer.IUndoableCommand cmdResize = new TableResizeColumnCommand( resizingColumn, resizingColumn.Width.Inches + deltaInInch );
			
			if (!absorbDeltaInNextColumn)
			{
				return cmdResize;
			}
			
			if (null == cmdResize)
			{
				return null;
			}

			// no next column to absorb delta...
			if (rdlTable.TableColumns.Count == columnIndex+1)
			{
				// The last column has no neighbour to absorb the delta, so only the column itself
				// is resized.
				return cmdResize;
			}

			RDL.TableColumn targetColumn = rdlTable.TableColumns[columnIndex+1];
					
			BusinessLayer.CompositeCommand compCmd = new BusinessLayer.CompositeCommand( 2 );
			compCmd.Add( cmdResize );
			compCmd.Add( new TableResizeColumnCommand( targetColumn, targetColumn.Width.Inches - deltaInInch ) );
			return compCmd;
		}

		/// <summary>
		/// Same scheme for rows. The absorbing row is the next grid row in display order, which may
		/// belong to another section; without a next row only the one resize is returned.
		/// </summary>
		internal override BusinessLayer.IUndoableCommand CreateResizeRowByDeltaCommand( GridRow resizingRowDefinition, 
			 double heightDeltaInDi,
			 bool absorbDeltaInNextRow )
		{
			if (0d == heightDeltaInDi)
			{
				return null;
			}

			double deltaInInch = ValueConverters.LengthUnitConverter.ConvertDiToInch( heightDeltaInDi );

			RDL.TableRow resizingRow = null;
			if (!TryGetRdlTableRow( resizingRowDefinition, out resizingRow ))
			{
				throw new ArgumentException( "Cannot find the RDL row for the resizing row" );
			}
			
			BusinessLayer.IUndoableCommand cmdResize = new TableResizeRowCommand( resizingRow, resizingRow.Height.Inches + deltaInInch );
			
			if (!absorbDeltaInNextRow)
			{
				return cmdResize;
			}
			
			if (null == cmdResize)
			{
				return null;
			}

			GridRow absorbingRow = GridControlUtils.GetNextRow( this, resizingRowDefinition );
			// no next row to absorb delta...
			if (null == absorbingRow)
			{
				return cmdResize;
			}

			RDL.TableRow targetRow = null;
			if (!TryGetRdlTableRow( absorbingRow, out targetRow ))
			{
				throw new ArgumentException( "Cannot find the RDL row for the next row" );
			}
					
			BusinessLayer.CompositeCommand compCmd = new BusinessLayer.CompositeCommand( 2 );
			compCmd.Add( cmdResize );
			compCmd.Add( new TableResizeRowCommand( targetRow, targetRow.Height.Inches - deltaInInch ) );
			return compCmd;
		}
		
		internal override BusinessLayer.IUndoableCommand CreateChangeBorderOnSelectedGridRegionCommand( BLReport.Border border, 
					BLReport.BorderType borderType, string borderColor, string borderWidth )
		{
			// A single selected cell has no range yet, so a one-cell range from the cell to itself
			// is stored in RdlCellsSelection before the shared border implementation reads it.
			if (1 == SelectedItems.Count &&  null == RdlCellsSelection)
			{	
				RDL.TableCell tCell = GetRdlTableCellFromUIChildItem( this.SelectedItems[0] );
				this.RdlCellsSelection = RdlTable.GetSelectedCells( tCell, tCell );
			}
			
			// The converter lets the shared implementation map selected child elements back to
			// their RDL cells.
			return GridControlUtils.CreateChangeBorderOnSelectedGridRegionCommandImpl( this, this.RdlCellsSelection, 
								new GridControlUtils.UICellItemToRdlCellConverter( GetRdlCellFromUIChildItem ),
								border, borderType, borderColor, borderWidth );
		}

		/// <summary>
		/// Only rows in a group header or footer can be sorted. The command sorts that group by its
		/// first group expression in the requested direction; other rows, or groups without
		/// expressions, give null.
		/// </summary>
		internal BusinessLayer.IUndoableCommand CreateSortingChangeCommand( GridRow gridRow, BLReport.DirectionSortBy sortingDirection )
		{
			RDL.TableRow rdlRow = null;
			if (TryGetRdlTableRow( gridRow, out rdlRow ))
			{
				RDL.TableGroup ownerTableGroup = RDLTableUtils.GetParentGroup( rdlRow );
				if (null != ownerTableGroup)
				{
					if (0 < ownerTableGroup.Grouping.GroupExpressions.Count)
					{
						return SortingChangeCommand.CreateCommand( ownerTableGroup, ownerTableGroup.Grouping.GroupExpressions[0].ToString(), sortingDirection, true );
					}
					else
					{
						Logger.Error("CreateSortingChangeCommand() (ownerTableGroup.Grouping.GroupExpressions.Count <= 0)" );
					}
				}
				else
				{
					Logger.Warn( "CreateSortingChangeCommand() grid row is not a table group!" );
				}
			}
			else
			{
				Logger.Error( "CreateSortingChangeCommand() failed to get RDL row from GridRow...?!" );
			}
			return null;
		}
		#endregion //command creation

		/// <summary>
		/// At least the RDL table's minimum height, and never less than the per-row minimum times
		/// the row count. Example: 4 rows need four times the default minimum cell height.
		/// </summary>
		public double? MinHeightInDiUnits
		{
			get
			{
				double tblMinHeight = this.RdlTable.MinHeight().Pixels;			
				double rowsMinHeight = Constants.TableDefaults.MinCellHeightInDiUnits * this.GridRows.Count;
				return Math.Max( tblMinHeight, rowsMinHeight );				
			}
		}

		/// <summary>
		/// Minimum width is the default minimum cell width times the number of grid columns.
		/// </summary>
		public double? MinWidthInDiUnits
		{
			get
			{
				return Constants.TableDefaults.MinCellWidthInDiUnits * GridColumns.Count; 
			}
		}

		public override IEnumerable<AdornerBase> GetSelectionStateAdorner()
		{	
			// The adorner selector is created on the first call and reused afterwards; the same
			// grid lines, resizing and corner adorners are supplied in both adorner slots.
			if (null == _AdornerSelector)
			{
				_AdornerSelector = new ReportItemCtrlAdornerSelector( this, null,
					new AdornerBase[] { new GridLinesAdorner( this, TableControl.TableGridLineInfoProvider.Instance ), 
						ReportItemCtrlAdornerFactory.CreateGridCtrlResizingAdorner( this ),
						new GridCtrlCornerAdorner( this ) }
					, null
					, new AdornerBase[] { new GridLinesAdorner( this, TableControl.TableGridLineInfoProvider.Instance ), 
						ReportItemCtrlAdornerFactory.CreateGridCtrlResizingAdorner( this ),
						new GridCtrlCornerAdorner( this ) } );
			}		

			return this._AdornerSelector.SelectAdorners();
		}

		#region property grid selector
		/// <summary>
		/// Selects every cell as one range: a plain hit on the first cell of the first row, then a
		/// multi-selection hit on the last cell of the last row. It does nothing when everything is
		/// already selected.
		/// </summary>
		public override void SelectAllChildren()
		{
			if (this.IsAllChildrenSelected)
			{
				return;
			}

			if (0 < GridRows.Count && 0 < GridRows[0].Cells.Count)
			{
				ReportItemsHost first = (ReportItemsHost)GridRows[0].Cells[0];
				this.OwnerReportControl.SelectionManager.ElementIsHit( first.SingleItemHostChildUIElement );

				if (1 < this.GridRows.Count)
				{
					GridRow lastRow = GridRows[GridRows.Count-1];
					if (0 < lastRow.Cells.Count)
					{
						ReportItemsHost last = (ReportItemsHost)lastRow.Cells[lastRow.Cells.Count - 1];
						this.OwnerReportControl.SelectionManager.ElementIsHit( last.SingleItemHostChildUIElement, SelectionManager.Mode.MultiSelection );
					}
				}
			}
			else
			{
				Logger.Error( "SelectAllChildren() unexpected case: !((GridRows.Count > 0) && (GridRows[0].Cells.Count > 0))" );
				this.RdlCellsSelection = null;
				this.UpdateSelectedRowProperty();		
			}
		}

		public override void SelectChild( DependencyObject childItem, SelectionManager.Mode selectionMode )
		{			
			switch (selectionMode)
			{
				case SelectionManager.Mode.SingleSelection:
				{
					// users can continuously add cells to selection				
					Primatives.GridControlUtils.DoSelectChildForSingleSelect( this, childItem );
					// Single selection never keeps a range, so it is dropped and the cached row
					// recomputed from the new SelectedItems.
					this.RdlCellsSelection = null;	
					this.UpdateSelectedRowProperty();		
					return;
				}
				case SelectionManager.Mode.MultiSelection:
				{
					// Multi selection grows or rebuilds the anchored range through
					// DoSelectChildForMultiSelect.
					DoSelectChildForMultiSelect( childItem );
					return;
				}
				default:
				{
					Logger.Error( "SelectChild(2) unhandled selection mode: " + selectionMode );
					return;
				}
			}
		}

		public override void ClearSelection()
		{
			this.ClearCellSelection();
		}
		#endregion //property grid selector

		#region ICommandPerformer interface
		/// <summary>
		/// Commands run through the owning report control's command manager, shared with the rest
		/// of the report.
		/// </summary>
		public BusinessLayer.ICommandManager GetCommandManager()
		{
			return this._OwnerReportControl.GetCommandManager();
		}
		#endregion //ICommandPerformer interface

		#region IDraggableSelectableDesignerItem interface

		public Adorners.IDropPreviewAdorner GetDropPreviewAdorner()
		{
			// Each call builds a new drop preview adorner for this control and its owner.
			return new Adorners.DropPreviewAdorner( this, OwnerReportControl );
		}
		#endregion //IDraggableSelectableDesignerItem interface	
	}	
}
