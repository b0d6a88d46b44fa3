/*
 * Expands one base color into a row of per-point colors: the first entry is slightly darkened in
 * scRGB and each following entry is lightened by an equal step. The series colors and the gradient
 * end colors both use the same 0.0025 and 0.75 factors.
 */
using System;
using System.Windows.Media;

namespace TorriRa.UI.ChartQuickStyleLayout
{
    /// <summary>
    /// Fade series color slightly from series to series, plus subsequent color lightness reduction.
    /// </summary>
    class GradientColorQuickStyle : ChartQuickStyle
    {
        internal GradientColorQuickStyle(int key) : base(key)
        {
        }

        protected override Color[] GetSeriesColor(int seriesCount)
        {
            return CalculateFadeAwaySeriesColor(seriesCount, _FirstSeriesColor,
                0.0025f, 0.75f);
        }

        protected override Color[] GetSeriesEndGradientColor(int seriesCount)
        {
            return CalculateFadeAwaySeriesColor(seriesCount, _FirstSeriesGardientColor,
                0.0025f, 0.75f);
        }

        /// <summary>
        /// Worked example with seriesCount 4: the fade is 0.0025*4 = 0.01 and the step is 0.75/4 =
        /// 0.1875. Entry 0 is base-0.01 and entry 3 is base-0.01+0.5625 on each of R, G and B. The
        /// total rise is 0.75*(n-1)/n, so it never reaches 0.75.
        /// </summary>
        private Color[] CalculateFadeAwaySeriesColor(int seriesCount,
            Color firstSeriesBgColor, float firstColorOffset, float subsequentColorOffset)
        {
            // Zero or negative counts give an empty array, which matches an empty style list and
            // lets the length check pass.
            if (seriesCount <= 0)
                return new Color[0];

            float subsequentSeriesFadeInc = firstColorOffset * seriesCount;
            float subsequestSeriesDecInc = subsequentColorOffset / seriesCount;
            
            Color firstSeriesColor = new Color();
            // Alpha is carried over unchanged for every entry; only the scRGB channels shift.
            firstSeriesColor.A = Convert.ToByte(firstSeriesBgColor.A);
            firstSeriesColor.ScR = firstSeriesBgColor.ScR - subsequentSeriesFadeInc;
            firstSeriesColor.ScG = firstSeriesBgColor.ScG - subsequentSeriesFadeInc;
            firstSeriesColor.ScB = firstSeriesBgColor.ScB - subsequentSeriesFadeInc;

            //----------------Calculate colors for the other series
            Color[] calCulatedSeriesBgColor = new Color[seriesCount];
            calCulatedSeriesBgColor[0] = firstSeriesColor;

            // Each entry is built from the previous entry rather than from the base, so the steps
            // accumulate linearly.
            for (int i = 1; i < seriesCount; i++)
            {
                Color curSeriesColor = new Color();
                curSeriesColor.A = Convert.ToByte(firstSeriesColor.A);
                curSeriesColor.ScR = calCulatedSeriesBgColor[i-1].ScR + subsequestSeriesDecInc;
                curSeriesColor.ScG = calCulatedSeriesBgColor[i-1].ScG + subsequestSeriesDecInc;
                curSeriesColor.ScB = calCulatedSeriesBgColor[i-1].ScB + subsequestSeriesDecInc;
                calCulatedSeriesBgColor[i] = curSeriesColor;
            }
            return calCulatedSeriesBgColor;
        }
        
    }
}
