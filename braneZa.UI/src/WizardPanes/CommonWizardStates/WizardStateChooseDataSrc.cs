/*
 * Picks a data source for the report in the state data through a presenter and copies the choice
 * back to the state data when Next is pressed. Selection changes are passed to the subclass
 * callback, and a changed choice sets ShouldInvalidateNextState so that
 * ChangeStateWithAutoInvalidate resets the next state.
 */
using System;
using System.Text;
using System.Windows.Controls;
using TorriRa.Common;
using TorriRa.UI.Controls;
using TorriRa.RDL;
using TorriRa.BusinessLayer;

namespace TorriRa.UI.WizardPanes.CommonWizardStates
{
  /// <summary>
  /// Pane for picking a data source of the report in the state data. The presenter is built in
  /// the constructor, again on entry after cleanup, and bound to that report.
  /// </summary>
  public abstract class WizardStateChooseDataSrc : WizardStateBase
  {
    #region Interface That State Data Object Should Implement

    // NOTE: it is not prohibitted for state data to have variables that is only used for the
    //       implementation of this class
    public interface IStateData
    {
      /// <summary>
      /// Read only when a presenter is created. EnterWizardState then requires the same object to
      /// still be returned.
      /// </summary>
      Report RdlReportToChooseDataSrc
      {
        get;
      }

      DataSource SelectedRdlDataSrc
      {
        get;
        set;
      }
    }

    #endregion

    #region Get Localized Data

    public override string LocalizedWizardStateTitle
    {
      get { return ( CommonResources.GetString( "UIControl.WizardPanes.WizardStateTitleChooseDataSrc" ) ); }
    }

    #endregion

    #region Constructors

    public WizardStateChooseDataSrc( IWizardControl ownerWizard,
                                     IStateData wizardData,
                                     ICommandManager cmdManager )
      : base( ownerWizard )
    {
      _wizardData = wizardData;
      _cmdManager = cmdManager;
      // _wizardData and _cmdManager must be assigned before this call, because
      // CreateAndInitPresenter reads both.
      _presenter = CreateAndInitPresenter();
    }

    #endregion

    #region State Objects Common Programming Interface

    public override void EnterWizardState()
    {
      if ( _presenter == null )
      {
        _presenter = CreateAndInitPresenter();
      }
      // The check compares references, so an equal but different report instance also throws. A
      // new report is only picked up after CleanupAfterClosed, when a fresh presenter is built.
      if ( !object.ReferenceEquals( _presenter.OwnerReport, _wizardData.RdlReportToChooseDataSrc ) )
      {
        throw new InvalidOperationException( "a presenter has been created but the RDL report in wizard data changed..." );
      }

      this.ShowWizardStateTitle();
      this.OwnerWizard.SetWizardWindowContent( _presenter.ViewAsFrameworkElement, null );
    }

    public override void InvalidateStateData()
    {
      // nop, external changes do not affect this state
    }

    public override void CleanupAfterClosed()
    {
      if ( _presenter != null )
      {
        // Unsubscribing before Dispose keeps the disposed presenter from calling back into this
        // state.
        _presenter.DataSrcSelectionChanged -= presenter_DataSrcSelectionChanged;
        _presenter.Dispose();
        _presenter = null;
      }
    }

    #endregion

    #region Event Handlers

    public override void HandleWizardNavigateNext()
    {
      // we need to act only when the data has changed
      if ( ( _presenter != null ) &&
           !object.ReferenceEquals( _wizardData.SelectedRdlDataSrc, _presenter.SelectedDataSource ) )
      {
        this._wizardData.SelectedRdlDataSrc = _presenter.SelectedDataSource;
        this.ShouldInvalidateNextState = true;
      }
    }

    private void presenter_DataSrcSelectionChanged( object sender, SelectionChangedEventArgs e )
    {
      // Sender is dropped, so the subclass only sees the event args.
      this.OnDataSrcSelectionChanged( e );
    }

    #endregion

    #region Sub-class Accessible Properties

    /// <summary>
    /// Null between CleanupAfterClosed and the next EnterWizardState.
    /// </summary>
    protected DataSrcChoosingControlPresenter Presenter
    {
      get { return _presenter; }
    }

    protected IStateData WizardData
    {
      get { return _wizardData; }
    }

    #endregion

    #region Call Back To Be Implemented / Overriden By Sub-class

    protected abstract void OnDataSrcSelectionChanged( SelectionChangedEventArgs eventArgs );

    #endregion

    #region Private Helpers

    private DataSrcChoosingControlPresenter CreateAndInitPresenter()
    {
      DataSrcChoosingControlPresenter presenter = new DataSrcChoosingControlPresenter( this.WizardData.RdlReportToChooseDataSrc,
                                                                                       this.OwnerWizard.OwnerUIEngine,
                                                                                      _cmdManager,
                                                                                      this.OwnerWizard.WizardWindow.ThisObjAsWindow );
      // Paired with the unsubscription in CleanupAfterClosed, so each presenter holds one handler.
      presenter.DataSrcSelectionChanged += presenter_DataSrcSelectionChanged;

      return ( presenter );
    }

    #endregion

    #region Data Members

    private DataSrcChoosingControlPresenter _presenter;
    private IStateData _wizardData;
    private ICommandManager _cmdManager;

    #endregion
  }
}
