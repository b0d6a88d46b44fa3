/*
 * Keeps the constructor's name string and returns it unchanged from the read-only Name property
 * required by ISubItem.
 */
using DravoTec.WinForms;
using System.Windows.Forms;

namespace TorriRa.UI.Controls
{
    public class FieldItem : ISubItem
    {
        private string _name;

        public FieldItem(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }
    }
}
