using System.Xml;

namespace TorriRa.RDL
{
    /// <summary>
    /// A copy of an XML element or attribute the model does not know (e.g. of the rd: namespace),
    /// kept so it is written back unchanged.
    /// </summary>
    public sealed class RDLXmlNode
    {
        private readonly XmlNode _Node;

        public RDLXmlNode(XmlNode node)
        {
            _Node = node.CloneNode(true);
        }

        public string Name
        {
            get { return _Node.Name; }
        }

        public string LocalName
        {
            get { return _Node.LocalName; }
        }

        public string Value
        {
            get { return _Node.Value; }
        }

        public string InnerXml
        {
            get { return _Node.InnerXml; }
        }

        /// <summary>
        /// Writes the element, its attributes and its content as they were read.
        /// </summary>
        internal void WriteTo(XmlWriter writer)
        {
            _Node.WriteTo(writer);
        }
    }
}
