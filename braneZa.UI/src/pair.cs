/*
 * Holds two values of any types and raises PropertyChanged when either one is assigned, so bound
 * controls can follow edits to the pair.
 */
namespace TorriRa.UI
{
    using System.ComponentModel;

    //See:
    //http://msdn2.microsoft.com/en-us/library/tyt97sc8(VS.80).aspx
    // class Pair

    // A simple structure that can hold the combination of
    // two objects.

    internal class Pair<T1, T2> : INotifyPropertyChanged
    {

        private T1 _First;
        private T2 _Second;
        /// <summary>
        /// The constructor sets the fields directly, so no notification is raised for the starting
        /// values.
        /// </summary>
        public Pair(T1 first, T2 second)
        {
            _First = first;
            _Second = second;
        }


        public T1 First
        {
            get
            {
                return _First;
            }
            // The event fires on every set, even when the new value equals the old one.
            set
            {
                _First = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("First"));
            }
        }

        public T2 Second
        {
            get
            {
                return _Second;
            }
            set
            {
                _Second = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("Second"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Being protected virtual, it can be overridden by a subclass. It invokes the event only
        /// when a handler is attached, so a set with no subscribers only stores the value.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
             if (PropertyChanged != null) 
             {
                 PropertyChanged(this, e);
             }
        }
    }

}
