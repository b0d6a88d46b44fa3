/*
 * Dialog that lists online peers who are not yet friends and adds the selected ones to a chosen
 * friend group. Peer join and leave events are queued onto the UI thread, where they add entries
 * to or remove them from one observable collection bound to the list box. OK adds each selected
 * contact to the group and to UIEngine.Contacts, then removes it from the list. OnClosed
 * unsubscribes from the peer events that the constructor subscribed to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using TorriRa.BusinessLayer;
using TorriRa.Collaboration;
using TorriRa.Logging;
using TorriRa.Common;
using TorriRa.Repository;
using TorriRa.P2P;
using TorriRa.Utils;

namespace TorriRa.UI.Controls
{
	/// <summary>
	/// Interaction logic for ManageContactsWindow.xaml
	/// </summary>
	public partial class ManageContactsWindow : Window
	{
		internal static readonly ILogger LOGGER = SDK.GetLogger(typeof(ManageContactsWindow));

		private PeerFriends peerfriends;
		/// <summary>
		/// Changed only on the UI thread, because it is the ItemsSource of AvailablePeersListBox.
		/// </summary>
		private readonly ObservableCollection<ContactInfo> availableContacts = new ObservableCollection<ContactInfo>();

		public ManageContactsWindow()
		{
			InitializeComponent();
			// Initialize dialog data
			DataContext = SDK.GetInstance().GetPeer();
			// Binds the combo box to the shared friends object. Index 0 preselects its first
			// group, so OK has a group even if the user picks none.
			AvailableGroupsComboBox.DataContext = PeerFriends.GetInstance();
			AvailableGroupsComboBox.SelectedIndex = 0;
			var peer = SDK.GetInstance().GetPeer();
			// Get your friends..
			var friends = PeerFriends.GetInstance();
			foreach (var onlineContact in peer.OnlinePeers.ContactInfoList)
			{
				// A peer that is already a friend is skipped, so the list shows only contacts that
				// can still be added.
				if (!friends.SearchForContact(onlineContact.MessageOwner, out ContactInfo _, ContactSearchMode.FriendsOnly))
				{
					availableContacts.Add(onlineContact);
				}
			}
			//Get informed when new contacts arrive on line...
			peer.PeerJoined += new PeerJoinedHandler(peer_PeerJoined);
			// ... or leave
			peer.OnPeerLeaves += new PeerLeavesHandler(peer_OnPeerLeaves);
			// enable keyboard input for the dialog
			KeyDown += new KeyEventHandler(HandleKeyDown);
			// PreviewKeyDown runs before KeyDown. Marking Return as handled while a button has
			// focus stops HandleKeyDown from also treating that key as OK.
			PreviewKeyDown += new KeyEventHandler(HandlePreviewKeyDown);
			AvailablePeersListBox.ItemsSource = availableContacts;
		}

		private delegate void SimpleCallback();

		//add/remove the new contact in the ui thread
		private void peer_PeerJoined(LogonInfo logonInfo)
		{
			 // BeginInvoke queues the add on the window's dispatcher and returns at once, so the
			 // bound collection is changed only on the UI thread.
			 Dispatcher.BeginInvoke(DispatcherPriority.Normal, new SimpleCallback(
				 delegate()
					{
						AddContactInUiThread(logonInfo);
					}	
				)
			);
		}

		private void peer_OnPeerLeaves(Guid peerId)
		{
			Dispatcher.BeginInvoke( DispatcherPriority.Normal, new SimpleCallback(
				 delegate()
				 {
					RemoveContactInUiThread(peerId);
				 })
			);
		}

		private void AddContactInUiThread(LogonInfo logonInfo)
		{
			// Uses the same friends-only check as the constructor, so a peer who became a friend
			// meanwhile is not listed.
			if (!PeerFriends.GetInstance().SearchForContact(logonInfo.ContactInfo.MessageOwner, out ContactInfo _, ContactSearchMode.FriendsOnly))
			{
				availableContacts.Add(logonInfo.ContactInfo);
			}
		}

		private void RemoveContactInUiThread(Guid peerId)
		{
			ContactInfo newContact = null;
			// Finds the first entry whose MessageOwner equals the id. Removal waits until after
			// the loop, because removing during a foreach over the collection would throw. An
			// unknown id leaves the list unchanged.
			foreach (ContactInfo contact in availableContacts)
			{
				if (contact.MessageOwner.Equals(peerId))
				{
					newContact = contact;
					break;
				}
			}

			if (newContact != null)
			{
				availableContacts.Remove(newContact);
			}
		}

		private void OkButtonClick(object sender, RoutedEventArgs e)
		{
			// With nothing selected, Return or OK does nothing and the window stays open.
			if (AvailablePeersListBox.SelectedItems.Count == 0)
			{
				return;
			}

			var selectedGroup = (PeerGroup) AvailableGroupsComboBox.SelectedItem;
			peerfriends = PeerFriends.GetInstance();

			// SelectedItems is copied first, because RemoveContactInUiThread takes each contact
			// out of the ItemsSource, and that shrinks SelectedItems during the loop.
			var selectedContacts = new List<ContactInfo>(AvailablePeersListBox.SelectedItems.Count);
			foreach (ContactInfo contactInfo in AvailablePeersListBox.SelectedItems)
			{
				selectedContacts.Add(contactInfo);
			}

			foreach (ContactInfo contactInfo in selectedContacts)
			{
				try
				{
					peerfriends.AddFriendToGroup(contactInfo, selectedGroup.Name);
					// The contains check keeps each MessageOwner id in UIEngine.Contacts only
					// once.
					if (!UIEngine.Contacts.Contains(contactInfo.MessageOwner))
					{
						UIEngine.Contacts.Add(contactInfo.MessageOwner);
					}
					RemoveContactInUiThread(contactInfo.MessageOwner);
				}
				catch (RepositoryException re)
				{
					// A RepositoryException is logged and shown for that contact. The loop then
					// goes on with the next one, and the dialog still closes with DialogResult
					// true. Any other exception is logged and rethrown, which ends the loop.
					LOGGER.Error("RepositoryException caught in OKButtonClick - error connecting to database", re);
					MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.Error.ManageContactWindow.NoConnectionAddContact"),
					                              MessageBoxTools.MessageBoxType.Error);
				}
				catch (Exception ex)
				{
					LOGGER.Error("Exception caught in OKButtonClick - error connecting to database", ex);
					throw;
				}
			}
			DialogResult = true;
			Close();
		}

		private void CancelButtonClick(object sender, RoutedEventArgs e)
		{
			Close();
		}



		private void HandleKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				CancelButtonClick(sender, e);
			}
			else if (e.Key == Key.Return)
			{
				OkButtonClick(sender, e);
			}
		}

		private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				if (OkButton.IsFocused || CancelButton.IsFocused)
				{
					e.Handled = true;
				}
			}
		}


		private void UpdateOkayButtonState(object sender, RoutedEventArgs e)
		{
			// OK is enabled only while at least one peer is selected.
			OkButton.IsEnabled = !(AvailablePeersListBox.SelectedItem == null);
		}

		protected override void OnClosed(EventArgs e)
		{
			// A new delegate for the same method and instance compares equal to the one added in
			// the constructor, so these lines detach the handlers from the peer.
			Peer peer = SDK.GetInstance().GetPeer();
			peer.PeerJoined -= new PeerJoinedHandler(peer_PeerJoined);
			peer.OnPeerLeaves -= new PeerLeavesHandler(peer_OnPeerLeaves);
			base.OnClosed(e);
		}
	}
}
