/*
 * A WPF user control that loads its markup and exposes a cell template kept in its own resources.
 */
using System.Windows;
using System.Windows.Controls;

namespace TorriRa.UI.Controls {
  /// <summary>
  /// Interaction logic for TableDetailsControl.xaml
  /// </summary>
  public partial class TableDetailsControl : UserControl {
    public TableDetailsControl() {
      InitializeComponent();
    }

    public DataTemplate TableCellTemplate {
      // Reads only this control's resource dictionary, not inherited ones; a missing key returns
      // null, and a non-template value makes the cast throw.
      get { return (DataTemplate)Resources["TableCellTemplate"]; }
    }
  
  }
}
