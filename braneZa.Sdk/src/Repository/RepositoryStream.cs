using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace TorriRa.Repository
{
    /// <summary>
    /// Repository objects in the binary form that RepositoryObjects reads back: a version byte (1),
    /// then for each object its Guid (16 bytes), the stream position where the object ends (Int64)
    /// and the object as written by the BinaryFormatter. The stream is positioned at its start.
    /// </summary>
    internal class RepositoryStream : MemoryStream
    {
        internal const byte Version = 1;

        internal RepositoryStream(RepositoryObjects objects)
        {
            BinaryWriter writer = new BinaryWriter(this);
            BinaryFormatter formatter = new BinaryFormatter();
            writer.Write(Version);
            foreach (RepositoryObject obj in objects)
            {
                writer.Write(obj.Guid.ToByteArray());
                long endPositionOffset = Position;
                writer.Write(0L);
                writer.Flush();
                formatter.Serialize(this, obj);
                long end = Position;
                Position = endPositionOffset;
                writer.Write(end);
                writer.Flush();
                Position = end;
            }
            writer.Flush();
            Position = 0;
        }
    }
}
