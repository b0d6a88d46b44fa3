/*
 * Single query result that exposes its latest semantic element and raises change notifications.
 */
using System.ComponentModel;

namespace TorriRa.BusinessLayer.Repository
{
    public interface IQueryResult : INotifyPropertyChanged
    {
        ISemanticElement LatestObject { get; }
    }
}
