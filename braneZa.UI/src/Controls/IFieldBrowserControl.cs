namespace TorriRa.UI.Controls {
	using System;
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
	using System.Security.Policy;
	using TorriRa.Sdk.Commands;
	using Visibility = System.Windows.Visibility;

	/// <summary>
	/// Defines the needed interface for the Field Browser Control.
	/// </summary>
	public interface IFieldBrowserControl {
		/// <summary>
		/// Forwarded operation to the binding operations performed on the type held in the control.
		/// </summary>
		FieldsCollection FieldsTreeViewDataSource { get; set; }

		/// <summary>
		/// Returns the visibility properties of the control.
		/// </summary>
		Visibility Visibility { get; }

		/// <summary>
		/// Closes/hides the control.
		/// </summary>
		void Close();

		/// <summary>
		/// Called when the PropertyCollaborationContext signals that the add calculated field command has been executed through the private implementation.  Indirectly subscribe through this event. 
		/// </summary>
		event EventHandler AddCalculatedFieldCommandExecuted;

		/// <summary>
		/// Called when the PropertyCollaborationContext signals that the add parameter command has been executed through the private implementation.  Indirectly subscribe through this event. 
		/// </summary>
		event EventHandler AddParameterCommandExecuted;

		/// <summary>
		/// Called when the PropertyCollaborationContext signals that the delete parameter command has been executed through the private implementation.  Indirectly subscribe through this event. 
		/// </summary>
		event EventHandler DeleteParameterCommandExecuted;

		/// <summary>
		/// Called when the PropertyCollaborationContext signals that the edit parameter command has been executed through the private implementation.  Indirectly subscribe through this event. 
		/// </summary>
		event EventHandler EditParameterCommandExecuted;
	}
}
