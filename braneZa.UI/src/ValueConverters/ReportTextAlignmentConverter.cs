/*
 * Maps a constant RDL text alignment onto WPF. Center and Right map directly, while Left, General,
 * any other value and any missing or non-constant expression all give Left.
 */
using System.Windows;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Converts the RDL text alignment to a WPF text alignment; General aligns left.
    /// </summary>
    public sealed class ReportTextAlignmentConverter : ReportConstantConverter<TextAlign>
    {
        public static readonly ReportTextAlignmentConverter Instance = new ReportTextAlignmentConverter();

        public ReportTextAlignmentConverter()
            : base(TextAlignment.Left)
        {
        }

        protected override object ConvertConstant(TextAlign value)
        {
            switch (value)
            {
                case TextAlign.Center: return TextAlignment.Center;
                case TextAlign.Right: return TextAlignment.Right;
                // Left, General and every value without a case above end here.
                default: return TextAlignment.Left;
            }
        }
    }
}
