using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using TorriRa.UI.Templates;

namespace TorriRa.UI.Controls.Primatives
{
	/// <summary>
	/// Base presenter for a browser view: republishes the view's selection changes as its own event
	/// and unhooks them on dispose.
	/// </summary>
	public abstract class GenericBrowserControlPresenter<T>
		: IControlPresenter
	{

		#region Events
		public event SelectionChangedEventHandler BrowserItemSelectionChanged;
		#endregion


		#region Private Variable(s)
		private IGenericBrowserControl<T> _view;
		private bool _isDisposed;
		#endregion


		#region Constructor(s)
		/// <param name="view">View which will be presented.</param>
		public GenericBrowserControlPresenter(IGenericBrowserControl<T> view)
		{
			// The view is required; the handler hooked here keeps this presenter alive as long as
			// the view lives until Dispose unhooks it.
			if (view == null)
				throw new ArgumentNullException("view");

			_view = view;
			_view.BrowserItemSelectionChanged +=
				new SelectionChangedEventHandler(view_BrowserItemSelectionChanged);
		}
		#endregion


		#region Public Accessor(s)
		/// <summary>
		/// Presented view on which to acts with.
		/// </summary>
		public FrameworkElement View
		{
			get
			{
				// Null checks here and in the other accessors keep them from throwing;
				// SelectedBrowserItem alone reads the view directly.
				if(_view == null)
					return null;
				return _view.ViewAsFrameworkElement;
			}
		}

		public bool HasSelectedBrowserItem
		{
			// False when there is no view or nothing selected; dialog subclasses use this as their
			// OK and return condition.
			get { return (_view != null && _view.SelectedBrowserItem != null);  }
		}

		public virtual T SelectedBrowserItem
		{
			get { return _view.SelectedBrowserItem; }
		}
		#endregion


		#region Protected Accessor(s)
		protected IEnumerable<T> BrowserItemsSource
		{
			get
			{

				if(_view == null)
					return null;

				return _view.BrowserItemsSource;
			}
			set
			{
				if (_view != null)
				{
					_view.BrowserItemsSource = value;
				}
			}
		}

		protected IGenericBrowserControl<T> ViewAsGenericBrowserControl
		{
			get { return _view; }
		}
		#endregion


		#region Public Method(s)
		/// <summary>
		/// Called to dispose presenter and underlying view.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion


		#region Protected Method(s)
		/// <summary>
		/// Called to dispose managed resources when Dispose(bool) is called.
		/// <remarks>
		/// Presenter and view will have been disposed at this point
		/// and event handlers will be released.
		/// </remarks>
		/// </summary>
		protected virtual void DisposeManagedResourcesOverride()
		{
			if (_view != null)
			{
				// Removing a new delegate instance works because delegate equality compares target
				// and method, so this detaches the handler added in the constructor.
				_view.BrowserItemSelectionChanged -= new SelectionChangedEventHandler(view_BrowserItemSelectionChanged);
			}
		}

		/// <summary>
		/// Called to dispose unmanaged resources when Dispose(bool) is called.
		/// </summary>
		protected virtual void DisposeUnmanagedResourcesOverride()
		{
		}

		protected void FireBrowserItemSelectionChangedEvent(SelectionChangedEventArgs e)
		{
			if (BrowserItemSelectionChanged != null)
				BrowserItemSelectionChanged(this, e);
		}
		#endregion


		#region Private Method(s)
		private void Dispose(bool disposeManagedResources)
		{
			// Guards against running the override hooks twice when Dispose is called more than
			// once.
			if (_isDisposed == false)
			{
				if (disposeManagedResources == true)
					DisposeManagedResourcesOverride();

				DisposeUnmanagedResourcesOverride();

				_isDisposed = true;
			}
		}

		private void view_BrowserItemSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			FireBrowserItemSelectionChangedEvent(e);
		}

		#endregion
	}

}
