// Stand-in for Microsoft SQL Server with the update database: a minimal TDS 7.4 server on
// loopback, without TLS (the client connects with Encrypt=false), for the unchanged
// System.Data.SqlClient. It knows only what parts 001 and 002 send: the SET_GlobalsProperties
// select, SELECT dbo.F_existsCurrentFile (@FileName) and the procedures SP_getCurrentFileBinary,
// SP_getCurrentFileLastWriteTime, SP_getLastUpdateHistory, SP_getFolders and SP_getCurrentFiles;
// anything else gets an error, as does a login to a catalog other than its own. Not part of the product.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace UpdateDbServer
{
    public class TdsServer
    {
        private const int PacketSize = 4096;
        // Cyrillic_General_CI_AS: LCID 0x0419 (code page 1251), ignore case
        private static readonly byte[] Collation = { 0x19, 0x04, 0x10, 0x00, 0x00 };
        private static readonly Encoding Ansi = Encoding.GetEncoding(1251);

        private readonly UpdateDatabase database;
        private readonly TcpListener listener;

        public TdsServer(UpdateDatabase database, int port)
        {
            this.database = database;
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { } // stopped
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        var reply = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                        bool keep = true;
                        switch (type)
                        {
                            case 0x12: WritePreLogin(reply); break;
                            case 0x10: keep = Login(message, reply); break;
                            case 0x01: Batch(message, reply); break;
                            case 0x03: Rpc(message, reply); break;
                            case 0x06: Done(reply, 0xFD, 0x0020, 0); break; // attention
                            // Any other packet type gets an empty reply and the connection is
                            // closed, where SQL Server also serves other request types, such as
                            // bulk load.
                            default: keep = false; break;
                        }
                        Send(stream, ((MemoryStream)reply.BaseStream).ToArray());
                        if (!keep)
                            return;
                    }
                }
                catch (IOException) { } // client went away
            }
        }

        // ---------- packets ----------
        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            type = 0;
            var message = new MemoryStream();
            byte[] header = new byte[8];
            while (true)
            {
                if (!ReadExactly(stream, header))
                    return null;
                type = header[0];
                byte[] payload = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadExactly(stream, payload))
                    return null;
                message.Write(payload, 0, payload.Length);
                if ((header[1] & 0x01) != 0)
                    return message.ToArray();
            }
        }

        private static bool ReadExactly(Stream stream, byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
                if ((n = stream.Read(buffer, read, buffer.Length - read)) <= 0)
                    return false;
            return true;
        }

        private static void Send(Stream stream, byte[] data)
        {
            byte packetId = 1;
            int offset = 0;
            do
            {
                int length = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + length == data.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = packetId++;
                Buffer.BlockCopy(data, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                offset += length;
            } while (offset < data.Length);
        }

        // ---------- login ----------
        private static void WritePreLogin(BinaryWriter w)
        {
            // VERSION (6 bytes), ENCRYPTION = ENCRYPT_NOT_SUP, INSTOPT, MARS off
            byte[] tokens = { 0x00, 0x01, 0x02, 0x04 }, lengths = { 6, 1, 1, 1 };
            int offset = tokens.Length * 5 + 1;
            for (int i = 0; i < tokens.Length; i++)
            {
                w.Write(new byte[] { tokens[i], (byte)(offset >> 8), (byte)offset, 0, lengths[i] });
                offset += lengths[i];
            }
            w.Write((byte)0xFF);
            w.Write(new byte[] { 15, 0, 0x07, 0xD0, 0, 0 });
            w.Write((byte)0x02); // ENCRYPT_NOT_SUP: the login and everything after it go in clear
            w.Write((byte)0x00);
            w.Write((byte)0x00);
        }

        private bool Login(byte[] login, BinaryWriter w)
        {
            int offset = BitConverter.ToUInt16(login, 68), length = BitConverter.ToUInt16(login, 70);
            string requested = Encoding.Unicode.GetString(login, offset, length * 2);
            string catalog = database.Catalog;
            // An empty catalog name is accepted and gets this catalog, where SQL Server would open
            // the login's default database.
            if (requested.Length > 0 && !requested.Equals(catalog, StringComparison.OrdinalIgnoreCase))
            {
                Error(w, 18456, 14, "Login failed for user '" + Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 40), BitConverter.ToUInt16(login, 42) * 2) + "'.");
                Error(w, 4060, 11, "Cannot open database \"" + requested + "\" requested by the login. The login failed.");
                Done(w, 0xFD, 0x0002, 0);
                return false;
            }
            var ack = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
            ack.Write((byte)1);
            ack.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4
            WriteBVarChar(ack, "UpdateDbServer");
            ack.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            WriteToken(w, 0xAD, ack);

            var env = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
            env.Write((byte)1);
            WriteBVarChar(env, catalog);
            WriteBVarChar(env, "master");
            WriteToken(w, 0xE3, env);

            env = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
            env.Write((byte)7);
            env.Write((byte)Collation.Length);
            env.Write(Collation);
            env.Write((byte)0);
            WriteToken(w, 0xE3, env);

            Done(w, 0xFD, 0, 0);
            return true;
        }

        // ---------- requests ----------
        private static int SkipAllHeaders(byte[] message)
        {
            return BitConverter.ToInt32(message, 0);
        }

        private static string Normalize(string sql)
        {
            return Regex.Replace(sql, @"\s+", " ").Trim().ToLowerInvariant();
        }

        private void Batch(byte[] message, BinaryWriter w)
        {
            int start = SkipAllHeaders(message);
            string sql = Encoding.Unicode.GetString(message, start, message.Length - start);
            // Only this exact statement is answered, compared after whitespace is collapsed and
            // case is lowered; SQL Server would run any batch, so an equivalent query written
            // differently, with another column or a trailing semicolon, gets error 102 here.
            if (Normalize(sql) == "select p_key, p_value from set_globalsproperties where is_deleted = 0 order by p_key")
            {
                ResultSet result = database.GlobalsProperties();
                WriteResult(w, result);
                Done(w, 0xFD, 0x0010, (ulong)result.Rows.Count);
            }
            else
            {
                Error(w, 102, 15, "The update database stand-in does not know this statement: " + sql);
                Done(w, 0xFD, 0x0002, 0);
            }
        }

        private void Rpc(byte[] message, BinaryWriter w)
        {
            var r = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
            r.BaseStream.Position = SkipAllHeaders(message);
            ushort nameLength = r.ReadUInt16();
            // Any procedure id other than the one for sp_executesql becomes "#", which matches no
            // case below and so gets error 2812; SQL Server runs every such special procedure
            // (sp_prepare, sp_execute and the rest).
            string procedure = nameLength == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "#") : Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
            r.ReadUInt16(); // option flags
            var parameters = new List<KeyValuePair<string, string>>();
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                r.ReadByte(); // status flags
                parameters.Add(new KeyValuePair<string, string>(name, ReadParameterValue(r)));
            }
            Func<string, string> parameter = name => parameters.Find(p => p.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Value;

            ResultSet result = null;
            procedure = Regex.Replace(procedure, @"^(\[?dbo\]?\.)", "", RegexOptions.IgnoreCase).Trim('[', ']');
            switch (procedure.ToLowerInvariant())
            {
                case "sp_executesql":
                    // sp_executesql answers only this one statement; any other leaves result null
                    // and is reported as a missing procedure, where SQL Server would run it.
                    if (parameters.Count > 0 && Normalize(parameters[0].Value) == "select dbo.f_existscurrentfile (@filename)")
                    {
                        result = new ResultSet("", ColumnType.Int);
                        result.Rows.Add(new object[] { database.ExistsCurrentFile(parameter("@FileName")) });
                    }
                    break;
                case "sp_getcurrentfilebinary": result = database.CurrentFileBinary(parameter("@FileName")); break;
                case "sp_getcurrentfilelastwritetime": result = database.CurrentFileLastWriteTime(parameter("@FileName")); break;
                case "sp_getlastupdatehistory": result = database.LastUpdateHistory(); break;
                case "sp_getfolders": result = database.Folders(); break;
                case "sp_getcurrentfiles": result = database.CurrentFiles(); break;
            }

            if (result == null)
            {
                Error(w, 2812, 16, "Could not find stored procedure '" + procedure + "' in the update database stand-in.");
                Done(w, 0xFE, 0x0002, 0);
                return;
            }
            WriteResult(w, result);
            Done(w, 0xFF, 0x0011, (ulong)result.Rows.Count);
            // The return status is always 0 here, unlike SQL Server, which sends the value the
            // procedure returned.
            w.Write((byte)0x79); // RETURNSTATUS
            w.Write(0);
            Done(w, 0xFE, 0, 0);
        }

        // the values of string parameters (all that parts 001 and 002 send)
        private static string ReadParameterValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            // Any other parameter type throws IOException, which Serve catches before closing the
            // connection; SQL Server accepts parameters of every type.
            if (type != 0xE7 && type != 0xA7 && type != 0xEF && type != 0xAF)
                throw new IOException("parameter type 0x" + type.ToString("X2") + " is not served");
            ushort maxLength = r.ReadUInt16();
            r.ReadBytes(5); // collation
            bool unicode = type == 0xE7 || type == 0xEF;
            byte[] value;
            if (maxLength == 0xFFFF) // PLP
            {
                ulong total = r.ReadUInt64();
                if (total == ulong.MaxValue)
                    return null;
                var data = new MemoryStream();
                for (uint chunk; (chunk = r.ReadUInt32()) != 0; )
                    data.Write(r.ReadBytes((int)chunk), 0, (int)chunk);
                value = data.ToArray();
            }
            else
            {
                ushort length = r.ReadUInt16();
                if (length == 0xFFFF)
                    return null;
                value = r.ReadBytes(length);
            }
            return unicode ? Encoding.Unicode.GetString(value) : Ansi.GetString(value);
        }

        // ---------- tokens ----------
        private static void WriteBVarChar(BinaryWriter w, string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        private static void WriteToken(BinaryWriter w, byte token, BinaryWriter body)
        {
            byte[] data = ((MemoryStream)body.BaseStream).ToArray();
            w.Write(token);
            w.Write((ushort)data.Length);
            w.Write(data);
        }

        private static void Done(BinaryWriter w, byte token, ushort status, ulong count)
        {
            w.Write(token);
            w.Write(status);
            w.Write((ushort)0);
            w.Write(count);
        }

        private static void Error(BinaryWriter w, int number, byte severity, string text)
        {
            var e = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
            e.Write(number);
            e.Write((byte)1);
            e.Write(severity);
            e.Write((ushort)text.Length);
            e.Write(Encoding.Unicode.GetBytes(text));
            WriteBVarChar(e, "UpdateDbServer");
            WriteBVarChar(e, "");
            e.Write(1);
            WriteToken(w, 0xAA, e);
        }

        private static void WriteResult(BinaryWriter w, ResultSet result)
        {
            w.Write((byte)0x81); // COLMETADATA
            w.Write((ushort)result.Columns.Count);
            foreach (var column in result.Columns)
            {
                w.Write(0);              // user type
                w.Write((ushort)0x0001); // nullable
                switch (column.Value)
                {
                    case ColumnType.NVarChar: w.Write((byte)0xE7); w.Write((ushort)8000); w.Write(Collation); break;
                    case ColumnType.Int: w.Write((byte)0x26); w.Write((byte)4); break;
                    case ColumnType.BigInt: w.Write((byte)0x26); w.Write((byte)8); break;
                    case ColumnType.Bit: w.Write((byte)0x68); w.Write((byte)1); break;
                    case ColumnType.DateTime2: w.Write((byte)0x2A); w.Write((byte)7); break;
                    case ColumnType.VarBinaryMax: w.Write((byte)0xA5); w.Write((ushort)0xFFFF); break;
                }
                WriteBVarChar(w, column.Key);
            }
            foreach (object[] row in result.Rows)
            {
                w.Write((byte)0xD1); // ROW
                for (int i = 0; i < row.Length; i++)
                    WriteValue(w, result.Columns[i].Value, row[i]);
            }
        }

        private static void WriteValue(BinaryWriter w, ColumnType type, object value)
        {
            if (value == null)
            {
                if (type == ColumnType.NVarChar) w.Write((ushort)0xFFFF);
                else if (type == ColumnType.VarBinaryMax) w.Write(ulong.MaxValue);
                else w.Write((byte)0);
                return;
            }
            switch (type)
            {
                case ColumnType.NVarChar:
                    byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                    w.Write((ushort)text.Length);
                    w.Write(text);
                    break;
                case ColumnType.Int: w.Write((byte)4); w.Write(Convert.ToInt32(value)); break;
                case ColumnType.BigInt: w.Write((byte)8); w.Write(Convert.ToInt64(value)); break;
                case ColumnType.Bit: w.Write((byte)1); w.Write((bool)value ? (byte)1 : (byte)0); break;
                case ColumnType.DateTime2:
                    DateTime time = (DateTime)value;
                    w.Write((byte)8);
                    long ticks = time.TimeOfDay.Ticks; // 100 ns units at scale 7
                    for (int i = 0; i < 5; i++) w.Write((byte)(ticks >> (8 * i)));
                    int days = (int)(time.Date.Ticks / TimeSpan.TicksPerDay);
                    for (int i = 0; i < 3; i++) w.Write((byte)(days >> (8 * i)));
                    break;
                case ColumnType.VarBinaryMax:
                    byte[] data = (byte[])value;
                    w.Write((ulong)data.Length);
                    if (data.Length > 0)
                    {
                        w.Write((uint)data.Length);
                        w.Write(data);
                    }
                    w.Write(0u);
                    break;
            }
        }
    }
}
