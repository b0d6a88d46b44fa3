/*
 * Each test builds its own chart through ChartSetup and checks one style bit or allowed change by
 * what the chart draws, hit-tests or stores. The scatter test places a point at the pixels the
 * axes give for its X and Y. The slot test counts the pixels of one bar colour. The drag test
 * presses and moves the mouse by calling the surface's protected handlers. The template helper
 * finds the XML writer and reader by name, because they are internal, and runs the chart's
 * Serialize through them in either direction.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// A new chart's style bits (ExtraStyle) and allowed changes: XY data, the side-by-side slots,
    /// the value tip of a dragged point and the template's AllowDrag.
    /// </summary>
    public class ChartStyleBitsTests
    {
        [Fact]
        public void ScatterWithXDataPlacesPointsByX()
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(1, 5);
            chart.Gallery = Gallery.Scatter;
            // X doubles at each point, so placing by X and placing by index differ: the fourth
            // point (p 3) has X 8 and Y 15 + 10 * 3 = 45, the pair the hit test aims at.
            double[] x = { 1, 2, 4, 8, 16 };
            for (int p = 0; p < 5; p++)
            {
                chart.Data.X[0, p] = x[p];
                chart.Data.Y[0, p] = 15 + 10 * p;
            }
            // The bitmap is thrown away; the draw is what gives the axes the pixel layout that
            // ValueToPixel and HitTest use.
            ChartSetup.Draw(chart).Dispose();
            // The point with X 8 is found where the axes put 8, not at the fourth of five places.
            HitTestEventArgs hit = chart.HitTest(chart.AxisX.ValueToPixel(8), chart.AxisY.ValueToPixel(45));
            Assert.Equal("PointTrackObject", hit.Element.GetType().Name);
        }

        [Fact]
        public void AScatterSeriesAmongBarsTakesNoBarSlot()
        {
            // A colour no other part of the chart uses, so counting exact ARGB matches counts only
            // the bar series' pixels.
            Color beta = Color.FromArgb(255, 200, 0, 0);
            int[] pixels = new int[2];
            // Pass 0 shows the scatter series and pass 1 hides it; the bar pixels of pass 0 must
            // lie within 90% to 100% of pass 1's, e.g. 1000 hidden allows 900 to 1000 shown.
            for (int i = 0; i < 2; i++)
            {
                DravoTec.WinForms.Chart chart = ChartSetup.New(2, 3);
                chart.Gallery = Gallery.Bar;
                chart.Series[0].Gallery = Gallery.Scatter;
                chart.Series[0].Visible = i == 0;
                chart.Series[1].Color = beta;
                for (int p = 0; p < 3; p++)
                    chart.Data.Y[0, p] = chart.Data.Y[1, p] = 10 * (p + 1);
                using (Bitmap bitmap = ChartSetup.Draw(chart))
                    for (int y = 0; y < bitmap.Height; y++)
                        for (int x = 0; x < bitmap.Width; x++)
                            if (bitmap.GetPixel(x, y).ToArgb() == beta.ToArgb())
                                pixels[i]++;
            }
            // The bars are as wide with the scatter series shown as with it hidden.
            Assert.InRange(pixels[0], pixels[1] * 9 / 10, pixels[1]);
        }

        [Fact]
        public void ADraggedPointTipsItsValue()
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(1, 5);
            chart.Dock = DockStyle.Fill;
            chart.Gallery = Gallery.Bar;
            // The or keeps the allowed changes already set and adds dragging.
            chart.AllowChanges |= AllowChanges.AllowDrag;
            for (int p = 0; p < 5; p++)
                chart.Data.Y[0, p] = 10 * (p + 1);
            ChartSetup.Shown(chart, new Size(640, 480), () =>
            {
                Control surface = ChartSetup.Surface(chart);
                const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic;
                // The fifth bar stands at X value 5 with height 50; one pixel below its top (pixel
                // Y grows downward) lands the press inside the bar.
                int x = chart.AxisX.ValueToPixel(5), top = chart.AxisY.ValueToPixel(50) + 1;
                // OnMouseDown is protected, so it is called by reflection to press the left button
                // without a real mouse.
                typeof(Control).GetMethod("OnMouseDown", Members).Invoke(surface, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, top, 0) });
                // Moving with the button held to just below the pixel of 40 drags the value down;
                // the assert allows 38 to 42 for pixel rounding, and the tip must show the new
                // value.
                typeof(Control).GetMethod("OnMouseMove", Members).Invoke(surface, new object[] { new MouseEventArgs(MouseButtons.Left, 0, x, chart.AxisY.ValueToPixel(40) + 1, 0) });
                Assert.InRange(chart.Data.Y[0, 4], 38d, 42d);
                Assert.StartsWith("4", ToolBarToolTipTests.TipOf(surface));
            });
        }

        /// <summary>
        /// Writes or reads the chart's settings in XML as a template (persister flag 2), where
        /// the styles and AllowDrag are stored as named bits.
        /// </summary>
        static void Template(DravoTec.WinForms.Chart chart, bool writing, Stream stream)
        {
            // The persist types are looked up by full name in the chart's assembly because the
            // test cannot name them directly.
            Type type = typeof(DravoTec.WinForms.Chart).Assembly.GetType(writing ? "DravoTec.WinForms.XmlPersistWriter" : "DravoTec.WinForms.XmlPersistReader");
            // The writer needs only the stream and culture; the reader also needs the chart it
            // fills.
            object[] args = writing ? new object[] { stream, CultureInfo.InvariantCulture } : new object[] { stream, chart, CultureInfo.InvariantCulture };
            IPersistBase persist = (IPersistBase)Activator.CreateInstance(type, args);
            persist.Flags = (PersFlags)2;
            persist.FileContents = (int)FileContents.General;
            ((IPersistable)chart).Serialize(writing, persist);
        }

        [Fact]
        public void ATemplateKeepsAllowDrag()
        {
            DravoTec.WinForms.Chart source = ChartSetup.New(1, 2);
            source.AllowChanges |= AllowChanges.AllowDrag;
            MemoryStream stream = new MemoryStream();
            Template(source, true, stream);
            DravoTec.WinForms.Chart target = ChartSetup.New(1, 2);
            // Reading uses a new stream over the written bytes, because the first stream's
            // position stands at its end after writing.
            Template(target, false, new MemoryStream(stream.ToArray()));
            // The mask checks only the AllowDrag bit of the read chart, whatever else it allows.
            Assert.Equal(AllowChanges.AllowDrag, target.AllowChanges & AllowChanges.AllowDrag);
        }
    }
}
