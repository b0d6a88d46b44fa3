/*
 * Sizing modes, with AutoSize as zero, followed by Fit, FitProportional and Clip.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum Sizing { AutoSize, Fit, FitProportional, Clip }
}
