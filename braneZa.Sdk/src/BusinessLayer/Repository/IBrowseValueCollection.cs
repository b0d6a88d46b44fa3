using System.Collections.Generic;

namespace TorriRa.BusinessLayer.Repository
{
    /// <summary>
    /// The values a browse node offers, each with whether it is selected.
    /// </summary>
    public interface IBrowseValueCollection : IDictionary<string, bool>
    {
        /// <summary>
        /// Selecting or clearing a value, or adding one, makes the nodes below query again.
        /// </summary>
        new bool this[string browseValue] { get; set; }
    }
}
