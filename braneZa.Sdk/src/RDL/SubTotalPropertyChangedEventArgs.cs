/*
 * Extends the standard property-changed event with a Subtotal's old and new values; enabling a
 * subtotal sends null as the old value, and disabling one sends null as the new value.
 */
using System.ComponentModel;

namespace TorriRa.RDL
{
    public class  SubTotalPropertyChangedEventArgs: System.ComponentModel.PropertyChangedEventArgs
    {
        private Subtotal _oldValue;
        private Subtotal _newValue;

        internal SubTotalPropertyChangedEventArgs(string propertyName, Subtotal oldValue, Subtotal newValue)
            :base ( propertyName)
        {
            this._oldValue = oldValue;
            this._newValue = newValue;
        }

        public Subtotal OldValue { 
            get { 
                        return this._oldValue; 
                     } 
        }
        public Subtotal NewValue
        {
            get{return this._newValue;}
        }

    }
}
