/*
 * Exception raised by the semantic engine, identified by a resource id with optional format
 * arguments and an inner exception, all handed unchanged to the base exception constructors.
 */
using System;
using TorriRa.BusinessLayer;

namespace TorriRa.SemanticEngine
{
    public class SemanticException : TorriRa.Exceptions.BaseException
    {
        public SemanticException() : base() { }

        public SemanticException(String resourceID) : base(resourceID) { }
        
        public SemanticException(String resourceID, params object[] args) : base(resourceID, args) { }

        public SemanticException(Exception innerException, String resourceID, params object[] args)
            : base(innerException, resourceID, args) { }

        public SemanticException(Exception innerException, String resourceID)
            : base(innerException, resourceID) { }
    }
}
