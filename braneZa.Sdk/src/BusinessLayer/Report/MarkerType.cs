/*
 * Series marker shapes, with None first and Auto last.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum MarkerType 
    {
        None, Square, Circle, Diamond, Triangle, Cross, Auto
    }
}
