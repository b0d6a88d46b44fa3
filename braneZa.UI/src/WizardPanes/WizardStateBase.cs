using System;

namespace TorriRa.UI.WizardPanes
{
  /// <summary>
  /// Base for one wizard pane. A state is tied to a single owner wizard for life and is reused when
  /// navigation comes back to it.
  /// </summary>
  public abstract class WizardStateBase : IWizardState
  {
    #region Get Localized Data

    public abstract string LocalizedWizardStateTitle
    {
      get;
    }

    #endregion

    #region State Objects Common Programming Interface

    public abstract void EnterWizardState();

    /// <summary>
    /// Mark (probably asynchronously) that the data that this wizard should present has changed
    /// from outside, so the next time it present data, it should grab fresh data from some
    /// other places
    /// </summary>
    public abstract void InvalidateStateData();

    /// <summary>
    /// do some cleanup after wizard window closed
    /// </summary>
    public abstract void CleanupAfterClosed();

    #endregion

    #region Constructors

    protected WizardStateBase(IWizardControl ownerWizard)
    {
      if (ownerWizard == null)
      {
        throw new ArgumentNullException("owner wizard control cannot be null");
      }

      _ownerWizard = ownerWizard;
      // Starts true so the first forward move always invalidates the next state's data.
      _shouldInvalidateNextState = true;
    }

    #endregion

    #region Common States Properties

    public IWizardControl OwnerWizard
    {
      get { return _ownerWizard; }
    }

    public virtual bool ShouldInvalidateNextState
    {
      get
      {
        return ( _shouldInvalidateNextState );
      }
      set
      {
        _shouldInvalidateNextState = value;
      }
    }

    #endregion

    #region Navigation Helpers

    /// <summary>
    /// Invalidates the next state at most once per change of this state's data: the flag is cleared
    /// here and set again only when this state's selection changes.
    /// </summary>
    public void ChangeStateWithAutoInvalidate( IWizardState nextState )
    {
      if ( this.ShouldInvalidateNextState )
      {
        nextState.InvalidateStateData();
        this.ShouldInvalidateNextState = false;
      }

      this.OwnerWizard.ChangeWizardState( nextState );
    }

    #endregion

    #region Event Handlers

    public virtual void HandleWizardNavigateNext()
    {
    }

    public virtual void HandleWizardNavigateBack()
    {
      // Back button: go back to the previous state, disable it when there is none
      if ( !this.OwnerWizard.BacktrackWizardState() )
      {
        this.OwnerWizard.WizardWindow.IsNavigateBackEnabled = false;
      }
    }

    public virtual void HandleWizardNavigateFinish()
    {
    }

    public virtual void HandleWizardClosing( System.ComponentModel.CancelEventArgs e )
    {
    }

    #endregion

    #region Miscellaneous

    protected void ShowWizardStateTitle()
    {
      this.OwnerWizard.WizardWindow.SecondHeaderTitleText = this.LocalizedWizardStateTitle;
    }

    #endregion

    #region Data Members

    private IWizardControl _ownerWizard;

    // initialized true in ctor
    private bool _shouldInvalidateNextState;

    #endregion
  }
}
