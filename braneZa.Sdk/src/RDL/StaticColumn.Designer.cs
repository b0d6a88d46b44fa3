namespace TorriRa.RDL {
    
    
    public sealed class StaticColumn : RDLOneItemContainer {
        
        internal StaticColumn(Report r, BusinessLayer.Report.IReportLink p) : 
                base(r, p) {
        }

        internal StaticColumn(Report r, BusinessLayer.Report.IReportLink p, System.Xml.XmlNode xNode) : 
                base(r, p, xNode) {
        }

        internal override RDLSize Height {
            get {
                StaticColumns parent = (StaticColumns)ParentElement;
                return parent.Height;
            }
        }

        internal override RDLSize Width {
            get {
                int index = ((StaticColumns)(ParentElement)).IndexOf(this);
                Matrix m = GetParentColumnGrouping().GetParentMatrix();
                if (m.MatrixColumns.Count <= index) {
                    return new RDLSize();
                }
                if (index >= 0) {
                    return m.MatrixColumns[index].Width;
                }
                return new RDLSize();
            }
        }

        internal override object Clone(BusinessLayer.Report.IReportLink parentLink) {
            StaticColumn obj = new StaticColumn(Report.ReportForClone, parentLink);
            return base.Clone(obj, parentLink);
        }

        public ColumnGrouping GetParentColumnGrouping() {
            if (ParentElement != null) {
                return ParentElement.ParentElement as ColumnGrouping;
            }
            return null;
        }
    }
}
