/*
 * Undoable commands for grouping-related properties: a grouping's name, the list of group
 * expressions, and the PageBreakAtStart and PageBreakAtEnd flags of a data region, rectangle or
 * grouping. Each command reads the old state in its constructor. Execute applies the new state and
 * reports through its bool whether anything was applied. Unexecute writes the captured old state
 * back. Changes are logged at Info level when that level is enabled.
 */
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;
using System.Collections.ObjectModel;
using System.Threading;

namespace TorriRa.Sdk.Commands
{
    /// <seealso cref="IUndoableCommand"/>
    public class GroupingNameChangeCommand : IUndoableCommand
    {
        private readonly Grouping _Grouping;
        private string _OldValue;
        private string _NewValue;
        /// <summary>
        /// Static, so all instances share one logger.
        /// </summary>
        private static ILogger LOGGER = SDK.GetLogger(typeof(GroupingNameChangeCommand));

        /// <summary>
        /// Private, so a command can only be built with a grouping and a new name.
        /// </summary>
        private GroupingNameChangeCommand()
        {
        }

        public GroupingNameChangeCommand(Grouping item, string name)
        {
            _Grouping = item;
            // The old name is captured now, not at Execute, and Unexecute restores exactly this
            // value.
            _OldValue = _Grouping.Name;
            _NewValue = name;
        }


        #region IUndoableCommand Members

        public bool Unexecute()
        {
            // The old name is written back and true is returned even if Execute had found nothing
            // to change.
            _Grouping.Name = _OldValue;
            if (LOGGER.IsInfoEnabled)
            {
                LOGGER.Info("On Execute: Grouping Name has changed from " + _NewValue + " back to " + _OldValue);
            }

            return true;
        }

        public bool Execute()
        {
            // Culture-aware comparison with default options, so a rename that only changes case
            // still applies. Equal names give false without touching the grouping.
            if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_OldValue, _NewValue) != 0)
            {
                _Grouping.Name = _NewValue;
                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("On Execute: Grouping Name has changed from " + _OldValue + " to " + _NewValue);
                }
                return true;
            }
            return false;
        }

        #endregion
    }

    /// <seealso cref="IUndoableCommand"/>
    public class UpdateGroupingExpressionCommand : IUndoableCommand
    {
        /// <summary>
        /// This logger is requested with GroupingNameChangeCommand's type, so this class's messages
        /// appear under that category.
        /// </summary>
        private static ILogger LOGGER = SDK.GetLogger(typeof(GroupingNameChangeCommand));

        private readonly GroupExpressions _GroupExpressions;
        private readonly Collection<string> _NewDataValues;
        private readonly Collection<string> _OldDataValues;

        /// <summary>
        /// A single expression is wrapped in a one-element collection and handled like the list
        /// form.
        /// </summary>
        public UpdateGroupingExpressionCommand(GroupExpressions groupExp, string newGroupingExpression)
            : this(groupExp, CreateStringCollection(newGroupingExpression))
        {
        }

        public UpdateGroupingExpressionCommand(GroupExpressions groupExp, Collection<string> newGroupingExpressions)
        {
            _GroupExpressions = groupExp;
            _NewDataValues = newGroupingExpressions;
            _OldDataValues = new Collection<string>();
            // The current expressions are stored as their ToString text, and Unexecute hands these
            // strings back to ReplaceWith.
            foreach (object exp in _GroupExpressions)
            {
                _OldDataValues.Add(exp.ToString());
            }
        }

        #region IUndoableCommand Members

        public bool Unexecute()
        {
            // With no GroupExpressions, nothing is restored, yet true is still returned.
            if (_GroupExpressions != null)
            {
                _GroupExpressions.ReplaceWith(_OldDataValues);
                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("On Unexecute: Grouping expressions is reverted to old values");
                }
            }

            return true;
        }

        public bool Execute()
        {
            // There is no equality check: whenever both collections exist, the whole list is
            // replaced and true is returned. A null new collection gives false.
            if (_GroupExpressions != null && _NewDataValues != null)
            {
                _GroupExpressions.ReplaceWith(_NewDataValues);
                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("On Execute: Grouping expressions is updated with new values");
                }
                return true;
            }
            return false;
        }

        #endregion

        private static Collection<string> CreateStringCollection(string value)
        {
            return new Collection<string>(new string[] { value });
        }
    }

    /// <seealso cref="IUndoableCommand"/>
    public sealed class PageBreakAtStartChangeCommand : IUndoableCommand
    {
        private readonly DataRegion _RdlDataRegion;
        private readonly Rectangle _RdlRect;
        private readonly Grouping _RdlGrouping;
        private bool _oldValue;
        private bool _newValue;
        private static ILogger LOGGER = SDK.GetLogger(typeof(PageBreakAtStartChangeCommand));

        /// <summary>
        /// Stores only the new value. Each public constructor chains here, then binds exactly one
        /// of the three targets and reads that target's current PageBreakAtStart as the old value.
        /// </summary>
        private PageBreakAtStartChangeCommand(bool newValue)
        {
            _newValue = newValue;
        }

        public PageBreakAtStartChangeCommand(DataRegion item, bool newValue)
            : this(newValue)
        {
            _RdlDataRegion = item;
            _oldValue = _RdlDataRegion.PageBreakAtStart;
        }

        public PageBreakAtStartChangeCommand(Rectangle item, bool newValue)
            : this(newValue)
        {
            _RdlRect = item;
            _oldValue = _RdlRect.PageBreakAtStart;
        }

        public PageBreakAtStartChangeCommand(Grouping item, bool newValue)
            : this(newValue)
        {
            _RdlGrouping = item;
            _oldValue = _RdlGrouping.PageBreakAtStart;
        }

        #region IUndoableCommand Members

        public bool Unexecute()
        {
            // Targets are tried in the order data region, rectangle, grouping. The log name is
            // built from the bound target's ToString and Name.
            string globalReportItemName = string.Empty;
            if (_RdlDataRegion != null)
            {
                _RdlDataRegion.PageBreakAtStart = _oldValue;
                globalReportItemName = _RdlDataRegion.ToString() + " - " + _RdlDataRegion.Name;
            }
            else if (_RdlRect != null)
            {
                _RdlRect.PageBreakAtStart = _oldValue;
                globalReportItemName = _RdlRect.ToString() + " - " + _RdlRect.Name;
            }
            else if (_RdlGrouping != null)
            {
                _RdlGrouping.PageBreakAtStart = _oldValue;
                globalReportItemName = _RdlGrouping.ToString() + " - " + _RdlGrouping.Name;
            }
            if (LOGGER.IsInfoEnabled)
            {
                // Argument 1 is the new value and argument 2 the old, so the message reads from
                // new back to old.
                LOGGER.InfoFormat("On Unexecute: {0}'s PageBreakAtStart is changed from {1} back to {2}",
                    globalReportItemName, _newValue.ToString(), _oldValue.ToString());
            }
            return true;
        }

        public bool Execute()
        {
            // Setting the value the target already had is refused: false is returned and nothing
            // is written or logged.
            if (_newValue == _oldValue) return false;
            string globalReportItemName = string.Empty;
            if (_RdlDataRegion != null)
            {
                _RdlDataRegion.PageBreakAtStart = _newValue;
                globalReportItemName = _RdlDataRegion.ToString() + " - " + _RdlDataRegion.Name;
            }
            else if (_RdlRect != null)
            {
                _RdlRect.PageBreakAtStart = _newValue;
                globalReportItemName = _RdlRect.ToString() + " - " + _RdlRect.Name;
            }
            else if (_RdlGrouping != null)
            {
                _RdlGrouping.PageBreakAtStart = _newValue;
                globalReportItemName = _RdlGrouping.ToString() + " - " + _RdlGrouping.Name;
            }
            if (LOGGER.IsInfoEnabled)
            {
                // Here {2}, the old value, comes before {1}, the new one, so the message reads
                // from old to new.
                LOGGER.InfoFormat("On Execute: {0}'s PageBreakAtStart is changed from {2} to {1}",
                    globalReportItemName, _newValue.ToString(), _oldValue.ToString());
            }
            return true;
        }

        #endregion
    }

    /// <seealso cref="IUndoableCommand"/>
    public sealed class PageBreakAtEndChangeCommand : IUndoableCommand
    {
        private readonly DataRegion _RdlDataRegion;
        private readonly Rectangle _RdlRect;
        private readonly Grouping _RdlGrouping;
        private bool _oldValue;
        private bool _newValue;
        private static ILogger LOGGER = SDK.GetLogger(typeof(PageBreakAtEndChangeCommand));
        
        /// <summary>
        /// Same scheme as PageBreakAtStartChangeCommand, but for PageBreakAtEnd: one public
        /// constructor per target type, each storing its target's current flag as the old value.
        /// </summary>
        private PageBreakAtEndChangeCommand(bool newValue)
        {
            _newValue = newValue;
        }

        public PageBreakAtEndChangeCommand(DataRegion item, bool newValue)
            : this(newValue)
        {
            _RdlDataRegion = item;
            _oldValue = _RdlDataRegion.PageBreakAtEnd;
        }

        public PageBreakAtEndChangeCommand(Rectangle item, bool newValue)
            : this(newValue)
        {
            _RdlRect = item;
            _oldValue = _RdlRect.PageBreakAtEnd;
        }

        public PageBreakAtEndChangeCommand(Grouping item, bool newValue)
            : this(newValue)
        {
            _RdlGrouping = item;
            _oldValue = _RdlGrouping.PageBreakAtEnd;
        }

        #region IUndoableCommand Members

        public bool Unexecute()
        {
            string globalReportItemName = string.Empty;
            if (_RdlDataRegion != null)
            {
                _RdlDataRegion.PageBreakAtEnd = _oldValue;
                globalReportItemName = _RdlDataRegion.ToString() + " - " + _RdlDataRegion.Name;
            }
            else if (_RdlRect != null)
            {
                _RdlRect.PageBreakAtEnd = _oldValue;
                globalReportItemName = _RdlRect.ToString() + " - " + _RdlRect.Name;
            }
            else if (_RdlGrouping != null)
            {
                _RdlGrouping.PageBreakAtEnd = _oldValue;
                globalReportItemName = _RdlGrouping.ToString() + " - " + _RdlGrouping.Name;

            }
            if (LOGGER.IsInfoEnabled)
            {
                LOGGER.InfoFormat("On Unexecute: {0}'s PageBreakAtEnd is changed from {1} back to {2}",
                    globalReportItemName, _newValue.ToString(), _oldValue.ToString());
            }
            return true;
        }

        public bool Execute()
        {
            // An unchanged flag gives false, with no write and no log entry.
            if (_newValue == _oldValue) return false;
            string globalReportItemName = string.Empty;
            if (_RdlDataRegion != null)
            {
                _RdlDataRegion.PageBreakAtEnd = _newValue;
                globalReportItemName = _RdlDataRegion.ToString() + " - " + _RdlDataRegion.Name;
            }
            else if (_RdlRect != null)
            {
                _RdlRect.PageBreakAtEnd = this._newValue;
                globalReportItemName = _RdlRect.ToString() + " - " + _RdlRect.Name;
            }
            else if (_RdlGrouping != null)
            {
                _RdlGrouping.PageBreakAtEnd = this._newValue;
                globalReportItemName = _RdlGrouping.ToString() + " - " + _RdlGrouping.Name;

            }
            if (LOGGER.IsInfoEnabled)
            {
                LOGGER.InfoFormat("On Execute: {0}'s PageBreakAtEnd is changed from {2} to {1}",
                    globalReportItemName, _newValue.ToString(), _oldValue.ToString());
            }
            return true;
        }

        #endregion
    }
}
