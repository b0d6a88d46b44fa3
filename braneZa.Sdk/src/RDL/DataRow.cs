using System;
using System.Xml;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// An ordered set of values to be represented in the data region
    /// </summary>
    [Serializable]
    public sealed class DataRow : RDLReadOnlyCollection<DataCell>
    {
        internal DataRow(Report r,
            IReportLink p)
            : base(r, p)
        {
        }

        internal DataRow(Report r,
            IReportLink p, XmlNode xNode)
            : base(r, p, xNode)
        {
        }

        protected override DataCell CreateItem(Report r, IReportLink p, XmlNode xNode)
        {
            return new DataCell(r, p, xNode);
        }

        /// <summary>
        /// Create and add a new Cell to the row
        /// </summary>
        /// <returns>Newly created DataCell</returns>
        public DataCell Add(string value)
        {
            // The value argument is not used; the new cell starts empty.
            DataCell dc = new DataCell(OwnerReport, this);
            Items.Add(dc);
            return dc;
        }

        /// <summary>
        /// Make a copy for cloning purposes.
        /// </summary>
        /// <returns></returns>
        internal override object Clone(IReportLink parentLink)
        {
            // The empty row belongs to ReportForClone, and DeepClone fills it with copies of this
            // row's cells.
            DataRow newDataRow = new DataRow(Report.ReportForClone, parentLink);

            return DeepClone(newDataRow);
        }

    }
}
