/*
 * Color palette choices: Default first, then the named palettes.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum Palette { Default, EarthTones, Excel, GrayScale, Light, Pastel, SemiTransparent }
}
