/*
 * Shows the templates of one add-in on a page of the new-report flow and turns the chosen template
 * into a new report. The constructor wraps each template the add-in returns in a TemplateElement,
 * binds that list to the templates list view and fills in the name and count labels. A second list
 * switches the view between a details layout and a thumbnail layout by swapping item and control
 * templates from the page resources. GetSelectedReport builds a report from the chosen template's
 * RDL, names it with a counter shared by all instances, and reports failures to the user instead
 * of throwing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Sdk = TorriRa.BusinessLayer.SDK;
using RDL   = TorriRa.RDL;
using Common = TorriRa.Common;
using AddInInterface = TorriRa.BusinessLayer.AddIn;
using TorriRa.Logging;


namespace TorriRa.UI.CreateNewReportPages
{
    /// <summary>
    /// Interaction logic for AddInPage.xaml
    /// </summary>
    public partial class AddInPage : Page, INewReportPage
    {
        /// <summary>
        /// Shared by every AddInPage for the life of the process, so report names keep counting up
        /// across pages. With a template named Sales, the first report is Sales1, and a later one
        /// from any page is Sales2.
        /// </summary>
        private static int _GeneratedFromAddInCount = 0;
        private AddInInterface.IAddIn _AddIn = null;
        private IList<TemplateElement> _TemplateElements = null;
        public AddInPage(AddInInterface.IAddIn addIn)
        {
            InitializeComponent();
            _AddIn = addIn;
            _TemplateElements = new List<TemplateElement>();            
            // Templates are read from the add-in once, here, and the bound list is not rebuilt
            // elsewhere on this page.
            foreach (AddInInterface.IAddInTemplate template in _AddIn.GetTemplates())
                _TemplateElements.Add(new TemplateElement(template));
            textBlockAddInName.Text = addIn.Name;
            // The resource string is used as a format pattern, with the template count inserted as
            // text.
            textBlockNumTemplates.Text = String.Format(Common.CommonResources.GetString("Designer.NewReportWindow.AddInPage.NumTemplates"), _TemplateElements.Count.ToString());
            lstViewTemplates.ItemsSource = _TemplateElements;
            SubscribeEventHandlers();
            // Set after SubscribeEventHandlers so the change can reach HandleViewTypeChanged,
            // which applies the thumbnail templates for index 1.
            lstViewTypeOptions.SelectedIndex = 1;
        }

        private void SubscribeEventHandlers()
        {
            lstViewTypeOptions.SelectionChanged += HandleViewTypeChanged;
            lstViewTemplates.SelectionChanged += HandleTemplatesListViewSelectionChanged;
        }

        private void HandleViewTypeChanged(object sender, SelectionChangedEventArgs args)
        {
            // Index 0 selects details and index 1 selects thumbnails. Any other index, such as -1
            // when nothing is selected, leaves the current templates in place. A missing or
            // mistyped resource yields null through as.
            if (lstViewTypeOptions.SelectedIndex == 0)
            {
                lstViewTemplates.ItemTemplate = this.Resources["TemplateElementDetailsTemplate"] as DataTemplate;
                lstViewTemplates.Template = this.Resources["TemplateListDetails"] as ControlTemplate;
            }
            else if (lstViewTypeOptions.SelectedIndex == 1)
            {
                lstViewTemplates.ItemTemplate = this.Resources["TemplateElementThumbnailsTemplate"] as DataTemplate;
                lstViewTemplates.Template = this.Resources["TemplateListThumbnails"] as ControlTemplate;
            }
        }

        private void HandleTemplatesListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
  
        }
        /// <summary>
        /// Returns null when nothing is selected, when the selection is not a TemplateElement, or
        /// when creating the report throws. Only the last case logs the error and shows a message
        /// box.
        /// </summary>
        public RDL.Report GetSelectedReport()
        {
            if (lstViewTemplates.SelectedItem != null)
            {
                TemplateElement elem = lstViewTemplates.SelectedItem as TemplateElement;
                if (elem != null)
                {
                    try
                    {
                        // The counter is pre-incremented before CreateReport runs, so it advances
                        // even if the call throws, and that number is then skipped.
                        return BusinessLayer.SDK.CreateReport(elem.AddInTemplate.RDL, elem.DisplayName + (++_GeneratedFromAddInCount).ToString());
                    }
                    catch(Exception e)
                    {
                        LOGGER.Error("Openning the report failed.", e);
                        string message = String.Format(TorriRa.Common.CommonResources.GetString("Designer.Error.UnableToOpenReport"), e.Message);
                        MessageBoxTools.ShowOKMessage(message, MessageBoxTools.MessageBoxType.Error);
                        return null;
                    }
                }
                else
                    return null;
            }
            return null;
        }

        /// <summary>
        /// The static logger for this class.
        /// </summary>
        private static TorriRa.Logging.ILogger LOGGER = BusinessLayer.SDK.GetLogger(typeof(AddInPage));
    }

}
