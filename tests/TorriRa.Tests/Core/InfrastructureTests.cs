/*
 * Tests the core's supporting services one at a time. Logging must be configured from the SDK
 * assembly into the local application data folder. Exception messages come from a string table
 * keyed by resource ID. Unsigned licence bytes are refused. ZipReader walks a package entry by
 * entry. The patch version is read through an object created in a separate AppDomain. The tests
 * share no state; the zip test writes a temporary file and deletes it in finally.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using TorriRa.BusinessLayer;
using TorriRa.Common.Licensing;
using TorriRa.Communications;
using TorriRa.Logging;
using TorriRa.Utils.Zip;
using Xunit;

namespace TorriRa.Tests.Core
{
    /// <summary>
    /// The core's plumbing: logging, the string table behind its errors, the P2P licence check,
    /// add-in packages and the patch-version join.
    /// </summary>
    public class InfrastructureTests
    {
        [Fact]
        public void LoggingIsConfiguredFromTheEmbeddedConfigIntoLocalApplicationData()
        {
            // The logger is fetched and written to before the repository is inspected, so
            // configuration has already run.
            ILogger logger = SDK.GetLogger(typeof(InfrastructureTests));
            logger.Error("logging test");

            Hierarchy hierarchy = (Hierarchy)log4net.LogManager.GetRepository(typeof(SDK).Assembly);
            Assert.True(hierarchy.Configured);
            RollingFileAppender file = hierarchy.Root.Appenders.OfType<RollingFileAppender>().Single();
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // GetFullPath normalises both paths so relative segments or separators do not break
            // the prefix check.
            Assert.StartsWith(Path.GetFullPath(folder), Path.GetFullPath(file.File));
            Assert.EndsWith("TorriRa.log", file.File);
        }

        [Fact]
        public void ErrorMessagesComeFromTheStringTableFormattedWithTheirArguments()
        {
            // The known key formats "Sales" into its message; the unknown key falls back to the
            // key itself as the message.
            var known = new CommunicationException("Collaboration.Error.DuplicateFriendGroupSpecified", "Sales");
            var unknown = new CommunicationException("No.Such.Key");

            Assert.Equal("A friend group named \"Sales\" already exists.", known.Message);
            Assert.Equal("Collaboration.Error.DuplicateFriendGroupSpecified", known.ResourceID);
            Assert.Equal("No.Such.Key", unknown.Message);
        }


        [Theory]
        [InlineData(null)]
        [InlineData("not a licence")]
        [InlineData("<License><UniqueID>0f8fad5b-d9cb-469f-a165-70867728950e</UniqueID><CustomerName>Me</CustomerName><NumberOfSeats>99</NumberOfSeats></License>")]
        public void LicenceKeysThatTheIssuerDidNotSignAreRefused(string key)
        {
            // A null key passes null bytes to Decode, so the refusal path for missing input is
            // covered as well as plain text and unsigned XML.
            byte[] bytes = key == null ? null : Encoding.UTF8.GetBytes(key);

            // All three inputs raise CommunicationException with the same resource ID.
            var refused = Assert.Throws<CommunicationException>(() => License.Decode(bytes));
            Assert.Equal("Communications.Error.InvalidLicense", refused.ResourceID);
        }

        [Fact]
        public void AddInPackageEntriesAreReadOneByOne()
        {
            string package = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
            try
            {
                using (var archive = new ZipArchive(File.Create(package), ZipArchiveMode.Create))
                {
                    // The archive holds a directory entry followed by one file, so the reader
                    // meets both kinds in order.
                    archive.CreateEntry("Templates/");
                    using (var writer = new StreamWriter(archive.CreateEntry("Templates/Sales.rdl").Open()))
                    {
                        // StreamWriter's default encoding is UTF-8 without a byte order mark, so
                        // 10000 'x' characters become exactly 10000 bytes.
                        writer.Write(new string('x', 10000));
                    }
                }

                var reader = new ZipReader(package);
                Assert.True(reader.MoveNext());
                Assert.True(reader.Current.IsDirectory);
                // Reading a directory entry yields 0 bytes.
                Assert.Equal(0, reader.Read(new byte[16], 0, 16));
                Assert.True(reader.MoveNext());
                Assert.Equal("Templates/Sales.rdl", reader.Current.Name);
                Assert.False(reader.Current.IsDirectory);
                var data = new MemoryStream();
                byte[] buffer = new byte[4096];
                int read;
                // The file is read in 4096-byte chunks, 4096 + 4096 + 1808, until Read returns 0.
                while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
                {
                    data.Write(buffer, 0, read);
                }
                Assert.Equal(10000, data.Length);
                // After the last entry, MoveNext returns false and Current becomes null.
                Assert.False(reader.MoveNext());
                Assert.Null(reader.Current);
                reader.Close();
            }
            finally
            {
                File.Delete(package);
            }
        }

        [Fact]
        public void PatchVersionIsReadFromTheVersionAssemblyInATemporaryDomain()
        {
            // CodeBase is a URI, so it is turned into a local file path before use.
            string sdk = new Uri(typeof(SDK).Assembly.CodeBase).LocalPath;
            // The new domain copies the current setup, so it resolves assemblies from the same
            // base directory.
            AppDomain domain = AppDomain.CreateDomain("version test", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // The methods are invoked by reflection on the type loaded in this domain, with
                // the object unwrapped from the other domain as their target.
                object proxy = domain.CreateInstanceFromAndUnwrap(sdk, "TorriRa.P2P.VersionInformation");
                var type = typeof(SDK).Assembly.GetType("TorriRa.P2P.VersionInformation");

                var version = (System.Version)type.GetMethod("GetLatestPatchVersion").Invoke(proxy, null);
                var path = (string)type.GetMethod("GetVersionAssemblyPath").Invoke(proxy, null);

                Assert.Equal(new System.Version(1, 1, 107, 4609), version);
                // The version assembly is expected beside the SDK assembly. Unloading the domain
                // in finally releases whatever it loaded.
                Assert.Equal(Path.Combine(Path.GetDirectoryName(sdk), "TorriRa.Version.dll"), path);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
