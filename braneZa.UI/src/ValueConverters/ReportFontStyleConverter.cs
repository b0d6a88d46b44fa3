/*
 * Maps a constant RDL font style onto WPF through the shared constant converter. Only Italic gives
 * italic; every other style and any missing or non-constant expression give Normal.
 */
using System.Windows;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Converts the RDL font style to a WPF font style.
    /// </summary>
    public sealed class ReportFontStyleConverter : ReportConstantConverter<BusinessLayer.Report.FontStyle>
    {
        public static readonly ReportFontStyleConverter Instance = new ReportFontStyleConverter();

        public ReportFontStyleConverter()
            : base(FontStyles.Normal)
        {
        }

        protected override object ConvertConstant(BusinessLayer.Report.FontStyle value)
        {
            return value == BusinessLayer.Report.FontStyle.Italic ? FontStyles.Italic : FontStyles.Normal;
        }
    }
}
