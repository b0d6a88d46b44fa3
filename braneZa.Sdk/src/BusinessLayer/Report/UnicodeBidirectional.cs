/*
 * Unicode bidirectional modes: Normal, Embed and BidirectionalOverride.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum UnicodeBidirectional { Normal, Embed, BidirectionalOverride }
}
