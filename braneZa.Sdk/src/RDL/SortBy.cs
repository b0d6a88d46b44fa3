/*
 * Defines one sort key of an RDL sort list: an expression and a direction. The expression either
 * comes from a SortExpression element or is copied as source text from a given Expression. Both
 * paths go through the SortExpression getter, which creates the expression on demand with empty
 * Variant source. Writing emits the expression source, and the direction only when it is not
 * Ascending.
 */
using System;
using System.Diagnostics;
using System.Xml;

using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer.Repository;

namespace TorriRa.RDL
{
    [Serializable]
    public sealed class SortBy : ReportLink
    {
        private Expression _SortExpression;
        private DirectionSortBy _Direction;

        #region Constructors

        public SortBy(Report r, IReportLink p, Expression sortExpression)
            : base(r, p)
        {
            // Only the source text of the argument is copied, into a new expression created by the
            // lazy getter and owned by this SortBy; the argument object itself is not stored.
            SortExpression.SetSourceAndValidate(sortExpression.Source);
        }

        public SortBy(Report r, IReportLink p, XmlNode xNode)
            : base(r, p)
        {
            foreach (XmlNode node in xNode.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element)
                    continue;
                switch (node.Name)
                {
                    case "SortExpression":
                        SortExpression.SetSourceAndValidate(node.InnerText.Trim());
                        break;
                    case "Direction":
                        _Direction = RDLUtil.ConvertToEnum<DirectionSortBy>(node);
                        break;
                    default:
                        ProcessUnknownElement(node);
                        break;
                }
            }
            // The field is still null only when no SortExpression element was read, because the
            // lazy getter is the only place in this class that creates it during parsing.
            if (_SortExpression == null)
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("SortExpression", GetType().Name);
        }

        #endregion

        #region properties

        /// <summary>
        /// RDL field; Required.
        /// The expression by which to sort.
        /// </summary>
        public Expression SortExpression
        {
            get
            {
                if (_SortExpression == null)
                {
                    // ParentElement is set explicitly to this SortBy after construction.
                    _SortExpression = new Expression(OwnerReport, this, "", ExpressionType.Variant);
                    _SortExpression.ParentElement = this;
                }
                return _SortExpression;
            }
        }

        public DirectionSortBy Direction
        {
            get
            {
                return _Direction;
            }
            set
            {
                // An equal value returns without a PropertyChanged event.
                if (_Direction != value)
                {
                    _Direction = value;
                    OnPropertyChanged("Direction");
                }
            }
        }

        #endregion

        #region RDL Serialization

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            rdlWriter.WriteElementString("SortExpression", _SortExpression.Source);
            // Ascending is the one direction that is never written.
            if (Direction != DirectionSortBy.Ascending)
                rdlWriter.WriteElementString("Direction", RDLUtil.ToString(Direction));
        }

        #endregion

        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();
            base.UpdateOwner(ownerReport);
            // The sort expression follows its SortBy to the new owner report.
            _SortExpression.UpdateOwner(ownerReport);
        }

        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            // The expression is validated again only when one exists, so this call never creates
            // an empty one.
            if (_SortExpression != null)
                SortExpression.Validate(true);
        }

        internal override object Clone(IReportLink parentLink)
        {
            DEBUGConstraint();

            // The constructor needs an expression, so an empty one is passed; that placeholder is
            // then replaced by a clone of this expression parented to the target, and Direction is
            // copied through the field so no event fires.
            SortBy target = new SortBy(Report.ReportForClone, parentLink, ExpressionFactory.CreateExpression(string.Empty));
            target._SortExpression = (Expression)_SortExpression.Clone(target);
            target._Direction = _Direction;
            return target;
        }   // End of Clone()

        protected override void DEBUGConstraint()
        {
            // Frame 1 is the method that called DEBUGConstraint, such as UpdateOwner or Clone, and
            // its name is traced with the element tag.
            string CallerCaller = new StackTrace().GetFrame(1).GetMethod().Name;
            Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by " + CallerCaller);
        }
    }
}
