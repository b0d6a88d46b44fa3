/*
 * List of metadata values; Add takes a plain string.
 */
using System.Collections.Generic;

namespace TorriRa.BusinessLayer.Repository
{
    public interface IMetaDataValues : IList<IMetaDataValue>
    {
        void Add(string Value);
    }
}
