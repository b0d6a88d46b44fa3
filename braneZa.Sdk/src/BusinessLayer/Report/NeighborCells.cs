/*
 * Four adjacent cell directions: Top, Bottom, Left and Right.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum NeighborCells { Top, Bottom, Left, Right }
}
