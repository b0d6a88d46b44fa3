namespace TorriRa.UI.Appearance.Common
{
    using System.Windows;
    using System.Windows.Controls;
    using TorriRa.RDL;
    using TorriRa.BusinessLayer;
    using TorriRa.Logging;
    using TorriRa.Sdk;

    /// <summary>
    /// Xamlized version of the tool tip page style
    /// </summary>
    public partial class TooltipStyle : ResourceDictionary
    {
        /// <summary>
        /// Creates an instance of the TooltipStyle.
        /// </summary>
        public TooltipStyle()
        {
        }
    }

}
