using System.Windows;
using System.Windows.Controls;

namespace TorriRa.UI.Controls.Primatives
{
  /// <summary>
  /// Interaction logic for ListStyleTabControl.xaml
  /// </summary>
  public partial class ListStyleTabControl : UserControl
  {
    public ListStyleTabControl()
    {
      // Named parts such as _optionsList stay null until this call loads the XAML.
      InitializeComponent();
    }
  }
}
