namespace TorriRa.UI.Controls {
	using System.Collections.ObjectModel;
	using System.Windows.Controls;
	using BusinessLayer.Report;
	using RDL;

	/// <summary>
	/// Describes an interface to manage tree based browsing for objects in a report, such as datasources and datasets.
	/// </summary>
	public interface IReportElementBrowserControl {
		/// <summary>
		/// Fired when the selection changes on the managed tree/selection control
		/// </summary>
		event SelectionChangedEventHandler ReportElementSelectionChanged;

		/// <summary>
		/// Gets the ItemsSource.  This interface makes it such that it's easy to bind to the object via ObservableCollection.  Effectively this is readonly, but consumers can alter the individual items in the collection
		/// (subject to whatever else they wish to do with them) - the interface forbids assignment to the attribute itself.
		/// </summary>
		ObservableCollection<IIdentifiable> ReportElementItemsSource { get; }

		/// <summary>
		/// Gets/sets the item in <see cref="ReportElementItemsSource"/> that is selected.
		/// </summary>
		IIdentifiable SelectedReportElement { get; set; }
	}
}
