/*
 * Decides whether a licensed type may be used. It reads a serial from an ILicenseLookup provider,
 * splits it into a base64 payload line and a signature, and checks that signature with
 * RsaLicenseSigner against public-key XML loaded from a resource set. SetResourceSet must be
 * called first; otherwise resource lookups return null and verification fails. At run time a key
 * saved in the license context is accepted without verification. Keys that name a caller are
 * matched against the public key token of the first assembly on the stack outside the licensed
 * type's own assembly.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;

namespace DravoTec.WinForms.Internal
{
	internal struct LicenseHelper 
	{
		static ResourceSet resources;
		internal static bool UseAlternateLicense;

		/// <summary>
		/// Renders the token as lowercase hex, two digits per byte. If security refuses access to
		/// the assembly name, the token text is cut from FullName instead, up to the next comma or
		/// the end.
		/// </summary>
		internal static string GetPublicKeyToken(Assembly assembly)
		{
			if (assembly == null)
				return null;
			try
			{
				AssemblyName name = assembly.GetName();
				byte[] b = name.GetPublicKeyToken();
				if (b == null)
					return null;
				StringBuilder ret = new StringBuilder(b.Length);
				for (int c = 0; c < b.Length; c ++)
					ret.Append(b[c].ToString("x2", CultureInfo.InvariantCulture));
				return ret.ToString();
			}
			catch (System.Security.SecurityException)
			{
				string str = assembly.FullName;
				int index =  str.IndexOf("PublicKeyToken=");
				if(index == -1) return null;
				index += "PublicKeyToken=".Length;
				int index2 =  str.IndexOf(',', index);
				if(index2==-1) index2 = str.Length;
				return str.Substring(index, index2-index);
			}
		}

		/// <summary>
		/// Finds the first stack frame that is a constructor of type and skips the frames that
		/// follow from that type's assembly. It then scans the outer callers. With name null it
		/// returns the first token found, or null at a frame with no token. Otherwise it returns a
		/// token only when it equals name. Only the first matching constructor frame is searched.
		/// </summary>
		internal static string FindCallerLicenseKey(Type type, string name)
		{
			StackTrace trace = new StackTrace();
			for (int c = 0; c < trace.FrameCount; c ++)
			{
				MethodBase method = trace.GetFrame(c).GetMethod();
				if (!method.DeclaringType.Equals(type))
					continue;
				if (!method.IsConstructor)
					continue;

				Assembly main1 = method.DeclaringType.Assembly;
				c++;
				while (c < trace.FrameCount && trace.GetFrame(c).GetMethod().DeclaringType.Assembly == main1)
					c++;

				for (; c < trace.FrameCount; c ++)
				{
					Assembly cass = trace.GetFrame(c).GetMethod().DeclaringType.Assembly;
					string name1 = GetPublicKeyToken(cass);
					if (name1 != null)
					{
						if (name == null || name == name1)
							return name1;
					}
					else if (name == null)
						return null;
				}
				return null;
			}
			return null;
		}

		/// <summary>
		/// Design time always verifies the provider's serial and saves it to the context. Run time
		/// first accepts a saved key unverified. Only when there is none, or no entry assembly,
		/// does it verify the serial, and then a serial named by the calling assembly's token.
		/// </summary>
		public static ChartLicense GetLicense(LicenseContext context, Type type, object instance, bool allowException, LicenseProvider provider)
		{
			string key = null;
			bool validate = true;
			bool runtimeCaller = false;
			LicenseUsageMode mode =  LicenseUsageMode.Runtime;
			if (context != null)
				mode = context.UsageMode;

			validate = (mode == LicenseUsageMode.Designtime);
			if (!validate && context != null && Assembly.GetEntryAssembly() != null)
				key = context.GetSavedLicenseKey(type, null);
			if (!validate && key == null)
			{
				runtimeCaller = (mode == LicenseUsageMode.Runtime);
				validate = true;
			}

			if (!validate)
				return new ChartLicense(type, key, false, 0);

			LicenseFlags status = 0;
			string lineText;
			ILicenseLookup lookup = provider as ILicenseLookup;
			key = ResolveLicenseKeyFromProvider(type, lookup, out lineText, ref status, null);
			string caller = null;
			// The second lookup passes the caller's token as the license name, so the provider can
			// return a serial issued for that calling assembly.
			if (key == null && runtimeCaller)
			{
				caller = FindCallerLicenseKey(type, null);
				if (caller != null)
					key = ResolveLicenseKeyFromProvider(type, lookup, out lineText, ref status, caller);
			}

			if (key != null) 
			{
				ChartLicense ret = new ChartLicense(type, key, validate, 0);
				// A caller-specific key must contain "caller=" followed by that exact token. On
				// success CallerVerified is added to the flags and the key text is cleared.
				if (caller != null)
				{
					if (ret.LicenseKey == null || ret.LicenseKey.IndexOf(String.Concat("caller=", caller)) == -1)
						return null;
					ret.SetFeatureFlags(ret.GetFeatureFlags() | LicenseFlags.CallerVerified);
					ret.ClearKey();
					return ret;
				}

				// A key that names a caller is rejected when it came from the plain lookup. At run
				// time, caller-restricted keys are dropped when FindCallerLicenseKey with an empty
				// name returns null.
				if (ret.LicenseKey != null && ret.LicenseKey.IndexOf("caller=") != -1)
					return null;

				if (mode == LicenseUsageMode.Runtime && (ret.GetFeatureFlags() & LicenseFlags.CallerRestricted) != 0 && FindCallerLicenseKey(type, "") == null)
					ret = null;

				if (context != null && mode == LicenseUsageMode.Designtime)
					context.SetSavedLicenseKey(type, key);
				if (ret != null)
					return ret;
			}

			// With allowException false, callers get null instead of a LicenseException.
			if (!allowException)
				return null;
			string mode1 = (string)((mode==LicenseUsageMode.Designtime) ? "Design Time" : "Run Time");
			throw new LicenseException(type, instance, String.Concat("Couldn't get ", mode1, " license for '", type.FullName, "'"));
		}

		public static void SetResourceSet(ResourceSet rs)
		{
			resources = rs;
		}

		public static object GetResourceObject(string name)
		{
			if (resources == null)
				return null;
			return resources.GetObject(name);
		}

		/// <summary>
		/// Uses the type's namespace plus its TagAttribute tag when exactly one tag is present, and
		/// the full type name otherwise; a null type uses name unchanged. For example, type A.B
		/// with tag T and name License.xml gives A.T.License.xml.
		/// </summary>
		public static string GetResourceString(Type type, string name)
		{
			string str;
			if (type == null)
				str = name;
			else
			{
				object[] objs = type.GetCustomAttributes(typeof(TagAttribute), true);
				if (objs != null && objs.Length == 1)
				{
					TagAttribute att = (TagAttribute)objs[0];
					str = type.Namespace + "." + att.GetTag() + "." + name;
				}
				else
					str = type.FullName+"."+name;
			}
			return (string)GetResourceObject(str);
		}

		private static int DoCheckLicense(string publicKey, Type type, string key1, string key2, ref LicenseFlags status)
		{
			string licenseXml = GetResourceString(type, publicKey);
			RsaLicenseSigner crypto = new RsaLicenseSigner(licenseXml, 0);
			int hr = crypto.VerifySignature(key1, key2, ref status);
			crypto.Dispose();
			return hr;
		}

		/// <summary>
		/// Expects the payload line and the signature to be separated by the first CRLF; text
		/// without one is an invalid format. A result of 2 (mismatch) resets status and retries
		/// with the alternate key, passing a null type so its resource name is used as given. Any
		/// other nonzero result gives null, and success returns the whole text block.
		/// </summary>
		internal static string ResolveLicenseKey(Type designType, string textBlock, out string lineText, out bool alternate, ref LicenseFlags status)
		{
			alternate = false;
			int usLocation = textBlock.IndexOf("\r\n");
			if (usLocation == -1) 
			{
				status = LicenseFlags.InvalidFormat;
				lineText = null;
				return null;
			}
			lineText = textBlock.Substring(0, usLocation);
			string signature = textBlock.Substring(usLocation+2);

			int result = DoCheckLicense(UseAlternateLicense ? "LicenseJava.xml" : "License.xml", designType, lineText, signature, ref status);
			if (result == 2)
			{
				status = 0;
				alternate = true;
				result = DoCheckLicense("SysaVo.AlternateLicense.xml", null, lineText, signature, ref status);
			}
			if (result != 0)
				return null;
			return textBlock;
		}

		/// <summary>
		/// A null serial from the provider ends the lookup with lineText null and leaves status as
		/// the provider set it.
		/// </summary>
		internal static string ResolveLicenseKeyFromProvider(Type type, ILicenseLookup info, out string lineText, ref LicenseFlags status, string licenseName)
		{
			bool alternate;
			string thisKey = info.GetSerialNumber(type, licenseName, ref status);
			if (thisKey == null) 
			{
				lineText = null;
				return null;
			}
			return ResolveLicenseKey(type, thisKey, out lineText, out alternate, ref status);
		}
	}
}
