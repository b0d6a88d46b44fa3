using System.Windows.Input;

namespace TorriRa.UI.Controls {
    using System.Windows;
    using System.Windows.Controls;
    using ICommand				= System.Windows.Input.ICommand;
    using CommandBinding		= System.Windows.Input.CommandBinding;
    using CanExecuteRoutedEventArgs		= System.Windows.Input.CanExecuteRoutedEventArgs;
    using ExecutedRoutedEventHandler	= System.Windows.Input.ExecutedRoutedEventHandler;
    using TorriRa.BusinessLayer.Report;

	/// <summary>
	/// This interface, more accurately perhaps the implementations (presently only one other class beside the test class), are the items/item
	/// of the data template that appears in the left hand side of the browse control, which only presently asks for name.  More may be added
	/// later on, but everything for now can be interpolated from a name.
	/// </summary>
	public interface ICategory {
		/// <summary>
		/// The name of the category type we're targeting.  Should be readable and probably a bit of an identifier.
		/// </summary>
        string Name { get; }
	}
}
