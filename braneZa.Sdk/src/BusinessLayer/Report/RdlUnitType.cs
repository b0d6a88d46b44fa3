/*
 * Length units: Inches, Centimeters, Millimeters, Points and Picas.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum RdlUnitType
    {
        Inches, Centimeters, Millimeters, Points, Picas
    }
}
