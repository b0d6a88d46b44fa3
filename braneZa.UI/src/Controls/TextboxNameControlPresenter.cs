/*
 * Drives a modal dialog that renames a textbox's display name. CreateInstance builds the view, and
 * the constructor fills in the prompt and pre-fills the edit box with the current name. Pressing
 * Return raises OKActionExecuted, the same path as the OK button. OKAction validates the text and
 * builds a DisplayNameChangeCommand only when the name actually changed, exposing it through
 * ObjectToBeReturned without executing it.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

using TorriRa.Common;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.UI.Templates;
using TorriRa.RDL;
using TorriRa.Sdk.Commands;
using TorriRa.UI.ReportControls;

namespace TorriRa.UI.Controls
{
    #region TextboxNameControlPresenter
    internal class TextboxNameControlPresenter : IModalDialogPresenter
    {
        readonly TextboxNameControl _ctrl;
        readonly Textbox _textbox;
        /// <summary>
        /// Stays null until OKAction sees a changed, non-empty name, so a successful OK with an
        /// unchanged name still returns null.
        /// </summary>
        private IUndoableCommand _Cmd;
        
        #region Methods

            #region Constructors
        private TextboxNameControlPresenter(Textbox textbox, TextboxNameControl ctrl)
        {
            _ctrl = ctrl;
            _textbox = textbox;
            _ctrl.textLabel.Text = CommonResources.GetString("Designer.Textbox.NamePrompt");
            _ctrl.textboxEdit.Text = _textbox.DisplayName;
            // Return pressed inside the view is routed to this handler and treated as OK.
            _ctrl.KeyDown += new KeyEventHandler(HandleKeyDown);
        }

        internal static TextboxNameControlPresenter CreateInstance(TextboxControl textboxCtrl)
        {
            return new TextboxNameControlPresenter(textboxCtrl.RdlTextBox, new TextboxNameControl());
        }
            #endregion  //Constructors

            #region Private Methods
        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            // Only Return triggers OK, and the original sender and key arguments are forwarded to
            // subscribers.
            if (e.Key == Key.Return)
            {
                //OK button equal hitting return key
                if (OKActionExecuted != null)
                    OKActionExecuted(sender, e);
            }
        }
            #endregion

        #endregion //Methods

        #region IModalDialogPresenter Members

            #region Dialog Related Functions
       public event KeyEventHandler OKActionExecuted;
        public BindingBase GetDialogTitleBinding()
        {
            // The binding has only a Source, so it binds directly to the resource string.
            return new Binding() { Source = CommonResources.GetString("Designer.Textbox.ConvertToCalculation.Title") };
        }

        public bool IsReturning
        {
            // Always true, so this dialog reports that it returns a value, namely
            // ObjectToBeReturned.
            get { return true; }
        }

        public object ObjectToBeReturned
        {
            get { return _Cmd; }
        }

        public FrameworkElement View
        {
            get { return _ctrl; }
        }

        public bool OKAction()
        {
            bool success = false;
            // An empty name shows an error and returns false. Whitespace-only text is not equal to
            // the empty string, so it passes.
            if (!_ctrl.textboxEdit.Text.Equals(string.Empty))
            {
                // Uses a current-culture comparison. For example, confirming 'Textbox1' unchanged
                // creates no command but still returns true.
                if (!_ctrl.textboxEdit.Text.Equals(_textbox.DisplayName, StringComparison.CurrentCulture))
                    _Cmd = new DisplayNameChangeCommand(_textbox, _ctrl.textboxEdit.Text);

                success = true;
            }
            else
            {
                MessageBoxTools.ShowOKMessage(CommonResources.GetString("Designer.TextboxNameControl.EmptyDisplayName"), MessageBoxTools.MessageBoxType.Error);
            }

            return success;
        }

        public void TryFocus()
        {
            // Selecting all first means typing replaces the pre-filled name rather than appending
            // to it.
            _ctrl.textboxEdit.SelectAll();
            _ctrl.textboxEdit.Focus();
        }
            #endregion
        #endregion
    }
    #endregion
}
