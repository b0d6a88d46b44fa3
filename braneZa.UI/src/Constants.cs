namespace TorriRa.UI
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Constants of the designer UI. It extends the SDK's constants, so the designer reaches both
    /// (Constants.TableDefaults, Constants.RdlObjectType, ...) under one name.
    /// </summary>
    public class Constants : TorriRa.Sdk.Constants
    {
        #region Enums
        /// <summary>
        /// Where the values of a report parameter's valid values or default value come from.
        /// </summary>
        public enum ParameterValuesSourceType
        {
            Null,
            ParameterValues,
            DataSet,
            DatasetReference
        }

        /// <summary>
        /// What the document area shows: the designer or the report preview.
        /// </summary>
        public enum RibbonControlDisplayMode
        {
            DesignerView,
            ReportPreview
        }

        public enum ListViewMode
        {
            Detail,
            MediumIcon,
            LargeIcon
        }

        public enum PageNavigation
        {
            FirstPage,
            PreviousPage,
            NextPage,
            LastPage
        }

        public enum ReportItemMoveDirection
        {
            Up,
            Down,
            Left,
            Right
        }

        public enum NewReportType
        {
            Normal,
            Tabular,
            Matrix
        }

        public enum DirectionMovement
        {
            Increment,
            Decrement
        }

        public enum ReportAccessType
        {
            Unrestricted
        }
        #endregion

        #region Strings
        public static readonly string ProductName = "TorriRa";
        public static readonly string InchSymbol = "\"";
        public static readonly string NullValueString = "(Null)";
        public static readonly string BlankValueString = string.Empty;
        public static readonly string MaskedPassword = "********";
        public static readonly string AccessOleDBProviderName = "Microsoft.Jet.OLEDB.4.0";
        public static readonly string OracleOleDBProviderName = "OraOLEDB.Oracle";
        #endregion

        #region Numbers
        /// <summary>Decimals shown for sizes in inches.</summary>
        public static readonly int UIDecimalAccuracy = 2;
        public static readonly int NumericTextBoxLength = 6;
        /// <summary>Largest page width or height, in inches.</summary>
        public static readonly double MaxPageSize = 160;
        public static readonly int MinFontSize = 1;
        public static readonly int MaxFontSize = 200;
        /// <summary>Distance, in inches, an arrow key moves a report item.</summary>
        public static readonly double NudgeModifier = 0.01;
        /// <summary>Distance, in inches, each further paste of the same items is shifted.</summary>
        public static readonly double PastedObjectShiftDistance = 0.125;
        /// <summary>Top of a newly inserted image, in pixels.</summary>
        public static readonly double DefaultImageTopValue = 10;
        public static readonly int DataFilterYearNumYearsInPastToShow = 20;

        public static readonly double DataFilterControlDialogMinWidth = 600;
        public static readonly double DataFilterControlDialogMinHeight = 400;
        public static readonly double ParameterEditorControlDialogMinWidth = 560;
        public static readonly double ParameterEditorControlDialogMinHeight = 480;
        public static readonly double TableGroupingOptionsTabControlWidth = 480;
        public static readonly double TableGroupingOptionsTabControlHeight = 400;
        public static readonly double TableGroupingOptionsTabControlMinimumWidth = 360;
        public static readonly double TableGroupingOptionsTabControlMinimumHeight = 300;
        public static readonly double WizardWindowDefaultChildContentWidth = 640;
        public static readonly double WizardWindowDefaultChildContentHeight = 480;
        #endregion

        #region Adorners
        public static readonly double SelectionAdornerBorderThickness = 1;
        public static readonly double SelectionAdornerCornerCircleRadius = 3;
        public static readonly double ChartSelectionAdornerBorderThickness = 4;
        public static readonly double ChartSelectionAdornerCornerCircleRadius = 2;
        public static readonly double SimpleRectangleAdornerOuterBorderThickness = 1;
        public static readonly double? ReportItemHighlightAdornerMaxHeightForTextbox = 20;

        public static readonly Size ResizingAdornerDefaultThumbSize = new Size(7, 7);
        public static readonly Size ResizingAdornerThumbSizeForLine = new Size(7, 7);
        public static readonly Brush ResizingAdornerDefaultThumbBrush = Brushes.White;
        public static readonly double ResizingAdornerDefaultThumbOpacity = 0.8;

        public static readonly SolidColorBrush AdornerBorderSolidBrush = Brushes.SteelBlue;
        public static readonly SolidColorBrush AdornerBorderSolidLightBrush = Brushes.LightSteelBlue;
        public static readonly GradientBrush AdornerGradientBrushHorizontal = new LinearGradientBrush(Colors.LightSteelBlue, Colors.White, 0);
        public static readonly GradientBrush AdornerGradientBrushVertical = new LinearGradientBrush(Colors.White, Colors.LightSteelBlue, 90);

        public static readonly Brush ReportItemHighlightAdornerBrush = new SolidColorBrush(Color.FromArgb(0x40, 0x46, 0x82, 0xB4));
        public static readonly Pen ReportItemHighlightAdornerPen = new Pen(Brushes.SteelBlue, 1);

        public static readonly Color GridControlSplitterDefaultColor = Colors.LightGray;
        public static readonly int GridControlSplitterDefaultThicknessInDi = 1;
        public static readonly double GridControlSplitterMinimumHitTestableThicknessInDi = 5;
        public static readonly Pen GridControlSplitterDefaultPenWhenResizing = new Pen(Brushes.SteelBlue, 1) { DashStyle = DashStyles.Dash };
        #endregion

        #region Wizard placement
        /// <summary>
        /// A table made by the wizard starts a quarter inch from the top of the body, or a quarter
        /// of the body's height when the body is lower than an inch.
        /// </summary>
        public static double GetTableWizardInitialTopInInches(double bodyHeightInInches)
        {
            return System.Math.Min(0.25, bodyHeightInInches / 4);
        }

        /// <summary>
        /// A table made by the wizard starts a quarter inch from the left edge of the report, or a
        /// quarter of the report's width when the report is narrower than an inch.
        /// </summary>
        public static double GetTableWizardInitialLeftInInches(double reportWidthInInches)
        {
            return System.Math.Min(0.25, reportWidthInInches / 4);
        }

        public static double GetMatrixWizardInitialTopInInches(double bodyHeightInInches)
        {
            return GetTableWizardInitialTopInInches(bodyHeightInInches);
        }

        public static double GetMatrixWizardInitialLeftInInches(double reportWidthInInches)
        {
            return GetTableWizardInitialLeftInInches(reportWidthInInches);
        }
        #endregion
    }
}
