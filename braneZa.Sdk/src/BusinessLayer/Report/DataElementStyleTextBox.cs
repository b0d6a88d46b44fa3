/*
 * Text box data element style: Auto, attribute or element.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum DataElementStyleTextBox { Auto, AttributeNormal, ElementNormal }
}
