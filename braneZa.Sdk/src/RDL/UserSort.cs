/*
 * Holds a textbox's interactive sort: a sort expression plus the names of its scope and its
 * target. It reads them from XML, writes them back, and updates both names when referenced objects
 * are renamed. The sort expression is created lazily as an empty Variant expression, and because
 * the writer uses the getter, a SortExpression element is always written. The scope and the target
 * are plain strings and are left out when they are empty.
 */
using System;
using System.Xml;

using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// RDL UserSort element of a textbox: the interactive sort that a click on the textbox
    /// applies, with the scope it is evaluated in and the data region or group it sorts.
    /// </summary>
    [Serializable]
    public sealed class UserSort : ReportLink
    {
        private Expression _SortExpression;
        private string _SortExpressionScope;
        private string _SortTarget;

        public UserSort(Report r, IReportLink p)
            : base(r, p)
        {
        }

        public UserSort(Report r, IReportLink p, XmlNode xNode)
            : base(r, p)
        {
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;
                switch (xNodeLoop.Name)
                {
                    case "SortExpression":
                        // The getter creates the expression here, so after this case
                        // _SortExpression is no longer null; this is what the check after the loop
                        // depends on.
                        SortExpression.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                        break;
                    case "SortExpressionScope":
                        _SortExpressionScope = xNodeLoop.InnerText.Trim();
                        break;
                    case "SortTarget":
                        _SortTarget = xNodeLoop.InnerText.Trim();
                        break;
                    default:
                        ProcessUnknownElement(xNodeLoop);
                        break;
                }
            }
            // Logs a missing SortExpression element. Reading continues, and the expression stays
            // null until something uses the getter.
            if (_SortExpression == null)
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("SortExpression", this.GetType().Name);
        }

        public Expression SortExpression
        {
            get
            {
                if (_SortExpression == null)
                {
                    // An empty Variant expression, whose changes are re-raised as a SortExpression
                    // change on this object.
                    _SortExpression = new Expression(OwnerReport, this, "", ExpressionType.Variant);
                    _SortExpression.PropertyChanged += (s, e) => { OnPropertyChanged("SortExpression"); };
                }
                return _SortExpression;
            }
        }

        public string SortExpressionScope
        {
            get { return _SortExpressionScope; }
            set
            {
                if (_SortExpressionScope != value)
                {
                    _SortExpressionScope = value;
                    OnPropertyChanged("SortExpressionScope");
                }
            }
        }

        public string SortTarget
        {
            get { return _SortTarget; }
            set
            {
                if (_SortTarget != value)
                {
                    _SortTarget = value;
                    OnPropertyChanged("SortTarget");
                }
            }
        }

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            // Written unconditionally through the getter, so an unset sort expression produces an
            // element with an empty source.
            rdlWriter.WriteElementString("SortExpression", SortExpression.Source);
            if (!string.IsNullOrEmpty(_SortExpressionScope))
                rdlWriter.WriteElementString("SortExpressionScope", _SortExpressionScope);
            if (!string.IsNullOrEmpty(_SortTarget))
                rdlWriter.WriteElementString("SortTarget", _SortTarget);
        }

        internal override object Clone(IReportLink parentLink)
        {
            UserSort u = new UserSort(Report.ReportForClone, parentLink);
            // The expression is cloned with the new UserSort as its parent, and the two name
            // strings are copied as they are.
            if (_SortExpression != null)
                u._SortExpression = (Expression)_SortExpression.Clone(u);
            u._SortExpressionScope = _SortExpressionScope;
            u._SortTarget = _SortTarget;
            return base.Clone(u);
        }

        internal override void UpdateOwner(Report ownerReport)
        {
            base.UpdateOwner(ownerReport);
            if (_SortExpression != null)
                _SortExpression.UpdateOwner(ownerReport);
        }

        /// <summary>
        /// Follows renames of the groupings and data regions named as scope and target.
        /// </summary>
        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            // Every replacement is applied in list order, with no filter on element type. Because
            // each comparison uses the field as updated so far, chained renames carry through:
            // with A→B followed by B→C, a scope of A ends up as C.
            foreach (ObjectReplacement repl in OwnerReport.ObjectReplacementList)
            {
                // Equals on the old name returns false when the field is null, so an unset scope
                // or target is never replaced. A match goes through the setter and raises a change
                // event.
                if (repl.oldName.Equals(_SortExpressionScope))
                    SortExpressionScope = repl.newName;
                if (repl.oldName.Equals(_SortTarget))
                    SortTarget = repl.newName;
            }
            if (_SortExpression != null)
                _SortExpression.Validate(true);
        }
    }
}
