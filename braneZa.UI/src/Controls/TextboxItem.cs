/*
 * Wraps a single name string fixed at construction and exposes it read-only as Name for ISubItem.
 */
using DravoTec.WinForms;
using System.Windows.Forms;

namespace TorriRa.UI.Controls
{
    public class TextboxItem : ISubItem
    {
        private string _name;

        public TextboxItem(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }
    }
}
