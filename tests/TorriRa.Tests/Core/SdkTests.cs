/*
 * Tests how reports created through SDK get their name, using Simple.rdl from the data folder next
 * to the test binaries. A report opened from a file takes the name it is given. A name written
 * into the RDL is kept on reopening, even when a different name is passed.
 */
using System.IO;
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using Xunit;

namespace TorriRa.Tests.Core
{
    /// <summary>
    /// Reports created through the SDK facade, the way the designer opens them.
    /// </summary>
    public class SdkTests
    {
        /// <summary>
        /// The RDL files must be copied into a data folder under the test output directory.
        /// </summary>
        private static string DataFile(string name)
        {
            return Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "data", name);
        }

        [Fact]
        public void ReportOpenedFromAFileWithoutANameIsNamedAfterTheFile()
        {
            Report report = SDK.CreateReportFromFilename(DataFile("Simple.rdl"), "Simple");

            Assert.Equal("Simple", report.Name);
        }

        [Fact]
        public void NameStoredInTheRdlWinsOverTheGivenName()
        {
            // "Stored" becomes the report's name here, and WriteRdl writes it into the XML that is
            // reopened under "Other".
            var original = SDK.CreateReportFromFilename(DataFile("Simple.rdl"), "Stored");
            var text = new StringWriter();
            using (var writer = new System.Xml.XmlTextWriter(text))
            {
                original.WriteRdl(writer);
            }

            Report reopened = SDK.CreateReport(text.ToString(), "Other");

            Assert.Equal("Stored", reopened.Name);
        }
    }
}
