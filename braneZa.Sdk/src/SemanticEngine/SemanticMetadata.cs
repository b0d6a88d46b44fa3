/*
 * Builds, writes and reads back semantic descriptions of report objects, and derives hash
 * identifiers for some of them. GetSemanticMetadata picks a subclass from the object's runtime
 * type, and that subclass's constructor copies a few properties. WriteXml nests elements: each
 * override calls its base first and then opens its own element, and each WriteEndTag closes its
 * own element before calling base, so a table nests as semantic > reportitem > dataregion > table.
 * CreateFromXml finds the element named by objecttype, and the XmlNode constructors climb
 * ParentNode back to the semantic element. SemanticIdFactory MD5-hashes normalized properties
 * gathered in a static StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Security.Cryptography;
using TorriRa.SemanticEngine;
using TorriRa.RDL;
using TorriRa.BusinessLayer.Report;
using TorriRa.Common;
using TorriRa.Logging;

namespace TorriRa.SemanticEngine
{
    /// <summary>
    /// Base semantic metadata class, represent the semantic description of   any report objects object.
    /// <seealso cref="TorriRa.BusinessLayer.SemanticInfoEventArgs" />
    /// </summary>
    public class SemanticMetadata
    {
        /// <summary>
        /// Name of the outermost wrapper element. Every subclass element nests inside it except
        /// FieldMetadata, whose writer skips the base and writes a bare field element.
        /// </summary>
        internal const string semanticMetadataTag = "semantic";
        /// <summary>
        /// Attribute names on the wrapper element; CreateFromXml reads objecttype to choose which
        /// subclass to rebuild and which descendant element to search for.
        /// </summary>
        internal const string semanticIdTag = "semanticid";
        internal const string semanticTypeTag = "objecttype";
        /// <summary>
        /// Both stay null unless set through the properties or read from XML;
        /// WriteStartTagAndContent leaves out null or empty values.
        /// </summary>
        private string _semanticId;
        private string _type;
        /// <summary>
        /// Static logger shared by all instances, used only on the failure paths of CreateFromXml.
        /// </summary>
        private static ILogger LOGGER = BusinessLayer.SDK.GetLogger(typeof(SemanticMetadata));

        /// <summary>
        /// Used by the object-model constructors of subclasses and by the fallback paths; it leaves
        /// id and type null.
        /// </summary>
        protected SemanticMetadata() { }

        /// <summary>
        /// Reads only the wrapper's own attributes, and a missing one leaves its field null.
        /// Subclass XmlNode constructors reach here by passing ParentNode upward, so contextNode
        /// must be the semantic element.
        /// </summary>
        protected SemanticMetadata(XmlNode contextNode)
        {
            XmlAttribute attribute = contextNode.Attributes[SemanticMetadata.semanticIdTag];
            if (attribute != null)
            {
                _semanticId = attribute.Value;
            }

            attribute = contextNode.Attributes[SemanticMetadata.semanticTypeTag];
            if (attribute != null)
            {
                _type = attribute.Value;
            }
        }

        /// <summary>
        /// Create SemanticMetadata without any reference to any particular objects in report
        /// object model. Also, the serializer will not use <see cref="SemanticMetadata.WriteXml" /> because the returned 
        /// instance is never set to <see cref="TorriRa.BusinessLayer.SemanticInfoEventArgs.Semantic"/>
        /// in the <see cref="TorriRa.BusinessLayer.Report.GetSemanticInfo"/> event  because this is  the event 
        /// is being serviced to be not serialized as part of the RDL but rather for in memory UI annotations 
        ///  eg. Type to help the client application to determine which Toolstrip to load for Object browser panel.
        /// </summary>
        /// <returns>SemanticMetadata instance with SemanticId and Type not initialized</returns>
        internal static SemanticMetadata GetSemanticMetadata()
        {
            // Type stays null, so if this instance were written it would produce a bare semantic
            // element with at most an id.
            return new SemanticMetadata();
        }

        /// <summary>
        /// Create SemanticMetadata for object instances defined in the report object model.
        /// This will set the <see cref="SemanticMetadata.WriteXml"/> for the instance that will be serialized to XML with the RDL and 
        /// written out to file.This method create SemanticMetadata representation with SemanticId property set based on the parameter 
        /// passed to this method.SemanticId is a string representation of object defined in the report object model (which is defintied 
        /// in RDL 1.5 specs, CommandType, Axis)
        /// </summary>
        /// <param name="obj">Object that is instance of RDL Report Object Model</param>
        /// <returns>SemanticMetadata instance with Type based on the object parameter</returns>
        internal static SemanticMetadata GetSemanticMetadata(IPersistible obj)
        {
            //Check based on the RDL object, derived instance of a generic SemanticMetadata class is created
            if (obj is TorriRa.RDL.DataSet)
            {
                // The checks run in order and the first match returns. Each subclass constructor
                // sets Type to its own tag, which is what CreateFromXml later reads back.
                return new DataSetMetadata((TorriRa.RDL.DataSet)obj);
            }
            else if (obj is TorriRa.RDL.DataSource)
            {
                return new DataSourceMetadata((TorriRa.RDL.DataSource)obj);
            }
            else if (obj is TorriRa.RDL.ReportParameter)
            {
                return new ReportParameterMetadata((TorriRa.RDL.ReportParameter)obj);
            }
            else if (obj is TorriRa.RDL.Table)
            {
                return new TableMetadata((TorriRa.RDL.Table)obj);
            }
            else if (obj is TorriRa.RDL.Matrix)
            {
                return new MatrixMetadata((TorriRa.RDL.Matrix)obj);
            }
            else if (obj is TorriRa.RDL.Chart)
            {
                return new ChartMetadata((TorriRa.RDL.Chart)obj);
            }
            else if (obj is TorriRa.RDL.List)
            {
                return new ListMetadata((TorriRa.RDL.List)obj);
            }
            else if (obj is TorriRa.RDL.Rectangle)
            {
                return new RectangleMetadata((TorriRa.RDL.Rectangle)obj);
            }
            else if (obj is TorriRa.RDL.Textbox)
            {
                return new TextboxMetadata((TorriRa.RDL.Textbox)obj);
            }

            // Any other type, and also null (for which every is test is false), gets a plain
            // instance with no Type, so its XML cannot be rebuilt as a subclass.
            return new SemanticMetadata();
        }

        /// <summary>
        /// Rebuilds metadata from a semantic element written by WriteXml and never throws. A null
        /// node gives an empty instance, a missing objecttype keeps the id, and an exception from a
        /// subclass constructor loses both id and type.
        /// </summary>
        internal static SemanticMetadata CreateFromXml(XmlNode semanticsNode)
        {
            if (semanticsNode == null)
            {
                return new SemanticMetadata();
            }

            XmlAttribute typeAttribute = semanticsNode.Attributes[semanticTypeTag];
            if (typeAttribute == null)//Should not be the case, but handled invalid input
            {
                return new SemanticMetadata(semanticsNode);//get at least the semanticId
            }

            // Searches for the element whose name equals the objecttype value, starting at the
            // wrapper. For a table, semantic has no direct table child, so the search moves to
            // reportitem and then to dataregion, where SelectSingleNode finds table.
            XmlNode parentNode = semanticsNode;
            XmlNode semanticTargetNode = null;

            while (true)
            {
                // Reaching a leaf without a match ends the search. This is also how the search
                // ends when objecttype names no element present.
                if (!parentNode.HasChildNodes)
                {
                    ////Should not be the case, but handled invalid input       
                    if (LOGGER.IsErrorEnabled)
                    {
                        LOGGER.Error("Failed to reconstruct the SemanticMetadata as expected XmlNode could not be found.");
                    }

                    return new SemanticMetadata(semanticsNode);//get at least the semanticId
                }

                semanticTargetNode = parentNode.SelectSingleNode(typeAttribute.Value);
                if (semanticTargetNode != null) break;
                // Only the first child is followed at each level. This matches WriteXml, which
                // opens each nested element as the first child of the element above it.
                parentNode = parentNode.ChildNodes[0];
            }

            SemanticMetadata semantics;
            // Covers the subclass constructors. They throw when a required attribute (commandtype,
            // dataprovider, server, datatype, or a field's name or type) is absent, because the
            // Attributes lookup returns null, or when two field elements share a name.
            try
            {
                // Each case passes the found element. The constructor's ParentNode chain must
                // reach the semantic element in as many steps as the class has levels, or the id
                // and type are read from the wrong node.
                switch (typeAttribute.Value)
                {
                    case DataSetMetadata.dataSetMetadataTag:
                        semantics = new DataSetMetadata(semanticTargetNode);
                        break;

                    case DataSourceMetadata.dataSourceMetadataTag:
                        semantics = new DataSourceMetadata(semanticTargetNode);
                        break;

                    case ReportParameterMetadata.parameterMetadataTag:
                        semantics = new ReportParameterMetadata(semanticTargetNode);
                        break;

                    case TableMetadata.tableMetadataTag:
                        semantics = new TableMetadata(semanticTargetNode);
                        break;

                    case MatrixMetadata.matrixMetadataTag:
                        semantics = new MatrixMetadata(semanticTargetNode);
                        break;

                    case ChartMetadata.chartMetadataTag:
                        semantics = new ChartMetadata(semanticTargetNode);
                        break;

                    case ListMetadata.listMetadataTag:
                        semantics = new ListMetadata(semanticTargetNode);
                        break;

                    case RectangleMetadata.rectMetadataTag:
                        semantics = new RectangleMetadata(semanticTargetNode);
                        break;

                    case TextboxMetadata.textboxMetadataTag:
                        semantics = new TextboxMetadata(semanticTargetNode);
                        break;

                    default:
                        //This will be the case if either the object model went through a change and 
                        //this code was not updated or some error was overlooked during the design.
                        semantics = new SemanticMetadata();
                        break;
                }
            }
            catch (Exception)
            {
                if (LOGGER.IsErrorEnabled)
                {
                    LOGGER.Error("Failed to reconstruct the SemanticMetadata due to corrupted/invalid Xml.  Default SemanticMetadata created instead");
                }
                semantics = new SemanticMetadata();
            }

            return semantics;
        }

        /// <summary>
        /// Start and end are split so each subclass can write its own element between the base's
        /// opening and closing tags. The writer must already be at a point where an element may
        /// start.
        /// </summary>
        internal void WriteXml(XmlWriter xmlWriter)
        {
            WriteStartTagAndContent(xmlWriter);
            WriteEndTag(xmlWriter);
        }

        protected virtual void WriteStartTagAndContent(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement(SemanticMetadata.semanticMetadataTag);

            // Attributes must be written right after WriteStartElement and before any child
            // element, which is why every subclass calls this base method first.
            if (!string.IsNullOrEmpty(_semanticId))
            {
                xmlWriter.WriteAttributeString(semanticIdTag, _semanticId);
            }

            if (!string.IsNullOrEmpty(_type))
            {
                xmlWriter.WriteAttributeString(semanticTypeTag, _type);
            }
        }

        /// <summary>
        /// Closes the semantic element. Overrides close their own element before calling this,
        /// which reverses the order of WriteStartTagAndContent.
        /// </summary>
        protected virtual void WriteEndTag(XmlWriter xmlWriter)
        {
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Set only by the subclass object-model constructors, each to its own tag constant;
        /// instances built from XML get it from the objecttype attribute instead.
        /// </summary>
        protected internal string Type
        {
            protected set { _type = value; }
            get { return _type; }
        }

        /// <summary>
        /// No object-model constructor sets it. It comes either from the internal setter or from
        /// the semanticid attribute of the semantic element.
        /// </summary>
        public string SemanticId             
        {           
            internal set { _semanticId = value; }
            get { return _semanticId; }
        }
    }

    /// <summary>
    /// Semantic metadata for <c>RDL.DataSet</c> object instance.
    /// <seealso cref="TorriRa.BusinessLayer.SemanticInfoEventArgs" />
    /// </summary>
    public class DataSetMetadata : SemanticMetadata
    {
        #region Members
        /// <summary>
        /// dataset serves both as the objecttype value and as the child element name. On read,
        /// commandtype is required and fields is optional.
        /// </summary>
        internal const string dataSetMetadataTag = "dataset";
        internal const string commandTypeTag = "commandtype";
        internal const string fieldsTag = "fields";

        private string _commandType;
        /// <summary>
        /// Keyed by field name. Add throws on a duplicate name: in the XML constructor
        /// CreateFromXml catches this, and in the object constructor it reaches the caller.
        /// </summary>
        private IDictionary<string, FieldMetadata> _fields = new Dictionary<string, FieldMetadata>();
        #endregion

        internal DataSetMetadata(DataSet obj)
        {
            this.Type = DataSetMetadata.dataSetMetadataTag;
            // The command type is kept as its enum name text and is read back as a plain string,
            // with no conversion.
            _commandType = obj.Query.CommandType.ToString();  
            FieldMetadata field;

            foreach (Field fld in obj.Fields)
            {
                field = new FieldMetadata(fld);
                _fields.Add(field.Name, field);
            }
        }

        /// <summary>
        /// node is the dataset element, so its parent is the semantic wrapper that holds the id and
        /// type.
        /// </summary>
        internal DataSetMetadata(XmlNode node) : base(node.ParentNode)
        {
            // Required: if commandtype is missing, the indexer returns null and this line throws.
            _commandType = node.Attributes[DataSetMetadata.commandTypeTag].Value;

            // A missing fields element leaves the dictionary empty. This matches the writer, which
            // leaves the element out when there are no fields.
            XmlNode fieldsNode = node.SelectSingleNode(DataSetMetadata.fieldsTag);
            if (fieldsNode != null)
            {
                XmlNodeList fieldsNodeList = fieldsNode.SelectNodes(FieldMetadata.fieldMetadataTag);
                FieldMetadata field;

                foreach (XmlNode fieldNode in fieldsNodeList)
                {
                    field = new FieldMetadata(fieldNode);
                    _fields.Add(field.Name, field);
                }
            }
        }

        public string CommandType
        {
            get { return _commandType; }
        }

        /// <summary>
        /// Returns the live dictionary, so changes made by callers are what WriteXml later writes.
        /// </summary>
        public IDictionary<string, FieldMetadata> Fields
        {
            get
            {
                return _fields;
            }
        }

        /// <summary>
        /// Writes semantic, then dataset with commandtype, then an optional fields element holding
        /// one field element per entry. The fields element is closed here; dataset and semantic are
        /// closed in WriteEndTag.
        /// </summary>
        protected override void WriteStartTagAndContent(XmlWriter xmlWriter)
        {
            base.WriteStartTagAndContent(xmlWriter);
            xmlWriter.WriteStartElement(DataSetMetadata.dataSetMetadataTag);
            xmlWriter.WriteAttributeString(commandTypeTag, _commandType);

            if (_fields.Count > 0)
            {
                xmlWriter.WriteStartElement(DataSetMetadata.fieldsTag);
                foreach (FieldMetadata field in _fields.Values)
                {
                    field.WriteXml(xmlWriter);
                }
                xmlWriter.WriteEndElement();
            }
        }

        protected override void WriteEndTag(XmlWriter xmlWriter)
        {
            xmlWriter.WriteEndElement();
            base.WriteEndTag(xmlWriter);
        }
    }

    /// <summary>
    /// Semantic metadata for <c>RDL.DataSource</c> object instance.
    /// <seealso cref="TorriRa.BusinessLayer.SemanticInfoEventArgs" />
    /// </summary>
    public class DataSourceMetadata : SemanticMetadata
    {
        #region Members
        internal const string dataSourceMetadataTag = "datasource";
        internal const string dataProviderTag = "dataprovider";
        internal const string integratedSecurityTag = "integratedsecurity";
        internal const string serverNameTag = "server";

        /// <summary>
        /// A logger for each instance, separate from the static logger in the base class.
        /// </summary>
        private ILogger LOGGER = TorriRa.Logging.LogManager.Instance.GetLogger("DataSourceMetadata");
        private DataProviderType _dataProvider;
        private bool _integratedSecurity;
        private string _serverName;
        #endregion

        internal DataSourceMetadata(DataSource obj)
        {
            this.Type = DataSourceMetadata.dataSourceMetadataTag;
            // Without ConnectionProperties the fields keep their defaults (the enum's default
            // value, false and a null server name), and only an error is logged.
            if (obj.ConnectionProperties != null)
            {
                _dataProvider = obj.ConnectionProperties.DataProvider;
                _integratedSecurity = obj.ConnectionProperties.IntegratedSecurity;
                // The server name is taken from the parsed connection string of
                // CurrentConnectionProperties rather than from ConnectionProperties.
                _serverName = obj.CurrentConnectionProperties.ConnectionStringHelper.Server;
            }
            else
            {
                if (LOGGER.IsErrorEnabled)
                {
                    LOGGER.Error("Error: DataSource.ConnectionProperties should not be null, creation of DataSourceMetadata will fail.");
                }
            }
        }

        internal DataSourceMetadata(XmlNode node) : base(node.ParentNode)
        {
            // dataprovider and server are required on read; integratedsecurity is optional and
            // defaults to false.
            _dataProvider = RDL.RDLUtil.ConvertToDataProvider(node.Attributes[dataProviderTag].Value);

            XmlAttribute attribute = node.Attributes[integratedSecurityTag];
            if (attribute != null)// attribute id integreatedSecurityTag is optional
            {
                // Only the exact lower-case text true sets the flag, which is what
                // WriteValue(bool) writes; True or 1 reads as false.
                if (attribute.Value.Equals(bool.TrueString.ToLowerInvariant()))
                {
                    _integratedSecurity = true;
                }
            }

            _serverName = node.Attributes[serverNameTag].Value;
        }

        public DataProviderType DataProvider
        {
            get { return _dataProvider; }
        }

        public bool IntegratedSecurity
        {
            get { return _integratedSecurity; }
        }

        public string ServerName
        {
            get { return _serverName; }
        }

        protected override void WriteStartTagAndContent(XmlWriter xmlWriter)
        {
            base.WriteStartTagAndContent(xmlWriter);
            xmlWriter.WriteStartElement(DataSourceMetadata.dataSourceMetadataTag);

            // The provider is written through RDLUtil.ConvertToString and read through
            // RDLUtil.ConvertToDataProvider, so the two conversions must stay inverse.
            xmlWriter.WriteAttributeString(DataSourceMetadata.dataProviderTag, RDLUtil.ConvertToString(_dataProvider));
            // WriteValue formats the bool in XML form, as true or false, which is the form the
            // reading constructor compares against.
            xmlWriter.WriteStartAttribute(DataSourceMetadata.integratedSecurityTag);
            xmlWriter.WriteValue(_integratedSecurity);
            xmlWriter.WriteEndAttribute();
            xmlWriter.WriteAttributeString(DataSourceMetadata.serverNameTag, _serverName);
        }

        protected override void WriteEndTag(XmlWriter xmlWriter)
        {
            xmlWriter.WriteEndElement();
            base.WriteEndTag(xmlWriter);
        }
    }

    /// <summary>
    /// Semantic metadata for <c>RDL.ReportParameter</c> object instance.
    /// <seealso cref="TorriRa.BusinessLayer.SemanticInfoEventArgs" />
    /// </summary>
    public class ReportParameterMetadata : SemanticMetadata
    {
        #region Members

        internal const string parameterMetadataTag = "reportparameter";
        internal const string dataTypeTag = "datatype";
        internal const string multiValueTag = "multivalue";
        internal const string nullableTag = "nullable";
        internal const string allowBlankTag = "allowblank";

        private string _dataType;
        private bool _multiValue;
        private bool _nullable;
        private bool _allowBlank;
        #endregion

        internal ReportParameterMetadata(ReportParameter obj)
        {
            this.Type = ReportParameterMetadata.parameterMetadataTag;
            // The data type is kept as enum name text. Nullable and AllowBlank are kept for
            // writing but have no public getters.
            _dataType = obj.DataType.ToString();
            _multiValue = obj.MultiValue;
            _nullable = obj.Nullable;
            _allowBlank = obj.AllowBlank;
        }

        /// <summary>
        /// Only datatype is required. Each flag becomes true only when its attribute reads exactly
        /// true, so a missing or differently written value means false.
        /// </summary>
        internal ReportParameterMetadata(XmlNode node) : base(node.ParentNode)
        {
            _dataType = node.Attributes[dataTypeTag].Value;

            XmlAttribute attribute = node.Attributes[multiValueTag];
            if (attribute != null)// attribute is optional
            {
                if (attribute.Value.Equals(bool.TrueString.ToLowerInvariant()))
                {
                    _multiValue = true;
                }
            }

            attribute = node.Attributes[nullableTag];
            if (attribute != null)// attribute is optional
            {
                if (attribute.Value.Equals(bool.TrueString.ToLowerInvariant()))
                {
                    _nullable = true;
                }
            }

            attribute = node.Attributes[allowBlankTag];
            if (attribute != null)// attribute is optional
            {
                if (attribute.Value.Equals(bool.TrueString.ToLowerInvariant()))
                {
                    _allowBlank = true;
                }
            }
        }

        public string DataType
        {
            get { return _dataType; }
        }

        public bool MultiValue
        {
            get { return _multiValue; }
        }

        protected override void WriteStartTagAndContent(XmlWriter xmlWriter)
        {
            base.WriteStartTagAndContent(xmlWriter);
            xmlWriter.WriteStartElement(ReportParameterMetadata.parameterMetadataTag);

            xmlWriter.WriteAttributeString(ReportParameterMetadata.dataTypeTag, _dataType);

            // All three flags are always written, so their values survive a write-and-read round
            // trip.
            xmlWriter.WriteStartAttribute(ReportParameterMetadata.multiValueTag);
            xmlWriter.WriteValue(_multiValue);
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute(ReportParameterMetadata.nullableTag);
            xmlWriter.WriteValue(_nullable);
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute(ReportParameterMetadata.allowBlankTag);
            xmlWriter.WriteValue(_allowBlank);
            xmlWriter.WriteEndAttribute();
        }

        protected override void WriteEndTag(XmlWriter xmlWriter)
        {
            xmlWriter.WriteEndElement();
            base.WriteEndTag(xmlWriter);
        }
    }

    /// <summary>
    /// Semantic metadata for <c>RDL.Field</c> object instance.
    /// <seealso cref="TorriRa.BusinessLayer.SemanticInfoEventArgs" />
    /// </summary>
    public class FieldMetadata : SemanticMetadata
    {
        /// <summary>
        /// Never sets Type, and its writer does not call base. A field is therefore written as a
        /// bare field element with name and type attributes inside the data set's fields element,
        /// with no semantic wrapper.
        /// </summary>
        internal const string fieldMetadataTag = "field";
        internal const string fieldNameTag = "name";
        internal const string fieldTypeTag = "type";

        private string _name;
        private string _dataType;

        public string Name
        { 
            get{ return _name; }
        }

        public string DataType
        {
            get { return _dataType; }
        }

        /// <summary>
        /// The name becomes the key in the DataSetMetadata dictionary.
        /// </summary>
        internal FieldMetadata(Field obj)
        {
            _name = obj.Name;
            _dataType = obj.TypeName;
        }

        /// <summary>
        /// Both attributes are required. A missing one throws, and CreateFromXml then discards the
        /// whole data set.
        /// </summary>
        internal FieldMetadata(XmlNode fieldNode)
        {
            _name = fieldNode.Attributes[fieldNameTag].Value;
            _dataType = fieldNode.Attributes[fieldTypeTag].Value;
        }

        protected override void WriteStartTagAndContent(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement(FieldMetadata.fieldMetadataTag);
            xmlWriter.WriteAttributeString(FieldMetadata.fieldNameTag, _name);
            xmlWriter.WriteAttributeString(FieldMetadata.fieldTypeTag, _dataType);
        }

        /// <summary>
        /// Closes only the field element, matching the single element opened above.
        /// </summary>
        protected override void WriteEndTag(XmlWriter xmlWriter)
        {
            xmlWriter.WriteEndElement();
        }
    }

    /// <summary>
    /// Base semantic metadata class, represent the semantic description of 
    /// any RDL.ReportItem derived  objects. 
    /// <seealso cref="TorriRa.BusinessLayer.SemanticInfoEventArgs" />
    /// </summary>
    public abstract class ReportItemMetadata : SemanticMetadata
    {
        #region Members
        /// <summary>
        /// Adds a reportitem element between the semantic wrapper and the concrete item's element;
        /// this element holds height and width.
        /// </summary>
        internal const string reportItemMetadataTag = "reportitem";
        internal const string heightMetadataTag = "height";
        internal const string widthMetadataTag = "width";
                         
        private string _height;
        private string _width;
        #endregion

        internal ReportItemMetadata(ReportItem reportItem)
        {
            // The sizes are kept as the ToString text of the item's Height and Width and are never
            // parsed back.
            _height = reportItem.Height.ToString();
            _width = reportItem.Width.ToString();
        }

        /// <summary>
        /// node is the reportitem element. Subclasses pass the parent of their own element, and
        /// DataRegionMetadata passes one level higher, so ParentNode here is the semantic wrapper.
        /// </summary>
        internal ReportItemMetadata(XmlNode node) : base(node.ParentNode)
        {
            // Both sizes are optional on read and stay null when absent.
            XmlAttribute attribute = node.Attributes[ReportItemMetadata.heightMetadataTag];
            if (attribute != null)
            {
                _height = attribute.Value;
            }

            attribute = node.Attributes[ReportItemMetadata.widthMetadataTag];
            if (attribute != null)
            {
                _width = attribute.Value;
            }
        }

        public string RDLHeight
        {
            get { return _height; }
        }

        public string RDLWidth
        {
            get { return _width; }
        }

        protected override void WriteStartTagAndContent(XmlWriter xmlWriter)
        {
            base.WriteStartTagAndContent(xmlWriter);
            xmlWriter.WriteStartElement(ReportItemMetadata.reportItemMetadataTag);
            xmlWriter.WriteAttributeString(ReportItemMetadata.heightMetadataTag, _height);
            xmlWriter.WriteAttributeString(ReportItemMetadata.widthMetadataTag, _width);
        }

        protected override void WriteEndTag(XmlWriter xmlWriter)
        {
            xmlWriter.WriteEndElement();
            base.WriteEndTag(xmlWriter);
        }
    }

    /// <summary>
    /// Semantic metadata for <c>RDL.DataRegion</c> object instance.
    /// <seealso cref="TorriRa.BusinessLayer.SemanticInfoEventArgs" />
    /// </summary>
    public abstract class DataRegionMetadata : ReportItemMetadata
    {
        /// <summary>
        /// Adds a dataregion element, with no attributes, between reportitem and the table, matrix,
        /// chart or list element.
        /// </summary>
        internal const string dataRegionMetadataTag = "dataregion";
        internal DataRegionMetadata(DataRegion dataRegion) : base(dataRegion) {}
        /// <summary>
        /// node is the dataregion element, so its parent is reportitem, which is the element
        /// ReportItemMetadata reads.
        /// </summary>
        internal DataRegionMetadata(XmlNode node) : base(node.ParentNode) {}

        protected override void WriteStartTagAndContent(XmlWriter xmlWriter)
        {
            base.WriteStartTagAndContent(xmlWriter);
            xmlWriter.WriteStartElement(DataRegionMetadata.dataRegionMetadataTag);
        }

        protected override void WriteEndTag(XmlWriter xmlWriter)
        {
            xmlWriter.WriteEndElement();
            base.WriteEndTag(xmlWriter);
        }
    }

    /// <summary>
    /// Semantic metadata for <c>RDL.Table</c> object instance.
    /// <seealso cref="TorriRa.BusinessLayer.SemanticInfoEventArgs" />
    /// </summary>
    public class TableMetadata : DataRegionMetadata
    {
        internal const string tableMetadataTag = "table";
        internal TableMetadata(Table table) : base(table)
        {
            // Type table lets CreateFromXml find the table element under semantic > reportitem >
            // dataregion.
            this.Type = TableMetadata.tableMetadataTag;
        }
        /// <summary>
        /// node is the table element, and its parent is dataregion.
        /// </summary>
        internal TableMetadata(XmlNode node) : base(node.ParentNode) { }

        protected override void WriteStartTagAndContent(XmlWriter xmlWriter)
        {
            base.WriteStartTagAndContent(xmlWriter);
            xmlWriter.WriteStartElement(TableMetadata.tableMetadataTag);
        }

        protected override void WriteEndTag(XmlWriter xmlWriter)
        {
            // Closes table; the base classes then close dataregion, reportitem and semantic in
            // turn.
            xmlWriter.WriteEndElement();
            base.WriteEndTag(xmlWriter);
        }
    }
    /// <summary>
    /// Semantic metadata for <c>RDL.Matrix</c> object instance.
    /// <seealso cref="TorriRa.BusinessLayer.SemanticInfoEventArgs" />
    /// </summary>
    public class MatrixMetadata : DataRegionMetadata
    {
        internal const string matrixMetadataTag = "matrix";
        internal MatrixMetadata(Matrix matrix) : base(matrix)
        {
            this.Type = MatrixMetadata.matrixMetadataTag;
        }
        internal MatrixMetadata(XmlNode node) : base(node.ParentNode) { }

        protected override void WriteStartTagAndContent(XmlWriter xmlWriter)
        {
            base.WriteStartTagAndContent(xmlWriter);
            xmlWriter.WriteStartElement(MatrixMetadata.matrixMetadataTag);
        }
        protected override void WriteEndTag(XmlWriter xmlWriter)
        {
            xmlWriter.WriteEndElement();
            base.WriteEndTag(xmlWriter);
        }
    }

    /// <summary>
    /// Semantic metadata for <c>RDL.Chart</c> object instance.
    /// <seealso cref="TorriRa.BusinessLayer.SemanticInfoEventArgs" />
    /// </summary>
    public class ChartMetadata : DataRegionMetadata
    {
        internal const string chartMetadataTag = "chart";
        internal const string charttypeMetadataTag = "charttype";
        internal const string subtypeMetadataTag = "subtype";

        /// <summary>
        /// Both start empty, so an instance read without these attributes still has non-null values
        /// to write.
        /// </summary>
        private string _charttype = string.Empty;
        private string _subtype = string.Empty;

        internal ChartMetadata(Chart chart)
            : base(chart)
        {
            this.Type = ChartMetadata.chartMetadataTag;
            // The chart type and subtype are kept as enum name text.
            _charttype = chart.Type.ToString();
            _subtype = chart.Subtype.ToString();
        }
        internal ChartMetadata(XmlNode node) : base(node.ParentNode)
        {
            // Both attributes are optional, and an absent one keeps the empty default.
            XmlAttribute attribute = node.Attributes[charttypeMetadataTag];
            if (attribute != null)
            {
                _charttype = attribute.Value;
            }

            attribute = node.Attributes[subtypeMetadataTag];
            if (attribute != null)
            {
                _subtype = attribute.Value;
            }
        }

        protected override void WriteStartTagAndContent(XmlWriter xmlWriter)
        {
            base.WriteStartTagAndContent(xmlWriter);
            xmlWriter.WriteStartElement(ChartMetadata.chartMetadataTag);

            xmlWriter.WriteAttributeString(ChartMetadata.charttypeMetadataTag, _charttype);
            xmlWriter.WriteAttributeString(ChartMetadata.subtypeMetadataTag, _subtype);
        }

        protected override void WriteEndTag(XmlWriter xmlWriter)
        {
            xmlWriter.WriteEndElement();
            base.WriteEndTag(xmlWriter);
        }

        public string ChartType
        {
            get { return _charttype; }
        }

        public string SubType
        {
            get { return _subtype; }
        }
    }

    /// <summary>
    /// Semantic metadata for <c>RDL.List</c> object instance.
    /// <seealso cref="TorriRa.BusinessLayer.SemanticInfoEventArgs" />
    /// </summary>
    public class ListMetadata : DataRegionMetadata
    {
        internal const string listMetadataTag = "list";
        internal ListMetadata(List list) : base(list)
        {
            this.Type = ListMetadata.listMetadataTag;
        }
        internal ListMetadata(XmlNode node) : base(node.ParentNode) { }

        protected override void WriteStartTagAndContent(XmlWriter xmlWriter)
        {
            base.WriteStartTagAndContent(xmlWriter);
            xmlWriter.WriteStartElement(ListMetadata.listMetadataTag);
        }

        protected override void WriteEndTag(XmlWriter xmlWriter)
        {
            xmlWriter.WriteEndElement();
            base.WriteEndTag(xmlWriter);
        }
    }

    /// <summary>
    /// Semantic metadata for <c>RDL.Rectangle</c> object instance.
    /// <seealso cref="TorriRa.BusinessLayer.SemanticInfoEventArgs" />
    /// </summary>
    public class RectangleMetadata : ReportItemMetadata
    {
        /// <summary>
        /// Derives from ReportItemMetadata directly, so the rectangle element sits right under
        /// reportitem with no dataregion level.
        /// </summary>
        internal const string rectMetadataTag ="rectangle";

        internal RectangleMetadata(Rectangle rect) : base(rect) { this.Type = RectangleMetadata.rectMetadataTag; }
        /// <summary>
        /// node is the rectangle element, and its parent is reportitem.
        /// </summary>
        internal RectangleMetadata(XmlNode node) : base(node.ParentNode) { }

        protected override void WriteStartTagAndContent(XmlWriter xmlWriter)
        {
            base.WriteStartTagAndContent(xmlWriter);
            xmlWriter.WriteStartElement(RectangleMetadata.rectMetadataTag);
        }

        protected override void WriteEndTag(XmlWriter xmlWriter)
        {
            xmlWriter.WriteEndElement();
            base.WriteEndTag(xmlWriter);
        }
    }

    /// <summary>
    /// Semantic metadata for <c>RDL.Textbox</c> object instance.
    /// <seealso cref="TorriRa.BusinessLayer.SemanticInfoEventArgs" />
    /// </summary>
    public class TextboxMetadata : ReportItemMetadata
    {
        internal const string textboxMetadataTag = "textbox";
        internal TextboxMetadata(Textbox textbox) : base(textbox) { this.Type = TextboxMetadata.textboxMetadataTag; }
        /// <summary>
        /// Uses the same nesting as RectangleMetadata: the textbox element sits directly under
        /// reportitem.
        /// </summary>
        internal TextboxMetadata(XmlNode node) : base(node.ParentNode) { }

        protected override void WriteStartTagAndContent(XmlWriter xmlWriter)
        {
            base.WriteStartTagAndContent(xmlWriter);
            xmlWriter.WriteStartElement(TextboxMetadata.textboxMetadataTag);
        }

        protected override void WriteEndTag(XmlWriter xmlWriter)
        {
            xmlWriter.WriteEndElement();
            base.WriteEndTag(xmlWriter);
        }
    }

    /// <summary>
    /// Builds a seed string from normalized properties of a data source, data set or embedded image
    /// and hashes it with MD5 into 16 bytes. Its state is kept in static fields shared by every
    /// call.
    /// </summary>
    internal static class SemanticIdFactory
    {
        /// <summary>
        /// One MD5 instance, reused for every hash.
        /// </summary>
        private static readonly MD5 _hashGen = MD5.Create();
        /// <summary>
        /// Replaced at the start of each public CreateHash call. The private overloads append to it
        /// and assume it already exists.
        /// </summary>
        private static StringBuilder _seedBuilder;

        /// <summary>
        /// Using the <c>ReportObject.DisplayName</c>, generate a 16 byte
        /// SemanticId that can be used for identifying the report object
        /// instance. This identifier can be used to differentiate two     
        /// objects with same name.        
        /// </summary>
        /// <param name="obj">
        /// Currently supports only three specific subclasses of 
        /// <c>ReportObject</c>: <c>DataSource</c>, <c>DataSet</c>, and <c>EmbededImage</c>
        /// </param>
        /// <returns>
        /// 16 byte hash of the subclasses of <c>ReportObject</c> specified in the above
        /// parameter if the instance is not null otherwise returns null .
        /// </returns>
        public static byte[] CreateHash(IPersistible obj)
        {
            // A fresh builder, so text from an earlier call does not become part of this seed.
            _seedBuilder = new StringBuilder();
            
            bool hashCreated =false;
            if (obj is DataSource)
            {
                hashCreated = CreateHash((DataSource)obj);
            }            
            else if (obj is DataSet)
            {                
                hashCreated = CreateHash((DataSet)obj);                
            }
            else if (obj is EmbeddedImage)
            {
                hashCreated = CreateHash((EmbeddedImage)obj);
            }

            // Returns null for any other type, for null, and when an overload rejects the object,
            // for example a data set whose data source is not found.
            if (hashCreated)
            {
                // The seed is encoded as UTF-8 before hashing, so equal seed text always gives the
                // same 16 bytes.
                return _hashGen.ComputeHash(Encoding.UTF8.GetBytes(_seedBuilder.ToString()));
            }            
            return null;//invalid object instance
        }

        /// <summary>
        /// Appends the display name unchanged, then the normalized provider and connection pairs,
        /// then the integrated security flag. Returns false when ConnectionProperties is null.
        /// </summary>
        private static bool CreateHash(DataSource dataSource)
        {
            if (dataSource != null && dataSource.ConnectionProperties != null)
            {
                _seedBuilder.Append(dataSource.DisplayName);
                _seedBuilder.Append(FormatString(RDLUtil.ConvertToString(dataSource.ConnectionProperties.DataProvider)));                
                
                // Splits on semicolons and then on equals signs. Any segment that does not split
                // into exactly two parts (empty, a bare word, or a value containing =) is left out
                // of the seed.
                string[] arrayOfConnectPairs = dataSource.ConnectionProperties.ConnectString.Source.Split(new char[] { ';' });//break into semicolon separated name value pair                                
 
                // temporary sorted dictionary to order the values                
                SortedDictionary<string, string> tempSorter = new SortedDictionary<string, string>();
                string[] arrayOfPairs; 
                foreach (string pair in arrayOfConnectPairs)
                {
                    arrayOfPairs = pair.Split(new char[] { '=' });
                    if (arrayOfPairs.Length == 2)//make sure the name value pair is valid
                    {
                        // Keys and values are trimmed and lower-cased, and the dictionary orders
                        // them by key. So Server=X;Database=Y and database=y; server=x both add
                        // databaseyserverx. Two keys that normalize alike make Add throw.
                        tempSorter.Add(FormatString(arrayOfPairs[0]), FormatString(arrayOfPairs[1]));
                    }
                }

                foreach (string key in tempSorter.Keys)
                {
                    _seedBuilder.Append(key);
                    _seedBuilder.Append(tempSorter[key]);                                                            
                }

                // Append(bool) adds the text True or False.
                _seedBuilder.Append(dataSource.ConnectionProperties.IntegratedSecurity);

                return true;
            }
            return false;
        }   
        
        /// <summary>
        /// Appends, in this order: display name, fields, query parameters, the data source's full
        /// seed, command type and text, filters, and sensitivity settings. Any unsupported
        /// expression or a missing data source returns false, and the caller then returns null.
        /// </summary>
        private static bool CreateHash(DataSet dataSet)
        {
            if (dataSet != null)  
            {
                _seedBuilder.Append(dataSet.DisplayName);//object name                              
                
                foreach (Field field in dataSet.Fields)
                {
                    _seedBuilder.Append(FormatString(field.Name));//field name
                                        
                    // Parts are joined without separators, and empty optional parts add nothing.
                    if(!String.IsNullOrEmpty(field.DataField))
                    {
                        _seedBuilder.Append(FormatString(field.DataField));//data field 
                    }
                                       
                    if (field.Value != null && !String.IsNullOrEmpty(field.Value.Source))
                    {
                        // A value expression rejected by IsSupportedExpression stops hashing for
                        // the whole data set.
                        if (!IsSupportedExpression(field.Value)) return false;
                        _seedBuilder.Append(FormatString(field.Value.Source));//field value expression
                    }
                }

                foreach (QueryParameter  param in dataSet.Query.QueryParameters)
                {
                    _seedBuilder.Append(FormatString(param.Name));//query param name                    
                        
                    // Every query parameter value is checked, and a single rejected value leaves
                    // the data set without an id.
                    if (!IsSupportedExpression(param.Value)) return false;
                    _seedBuilder.Append(FormatString(param.Value.Source));//query param value expression                                                             
                }

                
                //Get the data source object
                IPersistible reportElement = dataSet.OwnerReport.FindByName(dataSet.Query.DataSourceName, ReportElementType.DataSource);
                // The data source is looked up by the query's data source name; if none is found,
                // the data set gets no id.
                if (reportElement == null) return false;

                // Adds the data source's seed into the same builder, so the data set's id changes
                // whenever that data source's name, provider or connection pairs change.
                if (!CreateHash((DataSource)reportElement)) return false;//user dataSet.Query.DataSourceName to search data source  
                             
                _seedBuilder.Append(dataSet.Query.CommandType.ToString());//enum is type is variable but name is constant
                // The command text is trimmed and lower-cased, so surrounding whitespace and
                // letter case do not change the id.
                _seedBuilder.Append(FormatString(dataSet.Query.CommandText.Source));
                
                // For each filter, its values come first, then its expression, then its operator
                // name.
                foreach (Filter filter in dataSet.Filters)
                {
                    foreach (Expression expr in filter.FilterValues)
                    {
                        if (!IsSupportedExpression(expr)) return false;
                        _seedBuilder.Append(FormatString(expr.Source));//filter value ( where value is actual data)                        
                    }

                    if (!IsSupportedExpression(filter.FilterExpression)) return false;
                    _seedBuilder.Append(FormatString(filter.FilterExpression.Source));//filter expression
                    _seedBuilder.Append(filter.Operator.ToString());//enum is type is variable but name is constant                    
                }

                _seedBuilder.Append(dataSet.CaseSensitivity.ToString());//enum is type is variable but name is constant

                // Collation is added only when it is set; the sensitivity settings are always
                // added.
                if(!String.IsNullOrEmpty(dataSet.Collation))
                {
                    _seedBuilder.Append(FormatString(dataSet.Collation));
                }

                _seedBuilder.Append(dataSet.AccentSensitivity.ToString());//enum is type is variable but name is constant
                _seedBuilder.Append(dataSet.KanatypeSensitivity.ToString());//enum is type is variable but name is constant
                _seedBuilder.Append(dataSet.WidthSensitivity.ToString());//enum is type is variable but name is constant

                return true;                            
            }            
            return false;
        }

        /// <summary>
        /// Appends the normalized MIME type and then the image data as StringBuilder.Append renders
        /// it. A null image returns false.
        /// </summary>
        private static bool CreateHash(EmbeddedImage image)
        {
            if (image != null)
            {
                _seedBuilder.Append(FormatString(image.MimeType));
                _seedBuilder.Append(image.ImageData);
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Trims and lower-cases, so " SQL " becomes "sql". Null stays null, and appending null
        /// adds nothing to the builder.
        /// </summary>
        private static string FormatString(string stringValue)
        {
            return (stringValue != null) ? stringValue.Trim().ToLowerInvariant() : null;
        }

        /// <summary>
        /// Parameter and SummaryField subtypes are refused. A Calculation passes when it has no
        /// dependency list or when every dependency is a Field or a ReportParameter. Any other
        /// subtype passes.
        /// </summary>
        internal static bool IsSupportedExpression(TorriRa.RDL.Expression expression)
        {
            //All Semantic Prefixes other than "Calculation |Field" are not supported i.e Parameters and SummaryFields not supported
            if (expression.SubType == ExpressionSubType.Parameter || expression.SubType == ExpressionSubType.SummaryField) { return false; }

            if (expression.SubType == ExpressionSubType.Calculation)
            {
                if (expression.ObjectDependencyList != null)
                {
                    //Calculation may contain references to fields in certain DataSet, but they are considered undeterminstic 
                    //if it has reference to anything else like ExpressionSubType.Parameter, ExpressionSubType.Globals, 
                    //ExpressionSubType.User, ExpressionSubType.SummaryField, ReportElementType.Textbox, etc
                    foreach (ObjectDependency objectDependency in expression.ObjectDependencyList)
                    {
                        //fields are only allowed in calculation to receive semantic id, rest are not supported yet
                        if (objectDependency.Type != ReportElementType.Field && objectDependency.Type != ReportElementType.ReportParameter) return false;
                    }
                }
            }
            
            // Reached by every subtype not refused above, including a Calculation that passed its
            // dependency check.
            return true;
        }
    }
    
}
