/*
 * Wraps the single required DataGroupings child that defines row-axis grouping, either creating an
 * empty one or parsing it from an XML node. Writing, cloning and owner updates pass straight
 * through to that child, and because none of these paths null-checks it, they rely on it being set
 * after construction.
 */
using System;
using System.Diagnostics;
using System.Xml;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// The set of grouping expressions used to define a grouping hierarchy on the row axis.
    /// </summary>
    [Serializable]
    public sealed class DataRowGroupings : ReportLink
    {
        private DataGroupings _DataGroupings; // 1

        internal DataRowGroupings(Report r,
            IReportLink p)
            : base(r, p)
        {
            // The empty constructor always creates the child, so the object can be written or
            // cloned immediately.
            _DataGroupings = new DataGroupings(r, this);
        }

        internal DataRowGroupings(Report r,
            IReportLink p, XmlNode xNode)
            : base(r, p)
        {
            // Non-element nodes are skipped, a repeated DataGroupings element replaces the earlier
            // one, and any other element name goes to ProcessUnknownElement.
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType == XmlNodeType.Element)
                {
                    switch (xNodeLoop.Name)
                    {
                        case "DataGroupings":
                            _DataGroupings = new DataGroupings(r, this, xNodeLoop);
                            break;
                        default:
                            ProcessUnknownElement(xNodeLoop);
                            break;
                    }
                }
            }
            //check required item(s)
            if (_DataGroupings == null)
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("DataGroupings", this.GetType().Name);
        }

        /// <summary>
        /// Grouping/sorting statement for rows in the data region
        /// </summary>
        public DataGroupings DataGroupings
        {
            get { return _DataGroupings; }
        }

        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            _DataGroupings.WriteRdl(rdlWriter);
        }

        /// <summary>
        /// Make a copy for cloning purposes.
        /// </summary>
        /// <returns></returns>
        internal override object Clone(IReportLink parentLink)
        {
            DEBUGConstraint();

            DataRowGroupings newDataGroup = new DataRowGroupings(Report.ReportForClone, parentLink);

            // The clone starts with its own empty DataGroupings from the constructor, replaced
            // here by a copy whose parent is the new object.
            newDataGroup._DataGroupings = (DataGroupings) _DataGroupings.Clone(newDataGroup);
            return newDataGroup;
        }

        /// <summary>
        /// Override to also update Report objects
        /// </summary>
        /// <param name="ownerReport"></param>
        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();

            base.UpdateOwner(ownerReport);
            // The child is updated after the base, so the owner change also reaches the grouping
            // subtree.
            _DataGroupings.UpdateOwner(ownerReport);
        }
        protected sealed override void DEBUGConstraint()
        {
            // Takes the name of the calling method, such as Clone or UpdateOwner, from frame 1 of
            // a new stack trace and traces it with this element's tag.
            string strCallingMethod = new StackTrace().GetFrame(1).GetMethod().Name;
            Trace.WriteLine( "Entering Check Constraint for " + GetTag() + " called by " + strCallingMethod );
        }
    }
}
