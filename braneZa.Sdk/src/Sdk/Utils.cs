/*
 * Holds stateless internal helpers. They turn a native pointer into a managed struct and dump an
 * object's public properties through reflection to the trace output or a file. They also map a CLR
 * value's runtime type to a DbType and encode bytes as uppercase hexadecimal. SQLServerUtils uses
 * the hexadecimal helper to build a SID literal for a query.
 */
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
		    // PtrToStructure allocates a new boxed object of typeof(T) filled from native memory,
		    // and the cast unboxes it. T must therefore describe the native layout.
		    return (T)Marshal.PtrToStructure(ptr, typeof(T));
	    }
        	

        /// <summary>
        /// The whole multi-line dump is built in memory first and then written as one Trace entry.
        /// </summary>
        internal static void DumpObject(object o)
        {
            TextWriter ostream = new StringWriter();

            DumpObject(o, ostream);

            Trace.WriteLine(ostream.ToString());
        }

        /// <summary>
        /// A null obj throws at GetType. A property whose getter throws, or an indexer, which needs
        /// arguments GetValue does not get, throws partway through, leaving the lines already
        /// written.
        /// </summary>
        internal static void DumpObject(object obj, TextWriter ostream)
        {
            Type objectType = obj.GetType();

            ostream.WriteLine(objectType.FullName);

            foreach (System.Reflection.PropertyInfo info in objectType.GetProperties())
            {
                string typeString = string.Format("({0})", info.PropertyType.FullName);

                object o = info.GetValue(obj, null);

                // {0,-25} left-aligns the type in 25 characters. For example, "(System.Int32)" is
                // 14 characters and gets 11 trailing spaces, while longer names are not cut. Null
                // values print as nothing after "= ".
                string str = string.Format(
                    "   {0,-25} {1} = {2}",
                    typeString,
                    info.Name, 
                    (o != null ? o.ToString() : string.Empty));

                ostream.WriteLine(str);
            }
        }

        /// <summary>
        /// StreamWriter(fileName) creates the file or overwrites an existing one, writing UTF-8.
        /// </summary>
        internal static void DumpStringToFile(String fileName, String str)
        {
            StreamWriter sw = new StreamWriter(fileName);
            sw.Write(str);
            sw.Close();
        }

        internal static void DumpStringToFile(String str)
        {
            // Generate dump file based on the assembly name.
            String fileName = Assembly.GetExecutingAssembly().GetName().Name + ".log";

            // Default is based on c:\
            fileName = Path.Combine("c:\\", fileName);

            // For an executing assembly named Foo, the text goes to c:\Foo.log and replaces any
            // earlier contents.
            DumpStringToFile(fileName, str);
        }

        /// <summary>
        /// The DbType that matches the runtime type of a parameter value; null, DBNull and types
        /// without a match give DbType.Object.
        /// </summary>
        internal static System.Data.DbType GetMatchingDbType(object value)
        {
            // byte[], Guid, TimeSpan and DateTimeOffset all report TypeCode.Object, so they must
            // be tested before the switch, which would send them to DbType.Object. Enums report
            // their underlying type's code, so an int-based enum maps to Int32.
            if (value == null || value is DBNull)
                return System.Data.DbType.Object;
            if (value is byte[])
                return System.Data.DbType.Binary;
            if (value is Guid)
                return System.Data.DbType.Guid;
            if (value is TimeSpan)
                return System.Data.DbType.Time;
            if (value is DateTimeOffset)
                return System.Data.DbType.DateTimeOffset;
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Boolean: return System.Data.DbType.Boolean;
                case TypeCode.Byte: return System.Data.DbType.Byte;
                case TypeCode.SByte: return System.Data.DbType.SByte;
                case TypeCode.Int16: return System.Data.DbType.Int16;
                case TypeCode.UInt16: return System.Data.DbType.UInt16;
                case TypeCode.Int32: return System.Data.DbType.Int32;
                case TypeCode.UInt32: return System.Data.DbType.UInt32;
                case TypeCode.Int64: return System.Data.DbType.Int64;
                case TypeCode.UInt64: return System.Data.DbType.UInt64;
                case TypeCode.Single: return System.Data.DbType.Single;
                case TypeCode.Double: return System.Data.DbType.Double;
                case TypeCode.Decimal: return System.Data.DbType.Decimal;
                case TypeCode.DateTime: return System.Data.DbType.DateTime;
                // A single char maps to a fixed-length string type, as a one-character string.
                case TypeCode.Char: return System.Data.DbType.StringFixedLength;
                case TypeCode.String: return System.Data.DbType.String;
                default: return System.Data.DbType.Object;
            }
        }

        // Converts a byte array into a hexadecimal string.
        // This method is similar to System.Transactions.TransactionInterop.ConvertToHexadecimalString.
        internal static String ConvertToHexadecimalString(byte[] bytes)
        {
            // The capacity reserves two characters per byte. "X2" pads to two uppercase digits, so
            // {0x0A, 0xFF} gives "0AFF", an empty array gives "", and a null array throws at
            // bytes.Length.
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
