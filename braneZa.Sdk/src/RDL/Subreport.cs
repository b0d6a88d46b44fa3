using System;
using System.Xml;
using System.Diagnostics;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{

    /// <summary>
    /// The Subreport item allows you to include one report within another.
    /// </summary>
    [Serializable]
    public sealed class Subreport : ReportItem
    {
        string _ReportName;	// Name of report to use in SubReport
        Expression _NoRows;
        bool _MergeTransactions;

        Parameters _Parameters;

        /// <param name="r"></param>
        /// <param name="p">ReportItem collection in which this belongs</param>
        /// <param name="subReportPath">Name of subreport</param>
        public Subreport(Report r, IReportLink p, string subReportPath)
            : base(r, p)
        {
            _ReportName = subReportPath;
        }

        public Subreport(Report r, IReportLink p, XmlNode xNode)
            : base(r, p, xNode)
        {
            // Default values
            _ReportName = null;
            _NoRows = null;
            _MergeTransactions = false;
            _Parameters = null;

            // Loop thru all the child nodes
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;

                switch (xNodeLoop.Name)
                {
                    case "ReportName":
                        // Assigned through the setter, so an empty or whitespace-only ReportName
                        // in the XML goes through the empty-value message.
                        this.ReportName = xNodeLoop.InnerText.Trim();
                        break;
                    case "NoRows":
                        // The expression is created lazily by the getter, then its source is
                        // parsed and checked at load time.
                        this.NoRowsMessage.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                        break;
                    case "MergeTransactions":
                        this.MergeTransactions = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
                        break;
                    case "Parameters":
                        _Parameters = new Parameters(r, this, xNodeLoop);
                        break;
                    default:
                        // Elements not specific to Subreport, such as the common ReportItem
                        // settings, are handled by the base parsing.
                        ParseReportItemElements(xNodeLoop);
                        break;
                }
            }
            // Runs after every child element has been parsed, so a display name read from the XML
            // is kept and only an absent one falls back to Name.
            if (string.IsNullOrEmpty(ProtectedDisplayName))
            {
                this.DisplayName = this.Name;
            }
        }


        /// <summary>
        /// Name of report to use in
        /// subreport
        /// </summary>
        public string ReportName
        {
            get { return _ReportName; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {	// Empty name not allowed
                    RDLExceptionHelper.WriteNoEmptyValueAllowedMessage("ReportName", this.GetType().Name);
                }

                // Change notification is raised only on a real change, so repeated assignments of
                // the same name stay silent.
                if (_ReportName != value)
                {
                    _ReportName = value;
                    OnPropertyChanged("ReportName");
                }
            }
        }

        /// <summary>
        /// Message to place in Textbox if the
        /// report has no data
        /// </summary>
        public Expression NoRowsMessage
        {
            get
            {
                if (_NoRows == null)
                {
                    // Created on first access with an empty source. The writer skips an empty
                    // source, so reading this property alone adds nothing to the saved XML.
                    _NoRows = new Expression(OwnerReport, this, "", ExpressionType.String);
                    _NoRows.ParentElement = this;
                }
                return _NoRows;
            }
        }

        /// <summary>
        /// Indicates whether the transactions of the subreport
        /// are merged with those of the parent report.
        /// </summary>
        public bool MergeTransactions
        {
            get { return _MergeTransactions; }
            set
            {
                if (_MergeTransactions != value)
                {
                    _MergeTransactions = value;
                    OnPropertyChanged("MergeTransactions");
                }
            }
        }

        /// <summary>
        /// Access to Parameters in this element. Parameters define the values that will be passed
        /// from one report to another.
        /// </summary>
        public Parameters Parameters
        {
            get
            {
                // Created lazily here, but the writer and UpdateOwner check the backing field, so
                // parameters are written only once something has touched this property.
                if (_Parameters == null)
                    _Parameters = new Parameters(this.OwnerReport, this);
                return _Parameters;
            }
        }

        protected override void InitializeProperties()
        {
            // Subreports do not allow actions, link-to-child or repeat-width; the other common
            // item features stay available.
            ActionEnabled = false;
            BookmarkEnabled = true;
            CustomEnabled = true;
            DataElementNameEnabled = true;
            DataElementOutputEnabled = true;
            LabelEnabled = true;
            LinkToChildEnabled = false;
            RepeatWidthEnabled = false;
            ToolTipEnabled = true;
            WidthEnabled = true;
        }

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            base.WritePropertyRDL(rdlWriter);
            rdlWriter.WriteElementString("ReportName", RDLUtil.ToString(this.ReportName));

            //Only write NoRows if it exists of course...
            if (NoRowsMessage != null && !string.IsNullOrEmpty(NoRowsMessage.Source))
            {
                rdlWriter.WriteElementString("NoRows", NoRowsMessage.Source);
            }

            // Only write out MergeTransactions if it's true since false is the default.
            if (MergeTransactions)
                rdlWriter.WriteElementString("MergeTransactions", RDLUtil.ToString(this.MergeTransactions));
        }

        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            base.WriteElementRDL(rdlWriter);

            if (_Parameters != null)
            {
                _Parameters.WriteRdl(rdlWriter);
            }
        }

        internal override object Clone(IReportLink parentLink)
        {
            DEBUGConstraint(); //Make sure our constraints are preserved

            // The path passed to the constructor is overwritten below by the copied _ReportName.
            Subreport newSubreport = new Subreport(Report.ReportForClone, parentLink, "ReportName");
            newSubreport = (Subreport)base.Clone(newSubreport, parentLink);

            // Finish copying elements inside subreport
            //Private copies
            newSubreport._ReportName = _ReportName;
            if (_NoRows != null)
                newSubreport._NoRows = (Expression)_NoRows.Clone(newSubreport);
            newSubreport._MergeTransactions = _MergeTransactions;

            if (_Parameters != null)
            {
                // Copied only when present, so an original that never created parameters does not
                // gain an empty collection.
                newSubreport._Parameters = (Parameters)_Parameters.Clone(newSubreport);
            }
            return newSubreport;
        }

        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint(); //Make sure our constraints are preserved
            base.UpdateOwner(ownerReport);

            if (_Parameters != null)
            {
                // Child objects that hold their own owner reference have to follow the item when
                // it moves to another report.
                _Parameters.UpdateOwner(ownerReport);
            }
            if (_NoRows != null)
                _NoRows.UpdateOwner(ownerReport);
        }

        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            // Validation happens only when the message already exists, so it is never created here
            // as a side effect.
            if (_NoRows != null)
                this.NoRowsMessage.Validate(true);

            if (_Parameters != null)
                Parameters.UpdateNamedReferences();
        }

        protected override void DEBUGConstraint()
        {
            // Frame 1 is the method that called this check, which is included in the trace line.
            String Method = new StackTrace().GetFrame(1).GetMethod().Name;
            Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by " + Method);
        }
    }
}
