using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace TorriRa.Sdk.ReportService2005
{
    /// <summary>
    /// SOAP client of the report server's management service (ReportService2005.asmx), with the
    /// operations the designer uses to browse, open and publish reports. The caller sets Url and
    /// Credentials.
    /// </summary>
    [WebServiceBinding(Name = "ReportingService2005Soap", Namespace = ReportingService2005.ServiceNamespace)]
    public class ReportingService2005 : SoapHttpClientProtocol
    {
        /// <summary>
        /// Every SOAP action and every request and response element is qualified with this
        /// namespace. It has to match the namespace the server publishes, or the calls will not
        /// match the service's operations.
        /// </summary>
        internal const string ServiceNamespace = "http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices";

        [SoapDocumentMethod(ServiceNamespace + "/ListChildren", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArray("CatalogItems")]
        public CatalogItem[] ListChildren(string Item, bool Recursive)
        {
            // Invoke returns the response's values in order, and element 0 is the return value.
            // The method name and the parameter names become the XML element names, which is why
            // they keep the service's casing; renaming a parameter changes the message.
            return (CatalogItem[])Invoke("ListChildren", new object[] { Item, Recursive })[0];
        }

        [SoapDocumentMethod(ServiceNamespace + "/GetPermissions", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArray("Permissions")]
        [return: XmlArrayItem("Operation")]
        public string[] GetPermissions(string Item)
        {
            return (string[])Invoke("GetPermissions", new object[] { Item })[0];
        }

        [SoapDocumentMethod(ServiceNamespace + "/GetReportDefinition", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Definition", DataType = "base64Binary")]
        public byte[] GetReportDefinition(string Report)
        {
            // The definition arrives as the raw bytes of the base64 element, not as text.
            return (byte[])Invoke("GetReportDefinition", new object[] { Report })[0];
        }

        [SoapDocumentMethod(ServiceNamespace + "/GetItemDataSources", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArray("DataSources")]
        public DataSource[] GetItemDataSources(string Item)
        {
            return (DataSource[])Invoke("GetItemDataSources", new object[] { Item })[0];
        }

        [SoapDocumentMethod(ServiceNamespace + "/GetDataSourceContents", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Definition")]
        public DataSourceDefinition GetDataSourceContents(string DataSource)
        {
            return (DataSourceDefinition)Invoke("GetDataSourceContents", new object[] { DataSource })[0];
        }

        [SoapDocumentMethod(ServiceNamespace + "/CreateReport", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArray("Warnings")]
        public Warning[] CreateReport(string Report, string Parent, bool Overwrite, [XmlElement(DataType = "base64Binary")] byte[] Definition, Property[] Properties)
        {
            // Arguments are sent in the order of the method's parameters, and Definition goes as
            // base64 text.
            return (Warning[])Invoke("CreateReport", new object[] { Report, Parent, Overwrite, Definition, Properties })[0];
        }

        [SoapDocumentMethod(ServiceNamespace + "/SetProperties", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void SetProperties(string Item, Property[] Properties)
        {
            // This operation returns no value, so Invoke's result is not read.
            Invoke("SetProperties", new object[] { Item, Properties });
        }
    }
}
