using System.Windows;
using System.Windows.Controls;

namespace TorriRa.UI.Controls
{
	/// <summary>
	/// This class chooses the appropriate data template for the report items in the
	/// left pane of the Expression Editor.
	/// </summary>
	public class ExpressionEditorDataTemplateSelector : DataTemplateSelector
	{
		/// <summary>
		/// Only DataSet, Field and ReportParameter objects get "ItemTemplate". For anything else,
		/// including null, it returns null so the default template is used. FindResource throws if
		/// the key cannot be resolved from container.
		/// </summary>
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (item != null && (item is RDL.DataSet || item is RDL.Field || item is RDL.ReportParameter))
				return (DataTemplate)((FrameworkElement)container).FindResource("ItemTemplate");
			else
				return null;
		}
	}
}
