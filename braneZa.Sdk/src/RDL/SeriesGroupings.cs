using System;
using System.Xml;

using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer.Repository;

using TorriRa.Sdk;

namespace TorriRa.RDL
{
    /// <summary>
    /// Chart SeriesGroupings override the abstract behavior specified in ReportCollection and
    /// are designed for a single StaticSeries within the entire list (RDL 2010 reports only)
    /// </summary>
    [Serializable]
    public sealed class SeriesGroupings : RDLReadOnlyCollection<SeriesGrouping>
    {
        internal SeriesGroupings(Report r, IReportLink p)
            : base(r, p)
        {

        }

        internal SeriesGroupings(Report r, IReportLink p, XmlNode xNode)
            : base(r, p, xNode)
        {

        }

        protected override SeriesGrouping CreateItem(Report r, IReportLink p, XmlNode xNode)
        {
            return new SeriesGrouping(r, p, xNode);
        }

        /// <summary>
        /// Any number of dynamic groupings may be added.
        /// </summary>
        internal SeriesGrouping AddDynamicSeriesGrouping(string groupingName, Expression groupExpression, string label)
        {
            SeriesGrouping newDataSeriesGrouping = new SeriesGrouping(OwnerReport, this);
            newDataSeriesGrouping.CreateDynamicSeries(groupingName, groupExpression, label);
            Items.Add(newDataSeriesGrouping);
            return newDataSeriesGrouping;
        }

        /// <summary>
        /// Throws when a static series grouping already exists, which keeps at most one in the
        /// list.
        /// </summary>
        internal SeriesGrouping AddStaticSeriesGrouping()
        {
            //		One StaticSeriesGroup only allowed in the list.
            foreach (SeriesGrouping seriesGroup in this)
                if (seriesGroup.StaticSeries != null)
                    throw new Exception("At most one StaticSeries allowed");
            SeriesGrouping newStaticSeriesGrouping = new SeriesGrouping(OwnerReport, this);
            newStaticSeriesGrouping.CreateStaticSeries();
            Items.Add(newStaticSeriesGrouping);
            return newStaticSeriesGrouping;
        }   // End of AddStaticSeriesGrouping

        internal override object Clone(IReportLink parentLink)
        {
            SeriesGroupings target = new SeriesGroupings(Report.ReportForClone, (ReportLink)parentLink);
            return DeepClone(target);
        }   // End of Clone Function
    }
}
