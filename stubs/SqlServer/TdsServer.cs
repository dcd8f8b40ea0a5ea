// Stand-in for Microsoft SQL Server written for this project: the TDS side (packets, login, batches,
// sp_executesql RPCs, transaction requests). The SQL itself goes to Session (SQLite).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>
    /// Serwer TDS nasłuchujący wyłącznie na 127.0.0.1
    /// </summary>
    public class TdsServer : IDisposable
    {
        const int PacketSize = 4096;
        readonly Catalog catalog;
        TcpListener listener;

        public TdsServer(Catalog catalog)
        {
            this.catalog = catalog;
        }

        /// <summary>
        /// Start nasłuchu; port 0 wybiera wolny port. Zwraca port, na którym serwer słucha.
        /// </summary>
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Dispose()
        {
            listener?.Stop();
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            using (var session = new Session(catalog))
            {
                try
                {
                    byte[] msg;
                    while ((msg = ReadMessage(stream, out byte type, out byte status)) != null)
                    {
                        var w = new TokenWriter();
                        try
                        {
                            if ((status & 0x08) != 0) session.Reset();
                            switch (type)
                            {
                                case 0x12: Prelogin(w); break;
                                case 0x10: if (!Login(msg, session, w)) { Send(stream, w); return; } break;
                                case 0x01: session.Execute(Encoding.Unicode.GetString(msg, SkipHeaders(msg), msg.Length - SkipHeaders(msg)), null, w, false); break;
                                case 0x03: Rpc(msg, session, w); break;
                                case 0x0E: Transaction(msg, session, w); break;
                                // An attention gets only a DONE with the attention bit; each
                                // request here runs to completion before the next message is read,
                                // so nothing is cancelled, whereas SQL Server stops the running
                                // batch.
                                case 0x06: w.Done(0xFD, 0x20, 0, 0); break;
                                default: throw new NotSupportedException("TDS message type " + type);
                            }
                        }
                        catch (Exception e) when (!(e is IOException))
                        {
                            // Nieobsługiwana postać żądania: błąd dla klienta zamiast końca serwera
                            w = new TokenWriter();
                            w.Error(e.Message);
                            w.Done(0xFD, 0x02, 0, 0);
                        }
                        Send(stream, w);
                    }
                }
                catch (IOException) { }
            }
        }

        static byte[] ReadMessage(Stream s, out byte type, out byte status)
        {
            var body = new MemoryStream();
            byte[] header = new byte[8];
            type = status = 0;
            bool first = true;
            while (true)
            {
                if (!ReadExactly(s, header, 8)) return null;
                if (first) { type = header[0]; status = header[1]; first = false; }
                byte[] part = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadExactly(s, part, part.Length)) return null;
                body.Write(part, 0, part.Length);
                if ((header[1] & 0x01) != 0) return body.ToArray();
            }
        }

        static bool ReadExactly(Stream s, byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = s.Read(buffer, read, count - read);
                if (n == 0) return false;
                read += n;
            }
            return true;
        }

        /// <summary>
        /// Odpowiedź dzielona na pakiety typu 4; ostatni ma bit EOM
        /// </summary>
        static void Send(Stream s, TokenWriter w)
        {
            byte[] data = w.ToArray();
            int offset = 0;
            byte id = 1;
            do
            {
                int len = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + len == data.Length;
                byte[] packet = new byte[len + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((len + 8) >> 8);
                packet[3] = (byte)(len + 8);
                packet[5] = 0x34;
                packet[6] = id++;
                Buffer.BlockCopy(data, offset, packet, 8, len);
                s.Write(packet, 0, packet.Length);
                offset += len;
            } while (offset < data.Length);
        }

        static int SkipHeaders(byte[] msg)
        {
            return BitConverter.ToInt32(msg, 0);
        }

        /// <summary>
        /// PRELOGIN: wersja, brak szyfrowania (0x02), bez MARS
        /// </summary>
        static void Prelogin(TokenWriter w)
        {
            byte[] data = { 15, 0, 0x07, 0xD0, 0, 0, 0x02, 0x00, 0x00 };
            int[][] options = { new[] { 0, 0, 6 }, new[] { 1, 6, 1 }, new[] { 2, 7, 1 }, new[] { 4, 8, 1 } };
            int start = options.Length * 5 + 1;
            foreach (int[] o in options)
            {
                w.Byte((byte)o[0]);
                w.Byte((byte)((start + o[1]) >> 8)); w.Byte((byte)(start + o[1]));
                w.Byte(0); w.Byte((byte)o[2]);
            }
            w.Byte(0xFF);
            w.Bytes(data);
        }

        /// <summary>
        /// LOGIN7: każdy login i hasło są przyjmowane; baza z LOGIN7 (pusta = master)
        /// </summary>
        bool Login(byte[] msg, Session session, TokenWriter w)
        {
            int offset = BitConverter.ToUInt16(msg, 68), chars = BitConverter.ToUInt16(msg, 70);
            // The database named in LOGIN7 must already exist; an empty name means master here,
            // whereas SQL Server then uses the login's default database.
            string db = chars == 0 ? "master" : Encoding.Unicode.GetString(msg, offset, chars * 2);
            try
            {
                session.Open(db);
            }
            catch (SqlError e)
            {
                w.Error(e.Message, e.Number);
                w.Done(0xFD, 0x02, 0, 0);
                return false;
            }
            w.EnvChange(1, w.BVarChar(session.Database), w.BVarChar("master"));
            w.EnvChange(7, new byte[] { 5, 0x09, 0x04, 0xD0, 0x00, 0x34 }, new byte[] { 0 });
            string[] v = (catalog.Version + ".0.0.0").Split('.');
            int build = int.Parse(v[2]);
            byte[] name = w.BVarChar("SQL Server stand-in");
            w.Byte(0xAD);
            w.UShort((ushort)(1 + 4 + name.Length + 4));
            w.Byte(1);
            w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.Bytes(name);
            w.Bytes(new[] { byte.Parse(v[0]), byte.Parse(v[1]), (byte)(build >> 8), (byte)build });
            w.Done(0xFD, 0, 0, 0);
            return true;
        }

        /// <summary>
        /// RPC: obsługiwane jest sp_executesql (@stmt, @params, potem nazwane wartości)
        /// </summary>
        static void Rpc(byte[] msg, Session session, TokenWriter w)
        {
            int pos = SkipHeaders(msg);
            ushort nameLen = BitConverter.ToUInt16(msg, pos);
            pos += 2;
            string proc = "sp_executesql";
            if (nameLen == 0xFFFF)
            {
                // A procedure given by number counts as sp_executesql only for 10; any other
                // number, which SQL Server maps to procedures such as sp_prepare or sp_execute,
                // ends in error 2812 here.
                if (BitConverter.ToUInt16(msg, pos) != 10) proc = "procedure " + BitConverter.ToUInt16(msg, pos);
                pos += 2;
            }
            else
            {
                proc = Encoding.Unicode.GetString(msg, pos, nameLen * 2);
                pos += nameLen * 2;
            }
            pos += 2;
            var values = new List<KeyValuePair<string, object>>();
            while (pos < msg.Length && msg[pos] != 0x80 && msg[pos] != 0xFF)
            {
                int len = msg[pos++];
                string name = Encoding.Unicode.GetString(msg, pos, len * 2);
                pos += len * 2 + 1;
                values.Add(new KeyValuePair<string, object>(name, ReadValue(msg, ref pos)));
            }
            if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || values.Count == 0)
            {
                w.Error("Could not find stored procedure '" + proc + "'.", 2812);
                w.Done(0xFE, 0x02, 0, 0);
                return;
            }
            // The @params declarations are skipped, so values are bound by name without the type
            // checks and conversions SQL Server applies from those declarations.
            session.Execute((string)values[0].Value, values.Skip(2).ToList(), w, true);
        }

        /// <summary>
        /// Żądania menedżera transakcji: 5 begin, 7 commit, 8 rollback
        /// </summary>
        static void Transaction(byte[] msg, Session session, TokenWriter w)
        {
            ushort request = BitConverter.ToUInt16(msg, SkipHeaders(msg));
            try
            {
                byte[] descriptor = new byte[] { 8 }.Concat(session.Transaction(request)).ToArray();
                if (request == 5) w.EnvChange(8, descriptor, new byte[] { 0 });
                else w.EnvChange((byte)(request == 7 ? 9 : 10), new byte[] { 0 }, descriptor);
                w.Done(0xFD, 0, 0, 0);
            }
            catch (Exception e)
            {
                w.Error(e.Message);
                w.Done(0xFD, 0x02, 0, 0);
            }
        }

        /// <summary>
        /// Wartość parametru RPC (TYPE_INFO i dane) w postaci, którą przyjmuje SQLite
        /// </summary>
        static object ReadValue(byte[] m, ref int pos)
        {
            byte type = m[pos++];
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24:
                {
                    pos++;
                    int len = m[pos++];
                    int at = pos;
                    pos += len;
                    if (len == 0) return DBNull.Value;
                    if (type == 0x24) return new Guid(new ReadOnlySpan<byte>(m, at, 16)).ToString();
                    if (type == 0x6D) return len == 4 ? BitConverter.ToSingle(m, at) : BitConverter.ToDouble(m, at);
                    if (type == 0x6F)
                    {
                        DateTime day = new DateTime(1900, 1, 1);
                        return len == 4
                            ? Session.Canonical(day.AddDays(BitConverter.ToUInt16(m, at)).AddMinutes(BitConverter.ToUInt16(m, at + 2)))
                            : Session.Canonical(day.AddDays(BitConverter.ToInt32(m, at)).AddTicks(BitConverter.ToUInt32(m, at + 4) * TimeSpan.TicksPerSecond / 300));
                    }
                    switch (len)
                    {
                        case 1: return (long)m[at];
                        case 2: return (long)BitConverter.ToInt16(m, at);
                        case 4: return (long)BitConverter.ToInt32(m, at);
                        default: return BitConverter.ToInt64(m, at);
                    }
                }
                case 0x6A: case 0x6C:
                {
                    pos++;
                    pos++;
                    byte scale = m[pos++];
                    int len = m[pos++];
                    int at = pos;
                    pos += len;
                    if (len == 0) return DBNull.Value;
                    var magnitude = new BigInteger(new ReadOnlySpan<byte>(m, at + 1, len - 1), isUnsigned: true);
                    // Decimal and numeric parameters become double here, so digits beyond double
                    // precision are lost, whereas SQL Server keeps the exact decimal value.
                    double value = (double)((decimal)magnitude / (decimal)BigInteger.Pow(10, scale));
                    return m[at] == 1 ? value : -value;
                }
                case 0x2A: case 0x28:
                {
                    int scale = type == 0x2A ? m[pos++] : 0;
                    int len = m[pos++];
                    int at = pos;
                    pos += len;
                    if (len == 0) return DBNull.Value;
                    long time = 0;
                    for (int i = len - 4; i >= 0 && type == 0x2A; i--) time = time << 8 | m[at + i];
                    long days = m[at + len - 3] | m[at + len - 2] << 8 | m[at + len - 1] << 16;
                    return Session.Canonical(new DateTime(days * TimeSpan.TicksPerDay + time * (long)Math.Pow(10, 7 - scale)));
                }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                {
                    ushort max = BitConverter.ToUInt16(m, pos);
                    pos += 2;
                    bool text = type != 0xA5 && type != 0xAD;
                    if (text) pos += 5;
                    byte[] data;
                    if (max == 0xFFFF)
                    {
                        ulong total = BitConverter.ToUInt64(m, pos);
                        pos += 8;
                        if (total == ulong.MaxValue) return DBNull.Value;
                        var chunks = new MemoryStream();
                        for (int chunk; (chunk = BitConverter.ToInt32(m, pos)) != 0; pos += chunk) chunks.Write(m, pos += 4, chunk);
                        pos += 4;
                        data = chunks.ToArray();
                    }
                    else
                    {
                        ushort len = BitConverter.ToUInt16(m, pos);
                        pos += 2;
                        if (len == 0xFFFF) return DBNull.Value;
                        data = new byte[len];
                        Buffer.BlockCopy(m, pos, data, 0, len);
                        pos += len;
                    }
                    if (!text) return data;
                    return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data);
                }
                default:
                    throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
            }
        }
    }

    /// <summary>
    /// Zapis tokenów odpowiedzi TDS (little-endian)
    /// </summary>
    public class TokenWriter
    {
        readonly MemoryStream stream = new MemoryStream();

        public byte[] ToArray() => stream.ToArray();
        public void Byte(byte b) => stream.WriteByte(b);
        public void Bytes(byte[] b) => stream.Write(b, 0, b.Length);
        public void UShort(ushort v) => Bytes(BitConverter.GetBytes(v));
        public void Int(int v) => Bytes(BitConverter.GetBytes(v));
        public void Long(long v) => Bytes(BitConverter.GetBytes(v));

        /// <summary>
        /// B_VARCHAR: długość w znakach (bajt), potem UTF-16
        /// </summary>
        public byte[] BVarChar(string s)
        {
            if (s.Length > 128) s = s.Substring(0, 128);
            byte[] text = Encoding.Unicode.GetBytes(s);
            byte[] result = new byte[text.Length + 1];
            result[0] = (byte)s.Length;
            Buffer.BlockCopy(text, 0, result, 1, text.Length);
            return result;
        }

        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            Byte(0xE3);
            UShort((ushort)(1 + newValue.Length + oldValue.Length));
            Byte(type);
            Bytes(newValue);
            Bytes(oldValue);
        }

        /// <summary>
        /// DONE (0xFD), DONEPROC (0xFE) lub DONEINPROC (0xFF)
        /// </summary>
        public void Done(byte token, ushort status, ushort command, long count)
        {
            Byte(token);
            UShort(status);
            UShort(command);
            Long(count);
        }

        public void Error(string message, int number = 50000)
        {
            byte[] text = Encoding.Unicode.GetBytes(message);
            byte[] server = BVarChar("standin"), proc = BVarChar("");
            Byte(0xAA);
            UShort((ushort)(4 + 1 + 1 + 2 + text.Length + server.Length + proc.Length + 4));
            Int(number);
            Byte(1);
            Byte(16);
            UShort((ushort)message.Length);
            Bytes(text);
            Bytes(server);
            Bytes(proc);
            Int(1);
        }
    }
}
