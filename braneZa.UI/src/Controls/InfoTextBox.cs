using System.Windows.Controls;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// The library browser's search box. It is a plain text box; the browser selects its text on
    /// focus and searches on Return.
    /// </summary>
    public class InfoTextBox : TextBox
    {
    }
}
