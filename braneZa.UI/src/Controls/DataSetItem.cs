/*
 * Holds a name set once in the constructor and read back through Name for ISubItem; null is stored
 * unchecked.
 */
using DravoTec.WinForms;
using System.Windows.Forms;

namespace TorriRa.UI.Controls
{
    public class DataSetItem : ISubItem
    {
        private string _name;

        public DataSetItem(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }
    }
}
