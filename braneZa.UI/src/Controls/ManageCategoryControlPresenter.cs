/*
 * Lets the user check and uncheck categories for a report item in a modal dialog, returning the
 * checked names as a string array. The constructor loads every category known to the browse engine
 * as unchecked, then checks the report item's own categories, adding any not found. The add button
 * and Return in the new-category box add a checked name; Space in the list toggles the selection;
 * Return elsewhere raises OKActionExecuted. OKAction collects the checked names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using TorriRa.BusinessLayer.Repository;
using TorriRa.Common;
using TorriRa.UI.Templates;
using SDK = TorriRa.BusinessLayer.SDK;

namespace TorriRa.UI.Controls
{
	class ManageCategoryControlPresenter : IModalDialogPresenter, INotifyOkActionExecuted
	{
		private readonly ManageCategoryControl _ctrl = new ManageCategoryControl();
		private readonly AvailableCategories _availableCategories;
		private string[] _returnObject;

		public event KeyEventHandler OKActionExecuted;

		public ManageCategoryControlPresenter(string[] reportItemCategories)
		{
			IBrowseEngine browseEngine = SDK.GetBrowseEngine();
			Guid appId = SDK.GetInstance().Identifier;

			// Fetches all Category values unfiltered for the current application's identifier.
			var allCategories = browseEngine.CreateBrowseNode(appId, null, browseEngine.BrowsableFields["Category"], BrowseType.completeString, DBBrowseValues.Unfiltered);
			_availableCategories = new AvailableCategories(allCategories.Values, reportItemCategories);

			_ctrl.CategoryList.ItemsSource = _availableCategories.Items;
			_ctrl.AddButton.Click += new RoutedEventHandler(OnAddButtonClick);
			_ctrl.NewCategoryTextBox.PreviewKeyDown += new KeyEventHandler(ValidateKey);
			_ctrl.CategoryList.PreviewKeyDown += new KeyEventHandler(ToggleItem);
			_ctrl.KeyDown += new KeyEventHandler(HandleKeyDown);
		}

		private void OnAddButtonClick(object sender, RoutedEventArgs e)
		{
			// Blank or space-only input adds nothing, but the box is cleared and refocused either
			// way.
			if (!_ctrl.NewCategoryTextBox.Text.Trim().Equals(string.Empty))
			{
				_availableCategories.AddNoDuplicateKey(_ctrl.NewCategoryTextBox.Text.Trim(), true);
			}
			_ctrl.NewCategoryTextBox.Text = string.Empty;
			_ctrl.NewCategoryTextBox.Focus();
		}

		private void ValidateKey(object sender, RoutedEventArgs e)
		{
			KeyEventArgs args = (e as KeyEventArgs);
			if (args != null)
			{
				// we don't want comma as a valid character
				if (args.Key == Key.OemComma)
					e.Handled = true;
				else if (args.Key == Key.Return)
				{
					// Marking the preview event handled also stops the bubbling KeyDown, so this
					// Return adds a category instead of reaching HandleKeyDown.
					OnAddButtonClick(sender, e);
					e.Handled = true;
				}
			}
		}

		private void ToggleItem(object sender, RoutedEventArgs e)
		{
			KeyEventArgs args = (e as KeyEventArgs);
			if (args != null && args.Key == Key.Space)
			{
				// Handled so the list's own Space handling does not run.
				e.Handled = true;
				// at this point we don't expected the sender to be anything but listview
				ListView list = sender as ListView;
				if (list != null && list.SelectedItems != null && list.SelectedItems.Count > 0)
				{
					// If any selected item is unchecked, all selected become checked; only when
					// all are checked are they unchecked. For example, one checked and one
					// unchecked both end checked, and two checked both end unchecked.
					bool newState = false;
					foreach (AvailableCategory item in list.SelectedItems)
					{
						if (!item.IsInReportItem)
						{
							newState = true;
							break;
						}
					}
					// user may have selected multiple items so we need to alter all of them
					foreach (AvailableCategory item in list.SelectedItems)
					{
						// Skips items already in the target state, since the setter raises
						// PropertyChanged even for an unchanged value.
						if (item.IsInReportItem != newState)
						{
							item.IsInReportItem = newState;
						}
					}
				}
			}
		}

		private void HandleKeyDown(object sender, KeyEventArgs e)
		{
			// Return is ignored here while the new-category box or the add button has focus.
			if (e.Key == Key.Return && OKActionExecuted != null && !_ctrl._newCategoryTextBox.IsFocused && !_ctrl._addButton.IsFocused)
				OKActionExecuted(sender, e);
		}

		public void SetFocusToCategoryTextBox()
		{
			_ctrl.NewCategoryTextBox.Focus();
		}

		public BindingBase GetDialogTitleBinding()
		{
			return new Binding { Source = CommonResources.GetString("UIControl.ManageCategoryControl.Title") };
		}

		public bool IsReturning { get { return true; } }
		public object ObjectToBeReturned { get { return _returnObject; } }
		public FrameworkElement View { get { return _ctrl; } }

		public bool OKAction()
		{
			// Names are returned in list order; with nothing checked the array is empty, not null.
			_returnObject = _availableCategories.GetArrayOfCheckedValue();
			return true;
		}

		public void TryFocus() { }

		private class AvailableCategories
		{
			#region Fields
			private ObservableCollection<AvailableCategory> _collection;
			#endregion

			#region Construction
			public AvailableCategories(IBrowseValueCollection listOfAllCategory, string[] reportItemCategories)
			{
				_collection = new ObservableCollection<AvailableCategory>();
				if (listOfAllCategory != null)
				{
					foreach (KeyValuePair<string, bool> all in listOfAllCategory)
					{
						// Full-list names are trimmed and start unchecked; blank report item
						// entries are skipped below.
						_collection.Add(new AvailableCategory(all.Key.Trim(), false));
					}
				}
				if (reportItemCategories != null)
				{
					foreach (string item in reportItemCategories)
					{
						if (!item.Trim().Equals(string.Empty))
							AddNoDuplicateKey(item.Trim(), true);
					}
				}
			}
			#endregion

			/// <summary>
			/// Matches names after trimming with case-sensitive Equals; a match only has its check
			/// state overwritten, so at most one new entry is added per call.
			/// </summary>
			public void AddNoDuplicateKey(string key, bool isChecked)
			{
				key = key.Trim();
				foreach (AvailableCategory item in _collection)
				{
					if (item.CategoryName.Equals(key))
					{
						item.IsInReportItem = isChecked;
						return;
					}
				}
				_collection.Add(new AvailableCategory(key, isChecked));
			}

			public string[] GetArrayOfCheckedValue()
			{
				ArrayList arrayList = new ArrayList();
				foreach (AvailableCategory item in _collection)
				{
					if (item.IsInReportItem)
					{
						arrayList.Add(item.CategoryName);
					}
				}
				return arrayList.ToArray(typeof(string)) as string[];
			}

			public ObservableCollection<AvailableCategory> Items
			{
				get
				{
					return _collection;
				}
			}
		}

		/// <summary>
		/// Row model for the list; only IsInReportItem changes after construction, and it raises
		/// PropertyChanged so bindings to it update.
		/// </summary>
		private class AvailableCategory : INotifyPropertyChanged
		{
			#region Fields
			private string _categoryName;
			private bool _isInReportItem;
			#endregion

			#region INotifyPropertyChanged Members
			public event PropertyChangedEventHandler PropertyChanged;
			#endregion

			#region Construction
			public AvailableCategory(string categoryName, bool isInReportItem)
			{
				_categoryName = categoryName;
				_isInReportItem = isInReportItem;
			}
			#endregion

			#region Properties
			public string CategoryName
			{
				get { return _categoryName; }
			}

			public bool IsInReportItem
			{
				get
				{
					return _isInReportItem;
				}

				set
				{
					_isInReportItem = value;
					NotifyPropertyChanged("IsInReportItem");
				}
			}
			#endregion

			#region Methods
			private void NotifyPropertyChanged(string info)
			{
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
			#endregion
		}
	}
}
