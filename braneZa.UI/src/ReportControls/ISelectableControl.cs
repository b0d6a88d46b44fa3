/*
 * Marks controls that carry a selection flag and the adorners that display it.
 */
using TorriRa.UI.Adorners;
using System.Collections.Generic;

namespace TorriRa.UI.ReportControls
{
    public interface ISelectableControl
    {
        bool SelectionState { get; set; }
        IEnumerable<AdornerBase> GetSelectionStateAdorner(); 
    }
}
