/*
 * Report item kinds; text boxes and images are split by source, with CustomReportItem last.
 */
using System.Collections.Generic;

namespace TorriRa.BusinessLayer.Report
{
    public enum ReportItemType { Rectangle, Line, TextBox, ExpressionTextBox, DatabaseImage, EmbeddedImage,ExternalImage, SubReport, Chart, Table, List, Matrix, CustomReportItem }
}
