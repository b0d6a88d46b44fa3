/*
 * Chooses a combo box item template by whether the dependency wrapper has alternate elements,
 * looking up either template as a resource from the container.
 */
using System;
using System.Windows.Controls;

namespace TorriRa.UI.Controls
{
	public class DatasetDependenciesComboBoxDataTemplateSelector
		: DataTemplateSelector
	{
		public override System.Windows.DataTemplate SelectTemplate(Object item, System.Windows.DependencyObject container)
		{
			// Any item that is not a DependencyUIWrapper makes this cast throw.
			DependencyUIWrapper dependency = (DependencyUIWrapper)item;
			if (dependency.HasAlternateElements)
			{
				return (System.Windows.DataTemplate)((System.Windows.FrameworkElement)container).FindResource("DatasetDependenciesComboTemplate");
			}
			return (System.Windows.DataTemplate)((System.Windows.FrameworkElement)container).FindResource("DatasetNoDependenciesComboTemplate");
		}
	}
}
