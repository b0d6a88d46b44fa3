/*
 * Dialog for choosing an existing RDL item or report from the repository through a
 * BrowseControlPresenter. The object type sets the title, and it extends a filter string that
 * starts as "RDL.". ChangeTitle must run before the presenter is built, because the presenter
 * receives that filter. OK is enabled only while the list has a selection. OK runs a handler whose
 * result decides whether the dialog closes; the default handler opens a report or adds the item to
 * the report.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using TorriRa.Utils;
using static TorriRa.Sdk.Constants;
using TorriRa.UI.ValueConverters;
using TorriRa.Common;

namespace TorriRa.UI.Controls
{
	/// <summary>
	/// Interaction logic for ReportItemSelectionControl.xaml
	/// </summary>
	public partial class ReportItemSelectionControl : Window
	{
		private UIEngine _engine;
		private BrowseControlPresenter _browseControlPresenter;
		private readonly ReportItemSelectionControlOkHandler _okHandler;
		/// <summary>
		/// Reads the selection through the presenter at the moment it is asked for. Nothing is
		/// cached.
		/// </summary>
		public RepoElement SelectedRepoElement { get { return _browseControlPresenter.SelectedRepoElement; } }

		/// <summary>
		/// Uses DefaultOkHandler, which opens or adds the selected item.
		/// </summary>
		public ReportItemSelectionControl(RdlObjectType type, UIEngine engine)
			: this(type, engine, DefaultOkHandler)
		{
		}
		
		/// <summary>
		/// The field initializer runs before the constructor body, so ChangeTitle appends to
		/// "RDL.". For example, Chart yields "RDL." followed by the Chart resource string.
		/// </summary>
		private readonly System.Text.StringBuilder _filterType = new System.Text.StringBuilder("RDL.");
		public ReportItemSelectionControl(RdlObjectType type, UIEngine engine, ReportItemSelectionControlOkHandler okHandler)
		{
			InitializeComponent();
			_okHandler = okHandler;
			ChangeTitle(type);
			_browseControlPresenter = new BrowseControlPresenter(browserControl, _filterType.ToString());
			Background = new SolidColorBrush(Appearance.Styles.PropertyDialogBox_BackgroundColor);
			_engine = engine;

			// A one-way binding from the list view's SelectedItem, passed through a not-null
			// converter, drives IsEnabled. As a result OK is enabled exactly while an item is
			// selected.
			var bindingSelectedItem = new Binding("SelectedItem");
			bindingSelectedItem.Mode = BindingMode.OneWay;
			bindingSelectedItem.Source = browserControl.RepoElementList;
			bindingSelectedItem.Converter = ValueIsNotNullConverter.Instance;
			btnOk.SetBinding(IsEnabledProperty, bindingSelectedItem);

			this.KeyDown += HandleKeyDown;
			PreviewKeyDown += new KeyEventHandler(HandlePreviewKeyDown);
		}

		private void HandleKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				HandleClose(sender, e);
			}
		}

		private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Return on a focused button is marked handled so it is not processed further as a key
			// press.
			if ((e.Key == Key.Return) && (btnOk.IsFocused || btnCancel.IsFocused))
			{
				e.Handled = true;
			}
		}

		private void HandleOk(object sender, RoutedEventArgs e)
		{
			// A null handler always closes the dialog. A handler that returns false keeps it open,
			// for example so the user can choose again.
			if (_okHandler == null || _okHandler(this))
			{
				Close();
			}
		}

		private void HandleClose(object sender, RoutedEventArgs e)
		{
			Close();
		}
		
		private void ChangeTitle( RdlObjectType type)
		{
			// This "add an existing" prefix is the default. The DataSet, DataSource, Report and
			// SelectableParameter cases replace it. A type with no case keeps this prefix, adds an
			// empty part, and filters on "RDL." alone.
			var titleBuilder = new System.Text.StringBuilder(CommonResources.GetString("UIControl.ReportItemSelectionControl.AddAnExisting"));
			var titleAddedPart = string.Empty;
			var titleDisplayPart = string.Empty;

			switch (type)
			{
				case RdlObjectType.Chart:
					titleAddedPart = CommonResources.GetString("UIControl.ReportItemSelectionControl.RdlObject.Chart");
					break;
				case RdlObjectType.DataSet:
					titleBuilder = new System.Text.StringBuilder(CommonResources.GetString("UIControl.ReportItemSelectionControl.AddAnExisting"));
					titleAddedPart = CommonResources.GetString("UIControl.ReportItemSelectionControl.RdlObject.DataSet");
					titleDisplayPart = CommonResources.GetString("UIControl.ReportItemSelectionControl.RdlObject.DataSetDisplay");
					break;
				case RdlObjectType.DataSource:
					titleBuilder = new System.Text.StringBuilder(CommonResources.GetString("UIControl.ReportItemSelectionControl.AddAnExisting"));
					titleAddedPart = CommonResources.GetString("UIControl.ReportItemSelectionControl.RdlObject.DataSource");
					titleDisplayPart = CommonResources.GetString("UIControl.ReportItemSelectionControl.RdlObject.DataSourceDisplay");
					break;
				case RdlObjectType.EmbeddedImage:
					titleAddedPart = CommonResources.GetString("UIControl.ReportItemSelectionControl.RdlObject.EmbeddedImage");
					break;
				case RdlObjectType.Line:
					titleAddedPart = CommonResources.GetString("UIControl.ReportItemSelectionControl.RdlObject.Line");
					break;
				case RdlObjectType.List:
					titleAddedPart = CommonResources.GetString("UIControl.ReportItemSelectionControl.RdlObject.List");
					break;
				case RdlObjectType.Matrix:
					titleAddedPart = CommonResources.GetString("UIControl.ReportItemSelectionControl.RdlObject.Matrix");
					break;
				case RdlObjectType.Report:
					titleBuilder = new System.Text.StringBuilder(CommonResources.GetString("UIControl.ReportItemSelectionControl.OpenAnExisting"));
					titleAddedPart = CommonResources.GetString("UIControl.ReportItemSelectionControl.Report");
					// Only reports also relabel the OK button to Open.
					btnOk.Content = CommonResources.GetString("UIControl.ReportItemSelectionControl.Open");
					break;
				case RdlObjectType.SelectableParameter:
					titleBuilder = new System.Text.StringBuilder(CommonResources.GetString("UIControl.ReportItemSelectionControl.AddExistingParameter"));
					titleAddedPart = CommonResources.GetString("UIControl.ReportItemSelectionControl.RdlObject.Parameter");
					break;
				case RdlObjectType.Rectangle:
					titleAddedPart = CommonResources.GetString("UIControl.ReportItemSelectionControl.RdlObject.Rectangle");
					break;
				case RdlObjectType.Table:
					titleAddedPart = CommonResources.GetString("UIControl.ReportItemSelectionControl.RdlObject.Table");
					break;
				case RdlObjectType.TextBox:
					titleAddedPart = CommonResources.GetString("UIControl.ReportItemSelectionControl.RdlObject.Textbox");
					break;
			}

			// For parameters the title is the prefix alone, but the parameter part is still added
			// to the filter.
			if (type != RdlObjectType.SelectableParameter)
			{
				// DataSet and DataSource show their display text in the title, while the filter
				// still uses the added part.
				titleBuilder.Append(string.IsNullOrEmpty(titleDisplayPart) ? titleAddedPart : titleDisplayPart);
			}
			_filterType.Append(titleAddedPart);
			Title = titleBuilder.ToString();
		}

		/// <summary>
		/// Chooses open or add by comparing the filter with "RDL.Report". It always returns true,
		/// so the dialog always closes.
		/// </summary>
		private static bool DefaultOkHandler(ReportItemSelectionControl sender)
		{
			if (sender._filterType.ToString().Equals("RDL.Report"))
			{
				sender._browseControlPresenter.OpenReport();
			}
			else
			{
				sender._browseControlPresenter.AddRepoRdlItemToReport();
			}
			return true;
		}

		/// <summary>
		/// Return true to close the dialog, false to keep it open.
		/// </summary>
		public delegate bool ReportItemSelectionControlOkHandler(ReportItemSelectionControl sender);
	}
}
