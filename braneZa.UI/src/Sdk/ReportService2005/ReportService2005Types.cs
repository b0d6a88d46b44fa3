using System.Xml.Serialization;

namespace TorriRa.Sdk.ReportService2005
{
    /// <summary>
    /// Kind of an item in the report server's catalog.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.ServiceNamespace)]
    public enum ItemTypeEnum
    {
        Unknown,
        Folder,
        Report,
        Resource,
        LinkedReport,
        DataSource,
        Model
    }

    /// <summary>
    /// How the report server gets the credentials of a shared data source.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.ServiceNamespace)]
    public enum CredentialRetrievalEnum
    {
        Prompt,
        Store,
        Integrated,
        None
    }

    /// <summary>
    /// An item (folder, report, ...) of the report server's catalog.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.ServiceNamespace)]
    public class CatalogItem
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public ItemTypeEnum Type { get; set; }
    }

    /// <summary>
    /// A named property of a catalog item, e.g. its Description.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.ServiceNamespace)]
    public class Property
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// A warning the server returns when it accepts a report.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.ServiceNamespace)]
    public class Warning
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// A data source of a report on the server: its name and either its definition or a reference
    /// to a shared data source.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.ServiceNamespace)]
    public class DataSource
    {
        public string Name { get; set; }

        [XmlElement("DataSourceDefinition", typeof(DataSourceDefinition))]
        [XmlElement("DataSourceReference", typeof(DataSourceReference))]
        public DataSourceDefinitionOrReference Item { get; set; }
    }

    [XmlType(Namespace = ReportingService2005.ServiceNamespace)]
    [XmlInclude(typeof(DataSourceDefinition))]
    [XmlInclude(typeof(DataSourceReference))]
    public class DataSourceDefinitionOrReference
    {
    }

    /// <summary>
    /// Path of the shared data source a report's data source refers to.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.ServiceNamespace)]
    public class DataSourceReference : DataSourceDefinitionOrReference
    {
        public string Reference { get; set; }
    }

    /// <summary>
    /// Content of a shared data source: data extension, connection string and credentials.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.ServiceNamespace)]
    public class DataSourceDefinition : DataSourceDefinitionOrReference
    {
        public string Extension { get; set; }
        public string ConnectString { get; set; }
        public CredentialRetrievalEnum CredentialRetrieval { get; set; }
        public string Prompt { get; set; }
    }
}
