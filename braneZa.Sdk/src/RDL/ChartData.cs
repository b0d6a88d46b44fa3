using System;
using System.Xml;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    ///<summary>
    /// A collection of <see cref="ChartSeries"/> which defines all the data for a chart.
    ///</summary>
    [Serializable()]
    public sealed class ChartData : RDLReadOnlyCollection<ChartSeries>
    {
        ///<summary>
        /// Only for use by RDL, as it does not create an enclosed report link (ie. a textbox).
        ///</summary>
        ///<param name="r"><see cref="Report"/> that will own this instance.</param>
        ///<param name="p"><see cref="IReportLink"/> that will be the parent to this instance.</param>
        internal ChartData(Report r, IReportLink p)
            : base(r, p)
        {
        }
        ///<summary>
        /// This is the constructor called when loading a ChartData
        ///</summary>
        ///<param name="r"><see cref="Report"/> that will own this instance.</param>
        ///<param name="p"><see cref="IReportLink"/> that will be the parent to this instance.</param>
        ///<param name="xNode"><see cref="XmlNode"/> XmlNode to create this element from.</param>
        internal ChartData(Report r, IReportLink p, XmlNode xNode)
            : base(r, p, xNode)
        {
        }

        ///<summary>
        /// Creates a new item in terms of this collection. Needs to be implemented by creation type.
        ///</summary>
        ///<param name="r">Report that will own this item.</param>
        ///<param name="p">Report Link that will be the parent to this item.</param>
        ///<param name="xNode">XmlNode to create this element from.</param>
        ///<returns>Object created from Xml.</returns>
        protected override ChartSeries CreateItem(Report r, IReportLink p, XmlNode xNode)
        {
            //<!ELEMENT ChartData (ChartSeries)>
            return new ChartSeries(r, p, xNode);
        }

        /// <summary>
        /// Creates an empty series owned by this collection and appends it to the end.
        /// AddStaticSeriesMember counts on the new series starting with one DataPoint.
        /// </summary>
        internal ChartSeries Add()
        {
            ChartSeries chartSeries = new ChartSeries(OwnerReport, this);
            Items.Add(chartSeries);
            return chartSeries;
        }
        /// <summary>
        /// Implements a deep clone function.
        /// </summary>
        /// <param name="parentLink">Cloned element parent report link.</param>
        /// <returns>Deep cloned instance.</returns>
        internal override object Clone(IReportLink parentLink)
        {
            // The copy is built against the clone report and the new parent, and DeepClone then
            // fills it with a clone of each series.
            ChartData chartData = new ChartData(Report.ReportForClone, parentLink);
            return DeepClone(chartData);
        }
    }
}
