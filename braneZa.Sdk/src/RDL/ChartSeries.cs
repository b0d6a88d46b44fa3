using System;
using System.Xml;

namespace TorriRa.RDL
{
    [Serializable]
    public sealed class ChartSeries : ReportLink
    {
        BusinessLayer.Report.PlotType _PlotType;
        DataPoints _DataPoints;

        public ChartSeries(Report r, BusinessLayer.Report.IReportLink p)
            : base(r, p)
        {
            this._DataPoints = new DataPoints(this.OwnerReport, this);
        }

        public ChartSeries(Report r, BusinessLayer.Report.IReportLink p, XmlNode xNode)
            : base(r, p)
        {
            // Loop thru all the child nodes
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;

                switch (xNodeLoop.Name)
                {
                    case "DataPoints":
                        this._DataPoints = new DataPoints(r, this, xNodeLoop);
                        break;
                    case "PlotType":
                        this._PlotType = RDLUtil.ConvertToEnum<BusinessLayer.Report.PlotType>(xNodeLoop);
                        break;
                    default:
                        base.ProcessUnknownElement(xNodeLoop);
                        break;
                }
            }

            // Must have a datapoints
            if (this._DataPoints == null)
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("DataPoints", this.GetType().Name);
        }

        public DataPoints DataPoints
        {
            get { return this._DataPoints; }
        }

        public string Label
        {
            get
            {
                int index = ((ChartData)base.ParentElement).IndexOf(this);
                StaticMember cs = ((Chart)base.ParentElement.ParentElement).StaticSeries[index];
                return cs.Label.GetDisplayText();
            }
        }

        public BusinessLayer.Report.PlotType PlotType
        {
            get
            {
                return this._PlotType;
            }
            set
            {
                if (this._PlotType != value)
                {
                    this._PlotType = value;
                    base.OnPropertyChanged("PlotType");
                }
            }
        }


        #region RDL Generate
        protected override void WritePropertyRDL(System.Xml.XmlTextWriter rdlWriter)
        {
            // PlotType
            if (this.PlotType != BusinessLayer.Report.PlotType.Line)
                rdlWriter.WriteElementString("PlotType", RDLUtil.ToString(this.PlotType));
        }

        protected override void WriteElementRDL(System.Xml.XmlTextWriter rdlWriter)
        {
            this._DataPoints.WriteRdl(rdlWriter);
        }
        #endregion


        #region Misc
        override internal object Clone(BusinessLayer.Report.IReportLink parentLink)
        {
            DEBUGConstraint();

            ChartSeries cs = new ChartSeries(Report.ReportForClone, parentLink);
            cs._PlotType = this._PlotType;
            if (this._DataPoints != null)
                cs._DataPoints = (DataPoints)this._DataPoints.Clone(cs);

            return cs;
        }

        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();

            base.UpdateOwner(ownerReport);

            if (this._DataPoints != null)
                this._DataPoints.UpdateOwner(ownerReport);
        }

        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            if (this._DataPoints != null)
                this.DataPoints.UpdateNamedReferences();
        }

        protected override void DEBUGConstraint()
        {
#if DEBUG
            System.Diagnostics.StackFrame sf = new System.Diagnostics.StackTrace().GetFrame(1);
            string callingMethod = sf.GetMethod().Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + this.GetTag() + " called by " + callingMethod);
#endif
        }
        #endregion
    }
}
