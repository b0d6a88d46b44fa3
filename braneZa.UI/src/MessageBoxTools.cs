/*
 * Static helpers that log a message and then show a WPF MessageBox, mapping MessageBoxType to a
 * resource caption and an icon. Overloads that take a WPF DispatcherObject or a WinForms Control
 * show the dialog on that object's UI thread, marshalling synchronously when called from another
 * thread, so the caller waits for the user's answer. The callback variants run a supplied delegate
 * after the dialog closes, on the same thread that showed it. Exception overloads display
 * ex.Message and log the exception itself, and Yes/No dialogs always use the exclamation icon.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using TorriRa.Logging;
using TorriRa.BusinessLayer;
using TorriRa.Common;

namespace TorriRa.UI
{
    public static class MessageBoxTools
    {
        #region Logging 
        /// <summary>
        /// One logger for the whole class; every message is logged at Info level before it is
        /// shown.
        /// </summary>
        private static readonly ILogger LOGGER = SDK.GetLogger(typeof(MessageBoxTools));
        #endregion Logging
  
        /// <summary>
        /// Overloads without a control show the dialog on the calling thread and with no owner
        /// window.
        /// </summary>
        public static MessageBoxResult ShowOKMessage(string messageToShow, string titleToShow, MessageBoxType messageBoxType)
        {
            LogMessage(messageToShow, messageBoxType);
            return MessageBox.Show(messageToShow, titleToShow, MessageBoxButton.OK, GetMessageBoxImage(messageBoxType));
        }

        /// <summary>
        /// Logs here, then lets ShowMessageUIThreadHelper move to the control's dispatcher thread
        /// if needed.
        /// </summary>
        public static MessageBoxResult ShowOKMessage(string messageToShow, string titleToShow, MessageBoxType messageBoxType, DispatcherObject control)
        {
            LogMessage(messageToShow, messageBoxType);
            return ShowMessageUIThreadHelper(messageToShow, titleToShow, MessageBoxButton.OK, GetMessageBoxImage(messageBoxType), control);
        }

        public static MessageBoxResult ShowOKMessage(Exception ex, string titleToShow, MessageBoxType messageBoxType)
        {
            LogMessage(ex, messageBoxType);
            return MessageBox.Show(ex.Message, titleToShow, MessageBoxButton.OK, GetMessageBoxImage(messageBoxType));
        }

        public static MessageBoxResult ShowOKMessage(string messageToShow, MessageBoxType messageBoxType)
        {
            LogMessage(messageToShow, messageBoxType);
            return MessageBox.Show(messageToShow, GetMessageBoxCaption(messageBoxType), MessageBoxButton.OK, GetMessageBoxImage(messageBoxType));
        }

        /// <summary>
        /// Does not log itself; the overload it calls does, so the message is logged once.
        /// </summary>
        public static MessageBoxResult ShowOKMessage(string messageToShow, MessageBoxType messageBoxType, DispatcherObject control)
        {
            return ShowOKMessage(messageToShow, GetMessageBoxCaption(messageBoxType), messageBoxType, control);
        }

        /// <summary>
        /// Returns OK or Cancel depending on the button the user picks.
        /// </summary>
        public static MessageBoxResult ShowOKCancelMessage(string messageToShow, MessageBoxType messageBoxType)
        {
            LogMessage(messageToShow, messageBoxType);
            return MessageBox.Show(messageToShow, GetMessageBoxCaption(messageBoxType), MessageBoxButton.OKCancel, GetMessageBoxImage(messageBoxType));
        }

        public static MessageBoxResult ShowOKMessage(Exception ex, MessageBoxType messageBoxType)
        {
            LogMessage(ex, messageBoxType);
            return MessageBox.Show(ex.Message, GetMessageBoxCaption(messageBoxType), MessageBoxButton.OK, GetMessageBoxImage(messageBoxType));
        }

        public static MessageBoxResult ShowOKMessage(Exception ex, MessageBoxType messageBoxType, DispatcherObject control)
        {
            LogMessage(ex, messageBoxType);
            return ShowMessageUIThreadHelper(ex.Message, GetMessageBoxCaption(messageBoxType), MessageBoxButton.OK, GetMessageBoxImage(messageBoxType), control);
        }

        #region Windows Form
        public static MessageBoxResult ShowOKMessage(Exception ex, MessageBoxType messageBoxType, System.Windows.Forms.Control control)
        {
            LogMessage(ex, messageBoxType);
            return ShowMessageUIThreadHelper(ex.Message, GetMessageBoxCaption(messageBoxType), MessageBoxButton.OK, GetMessageBoxImage(messageBoxType), control);
        }

        /// <summary>
        /// The dialog is shown first and the callback runs only after it is closed; both
        /// Dispatcher.Invoke calls are synchronous, so this method blocks until both finish.
        /// </summary>
        public static MessageBoxResult ShowOKMessageAndExecuteCallBack(Exception ex, MessageBoxType messageBoxType, DispatcherObject control, Delegate method, params object[] args)
        {
            LogMessage(ex, messageBoxType);
            MessageBoxResult result;
            if (control.Dispatcher.Thread != Thread.CurrentThread)
            {
                // The dialog is shown without an owner here, unlike the path through
                // ShowMessageUIThreadHelper.
                result = (MessageBoxResult)control.Dispatcher.Invoke(DispatcherPriority.Normal, new ShowMessageDelegate(MessageBox.Show)
                    , ex.Message, GetMessageBoxCaption(messageBoxType), MessageBoxButton.OK, GetMessageBoxImage(messageBoxType) );

                control.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => method.DynamicInvoke(args)));
            }
            else
            {
                result = MessageBox.Show(ex.Message, GetMessageBoxCaption(messageBoxType), MessageBoxButton.OK, GetMessageBoxImage(messageBoxType));                
                // DynamicInvoke wraps any exception thrown by the callback in a
                // TargetInvocationException.
                method.DynamicInvoke(args);
            }

            return result;
        }

        public static MessageBoxResult ShowOKMessageAndExecuteCallBack(Exception ex, MessageBoxType messageBoxType, System.Windows.Forms.Control control, Delegate method, params object[] args)
        {
            LogMessage(ex, messageBoxType);
            MessageBoxResult result;
            // InvokeRequired is true when this is called from a thread other than the one that
            // created the control.
            if (control.InvokeRequired)
            {
                result = (MessageBoxResult)control.Invoke(new ShowMessageDelegate(MessageBox.Show), ex.Message, GetMessageBoxCaption(messageBoxType), MessageBoxButton.OK, GetMessageBoxImage(messageBoxType));

                // A null args array calls Invoke with no arguments; otherwise the arguments are
                // passed through, and both Control.Invoke calls wait for completion.
                if (null == args)
                {
                    control.Invoke(method);
                }
                else
                {
                    control.Invoke(method, args);
                }
            }
            else
            {
                result = MessageBox.Show(ex.Message, GetMessageBoxCaption(messageBoxType), MessageBoxButton.OK, GetMessageBoxImage(messageBoxType));
                method.DynamicInvoke(args);
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Uses the given title; the icon is always Exclamation.
        /// </summary>
        public static MessageBoxResult ShowYesNoMessage(string messageToShow, string titleToShow)
        {
            if (LOGGER.IsInfoEnabled)
            {
                LOGGER.Info("YesNo Message: " + messageToShow);
            }

            return MessageBox.Show(messageToShow, titleToShow, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Uses the warning caption, so it looks like a warning whatever the message says.
        /// </summary>
        public static MessageBoxResult ShowYesNoMessage(string messageToShow)
        {
            if (LOGGER.IsInfoEnabled)
            {
                LOGGER.Info("YesNo Message: " + messageToShow);
            }

            return MessageBox.Show(messageToShow, GetMessageBoxCaption(MessageBoxType.Warning), MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
        }

        #region Private Methods

        private static MessageBoxResult ShowMessageUIThreadHelper(string message, string titleToshow,
            MessageBoxButton messageBoxButton, MessageBoxImage messageBoxImage, DispatcherObject control)
        {
            // Only a Window can own the dialog; any other DispatcherObject leads to an ownerless
            // message box.
            Window messageBoxOwner = control as Window;
            // Dispatcher.Invoke runs the delegate on the control's thread and returns its result
            // as object, hence the cast.
            if (control.Dispatcher.Thread != Thread.CurrentThread)
            {
                return (MessageBoxResult)control.Dispatcher.Invoke(DispatcherPriority.Normal, new ShowMessageWithOwnerDelegate(ShowMessageBoxWpfOwner)
                    , messageBoxOwner, message, titleToshow, messageBoxButton, messageBoxImage);
            }
            else
            {
                return ShowMessageBoxWpfOwner(messageBoxOwner, message, titleToshow, messageBoxButton, messageBoxImage);                
            }
        }

        /// <summary>
        /// Chooses the MessageBox.Show overload by whether an owner exists, so that a given Window
        /// becomes the dialog's parent.
        /// </summary>
        private static MessageBoxResult ShowMessageBoxWpfOwner(Window messageBoxOwner, string message, string titleToshow,
            MessageBoxButton messageBoxButton, MessageBoxImage messageBoxImage)
        {
            if (null == messageBoxOwner)
            {
                return MessageBox.Show( message, titleToshow, messageBoxButton, messageBoxImage);
            }
            else
            {
                return MessageBox.Show(messageBoxOwner, message, titleToshow, messageBoxButton, messageBoxImage);
            }
        }

        /// <summary>
        /// The WinForms variant never passes an owner window.
        /// </summary>
        private static MessageBoxResult ShowMessageUIThreadHelper(string message, string titleToshow, 
            MessageBoxButton messageBoxButton, MessageBoxImage messageBoxImage, System.Windows.Forms.Control control)
        {
            MessageBoxResult result;
            if (control.InvokeRequired)
            {
                result = (MessageBoxResult)control.Invoke(new ShowMessageDelegate(MessageBox.Show), message, titleToshow, messageBoxButton, messageBoxImage);
            }
            else
            {
                result = MessageBox.Show(message, titleToshow, messageBoxButton, messageBoxImage);
            }
            return result;
        }        

        /// <summary>
        /// Any value outside the three listed types falls back to the information caption.
        /// </summary>
        private static string GetMessageBoxCaption(MessageBoxType messageBoxType)
        {
            switch (messageBoxType)
            {
                case MessageBoxType.Error:
                    return CommonResources.GetString("UIControl.Error.Caption");
                case MessageBoxType.Information:
                    return CommonResources.GetString("UIControl.Information.Caption");
                case MessageBoxType.Warning:
                    return CommonResources.GetString("UIControl.Warning.Caption");
                default:
                    return CommonResources.GetString("UIControl.Information.Caption");                                        
            }
        }

        /// <summary>
        /// Error maps to the Hand icon; any unlisted value gets no icon at all.
        /// </summary>
        private static MessageBoxImage GetMessageBoxImage(MessageBoxType messageBoxType)
        {
            switch (messageBoxType)
            {
                case MessageBoxType.Error:
                    return MessageBoxImage.Hand;                    
                case MessageBoxType.Warning:
                    return MessageBoxImage.Exclamation;
                case MessageBoxType.Information:
                    return MessageBoxImage.Asterisk;
                default:
                    return MessageBoxImage.None;
            }
        }

        /// <summary>
        /// Logs at Info level whatever the message type is.
        /// </summary>
        private static void LogMessage(string messageToShow, MessageBoxType messageBoxType)
        {
            if (LOGGER.IsInfoEnabled)
            {
                LOGGER.Info("Info Message: " + messageToShow);
            }
        }
        /// <summary>
        /// The exception object goes to the logger together with a fixed text prefix.
        /// </summary>
        private static void LogMessage(Exception ex, MessageBoxType messageBoxType)
        {
            if (LOGGER.IsInfoEnabled)
            {
                LOGGER.Info("Info Message: ", ex);
            }
        }

        #endregion

        #region Public Enumeration
        /// <summary>
        /// Information is explicitly 0, so default(MessageBoxType) means Information.
        /// </summary>
        public enum MessageBoxType { Information = 0, Warning, Error };
        #endregion

        #region Delegates
        /// <summary>
        /// Dispatcher.Invoke and Control.Invoke take a Delegate plus an argument list, so these
        /// types wrap the MessageBox.Show method groups for them.
        /// </summary>
        private delegate MessageBoxResult ShowMessageWithOwnerDelegate(Window owner, string message, string titleToShow, MessageBoxButton messageBoxButton, MessageBoxImage messageBoxImage);
        private delegate MessageBoxResult ShowMessageDelegate(string message, string titleToShow, MessageBoxButton messageBoxButton, MessageBoxImage messageBoxImage);
        #endregion Delegates
    }
}
