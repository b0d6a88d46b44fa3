using System;
using System.IO;
using System.Reflection;

namespace TorriRa.P2P
{
    /// <summary>
    /// Reads the latest patch version from the patch-version assembly (TorriRa.Version.dll, next to
    /// this assembly). ContactInfo creates it in a temporary AppDomain so that the patch assembly
    /// can be unloaded, and replaced, afterwards.
    /// </summary>
    internal sealed class VersionInformation : MarshalByRefObject
    {
        private const string VersionAssemblyFileName = "TorriRa.Version.dll";
        private const string VersionInfoTypeName = "TorriRa.Version.VersionInfoImpl";
        private const string GetLatestPatchVersionMethodName = "GetLatestPatchVersion";

        public VersionInformation()
        {
        }

        /// <summary>
        /// The full path of the patch-version assembly, in the folder this assembly was installed
        /// to (its code base, which stays the same when the assembly is shadow-copied).
        /// </summary>
        public string GetVersionAssemblyPath()
        {
            string sdkPath = new Uri(typeof(VersionInformation).Assembly.CodeBase).LocalPath;
            return Path.Combine(Path.GetDirectoryName(sdkPath), VersionAssemblyFileName);
        }

        public System.Version GetLatestPatchVersion()
        {
            Assembly versionAssembly = Assembly.LoadFrom(GetVersionAssemblyPath());
            Type versionInfo = versionAssembly.GetType(VersionInfoTypeName, true);
            MethodInfo method = versionInfo.GetMethod(GetLatestPatchVersionMethodName,
                BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method == null)
            {
                throw new MissingMethodException(VersionInfoTypeName, GetLatestPatchVersionMethodName);
            }
            return (System.Version)method.Invoke(null, null);
        }
    }
}
