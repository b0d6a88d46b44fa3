/*
 * Hands out quick styles by key, building a GradientColorQuickStyle the first time a key is
 * requested. The same instance is returned for later requests, since the instance keeps only
 * colors fixed by its key. Any integer, including keys outside 1 to 5, gets its own cached entry.
 */
using System.Collections.Generic;

using TorriRa.BusinessLayer;
using TorriRa.Logging;

namespace TorriRa.UI.ChartQuickStyleLayout
{
    /// <summary>
    /// Reuse existing Chart Quick Style instances whenever possible
    /// </summary>
    sealed class ChartQuickStyleFactory
    {
        private static readonly ILogger LOGGER = SDK.GetLogger(typeof(ChartQuickStyleFactory));
        
        static ChartQuickStyleFactory()
        {
            _ChartQuickStylePool = new Dictionary<int, IChartQuickStyle>();
        }

        public static IChartQuickStyle GetChartQuickStyle(int key)
        {
            // ContainsKey followed by the indexer performs two lookups; the Add below runs only on
            // a miss, so a key is never added twice from a single call.
            if (_ChartQuickStylePool.ContainsKey(key))
                return _ChartQuickStylePool[key];
            else
            {
                IChartQuickStyle NewInstance = new GradientColorQuickStyle(key);
                _ChartQuickStylePool.Add(key, NewInstance);
                return NewInstance;
            }
        }

        /// <summary>
        /// Static and never cleared, so entries live for the life of the process.
        /// </summary>
        static IDictionary<int, IChartQuickStyle> _ChartQuickStylePool;
    }
}
