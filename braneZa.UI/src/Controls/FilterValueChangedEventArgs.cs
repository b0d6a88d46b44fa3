/*
 * Routed event data that identifies which filter changed, the position of the changed value within
 * it, and the new value, which is typed as object.
 */
using System;
using System.Windows;

using TorriRa.RDL;

namespace TorriRa.UI.Controls
{
    public class FilterValueChangedEventArgs : RoutedEventArgs
    {
        public readonly Filter Filter;
        public readonly int ValueIndex;
        public readonly Object NewValue;

        /// <summary>
		/// Constructor
		/// </summary>
		public FilterValueChangedEventArgs(RoutedEvent routedEvent, object sender, Filter filter, int valueIndex, Object newValue)
            : base(routedEvent, sender)
		{
			Filter = filter;
            ValueIndex = valueIndex;
            NewValue = newValue;
		}
    }
}
