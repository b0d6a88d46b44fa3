using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.UI.Controls {
    using System;
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;
    using ICommand				= System.Windows.Input.ICommand;
    using CommandBinding		= System.Windows.Input.CommandBinding;
    using CanExecuteRoutedEventArgs		= System.Windows.Input.CanExecuteRoutedEventArgs;
    using ExecutedRoutedEventHandler	= System.Windows.Input.ExecutedRoutedEventHandler;

	/// <summary>
	/// Defines the needed interface for controls wishing to serve as a datasource chooser.  In all cases, the presentation layer proper will need to setup the list and/or respond to events (which will be fewer events than
	/// many other interfaces associated with datasources - the design/research control for instance (whose functionality is largely superceded by DataSrcChoosingControl)
	/// </summary>
	public interface IDataSrcChoosingControl {
		/// <summary>
		/// Raised when the user asks to create a new datasource instead of picking an existing one.
		/// </summary>
		event EventHandler CreateNewDataSource;
		/// <summary>
		/// Raised when the user asks to browse the library for a datasource.
		/// </summary>
		event EventHandler BrowseDataSourcesInLibrary;

		/// <summary>
		/// Raised when the chosen datasource changes.
		/// </summary>
		event SelectionChangedEventHandler DataSrcSelectionChanged;

		/// <summary>
		/// The chooser we provide is a FE and the design surface will need to add the chooser as well.  This method (which is forwarded from the interface itself since safe casting is not possible)
		/// will provide that interface.
		/// </summary>
		Control ThisObjAsControl { get; }

		/// <summary>
		/// The datasources offered for choosing; SelectedDataSource is expected to be one of them.
		/// </summary>
		IEnumerable AvailableDataSources { get; set; }
		DataSource	SelectedDataSource { get; set; }
	}
}
