/*
 * Shows one row per ParameterValuePair, bound through DataContext. The template selector gives
 * Boolean parameters a boolean template, every other DbType a string template, and items that are
 * not pairs no template.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Data.Common;
using System.Data;

namespace TorriRa.UI.Controls
{
    public partial class StoredProcedureParameterPromptControl : UserControl
    {

        internal StoredProcedureParameterPromptControl(List<ParameterValuePair> parametersList)
        {
            InitializeComponent();

            // XAML bindings resolve against this list, so the rows edit the same pair objects the
            // presenter holds.
            this.DataContext = parametersList;

        }
    }

    public class ParameterValueTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ParameterValuePair inputParm = item as ParameterValuePair;
            
            if (inputParm == null)
            {
                return null;
            }

            string templateName = "StringParameterValueTemplate";
            if (inputParm.Parameter.DbType == DbType.Boolean)
            {
                templateName = "BooleanParameterValueTemplate";
            }
                
            return (DataTemplate)((FrameworkElement)container).
                   FindResource(templateName);
        }
    }

}
