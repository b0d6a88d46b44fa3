using System.Web.Services;
using System.Web.Services.Protocols;

namespace TorriRa.Sdk.ReportExecution2005
{
    /// <summary>
    /// SOAP client of the report server's execution service (ReportExecution2005.asmx); its
    /// address comes from the settings.
    /// </summary>
    [WebServiceBinding(Name = "ReportExecutionServiceSoap", Namespace = "http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    public class ReportExecutionService : SoapHttpClientProtocol
    {
        public ReportExecutionService()
        {
            Url = Properties.Settings.Default._braneZa_Sdk_ReportExecution2005_ReportExecutionService;
        }
    }
}
