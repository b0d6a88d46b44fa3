/*
 * Compares two objects of T by the value of one public property named at construction, read by
 * reflection on every comparison, with the order reversed for Descending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace TorriRa.UI
{
	/// <summary>
	/// generic comparer for use with the sort function of List<T>
	/// </summary>
	public sealed class GenericComparer<T> : IComparer<T>
	{
		#region SortOrder enumeration

		public enum SortOrder
		{
			Ascending,
			Descending
		}

		#endregion

		private string _sortColumn;
		private SortOrder _sortingOrder;

		public GenericComparer(string sortColumn, SortOrder sortingOrder)
		{
			_sortColumn = sortColumn;
			_sortingOrder = sortingOrder;
		}

		#region Properties

		public string SortColumn
		{
			get { return _sortColumn; }
		}

		public SortOrder SortingOrder { get { return _sortingOrder; } }

		#endregion

		#region IComparer<T> Members

		public int Compare(T x, T y)
		{
			// The named property must exist on T and its values must implement IComparable or be
			// null, otherwise the lookup or the cast fails.
			PropertyInfo propertyInfo = typeof(T).GetProperty(_sortColumn);
			IComparable xValue = (IComparable)propertyInfo.GetValue(x, null);
			IComparable yValue = (IComparable)propertyInfo.GetValue(y, null);
			if (_sortingOrder == SortOrder.Ascending)
			{
				// A null value sorts before any non-null value.
				return Comparer.Default.Compare(xValue, yValue);
			}
			else
			{
				// Swapping the arguments reverses the result, so nulls sort last here.
				return Comparer.Default.Compare(yValue, xValue);
			}
		}

		#endregion
	}
}
