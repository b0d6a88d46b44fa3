/*
 * Connects a ribbon view (IRibbonControl) to the UIEngine and the open report. The constructor
 * first hooks a handler to each ribbon click and change event, every one forwarding to a method of
 * this partial class. It then fills the ribbon's list of supported data source types from the data
 * access engine. Most public properties pass reads and writes straight through to the matching
 * ribbon member, so other presenters can enable buttons or tick panes without touching the view.
 * DisplayMode is the exception: it changes the ribbon mode and then works out undo, redo and
 * preview button state from the report's command manager.
 */
using ReportRDL = TorriRa.RDL.Report;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.DataAccess;
using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer.Repository;
using TorriRa.RDL;
using TorriRa.UI.Controls;
using TorriRa.UI.Properties;
using System.Windows;

namespace TorriRa.UI.Controls
{
    public partial class RibbonControlPresenter : TorriRa.BusinessLayer.ICommandPerformer
    {
        #region Private Members

        private FrameworkElement _selectedItem;
        private TorriRa.RDL.Style _selectedItemStyle;
        private FrameworkElement _selectedItemContainer;
        private TorriRa.RDL.Style _selectedItemContainerStyle;
        /// <summary>
        /// The view that every forwarding property reads and writes and whose events are
        /// subscribed; assigned once in the constructor and never replaced here.
        /// </summary>
        private IRibbonControl _ribbonControl;
        /// <summary>
        /// Engine through which DisplayMode reaches DocumentControlPresenter to ask whether a
        /// report is loaded and to get its command manager.
        /// </summary>
        private UIEngine _engine;
        /// <summary>
        /// Backing store for SelectedChartType; this class only stores and returns it and does not
        /// push it to the ribbon.
        /// </summary>
        private ChartTypeElement _selectedChartType;

        #endregion

        #region Constructors
        /// <summary>
        /// Both arguments must be non-null: InitEvents subscribes to events on ribbonControl
        /// straight away, and DisplayMode later dereferences engine.
        /// </summary>
        public RibbonControlPresenter(IRibbonControl ribbonControl, UIEngine engine)
        {
            _ribbonControl = ribbonControl;
            _engine = engine;

            // Runs after _ribbonControl is assigned, because each Init method attaches to that
            // field's events. It also reads UIEngine's static pane flags, so the ribbon starts out
            // matching the panes already open.
            InitEvents();
            // The engine's DataProviderList decides which data source kinds the ribbon reports as
            // supported.
            TorriRa.BusinessLayer.DataAccess.DataAccessEngine dae = TorriRa.BusinessLayer.SDK.GetDataAccessEngine();
            // Only SQL and OLEDB entries are copied; every other provider type in the list is
            // skipped. Each matching entry adds one item, so the ribbon's list keeps the order of
            // DataProviderList. For example, a list of ODBC, SQL, OLEDB gives SQL, OLEDB.
            foreach (DataProviderType dp in dae.DataProviderList)
            {
                if (dp == DataProviderType.SQL)
                {
                    _ribbonControl.SupportedDataSourceType.Add(DataProviderType.SQL);
                }
                else if (dp == DataProviderType.OLEDB)
                {
                    _ribbonControl.SupportedDataSourceType.Add(DataProviderType.OLEDB);
                }
            }

        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Pass-through to the ribbon's contact list check box. Besides explicit writes, the
        /// UIEngine ShowingContactList and ClosingContactList handlers wired in InitEvents also set
        /// it.
        /// </summary>
        public bool ContactListPaneChecked
        {
            get
            {
                return _ribbonControl.ContactListPaneChecked;
            }
            set
            {
                _ribbonControl.ContactListPaneChecked = value;
            }
        }

        /// <summary>
        /// Reads and writes the ribbon's DatasetsPaneChecked, note the plural name on the view
        /// side.
        /// </summary>
        public bool DatasetPaneChecked
        {
            get
            {
                return _ribbonControl.DatasetsPaneChecked;
            }
            set
            {
                _ribbonControl.DatasetsPaneChecked = value;
            }
        }

        public bool PasteButtonEnabled
        {
            get
            {
                return _ribbonControl.PasteButtonEnabled;
            }
            set
            {
                _ribbonControl.PasteButtonEnabled = value;
            }
        }

        /// <summary>
        /// Also driven by UIEngine's ShowingBrowser and ClosingBrowser events, wired in InitEvents,
        /// so it follows the repository browser pane even when the pane opens by other means.
        /// </summary>
        public bool RepositoryBrowserPaneChecked
        {
            get
            {
                return _ribbonControl.RepositoryBrowserPaneChecked;
            }
            set
            {
                _ribbonControl.RepositoryBrowserPaneChecked = value;
            }
        }

        /// <summary>
        /// Besides outside callers, the DisplayMode setter writes this: false in preview, and in
        /// design it is taken from the command manager's CanRedo.
        /// </summary>
        public bool RedoEnabled
        {
            get
            {
                return _ribbonControl.RedoButtonEnabled;
            }
            set
            {
                _ribbonControl.RedoButtonEnabled = value;
            }
        }

        /// <summary>
        /// Set the same way as RedoEnabled, from CanUndo in design mode and to false in preview.
        /// </summary>
        public bool UndoEnabled
        {
            get
            {
                return _ribbonControl.UndoButtonEnabled;
            }
            set
            {
                _ribbonControl.UndoButtonEnabled = value;
            }
        }

        /// <summary>
        /// Only this field holds the chart type; setting it does not update any ribbon control.
        /// </summary>
        public ChartTypeElement SelectedChartType
        {
            get
            {
                return _selectedChartType;
            }
            set
            {
                _selectedChartType = value;
            }
        }

        /// <summary>
        /// Write-only: the presenter keeps no copy, and the value goes straight to the ribbon's
        /// ReportLoaded.
        /// </summary>
        public bool IsReportLoaded
        {
            set
            {
                _ribbonControl.ReportLoaded = value;
            }
        }

        /// <summary>
        /// Like all the ReportPreview* properties after it, this keeps no state of its own, so a
        /// read returns whatever the view currently holds, including changes the view made itself.
        /// </summary>
        public bool ReportPreviewFirstPageEnabled
        {
            get
            {
                return _ribbonControl.ReportPreviewFirstPageEnabled;
            }
            set
            {
                _ribbonControl.ReportPreviewFirstPageEnabled = value;
            }
        }

        public bool ReportPreviewLastPageEnabled
        {
            get
            {
                return _ribbonControl.ReportPreviewLastPageEnabled;
            }
            set
            {
                _ribbonControl.ReportPreviewLastPageEnabled = value;
            }
        }

        public bool ReportPreviewNextPageEnabled
        {
            get
            {
                return _ribbonControl.ReportPreviewNextPageEnabled;
            }
            set
            {
                _ribbonControl.ReportPreviewNextPageEnabled = value;
            }
        }

        public bool ReportPreviewPreviousPageEnabled
        {
            get
            {
                return _ribbonControl.ReportPreviewPreviousPageEnabled;
            }
            set
            {
                _ribbonControl.ReportPreviewPreviousPageEnabled = value;
            }
        }

        /// <summary>
        /// The Checked variants carry toggle state for preview panes; the matching Enabled variants
        /// further down only control whether the button can be used.
        /// </summary>
        public bool ReportPreviewDocumentMapChecked
        {
            get
            {
                return _ribbonControl.ReportPreviewDocumentMapChecked;
            }
            set
            {
                _ribbonControl.ReportPreviewDocumentMapChecked = value;
            }
        }

        public bool ReportPreviewParametersPaneChecked
        {
            get
            {
                return _ribbonControl.ReportPreviewParametersPaneChecked;
            }
            set
            {
                _ribbonControl.ReportPreviewParametersPaneChecked = value;
            }
        }

        public bool ReportPreviewPrintPreviewChecked
        {
            get
            {
                return _ribbonControl.ReportPreviewPrintPreviewChecked;
            }
            set
            {
                _ribbonControl.ReportPreviewPrintPreviewChecked = value;
            }
        }

        public bool ReportPreviewFindEnabled
        {
            get
            {
                return _ribbonControl.ReportPreviewFindEnabled;
            }
            set
            {
                _ribbonControl.ReportPreviewFindEnabled = value;
            }
        }

        public bool ReportPreviewFitToWindowEnabled
        {
            get
            {
                return _ribbonControl.ReportPreviewFitToWindowEnabled;
            }
            set
            {
                _ribbonControl.ReportPreviewFitToWindowEnabled = value;
            }
        }

        public bool ReportPreviewPrintEnabled
        {
            get
            {
                return _ribbonControl.ReportPreviewPrintEnabled;
            }
            set
            {
                _ribbonControl.ReportPreviewPrintEnabled = value;
            }
        }

        public bool ReportPreviewPrintPreviewEnabled
        {
            get
            {
                return _ribbonControl.ReportPreviewPrintPreviewEnabled;
            }
            set
            {
                _ribbonControl.ReportPreviewPrintPreviewEnabled = value;
            }
        }

        public bool ReportPreviewRefreshEnabled
        {
            get
            {
                return _ribbonControl.ReportPreviewRefreshEnabled;
            }
            set
            {
                _ribbonControl.ReportPreviewRefreshEnabled = value;
            }
        }

        public bool ReportPreviewZoomEnabled
        {
            get
            {
                return _ribbonControl.ReportPreviewZoomEnabled;
            }
            set
            {
                _ribbonControl.ReportPreviewZoomEnabled = value;
            }
        }

        public bool ReportPreviewDocumentMapEnabled
        {
            get
            {
                return _ribbonControl.ReportPreviewDocumentMapEnabled;
            }
            set
            {
                _ribbonControl.ReportPreviewDocumentMapEnabled = value;
            }
        }

        public bool ReportPreviewParametersPaneEnabled
        {
            get
            {
                return _ribbonControl.ReportPreviewParametersPaneEnabled;
            }
            set
            {
                _ribbonControl.ReportPreviewParametersPaneEnabled = value;
            }
        }

        /// <summary>
        /// Pass-through for the page number box used while previewing.
        /// </summary>
        public bool CurrentPageTextBoxEnabled
        {
            get
            {
                return _ribbonControl.CurrentPageTextBoxEnabled;
            }
            set
            {
                _ribbonControl.CurrentPageTextBoxEnabled = value;
            }
        }

        
        /// <summary>
        /// The only property with logic: setting a mode also recalculates undo, redo and preview
        /// button availability.
        /// </summary>
        public Constants.RibbonControlDisplayMode DisplayMode
        {
            get
            {
                return _ribbonControl.DisplayMode;
            }

            set
            {
                // Leaves early when the mode is unchanged, so setting the same mode again does not
                // refresh undo and redo from the command manager.
                if (value == _ribbonControl.DisplayMode)
                    return;

                // The ribbon is switched before the button states below are written.
                _ribbonControl.DisplayMode = value;

                switch (value)
                {
                    // In preview, undo, redo and the preview button are turned off whatever the
                    // command manager says.
                    case Constants.RibbonControlDisplayMode.ReportPreview:
                        UndoEnabled = false;
                        RedoEnabled = false;
                        _ribbonControl.PreviewButtonEnabled = false;
                        break;
                    // DesignerView and any other mode value share this branch.
                    case Constants.RibbonControlDisplayMode.DesignerView:
                    default:
                        // With no report loaded nothing is written, and the buttons keep their
                        // last values. For example, going from preview to designer with no report
                        // leaves undo, redo and preview all disabled, as the preview branch set
                        // them.
                        if (_engine.DocumentControlPresenter.IsReportLoaded)
                        {
                            // CanUndo and CanRedo are read fresh on each mode change, so returning
                            // from preview restores exactly what the command history allows.
                            UndoEnabled = _engine.DocumentControlPresenter.ReportControl.GetCommandManager().CanUndo;
                            RedoEnabled = _engine.DocumentControlPresenter.ReportControl.GetCommandManager().CanRedo;
                            _ribbonControl.PreviewButtonEnabled = true;
                        }
                        break;

                }
            }
        }

        /// <summary>
        /// Pass-through controlling whether the ribbon shows its report preview tab.
        /// </summary>
        public bool ReportPreviewTabVisible
        {
            get
            {
                return _ribbonControl.ReportPreviewTabVisible;
            }
            set
            {
                _ribbonControl.ReportPreviewTabVisible = value;
            }
        }

        /// <summary>
        /// The four print header and footer check states below are pass-throughs. Their click
        /// handlers are wired in InitDesignRibbonTabEvents and receive the clicked control as
        /// sender.
        /// </summary>
        public bool PrintFooterFirstPageChecked
        {
            get
            {
                return _ribbonControl.PrintFooterFirstPageChecked;
            }
            set
            {
                _ribbonControl.PrintFooterFirstPageChecked = value;
            }
        }

        public bool PrintFooterLastPageChecked
        {
            get
            {
                return _ribbonControl.PrintFooterLastPageChecked;
            }
            set
            {
                _ribbonControl.PrintFooterLastPageChecked = value;
            }
        }
        
        public bool PrintHeaderFirstPageChecked
        {
            get
            {
                return _ribbonControl.PrintHeaderFirstPageChecked;
            }
            set
            {
                _ribbonControl.PrintHeaderFirstPageChecked = value;
            }
        }
        
        public bool PrintHeaderLastPageChecked
        {
            get
            {
                return _ribbonControl.PrintHeaderLastPageChecked;
            }
            set
            {
                _ribbonControl.PrintHeaderLastPageChecked = value;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Subscribes every ribbon group's handlers in turn, then syncs the two pane check boxes
        /// with UIEngine. It is called once from the constructor, so calling it again would attach
        /// each handler a second time.
        /// </summary>
        private void InitEvents()
        {
            InitAlignmentRibbonBarEvents();
            InitTextboxFormattingRibbonBarEvents();
            InitArrangeRibbonBarEvents();
            InitClipboardRibbonBarEvents();
            InitDataRibbonTabEvents();
            InitDesignRibbonTabEvents();
            InitFindRibbonBarEvents();
            InitFileMenuEvents();
            InitFontRibbonBarEvents();
            InitInsertRibbonTabEvents();
            InitMenuButtonEvents();
            InitQuickStyleRibbonBarEvents();
            InitShowHideRibbonBarEvents();
            InitSizeRibbonBarEvents();
            InitTBPropertiesRibbonBarEvents();
            InitTableStyleRibbonBarEvents();
            InitPropertiesRibbonBarEvents();
            InitDataRegionSortAndFilterRibbonBarEvents();
            InitRectangleDeleteRibbonBarEvents();

            InitReportPreviewEvents();
            InitReportViewsRibbonBarEvents();
            InitLayoutRibbonBarEvents();
            InitRowsAndColumnsRibbonBarEvents();
            InitMergeRibbonBarEvents();
            InitCellSizeRibbonBarEvents();
            InitTypeRibbonBarEvents();
            InitDataRibbonBarEvents();
            InitChartCurrentSelectionRibbonBarEvents();
            InitChartElementsRibbonBarEvents();
            InitChartQuickLayoutRibbonBarEvents();
            InitChartQuickStyleRibbonBarEvents();
            InitMatrixDataRibbonBarEvents();
            InitMatrixSizeRibbonBarEvents();
            InitTableDataRibbonBarEvents();
            InitTableSizeRibbonBarEvents();
            InitReportRegionEvents();
            InitHelpEvents();
            InitTemporaryEvents();

            // Handlers on UIEngine's static events keep the ribbon check box in step with the
            // contact list pane whoever opens or closes it.
            UIEngine.ShowingContactList += (sender, e) => ContactListPaneChecked = true;
            UIEngine.ClosingContactList += (sender, e) => ContactListPaneChecked = false;
            // The current state is read after subscribing, so a pane already open when the
            // presenter is built still shows as checked.
            ContactListPaneChecked = UIEngine.IsContactListControlShowing;
            UIEngine.ShowingBrowser += (sender, e) => RepositoryBrowserPaneChecked = true;
            UIEngine.ClosingBrowser += (sender, e) => RepositoryBrowserPaneChecked = false;
            // Same initial sync for the repository browser pane as for the contact list above.
            RepositoryBrowserPaneChecked = UIEngine.IsBrowseControlShowing;
        }

        private void InitFindRibbonBarEvents()
        {
            // The Find click opens the browse control rather than a find dialog of its own.
            _ribbonControl.FindClick += (sender, e) =>
            {
                ShowBrowseControl(); 
            };
        }

        /// <summary>
        /// Every File menu item maps to one parameterless method of this class; sender and event
        /// args are not used.
        /// </summary>
        private void InitFileMenuEvents()
        {
            _ribbonControl.CloseFileClick += (sender, e) =>
            {
                CloseFile(); 
            };
            _ribbonControl.AboutBoxClick += (sender, e) =>
            {
                LaunchAboutBox();
            };

            _ribbonControl.ExitClick += (sender, e) =>
            {
                Exit();
            };
            
            _ribbonControl.NewClick += (sender, e) =>
            {
                NewFile(); 
            };
            
            _ribbonControl.OpenClick += (sender, e) =>
            {
                OpenFile();
            };

            
            // Report server and repository each have separate open handlers, apart from the plain
            // OpenFile.
            _ribbonControl.OpenFromReportServerClick += (sender, e) =>
            {
                OpenFileFromReportServer();
            };

            _ribbonControl.OpenFromRepositoryClick += (sender, e) =>
            {
                OpenFileFromRepository(); 
            };

            _ribbonControl.SaveAsReportToLibraryClick += (sender, e) =>
            {
                SaveAsReportToLibrary();
            };

            _ribbonControl.PublishToReportServerClick += (sender, e) =>
            {
                PublishToReportServer(); 
            };
            
            _ribbonControl.SaveAsClick += (sender, e) =>
            {
                SaveAsFile(); 
            };

            _ribbonControl.SaveClick += (sender, e) =>
            {
                SaveFile(); 
            };
            
            _ribbonControl.ShareEveryoneClick += (sender, e) =>
            {
                ShareEveryone();
            };
            
            _ribbonControl.ReuseByMeClick += (sender, e) =>
            {
                ReuseByMe();
            };

            _ribbonControl.ShareMyContactsClick += (sender, e) =>
            {
                ShareMyContacts();
            };

            _ribbonControl.ImportAddInClick += (sender, e) =>
            {
                ImportAddIn();
            };
        }

        /// <summary>
        /// Undo and Redo clicks only forward. Their enabled state is managed through UndoEnabled,
        /// RedoEnabled and DisplayMode.
        /// </summary>
        private void InitMenuButtonEvents()
        {
            _ribbonControl.RedoClick += (sender, e) =>
            {
                Redo();
            };

            _ribbonControl.UndoClick += (sender, e) =>
            {
                Undo();
            };
        }

        /// <summary>
        /// Copy, cut and paste clicks forward without arguments. PasteButtonEnabled is the separate
        /// way to turn the paste button on or off.
        /// </summary>
        private void InitClipboardRibbonBarEvents()
        {
            _ribbonControl.CopyClick += (sender, e) =>
            {
                Copy();   
            };

            _ribbonControl.CutClick += (sender, e) =>
            {
                Cut();   
            };

            _ribbonControl.PasteClick += (sender, e) =>
            {
                Paste();   
            };
        }

        private void InitDataRibbonTabEvents()
        {
            _ribbonControl.SqlDataSourceClick += (sender, e) =>
            {
                // SQL, Oracle and ODBC pass an empty provider name; only the OLEDB button supplies
                // one.
                DataSourceDialog(DataProviderType.SQL, string.Empty);   
            };

            _ribbonControl.OLEDBDataSourceClick += (sender, e) =>
            {
                // The OLEDB source is opened with Constants.OracleOleDBProviderName as its
                // provider name, not an empty string.
                DataSourceDialog(DataProviderType.OLEDB, Constants.OracleOleDBProviderName);   
            };
            
            _ribbonControl.OracleDataSourceClick += (sender, e) =>
            {
                DataSourceDialog(DataProviderType.ORACLE, string.Empty);   
            };
            
            _ribbonControl.OdbcDataSourceClick += (sender, e) =>
            {
                DataSourceDialog(DataProviderType.ODBC, string.Empty);   
            };

            _ribbonControl.DataSetClick += (sender, e) =>
            {
                DataSetDialog();   
            };

            // The three Edit handlers are attached as method groups rather than lambdas, so they
            // receive the ribbon's sender and event args unchanged.
            _ribbonControl.EditDataSourceClick += EditDataSourceDialog;

            _ribbonControl.EditDataSetClick += EditDataSetDialog;

            _ribbonControl.EditFilterClick += EditFilterDialog;

            _ribbonControl.DataFieldPaneClick += (sender, e) =>
            {
                ShowDataFieldPane();   
            };
        }

        /// <summary>
        /// Header and footer print option clicks pass the sender on, unlike most handlers in this
        /// class. The two size change events forward with no arguments.
        /// </summary>
        private void InitDesignRibbonTabEvents()
        {
            _ribbonControl.PrintFooterFirstPageClick += (sender, e) =>
            {
                // The sender is handed over, so the handler gets the clicked control itself.
                PrintFooterFirstPageChange(sender);
            };

            _ribbonControl.PrintFooterLastPageClick += (sender, e) =>
            {
                PrintFooterLastPageChange(sender);
            };

            _ribbonControl.PrintHeaderFirstPageClick += (sender, e) =>
            {
                PrintHeaderFirstPageChange(sender);
            };

            _ribbonControl.PrintHeaderLastPageClick += (sender, e) =>
            {
                PrintHeaderLastPageChange(sender);
            };

            _ribbonControl.FooterSizeChange += (sender, e) =>
            {
                FooterHeightChange();
            };

            _ribbonControl.HeaderSizeChange += (sender, e) =>
            {
                HeaderHeightChange();
            };
        }

        /// <summary>
        /// Every Insert item draws or adds a report element through a method of this class; only
        /// AddExisting uses the event args.
        /// </summary>
        private void InitInsertRibbonTabEvents()
        {
            _ribbonControl.ChartClick += (sender, e) =>
            {
                DrawChart();
            };

            _ribbonControl.ImageDatabaseClick += (sender, e) =>
            {
                // Both image buttons go to one DrawImage, and the ImageSource value is the only
                // difference.
                DrawImage(ImageSource.Database);
            };

            _ribbonControl.ImageExternalClick += (sender, e) =>
            {
                DrawImage(ImageSource.External);
            };

            _ribbonControl.LineClick += (sender, e) =>
            {
                DrawLine();
            };

            _ribbonControl.ListClick += (sender, e) =>
            {
                DrawList();
            };

            _ribbonControl.MatrixClick += (sender, e) =>
            {
                DrawMatrix();
            };

            _ribbonControl.ParameterClick += (sender, e) =>
            {
                AddNewParameterToReport();
            };

            _ribbonControl.RectangleClick += (sender, e) =>
            {
                DrawRectangle();
            };

            _ribbonControl.NewRectangleGroupClick += (sender, e) =>
            {
                DrawNewRectangleGroup();
            };

            _ribbonControl.TableClick += (sender, e) =>
            {
                DrawTable();
            };

            _ribbonControl.TextBoxClick += (sender, e) =>
            {
                DrawTextBox();
            };

            _ribbonControl.AddFooterClick += (sender, e) =>
            {
                AddFooter();
            };

            _ribbonControl.AddHeaderClick += (sender, e) =>
            {
                AddHeader();
            };

            _ribbonControl.RemoveFooterClick += (sender, e) =>
            {
                RemoveFooter();
            };

            _ribbonControl.RemoveHeaderClick += (sender, e) =>
            {
                RemoveHeader();
            };

            _ribbonControl.AddExistingClick += (sender, e) =>
            {
                // The raw event args are passed on so the selection dialog can use what the ribbon
                // supplied.
                LaunchReportItemSelectionDialog(e);
            };

            _ribbonControl.BookmarkClick += (sender, e) =>
            {
                Bookmark();
            };

            _ribbonControl.HyperlinkClick += (sender, e) =>
            {
                Hyperlink();
            };
        }

        /// <summary>
        /// Show/hide clicks only forward. The check marks are also set by the UIEngine pane events
        /// wired in InitEvents.
        /// </summary>
        private void InitShowHideRibbonBarEvents()
        {
            _ribbonControl.ShowHideContactPaneClick += (sender, e) =>
            {
                ShowHideContactPane(); 
            };
            
            _ribbonControl.ShowHideRepositoryBrowserPaneClick += (sender, e) =>
            {
                ShowHideRepositoryBrowserPane(); 
            };
        }

        /// <summary>
        /// Uses "as", so args of any other type reach the handler as null instead of throwing here.
        /// </summary>
        private void InitSizeRibbonBarEvents()
        {
            _ribbonControl.HeightChange += (sender, e) =>
            {
                // The matrix and table size bars are wired to this same HeightChange, so one
                // method serves three ribbon groups and only the passed args differ.
                HeightChange((e as ReportItemTypeEventArgs)); 
            };
            
            _ribbonControl.WidthChange += (sender, e) =>
            {
                WidthChange((e as ReportItemTypeEventArgs)); 
            };

            // Opens the size dialog with the same ReportItemTypeEventArgs cast; a mismatched args
            // type arrives as null.
            _ribbonControl.LaunchSizeDialog += (sender, e) =>
            {
                LaunchSizeDialog((e as ReportItemTypeEventArgs)); 
            };
        }

        private void InitMatrixDataRibbonBarEvents()
        {
            _ribbonControl.MatrixEditGroupingClick += (sender, e) =>
            {
                ShowMatrixEditGroupingDialog(); 
            };
        }

        /// <summary>
        /// Matrix height and width edits share the generic HeightChange and WidthChange handlers
        /// with the Size bar.
        /// </summary>
        private void InitMatrixSizeRibbonBarEvents()
        {
            _ribbonControl.MatrixHeightChange += (sender, e) =>
            {
                HeightChange((e as ReportItemTypeEventArgs)); 
            };
            
            _ribbonControl.MatrixWidthChange += (sender, e) =>
            {
                WidthChange((e as ReportItemTypeEventArgs)); 
            };
        }

        /// <summary>
        /// Table grouping has its own dialog method, separate from the matrix one above.
        /// </summary>
        private void InitTableDataRibbonBarEvents()
        {
            _ribbonControl.TableEditGroupingClick += (sender, e) =>
            {
                ShowTableEditGroupingDialog(); 
            };
        }

        /// <summary>
        /// Same shared HeightChange and WidthChange routing as the matrix size bar, with args cast
        /// by "as".
        /// </summary>
        private void InitTableSizeRibbonBarEvents()
        {
            _ribbonControl.TableHeightChange += (sender, e) =>
            {
                HeightChange((e as ReportItemTypeEventArgs)); 
            };
            
            _ribbonControl.TableWidthChange += (sender, e) =>
            {
                WidthChange((e as ReportItemTypeEventArgs)); 
            };
        }

        /// <summary>
        /// All four z-order buttons go to ZIndexChange: bring forward and send backward pass 1 and
        /// -1, bring to front and send to back pass 100 and -100. The sign gives the direction.
        /// </summary>
        private void InitArrangeRibbonBarEvents()
        {
            _ribbonControl.BringForwardClick += (sender, e) =>
            {
              ZIndexChange(1);
            };

            _ribbonControl.BringToFrontClick += (sender, e) =>
            {
                ZIndexChange(100);
            };

            _ribbonControl.SendBackwardClick += (sender, e) =>
            {
                ZIndexChange(-1);
            };
            
            _ribbonControl.SendToBackClick += (sender, e) =>
            {
                ZIndexChange(-100);
            };

            _ribbonControl.SelectionPaneClick += (sender, e) =>
            {
                SelectionPane();
            };

            // GrpClick and GroupClick are two separate events with separate handlers, Grp and
            // Group.
            _ribbonControl.GrpClick += (sender, e) =>
            {
                Grp(); 
            };

            _ribbonControl.GroupClick += (sender, e) =>
            {
                Group();
            };
        }

        /// <summary>
        /// Font events forward without reading args, so the handlers must take the chosen font,
        /// size or colour from elsewhere.
        /// </summary>
        private void InitFontRibbonBarEvents()
        {
            _ribbonControl.FontColourClick += (sender, e) =>
            {
                FontColourChange();
            };

            _ribbonControl.FontSelectionChange += (sender, e) =>
            {
                FontChange();
            };

            _ribbonControl.FontSizeSelectionChange += (sender, e) =>
            {
                FontSizeChange();
            };

            // Increase and decrease share one FontSizeChange overload, and the DirectionMovement
            // value picks the direction; the parameterless overload handles a size picked from the
            // list.
            _ribbonControl.IncreaseFontSizeClick += (sender, e) =>
            {
                FontSizeChange(Constants.DirectionMovement.Increment);
            };
            
            _ribbonControl.DecreaseFontSizeClick += (sender, e) =>
            {
                FontSizeChange(Constants.DirectionMovement.Decrement);
            };
            
            _ribbonControl.BoldClick += (sender, e) =>
            {
                TextBoldChange();
            };

            _ribbonControl.ItalicClick += (sender, e) =>
            {
                TextItalicChange();  
            };

            // No decoration calls a separate clearing method instead of passing a TextDecoration
            // value to TextDecorationChange.
            _ribbonControl.NoDecorationClick += (sender, e) =>
            {
                TextDecorationClear();
            };

            // Underline, strikethrough and overline all go to TextDecorationChange, each with its
            // own enum value; LineThrough is the strikethrough value.
            _ribbonControl.UnderlineClick += (sender, e) =>
            {
                TextDecorationChange(BusinessLayer.Report.TextDecoration.Underline);
            };

            _ribbonControl.StrikethroughClick += (sender, e) =>
            {
                TextDecorationChange(BusinessLayer.Report.TextDecoration.LineThrough);
            };

            _ribbonControl.OverlineClick += (sender, e) =>
            {
                TextDecorationChange(BusinessLayer.Report.TextDecoration.Overline);
            };
        }

        /// <summary>
        /// Horizontal buttons, including General, go to HorizontalAlignment with a TextAlign value.
        /// Vertical buttons go to VerticalAlignment, and direction and writing mode buttons each
        /// pass one enum value.
        /// </summary>
        private void InitAlignmentRibbonBarEvents()
        {
            _ribbonControl.AlignLeftClick += (sender, e) =>
            {
                HorizontalAlignment(BusinessLayer.Report.TextAlign.Left);
            };

            _ribbonControl.AlignCenterClick += (sender, e) =>
            {
                HorizontalAlignment(BusinessLayer.Report.TextAlign.Center);
            };

            _ribbonControl.AlignRightClick += (sender, e) =>
            {
                HorizontalAlignment(BusinessLayer.Report.TextAlign.Right);
            };
            
            _ribbonControl.AlignGeneralClick += (sender, e) =>
            {
                HorizontalAlignment(BusinessLayer.Report.TextAlign.General);
            };

            _ribbonControl.AlignTopClick += (sender, e) =>
            {
                VerticalAlignment(BusinessLayer.Report.VerticalAlign.Top);
            };

            _ribbonControl.AlignMiddleClick += (sender, e) =>
            {
                VerticalAlignment(BusinessLayer.Report.VerticalAlign.Middle);
            };

            _ribbonControl.AlignBottomClick += (sender, e) =>
            {
                VerticalAlignment(BusinessLayer.Report.VerticalAlign.Bottom);
            };

            _ribbonControl.LTRClick += (sender, e) =>
            {
                // Calls WriteDrirection by its name as declared.
                WriteDrirection(BusinessLayer.Report.Direction.LeftToRight);
            };

            _ribbonControl.RTLClick += (sender, e) =>
            {
                WriteDrirection(BusinessLayer.Report.Direction.RightToLeft);
            };

            // LRTB and TBRL map to the two WritingMode values passed to WriteMode.
            _ribbonControl.LRTBClick += (sender, e) =>
            {
                WriteMode(BusinessLayer.Report.WritingMode.LeftToRightAndTopToBottom);
            };

            _ribbonControl.TBRLClick += (sender, e) =>
            {
                WriteMode(BusinessLayer.Report.WritingMode.TopToBottomAndRightToLeft);
            };

            // Shrink-to-fit and wrap-text clicks pass no value, so each handler decides the new
            // setting itself.
            _ribbonControl.ShrinkToFitClick += (sender, e) =>
            {
                ShrinkToFitChange();
            };

            _ribbonControl.WrapTextClick += (sender, e) =>
            {
                WrapTextChange();
            };
        }

        /// <summary>
        /// Number format buttons each call a dedicated method; only the expression button passes
        /// its event args.
        /// </summary>
        private void InitTextboxFormattingRibbonBarEvents()
        {
            _ribbonControl.TextboxFormatSelectionChange += (sender, e) =>
            {
                TextboxFormatChange();
            };

            _ribbonControl.ButtonAccountingClick += (sender, e) =>
            {
                TextboxFormatCurrency();
            };

            _ribbonControl.ButtonPercentClick += (sender, e) =>
            {
                TextboxFormatPercent();
            };
            
            _ribbonControl.ButtonCommaClick += (sender, e) =>
            {
                TextboxFormatNumber();
            };
            
            // One method handles both decimal buttons, with true to add a decimal place and false
            // to remove one.
            _ribbonControl.ButtonIncreaseDecimalClick += (sender, e) =>
            {
                TextboxFormatChangeDecimal(true);
            };
            
            _ribbonControl.ButtonDecreaseDecimalClick += (sender, e) =>
            {
                TextboxFormatChangeDecimal(false);
            };

            _ribbonControl.ButtonExpressionClick += (sender, e) =>
            {
                // Cast with "as", so args of another type arrive as null.
                TextboxFormatExpression(e as ReportItemTypeEventArgs);
            };
        }
        #endregion
    }
}
