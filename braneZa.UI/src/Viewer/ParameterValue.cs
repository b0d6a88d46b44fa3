/*
 * Holds a label paired with a value of any type, both settable through the constructor or through
 * properties.
 */
namespace TorriRa.UI.Viewer
{
    public class ParameterValue
    {
        private string _label;
        private object _value;
        /// <summary>
        /// Stores both arguments as given, with no null or type checks.
        /// </summary>
        public ParameterValue(string Label, object Value)
        {
            _label = Label;
            _value = Value;
        }
        /// <summary>
        /// Both fields start as empty strings, so Value holds a string rather than null until it is
        /// set.
        /// </summary>
        public ParameterValue()
        {
            _label = "";
            _value = "";
        }
        public string Label
        {
            get
            {
                return _label;
            }
            set
            {
                _label = value;
            }
        }
        public object Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }
    }
}
