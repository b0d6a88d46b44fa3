/*
 * Presents two lists as one observable collection, holding the first list's items followed by the
 * second's, copied in at construction. When either source raises collection-change notifications,
 * added items are inserted at the matching combined index and removed items are taken out. Other
 * change kinds, such as replace, move and reset, are not applied. The two-type variant does the
 * same with object elements, so lists of unrelated types can be joined.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TorriRa.UI
{
	internal class CombinedList<T> : ObservableCollection<T> where T : class
	{
		#region Fields

		private readonly IList<T> _coll1;
		private readonly IList<T> _coll2;

		#endregion

		#region Constructors

		/// <summary>
		/// Both lists must be non-null; a list that does not implement INotifyCollectionChanged is
		/// copied once and its later changes are not followed.
		/// </summary>
		public CombinedList(IList<T> coll1, IList<T> coll2)
		{
			_coll1 = coll1;
			_coll2 = coll2;

			foreach (T item in _coll1)
			{
				Add(item);
			}
			foreach (T item in _coll2)
			{
				Add(item);
			}

			{
				INotifyCollectionChanged notifyCollectionChanged = _coll1 as INotifyCollectionChanged;
				if (notifyCollectionChanged != null)
				{
					notifyCollectionChanged.CollectionChanged += coll1_CollectionChanged;
				}
			}

			{
				INotifyCollectionChanged notifyCollectionChanged = _coll2 as INotifyCollectionChanged;
				if (notifyCollectionChanged != null)
				{
					notifyCollectionChanged.CollectionChanged += coll2_CollectionChanged;
				}
			}
		}

		private void coll1_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					foreach (T newItem in e.NewItems)
					{
						// Because coll1's items sit first, an item's index in coll1 is also its
						// combined index; the index is read after the source has changed, so each
						// added item must already be in coll1.
						Insert(_coll1.IndexOf(newItem), newItem);
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					foreach (T oldItem in e.OldItems)
					{
						// Remove drops the first equal element in the combined list, whichever
						// source it came from.
						Remove(oldItem);
					}
					break;
			}
		}
		
		private void coll2_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					// coll2's items follow all of coll1's, so the offset is coll1's current count:
					// with 3 items in coll1, an item added at coll2 index 1 lands at combined
					// index 4.
					int offsetIndex = _coll1.Count;
					foreach (T newItem in e.NewItems)
					{
						Insert(offsetIndex + _coll2.IndexOf(newItem), newItem);
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					foreach (T oldItem in e.OldItems)
					{
						Remove(oldItem);
					}
					break;
			}
		}
		#endregion
	}
	/// <summary>
	/// Same merging as CombinedList&lt;T&gt;, but the element type is object so each source may
	/// hold a different class.
	/// </summary>
	internal class CombinedList<T1, T2> : ObservableCollection<object> where T1 : class
		where T2 : class
	{
		#region Fields

		private readonly IList<T1> _coll1;
		private readonly IList<T2> _coll2;

		#endregion

		#region Constructors

		public CombinedList(IList<T1> coll1, IList<T2> coll2)
		{
			_coll1 = coll1;
			_coll2 = coll2;

			foreach (T1 item in _coll1)
			{
				Add(item);
			}
			foreach (T2 item in _coll2)
			{
				Add(item);
			}

			{
				INotifyCollectionChanged notifyCollectionChanged = _coll1 as INotifyCollectionChanged;
				if (notifyCollectionChanged != null)
				{
					notifyCollectionChanged.CollectionChanged += coll1_CollectionChanged;
				}
			}

			{
				INotifyCollectionChanged notifyCollectionChanged = _coll2 as INotifyCollectionChanged;
				if (notifyCollectionChanged != null)
				{
					notifyCollectionChanged.CollectionChanged += coll2_CollectionChanged;
				}
			}
		}

		private void coll1_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					foreach (T1 newItem in e.NewItems)
					{
						Insert(_coll1.IndexOf(newItem), newItem);
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					foreach (T1 oldItem in e.OldItems)
					{
						Remove(oldItem);
					}
					break;
			}
		}

		private void coll2_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					int offsetIndex = _coll1.Count;
					foreach (T2 newItem in e.NewItems)
					{
						Insert(offsetIndex + _coll2.IndexOf(newItem), newItem);
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					foreach (T2 oldItem in e.OldItems)
					{
						Remove(oldItem);
					}
					break;
			}
		}
		#endregion
	}
}
