/*
 * Shows the local peer's contact tree as a WPF user control, tracks the peer's connection state
 * and routes chat text into per-contact chat windows. The constructor calls Initialize, which
 * subscribes to the peer's lifecycle events and binds the tree to the PeerFriends singleton. Each
 * lifecycle event is posted to the UI thread, where the status panel or the contact list is shown.
 * On Opened, the friendly-name box is bound two-way to the peer's Name, and that binding is what
 * the Enter-key handler commits. Incoming text is matched to a friend and handed on the UI thread
 * to a chat window, which is reused per peer id; tree handlers, drag-and-drop, converters and a
 * style selector edit and present the groups, treating the group at index 0 as the root group.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Data;
using TorriRa.P2P;
using TorriRa.Collaboration;
using TorriRa.Communications;
using TorriRa.Logging;
using S3DC = TorriRa.Common.CommonResources;
using TorriRa.BusinessLayer;

using System.Windows.Threading;

namespace TorriRa.UI.Controls
{
  /// <summary>
  /// This control listens for messages for the Contact List and initiates chat windows
  /// </summary>
  public partial class ContactListControl : UserControl
  {
    /// <summary>
    /// Set once in Initialize; its lifecycle events drive the status display and its text events
    /// feed the chat windows.
    /// </summary>
    private Peer peer;
    /// <summary>
    /// Singleton that is both the tree's DataContext and the target of every add, rename, remove
    /// and move made by this control.
    /// </summary>
    private PeerFriends peerfriends;

    /// <summary>
    /// Chat windows keyed by the remote peer's MessageOwner id; UseChatWindow creates one on first
    /// use and reuses it for every later message or launch.
    /// </summary>
    private Dictionary<Guid, ChatWindow> m_chatWindowList;
    internal readonly static Logging.ILogger LOGGER = BusinessLayer.SDK.GetLogger(typeof(ContactListControl));

    /// <summary>
    /// Constructor
    /// </summary>
    public ContactListControl()
    {
      m_chatWindowList = new Dictionary<Guid, ChatWindow>();
      // InitializeComponent has to run before Initialize, because Initialize sets
      // ContactListTree.DataContext and the status elements declared in XAML.
      InitializeComponent();
      Initialize();

      FriendlyNameTextBox.KeyDown += FriendlyNameTextBox_KeyDown;
      // Input is capped at the SDK's limit for friendly names; the typed text only reaches the
      // peer when Enter is pressed.
      FriendlyNameTextBox.MaxLength = Sdk.Constants.MaxFriendlyNameLength;
    }

    /// <summary>
    /// Opens the contact management dialog modally and blocks until the user closes it; the second
    /// log entry is written only after the dialog returns.
    /// </summary>
    private void AddContact( object sender, RoutedEventArgs e )
    {
      LOGGER.Debug( "Contact List - Launching ManageContacts Window" );
      ManageContactsWindow searchWindow = new ManageContactsWindow();
      searchWindow.InitializeComponent();
      System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper( searchWindow );
      // A WPF window cannot take a native window as Owner directly, so the interop helper attaches
      // the dialog to the shell's window handle.
      helper.Owner = UIEngine.ActiveEngine.WinFormShellOwnerHandle;
      searchWindow.ShowDialog();

      LOGGER.Debug( "Contact List - Returned from launching ManageContacts Window" );
    }

    #region FriendlyName says
    /// <summary>
    /// peer's name
    /// </summary>
    private System.Windows.Data.BindingExpressionBase _bindExprPeerName = null;

    /// <summary>
    /// Called when a friendly name is entered and updates the FriendlyNameText with the current text
    /// </summary>
    /// <param name="sender">not used</param>
    /// <param name="e">the pressed key</param>
    private void FriendlyNameTextBox_KeyDown( object sender, System.Windows.Input.KeyEventArgs e )
    {
      // Make sure the bind expression has been resolved
      if( _bindExprPeerName == null )
      {
        // Until the peer first reaches Opened no binding exists, so key presses are ignored here.
        return;
      }

      switch( e.Key )
      {
        case Key.Enter:
          // The text is pushed into peer.Name before focus moves to the tree, so pressing Enter
          // both commits the name and ends the edit.
          _bindExprPeerName.UpdateSource();
          ContactListTree.Focus();
          break;
      }
    }
    #endregion

    #region Peer Management
    /// <summary>
    /// Initialization of Peer and managing Contact Lists
    /// </summary>
    private void Initialize()
    {
      // All five lifecycle events share one handler, because the handler re-reads the peer's
      // current state rather than looking at which event fired.
      peer = BusinessLayer.SDK.GetInstance().GetPeer();
      peer.Closed += HandlePeerCommunicationStateChanged;
      peer.Closing += HandlePeerCommunicationStateChanged;
      peer.Opened += HandlePeerCommunicationStateChanged;
      peer.Opening += HandlePeerCommunicationStateChanged;
      peer.Faulted += HandlePeerCommunicationStateChanged;

      peerfriends = PeerFriends.GetInstance();

      // Text from other peers arrives through OnReceiveMessage, which may be raised on a non-UI
      // thread and marshals itself.
      peer.OnReceiveTextFromPeer += new ReceiveTextFromPeerHandler( OnReceiveMessage );
      ContactListTree.DataContext = peerfriends;

      // Events only report later changes, so the current state is drawn once here; the constructor
      // already runs on the UI thread, so a direct call is enough.
      HandlePeerCommunicationStateChangedInUIThread();
    }

    #region MessageTriggers & Handling 
    #region State Management

    /// <summary>
    /// Must run on the UI thread. Every state branch makes exactly one of _notConnectedStatusPanel
    /// and ContactListPanel visible. All six CommunicationState values are handled, so both panels
    /// are always set.
    /// </summary>
    private void HandlePeerCommunicationStateChangedInUIThread()
    {
      // A recorded closure reason takes precedence over State. Address change, fault and licence show
      // their reason and return early. Any other reason falls through to the plain State switch
      // below.
      CloseReason? closeReason = peer.GetReasonForCurrentClosure();

      if( closeReason.HasValue )
      {
        switch( closeReason.Value )
        {
          case CloseReason.AddressChange:
          case CloseReason.CommunicationFault:
            _statusText.Text = Resources["Disconnected"].ToString();
            _statusDescriptionText.Visibility = Visibility.Visible;
            _statusDescriptionText.Text = Resources["Disconnected.Reason.Faulted"].ToString();
            _notConnectedStatusPanel.Visibility = Visibility.Visible;
            ContactListPanel.Visibility = Visibility.Collapsed;
            return;

          case CloseReason.LicenseRestriction:
            _statusText.Text = Resources["Disconnected"].ToString();
            _statusDescriptionText.Visibility = Visibility.Visible;
            _statusDescriptionText.Text = Resources["Disconnected.Reason.Licensing"].ToString();
            _notConnectedStatusPanel.Visibility = Visibility.Visible;
            ContactListPanel.Visibility = Visibility.Collapsed;
            return;
        }
      }

      // The description line is reserved for a recorded closure reason; a plain state shows only
      // the status text.
      _statusDescriptionText.Visibility = Visibility.Collapsed;

      switch( peer.State )
      {
        case System.ServiceModel.CommunicationState.Closing:
          _statusText.Text = S3DC.GetString( "Designer.ContactListControl.StateDisconnecting" );
          _notConnectedStatusPanel.Visibility = Visibility.Visible;
          ContactListPanel.Visibility = Visibility.Collapsed;
          break;

        case System.ServiceModel.CommunicationState.Created:
        case System.ServiceModel.CommunicationState.Opening:
          _statusText.Text = S3DC.GetString( "Designer.ContactListControl.StateConnecting" );
          _notConnectedStatusPanel.Visibility = Visibility.Visible;
          ContactListPanel.Visibility = Visibility.Collapsed;
          break;

        case System.ServiceModel.CommunicationState.Closed:
        case System.ServiceModel.CommunicationState.Faulted:
          _statusText.Text = Resources["Disconnected"].ToString();
          _notConnectedStatusPanel.Visibility = Visibility.Visible;
          ContactListPanel.Visibility = Visibility.Collapsed;
          break;

        case System.ServiceModel.CommunicationState.Opened:
          // Each time the peer reaches Opened, a new binding replaces the earlier one and
          // _bindExprPeerName is refreshed to match it.
          Binding b = new Binding( "Name" );
          b.Source = peer;
          b.Mode = BindingMode.TwoWay;
          _bindExprPeerName = FriendlyNameTextBox.SetBinding( TextBox.TextProperty, b );

          _notConnectedStatusPanel.Visibility = Visibility.Collapsed;
          ContactListPanel.Visibility = Visibility.Visible;
          break;
      }
    }

    private void HandlePeerCommunicationStateChanged( object sender, EventArgs e )
    {
      // Posts the update asynchronously, so a thread that raises a peer event never waits on the
      // UI.
      this.Dispatcher.BeginInvoke( DispatcherPriority.Normal, new SimpleDelegateType( HandlePeerCommunicationStateChangedInUIThread ) );
    }

    #endregion

    #region PeerFriends Tree management. This includes managing groups and friend 
    /// <summary>
    /// Tries indexes 1, 2, 3 and so on until the formatted name is not already in peerfriends; if
    /// the names for 1 and 2 exist, the new group gets the name built with 3. A repository failure
    /// shows a message and is swallowed, and any other exception is logged and rethrown.
    /// </summary>
    public void addContactListGroup( object sender, RoutedEventArgs e )
    {
      int newGroupIndex = 0;
      string newGroup;
      do
      {
        newGroupIndex++;
        newGroup = S3DC.FormatString( "Designer.ContactListControl.NewGroupName", newGroupIndex.ToString() );
      } while( peerfriends.Contains( newGroup ) );

      LOGGER.InfoFormat( "Contact List - Adding new group: {0}", new string[] { newGroup } );

      try
      {
        peerfriends.Add( newGroup );
      }
      catch( Repository.RepositoryException exception )
      {
        LOGGER.Error( "RepositoryException caught in addContactListGroup - connection error", exception );
        MessageBoxTools.ShowOKMessage( S3DC.GetString( "UIControl.Error.ContactListControl.NoConnectionAddGroup" ), MessageBoxTools.MessageBoxType.Error );        
      }
      catch( Exception exception )
      {
        LOGGER.Error( "Exception caught in addContactListGroup", exception );
        throw;
      }
    }

    /// <summary>
    /// The sender is the group's edit TextBox, whose Tag holds the current group name. An unchanged
    /// or blank entry restores the old text. A CommunicationException also restores it, but a
    /// RepositoryException leaves the typed text in the box. In every case except a rethrown
    /// exception, the box then swaps back to the label.
    /// </summary>
    public void renameContactListGroup( object sender, RoutedEventArgs e )
    {
      TextBox editField = ( TextBox )sender;
      string oldText = editField.Tag.ToString();
      string newText = editField.Text;

      // Check to see if there was a change. Also, have to ensure that the text wasn't set to whitespace, otherwise
      // you won't be able to see a particular group.
      if( ( oldText != newText ) && ( !( newText.Trim() == "" ) ) )
      {
        try
        {
          peerfriends.RenameGroup( oldText, newText );
          LOGGER.InfoFormat( "Contact List - Renamed group from {0} to {1}", new string[] { oldText, newText } );
        }
        catch( CommunicationException exception )
        {
          LOGGER.Info( "Renaming Group", exception );
          editField.Text = editField.Tag.ToString();
        }
        catch( Repository.RepositoryException exception )
        {
          LOGGER.Error( "RepositoryException caught in renameContactListGroup - Error connecting to the database", exception );
          MessageBoxTools.ShowOKMessage( S3DC.GetString( "UIControl.Error.ContactListControl.NoConnectionRenameContact" ), MessageBoxTools.MessageBoxType.Error );
        }
        catch( Exception exception )
        {
          LOGGER.Error( "Exception caught in renameContactListGroup", exception );
          throw;
        }
      }
      else
      {
        editField.Text = oldText;
      }

      // Now we need to collapse the edit item and set the TextBlock visible again.
      editField.Visibility = Visibility.Collapsed;
      // This relies on the header layout: the label TextBlock is the second child of the edit
      // box's parent panel, matching the index used in makeGroupRenameVisible.
      TextBlock blockField = ( TextBlock )( ( ( Panel )( editField.Parent ) ).Children[ 1 ] );
      blockField.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Sets textbox focus
    /// </summary>
    public void setTextBoxFocus( object sender, DependencyPropertyChangedEventArgs e )
    {
      TextBox tb = ( TextBox )sender;
      // Acts only when the changed bool property becomes true, so that showing the edit box
      // selects the whole name and typing replaces it.
      if( ( bool )e.NewValue )
      {
        tb.Focus();
        tb.SelectAll();
      }
    }

    /// <summary>
    /// Focused on KeyDown only. Removes when the user pressed CR
    /// </summary>
    public void removeTextBoxFocus( object sender, KeyEventArgs e )
    {
      // Return commits the rename through the same path as the rename handler; every other key is
      // left to the TextBox.
      switch( e.Key )
      {
        case Key.Return:
          renameContactListGroup( sender, e );
          break;
      }
    }

    /// <summary>
    /// Calls when delete is clicked from a contact item context menu
    /// </summary>
    public void deleteContactListItem( object sender, RoutedEventArgs e )
    {
      // The sender must be the TreeView, and the selected item's type picks the branch. A contact
      // is removed from the friends list and from UIEngine.Contacts by its MessageOwner, while a
      // group is removed by name. Nothing happens when neither kind is selected.
      if( ( ( TreeView )sender ).SelectedItem is PeerFriendInfo )
      {
        ContactInfo contact = ( ( PeerFriendInfo )( ( TreeView )sender ).SelectedItem ).ContactInfo;
        LOGGER.InfoFormat( "Contact List - Removing friend: {0}", new string[] { contact.FriendlyName } );

        try
        {
          peerfriends.RemoveFriend( contact.MessageOwner );

          // Remove the contact if the chat window exists and is open.
          UIEngine.Contacts.Remove(contact.MessageOwner);
        }
        catch( Repository.RepositoryException exception )
        {
          LOGGER.Error( "RepositoryException caught in deleteContactListItem when removing friend - error connecting to database", exception );
          MessageBoxTools.ShowOKMessage( S3DC.GetString( "UIControl.Error.ContactListControl.NoConnectionRemoveContact" ), MessageBoxTools.MessageBoxType.Error );
        }
        catch( Exception exception )
        {
          LOGGER.Error( "Exception caught in deleteContactListItem when removing friend", exception );
          throw;
        }
      }
      else if( ( ( TreeView )sender ).SelectedItem is PeerGroup )
      {
        string groupName = ( ( PeerGroup )( ( TreeView )sender ).SelectedItem ).Name;
        LOGGER.InfoFormat( "Contact List - Removing group: {0}", new string[] { groupName } );
        try
        {
          peerfriends.Remove( groupName );
        }
        catch( Repository.RepositoryException exception )
        {
          LOGGER.Error( "RepositoryException caught in deleteContactListItem when removing group - error connecting to database", exception );
          MessageBoxTools.ShowOKMessage( S3DC.GetString( "UIControl.Error.ContactListControl.NoConnectionRemoveContact" ), MessageBoxTools.MessageBoxType.Error );
        }
        catch( Exception exception )
        {
          LOGGER.Error( "Exception caught in deleteContactListItem when removing group", exception );
          throw;
        }
      }
    }

    /// <summary>
    /// Changes the Editable textbox to visible
    /// </summary>
    private void makeGroupRenameVisible( object sender, RoutedEventArgs e )
    {
      // Only a panel whose first child is a TextBox enters edit mode; the box becomes visible and
      // the label at index 1 is collapsed.
      if( ( ( DockPanel )sender ).Children[ 0 ] is TextBox )
      {
        TextBox blockField = ( TextBox )( ( ( DockPanel )sender ).Children[ 0 ] );
        blockField.Visibility = Visibility.Visible;

        TextBlock tb = ( TextBlock )( ( ( DockPanel )sender ).Children[ 1 ] );
        tb.Visibility = Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Focuses and selects the group. Called on a right mouse button press
    /// </summary>
    private void setTextBlockFocusAndSelectGroup( object sender, RoutedEventArgs e )
    {
      // Selecting the group makes the tree's SelectedItem point at it, which is what
      // deleteContactListItem reads. Groups are top-level items, so the tree's own generator can
      // find their container.
      TextBlock selectedItem = ( TextBlock )sender;
      selectedItem.Focus();

      PeerGroup p = ( PeerGroup )( ( ( DockPanel )( selectedItem.Parent ) ).DataContext );
      TreeViewItem itemToSelect = ( TreeViewItem )( ContactListTree.ItemContainerGenerator.ContainerFromItem( p ) );
      itemToSelect.IsSelected = true;
    }

    /// <summary>
    /// Focuses and selects the contact. Called on a right mouse button press
    /// </summary>
    private void setTextBlockFocusAndSelectContact( object sender, RoutedEventArgs e )
    {
      TextBlock selectedItem = ( TextBlock )sender;
      selectedItem.Focus();

      // Contacts sit one level below groups, so each group container's generator is searched in
      // turn, and the first group that has a container for this contact is where it gets selected.
      PeerFriendInfo peerInfo = ( PeerFriendInfo )( ( ( DockPanel )( selectedItem.Parent ) ).DataContext );

      for( int groupIndex = 0; groupIndex < ContactListTree.Items.Count; groupIndex++ )
      {
        TreeViewItem groupContainer = ( TreeViewItem )( ContactListTree.ItemContainerGenerator.ContainerFromIndex( groupIndex ) );
        TreeViewItem treeViewItem = ( TreeViewItem )( groupContainer.ItemContainerGenerator.ContainerFromItem( peerInfo ) );
        // The result is null for groups that do not hold this contact, or whose children have no
        // generated containers yet.
        if( treeViewItem != null )
        {
          treeViewItem.IsSelected = true;
          return;
        }
      }
    }
    #endregion

    #region Populating the ChatWindow
    /// <summary>
    /// Opens the chat window for the selected Peer Friend
    /// </summary>
    /// <param name="sender">Object sending the message</param>
    /// <param name="e">not used</param>
    private void LaunchChatWindow( object sender, RoutedEventArgs e )
    {
      if( ContactListTree.SelectedItem is PeerFriendInfo )
      {
        PeerFriendInfo info = ( PeerFriendInfo )ContactListTree.SelectedItem;
        // An empty message means the window is opened without appending incoming text.
        UseChatWindow( info, "" );
      }
    }

    /// <summary>
    /// Does nothing for an offline contact, so a message from one is not shown here. A non-empty
    /// message uses the three-argument overload with true; an empty one opens the window without
    /// it.
    /// </summary>
    private void UseChatWindow( PeerFriendInfo info, string message )
    {
      string friendlyName = info.ContactInfo.FriendlyName;
      Guid peerId = info.ContactInfo.MessageOwner;

      // Only activate the chat window if the user is online; leave offline messages
      //  for later.
      if( info.Online )
      {
        ChatWindow chat_window = null;
        if( m_chatWindowList.ContainsKey( peerId ) )
        {
          chat_window = m_chatWindowList[ peerId ];
        }
        else
        {
          LOGGER.InfoFormat( "Contact List - Creating new chat window for {0}", new string[] { info.ContactInfo.FriendlyName } );

          chat_window = new ChatWindow( peer, info );
          m_chatWindowList.Add( peerId, chat_window );
        }
        
        if( message != "" )
        {
          chat_window.UseChatWindow( friendlyName, message, true );
        }
        else
        {
          chat_window.UseChatWindow( friendlyName, message );
        }
      }
    }

    private delegate void LaunchChatWindowDelegate( PeerFriendInfo info, string message );
    
    /// <summary>
    /// This method gets called by the event handler when a new message is sent to this Peer.
    ///  It needs to take the incoming message and set it to the correct chat window.
    ///  If no chat window exists, then automatically create it
    /// </summary>
    /// <param name="peerId">PeerID of the user that is sending the message</param>
    /// <param name="message">The text contained in the message that was just sent</param>
    private void OnReceiveMessage( Guid peerId, string message )
    {

      PeerGroup earlyFoundGroup;
      PeerFriendInfo info;
      // Only friends are searched. A match is handled synchronously on the UI thread, and the
      // calling thread blocks until the chat window has been updated. A message from an unmatched
      // id is logged together with its text and then dropped.
      if( peerfriends.SearchForContact( peerId, out info, out earlyFoundGroup, ContactSearchMode.FriendsOnly ) )
      {
        Dispatcher.Invoke( DispatcherPriority.Normal, ( SimpleDelegateType )delegate
        {
          UseChatWindow( info, message );
        } );
      }
      else
      {
        LOGGER.WarnFormat( "Contact List - Received message from unknown contact: {0} -- {1}", new object[] { peerId, message } );
      }
    }
    #endregion

    /// <summary>
    /// A parameterless delegate, used for both the BeginInvoke and the Invoke calls that marshal
    /// work to the UI thread.
    /// </summary>
    public delegate void SimpleDelegateType();
    #endregion
    #endregion

    #region Drag and Drop

    /// <summary>
    /// A custom data format registered by name. The same Name is used to set, test and read the
    /// drag payload, so only drags started by this control are accepted.
    /// </summary>
    public static DataFormat ContactDragAndDropFormat = DataFormats.GetDataFormat( "ContactList Contact Item Format" );

    private Point m_dragStart;

    /// <summary>
    /// The element that got the last left-button press; a drag starts only when the mouse moves
    /// over that same element with the button still held.
    /// </summary>
    private UIElement m_dragElement = null;

    private void HandleContactGiveFeedback( object sender, GiveFeedbackEventArgs e )
    {
      UIElement uiElement = ( UIElement )sender;

      // The element is dimmed to half opacity while the reported effects include Move, and is
      // otherwise shown at full opacity.
      if( ( e.Effects & DragDropEffects.Move ) == DragDropEffects.Move )
      {
        uiElement.Opacity = .5;
      }
      else
      {
        uiElement.Opacity = 1;
      }
    }

    private void HandleContactMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
    {
      m_dragElement = ( UIElement )sender;
      m_dragStart = e.GetPosition( m_dragElement );
    }

    private void HandleContactMouseMove( object sender, MouseEventArgs e )
    {
      UIElement uiElement = ( UIElement )sender;

      if( e.LeftButton == MouseButtonState.Pressed && uiElement == m_dragElement )
      {
        Point dragMove = e.GetPosition( uiElement );

        // Get the contact item to drag.
        DataObject dataObject = new DataObject();
        // The payload is the tree's current selection, not the element under the mouse, so the
        // contact has to be selected before the drag begins.
        dataObject.SetData( ContactDragAndDropFormat.Name, ContactListTree.SelectedItem );
        // DoDragDrop blocks until the drop completes or is cancelled, and the opacity is then
        // restored to full.
        DragDrop.DoDragDrop( uiElement, dataObject, DragDropEffects.Copy );
        uiElement.Opacity = 1;
      }
    }

    private void HandleContactDragOver( object sender, DragEventArgs e )
    {
      // Only Copy is offered, and only for payloads in the contact format; anything else shows the
      // no-drop cursor.
      if( e.Data.GetDataPresent( ContactDragAndDropFormat.Name ) )
      {
        e.Effects = DragDropEffects.Copy;
      }
      else
      {
        e.Effects = DragDropEffects.None;
      }
    }

    private void HandleContactDrop( object sender, DragEventArgs e )
    {
      if( e.Data.GetDataPresent( ContactDragAndDropFormat.Name ) )
      {
        HandleContactListDragAndDrop( sender, e );
      }
      else
      {
        e.Effects = DragDropEffects.None;
      }
    }

    private void HandleContactListDragAndDrop( object sender, DragEventArgs e )
    {
      // Returns if an earlier handler has already marked the event handled.
      if( e.Handled == true )
        return;

      if( !e.Data.GetDataPresent( ContactDragAndDropFormat.Name ) )
        return;

      PeerFriendInfo info = ( PeerFriendInfo )e.Data.GetData( ContactDragAndDropFormat.Name );
      // The receiving group's name is read from the header's edit TextBox at child index 0, the
      // same layout the rename handlers use.
      string receivingGroupName = ( ( TextBox )( ( DockPanel )sender ).Children[ 0 ] ).Text;

      // Add the dropped contact to the receiving group.
      peerfriends.AddFriendToGroup( info.ContactInfo, receivingGroupName );
    }

    #endregion
  }

  /// <summary>
  /// Converts the state of the contact to an Image
  /// </summary>
  public class ContactStatusToImageOnlineConverter : IValueConverter
  {
    /// <summary>
    /// Maps true to Visible and false to Collapsed, so the online icon shows only for online
    /// contacts. A null value passes through unchanged, and a value that is not a bool fails the
    /// cast.
    /// </summary>
    static public readonly ContactStatusToImageOnlineConverter Instance = new ContactStatusToImageOnlineConverter();

    public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      if( value != null )
      {
        bool isOnline = ( bool )value;
        if( isOnline )
        {
          return Visibility.Visible;
        }

        return Visibility.Collapsed;
      }
      
      return value;
    }

    public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      throw new NotImplementedException();
    }
  }

  /// <summary>
  /// Converts the state of the contact to an Image
  /// </summary>
  public class ContactStatusToImageOfflineConverter : IValueConverter
  {
    /// <summary>
    /// The inverse of the online converter: true gives Collapsed and false gives Visible, so
    /// exactly one of the two icons is shown for a given bool.
    /// </summary>
    static public readonly ContactStatusToImageOfflineConverter Instance = new ContactStatusToImageOfflineConverter();

    public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      if( value != null )
      {
        bool isOnline = ( bool )value;
        if( isOnline )
        {
          return Visibility.Collapsed;
        }

        return Visibility.Visible;
      }
      
      return value;
    }

    public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      throw new NotImplementedException();
    }
  }

  /// <summary>
  /// Determines whether the delete menu for the group is enabled
  /// </summary>
  public class ContactGroupDeleteContextEnabledConverter : IValueConverter
  {
    static public readonly ContactGroupDeleteContextEnabledConverter Instance = new ContactGroupDeleteContextEnabledConverter();

    /// <summary>
    /// Returns false only for the group at index 0 of PeerFriends, the root group; any other group
    /// enables the delete menu, and a null value passes through.
    /// </summary>
    public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      if( value != null )
      {
        PeerGroup group = ( PeerGroup )value;
        int rootIndex = PeerFriends.GetInstance().IndexOf( group );
        if( rootIndex == 0 )
        {
          // This is the General group and cannot be deleted.
          return false;
        }
        else
        {
          return true;
        }
      }
      
      return value;
    }

    public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      throw new NotImplementedException();
    }
  }  

  /// <summary>
  /// Converter for text on the footer of a particular contact list header
  /// </summary>
  public class GroupPopulationConverter : IMultiValueConverter
  {
    static public readonly GroupPopulationConverter Instance = new GroupPopulationConverter();

    /// <summary>
    /// value[0] is the header text and value[1] its count as an int. While either binding is still
    /// unset, null is returned. A count of 0 gives the bare text, while a count of 3 gives the
    /// resource format filled with the text and 3.
    /// </summary>
    public object Convert( object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      if( value != null )
      {
        // This caused some issues with the header request on startup
        string baseText;
        int population;
        if( ( value[ 0 ] != DependencyProperty.UnsetValue ) &&
            ( value[ 1 ] != DependencyProperty.UnsetValue ) )
        {
          baseText = value[ 0 ].ToString();
          population = ( int )value[ 1 ];
        }
        else
        {
          return null;
        }

        if( population > 0 )
        {
          return S3DC.FormatString( "Designer.ContactListControl.GroupHeader", baseText, population );
        }
        return baseText;
      }

      return value;
    }

    public object[] ConvertBack( object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      throw new NotImplementedException();
    }
  }

  /// <summary>
  /// Selects a style of container based on item being Friend or Group
  /// </summary>
  public class PeerItemStyleSelector : StyleSelector
  {
    /// <summary>
    /// Friends get PeerFriendItemStyle, the group at index 0 gets RootPeerGroupStyle, and other
    /// groups get PeerGroupStyle; any other item gets null. A missing resource throws from
    /// FindResource, and that also yields null, so the default container style applies.
    /// </summary>
    public override Style SelectStyle( object item, DependencyObject container )
    {
      Style selectedStyle = null;
      try
      {
        if( item is PeerFriendInfo )
        {
          selectedStyle = ( Style )( ( FrameworkElement )container ).FindResource( "PeerFriendItemStyle" );
        }
        else if( item is PeerGroup )
        {
          if( PeerFriends.GetInstance().IndexOf( ( PeerGroup )item ) == 0 )
          {
            selectedStyle = ( Style )( ( FrameworkElement )container ).FindResource( "RootPeerGroupStyle" );
          }
          else
          {
            selectedStyle = ( Style )( ( FrameworkElement )container ).FindResource( "PeerGroupStyle" );
          }
        }
      }
      catch( Exception )
      {
        // This is actually maybe not an error, since this gets triggered before the resource is available.
        return null;
      }

      return selectedStyle;
    }
  }
}
