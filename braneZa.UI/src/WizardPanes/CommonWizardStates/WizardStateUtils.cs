using System;
using System.Text;
using System.Xml;
using TorriRa.Common;
using TorriRa.Logging;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.SemanticEngine;
using TorriRa.UI.Controls;
using TorriRa.UI.ReportControls;
using TorriRa.UI.WizardPanes.CommonWizardStates;
using TorriRa.UI.WizardPanes.DatasetWizard;

namespace TorriRa.UI.WizardPanes.CommonWizardStates
{
  /// <summary>
  /// Static helpers shared by the wizard states for reading library items and settling command
  /// history.
  /// </summary>
  internal class WizardStateUtils
  {
    #region Localized Messages

    public static string LocalizedNameOfDataSets
    {
      get
      {
        return ( CommonResources.GetString( "Designer.Queries" ) );
      }
    }

    public static string LocalizedNameOfDataSources
    {
      get
      {
        return ( CommonResources.GetString( "Designer.Connections" ) );
      }
    }

    public static string LocalizedMsgForLoading
    {
      get
      {
        return ( CommonResources.GetString( "UIControl.WizardPanes.LoadingMsg" ) );
      }
    }

    #endregion

    #region Miscellaneous Public Static Methods

    /// <summary>
    /// Returns null when the library XML does not hold exactly one top-level node.
    /// </summary>
    public static DataSource RetrieveRdlDataSrcFromRepoElement( Controls.RepoElement dataSrcRepoElement )
    {
      // retrieve the xml node out for the selected data source from the library
      XmlNode rdlNode = RetrieveReportItemXmlNode( dataSrcRepoElement );
      if ( rdlNode == null )
      {
        return ( null );
      }

      // create RDL data source from the node
      return ( ReportItemFactory.CreateDataSource( rdlNode ) );
    }

    public static DataSet RetrieveRdlDataSetFromRepoElement( RepoElement dataSetRepoElement )
    {
      XmlNode rdlNode = RetrieveReportItemXmlNode( dataSetRepoElement );
      if ( rdlNode == null )
      {
        return ( null );
      }

      return ( ReportItemFactory.CreateDataSet( rdlNode ) );
    }

    // returns null when failed
    public static XmlNode RetrieveReportItemXmlNode( RepoElement repoElement )
    {
      // load the selected data from the selected data source from the library
      XmlDocument doc = new XmlDocument();
      doc.LoadXml( repoElement.RepositoryObject.XmlData );
      // note that we don't need to deserialize and serialzie again. in this way,
      // library would not get dirty because of possible xmldata changes: for example
      // we store sqlbuilder and that may have slightly different representations.

      // We should have a single ReportItem node now
      if ( doc.ChildNodes.Count != 1 )
      {
        if ( Logger.IsErrorEnabled )
        {
          Logger.Error( "Malformed rdl report item (it has " + doc.ChildNodes.Count + " top-level nodes)" );
        }
        return ( null );
      }
      XmlNode rdlNode = doc.FirstChild;
      if ( rdlNode == null )
      {
        if ( Logger.IsErrorEnabled )
        {
          Logger.Error( "Failed to retrieve RDL node from XML" );
        }
        return ( null );
      }

      return ( rdlNode );
    }

    /// <summary>
    /// Converts the library data source chosen in one state into an RDL data source for the next;
    /// throws instead of returning null so the state change fails and backtracks.
    /// </summary>
    public static void ProcessDataInStateTransition(
      WizardStateChooseDataSrcFromLib.IStateData        fromStateData,
      WizardStateChooseDataSetFromLib.IFullAccessStateData  toStateData )
    {
      if ( fromStateData.SelectedRepoDataSrcFromLib == null )
      {
        Logger.Error( "from-state data has null SelectedRepoDataSrcFromLib." );

        throw new System.ArgumentNullException( "from-state data has null SelectedRepoDataSrcFromLib." );
      }

      // retrieve the xml node out for the selected data source from the library
      toStateData.SelectedRdlDataSrcFromLib = RetrieveRdlDataSrcFromRepoElement( fromStateData.SelectedRepoDataSrcFromLib );
      if ( toStateData.SelectedRdlDataSrcFromLib == null )
      {
        Logger.Error( "ProcessDataInStateTransition(IWizardDataForWizardStateChooseDataSrcFromLib, IWizardDataForWizardStateChooseDataSetFromLib) failed to retrieve data source from library!" );

        throw new Exception( CommonResources.GetString( "UIControl.WizardStateUtils.FailedToGetDataSourceFromLibrary" ) );
      }
    }

    public static DataSet ProcessDataAfterWizardStateChooseDataSetFromLib(
      ref Report                                      rdlReport,
      WizardStateChooseDataSetFromLib.IStateData      wizardData,
      ICommandManager                                 cmdManager )
    {
      if ( wizardData.SelectedRdlDataSrcFromLib == null )
      {
        Logger.Error( "ProcessDataAfterWizardStateChooseDataSetFromLib() wizard data has null RDL data source" );
        throw new ArgumentNullException( "wizard data does not have an RDL data source!" );
      }

      if ( wizardData.SelectedRepoDataSetFromLib == null )
      {
        Logger.Error( "ProcessDataAfterWizardStateChooseDataSetFromLib() wizard data has null Repo data set" );
        throw new ArgumentNullException( "wizard data does not have a Repo data set!" );
      }

      // A null report is replaced by a fresh one and handed back through ref, so the caller always
      // ends up with a report.
      if ( rdlReport == null )
      {
        rdlReport = ReportControl.CreateInitialReport();
      }

      // NOTE: something was wrong if we got semantic exception: that means the semantic
      //       data is not legimate (it may either be wrong in the serialization format,
      //       or wrong in the semantic implementation etc.
      try
      {
        IUndoableCommand cmd_AddPreloadedSemanticElementCommand =
          SemanticTools.AddSemanticElementToReport( rdlReport,
                                                    null,
                                                    wizardData.SelectedRepoDataSetFromLib.SemanticElement,
                                                    null );
        if ( cmd_AddPreloadedSemanticElementCommand != null )
        {
        // Added without executing, so the command is recorded for undo.
        cmdManager.DoCommandNonExecute( cmd_AddPreloadedSemanticElementCommand );
      }
      }
      catch ( Exception ex )
      {
        // Every exception is rethrown with the same localized message; only semantic errors are
        // logged here.
        if ( ex is SemanticException &&
             Logger.IsErrorEnabled )
      {
          Logger.Error( "The dataset and its dependencies could not be retrieved: " + ex.Message );
        }

        throw new Exception( CommonResources.GetString( "UIControl.WizardStateUtils.FailedToGetDataSourceFromLibrary" ), ex );
      }

      Guid dataSetGuid = wizardData.SelectedRepoDataSetFromLib.RepositoryObject.Guid;
      // An empty Guid could not identify the added dataset, so it is treated as a failure.
      if ( dataSetGuid.Equals( Guid.Empty ) )
      {
        throw new Exception( CommonResources.GetString( "UIControl.WizardStateUtils.FailedToGetDataSourceFromLibrary" ) );
      }

      // Finds the dataset under the library object's Guid, which is expected after the semantic
      // element was added.
      DataSet ds = rdlReport.FindById( dataSetGuid, ReportElementType.DataSet ) as DataSet;
      if ( ds == null )
      {
        throw new Exception( CommonResources.GetString( "UIControl.WizardStateUtils.FailedToGetDataSourceFromLibrary" ) );
      }

      return ( ds );
    }

    public static DataSet CreateAndAddNewData(
      Report                rdlReport,
      IWizardControl        ownerWizard,
      ICommandManager       cmdManager,
      UIEngine              ownerUIEngine )
    {
      // launch the wizard...
      DatasetWizardControl wizard = new DatasetWizardControl( ownerUIEngine, rdlReport, cmdManager );
      // Runs a nested modal wizard; NewDataSet is read only after it closes.
      wizard.EnterWizard();

      return ( wizard.NewDataSet );
    }

    /// <summary>
    /// On Finish the whole wizard undo stack becomes one command in the report's manager; on any
    /// other result everything done in the wizard is undone.
    /// </summary>
    public static void HandleCommandManagersOnWizardClosed( WizardResult             wizardResult,
                                                            IWizardCommandManager    wizardCmdManager,
                                                            ICommandManager          reportCmdManager )
    {
      if ( wizardResult == WizardResult.Finished )
      {
        // wizard finished successfully, add command to the global command manager
        IUndoableCommand overallCmd = wizardCmdManager.CreateCommandFromUndoStack();
        if ( overallCmd != null )
        {
          reportCmdManager.DoCommandNonExecute( overallCmd );
        }
      }
      else
      {
        // otherwise we toss away whatever this wizard has gone through...
        while ( wizardResult != WizardResult.Finished && wizardCmdManager.HasMilestones )
        {
          wizardCmdManager.UndoUpToLastMilestone( true );
        }
      }
    }

    #endregion

    #region Data Member

    private static ILogger Logger = BusinessLayer.SDK.GetLogger( typeof( WizardStateUtils ) );

    #endregion
  }
}
