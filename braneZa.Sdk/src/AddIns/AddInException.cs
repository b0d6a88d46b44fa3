using System;
//This file contains all the typed based exeptions used by the AddIn Manager and AddIn Development

using TorriRa.Common;
using TorriRa.Exceptions;

namespace TorriRa.AddIns
{
    /// <summary>
    /// The add-in exception, if something bad happens within the add-in manager use this.
    /// </summary>
    public class AddInException : BaseException
    {
        #region Constructors
        /// <summary>
        /// Initializes the AddInException
        /// </summary>
        public AddInException() : base() {}
        /// <summary>
        /// Initializes the AddInException with the resource id
        /// </summary>
        public AddInException(string resourceID) : base(resourceID) { }
        /// <summary>
        /// Initializes the AddInException with the resource id and the params[] of string args.
        /// </summary>
        public AddInException(string resourceID, params object[] args) : base(resourceID, args) { }

        /// <summary>
        /// Inner exception comes first, so the call does not bind to the (resourceID, params
        /// object[]) overload.
        /// </summary>
        public AddInException(Exception innerException, string resourceId)
            : base(innerException, resourceId) { }

        public AddInException(Exception innerException, string resourceId, params object[] args)
            : base(innerException, resourceId, args) { }
        #endregion

    }

    /// <summary>
    /// When a requested add-in is corrupted, throw InvalidTemplateException.
    /// </summary>
    public class InvalidTemplateException : AddInException
    {
        /// <summary>
        /// No parameterless or resource-only constructor; the params form covers a bare resource id
        /// with no args.
        /// </summary>
        public InvalidTemplateException(string resourceID, params object[] args)
            : base(resourceID, args) { }
        public InvalidTemplateException(Exception innerException, string resourceId)
            : base(innerException, resourceId) { }

        public InvalidTemplateException(Exception innerException, string resourceId, params object[] args)
            : base(innerException, resourceId, args) { }
    }
}
