/*
 * Chooses Visible or Collapsed for a grid element from a multi-binding of a bool, an int and a
 * bool, with the converter parameter picking the rule: "SingleValue", "MultiValue" or
 * "ShowBlankChoice". Any other case yields Collapsed.
 */
using System;
using System.Web;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Controls.Primitives;

namespace TorriRa.UI.Controls
{
	public class VisibilityMultiValueConverter : IMultiValueConverter
	{
		public static readonly VisibilityMultiValueConverter Instance = new VisibilityMultiValueConverter();

		public object Convert(
			object[] values,
			Type targetType,
			object parameter,
			CultureInfo culture)
		{
			Visibility visibility = Visibility.Collapsed;

			bool ShowBlankValue = (bool)values[0];
			int dataType = (int)values[1];
	
			if (dataType == 0 && parameter.ToString().Equals("SingleValue"))
			{
				// For dataType 0, SingleValue hides the element only when values[2] and
				// ShowBlankValue are both true.
				if ((!(bool)values[2]) || ((bool)values[2] && !ShowBlankValue))
				{
					visibility = Visibility.Visible;
				}
			}
			else if (ShowBlankValue && dataType == 0 && parameter.ToString().Equals("MultiValue"))
			{
				if ((bool)values[2])
				{
					visibility = Visibility.Visible;
				}
			}
			else if (ShowBlankValue && dataType == 4 && parameter.ToString().Equals("ShowBlankChoice"))
			{
				visibility = Visibility.Visible;
			}

			return visibility;
		}

		/// <summary>
		/// Only one-way binding is supported; this always throws.
		/// </summary>
		public object[] ConvertBack(
			object value,
			Type[] targetTypes,
			object parameter,
			System.Globalization.CultureInfo culture)
		{
			throw new Exception("The method or operation is not implemented.");
		}
	}
}
