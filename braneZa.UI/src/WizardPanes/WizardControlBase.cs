using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TorriRa.Common;
using TorriRa.Logging;
using TorriRa.BusinessLayer;

using Sdk = TorriRa.Sdk;

namespace TorriRa.UI.WizardPanes
{
  /// <summary>
  /// Drives the wizard window: keeps the current state, a back-stack of earlier states, and the
  /// result returned from EnterWizard.
  /// </summary>
  public abstract class WizardControlBase : IWizardControl
  {
    #region Properties

    public UIEngine             OwnerUIEngine
    {
      get { return ( _ownerUIEngine ); }
    }

    public abstract string      LocalizedWizardName
    {
      get;
    }

    public bool                 IsWizardRunning
    {
      get { return ( _isWizardRunning ); }
    }

    public Templates.IWizardWindow WizardWindow
    {
      get { return ( _wizardWindow ); }
    }

    public IWizardState         CurrentWizardState
    {
      get { return ( _currentState ); }
    }

    public bool                 IsBacktrackAvailable
    {
      get
      {
        // Back is possible only when an earlier state was pushed; the first state never is.
        return ( _previousStatesStack.Count > 0 );
      }
    }

    #endregion

    #region Properties for Derived Classes

    protected WizardResult Result
    {
      get { return ( _result ); }
    }

    #endregion

    #region Constructors

    protected WizardControlBase( UIEngine                           ownerUIEngine,
                                 Window                             ownerWindow,
                                 Nullable<System.Windows.Size>      wizardWindowContentSize )
    {
      _ownerUIEngine = ownerUIEngine;
      _statesToCleanupAfterClosed = new List<IWizardState>();
      _previousStatesStack = new Stack<IWizardState>();

      // Canceled is the default so closing the window any way other than CloseWizard reports a
      // cancel.
      _result = WizardResult.Canceled;
      _isWizardRunning = false;
      _currentState = null;

      if ( wizardWindowContentSize != null )
      {
        _wizardWindow = new Templates.WizardWindow( wizardWindowContentSize.Value.Width, wizardWindowContentSize.Value.Height );
      }
      else
      {
        _wizardWindow = new Templates.WizardWindow();
      }
      _wizardWindow.NavigateBack += _wizardWindow_NavigateBack;
      _wizardWindow.NavigateFinish += _wizardWindow_NavigateFinish;
      _wizardWindow.NavigateNext += _wizardWindow_NavigateNext;
      _wizardWindow.Closing += _wizardWindow_Closing;

      // Without an explicit owner window the UI engine picks the dialog's parent.
      if ( ownerWindow == null )
      {
        _ownerUIEngine.AssociateDialogToParentWindow( _wizardWindow as Window );
      }
      else
      {
        _wizardWindow.Owner = ownerWindow;
      }

      // All buttons start disabled; the states enable them as they are entered.
      _wizardWindow.IsNavigateBackEnabled = false;
      _wizardWindow.IsNavigateFinishEnabled = false;
      _wizardWindow.IsNavigateNextEnabled = false;
    }

    protected WizardControlBase( UIEngine ownerUIEngine, Nullable<System.Windows.Size> wizardWindowContentSize )
      : this( ownerUIEngine, null, wizardWindowContentSize )
    {
    }

    protected WizardControlBase( UIEngine ownerUIEngine )
      : this( ownerUIEngine, null )
    {
    }

    #endregion

    #region Entering / Leaving Wizard

    public WizardResult EnterWizard()
    {
      // Guards against reentry while the modal window is already showing.
      if ( !IsWizardRunning )
      {
        // Load localized strings for wizard window
        WizardWindow.Title = LocalizedWizardName;
        WizardWindow.FirstHeaderTitleText = LocalizedWizardName;
        WizardWindow.SecondHeaderTitleText = CommonWizardStates.WizardStateUtils.LocalizedMsgForLoading;

        try
        {
          // A failure here returns Error before the window is shown, so no state has been entered
          // and nothing needs cleanup.
          OnEnteringWizard();
        }
        catch ( Exception ex )
        {
          Logger.Error( "EnterWizard() is aborting due to exception: " + ex.Message );

          MessageBoxTools.ShowOKMessage( ex, MessageBoxTools.MessageBoxType.Error );
          return ( WizardResult.Error );
        }

        _isWizardRunning = true;
        _result = WizardResult.Canceled;

        // Launch wizard dialog
        this.WizardWindow.ContentRendered += _wizardWindow_ContentRendered;
        // Blocks until the window closes; everything after runs once the wizard is gone.
        this.WizardWindow.ShowDialog();

        _isWizardRunning = false;
        // Cleans up every state ever entered, not only the ones still on the back-stack.
        this.CleanupStateObjsAfterClosed();

        this.OnWizardWindowClosed();
        
        return ( _result );
      }
      else
      {
        Logger.Error( "EnterWizard() is called when state is not initialized properly" );
      }

      return ( WizardResult.Error );
    }

    // Entering wizard: this is called while the wizard window only shows "loading..." and has not
    // shown the first state yet; override it for UI initializations that should be done as soon
    // as possible
    protected virtual void OnEnteringWizard()
    {
    }

    // Closing & Closed: this is called when wizard is closing allowing cancelling, or when wizard is
    // closed...
    protected virtual void OnWizardWindowClosing( System.ComponentModel.CancelEventArgs e )
    {
    }

    protected virtual void OnWizardWindowClosed()
    {
    }

    #endregion

    #region Handling State Transitions

    public void ChangeWizardState( IWizardState nextState )
    {
      // Reference check: a state belonging to another wizard is rejected before anything is
      // pushed.
      if ( this != nextState.OwnerWizard )
      {
        throw new ArgumentException( "ChangeWizardState(): this != nextState.OwnerWizard" );
      }

      if ( _currentState != null )
      {
        // NOTE: no need to store "currentData" in the stack, because it should have been stored
        //       somehow when "currentData" is being "attached" to "currentState" object...
        _previousStatesStack.Push( _currentState );
      }

      try
      {
        ChangeWizardStateCore( nextState );
      }
      // NOTE: exception must be handled here, before it goes back to _wizardWindow_NavigateFinish
      //       which will let the exception to be handled by the stack trace handling from wpf
      catch ( Exception ex )
      {
        // Back is possible only if something is on the stack, which includes the state just
        // pushed, so an error normally leads back to the previous pane.
        if ( IsBacktrackAvailable )
        {
          // Data access errors show their own message as information; other errors show only a
          // generic text.
          if ( ex is RDL.DataAccess.DataAccessException )
          {
            Logger.Info( ex.Message );
            // Message: _ex.Message (which is message in DataAccessException)
            MessageBoxTools.ShowOKMessage( ex.Message, MessageBoxTools.MessageBoxType.Information );
          }
          else
          {
            Logger.Error( "Exception caught when changing state, backtracking... " + ex.Message );
            // Message: An unspecified error has occured on client side.
            MessageBoxTools.ShowOKMessage( Common.CommonResources.GetString( "UIControl.Error.UnspecifiedError" ), MessageBoxTools.MessageBoxType.Error );
          }

          BacktrackWizardState();
        }
        else
        {
          // no backtrack available, the wizard must close by itself!
          if ( ex is RDL.DataAccess.DataAccessException )
          {
            Logger.Info( ex.Message );

            // Message: _ex.Message (which is message in DataAccessException)
            MessageBoxTools.ShowOKMessage( ex.Message, MessageBoxTools.MessageBoxType.Information );
          }
          else
          {
            Logger.Error( "Exception caught when changing state, and backtrack is not available, so this wizard is closing... " + ex.Message );
            // Message: An unspecified error has occured on client side.
            MessageBoxTools.ShowOKMessage( Common.CommonResources.GetString( "UIControl.Error.UnspecifiedError" ), MessageBoxTools.MessageBoxType.Error );
          }

          // With no earlier state there is nowhere to return, so the wizard closes with Error.
          this.CloseWizard( WizardResult.Error );
        }
      }
    }

    public bool BacktrackWizardState()
    {
      if ( !IsBacktrackAvailable )
      {
        return ( false );
      }

      try
      {
        // getting previous state object from stack, and then do common
        // state change!
        ChangeWizardStateCore( PopPreviousWizardState() );
      }
      catch ( Exception ex )
      {
        Logger.Error( "Exception caught when backtracking..." );

        MessageBoxTools.ShowOKMessage( ex, MessageBoxTools.MessageBoxType.Error );

        // Close the wizard directly!
        this.CloseWizard( WizardResult.Error );

        return ( false );
      }

      return ( true );
    }

    private void ChangeWizardStateCore( IWizardState newState )
    {
      // change the wizard window's host UI everything
      Cursor oldCursor = _wizardWindow.Cursor;
      _wizardWindow.Cursor = Cursors.Wait;

      // Set before EnterWizardState so the entering state is already current if it navigates again
      // or fails.
      _currentState = newState;
      // change the state
      if ( !_statesToCleanupAfterClosed.Contains( newState ) )
      {
        _statesToCleanupAfterClosed.Add( newState );
      }

      _wizardWindow.IsNavigateBackEnabled = IsBacktrackAvailable;
      // Finish is disabled on every change; the entered state turns it on if it can finish.
      this.WizardWindow.IsNavigateFinishEnabled = false;

      try
      {
        _currentState.EnterWizardState();
      }
      finally
      {
        // The cursor is restored even when entering the state throws.
        _wizardWindow.Cursor = oldCursor;
      }
    }

    #endregion

    #region Root Data For Handling State Transitions

    public void SetWizardWindowContent(
      FrameworkElement              content,
      RoutedEventHandler            loadedEventHandler )
    {
      // we don't need to mess with the events if we are given null element or null handler...
      if ( content != null && loadedEventHandler != null )
      {
        // if the window already shows this content, the "Loaded" handler won't fire, so the
        // content is detached first
        if ( _wizardWindow.WizardWindowContent == content )
        {
          _wizardWindow.WizardWindowContent = null;
        }

        WPFUtils.RegisterForOneLoadedEvent( content, loadedEventHandler );
      }

      _wizardWindow.WizardWindowContent = content;
    }

    public void CloseWizard( WizardResult result )
    {
      // Ignored when the wizard is not running, so a close before ShowDialog or after closing does
      // nothing.
      if ( IsWizardRunning )
      {
        _result = result;
        _wizardWindow.Close();
      }
    }

    protected IWizardState PopPreviousWizardState()
    {
      IWizardState ret = null;

      // Returns null on an empty stack instead of throwing.
      if ( _previousStatesStack.Count > 0 )
      {
        ret = _previousStatesStack.Pop();
      }

      return ( ret );
    }

    #endregion

    #region Implementation - WizardWindow Cleanup

    // the member is to keep track the life of member objects (derived from IWizardState) in case
    // they have TO DO something when the wizard closes
    private ICollection<IWizardState> _statesToCleanupAfterClosed;

    private void CleanupStateObjsAfterClosed()
    {
      foreach ( IWizardState state in _statesToCleanupAfterClosed )
      {
        state.CleanupAfterClosed();
      }
    }

    #endregion

    #region Implementation - States Transition

    // change the state - first, record the current state / data onto the stack, then ask the state
    //                    asks the wizard window to change its content

    private Stack<IWizardState> _previousStatesStack;

    #endregion

    #region Event Handlers

    void _wizardWindow_NavigateNext( Templates.WizardWindow sender )
    {
      if ( _currentState != null )
      {
        _currentState.HandleWizardNavigateNext();
      }
    }

    void _wizardWindow_NavigateFinish( Templates.WizardWindow sender )
    {
      if ( _currentState != null )
      {
        _currentState.HandleWizardNavigateFinish();
      }
    }

    void _wizardWindow_NavigateBack( Templates.WizardWindow sender )
    {
      if ( _currentState != null )
      {
        _currentState.HandleWizardNavigateBack();
      }
    }

    void _wizardWindow_Closing( object sender, System.ComponentModel.CancelEventArgs e )
    {
      this.OnWizardWindowClosing( e );

      // e.Cancel can be set to true in OnWizardWindowClosing(), which mean we don't need to
      // notify the states for this closing event
      if ( !e.Cancel && _currentState != null )
      {
        _currentState.HandleWizardClosing( e );
      }
    }

    void _wizardWindow_ContentRendered( object sender, EventArgs e )
    {
      // Unsubscribed first so the first state is entered only once even if the window renders
      // again.
      _wizardWindow.ContentRendered -= _wizardWindow_ContentRendered;

      EnterFirstStateOnStart();

    }

    protected abstract void EnterFirstStateOnStart();

    #endregion

    #region Data

    private UIEngine _ownerUIEngine;

    private bool _isWizardRunning;

    private Templates.IWizardWindow _wizardWindow;

    // dialog box result value for the window
    private WizardResult _result;

    private IWizardState _currentState;

    private static ILogger Logger = BusinessLayer.SDK.GetLogger( typeof( WizardControlBase ) );

    #endregion
  }
}
