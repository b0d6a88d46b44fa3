/*
 * Adapts a chart's dynamic category grouping or dynamic series grouping to
 * IGroupingSortingAdaptor, so that grouping UI can read it and edit it through undoable commands.
 * Each adaptor holds the chart plus either a grouping passed in at construction or, if none was
 * given, the grouping produced by an add command it builds on demand. RdlGrouping resolves to
 * whichever of these exists. Every read and every change command goes through RdlGrouping and
 * yields null while no grouping exists, so CreateAddDynamicGroupingCommand must run before the
 * others can act on a new grouping. The two classes are identical apart from the grouping type and
 * whether they reach through DynamicCategories or DynamicSeries.
 */
using System.Collections.ObjectModel;
using Rdl = TorriRa.RDL;
using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer;
using Sdk = TorriRa.Sdk;

namespace TorriRa.UI.GroupingSortingAdaptors
{
    public class RDLDynamicCategoryGroupingAdaptor : IGroupingSortingAdaptor
    {
        /// <summary>
        /// With this constructor, RdlGrouping stays null until CreateAddDynamicGroupingCommand
        /// creates a grouping.
        /// </summary>
        internal RDLDynamicCategoryGroupingAdaptor(Rdl.Chart chart)
        {
            _RdlChart = chart;
        }


        /// <summary>
        /// Wraps an existing grouping, which RdlGrouping then returns ahead of anything else. If it
        /// is non-null, CreateAddDynamicGroupingCommand never builds a command and returns null.
        /// </summary>
        internal RDLDynamicCategoryGroupingAdaptor(Rdl.Chart chart, TorriRa.RDL.CategoryGrouping categoryGrouping)
        {
            _RdlChart = chart;
            _RdlCategoryGrouping = categoryGrouping;
        }

        public object RdlGrouping
        {
            get
            {
                // An explicitly given grouping wins. Otherwise the result is whatever the add
                // command exposes as NewCategoryGrouping, or null when no command exists yet.
                if (_RdlCategoryGrouping != null)
                    return _RdlCategoryGrouping;

                if (_AddGroupingCommand == null)
                    return null;

                return _AddGroupingCommand.NewCategoryGrouping;
            }
        }

        public string NextGroupingName
        {
            // Asks the owning report for a default name keyed on the chart's display name. This
            // needs only a non-null chart, not a grouping, so it works before the grouping exists.
            get { return _RdlChart.OwnerReport.DefaultGroupingName(IdentifiableKeyType.Name, GroupingElementType.CategoryGrouping, _RdlChart.DisplayName); }
        }

        public string NextGroupingDisplayName
        {
            // Same request with the DisplayName key type, so the default name and the default
            // display name are computed separately.
            get { return _RdlChart.OwnerReport.DefaultGroupingName(IdentifiableKeyType.DisplayName, GroupingElementType.CategoryGrouping, _RdlChart.DisplayName); }
        }

        public string GroupingName
        {
            get
            {
                if (RdlGrouping == null)
                    return null;

                return (RdlGrouping as Rdl.CategoryGrouping).DynamicCategories.Grouping.Name;
            }
        }

        public string GroupingDisplayName
        {
            get
            {
                if (RdlGrouping == null)
                    return null;

                return (RdlGrouping as Rdl.CategoryGrouping).DynamicCategories.Grouping.DisplayName;
            }
        }

        public string GroupingLabel
        {
            get
            {
                if (RdlGrouping == null)
                    return null;

                // The label is the Source of the dynamic categories' Label, not a member of the
                // inner Grouping, unlike the name and the expressions.
                return (RdlGrouping as Rdl.CategoryGrouping).DynamicCategories.Label.Source;
            }
        }

        public Rdl.GroupExpressions GroupingExpressions
        {
            get
            {
                if (RdlGrouping == null)
                    return null;

                return (RdlGrouping as Rdl.CategoryGrouping).DynamicCategories.Grouping.GroupExpressions;
            }
        }

        public IUndoableCommand AddDynamicGroupingCommand
        {
            get
            {
                return _AddGroupingCommand;
            }
        }

        /// <summary>
        /// Returns a nullable bool so callers can tell "no grouping yet" (null) from a real answer.
        /// The check goes to the grouping's owner report with the DisplayName key and the Grouping
        /// element type.
        /// </summary>
        public bool? IsNameUsed(string nameToBeChecked)
        {
            if (RdlGrouping == null)
                return null;

            return (RdlGrouping as Rdl.CategoryGrouping).OwnerReport.IsNameUsed(IdentifiableKeyType.DisplayName, IdentifiableElementType.Grouping, nameToBeChecked);
        }

        /// <summary>
        /// Builds the add command only while no grouping exists, using an empty expression and an
        /// empty string, and executes it only while IsNotExcecuted is true. For example, a first
        /// call with Group1 creates and runs the command. A later call, once NewCategoryGrouping is
        /// set, skips creation and returns that same command.
        /// </summary>
        public IUndoableCommand CreateAddDynamicGroupingCommand(string groupingName)
        {
            if (RdlGrouping == null)
                _AddGroupingCommand = new Sdk.Commands.AddDynamicCategoryGroupingCommand(_RdlChart, groupingName, Rdl.ExpressionFactory.CreateExpression(string.Empty), string.Empty);

            if (_AddGroupingCommand != null && _AddGroupingCommand.IsNotExcecuted)
                _AddGroupingCommand.Execute();

            return _AddGroupingCommand;
        }

        public IUndoableCommand CreateGroupingNameChangeCommand(string newName)
        {
            if (RdlGrouping == null)
                return null;

            // Change commands are only built and returned here, never executed. The caller decides
            // when to run them.
            Sdk.Commands.GroupingNameChangeCommand command = new TorriRa.Sdk.Commands.GroupingNameChangeCommand((RdlGrouping as Rdl.CategoryGrouping).DynamicCategories.Grouping, newName);

            return command;
        }

        public IUndoableCommand CreateGroupingDisplayNameChangeCommand(string newName)
        {
            if (RdlGrouping == null)
                return null;

            Sdk.Commands.DisplayNameChangeCommand command = new Sdk.Commands.DisplayNameChangeCommand((RdlGrouping as Rdl.CategoryGrouping).DynamicCategories.Grouping, newName);

            return command;
        }

        public IUndoableCommand CreateGroupingLabelChangeCommand(string newGroupingLabel)
        {
            if (RdlGrouping == null)
                return null;

            Sdk.Commands.DynamicCategoryGroupingLabelChangeCommand command = new Sdk.Commands.DynamicCategoryGroupingLabelChangeCommand((RdlGrouping as Rdl.CategoryGrouping).DynamicCategories, newGroupingLabel);

            return command;
            
        }

        public IUndoableCommand CreateUpdateGroupingExpressionCommand(Collection<string> newGroupingExp)
        {
            if (RdlGrouping == null)
                return null;

            // Targets the grouping's current GroupExpressions collection, read through the
            // property above, and pairs it with the new expression strings.
            Sdk.Commands.UpdateGroupingExpressionCommand command = new TorriRa.Sdk.Commands.UpdateGroupingExpressionCommand(this.GroupingExpressions, newGroupingExp);

            return command;
        }
      
        Rdl.Chart _RdlChart;
        TorriRa.RDL.CategoryGrouping _RdlCategoryGrouping;
        /// <summary>
        /// Kept after execution so that RdlGrouping and AddDynamicGroupingCommand can keep reaching
        /// the grouping it created. It stays null for adaptors built around an existing grouping.
        /// </summary>
        TorriRa.Sdk.Commands.AddDynamicCategoryGroupingCommand _AddGroupingCommand;
    }

    /// <summary>
    /// Series counterpart of the category adaptor: every member follows the same rules but reaches
    /// the grouping through DynamicSeries instead of DynamicCategories.
    /// </summary>
    public class RDLDynamicSeriesGroupingAdaptor : IGroupingSortingAdaptor
    {
        internal RDLDynamicSeriesGroupingAdaptor(Rdl.Chart chart)
        {
            _RdlChart = chart;
        }


        internal RDLDynamicSeriesGroupingAdaptor(Rdl.Chart chart, TorriRa.RDL.SeriesGrouping seriesGrouping)
        {
            _RdlChart = chart;
            _RdlSeriesGrouping = seriesGrouping;
        }

        public object RdlGrouping
        {
            get
            {
                // A grouping passed to the constructor takes precedence. Otherwise the add
                // command's NewSeriesGrouping is used, or null when no command exists yet.
                if (_RdlSeriesGrouping != null)
                    return _RdlSeriesGrouping;

                if (_AddGroupingCommand == null)
                    return null;
                return _AddGroupingCommand.NewSeriesGrouping;
            }
        }

        public string NextGroupingName
        {
            // As with categories, this asks the report for a default, keyed on the chart's display
            // name, but with the SeriesGrouping element type.
            get { return _RdlChart.OwnerReport.DefaultGroupingName(IdentifiableKeyType.Name, GroupingElementType.SeriesGrouping, _RdlChart.DisplayName); }
        }

        public string NextGroupingDisplayName
        {
            get { return _RdlChart.OwnerReport.DefaultGroupingName(IdentifiableKeyType.DisplayName, GroupingElementType.SeriesGrouping, _RdlChart.DisplayName); }
        }

        public string GroupingName
        {
            get
            {
                if (RdlGrouping == null)
                    return null;

                return (RdlGrouping as Rdl.SeriesGrouping).DynamicSeries.Grouping.Name;
            }
        }

        public string GroupingDisplayName
        {
            get
            {
                if (RdlGrouping == null)
                    return null;

                return (RdlGrouping as Rdl.SeriesGrouping).DynamicSeries.Grouping.DisplayName;
            }
        }

        public string GroupingLabel
        {
            get
            {
                if (RdlGrouping == null)
                    return null;

                // The label comes from DynamicSeries.Label.Source rather than from the inner
                // Grouping.
                return (RdlGrouping as Rdl.SeriesGrouping).DynamicSeries.Label.Source;
            }
        }

        public Rdl.GroupExpressions GroupingExpressions
        {
            get
            {
                if (RdlGrouping == null)
                    return null;

                return (RdlGrouping as Rdl.SeriesGrouping).DynamicSeries.Grouping.GroupExpressions;
            }
        }

        public IUndoableCommand AddDynamicGroupingCommand
        {
            get
            {
                return _AddGroupingCommand;
            }
        }

        public bool? IsNameUsed(string nameToBeChecked)
        {
            if (RdlGrouping == null)
                return null;

            // Yields null before a grouping exists, and otherwise the owner report's answer for
            // the display name.
            return (RdlGrouping as Rdl.SeriesGrouping).OwnerReport.IsNameUsed(IdentifiableKeyType.DisplayName, IdentifiableElementType.Grouping, nameToBeChecked);
        }

        public IUndoableCommand CreateAddDynamicGroupingCommand(string groupingName)
        {
            // A command is created only when no series grouping exists and runs only while
            // IsNotExcecuted is true. When an existing grouping is wrapped, this returns null.
            if (RdlGrouping == null)
                _AddGroupingCommand = new Sdk.Commands.AddDynamicSeriesGroupingCommand(_RdlChart, groupingName, Rdl.ExpressionFactory.CreateExpression(string.Empty), string.Empty);

            if (_AddGroupingCommand != null && _AddGroupingCommand.IsNotExcecuted)
                _AddGroupingCommand.Execute();

            return _AddGroupingCommand;
        }

        public IUndoableCommand CreateGroupingNameChangeCommand(string newName)
        {
            if (RdlGrouping == null)
                return null;

            Sdk.Commands.GroupingNameChangeCommand command = new TorriRa.Sdk.Commands.GroupingNameChangeCommand((RdlGrouping as Rdl.SeriesGrouping).DynamicSeries.Grouping, newName);

            return command;
        }

        public IUndoableCommand CreateGroupingDisplayNameChangeCommand(string newName)
        {
            if (RdlGrouping == null)
                return null;

            Sdk.Commands.DisplayNameChangeCommand command = new Sdk.Commands.DisplayNameChangeCommand((RdlGrouping as Rdl.SeriesGrouping).DynamicSeries.Grouping, newName);

            return command;
        }

        public IUndoableCommand CreateGroupingLabelChangeCommand(string newGroupingLabel)
        {
            if (RdlGrouping == null)
                return null;

            // Label changes act on DynamicSeries itself rather than on its inner Grouping,
            // matching how GroupingLabel reads the label.
            Sdk.Commands.DynamicSeriesGroupingLabelChangeCommand command = new Sdk.Commands.DynamicSeriesGroupingLabelChangeCommand((RdlGrouping as Rdl.SeriesGrouping).DynamicSeries, newGroupingLabel);

            return command;
            
        }

        public IUndoableCommand CreateUpdateGroupingExpressionCommand(Collection<string> newGroupingExp)
        {
            if (RdlGrouping == null)
                return null;

            // Built against the current GroupExpressions of the series grouping and returned
            // without being executed.
            Sdk.Commands.UpdateGroupingExpressionCommand command = new TorriRa.Sdk.Commands.UpdateGroupingExpressionCommand(this.GroupingExpressions, newGroupingExp);

            return command;
        }

        Rdl.Chart _RdlChart;
        Rdl.SeriesGrouping _RdlSeriesGrouping;
        TorriRa.Sdk.Commands.AddDynamicSeriesGroupingCommand _AddGroupingCommand;
    }
}
