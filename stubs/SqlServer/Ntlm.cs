// Part of the SQL Server stand-in (see Program.cs): the server side of an NTLM exchange for
// integrated security. The stand-in accepts every Windows login, so it only builds the challenge
// the client needs to go on and reads the user name from the answer; it verifies nothing.
using System;
using System.Security.Cryptography;
using System.Text;

namespace SqlServerStandIn
{
    internal static class Ntlm
    {
        private static readonly byte[] Signature = Encoding.ASCII.GetBytes("NTLMSSP\0");

        /// <summary>Finds the NTLM message in a token (raw, or wrapped in SPNEGO).</summary>
        private static int Find(byte[] token)
        {
            for (int i = 0; i + Signature.Length <= token.Length; i++)
            {
                int j = 0;
                while (j < Signature.Length && token[i + j] == Signature[j]) j++;
                if (j == Signature.Length) return i;
            }
            return -1;
        }

        /// <summary>Returns the CHALLENGE message that answers a NEGOTIATE message, or null.</summary>
        public static byte[] Challenge(byte[] token)
        {
            int at = Find(token);
            if (at < 0 || BitConverter.ToInt32(token, at + 8) != 1) return null;
            uint clientFlags = BitConverter.ToUInt32(token, at + 12);
            byte[] target = Encoding.Unicode.GetBytes(Environment.MachineName.ToUpperInvariant());
            // target info: NetBIOS domain (2), NetBIOS computer (1), end (0)
            var info = new System.IO.MemoryStream();
            void Av(int id, byte[] v) { info.Write(BitConverter.GetBytes((ushort)id)); info.Write(BitConverter.GetBytes((ushort)v.Length)); info.Write(v); }
            Av(2, target); Av(1, target); Av(7, BitConverter.GetBytes(DateTime.UtcNow.ToFileTimeUtc())); Av(0, new byte[0]);
            byte[] infoBytes = info.ToArray();
            // unicode, request target, NTLM, always sign, target type domain, extended session
            // security, target info, version; plus 128/56-bit and key exchange when asked for
            uint flags = 0x00000001 | 0x00000004 | 0x00000200 | 0x00008000 | 0x00010000 | 0x00080000 | 0x00800000 | 0x02000000
                | (clientFlags & (0x20000000u | 0x80000000u | 0x40000000u | 0x00000010u | 0x00000020u));
            int headerLen = 56;
            var msg = new byte[headerLen + target.Length + infoBytes.Length];
            System.Buffer.BlockCopy(Signature, 0, msg, 0, 8);
            BitConverter.GetBytes(2).CopyTo(msg, 8);
            SecBuffer(msg, 12, target.Length, headerLen);
            BitConverter.GetBytes(flags).CopyTo(msg, 20);
            RandomNumberGenerator.Fill(new Span<byte>(msg, 24, 8));
            SecBuffer(msg, 40, infoBytes.Length, headerLen + target.Length);
            msg[48] = 6; msg[49] = 1; msg[50] = 0xB1; msg[51] = 0x1D; msg[55] = 15; // version 6.1.7601, NTLM rev 15
            System.Buffer.BlockCopy(target, 0, msg, headerLen, target.Length);
            System.Buffer.BlockCopy(infoBytes, 0, msg, headerLen + target.Length, infoBytes.Length);
            return msg;
        }

        /// <summary>Wraps the challenge in an SPNEGO negTokenResp when the client spoke SPNEGO.</summary>
        public static byte[] Reply(byte[] clientToken, byte[] ntlm)
        {
            if (clientToken.Length == 0 || clientToken[0] != 0x60) return ntlm;
            byte[] ntlmOid = { 0x06, 0x0A, 0x2B, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x02, 0x02, 0x0A };
            var seq = Concat(Der(0xA0, new byte[] { 0x0A, 0x01, 0x01 }), Der(0xA1, ntlmOid), Der(0xA2, Der(0x04, ntlm)));
            return Der(0xA1, Der(0x30, seq));
        }

        private static byte[] Concat(params byte[][] parts)
        {
            var ms = new System.IO.MemoryStream();
            foreach (var p in parts) ms.Write(p);
            return ms.ToArray();
        }

        private static byte[] Der(byte tag, byte[] content)
        {
            byte[] len = content.Length < 0x80 ? new[] { (byte)content.Length }
                : content.Length < 0x100 ? new byte[] { 0x81, (byte)content.Length }
                : new byte[] { 0x82, (byte)(content.Length >> 8), (byte)content.Length };
            return Concat(new[] { tag }, len, content);
        }

        private static void SecBuffer(byte[] msg, int at, int len, int offset)
        {
            BitConverter.GetBytes((ushort)len).CopyTo(msg, at);
            BitConverter.GetBytes((ushort)len).CopyTo(msg, at + 2);
            BitConverter.GetBytes(offset).CopyTo(msg, at + 4);
        }

        /// <summary>Reads DOMAIN\user from an AUTHENTICATE message, or null.</summary>
        public static string UserOf(byte[] token)
        {
            int at = Find(token);
            if (at < 0 || BitConverter.ToInt32(token, at + 8) != 3) return null;
            string Field(int pos)
            {
                int len = BitConverter.ToUInt16(token, at + pos), off = BitConverter.ToInt32(token, at + pos + 4);
                return len == 0 ? "" : Encoding.Unicode.GetString(token, at + off, len);
            }
            string domain = Field(28), user = Field(36);
            return domain.Length > 0 ? domain + "\\" + user : user;
        }
    }
}
