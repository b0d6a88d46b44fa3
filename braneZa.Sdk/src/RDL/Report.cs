/*
 * Models one report definition held as RDL XML. The XmlNode constructor reads the Report element
 * in several passes, building parameters, data sources and data sets before the body and page
 * sections that refer to them. WriteRdl walks the same children back out, then re-parses its own
 * output against an embedded XSD and logs any schema findings. Names of report items, groupings
 * and data regions are kept unique through two pairs of identifier registries, switched by
 * ClsCompliant between real names and display names. Namespace declarations and unknown prefixed
 * elements met while reading are kept and replayed on write, and a Code element is compiled as VB
 * into a live object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.Text;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.CodeDom;
using Microsoft.VisualBasic;
using System.Reflection;
using System.Text.RegularExpressions;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer.Repository;
using TorriRa.Logging;
using TorriRa.SemanticEngine;
using System.Reflection.Emit;
#pragma warning disable 1591

namespace TorriRa.RDL
{
    /// <SUMMARY>
    /// The Report object.  One report is contained in an RDL file.
    /// </SUMMARY>
    public class Report : IPersistible, IIdentifiable, IRdlBase , INotifyPropertyChanged
    {
        /// <summary>
        /// Shared logger, used by the missing-tag checks in the XML constructor and by
        /// ValidationHandler, which reports schema findings as warnings rather than errors.
        /// </summary>
        private static readonly ILogger LOGGER = SDK.GetLogger(typeof(Report));
        /// <summary>
        /// Manifest resource name of the XSD embedded in the executing assembly. GetXmlSettings
        /// loads it on every call; a name that matches no resource makes GetManifestResourceStream
        /// return null.
        /// </summary>
        private const string RDLSCHEMA = "TorriRa.Sdk.RDLEngine.RDLReportEngine.RDLSchema.ReportDefinition.xsd";

        /// <summary>
        /// Default RDL namespace, written on a new report and used to register the embedded schema.
        /// ProcessUnknownAttribute also accepts Schema2003NamespaceLocation as the xmlns value and
        /// rejects any other value.
        /// </summary>
        public const string SchemaNamespaceLocation = "http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition";
        public const string Schema2003NamespaceLocation = "http://schemas.microsoft.com/sqlserver/reporting/2003/10/reportdefinition";
        /// <summary>
        /// Namespace bound to the nds prefix, to which the nds:-qualified elements and the nds:Name
        /// attribute belong. ProcessUnknownAttribute rejects an xmlns:nds declaration with any
        /// other value.
        /// </summary>
        internal const string NDSNamespaceLocation = "http://schemas.reportvendor.example/rdl/reportdefinition";

        #region Fields
        #region public Regular.NET interface implementations
        /// <summary>
        /// Raised through OnPropertyChanged by the scalar setters and by the page header and footer
        /// methods. The RDLSize objects for width, page size, interactive size and margins also
        /// raise it, relaying their own change events under the matching property name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Private

        /// <summary>
        /// Static, so every Report in the process shares it; the XML constructor resets it to false
        /// at the start of each load.
        /// </summary>
        internal static bool NameNeedResolving = false;
        /// <summary>
        /// Matches a namespace-declaration attribute name whose prefix starts with a letter:
        /// "xmlns:rd" matches, while "xmlns" and "xmlns:1x" do not.
        /// </summary>
        internal const string NamePrefixPattern = @"^xmlns:[a-zA-Z]\w*$"; 
        #region Declaration

        private Guid _AddInId;
        private bool _openAsDirty = false;
        internal static List<Type> TypeList = new List<Type>();
        //For function's validation
        internal static Dictionary<string, List<MemberInfo>> FunctionsMap = new Dictionary<string, List<MemberInfo>>(new CaseInsensitiveCompare());

        //EmbeddedCodeinstances
        private Type _EmbeddedCodeType;
        /// <summary>
        /// _EmbeddedCodeType and this instance are filled only by a successful CompileVBCode. They
        /// hold the type named Code with no namespace from the compiled assembly and an object made
        /// from it with its parameterless constructor. A failed compile leaves the previous pair in
        /// place.
        /// </summary>
        private object _EmbeddedCodeInstance;
     
        //children objects
        private string _Description;
        private string _Author;
        private int _AutoRefresh;
        private DataSources _DataSources;
        private DataSets _DataSets;
        private Body _Body;
        private ReportParameters _ReportParameters;
        private CustomProperties _CustomProperties;

        //report-derived metadata
        private RDLSize _Width;
        private PageHeader _PageHeader;
        private PageFooter _PageFooter;
        private RDLSize _PageHeight;
        private RDLSize _PageWidth;
        private RDLSize _InteractiveHeight;
        private RDLSize _InteractiveWidth;
        private RDLSize _LeftMargin;
        private RDLSize _RightMargin;
        private RDLSize _TopMargin;
        private RDLSize _BottomMargin;
        private EmbeddedImages _EmbeddedImages;
        private Expression _Language;
        private CodeModules _CodeModules;
        private string _Code;
        private Classes _Classes;
        private string _DataTransform;
        private string _DataSchema;
        private string _DataElementName;
        private DataElementStyle _DataElementStyle;
        private Guid _ObjectId;
        /// <summary>
        /// Keeps the raw MetaData text read from XML. MetaData wraps it lazily, and once the
        /// wrapper exists its Xml is written in place of this string.
        /// </summary>
        private string _MetaDataString;
        private IMetaDataProperties _MetaData;

        //internal
        internal List<string> _Warning = new List<string>();
        /// <summary>
        /// Empty except while Write runs. During writing it holds "nds:", so NDSNamespace yields
        /// prefixed element names such as nds:ObjectId; Write sets it back to empty at the end.
        /// </summary>
        internal string _NDSNamespace = "";

        //*Globals & Collection
        private IDictionary _GlobalsDict;
        /// <summary>
        /// The global values (page number, total pages, execution time, report folder, report name)
        /// and the user values (UserID, Language) are exposed through Hashtables of function
        /// objects built by InitDictionaries. Each XML load builds new ones.
        /// </summary>
        private IDictionary _UserDict;
        private FunctionPageNumber _PageNumber;
        private FunctionTotalPages _TotalPages;
        private FunctionExecutionTime _ExecutionTime;
        private FunctionReportFolder _ReportFolder;
        private FunctionReportName _ReportName;
        private IInternalExpression _UserID;
        private IInternalExpression _ClientLanguage;
        /// <summary>
        /// Load log supplied by the XML constructor. ErrorItems returns null while it is unset, as
        /// it is for a report made with the default constructor.
        /// </summary>
        internal ReportLog rl;
        internal bool RepositoryWriting = false;

        // internal identifiers for maintaining unique names
        private bool _ClsCompliant;
        private string _DisplayName;
        /// <summary>
        /// There are two registry pairs, one for report items and one for groupings and data sets,
        /// each with a CLS-compliant-name variant and a display-name variant.
        /// _ReportItemNameIdentifier and _GroupingNameIdentifier point at whichever variant
        /// ClsCompliant selects, so every naming method below works on the active one.
        /// </summary>
        private ClsCompliantIdentifier _ReportItemNameClsCompliantIdentifier;
        private DisplayNameIdentifier _ReportItemNameDisplayNameIdentifier;
        private ClsCompliantIdentifier _GroupingNameClsCompliantIdentifier;
        private DisplayNameIdentifier _GroupingNameDisplayNameIdentifier;
        private BaseIdentifier _ReportItemNameIdentifier;
        private BaseIdentifier _GroupingNameIdentifier;

        // globals for engine
        internal static readonly Report ReportForClone = new Report();
        /// <summary>
        /// Shared instances created during type initialisation. RemovePageHeader and
        /// RemovePageFooter hand detached sections to ReportForFactory as their owner.
        /// </summary>
        internal static readonly Report ReportForFactory = new Report();
        internal bool IsCopyAction = false;

        /// <summary>
        /// Keyed by attribute local name or element prefix. The default constructor seeds "xmlns"
        /// and "nds", loading adds further prefixed declarations, and every value is written back
        /// as an attribute of the Report element. Dictionary.Add throws on a duplicate key.
        /// </summary>
        private Dictionary<string, RDLXmlNode> _RDLAttributes = new Dictionary<string, RDLXmlNode>();
        /// <summary>
        /// Unknown elements with a declared prefix, kept verbatim by ProcessUnknownElement and
        /// appended after all known children on write.
        /// </summary>
        private List<RDLXmlNode> _ProperietaryElements = new List<RDLXmlNode>();

        /// <summary>
        /// Recreated empty by every InitDictionaries call.
        /// </summary>
        private List<ObjectReplacement> _ObjectReplacementList;

        // range used when reading the page size
        private double max = double.MaxValue;
        /// <summary>
        /// max, min and rangetype are passed to RDLSize for PageHeight and PageWidth only. Nothing
        /// in this class assigns them, so max stays double.MaxValue and min and rangetype hold
        /// their type defaults.
        /// </summary>
        private double min;
        private RdlUnitType rangetype;

        #endregion
        #endregion

        #endregion


        #region Constructor
        /// <summary>
        /// Static field initialisers, including LOGGER and the two shared Report instances, run in
        /// textual order before this body. Those instances are therefore constructed before
        /// RDLUtil.InitVBDictionary is called.
        /// </summary>
        static Report()
        {
            RDLUtil.InitVBDictionary();
        }

        /// <summary>
        /// Builds an empty report with an 8 in body and an 8 in width, CLS-compliant naming active,
        /// and the default and nds namespace declarations in _RDLAttributes. The XML constructor
        /// chains here first, so these defaults exist before any element is read.
        /// </summary>
        public Report()
        {
            InitDictionaries();
            _Body = new Body(this, "8 in");
            _Width = new RDLSize(this, "8 in");
            // Relays size changes as a Width change on the report. Every RDLSize assigned to a
            // size field gets the same kind of handler; without it, edits made through the RDLSize
            // would not reach listeners of this report.
            _Width.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("Width"); };
            _ReportItemNameClsCompliantIdentifier = new ClsCompliantIdentifier(this);
            _ReportItemNameDisplayNameIdentifier = new DisplayNameIdentifier(this);
            _GroupingNameClsCompliantIdentifier = new ClsCompliantIdentifier(this);
            _GroupingNameDisplayNameIdentifier = new DisplayNameIdentifier(this);
            // Setting the property rather than the field also points the active identifiers at the
            // CLS-compliant registries.
            ClsCompliant = true;
            // Parsing a tiny Report element yields real XmlAttribute objects for the two
            // declarations. The default declaration has local name "xmlns" and the prefixed one
            // has local name "nds", and these become the dictionary keys.
            string xml = "<Report xmlns=\"" + Report.SchemaNamespaceLocation + "\" xmlns:nds=\"" + Report.NDSNamespaceLocation + "\" />";
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            _RDLAttributes.Add(doc.FirstChild.Attributes[0].LocalName, new RDLXmlNode(doc.FirstChild.Attributes[0]));
            _RDLAttributes.Add(doc.FirstChild.Attributes[1].LocalName, new RDLXmlNode(doc.FirstChild.Attributes[1]));
        }
        
        /// <summary>
        /// Loads a Report element on top of a default report. Every assignment replaces an object
        /// the default constructor already made, so elements absent from the XML keep those
        /// defaults, such as the 8 in body and width.
        /// </summary>
        public Report(XmlNode xNode, ReportLog replog) : this()
        {
            NameNeedResolving = false;
            //*Globals & Collection            
            InitDictionaries();
            this.rl = replog;
            // Only nds:Name is read as data. Every other attribute, namespace declarations
            // included, goes through ProcessUnknownAttribute, which can throw on a wrong namespace
            // value. Matching uses the qualified name, so the literal prefix nds is required.
            foreach (XmlAttribute xmlAttribute in xNode.Attributes)
            {
                switch (xmlAttribute.Name)
                {
                    case ("nds:Name"):
                        Name = xmlAttribute.Value;
                        break;
                    default:
                        ProcessUnknownAttribute(xmlAttribute);
                        break;
                }
            }

            //iterate through all subnodes and try to compile any code
            foreach (XmlNode xmlNode in xNode.ChildNodes)
            {
                // First pass compiles Code before anything else, so the embedded code type and
                // instance exist when later elements are built. Unlike the Code setter, this pass
                // does not examine the returned error text; after a failed compile the field still
                // holds the source.
                switch (xmlNode.Name)
                {
                    case ("Code"):
                        _Code = xmlNode.InnerText;
                        CompileVBCode(_Code);
                        break;
                }
            }

            //iterate through all subnodes and load the ReportParameters, because the ReportParameters
            //need to be loaded before being recalled by the query
            foreach (XmlNode xmlNode in xNode.ChildNodes)
            {
                switch (xmlNode.Name)
                {
                    case ("ReportParameters"):
                        _ReportParameters = new ReportParameters(this, null, xmlNode);
                        break;
                }
            }

            //iterate through all subnodes and load the DataSources, because the DataSources
            //need to be loaded before being recalled by the Body
            foreach (XmlNode xmlNode in xNode.ChildNodes)
            {
                switch (xmlNode.Name)
                {
                    case ("DataSources"):
                        _DataSources = new DataSources(this, null, xmlNode);
                        break;
                }
            }

            // first load DataSets if there is any, because the DataSets
            // need to be loaded before being recalled by the Body
            foreach (XmlNode xmlNode in xNode.ChildNodes)
            {
                switch (xmlNode.Name)
                {
                    case ("DataSets"):
                        _DataSets = new DataSets(this, null, xmlNode);
                        break;
                    case ("EmbeddedImages"):
                        // we need to do embedded image before the children, because PageHeader and PageFooter may refer
                        // to an image, even though they are followed by body and dataset
                        _EmbeddedImages = new EmbeddedImages(this, null, xmlNode);
                        break;
                }
            }

            //parse rest of RDL statement
            foreach (XmlNode xmlNode in xNode.ChildNodes)
            {
                // Last pass: only element nodes are considered, so comments and whitespace are
                // skipped. The five kinds handled by earlier passes fall through without work, and
                // anything unrecognised goes to ProcessUnknownElement.
                if (xmlNode.NodeType == XmlNodeType.Element)
                {
                    switch (xmlNode.Name)
                    {
                        // These kinds were loaded by the earlier passes. They are listed here so
                        // they do not reach ProcessUnknownElement, which would throw for these
                        // unprefixed names.
                        case ("ReportParameters"):
                            break;
                        case ("DataSources"):
                            break;
                        case ("DataSets"):
                            break;
                        case ("EmbeddedImages"):
                            break;
                        case ("Code"):
                            break;
                        case ("Description"):
                            Description = xmlNode.InnerText.Trim();
                            break;
                        case ("Author"):
                            Author = xmlNode.InnerText.Trim();
                            break;
                        case ("AutoRefresh"):
                            // RDLUtil.Integer converts the trimmed text. The AutoRefresh setter
                            // raises a change only when the value differs from the current one,
                            // which is 0 on a fresh report.
                            AutoRefresh = RDLUtil.Integer(xmlNode.InnerText.Trim());
                            break;
                        case ("Body"):
                            // Replaces the default body made by the default constructor.
                            _Body = new Body(this, xmlNode);
                            break;
                        // A bare Custom element becomes a single custom property named "Custom"
                        // holding the inner XML. A CustomProperties element replaces this
                        // collection, and the reverse also holds, so whichever element comes last
                        // wins.
                        case ("Custom"):
                            _CustomProperties = new CustomProperties(this, null);
                            _CustomProperties.Add("Custom", xmlNode.InnerXml.Trim());
                            break;
                        case ("CustomProperties"):
                            _CustomProperties = new CustomProperties(this, null, xmlNode);
                            break;
                        case ("Width"):
                            // Replaces the default 8 in width. A fresh handler is attached because
                            // the new RDLSize has none.
                            _Width = new RDLSize(this, xmlNode);
                            _Width.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("Width"); };
                            break;
                        case ("PageHeader"):
                            _PageHeader = new PageHeader(this, xmlNode);
                            break;
                        case ("PageFooter"):
                            _PageFooter = new PageFooter(this, xmlNode);
                            break;
                        case ("PageHeight"):
                            // Page sizes are built with the max, min and rangetype fields, unlike
                            // the other sizes.
                            _PageHeight = new RDLSize(this, xmlNode, max, min, rangetype);
                            _PageHeight.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("PageHeight"); };
                            break;
                        case ("PageWidth"):
                            _PageWidth = new RDLSize(this, xmlNode, max, min, rangetype);
                            _PageWidth.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("PageWidth"); };
                            break;
                        case ("InteractiveHeight"):
                            _InteractiveHeight = new RDLSize(this, xmlNode);
                            _InteractiveHeight.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("InteractiveHeight"); };
                            break;
                        case ("InteractiveWidth"):
                            _InteractiveWidth = new RDLSize(this, xmlNode);
                            _InteractiveWidth.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("InteractiveWidth"); };
                            break;
                        case ("LeftMargin"):
                            _LeftMargin = new RDLSize(this, xmlNode);
                            _LeftMargin.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("LeftMargin"); };
                            break;
                        case ("RightMargin"):
                            _RightMargin = new RDLSize(this, xmlNode);
                            _RightMargin.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("RightMargin"); };
                            break;
                        case ("TopMargin"):
                            _TopMargin = new RDLSize(this, xmlNode);
                            _TopMargin.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("TopMargin"); };
                            break;
                        case ("BottomMargin"):
                            _BottomMargin = new RDLSize(this, xmlNode);
                            _BottomMargin.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("BottomMargin"); };
                            break;
                        case ("Language"):
                            // Reading Language creates an empty string expression on first use;
                            // the trimmed text is then given to it as its source.
                            Language.SetSourceAndValidate(xmlNode.InnerText.Trim());
                            break;
                        case ("CodeModules"):
                            _CodeModules = new CodeModules(this, xmlNode);
                            break;
                        case ("Classes"):
                            _Classes = new Classes(this, xmlNode);
                            break;
                        case ("DataTransform"):
                            _DataTransform = xmlNode.InnerText.Trim();
                            break;
                        case ("DataSchema"):
                            _DataSchema = xmlNode.InnerText.Trim();
                            break;
                        case ("DataElementName"):
                            DataElementName = xmlNode.InnerText.Trim();
                            break;
                        case ("DataElementStyle"):
                            // RDLUtil.ConvertToEnum turns the node's content into the enum value.
                            _DataElementStyle = RDLUtil.ConvertToEnum<DataElementStyle>(xmlNode);
                            break;
                        case ("ObjectId"):
                        // Each nds-specific value is accepted both bare and with the nds: prefix.
                        // The Guid constructor throws FormatException for text that is not a GUID,
                        // which aborts the load.
                        case ("nds:ObjectId"):
                            _ObjectId = new Guid(xmlNode.InnerText.Trim());
                            break;
                        case ("MetaData"):
                        case ("nds:MetaData"):
                            // Stored as text; MetaDataProperties is built only when MetaData is
                            // first read.
                            _MetaDataString = xmlNode.InnerText.Trim();                            
                            break;
                        case ("AddInId"):
                        case ("nds:AddInId"):
                            _AddInId = new Guid(xmlNode.InnerText.Trim());
                            break;
                        case ("DisplayName"):
                        case ("nds:DisplayName"):
                            DisplayName = xmlNode.InnerText.Trim();
                            break;
                        default:
                            // ProcessUnknownElement keeps prefixed elements and throws for
                            // unprefixed ones, so an unknown plain element ends the load.
                            ProcessUnknownElement(xmlNode);
                            break;
                    }
                }
            }

            if (_Body == null)
            {
                LOGGER.Warn(string.Format("RDLLoggerMessage.UnknownTag", "Body", this.GetType().Name));
                throw new RDLException("RDLEngine.RDLObjects.RequiredTagNotSpecified", new[] { "Body", this.GetType().Name });
            }

            if (_Width == null)
            {
                LOGGER.Warn(string.Format("RDLLoggerMessage.UnknownTag", "Width", this.GetType().Name));
                throw new RDLException("RDLEngine.RDLObjects.RequiredTagNotSpecified", new[] { "Width", this.GetType().Name });
            }

            if (string.IsNullOrEmpty(_DisplayName))
            {
                DisplayName = Name;
            }
        }
        #endregion


        #region Properties

        public bool OpenAsDirty
        {
            get
            {
                return _openAsDirty;
            }
            set
            {
                _openAsDirty = value;
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy; entries added through it are written as
        /// attributes by WritePropertyRDL.
        /// </summary>
        internal Dictionary<string, RDLXmlNode> RDLAttributes
        {
            get
            {
                return _RDLAttributes;
            }
        }

        /// <summary>
        /// Holds "nds:" only while Write is running and is empty otherwise.
        /// </summary>
        public string NDSNamespace
        {
            get { return _NDSNamespace; }
        }


        /// <SUMMARY>
        /// Gets or sets the report's name
        /// </SUMMARY>
        public string Name
        {
            // Name and DisplayName share _DisplayName, so both always return the same text.
            // Setting Name raises only a Name change.
            get { return DisplayName; }
            set
            {
                if (_DisplayName != value)
                {
                    _DisplayName = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Report's display name
        /// </summary>
        public string DisplayName
        {
            get { return _DisplayName; }
            // Trace: setting DisplayName to "Sales" stores it, then assigns Name, whose setter
            // finds the field already equal and does nothing. Only a DisplayName change is raised.
            set
            {
                if (_DisplayName != value)
                {
                    _DisplayName = value;
                    Name = _DisplayName;
                    OnPropertyChanged("DisplayName");
                }
            }
        }

        /// <summary>
        /// Gets the Label of the Report, which is equal to DisplayName if it is not null,
        /// or Name if it is null
        /// </summary>
        public Expression Label
        {
            // A new string expression is created from _DisplayName on every read.
            get { return ExpressionFactory.CreateExpression(_DisplayName, ExpressionType.String); }
        }

        /// <SUMMARY>
        /// Gets or sets the report's description
        /// </SUMMARY>
        public string Description
        {
            get { return _Description; }
            set
            {
                if (_Description != value)
                {
                    _Description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        /// <SUMMARY>
        /// Gets or sets the report's author
        /// </SUMMARY>
        public string Author
        {
            get { return _Author; }
            set
            {
                if (_Author != value)
                {
                    _Author = value;
                    OnPropertyChanged("Author");
                }
            }
        }

        /// <SUMMARY>
        /// Gets or sets the report's "auto refresh" interval.  This allows
        /// the report to be automatically updated in preview mode.  It is
        /// specified in seconds.
        /// </SUMMARY>
        public int AutoRefresh
        {
            get { return _AutoRefresh; }
            set
            {
                if (_AutoRefresh != value)
                {
                    _AutoRefresh = value;
                    OnPropertyChanged("AutoRefresh");
                }
            }
        }

        /// <SUMMARY>
        /// Gets the DataSources object for this report.
        /// </SUMMARY>
        public DataSources DataSources
        {
            get
            {
                // Reading this property creates an empty collection on first use. WriteElementRDL
                // tests the field, so a collection created this way is written even if it stays
                // empty.
                if (_DataSources == null)
                {
                    //Automatically create DataSources for easy access later on
                    _DataSources = new DataSources(this, null);
                }
                return _DataSources;
            }
        }

        /// <SUMMARY>
        /// Gets the DataSets collection for this report.
        /// </SUMMARY>
        public DataSets DataSets
        {
            get
            {
                // Same lazy creation as DataSources: a collection that was only read and left
                // empty is still written.
                if (_DataSets == null)
                {
                    //Automatically create DataSets for easy access later on
                    _DataSets = new DataSets(this, null);
                }
                return _DataSets;
            }
        }

        /// <SUMMARY>
        /// Gets the body of this report.
        /// </SUMMARY>
        public Body Body
        {
            get { return _Body; }
        }

        /// <SUMMARY>
        /// Gets the ReportParameters object for this report.
        /// </SUMMARY>
        public ReportParameters ReportParameters
        {
            get
            {
                // Same lazy creation; the empty collection made here is written afterwards.
                if (_ReportParameters == null)
                {
                    //Automatically create ReportParameters for easy access later on
                    _ReportParameters = new ReportParameters(this, null);
                }
                return _ReportParameters;
            }
        }

        /// <SUMMARY>
        /// Gets the CustomProperties object for this report.
        /// </SUMMARY>
        public CustomProperties Custom
        {
            get
            {
                // Same lazy creation; once read, an empty custom property collection is written.
                if (_CustomProperties == null)
                {
                    //Automatically create CustomProperties for easy access later on
                    _CustomProperties = new CustomProperties(this, null);
                }
                return _CustomProperties;
            }
        }

        /// <SUMMARY>
        /// Gets the width of the report.
        /// </SUMMARY>
        public RDLSize Width
        {
            get
            {
                // A width created here is 0 in, and WritePropertyRDL omits it because Width is
                // written only when its Points value is non-zero.
                if (_Width == null)
                {
                    _Width = new RDLSize(this, "0 in");
                    _Width.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("Width"); };
                }
                return _Width;
            }
        }

        public PageHeader PageHeader
        {
            get { return _PageHeader; }
        }

        public PageFooter PageFooter
        {
            get { return _PageFooter; }
        }

        /// <SUMMARY>
        /// Gets the height of the report.
        /// </SUMMARY>
        public RDLSize PageHeight
        {
            get
            {
                // The default is 11 in by 8.5 in (US Letter). WritePropertyRDL skips PageHeight
                // when its string form is exactly "11in", so this default is left out whenever its
                // ToString has that form.
                if (_PageHeight == null)
                {
                    _PageHeight = new RDLSize(this, "11 in");
                    _PageHeight.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("PageHeight"); };
                }
                return _PageHeight;
            }
        }

        /// <SUMMARY>
        /// Gets the width of the report.
        /// </SUMMARY>
        public RDLSize PageWidth
        {
            get
            {
                if (_PageWidth == null)
                {
                    // The default width is 8.5 in; it is written only when its string form differs
                    // from "8.5in".
                    _PageWidth = new RDLSize(this, "8.5 in");
                    _PageWidth.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("PageWidth"); };
                }
                return _PageWidth;
            }
        }

        /// <SUMMARY>
        /// Gets the InteractiveHeight for the report.
        /// </SUMMARY>
        public RDLSize InteractiveHeight
        {
            get
            {
                if (_InteractiveHeight == null)
                {
                    // Defaults to the current string of PageHeight, reading that property and so
                    // creating it if needed. Once created, this size is always written, even when
                    // it equals the page height, because WritePropertyRDL only tests for null.
                    _InteractiveHeight = new RDLSize(this, PageHeight.ToString());
                    _InteractiveHeight.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("InteractiveHeight"); };
                }
                return _InteractiveHeight;
            }
        }

        /// <SUMMARY>
        /// Gets the InteractiveWidth for the report.
        /// </SUMMARY>
        public RDLSize InteractiveWidth
        {
            get
            {
                if (_InteractiveWidth == null)
                {
                    // Defaults to the current string of PageWidth, which is created on demand, and
                    // once created is always written.
                    _InteractiveWidth = new RDLSize(this, PageWidth.ToString());
                    _InteractiveWidth.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("InteractiveWidth"); };
                }
                return _InteractiveWidth;
            }
        }

        /// <SUMMARY>
        /// Gets the left margin for the report.
        /// </SUMMARY>
        public RDLSize LeftMargin
        {
            get
            {
                if (_LeftMargin == null)
                {
                    // Margins default to 0 in and are written only when their Size is non-zero;
                    // the other three margins follow the same rule.
                    _LeftMargin = new RDLSize(this, "0 in");
                    _LeftMargin.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("LeftMargin"); };
                }
                return _LeftMargin;
            }
        }

        /// <SUMMARY>
        /// Gets the right margin for the report.
        /// </SUMMARY>
        public RDLSize RightMargin
        {
            get
            {
                if (_RightMargin == null)
                {
                    _RightMargin = new RDLSize(this, "0 in");
                    _RightMargin.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("RightMargin"); };
                }
                return _RightMargin;
            }
        }

        /// <SUMMARY>
        /// Gets the top margin for the report.
        /// </SUMMARY>
        public RDLSize TopMargin
        {
            get
            {
                if (_TopMargin == null)
                {
                    _TopMargin = new RDLSize(this, "0 in");
                    _TopMargin.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("TopMargin"); };
                }
                return _TopMargin;
            }
        }

        /// <SUMMARY>
        /// Gets the bottom margin for the report.
        /// </SUMMARY>
        public RDLSize BottomMargin
        {
            get
            {
                if (_BottomMargin == null)
                {
                    _BottomMargin = new RDLSize(this, "0 in");
                    _BottomMargin.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("BottomMargin"); };
                }
                return _BottomMargin;
            }
        }

        /// <SUMMARY>
        /// Gets the list of embedded images in the report
        /// </SUMMARY>
        public EmbeddedImages EmbeddedImages
        {
            get { return _EmbeddedImages; }
            // The internal setter replaces the collection without raising a change event.
            internal set { _EmbeddedImages = value; }
        }

        /// <SUMMARY>
        /// Gets or sets the language that this report uses.
        /// </SUMMARY>
        public Expression Language
        {
            get
            {
                // Created empty on first read. WritePropertyRDL writes Language only when the
                // source text is non-empty, so an untouched expression adds nothing.
                if (_Language == null)
                {
                    _Language = ExpressionFactory.CreateExpression("", ExpressionType.String);
                }
                return _Language;
            }
        }

        /// <SUMMARY>
        /// Gets the Shared resources embedded in the report.
        /// </SUMMARY>
        internal CodeModules CodeModules
        {
            get { return _CodeModules; }
        }

        /// <SUMMARY>
        /// Gets or sets code contained in this report.
        /// </SUMMARY>
        public string Code
        {
            get { return _Code; }
            set
            {
                //Test it here
                string msg = CompileVBCode(value);
                if (msg != String.Empty) // has msg
                {
                    throw new System.Exception(msg);
                }
                _Code = value;
            }
        }

        /// <SUMMARY>
        /// Gets the .NET Framework components embedded in this report.
        /// </SUMMARY>
        internal Classes Classes
        {
            get { return _Classes; }
        }

        /// <SUMMARY>
        /// Gets or sets the report's data transformation (RDL or XslTransform).
        /// </SUMMARY>
        public string DataTransform
        {
            get { return _DataTransform; }
            set
            {
                if (_DataTransform != value)
                {
                    _DataTransform = value;
                    OnPropertyChanged("DataTransform");
                }
            }
        }

        /// <SUMMARY>
        /// Gets or sets the report's data schema.  This references a field in
        /// the dataset specified above.
        /// </SUMMARY>
        public string DataSchema
        {
            get { return _DataSchema; }
            set
            {
                if (_DataSchema != value)
                {
                    _DataSchema = value;
                    OnPropertyChanged("DataSchema");
                }
            }
        }

        /// <SUMMARY>
        /// Gets or sets the report's data element name.  This references
        /// an entry from the data schema above.
        /// </SUMMARY>
        public string DataElementName  // no xmlSchema restriction
        {
            get { return _DataElementName; }
            set
            {
                // The early return means that assigning the current value, null included, skips
                // the identifier check.
                if (_DataElementName == value)
                {
                    return;
                }

                // throws a exception if the value is not valid
                ClsCompliantIdentifier.Check(value);

                // Reached only when Check did not throw, so an invalid name leaves the old value
                // in place.
                _DataElementName = value;
                OnPropertyChanged("DataElementName");
            }
        }

        /// <SUMMARY>
        /// Gets or sets the report's data element style.
        /// </SUMMARY>
        public DataElementStyle DataElementStyle
        {
            get { return _DataElementStyle; }
            set
            {
                if (_DataElementStyle != value)
                {
                    _DataElementStyle = value;
                    OnPropertyChanged("DataElementStyle");
                }
            }
        }

        public Guid ObjectId
        {
            get { return _ObjectId; }
            set
            {
                if (_ObjectId != value)
                {
                    _ObjectId = value;
                    OnPropertyChanged("ObjectId");
                }
            }
        }

        public IMetaDataProperties MetaData
        {
            get
            {
                // Built on first read from whatever text was loaded, which may be null. From then
                // on, writing uses the wrapper rather than _MetaDataString.
                if(_MetaData == null)
                {
                    _MetaData = new MetaDataProperties(this, _MetaDataString);
                }
                return _MetaData;
            }
        }

        public Guid AddInId
        {
            get { return _AddInId; }
            set
            {
                if (_AddInId != value)
                {
                    _AddInId = value;
                    OnPropertyChanged("AddInId");
                }
            }
        }

        /// <SUMMARY>
        /// Gets this report's validation hashtable
        /// </SUMMARY>
        internal List<string> ErrorItems
        {
            get
            {
                return rl != null ? rl.ErrorItems : null;
            }
        }

        /// <SUMMARY>
        /// Temporary solution for action and page header code function reference to PageNumber and PageCount field
        /// </SUMMARY>
        public IDictionary GlobalsDict
        {
            get { return _GlobalsDict; }
        }

        /// <SUMMARY>
        /// Temporary solution for action and page header code function reference to PageNumber and PageCount field
        /// </SUMMARY>
        public IDictionary UserDict
        {
            get { return _UserDict; }
        }

        //all report items and table items, by name
        internal Dictionary<string, IReportLink> ReportItemsDict
        {
            // Returns the dictionary of whichever report-item registry ClsCompliant currently
            // selects. IsNameUsed and the DefaultName methods switch the mode for the length of
            // the call and restore CLS-compliant mode afterwards.
            get { return _ReportItemNameIdentifier.NamesDictionary; }
        }

        //all report items and table items, by name
        internal Dictionary<string, IReportLink> ReportItemDisplayNameDict
        {
            get { return _ReportItemNameDisplayNameIdentifier.NamesDictionary; }
        }
        //all report items that are indexed for aggregation, by name
        internal Dictionary<string, IReportLink> ReportItemsAggrDict
        {
            // Group names and data set names share this registry, and AddElementName also enters
            // data regions here.
            get { return _GroupingNameIdentifier.NamesDictionary; }
        }

        public List<ObjectReplacement> ObjectReplacementList
        {
            get { return _ObjectReplacementList; }
        }

        /// <summary>
        /// Switching the mode changes which registries every naming method reads and writes; it
        /// does not move names between registries.
        /// </summary>
        internal bool ClsCompliant
        {
            get { return _ClsCompliant; }
            set
            {
                _ClsCompliant = value;
                if (value)
                {
                    _ReportItemNameIdentifier = _ReportItemNameClsCompliantIdentifier;
                    _GroupingNameIdentifier = _GroupingNameClsCompliantIdentifier;
                }
                else
                {
                    _ReportItemNameIdentifier = _ReportItemNameDisplayNameIdentifier;
                    _GroupingNameIdentifier = _GroupingNameDisplayNameIdentifier;
                }
            }
        }

        public List<string> Warning
        {
            get
            {
                return _Warning;
            }
        }

        
        internal object EmbeddedCodeInstance
        {
            get
            {
                return _EmbeddedCodeInstance;
            }
        }

        internal Type EmbeddedCodeType
        {
            get
            {
                return _EmbeddedCodeType;
            }
        }

        #endregion

        #region Internal NamedReferences

        #region AddElementName
        /// <SUMMARY>
        /// Adds an item's identifier to this report's item dictionary.
        /// </SUMMARY>
        /// <PARAM name="globalNameCategory"></PARAM>        
        /// <PARAM name="name">The ReportItem's identifier</PARAM>
        /// <PARAM name="reportLink">The ReportItem</PARAM>
        internal void AddElementName(GlobalNameCategory globalNameCategory, string name, IReportLink reportLink)
        {
            // ReportItem and GroupingDataset names each go into one registry. A data region is
            // entered into both, because its name must clash neither with report items nor with
            // groupings and data sets.
            switch (globalNameCategory)
            {
                case GlobalNameCategory.ReportItem:
                    _ReportItemNameIdentifier.AddElementName(name, reportLink);
                    break;
                case GlobalNameCategory.GroupingDataset:
                    _GroupingNameIdentifier.AddElementName(name, reportLink);
                    break;                
                case GlobalNameCategory.DataRegion:
                    // On a clash, a free alternative is computed without being stored and is
                    // passed to NameOccupiedMessage together with the type of the element already
                    // holding the name. Nothing is registered in that case.
                    if (_ReportItemNameIdentifier.IsNameUsed(name))
                    {
                        string newName = _ReportItemNameIdentifier.CreateDefaultName(name, reportLink, false);
                        RDLExceptionHelper.NameOccupiedMessage(name, _ReportItemNameIdentifier.NamesDictionary[name].GetType().Name, newName);
                    }
                    else if (_GroupingNameIdentifier.IsNameUsed(name))
                    {
                        string newName = _GroupingNameIdentifier.CreateDefaultName(name, reportLink, false);
                        RDLExceptionHelper.NameOccupiedMessage(name, _GroupingNameIdentifier.NamesDictionary[name].GetType().Name, newName);
                    }
                    else
                    {
                        _ReportItemNameIdentifier.AddElementName(name, reportLink);
                        _GroupingNameIdentifier.AddElementName(name, reportLink);
                    }
                    break;
            }
        }
        #endregion

        #region RenameElement
        /// <SUMMARY>
        /// Adds an item's identifier to this report's item dictionary.
        /// </SUMMARY>
        /// <PARAM name="globalNameCategory"></PARAM>        
        /// <PARAM name="oldName">The ReportItem 's old identifier</PARAM>
        /// <PARAM name="newName">The ReportItem 's new identifier</PARAM>
        /// <PARAM name="reportLink">The report link element in which the name is stored</PARAM>
        internal void RenameElement(GlobalNameCategory globalNameCategory, string oldName, string newName, IReportLink reportLink)
        {
            // Report items and groupings are renamed inside their own registry. A data region is
            // first added under the new name in both registries, and the old name is then removed
            // from both; a null oldName means there is nothing to remove.
            switch (globalNameCategory)
            {
                case GlobalNameCategory.ReportItem:
                    _ReportItemNameIdentifier.Rename(oldName, newName, reportLink);
                    break;
                case GlobalNameCategory.GroupingDataset:                    
                    _GroupingNameIdentifier.Rename(oldName, newName, reportLink);
                    break;
                case GlobalNameCategory.DataRegion:
                    AddElementName(GlobalNameCategory.DataRegion, newName, reportLink);
                    if (oldName != null)
                        RemoveElementName(GlobalNameCategory.DataRegion, oldName);
                    break;
            }
        }
        #endregion

        #region ResoveElementName
        /// <SUMMARY>
        /// Resolves a name, returning another if the specified name is already in
        /// the found items dictionary.
        /// </SUMMARY>
        /// <PARAM name="globalNameCategory"></PARAM>        
        /// <PARAM name="name">The base name to resolve.</PARAM>
        /// <PARAM name="reportLink">The report link which this name is referring to. It can be null</PARAM>
        /// <PARAM name="isPersistent">If it's true - Save the name into dictionary. It's false by default.</PARAM>
        /// <RETURNS>
        /// An unused name starting with the base name specified.
        /// </RETURNS>
        internal string ResolveElementName(GlobalNameCategory globalNameCategory, string name, IReportLink reportLink, bool isPersistent)
        {
            // Returns a name not yet in use for the category. ReportItem and GroupingDataset
            // delegate to their registry, and unlisted categories give null.
            switch (globalNameCategory)
            {
                case GlobalNameCategory.ReportItem:
                    return _ReportItemNameIdentifier.ResolveName(name, reportLink);
                case GlobalNameCategory.GroupingDataset:
                    return _GroupingNameIdentifier.ResolveName(name, reportLink);
                case GlobalNameCategory.DataRegion:                    
                    // Dataregion name need to be saved in both dictionary
                    string newName = name;
                    // A data region name must be free in both registries. Trace for a taken
                    // "Table3": the regex strips the trailing digits to leave "Table", then
                    // appends the number BaseIdentifier.FindFirstFreeNumber picks from both
                    // registries' suffix lists. A free name is returned unchanged.
                    if (_ReportItemNameIdentifier.NamesDictionary.ContainsKey(name) || _GroupingNameIdentifier.NamesDictionary.ContainsKey(name))
                    {
                        List<int> usedSuffixList = _ReportItemNameIdentifier.SuffixNumberList(name);
                        usedSuffixList.AddRange(_GroupingNameIdentifier.SuffixNumberList(name));
                        newName = System.Text.RegularExpressions.Regex.Replace(name, @"\d+$", String.Empty) + BaseIdentifier.FindFirstFreeNumber(usedSuffixList);
                    }
                    // Only a persistent call reserves the result, in both registries. Otherwise
                    // the registries are untouched, and a second identical call returns the same
                    // name.
                    if (isPersistent)
                    {
                        _ReportItemNameIdentifier.AddElementName(newName, reportLink);
                        _GroupingNameIdentifier.AddElementName(newName, reportLink);
                    }
                    return newName;                    
                default:
                    return null;
            }
        }
        #endregion

        #region RemoveElementName
        /// <SUMMARY>
        /// Removes a name from this report's item dictionary.
        /// </SUMMARY>
        /// <PARAM name="globalNameCategory">The name category of the element</PARAM>
        /// <PARAM name="elementName">The name of the element to remove.</PARAM>
        internal void RemoveElementName(GlobalNameCategory globalNameCategory, string elementName)
        {
            // A data region is removed from both registries, mirroring how AddElementName entered
            // it.
            switch (globalNameCategory)
            {
                case GlobalNameCategory.ReportItem:
                    _ReportItemNameIdentifier.RemoveName(elementName);
                    break;
                case GlobalNameCategory.GroupingDataset:                    
                    _GroupingNameIdentifier.RemoveName(elementName);
                    break;
                case GlobalNameCategory.DataRegion:
                    _ReportItemNameIdentifier.RemoveName(elementName);
                    _GroupingNameIdentifier.RemoveName(elementName);
                    break;
            }
        }
        #endregion 

        #region CreateDefaultElementName

        /// <summary>
        /// Shorthand for a non-persistent default with no link, so nothing is reserved.
        /// </summary>
        internal string CreateDefaultElementName(GlobalNameCategory globalNameCategory, string elementName)
        {
            return this.CreateDefaultElementName(globalNameCategory, elementName, null, false);
        }
        /// <summary>
        /// Data regions go through ResolveElementName, so the name is checked against both
        /// registries. The other listed categories use their registry's CreateDefaultName, and
        /// unlisted categories return null.
        /// </summary>
        internal string CreateDefaultElementName(GlobalNameCategory globalNameCategory, string elementName, IReportLink reportLink, bool isPersistent)
        {
            switch (globalNameCategory)
            {
                case GlobalNameCategory.ReportItem:
                    return _ReportItemNameIdentifier.CreateDefaultName(elementName, reportLink, isPersistent);
                case GlobalNameCategory.GroupingDataset:
                    return _GroupingNameIdentifier.CreateDefaultName(elementName, reportLink, isPersistent);
                case GlobalNameCategory.DataRegion:
                    return this.ResolveElementName(GlobalNameCategory.DataRegion, elementName, reportLink, isPersistent);
            }
            return null;
        }
        #endregion 
        #endregion

        #region Public IIdentifiable Implementation

        /// <summary>
        /// Checks a name against the registry or collection for the element type. The key type
        /// picks the registry variant for the call (Name selects CLS-compliant names, any other key
        /// display names), and CLS-compliant mode is restored before returning. Data regions are
        /// checked only against report-item names, and unlisted element types report false.
        /// </summary>
        public bool IsNameUsed(IdentifiableKeyType identifiableKeyType, IdentifiableElementType elementType, string name)
        {                        
            this.ClsCompliant = identifiableKeyType == IdentifiableKeyType.Name;
            bool isUsed = false;
            switch (elementType)
            {
                case IdentifiableElementType.Textbox:
                case IdentifiableElementType.Line:
                case IdentifiableElementType.Rectangle:
                case IdentifiableElementType.Image:
                case IdentifiableElementType.Matrix:
                case IdentifiableElementType.Table:
                case IdentifiableElementType.Chart:
                case IdentifiableElementType.List:
                    isUsed = _ReportItemNameIdentifier.IsNameUsed(name);
                    break;
                case IdentifiableElementType.Grouping:
                case IdentifiableElementType.DataSet:
                    isUsed = _GroupingNameIdentifier.IsNameUsed(name);
                    break;
                case IdentifiableElementType.DataSource:
                    // Reading DataSources or ReportParameters creates the collection if it is
                    // missing, so this check can leave behind an empty collection that is written
                    // later.
                    isUsed = IsNameUsed<DataSource>(this.DataSources, name);
                    break;
                case IdentifiableElementType.ReportParameter:
                    isUsed = IsNameUsed<ReportParameter>(this.ReportParameters, name);
                    break;                
            }
            this.ClsCompliant = true;
            return isUsed;
        }

        /// <summary>
        /// The enum member's name is the base name; for example IdentifiableElementType.Textbox
        /// gives base "Textbox".
        /// </summary>
        public string DefaultName(IdentifiableKeyType identifiableKeyType, IdentifiableElementType elementType)
        {
            return this.DefaultName(identifiableKeyType, elementType, elementType.ToString());
        }

        public string DefaultName(IdentifiableKeyType identifiableKeyType, IdentifiableElementType elementType, string baseName)
        {                        
            // Uses the same temporary mode switch as IsNameUsed. Table, Matrix, Chart and List
            // names are resolved across both registries, and data sources and parameters against
            // the names or display names in their collections. Nothing is reserved.
            this.ClsCompliant = identifiableKeyType == IdentifiableKeyType.Name;
            string result = null;
            switch (elementType)
            {
                case IdentifiableElementType.Textbox:
                case IdentifiableElementType.Line:
                case IdentifiableElementType.Rectangle:
                case IdentifiableElementType.Image:
                    result = _ReportItemNameIdentifier.CreateDefaultName(baseName, null, false);
                    break;
                case IdentifiableElementType.Grouping:
                case IdentifiableElementType.DataSet:
                    result = _GroupingNameIdentifier.CreateDefaultName(baseName, null, false);
                    break;
                case IdentifiableElementType.Matrix:
                case IdentifiableElementType.Table:
                case IdentifiableElementType.Chart:
                case IdentifiableElementType.List:
                    result = ResolveElementName(GlobalNameCategory.DataRegion, baseName, null, false);
                    break;
                case IdentifiableElementType.DataSource:
                    result = ResovedName<DataSource>(this.DataSources, baseName);
                    break;
                case IdentifiableElementType.ReportParameter:
                    result = ResovedName<ReportParameter>(this.ReportParameters, baseName);
                    break;
                default:
                    result = null;
                    break;
            }
            this.ClsCompliant = true;
            return result;
        }

        /// <summary>
        /// The base name is the data region name, an underscore and the grouping element type's
        /// name. For example, region "Table1" and a member named Group give base "Table1_Group",
        /// which the grouping registry makes unique without reserving it.
        /// </summary>
        public string DefaultGroupingName(IdentifiableKeyType identifiableKeyType, GroupingElementType GroupingElementType, string dataRegionName)
        {            
            this.ClsCompliant = identifiableKeyType == IdentifiableKeyType.Name;
            string result = _GroupingNameIdentifier.CreateDefaultName(dataRegionName + "_" + GroupingElementType.ToString(), null, false);            
            this.ClsCompliant = true;
            return result;
        }

        public string DefaultGroupingName(IdentifiableKeyType identifiableKeyType, string groupname, string dataRegionName)
        {
            this.ClsCompliant = identifiableKeyType == IdentifiableKeyType.Name;
            // Works like the overload above but takes a caller-given group name, and passes true
            // as an extra argument to the grouping registry's CreateDefaultName.
            string result = _GroupingNameIdentifier.CreateDefaultName(dataRegionName + "_" + groupname, null, false, true);
            this.ClsCompliant = true;
            return result;            
        }

        /// <summary>
        /// Collects either the Name or the DisplayName of every item, depending on the current
        /// mode, and lets BaseIdentifier.ResolveName pick an unused name starting from the base.
        /// </summary>
        private string ResovedName<T>(RDLReadOnlyCollection<T> items, string baseName) where T : IReportLink, IPersistible
        {
            Collection<string> existingNames = new Collection<string>();
            for (int i = 0; i < items.Count; i++)
            {
                existingNames.Add(this.ClsCompliant ? items[i].Name : items[i].DisplayName);
            }
            return BaseIdentifier.ResolveName(baseName, existingNames);
        }

        /// <summary>
        /// Compares linearly with ordinal, case-sensitive string equality against Name or
        /// DisplayName according to the current mode; an empty collection reports false.
        /// </summary>
        private bool IsNameUsed<T>(RDLReadOnlyCollection<T> items, string name) where T : IReportLink, IPersistible
        {
            for (int i = 0; i < items.Count; i++)
            {                
                if (name == (this.ClsCompliant ? items[i].Name : items[i].DisplayName))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Public Method


        #region UpdateNamedReferences
        public void UpdateNamedReferences()
        {
           
        }
        #endregion 

        #region GetTag
        /// <summary>
        /// Element name this object uses in RDL.
        /// </summary>
        public string GetTag()
        {
            return "Report";
        }
        #endregion

        #region PageHeader and PageFooter
        /// <summary>
        /// Creates a fresh 1 in header and replaces any current one directly. Unlike the overload
        /// that takes a header, it calls neither UpdateOwner nor SyncNames.
        /// </summary>
        public void AddPageHeader()
        {
            _PageHeader = new PageHeader(this, "1 in");
            OnPropertyChanged("PageHeader");
        }

        public void AddPageHeader(PageHeader pageHeader)
        {
            // The reference check stops a re-add of the same header from registering its names
            // twice. Ownership moves to this report before SyncNames(Add) runs.
            if (!object.ReferenceEquals(_PageHeader, pageHeader))
            {
                _PageHeader = pageHeader;
                _PageHeader.UpdateOwner(this);
                _PageHeader.SyncNames(SyncType.Add);
                OnPropertyChanged("PageHeader");
            }
        }

        public void RemovePageHeader()
        {
            // Names are unregistered while the header still belongs to this report; only then is
            // it handed to the shared ReportForFactory and dropped. Does nothing when no header
            // exists.
            if (_PageHeader != null)
            {
                _PageHeader.SyncNames(SyncType.Remove);
                _PageHeader.UpdateOwner(ReportForFactory);
                _PageHeader = null;
                OnPropertyChanged("PageHeader");
            }
        }

        /// <summary>
        /// The footer methods follow the same steps as the header methods above, including the 1 in
        /// default and the order of ownership change and name syncing.
        /// </summary>
        public void AddPageFooter()
        {
            _PageFooter = new PageFooter(this, "1 in");
            OnPropertyChanged("PageFooter");
        }

        public void AddPageFooter(PageFooter pageFooter)
        {
            if (!object.ReferenceEquals(_PageFooter, pageFooter))
            {
                _PageFooter = pageFooter;
                _PageFooter.UpdateOwner(this);
                _PageFooter.SyncNames(SyncType.Add);
                OnPropertyChanged("PageFooter");
            }
        }

        public void RemovePageFooter()
        {
            if (_PageFooter != null)
            {
                _PageFooter.SyncNames(SyncType.Remove);
                _PageFooter.UpdateOwner(ReportForFactory);
                _PageFooter = null;
                OnPropertyChanged("PageFooter");
            }
        }
        #endregion

        #region Find
        /// <summary>
        /// The default ReportElementType value stands for the report itself, which matches when
        /// Name equals the given name; otherwise the result is null. Other types search the child
        /// collections through FindBy.
        /// </summary>
        public IPersistible FindByName(string name, ReportElementType reportItemType)
        {
            IPersistible result = null;
            if (reportItemType == default(ReportElementType))
            {
                result = Name == name ? this : null;
            }
            else
            {
                result = FindBy(name, reportItemType);
            }
            return result;
        }

        /// <summary>
        /// Same split, keyed by ObjectId. A report never given an ID holds Guid.Empty, so a search
        /// for Guid.Empty with the default type returns the report.
        /// </summary>
        public IPersistible FindById(Guid objectId, ReportElementType reportItemType)
        {
            IPersistible result = null;
            if (reportItemType == default(ReportElementType))
            {
                result = ObjectId.Equals(objectId) ? this : null;
            }
            else
            {
                result = FindBy(objectId, reportItemType);
            }
            return result;
        }

        /// <summary>
        /// The key may be a name or a Guid and is handed unchanged to each collection's FindBy.
        /// Collections never created yield null. Report items are searched in the header, then the
        /// footer, then the body, and the first hit wins.
        /// </summary>
        internal IPersistible FindBy(object key, ReportElementType reportItemType)
        {
            IPersistible result = null;
            switch (reportItemType)
            {
                case ReportElementType.EmbeddedImage:
                    if (_EmbeddedImages != null)
                    {
                        result = _EmbeddedImages.FindBy(key);
                    }
                    break;
                case ReportElementType.DataSet:
                    if (_DataSets != null)
                    {
                        result = _DataSets.FindBy(key);
                    }
                    break;
                case ReportElementType.DataSource:
                    if (_DataSources != null)
                    {
                        result = _DataSources.FindBy(key);
                    }
                    break;
                case ReportElementType.ReportParameter:
                    if (_ReportParameters != null)
                    {
                        result = _ReportParameters.FindBy(key);
                    }
                    break;
                case ReportElementType.ReportItem:
                    if (_PageHeader != null)
                    {
                        result = _PageHeader.FindBy(key);
                    }
                    if (result == null && _PageFooter != null)
                    {
                        result = _PageFooter.FindBy(key);
                    }
                    if (result == null)
                    {
                        result = _Body.FindBy(key);
                    }
                    break;
            }
            return result;
        }
        #endregion

        #region OnPropertyChanged
        /// <summary>
        /// Copies the delegate first, so a handler removed on another thread between the check and
        /// the call cannot cause a null invocation.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region ProcessUnknownElement
        /// <summary>
        /// Checks namespace declarations and remembers extra ones. The default xmlns must be one of
        /// the two schema namespaces and xmlns:nds must be the nds namespace; otherwise a plain
        /// Exception is thrown. Any other prefixed attribute, such as xmlns:rd with local name
        /// "rd", is stored under its local name, and unprefixed attributes other than xmlns are
        /// ignored.
        /// </summary>
        protected void ProcessUnknownAttribute(XmlAttribute xmlAttribute)
        {
            if (xmlAttribute.Name == @"xmlns" && !Report.Schema2003NamespaceLocation.Equals(xmlAttribute.Value) && !Report.SchemaNamespaceLocation.Equals(xmlAttribute.Value))
            {
                throw new Exception("value should be : http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition");
            }
            if (xmlAttribute.Name == @"xmlns:nds" && !Report.NDSNamespaceLocation.Equals(xmlAttribute.Value))
            {
                throw new Exception("value should be : http://schemas.reportvendor.example/rdl/reportdefinition");
            }

            // The nds declaration and the unprefixed xmlns are skipped because the default
            // constructor already seeded both keys. A second attribute whose local name is already
            // stored would make Dictionary.Add throw.
            if (xmlAttribute.Prefix != string.Empty && xmlAttribute.LocalName != "nds")
            {
                _RDLAttributes.Add(xmlAttribute.LocalName, new RDLXmlNode(xmlAttribute));
            }
        }

        /// <summary>
        /// Unprefixed unknown elements are rejected, and a prefixed one is kept for rewriting. If
        /// its prefix was not declared on the Report element but the node resolved to a namespace,
        /// the element's own first attribute is stored under that prefix. A prefix with no
        /// namespace is an error.
        /// </summary>
        private void ProcessUnknownElement(XmlNode xmlNode)
        {

            if (xmlNode.Prefix != string.Empty)
            {
                if (!_RDLAttributes.ContainsKey(xmlNode.Prefix))
                {
                    if (xmlNode.NamespaceURI != String.Empty)  // included from RDL doc
                    {
                        _RDLAttributes.Add(xmlNode.Prefix, new RDLXmlNode(xmlNode.Attributes[0]));
                    }
                    else
                        throw new Exception("Prefix : " + xmlNode.Prefix + " is not declared");
                }
                _ProperietaryElements.Add(new RDLXmlNode(xmlNode));
            }
            else
            {
                throw new Exception("Tag : " + xmlNode.Name + " is not specified in schema");
            }
        }
        #endregion

        #region CompilVBCode
        /// <SUMMARY>
        /// Parse VB code in the report into a class
        /// </SUMMARY>
        private string CompileVBCode(string code)
        {
            // Compiles the fragment in memory as members of a VB class named Code. Returns the
            // formatted entries of the compiler's error collection as one string, or an empty
            // string when that collection is empty.
            string result = String.Empty;
            CompilerParameters parameters = new CompilerParameters();
            CompilerResults cr;
            parameters.GenerateInMemory = true;
            parameters.TreatWarningsAsErrors = false;
            parameters.WarningLevel = 4;

            try
            {
                //Place code into class
                code = "Imports System\n Imports Microsoft.VisualBasic\nPublic Class Code\n" + code + "\n End Class";
                cr = (new VBCodeProvider()).CompileAssemblyFromSource(parameters, code);
            }
            catch (System.NotImplementedException ex)
            {
                // Only NotImplementedException is turned into a message; any other exception from
                // the provider propagates to the caller.
                return ex.Message;
            }            

            //Check for errors
            foreach (CompilerError err in cr.Errors)
                result += string.Format("Line {0}, Col {1}: Error {2} - {3}", err.Line, err.Column, err.ErrorNumber, err.ErrorText);
            // Entries are appended with no separator between them. Success means none was
            // formatted, and only then is the assembly searched for the top-level class Code and
            // one instance created from it.
            if (result == String.Empty)    //  success
            {
                foreach (Type t in cr.CompiledAssembly.GetTypes())
                {
                    if (t.Namespace == null && t.Name == "Code")
                    {
                        _EmbeddedCodeType = t;
                        _EmbeddedCodeInstance = Activator.CreateInstance(t);
                        break;
                    }
                }
            }
            return result;
        }
        #endregion

        #region InitDictionaries
        /// <summary>
        /// Creates new function objects for the global and user values and puts them into two new
        /// Hashtables under fixed keys. The object replacement list is reset as well, so anything
        /// it held is dropped.
        /// </summary>
        private void InitDictionaries()
        {
            //  Default variable
            _PageNumber = new FunctionPageNumber();
            _TotalPages = new FunctionTotalPages();
            _ExecutionTime = new FunctionExecutionTime();
            _ReportFolder = new FunctionReportFolder();
            _ReportName = new FunctionReportName();
            _UserID = new FunctionUserID();
            _ClientLanguage = new FunctionUserLanguage();

            _ObjectReplacementList = new List<ObjectReplacement>();

            //  Globals
            _GlobalsDict = new Hashtable();
            _GlobalsDict.Add("PageNumber", _PageNumber);
            _GlobalsDict.Add("TotalPages", _TotalPages);
            _GlobalsDict.Add("ExecutionTime", _ExecutionTime);
            _GlobalsDict.Add("ReportFolder", _ReportFolder);
            _GlobalsDict.Add("ReportName", _ReportName);

            //  Users
            _UserDict = new Hashtable();
            _UserDict.Add("UserID", _UserID);
            _UserDict.Add("Language", _ClientLanguage);

        }
        #endregion

        #region IsClsCompliant

        /// <summary>
        /// Turns the exception-based ClsCompliantIdentifier.Check into a boolean: any exception,
        /// whatever its type, means false.
        /// </summary>
        public static bool IsClsCompliant(string name)
        {
            try
            {
                ClsCompliantIdentifier.Check(name);
            }
            catch
            {
                return false;
            }
            return true;
        }

        #endregion

        #region HasItemLabel Method
        /// <summary>
        /// Asks every top-level item of the body and returns true if any of them has a label.
        /// Header and footer items are not asked, and all items are visited even after a hit.
        /// </summary>
        public bool HasItemLabel()
        {
            bool hasLabel = false;
            foreach (ReportItem reportItem in _Body.ReportItems)
            {
                if (reportItem.HasItemLabel())
                    hasLabel = true;
            }
            return hasLabel;
        }
        #endregion

        #region WriteRdl
        /// <summary>
        /// Writes with an XML declaration, then validates as the internal overload does.
        /// </summary>
        public void WriteRdl(XmlTextWriter rdlWriter)
        {
            WriteRdl(rdlWriter, true);
        }
        #endregion
        #endregion

        #region Internal Methods

        #region WriteRDL
        /// <summary>
        /// Writes the report to the caller's writer, then serialises it again into a UTF-16 memory
        /// stream and loads that copy against the embedded schema. The loaded document is not kept;
        /// the second pass surfaces schema findings, which ValidationHandler logs instead of
        /// throwing. A copy that is not well-formed would still make Load throw.
        /// </summary>
        internal void WriteRdl(XmlTextWriter rdlWriter, bool addStartDocumentTags)
        {
            //Write the file into memory stream             
            this.Write(rdlWriter, addStartDocumentTags);
            MemoryStream stream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(stream, System.Text.Encoding.Unicode);
            this.Write(writer, addStartDocumentTags);
            writer.Flush();
            // Rewinds so the reader starts at the first byte written.
            stream.Position = 0;
            XmlDocument document = new XmlDocument();
            LoadWithValidRDLSchema(document, stream);

        }
        #endregion
        #endregion

        #region Public Method

        #region Write
        /// <summary>
        /// Turns on the nds: prefix for the duration of the write. It emits the optional XML
        /// declaration, then the Report element with its attributes and simple children, then the
        /// child objects.
        /// </summary>
        private void Write(XmlTextWriter rdlWriter, bool addStartDocumentTags)
        {
            this._NDSNamespace = "nds:";
            rdlWriter.Formatting = Formatting.Indented;
            if (addStartDocumentTags)
            {
                rdlWriter.WriteStartDocument();
            }
            rdlWriter.WriteStartElement("Report");
            WritePropertyRDL(rdlWriter);
            WriteElementRDL(rdlWriter);
            rdlWriter.WriteEndElement();
            this._NDSNamespace = "";
        }

        /// <summary>
        /// Attributes must come before any child content in an XmlWriter, so the stored namespace
        /// declarations and nds:Name are written first, followed by simple child elements in a
        /// fixed order. Most values are skipped when empty or at their default, but DisplayName is
        /// always written.
        /// </summary>
        private void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            foreach (RDLXmlNode attribute in _RDLAttributes.Values)
            {
                rdlWriter.WriteAttributeString(attribute.Name, attribute.Value);
            }
            if (!string.IsNullOrEmpty(Name))
            {
                rdlWriter.WriteAttributeString("nds:Name", Name);
            }
            if (!string.IsNullOrEmpty(_Description))
            {
                rdlWriter.WriteElementString("Description", _Description);
            }
            if (!string.IsNullOrEmpty(_Author))
            {
                rdlWriter.WriteElementString("Author", _Author);
            }
            if (_AutoRefresh != 0)
            {
                rdlWriter.WriteElementString("AutoRefresh", RDLUtil.ToString(AutoRefresh));
            }
            // Reads the field directly; Width is compared in points, while the margins below
            // compare Size.
            if (_Width.Points != 0d)
            {
                rdlWriter.WriteElementString("Width", RDLUtil.ToString(Width));
            }
            // Defaults are compared as strings, so a page height whose string form is "11in" is
            // not written.
            if (_PageHeight != null && _PageHeight.ToString() != "11in")
            {
                rdlWriter.WriteElementString("PageHeight", RDLUtil.ToString(PageHeight));
            }
            if (_PageWidth != null && _PageWidth.ToString() != "8.5in")
            {
                rdlWriter.WriteElementString("PageWidth", RDLUtil.ToString(PageWidth));
            }
            if (_InteractiveHeight != null)
            {
                rdlWriter.WriteElementString("InteractiveHeight", RDLUtil.ToString(InteractiveHeight));
            }
            if (_InteractiveWidth != null)
            {
                rdlWriter.WriteElementString("InteractiveWidth", RDLUtil.ToString(InteractiveWidth));
            }
            if (_LeftMargin != null && _LeftMargin.Size != 0d)
            {
                rdlWriter.WriteElementString("LeftMargin", RDLUtil.ToString(LeftMargin));
            }
            if (_RightMargin != null && _RightMargin.Size != 0d)
            {
                rdlWriter.WriteElementString("RightMargin", RDLUtil.ToString(RightMargin));
            }
            if (_TopMargin != null && _TopMargin.Size != 0d)
            {
                rdlWriter.WriteElementString("TopMargin", RDLUtil.ToString(TopMargin));
            }
            if (_BottomMargin != null && _BottomMargin.Size != 0d)
            {
                rdlWriter.WriteElementString("BottomMargin", RDLUtil.ToString(BottomMargin));
            }
            if (_Language != null && !string.IsNullOrEmpty(_Language.Source))
            {
                rdlWriter.WriteElementString("Language", _Language.Source);
            }
            if (!string.IsNullOrEmpty(_DataTransform))
            {
                rdlWriter.WriteElementString("DataTransform", _DataTransform);
            }
            if (!string.IsNullOrEmpty(_DataSchema))
            {
                rdlWriter.WriteElementString("DataSchema", _DataSchema);
            }
            if (!string.IsNullOrEmpty(_DataElementName))
            {
                rdlWriter.WriteElementString("DataElementName", _DataElementName);
            }
            if (_DataElementStyle != default(DataElementStyle))
            {
                rdlWriter.WriteElementString("DataElementStyle", RDLUtil.ToString(DataElementStyle));
            }
            // Null means no Code element, but an empty string is still written.
            if (_Code != null)
            {
                rdlWriter.WriteElementString("Code", _Code);
            }
            if (_ObjectId != Guid.Empty)
            {
                // NDSNamespace is "nds:" here because Write set it, which gives names such as
                // nds:ObjectId.
                rdlWriter.WriteElementString(NDSNamespace + "ObjectId", RDLUtil.ToString(ObjectId));
            }
            // Once a MetaData wrapper has been created by reading the property, it takes
            // precedence over the raw loaded text.
            if (_MetaData != null)
            {
                rdlWriter.WriteElementString(NDSNamespace + "MetaData", MetaData.Xml);
            }
            else if (_MetaDataString != null)
            {
                rdlWriter.WriteElementString(NDSNamespace + "MetaData", _MetaDataString);
            }
            if (_AddInId != Guid.Empty)
            {
                rdlWriter.WriteElementString(NDSNamespace + "AddInId", RDLUtil.ToString(AddInId));
            }
            rdlWriter.WriteElementString(NDSNamespace + "DisplayName", DisplayName);
        }

        /// <summary>
        /// Writes child objects in a fixed order: data sources, parameters, data sets, body, custom
        /// properties, header, footer, images, code modules, classes, then preserved unknown
        /// elements. This order differs from the read order, and unknown elements always move to
        /// the end.
        /// </summary>
        private void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            if (_DataSources != null)
            {
                this.DataSources.WriteRdl(rdlWriter);
            }
            if (_ReportParameters != null)
            {
                this.ReportParameters.WriteRdl(rdlWriter);
            }
            if (_DataSets != null)
            {
                this.DataSets.WriteRdl(rdlWriter);
            }
            // The body is written unconditionally; both constructors set it.
            _Body.WriteRdl(rdlWriter);
            if (_CustomProperties != null)
            {
                this.Custom.WriteRdl(rdlWriter);
            }
            if (_PageHeader != null)
            {
                _PageHeader.WriteRdl(rdlWriter);
            }
            if (_PageFooter != null)
            {
                _PageFooter.WriteRdl(rdlWriter);
            }
            if (_EmbeddedImages != null)
            {
                _EmbeddedImages.WriteRdl(rdlWriter);
            }
            if (_CodeModules != null)
            {
                this.CodeModules.WriteRdl(rdlWriter);
            }
            if (_Classes != null)
            {
                this.Classes.WriteRdl(rdlWriter);
            }
            foreach (RDLXmlNode element in _ProperietaryElements)
            {
                element.WriteTo(rdlWriter);
            }
        }
        #endregion

        /// <summary>
        /// Builds fresh settings on each call: the XSD is read from the manifest resource and
        /// registered for the default RDL namespace, and ValidationHandler receives the validation
        /// events. Because a handler is attached, schema errors go to it rather than being thrown.
        /// </summary>
        private static XmlReaderSettings GetXmlSettings()
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            Stream streamSchema = asm.GetManifestResourceStream(RDLSCHEMA);
           
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.Schemas.Add(SchemaNamespaceLocation, XmlReader.Create(streamSchema));
            settings.ValidationEventHandler += new ValidationEventHandler(ValidationHandler);
            settings.ValidationType = ValidationType.Schema;
            return settings;
        }

        /// <summary>
        /// Loads a string with schema validation; content that breaks the schema still loads, and
        /// its problems are logged as warnings.
        /// </summary>
        internal static void LoadWithValidRDLSchema(XmlDocument document, string xml)
        {
            document.Load(XmlReader.Create(new StringReader(xml), GetXmlSettings()));
        }

        /// <summary>
        /// Stream variant used by WriteRdl; reading starts at the stream's current position.
        /// </summary>
        public static void LoadWithValidRDLSchema(XmlDocument document, Stream inputStream)
        {
            document.Load(XmlReader.Create(inputStream, GetXmlSettings()));
        }

        /// <summary>
        /// Validate a rdl against the schema provided in the assembly
        /// </summary>
        private static void ValidationHandler(object sender, ValidationEventArgs args)
        {
            // Logging the message is the only reaction to a validation event, so neither errors
            // nor warnings stop the load.
            LOGGER.Warn("SchemaValidation error: " + args.Message);
        }
        #endregion
    }
}
