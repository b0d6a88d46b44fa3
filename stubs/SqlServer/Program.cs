// A stand-in for SQL Server, for machines where SQL Server can't be had. It listens on loopback
// for the TDS protocol that System.Data.SqlClient speaks (prelogin, login with SQL logins or
// integrated security, SQL batches, RPC calls, transactions) and answers the SQL Browser's
// instance look-up on UDP 1434. It hands every statement on to a PostgreSQL server and returns
// what PostgreSQL computes, after rewriting the T-SQL forms that TorriRa's core sends (see
// TSqlRewriter.cs; catalog.sql holds the sys.* views and helper functions PostgreSQL needs for
// them). Statements it can't rewrite are logged and passed on unchanged.
//
// Settings (environment): TORRIRA_SQL_PORT (TCP port, default 1433), TORRIRA_SQL_INSTANCE
// (instance name the browser answers for, default SQLEXPRESS), TORRIRA_SQL_BROWSER (0 turns the
// UDP 1434 answer off), TORRIRA_SQL_PG (Npgsql connection string of the PostgreSQL server,
// default Host=127.0.0.1;Port=55432;Username=postgres), TORRIRA_SQL_LOG (log file, default stderr).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    internal sealed class Options
    {
        public int Port = 1433;
        public string Instance = "SQLEXPRESS";
        public bool Browser = true;
        public string PgConnectionString = "Host=127.0.0.1;Port=55432;Username=postgres";
        public string ServerName = Environment.MachineName.ToUpperInvariant();

        public static Options FromEnvironment()
        {
            var o = new Options();
            string v;
            if ((v = Environment.GetEnvironmentVariable("TORRIRA_SQL_PORT")) != null) o.Port = int.Parse(v);
            if ((v = Environment.GetEnvironmentVariable("TORRIRA_SQL_INSTANCE")) != null) o.Instance = v;
            if ((v = Environment.GetEnvironmentVariable("TORRIRA_SQL_BROWSER")) != null) o.Browser = v != "0";
            if ((v = Environment.GetEnvironmentVariable("TORRIRA_SQL_PG")) != null) o.PgConnectionString = v;
            return o;
        }
    }

    internal static class Log
    {
        private static readonly object Lock = new object();
        private static TextWriter _out = Console.Error;

        public static void Open(string path)
        {
            if (!string.IsNullOrEmpty(path)) _out = new StreamWriter(path, true) { AutoFlush = true };
        }

        public static void Write(string line)
        {
            lock (Lock) _out.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);
        }
    }

    internal static class Program
    {
        public static int Main()
        {
            var options = Options.FromEnvironment();
            Log.Open(Environment.GetEnvironmentVariable("TORRIRA_SQL_LOG"));
            Catalog.Install(options);

            var listeners = new[] { new TcpListener(IPAddress.Loopback, options.Port), new TcpListener(IPAddress.IPv6Loopback, options.Port) };
            int listening = 0;
            foreach (var l in listeners)
            {
                try { l.Start(); listening++; new Thread(() => Accept(l, options)) { IsBackground = true }.Start(); }
                catch (SocketException e) { Log.Write("cannot listen on " + l.LocalEndpoint + ": " + e.Message); }
            }
            if (listening == 0) return 1;
            if (options.Browser)
            {
                foreach (var address in new[] { IPAddress.Loopback, IPAddress.IPv6Loopback })
                {
                    try
                    {
                        var udp = new UdpClient(new IPEndPoint(address, 1434));
                        new Thread(() => Browser(udp, options)) { IsBackground = true }.Start();
                    }
                    catch (SocketException e) { Log.Write("no browser on " + address + ":1434: " + e.Message); }
                }
            }
            Log.Write("SQL Server stand-in listening on loopback port " + options.Port + ", instance " + options.Instance);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private static void Accept(TcpListener listener, Options options)
        {
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => new TdsSession(client, options).Run()) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Answers the SQL Browser's requests (SSRP): a unicast request for one instance (0x04)
        /// or for all (0x03), with the instance's TCP port.
        /// </summary>
        private static void Browser(UdpClient udp, Options options)
        {
            while (true)
            {
                IPEndPoint from = null;
                byte[] req;
                try { req = udp.Receive(ref from); } catch (SocketException) { continue; }
                if (req.Length == 0) continue;
                string asked = req[0] == 0x04 ? Encoding.ASCII.GetString(req, 1, req.Length - 1).TrimEnd('\0') : null;
                if (req[0] != 0x02 && req[0] != 0x03 && req[0] != 0x04) continue;
                if (asked != null && !asked.Equals(options.Instance, StringComparison.OrdinalIgnoreCase))
                {
                    Log.Write("browser: no instance " + asked);
                    continue;
                }
                string text = "ServerName;" + options.ServerName + ";InstanceName;" + options.Instance +
                    ";IsClustered;No;Version;9.00.5000.00;tcp;" + options.Port + ";;";
                byte[] body = Encoding.ASCII.GetBytes(text);
                var resp = new byte[3 + body.Length];
                resp[0] = 0x05; resp[1] = (byte)body.Length; resp[2] = (byte)(body.Length >> 8);
                Buffer.BlockCopy(body, 0, resp, 3, body.Length);
                udp.Send(resp, resp.Length, from);
            }
        }
    }
}
