using System;
using System.Text;
using TorriRa.Common;
using TorriRa.UI.Controls;
using TorriRa.RDL;
using TorriRa.BusinessLayer.DataAccess.Sql;

namespace TorriRa.UI.WizardPanes.CommonWizardStates
{
  /// <summary>
  /// NOTE: this state does not have ownership to the SqlBuilder if any. It expects that the owner
  ///       object creates / destroys the sql builder in other states
  /// </summary>
  internal abstract class WizardStateTableJoinEditor : WizardStateBase
  {
    #region Interface That State Data Object Should Implement

    // NOTE: it is not prohibitted for state data to have variables that is only used for the
    //       implementation of this class
    internal interface IStateData
    {
      // NOTE: we expect the owner wizard creates the sql builder, whereas the state creates its
      //       presenter when it enters the state
      SqlBuilder SqlBuilderForTableJoinEditor
      {
        get;
      }
    }

    #endregion

    #region Get Localized Data

    public override string LocalizedWizardStateTitle
    {
      get { return ( CommonResources.GetString( "UIControl.WizardPanes.WizardStateTitleTableJoinEditor" ) ); }
    }

    #endregion

    #region Constructors

    public WizardStateTableJoinEditor( IWizardControl ownerWizard, IStateData wizardData )
      : base( ownerWizard )
    {
      _wizardData = wizardData;
    }

    #endregion

    #region Sub-class Accessible Properties

    protected IStateData WizardData
    {
      get { return _wizardData; }
    }

    #endregion

    #region State Objects Common Programming Interface

    public override void EnterWizardState()
    {
      // The builder must be supplied by the wizard before this state is entered.
      if ( _wizardData.SqlBuilderForTableJoinEditor == null )
      {
        throw new ArgumentNullException( "wizardData.SqlBuilderForTableJoinEditor" );
      }

      this.ShowWizardStateTitle();

      // ownership of _wizardData.SqlBuilderForTableJoinEditor belongs to the wizard, so it may
      // have been changed to something else, and we detect this, so we can close the old presenter
      // soon, or we can get reinvalidated
      if ( _isStateInvalidated )
      {
        // so we just throw away the old presenter and create a new one
        ClosePresenter();
        _isStateInvalidated = false;
      }
      else if ( ( _presenter != null ) && !object.ReferenceEquals( _presenter.SqlBuilder, _wizardData.SqlBuilderForTableJoinEditor ) )
      {
        ClosePresenter();
      }

      if ( _presenter == null )
      {
        _presenter = CreateAndInitPresenter();
      }

      this.OwnerWizard.SetWizardWindowContent( _presenter.View, null );
    }

    public override void InvalidateStateData()
    {
      // Only recorded here; the presenter is rebuilt on the next EnterWizardState.
      _isStateInvalidated = true;
    }

    public override void CleanupAfterClosed()
    {
      this.ClosePresenter();
    }

    #endregion

    #region Access Derived Implementation

    protected TableJoinEditorPresenter GetCurrentPresenter()
    {
      return ( _presenter );
    }

    #endregion

    #region Private Helpers

    private TableJoinEditorPresenter CreateAndInitPresenter()
    {
      TableJoinEditorPresenter presenter = new TableJoinEditorPresenter(
        this.WizardData.SqlBuilderForTableJoinEditor,
        this.OwnerWizard.OwnerUIEngine );

      return ( presenter );
    }

    private void ClosePresenter()
    {
      // Only the presenter is disposed; the SqlBuilder belongs to the wizard and is left alone.
      if ( _presenter != null )
      {
        _presenter.Dispose();
        _presenter = null;
      }
    } 

    #endregion

    #region Data Members

    private TableJoinEditorPresenter _presenter;
    private IStateData _wizardData;
    private bool _isStateInvalidated;

    #endregion
  }
}
