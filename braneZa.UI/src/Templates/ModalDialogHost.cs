using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace TorriRa.UI.Templates
{
    /// <summary>
    /// Hosts a presenter's view in a modal window with OK and Cancel. OK runs the presenter's
    /// OKAction and closes only when it succeeds; ShowDialog then returns the presenter's
    /// IsReturning. Cancel closes with false.
    /// </summary>
    public partial class ModalDialogHost : Window
    {
        #region Private Members
        private FrameworkElement _view;
        private IModalDialogPresenter _presenter;
        private bool _neverRendered = true;
        #endregion

        //-------------------------------------------------------------------------
        #region Init
        /// <param name="canResize">whether the user may resize the dialog</param>
        public ModalDialogHost(bool canResize)
        {
            InitializeComponent();

            this.Background = new SolidColorBrush(TorriRa.UI.Appearance.Styles.PropertyDialogBox_BackgroundColor);
            // Resizing uses a grip; otherwise the size is fixed.
            this.ResizeMode = canResize ? ResizeMode.CanResizeWithGrip : ResizeMode.NoResize;

            _btnOk.Click += new RoutedEventHandler(HandleOkBtn);
            _btnCancel.Click += new RoutedEventHandler(HandleCancelBtn);
            // Focus is set on Loaded, so the presenter has to be assigned before the window is
            // shown.
            this.Loaded += new RoutedEventHandler(HandleLoaded);
        }

        public ModalDialogHost(bool canResize, IModalDialogPresenter presenter)
            : this(canResize)
        {
            this.Presenter = presenter;
        }

        /// <summary>
        /// noMargin trims the button row from 40 to 34, drops the content margin and tightens the
        /// button margins.
        /// </summary>
        public ModalDialogHost(bool canResize, bool noMargin, IModalDialogPresenter presenter)
            : this(canResize, presenter)
        {
            if (noMargin)
            {
                _modalDialogHostBaseRowDef.Height = new GridLength(34);
                _childContent.Margin = new Thickness(0, 0, 0, 0);
                _actionButtonsPanel.Margin = new Thickness(0, 6, 6, 6);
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
                // The old presenter is unsubscribed first. Otherwise its OK shortcut would keep
                // closing this dialog after the presenter is replaced.
                INotifyOkActionExecuted oldNotifier = _presenter as INotifyOkActionExecuted;
                if (oldNotifier != null)
                {
                    oldNotifier.OKActionExecuted -= new KeyEventHandler(HandleOkActionExecuted);
                }

                _presenter = value;

                // A null presenter leaves the current view and title as they are.
                if (_presenter != null)
                {
                    this.View = _presenter.View;
                    // Without a binding, the title stays whatever it already was.
                    BindingBase dialogTitleBinding = _presenter.GetDialogTitleBinding();
                    if (dialogTitleBinding != null)
                    {
                        this.SetBinding(Window.TitleProperty, dialogTitleBinding);
                    }
                    INotifyOkActionExecuted notifier = _presenter as INotifyOkActionExecuted;
                    if (notifier != null)
                    {
                        notifier.OKActionExecuted += new KeyEventHandler(HandleOkActionExecuted);
                    }
                }
            }
        }

        public bool IsCancelButtonEnabled
        {
            get { return _btnCancel.IsEnabled; }
            set { _btnCancel.IsEnabled = value; }
        }

        public bool IsCancelButtonVisible
        {
            get { return _btnCancel.Visibility == Visibility.Visible; }
            set { _btnCancel.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
        #endregion

        //-----------------------------------------------------------------------
        #region Protected Members
        protected FrameworkElement View
        {
            get
            {
                return _view;
            }
            set
            {
                _view = value;

                // Setting null clears the hosted content.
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

                    // After the first render the window sizes manually. A new view keeping a fixed
                    // Width or Height would then not stretch with the window, so both are cleared.
                    // Before that render, the fixed size is kept so that SizeToContent can use it.
                    if (!_neverRendered)
                    {
                        _view.Width = Double.NaN;
                        _view.Height = Double.NaN;
                    }
                }
            }
        }

        /// <summary>
        /// Called once OK is accepted, before the window closes.
        /// </summary>
        protected virtual void OnOkAccepted()
        {
        }

        /// <summary>
        /// The window first sizes to its content, then switches to manual sizing so the content
        /// stretches when the user resizes.
        /// </summary>
        protected override void OnContentRendered(EventArgs e)
        {
            // This runs only on the first render. By then the window has taken its size from the
            // content, so the fixed content sizes can be dropped and the content stretches from
            // then on.
            if (_neverRendered)
            {
                this.SizeToContent = SizeToContent.Manual;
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
        #endregion

        #region Private Members
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            if (_presenter != null)
            {
                // Focus is requested after Loaded, because the presenter's controls are then part
                // of a loaded window.
                _presenter.TryFocus();
            }
        }

        private void HandleOkActionExecuted(object sender, KeyEventArgs e)
        {
            // The presenter's keyboard shortcut for OK takes the same path as the button, so
            // OKAction still decides whether the dialog closes.
            HandleOkBtn(sender, e);
        }

        private void HandleOkBtn(object sender, RoutedEventArgs e)
        {
            // A false result from OKAction keeps the dialog open, and nothing further runs. With
            // no presenter, OK always closes.
            if (_presenter != null && !_presenter.OKAction())
            {
                return;
            }
            // This runs before DialogResult is set, so overrides act while the window is still
            // open.
            OnOkAccepted();
            // Setting DialogResult closes the window and becomes ShowDialog's result. OK can still
            // return false when the presenter is not returning a value.
            this.DialogResult = _presenter == null || _presenter.IsReturning;
        }

        private void HandleCancelBtn(object sender, RoutedEventArgs e)
        {
            // Clicks do nothing while Cancel is disabled.
            if (!_btnCancel.IsEnabled)
            {
                return;
            }
            this.DialogResult = false;
        }
        #endregion
    }
}
