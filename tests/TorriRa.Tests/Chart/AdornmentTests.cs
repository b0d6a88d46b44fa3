using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// The chart's background and border adornments.
    /// </summary>
    public class AdornmentTests
    {
        [Fact]
        public void LoadedImageBackgroundFillsBehindItsClearPixels()
        {
            // Clear on the left half, blue on the right; saved and loaded with the chart, then drawn
            // through its public Draw (no host), as LogoAdornment draws the background it covers.
            Bitmap image = new Bitmap(20, 20, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(image))
                g.FillRectangle(Brushes.Blue, 10, 0, 10, 20);
            DravoTec.WinForms.Chart source = ChartSetup.Quarters();
            source.PlotAreaBackground = new ImageBackground(image);
            MemoryStream stream = new MemoryStream();
            source.Export(FileFormat.Binary, stream);
            DravoTec.WinForms.Chart target = ChartSetup.New(3, 5);
            target.Import(FileFormat.Binary, new MemoryStream(stream.ToArray()));

            using (Bitmap bitmap = new Bitmap(200, 100))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                target.PlotAreaBackground.Draw(g, new Rectangle(0, 0, 200, 100), Color.Lime);
                Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(50, 50).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(150, 50).ToArgb());
            }
        }

        [Fact]
        public void AColorBorderDrawsItsFlatEdgeInItsColour()
        {
            // The default border type is one flat edge, on the top and left of the rectangle.
            using (Bitmap bitmap = new Bitmap(20, 20))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                new SimpleBorder(SimpleBorderType.Color, Color.Red).Draw(g, new Rectangle(0, 0, 20, 20), Color.White);
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(0, 10).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(10, 0).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(10, 10).ToArgb());
            }
        }

        [Fact]
        public void AStoredRedGreenBlueColourIsOpaque()
        {
            System.Type painter = typeof(DravoTec.WinForms.Chart).Assembly.GetType("DravoTec.WinForms.Adornments.AdornmentPainter");
            object colour = painter.GetMethod("ParseColor", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { "255,128,0" });

            Assert.Equal(Color.FromArgb(255, 255, 128, 0), colour);
        }

        [Fact]
        public void SolidPlotAreaBackgroundShowsOnScreen()
        {
            // A solid gradient, as the designer makes from an RDL background colour: its Draw says
            // it painted the area itself, so the plain fill must not cover it.
            DravoTec.WinForms.Chart chart = ChartSetup.Quarters();
            chart.PlotAreaBackground = new GradientBackground(GradientType.Horizontal) { ColorFrom = Color.Yellow, ColorTo = Color.Yellow };
            int yellow = 0;
            ChartSetup.Shown(chart, chart.Size, () =>
            {
                using (Bitmap bitmap = new Bitmap(chart.Width, chart.Height))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                        g.CopyFromScreen(chart.PointToScreen(Point.Empty), Point.Empty, chart.Size);
                    for (int x = 0; x < bitmap.Width; x++)
                        for (int y = 0; y < bitmap.Height; y++)
                            if (bitmap.GetPixel(x, y).ToArgb() == Color.Yellow.ToArgb())
                                yellow++;
                }
            });
            Assert.True(yellow > 20000, yellow + " yellow pixels on screen");
        }

        [Fact]
        public void SolidPlotAreaBackgroundShowsInExport()
        {
            // The bitmap export fills the plot area with its background, as the screen does.
            DravoTec.WinForms.Chart chart = ChartSetup.Quarters();
            chart.PlotAreaBackground = new GradientBackground(GradientType.Horizontal) { ColorFrom = Color.Yellow, ColorTo = Color.Yellow };
            int yellow = 0;
            using (Bitmap bitmap = ChartSetup.Draw(chart))
                for (int x = 0; x < bitmap.Width; x++)
                    for (int y = 0; y < bitmap.Height; y++)
                        if (bitmap.GetPixel(x, y).ToArgb() == Color.Yellow.ToArgb())
                            yellow++;
            Assert.True(yellow > 20000, yellow + " yellow pixels in the exported bitmap");
        }
    }
}
