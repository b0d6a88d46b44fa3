/*
 * Reads the local machine's account domain security identifier through the LSA policy API. It
 * opens a policy handle on the local system with view-local-information access, queries the
 * account domain information, converts the returned SID pointer to its string form and builds a
 * SecurityIdentifier from it. A failure to open or query logs a warning with the status code and
 * returns null; a failed conversion returns null without a log entry. Buffers and the handle
 * acquired so far are released on every return path.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;
using TorriRa.Logging;
using TorriRa.Sdk;

namespace TorriRa.P2P
{
    /// <summary>
    /// Helper class to get the Machine's unique Windows Security ID (SID)
    /// http://www.pinvoke.net/default.aspx/advapi32/ConvertSidToStringSid.html
    /// intentionally kept implementation as close to the pinvoke site above. Tried some things to avoid using 'unsafe' code but decided to replicate pinvoke.net.
    /// since so many don't trust unsafe code.
    /// </summary>
    /// <remarks>
    /// Note that the string representation of the built-in Administrator account is expected to start with S-1-5-21- and end in -500
    /// </remarks>
    [SuppressUnmanagedCodeSecurity]
    internal static class SecurityIdentifierHelper
    {
        /// <summary>
        /// This is the information class passed to LsaQueryInformationPolicy to request the account
        /// domain's name and SID.
        /// </summary>
        private const int PolicyAccountDomainInformation = 5;
        /// <summary>
        /// This access mask is requested when the policy is opened and is what the query below
        /// relies on.
        /// </summary>
        private const UInt32 POLICY_VIEW_LOCAL_INFORMATION = 0x00000001;
        
        #region Structures

        // Utf16 Native String equivalent
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct LSA_UNICODE_STRING
        {
            // native unicode string
            public UInt16 Length;
            /// <summary>
            /// In the native string layout, Length and MaximumLength count bytes, not characters.
            /// </summary>
            public UInt16 MaximumLength;
            public IntPtr Buffer;
        }
        //Empty structure for ObjectAttributes[3] Required by API
        [StructLayout(LayoutKind.Sequential)]
        private struct LSA_OBJECT_ATTRIBUTES
        {
            /// <summary>
            /// Field order and types mirror the native structure, because LayoutKind.Sequential
            /// marshals fields in declaration order.
            /// </summary>
            public UInt32 Length;
            public IntPtr RootDirectory;
            public LSA_UNICODE_STRING ObjectName;
            public UInt32 Attributes;
            public IntPtr SecurityDescriptor;
            public IntPtr SecurityQualityOfService;
        }
        [StructLayout(LayoutKind.Sequential)]
        private struct POLICY_ACCOUNT_DOMAIN_INFO
        {
            public LSA_UNICODE_STRING DomainName;
            /// <summary>
            /// This pointer points into the buffer that LSA returned, so it stays valid only until
            /// that buffer is freed with LsaFreeMemory.
            /// </summary>
            public IntPtr DomainSid;
        }
        #endregion

        #region DllImport Functions [3]
        [DllImport("advapi32.dll", SetLastError = true, PreserveSig = true)]
        private static extern int LsaOpenPolicy(
            IntPtr SystemName,
            ref LSA_OBJECT_ATTRIBUTES ObjectAttributes,
            UInt32 DesiredAccess,
            out IntPtr PolicyHandle);

        [DllImport("advapi32.dll", SetLastError = false, PreserveSig = true)]
        private static extern int LsaClose(IntPtr ObjectHandle);

        [DllImport("advapi32.dll", SetLastError = false, PreserveSig = true)]
        private static extern int LsaFreeMemory(IntPtr ptrMemory);

        [DllImport("kernel32.dll", SetLastError = false, PreserveSig = true)]
        private static extern IntPtr LocalFree(IntPtr ptrMemory);

        [DllImport("advapi32.dll", SetLastError = false, PreserveSig = true)]
        private static extern int LsaQueryInformationPolicy(
            IntPtr PolicyHandle,
            int InformationClass,
            out IntPtr Buffer);

        [DllImport("advapi32.dll")]
        static extern int ConvertSidToStringSid(
            IntPtr pSID,
            out IntPtr pStrSid);

        #endregion

        private static readonly ILogger LOGGER = BusinessLayer.SDK.GetLogger(typeof(SecurityIdentifierHelper));
        /// <summary>
        /// Formats a status code as hex; an int of -1 prints as "LsaClose Failed [Error
        /// 0xFFFFFFFF]" because X formats negative values in two's complement.
        /// </summary>
        private const string ErrorMsgFmt = "{0} Failed [Error 0x{1:X}]";

        /// <summary>
        /// Gets the current machine's security identifier.
        /// </summary>
        /// <returns></returns>
        public static SecurityIdentifier GetMachineSecurityIdentifier()
        {
            LOGGER.Debug("Calling GetMachineSecurityIdentifier...");
            SecurityIdentifier ret = null;
            LSA_OBJECT_ATTRIBUTES ObjectAttributes = new LSA_OBJECT_ATTRIBUTES();
            IntPtr PolicyHandle = IntPtr.Zero;

            // Passing IntPtr.Zero as the system name opens the local machine's policy, and any
            // nonzero result is a failure status.
            int ntsResult = LsaOpenPolicy(IntPtr.Zero, ref ObjectAttributes, POLICY_VIEW_LOCAL_INFORMATION, out PolicyHandle);
            if (ntsResult != 0)
            {
                LOGGER.WarnFormat(ErrorMsgFmt, "LsaOpenPolicy", ntsResult);
                return null;
            }

            IntPtr pDomainInfo = IntPtr.Zero;
            ntsResult = LsaQueryInformationPolicy(PolicyHandle, PolicyAccountDomainInformation, out pDomainInfo);
            if (ntsResult != 0)
            {
                LOGGER.WarnFormat(ErrorMsgFmt, "LsaQueryInformationPolicy", ntsResult);
                // The handle is already open at this point, so it is closed before returning on
                // this path.
                ClosePolicyHandle(ref PolicyHandle);
                return null;
            }

            POLICY_ACCOUNT_DOMAIN_INFO DomainInfo = Sdk.Utils.PInvokePtrToStructureHelper<POLICY_ACCOUNT_DOMAIN_INFO>(pDomainInfo);

            IntPtr pMachineDomainSID = DomainInfo.DomainSid;
            IntPtr pStrSid = IntPtr.Zero;
            // ConvertSidToStringSid returns nonzero on success; on failure ret stays null, but the
            // cleanup below still runs.
            if (ConvertSidToStringSid(pMachineDomainSID, out pStrSid) != 0)
            {
                string machineDomainSid = Marshal.PtrToStringAnsi(pStrSid);
                ret = new SecurityIdentifier(machineDomainSid);
                LOGGER.DebugFormat("Machine SID is: {0}", ret.ToString());
                // The string buffer allocated by the conversion is released with LocalFree,
                // separately from the LSA buffer.
                LocalFree(pStrSid);
                pStrSid = IntPtr.Zero;
            }

            // This buffer is freed only after the SID string has been produced, because DomainSid
            // points into it.
            LsaFreeMemory(pDomainInfo);
            pDomainInfo = IntPtr.Zero;

            ClosePolicyHandle(ref PolicyHandle);

            return ret;
        }

        /// <summary>
        /// Takes the handle by reference so the caller's variable is reset to zero; a failed close
        /// is logged, not thrown.
        /// </summary>
        private static void ClosePolicyHandle(ref IntPtr handle)
        {
            int ntsResult = LsaClose(handle);
            if (ntsResult != 0)
            {
                LOGGER.WarnFormat(ErrorMsgFmt, "LsaClose", ntsResult);
            }
            handle = IntPtr.Zero;
        }
    }
}
