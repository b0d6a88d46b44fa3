/*
 * Projection mode: Perspective as zero, or Orthographic.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum ProjectionMode { Perspective, Orthographic }
}
