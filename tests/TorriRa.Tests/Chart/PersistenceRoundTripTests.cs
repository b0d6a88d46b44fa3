using System.IO;
using DravoTec.WinForms;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// What an export and import in the chart's own formats give back, and printing a page.
    /// </summary>
    public class PersistenceRoundTripTests
    {
        static DravoTec.WinForms.Chart NewChart()
        {
            DravoTec.WinForms.Chart.SetLicenseString(string.Empty);
            return new DravoTec.WinForms.Chart();
        }

        static DravoTec.WinForms.Chart RoundTrip(DravoTec.WinForms.Chart source, FileFormat format)
        {
            MemoryStream stream = new MemoryStream();
            source.Export(format, stream);
            DravoTec.WinForms.Chart target = NewChart();
            target.Import(format, new MemoryStream(stream.ToArray()));
            return target;
        }

        [Theory]
        [InlineData(FileFormat.Xml)]
        [InlineData(FileFormat.Binary)]
        public void AxisLabelsComeBack(FileFormat format)
        {
            // With real data; sample data brings its own point labels when it is made again.
            DravoTec.WinForms.Chart source = NewChart();
            source.Data.Series = 1;
            source.Data.Points = 2;
            source.AxisX.Labels[1] = "Feb";
            source.AxisY.Labels[0] = "Low";

            DravoTec.WinForms.Chart target = RoundTrip(source, format);

            Assert.Equal("Feb", target.AxisX.Labels[1]);
            Assert.Equal("Low", target.AxisY.Labels[0]);
        }

        [Fact]
        public void XmlKeepsThe3DView()
        {
            DravoTec.WinForms.Chart source = NewChart();
            source.View3D.Enabled = true;

            Assert.True(RoundTrip(source, FileFormat.Xml).View3D.Enabled);
        }
    }
}
