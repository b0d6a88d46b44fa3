using System;
using System.Reflection;
using Xunit;

namespace TorriRa.Tests
{
    public class VersionTests
    {
        [Fact]
        public void PatchVersionAssemblyAnswersItsVersion()
        {
            var asm = Assembly.LoadFrom(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TorriRa.Version.dll"));
            var method = asm.GetType("TorriRa.Version.VersionInfoImpl").GetMethod("GetLatestPatchVersion", BindingFlags.Public | BindingFlags.Static);
            Assert.Equal(new System.Version(1, 1, 107, 4609), (System.Version)method.Invoke(null, null));
        }
    }
}
