using System.Windows;
using System.Windows.Data;

namespace TorriRa.UI.Templates
{
    public interface IModalDialogPresenter : IControlPresenter
    {
        /// <summary>
        /// Return the application dialog title which will be reflected on the view
        /// </summary>
        BindingBase GetDialogTitleBinding();

        /// <summary>
        /// The actually Return value of ShowDialog() of the Window itself. We made this
        /// whole thing look like standard dialog and this is one of the bearable violation.
        /// </summary>
        bool IsReturning { get; }

        /// <summary>
        /// The real "return" value : actual OK action...This could be anything that is causing
        /// Presenter's ShowModalDialog() to return before ultimately destroying the Presenter - like the OK/Cancel.
        /// </summary>
        object ObjectToBeReturned { get; }

        /// <summary>
        /// This method will be called in the dialog window loaded event to set the focus in a controlled manner.
        /// The logic will be implementation specific. Thus, when implemented in the presenter, it should contains
        /// all the app logic to determine which control should have the focus and set the focus on that control.
        /// In this way the window will decides "when" the focus will be set, presenter will decide "which"
        /// control will be given focus on...
        /// </summary>
        void TryFocus();

        /// <returns>weather or not could've gone to the next stage (validity check etc..)</returns>
        bool OKAction();
    }
}
