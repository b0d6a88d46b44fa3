/*
 * Maps a constant RDL text decoration onto WPF's shared TextDecorations collections. Underline,
 * Overline and LineThrough each give their collection; None, any other value and any missing or
 * non-constant expression give null, which leaves the text undecorated.
 */
using System.Windows;
using RdlTextDecoration = TorriRa.BusinessLayer.Report.TextDecoration;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Converts the RDL text decoration to WPF text decorations.
    /// </summary>
    public sealed class ReportTextDecorationConverter : ReportConstantConverter<RdlTextDecoration>
    {
        public static readonly ReportTextDecorationConverter Instance = new ReportTextDecorationConverter();

        /// <summary>
        /// The fallback is also null, so an unset decoration and an explicit None render the same.
        /// </summary>
        public ReportTextDecorationConverter()
            : base(null)
        {
        }

        protected override object ConvertConstant(RdlTextDecoration value)
        {
            switch (value)
            {
                case RdlTextDecoration.Underline: return TextDecorations.Underline;
                case RdlTextDecoration.Overline: return TextDecorations.OverLine;
                case RdlTextDecoration.LineThrough: return TextDecorations.Strikethrough;
                default: return null;
            }
        }
    }
}
