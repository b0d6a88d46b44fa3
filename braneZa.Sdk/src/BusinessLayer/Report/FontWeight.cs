namespace TorriRa.BusinessLayer.Report
{
    /// <summary>
    /// Thickness of the font; the numbered members stand for the RDL values 100 to 900.
    /// </summary>
    public enum FontWeight
    {
        Normal, Lighter, Bold, Bolder,
        OneHundred, TwoHundred, ThreeHundred, FourHundred, FiveHundred,
        SixHundred, SevenHundred, EightHundred, NineHundred
    };
}
