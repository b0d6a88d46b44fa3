/*
 * Keeps a table's column list and the cells of its rows in step. Adding a column inserts a cell,
 * or widens a cell that spans the insertion point, in each non-empty details, header, footer and
 * group row. Removing a column records on that column what each row lost, so Add can restore it
 * later or paste it at another index. MergeColumns folds a range of columns into its first column
 * and pushes the old widths and the removed cells onto two stacks; UnDoMergeColumns pops both, so
 * undos must come in reverse order of merges. Merge, undo and removal all visit rows in the same
 * order: details, header, footer, then each group's header and footer. The shared counters
 * _RowIndexPush and _RowIndexPop depend on that order to pair each row with its saved cells.
 */
using System;
using System.Drawing;
using System.Xml;
using TorriRa.BusinessLayer.Report;


namespace TorriRa.RDL
{
	/// <summary>
	/// Summary description for TableColumn.
	/// </summary>
	public sealed class TableColumns : ReportLinkCollection	<TableColumn>
	{
		/// <summary>
		/// Holds the cells taken from each row by the current merge, one array per row. The rows
		/// are indexed in visiting order by _RowIndexPush while merging and by _RowIndexPop while
		/// undoing.
		/// </summary>
		private TableCell[][] _MergedTableCells;
		/// <summary>
		/// Next slot of _MergedTableCells to fill during a merge. It is reset to zero once a merge
		/// finishes or fails.
		/// </summary>
		private int _RowIndexPush;
		/// <summary>
		/// Next slot of _MergedTableCells to read during an undo. UnDoMergeColumns resets it to
		/// zero afterwards.
		/// </summary>
		private int _RowIndexPop;
		/// <summary>
		/// Width clones of the merged columns, in column order. Element 0 belongs to the column
		/// that survives the merge.
		/// </summary>
		private RDLSize[] _MergedColumnWidth;
		/// <summary>
		/// Used only as a fill position while MergeColumns copies widths, and reset to zero
		/// afterwards.
		/// </summary>
		private int _MergedColumnCount;
		/// <summary>
		/// One RDLSize[] per merge still open to undo. The newest merge is on top.
		/// </summary>
		private System.Collections.Stack _MergedColumnWidthStack = new System.Collections.Stack();
		/// <summary>
		/// One TableCell[][] per merge, pushed in the same order as _MergedColumnWidthStack, so
		/// both stacks always pop as a pair.
		/// </summary>
		private System.Collections.Stack _MergedTableCellsStack = new System.Collections.Stack();

		/// <summary>
		/// Intilization for Collection
		/// </summary>
		/// <param name="r"></param>
		/// <param name="p"></param>
		internal TableColumns(Report r, IReportLink p):base(r, p)
		{}

		/// <summary>
		/// Intialize default constructor for a TableColumns and generate RDL from rdl args
		/// </summary>
		/// <param name="r"></param>
		/// <param name="p"></param>
		/// <param name="rdlArgs"></param>
		internal TableColumns(Report r, IReportLink p, RDLArgs rdlArgs):base(r, p)
		{
			// A collection created for cloning starts empty, because DeepClone fills it.
			if(r != Report.ReportForClone)
			{
				// Any args that are not table args, and any column count below one, give a single
				// column one inch wide.
				RDLTableArgs args = rdlArgs as RDLTableArgs;
				if(args == null || args.NumberOfColumns < 1)
				{
					Add(0, "1 in");
					return;
				}
			
				for(int i=0; i < args.NumberOfColumns; i++)
				{
					// Every column gets the same width, so inserting each one at index 0 leaves
					// the order unaffected.
					Add(0, args.ColumnWidth.ToString());
				}
			}
		}

		/// <summary>
		/// Intilization for Collection based on a node
		/// </summary>
		/// <param name="r"></param>
		/// <param name="p"></param>
		/// <param name="xNode"></param>
		internal TableColumns(Report r, IReportLink p, XmlNode xNode):base(r, p, xNode)
		{}


	
       
		// Override to XmlAble.CreateItem(...) - for construction from node
		protected override TableColumn CreateItem(Report r, IReportLink p, XmlNode xNode)
		{
			// Each column element read from the node becomes a TableColumn that belongs to this
			// collection.
			return new TableColumn(r, p, xNode);
		}

        /// <summary>
        ///  Summary description for TableColumn Add.
        /// </summary>
        /// <param name="index"></param> 
        /// <param name="columnWidth"></param> 
		public TableColumn Add(int index, string columnWidth)
		{
			// The column is inserted before any cells are added, so the table's column count is
			// already updated when the rows are adjusted.
			TableColumn tableColumn = new TableColumn(OwnerReport, this, columnWidth); 
			Items.Insert(index, tableColumn);

            int numberOfRowsDetails = 0;
            int numberOfRowsHead = 0;
            int numberOfRowsFooter = 0;

            // ParentElement must be a Table. The cast fails for any other parent.
            numberOfRowsDetails = ((Table)ParentElement).Details.TableRows.Count;
            numberOfRowsHead = ((Table)ParentElement).Header.TableRows.Count;
            numberOfRowsFooter = ((Table)ParentElement).Footer.TableRows.Count;

            // Each section is handled row by row through AddRowCells. Rows are independent, so the
            // order of these four calls does not change the result.
            AddTableGroupCells(index);
            AddHeaderCells(index, numberOfRowsHead);
            AddDetailsCells(index, numberOfRowsDetails);
            AddFooterCells(index, numberOfRowsFooter);

		return tableColumn;
		}

        /// <summary>
		///  Summary description for TableColumn Add.
		/// </summary>
		/// <param name="indexArr"></param> 
		/// <param name="tableColumn"></param> 
		public TableColumn Add(TableColumn tableColumn, params int[] indexArr)
		{
			// A column that still carries removal records from RemoveItem is restored: at
			// indexArr[0] when one is given (paste), otherwise at the position it was removed from
			// (undo). A column without records is only a width template, and a fresh column with
			// cells is added at the given index or at the end.
			if(tableColumn.RemovedCell != null && tableColumn.UndoIndex >= 0)
			{                               
				TableColumn tc = tableColumn;
				tc.OwnerReport = this.OwnerReport;
				tc.ParentElement = this; 
	            
				if(indexArr.Length > 0)
				{
					// A paste index must name an existing column (0 to Count-1), so a paste cannot
					// append past the last column.
					if(indexArr[0] < 0 || indexArr[0] > (this.Count - 1))
						RDLExceptionHelper.WriteInvalidIndexMessage(this.GetType().Name);				
					// The column is inserted only if every row has a single-span cell at the
					// target index. Otherwise the cell positions computed below would not line up
					// with the new column.
					if(IsPasteAllowed(indexArr[0]))
						Items.Insert(indexArr[0], tableColumn);		
			        else
						RDLExceptionHelper.WriteColumnPasteNotAllowedMessage();
				}
				else
					Items.Insert(tc.UndoIndex, tableColumn);

				// Records are replayed in the order they were written: details, header, footer,
				// then groups. From and TableGroupIndex locate the row, using the section names
				// that the Remove*Cells methods pass.
				for(int i=0; i < tc.RemovedCellCount; i++)
				{
                    TableRow refTableRow;				
				    RemovedCell removedCell = tc.RemovedCell[i];
					if(removedCell.From == "Details")
                       refTableRow = ((Table)ParentElement).Details.TableRows[removedCell.RowIndexNumber];
					else if(removedCell.From == "Header")
						refTableRow = ((Table)ParentElement).Header.TableRows[removedCell.RowIndexNumber];
					else if(removedCell.From == "Footer")
						refTableRow = ((Table)ParentElement).Footer.TableRows[removedCell.RowIndexNumber];
			        else if(removedCell.From == "TableGroupHeader")
						refTableRow = ((Table)ParentElement).TableGroups[removedCell.TableGroupIndex].Header.TableRows[removedCell.RowIndexNumber];
					else
						refTableRow = ((Table)ParentElement).TableGroups[removedCell.TableGroupIndex].Footer.TableRows[removedCell.RowIndexNumber];

					// The cell list is fetched after the column is inserted, so the row's cells
					// and the column count may differ by one until this step finishes.
					TableCells tableCells = refTableRow.TableCells;					
					// When pasting, the saved cell, or a new empty cell for a record that only
					// shrank a span, is inserted before the cell now at the target column. When
					// undoing, a span-shrink record widens the cell back by one, and any other
					// record puts the saved cell back at its old list position.
					if(indexArr.Length > 0)
					{
						TableCell tableCell = ((Table)ParentElement).GetColumnBasedRowCell(indexArr[0], refTableRow);
						if(removedCell.TableCell == null)
							tableCells.Add(tableCells.IndexOf(tableCell));
						else
							((IInternalCollection<TableCell>)tableCells).Insert(tableCells.IndexOf(tableCell), removedCell.TableCell);
					}
					else if(removedCell.isCellColSpanGreaterThanOne == true)     
					   tableCells[removedCell.Index].ColSpan += 1;
					else
                       ((IInternalCollection<TableCell>)tableCells).Insert(removedCell.Index, removedCell.TableCell);
				}
				// Records are cleared only after an undo. A pasted column keeps its records, so
				// the same column can be pasted again.
				if (indexArr.Length == 0)
				{
					tableColumn.RemovedCell = null;
					tableColumn.RemovedCellCount = 0;
				}
			}
			else if(indexArr.Length > 0)
				Add(indexArr[0], tableColumn.Width.ToString()); 
			else
			   Add(this.Count, tableColumn.Width.ToString()); 
			return tableColumn;
		}       

	
		/// <summary>
		/// Uses &amp;= instead of returning early, so every row in every section is checked. The
		/// result is true only if no row has a multi-span cell at columnIndex.
		/// </summary>
		private bool IsPasteAllowed(int columnIndex)
		{
			bool result = true;
			Table table = ParentElement as Table;

			//Details
			foreach (TableRow tableRow in table.Details.TableRows)
				result &= cellColSpanEqualOne(columnIndex, tableRow);

			//Header
			foreach (TableRow tableRow in table.Header.TableRows)
				result &= cellColSpanEqualOne(columnIndex, tableRow);

			//Footer
			foreach (TableRow tableRow in table.Footer.TableRows)
				result &= cellColSpanEqualOne(columnIndex, tableRow);

			//Group Header/Footer
			for(int i = 0; i < ((Table)ParentElement).TableGroups.Count; i++)
			{
				int numberOfRowsHead = 0;
				int numberOfRowsFooter = 0;
				
				numberOfRowsHead = ((Table)ParentElement).TableGroups[i].Header.TableRows.Count;
				numberOfRowsFooter = ((Table)ParentElement).TableGroups[i].Footer.TableRows.Count;

				for(int j = 0; j < numberOfRowsHead; j++)
				{
					TableRow tableRow = ((Table)ParentElement).TableGroups[i].Header.TableRows[j];
					result &= cellColSpanEqualOne(columnIndex, tableRow);
				}
				
				for(int j = 0; j < numberOfRowsFooter; j++)
				{
					TableRow tableRow = ((Table)ParentElement).TableGroups[i].Footer.TableRows[j];
					result &= cellColSpanEqualOne(columnIndex, tableRow);
				}
					                
			}

			return result;
		}

		/// <summary>
		/// The cell covering columnIndex in this row comes from Table.GetColumnBasedRowCell, and
		/// the check passes only when that cell spans exactly one column.
		/// </summary>
		private bool cellColSpanEqualOne(int columnIndex, TableRow tableRow)
		{
			TableCell tableCell = ((Table)ParentElement).GetColumnBasedRowCell(columnIndex, tableRow);
			if(tableCell.ColSpan != 1) return false;
			
			return true;
		}

		// Override to TypedCollection.RemoveItem()
		protected override void RemoveItem(int index)
		{
            // The last column is never removed quietly. The helper is called before any cells are
            // touched.
            if (this.Count == 1)
                RDLExceptionHelper.WriteAtLeastOneItemRequiredLoggingException(this.GetType().Name);
			// RemoveCells runs before base.RemoveItem because it reads this[index] to attach the
			// removal records to the column that is about to go.
			RemoveCells(index);
			base.RemoveItem(index); // Call Base	
		}


		/// <summary>
		/// Merge Columns in a row
		/// </summary>
		/// <param name="startIndex"></param> 
		/// <param name="endIndex"></param> 
		public void MergeColumns(int	startIndex, int endIndex)
		{
			// Requires 0 <= startIndex <= endIndex <= Count-1. A single-column range (start ==
			// end) is allowed and merges nothing but still pushes undo state.
			if(startIndex < 0 || startIndex > endIndex || endIndex > this.Count-1)
			{
                RDLExceptionHelper.WriteInvalidIndexMessage(this.GetType().Name);
				return;
			}

			// One width slot per merged column. For example, start 1 and end 3 gives three slots.
			_MergedColumnWidth = new RDLSize[endIndex-startIndex + 1];
			RDLSize width = new RDLSize();

			for(int i = startIndex; i <= endIndex; i++)
			{
				// _MergedColumnCount is only a fill position here and is reset to zero after the
				// loop.
				_MergedColumnWidth[_MergedColumnCount++] = (RDLSize)this[i].Width.Clone();
				// The merged width is built with RDLSize's + operator from every column in the
				// range, including the first.
				width = this[i].Width + width;
			}
			_MergedColumnCount = 0;

			// If MergeRowCells throws on a spanning cell, the finally block still resets the fill
			// position. Widths and columns are then left unchanged, because the steps below never
			// run.
			try
			{
				MergeCells(startIndex, endIndex);
			}
			finally
			{
				_RowIndexPush = 0;
			}

			//Set the merged width to the Column with startIndex		
			this[startIndex].Width.UnitType = width.UnitType;
			// Only unit and size are copied, so the surviving column keeps its own RDLSize object.
			this[startIndex].Width.Size = width.Size; 
						
			// The widths are pushed only after the cells merged without error. This keeps the
			// width stack and the cell stack the same depth.
			_MergedColumnWidthStack.Push(_MergedColumnWidth);

			// Removing at startIndex+1 each time shifts the next merged column into that slot. The
			// cells of these columns were already collapsed by MergeCells.
			for(int i = startIndex+1; i <= endIndex; i++)
			{
				Items.RemoveAt(startIndex+1);
			}			
		}

		
		/// <summary>
		/// UnDo Merge Columns in a row
		/// </summary>
		/// <param name="startIndex"></param> 		
		public void UnDoMergeColumns(int	startIndex)
		{	
			//Undo Columns
			UnDoColumns(startIndex);

			// Must be popped after UnDoColumns and paired with the width array it popped. Both
			// come from the same MergeColumns call.
			_MergedTableCells = (TableCell[][])_MergedTableCellsStack.Pop();

			// Same section order as MergeCells, so _RowIndexPop reaches each row's saved cells in
			// the order they were stored.
			UnDoMergeDetailsCells(startIndex);
			UnDoMergeHeaderCells(startIndex);
			UnDoMergeFooterCells(startIndex);

			UnDoMergeTableGroupCells(startIndex);
			// Reset so the next undo starts reading at the first row again.
			_RowIndexPop = 0;
		}


		/// <summary>
		/// UnDo Columns
		/// </summary>
		/// <param name="startIndex"></param> 
		private void UnDoColumns(int startIndex)
		{
			// Array length equals the number of columns the merge removed plus one.
			_MergedColumnWidth = (RDLSize[])_MergedColumnWidthStack.Pop();

			for(int i = 0; i < _MergedColumnWidth.Length; i++)
			{
				// The surviving column gets back its original width. Each further width becomes a
				// new column inserted just after it.
				if(i == 0)
				{     
					this[startIndex].Width.UnitType = _MergedColumnWidth[0].UnitType;
					this[startIndex].Width.Size = _MergedColumnWidth[0].Size;
				}	
				else
				{					
					startIndex++;
					// The column is created directly instead of through Add(int, string), so no
					// cells are added to rows. The cells come back through
					// TableRow.UndoMergeCells.
					TableColumn tableColumn = new TableColumn(OwnerReport, this, _MergedColumnWidth[i].ToString()); 
					Items.Insert(startIndex, tableColumn);
				}
			}
			

		}

		
		/// <summary>
		/// UnDo Merged Cells for Details
		/// </summary>
		/// <param name="startIndex"></param> 
		private void UnDoMergeDetailsCells(int startIndex)
		{
			// Consumes one saved array per details row, starting at the shared _RowIndexPop.
			TableRows tableRows = ((Table)ParentElement).Details.TableRows;
						
			for(int i = 0; i < tableRows.Count; i++)
			{
				TableRow tableRow = tableRows[i];
				tableRow.UndoMergeCells(startIndex, _MergedTableCells[_RowIndexPop++]);
			}
		}


		/// <summary>
		/// UnDo Merged Cells for Header
		/// </summary>
		/// <param name="startIndex"></param> 
		private void UnDoMergeHeaderCells(int startIndex)
		{
			// Continues from where the details rows left _RowIndexPop.
			TableRows tableRows = ((Table)ParentElement).Header.TableRows;
						
			for(int i = 0; i < tableRows.Count; i++)
			{
				TableRow tableRow = tableRows[i];
				tableRow.UndoMergeCells(startIndex, _MergedTableCells[_RowIndexPop++]);
			}
		}


		/// <summary>
		/// UnDo Merged Cells for Footer
		/// </summary>
		/// <param name="startIndex"></param> 
		private void UnDoMergeFooterCells(int startIndex)
		{
			// Continues from where the header rows left _RowIndexPop.
			TableRows tableRows = ((Table)ParentElement).Footer.TableRows;
						
			for(int i = 0; i < tableRows.Count; i++)
			{
				TableRow tableRow = ((Table)ParentElement).Footer.TableRows[i];
				tableRow.UndoMergeCells(startIndex, _MergedTableCells[_RowIndexPop++]);
			}
		}


		/// <summary>
		/// UnDo Merged Cells for TableGroup
		/// </summary>
		/// <param name="startIndex"></param> 
		private void UnDoMergeTableGroupCells(int startIndex)
		{
			// For each group, header rows come before footer rows, matching MergeTableGroupCells.
			for(int i = 0; i < ((Table)ParentElement).TableGroups.Count; i++)
			{
				TableRows headTableRows = ((Table)ParentElement).TableGroups[i].Header.TableRows;
				TableRows footTableRows = ((Table)ParentElement).TableGroups[i].Footer.TableRows;

				for(int j=0; j < headTableRows.Count; j++)
				{
					TableRow tableRow = headTableRows[j];					
					tableRow.UndoMergeCells(startIndex, _MergedTableCells[_RowIndexPop++]);
				}

				for(int j=0; j < footTableRows.Count; j++)
				{
					TableRow tableRow = footTableRows[j];					
					tableRow.UndoMergeCells(startIndex, _MergedTableCells[_RowIndexPop++]);
				}
			}
		}

		/// <summary>
		/// Lets the base raise the change first, then keeps the parent table's width in step with
		/// the columns.
		/// </summary>
		protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
		{
			base.OnCollectionChanged(args);
			UpdateTableWidth(args);
			
		}

		private void UpdateTableWidth(System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
		{
			// NewItems is checked first. Only when it is null are the removed items passed on,
			// each with the change's action.
			if(args.NewItems != null)
			{
				foreach(TableColumn i in args.NewItems)
					((Table)ParentElement).UpdateWidth(i, args.Action);
			}
			else if (args.OldItems != null)
			{
				foreach(TableColumn i in args.OldItems)
				   ((Table)ParentElement).UpdateWidth(i, args.Action);
			}         
		}

		/// <summary>
		/// Remove Cells based on column's index 
		/// </summary> 
		/// <param name="index"></param> 		
		private void RemoveCells(int index)
		{
			// One record slot per row in the table. Each row writes at most one record.
			int rowsAccount = GetRowsAccount();
			this[index].RemovedCell = new RemovedCell[rowsAccount];
			// Lets Add(TableColumn, ...) put the column back at this position when undoing.
			this[index].UndoIndex = index;

			// This order (details, header, footer, groups) is the order the records are stored in
			// and later replayed.
			RemoveDetailsCells(index);
			RemoveHeaderCells(index);
			RemoveFooterCells(index);
			RemoveTableGroupCells(index);
		}


		/// <summary>
		/// Get the rows account (each kind of rows)
		/// </summary> 
		private int GetRowsAccount()
		{
			// Counts every row the merge and remove passes visit. For example, 1 details, 1
			// header, 0 footer and a group with 1 header and 1 footer gives 4.
			int rowsDetails = 0;
			int rowsHeader = 0;
			int rowsFooter = 0;

			int rowsTableGroupHeader = 0;
			int rowsTableGroupFooter = 0;

			int rowsAccount = 0;

			rowsDetails = ((Table)ParentElement).Details.TableRows.Count;
			rowsHeader = ((Table)ParentElement).Header.TableRows.Count;
			rowsFooter = ((Table)ParentElement).Footer.TableRows.Count;

			for(int i = 0; i < ((Table)ParentElement).TableGroups.Count; i++)
			{
				rowsTableGroupHeader += ((Table)ParentElement).TableGroups[i].Header.TableRows.Count;
				rowsTableGroupFooter += ((Table)ParentElement).TableGroups[i].Footer.TableRows.Count;				
			}

			rowsAccount = rowsDetails + rowsHeader + rowsFooter + rowsTableGroupHeader + rowsTableGroupFooter;
			return rowsAccount;		
		}

		
		/// <summary>
		/// Merge Cells for details, header, footer, tablegroup header and tablegroup footer
		/// </summary> 
		/// <param name="startIndex"></param> 
		/// <param name="endIndex"></param> 
		private void MergeCells(int startIndex, int endIndex)
		{
			// The outer array holds one slot per row. Rows whose TableCells is null leave their
			// slot empty.
			int rowsAccount = GetRowsAccount();
			_MergedTableCells = new TableCell[rowsAccount][];

			// The sections must run in this order to match the undo methods. The last call also
			// pushes the finished array.
			MergeDetailsCells(startIndex, endIndex);
			MergeHeaderCells(startIndex, endIndex);
			MergeFooterCells(startIndex, endIndex);
			MergeTableGroupCells(startIndex, endIndex);
		}


		/// <summary>
		/// Merge cell for details
		/// </summary> 
		/// <param name="startIndex"></param> 
		/// <param name="endIndex"></param> 
		private void MergeDetailsCells(int startIndex, int endIndex)
		{
            // Each details row is collapsed in turn by MergeRowCells, which writes to the next
            // _MergedTableCells slot.
            int numberOfRowsDetails = 0;

            numberOfRowsDetails = ((Table)ParentElement).Details.TableRows.Count;

			if(numberOfRowsDetails > 0)
			{
				for(int i = 0; i < numberOfRowsDetails; i++)
				{
					TableRow tableRow = ((Table)ParentElement).Details.TableRows[i];
					MergeRowCells(startIndex, endIndex, tableRow);
				}					
			}	
		}


		/// <summary>
		/// Merge cell for header
		/// </summary> 
		/// <param name="startIndex"></param> 
		/// <param name="endIndex"></param> 	
		private void MergeHeaderCells(int startIndex, int endIndex)
		{
			// Header rows follow the details rows in the shared slot order.
			int numberOfRowsHeader = 0;
			numberOfRowsHeader = ((Table)ParentElement).Header.TableRows.Count;

			if(numberOfRowsHeader > 0)
			{
				for(int i = 0; i < numberOfRowsHeader; i++)
				{
					TableRow tableRow = ((Table)ParentElement).Header.TableRows[i];
					MergeRowCells(startIndex, endIndex, tableRow);
				}
			}		
		}


		/// <summary>
		/// Merge cell for footer
		/// </summary> 
		/// <param name="startIndex"></param> 
		/// <param name="endIndex"></param> 
		private void MergeFooterCells(int startIndex, int endIndex)
		{
			// Footer rows follow the header rows in the shared slot order.
			int numberOfRowsFooter = 0;
			numberOfRowsFooter = ((Table)ParentElement).Footer.TableRows.Count;

			if(numberOfRowsFooter > 0)
			{
				for(int i = 0; i < numberOfRowsFooter; i++)
				{
					TableRow tableRow = ((Table)ParentElement).Footer.TableRows[i];
					MergeRowCells(startIndex, endIndex, tableRow);
				}
			}		
		}


		/// <summary>
		/// Merge cell for table group
		/// </summary> 
		/// <param name="startIndex"></param> 
		/// <param name="endIndex"></param> 	
		private void MergeTableGroupCells(int startIndex, int endIndex)
		{
			// Group header rows and then group footer rows are merged for each group in turn.
			for(int i = 0; i < ((Table)ParentElement).TableGroups.Count; i++)
			{
				TableGroup tableGroup = ((Table)ParentElement).TableGroups[i];

				for(int j = 0; j < tableGroup.Header.TableRows.Count; j++) // Header table group rows
				{
					TableRow tableRow = tableGroup.Header.TableRows[j];
					MergeRowCells(startIndex, endIndex, tableRow);
				}

				for(int j = 0; j < tableGroup.Footer.TableRows.Count; j++) // Footer table group rows
				{
					TableRow tableRow = tableGroup.Footer.TableRows[j];
					MergeRowCells(startIndex, endIndex, tableRow);
				}
			}	

			// Pushed only here, after every section has been merged, then the fill position is
			// reset for the next merge.
			_MergedTableCellsStack.Push(_MergedTableCells);
			_RowIndexPush = 0;	
		}
			

		/// <summary>
		/// Merge cells in a row
		/// </summary> 
		/// <param name="startIndex"></param> 
		/// <param name="endIndex"></param> 
		/// <param name="tableRow"></param> 	
		private void MergeRowCells(int startIndex, int endIndex, TableRow tableRow)
		{
			// Rows with no cell list are skipped and take no slot.
			TableCells tableCells = tableRow.TableCells;
  
			if(tableCells != null)
			{
				// Holds every cell in the merge range, in order, including the first cell, which
				// stays in the row.
				TableCell[] mergedTableCells = new TableCell[endIndex-startIndex+1];
				int	_MergedTableCellCount = 0;
				bool isConcatenate = true;
				int count = 0;
				int indexCell = 0;

                // count is the column position where cell i ends, counted from 1. A cell is in
                // range when it ends between startIndex+1 and endIndex+1.
                for (int i = 0, l=tableCells.Count; i < l; i++)
				{
					TableCell tableCell = tableCells[i];
					count += tableCell.ColSpan;

					// For example, spans [2,1,1,1] with start 2 and end 3: cell 0 ends at 2
					// (outside), cell 1 ends at 3 (first), and cell 2 ends at 4 (last).
					if(count >= startIndex+1 && count <= endIndex+1)
					{
						// A cell in the range that spans several columns would overlap its
						// boundary, so the merge is refused.
						if(tableCell.ColSpan > 1)
							throw new RDLException("RDLEngine.RDLObjects.Table.MergedColumns");

						mergedTableCells[_MergedTableCellCount] = tableCell;
						_MergedTableCellCount++;

						// Cells with no report item are kept for undo but are left out of text
						// joining and index finding.
						if(tableCell.ReportItem == null) // If reportItem == null
						{
							if(count == endIndex+1)
								break;
							else
								continue;
						}
                        
						// The first cell in the range stays in the row. The later cells are folded
						// into it.
						if(count == startIndex+1)
						{					            
							// This is the number of extra columns covered by spans before this
							// cell. In the example, 2 - 1 = 1, so startIndex - indexCell is its
							// list position, and the removal loop below deletes endIndex -
							// startIndex cells after it.
							indexCell = startIndex - tableCells.IndexOf(tableCell);

							// Text is joined only when the first cell is a Textbox. Its span and
							// original Source are pushed on the row's MergedCellStack before any
							// change.
							if(tableCell.ReportItem.GetType().Name != "Textbox")
   							   isConcatenate = false;	
							else
							{
								tableRow.MergedCellStack.Push(tableCell.ColSpan);
								tableRow.MergedCellStack.Push(((Textbox)tableCell.ReportItem).Value.Source);								
							}
						}
	    					
						else if(isConcatenate == true && tableCell.ReportItem.GetType().Name == "Textbox" && ((Textbox)tableCell.ReportItem).Value.Source != null)
							((Textbox)tableCells[startIndex-indexCell].ReportItem).Value.SetSourceAndValidate(((Textbox)tableCells[startIndex-indexCell].ReportItem).Value.Source + " " + ((Textbox)tableCell.ReportItem).Value.Source);												
  					// Stops at the cell that ends exactly at the range end. A cell that ends past
  					// it without hitting the end spans the boundary and makes the merge throw.
  					if(count == endIndex+1)
						break;
					}
					else if(count > endIndex+1)
						throw new RDLException("RDLEngine.RDLObjects.Table.MergedColumns");
				}
				
				// Remove all cells to be merged except the 1st cell
				for(int k = startIndex+1; k < endIndex+1; k++)
				{
					((IInternalCollection<TableCell>)tableCells).RemoveAt(startIndex-indexCell+1);
				}

				// The row's saved cells take the next slot, so slot order follows visiting order.
				_MergedTableCells[_RowIndexPush] = mergedTableCells;
				_RowIndexPush++;
			}
		}
 
		/// <summary>
		/// Add Header Cell for columns
		/// </summary>
        /// <param name="index"></param> 
		/// <param name="numberOfRowsHead"></param> 
		private void AddHeaderCells(int index, int numberOfRowsHead)
		{
			// One cell is inserted or widened in each header row at the new column's position.
			if(numberOfRowsHead > 0)
			{
				for(int i = 0; i < numberOfRowsHead; i++)
				{
                    TableCells headerTableCells = ((Table)ParentElement).Header.TableRows[i].TableCells;
					AddRowCells(index, headerTableCells);
				}
			}		
		}

		/// <summary>
		/// Add Details Cell for columns
		/// </summary> 
		/// <param name="index"></param> 
		/// <param name="numberOfRowsDetails"></param> 
        private void AddDetailsCells(int index, int numberOfRowsDetails)
		{
			// One cell is inserted or widened in each details row at the new column's position.
			if(numberOfRowsDetails > 0)
			{
				for(int i = 0; i < numberOfRowsDetails; i++)
				{
					TableCells tableCells = ((Table)ParentElement).Details.TableRows[i].TableCells;
					AddRowCells(index, tableCells);
				}					
			}	
		}
		

		/// <summary>
		/// Add Footer Cell for columns
		/// </summary> 
        /// <param name="index"></param> 
		/// <param name="numberOfRowsFooter"></param> 
        private void AddFooterCells(int index, int numberOfRowsFooter)
		{
			// One cell is inserted or widened in each footer row at the new column's position.
			if(numberOfRowsFooter > 0)
			{
				for(int i = 0; i < numberOfRowsFooter; i++)
				{
					TableCells tableCells = ((Table)ParentElement).Footer.TableRows[i].TableCells;					
					AddRowCells(index, tableCells);
				}					
			}	
		}


		/// <summary>
		/// Add Group Cells for columns
		/// </summary> 
        /// <param name="index"></param> 
        private void AddTableGroupCells(int index)
		{
            int numberOfRowsHead = 0;
            int numberOfRowsFoot = 0;           
			
			// Covers both the header rows and the footer rows of every group.
			for(int i = 0; i < ((Table)ParentElement).TableGroups.Count; i++)
			{                                            
				numberOfRowsHead = ((Table)ParentElement).TableGroups[i].Header.TableRows.Count;		                
				numberOfRowsFoot = ((Table)ParentElement).TableGroups[i].Footer.TableRows.Count;		
								
				if(numberOfRowsHead > 0)
				{
					for(int j = 0; j < numberOfRowsHead; j++)
					{
						TableCells headTableCells = ((Table)ParentElement).TableGroups[i].Header.TableRows[j].TableCells;						
						AddRowCells(index, headTableCells);
					}			
				}

				if(numberOfRowsFoot > 0)
				{
					for(int j = 0; j < numberOfRowsFoot; j++)
					{
						TableCells footTableCells = ((Table)ParentElement).TableGroups[i].Footer.TableRows[j].TableCells;
						AddRowCells(index, footTableCells);
					}
				}					
			}						
		}

		/// <summary>
		///  Summary description for Add Row Cells .
		/// </summary> 
		/// <param name="index"></param> 
		/// <param name="tableCells"></param> 
		private void AddRowCells(int index, TableCells tableCells)
		{
			// A row with no cell list, or an empty one, gets no new cell.
			if(tableCells != null)
			{				
				int count = 0;
                for (int i = 0; i < tableCells.Count; i++)
				{
					// count is where cell i ends. For example, with spans [1,2,1]: index 1 ends
					// cell 0, so the new cell goes to position 1; index 2 falls inside cell 1, so
					// that cell's span grows to 3.
					count += tableCells[i].ColSpan;
					// Index 0 inserts at the front on the first pass. This branch has nothing to
					// do with the count.
					if(index == 0)  // Add cell at the beginning
					{					
						tableCells.Add(0);			
						break;
					}
						
					// The insertion point falls on a cell boundary, so a new cell is placed right
					// after the cell that ends there. An index equal to the total span appends at
					// the end.
					if(count == index)  // Add Cell
					{
						tableCells.Add(i+1);								
						break;
					}
					else if(count > index)
					{
						// The insertion point falls inside a spanning cell, so that cell widens to
						// cover the new column.
						tableCells[i].ColSpan += 1;
						break;
					}
				}						
			}
		}

		/// <summary>
		/// Remove Details Cells 
		/// </summary> 
		/// <param name="index"></param> 
		private void RemoveDetailsCells(int index)
		{			
			// Row numbers are passed so each record can find its row again. Non-group sections use
			// -1 for the group index.
			int	numberOfRowsDetails = 0;	

			numberOfRowsDetails = ((Table)ParentElement).Details.TableRows.Count;
			if(numberOfRowsDetails > 0)
			{
				for(int i = 0; i < numberOfRowsDetails; i++)
				{
					TableCells tableCells = ((Table)ParentElement).Details.TableRows[i].TableCells;
					RemoveRowCells(tableCells, index, i, "Details", -1);				
				}
			}
		}


		/// <summary>
		/// Remove Header Cells 
		/// </summary> 
		/// <param name="index"></param> 
		private void RemoveHeaderCells(int index)
		{					
			// Same as for details, with the section name "Header".
			int	numberOfRowsHead = 0;		

			numberOfRowsHead = ((Table)ParentElement).Header.TableRows.Count;
			if(numberOfRowsHead > 0)
			{

				for(int i = 0; i < numberOfRowsHead; i++)
				{
					TableCells tableCells = ((Table)ParentElement).Header.TableRows[i].TableCells;		
					RemoveRowCells(tableCells, index, i, "Header", -1);		
				}
			}
		}


		/// <summary>
		/// Remove Footer Cells 
		/// </summary> 
		/// <param name="index"></param> 
		private void RemoveFooterCells(int index)
		{			
			// Same as for details, with the section name "Footer".
			int	numberOfRowsFooter = 0;		

			numberOfRowsFooter = ((Table)ParentElement).Footer.TableRows.Count;
			if(numberOfRowsFooter > 0)
			{
				for(int i = 0; i < numberOfRowsFooter; i++)
				{
					TableCells tableCells = ((Table)ParentElement).Footer.TableRows[i].TableCells;
					RemoveRowCells(tableCells, index, i, "Footer", -1);				
				}
			}
		}


		/// <summary>
		/// Remove TableGroup Cells - headers and footers
		/// </summary> 
		/// <param name="index"></param> 
		private void RemoveTableGroupCells(int index)
		{
			// Records store the group index and the row number within that group's header or
			// footer.
			int numberOfRowsHead = 0;
			int numberOfRowsFoot = 0;


			for(int i = 0; i < ((Table)ParentElement).TableGroups.Count; i++)
			{
				numberOfRowsHead = ((Table)ParentElement).TableGroups[i].Header.TableRows.Count;
				numberOfRowsFoot = ((Table)ParentElement).TableGroups[i].Footer.TableRows.Count;

				if(numberOfRowsHead > 0)
				{
					for(int j = 0; j < numberOfRowsHead; j++)
					{
						TableCells tableCells =  ((Table)ParentElement).TableGroups[i].Header.TableRows[j].TableCells;
						RemoveRowCells(tableCells, index, j, "TableGroupHeader", i);
					}
				}

				if(numberOfRowsFoot > 0)
				{
					for(int j = 0; j < numberOfRowsFoot; j++)
					{
						TableCells tableCells = ((Table)ParentElement).TableGroups[i].Footer.TableRows[j].TableCells;
						RemoveRowCells(tableCells, index, j, "TableGroupFooter", i);
					}
				}				
			}
			
		}

		/// <summary>
		/// Remove Cell in a row
		/// </summary> 
		/// <param name="tableCells"></param> 
		/// <param name="index"></param> 
		/// <param name="rowIndex"></param> 	
		private void RemoveRowCells(TableCells tableCells, int index, int rowIndex, string from, int tableGroupIndex)
		{
			// Records go on the column that is being removed, into the array RemoveCells sized for
			// this.
			TableColumn tableColumn = this[index];			

			if(tableCells != null)
			{				
				int count = 0;

                for (int i = 0; i < tableCells.Count; i++)
				{
					// count is where cell i ends. A cell covers column index when it ends at or
					// after index+1.
					count += tableCells[i].ColSpan;
					// For example, with spans [2,1] and index 2: cell 1 ends at 3, so it is
					// removed and saved. With index 1, cell 0 ends at 2 but spans 2 columns, so
					// its span shrinks to 1.
					if(count == index+1) // Just remove a cell which has colSpan = 1
					{
						// A spanning cell that ends at this column loses one column instead of
						// being deleted. The record stores no cell and is flagged so undo widens
						// the cell again.
						if(tableCells[i].ColSpan > 1)
						{
							tableCells[i].ColSpan -= 1;

							RemovedCell removedCell = new RemovedCell(rowIndex, i, null, true, from, tableGroupIndex);
							tableColumn.RemovedCell[tableColumn.RemovedCellCount] = removedCell;
							tableColumn.RemovedCellCount++;
							break;
						}

						// The cell itself is saved with its list position, so undo can reinsert
						// this same object.
						RemovedCell rd = new RemovedCell(rowIndex , i, tableCells[i],false, from, tableGroupIndex);
						tableColumn.RemovedCell[tableColumn.RemovedCellCount] = rd; 
						tableColumn.RemovedCellCount++;

						((IInternalCollection<TableCell>)tableCells).RemoveAt(i);
						break;						
					}
					else if(count > index+1)
					{
						// The column lies inside a cell that continues past it, so the cell
						// shrinks by one and a span record is written.
						tableCells[i].ColSpan -= 1;

						RemovedCell removedCell = new RemovedCell(rowIndex, i, null, true, from, tableGroupIndex);
						tableColumn.RemovedCell[tableColumn.RemovedCellCount] = removedCell;
						tableColumn.RemovedCellCount++;

						break;
					}
				}			
			}
		}
	

		/// <summary>
		/// Builds an empty collection owned by Report.ReportForClone and lets DeepClone copy the
		/// columns into it.
		/// </summary>
		internal override object Clone(IReportLink parentLink)
		{
			TableColumns tableColumns = new TableColumns(Report.ReportForClone, parentLink);
			return base.DeepClone(tableColumns);            
		}
	}
}
