/*
 * Keeps a list of table relation wrappers in which each item is told when another item's
 * SelectedOtherTable changes or that item is removed, so sibling wrappers can adjust their table
 * options. Items are subscribed on insert and unsubscribed on remove or clear, and every item
 * property change is forwarded through TableRelationUIWrapperPropertyChanged after siblings are
 * updated. SqlTableComparer compares tables and fields by FullName.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.DataAccess.Sql;
using TorriRa.Common;
using TorriRa.UI.Templates;

namespace TorriRa.UI.Controls.Internals
{
	class TableRelationUIWrappers : ObservableCollection<TableRelationUIWrapper>
	{
		#region Events
		public event PropertyChangedEventHandler TableRelationUIWrapperPropertyChanged;
		#endregion

		#region Constructors
		public TableRelationUIWrappers()
		{ }
		#endregion

		protected override void InsertItem(int index, TableRelationUIWrapper item)
		{
			item.PropertyChanged += new PropertyChangedEventHandler(item_PropertyChanged);
			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			TableRelationUIWrapper tableRelationUIWrapper = this[index];
			if (tableRelationUIWrapper != null)
				tableRelationUIWrapper.PropertyChanged -= item_PropertyChanged;
			base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
			foreach (TableRelationUIWrapper wrapper in this)
			{
				wrapper.PropertyChanged -= item_PropertyChanged;
			}
			base.ClearItems();
		}

		/// <summary>
		/// A removed wrapper has already left the list here, so only the remaining wrappers are
		/// told its selected table changed to null; Clear raises Reset instead, so cleared items
		/// send no such notice.
		/// </summary>
		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				TableRelationUIWrapper oldWrapper;
				foreach (var item in e.OldItems)
				{
					oldWrapper = item as TableRelationUIWrapper;
					if (oldWrapper != null && oldWrapper.SelectedOtherTable != null)
						UpdateOtherTableOptions(oldWrapper, oldWrapper.SelectedOtherTable, null);
				}
			}
			base.OnCollectionChanged(e);
		}

		void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "SelectedOtherTable":
					{
						// The cast holds only if the wrapper raises a
						// PropertyChangedEventArgs<Table> for this property; any other args type
						// throws InvalidCastException.
						PropertyChangedEventArgs<Table> propEvent = (PropertyChangedEventArgs<Table>)(object)e;
						UpdateOtherTableOptions((TableRelationUIWrapper)sender, propEvent.OldValue, propEvent.NewValue);
						break;
					}
			}
			if (TableRelationUIWrapperPropertyChanged != null)
				TableRelationUIWrapperPropertyChanged(sender, e);
		}

		void UpdateOtherTableOptions(TableRelationUIWrapper changedWrapper, Table oldOtherTable, Table newOtherTable)
		{
			foreach (TableRelationUIWrapper wrapper in this)
			{
				// The changed wrapper itself is skipped.
				if (changedWrapper != wrapper)
					wrapper.HandleOtherWrapperSelectedOtherTableChanged(changedWrapper, oldOtherTable, newOtherTable);
			}
		}
	}

	static class SqlTableComparer
	{
		public static bool AreTablesEqual(Table table1, Table table2)
		{
			// Two nulls are equal and null against a table is not; otherwise tables match by
			// FullName regardless of reference.
			if (table1 == null)
				return (null == table2);
			else if (table2 == null)
				return false;

			return table1.FullName == table2.FullName;
		}

		public static bool AreTableFieldsEqual(TableField tableField1, TableField tableField2)
		{
			if (tableField1 == null)
				return (null == tableField2);
			else if (tableField2 == null)
				return false;

			return tableField1.FullName == tableField2.FullName;
		}
	}
}
