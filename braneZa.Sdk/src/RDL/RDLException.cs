/*
 * Exception type for RDL errors. Each of its five constructors passes its arguments unchanged to
 * BaseException, so the class adds no state and no behaviour. Its own type lets callers catch RDL
 * failures separately from other BaseException errors.
 */
using TorriRa.Exceptions;
using System;
namespace TorriRa.RDL
{

    public class RDLException : BaseException
    {
        public RDLException()
            : base()

        {
        }
        public RDLException(string resourceID)
            : base(resourceID)

        {
        }
        public RDLException(string resourceID, params Object [] args)
            : base(resourceID, args )

        {
        }
        public RDLException(System.Exception innerException, string resourceId)
            : base(innerException, resourceId)
        { }

        public RDLException(System.Exception innerException, string resourceId, params object[] args) 
            : base(innerException, resourceId, args)
        { }
    }
}
