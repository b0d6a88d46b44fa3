using System;
using System.Xml;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// An ordered set of values to be represented in the data region
    /// </summary>
    [Serializable]
    public sealed class DataRows : ReportLinkCollection<DataRow>
    {
        /// <summary>
        /// Starts with no rows; rows come from Add or from the XML.
        /// </summary>
        internal DataRows(Report r, IReportLink p)
            : base( r, p )
        {
        }

        internal DataRows(Report r,
            IReportLink p, XmlNode xNode)
            : base(r, p, xNode)
        {
        }

        protected override DataRow CreateItem(Report r, IReportLink p, XmlNode xNode)
        {
            return new DataRow(r, p, xNode);
        }

        /// <summary>
        /// Create and add a new DataRow to the collection
        /// </summary>
        /// <returns>Newly created DataRow</returns>
        public DataRow Add(string value)
        {
            // The value argument is not used; the new row has no cells.
            DataRow dr = new DataRow(OwnerReport, this);
            Items.Add(dr);
            return dr;
        }
        /// <summary>
        /// Make a copy for cloning purposes.
        /// </summary>
        /// <returns></returns>
        internal override object Clone(IReportLink parentLink)
        {
            // The empty collection belongs to ReportForClone, and DeepClone fills it with copies
            // of this collection's rows.
            DataRows newDataRows = new DataRows(Report.ReportForClone, parentLink);
 
            return DeepClone(newDataRows);
        }
    }

}
