/*
 * Hosts one wizard page at a time in a content area, with Next, Back, Finish and Cancel buttons
 * around it and two header lines above it. Clicks on Next, Back and Finish only raise the matching
 * event with this window as argument, so subscribers drive the wizard by setting
 * WizardWindowContent, the header texts and the enable flags. The window first takes its size from
 * the fixed child content size. After the first render, _neverRendered is cleared and every fixed
 * size is reset to auto, so pages stretch with the window. Escape is routed to the cancel logic,
 * and Enter is blocked while Cancel or Finish has focus.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using TorriRa.BusinessLayer;
using TorriRa.Common;

#endregion

namespace TorriRa.UI.Templates
{
    /// <summary>
    /// This is the wizard shell window template.
    /// </summary>
    public partial class WizardWindow : IWizardWindow
    {
        #region Temporary Fields for WinForms Source Compatibility

        /// <summary>
        /// These explicit interface members forward to the Window's own members, so code holding
        /// only an IWizardWindow can set the owner and cursor, watch Closing, and show or close the
        /// window.
        /// </summary>
        Window           IWizardWindow.Owner      { get { return this.Owner; }  set { this.Owner = value; } }
        System.Windows.Input.Cursor IWizardWindow.Cursor     { get { return this.Cursor; } set { this.Cursor = value; } }

        event CancelEventHandler IWizardWindow.Closing
        {
            add    { this.Closing += value; }
            remove { this.Closing -= value; }
        }

        Nullable<bool> IWizardWindow.ShowDialog() { return this.ShowDialog(); }
        void           IWizardWindow.Close()      { this.Close(); }

        #endregion

        #region Private Fields

        /// <summary>
        /// Stays true until the first OnContentRendered. While it is true, content set through
        /// WizardWindowContent keeps its explicit Width and Height, so the first layout can size
        /// the window from them.
        /// </summary>
        private bool _neverRendered = true;

        #endregion

        #region Public Events

        /// <summary>
        /// Each event is raised with this window as its only argument when the matching button is
        /// clicked. Nothing happens if no handler is attached.
        /// </summary>
        public event WizardWindowEventHandler NavigateNext;
        public event WizardWindowEventHandler NavigateBack;
        public event WizardWindowEventHandler NavigateFinish;
        
        #endregion

        #region Constructors
    
        public WizardWindow()
            : this(Constants.WizardWindowDefaultChildContentWidth,
                   Constants.WizardWindowDefaultChildContentHeight)
        { }

        /// <summary>
        /// Initiailizes the Wizard Window
        /// </summary>
        public WizardWindow(double childContentWidth,
                            double childContentHeight)
        {
            // This must run before the hookups below, because the named controls are only created
            // here.
            InitializeComponent();
            
            _nextButton.Click   += new RoutedEventHandler(NextButton_Click);
            _backButton.Click   += new RoutedEventHandler(BackButton_Click);
            _finishButton.Click += new RoutedEventHandler(FinishButton_Click);
            _cancelButton.Click += new RoutedEventHandler(CancelButton_Click);

            // A definite size on the content area gives the first layout something to size the
            // window from. OnContentRendered resets it to NaN (auto) afterwards.
            _childContent.Width  = childContentWidth;
            _childContent.Height = childContentHeight;

            // Setup an auto-handler for the Escape key
            this.KeyDown += new KeyEventHandler(HandleKeyDown);

            // Swallow the enter key while the cancel or finish button has the focus.
            this.PreviewKeyDown += new KeyEventHandler(HandlePreviewKeyDown);
        }
        
        #endregion

        #region Public Properties

        public Window ThisObjAsWindow
        {
            get { return this; }
        }

        /// <summary>
        /// This and the two flags below have no state of their own. They read and write the
        /// button's IsEnabled directly.
        /// </summary>
        public bool IsNavigateNextEnabled
        {
            get { return _nextButton.IsEnabled; }
            set { _nextButton.IsEnabled = value; }
        }

        public bool IsNavigateBackEnabled
        {
            get { return _backButton.IsEnabled; }
            set { _backButton.IsEnabled = value; }
        }

        public bool IsNavigateFinishEnabled
        {
            get { return _finishButton.IsEnabled; }
            set { _finishButton.IsEnabled = value; }
        }
        
        public string FirstHeaderTitleText
        {
            set
            {
                // A null value becomes an empty string. Clearing the inlines first means each set
                // replaces the header with one bold 12-point run instead of adding to it.
                Run run = new Run((value != null) ? value : string.Empty);
                run.FontSize = 12;
                run.FontWeight = FontWeights.Bold;
                _firstHeaderTitle.Inlines.Clear();
                _firstHeaderTitle.Inlines.Add(run);
            }
        }

        public string SecondHeaderTitleText
        {
            set
            {
                // Works the same way as the first header, but uses an 11-point run in normal
                // weight.
                Run run = new Run((value != null) ? value : string.Empty);
                run.FontSize = 11;
                _secondHeaderTitle.Inlines.Clear();
                _secondHeaderTitle.Inlines.Add(run);
            }
        }

        public object WizardWindowContent
        {
            get { return _childContent.Content; }
            set 
            {
                // Assigning the same object again returns early, so its alignment and sizes are
                // left as they are.
                if (value == _childContent.Content)
                    return;

                _childContent.Content = value;

                // Content that is not a FrameworkElement, such as a plain string, is shown but
                // gets none of the layout changes below.
                FrameworkElement element = value as FrameworkElement;

                if (element != null)
                {
                    element.HorizontalAlignment = HorizontalAlignment.Stretch;
                    element.VerticalAlignment   = VerticalAlignment.Stretch;
                    // Once the window has rendered and its size is fixed, explicit sizes are
                    // cleared to auto so the new page fills the area. Before that they are kept,
                    // because the initial sizing relies on them.
                    if (!_neverRendered)
                    {
                        element.Width = Double.NaN;
                        element.Height = Double.NaN;
                    }

                    // Controls also get stretched content alignment, so their inner content fills
                    // the space as well.
                    Control control = value as Control;

                    if (control != null)
                    {
                        control.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                        control.VerticalContentAlignment   = VerticalAlignment.Stretch;
                        if (!_neverRendered)
                        {
                            control.Width = Double.NaN;
                            control.Height = Double.NaN;
                        }
                    }
                }
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// This runs only once. Switching SizeToContent to Manual keeps the size from the first
        /// layout as the window size. Clearing the fixed sizes on the root, the content area and
        /// the page then lets them follow later resizes.
        /// </summary>
        protected override void OnContentRendered(EventArgs e)
        {
            if (_neverRendered)
            {
                SizeToContent = SizeToContent.Manual;

                if (this.Content is FrameworkElement)
                {
                    (this.Content as FrameworkElement).Width = Double.NaN;
                    (this.Content as FrameworkElement).Height = Double.NaN;
                }

                _childContent.Width = Double.NaN;
                _childContent.Height = Double.NaN;

                if (WizardWindowContent is FrameworkElement)
                {
                    (WizardWindowContent as FrameworkElement).Width = Double.NaN;
                    (WizardWindowContent as FrameworkElement).Height = Double.NaN;

                    if (WizardWindowContent is Control)
                    {
                        (WizardWindowContent as Control).Width = Double.NaN;
                        (WizardWindowContent as Control).Height = Double.NaN;
                    }
                }

                // Cleared so later renders skip this block, and so the WizardWindowContent setter
                // clears sizes on new pages itself.
                _neverRendered = false;
            }

            base.OnContentRendered(e);
        }

        #endregion

        #region Event Handlers

        private void FinishButton_Click(object sender, RoutedEventArgs e)
        {
            if (NavigateFinish != null)
                NavigateFinish(this);
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (NavigateBack != null)
                NavigateBack(this);
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (NavigateNext != null)
                NavigateNext(this);
        }

        /// <summary>
        /// When IsCancel is set, closing is left to WPF's own cancel-button handling. Otherwise the
        /// window closes itself here.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_cancelButton.IsCancel)
                this.Close();
        }

        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            // Escape uses the same path as a Cancel click. This means it closes the window only
            // when the button is not marked IsCancel.
            if (e.Key == Key.Escape)
            {
                CancelButton_Click(sender, e);
            }
        }

        /// <summary>
        /// PreviewKeyDown tunnels, so it runs before the focused button sees the key. Marking
        /// Return handled stops Enter from activating Cancel or Finish.
        /// </summary>
        private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (_cancelButton.IsFocused || _finishButton.IsFocused)
                {
                    // Swallow the key to prevent undesired behavior.
                    e.Handled = true;
                }
            }
        }

        #endregion
    }
}
