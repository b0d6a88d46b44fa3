using System.Collections.ObjectModel;

namespace TorriRa.UI.Controls.Primatives {
	/// <summary>
	/// An <see cref="ObservableCollection{T}"/> that can be exposed to the outside world as an observable enumerable.
	/// </summary>
	/// <typeparam name="T">
	/// The type of reference elements to be encapsulated by this class.
	/// </typeparam>
	internal sealed class EnumerableObservableCollection<T> : ObservableCollection<T>, IObservableEnumerableWithCount<T>
		where T : class
	{
		/// <summary>
		/// Only exists to expose ObservableCollection through IObservableEnumerableWithCount; no
		/// behaviour is added.
		/// </summary>
		public EnumerableObservableCollection() : base() { }
	}
}
