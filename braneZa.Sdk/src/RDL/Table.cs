using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml;
using System.Collections.Specialized;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{	
	///<summary>Table is a data region that arranges data in rows and columns.
	///To create a blank Table:
	///<blockquote><code>Report theReport = new Report(XMLRDLFilePath);</code>
	///	<code>Table table = theReport.Body.ReportItems.Add(ReportItemType.Table);</code></blockquote></summary>
	public sealed class Table : DataRegion
	{	
		TableColumns _TableColumns; //required //0	
		Header _Header; //0..1
		TableGroups _TableGroups;
		Details _Details; //required //0..1
		Footer _Footer; //0..1
		bool _FillPage;
		string _DetailDataElementName; //0..1
		string _DetailDataCollectionName;
		DataElementOutputNormal _DetailDataElementOutput;

		StyledCell[][] _SelectedStyledCell;
		StyledCell[][] _NeighborStyledCell;
		int _SelectedStyledRowCount;
		TableRow[] _TableTotalRows;
		int _TableTotalRowsCount;

		StyledCell[] _LeftNeighborCells;
		int _LeftNeighborCellsCount;
		StyledCell[] _RightNeighborCells;
		int _RightNeighborCellsCount;

		const int top = (int)NeighborCells.Top;
		const int bottom = (int)NeighborCells.Bottom;
		const int left = (int)NeighborCells.Left;
		const int right = (int)NeighborCells.Right;

		UIStyledCells _UICells;

		internal Table(Report r, IReportLink p) :
			base(r, p)
		{
		}

		internal Table(Report r, IReportLink p, RDLArgs rdlArgs) :
			base(r, p) 
		{
			/*- Must have tableColumns specify -*/
			_TableColumns= new TableColumns(r,this, rdlArgs);
		}

		internal Table(Report r, IReportLink p, XmlNode xNode) :
			base(r, p, xNode)
		{
			//#############################
			//order is important in table
			//#############################

			foreach (XmlNode xNodeLoop in xNode.ChildNodes)
			{ 
				// TableColumns is read in its own pass before any other child, so the columns
				// exist before Header, TableGroups, Details and Footer are built, whatever order
				// the XML lists them in.
				if (xNodeLoop.Name=="TableColumns")
				{
					/*- Must have tableColumns specify -*/
					_TableColumns= new TableColumns(r,this, xNodeLoop);
				}
			}

			foreach (XmlNode xNodeLoop in xNode.ChildNodes)
			{
				if (xNodeLoop.NodeType == XmlNodeType.Element)
				{
					switch (xNodeLoop.Name)
					{
						// Already handled by the first pass; it must not fall through to
						// ParseDataRegionElement.
						case "TableColumns":
							break;
						case "Header":
							_Header= new Header(r,this, xNodeLoop);
							break;
						case "TableGroups":
							_TableGroups= new TableGroups(r,this, xNodeLoop);
							break;
						case "Details":
							_Details= new Details(r,this, xNodeLoop);
							break;
						case "Footer":
							_Footer= new Footer(r,this, xNodeLoop);
							break;
						case "FillPage":
							FillPage=RDLUtil.Boolean(xNodeLoop.InnerText.Trim());							
							break;
						case "DetailDataElementName":
							DetailDataElementName= xNodeLoop.InnerText.Trim();
							break;
						case "DetailDataCollectionName":
							DetailDataCollectionName= xNodeLoop.InnerText.Trim();
							break;
						case "DetailDataElementOutput":
							_DetailDataElementOutput=RDLUtil.ConvertToEnum<DataElementOutputNormal>(xNodeLoop);
							break;
						// Any element not specific to a table is handed to the shared data region
						// parser.
						default:
							ParseDataRegionElement(xNodeLoop);
							break;
					}
				}
			}

			// A missing TableColumns element is only logged here and does not stop loading.
			if (_TableColumns == null)
			{
				RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("TableColumns",GetType().Name);
			}
			// At least one row section is required. TableGroups alone is not enough, so a table
			// with only groups is rejected.
			if (_Header == null && _Footer == null && _Details == null)
			{
				throw new Exception("Table must have at least one of Details, Header or Footer");
			}
			// When no display name was read, the table's Name is used as its display name.
			if (string.IsNullOrEmpty(ProtectedDisplayName))
			{
				DisplayName = Name;
			}
		}

		///<summary>Columns of the Table</summary>
		///<remarks>Optional, but if not specified, can display odd
		///<blockquote>e.g.
		///<code>Table table = r.Body.ReportItems.Add(ReportItemType.Table);
		///table.TableColumns.Add(ReportItems.ListStyle);///</code></blockquote>			
		///</remarks>
		public TableColumns TableColumns
		{
			get
			{
				return _TableColumns;
			}
		}

		///<summary>Does the table have an header</summary>
		public bool HasHeader
		{
			get
			{
				return _Header != null;
			}
		}

		///<summary>Table header stuff@@NewChangedFunction HasHeader=true</summary>
		///<example><blockquote><code>Report theReport = new Report(XMLRDLFilePath);
		///Table theTable = theReport.Body.ReportItems.Add(ReportItemType.Table);
		/////specify table columns
		///theTable.TableColumns.Add(ReportItems.ListStyle);
		/////add header and specify what to display.
		///theTable.Header.TableRows.Add().TableCells.Add().ReportItems.Add(ReportItemType.Textbox).Value="Information";	
		///</code></blockquote></example>
		public Header Header
		{
			get
			{
				// Reading Header creates an empty section and raises a change, so use HasHeader to
				// test for one without adding it. An empty Header is not written out.
				if (_Header == null)
				{
					_Header = new Header(OwnerReport, this);
					OnPropertyChanged("Header");
				}

				return _Header;
			}
		}

		///<summary>Table group stuff.</summary>
		///<example><blockquote><code>Report theReport = new Report(XMLRDLFilePath);
		///Table theTable = theReport.Body.ReportItems.Add(ReportItemType.Table);
		/////specify table column
		///theTable.TableColumns.Add(ReportItems.ListStyle);
		/////specify table Table Grouping
		///theTable.TableGroups.Add();</code></blockquote>			
		///</example>
		public TableGroups TableGroups
		{
			get
			{
				// TableGroups is also created on first read, but unlike Header, Details and Footer
				// it raises no property change.
				if (_TableGroups == null)
					_TableGroups = new TableGroups(OwnerReport, this);

				return _TableGroups;
			}
		}

		///<summary>Does the table have a Details.</summary>
		public bool HasDetails
		{
			get { return _Details != null; }
		}

		///<summary>Table Details stuff@@NewChangedFunction HasDetails=true</summary>
		///<example><blockquote><code>Report theReport = new Report(XMLRDLFilePath);
		///Table theTable = theReport.Body.ReportItems.Add(ReportItemType.Table);
		/////specify table column
		///theTable.TableColumns.Add(ReportItems.ListStyle);
		/////add details and specify what to display.
		///theTable.Details.TableRows.Add().TableCells.Add().ReportItems.Add(ReportItemType.Textbox).Value="Information";	
		///</code></blockquote></example>
		public Details Details
		{
			get
			{
				// Reading Details creates an empty section and raises a change. Use HasDetails to
				// test without adding one.
				if (_Details == null)
				{
					_Details = new Details(OwnerReport, this);
					OnPropertyChanged("Details");
				}

				return _Details;
			}
		}

		///<summary>Does the table have a footer</summary>
		public bool HasFooter
		{
			get { return _Footer != null; }
		}


		///<summary>Table footer stuff. It automatically instantiate on referenced and NewChangedFunction sets HasFooter=true</summary>
		///<example><blockquote><code>Table theTable = theReport.Body.ReportItems.Add(ReportItemType.Table);
		///theTable.TableColumns.Add(ReportItems.ListStyle);
		///theTable.Footer.TableRows.Add().TableCells.Add().ReportItems.Add(ReportItemType.Textbox).Value="Information";	
		///</code></blockquote></example>
		public Footer Footer
		{
			get
			{
				// Reading Footer creates an empty section and raises a change. Use HasFooter to
				// test without adding one.
				if (_Footer == null)
				{
					_Footer = new Footer(OwnerReport, this);
					OnPropertyChanged("Footer");
				}
				return _Footer;
			}
		}

		///<summary>Indicates whether to fill the entire page with report data</summary>
		public bool FillPage
		{
			get { return _FillPage; }
			set
			{
				if (_FillPage != value)
				{
					_FillPage = value;
					OnPropertyChanged("FillPage");
				}
			}
		}

		///<summary>Specifies the name of a data element to use to distinguish detail rows.</summary>
		public string DetailDataElementName
		{
			get { return _DetailDataElementName; }
			set
			{
				// The value is checked as an identifier only when it differs, but the change event
				// is raised on every assignment.
				if (_DetailDataElementName != value)
				{
					ClsCompliantIdentifier.Check(value);
				}

				_DetailDataElementName = value;
				OnPropertyChanged("DetailDataElementName");
			}
		}

		///<summary>Specifies the name of a collection of data elements to use to detail rows.</summary>
		public string DetailDataCollectionName
		{
			get { return _DetailDataCollectionName; }
			set
			{
				// The value is checked and the change raised only when the new value differs.
				if (_DetailDataCollectionName != value)
				{
					ClsCompliantIdentifier.Check(value);
					_DetailDataCollectionName = value;
					OnPropertyChanged("DetailDataCollectionName");
				}
			}
		}

		///<summary>Specifies the visibility settings for the data elements of the detail rows.</summary>
		public DataElementOutputNormal DetailDataElementOutput
		{
			get { return _DetailDataElementOutput; }
			set
			{
				if (_DetailDataElementOutput != value)
				{
					_DetailDataElementOutput = value;
					OnPropertyChanged("DetailDataElementOutput");
				}
			}
		}

		///<summary>The Cells currently selected by the user in the designer. The UICells will 
		///be set when the Report.GetSelectedCells(...) method is called.</summary>
		public UIStyledCells UICells
		{
			get { return _UICells; }
		}

		//Height and width functions.
		protected override void WidthPropertyChanged(object sender, PropertyChangedEventArgs e)
		{

			// Ratio is new width over old width. Every column is scaled by the same ratio so the
			// columns still add up to the table width.
			double scale = ((RDLSizePropertyChangedEventArgs)e).Ratio;
			ChangeColumnWidth(scale);

			base.WidthPropertyChanged(sender, e);
		}

		protected override void HeightPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			double scale = ((RDLSizePropertyChangedEventArgs)e).Ratio;

			// When shrinking, the table may not go below the point where a row would fall under
			// its minimum. The shrink is undone, the ratio is raised to at least the largest row
			// scale, and the table is resized again. For example, a height of 2in shrunk to 1in
			// gives a ratio of 0.5. The height is restored to 2in. With a largest row scale of
			// 0.75, it ends at 1.5in and every row is scaled by 0.75.
			if (scale < 1)
			{
				Height.Import(Height / scale);

				double maxRowScale = 0;
				maxRowScale = GetMaxRowScale();

				if (scale < maxRowScale)
					scale = maxRowScale;

				Height.Import(Height * scale);
			}

			// Growing (scale >= 1) is applied to the rows as it is, with no limit.
			ChangeRowHeight(scale);
			base.HeightPropertyChanged(sender, e);
		}

		/// <summary>
		/// Returns the largest minimum scale over every row in all sections, including group
		/// headers and footers. It returns 0 when there are no rows, which lets any shrink through.
		/// </summary>
		private double GetMaxRowScale()
		{
			double maxRowScale = 0;

			//Get Max Scale for RowHeight
			if (_Details != null)
			{
				foreach (TableRow tableRow in _Details.TableRows)
				{
					AssignNewMax(tableRow, ref maxRowScale);
				}
			}

			if (_Header != null)
			{
				foreach (TableRow tableRow in _Header.TableRows)
				{
					AssignNewMax(tableRow, ref maxRowScale);
				}
			}

			if (_Footer != null)
			{
				foreach (TableRow tableRow in _Footer.TableRows)
				{
					AssignNewMax(tableRow, ref maxRowScale);
				}
			}

			if (_TableGroups != null)
			{
				for (int i = 0; i < _TableGroups.Count; i++)
				{
					if (_TableGroups[i].HasHeader)
					{
						foreach (TableRow tableRow in _TableGroups[i].Header.TableRows)
						{
							AssignNewMax(tableRow, ref maxRowScale);
						}
					}

					if (_TableGroups[i].HasFooter)
					{
						foreach (TableRow tableRow in _TableGroups[i].Footer.TableRows)
						{
							AssignNewMax(tableRow, ref maxRowScale);
						}
					}

				}
			}

			return maxRowScale;
		}

		/// <summary>
		/// Raises the running maximum to this row's minimum scale if that scale is larger.
		/// </summary>
		private void AssignNewMax(TableRow tableRow, ref double maxRowScale)
		{
			double maxRowHeightForTable = 0;
			maxRowHeightForTable = tableRow.GetMaxScale();

			if (maxRowHeightForTable > maxRowScale)
				maxRowScale = maxRowHeightForTable;
		}

		/// <summary>
		/// Scales every row in every section by the same ratio so the rows keep their proportions
		/// to the table height.
		/// </summary>
		private void ChangeRowHeight(double scale)
		{
			if (_Details != null)
			{
				foreach (TableRow tableRow in _Details.TableRows)
				{
					tableRow.ChangeHeight(scale);
				}
			}

			if (_Header != null)
			{
				foreach (TableRow tableRow in _Header.TableRows)
				{
					tableRow.ChangeHeight(scale);
				}
			}

			if (_Footer != null)
			{
				foreach (TableRow tableRow in _Footer.TableRows)
				{
					tableRow.ChangeHeight(scale);
				}
			}

			if (_TableGroups != null)
			{
				for (int i = 0; i < _TableGroups.Count; i++)
				{
					if (_TableGroups[i].HasHeader)
					{
						foreach (TableRow tableRow in _TableGroups[i].Header.TableRows)
						{
							tableRow.ChangeHeight(scale);
						}
					}
					if (_TableGroups[i].HasFooter)
					{
						foreach (TableRow tableRow in _TableGroups[i].Footer.TableRows)
						{
							tableRow.ChangeHeight(scale);
						}
					}
				}
			}
		}

		private void ChangeColumnWidth(double scale)
		{
			foreach (TableColumn tableColumn in TableColumns)
			{
				tableColumn.ChangeWidth(scale);
			}
		}

		/// <summary>
		/// The top row as shown: the first of header, group header, details, group footer and
		/// footer rows; null for a table without rows.
		/// </summary>
		public TableRow GetFirstRow()
		{
			List<TableRow> rows = GetRowsInDisplayOrder();
			return rows.Count > 0 ? rows[0] : null;
		}

		/// <summary>
		/// The bottom row as shown; null for a table without rows.
		/// </summary>
		public TableRow GetLastRow()
		{
			List<TableRow> rows = GetRowsInDisplayOrder();
			return rows.Count > 0 ? rows[rows.Count - 1] : null;
		}

		public TableColumn GetFirstColumn()
		{
			return _TableColumns != null && _TableColumns.Count > 0 ? _TableColumns[0] : null;
		}

		public TableColumn GetLastColumn()
		{
			return _TableColumns != null && _TableColumns.Count > 0 ? _TableColumns[_TableColumns.Count - 1] : null;
		}

		/// <summary>
		/// Header rows, group headers from the outer group in, details, group footers from the
		/// inner group out, then footer rows.
		/// </summary>
		private List<TableRow> GetRowsInDisplayOrder()
		{
			List<TableRow> rows = new List<TableRow>();
			if (_Header != null)
				rows.AddRange(_Header.TableRows);
			if (_TableGroups != null)
				for (int i = 0; i < _TableGroups.Count; i++)
					if (_TableGroups[i].HasHeader)
						rows.AddRange(_TableGroups[i].Header.TableRows);
			if (_Details != null)
				rows.AddRange(_Details.TableRows);
			if (_TableGroups != null)
				for (int i = _TableGroups.Count - 1; i >= 0; i--)
					if (_TableGroups[i].HasFooter)
						rows.AddRange(_TableGroups[i].Footer.TableRows);
			if (_Footer != null)
				rows.AddRange(_Footer.TableRows);
			return rows;
		}

		/// <summary>
		/// Keeps the table height equal to the sum of its row heights as rows are added or removed.
		/// The unit is taken from the row, so the sizes are added in that unit.
		/// </summary>
		internal void UpdateHeight(TableRow newTableRow, NotifyCollectionChangedAction action)
		{
			switch (action)
			{
				// For example, a 1in table gets a 0.25in row and becomes 1.25in.
				case NotifyCollectionChangedAction.Add:

					Height.UnitType = newTableRow.Height.UnitType;
					Height.Size += newTableRow.Height.Size;
					break;

				// Reset is handled like Remove, so the caller passes each row being cleared.
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Reset:

					Height.UnitType = newTableRow.Height.UnitType;
					Height.Size -= newTableRow.Height.Size;
					break;
			}
			OnPropertyChanged("Height");
		}

		/// <summary>
		/// Adds a signed margin to the height, for example when a single row's height changes.
		/// </summary>
		internal void UpdateHeight(RDLSize rowHeightMargin)
		{
			Height.Size += rowHeightMargin.Size;
			OnPropertyChanged("Height");
		}

		/// <summary>
		/// Keeps the table width equal to the sum of its column widths. The unit is taken from the
		/// column.
		/// </summary>
		internal void UpdateWidth(TableColumn newTableColumn, NotifyCollectionChangedAction action)
		{
			switch (action)
			{
				case NotifyCollectionChangedAction.Add:
					Width.UnitType = newTableColumn.Width.UnitType;
					Width.Size += newTableColumn.Width.Size;
					break;

				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Reset:
					Width.UnitType = newTableColumn.Width.UnitType;
					Width.Size -= newTableColumn.Width.Size;
					break;
			}
			OnPropertyChanged("Width");
		}

		/// <summary>
		/// Adds a signed margin to the width, for example when a single column's width changes.
		/// </summary>
		internal void UpdateWidth(RDLSize columnWidthMargin)
		{
			Width.Size += columnWidthMargin.Size;
			OnPropertyChanged("Width");
		}

		/// <summary>
		/// The smallest height the rows allow is the current height times the largest row scale. It
		/// is 0 when there are no rows.
		/// </summary>
		public override RDLSize MinHeight()
		{
			double maxScale = 0;

			maxScale = GetMaxRowScale();

			return Height * maxScale;
		}

		/// <summary>
		/// Finds the cell covering a grid column by adding up ColSpans. For example, with spans
		/// 2,1,3, column 2 gives running sums 2 then 3. Since 3 &gt;= 2+1, the second cell is
		/// returned. It returns null when the row's spans end before that column.
		/// </summary>
		public TableCell GetColumnBasedRowCell(int columnIndex, TableRow tableRow)
		{
			// An out of range index is reported through the helper, and the search still runs
			// afterwards.
			if (columnIndex < 0 || columnIndex > _TableColumns.Count - 1)
			{
				RDLExceptionHelper.WriteInvalidIndexMessage(TableColumns.GetType().Name);
			}

			int rowCellColumnBasedSpan = 0;

			TableCells tableCells = tableRow.TableCells;

			for (int colIndex = 0; colIndex < tableCells.Count; colIndex++)
			{
				rowCellColumnBasedSpan += tableCells[colIndex].ColSpan;
				if (rowCellColumnBasedSpan >= columnIndex + 1)
					return tableCells[colIndex];
			}

			return null;
		}

		/// <summary>
		/// Converts a cell's position in its row into its first grid column by adding the ColSpans
		/// of the cells before it. For example, with spans 2,1 and cellIndex 2, the result is 3.
		/// cellIndex 0 always gives 0.
		/// </summary>
		public int GetRowCellColumnBasedIndex(int cellIndex, TableRow tableRow)
		{
			int rowCellColumnBasedIndex = 0;

			if (tableRow.TableCells != null)
			{
				TableCells tableCells = tableRow.TableCells;

				for (int colIndex = 0; colIndex < cellIndex; colIndex++)
				{
					rowCellColumnBasedIndex += tableCells[colIndex].ColSpan;
				}
			}
			return rowCellColumnBasedIndex;
		}

		///<summary>Obtains a reference to the area of cells the user has selected and if/how large
		///are the columns,rows and neighboring cells.</summary>
		///<param name="startingCell">Starting TableCell in the selected area</param>
		///<param name="endingCell">Ending TableCell in the selected area</param>
		///<returns>Returns informative class with a list of cells for the UIRowCount, UIColCount,
		///LeftNeighbor, RightNeighbor,TopNeighbor and BottomNeighbor
		///<ul>
		///<li>LeftNeighbor contains TableCells to the Left of the selected area. If the selection is at the
		///left edge of the table it will be empty.</li>
		///<li>RightNeighbor contains TableCells to the right of the selected area. If the selection is at the
		///right edge of the table, this will be empty.</li>
		///<li>TopNeighbor contains TableCells above the selected area. If the selection is at the
		///top of the table, it will be empty.</li>
		///<li>BottomNeighbor contains TableCells below the selected area. If the selection is at the
		///bottom of the table, it will be empty.</li>
		///</ul>		
		///</returns>
		public UIStyledCells GetSelectedCells(TableCell startingCell, TableCell endingCell)
		{
			// All selection state is kept in fields and filled by counters, so it must be cleared
			// before each call. Otherwise the counters would run past the new arrays.
			_TableTotalRows = null;
			_UICells = null;
			_SelectedStyledCell = null;
			_NeighborStyledCell = null;
			_SelectedStyledRowCount = 0;
			_LeftNeighborCellsCount = 0;
			_RightNeighborCellsCount = 0;
			_TableTotalRowsCount = 0;

			// Stage 1: Initialize the rows
			InitializeRows();

			// Stage 2: Rearranging The Start and End Cell
			TableCell tempStartCell = startingCell;
			TableCell tempEndCell = endingCell;
			TableRow tempTableStartCellRow = (TableRow)tempStartCell.ParentElement.ParentElement;
			TableRow tempTableEndCellRow = (TableRow)tempEndCell.ParentElement.ParentElement;
			int tempStartCellRowBasedIndex = ((TableCells)tempStartCell.ParentElement).IndexOf(tempStartCell);

			int tempStartCellColumnBasedIndex = GetRowCellColumnBasedIndex(tempStartCellRowBasedIndex, tempTableStartCellRow);
			int tempEndCellRowBasedIndex = ((TableCells)tempEndCell.ParentElement).IndexOf(tempEndCell);

			int tempEndCellColumnBasedIndex = GetRowCellColumnBasedIndex(tempEndCellRowBasedIndex, tempTableEndCellRow);
			// This is the last grid column the end cell covers. For example, a cell starting at
			// column 3 with ColSpan 2 ends at column 4.
			int tempEndCellColumnBasedIndexSpan = tempEndCellColumnBasedIndex + tempEndCell.ColSpan - 1;

			int startRowIndex = 0;
			int endRowIndex = 0;
			int rowIndexInArray = 0;

			bool isStaringCellInNormalOrder = true;

			//find the start and end row of the new selection.
			for (int rowBasedIndex = 0; rowBasedIndex < _TableTotalRows.Length; rowBasedIndex++)
			{
				if (_TableTotalRows[rowBasedIndex] == tempTableStartCellRow)
					startRowIndex = rowBasedIndex;
				if (_TableTotalRows[rowBasedIndex] == tempTableEndCellRow)
					endRowIndex = rowBasedIndex;
			}

			int startCellColumnBasedIndexMargin = 0;
			int endCellColumnBasedIndexSpanMargin = 0;
			bool isStartEndRowSame = false;
			// The end is above the start and not to its right, or both are in one row with the end
			// first. The two cells and their rows are simply swapped.
			if (startRowIndex > endRowIndex && tempStartCellColumnBasedIndex >= tempEndCellColumnBasedIndex
					|| (startRowIndex == endRowIndex && tempStartCellRowBasedIndex > tempEndCellRowBasedIndex))
			{
				//if the we pass begin and end cell the other way(e.g. begin is below end).
				// We change it

				tempStartCell = endingCell;
				tempEndCell = startingCell;

				rowIndexInArray = startRowIndex;
				startRowIndex = endRowIndex;
				endRowIndex = rowIndexInArray;

				isStaringCellInNormalOrder = false;
			}
			else if (startRowIndex > endRowIndex && tempStartCellColumnBasedIndex < tempEndCellColumnBasedIndex)
			{
				ChangeStartEndCell
						(ref tempStartCell, ref tempEndCell,
								ref startCellColumnBasedIndexMargin, ref endCellColumnBasedIndexSpanMargin,
								tempStartCellColumnBasedIndex, tempEndCellColumnBasedIndexSpan,
								tempTableStartCellRow, tempTableEndCellRow, ref startRowIndex, ref endRowIndex
								, rowIndexInArray);

				rowIndexInArray = startRowIndex;
				startRowIndex = endRowIndex;
				endRowIndex = rowIndexInArray;

				isStartEndRowSame = true;
			}
			else if (startRowIndex < endRowIndex && tempStartCellColumnBasedIndex > tempEndCellColumnBasedIndex)
			{
				if (isStaringCellInNormalOrder)
				{
					//This if is to prevent when the start and end cell are in different row and the
					//starting cell is before endingCell, their colspans might be different.

					tempStartCell = endingCell;
					tempEndCell = startingCell;

					int tempStartCellColumnBasedIndex2 = tempStartCellColumnBasedIndex;
					int tempEndCellColumnBasedIndexSpan2 = tempEndCellColumnBasedIndexSpan;

					TableRow tempTableStartCellRow2 = (TableRow)tempStartCell.ParentElement.ParentElement;
					TableRow tempTableEndCellRow2 = (TableRow)tempEndCell.ParentElement.ParentElement;
					int tempStartCellRowBasedIndex2 = ((TableCells)tempStartCell.ParentElement).IndexOf(tempStartCell);

					tempStartCellColumnBasedIndex2 = GetRowCellColumnBasedIndex(tempStartCellRowBasedIndex2,
							tempTableStartCellRow2);

					int tempEndCellRowBasedIndex2 = ((TableCells)tempEndCell.ParentElement).IndexOf(tempEndCell);

					int tempEndCellColumnBasedIndex2 = GetRowCellColumnBasedIndex(tempEndCellRowBasedIndex2, tempTableEndCellRow2);
					tempEndCellColumnBasedIndexSpan2 = tempEndCellColumnBasedIndex2 + tempEndCell.ColSpan - 1;

					ChangeStartEndCell(ref tempStartCell, ref tempEndCell
							, ref startCellColumnBasedIndexMargin, ref endCellColumnBasedIndexSpanMargin
							, tempStartCellColumnBasedIndex2, tempEndCellColumnBasedIndexSpan2
							, tempTableStartCellRow2, tempTableEndCellRow2
							, ref startRowIndex, ref endRowIndex, rowIndexInArray);
					isStartEndRowSame = true;
				}
			}



			TableRow newTempTableStartCellRow = (TableRow)tempStartCell.ParentElement.ParentElement;
			TableRow newTempTableEndCellRow = (TableRow)tempEndCell.ParentElement.ParentElement;


//Stage 3 Selection of cells for inner/selection region and neigbor region
			int newTempStartCellRowBasedIndex = ((TableCells)tempStartCell.ParentElement).IndexOf(tempStartCell);
			int newTempStartCellColumnBasedIndex = GetRowCellColumnBasedIndex(newTempStartCellRowBasedIndex, newTempTableStartCellRow);
			// The margin moves the start column back to the requested column when the replacement
			// cell begins earlier.
			newTempStartCellColumnBasedIndex += startCellColumnBasedIndexMargin;

			int newTempEndCellRowBasedIndex = ((TableCells)tempEndCell.ParentElement).IndexOf(tempEndCell);
			int newTempEndCellColumnBasedIndex = GetRowCellColumnBasedIndex(newTempEndCellRowBasedIndex, newTempTableEndCellRow);
			int newTempEndCellColumnBasedIndexSpan = newTempEndCellColumnBasedIndex + tempEndCell.ColSpan - 1;

			//This is for excessiveSelection.
			newTempEndCellColumnBasedIndexSpan -= endCellColumnBasedIndexSpanMargin;

			int tableRowCount = endRowIndex - startRowIndex + 1;
			_SelectedStyledCell = new StyledCell[tableRowCount][];
			// The four neighbour slots are indexed by the NeighborCells values held in top,
			// bottom, left and right.
			_NeighborStyledCell = new StyledCell[4][];


			// Each selected row adds at most one left and one right neighbour, so one slot per row
			// is enough.
			_LeftNeighborCells = new StyledCell[tableRowCount];
			_RightNeighborCells = new StyledCell[tableRowCount];

			for (int rowBasedIndex = startRowIndex; rowBasedIndex < endRowIndex + 1; rowBasedIndex++)
			{
				if (rowBasedIndex == startRowIndex)
				{
					GetRowStartCell(newTempStartCellColumnBasedIndex, newTempEndCellColumnBasedIndexSpan
							, _TableTotalRows[rowBasedIndex], false);
				}
				else if (isStartEndRowSame)
				{
					GetRowStartCell(newTempStartCellColumnBasedIndex, newTempEndCellColumnBasedIndexSpan
							, _TableTotalRows[rowBasedIndex], false, newTempStartCellColumnBasedIndex);
				}
				else
				{
					GetRowStartCell(newTempStartCellColumnBasedIndex, newTempEndCellColumnBasedIndexSpan
							, _TableTotalRows[rowBasedIndex], false);
				}
			}

			//Top Neighbor Cell
			if (startRowIndex > 0)
			{
				GetRowStartCell(newTempStartCellColumnBasedIndex, newTempEndCellColumnBasedIndexSpan
						, _TableTotalRows[startRowIndex - 1], true, "Top");
			}
			//Bottom Neighbor Cell
			if (endRowIndex < _TableTotalRows.Length - 1)
			{
				GetRowStartCell(newTempStartCellColumnBasedIndex, newTempEndCellColumnBasedIndexSpan
						, _TableTotalRows[endRowIndex + 1], true, "Bottom");
			}

			_NeighborStyledCell[left] = _LeftNeighborCells;
			_NeighborStyledCell[right] = _RightNeighborCells;

			// Unused slots are removed because rows without a left or right neighbour leave nulls
			// in the arrays.
			_NeighborStyledCell[top] = RemoveEmptyCells(_NeighborStyledCell[top]);
			_NeighborStyledCell[bottom] = RemoveEmptyCells(_NeighborStyledCell[bottom]);
			_NeighborStyledCell[left] = RemoveEmptyCells(_NeighborStyledCell[left]);
			_NeighborStyledCell[right] = RemoveEmptyCells(_NeighborStyledCell[right]);

			//Stage 5
			_UICells = new UIStyledCells(_SelectedStyledCell, _NeighborStyledCell, startingCell, endingCell);
			return _UICells;
		}

		/// <summary>
		/// Picks the cell in the end row at the start column and the cell in the start row at the
		/// end column, forming the opposite corners of the selection. The margins record how far
		/// those cells' edges lie beyond the requested columns. For example, a requested start
		/// column of 2 met by a cell starting at column 1 gives a start margin of 1.
		/// </summary>
		private void ChangeStartEndCell(ref TableCell startCell, ref TableCell endCell, 
			ref int startCellColumnBasedIndexMargin, ref int endCellColumnBasedIndexSpanMargin,
			int tempStartCellColumnBasedIndex, int tempEndCellColumnBasedIndexSpan,
			TableRow tempStartCellRow, TableRow tempEndCellRow,
			ref int startRowIndexInArray, ref int endRowIndexInArray, int tempRowIndexInArray)
		{

			TableCell StartCell = GetColumnBasedRowCell(tempStartCellColumnBasedIndex, tempEndCellRow);
			TableCell EndCell = GetColumnBasedRowCell(tempEndCellColumnBasedIndexSpan, tempStartCellRow);

			int indexOfStartCell = ((TableCells)StartCell.ParentElement).IndexOf(StartCell);
			int columnBasedStartCellIndex = GetRowCellColumnBasedIndex(indexOfStartCell, tempEndCellRow);

			int indexOfEndCell = ((TableCells)EndCell.ParentElement).IndexOf(EndCell);
			int columnBasedEndCellIndex = GetRowCellColumnBasedIndex(indexOfEndCell, tempStartCellRow);
			int columnBasedColEndValue = columnBasedEndCellIndex + EndCell.ColSpan - 1;


			endCellColumnBasedIndexSpanMargin = columnBasedColEndValue - tempEndCellColumnBasedIndexSpan;
			startCellColumnBasedIndexMargin = tempStartCellColumnBasedIndex - columnBasedStartCellIndex;
			startCell = StartCell;
			endCell = EndCell;
		}

		/// <summary>
		/// Finds the cell covering the start column in the given row and gathers the row's cells
		/// from there. Extra arguments are either an int start cell index or "Top"/"Bottom".
		/// </summary>
		private void GetRowStartCell(int startCellColumnBasedIndex, int endCellColumnBasedIndexSpan, TableRow tableRow
				, bool isForNeighborCells, params object[] DirectionOrColumnBasedIndex)
		{
			TableCell startCell = GetColumnBasedRowCell(startCellColumnBasedIndex, tableRow);

			AddRowCellsToSelection(startCell, endCellColumnBasedIndexSpan, isForNeighborCells, DirectionOrColumnBasedIndex);
		}

		/// <summary>
		/// An int first argument overrides the start cell index, and a string argument names the
		/// neighbour side. The array is sized by grid columns, which is at least the number of
		/// cells it can hold. Empty slots are removed afterwards.
		/// </summary>
		private void AddRowCellsToSelection(TableCell startCell, int endCellColumnBasedIndexSpan, bool isForTopOrBottomNeighborCells
				, params object[] DirectionOrCellIndexMargin)
		{
			TableRow tableRow = (TableRow)startCell.ParentElement.ParentElement;
			TableCells rowCells = (TableCells)startCell.ParentElement;

			int startCellRowBasedIndex = 0;

			//This is my method of overriding, it just increment changes the startCellRowBasedIndex based on the count expected
			if (DirectionOrCellIndexMargin.Length > 0 && DirectionOrCellIndexMargin[0].GetType() == typeof(int))
			{
				startCellRowBasedIndex = Convert.ToInt32(DirectionOrCellIndexMargin[0].ToString());
			}
			else
			{
				startCellRowBasedIndex = ((TableCells)startCell.ParentElement).IndexOf(startCell);
			}
			int startCellColumnBasedIndex = GetRowCellColumnBasedIndex(startCellRowBasedIndex, tableRow);

			int tempRowColumnBasedSpan = startCellColumnBasedIndex;

			StyledCell[] tempStyledCellRow = new StyledCell[endCellColumnBasedIndexSpan - startCellColumnBasedIndex + 1];
			bool rightNeighborAdded = false;

			// Selected rows take cells until the end column is covered. Only the first cell past
			// that point is kept, as the right neighbour.
			if (isForTopOrBottomNeighborCells == false)
			{
				for (int rowCellRowBasedIndex = startCellRowBasedIndex; rowCellRowBasedIndex < rowCells.Count; rowCellRowBasedIndex++)
				{
					if (tempRowColumnBasedSpan <= endCellColumnBasedIndexSpan)
					{
						StyledCell tempStyledCell = new StyledCell(rowCells[rowCellRowBasedIndex]);
						tempStyledCellRow[rowCellRowBasedIndex - startCellRowBasedIndex] = tempStyledCell;
						tempRowColumnBasedSpan += rowCells[rowCellRowBasedIndex].ColSpan;
					}
					else if (rightNeighborAdded == false)
					{
						StyledCell tempStyledCell = new StyledCell(rowCells[rowCellRowBasedIndex]);

						_RightNeighborCells[_RightNeighborCellsCount] = tempStyledCell;
						_RightNeighborCellsCount++;

						rightNeighborAdded = true;
					}
				}

				_SelectedStyledCell[_SelectedStyledRowCount] = RemoveEmptyCells(tempStyledCellRow);
				_SelectedStyledRowCount++;
			}
			else
			{
				for (int rowCellRowBasedIndex = startCellRowBasedIndex; rowCellRowBasedIndex < rowCells.Count; rowCellRowBasedIndex++)
				{
					if (tempRowColumnBasedSpan <= endCellColumnBasedIndexSpan)
					{
						StyledCell tempStyledCell = new StyledCell(rowCells[rowCellRowBasedIndex]);
						tempStyledCellRow[rowCellRowBasedIndex - startCellRowBasedIndex] = tempStyledCell;
						tempRowColumnBasedSpan += rowCells[rowCellRowBasedIndex].ColSpan;
					}
				}
				// Top and bottom rows only fill their neighbour slot. They add no left or right
				// neighbour and no selected row.
				switch (DirectionOrCellIndexMargin[0].ToString())
				{
					case "Top":
						_NeighborStyledCell[top] = RemoveEmptyCells(tempStyledCellRow);
						break;
					case "Bottom":
						_NeighborStyledCell[bottom] = RemoveEmptyCells(tempStyledCellRow);
						break;
				}
			}

			//find the cell on the left. Offset by Left margin
			if (isForTopOrBottomNeighborCells == false && startCellRowBasedIndex > 0)
			{
				StyledCell tempStyledCell = new StyledCell(rowCells[startCellRowBasedIndex - 1]);
				_LeftNeighborCells[_LeftNeighborCellsCount] = tempStyledCell;
				_LeftNeighborCellsCount++;
			}
		}

		/// <summary>
		/// This must count exactly the sections InitializeRows copies, or the array would be too
		/// small or left with null slots.
		/// </summary>
		private int CalculateNumberOfRows()
		{
			int numberOfRows = 0;

			if (_Details != null)
				numberOfRows += _Details.TableRows.Count;

			if (_Header != null)
				numberOfRows += _Header.TableRows.Count;

			if (_Footer != null)
				numberOfRows += _Footer.TableRows.Count;

			if (_TableGroups != null)
			{
				for (int tableGroupIndex = 0; tableGroupIndex < _TableGroups.Count; tableGroupIndex++)
				{
					if (_TableGroups[tableGroupIndex].HasHeader)
						numberOfRows += _TableGroups[tableGroupIndex].Header.TableRows.Count;
					if (_TableGroups[tableGroupIndex].HasFooter)
						numberOfRows += _TableGroups[tableGroupIndex].Footer.TableRows.Count;
				}
			}

			return numberOfRows;
		}

		/// <summary>
		/// Rows are listed in display order: table header, group headers from outer to inner,
		/// details, group footers from inner to outer, then table footer. Selection row indexes and
		/// top and bottom neighbours depend on this order.
		/// </summary>
		private void InitializeRows()
		{
			//Get Number of rows altogether
			int numberOfRows = CalculateNumberOfRows();

			_TableTotalRows = new TableRow[numberOfRows];

			if (_Header != null)
			{
				foreach (TableRow tableRow in _Header.TableRows)
				{
					_TableTotalRows[_TableTotalRowsCount] = tableRow;
					_TableTotalRowsCount++;
				}
			}

			if (_TableGroups != null)
			{
				for (int i = 0; i < _TableGroups.Count; i++)
				{
					if (_TableGroups[i].HasHeader)
					{
						foreach (TableRow tableRow in _TableGroups[i].Header.TableRows)
						{
							_TableTotalRows[_TableTotalRowsCount] = tableRow;
							_TableTotalRowsCount++;
						}
					}
				}
			}

			if (_Details != null)
			{
				foreach (TableRow tableRow in _Details.TableRows)
				{
					_TableTotalRows[_TableTotalRowsCount] = tableRow;
					_TableTotalRowsCount++;
				}
			}

			if (_TableGroups != null)
			{
				//Reverse Loop
				for (int i = _TableGroups.Count - 1; i >= 0; i--)
				{
					if (_TableGroups[i].HasFooter)
					{
						foreach (TableRow tableRow in _TableGroups[i].Footer.TableRows)
						{
							_TableTotalRows[_TableTotalRowsCount] = tableRow;
							_TableTotalRowsCount++;
						}
					}
				}
			}

			if (_Footer != null)
			{
				foreach (TableRow tableRow in _Footer.TableRows)
				{
					_TableTotalRows[_TableTotalRowsCount] = tableRow;
					_TableTotalRowsCount++;
				}
			}

		}

		///<summary>Adds table row at specific index</summary>
		///<param name="tableSection">Details/Header/Footer of the table section you want to add the row to</param>
		///<param name="index">index to add the table row</param>
		///<param name="rowHeight">Row height for the row in valid RDL Height format</param>
		///<example><blockquote><code>Report theReport = new Report(XMLRDLFilePath);
		///Table theTable = theReport.Body.ReportItems.Add(ReportItemType.Table);
		///theTable.TableColumns.Add(ReportItems.ListStyle);
		/////01.Add Row at specific index 0(very first row) for Details.
		///TableRow tableRow01 = theTable.AddRow(TableSection.Details,0,"0.25in");
		/////02.Add cells for the tableRow01
		///tableRow01.TableCells.Add()</code></blockquote></example>
		/// <returns>TableRow that has been added</returns>
		public TableRow AddRow(TableSection tableSection, int index, string rowHeight)
		{
			TableRow tableRow = null;

			// Reading the section property creates the section when it is missing. The row is then
			// added at the given index with the given height. Any other section value returns
			// null.
			switch (tableSection)
			{
				case TableSection.Header:
					tableRow = Header.TableRows.Add(index, rowHeight);
					break;
				case TableSection.Footer:
					tableRow = Footer.TableRows.Add(index, rowHeight);
					break;
				case TableSection.Details:
					tableRow = Details.TableRows.Add(index, rowHeight);
					break;
			}

			return tableRow;
		}

		///<summary>Adds the table group to the specific Table</summary>
		///<param name="groupingName">Name of table grouping</param>
		///<param name="groupExpression">Group expression</param>
		///<example><blockquote><code>Report theReport = new Report(XMLRDLFilePath);
		///Table theTable = theReport.Body.ReportItems.Add(ReportItemType.Table);
		///theTable.TableColumns.Add(ReportItems.ListStyle);
		///Expression expression = new Expression(@"=Fields!Employee_NamesList.Value&"",""				
		///				&Fields!Employee_NamesList.RunSum(Nothing,1,0.5)",ExpressionType.Text);
		///TableGroup tableGroup = theTable.AddTableGroup("TableGroupingName",expression);
		/////01 Add Row for the Header Table Group. It's the very first row 0.25 in height
		///TableRow tableRow01 = theTable.AddTableGroupRow(tableGroup,TableGroupSection.Header,0,"0.25in");
		/////02 Add Cell for the Header Table Group first row
		///TableCell tableCell01 = tableRow01.TableCells.Add();
		///Textbox txtHeaderGroup01 = (Textbox)tableCell01.ReportItems.Add(ReportItemType.Textbox);
		///txtHeaderGroup01.Value = @"=Fields!DataRegionLabel.Value";
		///txtHeaderGroup01.Label = "Label";
		///
		///</code></blockquote></example>
		///<returns>TableGRoup that has been added</returns>
		public TableGroup AddTableGroup(string groupingName, Expression groupExpression)
		{
			TableGroup tableGroup = TableGroups.Add(groupingName, groupExpression);

			return tableGroup;
		}

		///<summary>Adds table row at specific index</summary>
		///<param name="tableGroup">Table Group you want to add the row to</param>
		///<param name="tableGroupSection">The Header/Footer of the Table Group</param>
		///<param name="index">index to add the table row</param>
		///<param name="rowHeight">Row height for the row in valid RDL Height format</param>
		///<example><blockquote><code>For example of use go to <see cref="TorriRa.RDL.Table.AddTableGroup">AddTableGroup</see>
		///</code></blockquote></example>
		/// <returns>TableRow that has been added</returns>
		public TableRow AddTableGroupRow(TableGroup tableGroup, TableGroupSection tableGroupSection, int index, string rowHeight)
		{
			TableRow tableRow = null;

			// The group header or footer is created on first use. Any other section value returns
			// null.
			switch (tableGroupSection)
			{
				case TableGroupSection.Header:
					tableRow = tableGroup.Header.TableRows.Add(index, rowHeight);
					break;

				case TableGroupSection.Footer:
					tableRow = tableGroup.Footer.TableRows.Add(index, rowHeight);
					break;
			}

			return tableRow;
		}

		///<summary>Removes the table row based on the row index</summary>
		///<param name="tableSection">Table Section Header/Details/Footer</param>
		///<param name="index">index of the table row</param>
		///<example><blockquote><code>Report theReport = new Report(XMLRDLFilePath);
		///Table theTable = theReport.Body.ReportItems.Add(ReportItemType.Table);
		///theTable.TableColumns.Add(ReportItems.ListStyle);
		///theTable.AddRow(TableSection.Details,0,"0.25in");
		/////Remove the very first row of the Details.
		///theTable.RemoveRow(TableSection.Details,0);
		///</code></blockquote></example>
		public void RemoveRow(TableSection tableSection, int index)
		{
			ITableRowSection theIRow = null;

			switch (tableSection)
			{
				case TableSection.Header:
					theIRow = _Header;
					break;
				case TableSection.Footer:
					theIRow = _Footer;
					break;
				case TableSection.Details:
					theIRow = _Details;
					break;
			}

			// Sections that are missing or have no rows are reported through the helper, and
			// nothing is removed.
			if (theIRow != null && theIRow.TableRows != null && theIRow.TableRows.Count > 0)
			{
				theIRow.TableRows.RemoveAt(index);
			}
			else
			{
				RDLExceptionHelper.WriteNoMoreRowsLoggingException(theIRow != null ? theIRow.GetTag() : tableSection.ToString());
			}
		}

		///<summary>Removes the given table row from the Header/Details/Footer of the table</summary>
		///<param name="row">table row to remove</param>
		public void RemoveRow(TableRow row)
		{
			ITableRowSection theIRow = null;
			IReportLink tableLink = row.ParentElement.ParentElement.ParentElement;
			IReportLink sectionLink = row.ParentElement.ParentElement;

			// Only rows that sit directly in this table's Header, Details or Footer are handled.
			// Rows of a table group are left alone and go through RemoveTableGroupRow.
			if (tableLink is Table)
			{
				if (sectionLink is Header)
				{
					theIRow = _Header;
				}
				else if (sectionLink is Details)
				{
					theIRow = _Details;
				}
				else if (sectionLink is Footer)
				{
					theIRow = _Footer;
				}

				if (theIRow != null && theIRow.TableRows != null && theIRow.TableRows.Count > 0)
				{
					theIRow.TableRows.Remove(row);
				}
				else
				{
					RDLExceptionHelper.WriteNoMoreRowsLoggingException(theIRow.GetTag());
				}
			}
		}

		///<summary>Removes the table group row based on the row index</summary>
		///<param name="tableGroup">Table Group you want to remove the row from</param>
		///<param name="tableGroupSection">The Header/Footer of the Table Group</param>
		///<param name="index">index of the table row</param>
		public void RemoveTableGroupRow(TableGroup tableGroup, TableGroupSection tableGroupSection, int index)
		{
			ITableRowSection theIRow = null;

			switch (tableGroupSection)
			{
				case TableGroupSection.Header:
					// HasHeader and HasFooter are checked so that removing a row never creates an
					// empty section.
					if (tableGroup.HasHeader)
						theIRow = tableGroup.Header;
					break;
				case TableGroupSection.Footer:
					if (tableGroup.HasFooter)
						theIRow = tableGroup.Footer;
					break;
			}

			if (theIRow != null && theIRow.TableRows != null && theIRow.TableRows.Count > 0)
			{
				theIRow.TableRows.RemoveAt(index);
			}
			else
			{
				RDLExceptionHelper.WriteNoMoreRowsLoggingException("TableGroup" + (theIRow != null ? theIRow.GetTag() : tableGroupSection.ToString()));
			}
		}

		///<summary>Removes the given table row from the Header/Footer of its table group</summary>
		///<param name="row">table group row to remove</param>
		public void RemoveTableGroupRow(TableRow row)
		{
			ITableRowSection theIRow = null;
			IReportLink groupLink = row.ParentElement.ParentElement.ParentElement;
			IReportLink sectionLink = row.ParentElement.ParentElement;

			// Only rows whose section belongs to a TableGroup are handled. Other rows are left
			// alone.
			if (groupLink is TableGroup)
			{
				TableGroup tableGroup = groupLink as TableGroup;

				if (sectionLink is Header)
				{
					theIRow = tableGroup.Header;
				}
				else if (sectionLink is Footer)
				{
					theIRow = tableGroup.Footer;
				}

				if (theIRow != null && theIRow.TableRows != null && theIRow.TableRows.Count > 0)
				{
					theIRow.TableRows.Remove(row);
				}
				else
				{
					RDLExceptionHelper.WriteNoMoreRowsLoggingException("TableGroup" + theIRow.GetTag());
				}
			}
		}

		protected override void InitializeProperties()
		{
			ActionEnabled = false;
			BookmarkEnabled = true;
			CustomEnabled = true;
			DataElementNameEnabled = true;
			DataElementOutputEnabled = true;
			LabelEnabled = true;
			LinkToChildEnabled = false;
			RepeatWidthEnabled = false;
			ToolTipEnabled = true;
			// Width is turned off because it follows from the column widths, kept in step by
			// UpdateWidth.
			WidthEnabled = false;
		}

		protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
		{
			base.WritePropertyRDL(rdlWriter);

			// Values equal to the defaults (false, null, Auto) are left out of the output.
			if (FillPage)
				rdlWriter.WriteElementString("FillPage", RDLUtil.ToString(FillPage));

			if (DetailDataElementName != null)
				rdlWriter.WriteElementString("DetailDataElementName", DetailDataElementName);

			if (DetailDataCollectionName != null)
				rdlWriter.WriteElementString("DetailDataCollectionName", DetailDataCollectionName);

			if (DetailDataElementOutput != DataElementOutputNormal.Output)
				rdlWriter.WriteElementString("DetailDataElementOutput", RDLUtil.ToString(DetailDataElementOutput));
		}

		protected override void WriteElementRDL(XmlTextWriter rdlWriter)
		{
			base.WriteElementRDL(rdlWriter);

			// Elements are written in a fixed order: columns, header, groups, details, footer.
			// Header, Details and Footer are skipped when they hold no rows.
			_TableColumns.WriteRdl(rdlWriter);

			if (_Header != null && _Header.TableRows != null && _Header.TableRows.Count > 0)
				_Header.WriteRdl(rdlWriter);

			if (_TableGroups != null)
				_TableGroups.WriteRdl(rdlWriter);

			if (_Details != null && _Details.TableRows != null && _Details.TableRows.Count > 0)
				_Details.WriteRdl(rdlWriter);

			if (_Footer != null && _Footer.TableRows != null && _Footer.TableRows.Count > 0)
				_Footer.WriteRdl(rdlWriter);
		}

		internal override void SyncNames(SyncType type)
		{
			base.SyncNames(type);

			if (_TableGroups != null)
				_TableGroups.SyncNames(type);

			if (_Header != null)
				_Header.SyncNames(type);

			if (_Details != null)
				_Details.SyncNames(type);

			if (_Footer != null)
				_Footer.SyncNames(type);
		}

		internal override IPersistible FindBy(object key)
		{
			IPersistible found = base.FindBy(key);

			// Beyond the base search, only the Details section is searched.
			if (found == null && _Details != null)
				found = _Details.FindBy(key);

			return found;
		}

		internal override object Clone(IReportLink parentLink)
		{
			DEBUGConstraint();

			Table table = new Table(Report.ReportForClone, parentLink);
			table = (Table)base.Clone(table, parentLink);
			// Height and width start from zero in the copy before the sections are cloned into it.
			table.Height.Size = 0;
			table.Width.Size = 0;

			if (_TableGroups != null)
				table._TableGroups = (TableGroups)_TableGroups.Clone(table);

			table._TableColumns = (TableColumns)_TableColumns.Clone(table);

			if (_Details != null)
				table._Details = (Details)_Details.Clone(table);

			if (_Header != null)
				table._Header = (Header)_Header.Clone(table);

			if (_Footer != null)
				table._Footer = (Footer)_Footer.Clone(table);

			return table;
		}

		internal override void UpdateOwner(Report ownerReport)
		{
			DEBUGConstraint();

			base.UpdateOwner(ownerReport);
			_TableColumns.UpdateOwner(ownerReport);

			if (_Header != null)
				_Header.UpdateOwner(ownerReport);

			if (_TableGroups != null)
				_TableGroups.UpdateOwner(ownerReport);

			if (_Details != null)
				_Details.UpdateOwner(ownerReport);

			if (_Footer != null)
				_Footer.UpdateOwner(ownerReport);
		}

		public override void UpdateNamedReferences()
		{
			base.UpdateNamedReferences();

			if (_TableColumns != null)
				_TableColumns.UpdateNamedReferences();

			if (_Header != null)
				_Header.UpdateNamedReferences();

			if (_TableGroups != null)
				_TableGroups.UpdateNamedReferences();

			if (_Details != null)
				_Details.UpdateNamedReferences();

			if (_Footer != null)
				_Footer.UpdateNamedReferences();
		}

		protected override void DEBUGConstraint()
		{
			base.DEBUGConstraint();

			// Frame 1 is the method that called this one, and its name is written to the trace.
			string callerName = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
			System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by " + callerName);
		}

	}
}
