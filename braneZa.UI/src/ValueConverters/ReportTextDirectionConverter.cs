using System.Windows;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Converts the RDL text direction to the flow direction of a text box's document.
    /// </summary>
    public sealed class ReportTextDirectionConverter : ReportConstantConverter<Direction>
    {
        public static readonly ReportTextDirectionConverter Instance = new ReportTextDirectionConverter();

        public ReportTextDirectionConverter()
            : base(FlowDirection.LeftToRight)
        {
        }

        protected override object ConvertConstant(Direction value)
        {
            return value == Direction.RightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }
    }
}
