#region Using Directives

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

#endregion

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Based on the boolean value this converter will make an authoritative call on the desired value.
    /// </summary>
    public sealed class BooleanConverter : IValueConverter
    {
        /// <summary>
        /// These values are fixed at construction and returned unchanged for each binding, so one
        /// instance can be shared.
        /// </summary>
        readonly object trueValue;     // Value on a true
        readonly object falseValue;     // Value on a false

        /// <summary>
        /// Build and instance of a BooleanConverter
        /// </summary>
        /// <param name="valueForTrue">The Value to return if the value is true</param>
        /// <param name="valueForFalse">The Value to return if the value is false</param>
        internal BooleanConverter(object valueForTrue, object valueForFalse)
        {
            trueValue = valueForTrue;
            falseValue = valueForFalse;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">Unused</param>
        /// <param name="culture">Unused</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The source must be a non-null bool. A null or any other type throws at this cast,
            // and the binding does not fall back to a value.
            bool boolValue = (bool)value;
            
            if (!boolValue)
            {
                return falseValue;
            }
            
            return trueValue;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">Unused</param>
        /// <param name="culture">Unused</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // object.Equals compares boxed values by value, so a boxed Visibility.Visible still
            // matches trueValue even though it is a different box.
            if (object.Equals(value, trueValue))
            {
                return true;
            }
            
            if (object.Equals(value, falseValue))
            {
                return false;
            }
            
            // Values that match neither configured value have no boolean meaning here, so they
            // cause an exception instead of a guess.
            throw new InvalidOperationException();
        }
        
        // This Converter will return a Visibility.Visible on true and Visibility.Collapsed on false
        public static readonly IValueConverter TrueIsVisibleFalseisCollapsedInstance = 
                new BooleanConverter(Visibility.Visible, Visibility.Collapsed);
    }
}
