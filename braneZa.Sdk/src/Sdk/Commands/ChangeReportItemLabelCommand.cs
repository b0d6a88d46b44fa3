/*
 * Captures a report item's label source when the command is built, then writes a new label on
 * Execute and restores the captured one on Unexecute, logging each change when info logging is on.
 * NewLabel must be set before Execute, since Execute writes whatever _newLabel holds. Because the
 * old value is read only once, here, every Unexecute goes back to the label as it stood at
 * construction, no matter how many Execute/Unexecute cycles run.
 */
#region Using

using System.Linq;

using TorriRa.BusinessLayer;
using TorriRa.RDL;
#endregion

namespace TorriRa.Sdk.Commands
{
   public class ChangeReportItemLabelCommand : IUndoableCommand
   {
      #region Constructor
      public ChangeReportItemLabelCommand(ReportItem reportItem)
      {
         _reportItem = reportItem;

         // Read in the constructor rather than in Execute, so the undo target is fixed before any
         // change is made.
         _oldLabel = _reportItem.Label.Source;
      }
      #endregion Constructor

      #region Public Properties

      public string NewLabel
      {
         set { _newLabel = value; }
      }

      #endregion Public Properties

      #region IUndoableCommand Members
      public bool Unexecute()
      {
         _reportItem.Label.SetSourceAndValidate(_oldLabel);

         if (LOGGER.IsInfoEnabled) LOGGER.Info(
             "On Unexecute: " + _reportItem.ToString()
             + "'s label is changed from " + _newLabel + " back to " + _oldLabel);

         return true;
      }

      #endregion

      #region ICommand Members
      public bool Execute()
      {
         // No comparison with the old label is made: the label is written and true is returned
         // even when the new value equals the old one.
         _reportItem.Label.SetSourceAndValidate(_newLabel);

         if (LOGGER.IsInfoEnabled) LOGGER.Info(
             "On Execute: " + _reportItem.ToString()
             + "'s label is changed from " + _oldLabel + " to " + _newLabel);

         return true;
      }
      #endregion


      #region private Properties & const
      /// <summary>
      /// Parameter less construction is not allowed for this class.
      /// The reportItem instance this command operates on must be specified
      /// in the construction method.
      /// </summary>
      private ChangeReportItemLabelCommand() { }

      private readonly ReportItem _reportItem;
      private string _oldLabel;
      private string _newLabel;
      private static Logging.ILogger LOGGER = SDK.GetLogger(typeof(ChangeReportItemLabelCommand));
      #endregion
   }
}
