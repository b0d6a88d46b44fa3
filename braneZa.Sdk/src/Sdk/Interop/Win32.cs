/*
 * Declares P/Invoke bindings to the ole32.dll functions that convert a COM ProgID to its CLSID and
 * back. PreserveSig=false turns a failing HRESULT into a thrown exception instead of a return
 * code.
 */
namespace TorriRa.Sdk.Interop
{
    using System;
    using System.Runtime.InteropServices;

    public class Win32
    {
        [DllImport("ole32.dll", PreserveSig = false, CharSet = CharSet.Unicode, EntryPoint = "ProgIDFromCLSID")]
        public static extern void ProgIDFromCLSID([In] ref Guid clsid, out string lplpszProgID);

        [DllImport("ole32.dll", PreserveSig = false, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "CLSIDFromProgID")]
        public static extern void CLSIDFromProgID([In] string progID, out Guid clsid);
    }
}
