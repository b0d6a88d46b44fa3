/*
 * Expression value types, including Variant, arrays, and styling types such as Font, Padding and
 * LineHeight.
 */
using System;

namespace TorriRa.BusinessLayer.Report
{
    public enum ExpressionType
    {
        Variant, String, Boolean, Integer, DateTime, Float, Binary, VariantArray, Other, Font, Padding, LineHeight
    }
}
