/*
 * Removes a report parameter from the collection that owns it as an undoable step, capturing that
 * collection once at construction so Unexecute can put the parameter back.
 */
#region

using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

#endregion

namespace TorriRa.Sdk.Commands {
  public class DeleteReportParameterCommand : IUndoableCommand {
    private static readonly ILogger LOGGER = LogManager.Instance.GetLogger(typeof(DeleteReportParameterCommand));
    private readonly ReportParameter _reportParameter;
    private readonly ReportParameters _reportParametersCollection;

    public DeleteReportParameterCommand(ReportParameter parameterToRemove) {
      if (parameterToRemove != null) {
        // A null argument, or a parent that is not a ReportParameters, leaves the collection null,
        // so Execute and Unexecute both return false.
        _reportParametersCollection = parameterToRemove.ParentElement as ReportParameters;
        _reportParameter = parameterToRemove;
      }
    }

    public bool Unexecute() {
      // Re-adds only when absent, so repeating Unexecute returns false rather than adding a
      // duplicate.
      if (_reportParametersCollection != null && _reportParameter != null && !_reportParametersCollection.Contains(_reportParameter)) {
        _reportParametersCollection.Add(_reportParameter);
        if (LOGGER.IsInfoEnabled) {
          LOGGER.Info("On Unexecute: Delete Command on report parameter");
        }
        return true;
      }
      return false;
    }

    public bool Execute() {
      // Returns false when the parameter is already gone.
      if (_reportParametersCollection != null && _reportParameter != null && _reportParametersCollection.Contains(_reportParameter)) {
        _reportParametersCollection.Remove(_reportParameter);
        if (LOGGER.IsInfoEnabled) {
          LOGGER.Info("On Execute: Delete Command on report parameter");
        }
        return true;
      }
      return false;
    }
  }
}
