/*
 * Holds one value/label pair of a parameter's values as two expressions that are created only when
 * first read. The XML constructor fills them from child elements, and WritePropertyRDL writes them
 * back out as RDL elements. Clone, UpdateOwner and UpdateNamedReferences carry the same pair over
 * to a copy, a new owning report, or a fresh validation. Each of these steps skips an expression
 * whose backing field is still null.
 */
using System;
using System.Xml;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    ///<summary>
    /// Defines the Value/Label for a single ParameterValuesValue.
    ///</summary>
	[Serializable]
    public sealed class ParameterValue : ReportLink
    {
        private Expression _Value;
        private Expression _Label;	

        public ParameterValue(Report r, TorriRa.BusinessLayer.Report.IReportLink p)
            : base(r, p)
        {
        }
        /// <summary>
        /// Parsing goes through the Value and Label getters, so any Value or Label element creates
        /// its expression, even when its trimmed text is empty.
        /// </summary>
        public ParameterValue(Report r, TorriRa.BusinessLayer.Report.IReportLink p, XmlNode xNode)
            : base(r, p)
        {
            // Loop thru all the child nodes
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                // Text, whitespace and comment children are skipped; only elements are matched by
                // name.
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;
                switch (xNodeLoop.Name)
                {
                    case "Value":
                        Value.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                        break;
                    case "Label":
                        Label.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                        break;
                    // Element names other than Value and Label are passed to ProcessUnknownElement
                    // rather than rejected.
                    default:
                        ProcessUnknownElement(xNodeLoop);
                        break;
                }
            }
        }

        public Expression Value
        {
            // Value is typed Variant, while Label below is typed String.
            get { return _Value == null? (_Value = new Expression(this.OwnerReport, this, "", TorriRa.BusinessLayer.Report.ExpressionType.Variant)): _Value; }
        }

        public Expression Label
        {
            get { return _Label == null ? ( _Label = new Expression(this.OwnerReport, this, "", TorriRa.BusinessLayer.Report.ExpressionType.String)) : _Label; }
        }
        /// <summary>
        /// Reads the field, not the getter, so checking never creates an expression.
        /// </summary>
        public bool HasLabel
        {
            get { return _Label != null && _Label.Source != null; }
        }
        public bool HasValue
        {
            get { return _Value != null && _Value.Source != null; }
        }

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            // Tests the fields directly so writing never creates empty expressions, and an element
            // is emitted only when its source is non-null.
            if (_Value != null && _Value.Source != null)
                rdlWriter.WriteElementString("Value", RDLUtil.ToString(this.Value.Source));
            if (_Label != null && _Label.Source != null)            // Not required
                rdlWriter.WriteElementString("Label", RDLUtil.ToString(this.Label.Source));
        }

            #region ICloneable Members

        internal override object Clone(TorriRa.BusinessLayer.Report.IReportLink parentLink)
        {
            // Each existing expression is cloned with the copy as its parent, and a missing one
            // stays null in the copy.
            ParameterValue pv = new ParameterValue(Report.ReportForClone, parentLink);
            if (this._Value != null)
                pv._Value = (Expression)_Value.Clone(pv);
            if (this._Label != null)
                pv._Label = (Expression)_Label.Clone(pv);

            return pv;
        }

        #endregion

        internal override void UpdateOwner(Report ownerReport)
        {
            // Only traces the calling method before rebinding and changes no state.
            DEBUGConstraint();
            base.UpdateOwner(ownerReport);
            if (this._Value != null)
                this._Value.UpdateOwner(ownerReport);
            if (this._Label != null)
                this._Label.UpdateOwner(ownerReport);
        }

        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            // Only expressions that already exist are revalidated, so none is created here.
            if (this._Value != null)
                this.Value.Validate(true);
            if (this._Label != null)
                this.Label.Validate(true);
        }

        protected override void DEBUGConstraint()
        {
            string s;
            System.Diagnostics.StackTrace sTrace = new System.Diagnostics.StackTrace();
            // Frame 1 is the method that called DEBUGConstraint, such as UpdateOwner.
            System.Reflection.MethodBase mBase = sTrace.GetFrame(1).GetMethod();
            s = mBase.Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + this.GetTag() + " called by " + s);
            return;
        }
    }
}
