#region Using

using System.Linq;

using TorriRa.BusinessLayer;

using TorriRa.RDL;
#endregion

namespace TorriRa.Sdk.Commands
{
   public class BookmarkChangeCommand : IUndoableCommand
   {
      /// <summary>
      /// Parameter less construction is not allowed for this class.
      /// The reportItem instance this command operates on must be specified
      /// in the construction method.
      /// </summary>
      private BookmarkChangeCommand() { }

      #region Contructor
      public BookmarkChangeCommand(ReportItem item)
      {
         _ReportItem = item;

         // The old bookmark is captured when the command is built, so a change made between
         // construction and Execute is lost on undo.
         _oldBookmark = _ReportItem.Bookmark.Source;
      }
      #endregion Constructor

      #region Public Properties

      public string NewBookmark
      {
         set { this._newBookmark = value; }
      }

      #endregion Public Properties

      #region IUndoableCommand Members

      /// <summary>
      /// does the undo item - undo Bookmark change
      /// </summary>
      /// <returns>undone or not</returns>
      public bool Unexecute()
      {
         _ReportItem.Bookmark.SetSourceAndValidate(_oldBookmark);

         if (LOGGER.IsInfoEnabled) LOGGER.Info(
             "On Unexecute: " + _ReportItem.ToString() + " - " + _ReportItem.Name
             + "'s Bookmark is changed from " + _newBookmark + " back to " + _oldBookmark);

         return true;
      }

      #endregion

      #region ICommand Members

      /// <summary>
      /// does the selected item - change Bookmark
      /// </summary>
      /// <returns>changed or not</returns>
      public bool Execute()
      {
         // The comparison uses the UI culture's rules. If nothing changes, no write happens and
         // false is returned, though Unexecute still writes the old value back.
         if (System.Threading.Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_oldBookmark, _newBookmark) != 0)
         {
            _ReportItem.Bookmark.SetSourceAndValidate(this._newBookmark);

            if (LOGGER.IsInfoEnabled) LOGGER.Info(
                "On Execute: " + _ReportItem.ToString() + " - " + _ReportItem.Name
                + "'s Bookmark is changed from " + _oldBookmark + " to " + _newBookmark);

            return true;
         }
         else
         {
            return false;
         }
      }
      #endregion

      #region private Properties & const
      private readonly ReportItem _ReportItem;
      private string _oldBookmark;
      private string _newBookmark;

      private static Logging.ILogger LOGGER = SDK.GetLogger(typeof(BookmarkChangeCommand));
      #endregion
   }
}
