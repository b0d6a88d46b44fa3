/*
 * Shows a text box prompting for a name in a modal dialog and returns the entered text when OK
 * succeeds.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TorriRa.Common;
using TorriRa.UI.Templates;

namespace TorriRa.UI.Controls
{
	class GetNameControlPresenter : IModalDialogPresenter
	{
		private string _returnObject;
		private readonly TextboxNameControl _ctrl = new TextboxNameControl();

		public GetNameControlPresenter()
		{
			_ctrl.textLabel.Text = TorriRa.Common.CommonResources.GetString("Designer.Textbox.NamePrompt");
		}

		public BindingBase GetDialogTitleBinding()
		{
			return new Binding { Source = TorriRa.Common.CommonResources.GetString("Designer.Textbox.ConvertToCalculation.Title") };
		}

		public bool IsReturning { get { return true; } }

		/// <summary>
		/// Null until an OKAction call accepts the text.
		/// </summary>
		public object ObjectToBeReturned { get { return _returnObject; } }

		public FrameworkElement View { get { return _ctrl; } }

		public bool OKAction()
		{
			bool retVal = false;
			// The text is compared untrimmed, so only a truly empty box is refused; a refused OK
			// shows an error, returns false and keeps any earlier _returnObject.
			if (!_ctrl.textboxEdit.Text.Equals(string.Empty))
			{
				_returnObject = _ctrl.textboxEdit.Text;
				retVal = true;
			}
			else
			{
				MessageBoxTools.ShowOKMessage(TorriRa.Common.CommonResources.GetString("Designer.GetNameControl.EmptyName"), MessageBoxTools.MessageBoxType.Error);
			}
			return retVal;
		}

		public void TryFocus() { }
	}
}
