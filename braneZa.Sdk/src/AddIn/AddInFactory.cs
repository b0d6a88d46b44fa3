using Microsoft.Win32;
using TorriRa.BusinessLayer.AddIn;
using TorriRa.AddIns;
using TorriRa.Common;

namespace TorriRa.AddIn
{
    /// <summary>
    /// Factory that hands out the add-in engine manager instance.
    /// </summary>
    internal sealed class AddInFactory
    {
        #region Public Members
        /// <summary>
        /// Create a Add-in Manager class instance
        /// </summary>
        public static IAddInEngineManager CreateAddInEngineManager()
        {
            // Always returns the same shared instance; no new manager is created per call.
            return AddInEngineManagerImpl.Instance;
        }
        #endregion
    }
}
