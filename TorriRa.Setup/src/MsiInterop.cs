/*
 * Wraps msi.dll calls around one process-wide install handle. SetMsiHandle must run before Log,
 * MsiGetProperty or MsiSetProperty; otherwise they pass IntPtr.Zero. Log writes a two-field record
 * as an info message. MsiGetProperty reads a value of unknown length by calling twice, once to
 * learn the size and once to fill the buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TorriRa.Setup
{
	static class MsiInterop
	{
		[DllImport("msi.dll", CharSet = CharSet.Unicode, PreserveSig = true, ExactSpelling = true)]
		static extern IntPtr MsiCreateRecord(uint cParams);

		[DllImport("msi.dll", CharSet = CharSet.Unicode, PreserveSig = true, ExactSpelling = true)]
		static extern uint MsiCloseHandle(IntPtr hAny);

		[DllImport("msi.dll", CharSet = CharSet.Unicode, PreserveSig = true)]
		private static extern int MsiGetProperty(IntPtr hInstall, string szName, [Out] StringBuilder szValueBuf, ref Int32 pchValueBuf);

		[DllImport("msi.dll", CharSet = CharSet.Unicode, PreserveSig = true)]
		static extern int MsiProcessMessage(IntPtr hInstall, int installMessage, IntPtr hMessage);

		[DllImport("msi.dll", CharSet = CharSet.Unicode, PreserveSig = true)]
		static extern int MsiRecordSetString(IntPtr hRecord, int iField, string szValue);

		[DllImport("msi.dll", CharSet = CharSet.Unicode, PreserveSig = true)]
		private static extern int MsiSetProperty(IntPtr hInstall, string szName, string szValue);

		[DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
		internal static extern IntPtr SendMessage(HandleRef hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// Shared by every caller in the process, and each custom action entry point overwrites it
		/// with its own handle.
		/// </summary>
		static IntPtr _hInstall = IntPtr.Zero;

		internal static IntPtr GetMsiHandle()
		{
			return _hInstall;
		}

		internal static void SetMsiHandle(IntPtr hInstall)
		{
			_hInstall = hInstall;
		}

		internal static void Log(string msg)
		{
			IntPtr hRecord = MsiCreateRecord(2);
			try
			{
				// Field 0 is the format template, and [1] in it expands to the message placed in
				// field 1.
				MsiRecordSetString(hRecord, 0, "[Time]: [1]");
				MsiRecordSetString(hRecord, 1, msg);
				// The return codes are ignored, so a failed log write is silent.
				MsiProcessMessage(GetMsiHandle(), INSTALLMESSAGE_INFO, hRecord);
			}
			finally
			{
				// Runs even if a call above throws, so the record handle is always released.
				MsiCloseHandle(hRecord);
			}
		}

		internal static void MsiGetProperty(string szName, out string szValue)
		{
			var valueStringBuilder = new StringBuilder(string.Empty);
			// The first call uses a size of 0. If it returns ERROR_MORE_DATA, size now holds the
			// length without the terminator, so a 7-character value gets a capacity of 8. Any
			// other result skips the second call and leaves the builder's current text.
			int size = 0;
			if (MsiGetProperty(GetMsiHandle(), szName, valueStringBuilder, ref size) == ERROR_MORE_DATA)
			{
				size += 1;
				valueStringBuilder.Capacity = size;
				MsiGetProperty(GetMsiHandle(), szName, valueStringBuilder, ref size);
			}
			szValue = valueStringBuilder.ToString();
		}

		internal static int MsiSetProperty(string szName, string szValue)
		{
			// Returns the msi.dll error code; the callers shown ignore it.
			return MsiSetProperty(GetMsiHandle(), szName, szValue);
		}

		internal const string CustomActionData = "CustomActionData";
		/// <summary>
		/// Standard custom action results: 1603 reports a fatal failure and 1602 reports that the
		/// user cancelled.
		/// </summary>
		internal const int ERROR_INSTALL_FAILURE =  1603;
		internal const int ERROR_INSTALL_USEREXIT = 1602;
		internal const int ERROR_MORE_DATA = 234;
		/// <summary>
		/// Info messages go to the log only and are not shown to the user.
		/// </summary>
		internal const int INSTALLMESSAGE_INFO = 0x04000000;
		internal const int WM_CLOSE = 16;
	}
}
