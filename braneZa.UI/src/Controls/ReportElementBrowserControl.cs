/*
 * Shows report elements in the base browser's result list and re-raises its selection changes as
 * ReportElementSelectionChanged. Callers fill the list by changing ReportElementItemsSource,
 * because that observable collection is the list's items source.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using TorriRa.BusinessLayer.Report;
using TorriRa.UI.Appearance;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Object browser that lists report elements
    /// </summary>
    public class ReportElementBrowserControl : ObjectBrowserControlBase,
        IReportElementBrowserControl
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so callers change its contents
        /// rather than the collection itself.
        /// </summary>
        private ObservableCollection<IIdentifiable> _reportElementItemsSource;

        public event SelectionChangedEventHandler ReportElementSelectionChanged;

        public ReportElementBrowserControl()
        {
            _reportElementItemsSource = new ObservableCollection<IIdentifiable>();
            ResultListView.ItemsSource = _reportElementItemsSource;
            ResultListView.SelectionChanged += ResultListView_SelectionChanged;

            ResultListView.ItemTemplate = DataTemplates.IconTemplateForRdlType;
        }

        public ObservableCollection<IIdentifiable> ReportElementItemsSource
        {
            get { return _reportElementItemsSource; }
        }

        public IIdentifiable SelectedReportElement
        {
            // Returns null when nothing is selected; the cast throws if the selected item is not
            // an IIdentifiable.
            get { return (IIdentifiable)ResultListView.SelectedItem; }
            set { ResultListView.SelectedItem = value; }
        }

        private void ResultListView_SelectionChanged(object sender,
            SelectionChangedEventArgs e)
        {
            if (ReportElementSelectionChanged != null)
            {
                ReportElementSelectionChanged(this, e);
            }
        }
    }
}
