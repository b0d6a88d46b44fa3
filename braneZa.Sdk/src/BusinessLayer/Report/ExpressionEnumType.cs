/*
 * Style enumerations an expression may refer to, such as FontWeight or Calendar.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum ExpressionEnumType
    {
        BackgroundGradientType, FontStyle, FontWeight, TextDecoration, TextAlign, VerticalAlign, Direction, WritingMode, UnicodeBidi, Calendar
    }
}
