namespace TorriRa.UI
{
    /// <summary>
    /// Describes a selectable part of a chart that carries its own style.
    /// </summary>
    public interface IChartSubPart {
        /// <summary>
        /// Name shown to the user for this sub part.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// The RDL style this sub part carries and edits.
        /// </summary>
        TorriRa.RDL.Style RdlStyle { get; }

        ChartSubPart.ChartSubPartType SubPartType { get; }

        string AdditionalDesc { get; set; }

        string ToString();
    }
}
