namespace TorriRa.UI.Controls {
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Windows;
	using System.Windows.Controls.Primitives;
	using ICommand				= System.Windows.Input.ICommand;
	using RoutedEventArgs		= System.Windows.RoutedEventArgs;
	using ExecutedRoutedEventArgs		= System.Windows.Input.ExecutedRoutedEventArgs;
	using ExecutedRoutedEventHandler	= System.Windows.Input.ExecutedRoutedEventHandler;
	using CanExecuteRoutedEventArgs		= System.Windows.Input.CanExecuteRoutedEventArgs;

	using TorriRa.BusinessLayer;
	using TorriRa.BusinessLayer.Report;
	using TorriRa.BusinessLayer.Repository;
	using TorriRa.Logging;
	using BusRepository		= TorriRa.BusinessLayer.Repository;	// just a short form to use the busines common repository
	using TorriRa.RDL;
	using TorriRa.UI.InteractionLogic;
	using System.Linq;
	using System.Security.Policy;
	using TorriRa.Sdk;
	using TorriRa.Sdk.Commands;

	#region Delegates - prompt control event handlers
	/// <summary>
	/// Describes a method to call from the <see cref="IDependenciesImportPromptControl"/> for the <see name="OptionSelected"/> event.
	/// </summary>
	public delegate void DependenciesImportPromptControlEventHandler( IDependenciesImportPromptControl sender, DependenciesImportPromptControlPresenter.ResultType selectedOption );
	#endregion Delegates - prompt control event handlers

	#region Dependencies Matching Control interface and depedencies matching control implementation
	/// <summary>
	/// Defines the needed interface for controlling the display of the dependencies matching control, which presents the user with a list of dependencies so that they can be matched up with existing dependencies to allow importation to proceed.
	/// </summary>
	public interface IDependenciesMatchingControl {
		/// <summary>
		/// Provides read/write capabilities for the ItemsSource - the list of items that will be bound to in code here - defines the list of known dependencies - which will not be changed - for the matching UI.
		/// </summary>
		System.Collections.IEnumerable DependenciesItemsSource { get; set; }

		/// <summary>
		/// Gets/sets the groupbox title associated with the control - a helper/information text that will allow the user to know what the unknown list is and what the known list is.
		/// </summary>
		string GroupBoxTitle { set; }

		/// <summary>
		/// Sets the name of the column as it appears in the header for the column.
		/// </summary>
		string GridColumnNameHeader {set; }

		/// <summary>
		/// Closes the control thus closing the dependencies matching UI.
		/// </summary>
		void Close();
	}
	#endregion Dependencies Matching Control interface and depedencies matching control implementation

	#region Import prompting interface and prompting control implementation
	/// <summary>
	/// Defines a dependencies import prompting UI
	/// </summary>
	public interface IDependenciesImportPromptControl {
		#region Events for abstracted interface
		/// <summary>
		/// For clients of the interface - link up to this method to a method on your code that will handle selection being made in the prompting UI.
		/// </summary>
		event DependenciesImportPromptControlEventHandler OptionSelected;
		#endregion Events for abstracted interface

		/// <summary>
		/// Gets/sets whether the current results of the control (based on when the user chooses a selection) should be persisted for the rest of the dependency imports this session.
		/// </summary>
		bool IsSettingDefault { get; set; }

		/// <summary>
		/// Sets the text such that a user can see what the file is that we need a dependency opinion on.
		/// </summary>
		string DependenciesDescriptionText { set; }
	}
	#endregion Import prompting interface and prompting control implementation
}
