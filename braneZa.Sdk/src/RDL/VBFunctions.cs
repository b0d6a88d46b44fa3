using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// The VB conversion functions (CBool, CInt, CStr, ...), which VB compiles as operators and
	/// which therefore are not members of Microsoft.VisualBasic. RDLUtil.InitVBDictionary adds
	/// them to the functions an expression may call, and RDLUtil.ConvertTypeCodeToVBConversion
	/// names them. Nothing and DBNull convert to the type's empty value, as in VB.
	/// </summary>
	internal static class VBFunctions
	{
		public static bool CBool(object value)
		{
			return RDLUtil.ConvertToBoolean(value);
		}

		public static byte CByte(object value)
		{
			return RDLUtil.ConvertToByte(value);
		}

		/// <summary>
		/// A string gives its first character, as VB's CChar does.
		/// </summary>
		public static char CChar(object value)
		{
			string text = value as string;
			if (text != null)
				return text.Length == 0 ? '\0' : text[0];
			if (value == null || value is DBNull)
				return '\0';
			return Convert.ToChar(value);
		}

		public static DateTime CDate(object value)
		{
			return RDLUtil.ConvertToDateTime(value);
		}

		public static double CDbl(object value)
		{
			return RDLUtil.ConvertToDouble(value);
		}

		public static decimal CDec(object value)
		{
			return RDLUtil.ConvertToDecimal(value);
		}

		/// <summary>
		/// Rounds half to even, as VB does: CInt(2.5) is 2.
		/// </summary>
		public static int CInt(object value)
		{
			return RDLUtil.ConvertToInt32(value);
		}

		public static long CLng(object value)
		{
			return RDLUtil.ConvertToInt64(value);
		}

		public static object CObj(object value)
		{
			return value;
		}

		public static short CShort(object value)
		{
			return RDLUtil.ConvertToInt16(value);
		}

		public static float CSng(object value)
		{
			return RDLUtil.ConvertToSingle(value);
		}

		public static string CStr(object value)
		{
			if (value is DBNull)
				return string.Empty;
			return Convert.ToString(value);
		}
	}
}
