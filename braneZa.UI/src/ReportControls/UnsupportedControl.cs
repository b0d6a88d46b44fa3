namespace TorriRa.UI.ReportControls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using TorriRa.RDL;

    /// <summary>
    /// Placeholder drawn for a report item the designer cannot edit (subreport, custom item): a
    /// framed message at the item's place and size. It takes no part in selection.
    /// </summary>
    public class UnsupportedControl : Border
    {
        private readonly ReportItem _rdlReportItem;

        static UnsupportedControl()
        {
            ReportItemHelper.UpdateFrameworkPropertyMetadata(ReportItemHelper.TopProperty,
                typeof(UnsupportedControl), new FrameworkPropertyMetadata(ReportItemHelper.UpdateTopHandler<UnsupportedControl>));
            ReportItemHelper.UpdateFrameworkPropertyMetadata(ReportItemHelper.LeftProperty,
                typeof(UnsupportedControl), new FrameworkPropertyMetadata(ReportItemHelper.UpdateLeftHandler<UnsupportedControl>));
        }

        public UnsupportedControl(ReportItem item, string message)
        {
            _rdlReportItem = item;

            BorderBrush = Brushes.Gray;
            BorderThickness = new Thickness(1);
            Background = Brushes.WhiteSmoke;
            Child = new TextBlock
            {
                Text = message,
                Foreground = Brushes.Gray,
                TextWrapping = TextWrapping.Wrap,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };

            DataContext = _rdlReportItem;
            ReportItemHelper.AddReportItemBindings(_rdlReportItem, this);
        }

        public ReportItem RdlReportItem
        {
            get { return _rdlReportItem; }
        }
    }
}
