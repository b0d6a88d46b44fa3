/*
 * Holds an element's metadata, which is named properties, dependencies and semantic data, and
 * converts it to and from a metadata XML document. The Xml setter clears properties and
 * dependencies, then rebuilds each part from the properties, dependencies and semantic children of
 * the root element. The getter writes them back in that order under a metadata root.
 * MetaDataProperties is a name-keyed dictionary whose well-known entries are created on first
 * access. When it is built from a persistible object, it fills Type and Name from that object and
 * keeps Name's display value in step with later DisplayName changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using TorriRa.BusinessLayer.Repository;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.SemanticEngine
{
    public class MetaDataWrapper : IMetaDataWrapper
    {
        internal const string _rootTag = "metadata";

        /// <summary>
        /// Properties and dependencies start as empty collections; the semantic data stays null
        /// until a constructor or the Xml setter fills it.
        /// </summary>
        private SemanticMetadata _semantic;
        private MetaDataProperties _properties = new MetaDataProperties();
        private SemanticDependencies _dependencies = new SemanticDependencies();

        /// <summary>
        /// Goes through the Xml setter, so the object's metadata string is parsed right away.
        /// </summary>
        public MetaDataWrapper(IRepositoryObject obj)
        {
            this.Xml = obj.Metadata;
        }

        public MetaDataWrapper(IPersistible rdlObject)
        {
            // The direct cast throws InvalidCastException if the object's MetaData is another
            // IMetaDataProperties type. Dependencies stay empty for this constructor.
            this._properties = (MetaDataProperties)rdlObject.MetaData;
            this._semantic = SemanticMetadata.GetSemanticMetadata(rdlObject);
        }

        public MetaDataWrapper(string xmlString)
        {
            this.Xml = xmlString;
        }

        public ReadOnlyCollection<Dependency> Dependencies
        {
            get 
            {
                if (_dependencies == null)
                {
                    _dependencies = new SemanticDependencies();
                }
                // ReadOnlyCollection wraps the live list rather than copying it, so later
                // AddDependency calls show up in views already handed out.
                return new ReadOnlyCollection<Dependency>(_dependencies); 
            }
        }

        public IMetaDataProperties Properties
        {
            get { return _properties; }
        }

        public SemanticMetadata SemanticProperties
        {
            get { return _semantic; }
        }


        public string Xml
        {
            get
            {
                // Serialises through WriteXml into an in-memory string, so the result begins with
                // an XML declaration.
                StringWriter stringWriter = new StringWriter();
                XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);
            
                this.WriteXml(xmlWriter);
            
                stringWriter.Flush();
                return stringWriter.ToString();
            }
            set
            {
                // Cleared first, so a null or empty string leaves no properties, no dependencies
                // and a fresh default semantic object.
                this._properties.Clear();
                this._dependencies.Clear();

                if (String.IsNullOrEmpty(value))
                {
                    this._semantic = SemanticMetadata.GetSemanticMetadata();
                    return;
                }

                XmlDocument doc = new XmlDocument();
                // Without a resolver, external DTDs and entities in the input are not fetched.
                doc.XmlResolver = null;
                doc.LoadXml(value);

                // Each part is looked up as a direct child of the root element; SetProperties
                // ignores a missing properties element.
                XmlNode propertiesNode = doc.DocumentElement.SelectSingleNode(MetaDataProperties._propertiesTag);
                XmlNode dependenciesNode = doc.DocumentElement.SelectSingleNode("dependencies");
                XmlNode semanticNode = doc.DocumentElement.SelectSingleNode("semantic");

                this._properties.SetProperties(propertiesNode);
                this._dependencies.SetDependencies(dependenciesNode);
                this._semantic = SemanticMetadata.CreateFromXml(semanticNode);
            }
        }

        /// <summary>
        /// Creates the dependency, appends it, and returns it so the caller can keep working with
        /// it.
        /// </summary>
        internal Dependency AddDependency(ISemanticElement element, ReportElementType type, string originalName, string displayName)
        {
            Dependency dependency = new Dependency(element, type, originalName, displayName);
            this._dependencies.Add(dependency);
            return dependency;
        }

        /// <summary>
        /// Writes properties, then dependencies, then semantic data inside one metadata element,
        /// matching the children the Xml setter looks for.
        /// </summary>
        internal void WriteXml(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement(_rootTag);

            _properties.WriteXml(xmlWriter);
            _dependencies.WriteXml(xmlWriter);
            _semantic.WriteXml(xmlWriter);

            xmlWriter.WriteEndElement();


        }
    }

    public class MetaDataProperties : Dictionary<string, IMetaDataProperty>, IMetaDataProperties
    {
        #region Constants
        internal const string _propertiesTag = "properties";
        #endregion

        #region Constructor
        //Constructor is internal so that it is only acessible to other classes within the library.
        internal MetaDataProperties()
        {

        }

        /// <summary>
        /// Parses the given XML first, then overwrites Type and Name from the object, then
        /// subscribes so later DisplayName changes reach the Name property.
        /// </summary>
        internal MetaDataProperties(IPersistible rdlObject, string properties)
        {
            this.Xml = properties;

            this.SetProperties(rdlObject);

            // handle when the rdlObject changes...
            rdlObject.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(SyncMetadata);
        }

        #endregion


        #region IMetaDataProperties Members



        /// <summary>
        /// Each of these getters adds the property if it is absent, so merely reading one makes it
        /// appear in the next Xml output. Description and Category are created with custom values
        /// allowed; Type and Name are not.
        /// </summary>
        public IMetaDataProperty Type
        {
            get { return GetProperty("Type", "Element Type", false, false); }
        }

        public IMetaDataProperty Description
        {
            get { return GetProperty("Description", "Element Description", false, true); }
        }

        public IMetaDataProperty Name
        {
            get { return GetProperty("Name", "Element Name", false, false); }
        }

        public IMetaDataProperty Categories
        {
            get 
            {
                return GetProperty("Category", "Element Category", false, true); 
            }
            
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if a property with that name already exists.
        /// </summary>
        public void Add(string name, string description)
        {
            base.Add(name, new MetaDataProperty(name, description));
        }

        public void Add(IMetaDataProperty property)
        {
            base.Add(property.Name, property);
        }
        #endregion

        #region MetaDataProperty Members
        public string Xml
        {
            get
            {
                StringWriter stringWriter = new StringWriter();
                XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);

                this.WriteXml(xmlWriter);

                stringWriter.Flush();
                return stringWriter.ToString();
            }

            // Unlike the wrapper's setter, this one takes the document element itself as the
            // properties element and reads its property children directly.
            protected set
            {
                this.Clear();

                if (String.IsNullOrEmpty(value))
                {
                    return;
                }

                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(value);

                this.SetProperties(doc.DocumentElement);
            }
        }
        #endregion

        #region Internal Methods

        //This is the actual event handler...
        void SyncMetadata(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only DisplayName changes are handled; the Name getter creates the property first if
            // it is missing.
            if (e.PropertyName.Equals("DisplayName"))
            {
                IPersistible persistibleObj = sender as IPersistible;
                if (persistibleObj != null)
                {
                    // then get the property to update and update it...
                    Name.Value.DisplayValue = persistibleObj.DisplayName;
                }
            }
        }

        internal void WriteXml(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement(_propertiesTag);

            // Properties are written in the dictionary's enumeration order.
            foreach (MetaDataProperty prop in this.Values)
            {
                prop.WriteXml(xmlWriter);
            }

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// An existing property is returned as it is; the description and flags passed in are used
        /// only when a new one is created.
        /// </summary>
        internal IMetaDataProperty GetProperty(string name, string description, bool customProperty, bool customValues)
        {
            if (this.ContainsKey(name))
            {
                return this[name];
            }
            else
            {
                IMetaDataProperty prop = new MetaDataProperty(name, description, customProperty, customValues);
                this.Add(name, prop);
                return prop;
            }
        }

        internal void SetProperties(IPersistible rdlObject)
        {
            // then the metadata has only just been created, we need to fill it out.
            MetaDataProperty typeProp = GetProperty("Type", "Element Type", false, false) as MetaDataProperty;
            // The type value is "RDL." plus the object's tag; for example, tag "Textbox" gives
            // "RDL.Textbox", which is the form GetBaseValues lists for Type browsing.
            typeProp.Value = new MetaDataValue("RDL." + rdlObject.GetTag());

            MetaDataProperty nameProp = GetProperty("Name", "Element Name", false, false) as MetaDataProperty;
            nameProp.Value = new MetaDataValue(rdlObject.DisplayName);

            // Description and Category are made sure to exist, but their values are not touched.
            GetProperty("Description", "Element Description", false, true);
            GetProperty("Category", "Element Category", false, true);
        }

        internal void SetProperties(XmlNode propertiesNode)
        {
            if (propertiesNode != null)
            {
                XmlNodeList nodeList = propertiesNode.SelectNodes("property");
                foreach (XmlNode node in nodeList)
                {
                    // Goes through Add, so a repeated property name in the XML throws; both
                    // callers clear the dictionary first, so stale entries do not collide.
                    this.Add(new MetaDataProperty(node) as IMetaDataProperty);
                }
            }
        }
        #endregion
    }
}
