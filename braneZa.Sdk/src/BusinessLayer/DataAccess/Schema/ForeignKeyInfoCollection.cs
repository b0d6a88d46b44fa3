/*
 * Abstract views of schema key columns. Each SchemaKeys pairs a Primary and a Foreign
 * SchemaKeyInfo, and ForeignKeyInfoCollection is a plain list of such pairs.
 */
using System.Collections.Generic;

namespace TorriRa.BusinessLayer.DataAccess.Schema
{
    public abstract class SchemaKeyInfo
    {
        public abstract string TableSchema { get; }

        public abstract string TableName { get; }

        public abstract string ColumnName { get; }

        public abstract string FullName { get; }
    }

    public abstract class SchemaKeys
    {
        public abstract SchemaKeyInfo Primary { get; }

        public abstract SchemaKeyInfo Foreign { get; }
    }

    public class ForeignKeyInfoCollection : List<SchemaKeys>
    {
    }
}
