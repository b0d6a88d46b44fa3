/*
 * Wraps an RSA crypto service provider that signs data and verifies base64 signatures over SHA-1
 * hashes; LicenseHelper builds one from public-key XML and calls VerifySignature. Creation tries
 * the default and machine key stores in an order set by UseMachineStore. When both fail and
 * RegistryKeyPath is set, it retries under a new container name and records that name in the
 * registry.
 */
using System;
using System.IO;
using System.Globalization;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace DravoTec.WinForms.Internal
{
	internal sealed class RsaLicenseSigner : IDisposable
	{
		private const string rsaKeyParent = "__##cfx__";
		internal static string RegistryKeyPath = null;
		internal static string KeyContainerName = "SysaVo_DravoTec";
		internal static bool UseMachineStore = false;
		private RSACryptoServiceProvider rsa;

		/// <summary>
		/// Each branch falls back to the other store and returns null only when both constructors
		/// throw. A failure to turn off key persistence is ignored.
		/// </summary>
		private static RSACryptoServiceProvider CreateRsa()
		{
			CspParameters cspParams = new CspParameters();
			cspParams.KeyContainerName = KeyContainerName;
			cspParams.Flags = CspProviderFlags.UseMachineKeyStore;
			RSACryptoServiceProvider provider;
			if (!UseMachineStore)
			{
				try
				{
					provider = new RSACryptoServiceProvider();
				}
				catch
				{
					try
					{
						provider = new RSACryptoServiceProvider(cspParams);
					}
					catch
					{
						return null;
					}
				}
			}
			else
			{
				try
				{
					provider = new RSACryptoServiceProvider(cspParams);
				}
				catch
				{
					try
					{
						provider = new RSACryptoServiceProvider();
					}
					catch
					{
						return null;
					}
				}
			}
			try
			{
				provider.PersistKeyInCsp = false;
			}
			catch
			{
			}
			return provider;
		}

		/// <summary>
		/// Registry errors, including a missing subkey, are swallowed, and the key is closed only
		/// if it was opened.
		/// </summary>
		private static void StoreKeyName()
		{
			RegistryKey root = null;
			try
			{
				root = Registry.LocalMachine.OpenSubKey(RsaLicenseSigner.RegistryKeyPath, true);
				root.SetValue("CryptoKeyName", RsaLicenseSigner.KeyContainerName);
			}
			catch
			{
			}
			if (root != null)
				root.Close();
		}

		private static string ReadStringAt(string fileName)
		{
			StreamReader reader = File.OpenText(fileName);
			string ret = reader.ReadToEnd();
			reader.Close();
			return ret;
		}

		private static RSACryptoServiceProvider GenerateCryptoProvider()
		{
			RSACryptoServiceProvider ret = CreateRsa();
			if (ret != null)
				return ret;
			if (RegistryKeyPath == null)
				return null;

			CultureInfo culture = CultureInfo.InvariantCulture;
			int index = 0;
			// A name made of the prefix plus a number advances that number, wrapping int.MaxValue
			// to 1, while a non-numeric suffix leaves index 0. For example, prefix plus 4 becomes
			// prefix plus 5, and the default container name becomes prefix plus 0.
			if (KeyContainerName.StartsWith(rsaKeyParent))
			{
				try
				{
					index = int.Parse(KeyContainerName.Substring(rsaKeyParent.Length), culture);
					if (index == int.MaxValue)
						index = 1;
					else
						index++;
				}
				catch
				{
				}
			}
			KeyContainerName = string.Format(culture, "{0}{1}", rsaKeyParent, index);
			ret = CreateRsa();
			if (ret != null)
			{
				StoreKeyName();
				return ret;
			}
			// Only a first attempt at index 0 gets one more try with a random suffix; a failed
			// numbered name gives up.
			if (index != 0)
				return null;

			Random random = new Random();
			KeyContainerName = string.Format(culture, "{0}{1}", rsaKeyParent, random.Next());
			ret = CreateRsa();
			if (ret == null)
				return null;
			StoreKeyName();
			return ret;
		}

		/// <summary>
		/// If no provider could be made, the call on null throws and is caught, so null is
		/// returned, just as for XML that does not parse.
		/// </summary>
		private static RSACryptoServiceProvider GenerateCryptoProvider(string xml)
		{
			RSACryptoServiceProvider ret = GenerateCryptoProvider();
			try
			{
				ret.FromXmlString(xml);
				return ret;
			}
			catch
			{
				return null;
			}
		}

		private static RSACryptoServiceProvider GenerateCryptoProviderFromFile(string fileName)
		{
			string xml = ReadStringAt(fileName);
			return GenerateCryptoProvider(xml);
		}

		private static void WriteRsaAt(RSACryptoServiceProvider rsa, string pubFile, string privFile)
		{
			StreamWriter w;
			w = File.CreateText(pubFile);
			w.Write(rsa.ToXmlString(false));
			w.Close();

			w = File.CreateText(privFile);
			w.Write(rsa.ToXmlString(true));
			w.Close();
		}

		public void Dispose()
		{
			if (this.rsa != null)
			{
				this.rsa.Clear();
			}
		}

		public RsaLicenseSigner()
		{
			this.rsa = GenerateCryptoProvider();
		}

		public RsaLicenseSigner(string fileName)
		{
			this.rsa = GenerateCryptoProviderFromFile(fileName);
		}

		public RsaLicenseSigner(string xml, int unused)
		{
			this.rsa = GenerateCryptoProvider(xml);
		}

		public void ExportKeys(string pubFile, string privFile)
		{
			WriteRsaAt(this.rsa, pubFile, privFile);
		}

		/// <summary>
		/// Returns the base64 signature alone or, when formatted, the base64 data, a CRLF and then
		/// the signature. That is the two-part layout that ResolveLicenseKey splits.
		/// </summary>
		public string SignToBase64(byte[] data, bool formatted)
		{
			SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
			byte[] hashedData = this.rsa.SignData(data, sha1);
			StringWriter ret = new StringWriter(System.Globalization.CultureInfo.CurrentCulture);
			string b64 = Convert.ToBase64String(hashedData);
			if (formatted)
			{
				ret.Write(Convert.ToBase64String(data));
				ret.Write("\r\n");
			}
			ret.Write(b64);
			ret.Close();
			sha1.Clear();
			return ret.ToString();
		}

		public string SignStream(Stream data, bool formatted)
		{
			int length = (int)data.Length;
			byte[] buffer = new byte[length];
			data.Position = 0;
			data.Read(buffer, 0, length);
			return SignToBase64(buffer, formatted);
		}

		/// <summary>
		/// Returns 0 on a match and 2 when the signature does not match the data. It returns 1 for
		/// bad base64, a missing provider, or errors while hashing or verifying. Status is set in
		/// each failure case, and the 2 is what makes ResolveLicenseKey try the alternate key.
		/// </summary>
		public int VerifySignature(string hashedDataText, string sigText, ref LicenseFlags status)
		{
			byte[] hashedData;
			byte[] sig;
			SHA1CryptoServiceProvider sha1;
			try
			{
				hashedData = Convert.FromBase64String(hashedDataText);
				sig = Convert.FromBase64String(sigText);
			}
			catch
			{
				status = LicenseFlags.BadSignature;
				return 1;
			}
			if (this.rsa == null)
			{
				status = LicenseFlags.CryptoUnavailable;
				return 1;
			}
			try
			{
				sha1 = new SHA1CryptoServiceProvider();
			}
			catch
			{
				status = LicenseFlags.CryptoUnavailable;
				return 1;
			}
			try
			{
				if (this.rsa != null)
				{
					byte[] hash = sha1.ComputeHash(hashedData);
					// VerifyHash receives the SHA-1 digest of the decoded payload together with
					// the hash algorithm's OID string.
					bool match = this.rsa.VerifyHash(hash, "1.3.14.3.2.26", sig);
					if (!match)
					{
						status = LicenseFlags.VerificationFailed;
						return 2;
					}
				}
			}
			catch
			{
				status = LicenseFlags.InvalidLicense;
				return 1;
			}
			finally
			{
				sha1.Clear();
			}
			return 0;
		}
	}
}
