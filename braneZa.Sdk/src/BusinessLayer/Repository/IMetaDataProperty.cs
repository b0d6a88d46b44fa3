namespace TorriRa.BusinessLayer.Repository
{
    /// <summary>
    /// The XmlInclude attribute lets XmlSerializer handle the concrete implementation.
    /// </summary>
    [System.Xml.Serialization.XmlInclude(typeof(TorriRa.SemanticEngine.MetaDataProperty))]
    public interface IMetaDataProperty
    {
        /// <summary>
        /// Whether the property is user defined rather than built in.
        /// </summary>
        bool CustomProperty { get; }
        bool CustomValues { get; }
        string Description { get; }
        string Name { get; }
        /// <summary>
        /// Values holds all values; Value holds the single current one.
        /// </summary>
        IMetaDataValues Values { get; }
        IMetaDataValue Value { get; }
    }
}
