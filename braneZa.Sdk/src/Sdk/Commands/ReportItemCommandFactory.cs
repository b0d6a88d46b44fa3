using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

using ILogger = TorriRa.Logging.ILogger;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Singleton factory class for creating complex report item commands (i.e., command to add a rectangle item to a
	/// report page).
	/// </summary>
	public class ReportItemCommandFactory
	{
		/// <summary>
		/// Gets the only instance of the factory.
		/// </summary>
		public static ReportItemCommandFactory Instance
		{
			// Always the same object, created by the static field initializer. There is no lazy
			// creation or locking here.
			get { return s_instance; }
		}

		/// <summary>
		/// Creates a new add chart command that, when executed, will add a simple chart to the destination collection
		/// with default values for height and width. When the command is undone, the chart will be removed from the
		/// report.
		/// </summary>
		///
		/// <exception cref="RDLException">thrown if this method is unable to create the default RDL chart</exception>
		///
		/// <param name="targetParentRdlCollection">the collection where the chart should be added</param>
		/// <param name="top">top position of the chart, in inches</param>
		/// <param name="left">left position of the chart, in inches</param>
		/// <param name="height">height of the chart, in inches</param>
		/// <param name="width">width of the chart, in inches</param>
		/// <returns>a new add chart command</returns>
		public IUndoableCommand CreateAddChartCommand(ReportItems targetParentRdlCollection,
		                                              ChartType type,
		                                              ChartSubtype subType,
		                                              double topInInch,
		                                              double leftInInch,
		                                              double heightInInch,
		                                              double widthInInch)
		{
			// The public overloads take inches as doubles and convert them to strings. The private
			// overloads and the RDL items work with those strings.
			return CreateAddChartCommand(targetParentRdlCollection,
			                             type,
			                             subType,
			                             ReportItemCommandFactoryHelper.ConvertInchToString(topInInch),
			                             ReportItemCommandFactoryHelper.ConvertInchToString(leftInInch),
			                             ReportItemCommandFactoryHelper.ConvertInchToString(heightInInch),
			                             ReportItemCommandFactoryHelper.ConvertInchToString(widthInInch));
		}

		/// <summary>
		/// Creates a new add chart command that, when executed, will add a simple chart to the destination collection
		/// with default values for height and width. When the command is undone, the chart will be removed from the
		/// report.
		/// </summary>
		///
		/// <exception cref="RDLException">thrown if this method is unable to create the default RDL chart</exception>
		///
		/// <param name="targetParentRdlCollection">the collection where the chart should be added</param>
		/// <param name="top">top position of the chart</param>
		/// <param name="left">left position of the chart</param>
		/// <param name="height">height of the chart</param>
		/// <param name="width">width of the chart</param>
		/// <returns>a new add chart command</returns>
		private IUndoableCommand CreateAddChartCommand(ReportItems targetParentRdlCollection,
		                                               ChartType type,
		                                               ChartSubtype subType,
		                                               string top,
		                                               string left,
		                                               string height,
		                                               string width)
		{
			// The chart is created fully positioned and sized by the helper. Only a re-parent is
			// needed afterwards.
			Chart rdlChart = null;

			try
			{
				rdlChart =
					ReportItemCommandFactoryHelper.CreateDefaultRdlChart(type, subType, top, left, height, width);
			}
			catch (RDLException exception)
			{
				// The IsErrorEnabled check avoids building the message string when error logging
				// is off.
				if (Logger.IsErrorEnabled)
				{
					Logger.Error(exception.GetType().ToString() + " caught when creating default RDL chart: " +
					             exception.Message);
				}

				// A bare throw rethrows the RDLException with its original stack trace after
				// logging.
				throw;
			}

			// A helper that returns null instead of throwing is reported as a null command, not as
			// an exception. Callers must handle both outcomes.
			if (rdlChart == null)
			{
				Logger.Error("failed to create default RDL chart!");
				return null;
			}

			// The add is expressed as a re-parent of the new, parentless chart. Undoing it
			// therefore removes the chart from the collection again.
			return CreateChangeParentCommand(rdlChart, targetParentRdlCollection);
		}

		/// <summary>
		/// Creates a new add chart command that, when executed, will add a simple chart to the destination container
		/// with the specified values for height and width. When the command is undone, the chart will be removed from
		/// the report.
		/// </summary>
		///
		/// <exception cref="RDLException">thrown if this method is unable to create the default RDL chart</exception>
		///
		/// <param name="targetParentRdlContainer">the container where the chart should be added</param>
		/// <param name="top">top position of the chart</param>
		/// <param name="left">left position of the chart</param>
		/// <param name="height">height of the chart</param>
		/// <param name="width">width of the chart</param>
		/// <returns>a new add chart command</returns>
		private IUndoableCommand CreateAddChartCommand(IReportItemContainer targetParentRdlContainer,
		                                               ChartType type,
		                                               ChartSubtype subType,
		                                               string top,
		                                               string left,
		                                               string height,
		                                               string width)
		{
			// Same flow as the collection overload, but it targets a container directly.
			Chart rdlChart = null;
			try
			{
				rdlChart =
					ReportItemCommandFactoryHelper.CreateDefaultRdlChart(type, subType, top, left, height, width);
			}
			catch (RDLException exception)
			{
				if (Logger.IsErrorEnabled)
				{
					Logger.Error(exception.GetType().ToString() + " caught when creating default RDL chart: " +
					             exception.Message);
				}

				throw;
			}

			if (rdlChart == null)
			{
				Logger.Error("failed to create default RDL chart!");
				return null;
			}

			// Re-parent with no size or position, since these were set when the chart was built.
			return CreateChangeParentCommand(rdlChart, targetParentRdlContainer);
		}

		/// <summary>
		/// Creates a new add chart command that, when executed, will add a simple chart to the destination container
		/// with the specified values for height and width. When the command is undone, the chart will be removed from
		/// the report.
		/// </summary>
		///
		/// <exception cref="RDLException">thrown if this method is unable to create the default RDL chart</exception>
		///
		/// <param name="targetParentRdlContainer">the container where the chart should be added</param>
		/// <param name="top">top position of the chart, in inches</param>
		/// <param name="left">left position of the chart, in inches</param>
		/// <param name="height">height of the chart, in inches</param>
		/// <param name="width">width of the chart, in inches</param>
		/// <returns>a new add chart command</returns>
		public IUndoableCommand CreateAddChartCommand(IReportItemContainer targetParentRdlContainer,
		                                              ChartType type,
		                                              ChartSubtype subType,
		                                              double topInInch,
		                                              double leftInInch,
		                                              double heightInInch,
		                                              double widthInInch)
		{
			return CreateAddChartCommand(targetParentRdlContainer,
			                             type,
			                             subType,
			                             ReportItemCommandFactoryHelper.ConvertInchToString(topInInch),
			                             ReportItemCommandFactoryHelper.ConvertInchToString(leftInInch),
			                             ReportItemCommandFactoryHelper.ConvertInchToString(heightInInch),
			                             ReportItemCommandFactoryHelper.ConvertInchToString(widthInInch));
		}

		/// <summary>
		/// Creates a new add textbox command that, when executed, will add a textbox consisting of the specified value to
		/// the destination collection. When the command is undone, the textbox will be removed from the report.
		/// </summary>
		///
		/// <param name="targetParentRdlCollection">the collection where the textbox should be added</param>
		/// <param name="value">textbox value, if null, no initial value will be set</param>
		/// <param name="top">top position of the textbox, in inches</param>
		/// <param name="left">left position of the textbox, in inches</param>
		/// <param name="height">height of the textbox, in inches</param>
		/// <param name="width">widthof the textbox, in inches</param>
		/// <returns>a new add textbox command</returns>
		public IUndoableCommand CreateAddTextboxCommand(ReportItems targetParentRdlCollection,
		                                                object value,
		                                                double topInInch,
		                                                double leftInInch,
		                                                double heightInInch,
		                                                double widthInInch)
		{
			return CreateAddTextboxCommand(targetParentRdlCollection,
			                               value,
			                               ReportItemCommandFactoryHelper.ConvertInchToString(topInInch),
			                               ReportItemCommandFactoryHelper.ConvertInchToString(leftInInch),
			                               ReportItemCommandFactoryHelper.ConvertInchToString(heightInInch),
			                               ReportItemCommandFactoryHelper.ConvertInchToString(widthInInch));
		}

		/// <summary>
		/// Creates a new add textbox command that, when executed, will add a textbox consisting of the specified value to
		/// the destination collection. When the command is undone, the textbox will be removed from the report.
		/// </summary>
		///
		/// <param name="targetParentRdlCollection">the collection where the textbox should be added</param>
		/// <param name="value">textbox value, if null, no initial value will be set</param>
		/// <param name="top">top position of the textbox</param>
		/// <param name="left">left position of the textbox</param>
		/// <param name="height">height of the textbox</param>
		/// <param name="width">widthof the textbox</param>
		/// <returns>a new add textbox command</returns>
		private IUndoableCommand CreateAddTextboxCommand(ReportItems targetParentRdlCollection,
		                                                 object value,
		                                                 string top,
		                                                 string left,
		                                                 string height,
		                                                 string width)
		{
			// PrepareAddTextBoxCommand may replace a zero height or width with a default through
			// the ref parameters. The add command below therefore receives the adjusted strings.
			Textbox rdlTextbox = PrepareAddTextBoxCommand(value, ref height, ref width);
			if (null == rdlTextbox)
			{
				return null;
			}

			IUndoableCommand addCommand =
				ReportItemCommandFactoryHelper.CreateSimpleAddCommand(rdlTextbox,
				                                                      targetParentRdlCollection,
				                                                      top,
				                                                      left,
				                                                      height,
				                                                      width);

			// The text is set as a second step, wrapped with the add into one composite command,
			// so a single undo removes both. A non-null value whose text is empty still gets this
			// step, with an empty string, even though a plain textbox was created for it.
			if (value != null)
			{
				addCommand = new CompositeCommand(2)
				{
					addCommand, TextChangeCommand.CreateCommand(rdlTextbox, value.ToString())
				};
			}

			return addCommand;
		}

		/// <summary>
		/// Creates a new add textbox command that, when executed, will add a textbox consisting of the specified value to
		/// the destination collection. When the command is undone, the textbox will be removed from the report.
		/// </summary>
		///
		/// <param name="targetParentRdlContainer">the container where the textbox should be added</param>
		/// <param name="value">textbox value, if null, no initial value will be set</param>
		/// <param name="top">top position of the textbox</param>
		/// <param name="left">left position of the textbox</param>
		/// <param name="height">height of the textbox</param>
		/// <param name="width">width of the textbox</param>
		/// <returns>a new add textbox command</returns>
		private IUndoableCommand CreateAddTextboxCommand(IReportItemContainer targetParentRdlContainer,
		                                                 object value,
		                                                 string top,
		                                                 string left,
		                                                 string height,
		                                                 string width)
		{
			// Same preparation as the collection overload. The height and width strings may be
			// replaced with defaults.
			Textbox rdlTextbox = PrepareAddTextBoxCommand(value, ref height, ref width);
			if (null == rdlTextbox)
			{
				return null;
			}

			IUndoableCommand addCommand =
				ReportItemCommandFactoryHelper.CreateSimpleAddCommand(rdlTextbox,
				                                                      targetParentRdlContainer,
				                                                      top,
				                                                      left,
				                                                      height,
				                                                      width);

			// As above, the add and the text change form one undoable unit of two commands.
			if (value != null)
			{
				addCommand = new CompositeCommand(2)
				{
					addCommand, TextChangeCommand.CreateCommand(rdlTextbox, value.ToString())
				};
			}

			return addCommand;
		}

		/// <summary>
		/// Creates a new add textbox command that, when executed, will add a textbox consisting of the specified value to
		/// the destination collection. When the command is undone, the textbox will be removed from the report.
		/// </summary>
		///
		/// <param name="targetParentRdlContainer">the container where the textbox should be added</param>
		/// <param name="value">textbox value, if null, no initial value will be set</param>
		/// <param name="top">top position of the textbox, in inches</param>
		/// <param name="left">left position of the textbox, in inches</param>
		/// <param name="height">height of the textbox, in inches</param>
		/// <param name="width">width of the textbox, in inches</param>
		/// <returns>a new add textbox command</returns>
		public IUndoableCommand CreateAddTextboxCommand(IReportItemContainer targetParentRdlContainer,
		                                                object value,
		                                                double topInInch,
		                                                double leftInInch,
		                                                double heightInInch,
		                                                double widthInInch)
		{
			return CreateAddTextboxCommand(targetParentRdlContainer,
			                               value,
			                               ReportItemCommandFactoryHelper.ConvertInchToString(topInInch),
			                               ReportItemCommandFactoryHelper.ConvertInchToString(leftInInch),
			                               ReportItemCommandFactoryHelper.ConvertInchToString(heightInInch),
			                               ReportItemCommandFactoryHelper.ConvertInchToString(widthInInch));
		}

		/// <summary>
		/// Creates a new add line command that, when executed, will add a simple line to the destination collection with
		/// the specified values for height and width. When the command is undone, the line will be removed from the
		/// report. If the
		/// specified height and width are zero, they will be set to default values.
		/// </summary>
		///
		/// <param name="targetParentRdlCollection">the collection where the line should be added</param>
		/// <param name="top">top position of the line, in inches</param>
		/// <param name="left">left position of the line, in inches</param>
		/// <param name="height">height of the line, in inches</param>
		/// <param name="width">width of the line, in inches</param>
		/// <returns>a new add line command</returns>
		public IUndoableCommand CreateAddLineCommand(ReportItems targetParentRdlCollection,
		                                             double topInInch,
		                                             double leftInInch,
		                                             double heightInInch,
		                                             double widthInInch)
		{
			return CreateAddLineCommand(targetParentRdlCollection,
			                            ReportItemCommandFactoryHelper.ConvertInchToString(topInInch),
			                            ReportItemCommandFactoryHelper.ConvertInchToString(leftInInch),
			                            ReportItemCommandFactoryHelper.ConvertInchToString(heightInInch),
			                            ReportItemCommandFactoryHelper.ConvertInchToString(widthInInch));
		}

		/// <summary>
		/// Creates a new add line command that, when executed, will add a simple line to the destination collection with
		/// the specified values for height and width. When the command is undone, the line will be removed from the
		/// report. If the
		/// specified height and width are zero, they will be set to default values.
		/// </summary>
		///
		/// <param name="targetParentRdlCollection">the collection where the line should be added</param>
		/// <param name="top">top position of the line</param>
		/// <param name="left">left position of the line</param>
		/// <param name="height">height of the line</param>
		/// <param name="width">width of the line</param>
		/// <returns>a new add line command</returns>
		private IUndoableCommand CreateAddLineCommand(ReportItems targetParentRdlCollection,
		                                              string top,
		                                              string left,
		                                              string height,
		                                              string width)
		{
			// Lines get default dimensions only when both height and width are zero. A line with
			// one zero dimension is a valid horizontal or vertical line and is kept as given.
			if (height == Constants.LineDefaults.ZeroLength && width == Constants.LineDefaults.ZeroLength)
			{
				height = Constants.LineDefaults.DefaultHeight;
				width = Constants.LineDefaults.DefaultWidth;
			}

			// A new line item is created for every command. Each command therefore owns its own
			// item.
			return ReportItemCommandFactoryHelper.CreateSimpleAddCommand(ReportItemFactory.CreateReportItem(ReportItemType.Line),
			                                                             targetParentRdlCollection,
			                                                             top,
			                                                             left,
			                                                             height,
			                                                             width);
		}

		/// <summary>
		/// Creates a new add line command that, when executed, will add a simple line to the destination container with
		/// the specified values for height and width. When the command is undone, the line will be removed from the
		/// report. If the
		/// specified height and width are zero, they will be set to default values.
		/// </summary>
		///
		/// <param name="targetParentRdlContainer">the container where the line should be added</param>
		/// <param name="top">top position of the line</param>
		/// <param name="left">left position of the line</param>
		/// <param name="height">height of the line</param>
		/// <param name="width">width of the line</param>
		/// <returns>a new add line command</returns>
		private IUndoableCommand CreateAddLineCommand(IReportItemContainer targetParentRdlContainer,
		                                              string top,
		                                              string left,
		                                              string height,
		                                              string width)
		{
			// Same rule as the collection overload: defaults only when both dimensions are zero.
			if (height == Constants.LineDefaults.ZeroLength && width == Constants.LineDefaults.ZeroLength)
			{
				height = Constants.LineDefaults.DefaultHeight;
				width = Constants.LineDefaults.DefaultWidth;
			}

			return ReportItemCommandFactoryHelper.CreateSimpleAddCommand(ReportItemFactory.CreateReportItem(ReportItemType.Line),
			                                                             targetParentRdlContainer,
			                                                             top,
			                                                             left,
			                                                             height,
			                                                             width);
		}

		/// <summary>
		/// Creates a new add line command that, when executed, will add a simple line to the destination container with
		/// the specified values for height and width. When the command is undone, the line will be removed from the
		/// report. If the
		/// specified height and width are zero, they will be set to default values.
		/// </summary>
		///
		/// <param name="targetParentRdlContainer">the container where the line should be added</param>
		/// <param name="top">top position of the line, in inches</param>
		/// <param name="left">left position of the line, in inches</param>
		/// <param name="height">height of the line, in inches</param>
		/// <param name="width">width of the line, in inches</param>
		/// <returns>a new add line command</returns>
		public IUndoableCommand CreateAddLineCommand(IReportItemContainer targetParentRdlContainer,
		                                             double topInInch,
		                                             double leftInInch,
		                                             double heightInInch,
		                                             double widthInInch)
		{
			return CreateAddLineCommand(targetParentRdlContainer,
			                            ReportItemCommandFactoryHelper.ConvertInchToString(topInInch),
			                            ReportItemCommandFactoryHelper.ConvertInchToString(leftInInch),
			                            ReportItemCommandFactoryHelper.ConvertInchToString(heightInInch),
			                            ReportItemCommandFactoryHelper.ConvertInchToString(widthInInch));
		}

		/// <summary>
		/// Creates a new add list command that, when executed, will add a simple list to the destination collection with
		/// the specified values for height and width. When the command is undone, the list will be removed from the
		/// report.
		/// </summary>
		///
		/// <param name="targetParentRdlCollection">the collection where the list should be added</param>
		/// <param name="top">top position of the list, in inches</param>
		/// <param name="left">left position of the list, in inches</param>
		/// <param name="height">height of the list, in inches</param>
		/// <param name="width">width of the list, in inches</param>
		/// <returns>a new add list command</returns>
		public IUndoableCommand CreateAddListCommand(ReportItems targetParentRdlCollection,
		                                             double topInInch,
		                                             double leftInInch,
		                                             double heightInInch,
		                                             double widthInInch)
		{
			return CreateAddListCommand(targetParentRdlCollection,
			                            ReportItemCommandFactoryHelper.ConvertInchToString(topInInch),
			                            ReportItemCommandFactoryHelper.ConvertInchToString(leftInInch),
			                            ReportItemCommandFactoryHelper.ConvertInchToString(heightInInch),
			                            ReportItemCommandFactoryHelper.ConvertInchToString(widthInInch));
		}

		/// <summary>
		/// Creates a new add list command that, when executed, will add a simple list to the destination collection with
		/// the specified values for height and width. When the command is undone, the list will be removed from the
		/// report.
		/// </summary>
		///
		/// <param name="targetParentRdlCollection">the collection where the list should be added</param>
		/// <param name="top">top position of the list</param>
		/// <param name="left">left position of the list</param>
		/// <param name="height">height of the list</param>
		/// <param name="width">width of the list</param>
		/// <returns>a new add list command</returns>
		private IUndoableCommand CreateAddListCommand(ReportItems targetParentRdlCollection,
		                                              string top,
		                                              string left,
		                                              string height,
		                                              string width)
		{
			// Lists get no defaulting, so a zero height or width is passed through unchanged.
			return ReportItemCommandFactoryHelper.CreateSimpleAddCommand(ReportItemFactory.CreateReportItem(ReportItemType.List),
			                                                             targetParentRdlCollection,
			                                                             top,
			                                                             left,
			                                                             height,
			                                                             width);
		}

		/// <summary>
		/// Creates a new add list command that, when executed, will add a simple list to the destination container with
		/// the specified values for height and width. When the command is undone, the list will be removed from the
		/// report.
		/// </summary>
		///
		/// <param name="targetParentRdlContainer">the container where the list should be added</param>
		/// <param name="top">top position of the list</param>
		/// <param name="left">left position of the list</param>
		/// <param name="height">height of the list</param>
		/// <param name="width">width of the list</param>
		/// <returns>a new add list command</returns>
		private IUndoableCommand CreateAddListCommand(IReportItemContainer targetParentRdlContainer,
		                                              string top,
		                                              string left,
		                                              string height,
		                                              string width)
		{
			return ReportItemCommandFactoryHelper.CreateSimpleAddCommand(ReportItemFactory.CreateReportItem(ReportItemType.List),
			                                                             targetParentRdlContainer,
			                                                             top,
			                                                             left,
			                                                             height,
			                                                             width);
		}

		/// <summary>
		/// Creates a new add list command that, when executed, will add a simple list to the destination container with
		/// the specified values for height and width. When the command is undone, the list will be removed from the
		/// report.
		/// </summary>
		///
		/// <param name="targetParentRdlContainer">the container where the list should be added</param>
		/// <param name="top">top position of the list, in inches</param>
		/// <param name="left">left position of the list, in inches</param>
		/// <param name="height">height of the list, in inches</param>
		/// <param name="width">width of the list, in inches</param>
		/// <returns>a new add list command</returns>
		public IUndoableCommand CreateAddListCommand(IReportItemContainer targetParentRdlContainer,
		                                             double topInInch,
		                                             double leftInInch,
		                                             double heightInInch,
		                                             double widthInInch)
		{
			return CreateAddListCommand(targetParentRdlContainer,
			                            ReportItemCommandFactoryHelper.ConvertInchToString(topInInch),
			                            ReportItemCommandFactoryHelper.ConvertInchToString(leftInInch),
			                            ReportItemCommandFactoryHelper.ConvertInchToString(heightInInch),
			                            ReportItemCommandFactoryHelper.ConvertInchToString(widthInInch));
		}

		/// <summary>
		/// Creates a new add rectangle command that, when executed, will add a simple rectangle to the destination
		/// collection with the specified values for height and width. When the command is undone, the rectangle will be
		/// removed from the report.
		/// </summary>
		///
		/// <param name="targetParentRdlCollection">the collection where the rectangle should be added</param>
		/// <param name="top">top position of the rectangle, in inches</param>
		/// <param name="left">left position of the rectangle, in inches</param>
		/// <param name="height">height of the rectangle, in inches</param>
		/// <param name="width">width of the rectangle, in inches</param>
		/// <returns>a new add rectangle command</returns>
		public IUndoableCommand CreateAddRectangleCommand(ReportItems targetParentRdlCollection,
		                                                  double topInInch,
		                                                  double leftInInch,
		                                                  double heightInInch,
		                                                  double widthInInch)
		{
			return CreateAddRectangleCommand(targetParentRdlCollection,
			                                 ReportItemCommandFactoryHelper.ConvertInchToString(topInInch),
			                                 ReportItemCommandFactoryHelper.ConvertInchToString(leftInInch),
			                                 ReportItemCommandFactoryHelper.ConvertInchToString(heightInInch),
			                                 ReportItemCommandFactoryHelper.ConvertInchToString(widthInInch));
		}

		/// <summary>
		/// Creates a new add rectangle command that, when executed, will add a simple rectangle to the destination
		/// collection with the specified values for height and width. When the command is undone, the rectangle will be
		/// removed from the report.
		/// </summary>
		///
		/// <param name="targetParentRdlCollection">the collection where the rectangle should be added</param>
		/// <param name="top">top position of the rectangle</param>
		/// <param name="left">left position of the rectangle</param>
		/// <param name="height">height of the rectangle</param>
		/// <param name="width">width of the rectangle</param>
		/// <returns>a new add rectangle command</returns>
		private IUndoableCommand CreateAddRectangleCommand(ReportItems targetParentRdlCollection,
		                                                   string top,
		                                                   string left,
		                                                   string height,
		                                                   string width)
		{
			// Rectangles, like lists, use the given dimensions with no zero-size defaulting.
			return ReportItemCommandFactoryHelper.CreateSimpleAddCommand(ReportItemFactory.CreateReportItem(ReportItemType.Rectangle),
			                                                             targetParentRdlCollection,
			                                                             top,
			                                                             left,
			                                                             height,
			                                                             width);
		}

		/// <summary>
		/// Creates a new add rectangle command that, when executed, will add a simple rectangle to the destination
		/// container with the specified values for height and width. When the command is undone, the rectangle will be
		/// removed from the report.
		/// </summary>
		///
		/// <param name="targetParentRdlContainer">the container where the rectangle should be added</param>
		/// <param name="top">top position of the rectangle</param>
		/// <param name="left">left position of the rectangle</param>
		/// <param name="height">height of the rectangle</param>
		/// <param name="width">width of the rectangle</param>
		/// <returns>a new add rectangle command</returns>
		private IUndoableCommand CreateAddRectangleCommand(IReportItemContainer targetParentRdlContainer,
		                                                   string top,
		                                                   string left,
		                                                   string height,
		                                                   string width)
		{
			return ReportItemCommandFactoryHelper.CreateSimpleAddCommand(ReportItemFactory.CreateReportItem(ReportItemType.Rectangle),
			                                                             targetParentRdlContainer,
			                                                             top,
			                                                             left,
			                                                             height,
			                                                             width);
		}

		/// <summary>
		/// Creates a new add rectangle command that, when executed, will add a simple rectangle to the destination
		/// container with the specified values for height and width. When the command is undone, the rectangle will be
		/// removed from the report.
		/// </summary>
		///
		/// <param name="targetParentRdlContainer">the collection where the rectangle should be added</param>
		/// <param name="top">top position of the rectangle, in inches</param>
		/// <param name="left">left position of the rectangle, in inches</param>
		/// <param name="height">height of the rectangle, in inches</param>
		/// <param name="width">width of the rectangle, in inches</param>
		/// <returns>a new add rectangle command</returns>
		public IUndoableCommand CreateAddRectangleCommand(IReportItemContainer targetParentRdlContainer,
		                                                  double topInInch,
		                                                  double leftInInch,
		                                                  double heightInInch,
		                                                  double widthInInch)
		{
			return CreateAddRectangleCommand(targetParentRdlContainer,
			                                 ReportItemCommandFactoryHelper.ConvertInchToString(topInInch),
			                                 ReportItemCommandFactoryHelper.ConvertInchToString(leftInInch),
			                                 ReportItemCommandFactoryHelper.ConvertInchToString(heightInInch),
			                                 ReportItemCommandFactoryHelper.ConvertInchToString(widthInInch));
		}

		/// <summary>
		/// Creates a new add table command that, when executed, will add a simple table to the destination collection
		/// with the specified values for height and width. When the command is undone, the table will be removed from
		/// the report.
		/// </summary>
		///
		/// <exception cref="Exception">thrown if this method is unable to create the default RDL table</exception>
		///
		/// <param name="targetParentRdlCollection">the collection where the table should be added</param>
		/// <param name="top">top position of the table, in inches</param>
		/// <param name="left">left position of the table, in inches</param>
		/// <param name="height">height of the table, in inches</param>
		/// <param name="width">width of the table, in inches</param>
		/// <returns> a new add table command that, when executed, will add a simple table to the destination
		/// collection</returns>
		public IUndoableCommand CreateAddTableCommand(ReportItems targetParentRdlCollection,
		                                              double topInInch,
		                                              double leftInInch,
		                                              double heightInInch,
		                                              double widthInInch)
		{
			return CreateAddTableCommand(targetParentRdlCollection,
			                             ReportItemCommandFactoryHelper.ConvertInchToString(topInInch),
			                             ReportItemCommandFactoryHelper.ConvertInchToString(leftInInch),
			                             ReportItemCommandFactoryHelper.ConvertInchToString(heightInInch),
			                             ReportItemCommandFactoryHelper.ConvertInchToString(widthInInch));
		}

		/// <summary>
		/// Creates a new add table command that, when executed, will add a simple table to the destination collection
		/// with the specified values for height and width. When the command is undone, the table will be removed from
		/// the report.
		/// </summary>
		///
		/// <exception cref="System.Exception">thrown if this method is unable to create the default RDL table</exception>
		///
		/// <param name="targetParentRdlCollection">the collection where the table should be added</param>
		/// <param name="top">top position of the table</param>
		/// <param name="left">left position of the table</param>
		/// <param name="height">height of the table</param>
		/// <param name="width">width of the table</param>
		/// <returns>
		/// a new add table command that, when executed, will add a simple table to the destination collection
		/// </returns>
		private IUndoableCommand CreateAddTableCommand(ReportItems targetParentRdlCollection,
		                                               string top,
		                                               string left,
		                                               string height,
		                                               string width)
		{
			Table rdlTable = null;

			try
			{
				// Any exception from building the table is logged and passed on to the caller. A
				// null result is reported as a null command instead.
				rdlTable = ReportItemCommandFactoryHelper.CreateDefaultRdlTable(top, left, height, width);
			}
			catch (System.Exception exception)
			{
				if (Logger.IsErrorEnabled)
				{
					Logger.Error(exception.GetType().ToString() + " caught when creating default RDL table: " +
					             exception.Message);
				}

				throw exception;
			}

			if (rdlTable == null)
			{
				Logger.Error("failed to create default RDL table!");
				return null;
			}

			// Like the chart, the table is added by re-parenting a new item into the target
			// collection.
			return CreateChangeParentCommand(rdlTable, targetParentRdlCollection);
		}

		/// <summary>
		/// Creates a new add embedded image command that, when executed, will add an embedded image with the specified
		/// image data to the destination collection. The height and width of the embedded image may not be immediately
		/// apparent since the Sizing property of the RDL Image object may control scaling of the image to specified
		/// height and width.
		/// </summary>
		///
		/// <param name="destinationContainer">the container where the embedded image should be added</param>
		/// <param name="imageData">the embedded image data</param>
		/// <param name="embeddedImageName">the name of the embedded image</param>
		/// <param name="topInInches">top position of the embedded image, in inches</param>
		/// <param name="leftInInches">left position of the embedded image, in inches</param>
		/// <returns>
		/// a new add embedded image command that, when executed, will add an embedded image with the specified
		/// image data to the destination collection
		/// </returns>
		public IUndoableCommand CreateAddEmbeddedImageCommand(IReportItemContainer destinationContainer,
		                                                      System.Drawing.Image imageData,
		                                                      string embeddedImageName,
		                                                      double topInInches,
		                                                      double leftInInches)
		{
			// A missing container is logged and answered with null instead of an exception. The
			// collection overload also relies on this when a collection has no owning container.
			if (destinationContainer == null)
			{
				Logger.Error("CreateAddEmbeddedImageCommand() param destination container is null");
				return null;
			}

			// The image is positioned at creation from topInInches and leftInInches. Its size
			// follows the image data and its Sizing mode, not a caller-supplied height and width.
			var image = ReportItemCommandFactoryHelper.CreateRdlEmbeddedImage(imageData,
			                                                                    embeddedImageName,
			                                                                    topInInches,
			                                                                    leftInInches);

			if (image == null)
			{
				if (Logger.IsErrorEnabled)
				{
					Logger.Error("CreateAddEmbeddedImageCommand() failed to create RDL embedded image object; " +
					             "embedded image name = " + embeddedImageName);
				}

				return null;
			}

			// No SizeAndPosition is passed, because the position was already set on the image
			// itself.
			return CreateChangeParentCommand(image, destinationContainer);
		}

		/// <summary>
		/// Creates a new add embedded image command that, when executed, will add an embedded image with the specified
		/// image data to the destination collection. The height and width of the embedded image may not be immediately
		/// apparent since the Sizing property of the RDL Image object may control scaling of the image to specified
		/// height and width.
		/// </summary>
		///
		/// <param name="destinationCollection">the collection where the embedded image should be added</param>
		/// <param name="imageData">the embedded image data</param>
		/// <param name="embeddedImageName">the name of the embedded image</param>
		/// <param name="topInInches">top position of the embedded image, in inches</param>
		/// <param name="leftInInches">left position of the embedded image, in inches</param>
		/// <returns>
		/// a new add embedded image command that, when executed, will add an embedded image with the specified
		/// image data to the destination collection
		/// </returns>
		public IUndoableCommand CreateAddEmbeddedImageCommand(ReportItems destinationCollection,
															  System.Drawing.Image imageData,
		                                                      string embeddedImageName,
		                                                      double topInInches,
		                                                      double leftInInches)
		{
			// The collection is mapped to its owning container, and the work is done by the
			// container overload.
			return CreateAddEmbeddedImageCommand(ReportItemCommandFactoryHelper.GetContainerOfCollection(destinationCollection),
				imageData,
				embeddedImageName,
				topInInches,
				leftInInches);
		}

		/// <summary>
		/// Creates a new add command that, when executed, will add the report item specified in the
		/// <code>rdlNode</code> parameter to the destination report collection.
		/// </summary>
		///
		/// <param name="rdlNode">XML node containing the RDL of the report item to add</param>
		/// <param name="report">the report containing this report item</param>
		/// <param name="destinationContainer">the collection where the report item should be added</param>
		/// <param name="sizeAndPos">height, width, top and left position to apply to this report item</param>
		/// <returns>a new add command that, when executed, will add the report item specified in the <code>rdlNode</code>
		/// parameter to the destination report collection</returns>
		public IUndoableCommand CreateAddFromXmlCommand(XmlNode rdlNode,
		                                                Report report,
		                                                IReportItemContainer destinationContainer,
		                                                SizeAndPosition<double?> sizeAndPos)
		{
			ReportItem ignoredRdlItem;
			// The created item is not needed by this overload's callers, so the out value is
			// discarded.
			return CreateAddFromXmlCommand(rdlNode, report, destinationContainer, sizeAndPos, out ignoredRdlItem);
		}

		/// <summary>
		/// Creates a new add command that, when executed, will add the report item specified in the
		/// <code>rdlNode</code> parameter to the destination report collection.
		/// </summary>
		///
		/// <param name="rdlNode">XML node containing the RDL of the report item to add</param>
		/// <param name="report">the report containing this report item</param>
		/// <param name="destinationContainer">the collection where the report item should be added</param>
		/// <param name="sizeAndPos">height, width, top and left position to apply to this report item</param>
		/// <param name="rdlItem">manufactured report item</param>
		/// <returns>a new add command that, when executed, will add the report item specified in the <code>rdlNode</code>
		/// parameter to the destination report collection</returns>
		public IUndoableCommand CreateAddFromXmlCommand(XmlNode rdlNode,
		                                                Report report,
		                                                IReportItemContainer destinationContainer,
		                                                SizeAndPosition<double?> sizeAndPos,
		                                                out ReportItem rdlItem)
		{
			// The out value is cleared first, so every early return leaves it null.
			rdlItem = null;
			if (null == rdlNode)
			{
				return null;
			}

			// The item type is read from the XML node itself. A node whose type is not recognised
			// gives no value and falls through to the generic XML path below.
			var type = RdlObjectTypeStringConstants.Instance.GetReportItemType(rdlNode);
			if (type.HasValue && ReportItemType.EmbeddedImage == type.Value)
			{
				// special handling for embedded images, need to pull of base64 encoded image data and supply that to the
				// ReportItemFactory to create the image properly
				var imageNode = rdlNode.SelectSingleNode("ImageData");
				if (null == imageNode)
				{
					return null;
				}

				var encodedImage = imageNode.InnerText;
				System.Drawing.Image embeddedImage;
				try
				{
					// Convert.FromBase64String throws FormatException on malformed text, and
					// Image.FromStream throws ArgumentException on bytes that are not an image.
					// The MemoryStream is deliberately not disposed, because a GDI+ image made by
					// FromStream needs its stream to stay open for the image's lifetime.
					embeddedImage = System.Drawing.Image.FromStream(new System.IO.MemoryStream(Convert.FromBase64String(encodedImage)));
				}
				catch (Exception ex)
				{
					Logger.Error("User attempted to create an image with an invalid image file?  Exception message = " +
					             ex.Message);
					// The error is logged and then rethrown, so a bad image reaches the caller as
					// an exception rather than a null command.
					throw ex;
				}

				string imageName;
				// The DisplayName element, if present, becomes the image name. Otherwise the fixed
				// name "EmbeddedImage" is used.
				var node = rdlNode.SelectSingleNode("DisplayName");
				if (null != node)
				{
					imageName = node.InnerText;
				}
				else
				{
					imageName = "EmbeddedImage";
				}
				rdlItem = ReportItemFactory.CreateReportItem(embeddedImage, ImageSource.Embedded, imageName);
				// An embedded image is sized from its own pixel dimensions. The Height and Width
				// in sizeAndPos do not apply on this branch, although Top and Left still reach the
				// re-parent step below.
				rdlItem.Height.Pixels = embeddedImage.Height;
				rdlItem.Width.Pixels = embeddedImage.Width;
			}
			else
			{
				rdlItem = ReportItemFactory.CreateReportItem(rdlNode);
				// For non-image items, only the dimensions the caller supplied override what the
				// XML describes. A null field keeps the size read from the node.
				if (sizeAndPos.Height.HasValue)
				{
					rdlItem.Height.Inches = sizeAndPos.Height.Value;
				}
				if (sizeAndPos.Width.HasValue)
				{
					rdlItem.Width.Inches = sizeAndPos.Width.Value;
				}
			}

			if (null == rdlItem)
			{
				return null;
			}

			// The full sizeAndPos is passed on, so the item is also moved and resized after it is
			// re-parented. This does not happen when the target is a table or matrix cell.
			return CreateChangeParentCommand(rdlItem, destinationContainer, sizeAndPos);
		}

		/// <summary>
		/// Creates a new change parent command that, when executed, will move the specified RDL report item to a new
		/// parent container. The new parent container can be any one of: a simple report item collection, a cell in a
		/// matrix report item, a data region, or a callout. If either the top or left positions are specified then those
		/// new dimensions can be set when the report item is moved to the new parent. If the report item is being moved
		/// to a new matrix or table cell, its top and left positions will be set to 0,0; if its a textbox it will be
		/// resized to 0,0 as well; if its an embedded image, set the Sizing property to "Fit"; all to make it better fit
		/// in the candy cell.
		/// </summary>
		///
		/// <param name="itemToChangeParent">report item to be moved</param>
		/// <param name="newParent">new parent for the RDL report item</param>
		/// <param name="newSizeAndPosInInches">size and position of itemToChangeParent in new parent, in inches</param>
		/// <returns>
		/// a new change parent command that, when executed, will move the specified RDL report item to a new
		/// parent container
		/// </returns>
		public IUndoableCommand CreateChangeParentCommand(ReportItem itemToChangeParent,
		                                                  IReportItemContainer newParent,
		                                                  SizeAndPosition<double?>? newSizeAndPosInInches)
		{
			if (null == itemToChangeParent)
			{
				if (Logger.IsErrorEnabled)
				{
					Logger.Error("CreateChangeParentCommand() parameter RDL item is null");
				}
				return null;
			}

			if (null == newParent)
			{
				if (Logger.IsErrorEnabled)
				{
					Logger.Error("CreateChangeParentCommand() parameter new parent is null");
				}
				return null;
			}

			// The casts to object force a reference comparison. This catches the case where the
			// item and the target container are the same object, since an item that is also a
			// container could otherwise be asked to become its own child.
			if ((object)itemToChangeParent == (object)newParent)
			{
				if (Logger.IsErrorEnabled)
				{
					Logger.Error("CreateChangeParentCommand() attempting to move an item (" + itemToChangeParent.Name +
					             ") + to itself?!");
				}
				return null;
			}

			// The capacity of 3 matches the largest common case: a re-parent plus a move plus a
			// resize. The cell branch can add a fourth command for an image, and the list grows as
			// needed.
			var commandList = new List<IUndoableCommand>(3);
			// The re-parent command is always first. The move and resize that follow then act on
			// positions relative to the new parent, not the old one.
			commandList.Add(new ChangeReportItemParentCommand(itemToChangeParent, newParent));
			// When the target is a table or matrix cell, newSizeAndPosInInches is ignored
			// entirely. The item is always pinned to the cell's origin instead.
			if (ReportCommandUtils.IsTableMatrixCell(newParent))
			{
				Logger.Info(
					"CreateChangeParentCommand() setting Top/Left to zero because the item is moving into a table/matrix cell");
				// In a cell, Top and Left are forced to 0,0 so the item starts at the cell's
				// corner.
				commandList.Add(CreateMoveCommand(itemToChangeParent, 0, 0));

				var textbox = itemToChangeParent as Textbox;
				if (null != textbox)
				{
					// Only textboxes are shrunk to 0,0 in a cell. Other item types keep their
					// size.
					commandList.Add(CreateResizeCommand(textbox, 0, 0));
				}

				var image = itemToChangeParent as RDL.Image;
				// The sizing command is added only when the image is not already set to Fit. This
				// keeps a do-nothing step out of the undo history.
				if (null != image && image.Sizing != Sizing.Fit)
				{
					commandList.Add(new ImageSizingModeChangeCommand(image, Sizing.Fit));
				}
			}
			else if (newSizeAndPosInInches.HasValue)
			{
				// also send the move and resize command
				commandList.Add(CreateMoveCommand(itemToChangeParent,
				                                  newSizeAndPosInInches.Value.Top,
				                                  newSizeAndPosInInches.Value.Left));
				// If both Height and Width are null, CreateResizeCommand returns null rather than
				// a command.
				commandList.Add(CreateResizeCommand(itemToChangeParent,
				                                    newSizeAndPosInInches.Value.Height,
				                                    newSizeAndPosInInches.Value.Width));
			}

			// The whole list is folded into one command, so a single undo reverses the re-parent
			// and every adjustment together.
			return ReportCommandUtils.ToAtomicCommand(commandList);
		}

		/// <summary>
		/// Creates a new change parent command that, when executed, will move the specified RDL report item to a new
		/// parent container. The new parent container can be any one of: a simple report item collection, a cell in a
		/// matrix report item, a data region, or a callout. If either the top or left positions are specified then those
		/// new dimensions can be set when the report item is moved to the new parent. If the report item is being moved
		/// to a new matrix or table cell, its top and left positions will be set to 0,0; if its a textbox it will be
		/// resized to 0,0 as well; all to make it better fit in the candy cell (candy cell = matrix cell, table cell,
		/// etc.)
		/// </summary>
		///
		/// <param name="itemToChangeParent">report item to be moved</param>
		/// <param name="newParent">new parent for the RDL report item</param>
		/// <param name="newTopInInches">new top position of <code>itemToChangeParent</code></param>
		/// <param name="newLeftInInches">new left position of <code>itemToChangeParent</code></param>
		/// <returns>
		/// a new change parent command that, when executed, will move the specified RDL report item to a new
		/// parent container
		/// </returns>
		public IUndoableCommand CreateChangeParentCommand(ReportItem itemToChangeParent,
		                                                  IReportItemContainer newParent,
		                                                  double? newTopInInches,
		                                                  double? newLeftInInches)
		{
			SizeAndPosition<double?>? sizeandPos = null;
			// A SizeAndPosition is built only when at least one coordinate is given. Height and
			// Width are always null here, so this overload never resizes outside a cell. Example:
			// top 1.5 and left null give a move to Top 1.5 that keeps the existing Left.
			if (newTopInInches.HasValue || newLeftInInches.HasValue)
			{
				sizeandPos =
					new SizeAndPosition<double?>(newTopInInches, newLeftInInches, null, null);
			}
			return CreateChangeParentCommand(itemToChangeParent, newParent, sizeandPos);
		}

		/// <summary>
		/// Creates a new change parent command that, when executed, will move the specified RDL report item to a new
		/// parent container. The new parent container can be any one of: a simple report item collection, a cell in a
		/// matrix report item, a data region, or a callout. The report item will not be moved to a specific location;
		/// its new position in the new parent is left up to the specified parent. Also, this method will not position
		/// across a move to a matrix/table cell.
		/// </summary>
		///
		/// <param name="itemToChangeParent">report item to be moved</param>
		/// <param name="newParent">new parent for the RDL report item</param>
		/// <returns>
		/// a new change parent command that, when executed, will move the specified RDL report item to a new
		/// parent container
		/// </returns>
		public IUndoableCommand CreateChangeParentCommand(ReportItem itemToChangeParent,
		                                                  IReportItemContainer newParent)
		{
			// The cast gives the null argument the exact type of the three-argument overload, so
			// this call targets it explicitly. Passing null means no move or resize outside a
			// cell.
			return CreateChangeParentCommand(itemToChangeParent, newParent, (SizeAndPosition<double?>?) null);
		}

		/// <summary>
		/// Creates a new change parent command that, when executed, will move the specified RDL report item to a new
		/// parent container. The new parent container can be any one of: a simple report item collection, a cell in a
		/// matrix report item, a data region, or a callout. The report item will not be moved to a specific location;
		/// its new position in the new parent is left up to the specified parent. Also, this method will not position
		/// across a move to a matrix/table cell.
		/// </summary>
		///
		/// <param name="itemToChangeParent">report item to be moved</param>
		/// <param name="newParentCollection">new parent for the RDL report item (a.k.a., the collection holding report
		/// items)</param>
		/// <returns> a new change parent command that, when executed, will move the specified RDL report item to a new
		/// parent container
		/// </returns>
		public IUndoableCommand CreateChangeParentCommand(ReportItem itemToChangeParent,
		                                                  ReportItems newParentCollection)
		{
			// The collection is first mapped to the container that owns it. The re-parent command
			// works on containers, not on raw collections.
			return CreateChangeParentCommand(itemToChangeParent,
			                                 ReportItemCommandFactoryHelper.GetContainerOfCollection(
			                                 	newParentCollection));
		}

		/// <summary>
		/// Creates a new move command that, when executed, will move the specified RDL report item to a new position
		/// within its parent. If neither the new Top or new Left are specified (both are null) then no command is
		/// created and null is returned.
		/// </summary>
		///
		/// <param name="itemToMove">report item to be moved</param>
		/// <param name="newTopInInches">new Top position of itemToMove, if null, the existing Top is used</param>
		/// <param name="newLeftInInches">new Left position of itemToMove, if null, the existing Left is used</param>
		/// <returns>
		/// a new move command that, when executed, will move the specified RDL report item to a new position
		/// within its parent
		/// </returns>
		public IUndoableCommand CreateMoveCommand(ReportItem itemToMove,
		                                          double? newTopInInches,
		                                          double? newLeftInInches)
		{
			if (null == itemToMove)
			{
				Logger.Error("CreateMoveCommand() item to move is null!");
				return null;
			}

			// If neither coordinate is given, no command is created and null is returned. Callers
			// that collect commands must be ready for a null result.
			if (newTopInInches.HasValue || newLeftInInches.HasValue)
			{
				return new MoveReportItemCommand(itemToMove, newTopInInches, newLeftInInches);
			}

			Logger.Info(
				"CreateMoveCommand() neither new Top nor new Left is specified, returning null.");
			return null;
		}

		/// <summary>
		/// Creates a new recursive resize command that, when executed, will try to resize all report items in the
		/// container until the item can fit in the destination space. The size of the container itself will be
		/// increased until it fits all the items placed within it. This command can only be undone once and cannot be
		/// redone after it has been undone. See ReportItemRecursiveResizeHelper.UpdateSizeOfContainer for a more
		/// detailed explanation.
		/// </summary>
		///
		/// <param name="resizeItem">report item being sized larger</param>
		/// <param name="newHeightInInches">new Height of itemToResize in inches, if null, the existing Height is used</param>
		/// <param name="newWidthInInches">new Width of itemToResize in inches, if null, the existing Width is used</param>
		/// <returns>
		/// a new recursive resize command that, when executed, will try to resize all report items in the
		/// container until the item can fit in the destination space
		/// </returns>
		public IUndoableCommand CreateRecursiveResizeCommand(ReportItem resizeItem,
		                                                     double? newHeightInInches,
		                                                     double? newWidthInInches)
		{
			// Delegated in full. The undo limits described above belong to the helper's command,
			// not to anything done here.
			return ReportItemRecursiveResizeHelper.CreateRecursiveResizeCommand(resizeItem,
			                                                                    newHeightInInches,
			                                                                    newWidthInInches);
		}

		/// <summary>
		/// Creates a new resize command that, when executed, will resize the specified RDL report item to a new height
		/// and width within its parent. If neither the new Height or new Width are specified (both are null) then no
		/// command is created and null is returned.
		/// </summary>
		///
		/// <param name="itemToResize">report item to be resized</param>
		/// <param name="newHeightInInches">new Height of itemToResize, in inches, if null, the existing Height is used</param>
		/// <param name="newWidthInInches">new Width of itemToResize, in inches, if null, the existing Width is used</param>
		/// <returns>
		/// a new resize command that, when executed, will resize the specified RDL report item to a new height
		/// and width within its parent
		/// </returns>
		public IUndoableCommand CreateResizeCommand(ReportItem itemToResize,
		                                            double? newHeightInInches,
		                                            double? newWidthInInches)
		{
			if (null == itemToResize)
			{
				Logger.Error("CreateResizeCommand() item to resize is null!");
				return null;
			}

			// Same rule as for moves: a command is made only when at least one dimension is given,
			// otherwise the result is null.
			if (newWidthInInches.HasValue || newHeightInInches.HasValue)
			{
				return new ResizeReportItemCommand(itemToResize, newHeightInInches, newWidthInInches);
			}

			Logger.Info(
				"CreateResizeCommand() neither new Height nor new Width is specified, returning null");
			return null;
		}

		/// <summary>
		/// Gets the logger for this class.
		/// </summary>
		private ILogger Logger
		{
			get
			{
				// Lazy lookup of the logger. Two threads racing here may each fetch a logger, and
				// the last assignment wins. That is harmless as long as SDK.GetLogger returns an
				// equivalent logger for the same type.
				if (null == s_logger)
				{
					// The assignment returns the value just stored, so the first call both caches
					// and returns the logger.
					return s_logger = SDK.GetLogger(GetType());
				}

				return s_logger;
			}
		}

		/// <summary>
		/// Private so that the only instance is the one held in s_instance.
		/// </summary>
		private ReportItemCommandFactory() {}

		/// <summary>
		/// Prepares an add textbox command, including setting height and width to default values if they're zero, and
		/// chooses the type of textbox to add.
		/// </summary>
		///
		/// <param name="value">if this value is null, a generic textbox is created, otherwise and expression textbox is
		/// created with this value as its expression</param>
		/// <param name="height">existing height, or the new height if it was zero</param>
		/// <param name="width">existing width, or the new width if it was zero</param>
		/// <returns>the new textbox</returns>
		private Textbox PrepareAddTextBoxCommand(object value,
		                                         ref string height,
		                                         ref string width)
		{
			Textbox rdlTextbox;

			// A null value or one whose ToString is empty gets a plain textbox. Any other value
			// gets an expression textbox.
			if (value == null || string.IsNullOrEmpty(value.ToString()))
			{
				// The cast assumes the factory returns a Textbox for this type. A different type
				// would throw InvalidCastException rather than produce null.
				rdlTextbox = (Textbox)ReportItemFactory.CreateReportItem(ReportItemType.TextBox);
			}
			else
			{
				rdlTextbox = (Textbox)ReportItemFactory.CreateReportItem(ReportItemType.ExpressionTextBox);
			}

			if (null == rdlTextbox)
			{
				Logger.Error("Failed to create RDL textbox object!");
				return null;
			}

			// Height and width are defaulted independently. A zero height with a non-zero width
			// replaces only the height.
			if (height == Constants.TextboxDefaults.ZeroLength)
			{
				height = Constants.TextboxDefaults.DefaultHeight;
			}

			if (width == Constants.TextboxDefaults.ZeroLength)
			{
				width = Constants.TextboxDefaults.DefaultWidth;
			}
			return rdlTextbox;
		}

		/// <summary>
		/// Filled on first use by the Logger property, not when the type is loaded. It is shared by
		/// every caller because the class has only one instance.
		/// </summary>
		private static ILogger s_logger = null;
		/// <summary>
		/// Created eagerly by the static field initializer, so the single instance exists before
		/// any caller reads Instance. The private constructor keeps callers from making a second
		/// one.
		/// </summary>
		private static ReportItemCommandFactory s_instance = new ReportItemCommandFactory();
	}
}
