/*
 * A logon form that fills the user name, password and integrated-security fields from a data
 * source's current connection properties, then writes the edited values back when OKAction is
 * called.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using TorriRa.Common;
using TorriRa.RDL;

namespace TorriRa.UI.Controls {
	public partial class DbLogonControl : UserControl {

		private DataSource _dataSource;

		public DbLogonControl(DataSource dataSource) {
			this.InitializeComponent();
			this._dataSource = dataSource;

			// The prompt and the fields below are guarded against null connection properties.
			if ((this._dataSource.CurrentConnectionProperties != null) && (!String.IsNullOrEmpty(dataSource.CurrentConnectionProperties.Prompt))) {
				this.textPrompt.Text = dataSource.CurrentConnectionProperties.Prompt;
			}

			// When there are no connection properties, the fields keep their XAML defaults.
			if (this._dataSource.CurrentConnectionProperties != null) {
				this.textboxUserName.Text = dataSource.CurrentConnectionProperties.ConnectionStringHelper.UserName;
				this.textboxPassword.Password = dataSource.CurrentConnectionProperties.ConnectionStringHelper.Password;
				this.cboxIntegratedSecurity.IsChecked = dataSource.CurrentConnectionProperties.IntegratedSecurity;
			}
		}

		/// <summary>
		/// An empty user name or password box leaves the stored value unchanged, so clearing a
		/// field here never clears a stored credential. Integrated security, by contrast, is always
		/// written back.
		/// </summary>
		internal void OKAction() {
			if (!string.IsNullOrEmpty(this.textboxUserName.Text)) {
				this._dataSource.CurrentConnectionProperties.ConnectionStringHelper.UserName = this.textboxUserName.Text;
			}
			if (!string.IsNullOrEmpty(this.textboxPassword.Password)) {
				this._dataSource.CurrentConnectionProperties.ConnectionStringHelper.Password = this.textboxPassword.Password;
			}
			this._dataSource.CurrentConnectionProperties.IntegratedSecurity = this.cboxIntegratedSecurity.IsChecked.Value;
		}
	}
}
