/*
 * Holds one parameter of an RDL report: its name, data type, prompt and flags, plus optional
 * DefaultValue and ValidValues children, and writes them back as RDL. An instance comes either
 * from code, through the name-and-type constructor, or from a parsed XML element. For a parsed
 * element, recognized children fill the fields and unknown attributes and elements go to the base
 * class handlers. Name and DisplayName are resolved by the parent ReportParameters collection,
 * except when the owner is the clone or factory report or there is no parent. DefaultValue,
 * ValidValues and MetaData are created lazily on first read, so serialization and owner updates
 * test the fields or the Has properties instead of reading the properties.
 */
using System;
using System.Diagnostics;
using System.Xml;
using System.Collections.Generic;
using System.ComponentModel;

using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer.Repository;
using TorriRa.SemanticEngine;

namespace TorriRa.RDL
{
    [Serializable]
    public sealed class ReportParameter : ReportLink, IPersistible
    {
        private string _Name;
        /// <summary>
        /// Null means no DataType element was read; the DataType getter then throws
        /// InvalidOperationException from Nullable.Value.
        /// </summary>
        private DataType? _DataType;
        private bool _Nullable;                  // true indicates the parameter value may be null (no value provided)
        private DefaultValue _DefaultValue;      // Optional
        private bool _AllowBlank;                // true value allows for empty string input
        private string _Prompt;
        private bool _Hidden;
        private ValidValues _ValidValues;        // RDL v2009; optional field.
        private bool _MultiValue;
        private UsedInQuery _UsedInQuery;
        private Guid _ObjectId;                  // Identifies the RDL object outside the book
        /// <summary>
        /// Raw MetaData text as read from RDL; it is turned into _MetaData only when the MetaData
        /// property is first read.
        /// </summary>
        private string _MetaDataString;
        private IMetaDataProperties _MetaData;
        private string _DisplayName;             // Defaults to Name; name that user sees.
        /// <summary>
        /// Set to an empty list by InitDictionaries in both constructors; the ChosenValue setter
        /// can replace it, including with null.
        /// </summary>
        private List<Object> _ChosenValue;

        #region Public Interface

        #region Constructors

        /// <summary>
        /// Name goes through the Name setter, so its resolution rules apply; DisplayName is then
        /// set from the stored _Name through its own setter, so it starts from the resolved name,
        /// not necessarily the argument.
        /// </summary>
        public ReportParameter(Report r, IReportLink p, string name, DataType dataType)
            : base(r, p)
        {
            InitDictionaries();
            Name = name;
            _DataType = dataType;          // nullable constructor
            DisplayName = _Name;
        }

        /// <summary>
        /// Only the Name attribute is recognized; each child element is matched by tag name, and
        /// after the loop the required fields are checked and DisplayName falls back to Name.
        /// </summary>
        public ReportParameter(Report r, IReportLink p, XmlNode xNode)
            : base(r, p)
        {
            InitDictionaries();
            foreach (XmlAttribute xAttr in xNode.Attributes)
            {
                switch (xAttr.Name)
                {
                    case "Name":
                        Name = xAttr.Value;
                        break;
                    default:
                        // Allows for additions to RDL without requiring code change to handle them
                        ProcessUnknownAttribute(xAttr);
                        // Moves on to the next attribute, which has the same effect as break here
                        // because nothing follows the switch inside the loop.
                        continue;
                }
            }

            foreach (XmlNode node in xNode.ChildNodes)
            {
                // Text, whitespace and comment nodes carry no RDL fields and are skipped.
                if (node.NodeType != XmlNodeType.Element)
                    continue;

                switch (node.Name)
                {
                    case "DataType":
                        _DataType = (DataType?)RDLUtil.ConvertToEnum<DataType>(node);
                        break;
                    case "Nullable":
                        _Nullable = RDLUtil.Boolean(node.InnerText.Trim());
                        break;
                    case "DefaultValue":
                        _DefaultValue = new DefaultValue(r, this, node);
                        break;
                    case "AllowBlank":
                        _AllowBlank = RDLUtil.Boolean(node.InnerText.Trim());
                        break;
                    case "Prompt":
                        _Prompt = node.InnerText.Trim();
                        break;
                    case "Hidden":
                        _Hidden = RDLUtil.Boolean(node.InnerText.Trim());
                        break;
                    case "ValidValues":
                        _ValidValues = new ValidValues(r, this, node);
                        break;
                    case "MultiValue":
                        _MultiValue = RDLUtil.Boolean(node.InnerText.Trim());
                        break;
                    case "UsedInQuery":
                        _UsedInQuery = RDLUtil.ConvertToEnum<UsedInQuery>(node);
                        break;
                    // Both the unprefixed and the nds-prefixed tag names are accepted for
                    // ObjectId, MetaData and DisplayName.
                    case "ObjectId":
                    case "nds:ObjectId":
                        // new Guid throws FormatException when the trimmed text is not a GUID.
                        _ObjectId = new Guid(node.InnerText.Trim());
                        break;
                    case "MetaData":
                    case "nds:MetaData":
                        // Kept only as text; MetaDataProperties is built from it on the first read
                        // of MetaData.
                        _MetaDataString = node.InnerText.Trim();
                        break;
                    case "DisplayName":
                    case "nds:DisplayName":
                        // Goes through the setter, so a display name read from RDL is also
                        // resolved against the parent collection when one is set.
                        DisplayName = node.InnerText.Trim();
                        break;
                    default:
                        ProcessUnknownElement(node);
                        break;
                }
            }

            // Check required fields
            if (_Name == null)
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("Name", GetType().Name);

            // A missing Name or DataType is reported through RDLExceptionHelper only after every
            // child element has been parsed.
            if (_DataType == null)
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("DataType", GetType().Name);

            // A default value is required unless there is a prompt or the parameter can take null.
            // Example: no DefaultValue, no Prompt, Nullable true and no ValidValues gives no
            // message; the same with ValidValues whose list does not contain null gives the
            // message; Nullable false with neither DefaultValue nor Prompt always gives it.
            if (_DefaultValue == null && _Prompt == null && (!_Nullable || (_ValidValues != null && !_ValidValues.ContainsNull)))
                RDLExceptionHelper.WriteDefaultParameterRequiredMessage();

            // A DisplayName element that is missing or empty leaves the display name set to Name.
            if (String.IsNullOrEmpty(_DisplayName))
                DisplayName = _Name;
        }

        #endregion

        /// <summary>
        /// Base references are updated first, then only the children that already exist; the fields
        /// are read instead of the lazy properties, so no empty children are created here.
        /// </summary>
        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();

            if (_ValidValues != null)
                _ValidValues.UpdateNamedReferences();

            if (_DefaultValue != null)
                _DefaultValue.UpdateNamedReferences();
        }
        #region properties

        /// <summary>
        /// RDL field (required).
        /// The name of the parameter: must be unique within a report (unlike in RDL 2005SP1).
        /// </summary>
        /// RDL v2010
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                // An unchanged value returns before the identifier check and without a
                // PropertyChanged event.
                if (_Name == value)
                    return;

                // ClsCompliantIdentifier.Check runs on the requested name before any resolution.
                ClsCompliantIdentifier.Check(value);

                // The clone and factory reports, and a parameter with no parent, store the name as
                // given. Otherwise the parent collection's ResolveName decides the stored value,
                // which may differ from the argument, so read Name back after setting it.
                if (OwnerReport == Report.ReportForClone || OwnerReport == Report.ReportForFactory || ParentElement == null)
                    _Name = value;
                else
                    _Name = ((ReportParameters)ParentElement).ResolveName(value);

                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// This property adds support to the general DisplayName function.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return _DisplayName;
            }
            set
            {
                if (_DisplayName == value)
                    return;

                if (OwnerReport == Report.ReportForClone || OwnerReport == Report.ReportForFactory || ParentElement == null)
                    _DisplayName = value;
                else
                {
                    // The two flags are switched only around the ResolveName call and are restored
                    // right after. Display-name resolution therefore runs with NameNeedResolving
                    // set and ClsCompliant off, while the Name setter resolves without changing
                    // them.
                    Report.NameNeedResolving = true;
                    OwnerReport.ClsCompliant = false;
                    _DisplayName = ((ReportParameters)ParentElement).ResolveName(value);
                    OwnerReport.ClsCompliant = true;
                    Report.NameNeedResolving = false;
                }

                OnPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// RDL Field (Required).
        /// </summary>
        /// RDL v2010
        public DataType DataType
        {
            get
            {
                // Throws InvalidOperationException when no data type was ever set, a state only
                // the XML constructor can leave.
                return _DataType.Value;

            }
            set
            {
                _DataType = value;
                OnPropertyChanged("DataType");
            }
        }

        /// RDL v2010
        public bool Nullable
        {
            get
            {
                return _Nullable;
            }
            set
            {
                _Nullable = value;
                OnPropertyChanged("Nullable");
            }
        }

        /// RDL v2010
        public DefaultValue DefaultValue
        {
            get
            {
                // Reading creates an empty DefaultValue owned by this parameter, so the field is
                // non-null afterwards; use HasDefaultValue, not a null test, to know whether a
                // default was supplied.
                if (_DefaultValue == null)
                    _DefaultValue = new DefaultValue(OwnerReport, this);

                return _DefaultValue;
            }
            set
            {
                _DefaultValue = value;
                OnPropertyChanged("DefaultValue");
            }
        }

        /// <summary>
        /// This function is for testing default value is available.
        /// </summary>
        public bool HasDefaultValue
        {
            get
            {
                // True when a dataset reference exists or Values holds at least one entry.
                // Example: empty Values and no DataSetReference gives false; null Values with a
                // DataSetReference gives true.
                if (_DefaultValue == null)
                    return false;
                else if (_DefaultValue.Values == null && _DefaultValue.DataSetReference != null)
                    return true;
                else
                    return _DefaultValue.Values != null && (_DefaultValue.Values.Count > 0 || _DefaultValue.DataSetReference != null);
            }
        }

        /// RDL v2010
        public bool AllowBlank
        {
            get
            {
                return _AllowBlank;
            }
            set
            {
                _AllowBlank = value;
                OnPropertyChanged("AllowBlank");
            }
        }

        public string Prompt
        {
            get
            {
                return _Prompt;
            }
            set
            {
                _Prompt = value;
                OnPropertyChanged("Prompt");
            }
        }

        /// RDL v2010
        public bool Hidden
        {
            get
            {
                return _Hidden;
            }
            set
            {
                _Hidden = value;
                OnPropertyChanged("Hidden");
            }
        }

        /// RDL v2010
        public ValidValues ValidValues
        {
            get
            {
                // As with DefaultValue, reading creates an empty ValidValues, so HasValidValues is
                // the test for real content.
                if (_ValidValues == null)
                    _ValidValues = new ValidValues(OwnerReport, this);

                return _ValidValues;
            }
            set
            {
                _ValidValues = value;
                OnPropertyChanged("ValidValues");
            }
        }

        /// <summary>
        /// This property is for testing that valid values have been provided.
        /// </summary>
        public bool HasValidValues
        {
            get
            {
                // Unlike HasDefaultValue, a non-null ParameterValues counts here even when it
                // holds no entries.
                if (_ValidValues == null)
                    return false;
                else if (_ValidValues.ParameterValues != null || _ValidValues.DataSetReference != null)
                    return true;
                else
                    return false;
            }
        }

        public bool MultiValue
        {
            get
            {
                return _MultiValue;
            }
            set
            {
                _MultiValue = value;
                OnPropertyChanged("MultiValue");
            }
        }

        public UsedInQuery UsedInQuery
        {
            get
            {
                return _UsedInQuery;
            }
            set
            {
                _UsedInQuery = value;
                OnPropertyChanged("UsedInQuery");
            }
        }

        public Guid ObjectId
        {
            get
            {
                return _ObjectId;
            }
            set
            {
                _ObjectId = value;
                OnPropertyChanged("ObjectId");
            }
        }

        /// <summary>
        /// Caches a copy from the runtime parameter specification.
        /// The runtime spec and the value set here should equal
        /// during normal execution.
        /// </summary>
        public List<Object> ChosenValue
        {
            get { return _ChosenValue; }
            // Raises no PropertyChanged, unlike the other settable properties.
            set { _ChosenValue = value; }
        }

        public IMetaDataProperties MetaData
        {
            get
            {
                // Built once from _MetaDataString, which is null when no MetaData element was
                // read; from then on WritePropertyRDL writes this object instead of the string.
                if (_MetaData == null)
                    _MetaData = new MetaDataProperties(this, _MetaDataString);

                return _MetaData;
            }
        }

        #endregion
        #region Public MethodS
        /// <summary>
        /// Each of these helpers goes through the lazy property, so calling it creates the
        /// ValidValues or DefaultValue child if it does not exist yet.
        /// </summary>
        public void AddValidValuesDataSetReference(string dataSetName, string valueField, string labelField)
        {
            ValidValues.AddDataSetReference(dataSetName, valueField, labelField);
        }

        public void AddValidValuesParameterValue(string value, string label)
        {
            ValidValues.AddParameterValue(value, label);
        }

        public void AddDefaultValueDataSetReference(string dataSetName, string valueField, string labelField)
        {
            DefaultValue.AddDataSetReference(dataSetName, valueField, labelField);
        }

        public void AddDefaultValueValue(string value)
        {
            DefaultValue.AddValue(value);
        }
        #endregion
        #region RDL serialization

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            // Name is written as an attribute and DataType always as an element. The flags, Prompt
            // and UsedInQuery are written only when they differ from false, null or
            // UsedInQuery.Auto, so reading and then writing drops elements that explicitly held
            // those values.
            rdlWriter.WriteAttributeString("Name", RDLUtil.ToString(_Name));  // required field
            rdlWriter.WriteElementString("DataType", RDLUtil.ToString(_DataType)); // required field
            if (_Nullable)
                rdlWriter.WriteElementString("Nullable", RDLUtil.ToString(_Nullable));
            if (_AllowBlank)
                rdlWriter.WriteElementString("AllowBlank", RDLUtil.ToString(_AllowBlank));
            if (_Prompt != null)
                rdlWriter.WriteElementString("Prompt", Prompt);
            if(_UsedInQuery != UsedInQuery.Auto)
                rdlWriter.WriteElementString("UsedInQuery", RDLUtil.ToString(_UsedInQuery));
            if (_MultiValue)
                rdlWriter.WriteElementString("MultiValue", RDLUtil.ToString(_MultiValue));

            // Guid.Empty stands for no object id, so nothing is written in that case.
            if (_ObjectId != Guid.Empty)
                rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "ObjectId", RDLUtil.ToString(_ObjectId));
            // MetaData is written from the object once the MetaData property has built it;
            // until then the raw text that was read is written.
            if (_MetaData != null)
                rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "MetaData", _MetaData.Xml);
            else if (_MetaDataString != null)
                rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "MetaData", _MetaDataString);

            // DisplayName is always written, even when it equals Name.
            rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "DisplayName", _DisplayName);

        }

        /// <summary>
        /// The Has checks skip the empty children that the lazy DefaultValue and ValidValues
        /// getters create.
        /// </summary>
        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            //HASA DefaultValue      : RDL v2010
            if (HasDefaultValue)
                _DefaultValue.WriteRdl(rdlWriter);

            //HASA ValidValues       : RDL v2010
            if (HasValidValues)
                _ValidValues.WriteRdl(rdlWriter);
        }
        #endregion

        /// <summary>
        /// Only SyncType.Resolve does anything. Both names are re-resolved by writing the fields
        /// directly, so no PropertyChanged is raised and ClsCompliantIdentifier.Check does not run.
        /// ParentElement must be a ReportParameters here, or the cast throws.
        /// </summary>
        internal override void SyncNames(SyncType type)
        {
            if (type == SyncType.Resolve)
            {
                // Name is resolved with NameNeedResolving set and ClsCompliant left as it is;
                // DisplayName is resolved with ClsCompliant off as well, the same flags the
                // DisplayName setter uses.
                Report.NameNeedResolving = true;
                _Name = ((ReportParameters)ParentElement).ResolveName(_Name);
                OwnerReport.ClsCompliant = false;
                _DisplayName = ((ReportParameters)ParentElement).ResolveName(_DisplayName);
                OwnerReport.ClsCompliant = true;
                Report.NameNeedResolving = false;
            }
        }


        /// <summary>
        /// Moves this parameter and its existing DefaultValue and ValidValues to another owner
        /// report. Children not yet created are left to the lazy getters, which build them with the
        /// current OwnerReport.
        /// </summary>
        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();
            base.UpdateOwner(ownerReport);

            if (_DefaultValue != null)
                _DefaultValue.UpdateOwner(ownerReport);

            if (_ValidValues != null)
                _ValidValues.UpdateOwner(ownerReport);
        }

        /// <summary>
        /// Frame 1 is the method that called DEBUGConstraint, such as UpdateOwner, and its name
        /// goes into the trace line with the element tag; a new stack trace is captured on every
        /// call.
        /// </summary>
        protected override void DEBUGConstraint()
        {
            string CallerCaller = new StackTrace().GetFrame(1).GetMethod().Name;
            Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by " + CallerCaller);
        }

        /// <summary>
        /// Called first in both constructors, so ChosenValue is a list, never null, right after
        /// construction.
        /// </summary>
        private void InitDictionaries()
        {
            _ChosenValue = new List<object>();
        }

        #endregion
    }
}
