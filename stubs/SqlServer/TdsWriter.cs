// Part of the SQL Server stand-in (see Program.cs): builds the TDS token stream of a reply.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>One column of a result set, with the TDS type it is sent as.</summary>
    internal sealed class TdsColumn
    {
        public string Name;
        public byte Type;       // TDS type byte
        public int Length;      // max length (bytes) for variable types, or fixed length
        public byte Precision;
        public byte Scale;
        public bool Plp => (Type == TdsType.NVarChar || Type == TdsType.BigVarBinary) && Length == 0xFFFF || Type == TdsType.Xml;
    }

    internal static class TdsType
    {
        public const byte IntN = 0x26, BitN = 0x68, FltN = 0x6D, Guid = 0x24, DateTimeN = 0x6F, NumericN = 0x6C,
            DecimalN = 0x6A, MoneyN = 0x6E, NVarChar = 0xE7, NChar = 0xEF, BigVarChar = 0xA7, BigChar = 0xAF,
            BigVarBinary = 0xA5, BigBinary = 0xAD, Xml = 0xF1, NText = 0x63, Text = 0x23, Image = 0x22,
            Int1 = 0x30, Int2 = 0x34, Int4 = 0x38, Int8 = 0x7F, Bit = 0x32, Flt8 = 0x3E, Flt4 = 0x3B, DateTime = 0x3D,
            DateN = 0x28, TimeN = 0x29, DateTime2N = 0x2A, DateTimeOffsetN = 0x2B, Variant = 0x62, Money = 0x3C;
    }

    /// <summary>Writes tokens into a buffer that is then cut into packets.</summary>
    internal sealed class TdsWriter
    {
        // Latin1_General_CI_AS, LCID 1033: the collation SQL Server setups default to.
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly MemoryStream _ms = new MemoryStream();

        public int Length => (int)_ms.Length;
        public byte[] ToArray() => _ms.ToArray();
        public void Clear() => _ms.SetLength(0);

        public void Byte(byte b) => _ms.WriteByte(b);
        public void Bytes(byte[] b) => _ms.Write(b, 0, b.Length);
        public void UShort(int v) { Byte((byte)v); Byte((byte)(v >> 8)); }
        public void Int(int v) { Bytes(BitConverter.GetBytes(v)); }
        public void Long(long v) { Bytes(BitConverter.GetBytes(v)); }
        public void BVarChar(string s) { s ??= ""; Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void USVarChar(string s) { s ??= ""; UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        /// <summary>Writes a token whose body starts with a 2-byte length.</summary>
        private void Sized(byte token, Action<TdsWriter> body)
        {
            var inner = new TdsWriter();
            body(inner);
            Byte(token);
            UShort(inner.Length);
            Bytes(inner.ToArray());
        }

        public void EnvChange(byte type, string newValue, string oldValue) => Sized(0xE3, w => { w.Byte(type); w.BVarChar(newValue); w.BVarChar(oldValue); });

        public void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue) => Sized(0xE3, w =>
        {
            w.Byte(type);
            w.Byte((byte)newValue.Length); w.Bytes(newValue);
            w.Byte((byte)oldValue.Length); w.Bytes(oldValue);
        });

        public void LoginAck(string progName, byte major, byte minor, int build) => Sized(0xAD, w =>
        {
            w.Byte(1); // SQL interface
            // TDS 7.3: Mono's client then takes derived parameter types from MANAGED_DATA_TYPE
            // (its OLE DB type mapping is empty). The version it reports (9.00) keeps GetSchema on
            // the SQL Server 2005 metadata queries.
            w.Bytes(new byte[] { 0x73, 0x0B, 0x00, 0x03 });
            w.BVarChar(progName);
            w.Byte(major); w.Byte(minor); w.Byte((byte)(build >> 8)); w.Byte((byte)build);
        });

        public void Message(bool error, int number, byte state, byte severity, string text, string server, int line) => Sized(error ? (byte)0xAA : (byte)0xAB, w =>
        {
            w.Int(number); w.Byte(state); w.Byte(severity);
            w.USVarChar(text); w.BVarChar(server); w.BVarChar(""); w.Int(line);
        });

        public const int DoneMore = 0x1, DoneError = 0x2, DoneCount = 0x10, DoneAttn = 0x20;

        public void Done(int status, long count, byte token = 0xFD, int curCmd = 0xC1)
        {
            Byte(token); UShort(status); UShort(curCmd); Long(count);
        }

        public void ReturnStatus(int value) { Byte(0x79); Int(value); }

        public void TypeInfo(TdsColumn c)
        {
            Byte(c.Type);
            switch (c.Type)
            {
                case TdsType.IntN: case TdsType.BitN: case TdsType.FltN: case TdsType.Guid: case TdsType.DateTimeN: case TdsType.MoneyN:
                    Byte((byte)c.Length); break;
                case TdsType.NumericN: case TdsType.DecimalN:
                    Byte(17); Byte(c.Precision); Byte(c.Scale); break;
                case TdsType.NVarChar:
                    UShort(c.Length); Bytes(Collation); break;
                case TdsType.BigVarBinary:
                    UShort(c.Length); break;
                case TdsType.Xml:
                    Byte(0); break;
                // Only the types in the cases above are described. A column of any other type,
                // such as Int4 or NChar, throws here, while SQL Server sends such columns.
                default:
                    throw new InvalidOperationException("type " + c.Type);
            }
        }

        public void ColMetaData(IList<TdsColumn> cols)
        {
            Byte(0x81);
            UShort(cols.Count);
            foreach (var c in cols)
            {
                Int(0);          // user type
                // Every column is flagged nullable, unlike SQL Server, which sets the flag from
                // each column's own nullability.
                UShort(0x0001 | 0x0008); // nullable, updatable unknown
                TypeInfo(c);
                BVarChar(c.Name);
            }
        }

        public void Row(IList<TdsColumn> cols, object[] values)
        {
            Byte(0xD1);
            for (int i = 0; i < cols.Count; i++) Value(cols[i], values[i]);
        }

        public void ReturnValue(int ordinal, string name, TdsColumn c, object value)
        {
            Byte(0xAC); UShort(ordinal); BVarChar(name); Byte(1); Int(0); UShort(0x0001); TypeInfo(c); Value(c, value);
        }

        public void Value(TdsColumn c, object v)
        {
            bool isNull = v == null || v is DBNull;
            switch (c.Type)
            {
                case TdsType.IntN:
                    if (isNull) { Byte(0); break; }
                    Byte((byte)c.Length);
                    long l = Convert.ToInt64(v);
                    if (c.Length == 1) Byte((byte)l); else if (c.Length == 2) UShort((int)l); else if (c.Length == 4) Int((int)l); else Long(l);
                    break;
                case TdsType.BitN:
                    if (isNull) { Byte(0); break; }
                    Byte(1); Byte(Convert.ToBoolean(v) ? (byte)1 : (byte)0); break;
                case TdsType.FltN:
                    if (isNull) { Byte(0); break; }
                    if (c.Length == 4) { Byte(4); Bytes(BitConverter.GetBytes(Convert.ToSingle(v))); }
                    else { Byte(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); }
                    break;
                case TdsType.Guid:
                    if (isNull) { Byte(0); break; }
                    Byte(16); Bytes(((Guid)v).ToByteArray()); break;
                case TdsType.DateTimeN:
                    if (isNull) { Byte(0); break; }
                    Byte(8);
                    DateTime d = v is DateTimeOffset dto ? dto.UtcDateTime : (DateTime)v;
                    if (d < new DateTime(1753, 1, 1)) d = new DateTime(1753, 1, 1);
                    var span = d - new DateTime(1900, 1, 1);
                    int days = (int)Math.Floor(span.TotalDays);
                    var rest = d - new DateTime(1900, 1, 1).AddDays(days);
                    Int(days);
                    Int((int)Math.Round(rest.Ticks * 300.0 / TimeSpan.TicksPerSecond));
                    break;
                case TdsType.NumericN:
                    if (isNull) { Byte(0); break; }
                    decimal m = Convert.ToDecimal(v);
                    m = Math.Round(m, c.Scale);
                    // scale the value so that its integer carries exactly c.Scale digits
                    decimal scaled = decimal.Truncate(Math.Abs(m) * Pow10(c.Scale));
                    var sb = decimal.GetBits(scaled);
                    Byte(17); Byte(m < 0 ? (byte)0 : (byte)1);
                    Int(sb[0]); Int(sb[1]); Int(sb[2]); Int(0);
                    break;
                case TdsType.NVarChar:
                    if (c.Plp) { Plp(isNull ? null : Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture))); break; }
                    if (isNull) { UShort(0xFFFF); break; }
                    var sbytes = Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                    UShort(sbytes.Length); Bytes(sbytes); break;
                case TdsType.BigVarBinary:
                    if (c.Plp) { Plp(isNull ? null : (byte[])v); break; }
                    if (isNull) { UShort(0xFFFF); break; }
                    UShort(((byte[])v).Length); Bytes((byte[])v); break;
                case TdsType.Xml:
                    // SQL Server sends xml as UTF-16 text, without declaration
                    Plp(isNull ? null : Encoding.Unicode.GetBytes(Convert.ToString(v))); break;
                default:
                    throw new InvalidOperationException("type " + c.Type);
            }
        }

        private static decimal Pow10(int n) { decimal r = 1; for (int i = 0; i < n; i++) r *= 10; return r; }

        private void Plp(byte[] data)
        {
            if (data == null) { Long(-1); return; }
            Long(data.Length);
            if (data.Length > 0) { Int(data.Length); Bytes(data); }
            Int(0);
        }
    }
}
