/*
 * Deletes a report item from its parent ReportItems collection and puts it back on undo. The
 * constructor records the parent collection up front and logs an error when the item has no
 * parent. Execute and Unexecute both check membership in that collection first, so each acts only
 * when the item's presence matches the expected state and returns false otherwise.
 */
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public class DeleteReportItemCommand : IUndoableCommand
    {
        private static readonly ILogger LOGGER = LogManager.Instance.GetLogger(typeof(DeleteReportItemCommand));
        private readonly ReportItems _parentCollection;
        private readonly ReportItem _rdlObject;
        private readonly ReportItems _rectParentCollection;
        private readonly ReportItem _container;

        public DeleteReportItemCommand(ReportItem objectToRemove)
        {
            if (objectToRemove != null)
            {
                // Stays null when the parent is not a ReportItems collection, which makes both
                // Execute and Unexecute return false without doing anything.
                _parentCollection = objectToRemove.ParentElement as ReportItems;
                _rdlObject = objectToRemove;
                if (_rdlObject.ParentElement == null)
                {
                    LOGGER.Error("ctor: objectToRemove ("+objectToRemove.DisplayName+") has null parent!");
                }
                if (_rdlObject.ParentElement != null && _rdlObject.ParentElement.ParentElement is IRdlGrouping)
                {
                    _container = _rdlObject.ParentElement.ParentElement as ReportItem;
                    _rectParentCollection = _container.ParentElement as ReportItems;
                }
            }
        }

        public bool Unexecute()
        {
            if (_parentCollection != null && 
                _rdlObject != null &&
                _parentCollection.Contains(_rdlObject) == false)
            {
                // The item is moved back to whatever container owns the recorded collection, not
                // inserted into the collection directly.
                IReportItemContainer parent = _parentCollection.ParentElement as IReportItemContainer;
                _rdlObject.MoveTo(parent);
                
                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("On Unexecute: Delete Command on report object");
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool Execute()
        {
            if (_parentCollection != null && _rdlObject != null && _parentCollection.Contains(_rdlObject))
            {
                // When the parent is an RDLOneItemContainer, the item is not removed from the
                // collection here; a newly created TextBox is moved into that container instead.
                RDLOneItemContainer oneItemContainerParent = _parentCollection.ParentElement as RDLOneItemContainer;
                if (oneItemContainerParent != null)
                {
                    ReportItem newItem = ReportItemFactory.CreateReportItem(ReportItemType.TextBox);
                    newItem.MoveTo(oneItemContainerParent);
                }
                else
                {
                    _parentCollection.Remove(_rdlObject);
                }

                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("On Execute: Delete Command on report object");
                }
                return true;
            }
            else
            {
                return false;
            }
        }

    }
}
