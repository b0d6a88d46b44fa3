using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.AddIn;
using TorriRa.Common;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.UI.Appearance;
using TorriRa.UI.CreateNewReportPages;
using TorriRa.UI.Properties;
using TorriRa.UI.WizardPanes;
using TorriRa.UI.WizardPanes.MatrixWizard;
using TorriRa.UI.WizardPanes.TableWizard;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Interaction logic for CreateNewReportDialog.xaml
    /// </summary>
    public partial class CreateNewReportDialog : Page
    {
        private static readonly ILogger LOGGER = SDK.GetLogger(typeof(CreateNewReportDialog));

        /// <summary>
        /// The parent window
        /// </summary>
        private NavigationWindow _ParentNaviWindow;

        /// <summary>
        /// the UIEngine passed to us
        /// </summary>
        private UIEngine _UIEngine;

        // The addInEngine Manager
        private IAddInEngineManager _AddInEngineManager;

        // The list of add-ins
        private IAddIns _AddIns;

        // The dictionary to hold the mapping between the listbox item and the new report page.
        private IDictionary<ListBoxItem, INewReportPage> _lbItemToReportPageMap;

        // the report that the user wanted to load.  Null if none were selected
        private Report _ReportToLoad;

        #region Constructors

        /// <summary>
        /// Creates a new instance of CreateNewReportDialog
        /// </summary>
        /// <param name="parentNaviWindow">This is the owner window</param>
        /// <param name="uiEngine">This is the current UI Engine</param>
        public CreateNewReportDialog(NavigationWindow parentNaviWindow, UIEngine uiEngine)
        {
            // The named controls such as _lstPage and _defaultTemplatesPage exist only after
            // InitializeComponent, so it has to run before anything below touches them.
            this.InitializeComponent();

            this._UIEngine = uiEngine;
            this._ParentNaviWindow = parentNaviWindow;

            // init member variables
            this._AddInEngineManager = SDK.GetAddInEngineManager();
            this._AddIns = this._AddInEngineManager.GetAddIns();
            this.Background = new System.Windows.Media.SolidColorBrush(Styles.PropertyDialogBox_BackgroundColor);

            this.InitDictionaries();
            this.SubscribeEventHandlers();
            // Selecting the item only after SubscribeEventHandlers makes SelectionChanged fire, so
            // the frame shows the start-up page straight away; selecting it earlier would leave
            // the frame empty.
            this._defaultTemplatesPage.IsSelected = true;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// This method initiates the dictionaries.
        /// </summary>
        private void InitDictionaries()
        {
            // Each list box item, including the Templates item declared in the XAML, maps to
            // exactly one page. The Create and selection handlers treat an item missing from this
            // map as an error.
            this._lbItemToReportPageMap = new Dictionary<ListBoxItem, INewReportPage>();

            StartUpPage firstPage = new StartUpPage(this);
            // The Templates item comes from the XAML, so it is mapped here but not added to
            // _lstPage again.
            this._lbItemToReportPageMap.Add(this._defaultTemplatesPage, firstPage);

            // Each installed add-in gets a new list item captioned with its Name and its own
            // AddInPage. With no add-ins installed, only Templates is shown.
            foreach (IAddIn addIn in this._AddIns)
            {
                AddInPage page = new AddInPage(addIn);
                ListBoxItem item = new ListBoxItem();
                item.Content = addIn.Name;

                this._lbItemToReportPageMap.Add(item, page);
                this._lstPage.Items.Add(item);
            }
        }

        /// <summary>
        /// Setup the event handlers.
        /// </summary>
        private void SubscribeEventHandlers()
        {
            this._lstPage.SelectionChanged += new SelectionChangedEventHandler(this.HandleLstPageSelectionChanged);
            this._btnCreate.Click += new System.Windows.RoutedEventHandler(this.HandleBtnCreateClick);
            this._btnCancel.Click += new System.Windows.RoutedEventHandler(this.HandleClose);

            // The key handlers hang on the parent window, which can outlive this page, so
            // HandleUnloaded has to remove them again.
            this._ParentNaviWindow.PreviewKeyDown += new KeyEventHandler(HandlePreviewKeyDown);
            this._ParentNaviWindow.KeyDown += new System.Windows.Input.KeyEventHandler(this.HandleKeyDown);
            this.Unloaded += new System.Windows.RoutedEventHandler(this.HandleUnloaded);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Get the report the user wants to load
        /// </summary>
        public Report ReportToLoad
        {
            get
            {
                return this._ReportToLoad;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This method creates a new report and then close the create new report dialog box.
        /// </summary>
        public void CreateNewReportAndCloseWindow()
        {
            // create a new report
            this._UIEngine.NewReport();

            // now close the dialog box.
            this._ParentNaviWindow.DialogResult = false;
        }

        /// <summary>
        /// This method creates a new report and opens the table wizard dialog box.
        /// </summary>
        public void OpenTableWizardDialogAndCloseWindow()
        {
            IWizardControl wizard = new TabularReportWizardControl(this._UIEngine);
            // Setting DialogResult on the NavigationWindow closes it. This happens before
            // EnterWizard, so the wizard starts once this dialog has already closed, and
            // ReportToLoad stays null.
            this._ParentNaviWindow.DialogResult = false;
            wizard.EnterWizard();
        }

        /// <summary>
        /// This method creates a new report and opens the matrix wizard dialog box.
        /// </summary>
        public void OpenMatrixWizardDialogAndCloseWindow()
        {
            IWizardControl wizard = new MatrixReportWizardControl(this._UIEngine);
            this._ParentNaviWindow.DialogResult = false;
            wizard.EnterWizard();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// handle the click event on the Create button
        /// </summary>
        private void HandleBtnCreateClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // First, check to see if there is anything selected
            if (this._lstPage.SelectedItem != null)
            {
                // get the list box item
                ListBoxItem lbItem = this._lstPage.SelectedItem as ListBoxItem;
                
                // map from the listbox item to the new report page
                if (this._lbItemToReportPageMap.ContainsKey(lbItem))
                {
                    // was there a selected report
                    Report selectedReport = this._lbItemToReportPageMap[lbItem].GetSelectedReport();

                    // check to see if it's the StartUpPage
                    if (this._lbItemToReportPageMap[lbItem] is StartUpPage && selectedReport == null)
                    {
                        StartUpPage startPage = this._lbItemToReportPageMap[lbItem] as StartUpPage;
                        // A NewReportType value that matches none of these cases falls through
                        // silently, so the dialog stays open.
                        switch (startPage.SelectedTemplateType)
                        {
                            case Constants.NewReportType.Normal:
                                // create new report and close this window
                                this.CreateNewReportAndCloseWindow();
                                break;
                            case Constants.NewReportType.Tabular:
                                this.OpenTableWizardDialogAndCloseWindow();
                                break;
                            case Constants.NewReportType.Matrix:
                                this.OpenMatrixWizardDialogAndCloseWindow();
                                break;
                        }
                    }
                    else
                    {
                        // ok, check to see that the report is a selected report
                        if (selectedReport != null)
                        {
                            // save the report to potentially be loaded
                            this._ReportToLoad = selectedReport;

                            // set the DialogResult to true
                            this._ParentNaviWindow.DialogResult = true;
                        }
                        else
                        {
                            MessageBoxTools.ShowOKMessage(CommonResources.GetString("Designer.NewReportWindow.Warn.NoTemplateIsSelected"), MessageBoxTools.MessageBoxType.Warning);
                        }
                    }
                }
                else
                {
                    if (LOGGER.IsErrorEnabled)
                    {
                        // lbItem can only be null here if the selected item is not a ListBoxItem,
                        // in which case ContainsKey would already have thrown.
                        LOGGER.Error("The corresponding addIn page does not exist for addIn name: " + lbItem.Content.ToString());
                    }

                    MessageBoxTools.ShowOKMessage(CommonResources.GetString("Designer.NewReportWindow.Error.FailToGetSelectedTemplate"), MessageBoxTools.MessageBoxType.Error);
                }
            }
        }

        /// <summary>
        /// handle the click event from the close and cancel button and close this window.
        /// </summary>
        private void HandleClose(object sender, System.Windows.RoutedEventArgs e)
        {
            this._ParentNaviWindow.Close();
        }

        /// <summary>
        /// Handle the escape key.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void HandleKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                // same as cancel
                this.HandleClose(sender, e);
            }
        }

        /// <summary>
        /// Handle the PreviewKeyDown event of the parent navi window.
        /// </summary>
        private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter triggers Create here and is marked handled, so the default button does
                // not fire as well. While Cancel has focus, the key is swallowed so that it
                // neither creates a report nor presses Cancel.
                if (!this._btnCancel.IsFocused)
                {
                    // same as click Create button.
                    this.HandleBtnCreateClick(sender, e);
                    e.Handled = true;
                }
                else
                {
                    e.Handled = true;
                }
            }
        }


        /// <summary>
        /// Handle the Unloaded event.  
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleUnloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // A new delegate built on the same method and target compares equal, so -= removes the
            // handler that was added earlier.
            this._ParentNaviWindow.PreviewKeyDown -= new KeyEventHandler(HandlePreviewKeyDown);
            this._ParentNaviWindow.KeyDown -= new System.Windows.Input.KeyEventHandler(this.HandleKeyDown);
            this.Unloaded -= new System.Windows.RoutedEventHandler(this.HandleUnloaded);
        }

        /// <summary>
        /// Handle the selection change of lstPage based on which screen in shown in the display frame
        /// </summary>
        private void HandleLstPageSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // first check to see if anything is selected
            if (this._lstPage.SelectedItem != null)
            {
                ListBoxItem selectedLbItem = this._lstPage.SelectedItem as ListBoxItem;
                // map from the listbox item to the new report page
                if (this._lbItemToReportPageMap.ContainsKey(selectedLbItem))
                {
                    // The map values are pages hosted in the frame. The same instance is reused,
                    // so a selection made on a page is kept when the user switches away and back.
                    this._displayFrame.Navigate(this._lbItemToReportPageMap[selectedLbItem]);
                }
                else
                {
                    if (LOGGER.IsErrorEnabled)
                    {
                        LOGGER.Error("The corresponding addIn page does not exist for addIn name: " + selectedLbItem.Content.ToString());
                    }

                    MessageBoxTools.ShowOKMessage(CommonResources.GetString("Designer.NewReportWindow.Error.FailToLoadAddInPage"), MessageBoxTools.MessageBoxType.Error);
                }
            }
        }

        #endregion  
    }
}
