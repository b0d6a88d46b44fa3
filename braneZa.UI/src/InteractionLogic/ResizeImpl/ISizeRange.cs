/*
 * Optional minimum and maximum width and height, filled by Init from an untyped parameter.
 */
using System;

namespace TorriRa.UI.InteractionLogic.ResizeImpl
{
    internal interface ISizeRange
    {
        double? MinWidth { get; }
        double? MaxWidth { get; }
        double? MinHeight { get; }
        double? MaxHeight { get; }
        bool Init(Object param);
    }
}
