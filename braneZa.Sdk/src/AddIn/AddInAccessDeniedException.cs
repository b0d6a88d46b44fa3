/*
 * Defines a plain exception type built from a message string alone, which it passes straight to
 * System.Exception.
 */
using System;
using TorriRa.BusinessLayer.AddIn;
using TorriRa.AddIns;

namespace TorriRa.AddIn
{
    public class AddInAccessDeniedException : Exception
    {
        #region Constructors
        /// <summary>
        /// Initializes the AddInAccessDeniedException
        /// </summary>
        public AddInAccessDeniedException(string message)
            : base(message)
        { }
        #endregion

    }
}
