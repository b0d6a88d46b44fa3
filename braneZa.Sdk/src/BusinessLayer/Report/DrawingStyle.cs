/*
 * Drawing shape style with two choices, Cube or Cylinder.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum DrawingStyle { Cube, Cylinder }
}
