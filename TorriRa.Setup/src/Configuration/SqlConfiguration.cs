/*
 * Runs as an installer custom action that sets up SQL Server through a helper assembly loaded at
 * run time. The first '*'-separated field of CustomActionData is the assembly path. Three
 * parameterless static methods of TorriRa.Sdk.SQLServerUtils are called by reflection in a fixed
 * order: permissions, remote login, then authentication mode. Success returns 0. Any exception,
 * including a missing type or method (which surfaces as a null reference), is logged and becomes
 * ERROR_INSTALL_FAILURE.
 */
using System;
using System.Reflection;
using System.Security.Principal;
using TorriRa.Setup;

namespace TorriRa.Setup.Configuration
{
	public static class SqlConfiguration
	{
		public static int DoConfiguration(string arg)
		{
			// The handle must be stored before any MsiInterop call, because Log and MsiGetProperty
			// use it. This parse runs outside the try, so a non-numeric argument throws to the
			// caller and is not mapped to 1603.
			MsiInterop.SetMsiHandle(new IntPtr(Convert.ToInt32(arg)));
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			try
			{
				MsiInterop.Log("[SqlConfiguration] DoConfiguration is running as: " + WindowsIdentity.GetCurrent().Name);
				string customAction;
				MsiInterop.MsiGetProperty("CustomActionData", out customAction);

				var sqlServerConfigArgs = customAction.Split('*');

				// Only the first field is used, and a value with no '*' is taken whole as the
				// path. An empty path makes LoadFrom throw, which the catch below handles.
				var sqlServerConfigAssemblyPath    = sqlServerConfigArgs[0];

				var sqlServerConfigAssembly = Assembly.LoadFrom(sqlServerConfigAssemblyPath);
				var sqlServerType = sqlServerConfigAssembly.GetType("TorriRa.Sdk.SQLServerUtils");

				MsiInterop.Log("[SqlConfiguration] Giving Builtin\\Users Create DB Permission");
				var setupPermissionsForBuiltInUsers = sqlServerType.GetMethod("SetupPermissionsForBuiltInUsers");
				// The target is null because the methods are static. An exception thrown inside
				// the method arrives wrapped in TargetInvocationException and is logged by the
				// catch.
				setupPermissionsForBuiltInUsers.Invoke(null, null);

				MsiInterop.Log("[SqlConfiguration] Setting up a readonly SQL account");
				var createRemoteLoginUser = sqlServerType.GetMethod("CreateRemoteLoginUser");
				createRemoteLoginUser.Invoke(null, null);

				MsiInterop.Log("[SqlConfiguration] Allowing SQL auth connections");
				var updateSqlServerAuthenticationMode = sqlServerType.GetMethod("UpdateSQLServerAuthenticationMode");
				// This call's result only tells whether it changed the mode (false: SQL logins were
				// already allowed), so every step that returns succeeds with 0; errors throw.
				updateSqlServerAuthenticationMode.Invoke(null, null);
				return 0;
			}
			catch (Exception ex)
			{
				MsiInterop.Log(ex.ToString());
				return MsiInterop.ERROR_INSTALL_FAILURE;
			}
		}

		/// <summary>
		/// Sends exceptions that no handler caught to the installer log. The null check keeps
		/// string.Format from being handed a missing object.
		/// </summary>
		static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			if (e.ExceptionObject == null)
			{
				MsiInterop.Log("Unhandled Exception: (null)");
				return;
			}

			MsiInterop.Log(string.Format("Unhandled Exception:\n{0}", e.ExceptionObject));
		}
	}
}
