using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;

using TorriRa.BusinessLayer.Report;
using TorriRa.UI.Controls.Primatives;
using TorriRa.UI.Templates;
using TorriRa.Common;

namespace TorriRa.UI.Controls
{

	/// <summary>
	/// Modal dialog presenter for choosing a data source type; the list is fixed to a custom
	/// provider and an OLE DB provider.
	/// </summary>
	public class DataSourceTypeBrowserControlPresenter
		: GenericBrowserControlPresenter<DataSourceProvider>, IModalDialogPresenter, INotifyOkActionExecuted
	{

		#region Events
		public event KeyEventHandler OKActionExecuted;
		#endregion


		#region Constructor(s)
		public DataSourceTypeBrowserControlPresenter() : this(new DataSourceTypeBrowserControl())
		{
		}

		/// <param name="view">View which will be presented.</param>
		public DataSourceTypeBrowserControlPresenter(IGenericBrowserControl<DataSourceProvider> view)
			: base(view)
		{
			List<DataSourceProvider> dataSrcs = new List<DataSourceProvider>();
			// List order sets display order and the index seen through SelectedBrowserItemIndex.
			dataSrcs.Add(new DataSourceProvider(DataProviderType.SQL));
			dataSrcs.Add(new DataSourceProvider(DataProviderType.OLEDB, Constants.OracleOleDBProviderName));
			BrowserItemsSource = dataSrcs;

			// View is non-null here because the base constructor rejects a null view.
			View.KeyDown += new KeyEventHandler(HandleKeyDown);
		}
		#endregion


		#region Private Method(s)
		private void HandleKeyDown(object sender, KeyEventArgs e)
		{
			// Accelerated 'OK' keyboard Action...
			if (e.Key == Key.Return && OKActionExecuted != null)
				OKActionExecuted(sender, e);
		}
		#endregion


		#region IModalDialogPresenter Impl
		/// <summary>
		/// Gets binding, if any, for containing dialog title.
		/// </summary>
		/// <returns>Binding for containing dialog title.</returns>
		public BindingBase GetDialogTitleBinding()
		{
			return new Binding() { Source = CommonResources.GetString("Designer.Controls.DataSourceTypeBrowserControlPresenter.Title") };
		}


		/// <summary>
		/// Indicates whether presenter returned due to a successful result (user satisfied). 
		/// Typically a dialog box would have an OK button and a Cancel button. If OK is pressed by 
		/// the user this property would return true.
		/// </summary>
		public bool IsReturning
		{
			// Success is tied to having a selection, so closing without one reports no result.
			get { return HasSelectedBrowserItem; }
		}


		/// <summary>
		/// Dependent on successful result, presenter may return an object to caller.
		/// </summary>
		public object ObjectToBeReturned
		{
			// Returns null rather than throwing when nothing is selected.
			get { return (HasSelectedBrowserItem == false) ? null : SelectedBrowserItem; }
		}


		/// <summary>
		/// Called to execute "OK" action.
		/// Only execute OK action if an item is selected...
		/// </summary>
		public bool OKAction()
		{
			// Returning false tells the caller not to accept the dialog while no item is selected.
			return HasSelectedBrowserItem;
		}


		/// <summary>
		/// Called to give keyboard focus to the presented view.
		/// </summary>
		public void TryFocus()
		{
		}
		#endregion
	}
}
