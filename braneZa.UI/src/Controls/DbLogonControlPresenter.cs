/*
 * Presents a database logon control as a modal dialog whose title names the data source and whose
 * result reports whether OK ran; pressing Return in the control raises OKActionExecuted.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;
using TorriRa.Common;
using TorriRa.RDL;
using TorriRa.UI.Templates;

namespace TorriRa.UI.Controls
{
	class DbLogonControlPresenter : IModalDialogPresenter, INotifyOkActionExecuted
	{
		private readonly DbLogonControl _ctrl;
		private bool _okClicked;

		public event KeyEventHandler OKActionExecuted;

		/// <summary>
		/// Static, so every instance's title uses the display name from the latest CreateInstance
		/// call.
		/// </summary>
		private static string _dataSourceName;
		internal static DbLogonControlPresenter CreateInstance(DataSource dataSource)
		{
			_dataSourceName = dataSource.DisplayName;

			return new DbLogonControlPresenter(new DbLogonControl(dataSource));
		}

		internal DbLogonControlPresenter(DbLogonControl ctrl)
		{
			_ctrl = ctrl;
			_ctrl.textboxPassword.Clear();
			_ctrl.KeyDown += new KeyEventHandler(HandleKeyDown);
		}

		private void HandleKeyDown(object sender, KeyEventArgs e)
		{
			// Raised only for Return and only when something is subscribed; the control's sender
			// and key arguments are passed on unchanged.
			if (e.Key == Key.Return && OKActionExecuted != null)
				OKActionExecuted(sender, e);
		}

		public BindingBase GetDialogTitleBinding()
		{
			return new Binding { Source = CommonResources.GetString("UIControl.DBLogon.Logonto") + _dataSourceName };
		}

		public bool IsReturning { get { return true; } }
		/// <summary>
		/// Boxed bool: false until OKAction has run.
		/// </summary>
		public object ObjectToBeReturned { get { return _okClicked; } }

		public FrameworkElement View { get { return _ctrl; } }

		public bool OKAction()
		{
			_ctrl.OKAction();
			_okClicked = true;
			return true;
		}

		public void TryFocus()
		{
			_ctrl.textboxUserName.SelectAll();
			_ctrl.textboxUserName.Focus();
        }
	}
}
