#region Using
using System;
using System.Linq;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

using Chart = TorriRa.RDL.Chart;
using Image = TorriRa.RDL.Image;
using Matrix = TorriRa.RDL.Matrix;
using Table = TorriRa.RDL.Table;
#endregion

namespace TorriRa.Sdk.Commands
{
   /// <summary>
   /// Helper of ReportItemCommandFactory.  This internal class separate things that
   /// do not affect ReportItemCommandFactory's top-level/primary abstraction out from the factory.
   /// </summary>
   internal static class ReportItemCommandFactoryHelper
   {
      /// <summary>
      /// Get the IReportItemContainer object who owns an RDL item collection
      /// </summary>
      /// <param name="itemCollection">The RDL item collection to find parent for</param>
      /// <returns></returns>
      public static IReportItemContainer GetContainerOfCollection(ReportItems itemCollection)
      {
         // Returns null, after logging, when the collection is missing; callers must treat null as
         // "no container" rather than expect an exception.
         if (itemCollection == null)
         {
            if (Logger.IsErrorEnabled) Logger.Error("CreateChangeParentCommand() parameter item collection is null");
            return null;
         }

         // The owner is taken from the collection's ParentElement, so a collection that is not yet
         // attached to a container yields null.
         IReportItemContainer targetContainer = itemCollection.ParentElement as IReportItemContainer;
         if (targetContainer == null)
         {
            if (Logger.IsErrorEnabled) Logger.Error(
               "CreateChangeParentCommand() the parent of param collection does not implement IReportItemContainer; it's a " +
               (itemCollection.ParentElement != null ? itemCollection.ParentElement.GetType().ToString() : "null"));
            return null;
         }

         return targetContainer;
      }

      /// <summary>
      /// Create an AddCommand that puts a pre-built ReportItem into target collection at desired size/position
      /// </summary>
      /// <param name="reportItem"></param>
      /// <param name="targetParentRdlCollection"></param>
      /// <param name="top">Cstr to RDLSize; null for this parameter means not to change the item's top</param>
      /// <param name="left">Cstr to RDLSize; null for this parameter means not to change the item's left</param>
      /// <param name="height">Cstr to RDLSize; null for this parameter means not to change the item's height</param>
      /// <param name="width">Cstr to RDLSize; null for this parameter means not to change the item's width</param>
      /// <returns></returns>
      public static IUndoableCommand CreateSimpleAddCommand(ReportItem reportItem, ReportItems targetParentRdlCollection, string top, string left, string height, string width)
      {
         // Sizing happens before the move, so the item arrives in its new parent already at the
         // requested position and size.
         bool ret = PrepareSimpleAddCommand(reportItem, top, left, height, width);
         // A false result here only means the item was null; RDL size errors are rethrown by
         // PrepareSimpleAddCommand instead of returning false.
         if (ret == false)
         {
            return null;
         }
         return ReportItemCommandFactory.Instance.CreateChangeParentCommand(reportItem, targetParentRdlCollection);
      }

      /// <summary>
      /// Create an AddCommand that puts a pre-built ReportItem into target collection at desired size/position
      /// </summary>
      /// <param name="reportItem"></param>
      /// <param name="container">The IReportItemContainer object that is going to be the new parent of the reportItem</param>
      /// <param name="top">Cstr to RDLSize; null for this parameter means not to change the item's top</param>
      /// <param name="left">Cstr to RDLSize; null for this parameter means not to change the item's left</param>
      /// <param name="height">Cstr to RDLSize; null for this parameter means not to change the item's height</param>
      /// <param name="width">Cstr to RDLSize; null for this parameter means not to change the item's width</param>
      /// <returns></returns>
      public static IUndoableCommand CreateSimpleAddCommand(ReportItem reportItem, IReportItemContainer container, string top, string left, string height, string width)
      {
         bool ret = PrepareSimpleAddCommand(reportItem, top, left, height, width);
         if (ret == false)
         {
            return null;
         }
         return ReportItemCommandFactory.Instance.CreateChangeParentCommand(reportItem, container);
      }

      #region RDL embedded image creation
      /// <summary>
      /// Create an RDL image object with default settings
      /// </summary>
      /// <param name="imageData">An image object</param>
      /// <param name="embeddedImageName">Name of an embedded image to be created</param>
      /// <param name="imgTopInInches">Default top of the image object</param>
      /// <param name="imgLeftInInches">The default left of the image object</param>
      /// <returns></returns>
      public static Image CreateRdlEmbeddedImage(System.Drawing.Image imageData, string embeddedImageName, double imgTopInInches, double imgLeftInInches)
      {
         // An empty name is rejected as well as null, since the embedded image is registered under
         // this name.
         if (imageData == null || String.IsNullOrEmpty(embeddedImageName))
         {
            Logger.Error("CreateDefaultRdlEmbeddedImage() image data or name is null");
            return null;
         }

         Image rdlImage = ReportItemFactory.CreateReportItem(
             imageData, ImageSource.Embedded, embeddedImageName);
         if (rdlImage == null)
         {
            Logger.Error("CreateDefaultRdlEmbeddedImage() failed to create RDL embedded image object!");
            return null;
         }

         // The bitmap's pixel height and width are turned into inches through RDLSize, so the
         // image starts at its natural size rather than a fixed default.
         double imgHeightInInches = ConvertDiToInches(imageData.Height);
         double imgWidthInInches = ConvertDiToInches(imageData.Width);

         // Position and size are built as strings such as "1.5in" for FromString; the double is
         // formatted with RDLSize.NumericFormatProvider here.
         ReportItemCommandFactoryHelper.SetReportItemSize(
             rdlImage,
             imgTopInInches.ToString(RDLSize.NumericFormatProvider) + "in", imgLeftInInches.ToString(RDLSize.NumericFormatProvider) + "in",
             imgHeightInInches.ToString(RDLSize.NumericFormatProvider) + "in", imgWidthInInches.ToString(RDLSize.NumericFormatProvider) + "in");

         return rdlImage;
      }
      #endregion embedded image creation

      #region RDL chart creation
      /// <summary>
      /// Create a RDL chart object with default settings and predefined chart type, size and position
      /// </summary>
      /// <param name="type">The chart type to create</param>
      /// <param name="subType">The chart subtype to create</param>
      /// <param name="top">Cstr to RDLSize; null for this parameter means not to change the item's top</param>
      /// <param name="left">Cstr to RDLSize; null for this parameter means not to change the item's left</param>
      /// <param name="height">Cstr to RDLSize; null for this parameter means not to change the item's height</param>
      /// <param name="width">Cstr to RDLSize; null for this parameter means not to change the item's width</param>
      /// <returns></returns>
      public static Chart CreateDefaultRdlChart(ChartType type, ChartSubtype subType,
          string top, string left, string height, string width)
      {
         // "as" turns an unexpected item type into null, which is then logged and returned to the
         // caller.
         Chart chart = ReportItemFactory.CreateReportItem(ReportItemType.Chart) as Chart;
         if (chart == null)
         {
            Logger.Error("CreateDefaultRdlChart() failed to create RDL chart object!");
            return null;
         }

         ApplyDefaultRdlChartSettings(chart, type, subType, top, left, height, width);
         return chart;
      }
      #endregion chart creation
      #region RDL matrix creation
      /// <summary>
      /// Create a RDL matrix object with default settings
      /// </summary>
      /// <param name="top">Cstr to RDLSize; null for this parameter means not to change the item's top</param>
      /// <param name="left">Cstr to RDLSize; null for this parameter means not to change the item's left</param>
      /// <param name="height">Cstr to RDLSize; null for this parameter means not to change the item's height</param>
      /// <param name="width">Cstr to RDLSize; null for this parameter means not to change the item's width</param>
      /// <returns></returns>
      public static Matrix CreateDefaultRdlMatrix(string top, string left, string height, string width)
      {
         Matrix matrix = (ReportItemFactory.CreateReportItem(ReportItemType.Matrix) as Matrix);
         if (matrix == null)
         {
            Logger.Error("CreateDefaultRdlMatrix() failed to create RDL matrix object!");
            return null;
         }

         ApplyDefaultRdlMatrixSettings(matrix, top, left, height, width);
         return matrix;
      }
      #endregion matrix creation

      #region RDL table creation
      /// <summary>
      /// Create a RDL table object with default settings
      /// </summary>
      /// <param name="top">Cstr to RDLSize; null for this parameter means not to change the item's top</param>
      /// <param name="left">Cstr to RDLSize; null for this parameter means not to change the item's left</param>
      /// <param name="height">Cstr to RDLSize; null for this parameter means not to change the item's height</param>
      /// <param name="width">Cstr to RDLSize; null for this parameter means not to change the item's width</param>
      /// <returns></returns>
      public static Table CreateDefaultRdlTable(string top, string left, string height, string width)
      {
         Table table = (ReportItemFactory.CreateReportItem(ReportItemType.Table) as Table);
         if (table == null)
         {
            Logger.Error("CreateDefaultRdlTable() failed to create RDL table object!");
            return null;
         }

         ApplyDefaultTableSettings(table, top, left, height, width);
         return table;
      }
      #endregion table creation

      #region Chart default settings
      /// <summary>
      /// Create a RDL chart object with default settings and predefined chart type, size and position
      /// </summary>
      /// <param name="chart"></param>
      /// <param name="type">The chart type to create</param>
      /// <param name="subType">The chart subtype to create</param>
      /// <param name="top">Cstr to RDLSize; null for this parameter means not to change the item's top</param>
      /// <param name="left">Cstr to RDLSize; null for this parameter means not to change the item's left</param>
      /// <param name="height">Cstr to RDLSize; null for this parameter means not to change the item's height</param>
      /// <param name="width">Cstr to RDLSize; null for this parameter means not to change the item's width</param>
      /// <remarks>
      /// CommonCommandFactory uses a similar method to do property settings for the chart.  But there's some
      /// differences.  CommonCommandFactory calls it after adding an additional Undo command to the composite,
      /// while this method does the job before it's created.
      /// </remarks>
      public static void ApplyDefaultRdlChartSettings(Chart chart, ChartType type, ChartSubtype subType,
          string top, string left, string height, string width)
      {
         // Size must be applied first, because the series and axes set below do not depend on it
         // but later layout code reads the chart's final size.
         SetReportItemSize(chart, top, left, height, width);

         chart.Type = type;
         chart.Subtype = subType;
         chart.Legend.Visible = true;
         chart.Legend.Layout = Layout.Column;
         chart.Legend.Position = LegendPosition.RightCenter;
         chart.Legend.Style.BorderStyle.Default.SetSourceAndValidate(BorderType.Solid.ToString());

         chart.CategoryAxis.Axis.Visible = true;
         chart.CategoryAxis.Axis.Style.BorderStyle.Default.SetSourceAndValidate(BorderType.Solid.ToString());
         chart.CategoryAxis.Axis.Margin = true;

         chart.ValueAxis.Axis.Visible = true;
         chart.ValueAxis.Axis.Style.BorderStyle.Default.SetSourceAndValidate(BorderType.Solid.ToString());

         chart.CategoryAxis.Axis.MajorGridLines.ShowGridLines = true;
         chart.CategoryAxis.Axis.MajorGridLines.Style.BorderStyle.Default.SetSourceAndValidate(BorderType.Solid.ToString());
         chart.CategoryAxis.Axis.MinorGridLines.ShowGridLines = false;

         chart.ValueAxis.Axis.MajorGridLines.ShowGridLines = true;
         chart.ValueAxis.Axis.MajorGridLines.Style.BorderStyle.Default.SetSourceAndValidate(BorderType.Solid.ToString());
         chart.ValueAxis.Axis.MinorGridLines.ShowGridLines = false;

         // A PointWidth of zero leaves the bar width to the renderer's own default.
         chart.PointWidth = 0;

         //
         // 1. determine number of values needed per data point
         //    most charts need 1 value; stock, bubble and scatter charts need more
         //
         int numOfValuesNeeded = 1;
         // Stock OHLC and candlestick charts need 4 values per point, high-low-close needs 3,
         // bubble needs 3, scatter needs 2; every other type, including plain stock, needs 1.
         switch (chart.Type)
         {
            case ChartType.Stock:
               switch (chart.Subtype)
               {
                  case ChartSubtype.Candlestick:
                  case ChartSubtype.OpenHighLowClose:
                     numOfValuesNeeded = 4;
                     break;
                  case ChartSubtype.HighLowClose:
                     numOfValuesNeeded = 3;
                     break;
                  case ChartSubtype.Plain:
                  default:
                     break;
               }
               break;
            case ChartType.Bubble:
               numOfValuesNeeded = 3;
               break;
            case ChartType.Scatter:
               numOfValuesNeeded = 2;
               break;
            default:
               break;
         }
         //
         // 2. create N values for default settings
         //
         System.Collections.ObjectModel.Collection<string> values = new System.Collections.ObjectModel.Collection<string>();
         // Each value gets the same placeholder text; only the count matters, so the series
         // matches what the chart type expects.
         for (int i = 0; i < numOfValuesNeeded; i++)
         {
            values.Add("default value");
         }

         // 3. add a series of values to it
         chart.AddStaticSeriesMember("default value", values);
      }
      #endregion CreateDefaultRdlChart
      #region Matrix default settings
      /// <summary>
      /// Apply presdefined matrix settings
      /// </summary>
      /// <param name="matrix"></param>
      /// <param name="top">Cstr to RDLSize; null for this parameter means not to change the item's top</param>
      /// <param name="left">Cstr to RDLSize; null for this parameter means not to change the item's left</param>
      /// <param name="height">Cstr to RDLSize; null for this parameter means not to change the item's height</param>
      /// <param name="width">Cstr to RDLSize; null for this parameter means not to change the item's width</param>
      /// <remarks>
      /// CommonCommandFactory uses a similar method to do property settings for the matrix.  But there's some
      /// differences.  CommonCommandFactory calls it after adding an additional Undo command to the composite,
      /// while this method does the job before it's created.
      /// </remarks>
      public static void ApplyDefaultRdlMatrixSettings(Matrix matrix, string top, string left, string height, string width)
      {
         // Size goes first because the cell sizes below are derived from the matrix's width and
         // height.
         SetReportItemSize(matrix, top, left, height, width);

         //
         // 1. set size of cell in (W, H) and add rows/columns to it
         //
         double colSizeInInches = (matrix.Width.Inches - 2 * Constants.MatrixDefaults.RowSizeInches)
             / Constants.MatrixDefaults.Columns - Constants.GridSplitterThicknessInInches;
         // The minimum keeps a small matrix from getting zero or negative columns.
         colSizeInInches = Math.Max(colSizeInInches, Constants.MatrixDefaults.ColumnSizeInches);
         string colSize = string.Format("{0} in", colSizeInInches.ToString(RDLSize.NumericFormatProvider));

         // Rows follow the same formula as columns; the lower bound here is also ColumnSizeInches.
         double rowSizeInInches = (matrix.Height.Inches - 2 * Constants.MatrixDefaults.RowSizeInches)
             / Constants.MatrixDefaults.Rows - Constants.GridSplitterThicknessInInches;
         rowSizeInInches = Math.Max(rowSizeInInches, Constants.MatrixDefaults.ColumnSizeInches);
         string rowSize = string.Format("{0} in", rowSizeInInches.ToString(RDLSize.NumericFormatProvider));

         // Starting at the existing count only adds what is missing, so a matrix that already has
         // the defaults gets no extra columns or rows.
         for (int i = matrix.MatrixColumns.Count; i < Constants.MatrixDefaults.Columns; i++)
         {
            matrix.AddColumn(i, colSize);
         }
         for (int i = matrix.MatrixRows.Count; i < Constants.MatrixDefaults.Rows; i++)
         {
            matrix.AddRow(i, rowSize);
         }

         //
         // 2. set names for the matrix controls
         //
         foreach (MatrixRow row in matrix.MatrixRows)
         {
            foreach (MatrixCell cell in row.MatrixCells)
            {
               // The cast assumes every default cell holds a Textbox; any other item type would
               // throw InvalidCastException.
               Textbox textbox = (Textbox)cell.ReportItem;
               textbox.Value.Source = "MatrixCell " + textbox.Name;
            }
         }
         foreach (ColumnGrouping grp in matrix.ColumnGroupings)
         {
            // A grouping has either static columns or a dynamic column, so exactly one branch
            // labels it.
            if (grp.StaticColumns != null)
            {
               foreach (StaticColumn staticCol in grp.StaticColumns)
               {
                  Textbox textbox = (Textbox)staticCol.ReportItem;
                  textbox.Value.SetSourceAndValidate("SC " + textbox.Name);
               }
            }
            else
            {
               Textbox textbox = (Textbox)grp.DynamicColumns.ReportItem;
               textbox.Value.SetSourceAndValidate("DC " + textbox.Name);
            }
         }
         foreach (RowGrouping grp in matrix.RowGroupings)
         {
            if (grp.StaticRows != null)
            {
               foreach (StaticRow staticRow in grp.StaticRows)
               {
                  Textbox textbox = (Textbox)staticRow.ReportItem;
                  textbox.Value.SetSourceAndValidate("SR " + textbox.Name);
               }
            }
            else
            {
               Textbox textbox = (Textbox)grp.DynamicRows.ReportItem;
               textbox.Value.SetSourceAndValidate("DR " + textbox.Name);
            }
         }

         // The corner must be shown before its ReportItem is read, or it may not exist yet.
         matrix.ShowCorner(true);
         Textbox corner = (Textbox)matrix.Corner.ReportItem;
         corner.Value.SetSourceAndValidate("Corner");
      }
      #endregion Matrix default settings
      #region Table default settings
      /// <summary>
      /// Apply presdefined table settings
      /// </summary>
      /// <param name="rdlTable">The table object to apply settings to</param>
      /// <param name="top">Cstr to RDLSize; null for this parameter means not to change the item's top</param>
      /// <param name="left">Cstr to RDLSize; null for this parameter means not to change the item's left</param>
      /// <param name="height">Cstr to RDLSize; null for this parameter means not to change the item's height</param>
      /// <param name="width">Cstr to RDLSize; null for this parameter means not to change the item's width</param>
      /// <remarks>
      /// CommonCommandFactory uses a similar method to do property settings for the matrix.  But there's some
      /// differences.  CommonCommandFactory calls it after adding an additional Undo command to the composite,
      /// while this method does the job before it's created.
      /// </remarks>
      public static void ApplyDefaultTableSettings(Table rdlTable, string top, string left, string height, string width)
      {
         // Size goes first because the column width and row height are derived from the table's
         // size.
         SetReportItemSize(rdlTable, top, left, height, width);

         ApplyDefaultTableDimensions(rdlTable);
      }
      #endregion Table default settings
      #region public Helpers
      /// <summary>
      /// Convert the given DI integer into an inch value
      /// </summary>
      /// <param name="diValue"></param>
      /// <returns></returns>
      public static double ConvertDiToInches(int diValue)
      {
         // A fresh RDLSize is used only as a pixel-to-inch converter, so the result follows its
         // pixel resolution.
         RDLSize rdlSize = new RDLSize();
         rdlSize.Pixels = diValue;
         return rdlSize.Inches;
      }

      /// <summary>
      /// Convert inch value into a strng that can be used as report item's size
      /// </summary>
      /// <param name="inchValue">The inch value to convert</param>
      /// <returns></returns>
      public static string ConvertInchToString(double inchValue)
      {
         // NumericFormatProvider keeps the decimal separator consistent whatever the UI culture
         // is.
         return inchValue.ToString(RDLSize.NumericFormatProvider) + " in";
      }
      #endregion public Helpers
      
      #region private Helpers

      /// <summary>
      /// Prepares simple add command the caller would call to add RDLObjects
      /// </summary>
      /// <param name="reportItem"></param>
      /// <param name="top">Cstr to RDLSize; null for this parameter means not to change the item's top</param>
      /// <param name="left">Cstr to RDLSize; null for this parameter means not to change the item's left</param>
      /// <param name="height">Cstr to RDLSize; null for this parameter means not to change the item's height</param>
      /// <param name="width">Cstr to RDLSize; null for this parameter means not to change the item's width</param>
      /// <returns></returns>
      private static bool PrepareSimpleAddCommand(ReportItem reportItem, string top, string left, string height, string width)
      {
         if (reportItem == null)
         {
            Logger.Error("CreateSimpleAddCommand() report item is null");
            return false;
         }

         // The exception is logged and then rethrown, so callers still see the size failure;
         // "throw rdlExcept" resets the stack trace to this point.
         try
         {
            SetReportItemSize(reportItem, top, left, height, width);
         }
         catch (RDLException rdlExcept)
         {
            if (Logger.IsErrorEnabled) Logger.Error(
                  "CreateSimpleAddCommand(): " + rdlExcept.GetType().ToString()
                  + " caught when setting RDL size: " + rdlExcept.Message);
            throw rdlExcept;
         }

         return true;
      }

      /// <summary>
      /// Set the size/posiion of the RDL Report Item
      /// </summary>
      /// <param name="reportItem"></param>
      /// <param name="top">Cstr to RDLSize; null for this parameter means not to change the item's top</param>
      /// <param name="left">Cstr to RDLSize; null for this parameter means not to change the item's left</param>
      /// <param name="height">Cstr to RDLSize; null for this parameter means not to change the item's height</param>
      /// <param name="width">Cstr to RDLSize; null for this parameter means not to change the item's width</param>
      private static void SetReportItemSize(ReportItem reportItem, string top, string left, string height, string width)
      {
         // A null argument leaves that dimension untouched; an empty or malformed string is passed
         // to FromString as it is.
         if (top != null)
         {
            reportItem.Top.FromString(top);
         }
         if (left != null)
         {
            reportItem.Left.FromString(left);
         }
         if (height != null)
         {
            reportItem.Height.FromString(height);
         }
         if (width != null)
         {
            reportItem.Width.FromString(width);
         }
      }

      private static void ApplyDefaultTableDimensions(Table table)
      {
         // The table's width is split evenly among the default columns, and its height evenly
         // among all header, detail and footer rows. For example, a 6 in by 1.5 in table with 3
         // columns and 3 rows gives 2 in by 0.5 in.
         double colWidthInInches = table.Width.Inches / Constants.TableDefaults.Columns;
         double rowHeightInInches = table.Height.Inches /
             (Constants.TableDefaults.DetailsRows + Constants.TableDefaults.HeaderRows + Constants.TableDefaults.FooterRows);

         string colWidth = string.Format("{0} in", colWidthInInches.ToString(RDLSize.NumericFormatProvider));
         string rowHeight = string.Format("{0} in", rowHeightInInches.ToString(RDLSize.NumericFormatProvider));

         for (int i = 0; i < Constants.TableDefaults.Columns; i++)
         {
            // Each column is inserted at index 0; every column has the same width, so the order
            // does not matter.
            table.TableColumns.Add(0, colWidth);
         }
         ApplyDefaultTableRows(table, table.Header.TableRows, Constants.TableDefaults.HeaderRows, rowHeight);
         ApplyDefaultTableRows(table, table.Details.TableRows, Constants.TableDefaults.DetailsRows, rowHeight);
         ApplyDefaultTableRows(table, table.Footer.TableRows, Constants.TableDefaults.FooterRows, rowHeight);
      }

      private static void ApplyDefaultTableRows(Table table, TableRows rows, int numRows, string defaultSize)
      {
         for (int i = 0; i < numRows; i++)
         {
            rows.Add(0, defaultSize);
         }
      }
      #endregion private Helpers

      #region private Properties
      /// <summary>
      /// Logger object
      /// </summary>
      private static Logging.ILogger Logger
      {
         get
         {
            // Lazy initialization is not synchronized; two threads may both create the logger, and
            // the last assignment wins.
            if (s_logger == null)
            {
               return s_logger = SDK.GetLogger(typeof(ReportItemCommandFactoryHelper));
            }
            return s_logger;
         }
      }
      private static Logging.ILogger s_logger = null;
      #endregion private Properties
   }   
}
