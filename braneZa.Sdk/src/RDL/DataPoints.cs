using System;
using System.Xml;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// Defines a ReadOnly set of chart data points.
    /// </summary>
    [Serializable]
    public sealed class DataPoints : RDLReadOnlyCollection<DataPoint>
    {
        /// <summary>
        /// A collection built in code always starts with one point, so a new chart series is never
        /// empty.
        /// </summary>
        internal DataPoints(Report r, IReportLink p)
            : base( r, p )
        {
            DataPoint d = new DataPoint(OwnerReport, this);
            Items.Add(d);
        }

        /// <summary>
        /// Items come from the XML through CreateItem, and the default point is not added.
        /// </summary>
        internal DataPoints(Report r,
            IReportLink p, XmlNode xNode)
            : base(r, p, xNode)
        {
        }

        protected override DataPoint CreateItem(Report r, IReportLink p, XmlNode xNode)
        {
            return new DataPoint(r, p, xNode);
        }

        /// <summary>
        /// Create and add a new DataPoint to the collection.
        /// </summary>
        /// <returns>Newly created DataPoint</returns>
        internal DataPoint Add()
        {
            DataPoint d = new DataPoint(OwnerReport, this);
            Items.Add(d);
            return d;
        }
        /// <summary>
        /// Make a copy for cloning purposes.
        /// </summary>
        /// <returns></returns>
        internal override object Clone(IReportLink parentLink)
        {
            // This constructor adds a default point first; DeepClone has to fill the copy from
            // this collection's items, so check whether that default point stays.
            DataPoints newDataPoints = new DataPoints(Report.ReportForClone, parentLink);

            return DeepClone(newDataPoints);
        }
    }

}
