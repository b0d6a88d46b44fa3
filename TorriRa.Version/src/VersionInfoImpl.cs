/*
 * Returns a hard-coded four-part version, building a new object per call.
 */
using System;

namespace TorriRa.Version
{
    internal static class VersionInfoImpl
    {
        public static System.Version GetLatestPatchVersion()
        {
            // Arguments follow System.Version order: major, minor, build, revision.
            return new System.Version( 1, 1, 107, 4609 );
        }
    }
}
