using System.Linq;
using TorriRa.RDL;

namespace TorriRa.UI.Controls.Internals
{
	/// <summary>
	/// this abstract class represents one implementation of the matrix's
	/// intersection cell that can display and modify the matrix data in certin way . 
	/// </summary>
	internal abstract class MatrixEditorIntersectionImpl
	{
        protected MatrixEditorIntersectionImpl(Matrix rdlMatrix, IMatrixEditorControl view, BusinessLayer.ICommandManager cmdMgr)
        {
			_rdlMatrix = rdlMatrix;
        	_view = view;
			_cmdMgr = cmdMgr;
        }

        /// <summary>
		/// get the current mode type of this matrix's intersection cell.
		/// </summary>
		public abstract MatrixEditorIntersectionType IntersectionType
		{
			get;
		}

	    /// <summary>
		/// set up the view's ValuesItemsSrc.
		/// (according to the definition of the Mode class)
		/// </summary>
		public abstract void SetupViewValuesItemSrc();

		/// <summary>
		/// clean up the view's ValuesItemsSrc
		/// (could be called before erasing some ItemsControls from
		/// the view.)
		/// </summary>
		public abstract void CleanupViewValuesItemsSrc();

		/// <summary>
		/// resfresh the view's values list after user has made interactions. 
		/// (according to the definition of the Mode class)
		/// </summary>
		public abstract void RefreshViewValuesList();

		/// <summary>
		/// add a new value to this matrix according to the nature of this
		/// mode class.
		/// </summary>
		/// <param name="dataField">the DataField value to be added to this matrix.
		/// if it is null, an empty matrix cell will be added.</param>
		public abstract void AddValue(Field dataField);

		/// <summary>
		/// move value contents from one row&amp;column to another according to
		/// the nature of this mode class.
		/// </summary>
		public abstract void MoveValue(MatrixEditorItemMoveType moveDirection, MatrixCell itemToMove);

		/// <summary>
		/// remove a value from the matrix.
		/// </summary>
		public abstract void RemoveValue(MatrixCell itemToRemove);

		/// <summary>
		/// Builds the implementation for the newly chosen layout mode; each subclass decides how to
		/// carry its values across.
		/// </summary>
		public abstract MatrixEditorIntersectionImpl CreateImplForNewIntersectionMode(MatrixEditorIntersectionType newIntersectionMode);

		protected Matrix RdlMatrix
		{
			get
			{
				return _rdlMatrix;
			}
		}

		protected IMatrixEditorControl View
		{
			get
			{
				return _view;
			}
		}

		protected BusinessLayer.ICommandManager CommandManager
		{
			get
			{
				return _cmdMgr;
			}
		}

		/// <summary>
		/// Picks the layout from the shape of the matrix. One row and one column goes by static
		/// grouping: static column grouping wins, then static row grouping, otherwise horizontal.
		/// One row with several columns is horizontal, several rows with one column is vertical,
		/// and several of both take the mixed mode from the horizontal class.
		/// </summary>
		public static MatrixEditorIntersectionImpl CreateImpl(
            Matrix rdlMatrix,
            IMatrixEditorControl view,
            BusinessLayer.ICommandManager cmdMgr)
		{
			MatrixEditorIntersectionImpl operationMode = null;

			int rowCount = rdlMatrix.MatrixRows.Count;
            int colCount = rdlMatrix.MatrixColumns.Count;

            if ( rowCount == 1 )
            {
                if ( colCount == 1 )
                {
                    bool hasStaticRowGroup = rdlMatrix.HasStaticRowGrouping();
                    bool hasStaticColGroup = rdlMatrix.HasStaticColumnGrouping();

                    // Column grouping is checked first, so a matrix with static grouping on both
                    // axes is laid out horizontally.
                    if ( hasStaticColGroup )
						operationMode = new MatrixEditorIntersectionHorizontalImpl(rdlMatrix, view, cmdMgr);
                    else if ( hasStaticRowGroup )
						operationMode = new MatrixEditorIntersectionVerticalImpl(rdlMatrix, view, cmdMgr);
                    else
						operationMode = new MatrixEditorIntersectionHorizontalImpl(rdlMatrix, view, cmdMgr);
                }
                else
					operationMode = new MatrixEditorIntersectionHorizontalImpl(rdlMatrix, view, cmdMgr);
            }
            else if ( colCount == 1 )
				operationMode = new MatrixEditorIntersectionVerticalImpl(rdlMatrix, view, cmdMgr);
            else
				operationMode = MatrixEditorIntersectionHorizontalImpl.CreateMixedModeImpl(rdlMatrix, view, cmdMgr);

            return operationMode;
		}


		private Matrix		_rdlMatrix;
		private IMatrixEditorControl	_view;
		private BusinessLayer.ICommandManager		_cmdMgr;
	}
}
