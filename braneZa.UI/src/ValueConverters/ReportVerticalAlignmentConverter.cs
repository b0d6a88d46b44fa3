/*
 * Maps a constant RDL vertical alignment onto WPF: Middle becomes Center and Bottom stays Bottom.
 * Top, any other value and any missing or non-constant expression give Top.
 */
using System.Windows;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Converts the RDL vertical alignment to a WPF vertical alignment.
    /// </summary>
    public sealed class ReportVerticalAlignmentConverter : ReportConstantConverter<VerticalAlign>
    {
        public static readonly ReportVerticalAlignmentConverter Instance = new ReportVerticalAlignmentConverter();

        public ReportVerticalAlignmentConverter()
            : base(VerticalAlignment.Top)
        {
        }

        protected override object ConvertConstant(VerticalAlign value)
        {
            switch (value)
            {
                // RDL calls the centre Middle while WPF calls it Center, so this case is not a
                // plain name match.
                case VerticalAlign.Middle: return VerticalAlignment.Center;
                case VerticalAlign.Bottom: return VerticalAlignment.Bottom;
                default: return VerticalAlignment.Top;
            }
        }
    }
}
