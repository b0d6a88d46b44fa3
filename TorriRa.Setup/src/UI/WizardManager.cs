/*
 * Runs the setup wizard on its own STA thread while installer custom action threads block on one
 * shared AutoResetEvent. ShowInstallUI starts the UI thread and waits for the first signal, which
 * comes from the progress page, from a cancelled close, or from the UI thread ending; it then
 * returns _uiReturnValue. ShowInstallUIFinished later posts a finish page to the same window and
 * waits for its OK. Pages are pushed on a stack, the top one is displayed, and ContinueWizard
 * chooses the next page from the top page's state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;

namespace TorriRa.Setup.UI
{
	interface IWizardState
	{
		State State { get; }
		System.Windows.Controls.Control GetControl();
	}

	enum State
	{
		/// <summary>
		/// Page states are positive and finish states are negative. ShowInstallUIFinished turns its
		/// string argument into one of these values.
		/// </summary>
		Eula = 100,
		ChooseInstall = 200,
		CustomizeInstall = 250,
		InstallProgress = 300,
		Finished = -1,
		FinishedUserExit = -2,
		FinishedError = -3
	}

	enum InstallMode
	{
		InitialInstall,
		RepairInstall,
		Uninstall
	}

	public sealed class WizardManager
	{
		static WizardManager _instance;

		static IntPtr _hInstall = IntPtr.Zero;
		/// <summary>
		/// Written by the UI thread before it signals, and returned by ShowInstallUI after its wait
		/// ends.
		/// </summary>
		static int _uiReturnValue = 0;

		readonly InstallMode _installMode;

		readonly WizardWindow _dlg;
		readonly Stack<IWizardState> _states = new Stack<IWizardState>();
		/// <summary>
		/// Each Set releases a single WaitOne and then resets. A Set made while no thread is
		/// waiting stays pending and releases the next wait at once.
		/// </summary>
		static readonly AutoResetEvent _uiBlockFlag = new AutoResetEvent(false);

		WizardManager(WizardWindow dlg)
		{
			_dlg = dlg;
			string result;
			// An empty Installed property means a first install that starts at the license page;
			// any other value means a repair that starts at ChooseInstall. Uninstall is never
			// chosen here.
			MsiInterop.MsiGetProperty("Installed", out result);
			if (string.IsNullOrEmpty(result))
			{
				_installMode = InstallMode.InitialInstall;
				AddWizardState(State.Eula);
			}
			else
			{
				_installMode = InstallMode.RepairInstall;
				AddWizardState(State.ChooseInstall);
			}
		}

		internal InstallMode Mode
		{
			get { return _installMode; }
		}

		internal static void UnblockCustomAction()
		{
			_uiBlockFlag.Set();
		}

		public static int ShowInstallUI(string arg)
		{
			try
			{
				// The handle is stored before the UI thread starts, so that thread's property
				// reads use this session. A bad argument is caught and returns 1603.
				MsiInterop.SetMsiHandle(new IntPtr(Convert.ToInt32(arg)));
				_uiReturnValue = 0;
				AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

				var t = new Thread(ShowInstallUIInUiThread);
				t.Name = "WpfUiThread";
				// WPF windows require an STA thread.
				t.SetApartmentState(ApartmentState.STA);
				t.Start();

				_uiBlockFlag.WaitOne();
				return _uiReturnValue;
			}
			catch (Exception ex)
			{
				MsiInterop.Log(ex.ToString());
				return MsiInterop.ERROR_INSTALL_FAILURE;
			}
		}

		static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			if (e.ExceptionObject == null)
			{
				MsiInterop.Log("Unhandled Exception: (null)");
				return;
			}

			MsiInterop.Log(string.Format("Unhandled Exception:\n{0}", e.ExceptionObject));
		}

		static void ShowInstallUIInUiThread()
		{
			try
			{
				var w = GetInstance();
				string handle;
				// The property holds a window handle as a decimal string, and that window is
				// closed before the wizard appears. An empty or non-numeric value makes
				// Convert.ToInt64 throw, so the wizard never shows and the result is 1603.
				MsiInterop.MsiGetProperty("NDSInitDlgHandle", out handle);
				HandleRef hRef;
				hRef = new HandleRef(null, new IntPtr(Convert.ToInt64(handle)));
				MsiInterop.SendMessage(hRef, MsiInterop.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
				w._dlg.Closing += _dlg_Closing;
				// ShowDialog blocks this thread until the window closes.
				if (w._dlg.ShowDialog() == true)
				{
					_uiReturnValue = 0;
				}
			}
			catch (Exception ex)
			{
				MsiInterop.Log(ex.ToString());
				_uiReturnValue = MsiInterop.ERROR_INSTALL_FAILURE;
			}
			// Reached on every path once the dialog ends. If the custom action already returned,
			// this leaves a pending signal.
			UnblockCustomAction();
		}

		public static int ShowInstallUIFinished(string arg)
		{
			try
			{
				var w = GetInstance();
				// Clears any pending signal, such as the one left by the UI thread, so the wait
				// below lasts until the finish page's OK.
				_uiBlockFlag.Reset();
				// For example "FinishedError" parses to State.FinishedError. An unknown name
				// throws, is logged, and returns 0 without waiting.
				var s = (State)Enum.Parse(typeof(State), arg);
				// Window content belongs to the UI thread, so the page is added through its
				// dispatcher.
				w._dlg.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new WaitCallback(ShowInstallUIFinishedInUiThread), s);
				_uiBlockFlag.WaitOne();
			}
			catch (Exception ex)
			{
				MsiInterop.Log(ex.ToString());
			}
			return 0;
		}

		static void ShowInstallUIFinishedInUiThread(Object state)
		{
			GetInstance().AddWizardState((State)state);
		}

		static WizardManager GetInstance()
		{
			if (_instance == null)
			{
				_instance = new WizardManager(new WizardWindow());
			}
			return _instance;
		}

		internal void ContinueWizard()
		{
			// InstallProgress and the finish states have no case, so calls made while they are on
			// top do nothing.
			switch (GetCurrentWizardState().State)
			{
				case State.Eula:
					AddWizardState(State.ChooseInstall);
					break;
				case State.ChooseInstall:
					// This cast holds because CreateWizardState builds ChooseInstall only for
					// State.ChooseInstall.
					var chooseInstall = (ChooseInstall)GetCurrentWizardState();
					switch (chooseInstall.InstallResponse)
					{
						case CustomizeInstallResponse.CustomizeInstall:
							AddWizardState(State.CustomizeInstall);
							break;
						case CustomizeInstallResponse.DoInstall:
							AddWizardState(State.InstallProgress);
							break;
						default:
							break;
					}
					break;
				case State.CustomizeInstall:
					AddWizardState(State.InstallProgress);
					break;
			}
		}

		IWizardState GetCurrentWizardState()
		{
			return _states.Peek();
		}

		void AddWizardState(State state)
		{
			// Pages are only ever pushed, never popped, so the page shown is always the last one
			// added.
			_states.Push(CreateWizardState(state));
			_dlg.Content = GetCurrentWizardState().GetControl();
		}

		IWizardState CreateWizardState(State state)
		{
			switch (state)
			{
				case State.Eula:
					return new Eula(this);
				case State.ChooseInstall:
					return new ChooseInstall(this);
				case State.InstallProgress:
					return new InstallProgress(this);
				case State.CustomizeInstall:
					return new CustomizeInstall(this);
				case State.FinishedError:
				case State.FinishedUserExit:
				case State.Finished:
					return new Finished(this, state);
				default:
					return null;
			}
		}

		static void _dlg_Closing(object sender, CancelEventArgs e)
		{
			// A close goes through only when the top page is Finished or FinishedUserExit. For any
			// other page, including FinishedError, the close is cancelled, the result becomes
			// 1602, and the waiting custom action is released.
			var sm = GetInstance()._states.Peek().State;
			switch (sm)
			{
				case State.Finished:
				case State.FinishedUserExit:
					break;
				default:
					_uiReturnValue = MsiInterop.ERROR_INSTALL_USEREXIT;
					UnblockCustomAction();
					e.Cancel = true;
					break;
			}
		}
	}
}
