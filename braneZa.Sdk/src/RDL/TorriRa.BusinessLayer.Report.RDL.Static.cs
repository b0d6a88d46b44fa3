/*
 * RDLTableArgs carries a column count and a column width used to set up a table, and RDLArgs is
 * its empty base.
 */
namespace TorriRa.RDL
{
	#region CLASS_RDLArgs
	public class RDLArgs
	{
	  #region CONSTRUCTOR
		public RDLArgs()
		{
		}
	  #endregion
	}
	#endregion
	
	#region CLASS_RDLTableArgs
	public sealed class RDLTableArgs : RDLArgs
	{
		private int		_NumberOfColumns;
		private RDLSize	_ColumnWidth;
		
		
		#region CONSTRUCTOR
		public RDLTableArgs(int numberOfColumns, RDLSize	columnWidth)
		{
			_NumberOfColumns = numberOfColumns;
			// The width is rebuilt from its string form with a null report, so the stored RDLSize
			// is a new instance and not the caller's.
			_ColumnWidth = new RDLSize(null, columnWidth.ToString());
		}
		
		public RDLTableArgs(int numberOfColumns, string columnWidth)
		{
			_NumberOfColumns = numberOfColumns;
			_ColumnWidth = new RDLSize(null, columnWidth);
		}
		#endregion CONSTRUCTOR

		#region PROPERTIES
		public int	NumberOfColumns
		{ 
			get { return _NumberOfColumns; }
			
			set { _NumberOfColumns = value; }
		}
		public RDLSize	ColumnWidth
		{ 
			get { return _ColumnWidth; }
		}

		#endregion PROPERTIES
	}
	#endregion // CLASS_TaBLEARGS
}			
