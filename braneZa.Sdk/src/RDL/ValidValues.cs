/*
 * Holds a report parameter's valid values as exactly one of two sources: a dataset reference or a
 * list of literal values. The setters and the Add helpers keep the two exclusive, because setting
 * either source clears the other. IsDefault is true when neither source is set or when both are;
 * the reader logs that case, and the writer is given only a source that exists. Renames of
 * datasets are followed by UpdateNamedReferences.
 */
using System;
using System.Xml;

using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// RDL ValidValues element of a report parameter: the values offered to the user, taken
    /// either from a dataset (DataSetReference) or from a literal list (ParameterValues).
    /// </summary>
    [Serializable]
    public sealed class ValidValues : ReportLink
    {
        private DataSetReference _DataSetReference;
        private ParameterValues _ParameterValues;

        public ValidValues(Report r, ReportLink p)
            : base(r, p)
        {
        }

        public ValidValues(Report r, ReportLink p, XmlNode xNode)
            : base(r, p)
        {
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;
                switch (xNodeLoop.Name)
                {
                    case "DataSetReference":
                        // When both elements are present in the XML, whichever one comes first is
                        // kept and the later one is ignored.
                        if (_ParameterValues == null)
                            _DataSetReference = new DataSetReference(r, this, xNodeLoop);
                        break;
                    case "ParameterValues":
                        if (_DataSetReference == null)
                            _ParameterValues = new ParameterValues(r, this, xNodeLoop);
                        break;
                    default:
                        ProcessUnknownElement(xNodeLoop);
                        break;
                }
            }
            // Here IsDefault means that the XML held neither source, since the reading loop never
            // keeps both, and that condition is logged as an either-or message.
            if (IsDefault())
                RDLExceptionHelper.WriteEitherOrExistingMessage("DataSetReference", "ParameterValues", this.GetType().Name);
        }

        /// <summary>
        /// The dataset the values come from; setting it drops the literal values.
        /// </summary>
        public DataSetReference DataSetReference
        {
            get { return _DataSetReference; }
            set
            {
                // Setting null or the current value does nothing, so null cannot be used to clear
                // a source; any other value drops the literal list before the change is announced.
                if (value != _DataSetReference && value != null)
                {
                    _ParameterValues = null;
                    _DataSetReference = value;
                    OnPropertyChanged("DataSetReference");
                }
            }
        }

        /// <summary>
        /// The literal values; setting them drops the dataset reference.
        /// </summary>
        public ParameterValues ParameterValues
        {
            get { return _ParameterValues; }
            set
            {
                if (value != _ParameterValues && value != null)
                {
                    _DataSetReference = null;
                    _ParameterValues = value;
                    OnPropertyChanged("ParameterValues");
                }
            }
        }

        /// <summary>
        /// True when one of the literal values is null.
        /// </summary>
        internal bool ContainsNull
        {
            get { return _ParameterValues != null && _ParameterValues.ContainsNull; }
        }

        /// <summary>
        /// Creates the dataset reference through the setter if it is missing, which discards any
        /// literal values, and then overwrites only the fields whose arguments are non-empty. For
        /// example, calling it with ("Sales", null, "Name") on an existing reference keeps its
        /// current ValueField.
        /// </summary>
        internal void AddDataSetReference(string dataSetName, string valueField, string labelField)
        {
            if (_DataSetReference == null)
                DataSetReference = new DataSetReference(OwnerReport, this);
            if (!String.IsNullOrEmpty(dataSetName))
                _DataSetReference.DataSetName = dataSetName;
            if (!String.IsNullOrEmpty(valueField))
                _DataSetReference.ValueField = valueField;
            if (!String.IsNullOrEmpty(labelField))
                _DataSetReference.LabelField = labelField;
        }

        internal void AddParameterValue(string value, string label)
        {
            // Creating the list through the setter clears any dataset reference, so adding a
            // literal value switches the source.
            if (_ParameterValues == null)
                ParameterValues = new ParameterValues(OwnerReport, this);
            ParameterValue parameterValue = new ParameterValue(OwnerReport, _ParameterValues);
            // The value is added to the list before its source is set; a null value or label
            // leaves that part unset.
            _ParameterValues.Add(parameterValue);
            if (value != null)
                parameterValue.Value.SetSourceAndValidate(value);
            if (label != null)
                parameterValue.Label.SetSourceAndValidate(label);
        }

        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            if (_DataSetReference != null)
                _DataSetReference.WriteRdl(rdlWriter);
            if (_ParameterValues != null)
                _ParameterValues.WriteRdl(rdlWriter);
        }

        /// <summary>
        /// Left out of the RDL unless exactly one of the two sources is set.
        /// </summary>
        protected internal override bool IsDefault()
        {
            // Returns true when both sources are null, and also when both are set.
            return (_DataSetReference == null) == (_ParameterValues == null);
        }

        internal override object Clone(IReportLink parentLink)
        {
            ValidValues v = new ValidValues(Report.ReportForClone, (ReportLink)parentLink);
            if (_DataSetReference != null)
            {
                // The dataset reference is rebuilt from its name, value field and label field
                // under the new parent, while the literal list is cloned as a whole.
                v._DataSetReference = new DataSetReference(Report.ReportForClone, v, _DataSetReference.DataSetName, _DataSetReference.ValueField);
                v._DataSetReference.LabelField = _DataSetReference.LabelField;
            }
            if (_ParameterValues != null)
                v._ParameterValues = (ParameterValues)_ParameterValues.Clone(v);
            return base.Clone(v);
        }

        internal override void UpdateOwner(Report ownerReport)
        {
            base.UpdateOwner(ownerReport);
            if (_DataSetReference != null)
                _DataSetReference.UpdateOwner(ownerReport);
            if (_ParameterValues != null)
                _ParameterValues.UpdateOwner(ownerReport);
        }

        /// <summary>
        /// Follows a rename of the referenced dataset.
        /// </summary>
        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            // Only DataSet replacements are matched, and only when a dataset name is set. The
            // first matching replacement wins because of the break, so chained renames are not
            // followed here.
            if (_DataSetReference != null && !String.IsNullOrEmpty(_DataSetReference.DataSetName))
            {
                foreach (ObjectReplacement objRep in OwnerReport.ObjectReplacementList)
                {
                    if (objRep.type == ReportElementType.DataSet && objRep.oldName.Equals(_DataSetReference.DataSetName))
                    {
                        _DataSetReference.DataSetName = objRep.newName;
                        break;
                    }
                }
            }
            if (_ParameterValues != null)
                _ParameterValues.UpdateNamedReferences();
        }
    }
}
