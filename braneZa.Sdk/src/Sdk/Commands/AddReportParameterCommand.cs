/*
 * Hands an existing report parameter to the generic add-item command, optionally renaming it first
 * with a default name that the report generates, and points the command at the report's parameter
 * collection.
 */
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public class AddReportParameterCommand : AddItemCommand<ReportParameter>
    {

        private readonly Report _report;
        private ReportParameter _parameter;
        private readonly bool _shouldRegenerateRdlName;

        /// <summary>
        /// Passes false, so the parameter keeps the name the caller gave it.
        /// </summary>
        public AddReportParameterCommand(Report rdlReport, ReportParameter parameter) : this(rdlReport, parameter, false)
        {
        }
        public AddReportParameterCommand(Report rdlReport, ReportParameter parameter, bool shouldGenerateRdlName) 
        {
            _report = rdlReport;
            _parameter = parameter;
            _shouldRegenerateRdlName = shouldGenerateRdlName;
        }

        protected override ReportParameter CreateItem()
        {
            if (_shouldRegenerateRdlName)
            {
                // Replaces any name the caller set with a default name from the report for
                // parameter elements.
                _parameter.Name = _report.DefaultName(IdentifiableKeyType.Name, IdentifiableElementType.ReportParameter);
            }

            return _parameter;
        }

        protected override ReportLinkCollection<ReportParameter> ItemList
        {
            get { return _report.ReportParameters; }
        }
    }
}
