namespace TorriRa.RDL {
    
    
    [System.SerializableAttribute()]
    public sealed class StaticCategories : StaticMembers {
        
        internal StaticCategories(Report r, ReportLink p) : 
        base(r, p)
        {}
        
        internal StaticCategories(Report r, ReportLink p, System.Xml.XmlNode xNode) : 
        base(r, p, xNode)
        {}
        
        internal override object Clone(BusinessLayer.Report.IReportLink parentLink) {
            StaticCategories obj = new StaticCategories(Report.ReportForClone, ((ReportLink)(parentLink)));
            return base.DeepClone(obj);
        }
    }
}
