/*
 * Holds whether a report item starts hidden and which textbox toggles it, read from the RDL
 * Visibility element and written back out the same way. The Hidden expression is created only on
 * first read of the Hidden property, so _Hidden stays null until then, and the writing, default
 * test, cloning and owner update all check the field so they never create it. Changes to either
 * value raise PropertyChanged, and UpdateNamedReferences follows report item renames into
 * ToggleItem.
 */
using System;
using System.Xml;

using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// RDL Visibility element: whether an item starts hidden, and the textbox that toggles it.
    /// </summary>
    [Serializable]
    public sealed class Visibility : ReportLink
    {
        private Expression<bool> _Hidden;
        private string _ToggleItem;

        public Visibility(Report r, IReportLink p)
            : base(r, p)
        {
        }

        public Visibility(Report r, IReportLink p, XmlNode xNode)
            : base(r, p)
        {
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                // Text, whitespace and comment nodes are skipped so only child elements reach the
                // switch.
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;
                switch (xNodeLoop.Name)
                {
                    case "Hidden":
                        // Reading the property here creates the expression first, then its source
                        // is set and validated.
                        Hidden.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                        break;
                    case "ToggleItem":
                        // Set through the field, so loading raises no ToggleItem change.
                        _ToggleItem = xNodeLoop.InnerText.Trim();
                        break;
                    default:
                        // Any other element is handed to ProcessUnknownElement.
                        ProcessUnknownElement(xNodeLoop);
                        break;
                }
            }
        }

        /// <summary>
        /// Boolean expression; true hides the item when the report is first shown.
        /// </summary>
        public Expression<bool> Hidden
        {
            get
            {
                if (_Hidden == null)
                {
                    // Created with an empty source on first read, so an untouched Visibility keeps
                    // _Hidden null.
                    _Hidden = new Expression<bool>(OwnerReport, this, "", ExpressionType.Boolean);
                    // Any change inside the expression is reported as a change of "Hidden" on this
                    // element.
                    _Hidden.PropertyChanged += (s, e) => { OnPropertyChanged("Hidden"); };
                }
                return _Hidden;
            }
        }

        /// <summary>
        /// Name of the textbox whose click toggles the item.
        /// </summary>
        public string ToggleItem
        {
            get { return _ToggleItem; }
            set
            {
                // Assigning the same name again raises nothing.
                if (_ToggleItem != value)
                {
                    _ToggleItem = value;
                    OnPropertyChanged("ToggleItem");
                }
            }
        }

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            // Checks the field, not the property, so writing never creates an empty expression; an
            // empty source writes no element.
            if (_Hidden != null && !string.IsNullOrEmpty(_Hidden.Source))
                rdlWriter.WriteElementString("Hidden", _Hidden.Source);
            if (!string.IsNullOrEmpty(_ToggleItem))
                rdlWriter.WriteElementString("ToggleItem", _ToggleItem);
        }

        protected internal override bool IsDefault()
        {
            // True exactly when WritePropertyRDL would write neither element.
            return (_Hidden == null || string.IsNullOrEmpty(_Hidden.Source)) && string.IsNullOrEmpty(_ToggleItem);
        }

        internal override object Clone(IReportLink parentLink)
        {
            Visibility v = new Visibility(Report.ReportForClone, parentLink);
            // Only the source text is copied; the copy gets its own expression through its Hidden
            // property, with its own change hook.
            if (_Hidden != null)
                v.Hidden.Source = _Hidden.Source;
            v._ToggleItem = _ToggleItem;
            return base.Clone(v);
        }

        internal override void UpdateOwner(Report ownerReport)
        {
            base.UpdateOwner(ownerReport);
            // Only an existing expression needs the new owner.
            if (_Hidden != null)
                _Hidden.UpdateOwner(ownerReport);
        }

        /// <summary>
        /// Follows a rename of the toggling textbox and revalidates the hidden expression.
        /// </summary>
        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            if (!string.IsNullOrEmpty(_ToggleItem))
            {
                foreach (ObjectReplacement repl in OwnerReport.ObjectReplacementList)
                {
                    // Only ReportItem renames count and the name must match exactly; for example
                    // ToggleItem "Textbox1" and a rename Textbox1 to Textbox2 gives "Textbox2",
                    // and the first match ends the search.
                    if (repl.type == ReportElementType.ReportItem && repl.oldName.Equals(_ToggleItem))
                    {
                        // Set through the property so the rename raises PropertyChanged.
                        ToggleItem = repl.newName;
                        break;
                    }
                }
            }
            // An expression that was never created is not validated.
            if (_Hidden != null)
                _Hidden.Validate(true);
        }
    }
}
