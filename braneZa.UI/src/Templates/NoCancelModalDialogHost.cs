/*
 * Shows an IModalDialogPresenter's view inside a modal window that has only a close button.
 * Assigning Presenter installs its View as the child content and binds the window title when a
 * binding is supplied. Every close made through the button, Escape or the window itself passes
 * through OnClosing. There, the presenter's OKAction must return true, or the close is cancelled.
 * The window first sizes to its content. After the first render it switches to manual sizing and
 * clears fixed sizes so the content stretches with the window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;
using Microsoft.Win32;

using TorriRa.UI.Appearance;
using TorriRa.UI.ReportPropertyDialogs;

namespace TorriRa.UI.Templates
{
    public partial class NoCancelModalDialogHost : Window
    {
        #region Private Members
        private FrameworkElement _view;
        private IModalDialogPresenter _presenter;
        #endregion
        /// <summary>
        /// Stays true until the first OnContentRendered. Until then, explicit sizes are kept so
        /// SizeToContent can measure the initial window.
        /// </summary>
        private bool _neverRendered = true;

        //-------------------------------------------------------------------------
        #region Init/Close
        /// <summary>
        /// We initialize the view of the child content manually because it is the property Presenter.View.
        /// Sounds arbitrary, infact I should be databinding this but it doesn't quite work because of the setter function
        /// </summary>
        public NoCancelModalDialogHost(IModalDialogPresenter presenter)
        {
            InitializeComponent();

            this.Background = new SolidColorBrush(TorriRa.UI.Appearance.Styles.PropertyDialogBox_BackgroundColor);

            // Sets the view and title through the Presenter setter, before the close handlers are
            // attached.
            this.Presenter = presenter;
            _btnClose.Click += new RoutedEventHandler(HandleCloseBtn);

            this.KeyDown += new KeyEventHandler(this.HandleKeyDown);
            this.PreviewKeyDown += new KeyEventHandler(HandlePreviewKeyDown);
        }
        
        public NoCancelModalDialogHost(IModalDialogPresenter presenter, bool noMargin)
            : this(presenter)
        {
            // Compact layout: a 34-pixel button row, no margin around the content, and a smaller
            // margin around the buttons.
            if (noMargin)
            {
                _modalDialogHostBaseRowDef.Height = new GridLength(34);
                _childContent.Margin = new Thickness(0, 0, 0, 0);
                _actionButtonsPanel.Margin = new Thickness(0, 6, 6 , 6);
            }
        }
        #endregion

        //-------------------------------------------------------------------------
        #region Public Properties
        public IModalDialogPresenter Presenter
        {
            get
            {
                return _presenter;
            }
            set
            {
                _presenter = value;

                // A null presenter clears the field but leaves the current view displayed.
                // OnClosing then skips the OKAction check.
                if (_presenter != null)
                {
                    this.View = _presenter.View;
                    BindingBase dialogTitleBinding = _presenter.GetDialogTitleBinding();
                    if (dialogTitleBinding != null)
                    {
                        // The title is bound only when the presenter supplies a binding. Otherwise
                        // the XAML title stays.
                        this.SetBinding(Window.TitleProperty, dialogTitleBinding);
                    }
                }
            }
        }
        #endregion
        
        //-----------------------------------------------------------------------
        #region Protected Members
        protected Button ButtonClose
        {
            get { return _btnClose; }
        }

        protected FrameworkElement View
        {
            get
            {
                return _view;
            }
            set
            {
                _view = value;
                
                // Content is assigned even when the value is null, which empties the host.
                this._childContent.Content = _view;
                
                if (_view != null)
                {
                    _view.HorizontalAlignment = HorizontalAlignment.Stretch;
                    _view.VerticalAlignment = VerticalAlignment.Stretch;

                    Control control = _view as Control;
                    if (control != null)
                    {
                        control.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                        control.VerticalContentAlignment = VerticalAlignment.Stretch;
                    }
                    
                    // A view swapped in after the first render loses its fixed size so it fills
                    // the already-sized window. Before that render, its size is kept for
                    // measuring.
                    if (!_neverRendered)
                    {
                        _view.Width = Double.NaN;
                        _view.Height = Double.NaN;   
                    }
                }
            }
        }
        #endregion

        protected override void OnContentRendered(EventArgs e)
        {
            // On the first render only, the window stops sizing to content so it keeps its
            // measured size. The outer content, the child host and the view then get NaN sizes,
            // which is automatic sizing, so they follow later resizing.
            if (_neverRendered)
            {
                this.SizeToContent = SizeToContent.Manual;
                FrameworkElement content = this.Content as FrameworkElement;
                if (content != null)
                {
                    content.Width = double.NaN;
                    content.Height = double.NaN;
                }

                _childContent.Width = double.NaN;
                _childContent.Height = double.NaN;

                if (_view != null)
                {
                    _view.Width = double.NaN;
                    _view.Height = double.NaN;
                }
                _neverRendered = false;
            }
            base.OnContentRendered(e);
        }


        #region Private Members
        private void HandleCloseBtn(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void HandleKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

            if (e.Key == Key.Escape)
            {
                // Escape goes through Close, so it is still subject to the presenter's OKAction
                // check.
                this.HandleCloseBtn(sender, e);
            }
        }

        private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && _btnClose.IsFocused)
            {
                e.Handled = true;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // When OKAction returns false, the close is cancelled and the dialog stays open. No
            // other way out is offered while a presenter is set.
            if (_presenter != null && !_presenter.OKAction())
            {
                e.Cancel = true;
                return;
            }
            base.OnClosing(e);
        }
        #endregion

    }
}
