/*
 * Chooses which identifier to key on: Name or DisplayName.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum IdentifiableKeyType { Name, DisplayName }
}
