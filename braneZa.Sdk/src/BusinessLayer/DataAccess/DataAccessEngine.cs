/*
 * Abstract entry point to data access. It lists the supported provider types, returns a
 * DbDataProvider for a report data source, fetches sample or distinct values for a report field,
 * describes stored procedures and checks whether a machine answers.
 */
using System.Collections.Generic;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using System.Data;

using System.Collections;
using System.Data.Common;

namespace TorriRa.BusinessLayer.DataAccess
{
    public abstract class DataAccessEngine
    {
        public abstract List<DataProviderType> DataProviderList { get; }

        public abstract DbDataProvider GetDataProvider(DataSource ds);

        public abstract DataTable GetSampleFieldData(Field field);

        public abstract DataTable GetSampleFieldData(Field field, int maxRows);

        public abstract IEnumerable GetUniqueSampleFieldData(Field field, bool sortValues);

        public abstract DbCommand StoredProcedureMetadata(DataSource ds, string cmdtext);

        public abstract bool PingMachine(string machinename);
    }
}
