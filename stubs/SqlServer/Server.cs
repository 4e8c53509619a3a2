// Stand-in for SQL Server: it listens on 127.0.0.1, speaks enough of the TDS protocol for
// SqlClient (pre-login without encryption, any login, SQL batches, sp_executesql with nvarchar
// parameters) and runs each statement on one in-memory SQLite database shared by every
// connection, loaded at start from the script files given. Only the T-SQL that SQLite lacks in
// the plug-in's own statements is rewritten: see Dialect.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServer
{
    public class Server
    {
        // Latin1_General_CI_AS, the collation sent with every text column and at login.
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        readonly SqliteConnection db = new SqliteConnection("Data Source=:memory:");
        readonly TcpListener listener;

        /// <summary>Usage: SqlServer.exe PORT SCRIPT.sql…</summary>
        static void Main(string[] args)
        {
            string[] scripts = new string[args.Length - 1];
            Array.Copy(args, 1, scripts, 0, scripts.Length);
            Console.WriteLine("SQL Server stand-in on 127.0.0.1," + new Server(int.Parse(args[0]), scripts).Port);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Loads the scripts and starts listening; port 0 takes a free one.</summary>
        public Server(int port, params string[] scripts)
        {
            db.Open();
            foreach (string script in scripts)
            {
                using (SqliteCommand cmd = new SqliteCommand(File.ReadAllText(script), db)) cmd.ExecuteNonQuery();
            }
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() => { while (true) { TcpClient client = listener.AcceptTcpClient(); new Thread(() => Serve(client)) { IsBackground = true }.Start(); } }) { IsBackground = true }.Start();
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    int type;
                    byte[] msg;
                    while ((msg = Receive(stream, out type)) != null)
                    {
                        MemoryStream reply = new MemoryStream();
                        BinaryWriter w = new BinaryWriter(reply);
                        if (type == 0x12) // PRELOGIN: VERSION 14.0, ENCRYPTION 2 (not supported)
                            w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 14, 0, 0, 0, 0, 0, 2 });
                        else if (type == 0x10) // LOGIN7: any login is taken
                            Login(w, msg);
                        else if (type == 1) // SQLBatch after ALL_HEADERS
                            Run(w, Encoding.Unicode.GetString(msg, BitConverter.ToInt32(msg, 0), msg.Length - BitConverter.ToInt32(msg, 0)), new List<KeyValuePair<string, string>>());
                        else if (type == 3)
                            Rpc(w, msg);
                        else // an attention is acknowledged
                            Done(w, 0x20, 0);
                        Send(stream, reply.ToArray());
                    }
                }
            }
            catch (Exception)
            {
                // The client has gone, or sent what this stand-in can't read: only this connection ends.
            }
        }

        /// <summary>Reads one message, which may span several packets; null when the client has gone.</summary>
        static byte[] Receive(Stream stream, out int type)
        {
            MemoryStream msg = new MemoryStream();
            byte[] head = new byte[8];
            type = 0;
            do
            {
                if (!ReadFull(stream, head)) return null;
                type = head[0];
                byte[] body = new byte[(head[2] << 8 | head[3]) - 8];
                if (!ReadFull(stream, body)) return null;
                msg.Write(body, 0, body.Length);
            } while ((head[1] & 1) == 0);
            return msg.ToArray();
        }

        static bool ReadFull(Stream stream, byte[] buffer)
        {
            for (int at = 0, n; at < buffer.Length; at += n)
            {
                if ((n = stream.Read(buffer, at, buffer.Length - at)) == 0) return false;
            }
            return true;
        }

        /// <summary>Sends a reply as tabular-result packets of at most 4096 bytes.</summary>
        static void Send(Stream stream, byte[] data)
        {
            int at = 0;
            do
            {
                int n = Math.Min(4088, data.Length - at);
                bool last = at + n == data.Length;
                stream.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, 1, 0 }, 0, 8);
                stream.Write(data, at, n);
                at += n;
            } while (at < data.Length);
        }

        static void Login(BinaryWriter w, byte[] msg)
        {
            // The database the client asked for, from the LOGIN7 offset table.
            string database = Encoding.Unicode.GetString(msg, BitConverter.ToUInt16(msg, 68), BitConverter.ToUInt16(msg, 70) * 2);
            Token(w, 0xE3, t => { t.Write((byte)1); Text8(t, database); Text8(t, "master"); });
            Token(w, 0xE3, t => { t.Write((byte)7); t.Write((byte)5); t.Write(Collation); t.Write((byte)0); });
            Token(w, 0xAD, t => { t.Write((byte)1); t.Write(new byte[] { 0x74, 0, 0, 4 }); Text8(t, "SqlServer stand-in"); t.Write(new byte[] { 14, 0, 0, 0 }); });
            Done(w, 0, 0);
        }

        /// <summary>sp_executesql: the statement, the declarations, then named nvarchar parameters.</summary>
        void Rpc(BinaryWriter w, byte[] msg)
        {
            int at = BitConverter.ToInt32(msg, 0);
            if (BitConverter.ToUInt16(msg, at) != 0xFFFF || BitConverter.ToUInt16(msg, at + 2) != 10)
            {
                Error(w, "Only sp_executesql is supported.");
                return;
            }
            at += 6;
            List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();
            while (at < msg.Length)
            {
                string name = Encoding.Unicode.GetString(msg, at + 1, msg[at] * 2);
                at += 1 + msg[at] * 2 + 1;
                if (msg[at] != 0xE7)
                {
                    Error(w, "Parameter " + name + " has type " + msg[at] + "; only nvarchar is supported.");
                    return;
                }
                int length = BitConverter.ToUInt16(msg, at + 8);
                at += 10;
                values.Add(new KeyValuePair<string, string>(name, length == 0xFFFF ? null : Encoding.Unicode.GetString(msg, at, length)));
                if (length != 0xFFFF) at += length;
            }
            Run(w, values[0].Value, values.GetRange(2, values.Count - 2));
        }

        /// <summary>Runs one statement: its rows with typed columns, or its row count; a failure is an ERROR token.</summary>
        void Run(BinaryWriter w, string sql, List<KeyValuePair<string, string>> parameters)
        {
            long start = w.BaseStream.Position;
            try
            {
                lock (db)
                {
                    using (SqliteCommand cmd = new SqliteCommand(Dialect(sql), db))
                    {
                        foreach (KeyValuePair<string, string> p in parameters) cmd.Parameters.AddWithValue(p.Key, (object)p.Value ?? DBNull.Value);
                        using (SqliteDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.FieldCount == 0)
                            {
                                bool counted = Regex.IsMatch(sql, @"^\s*(INSERT|UPDATE|DELETE)\b", RegexOptions.IgnoreCase);
                                Done(w, counted ? 0x10 : 0, counted ? reader.RecordsAffected : 0);
                                return;
                            }
                            Done(w, 0x10, Rows(w, reader));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                w.BaseStream.SetLength(start);
                Error(w, ex.Message);
            }
        }

        /// <summary>COLMETADATA and ROW tokens: int and bigint, float, datetime, the rest nvarchar.</summary>
        static long Rows(BinaryWriter w, SqliteDataReader reader)
        {
            int count = reader.FieldCount;
            Type[] types = new Type[count];
            w.Write((byte)0x81);
            w.Write((ushort)count);
            for (int i = 0; i < count; i++)
            {
                types[i] = reader.GetFieldType(i);
                w.Write(0);
                w.Write((ushort)1); // nullable
                if (types[i] == typeof(int) || types[i] == typeof(long))
                    w.Write(new byte[] { 0x26, (byte)(types[i] == typeof(int) ? 4 : 8) });
                else if (types[i] == typeof(double))
                    w.Write(new byte[] { 0x6D, 8 });
                else if (types[i] == typeof(DateTime))
                    w.Write(new byte[] { 0x6F, 8 });
                else
                {
                    types[i] = typeof(string);
                    w.Write((byte)0xE7);
                    w.Write((ushort)8000);
                    w.Write(Collation);
                }
                Text8(w, reader.GetName(i));
            }
            long rows = 0;
            for (; reader.Read(); rows++)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < count; i++)
                {
                    object value = reader.GetValue(i);
                    if (value is DBNull)
                        w.Write(types[i] == typeof(string) ? new byte[] { 0xFF, 0xFF } : new byte[] { 0 });
                    else if (types[i] == typeof(int))
                    {
                        w.Write((byte)4);
                        w.Write(Convert.ToInt32(value));
                    }
                    else if (types[i] == typeof(long) || types[i] == typeof(double))
                    {
                        w.Write((byte)8);
                        if (types[i] == typeof(long)) w.Write(Convert.ToInt64(value)); else w.Write(Convert.ToDouble(value));
                    }
                    else if (types[i] == typeof(DateTime))
                    {
                        // Days since 1900-01-01, then 1/300 seconds since midnight.
                        DateTime time = Convert.ToDateTime(value);
                        w.Write((byte)8);
                        w.Write((time.Date - new DateTime(1900, 1, 1)).Days);
                        w.Write((uint)Math.Round(time.TimeOfDay.TotalMilliseconds * 0.3));
                    }
                    else
                    {
                        byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                        w.Write((ushort)text.Length);
                        w.Write(text);
                    }
                }
            }
            return rows;
        }

        static void Error(BinaryWriter w, string message)
        {
            Token(w, 0xAA, t => { t.Write(50000); t.Write((byte)1); t.Write((byte)16); t.Write((ushort)message.Length); t.Write(Encoding.Unicode.GetBytes(message)); Text8(t, "SqlServer"); Text8(t, ""); t.Write(1); });
            Done(w, 2, 0);
        }

        static void Done(BinaryWriter w, int status, long rows)
        {
            w.Write((byte)0xFD);
            w.Write((ushort)status);
            w.Write((ushort)0);
            w.Write(rows);
        }

        /// <summary>A token with a two-byte length before its body.</summary>
        static void Token(BinaryWriter w, byte type, Action<BinaryWriter> body)
        {
            MemoryStream data = new MemoryStream();
            body(new BinaryWriter(data));
            w.Write(type);
            w.Write((ushort)data.Length);
            w.Write(data.ToArray());
        }

        static void Text8(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }

        /// <summary>
        /// Rewrites what SQLite lacks: SELECT TOP n (to LIMIT n at the end of that select),
        /// CONVERT(varchar(n), x, 120 or 108), and + beside a string literal (to ||). String
        /// literals and [names] are set aside first, so nothing in them changes.
        /// </summary>
        public static string Dialect(string sql)
        {
            List<string> kept = new List<string>();
            string s = Regex.Replace(sql, @"'(?:[^']|'')*'|\[[^\]]*\]", m =>
            {
                kept.Add(m.Value);
                string mark = m.Value[0] == '\'' ? "\u0001" : "\u0002";
                return mark + (kept.Count - 1) + mark;
            });
            s = Regex.Replace(s, @"(?<=\u0001\s*)\+|\+(?=\s*\u0001)", "||");
            s = Regex.Replace(s, @"CONVERT\s*\(\s*n?varchar\s*\(\s*(\d+)\s*\)\s*,\s*([^,()]+?)\s*,\s*(120|108)\s*\)", m =>
                "substr(strftime('" + (m.Groups[3].Value == "120" ? "%Y-%m-%d %H:%M:%S" : "%H:%M:%S") + "', " + m.Groups[2].Value + "), 1, " + m.Groups[1].Value + ")", RegexOptions.IgnoreCase);
            Match top;
            while ((top = Regex.Match(s, @"\bSELECT\s+TOP\s+(\d+)\s+", RegexOptions.IgnoreCase)).Success)
            {
                // The select ends at the ')' that closes its own bracket, at ';' or at the end.
                int end = top.Index + top.Length, depth = 0;
                for (; end < s.Length; end++)
                {
                    if (s[end] == '(') depth++;
                    else if (s[end] == ')' && depth-- == 0 || s[end] == ';' && depth == 0) break;
                }
                s = s.Substring(0, top.Index) + "SELECT " + s.Substring(top.Index + top.Length, end - top.Index - top.Length) + " LIMIT " + top.Groups[1].Value + s.Substring(end);
            }
            return Regex.Replace(s, @"[\u0001\u0002](\d+)[\u0001\u0002]", m => kept[int.Parse(m.Groups[1].Value)]);
        }
    }
}
