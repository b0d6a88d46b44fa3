using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms.Integration;
using System.Windows.Media;

namespace TorriRa.UI.Controls
{
    using TorriRa.Collaboration;
    using TorriRa.Common;
    using TorriRa.Logging;
    using TorriRa.P2P;
    using TorriRa.UI.ReportControls;
    using TorriRa.UI.Templates;
    using TorriRa.BusinessLayer;
    using System.Windows.Data;

    /// <summary>
    /// Interaction logic for ChatWindow.xaml
    /// </summary>
    public partial class ChatWindow : UserControl
    {
        internal static readonly ILogger LOGGER = SDK.GetLogger(typeof(ChatWindow));

        /// <summary>
        /// The contact this window talks to; its ContactInfo is the send target and its Online flag
        /// drives the Send button.
        /// </summary>
        private PeerFriendInfo _peerInfo;
        private Peer _owner;

        private string _title;

        private SingleControlHostForm _windowHost;

        public ChatWindow(Peer ownerPeer, PeerFriendInfo peerInfo)
        {
            InitializeComponent();

            _peerInfo = peerInfo;
            _owner = ownerPeer;

            BindingCollection bindingCollection = new BindingCollection();

            // Send is enabled only while the contact is online, so typing continues but sending
            // waits until the peer reappears.
            bindingCollection.Add(_peerInfo, "Online", SendButton, IsEnabledProperty, null);
            Binding binding = new Binding("ContactInfo");
            binding.Source = _peerInfo;

            Binding customerTitleBinding = new Binding("ContactInfo.MessageOwner");
            customerTitleBinding.Source = _peerInfo;

            // The title is computed once here, so a later change to the contact's message owner
            // does not retitle the window. The cast requires ContactInfo to be a PeerMessage,
            // otherwise construction throws.
            _title = string.Format(CommonResources.GetString("Designer.ChatWindow.TitleFormat"), peerInfo.ContactInfo, peerInfo.ContactInfo.MessageOwner);
        }

        /// <summary>
        /// Click handler for the Send  button.
        /// </summary>
        /// <remarks>
        /// When the Send button is clicked, the message in the text box is sent to the chat
        /// partner and also displayed in the chat box.  The text box is then cleared and
        /// receives the focus in preparation for the next entry.
        /// </remarks>
        /// <param name="sender">Object that sent the event.</param>
        /// <param name="e">Event parameters.</param>
        private void OnSendButtonClicked(object sender, RoutedEventArgs e)
        {
            SendMessage();
        }

        /// <summary>
        /// Sends the message in the input field.
        /// </summary>
        /// <remarks>
        /// This method sends the message contained in the message input field.
        /// </remarks>
        private void SendMessage()
        {
            string message = TextBox.Text;

            // Empty input is ignored, but focus still returns to the text box below.
            if (message != "")
            {
                // Now clear the input field.

                TextBox.Clear();

                // Now send the message to the chat partner and show it locally.

                try
                {
                    // A failed send is logged and the text is put back in the input field
                    // instead of being echoed locally.
                    _owner.SendTextMessage(message, _peerInfo.ContactInfo);
                }
                catch (Exception exception)
                {
                    LOGGER.Warn("Was unable to send text message", exception);
                    TextBox.Text = message;
                    TextBox.Focus();
                    return;
                }

                MessageDisplay(_owner.Name, message, false);
            }

            // Set the message input focus.
            TextBox.Focus();
        }

        /// <summary>
        /// Displays the message.
        /// </summary>
        /// <remarks>
        /// This method adds the message argument to the end of the chat box.  The message is
        /// prefaced with the name of the person sending the message and the current time.
        /// Messages from the remote chat partner are shown in a different color, and the
        /// chat box is scrolled to the end.
        /// </remarks>
        /// <param name="sender">Sender of message.</param>
        /// <param name="message">Message.</param>
        /// <param name="remoteMessage">Indicates this is a request message from a remote 
        /// chat partner</param>
        private void MessageDisplay(string sender, string message, bool remoteMessage)
        {
            // Empty messages add nothing, which lets UseChatWindow pass an empty string just to
            // show the window.
            if (message != "")
            {
                Thickness margin = new Thickness(0);
                string timeString = GetTime();

                Double fontsize = 14;

                // Each message becomes two paragraphs: a grey italic header with sender and time,
                // then the indented text.
                Paragraph userName = new Paragraph(new Run(string.Format(CommonResources.GetString("Designer.ChatWindow.Says"), sender, timeString)));
                userName.Foreground = Brushes.Gray;
                userName.FontSize = fontsize;
                userName.Margin = margin;
                userName.FontStyle = FontStyles.Italic;
                ChatBox.Document.Blocks.Add(userName);

                Paragraph messagePara = new Paragraph(new Run(string.Format("   {0}", message)));

                // Only remote messages are coloured; local ones keep the default foreground.
                if (remoteMessage)
                {
                    messagePara.Foreground = Brushes.DarkBlue;
                }

                messagePara.FontSize = fontsize;
                messagePara.Margin = margin;
                messagePara.TextIndent = 3;

                ChatBox.Document.Blocks.Add(messagePara);
                ChatBox.ScrollToEnd();
            }
        }

        /// <summary>
        /// Use the Chat Window from external UI - make sure it is visible and update it with 
        /// some input if it was given
        /// </summary>
        /// <param name="sender">Remote name</param>
        /// <param name="message">Message. Can be empty</param>
        /// <param name="remoteMessage">Indicates this is a request message from remote chat partner
        /// </param>
        public void UseChatWindow(string sender, string message, bool remoteMessage)
        {
            // The host form is created on first use and reused after, because closing only hides
            // it; this control can be a host child only once.
            if (_windowHost == null)
            {
                ElementHost host = new ElementHost();

                host.Child = this;
                host.Dock = System.Windows.Forms.DockStyle.Fill;
                host.AutoSize = true;

                _windowHost = new SingleControlHostForm(host);
                _windowHost.ShowInTaskbar = true;
                _windowHost.FormClosing += _windowHost_FormClosing;
                _windowHost.Text = _title;
            }

            // An incoming message opens a hidden window minimized so it does not steal focus; a
            // window already visible keeps its state.
            if (message != "" && !_windowHost.Visible)
            {
                _windowHost.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            }

            _windowHost.Show();

            if (message != "")
            {
                MessageDisplay(sender, message, remoteMessage);
            }
        }

        /// <summary>
        /// Use the Chat Window from external UI - make sure it is visible and update it with 
        /// some input if it was given
        /// </summary>
        /// <param name="sender">Remote name</param>
        /// <param name="message">Message. Can be empty</param>
        public void UseChatWindow(string sender, string message)
        {
            // Messages through this overload are shown as local, without the remote colour.
            UseChatWindow(sender, message, false);
        }

        /// <summary>
        /// Get the time as text with format: "hh:mm:ss"
        /// </summary>
        /// <returns></returns>
        private string GetTime()
        {
            string s = "";
            int i, j, k;

            // Each field reads DateTime.Now separately, so a call made across a second boundary
            // can mix values, for example 10:59:59 read as 10:59:00.
            i = DateTime.Now.Hour;
            j = DateTime.Now.Minute;
            k = DateTime.Now.Second;

            // Pads single digits, so 9:05:07 becomes "09:05:07"; hours use the 24-hour clock.
            s = (i < 10 ? "0" + i.ToString() : i.ToString());
            s = s + ":" + (j < 10 ? "0" + j.ToString() : j.ToString());
            s = s + ":" + (k < 10 ? "0" + k.ToString() : k.ToString());

            return s;
        }

        private static void _windowHost_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            SingleControlHostForm host = sender as SingleControlHostForm;

            if (host != null && e.CloseReason == System.Windows.Forms.CloseReason.UserClosing)
            {
                // Closing by the user is cancelled and the form hidden instead, keeping the ElementHost and
                // chat history for the next UseChatWindow call.
                e.Cancel = true;

                host.Hide();
            }
        }
    }
}
