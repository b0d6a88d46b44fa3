using System;
using System.Windows.Forms;
using TorriRa.RDL;

namespace TorriRa.UI.CreateNewReportPages
{
    /// <summary>
    /// Interface for those create new report page that have the report definition ready to be returned when Next button is clicked
    /// </summary>
    internal interface INewReportPage
    {
        /// <summary>
        /// Retrieves the selected report from the create new report page.
        /// </summary>
        /// <exception cref="NullReferenceException">If no report template is selected.</exception>
        Report GetSelectedReport();
    }
}
