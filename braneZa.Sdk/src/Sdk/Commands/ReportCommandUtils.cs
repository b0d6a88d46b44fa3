/*
 * Helpers for building report edit commands: a type test for single-item containers and a way to
 * merge a list of commands into one undoable unit. ToAtomicCommand first counts the non-null
 * entries. It then returns nothing, the lone command, or a new CompositeCommand filled by a second
 * pass over the same list.
 */
using System.Collections.Generic;
using System.Collections;

using TorriRa.Logging;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public static class ReportCommandUtils
    {
        private static ILogger s_logger;

        public static bool IsTableMatrixCell(IReportItemContainer containerToTest)
        {
            return (containerToTest is RDLOneItemContainer);
        }

        #region Command Composition Method

        /// <summary>
        /// Returns an atomic command from the given command list, so that it can be passed
        /// to execute it.
        /// </summary>
        public static IUndoableCommand ToAtomicCommand(IEnumerable cmds)
        {
            IUndoableCommand firstNonNullCmd;
            // The list is enumerated here and again in CreateCompositeCommandWithCheckings, so it
            // must yield the same items both times. For example, [null, a, null, b] gives a count
            // of 2 and a composite holding a then b, in that order.
            int nonNullCmdCnt = CountNonNullCommands(cmds, out firstNonNullCmd);

            // no commands
            if (nonNullCmdCnt == 0)
            {
                return null;
            }

            // 1 command
            if (1 == nonNullCmdCnt)
            {
                // A single command is returned as it is, without a composite wrapper, so the
                // caller gets back the very object it passed in.
                return firstNonNullCmd;
            }

            // >= 2 commands
            return CreateCompositeCommandWithCheckings(cmds, nonNullCmdCnt);
        }

        // assume cmds is valid and nonNullCmdCnt corresponds to the cmds
        private static CompositeCommand CreateCompositeCommandWithCheckings(IEnumerable cmds, int nonNullCmdCnt)
        {
            // some validation checks
            if ((cmds == null) || (nonNullCmdCnt == 0))
            {
                return null;
            }

            CompositeCommand compCmd = new CompositeCommand(nonNullCmdCnt);
            foreach (IUndoableCommand cmd in cmds)
            {
                if (cmd != null)
                {
                    compCmd.Add(cmd);
                }
            }

            return compCmd;
        }

        private static int CountNonNullCommands(IEnumerable cmds, out IUndoableCommand firstNonNullCmd)
        {
            firstNonNullCmd = null;
            if (cmds == null)
            {
                return 0;
            }

            int actualCount = 0;
            // The foreach casts each element to IUndoableCommand, so any non-null entry of another
            // type throws InvalidCastException.
            foreach (IUndoableCommand cmd in cmds)
            {
                if (cmd != null)
                {
                    ++actualCount;

                    // holds 1st non-null cmd
                    if (firstNonNullCmd == null)
                    {
                        firstNonNullCmd = cmd;
                    }
                }
            }

            return actualCount;
        }
        #endregion

        #region Private Utility Methods
        private static ILogger Logger
        {
            get
            {
                return s_logger ?? (s_logger = BusinessLayer.SDK.GetLogger(typeof(ReportCommandUtils)));
            }
        }
        #endregion
    }
}
