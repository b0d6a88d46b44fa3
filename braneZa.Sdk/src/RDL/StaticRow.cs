/*
 * Gives a static matrix row its size from its surroundings: the height comes from the matrix row
 * at the same position as this row within its parent StaticRows collection, and the width comes
 * from the enclosing RowGrouping. Cloning creates an empty row tied to the clone report and lets
 * the base class copy the contents.
 */
namespace TorriRa.RDL {
    
    
    public sealed class StaticRow : RDLOneItemContainer {
        
        internal StaticRow(Report r, BusinessLayer.Report.IReportLink p) : 
                base(r, p) {
        }

        internal StaticRow(Report r, BusinessLayer.Report.IReportLink p, System.Xml.XmlNode xNode) : 
                base(r, p, xNode) {
        }

        internal override RDLSize Height {
            get {
                int index = ((StaticRows)(ParentElement)).IndexOf(this);
                Matrix m = GetParentRowGrouping().GetParentMatrix();
                // An index past the matrix rows, such as index 2 with only 2 rows, gives an empty
                // size; so does -1 when this row is not found.
                if (index >= m.MatrixRows.Count) {
                    return new RDLSize();
                }
                if (index >= 0) {
                    return m.MatrixRows[index].Height;
                }
                return new RDLSize();
            }
        }

        internal override RDLSize Width {
            get {
                return GetParentRowGrouping().Width;
            }
        }

        internal override object Clone(BusinessLayer.Report.IReportLink parentLink) {
            StaticRow obj = new StaticRow(Report.ReportForClone, parentLink);
            return base.Clone(obj, parentLink);
        }

        /// <summary>
        /// Goes up two levels and returns null when there is no parent or the grandparent is not a
        /// RowGrouping.
        /// </summary>
        public RowGrouping GetParentRowGrouping() {
            if (ParentElement != null) {
                return ParentElement.ParentElement as RowGrouping;
            }
            return null;
        }
    }
}
