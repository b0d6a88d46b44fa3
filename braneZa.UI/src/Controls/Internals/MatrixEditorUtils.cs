#region Using Directives
// Base
using System;

// Local
using TorriRa.RDL;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using static TorriRa.Sdk.Constants;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
#endregion

namespace TorriRa.UI.Controls.Internals
{
	/// <summary>
	/// Answers questions about a report matrix's row and column groupings and cells, and edits the
	/// matrix through undoable commands handed to an ICommandManager. The checks work on groupings
	/// and cells that hold one report item, and judge a text box empty when its value source is
	/// null or empty. The editing methods set header and intersection text from a data field, drop
	/// groupings whose text box is empty, and transpose a matrix that has a single row or a single
	/// column of data cells. Transposing runs its steps in a fixed order: check support, make the
	/// cells square, swap cells, then trim extra groupings, columns and rows. Every change goes
	/// through DoCommand, and a null command from a factory is skipped rather than run.
	/// </summary>
	internal static class MatrixEditorUtils
	{
		#region Public methods

		/// <summary>
		/// True only for a non-null ColumnGrouping that is dynamic; any other object, including a
		/// RowGrouping, gives false.
		/// </summary>
		public static bool IsDynamicColumnGrouping(object obj)
		{
			ColumnGrouping columnGrouping = obj as ColumnGrouping;
			return (columnGrouping != null) && columnGrouping.IsDynamicGrouping();
		}

		/// <summary>
		/// Once the type check passes, the cast below cannot fail. A dynamic grouping whose report
		/// item is not a Textbox gives false.
		/// </summary>
		public static bool IsNonEmptyTextDynamicColumnGrouping(object obj)
		{
			if (!IsDynamicColumnGrouping(obj))
			{
				return false;
			}

			ColumnGrouping dcg = (ColumnGrouping)obj;
			return IsContainingNonEmptyTextBox(dcg.DynamicColumns);
		}

		/// <summary>
		/// Unlike the object overloads, this one takes a typed grouping and does not check for
		/// null.
		/// </summary>
		public static bool IsEmptyTextDynamicColumnGrouping(ColumnGrouping columnGrouping)
		{
			return columnGrouping.IsDynamicGrouping() && IsContainingEmptyTextBox(columnGrouping.DynamicColumns);
		}

		/// <summary>
		/// A static grouping counts as empty only when it has exactly one static column and that
		/// column holds an empty text box; with two or more columns it is kept.
		/// </summary>
		public static bool IsEmptyTextStaticColumnGrouping(ColumnGrouping columnGrouping)
		{
			if (!columnGrouping.IsStaticGrouping())
			{
				return false;
			}
			if (columnGrouping.StaticColumns.Count != 1)
			{
				return false;
			}
			return IsContainingEmptyTextBox(columnGrouping.StaticColumns[0]);
		}

		public static bool IsDynamicRowGrouping(object obj)
		{
			RowGrouping rowGrouping = obj as RowGrouping;
			return (rowGrouping != null) && rowGrouping.IsDynamicGrouping();
		}

		/// <summary>
		/// Same rule as the column version, applied to the grouping's DynamicRows header.
		/// </summary>
		public static bool IsNonEmptyTextDynamicRowGrouping(object obj)
		{
			if (!IsDynamicRowGrouping(obj))
			{
				return false;
			}

			RowGrouping dcg = (RowGrouping)obj;
			return IsContainingNonEmptyTextBox(dcg.DynamicRows);
		}

        public static bool IsEmptyTextDynamicRowGrouping(RowGrouping rowGrouping)
		{
			return rowGrouping.IsDynamicGrouping() && IsContainingEmptyTextBox(rowGrouping.DynamicRows);
		}

		/// <summary>
		/// Mirrors IsEmptyTextStaticColumnGrouping for rows: a static grouping with one empty row
		/// header is treated as removable.
		/// </summary>
		public static bool IsUnNeededStaticRowGrouping(RowGrouping rowGrouping)
		{
			if (!rowGrouping.IsStaticGrouping())
			{
				return false;
			}
			if (rowGrouping.StaticRows.Count != 1)
			{
				return false;
			}
			return IsContainingEmptyTextBox(rowGrouping.StaticRows[0]);   // By design, this method only supports checking only one text box in a row grouping
		}

		/// <summary>
		/// Gives false, not true, when the cell holds something other than a Textbox.
		/// </summary>
		public static bool IsEmptyTextMatrixCell(MatrixCell cell)
		{
			return IsContainingEmptyTextBox(cell);
		}

		/// <summary>
		/// Accepts any object so it can be used as a filter; a null or non-cell object gives false.
		/// </summary>
		public static bool IsNonEmptyTextMatrixCell(object obj)
		{
			MatrixCell cell = obj as MatrixCell;
			if (cell == null)
			{
				return false;
			}
			return IsContainingNonEmptyTextBox(cell);
		}

		/// <summary>
		/// Scans from the last index down, so the highest index of a dynamic grouping is returned;
		/// the last grouping is taken as the innermost. Gives -1 for an empty collection or one
		/// with no dynamic grouping.
		/// </summary>
		public static int GetInnerMostDynamicColumnGroupingIndex(ColumnGroupings cgColl)
		{
			for (int i = cgColl.Count - 1; i >= 0; --i)
			{
				if (cgColl[i].IsDynamicGrouping())
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Row counterpart of the column search: three groupings with only index 1 dynamic give 1.
		/// </summary>
		public static int GetInnerMostDynamicRowGroupingIndex(RowGroupings rgColl)
		{
			for (int i = rgColl.Count - 1; i >= 0; --i)
			{
				if (rgColl[i].IsDynamicGrouping())
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// The outputs are reset first so a failed search leaves null and -1. The predicate matches
		/// non-null dynamic groupings whose header text box is empty, and the return value is true
		/// whenever SearchInList reports a non-negative index.
		/// </summary>
		public static bool FindOuterMostEmptyTextDynamicColumnGrouping(ColumnGroupings columnGroupings,
			out ColumnGrouping outerMostEmptyDynamicColumnGrouping,
			out int outerMostEmptyDynamicColumnGroupingIndex)
		{
			outerMostEmptyDynamicColumnGrouping = null;
			outerMostEmptyDynamicColumnGroupingIndex = -1;

			Predicate<ColumnGrouping> callback = delegate(ColumnGrouping columnGrouping)
			{
				return (columnGrouping != null) && columnGrouping.IsDynamicGrouping()
					&& MatrixEditorUtils.IsContainingEmptyTextBox(columnGrouping.DynamicColumns);
			};

			CollectionsUtil.SearchInList<ColumnGrouping>(
				columnGroupings, callback, true, out outerMostEmptyDynamicColumnGrouping,
				out outerMostEmptyDynamicColumnGroupingIndex);

			return (outerMostEmptyDynamicColumnGroupingIndex >= 0);
		}

		/// <summary>
		/// Row counterpart of the column search, using the same predicate shape on DynamicRows.
		/// </summary>
		public static bool FindOuterMostEmptyTextDynamicRowGrouping(RowGroupings rowGroupings,
			out RowGrouping outerMostEmptyDynamicRowGrouping,
			out int outerMostEmptyDynamicRowGroupingIndex)
		{
			outerMostEmptyDynamicRowGrouping = null;
			outerMostEmptyDynamicRowGroupingIndex = -1;

			Predicate<RowGrouping> callback = delegate(RowGrouping rowGrouping)
			{
				return (rowGrouping != null) && rowGrouping.IsDynamicGrouping()
					&& MatrixEditorUtils.IsContainingEmptyTextBox(rowGrouping.DynamicRows);
			};

			CollectionsUtil.SearchInList<RowGrouping>(
				rowGroupings, callback, true, out outerMostEmptyDynamicRowGrouping,
				out outerMostEmptyDynamicRowGroupingIndex);

			return (outerMostEmptyDynamicRowGroupingIndex >= 0);
		}

		/// <summary>
		/// The new text is the default field expression built by RDLUtil for this field and text
		/// box. Cells holding something other than a Textbox are left unchanged.
		/// </summary>
		public static void SetMatrixIntersectionCellText(MatrixCell matrixCell, Field dataField, ICommandManager cmdMgr)
		{
			Textbox textbox = matrixCell.ReportItem as Textbox;
			if (textbox != null)
			{
				IUndoableCommand cmd = TextChangeCommand.CreateCommand(textbox, RDLUtil.GetDefaultFieldExpression(dataField, textbox));
				if (cmd != null)
				{
					cmdMgr.DoCommand(cmd);
				}
			}
		}

		/// <summary>
		/// Unlike the intersection cell, the header text is set to the field's bare name, not an
		/// expression.
		/// </summary>
		public static void SetStaticGroupText<StaticGroupType>(StaticGroupType staticGroup, Field dataField, ICommandManager cmdMgr) where StaticGroupType : RDLOneItemContainer
		{
			Textbox textbox = staticGroup.ReportItem as Textbox;
			if (textbox != null)
			{
				IUndoableCommand cmd = TextChangeCommand.CreateCommand(textbox, dataField.Name);
				if (cmd != null)
				{
					cmdMgr.DoCommand(cmd);
				}
			}
		}

		/// <summary>
		/// With one grouping or none there is nothing to trim. Walking from the end down keeps
		/// lower indexes valid after a removal, and the Count &gt; 1 test stops once one grouping
		/// is left, so the matrix always keeps at least one row grouping.
		/// </summary>
		public static void RemoveEmptyRowGroupings(Matrix rdlMatrix, ICommandManager cmdMgr)
		{
			if (rdlMatrix.RowGroupings.Count <= 1)
			{
				return;
			}

			for (int i = rdlMatrix.RowGroupings.Count - 1; i >= 0 && rdlMatrix.RowGroupings.Count > 1; --i)
			{
				if (IsEmptyTextDynamicRowGrouping(rdlMatrix.RowGroupings[i])
					|| IsUnNeededStaticRowGrouping(rdlMatrix.RowGroupings[i]))
				{
					IUndoableCommand cmd = RemoveRowGroupingCommand.CreateCommand(rdlMatrix.RowGroupings[i]);
					if (cmd != null)
					{
						cmdMgr.DoCommand(cmd);
					}
				}
			}
		}

		/// <summary>
		/// Same walk as the row version: for four groupings whose last three are empty, indexes 3,
		/// 2 and 1 are removed and index 0 stays even if it is empty too.
		/// </summary>
		public static void RemoveEmptyColumnGroupings(Matrix rdlMatrix, ICommandManager cmdMgr)
		{
			if (rdlMatrix.ColumnGroupings.Count <= 1)
			{
				return;
			}

			for (int i = rdlMatrix.ColumnGroupings.Count - 1; i >= 0 && rdlMatrix.ColumnGroupings.Count > 1; --i)
			{
				if (IsEmptyTextDynamicColumnGrouping(rdlMatrix.ColumnGroupings[i])
					|| IsEmptyTextStaticColumnGrouping(rdlMatrix.ColumnGroupings[i]))
				{
					IUndoableCommand cmd = RemoveColumnGroupingCommand.CreateCommand(rdlMatrix.ColumnGroupings[i]);
					if (cmd != null)
					{
                        cmdMgr.DoCommand(cmd);
					}
				}
			}
		}

		/// <summary>
		/// Convenience overload that discards the reason text.
		/// </summary>
		public static bool IsTransposeIntersectionSupported(Matrix rdlMatrix)
		{
			string notSupportedReason = null;
			return IsTransposeIntersectionSupported(rdlMatrix, out notSupportedReason);
		}

		/// <summary>
		/// The reason is null whenever the result is true.
		/// </summary>
		public static bool IsTransposeIntersectionSupported(Matrix rdlMatrix, out string notSupportedReason)
		{
			notSupportedReason = null;

			int numRows = rdlMatrix.MatrixRows.Count;
			int numCols = rdlMatrix.MatrixColumns.Count;

			// If I can detect there are cells that I don't user to see, don't do anything.
			// This is for the meantime, need more thought
			if (numRows > 1 && numCols > 1)
			{
				// Only a matrix with a single row or a single column of data cells is handled, for
				// example 3×1 or 1×4, never 2×2.
				notSupportedReason = "Transposing matrix with multiple rows and columns is not supported yet.";
				return false;
			}

			RowGrouping staticRowGrouping;
			int staticRowGroupingIndex;
			bool hasStaticRowGrouping = rdlMatrix.RowGroupings.FindStaticRowGrouping(
				out staticRowGrouping, out staticRowGroupingIndex);
			ColumnGrouping staticColumnGrouping;
			int staticColumnGroupingIndex;
			bool hasStaticColumnGrouping = rdlMatrix.ColumnGroupings.FindStaticColumnGrouping(
				out staticColumnGrouping, out staticColumnGroupingIndex);

			// If the static grouping is not the innermost, not supported
			if (hasStaticRowGrouping && !hasStaticColumnGrouping)
			{
				if (staticRowGroupingIndex != rdlMatrix.RowGroupings.Count - 1)
				{
					notSupportedReason = "Transposing matrix with non-inner-most static row grouping is not supported yet";
					return false;
				}
			}
			else if (!hasStaticRowGrouping && hasStaticColumnGrouping)
			{
				if (staticColumnGroupingIndex != rdlMatrix.ColumnGroupings.Count - 1)
				{
					notSupportedReason = "Transposing matrix with non-inner-most static column grouping is not supported yet";
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Throws NotSupportedException with the reason appended, so callers that want no exception
		/// should call IsTransposeIntersectionSupported first.
		/// </summary>
		public static void TransposeIntersection(Matrix rdlMatrix, ICommandManager cmdMgr)
		{
			string notSupportedReason = null;
			if (!IsTransposeIntersectionSupported(rdlMatrix, out notSupportedReason))
			{
				throw new NotSupportedException("TranspoeIntersection() is not supported: " + notSupportedReason);
			}

			TransposeIntersectionCore(rdlMatrix, cmdMgr);
		}
		#endregion

		#region Private methods
		
		private static bool IsContainingNonEmptyTextBox(RDLOneItemContainer container)
		{
			Textbox textbox = container.ReportItem as Textbox;
			return (textbox != null) && !IsEmptyTextBox(textbox);
		}

		private static bool IsContainingEmptyTextBox(RDLOneItemContainer container)
		{
			Textbox textbox = container.ReportItem as Textbox;
			return (textbox != null) && IsEmptyTextBox(textbox);
		}

		private static bool IsEmptyTextBox(Textbox textbox)
		{
			return string.IsNullOrEmpty(textbox.Value.Source);
		}

		/// <summary>
		/// Relies on the support check in TransposeIntersection, so one of the two counts is at
		/// most one.
		/// </summary>
		private static void TransposeIntersectionCore(Matrix rdlMatrix, ICommandManager cmdMgr)
		{
			// So we don't have to deal with the pain of which one is columns and which one is rows, count is the one bigger between columns and rows
			int count;
			int otherCount;
			bool addingRow;
			// On a tie, rows are added, which for a 1×1 matrix adds none.
			if (rdlMatrix.MatrixColumns.Count >= rdlMatrix.MatrixRows.Count)
			{
				count = rdlMatrix.MatrixColumns.Count;
				otherCount = rdlMatrix.MatrixRows.Count;
				addingRow = true;
			}
			else
			{
				count = rdlMatrix.MatrixRows.Count;
				otherCount = rdlMatrix.MatrixColumns.Count;
				addingRow = false;
			}

			bool hasStaticColumnGrouping = rdlMatrix.HasStaticColumnGrouping();
			bool hasStaticRowGrouping = rdlMatrix.HasStaticRowGrouping();

			// When only one side has a static grouping, a matching static grouping is added on the
			// other side at the innermost place, sized from the last grouping there, so both sides
			// have a header to swap.
			if (hasStaticColumnGrouping && !hasStaticRowGrouping)
			{
				AddStaticRowGroupingAtInnerMostPosition(rdlMatrix, cmdMgr, rdlMatrix.RowGroupings[rdlMatrix.RowGroupings.Count - 1].Width.ToString());
			}
			if (hasStaticRowGrouping && !hasStaticColumnGrouping)
			{
				AddStaticColumnGroupingAtInnerMostPosition(rdlMatrix, cmdMgr, rdlMatrix.ColumnGroupings[rdlMatrix.ColumnGroupings.Count - 1].Height.ToString());
			}

			// Add the missing columns or rows
			if (addingRow)
			{
				string defaultHeight = rdlMatrix.MatrixRows[0].Height.ToString();
				while (rdlMatrix.MatrixRows.Count < count)
				{
					AddRowToBottom(rdlMatrix, cmdMgr, defaultHeight);
				}
			}
			else
			{
				string defaultWidth = rdlMatrix.MatrixColumns[0].Width.ToString();
				while (rdlMatrix.MatrixColumns.Count < count)
				{
					AddColumnToRight(rdlMatrix, cmdMgr, defaultWidth);
				}
			}

			// Swaps are only valid on the square grid, so they must come after padding and before
			// trimming.
			SwapCellsForTranspose(rdlMatrix, cmdMgr);

			// Delete extras
			if (!hasStaticColumnGrouping)
			{
				if (rdlMatrix.RowGroupings.Count <= 1)
				{
					AddDynamicRowGroupingAtOuterMostPosition(rdlMatrix, cmdMgr, MatrixDefaults.ColumnSize);
				}

				RowGrouping staticRowGrouping = rdlMatrix.GetStaticRowGrouping();
				if (staticRowGrouping != null)
				{
					RemoveRowGrouping(staticRowGrouping, cmdMgr);
				}
			}
			// Column counterpart of the step above, keeping at least one column grouping.
			if (!hasStaticRowGrouping)
			{
				if (rdlMatrix.ColumnGroupings.Count <= 1)
				{
					AddDynamicColumnGroupingAtOuterMostPosition(rdlMatrix, cmdMgr, MatrixDefaults.RowSize);
				}

				ColumnGrouping staticColumnGrouping = rdlMatrix.GetStaticColumnGrouping();
				if (staticColumnGrouping != null)
				{
					RemoveColumnGrouping(staticColumnGrouping, cmdMgr);
				}
			}

			// Removes from the end down to otherCount: a 3×3 grid from a 1×3 start has columns 2
			// and 1 removed, leaving 3 rows and 1 column.
			if (addingRow)
			{
				for (int i = rdlMatrix.MatrixColumns.Count; i > otherCount; --i)
				{
					RemoveColumn(rdlMatrix.MatrixColumns[i - 1], cmdMgr);
				}
			}
			else
			{
				for (int i = rdlMatrix.MatrixRows.Count; i > otherCount; --i)
				{
					RemoveRow(rdlMatrix.MatrixRows[i - 1], cmdMgr);
				}
			}

			// Clears groupings with empty header text left by the earlier steps, keeping one in
			// each direction.
			RemoveEmptyColumnGroupings(rdlMatrix, cmdMgr);
			RemoveEmptyRowGroupings(rdlMatrix, cmdMgr);
		}

		/// <summary>
		/// Index Count with InsertPosition.Before places the new grouping after all existing ones,
		/// which is the innermost place.
		/// </summary>
		private static void AddStaticRowGroupingAtInnerMostPosition(Matrix rdlMatrix, ICommandManager cmdMgr, string width)
		{
			IUndoableCommand cmd = new InsertStaticRowGroupingCommand(rdlMatrix, width, rdlMatrix.RowGroupings.Count, InsertPosition.Before);
			cmdMgr.DoCommand(cmd);
		}

		private static void AddStaticColumnGroupingAtInnerMostPosition(Matrix rdlMatrix, ICommandManager cmdMgr, string height)
		{
			IUndoableCommand cmd = new InsertStaticColumnGroupingCommand(rdlMatrix, height, rdlMatrix.ColumnGroupings.Count, InsertPosition.Before);
			cmdMgr.DoCommand(cmd);
		}

		/// <summary>
		/// Index 0 with InsertPosition.Before places the new grouping before all others, with an
		/// empty Variant grouping expression.
		/// </summary>
		private static void AddDynamicRowGroupingAtOuterMostPosition(Matrix rdlMatrix, ICommandManager cmdMgr, string width)
		{
			IUndoableCommand cmd = new InsertDynamicRowGroupingCommand(rdlMatrix, ExpressionFactory.CreateExpression(String.Empty, ExpressionType.Variant), width, 0, InsertPosition.Before);
			cmdMgr.DoCommand(cmd);
		}

		private static void AddDynamicColumnGroupingAtOuterMostPosition(Matrix rdlMatrix, ICommandManager cmdMgr, string height)
		{
			IUndoableCommand cmd = new InsertDynamicColumnGroupingCommand(rdlMatrix, ExpressionFactory.CreateExpression(String.Empty, ExpressionType.Variant), height, 0, InsertPosition.Before);
			cmdMgr.DoCommand(cmd);
		}

		/// <summary>
		/// Inserting before index Count appends the row at the bottom.
		/// </summary>
		private static void AddRowToBottom(Matrix rdlMatrix, ICommandManager cmdMgr, string height)
		{
			IUndoableCommand cmd = new InsertMatrixRowCommand(rdlMatrix, height, rdlMatrix.MatrixRows.Count, InsertPosition.Before);
			cmdMgr.DoCommand(cmd);
		}

		private static void AddColumnToRight(Matrix rdlMatrix, ICommandManager cmdMgr, string width)
		{
			IUndoableCommand cmd = new InsertMatrixColumnCommand(rdlMatrix, width, rdlMatrix.MatrixColumns.Count, InsertPosition.Before);
			cmdMgr.DoCommand(cmd);
		}

		/// <summary>
		/// The removal helpers below share the rule of skipping a null command.
		/// </summary>
		private static void RemoveColumn(MatrixColumn columnToRemove, ICommandManager cmdMgr)
		{
			IUndoableCommand cmd = RemoveMatrixColumnCommand.CreateCommand(columnToRemove);
			if (cmd != null)
			{
				cmdMgr.DoCommand(cmd);
			}
		}

		private static void RemoveRow(MatrixRow rowToRemove, ICommandManager cmdMgr)
		{
			IUndoableCommand cmd = RemoveMatrixRowCommand.CreateCommand(rowToRemove);
			if (cmd != null)
			{
				cmdMgr.DoCommand(cmd);
			}
		}

		private static void RemoveRowGrouping(RowGrouping rowGroupingToRemove, ICommandManager cmdMgr)
		{
			IUndoableCommand cmd = RemoveRowGroupingCommand.CreateCommand(rowGroupingToRemove);
			if (cmd != null)
			{
				cmdMgr.DoCommand(cmd);
			}
		}

		private static void RemoveColumnGrouping(ColumnGrouping columnGroupingToRemove, ICommandManager cmdMgr)
		{
			IUndoableCommand cmd = RemoveColumnGroupingCommand.CreateCommand(columnGroupingToRemove);
			if (cmd != null)
			{
				cmdMgr.DoCommand(cmd);
			}
		}

		/// <summary>
		/// The intersection cells are swapped first, then the static header cells; either step may
		/// produce no command.
		/// </summary>
		private static void SwapCellsForTranspose(Matrix rdlMatrix, ICommandManager cmdMgr)
		{
			IUndoableCommand cmd = CreateSwapIntersectionCellsCmdForTranspose(rdlMatrix);
			if (cmd != null)
			{
				cmdMgr.DoCommand(cmd);
			}

			cmd = CreateSwapStaticGroupingCellsCmdForTranspose(rdlMatrix);
			if (cmd != null)
			{
				cmdMgr.DoCommand(cmd);
			}
		}

		/// <summary>
		/// Requires a square grid, so the column count also stands for the row count. swapCount is
		/// the number of cell pairs above the diagonal, (n² − n) / 2: 1 for n = 1 gives 0 and no
		/// command, 2 gives 1, 3 gives 3.
		/// </summary>
		private static IUndoableCommand CreateSwapIntersectionCellsCmdForTranspose(Matrix rdlMatrix)
		{
			// NOTE: It is odd that we are using matrix's MatrixCells()[i] all over the place assuming it is sorted according
			// to rows.
			int count = rdlMatrix.MatrixColumns.Count;
			int swapCount = (count * count - count) / 2;
			if (swapCount <= 0)
			{
				return null;
			}

			// With one pair, the lone command is returned directly rather than wrapped.
			if (swapCount == 1)
			{
				return new MatrixSwapIntersectionCellsCommand(rdlMatrix, rdlMatrix.MatrixRows[0].MatrixCells[1], rdlMatrix.MatrixRows[1].MatrixCells[0]);
			}

			// This condition is an easy meet normally since by default matrix has 1:1 columns:rows
			CompositeCommand compCmd = new CompositeCommand(swapCount);
			// Each pair (i, j) with j > i is swapped with (j, i); for n = 3 the pairs are (0,1),
			// (0,2) and (1,2), one command each, grouped into one composite command.
			for (int i = 0; i < count - 1; ++i)
			{
				for (int j = i + 1; j < count; ++j)
				{
					compCmd.Add(new MatrixSwapIntersectionCellsCommand(rdlMatrix, rdlMatrix.MatrixRows[i].MatrixCells[j], rdlMatrix.MatrixRows[j].MatrixCells[i]));
				}
			}

			return compCmd;
		}

		/// <summary>
		/// After the additions in TransposeIntersectionCore both static groupings exist whenever
		/// either one did, so this returns null only when neither existed.
		/// </summary>
		private static IUndoableCommand CreateSwapStaticGroupingCellsCmdForTranspose(Matrix rdlMatrix)
		{
			if (rdlMatrix.HasStaticColumnGrouping() && rdlMatrix.HasStaticRowGrouping())
			{
				return new MatrixSwapStaticRowAndStaticColumnCellsCommand(rdlMatrix);
			}

			return null;
		}
		#endregion
	}
}
