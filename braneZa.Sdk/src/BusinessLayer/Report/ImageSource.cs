/*
 * Where an image comes from: External, Embedded or Database.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum ImageSource { External, Embedded, Database }
}
