/*
 * Abstract holder for the parts of a connection string, each read and set by a provider-specific
 * subclass.
 */
namespace TorriRa.BusinessLayer.DataAccess
{
    public abstract class ConnectionStringHelper
    {

        public abstract string Provider { get; set; }
        public abstract string Server { get; set; }
        public abstract string Database { get; set; }
        public abstract string UserName { get; set; }
        public abstract string Password { get; set; }
    }
}
