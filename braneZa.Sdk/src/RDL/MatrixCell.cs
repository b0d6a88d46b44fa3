using System;
using System.Xml;

namespace TorriRa.RDL
{
	///<summary>
	/// A matrix cell in a matrix row.  There is exactly one report item in each cell.  
	///</summary>
    public sealed class MatrixCell : RDLOneItemContainer
    {
		/// <summary>
		/// Creates a cell with no XML behind it; the single report item is supplied by the base
		/// container.
		/// </summary>
		internal MatrixCell(Report r, TorriRa.BusinessLayer.Report.IReportLink p) : base(r, p)
		{}
        internal MatrixCell(Report r, TorriRa.BusinessLayer.Report.IReportLink p, System.Xml.XmlNode xNode) :
            base(r, p, xNode)
        {}

		///<summary>
        /// Evaluated horizontal offset in rendering units.
		///</summary>
		internal override RDLSize Width
		{
			get 
			{ 
                // A cell's position among its row's cells picks its column, so the third cell
                // takes MatrixColumns[2].Width.
                int i = ((MatrixCells)ParentElement).IndexOf(this);
				if (i >= 0)
					return ((Matrix)this.DataRegion).MatrixColumns[i].Width; 
				// A cell not found in its parent collection gets a default size instead of an
				// exception.
				return new RDLSize();
			}
		}

		internal override RDLSize Height
		{
			// Every cell in a row shares the height held by its MatrixCells collection.
			get {return ((MatrixCells) this.ParentElement).Height;}
		}

        internal override object Clone(TorriRa.BusinessLayer.Report.IReportLink parentLink)
        {
            MatrixCell m = new MatrixCell(Report.ReportForClone, parentLink);
            return Clone(m, parentLink);
        }

        public MatrixRow GetParentMatrixRow()
        {
            if (this.ParentElement == null)
                return null;
            // Returns null if the grandparent is missing or is not a MatrixRow.
            return this.ParentElement.ParentElement as MatrixRow;
        }
    }
}
