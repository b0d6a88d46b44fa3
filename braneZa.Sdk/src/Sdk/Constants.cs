using System;
using System.Collections.Generic;
using TorriRa.RDL;

namespace TorriRa.Sdk
{
	/// <summary>
	/// Constants used throughout the SDK.
	/// </summary>
	public class Constants
	{
		/// <summary>
		/// Margin used around grouping containers.
		/// </summary>
		public static readonly double GroupingContainerMargin = 0.05;

		/// <summary>
		/// Maximum length of a friendly name.
		/// </summary>
		public static readonly int MaxFriendlyNameLength = 64;

		/// <summary>
		/// Thickness of a grid splitter in inches.
		/// </summary>
		public static readonly double GridSplitterThicknessInInches = 0.05;

		/// <summary>
		/// Deployment licence key handed to the chart library. No key ships with this source, so
		/// the chart library's own licence check stays in force.
		/// </summary>
		public static readonly string ChartDeploymentLicenseKey = string.Empty;

		#region Table defaults
		/// <summary>
		/// Defaults used when creating tables
		/// </summary>
		public static class TableDefaults
		{
			#region Column defaults
			/// <summary>
			/// Gets the default column size.
			/// </summary>
			public static readonly string ColumnSize = "1in";
			#endregion

			#region Row defaults
			/// <summary>
			/// Gets the default row size.
			/// </summary>
			public static readonly string RowSize = "0.25in";
			#endregion

			#region Table Size defaults
			/// <summary>
			/// Gets the default number of columns when creating a table.
			/// </summary>
			public static readonly int Columns = 3;
			/// <summary>
            /// Gets the default number of header rows when creating a table.
			/// </summary>
			public static readonly int HeaderRows = 1;
			/// <summary>
            /// Gets the default number of detail rows when creating a table.
			/// </summary>
			public static readonly int DetailsRows = 1;
			/// <summary>
            /// Gets the default number of footer rows when creating a table.
			/// </summary>
			public static readonly int FooterRows = 1;
			#endregion

			#region Bound Table defaults
			/// <summary>
			/// Specifies the minimum cell width
			/// </summary>
			public static readonly double MinCellWidthInDiUnits = 10d;
			/// <summary>
			/// Specifies the minimum cell height
			/// </summary>
			public static readonly double MinCellHeightInDiUnits = 10d;
			/// <summary>
			/// Specifies the width of the row selector buttons
			/// </summary>
			public static readonly double RowSelectorButtonWidth = 20d;
			/// <summary>
			/// Specifies the height of the column selector buttons
			/// </summary>
			public static readonly double ColumnSelectorButtonHeight = 20d;
			#endregion
		}
		#endregion

		#region Chart defaults
		/// <summary>
		/// Defaults used when creating Charts
		/// </summary>
		public static class ChartDefaults
		{
			/// <summary>
			/// No maximum title length by default. The value is a nullable int left empty, and it
			/// is mutable rather than readonly, so it can be assigned at run time.
			/// </summary>
			public static System.Nullable<int> MaxTitleLength = new System.Nullable<int>();

			/// <summary>
			/// Number of data points to assume per series for design purpose
			/// </summary>
			public static readonly int NumPointsPerSeries = 6;

			/// <summary>
			/// Number of series per group for design purpose
			/// </summary>
			public static readonly int NumSeriesPerDynamicGrouping = 3;

			/// <summary>
			/// Number of groups to display per DynamicCategory for which a CustomLabel exists
			/// </summary>
			public static readonly int NumDynamicCategoryForCustomLabel = 2;

			/// <summary>
			/// Number of generated point labels to use as class labels.
			/// These point class labels will be individualy re-formatted and will clash if the associated value does not exist.
			/// </summary>
			public static readonly int NumCustomLabels = 2;

			/// <summary>
			/// Horizontal offset of label from Center X of chart
			/// </summary>
			public static readonly int DataLabelCenterXOffset = 0;

			/// <summary>
			/// Vertical offset of label from Center Y of chart
			/// </summary>
			public static readonly int DataLabelCenterYOffset = -8;

			/// <summary>
			/// Specifies the minimum chart height
			/// </summary>
			public static readonly double MinChartHeight = 150d;

			/// <summary>
			/// Specifies the minimum chart width
			/// </summary>
			public static readonly double MinChartWidth = 250d;

			/// <summary>
			/// Ratio to get alternate color.
			/// </summary>
			public static readonly double InterlacedColorRatio = 0.8;

			/// <summary>
			/// Alpha channel to use for interlaced colors.
			/// </summary>
			public static readonly short InterlacedColorAlpha = 128;

			/// <summary>
			/// Default slice size for Pie and Doughnut charts in %
			/// </summary>
			public static readonly short DefaultPieDoughnutSliceSize = 10;

			/// <summary>
			/// The predefined values we use to make preview smarter.
			/// </summary>
			public static readonly double[,] PredefinedValues = 
			{
				{0.75,0.95,0.1,0.2,0.5,0.55}, 
				{0.95,0.5,0.4,0.7,0.55,0.65},
				{0.25,0.35,0.8,0.5,0.65,0.85}, 
				{0.15,0.55,0.2,0.4,0.15,0.5}, 
				{0.55,0.15,0.5,0.3,0.25,0.45},
				{0.45,0.85,0.9,0.1,0.85,0.25},
				{0.85,0.45,0.75,0.1,0.85,0.95}
			};
		}
		#endregion

		#region Textbox defaults
		/// <summary>
		/// Defaults used when creating textboxes
		/// </summary>
		public static class TextboxDefaults
		{
            /// <summary>
            /// A string representation of 0 in
            /// </summary>
            public static readonly string ZeroLength = "0 in";

            /// <summary>
            /// Default height of 0.2 in
            /// </summary>
			public static readonly string DefaultHeight = "0.2 in";

			/// <summary>
			/// Default width of 1.1 in
			/// </summary>
			public static readonly string DefaultWidth = "1.1 in";

            /// <summary>
            /// Specifies the minimum textbox height
            /// </summary>
            public static double MinHeight = 10;

            /// <summary>
            /// Specifies the minimum textbox width
            /// </summary>
            public static double MinWidth = 10;
		}
		#endregion

		#region Image defaults
		/// <summary>
		/// Defaults used when creating images
		/// </summary>
		public static class ImageDefaults
		{
            /// <summary>
            /// Specifies the minimum image height
            /// </summary>
            public static double MinHeight = 10;

            /// <summary>
            /// Specifies the minimum image width
            /// </summary>
            public static double MinWidth = 10;
		}
		#endregion

		#region Line defaults
		/// <summary>
		/// Defaults used when creating lines
		/// </summary>
		public static class LineDefaults
		{
            /// <summary>
            /// A string representation of 0 in
            /// </summary>
			public static readonly string ZeroLength = "0 in";

		    /// <summary>
			/// Default height of 1 in
			/// </summary>
			public static readonly string DefaultHeight = "1 in";

		    /// <summary>
		    /// Default width of 1 in
		    /// </summary>
		    public static readonly string DefaultWidth = "1 in";

		    /// <summary>
            /// Specifies the minimum line height
            /// </summary>
            public static System.Nullable<double> MinHeight = null;

            /// <summary>
            /// Specifies the minimum line width
            /// </summary>
            public static System.Nullable<double> MinWidth = null;
		}
		#endregion

		#region List defaults
		/// <summary>
		/// Defaults used when creating lists
		/// </summary>
		public static class ListDefaults
		{
            /// <summary>
            /// Specifies the minimum list height
            /// </summary>
            public static double MinHeight = 10;

            /// <summary>
            /// Specifies the minimum list width
            /// </summary>
            public static double MinWidth = 10;
		}
		#endregion

		#region Matrix defaults
		/// <summary>
		/// Defaults used when creating matrices
		/// </summary>
		public static class MatrixDefaults
		{
			/// <summary>
			/// Initial column width in inches.
			/// </summary>
			public static readonly double ColumnSizeInches = 1;

			/// <summary>
			/// The initial column width as a string.
			/// </summary>
			public static readonly string ColumnSize = ColumnSizeInches.ToString(RDLSize.NumericFormatProvider) + " in";

			/// <summary>
			/// The initial row height in inches.
			/// </summary>
			public static readonly double RowSizeInches = 0.25;

			/// <summary>
			/// The initial row height as a string.
			/// </summary>
			public static readonly string RowSize = RowSizeInches.ToString(RDLSize.NumericFormatProvider) + " in";

			/// <summary>
			/// The initial number of columns in the matrix.
			/// </summary>
			public static readonly int Columns = 3;

			/// <summary>
			/// The initial number of rows in the matrix.
			/// </summary>
			public static readonly int Rows = 2;

			/// <summary>
			/// Specifies where, horizontally, the matrix should be positioned.
			/// This is done to get beyond the 'auto hide' borders ... a work around for the tools.
			/// </summary>
			public static readonly int InitialLeftPositionInDiUnits = 96;

            /// <summary>
            /// Specifies the width of the row selector buttons
            /// </summary>
            public static readonly double RowSelectorButtonWidth = 20;

            /// <summary>
            /// Specifies the minimum height of the column selector buttons
            /// </summary>
            public static readonly double ColumnSelectorButtonHeight = 20;

			/// <summary>
			/// Specifies the minimum cell width
			/// </summary>
			public static readonly double MinCellWidthInDiUnits = Constants.TableDefaults.MinCellWidthInDiUnits;

			/// <summary>
			/// Specifies the minimum cell height
			/// </summary>
			public static readonly double MinCellHeightInDiUnits = Constants.TableDefaults.MinCellHeightInDiUnits;
		}
		#endregion

        #region Rectangle defaults
        /// <summary>
        /// Defaults used when creating rectangles
        /// </summary>
        public static class RectangleDefaults
        {
            /// <summary>
            /// Specifies the minimum rectangle height
            /// </summary>
            public static double MinHeight = 10;

            /// <summary>
            /// Specifies the minimum rectangle width
            /// </summary>
            public static double MinWidth = 10;
        }
        #endregion

		#region Positioning stuff
		/// <summary>
		/// Specifies where a new item ought to be placed relative to the current item
		/// </summary>
		public enum InsertPosition
		{
			/// <summary>
            /// Indicates before the currently selected item
			/// </summary>
			Before,

			/// <summary>
			/// Indicates after in the list.
			/// </summary>
			After
		}
		#endregion

		#region RdlObjectType
        /// <summary>
        /// Used to describe the type of the RDL Object.
        /// </summary>
        public enum RdlObjectType
        {
            /// <summary>
            /// Indicates an object of type <see cref="Chart"/>.
            /// </summary>
            Chart,

            /// <summary>
            /// Indicates an object of type <see cref="DataSet"/>.
            /// </summary>
            DataSet,

            /// <summary>
            /// Indicates an object of type <see cref="DataSource"/>.
            /// </summary>
            DataSource,

            /// <summary>
            /// Indicates an object of type <see cref="Image"/>.
            /// </summary>
            Image,

            /// <summary>
            /// Indicates an object of type <see cref="EmbeddedImage"/>.
            /// </summary>
            EmbeddedImage,

            /// <summary>
            /// Indicates an object of type <see cref="Line"/>.
            /// </summary>
            Line,

            /// <summary>
            /// Indicates an object of type <see cref="List"/>.
            /// </summary>
            List,

            /// <summary>
            /// Indicates an object of type <see cref="Matrix"/>.
            /// </summary>
            Matrix,

            /// <summary>
            /// Indicates an object of type <see cref="Parameter"/>.
            /// </summary>
            Parameter,

            /// <summary>
            /// Indicates an object of type <see cref="Rectangle"/>.
            /// </summary>
            Rectangle,

            /// <summary>
            /// Indicates an object of type <see cref="Table"/>.
            /// </summary>
            Table,

            /// <summary>
            /// Indicates an object of type <see cref="TextBox"/>.
            /// </summary>
            TextBox,

            /// <summary>
            /// Indicates nothing.
            /// </summary>
            None,

            /// <summary>
            /// Indicates the report itself.
            /// </summary>
            Report,

            /// <summary>
            /// Indicates the report body.
            /// </summary>
            Body,

            /// <summary>
            /// Indicates an object of type <see cref="Subreport"/>.
            /// </summary>
            Subreport,

            /// <summary>
            /// Indicates a cell of a table.
            /// </summary>
            TableCell,

            /// <summary>
            /// Indicates a report parameter that can be picked in the designer.
            /// </summary>
            SelectableParameter,

            /// <summary>
            /// Indicates the designer control of a report item, whatever its kind.
            /// </summary>
            ReportItemControl,

            /// <summary>
            /// Indicates the designer control of a table, as opposed to the RDL table.
            /// </summary>
            TableControl,

            /// <summary>
            /// Indicates the designer control of a matrix, as opposed to the RDL matrix.
            /// </summary>
            MatrixControl
        }
        #endregion RdlObjectType

	}
}
