/*
 * Represents add-ins as wrappers around repository objects and keeps each add-in's report
 * templates inside that object's XML data. AddIn reads name and description straight from its
 * repository object and finds the attached DLL lazily. It uses reflection to load that DLL,
 * instantiate its AddInAssembly subclass and read the add-in's identity or request user controls.
 * AddInTemplates parses the stored XML into AddInTemplate items on the first GetTemplates call and
 * marks itself dirty on any change. AddIn.Save writes the templates back as XML only when dirty,
 * then saves the repository object, while AddInsImpl is a list that can also create unsaved
 * add-ins.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

using TorriRa.AddIn;
using BL = TorriRa.BusinessLayer;
using TorriRa.Repository;
using NDSRepository = TorriRa.BusinessLayer.Repository;
using AddInDev = TorriRa.BusinessLayer.AddIn.Development;
using TorriRa.AddIns;
using System.IO;
using RDL = TorriRa.RDL;
using Utils = TorriRa.Utils;

namespace TorriRa.AddIn
{
    internal class AddInsImpl : List<BL.AddIn.IAddIn>, BL.AddIn.IAddIns
    {
        #region Constructor
        public AddInsImpl()
        : base()
        { }
        #endregion

        /// <summary>
        /// The new add-in is only added to this list; it reaches the repository once Save is called
        /// on it.
        /// </summary>
        public BL.AddIn.IAddIn AddNew(string Name, string Description, string AssemblyPath)
        {
            AddIn newAddIn = new AddIn(Name, Description, AssemblyPath);
            this.Add(newAddIn);
            return newAddIn;
        }
    }

    internal class AddIn : BL.AddIn.IAddIn
    {
        /// <summary>
        /// Backing store for every property; the add-in's name, description, files and template XML
        /// all live on it.
        /// </summary>
        NDSRepository.IRepositoryObject _reposObj;
        /// <summary>
        /// The add-in's DLL entry among the object's files, found on first use by GetAddInAssembly.
        /// </summary>
        NDSRepository.IFile _assembly;
        static string fnAddInControls = "GetAddInControls";
        /// <summary>
        /// Marks satellite resource assemblies such as MyAddIn.resources.dll, which
        /// GetAddInAssembly skips.
        /// </summary>
        static string resourceIdentifier = ".resources.";
        internal static string xmlStartElement = "AddIn";
        internal static string xmlNameSpace = @"http://www.addin-vendor.example/namespace/addIn/";
        internal static string xmlPrefix = "th";
        private static string xpathAddIn = "/" + xmlPrefix + ":" + xmlStartElement;
        AddInTemplates _templates;

        /// <summary>
        /// Builds a new add-in from a DLL on disk, as ImportAddInFromPackage does after unpacking;
        /// the object is not saved here.
        /// </summary>
        internal AddIn(string assemblyPath)
        {
            if (File.Exists(assemblyPath))
            {
                Guid Id;
                string Name;
                string Description;
                GetAssemblyInfo(assemblyPath, out Id, out Name, out Description);

                Repository.IRepository repos = RepositoryFactory.GetLocalDBInstance();
                NDSRepository.IRepositoryObjectCollection objects =
                    repos.Query("select Guid from objects where Guid = '" + Id.ToString() + "'").Execute();
                // The query returns objects with the add-in's Guid, so an add-in whose id is
                // already stored is refused.
                if (objects.Count == 1)
                    throw new ArgumentException("AddIn already exists");

                // create the RepositoryObject
                NDSRepository.IRepositoryObjectCollection colObjects = repos.CreateNewRepositoryObjects();
                _reposObj = colObjects.AddNew();
                _assembly = _reposObj.Files.Add(assemblyPath);
                // This Type value is what the engine's queries match when listing add-ins.
                _reposObj.Type = this.GetType().FullName;
                _reposObj.Name = Name;
                _reposObj.Description = Description;
                ((Repository.RepositoryObject)_reposObj).Guid = Id;

                // look for '.rdl' files
                string[] templateFiles = Directory.GetFiles(Path.GetDirectoryName(assemblyPath), "*.rdl");
                // The Guid is set before GetTemplates runs because the template collection
                // captures _reposObj.Guid and stamps it into each template's RDL. Each .rdl file
                // beside the DLL becomes a template named after the file without its extension,
                // with an empty description.
                foreach (string templatePath in templateFiles)
                {
                    FileStream fs = new FileStream(templatePath, FileMode.Open, FileAccess.Read);
                    string template;
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        template = sr.ReadToEnd();
                    }
                    GetTemplates().AddNew(Path.GetFileNameWithoutExtension(templatePath), "", template);
                }
            }
            else
            {
                throw new ArgumentException("File doesn't exist", "assemblyPath");
            }
        }


        /// <summary>
        /// Wraps a stored object with no file or database access; the assembly and templates are
        /// resolved only when first needed.
        /// </summary>
        internal AddIn(NDSRepository.IRepositoryObject repoObject)
        {
            _reposObj = repoObject;
        }

        /// <summary>
        /// Creates an unsaved add-in without reading the DLL: no Guid is taken from it, no
        /// duplicate check or template scan is made, and _assembly stays null until first use.
        /// </summary>
        internal AddIn(string Name, string Description, string AssemblyPath)
        {
            Repository.IRepository reposHandle = RepositoryFactory.GetLocalDBInstance();

            // create the RepositoryObject
            NDSRepository.IRepositoryObjectCollection colObjects = reposHandle.CreateNewRepositoryObjects();
            _reposObj = colObjects.AddNew();
            _reposObj.Name = Name;
            _reposObj.Description = Description;

            // save the assembly into the Repository.
            NDSRepository.IFile assembly = _reposObj.Files.Add(AssemblyPath);

            _reposObj.Type = this.GetType().FullName;
        }

        #region IAddIn Members


        public Guid Guid
        {
            get { return _reposObj.Guid; }            
        }

        public String Name
        {
            get { return _reposObj.Name; }
            set { _reposObj.Name = value; }
        }

        public String Description
        {
            get { return _reposObj.Description; }
            set { _reposObj.Description = value; }
        }

        /// <summary>
        /// Update runs first so changed templates are written into XmlData before the repository
        /// object is saved.
        /// </summary>
        public void Save()
        {
            Update();
            _reposObj.Save();
        }

        /// <summary>
        /// Leaves XmlData untouched when templates were never loaded or nothing changed. If every
        /// template was removed, AddInTemplates writes nothing and XmlData becomes an empty string,
        /// which its constructor later reads as no templates.
        /// </summary>
        void Update()
        {
            if (_templates == null)
                return;
            if (!_templates.isDirty)
                return;

            StringWriter writer = new StringWriter();
            using (XmlTextWriter xml = new XmlTextWriter(writer))
            {
                _templates.Update(xml);
                _reposObj.XmlData = writer.ToString();
            }
        }

        public void Delete()
        {
            _reposObj.Delete();
        }

        public string AssemblyName
        {
            get
            {
                if (_assembly == null)
                    GetAddInAssembly();

                return _assembly.Name;
            }
        }

        public UserControl[] GetAddInControls(RDL.Report report)
        {
            if (_assembly == null)
                GetAddInAssembly();

            UserControl[] controls = null;
            try
            {
                controls = InvokeAssemblyMethod(
                    TrimFilePath(_assembly.Url), fnAddInControls, report) as UserControl[];
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return controls;
        }

        public CultureInfo[] GetAddInCultures()
        {
            if (_assembly == null)
                GetAddInAssembly();

            return GetAddInCultures(TrimFilePath(_assembly.Url));
        }

        CultureInfo[] GetAddInCultures(string assemblyPath)
        {
            object retObject = null;
            return retObject as CultureInfo[];
        }

        #endregion

        #region IAddIn Members

        /// <summary>
        /// Parses XmlData once and caches the collection, so later changes made directly to XmlData
        /// are not seen; new templates get this add-in's Guid.
        /// </summary>
        public BL.AddIn.IAddInTemplates GetTemplates()
        {
            if (_templates == null)
                _templates = new AddInTemplates(_reposObj.XmlData, _reposObj.Guid);

            return _templates;
        }

        #endregion

        /// <summary>
        /// Matches when the two objects' string forms are equal; for a Type that form is its full
        /// name.
        /// </summary>
        private static bool AddInInterfaceFilter(Type typeObj, Object criteriaObj)
        {
            if (typeObj.ToString() == criteriaObj.ToString())
                return true;
            else
                return false;
        }

        /// <summary>
        /// Requires exactly one file whose name ends in .dll and does not contain .resources.:
        /// files A.dll and A.resources.dll give A.dll, while A.dll and B.dll throw
        /// ArgumentException, as does a list with none. The suffix test is case-sensitive, so A.DLL
        /// is not found.
        /// </summary>
        private void GetAddInAssembly()
        {
            int assemblyCount = 0;
            foreach (NDSRepository.IFile file in _reposObj.Files)
            {
                if (!file.Name.Contains(resourceIdentifier) && file.Name.EndsWith(".dll"))
                {
                    _assembly = file;
                    assemblyCount++;
                }
            }

            if (assemblyCount > 1)
                throw new ArgumentException("Error: This addIn has multiple assemblies.");
            if (assemblyCount <= 0)
                throw new ArgumentException("Error: This addIn does not have an assembly.");
        }

        private string TrimFilePath(string filePath)
        {
            if (!filePath.StartsWith("file://"))
                throw new ArgumentException(
                    "The specified file path does not start with \"file://\":" + filePath);
            return filePath.Substring("file://".Length);
        }

        /// <summary>
        /// Loads the DLL and uses the first class deriving, directly or not, from AddInAssembly,
        /// created with its parameterless constructor. DeclaredOnly means AddInId, Name and
        /// Description must be declared on that class itself; inherited ones are not found and
        /// InvokeMember throws. No such class, or a path that is missing or does not end in .dll,
        /// gives ArgumentException.
        /// </summary>
        private void GetAssemblyInfo(string assemblyPath, out Guid Id, out string Name, out string Description)
        {
            if (File.Exists(assemblyPath) && assemblyPath.EndsWith(".dll"))
            {
                Assembly asm = Assembly.LoadFrom(assemblyPath);
                Type[] types = asm.GetTypes();
                object objTemp;

                foreach (Type typTemp in types)
                {
                    if (typTemp.IsClass && typTemp.IsSubclassOf(
                        typeof(AddInDev.AddInAssembly)))
                    {
                        objTemp = Activator.CreateInstance(typTemp);
                        Id = (Guid)typTemp.InvokeMember("AddInId",
                            BindingFlags.DeclaredOnly | BindingFlags.Instance
                            | BindingFlags.Public | BindingFlags.GetProperty,
                            null, objTemp, null);
                        Name = (string)typTemp.InvokeMember("Name",
                            BindingFlags.DeclaredOnly | BindingFlags.Instance
                            | BindingFlags.Public | BindingFlags.GetProperty,
                            null, objTemp, null);
                        Description = (string)typTemp.InvokeMember("Description",
                            BindingFlags.DeclaredOnly | BindingFlags.Instance
                            | BindingFlags.Public | BindingFlags.GetProperty,
                            null, objTemp, null);
                        return;
                    }
                }
                throw new ArgumentException(assemblyPath + " is not a valid addIn assembly.");
            }
            else
            {
                throw new ArgumentException(assemblyPath + " does not point to a valid assembly.");
            }
        }

        /// <summary>
        /// Same type search as GetAssemblyInfo, but the class is created through a constructor
        /// taking the report, and the named method is called with no arguments.
        /// </summary>
        private object InvokeAssemblyMethod(string assemblyPath, string functionName, RDL.Report report)
        {
            if (File.Exists(assemblyPath) && assemblyPath.EndsWith(".dll"))
            {
                Assembly asm = Assembly.LoadFrom(assemblyPath);
                Type[] types = asm.GetTypes();
                object objTemp;

                foreach (Type typTemp in types)
                {
                    if (typTemp.IsClass && typTemp.IsSubclassOf(
                        typeof(AddInDev.AddInAssembly)))
                    {
                        objTemp = Activator.CreateInstance(typTemp, new Object[] { report });
                        return typTemp.InvokeMember(functionName,
                            BindingFlags.InvokeMethod,
                            null, objTemp, new Object[] { });
                    }
                }
                throw new ArgumentException(assemblyPath + " is not a valid addIn assembly.");
            }
            else
            {
                throw new ArgumentException(assemblyPath + " does not point to a valid assembly.");
            }
        }
    }

    /// <summary>
    /// Stores templates as a Templates element holding one Template element per template, with Name
    /// and Description attributes and the RDL markup as content; _isDirty records any change since
    /// loading or the last Update.
    /// </summary>
    internal class AddInTemplates : ObservableCollection<BL.AddIn.IAddInTemplate>, BL.AddIn.IAddInTemplates
    {
        bool _isDirty;
        Guid _addInGuid;

        internal AddInTemplates(string xml, Guid addInGuid)
        {
            _addInGuid = addInGuid;

            // A null or empty string means no templates. Otherwise the root must be Templates or
            // ReadStartElement throws XmlException, and external resources are not resolved.
            if (xml != null && xml.Length > 0)
            {
                StringReader sr = new StringReader(xml);
                XmlTextReader textReader = new XmlTextReader(sr);
                textReader.XmlResolver = null;
                using (XmlReader reader = textReader)
                {
                    reader.ReadStartElement("Templates");
                    do
                    {
                        // Each non-empty child element is handed to AddInTemplate through its own
                        // subtree reader, so the template cannot read past its element; empty
                        // elements are skipped.
                        if (reader.IsStartElement() && !reader.IsEmptyElement)
                        {
                            using (XmlReader subordinate = reader.ReadSubtree())
                            {
                                AddInTemplate temp = new AddInTemplate(this, subordinate);
                                this.Add(temp);
                            }
                        }
                    }
                    while (reader.Read());
                }
            }

            // Handlers are attached only after loading, so filling the collection from stored XML
            // does not mark it dirty.
            this.CollectionChanged += AddInTemplates_CollectionChanged;
            this.PropertyChanged += AddInTemplates_PropertyChanged;
        }

        void AddInTemplates_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            _isDirty = true;
        }

        void AddInTemplates_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            _isDirty = true;
        }

        #region IAddInTemplates Members

        public BL.AddIn.IAddInTemplate AddNew(string Name, string Description, string RDL)
        {
            AddInTemplate temp = new AddInTemplate(this, Name, Description, RDL, _addInGuid);
            this.Add(temp);
            return temp;
        }

        #endregion

        internal bool isDirty
        {
            get { return _isDirty; }
        }

        /// <summary>
        /// Called by a template's Name or Description setter; raising PropertyChanged lets the
        /// handler above mark the collection dirty.
        /// </summary>
        internal void TemplateChanged()
        {
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Template"));
        }

        /// <summary>
        /// Writes only when there are templates and a change, then clears the flag, so a second
        /// Save without changes writes nothing. With no templates nothing is written and the flag
        /// stays set.
        /// </summary>
        internal void Update(XmlTextWriter writer)
        {
            if (this.Count > 0 && _isDirty)
            {
                writer.WriteStartElement("Templates");

                foreach (AddInTemplate template in this)
                {
                    template.Update(writer);
                }

                writer.WriteEndElement();
                _isDirty = false;
            }
        }
    }

    internal class AddInTemplate : BL.AddIn.IAddInTemplate
    {
        string _templateRDL;
        AddInTemplates _parentTemplates;

        string _name;
        string _description;

        /// <summary>
        /// Reads from a subtree positioned before its Template element: Read moves onto it, the
        /// attributes give name and description (null when absent), and ReadInnerXml takes the RDL
        /// markup unchanged.
        /// </summary>
        public AddInTemplate(AddInTemplates parentCollection, XmlReader reader)
        {
            _parentTemplates = parentCollection;

            reader.Read();
            reader.ReadAttributeValue();

            _name = reader.GetAttribute("Name");
            _description = reader.GetAttribute("Description");

            _templateRDL = reader.ReadInnerXml();
        }

        /// <summary>
        /// Rewrites the RDL before storing it; any parsing or writing error is rethrown as
        /// InvalidTemplateException carrying the template name and the original message.
        /// </summary>
        public AddInTemplate(AddInTemplates parentCollection, string Name, string Description, string RDL, Guid addInGuid)
        {
            _parentTemplates = parentCollection;

            _name = Name;
            _description = Description;

            try
            {
                _templateRDL = FixUpRdl(RDL, addInGuid);
            }
            catch (Exception ex)
            {
                throw new InvalidTemplateException(ex, "AddIn.Error.InvalidTemplate", new object[] { _name, ex.Message });
            }
        }

        #region IAddInTemplate Members

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // Notifying the parent marks the collection dirty, so the new value is written on
                // the next Save.
                _name = value;
                _parentTemplates.TemplateChanged();
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                _parentTemplates.TemplateChanged();
            }
        }

        public string RDL
        {
            get
            {
                return _templateRDL;
            }
        }

        #endregion

        /// <summary>
        /// Parses the RDL with the SDK, sets the report's AddInId to the owning add-in's Guid, sets
        /// its ObjectId to Guid.Empty and serialises the report back to text.
        /// </summary>
        string FixUpRdl(string Rdl, Guid addInGuid)
        {
            StringWriter writer = new StringWriter();
            using (XmlTextWriter xml = new XmlTextWriter(writer))
            {
                TorriRa.RDL.Report report = BL.SDK.CreateReport(Rdl, "");
                report.AddInId = addInGuid;
                report.ObjectId = Guid.Empty;
                report.WriteRdl(xml, false);
                return writer.ToString();
            }
        }

        /// <summary>
        /// WriteRaw inserts the stored RDL without escaping, so it must already be well-formed XML;
        /// it comes from FixUpRdl or ReadInnerXml, which keeps saving and reloading symmetric.
        /// </summary>
        internal void Update(XmlTextWriter writer)
        {
            writer.WriteStartElement("Template");
            writer.WriteAttributeString("Name", _name);
            writer.WriteAttributeString("Description", _description);
            writer.WriteRaw(_templateRDL);
            writer.WriteEndElement();
        }
    }
}
