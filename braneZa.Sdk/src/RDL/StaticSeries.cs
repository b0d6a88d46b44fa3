/*
 * A StaticMembers collection that adds only construction and cloning, deep-copying into a fresh
 * instance bound to the clone report.
 */
namespace TorriRa.RDL {
    
    
    public sealed class StaticSeries : StaticMembers {
        
        internal StaticSeries(Report r, ReportLink p) : 
        base(r, p)
        {}
        
        internal StaticSeries(Report r, ReportLink p, System.Xml.XmlNode xNode) : 
        base(r, p, xNode)
        {}
        
        internal override object Clone(BusinessLayer.Report.IReportLink parentLink) {
            // The parent link must be a ReportLink, or this cast throws.
            StaticSeries obj = new StaticSeries(Report.ReportForClone, ((ReportLink)(parentLink)));
            return base.DeepClone(obj);
        }
    }
}
