using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using static TorriRa.Sdk.Constants;

namespace TorriRa.UI.Controls.Internals
{
	internal class MatrixEditorIntersectionHorizontalImpl : MatrixEditorIntersectionImpl
	{
		private MatrixEditorIntersectionType _intersectionType;

		/// <summary>
		/// Mixed mode reuses the horizontal behaviour and differs only in the type it reports.
		/// </summary>
		public static MatrixEditorIntersectionImpl CreateMixedModeImpl(Matrix rdlMatrix, IMatrixEditorControl view, ICommandManager cmdMgr)
		{
			return new MatrixEditorIntersectionHorizontalImpl(rdlMatrix, view, cmdMgr, MatrixEditorIntersectionType.Mixed);
		}

		public MatrixEditorIntersectionHorizontalImpl(Matrix rdlMatrix, IMatrixEditorControl view, ICommandManager cmdMgr)
			: this(rdlMatrix, view, cmdMgr, MatrixEditorIntersectionType.Horizontal)
		{
		}

		private MatrixEditorIntersectionHorizontalImpl(Matrix rdlMatrix, IMatrixEditorControl view, ICommandManager cmdMgr, MatrixEditorIntersectionType intersectionType)
			: base(rdlMatrix, view, cmdMgr)
		{
			_intersectionType = intersectionType;
		}

		public override MatrixEditorIntersectionType IntersectionType
		{
			get { return _intersectionType; }
		}

		#region MatrixEditorIntersectionImpl overrides

		// Called when the Matrix Wizard is entered
		public override void SetupViewValuesItemSrc()
		{
			// Values are shown from the first row only, and the filter hides cells whose text is
			// empty, such as the spare cell kept when the last value is removed.
			DisposableListCollectionView dlcv = new DisposableListCollectionView(RdlMatrix.MatrixRows[0].MatrixCells);
			dlcv.Filter = new Predicate<object>(MatrixEditorUtils.IsNonEmptyTextMatrixCell);
			View.ValuesItemsSource = dlcv;
		}

		// Called when the Matrix Wizard is exited
		public override void CleanupViewValuesItemsSrc()
		{
			// The source is disposed only if it is the collection view created on setup. It is
			// cleared in all cases so the view no longer holds on to the matrix cells.
			DisposableListCollectionView dlcv = View.ValuesItemsSource as DisposableListCollectionView;
			if (dlcv != null)
			{
				dlcv.Dispose();
			}
			View.ValuesItemsSource = null;
		}

		// Called when a change that would impact what should be displayed in the Values list occurs
		public override void RefreshViewValuesList()
		{
			ICollectionView valuesCv = View.ValuesItemsSource as ICollectionView;
			if (valuesCv != null)
			{
				valuesCv.Refresh();
			}
		}

		// Called when the Matrix Wizard 'Add' button is pressed
		public override void AddValue(TorriRa.RDL.Field dataField)
		{
			int newColumnIdx = 0;
			MatrixCell nextMatrixCell = null;

			// get the next cell to put this data field on
			GetOrCreateNextIntersectionCell(RdlMatrix, CommandManager, out nextMatrixCell, out newColumnIdx);

			// Update the content of the matrix cell
			MatrixEditorUtils.SetMatrixIntersectionCellText(nextMatrixCell, dataField, CommandManager);

			// Update the column grouping of the matrix cell
			AddStaticColumnGrouping(RdlMatrix, newColumnIdx, dataField, CommandManager);

			// Refresh the list control
			RefreshViewValuesList();
		}

		// Called when the Matrix Wizard 'Up'/'Down' (or 'Beginning'/'End') buttons are pressed
		public override void MoveValue(MatrixEditorItemMoveType moveDirection, MatrixCell itemToMove)
		{
			switch (moveDirection)
			{
				case MatrixEditorItemMoveType.MoveUp:
					HandleMoveValueUp(itemToMove);
					break;
				case MatrixEditorItemMoveType.MoveDown:
					HandleMoveValueDown(itemToMove);
					break;
				case MatrixEditorItemMoveType.MoveToBeginning:
					HandleMoveValueToBeginning(itemToMove);
					break;
				case MatrixEditorItemMoveType.MoveToEnd:
					HandleMoveValueToEnd(itemToMove);
					break;
				default:
					break;
			}
		}

		// Called when the Matrix Wizard 'Remove' button is pressed
		public override void RemoveValue(MatrixCell itemToRemove)
		{
			MatrixCells cells = itemToRemove.ParentElement as MatrixCells;
			// The cell's position in its row is taken as the column index, which assumes one cell
			// per column in that row.
			int columnIdx = cells.IndexOf(itemToRemove);
			MatrixColumn columnToRemove = RdlMatrix.MatrixColumns[columnIdx];

			// The last remaining column is never removed, so the matrix keeps at least one column.
			// Instead its text, display name and header text are cleared in one composite command,
			// which is undone as a single step.
			if (RdlMatrix.MatrixColumns.Count > 1)
			{
				// remove the column
				IUndoableCommand cmd = Sdk.Commands.RemoveMatrixColumnCommand.CreateCommand(columnToRemove);
				if (cmd != null)
				{
					CommandManager.DoCommand(cmd);
				}
			}
			else
			{
				// NOTE: Leave the column/cell in place in case the user wants to put another field onto it.
				Textbox tb = itemToRemove.ReportItem as Textbox;
				if (tb != null)
				{
					CompositeCommand cc = new CompositeCommand(3);

					// Remove the text from the textbox
					cc.Add(TextChangeCommand.CreateCommand(tb, string.Empty));

					// reset the name back to the default name
					cc.Add(new DisplayNameChangeCommand(tb, tb.OwnerReport.DefaultName(IdentifiableKeyType.DisplayName, IdentifiableElementType.Textbox)));

					// remove text from the associated static column
					ColumnGrouping profGroup = RdlMatrix.GetStaticColumnGrouping();
					if (profGroup != null
						&& profGroup.StaticColumns.Count > columnIdx)
					{
						Textbox columnTextBox = profGroup.StaticColumns[columnIdx].ReportItem as Textbox;
						if (columnTextBox != null)
						{
							cc.Add(TextChangeCommand.CreateCommand(columnTextBox, string.Empty));
						}
					}
					CommandManager.DoCommand(cc);

					// remove any empty static cells from the column groupings
					// and any empty column groupings
					MatrixEditorUtils.RemoveEmptyColumnGroupings(RdlMatrix, CommandManager);

					// Refresh the list control
					RefreshViewValuesList();
				}
			}
		}

		// Called when the Matrix Wizard 'Insert Mode' checkbox state changes
		public override MatrixEditorIntersectionImpl CreateImplForNewIntersectionMode(MatrixEditorIntersectionType newIntersectionMode)
		{
			MatrixEditorIntersectionImpl newMatrixEditorIntersectionImpl = null;
			switch (newIntersectionMode)
			{
				case MatrixEditorIntersectionType.Vertical:
					{
						// make the intersection vertical
						MatrixEditorUtils.TransposeIntersection(RdlMatrix, CommandManager);
						newMatrixEditorIntersectionImpl = new MatrixEditorIntersectionVerticalImpl(RdlMatrix, View, CommandManager);
						break;
					}
				case MatrixEditorIntersectionType.Horizontal:
					{
						newMatrixEditorIntersectionImpl = new MatrixEditorIntersectionHorizontalImpl(RdlMatrix, View, CommandManager);
						break;
					}
				case MatrixEditorIntersectionType.Mixed:
					{
						// keep it as a horizontal intersection since user wants to do a mixed intersection
						newMatrixEditorIntersectionImpl = CreateMixedModeImpl(RdlMatrix, View, CommandManager);
						break;
					}
				default:
					{
						// don't do anything
						newMatrixEditorIntersectionImpl = this;
						break;
					}
			}
			return newMatrixEditorIntersectionImpl;
		}

		#endregion // MatrixEditorIntersectionImpl overrides

		#region Private Methods

		// Get the next column to put a value onto
		private static void GetOrCreateNextIntersectionCell(Matrix rdlMatrix, ICommandManager cmdMgr, out MatrixCell nextMatrixCell, out int columnIndexOfCell)
		{
			nextMatrixCell = null;
			columnIndexOfCell = -1;

			// The first row must exist before any cell in it can be indexed below, so an empty
			// matrix gets one row first.
			if (rdlMatrix.MatrixRows.Count <= 0)
			{
				// there are no rows, so add one
				cmdMgr.DoCommand(new InsertMatrixRowCommand(rdlMatrix, MatrixDefaults.RowSize, 0, InsertPosition.Before));
			}
			string colSize = MatrixDefaults.ColumnSize;
			Debug.Assert(rdlMatrix.MatrixRows.Count > 0, "There should be at least 1 row.");
			// A fresh matrix starts with one column whose first cell is empty; reusing it avoids
			// leaving a blank column in front of the first value. Any other shape appends a column
			// at index Count, after all existing columns.
			if (1 == rdlMatrix.MatrixColumns.Count
				&& MatrixEditorUtils.IsEmptyTextMatrixCell(rdlMatrix.MatrixRows[0].MatrixCells[0]))
			{
				// The empty cell should be used for the first item.
				columnIndexOfCell = 0;
			}
			else
			{
				// We need to insert a new cell at the end.
				columnIndexOfCell = rdlMatrix.MatrixColumns.Count;
				cmdMgr.DoCommand(new InsertMatrixColumnCommand(rdlMatrix, colSize, columnIndexOfCell, InsertPosition.Before));
			}
			nextMatrixCell = rdlMatrix.MatrixRows[0].MatrixCells[columnIndexOfCell];
			Debug.Assert(nextMatrixCell != null);
		}

		// Add a static column grouping for the new textbox
		private static void AddStaticColumnGrouping(Matrix rdlMatrix, int columnIndex, TorriRa.RDL.Field dataField, ICommandManager cmdMgr)
		{
			// Update the static column grouping of the matrix cell
			bool tookOverEmptyGrouping = false;
			ColumnGrouping colGrouping = rdlMatrix.GetStaticColumnGrouping();
			if (colGrouping == null)
			{
				cmdMgr.DoCommand(new InsertStaticColumnGroupingCommand(rdlMatrix, MatrixDefaults.RowSize, rdlMatrix.ColumnGroupings.Count, InsertPosition.Before));
				colGrouping = rdlMatrix.GetStaticColumnGrouping();
				tookOverEmptyGrouping = true;
			}
			// columnIndex is expected to match the header position of the value column added by
			// AddValue.
			MatrixEditorUtils.SetStaticGroupText(colGrouping.StaticColumns[columnIndex], dataField, cmdMgr);

			if (tookOverEmptyGrouping)
			{
				// Rearrange the columnGroupings if we changing this empty static column grouping into one that has a value in it.
				MatrixEditorUtils.RemoveEmptyColumnGroupings(rdlMatrix, cmdMgr);
			}
		}

		private void HandleMoveValueUp(MatrixCell itemToMove)
		{
			MatrixCells cells = itemToMove.ParentElement as MatrixCells;
			int itemIndex = cells.IndexOf(itemToMove);
			Debug.Assert(itemIndex > -1);
			if (itemIndex > 0)
			{
				MoveValueCore(itemToMove, itemIndex, itemIndex - 1);
			}
		}

		private void HandleMoveValueDown(MatrixCell itemToMove)
		{
			MatrixCells cells = itemToMove.ParentElement as MatrixCells;
			int itemIndex = cells.IndexOf(itemToMove);
			int maxIndex = cells.Count - 1;
			// The assert fires whenever Down is applied to the last item, although the guard that
			// follows still makes that case a no-op.
			Debug.Assert(itemIndex < maxIndex);
			if (itemIndex < maxIndex)
			{
				MoveValueCore(itemToMove, itemIndex, itemIndex + 1);
			}
		}

		private void HandleMoveValueToBeginning(MatrixCell itemToMove)
		{
			MatrixCells cells = itemToMove.ParentElement as MatrixCells;
			int itemIndex = cells.IndexOf(itemToMove);
			// The assert fires for an item that is already first, and the guard that follows turns
			// it into a no-op.
			Debug.Assert(itemIndex > 0);
			if (itemIndex > 0)
			{
				MoveValueCore(itemToMove, itemIndex, 0);
			}
		}

		private void HandleMoveValueToEnd(MatrixCell itemToMove)
		{
			MatrixCells cells = itemToMove.ParentElement as MatrixCells;
			int itemIndex = cells.IndexOf(itemToMove);
			int maxIndex = cells.Count - 1;
			Debug.Assert(itemIndex < maxIndex);
			if (itemIndex < maxIndex)
			{
				MoveValueCore(itemToMove, itemIndex, maxIndex);
			}
		}

		// move a column within the a matrix from the currIdx to the endIdx
		private void MoveValueCore(MatrixCell itemToMove, int currIdx, int endIdx)
		{
			// Moving is done as remove plus re-insert of the same column object, wrapped in one
			// command so undo restores the original order in a single step. The target index is
			// read after the removal, so moving from 1 to 3 in four columns puts the column last.
			CompositeCommand cc = new CompositeCommand(2);
			MatrixColumn columnToMove = RdlMatrix.MatrixColumns[currIdx];

			// remove the column
			cc.Add(Sdk.Commands.RemoveMatrixColumnCommand.CreateCommand(columnToMove));

			// re-add the column at the specified position
			cc.Add(new InsertMatrixColumnCommand(RdlMatrix, columnToMove, endIdx, InsertPosition.Before));

			// do the command
			CommandManager.DoCommand(cc);

			// Refresh the list control
			RefreshViewValuesList();
		}

		#endregion // Private Methods
	}
}
