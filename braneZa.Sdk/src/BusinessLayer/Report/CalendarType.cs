/*
 * Calendar choices: Gregorian and its localized variants, then Hebrew, Hijri, Japanese, Korea,
 * Taiwan and ThaiBuddhist.
 */
namespace TorriRa.BusinessLayer.Report
{

    public enum CalendarType
    {
        Gregorian,
        GregorianArabic,
        GregorianMiddleEastFrench,
        GregorianTransliteratedEnglish,
        GregorianTransliteratedFrench,
        GregorianUSEnglish,
        Hebrew,
        Hijri,
        Japanese,
        Korea,
        Taiwan,
        ThaiBuddhist
    }
}
