/*
 * Parses a component license key into flags, dates, counters and strings, then derives a runtime
 * status from them. A key goes through LicenseHelper.ResolveLicenseKey to a Base64 payload whose
 * fields are read in a fixed order, each present only when its bit in featureFlags is set.
 * LoadLicenseData ends by calling ResolveMessage, which checks the issue date against the trial
 * and grace periods, picks the message and sets runtimeFlags. ValidateComponent, WithFlags and the
 * ILicense members then read that state, while patternMatched, skipCheck and checkCounter are
 * static and shared by every instance.
 */
namespace DravoTec.WinForms.Internal
{
	using DravoTec.WinForms;
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Globalization;
	using System.IO;
	using System.Reflection;
	using System.Text;

	internal sealed class ChartLicense : License, ILicense
	{
		internal const string ProductId = "a1878e2052c08dce";

		/// <summary>
		/// Width that ComputeSerial pads both the serial number and the checksum to before
		/// interleaving them.
		/// </summary>
		private const int SerialDigits = 6;

		/// <summary>
		/// ResolveMessage applies the trialDays window only when both bits of this mask are set in
		/// featureFlags.
		/// </summary>
		private const LicenseFlags DefaultTrialFlags = (LicenseFlags)0x00000005;

		private const LicenseFlags PendingCheckFlag = (LicenseFlags)0x02000000;

		private const LicenseFlags ActivationFlag = (LicenseFlags)0x10000000;

		/// <summary>
		/// Set together once a payload has been fully read; ResolveMessage then clears each bit
		/// under its own conditions.
		/// </summary>
		private const LicenseFlags LoadedFlags = PendingCheckFlag | ActivationFlag;

		private const LicenseFlags LockFlag = (LicenseFlags)0x20000000;

		private const LicenseFlags LockFlags = LockFlag | (LicenseFlags)0x00100000;

		/// <summary>
		/// Static: while true, CheckRuntimeAllowed lets only every fifth call through and then
		/// turns it off.
		/// </summary>
		private static bool skipCheck;

		private Type licensedType;

		private string licenseKey;

		private LicenseFlags featureFlags;

		private LicenseFlags runtimeFlags;

		private DateTime issueDate;

		private int serialNumber;

		private int trialDays;

		private int graceDays;

		private char firstCode;

		private char secondCode;

		private string message;

		private LicenseMode mode;

		private string licensedMessage;

		private string expiredMessage;

		/// <summary>
		/// Static, so once one instance has checked a machine pattern, later loads by any instance
		/// in the process skip that check.
		/// </summary>
		private static bool patternMatched;

		private string serialName;

		private string extra;

		private string machinePattern;

		private static int checkCounter;

		private string caller;

		private string callerApp;

		/// <summary>
		/// The single-argument constructor runs first, so extraFlags is ORed onto its defaults
		/// before the key is parsed.
		/// </summary>
		public ChartLicense(Type type, string key, bool designMode, LicenseFlags extraFlags) : this(type)
		{
			this.licenseKey = key;
			if (extraFlags != 0)
			{
				this.runtimeFlags |= extraFlags;
			}
			this.LoadLicenseData(designMode);
		}

		/// <summary>
		/// Defaults that stay in effect when no key is loaded: 30 trial days, 'T' for both codes
		/// and mode d.
		/// </summary>
		public ChartLicense(Type type)
		{
			this.licensedType = type;
			this.runtimeFlags = LicenseFlags.w;
			this.trialDays = 30;
			this.firstCode = 'T';
			this.secondCode = 'T';
			this.mode = LicenseMode.d;
		}

		/// <summary>
		/// Header lines are skipped up to the first empty line, and the rest of the stream becomes
		/// the key. If the stream ends or a read throws first, no key is set. Closing the reader
		/// also closes the stream.
		/// </summary>
		public void LoadFromStream(Stream stream)
		{
			StreamReader streamReader = new StreamReader(stream);
			bool headerEnded = false;
			while (true)
			{
				string line;
				try
				{
					line = streamReader.ReadLine();
				}
				catch
				{
					break;
				}
				if (line == null)
				{
					break;
				}
				if (line.Length == 0)
				{
					headerEnded = true;
					break;
				}
			}
			if (headerEnded)
			{
				this.SetLicenseKey(streamReader.ReadToEnd());
			}
			streamReader.Close();
		}

		public void SetLicenseKey(string key)
		{
			this.licenseKey = key;
			this.LoadLicenseData(false);
		}

		public override string LicenseKey => this.licenseKey;

		public override void Dispose()
		{
		}

		/// <summary>
		/// Each early return leaves Invalid2 in runtimeFlags and LoadedFlags unset, so a missing,
		/// unresolvable or non-Base64 key never reaches ResolveMessage.
		/// </summary>
		internal void LoadLicenseData(bool designMode)
		{
			this.machinePattern = null;
			this.callerApp = (this.caller = null);
			this.featureFlags |= LicenseFlags.w;
			this.runtimeFlags |= LicenseFlags.Invalid2;
			if (this.licenseKey == null)
			{
				return;
			}
			LicenseFlags keyFlags = 0;
			if (LicenseHelper.ResolveLicenseKey(this.licensedType, this.licenseKey, out string data, out bool extendedTrial, ref keyFlags) == null)
			{
				return;
			}
			byte[] array;
			try
			{
				array = Convert.FromBase64String(data);
			}
			catch
			{
				return;
			}
			MemoryStream memoryStream = new MemoryStream(array, writable: false);
			BinaryReader binaryReader = new BinaryReader(memoryStream);
			binaryReader.ReadInt32();
			// Saved so the v branch can replace the first flag word with the one read after its
			// entry count.
			LicenseFlags savedFlags = this.featureFlags;
			this.featureFlags |= (LicenseFlags)binaryReader.ReadInt32();
			if ((this.featureFlags & LicenseFlags.v) != 0)
			{
				binaryReader.ReadDouble();
				binaryReader.ReadInt32();
				binaryReader.ReadString();
				// More than one entry stops loading with runtimeFlags set to v alone.
				int count = binaryReader.ReadInt32();
				if (count > 1)
				{
					this.runtimeFlags = LicenseFlags.v;
					return;
				}
				this.featureFlags = savedFlags | (LicenseFlags)binaryReader.ReadInt32();
			}
			// With u, the payload carries a runtime flag word instead of the remaining fields; it
			// becomes runtimeFlags and loading stops.
			if ((this.featureFlags & LicenseFlags.u) != 0)
			{
				this.runtimeFlags = (LicenseFlags)binaryReader.ReadInt32();
				return;
			}
			// These reads must follow the payload layout exactly, because each read, kept or
			// discarded, advances the stream. A payload shorter than its flags claim makes
			// BinaryReader throw, and this method does not catch that.
			if ((this.featureFlags & LicenseFlags.Expired2) != 0)
			{
				this.issueDate = DrawingHelpers.FromOleDate(binaryReader.ReadDouble());
			}
			if ((this.featureFlags & LicenseFlags.b) != 0)
			{
				this.serialNumber = binaryReader.ReadInt32();
			}
			// Without c the key is not a trial: trialDays 0 makes ILicense.Trial false.
			if ((this.featureFlags & LicenseFlags.c) != 0)
			{
				this.trialDays = binaryReader.ReadInt32();
			}
			else
			{
				this.trialDays = 0;
			}
			if ((this.featureFlags & LicenseFlags.d) != 0)
			{
				binaryReader.ReadInt32();
			}
			if ((this.featureFlags & LicenseFlags.e) != 0)
			{
				this.serialName = binaryReader.ReadString();
			}
			if ((this.featureFlags & LicenseFlags.f) != 0)
			{
				binaryReader.ReadString();
			}
			if ((this.featureFlags & LicenseFlags.g) != 0)
			{
				this.extra = binaryReader.ReadString();
			}
			if ((this.featureFlags & LicenseFlags.j) != 0)
			{
				binaryReader.ReadInt32();
			}
			if ((this.featureFlags & LicenseFlags.i) != 0)
			{
				string firstText = binaryReader.ReadString();
				if (firstText != null && firstText.Length > 0)
				{
					this.firstCode = firstText[0];
				}
			}
			if ((this.featureFlags & LicenseFlags.k) != 0)
			{
				this.graceDays = binaryReader.ReadInt32();
			}
			else
			{
				this.graceDays = 0;
			}
			if ((this.featureFlags & LicenseFlags.r) != 0)
			{
				binaryReader.ReadString();
				binaryReader.ReadInt32();
			}
			if ((this.featureFlags & LicenseFlags.h) != 0)
			{
				binaryReader.ReadString();
			}
			if ((this.featureFlags & LicenseFlags.m) != 0)
			{
				string secondText = binaryReader.ReadString();
				if (secondText != null && secondText.Length > 0)
				{
					this.secondCode = secondText[0];
				}
			}
			if ((this.featureFlags & LicenseFlags.l) != 0)
			{
				this.machinePattern = binaryReader.ReadString();
			}
			if ((this.featureFlags & LicenseFlags.n) != 0)
			{
				binaryReader.ReadString();
			}
			// Without o, mode falls back to a rather than the constructor's d.
			if ((this.featureFlags & LicenseFlags.o) != 0)
			{
				this.mode = (LicenseMode)binaryReader.ReadInt32();
			}
			else
			{
				this.mode = LicenseMode.a;
			}
			if ((this.featureFlags & LicenseFlags.p) != 0)
			{
				this.licensedMessage = binaryReader.ReadString();
			}
			if ((this.featureFlags & LicenseFlags.q) != 0)
			{
				this.expiredMessage = binaryReader.ReadString();
			}
			// An extended trial from ResolveLicenseKey overrides the payload. It forces 60 days
			// and both DefaultTrialFlags bits, so ResolveMessage will check that window.
			if (extendedTrial)
			{
				this.trialDays = 60;
				this.featureFlags |= DefaultTrialFlags;
			}
			this.runtimeFlags = 0;
			this.featureFlags |= LoadedFlags;
			binaryReader.Close();
			memoryStream.Close();
			// The machine pattern is checked only in design mode or for keys with t. A failed
			// match in design mode, or for a key without t, records l and returns before
			// ResolveMessage. A t key at runtime is instead locked with LockFlags and loading
			// continues, and a t key with no pattern is locked too.
			if (designMode || (this.featureFlags & LicenseFlags.t) != 0)
			{
				if (this.machinePattern != null)
				{
					if (!patternMatched)
					{
						if (!MachineIdentity.MatchPattern(this.featureFlags, this.machinePattern, ref this.runtimeFlags))
						{
							if ((this.featureFlags & LicenseFlags.t) == 0 || designMode)
							{
								this.runtimeFlags |= LicenseFlags.l;
								return;
							}
							this.featureFlags |= LockFlags;
						}
						patternMatched = true;
					}
				}
				else if ((this.featureFlags & LicenseFlags.t) != 0)
				{
					this.featureFlags |= LockFlags;
				}
			}
			// Both values come from "name=value;" pairs in extra and are later compared by
			// ResolveCallerInfo.
			this.caller = this.GetFieldValue("caller");
			this.callerApp = this.GetFieldValue("callerApp");
			this.ResolveMessage();
		}

		/// <summary>
		/// Does nothing unless featureFlags holds Invalid2. Once the grace period is over,
		/// expiredMessage replaces the p message. ActivationFlag survives only when mode has c
		/// after grace expiry, or b before it. The trial check takes priority over aa, and
		/// otherwise runtimeFlags is cleared.
		/// </summary>
		internal void ResolveMessage()
		{
			if ((this.featureFlags & LicenseFlags.Invalid2) == 0)
			{
				return;
			}
			this.featureFlags &= ~PendingCheckFlag;
			bool graceExpired = this.IsGraceExpired();
			if ((this.featureFlags & LicenseFlags.p) != 0)
			{
				this.message = this.licensedMessage;
			}
			if (graceExpired)
			{
				this.message = this.expiredMessage;
				if ((this.mode & LicenseMode.c) == 0)
				{
					this.featureFlags &= ~ActivationFlag;
				}
			}
			else if ((this.mode & LicenseMode.b) == 0)
			{
				this.featureFlags &= ~ActivationFlag;
			}
			if ((this.featureFlags & DefaultTrialFlags) == DefaultTrialFlags && !this.IsWithinValidity(this.trialDays))
			{
				this.runtimeFlags = LicenseFlags.Expired2;
				return;
			}
			if ((this.featureFlags & LicenseFlags.aa) != 0)
			{
				this.runtimeFlags = LicenseFlags.aa;
				return;
			}
			this.featureFlags |= LicenseFlags.Invalid2;
			this.runtimeFlags = 0;
		}

		/// <summary>
		/// True only while now lies between issueDate and issueDate plus days, both ends inclusive.
		/// For example, a key issued on the 1st with 30 days is valid until the same time on the
		/// 31st. A clock set before the issue date gives false.
		/// </summary>
		internal bool IsWithinValidity(int days)
		{
			DateTime now = DateTime.Now;
			if (now >= this.issueDate)
			{
				return now <= this.issueDate.AddDays(days);
			}
			return false;
		}

		/// <summary>
		/// Zero or a negative value means no grace limit, so the period never expires.
		/// </summary>
		private bool IsGraceExpired()
		{
			if (this.graceDays <= 0)
			{
				return false;
			}
			return !this.IsWithinValidity(this.graceDays);
		}

		/// <summary>
		/// Returns the text after "name=" up to the next ';' or the end of extra, or null when
		/// extra or the name is absent. For example, "a=1;caller=X;b=2" with "caller" gives "X".
		/// </summary>
		internal string GetFieldValue(string name)
		{
			int start = -1;
			if (this.extra != null)
			{
				start = this.extra.IndexOf(string.Format(CultureInfo.InvariantCulture, "{0}=", name));
			}
			if (start == -1)
			{
				return null;
			}
			int end = this.extra.IndexOf(';', start);
			if (end == -1)
			{
				end = this.extra.Length;
			}
			start += name.Length + 1;
			return this.extra.Substring(start, end - start);
		}

		/// <summary>
		/// The checks run in order: graceDays of -1 rejects; runtime without t accepts; aa rejects;
		/// v accepts. Otherwise the machine pattern must match, and a match sets v so later calls
		/// accept without matching again.
		/// </summary>
		internal bool ValidateComponent(bool designMode, IComponent component)
		{
			if (this.graceDays == -1)
			{
				return false;
			}
			if (!designMode && (this.featureFlags & LicenseFlags.t) == 0)
			{
				return true;
			}
			if ((this.featureFlags & LicenseFlags.aa) != 0)
			{
				return false;
			}
			if ((this.featureFlags & LicenseFlags.v) != 0)
			{
				return true;
			}
			LicenseFlags matchedFlags = 0;
			if (this.machinePattern == null || !MachineIdentity.MatchPattern(this.featureFlags | LicenseFlags.t, this.machinePattern, ref matchedFlags))
			{
				return false;
			}
			this.featureFlags |= LicenseFlags.v;
			return true;
		}

		/// <summary>
		/// A shallow copy, so string fields are shared and static state stays common to both.
		/// </summary>
		internal ChartLicense Clone()
		{
			return (ChartLicense)MemberwiseClone();
		}

		/// <summary>
		/// CheckRuntimeAllowed runs on this instance and advances the shared counter even when only
		/// the clone is changed.
		/// </summary>
		internal ChartLicense WithFlags(bool copy, bool locked)
		{
			ChartLicense obj = copy ? this.Clone() : this;
			if (locked || this.CheckRuntimeAllowed())
			{
				obj.SetLockFlags();
			}
			else
			{
				obj.runtimeFlags &= ~LockFlag;
			}
			return obj;
		}

		internal bool IsRuntimeLocked()
		{
			return (this.runtimeFlags & LicenseFlags.aa) != 0;
		}

		/// <summary>
		/// Returns true whenever skipCheck is off. While it is on, calls one to four return false
		/// and the fifth returns true and clears it. The counter is never reset, so a later skip
		/// period continues counting from the old value.
		/// </summary>
		internal bool CheckRuntimeAllowed()
		{
			if (!skipCheck)
			{
				return true;
			}
			checkCounter++;
			if (checkCounter % 5 != 0)
			{
				return false;
			}
			skipCheck = false;
			return true;
		}

		/// <summary>
		/// Sets aa in both words; IsRuntimeLocked and ValidateComponent read it from there.
		/// </summary>
		internal void SetLockFlags()
		{
			this.featureFlags |= LicenseFlags.aa;
			this.runtimeFlags |= LicenseFlags.aa;
		}

		/// <summary>
		/// Clears only LockFlag, so the other bit that LockFlags sets stays in featureFlags.
		/// </summary>
		internal void ClearLockFlags()
		{
			this.featureFlags &= ~LockFlag;
			this.runtimeFlags &= ~LockFlag;
		}

		internal LicenseFlags GetRuntimeFlags()
		{
			return this.runtimeFlags;
		}

		internal void SetRuntimeFlags(LicenseFlags flags)
		{
			this.runtimeFlags = flags;
		}

		internal LicenseFlags GetFeatureFlags()
		{
			return this.featureFlags;
		}

		internal void SetFeatureFlags(LicenseFlags flags)
		{
			this.featureFlags = flags;
		}

		internal static bool GetSkipCheck()
		{
			return skipCheck;
		}

		internal static void SetSkipCheck(bool value)
		{
			skipCheck = value;
		}

		internal void ClearKey()
		{
			this.licenseKey = null;
		}

		internal char GetFirstCode()
		{
			return this.firstCode;
		}

		internal char GetSecondCode()
		{
			return this.secondCode;
		}

		string ILicense.Extra => this.extra;

		bool ILicense.Trial => this.trialDays != 0;

		bool ILicense.Expired => !this.IsWithinValidity(this.trialDays);

		string ILicense.Serial => this.ComputeSerial();

		string ILicense.Message => this.message;

		/// <summary>
		/// The cast truncates toward zero before one is added. So 2.5 days left gives 3, 0.4 days
		/// gives 1, and 1.5 days past the end gives 0.
		/// </summary>
		int ILicense.DaysRemaining
		{
			get
			{
				DateTime now = DateTime.Now;
				DateTime dateTime = this.issueDate.AddDays(this.trialDays);
				return (int)(dateTime - now).TotalDays + 1;
			}
		}

		/// <summary>
		/// Appends 12 digits to serialName, pairing each serial digit in order with a checksum
		/// digit taken from position 5 down to 0. The checksum is serialNumber times 5967,
		/// multiplied by each ASCII byte of the name with 32-bit wraparound. Example: serial 42
		/// gives "000042", and a checksum text "123456" yields "060504034221".
		/// </summary>
		internal string ComputeSerial()
		{
			CultureInfo invariantCulture = CultureInfo.InvariantCulture;
			string serialText = this.serialNumber.ToString(invariantCulture).PadLeft(SerialDigits, '0');
			uint checksum = unchecked((uint)(this.serialNumber * 13 * 27 * 17));
			ASCIIEncoding aSCIIEncoding = new ASCIIEncoding();
			byte[] bytes = aSCIIEncoding.GetBytes(this.serialName);
			for (int i = 0; i < bytes.Length && bytes[i] != 0; i++)
			{
				checksum = unchecked(checksum * bytes[i]);
			}
			string checksumText = checksum.ToString(invariantCulture).PadLeft(SerialDigits, '0');
			string result = this.serialName;
			for (int i = 0; i < SerialDigits; i++)
			{
				result = result.Insert(result.Length, serialText.Substring(i, 1));
				result = result.Insert(result.Length, checksumText.Substring(SerialDigits - i - 1, 1));
			}
			return result;
		}

		/// <summary>
		/// When callerApp is set, it must equal the entry assembly's public key token, and caller
		/// is then not checked. Otherwise a non-empty caller must equal the key found by
		/// FindCallerLicenseKey. Either mismatch adds ao to runtimeFlags.
		/// </summary>
		internal void ResolveCallerInfo(Type type)
		{
			if (!DrawingHelpers.IsEmptyString(this.callerApp))
			{
				string appToken = LicenseHelper.GetPublicKeyToken(Assembly.GetEntryAssembly());
				if (this.callerApp != appToken)
				{
					this.runtimeFlags |= LicenseFlags.ao;
				}
			}
			else if (!DrawingHelpers.IsEmptyString(this.caller))
			{
				string callerKey = LicenseHelper.FindCallerLicenseKey(type, null);
				if (this.caller != callerKey)
				{
					this.runtimeFlags |= LicenseFlags.ao;
				}
			}
		}

		/// <summary>
		/// An empty expected value returns false without setting ao, while a mismatch both sets ao
		/// and returns false.
		/// </summary>
		private bool MatchesExpected(string expected, string actual)
		{
			if (DrawingHelpers.IsEmptyString(expected))
			{
				return false;
			}
			if (expected == actual)
			{
				return true;
			}
			this.runtimeFlags |= LicenseFlags.ao;
			return false;
		}
	}
}
