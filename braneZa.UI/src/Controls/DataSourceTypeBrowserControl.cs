/*
 * A WPF user control that puts a bold title and a subtitle above an ObjectBrowserControlBase
 * listing DataSourceProvider items. It exposes that inner browser through the generic browser
 * interface. The items source, selection and selection index all pass straight through to the
 * inner browser, and its selection-change events are raised again with this control as sender. The
 * constructor builds a two-row grid: a fixed header row with the text and a separator, and a star
 * row for the browser. It then sizes the outer control from the inner browser's size before
 * clearing that size.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

using TorriRa.BusinessLayer.Report;
using TorriRa.Common;
using TorriRa.UI.Appearance;

namespace TorriRa.UI.Controls
{
	public class DataSourceTypeBrowserControl
		: UserControl, Primatives.IGenericBrowserControl<DataSourceProvider>
	{

		#region Private Variable(s)
		/// <summary>
		/// Holds all item and selection state; the accessors below only delegate to it, so it must
		/// be created in the constructor before any of them is used.
		/// </summary>
		private ObjectBrowserControlBase<DataSourceProvider> _dataSrcBrowserCtrl;
		#endregion


		#region Events
		/// <summary>
		/// Raised from the inner browser's handler with this control, not the inner browser, as
		/// sender.
		/// </summary>
		public event SelectionChangedEventHandler BrowserItemSelectionChanged;
		#endregion


		#region Public Accessor(s)
		/// <summary>
		/// Returns the control itself so callers that only hold the interface can place it in a
		/// visual tree.
		/// </summary>
		public FrameworkElement ViewAsFrameworkElement
		{
			get { return this; }
		}

		public IEnumerable<DataSourceProvider> BrowserItemsSource
		{
			get { return _dataSrcBrowserCtrl.BrowserItemsSource; }
			set { _dataSrcBrowserCtrl.BrowserItemsSource = value; }
		}

		public DataSourceProvider SelectedBrowserItem
		{
			get { return _dataSrcBrowserCtrl.SelectedBrowserItem; }
			set { _dataSrcBrowserCtrl.SelectedBrowserItem = value; }
		}

		public int SelectedBrowserItemIndex
		{
			get { return _dataSrcBrowserCtrl.SelectedBrowserItemIndex; }
			set { _dataSrcBrowserCtrl.SelectedBrowserItemIndex = value; }
		}
		#endregion


		#region Constructor(s)
		public DataSourceTypeBrowserControl()
			: base()
		{
			// The inner browser is given the icon template for data source providers and a label
			// read from resources.
			_dataSrcBrowserCtrl = new ObjectBrowserControlBase<DataSourceProvider>(
				DataTemplates.IconTemplateForDataSourceProvider,
				CommonResources.GetString("Designer.DataSourceType"));

			_dataSrcBrowserCtrl.HorizontalAlignment		= HorizontalAlignment.Stretch;
			_dataSrcBrowserCtrl.VerticalAlignment		= VerticalAlignment.Stretch;
			_dataSrcBrowserCtrl.HorizontalContentAlignment = HorizontalAlignment.Stretch;
			_dataSrcBrowserCtrl.VerticalContentAlignment = VerticalAlignment.Stretch;
			// Without this subscription, selection changes in the inner browser would never reach
			// this control's subscribers.
			_dataSrcBrowserCtrl.BrowserItemSelectionChanged += new SelectionChangedEventHandler(_dataSrcBrowserCtrl_BrowserItemSelectionChanged);

			// Row 1 is the star-sized row, so the browser takes whatever height is left below the
			// header.
			Grid.SetRow(_dataSrcBrowserCtrl, 1);
			Grid.SetColumn(_dataSrcBrowserCtrl, 0);

			TextBlock txtBlckTitle = new TextBlock();
			txtBlckTitle.Text = CommonResources.GetString("Designer.Controls.DataSourceTypeBrowserControlPresenter.Title");
			txtBlckTitle.FontSize = 12;
			txtBlckTitle.FontWeight = FontWeights.Bold;
			txtBlckTitle.HorizontalAlignment = HorizontalAlignment.Stretch;
			txtBlckTitle.VerticalAlignment = VerticalAlignment.Stretch;
			txtBlckTitle.Background = Brushes.White;
			txtBlckTitle.Margin = new Thickness(10, +6, 6, 6);

			TextBlock txtBlck = new TextBlock();
			txtBlck.Text = CommonResources.GetString("Designer.DataSourceTypeTitle");
			txtBlck.FontSize = 11;
			txtBlck.FontWeight = FontWeights.Normal;
			txtBlck.HorizontalAlignment = HorizontalAlignment.Stretch;
			txtBlck.VerticalAlignment = VerticalAlignment.Stretch;
			txtBlck.Background = Brushes.White;
			txtBlck.Margin = new Thickness(30, 0, 6, 6);

			StackPanel panel = new StackPanel();
			panel.HorizontalAlignment = HorizontalAlignment.Stretch;
			panel.VerticalAlignment = VerticalAlignment.Stretch;
			Grid.SetRow(panel, 0);
			Grid.SetColumn(panel, 0);

			panel.Children.Add(txtBlckTitle);
			panel.Children.Add(txtBlck);
			panel.Orientation = Orientation.Vertical;

			// The separator shares row 0 with the header panel and is bottom-aligned, so it draws
			// a line along the header's lower edge.
			Separator sep = new Separator();
			sep.VerticalAlignment = VerticalAlignment.Bottom;
			sep.HorizontalAlignment = HorizontalAlignment.Stretch;
			sep.Margin = new Thickness(0);
			Grid.SetRow(sep, 0);

			Grid gridContent = new Grid();

			// The header row is fixed at 60 device-independent units; the second row gets all
			// remaining space.
			RowDefinition rd = new RowDefinition();
			rd.Height = new GridLength(60);
			gridContent.RowDefinitions.Add(rd);
			rd = new RowDefinition();
			rd.Height = new GridLength(1, GridUnitType.Star);
			gridContent.RowDefinitions.Add(rd);

			gridContent.Children.Add(panel);
			gridContent.Children.Add(sep);
			gridContent.Children.Add(_dataSrcBrowserCtrl);
			gridContent.HorizontalAlignment = HorizontalAlignment.Stretch;
			gridContent.VerticalAlignment = VerticalAlignment.Stretch;

			Content = gridContent;
			VerticalContentAlignment = VerticalAlignment.Stretch;
			HorizontalContentAlignment = HorizontalAlignment.Stretch;

			// Fix sizing isssues with the control.
			Height = _dataSrcBrowserCtrl.Height + 120;
			// The outer size copies the inner browser's preset size, plus 120 in height for the
			// header. For example, an inner height of 300 gives 420, while an unset inner height
			// of NaN stays NaN.
			Width = _dataSrcBrowserCtrl.Width;

			// The inner size is cleared only after it has been read. NaN means Auto, so the
			// browser then stretches to fill its grid cell instead of keeping a fixed size.
			_dataSrcBrowserCtrl.Height = Double.NaN;
			_dataSrcBrowserCtrl.Width = Double.NaN;
		}
		#endregion


		#region Private Method(s)
		/// <summary>
		/// With no subscribers the null check makes this a no-op.
		/// </summary>
		private void _dataSrcBrowserCtrl_BrowserItemSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (BrowserItemSelectionChanged != null)
				BrowserItemSelectionChanged(this, e);
		}
		#endregion
	}
}
