using System.IO;
using System.Text;
using System.Xml;

namespace TorriRa.Repository
{
    /// <summary>
    /// The XML a reader delivers, written out as UTF-8 text so that it can be sent as a stream.
    /// FOR XML results are fragments, so no document element is required. The stream is positioned
    /// at its start.
    /// </summary>
    internal class XmlStream : MemoryStream
    {
        internal XmlStream(XmlReader reader)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            settings.Encoding = new UTF8Encoding(false);
            settings.CloseOutput = false;

            using (XmlWriter writer = XmlWriter.Create(this, settings))
            {
                reader.MoveToContent();
                while (!reader.EOF)
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        writer.WriteNode(reader, true);
                    }
                    else
                    {
                        reader.Read();
                    }
                }
            }
            Position = 0;
        }
    }
}
