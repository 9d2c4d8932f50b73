// Stand-in for SQL Server, which can't be had here: a small TDS 7.4 server on 127.0.0.1 that the
// SqlClient of Mono logs into (PRELOGIN without encryption, LOGIN7) and that runs the SQL batches and
// sp_executesql calls it receives on one in-memory SQLite database (Microsoft.Data.Sqlite). CREATE
// SCHEMA attaches a database of that name, T-SQL's ISNULL is SQLite's IFNULL, N'...' literals are plain strings and
// parameters are passed through by name. Rows come back as int, bigint, float, nvarchar or NULL.
// Start: dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll PORT [script.sql ...] (scripts split on GO lines)
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

var database = new SqliteConnection("Data Source=:memory:");
database.Open();
foreach (var script in args.Skip(1))
    foreach (var batch in Regex.Split(File.ReadAllText(script), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
        if (batch.Trim().Length > 0)
            Sql.Run(database, batch, new Dictionary<string, object>(), new Tds());

var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => Session.Serve(client, database)) { IsBackground = true }.Start();
}

static class Sql
{
    /// <summary>Runs one batch and writes its result sets and DONE tokens.</summary>
    public static void Run(SqliteConnection database, string text, Dictionary<string, object> parameters, Tds reply)
    {
        text = Regex.Replace(text, @"\bCREATE\s+SCHEMA\s+\[?(\w+)\]?", "ATTACH DATABASE ':memory:' AS $1", RegexOptions.IgnoreCase);
        text = Regex.Replace(text, @"\bN'", "'");
        text = Regex.Replace(text, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
        lock (database)
        {
            try
            {
                using var command = database.CreateCommand();
                command.CommandText = text;
                foreach (var parameter in parameters)
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
                using var reader = command.ExecuteReader();
                do
                {
                    if (reader.FieldCount == 0) continue;
                    var rows = new List<object[]>();
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
                    }
                    reply.Rows(Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray(), rows);
                    reply.Done(Tds.DoneMore | Tds.DoneCount, rows.Count);
                } while (reader.NextResult());
                reply.Done(Tds.DoneCount, Math.Max(reader.RecordsAffected, 0));
            }
            catch (SqliteException e)
            {
                reply.Error(e.Message);
                reply.Done(Tds.DoneError, 0);
            }
        }
    }
}

/// <summary>One client connection: reads its messages and answers them.</summary>
static class Session
{
    public static void Serve(TcpClient client, SqliteConnection database)
    {
        using var stream = client.GetStream();
        try
        {
            while (true)
            {
                var (type, message) = Read(stream);
                var reply = new Tds();
                switch (type)
                {
                    // Prelogin and login are answered without reading the client's message, so any
                    // user name and password are accepted, unlike SQL Server, which checks the
                    // login.
                    case 0x12: reply.PreLogin(); break;
                    case 0x10: reply.LoginAck(); break;
                    case 0x01: Sql.Run(database, Encoding.Unicode.GetString(message, Headers(message), message.Length - Headers(message)), new(), reply); break;
                    case 0x03: Rpc(database, message, reply); break;
                    // Only a DONE token comes back: no transaction is begun and no transaction
                    // ENVCHANGE is sent as SQL Server would.
                    case 0x0E: reply.Done(0, 0); break; // transaction manager requests
                    default: continue;                  // attention and others need no answer
                }
                reply.Send(stream);
            }
        }
        catch (EndOfStreamException) { }
        catch (IOException) { }
    }

    static (byte, byte[]) Read(Stream stream)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        byte type;
        do
        {
            stream.ReadExactly(header);
            type = header[0];
            var payload = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(payload);
            message.Write(payload);
        } while ((header[1] & 1) == 0);
        return (type, message.ToArray());
    }

    static int Headers(byte[] message) => BitConverter.ToInt32(message, 0);

    /// <summary>sp_executesql: the statement, the declarations, then the values by name.</summary>
    static void Rpc(SqliteConnection database, byte[] message, Tds reply)
    {
        // The procedure name or id is skipped, so every RPC request runs as sp_executesql,
        // whichever procedure SQL Server would have called.
        var r = new BinaryReader(new MemoryStream(message, Headers(message), message.Length - Headers(message)), Encoding.Unicode);
        var nameLength = r.ReadUInt16();
        if (nameLength == 0xFFFF) r.ReadUInt16(); else r.ReadBytes(nameLength * 2);
        r.ReadUInt16();
        var values = new List<(string, object)>();
        while (r.BaseStream.Position < r.BaseStream.Length)
        {
            var name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
            r.ReadByte();
            values.Add((name, Value(r)));
        }
        Sql.Run(database, (string)values[0].Item2, values.Skip(2).ToDictionary(v => v.Item1, v => v.Item2), reply);
    }

    static object Value(BinaryReader r)
    {
        var type = r.ReadByte();
        switch (type)
        {
            case 0x26: case 0x68: case 0x6D: // INTN, BITN, FLTN
                var size = r.ReadByte();
                var length = r.ReadByte();
                var bytes = r.ReadBytes(length);
                if (length == 0) return null;
                if (type == 0x6D) return length == 4 ? BitConverter.ToSingle(bytes) : BitConverter.ToDouble(bytes);
                return length == 1 ? bytes[0] : length == 2 ? BitConverter.ToInt16(bytes) : length == 4 ? BitConverter.ToInt32(bytes) : BitConverter.ToInt64(bytes);
            case 0x6A: case 0x6C: // DECIMALN, NUMERICN
                r.ReadByte(); r.ReadByte();
                var scale = r.ReadByte();
                var decimalLength = r.ReadByte();
                if (decimalLength == 0) return null;
                var positive = r.ReadByte() == 1;
                var magnitude = r.ReadBytes(decimalLength - 1).Concat(new byte[16]).ToArray();
                // Decimal and numeric parameters reach SQLite as double, so they can lose digits
                // that SQL Server would keep.
                var result = new decimal(BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4), BitConverter.ToInt32(magnitude, 8), !positive, scale);
                return (double)result;
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: // NVARCHAR, NCHAR, VARCHAR, CHAR
                var max = r.ReadUInt16();
                r.ReadBytes(5);
                var text = max == 0xFFFF ? Plp(r) : Chars(r.ReadUInt16(), r);
                return text == null ? null : type >= 0xE7 ? Encoding.Unicode.GetString(text) : Encoding.Latin1.GetString(text);
            default:
                throw new NotSupportedException("TDS type 0x" + type.ToString("X2"));
        }
    }

    static byte[] Chars(int length, BinaryReader r) => length == 0xFFFF ? null : r.ReadBytes(length);

    static byte[] Plp(BinaryReader r)
    {
        if (r.ReadUInt64() == ulong.MaxValue) return null;
        var data = new MemoryStream();
        for (var chunk = r.ReadUInt32(); chunk > 0; chunk = r.ReadUInt32())
            data.Write(r.ReadBytes((int)chunk));
        return data.ToArray();
    }
}

/// <summary>Builds the tokens of one answer and sends them in packets.</summary>
class Tds
{
    public const ushort DoneMore = 1, DoneError = 2, DoneCount = 0x10;
    const int PacketSize = 4096;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly MemoryStream _data = new();
    readonly BinaryWriter _w;

    public Tds() { _w = new BinaryWriter(_data, Encoding.Unicode); }

    public void PreLogin()
    {
        // VERSION 15.0, ENCRYPTION not supported, INSTOPT, THREADID, MARS off.
        byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
        var offset = options.Length * 5 + 1;
        for (byte i = 0; i < options.Length; i++)
        {
            _w.Write(i);
            _w.Write(BigEndian((ushort)offset));
            _w.Write(BigEndian((ushort)options[i].Length));
            offset += options[i].Length;
        }
        _w.Write((byte)0xFF);
        foreach (var option in options) _w.Write(option);
    }

    public void LoginAck()
    {
        EnvChange(1, Text("master"), Text("master"));
        EnvChange(7, new byte[] { 5 }.Concat(Collation).ToArray(), new byte[] { 0 });
        var name = Text("SQL Server stand-in");
        _w.Write((byte)0xAD);
        _w.Write((ushort)(1 + 4 + name.Length + 4));
        _w.Write((byte)1);
        _w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        _w.Write(name);
        _w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
        EnvChange(4, Text(PacketSize.ToString()), Text(PacketSize.ToString()));
        Done(0, 0);
    }

    void EnvChange(byte type, byte[] newValue, byte[] oldValue)
    {
        _w.Write((byte)0xE3);
        _w.Write((ushort)(1 + newValue.Length + oldValue.Length));
        _w.Write(type);
        _w.Write(newValue);
        _w.Write(oldValue);
    }

    /// <summary>B_VARCHAR: a length in characters, then UCS-2.</summary>
    static byte[] Text(string s) => new[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();

    public void Rows(string[] names, List<object[]> rows)
    {
        // A column is int or bigint when it holds only integers, float with any real, else nvarchar.
        var types = names.Select((_, c) =>
        {
            var values = rows.Select(row => row[c]).Where(v => v != null).ToList();
            // Types come from the returned values, not from the table's declared types as in SQL
            // Server. A column that is all NULL or has no rows goes out as nvarchar, and integers
            // that all fit int go out as int even in a bigint column.
            if (values.Count > 0 && values.All(v => v is long)) return values.All(v => (long)v is >= int.MinValue and <= int.MaxValue) ? 4 : 8;
            if (values.Count > 0 && values.All(v => v is long || v is double)) return 0x6D;
            return 0xE7;
        }).ToArray();
        _w.Write((byte)0x81);
        _w.Write((ushort)names.Length);
        for (int c = 0; c < names.Length; c++)
        {
            _w.Write(0u);
            _w.Write((ushort)1);
            if (types[c] == 0xE7) { _w.Write((byte)0xE7); _w.Write((ushort)8000); _w.Write(Collation); }
            else if (types[c] == 0x6D) { _w.Write((byte)0x6D); _w.Write((byte)8); }
            else { _w.Write((byte)0x26); _w.Write((byte)types[c]); }
            _w.Write(Text(names[c]));
        }
        foreach (var row in rows)
        {
            _w.Write((byte)0xD1);
            for (int c = 0; c < names.Length; c++)
            {
                var value = row[c];
                if (types[c] == 0xE7)
                {
                    var text = value == null ? null : Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                    _w.Write(text == null ? (ushort)0xFFFF : (ushort)text.Length);
                    if (text != null) _w.Write(text);
                }
                else if (value == null) _w.Write((byte)0);
                else if (types[c] == 0x6D) { _w.Write((byte)8); _w.Write(Convert.ToDouble(value)); }
                else if (types[c] == 4) { _w.Write((byte)4); _w.Write((int)(long)value); }
                else { _w.Write((byte)8); _w.Write((long)value); }
            }
        }
    }

    public void Error(string message)
    {
        var server = Text("stand-in");
        _w.Write((byte)0xAA);
        _w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + server.Length + 1 + 4));
        // Every error is sent as number 50000, state 1, class 16, whatever SQLite reported, where
        // SQL Server gives each error its own number.
        _w.Write(50000);
        _w.Write((byte)1);
        _w.Write((byte)16);
        _w.Write((ushort)message.Length);
        _w.Write(Encoding.Unicode.GetBytes(message));
        _w.Write(server);
        _w.Write((byte)0);
        _w.Write(1);
    }

    public void Done(ushort status, long count)
    {
        _w.Write((byte)0xFD);
        _w.Write(status);
        _w.Write((ushort)0xC1);
        _w.Write(count);
    }

    public void Send(Stream stream)
    {
        var data = _data.ToArray();
        byte id = 1;
        for (int offset = 0; offset < data.Length || offset == 0; offset += PacketSize - 8)
        {
            var length = Math.Min(PacketSize - 8, data.Length - offset);
            var last = offset + length >= data.Length;
            stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, id++, 0 });
            stream.Write(data, offset, length);
            if (last) break;
        }
    }

    static ushort BigEndian(ushort value) => (ushort)(value >> 8 | value << 8);
}
