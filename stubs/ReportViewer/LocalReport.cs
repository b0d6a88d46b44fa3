// Part of the ReportViewer stand-in (see ReportViewer.cs): the local report that the viewer
// shows, holding its definition, parameters and data sources.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Security.Policy;
using System.Text;

namespace Microsoft.Reporting.WinForms
{
    public class LocalReport
    {
        private readonly ReportDataSourceCollection _dataSources = new ReportDataSourceCollection();
        private readonly List<ReportParameter> _parameters = new List<ReportParameter>();
        private string _definition;

        public string DisplayName { get; set; }
        public bool EnableHyperlinks { get; set; }
        public bool EnableExternalImages { get; set; }
        public Evidence ExecutionEvidence { get; private set; }

        public ReportDataSourceCollection DataSources
        {
            get { return _dataSources; }
        }

        internal bool HasDefinition
        {
            get { return !string.IsNullOrEmpty(_definition); }
        }

        /// <summary>
        /// The stand-in always runs the report in the current application domain, with this
        /// evidence.
        /// </summary>
        public void ExecuteReportInCurrentAppDomain(Evidence reportEvidence)
        {
            ExecutionEvidence = reportEvidence;
        }

        public void LoadReportDefinition(Stream reportDefinition)
        {
            reportDefinition.Position = 0;
            _definition = new StreamReader(reportDefinition).ReadToEnd();
            reportDefinition.Position = 0;
        }

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (ReportParameter parameter in parameters)
            {
                _parameters.RemoveAll(p => p.Name == parameter.Name);
                _parameters.Add(parameter);
            }
        }

        /// <summary>
        /// A loaded report is shown as one page.
        /// </summary>
        public int GetTotalPages()
        {
            // Gives 1 for any loaded definition without laying the report out, where
            // ReportViewer's LocalReport processes the report to count its pages.
            return HasDefinition ? 1 : 0;
        }

        internal string Render()
        {
            StringBuilder text = new StringBuilder();
            if (!HasDefinition)
                return string.Empty;
            text.AppendLine(DisplayName);
            foreach (ReportParameter parameter in _parameters)
            {
                if (parameter.Visible)
                    text.AppendLine(parameter.Name + ": " + string.Join(", ", parameter.Values));
            }
            foreach (ReportDataSource source in _dataSources)
            {
                text.AppendLine();
                text.AppendLine(source.Name);
                DataTable table = source.Value as DataTable;
                // A source that is not a DataTable, such as a list of objects, which
                // ReportViewer's LocalReport also binds, shows only its name here.
                if (table == null)
                    continue;
                List<string> cells = new List<string>();
                foreach (DataColumn column in table.Columns)
                    cells.Add(column.ColumnName);
                text.AppendLine(string.Join("\t", cells));
                foreach (DataRow row in table.Rows)
                {
                    cells.Clear();
                    foreach (object cell in row.ItemArray)
                        cells.Add(System.Convert.ToString(cell));
                    text.AppendLine(string.Join("\t", cells));
                }
            }
            return text.ToString();
        }
    }

    public class ReportDataSourceCollection : Collection<ReportDataSource>
    {
    }

    public class ReportDataSource
    {
        public ReportDataSource(string name, object dataSourceValue)
        {
            Name = name;
            Value = dataSourceValue;
        }

        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class ReportParameter
    {
        public ReportParameter(string name, string[] values)
        {
            Name = name;
            Values = new List<string>(values);
            Visible = true;
        }

        public string Name { get; set; }
        public List<string> Values { get; private set; }
        public bool Visible { get; set; }
    }
}
