/*
 * Maps a constant RDL font weight onto the nearest WPF font weight, and a missing, non-constant or
 * empty expression gives Normal through the base class fallback. The mapping is a public static
 * method, so it can be called without a binding.
 */
using System.Windows;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Converts the RDL font weight to a WPF font weight.
    /// </summary>
    public sealed class ReportFontWeightConverter : ReportConstantConverter<BusinessLayer.Report.FontWeight>
    {
        public static readonly ReportFontWeightConverter Instance = new ReportFontWeightConverter();

        public ReportFontWeightConverter()
            : base(FontWeights.Normal)
        {
        }

        /// <summary>
        /// Lighter and Bolder have no fixed weight in WPF; they map to Light and ExtraBold.
        /// </summary>
        public static System.Windows.FontWeight ConvertToWindowFontWeight(BusinessLayer.Report.FontWeight rdlFontWeight)
        {
            // WPF's named weights sit at the same hundreds as the numeric RDL values: OneHundred
            // is Thin, FourHundred Normal, SevenHundred Bold and NineHundred Black. So Lighter and
            // ThreeHundred both give Light, and Bolder and EightHundred both give ExtraBold.
            switch (rdlFontWeight)
            {
                case BusinessLayer.Report.FontWeight.Lighter: return FontWeights.Light;
                case BusinessLayer.Report.FontWeight.Bold: return FontWeights.Bold;
                case BusinessLayer.Report.FontWeight.Bolder: return FontWeights.ExtraBold;
                case BusinessLayer.Report.FontWeight.OneHundred: return FontWeights.Thin;
                case BusinessLayer.Report.FontWeight.TwoHundred: return FontWeights.ExtraLight;
                case BusinessLayer.Report.FontWeight.ThreeHundred: return FontWeights.Light;
                case BusinessLayer.Report.FontWeight.FourHundred: return FontWeights.Normal;
                case BusinessLayer.Report.FontWeight.FiveHundred: return FontWeights.Medium;
                case BusinessLayer.Report.FontWeight.SixHundred: return FontWeights.SemiBold;
                case BusinessLayer.Report.FontWeight.SevenHundred: return FontWeights.Bold;
                case BusinessLayer.Report.FontWeight.EightHundred: return FontWeights.ExtraBold;
                case BusinessLayer.Report.FontWeight.NineHundred: return FontWeights.Black;
                // Normal and any value not listed give Normal, which matches the fallback for an
                // unset weight.
                default: return FontWeights.Normal;
            }
        }

        protected override object ConvertConstant(BusinessLayer.Report.FontWeight value)
        {
            return ConvertToWindowFontWeight(value);
        }
    }
}
