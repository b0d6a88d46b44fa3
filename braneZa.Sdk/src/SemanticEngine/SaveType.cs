namespace TorriRa.SemanticEngine
{
    /// <summary>
    /// How a report document is saved to the repository.
    /// </summary>
    public enum SaveType
    {
        /// <summary>
        /// Saved to the library without sharing.
        /// </summary>
        None,
        Save,
        /// <summary>
        /// Saved so that its parts can be reused.
        /// </summary>
        SaveForReuse,
        /// <summary>
        /// Saved and shared with everyone.
        /// </summary>
        SaveForSharing,
        /// <summary>
        /// Only the report itself is saved; its parts are not split out.
        /// </summary>
        Owner
    }
}
