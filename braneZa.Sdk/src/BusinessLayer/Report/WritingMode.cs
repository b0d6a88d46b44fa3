/*
 * Two writing modes, with LeftToRightAndTopToBottom as the zero value.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum WritingMode { LeftToRightAndTopToBottom, TopToBottomAndRightToLeft }
}
