/*
 * Holds a textbox's toggle-image state as a Boolean expression, read from XML and written back.
 * The expression is created lazily with the source "false". Because the writer goes through the
 * getter, an InitialState element is always written, and it holds "false" when none was ever set.
 */
using System;
using System.Xml;

using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// RDL ToggleImage element of a textbox: whether the toggle image starts expanded.
    /// </summary>
    [Serializable]
    public sealed class ToggleImage : ReportLink
    {
        private Expression _InitialState;

        public ToggleImage(Report r, IReportLink p)
            : base(r, p)
        {
        }

        public ToggleImage(Report r, IReportLink p, XmlNode xNode)
            : base(r, p)
        {
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;
                if (xNodeLoop.Name == "InitialState")
                    InitialState.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                else
                    ProcessUnknownElement(xNodeLoop);
            }
            // Only the getter assigns _InitialState, so a null field here means that no
            // InitialState element was read, and that absence is logged.
            if (_InitialState == null)
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("InitialState", this.GetType().Name);
        }

        /// <summary>
        /// Boolean expression; true shows the expanded image.
        /// </summary>
        public Expression InitialState
        {
            get
            {
                if (_InitialState == null)
                {
                    // The default is a Boolean expression with the source "false", so a newly
                    // created toggle image starts collapsed.
                    _InitialState = new Expression(OwnerReport, this, "false", ExpressionType.Boolean);
                    _InitialState.PropertyChanged += (s, e) => { OnPropertyChanged("InitialState"); };
                }
                return _InitialState;
            }
        }

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            // This always writes an element, because the getter creates the default expression
            // when none exists.
            rdlWriter.WriteElementString("InitialState", InitialState.Source);
        }

        internal override object Clone(IReportLink parentLink)
        {
            ToggleImage t = new ToggleImage(Report.ReportForClone, parentLink);
            // The source is copied through the clone's getter, which gives the copy its own
            // expression and change forwarding.
            if (_InitialState != null)
                t.InitialState.Source = _InitialState.Source;
            return base.Clone(t);
        }

        internal override void UpdateOwner(Report ownerReport)
        {
            base.UpdateOwner(ownerReport);
            if (_InitialState != null)
                _InitialState.UpdateOwner(ownerReport);
        }

        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            if (_InitialState != null)
                _InitialState.Validate(true);
        }
    }
}
