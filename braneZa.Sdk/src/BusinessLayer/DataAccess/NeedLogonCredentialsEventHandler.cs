/*
 * Delegate shape for handlers that receive a sender and NeedCredentialsEventArgs.
 */
namespace TorriRa.BusinessLayer.DataAccess
{
    public delegate void NeedLogonCredentialsEventHandler(object sender, NeedCredentialsEventArgs args);
}
