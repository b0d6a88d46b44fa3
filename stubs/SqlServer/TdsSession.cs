// Part of the SQL Server stand-in (see Program.cs): one client connection speaking TDS 7.2.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>A parameter of an RPC call as the client sent it.</summary>
    internal sealed class RpcParam
    {
        public string Name;
        public bool Output;
        public TdsColumn Type;
        public object Value;
    }

    internal sealed class TdsSession
    {
        private const byte PktBatch = 0x01, PktRpc = 0x03, PktReply = 0x04, PktAttention = 0x06, PktTransaction = 0x0E,
            PktLogin7 = 0x10, PktSspi = 0x11, PktPrelogin = 0x12;

        private readonly Stream _stream;
        private readonly Options _options;
        private readonly string _client;
        private int _packetSize = 4096;
        private Backend _backend;
        private LoginInfo _pendingLogin;

        public TdsSession(TcpClient client, Options options)
        {
            client.NoDelay = true;
            _stream = client.GetStream();
            _options = options;
            _client = client.Client.RemoteEndPoint?.ToString();
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte type;
                    byte[] msg = ReadMessage(out type, out byte status);
                    if (msg == null) break;
                    // a pooled connection taken again (RESETCONNECTION): back to the login's state
                    if ((status & 0x18) != 0) _backend?.Reset();
                    Handle(type, msg);
                }
            }
            catch (IOException) { }
            catch (Exception e) { Log.Write("session " + _client + " ended: " + e); }
            finally
            {
                _backend?.Dispose();
                _stream.Dispose();
            }
        }

        private byte[] ReadMessage(out byte type, out byte status)
        {
            type = 0;
            status = 0;
            bool first = true;
            var body = new MemoryStream();
            var header = new byte[8];
            while (true)
            {
                if (!ReadFull(header, 8)) return null;
                type = header[0];
                if (first) { status = header[1]; first = false; }
                int len = (header[2] << 8) | header[3];
                var data = new byte[len - 8];
                if (!ReadFull(data, data.Length)) return null;
                body.Write(data, 0, data.Length);
                if ((header[1] & 0x01) != 0) return body.ToArray();
            }
        }

        private bool ReadFull(byte[] buf, int count)
        {
            int got = 0;
            while (got < count)
            {
                int n = _stream.Read(buf, got, count - got);
                if (n <= 0) return false;
                got += n;
            }
            return true;
        }

        private void Send(byte type, byte[] data)
        {
            int max = _packetSize - 8, offset = 0, id = 1;
            do
            {
                int n = Math.Min(max, data.Length - offset);
                bool last = offset + n >= data.Length;
                var pkt = new byte[n + 8];
                pkt[0] = type; pkt[1] = (byte)(last ? 1 : 0);
                pkt[2] = (byte)((n + 8) >> 8); pkt[3] = (byte)(n + 8);
                pkt[6] = (byte)id++;
                Buffer.BlockCopy(data, offset, pkt, 8, n);
                _stream.Write(pkt, 0, pkt.Length);
                offset += n;
            } while (offset < data.Length);
            _stream.Flush();
        }

        private void Handle(byte type, byte[] msg)
        {
            switch (type)
            {
                case PktPrelogin: Prelogin(); break;
                case PktLogin7: Login7(msg); break;
                case PktSspi: SspiContinue(msg); break;
                case PktBatch: Batch(msg); break;
                case PktRpc: Rpc(msg); break;
                case PktTransaction: Transaction(msg); break;
                case PktAttention:
                    var w = new TdsWriter(); w.Done(TdsWriter.DoneAttn, 0); Send(PktReply, w.ToArray()); break;
                default:
                    Log.Write("unknown packet type 0x" + type.ToString("X2") + " from " + _client);
                    break;
            }
        }

        /// <summary>
        /// The client's PRELOGIN options are never read, so every client gets the same reply, while
        /// SQL Server builds its reply from what the client sent, for instance settling encryption
        /// from both sides' settings.
        /// </summary>
        private void Prelogin()
        {
            // options: VERSION, ENCRYPTION (not supported: the stream stays plain), INSTOPT, THREADID, MARS
            var opts = new List<(byte, byte[])>
            {
                (0, new byte[] { 9, 0, 0x13, 0x88, 0, 0 }),
                (1, new byte[] { 2 }),
                (2, new byte[] { 0 }),
                (3, new byte[0]),
                (4, new byte[] { 0 }),
            };
            var w = new TdsWriter();
            int offset = opts.Count * 5 + 1;
            foreach (var (tok, data) in opts)
            {
                w.Byte(tok); w.Byte((byte)(offset >> 8)); w.Byte((byte)offset); w.Byte((byte)(data.Length >> 8)); w.Byte((byte)data.Length);
                offset += data.Length;
            }
            w.Byte(0xFF);
            foreach (var (_, data) in opts) w.Bytes(data);
            Send(PktReply, w.ToArray());
        }

        private sealed class LoginInfo
        {
            public string User, Password, Database, Host, App;
            public bool Integrated;
            public int PacketSize;
        }

        private static string LoginString(byte[] m, int at)
        {
            int off = BitConverter.ToUInt16(m, at), len = BitConverter.ToUInt16(m, at + 2);
            return len == 0 ? "" : Encoding.Unicode.GetString(m, off, len * 2);
        }

        private void Login7(byte[] m)
        {
            var li = new LoginInfo
            {
                PacketSize = BitConverter.ToInt32(m, 8),
                Integrated = (m[25] & 0x80) != 0,
                Host = LoginString(m, 36),
                User = LoginString(m, 40),
                App = LoginString(m, 48),
                Database = LoginString(m, 68),
            };
            int pwOff = BitConverter.ToUInt16(m, 44), pwLen = BitConverter.ToUInt16(m, 46) * 2;
            var pw = new byte[pwLen];
            for (int i = 0; i < pwLen; i++)
            {
                int b = m[pwOff + i] ^ 0xA5;
                pw[i] = (byte)(((b << 4) | (b >> 4)) & 0xFF);
            }
            li.Password = Encoding.Unicode.GetString(pw);
            int sspiOff = BitConverter.ToUInt16(m, 78), sspiLen = BitConverter.ToUInt16(m, 80);
            if (sspiLen == 0xFFFF && m.Length >= 94) sspiLen = BitConverter.ToInt32(m, 90);
            if (li.PacketSize >= 512 && li.PacketSize <= 32767) _packetSize = li.PacketSize;

            if (li.Integrated && sspiLen > 0)
            {
                // Integrated security: answer the client's NTLM negotiate with a challenge; the
                // stand-in accepts whatever authenticate message follows.
                var token = new byte[sspiLen];
                Buffer.BlockCopy(m, sspiOff, token, 0, sspiLen);
                var challenge = Ntlm.Challenge(token);
                if (challenge != null) challenge = Ntlm.Reply(token, challenge);
                if (challenge != null)
                {
                    _pendingLogin = li;
                    var w = new TdsWriter();
                    w.Byte(0xED); w.UShort(challenge.Length); w.Bytes(challenge);
                    Send(PktReply, w.ToArray());
                    return;
                }
                Log.Write("integrated login with an SSPI token that is not NTLM (" + sspiLen + " bytes); accepted");
            }
            FinishLogin(li);
        }

        private void SspiContinue(byte[] m)
        {
            var li = _pendingLogin;
            _pendingLogin = null;
            if (li == null) { Log.Write("SSPI packet without a pending login"); return; }
            string user = Ntlm.UserOf(m);
            if (!string.IsNullOrEmpty(user)) li.User = user;
            FinishLogin(li);
        }

        private void FinishLogin(LoginInfo li)
        {
            var w = new TdsWriter();
            // With no database named in the login, this stub always opens master, while SQL Server
            // opens the default database set for that login.
            string db = string.IsNullOrEmpty(li.Database) ? "master" : li.Database;
            try
            {
                _backend = new Backend(_options, li.Integrated ? null : li.User, li.Integrated ? null : li.Password, db);
            }
            catch (LoginFailedException e)
            {
                w.Message(true, e.Number, 1, 14, e.Message, _options.ServerName, 1);
                w.Done(TdsWriter.DoneError, 0);
                Send(PktReply, w.ToArray());
                return;
            }
            Log.Write("login " + (li.Integrated ? "(integrated) " + li.User : li.User) + " to " + db + " from " + _client + " app '" + li.App + "'");
            w.EnvChange(1, _backend.Database, "master");
            w.Message(false, 5701, 2, 0, "Changed database context to '" + _backend.Database + "'.", _options.ServerName, 1);
            w.EnvChangeBytes(7, TdsWriter.Collation, new byte[0]);
            w.EnvChange(2, "us_english", "");
            w.Message(false, 5703, 1, 0, "Changed language setting to us_english.", _options.ServerName, 1);
            w.LoginAck("Microsoft SQL Server", 9, 0, 5000);
            w.EnvChange(4, _packetSize.ToString(), "4096");
            w.Done(0, 0);
            Send(PktReply, w.ToArray());
        }

        private static int SkipAllHeaders(byte[] m)
        {
            // TDS 7.2+: ALL_HEADERS (total length includes itself)
            if (m.Length >= 4)
            {
                int total = BitConverter.ToInt32(m, 0);
                if (total >= 4 && total <= m.Length) return total;
            }
            return 0;
        }

        private void Batch(byte[] m)
        {
            int off = SkipAllHeaders(m);
            string sql = Encoding.Unicode.GetString(m, off, m.Length - off);
            var w = new TdsWriter();
            if (_backend == null) { NotLoggedIn(w); return; }
            _backend.ExecuteBatch(sql, null, w);
            Send(PktReply, w.ToArray());
        }

        private void NotLoggedIn(TdsWriter w)
        {
            w.Message(true, 18456, 1, 14, "Login failed: the connection has not logged in.", _options.ServerName, 1);
            w.Done(TdsWriter.DoneError, 0);
            Send(PktReply, w.ToArray());
        }

        private static readonly Dictionary<int, string> ProcIds = new Dictionary<int, string>
        {
            { 1, "sp_cursor" }, { 2, "sp_cursoropen" }, { 10, "sp_executesql" }, { 11, "sp_prepare" },
            { 12, "sp_execute" }, { 13, "sp_prepexec" }, { 15, "sp_unprepare" },
        };

        private void Rpc(byte[] m)
        {
            var w = new TdsWriter();
            if (_backend == null) { NotLoggedIn(w); return; }
            int p = SkipAllHeaders(m);
            while (p < m.Length)
            {
                string proc;
                int nameLen = BitConverter.ToUInt16(m, p); p += 2;
                if (nameLen == 0xFFFF)
                {
                    int id = BitConverter.ToUInt16(m, p); p += 2;
                    proc = ProcIds.TryGetValue(id, out var n) ? n : "proc#" + id;
                }
                else
                {
                    proc = Encoding.Unicode.GetString(m, p, nameLen * 2); p += nameLen * 2;
                }
                p += 2; // option flags
                var pars = new List<RpcParam>();
                while (p < m.Length && m[p] != 0x80 && m[p] != 0xFF && m[p] != 0xFE)
                    pars.Add(TdsReader.ReadParam(m, ref p));
                bool more = p < m.Length;
                if (more) p++;
                _backend.ExecuteRpc(proc, pars, w, more);
            }
            Send(PktReply, w.ToArray());
        }

        private void Transaction(byte[] m)
        {
            var w = new TdsWriter();
            if (_backend == null) { NotLoggedIn(w); return; }
            int p = SkipAllHeaders(m);
            int request = BitConverter.ToUInt16(m, p);
            _backend.TransactionRequest(request, w);
            Send(PktReply, w.ToArray());
        }
    }

    /// <summary>Reads RPC parameter values.</summary>
    internal static class TdsReader
    {
        public static RpcParam ReadParam(byte[] m, ref int p)
        {
            var rp = new RpcParam();
            int nlen = m[p++];
            rp.Name = Encoding.Unicode.GetString(m, p, nlen * 2); p += nlen * 2;
            rp.Output = (m[p++] & 0x01) != 0;
            var c = new TdsColumn { Type = m[p++] };
            rp.Type = c;
            switch (c.Type)
            {
                case TdsType.IntN: case TdsType.BitN: case TdsType.FltN: case TdsType.Guid: case TdsType.DateTimeN: case TdsType.MoneyN:
                case TdsType.DateTime2N: case TdsType.TimeN: case TdsType.DateTimeOffsetN:
                    c.Length = m[p++];
                    if (c.Type == TdsType.DateTime2N || c.Type == TdsType.TimeN || c.Type == TdsType.DateTimeOffsetN) { c.Scale = (byte)c.Length; }
                    break;
                case TdsType.DateN: break;
                case TdsType.Int1: c.Length = 1; break;
                case TdsType.Int2: c.Length = 2; break;
                case TdsType.Int4: c.Length = 4; break;
                case TdsType.Int8: c.Length = 8; break;
                case TdsType.Bit: c.Length = 1; break;
                case TdsType.Flt8: c.Length = 8; break;
                case TdsType.DateTime: c.Length = 8; break;
                case TdsType.NumericN: case TdsType.DecimalN:
                    c.Length = m[p++]; c.Precision = m[p++]; c.Scale = m[p++]; break;
                case TdsType.NVarChar: case TdsType.NChar: case TdsType.BigVarChar: case TdsType.BigChar:
                    // The five collation bytes of a character type are skipped, and ReadValue
                    // decodes varchar and char data as Latin1 whatever code page that collation
                    // names, while SQL Server converts the bytes by the collation.
                    c.Length = BitConverter.ToUInt16(m, p); p += 2 + 5; break;
                case TdsType.BigVarBinary: case TdsType.BigBinary:
                    c.Length = BitConverter.ToUInt16(m, p); p += 2; break;
                case TdsType.NText: case TdsType.Text:
                    c.Length = BitConverter.ToInt32(m, p); p += 4 + 5; break;
                case TdsType.Image:
                    c.Length = BitConverter.ToInt32(m, p); p += 4; break;
                case TdsType.Xml:
                    if (m[p++] != 0) { p += 1 + m[p] * 2; p += 1 + m[p] * 2; p += 2 + BitConverter.ToUInt16(m, p) * 2; }
                    break;
                default:
                    throw new NotSupportedException("parameter type 0x" + c.Type.ToString("X2"));
            }
            rp.Value = ReadValue(m, ref p, c);
            return rp;
        }

        private static object ReadValue(byte[] m, ref int p, TdsColumn c)
        {
            switch (c.Type)
            {
                case TdsType.Int1: return (object)m[p++];
                case TdsType.Int2: { var v = BitConverter.ToInt16(m, p); p += 2; return v; }
                case TdsType.Int4: { var v = BitConverter.ToInt32(m, p); p += 4; return v; }
                case TdsType.Int8: { var v = BitConverter.ToInt64(m, p); p += 8; return v; }
                case TdsType.Bit: return m[p++] != 0;
                case TdsType.Flt8: { var v = BitConverter.ToDouble(m, p); p += 8; return v; }
                case TdsType.DateTime: return ReadDateTime(m, ref p);
            }
            if (c.Type == TdsType.Xml || ((c.Type == TdsType.NVarChar || c.Type == TdsType.BigVarChar || c.Type == TdsType.BigVarBinary) && c.Length == 0xFFFF))
            {
                long total = BitConverter.ToInt64(m, p); p += 8;
                if (total == -1) return DBNull.Value;
                var ms = new MemoryStream();
                while (true)
                {
                    int chunk = BitConverter.ToInt32(m, p); p += 4;
                    if (chunk == 0) break;
                    ms.Write(m, p, chunk); p += chunk;
                }
                var data = ms.ToArray();
                if (c.Type == TdsType.BigVarBinary) return data;
                if (c.Type == TdsType.BigVarChar) return Encoding.Latin1.GetString(data);
                return Encoding.Unicode.GetString(data);
            }
            switch (c.Type)
            {
                case TdsType.NVarChar: case TdsType.NChar: case TdsType.BigVarChar: case TdsType.BigChar:
                case TdsType.BigVarBinary: case TdsType.BigBinary:
                {
                    int len = BitConverter.ToUInt16(m, p); p += 2;
                    if (len == 0xFFFF) return DBNull.Value;
                    var data = new byte[len]; Buffer.BlockCopy(m, p, data, 0, len); p += len;
                    if (c.Type == TdsType.NVarChar || c.Type == TdsType.NChar) return Encoding.Unicode.GetString(data);
                    if (c.Type == TdsType.BigVarChar || c.Type == TdsType.BigChar) return Encoding.Latin1.GetString(data);
                    return data;
                }
                case TdsType.NText: case TdsType.Text: case TdsType.Image:
                {
                    int tp = m[p++];
                    if (tp == 0) return DBNull.Value;
                    p += tp + 8; // text pointer and timestamp
                    int len = BitConverter.ToInt32(m, p); p += 4;
                    var data = new byte[len]; Buffer.BlockCopy(m, p, data, 0, len); p += len;
                    if (c.Type == TdsType.NText) return Encoding.Unicode.GetString(data);
                    if (c.Type == TdsType.Text) return Encoding.Latin1.GetString(data);
                    return data;
                }
            }
            int n = m[p++];
            if (n == 0 && c.Type != TdsType.DateN) return DBNull.Value;
            int start = p;
            p += n;
            switch (c.Type)
            {
                case TdsType.IntN:
                    return n switch { 1 => (object)m[start], 2 => BitConverter.ToInt16(m, start), 4 => BitConverter.ToInt32(m, start), _ => BitConverter.ToInt64(m, start) };
                case TdsType.BitN: return m[start] != 0;
                case TdsType.FltN: return n == 4 ? (object)BitConverter.ToSingle(m, start) : BitConverter.ToDouble(m, start);
                case TdsType.Guid: { var g = new byte[16]; Buffer.BlockCopy(m, start, g, 0, 16); return new Guid(g); }
                case TdsType.DateTimeN:
                    if (n == 4)
                        return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(m, start)).AddMinutes(BitConverter.ToUInt16(m, start + 2));
                    int q = start; return ReadDateTime(m, ref q);
                case TdsType.MoneyN:
                    if (n == 4) return BitConverter.ToInt32(m, start) / 10000m;
                    return ((long)BitConverter.ToInt32(m, start) << 32 | BitConverter.ToUInt32(m, start + 4)) / 10000m;
                case TdsType.NumericN: case TdsType.DecimalN:
                {
                    bool positive = m[start] == 1;
                    var parts = new int[4];
                    // At most twelve bytes of the magnitude are read, so a 17-byte numeric beyond
                    // the 96-bit range of decimal loses its high bytes, while SQL Server keeps all
                    // 38 digits.
                    for (int i = 0; i < 3 && 1 + i * 4 < n; i++) parts[i] = BitConverter.ToInt32(m, start + 1 + i * 4);
                    return new decimal(parts[0], parts[1], parts[2], !positive, c.Scale);
                }
                case TdsType.DateN: return n == 0 ? DBNull.Value : (object)new DateTime(1, 1, 1).AddDays(m[start] | m[start + 1] << 8 | m[start + 2] << 16);
                case TdsType.DateTime2N:
                {
                    int tl = n - 3; long ticks = 0;
                    for (int i = tl - 1; i >= 0; i--) ticks = (ticks << 8) | m[start + i];
                    for (int i = c.Scale; i < 7; i++) ticks *= 10;
                    int days = m[start + tl] | m[start + tl + 1] << 8 | m[start + tl + 2] << 16;
                    return new DateTime(1, 1, 1).AddDays(days).AddTicks(ticks);
                }
                case TdsType.TimeN:
                {
                    long ticks = 0;
                    for (int i = n - 1; i >= 0; i--) ticks = (ticks << 8) | m[start + i];
                    for (int i = c.Scale; i < 7; i++) ticks *= 10;
                    return new TimeSpan(ticks);
                }
            }
            throw new NotSupportedException("parameter type 0x" + c.Type.ToString("X2"));
        }

        private static DateTime ReadDateTime(byte[] m, ref int p)
        {
            int days = BitConverter.ToInt32(m, p); uint ticks = BitConverter.ToUInt32(m, p + 4); p += 8;
            return new DateTime(1900, 1, 1).AddDays(days).AddTicks((long)Math.Round(ticks * (TimeSpan.TicksPerSecond / 300.0)));
        }
    }
}
