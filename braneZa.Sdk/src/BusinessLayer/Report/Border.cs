/*
 * Border sides as bit values; Outside is 1+2+4+8=15, Inside is 16+32=48, and All is 63.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum Border {  None = 0, Left = 1, Right = 2, Top = 4, Bottom = 8, InsideHorizontal = 16, InsideVertical = 32, Inside = 48, Outside = 15, All = 63 };
}
