namespace TorriRa.UI.InteractionLogic
{
    using TorriRa.BusinessLayer;
    using TorriRa.BusinessLayer.Report;
    using TorriRa.RDL;

    /// <summary>
    /// Resize the region after some inner command finish execution
    /// </summary>
    internal class RegionResizeAfterInnerCommandExecute : IUndoableCommand
    {
        private readonly Report _report;
        private readonly IRdlReportRegion _region;
        private readonly ReportItem _contextObject;
        private readonly IUndoableCommand _innerCommand;
        /// <summary>
        /// Set on each Execute, so a later Unexecute undoes only the growth from the most recent
        /// run, or nothing when that run produced null.
        /// </summary>
        private CompositeCommand _generatedResizeCommands;

        /// <summary>
        /// initialize a command whose sole purpose is to determine whether the region can be resized after an inner lcommand execution
        /// </summary>
        /// <param name="innerCommand">The command to execute/undo first before resizing the region if necessary</param>
        /// <param name="report">The report object</param>
        /// <param name="region">The region that may need to be resize</param>
        /// <param name="contextObject">The report object whose dimension would be okay for the region with respect to the the region and/or report dimension, depending on whether further resize is needed</param>
        public RegionResizeAfterInnerCommandExecute(IUndoableCommand innerCommand, Report report, IRdlReportRegion region, ReportItem contextObject)
        {
            _report = report;
            _region = region;
            _contextObject = contextObject;
            _innerCommand = innerCommand;
        }

        #region IUndoableCommand implementation

        /// <summary>
        /// reverse the command specified in the constructor and the resizing command after invoking it
        /// </summary>
        /// <returns>value indicating whether the command can be undone.</returns>
        public bool Unexecute()
        {
            // Undo runs in reverse order: the region and report are shrunk back first, then the
            // inner command is undone. If the shrink fails, the inner command is left in place.
            if (_generatedResizeCommands != null && !_generatedResizeCommands.Unexecute())
            {
                return false;
            }

            return _innerCommand.Unexecute();
        }

        /// <summary>
        /// Execute the command specified in the constructor and the resizing command after invoking it.
        /// </summary>
        /// <returns>Value indicating whether the command can be executed.</returns>
        public bool Execute()
        {
            // The fit check reads the context item's size after the inner command has run, so it
            // sees the new dimensions.
            if (_innerCommand.Execute())
            {
                _generatedResizeCommands = RegionResizingLogic.CheckRegionForRdlObjectFit(
                    _report,
                    _region,
                    _contextObject.Height.Inches,
                    _contextObject.Width.Inches,
                    _contextObject.Top.Inches,
                    _contextObject.Left.Inches);

                // A null composite means the item already fits, and that counts as success.
                return _generatedResizeCommands == null || _generatedResizeCommands.Execute();
            }

            return false;
        }

        #endregion
    }
}
