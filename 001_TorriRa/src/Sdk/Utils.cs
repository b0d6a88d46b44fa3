using System;
using System.Windows;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace TorriRa.Sdk
{
    internal static class Utils
    {	
	    /// <summary>
        /// The generic version of System.Runtime.InteropServices.Marshal.PtrToStructure.
	    /// <code>
	    /// See http://blogs.msdn.com/ccsinterop/pages/generics-and-p-invoke.aspx for details.
	    /// </code>
	    /// </summary>
	    internal static T PInvokePtrToStructureHelper<T>(IntPtr ptr)
	    {
		    return (T)Marshal.PtrToStructure(ptr, typeof(T));
	    }
        	

        /// <summary>
        /// Writes each public property's type, name and value to the trace listeners. A null object
        /// throws at GetType.
        /// </summary>
        internal static void DumpObject(object o)
        {
            TextWriter ostream = new StringWriter();

            DumpObject(o, ostream);

            Trace.WriteLine(ostream.ToString());
        }

        internal static void DumpObject(object obj, TextWriter ostream)
        {
            Type objectType = obj.GetType();

            ostream.WriteLine(objectType.FullName);

            foreach (System.Reflection.PropertyInfo info in objectType.GetProperties())
            {
                // The parenthesised type name is left-padded to 25 characters so the names line
                // up, for example "(System.Int32)" followed by spaces.
                string typeString = string.Format("({0})", info.PropertyType.FullName);

                // Exceptions from a getter propagate and end the dump.
                object o = info.GetValue(obj, null);

                string str = string.Format(
                    "   {0,-25} {1} = {2}",
                    typeString,
                    info.Name, 
                    (o != null ? o.ToString() : string.Empty));

                ostream.WriteLine(str);
            }
        }

        /// <summary>
        /// Any existing file is overwritten.
        /// </summary>
        internal static void DumpStringToFile(String fileName, String str)
        {
            StreamWriter sw = new StreamWriter(fileName);
            sw.Write(str);
            sw.Close();
        }

        /// <summary>
        /// The file goes to the root of drive C and is named after the executing assembly, so an
        /// assembly named Foo writes c:\Foo.log.
        /// </summary>
        internal static void DumpStringToFile(String str)
        {
            // Generate dump file based on the assembly name.
            String fileName = Assembly.GetExecutingAssembly().GetName().Name + ".log";

            // Default is based on c:\
            fileName = Path.Combine("c:\\", fileName);

            DumpStringToFile(fileName, str);
        }

        // Converts a byte array into a hexadecimal string.
        // This method is similar to System.Transactions.TransactionInterop.ConvertToHexadecimalString.
        internal static String ConvertToHexadecimalString(byte[] bytes)
        {
            // Two uppercase hex digits per byte with no separators: {0x0A, 0xFF} gives "0AFF".
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
