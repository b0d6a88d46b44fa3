/*
 * Stores one name, given at construction and never changed afterwards, exposing it as ISubItem's
 * Name; a null name passes through unchecked.
 */
using DravoTec.WinForms;
using System.Windows.Forms;

namespace TorriRa.UI.Controls
{
    public class ParameterItem : ISubItem
    {
        private string _name;

        public ParameterItem(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }
    }

}
