using System;
using System.Collections.Generic;
using System.Windows;
using TorriRa.UI.Templates;
using System.Collections;

namespace TorriRa.UI.Controls.Primatives
{
    /// <summary>
    /// Base class for presenter classes that rely on a common UI which has a list of selectable option items, some
    /// of which have additional UI that is switched out based on the option
    /// selected.
    /// </summary>
    /// <typeparam name="OptionItemsType">
    /// Type that represents the options
    /// </typeparam>
    /// <typeparam name="SubPresenterType">
    /// Type that represents the sub-presenter class for each option
    /// </typeparam>
    public abstract class GenericTabControlPresenter<OptionItemsType, SubPresenterType> : IControlPresenter
        where SubPresenterType : class
    {
        /// <summary>
        /// The view is never null once constructed; the null check in View and Dispose only guards
        /// against derived overrides running early.
        /// </summary>
        private IGenericTabControl<OptionItemsType> _view;
        private IEnumerable _optionItems;
        private SubPresenterType _currentSubPresenter;
        private bool _isDisposed;

        protected abstract IEnumerable<SubPresenterType> SubPresenters { get; }
        protected abstract SubPresenterType GetSubPresenterForOptionItem(OptionItemsType optionItem);
        protected abstract OptionItemsType GetOptionItemForSubPresenter(
            SubPresenterType subPresenter);
        protected abstract FrameworkElement GetViewFromSubPresenter(SubPresenterType subPresenter);
        protected abstract void DisposeSubPresenter(SubPresenterType presenterToDispose);

        /// <summary>
        /// Initializes an instance of this class
        /// </summary>
        /// <param name="view">
        /// <see cref="IGenericTabControl<OptionItemsType>"/> implementation that represents the
        /// common UI for all option classes
        /// </param>
        /// <param name="optionItems">
        /// The source of option item for the generic tab control
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if <paramref name="view"/> is null, or if
        /// <paramref name="optionItems"/> is null
        /// </exception>
        public GenericTabControlPresenter(IGenericTabControl<OptionItemsType> view,
            IEnumerable optionItems)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            if (optionItems == null)
            {
                throw new ArgumentNullException("optionItems");
            }

            InitMainView(view, optionItems);
        }

        public FrameworkElement View
        {
            get
            {
                if (_view == null)
                {
                    return null;
                }

                return _view.ViewAsFrameworkElement;
            }
        }
        
        protected IEnumerable OptionItems
        {
            get { return _optionItems; }
        }

        protected SubPresenterType CurrentSubPresenter
        {
            get { return _currentSubPresenter; }
        }

        protected IGenericTabControl<OptionItemsType> ViewAsGenericTabControl
        {
            get { return _view; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void SetItemSpecificView(SubPresenterType presenterToShow)
        {
            // Reselecting the active option does nothing, so OnSubPresenterUnloading and
            // OnSubPresenterLoaded are not raised twice for the same presenter.
            if (presenterToShow == _currentSubPresenter)
            {
                return;
            }

            // Only switch out our item specific view if the current one allows it
            if (_currentSubPresenter != null && OnSubPresenterUnloading(_currentSubPresenter) == false)
            {
                // Current presenter said no, so re-select the appropriate option in the list which will cause
                // us to be called again
                ViewAsGenericTabControl.SelectedOptionItem = GetOptionItemForSubPresenter(_currentSubPresenter);
                // Restoring the old selection raises OptionItemSelectionChanged again; that call
                // hits the early return above because the presenter is unchanged, so the loop
                // stops.
                return;
            }

            FrameworkElement subView = null;
            if (presenterToShow != null)
            {
                // Get the new view
                subView = GetViewFromSubPresenter(presenterToShow);
            }

            // Save the new presenter
            _currentSubPresenter = presenterToShow;

            // Set the new view, but only if it's a different view than what we already have
            if (subView != null)
            {
                // A view that is already in place raises no new Loaded event, so the presenter is
                // told it is active straight away.
                if (this._view.ItemSpecificView == subView)
                {
                    // Tell the presenter we consider it active now
                    OnSubPresenterLoaded(_currentSubPresenter);    
                }
                else
                {
                    // We want to tell the sub presenter when we actually swap out the view
                    WPFUtils.RegisterForOneLoadedEvent(subView, subView_LoadedEventHandler);
                    _view.ItemSpecificView = subView;
                }                
            }
            else
            {
                // A null presenter, or one with no view, clears the sub-view area.
                _view.ItemSpecificView = subView;
            }
        }

        /// <summary>
        /// Returning false keeps the current presenter shown and puts the list selection back on
        /// its option.
        /// </summary>
        protected virtual Boolean OnSubPresenterUnloading(SubPresenterType subPresenterToUnload)
        {
            return true;
        }

        protected virtual void OnSubPresenterLoaded(SubPresenterType subPresenterToUnload)
        {
        }

        protected virtual void DisposeManagedResourcesOverride()
        {
            // Undo reg handler
            if (this._view != null)
            {
                this._view.OptionItemSelectionChanged -= view_OptionItemSelectionChanged;
            }

            // Every presenter in SubPresenters is disposed, not only the one on show.
            IEnumerable<SubPresenterType> presenters = SubPresenters;
            if (presenters != null)
            {
                foreach (SubPresenterType presenter in presenters)
                {
                    DisposeSubPresenter(presenter);
                }
            }
        }

        protected virtual void DisposeUnmanagedResourcesOverride()
        {
        }

        /// <summary>
        /// Selects the first option item.
        /// </summary>
        protected void SelectFirstOptionItem()
        {
            // Options that are null are skipped; if every option is null or the source is empty,
            // nothing is selected.
            foreach (OptionItemsType optionItem in _optionItems)
            {
                if (optionItem != null)
                {
                    _view.SelectedOptionItem = optionItem;
                    break;
                }
            }
        }

        private void InitMainView(IGenericTabControl<OptionItemsType> view, IEnumerable optionItems)
        {
            _view = view;
            _optionItems = optionItems;
            // The item source is set before the handler is attached, so any selection change
            // raised by filling the list is not handled here.
            _view.OptionItemsSource = _optionItems;
            
            _view.OptionItemSelectionChanged += view_OptionItemSelectionChanged;
        }

        private void view_OptionItemSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (_view.HasSelectedOptionItem == false)
            {
                // With nothing selected the sub-view is cleared directly, and
                // OnSubPresenterUnloading is not asked.
                _view.ItemSpecificView = null;
                _currentSubPresenter = null;
            }
            else
            {
                SubPresenterType optionPresenter = GetSubPresenterForOptionItem(_view.SelectedOptionItem);
                SetItemSpecificView(optionPresenter);
            }
        }

        private void subView_LoadedEventHandler(object sender,
            RoutedEventArgs e)
        {
            // Tell the presenter when the view is actually loaded
            OnSubPresenterLoaded(_currentSubPresenter);
        }

        private void Dispose(Boolean disposeManagedResources)
        {
            // Repeated Dispose calls run the override hooks only once.
            if (!(_isDisposed)) // If not disposed yet...
            {
                if (disposeManagedResources)
                {
                    DisposeManagedResourcesOverride();
                }

                DisposeUnmanagedResourcesOverride();
                _isDisposed = true;
            }
        }
    }
}
