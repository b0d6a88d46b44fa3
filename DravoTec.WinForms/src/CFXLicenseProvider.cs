/*
 * Resolves a component license through a cached static instance and builds a machine fingerprint
 * to compare against a licensed one. ChartLicenseProvider.GetLicense reloads the cache through
 * LicenseHelper when needed, and otherwise either saves the key at design time or flags the cached
 * license. Its ILicenseLookup implementation reads a serial from the registry and reports failures
 * through a LicenseFlags ref parameter. MachineIdentity runs WMI queries and joins their values
 * with '?' separators into a hardware id. MatchPattern compares two such ids field by field.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Data;
using Microsoft.Win32;

namespace DravoTec.WinForms
{
	#region Internal

	namespace Internal
	{
		internal sealed class ChartLicenseProvider : LicenseProvider, ILicenseLookup
		{
			/// <summary>
			/// Shared by every provider instance and every licensed type; GetLicense replaces it or
			/// changes its flags in place.
			/// </summary>
			internal static ChartLicense CachedLicense;

			#region LicenseProvider methods

			public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
			{
				// Reloads when nothing is cached, or when the cached license carries Runtime but
				// the context is design time.
				if (CachedLicense == null || ((CachedLicense.GetFeatureFlags() & LicenseFlags.Runtime) != 0 && context.UsageMode == LicenseUsageMode.Designtime))
				{
					CachedLicense = LicenseHelper.GetLicense(context, type, instance, allowExceptions, this);
				}
				else if (context != null && context.UsageMode == LicenseUsageMode.Designtime)
				{
					context.SetSavedLicenseKey(type, CachedLicense.LicenseKey);
				}
				else if ((CachedLicense.GetFeatureFlags() & LicenseFlags.CannotLocalize) != 0)
				{
					// Invalid is set on the object already cached before the cache is replaced by
					// the WithFlags(true, false) result, so earlier holders of that reference also
					// see Invalid.
					ChartLicense license = CachedLicense;
					license.SetFeatureFlags(license.GetFeatureFlags() | LicenseFlags.Invalid);
					CachedLicense = CachedLicense.WithFlags(true, false);
				}

				// Runs on every path with the requested type before the shared instance is
				// returned.
				CachedLicense.ResolveCallerInfo(type);

				return CachedLicense;
			}

			#endregion

			#region Serial number methods

			/// <summary>
			/// Skips lines up to the first empty line, then joins the following lines up to the
			/// next empty line or end of file with CRLF; "A", "", "K1", "K2", "", "X" gives
			/// "K1\r\nK2". With no empty line, ReadLine returns null, the exception is swallowed
			/// and null results.
			/// </summary>
			private string GetFileSerialNumber(string file)
			{
				if (!File.Exists(file))
					return null;

				StreamReader stream = null;
				string key = null;
				try
				{
					stream = File.OpenText(file);

					do
					{
						key = stream.ReadLine();
					}
					while (key.Length != 0);

					StringBuilder sb = new StringBuilder();
					sb.Append(stream.ReadLine());
					string data = stream.ReadLine();
					while (data != null && data.Length != 0)
					{
						sb.Append("\r\n");
						sb.Append(data);
						data = stream.ReadLine();
					}

					key = sb.ToString();
				}
				catch { }
				finally
				{
					if (stream != null)
					    stream.Close();
				}

				// An empty joined value is also reported as null.
				if (DrawingHelpers.IsEmptyString(key))
					return null;

				return key;
			}

			#endregion

			#region ILicenseLookup Members

			/// <summary>
			/// Reads the default value of HKCR\Licenses\&lt;resource&gt;[\regValue]. On success
			/// error is left untouched; a SecurityException gives Security, any other open failure
			/// Unknown, a missing key CannotLocalize.
			/// </summary>
			string ILicenseLookup.GetSerialNumber(Type type, string regValue, ref LicenseFlags error)
			{
				string path = "Licenses\\" + LicenseHelper.GetResourceString(type, "License.txt");
				RegistryKey key1 = null;

				if (regValue != null)
					path = path + "\\" + regValue;

				try
				{
					key1 = Registry.ClassesRoot.OpenSubKey(path);
				}
				catch (Exception se)
				{
					if (se is SecurityException)
						error = LicenseFlags.Security;
					else
						error = LicenseFlags.Unknown;

					return null;
				}

				if (key1 == null)
				{
					error = LicenseFlags.CannotLocalize;
					return null;
				}

				try
				{
					// GetValue(null) reads the key's default value; a non-string value fails the
					// cast and is reported as ReadError.
					string key = (string)key1.GetValue(null);

					key1.Close();

					// A missing value sets EmptyKey, but null is still returned.
					if (key == null)
						error = LicenseFlags.EmptyKey;

					return key;
				}
				catch
				{
					error = LicenseFlags.ReadError;
				}

				return null;
			}

			#endregion
		}
	}

	namespace Internal {

		#region Softlock

		#region Tag attribute

		#pragma warning disable 1591
		#pragma warning disable 1574

		[AttributeUsage(AttributeTargets.Class)]
		internal class TagAttribute: Attribute
		{
			/// <summary>
			/// GetTag returns this text, or an empty string when it was null.
			/// </summary>
			public TagAttribute(string comment)
			{
				this.comment = comment;
			}

			[SpecialName]
			public string GetTag()
			{
				return comment ?? string.Empty;
			}

			private readonly string comment;
		}

		#pragma warning restore 1591
		#pragma warning restore 1574

		#endregion

		#region Softlock

		internal struct MachineIdentity
		{
			#region Internal types

			/// <summary>
			/// One instance is reused for every result of a query: Target is overwritten per
			/// object, the check callback sets IsVirtual or WindowsDirectory.
			/// </summary>
			private class QueryResultEventArgs: EventArgs
			{
				internal ManagementObject Target;
				internal bool IsVirtual;
				internal object WindowsDirectory;
			}

			private delegate void QueryResultHandler(QueryResultEventArgs e);

			/// <summary>
			/// Tested as bits: Adapter reads all results and appends a closing '?', Computer trims
			/// values, and Serial (zero) reads only the first result.
			/// </summary>
			private enum QueryOptions: int
			{
				Serial		= 0,
				Adapter		= 1,
				Computer	= 2
			}
			
			#endregion

			#region Static methods

			#region GetAttributeValue

			/// <summary>
			/// '?' is appended even when the read fails, so a missing or non-string value still
			/// leaves an empty field; with Computer, " Acme " becomes "Acme?".
			/// </summary>
			private static void GetAttributeValue(ManagementObject mob, string name, StringBuilder res, QueryOptions flags)
			{
				try
				{
					string state = (string)mob[name];

					if ((flags & QueryOptions.Computer) != 0)
						state = state.Trim();

					res.Append(state);
				}
				catch
				{
				}

				res.Append("?");
			}

			#endregion

			#region ExecuteQuery

			private static object ExecuteQuery(string qstr, string attribute, string attribute2, StringBuilder res, QueryOptions flags, QueryResultHandler checkProc)
			{                
				ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\cimv2", qstr);

				QueryResultEventArgs e = null;

				if (checkProc != null)
					e = new QueryResultEventArgs();

				ManagementObjectCollection.ManagementObjectEnumerator enumerator = searcher.Get().GetEnumerator();

				try
				{
					while (enumerator.MoveNext())
					{
						ManagementObject mob = (ManagementObject)enumerator.Current;

						if (checkProc != null)
						{
							e.Target = mob;
							checkProc( e );

							// A skipped object contributes no field at all.
							if (e.IsVirtual)
								continue;
						}

						GetAttributeValue(mob, attribute, res, flags);

						if (attribute2 != null)
							GetAttributeValue(mob, attribute2, res, flags);

						if ((flags & QueryOptions.Adapter) == 0)
							break;
					}
				}
				finally
				{
					if (enumerator != null)
						enumerator.Dispose();
				}

				// For two adapters this yields "M1?M2??", an empty field that MatchPattern uses to
				// separate the MAC list from the single-valued fields.
				if ((flags & QueryOptions.Adapter) != 0)
					res.Append("?");

				searcher.Dispose();

				// Returns the WindowsDirectory left by the callback, which is null unless
				// GetWindowsFolder ran.
				return checkProc != null ? e.WindowsDirectory : null;
			}

			#endregion

			#region IsVirtualMachine

			private static void IsVirtualMachine(QueryResultEventArgs e)
			{
				string manufacturer, mac;

				try
				{
					manufacturer = (string)e.Target["Manufacturer"];
					mac = (string)e.Target["MACAddress"];
				}
				catch
				{
					e.IsVirtual = true;
					return;
				}

				// Adapters with an empty or missing manufacturer or MAC address, or a manufacturer
				// starting with "VMware", are left out of the id.
				e.IsVirtual = manufacturer == null || manufacturer.Length == 0 || mac == null || mac.Length == 0 || manufacturer.StartsWith("VMware");
			}

			#endregion

			#region GetWindowsFolder

			private static void GetWindowsFolder(QueryResultEventArgs e)
			{
				try
				{
					e.WindowsDirectory = (string)e.Target["WindowsDirectory"];
				}
				catch
				{
				}
			}

			#endregion

			#region GetProductSuffix

			/// <summary>
			/// Used by MatchPattern in place of the hardware id when the Web flag is set.
			/// </summary>
			internal static string GetProductSuffix()
			{
				return "Web";
			}

			#endregion

			#region GetHardwareId

			internal static string GetHardwareId()
			{
				StringBuilder res = new StringBuilder();
				string windows = null;

				try
				{
					ExecuteQuery("select MACAddress,Manufacturer from win32_networkadapter where Manufacturer<>'Microsoft'", "MACAddress", null, res, QueryOptions.Adapter, IsVirtualMachine);
					ExecuteQuery("select Manufacturer,Model from win32_computersystem", "Manufacturer", "Model", res, QueryOptions.Computer, null);
					windows = (string)ExecuteQuery("select WindowsDirectory,SerialNumber,InstallDate from win32_operatingsystem", "SerialNumber", "InstallDate", res, QueryOptions.Serial, GetWindowsFolder);

					if (windows != null)
					{
						// The first two characters of the Windows directory, for example "C:" from
						// "C:\Windows", select the local fixed disk (DriveType 3) whose volume
						// serial is appended.
						string qs = string.Format(CultureInfo.CurrentCulture, "select VolumeSerialNumber from win32_logicaldisk where DriveType=3 and Name='{0}{1}'", windows[0], windows[1]);

						ExecuteQuery(qs, "VolumeSerialNumber", null, res, QueryOptions.Serial, null);
					}
				}
				catch
				{
					// Any failure discards the partial id; MatchPattern then decides by
					// StrictMachine.
					return null;
				}

				return res.ToString();
			}

			#endregion

			#region MatchPattern

			/// <summary>
			/// With license "M1?M2??Acme?X?" and current "M9?M2??Acme?Y?", M2 matches and true is
			/// returned; with no MAC in common, the fields after the empty separator are compared
			/// in order, and Model ("X" against "Y") is field 2, so bit 2&lt;&lt;20 is added to
			/// mismatchFlags and false is returned.
			/// </summary>
			internal static bool MatchPattern(LicenseFlags flags, string _license, ref LicenseFlags mismatchFlags)
			{
				string _current;

				if ((flags & LicenseFlags.Web) != 0)
					_current = GetProductSuffix();
				else
					_current = GetHardwareId();

				if (_current == null)
					return (flags & LicenseFlags.StrictMachine) == 0;

				if (_current == _license)
					return true;

				string[] license = _license.Split('?'),
					     current = _current.Split('?');

				int upper1 = license.Length - 1,
					upper2 = current.Length - 1,
					end1 = 0, end2 = 0, j, k, field;

				// A trailing '?' leaves an empty last element that is excluded; otherwise the last
				// element counts.
				if (license[upper1].Length != 0)
					upper1++;

				if (current[upper2].Length != 0)
					upper2++;

				// If no empty separator exists, end1 or end2 stays 0, so no MAC values are
				// compared and field comparison starts at index 1.
				for (j = 0; j < upper1; j++)
				{
					if (license[j].Length == 0)
					{
						end1 = j;
						break;
					}
				}

				for (k = 0; k < upper2; k++)
				{
					if (current[k].Length == 0)
					{
						end2 = k;
						break;
					}
				}

				for (j = 0; j < end1; j++)
				{
					for (k = 0; k < end2; k++)
					{
						if (license[j] == current[k])
							return true;
					}
				}

				field = 1;
				CultureInfo culture = CultureInfo.InvariantCulture;

				// Comparison is case-insensitive and stops at the shorter list, so extra trailing
				// fields on either side are ignored.
				for (j = end1 + 1, k = end2 + 1; j < upper1 && k < upper2; j++, k++, field++)
				{
					if (string.Compare(license[j], current[k], true, culture) != 0)
					{
						mismatchFlags = (LicenseFlags)((int)mismatchFlags | field << 20);

						return false;
					}
				}

				return true;
			}

			#endregion
			
			#endregion
		}
		
		#endregion

		#endregion
	}
	#endregion
}
