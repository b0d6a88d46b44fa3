/*
 * Extends the standard property-change event arguments with the property's old and new values,
 * typed as T and fixed when the arguments are created.
 */
using System.ComponentModel;

namespace TorriRa.UI
{
	public class PropertyChangedEventArgs<T> : PropertyChangedEventArgs
	{
		#region Fields

		private T _oldValue;
		private T _newValue;

		#endregion

		#region Constructors

		public PropertyChangedEventArgs(string propertyName, T oldValue, T newValue)
			: base(propertyName)
		{
			_oldValue = oldValue;
			_newValue = newValue;
		}

		#endregion

		#region Properties

		public T OldValue
		{
			get { return _oldValue; }
		}

		public T NewValue
		{
			get { return _newValue; }
		}

		#endregion
	}
}
