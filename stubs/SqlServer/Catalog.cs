// Part of the SQL Server stand-in (see Program.cs): makes sure PostgreSQL holds the master
// database and, in template1 and each database, what catalog.sql defines.
using System;
using System.Collections.Generic;
using System.IO;
using Npgsql;

namespace SqlServerStandIn
{
    internal static class Catalog
    {
        public static string Script => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "catalog.sql"));

        public static string ConnectionString(Options o, string pgDatabase, string user = null, string password = null)
        {
            var b = new NpgsqlConnectionStringBuilder(o.PgConnectionString)
            {
                Database = pgDatabase,
                SearchPath = "dbo,sys,pg_catalog,public",
                ApplicationName = "sqlserver-standin",
            };
            if (user != null) { b.Username = user; b.Password = password; }
            return b.ConnectionString;
        }

        public static void Install(Options o)
        {
            // no pool: each session opens its own connection, so none outlives a restart of PostgreSQL
            // (a pooled one would fail its first statement with 57P01 after that)
            o.PgConnectionString = new NpgsqlConnectionStringBuilder(o.PgConnectionString) { Pooling = false }.ConnectionString;
            var dbs = new List<string>();
            using (var c = new NpgsqlConnection(ConnectionString(o, "postgres")))
            {
                c.Open();
                using (var cmd = new NpgsqlCommand("SELECT count(*) FROM pg_database WHERE datname = 'master'", c))
                    if ((long)cmd.ExecuteScalar() == 0)
                        new NpgsqlCommand("CREATE DATABASE master", c).ExecuteNonQuery();
                using (var cmd = new NpgsqlCommand("SELECT datname FROM pg_database WHERE datallowconn AND datname <> 'postgres' ORDER BY datname <> 'template1'", c))
                using (var r = cmd.ExecuteReader())
                    while (r.Read()) dbs.Add(r.GetString(0));
            }
            string script = Script;
            foreach (var db in dbs)
            {
                using var c = new NpgsqlConnection(ConnectionString(o, db));
                c.Open();
                new NpgsqlCommand(script, c).ExecuteNonQuery();
                if (db == "master")
                {
                    // The registry behind xp_instance_regread/regwrite. A new server starts in
                    // Windows authentication mode (LoginMode 1), as SQL Server Express installs.
                    new NpgsqlCommand(
                        "CREATE TABLE IF NOT EXISTS sys.registry (hive text, key text, value_name text, type text, data text, PRIMARY KEY (hive, key, value_name));" +
                        "INSERT INTO sys.registry VALUES ('hkey_local_machine', 'software\\microsoft\\mssqlserver\\mssqlserver', 'loginmode', 'REG_DWORD', '1') ON CONFLICT DO NOTHING", c).ExecuteNonQuery();
                }
            }
            Log.Write("catalog installed into " + string.Join(", ", dbs));
        }
    }
}
