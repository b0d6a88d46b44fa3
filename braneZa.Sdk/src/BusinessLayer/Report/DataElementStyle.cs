/*
 * Sets whether a data element is written as an attribute or as an element.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum DataElementStyle { AttributeNormal, ElementNormal }
}
