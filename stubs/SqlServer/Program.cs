// Stand-in for SQL Server, not SQL Server itself: it listens on loopback port 1433, speaks the part of
// TDS 7.4 that System.Data.SqlClient uses, and hands every statement, with its parameters, to the local
// PostgreSQL through Npgsql, logging in there with the user, password and database of the TDS login.
// It answers nothing by itself: rows, counts and errors are PostgreSQL's.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Npgsql;

foreach (var address in new[] { IPAddress.Loopback, IPAddress.IPv6Loopback })
{
    try
    {
        var listener = new TcpListener(address, 1433);
        listener.Start();
        new Thread(() => { while (true) { var client = listener.AcceptTcpClient(); new Thread(() => Session.Serve(client)).Start(); } }).Start();
    }
    catch (SocketException e) when (!address.Equals(IPAddress.Loopback)) { Console.WriteLine($"{address}: {e.Message}"); }
}
Console.WriteLine("listening on loopback port 1433");

static class Session
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    public static void Serve(TcpClient client)
    {
        using var stream = client.GetStream();
        NpgsqlConnection? pg = null;
        try
        {
            while (ReadMessage(stream) is (byte type, byte[] body))
            {
                var reply = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                try
                {
                    if (type == 0x12) reply.Write(new byte[] { 0x01, 0, 6, 0, 1, 0xFF, 0x02 }); // ENCRYPTION: not supported
                    else if (type == 0x10) pg = Login(body, reply);
                    else if (type == 0x01) Execute(pg!, Encoding.Unicode.GetString(AfterAllHeaders(body)), new(), reply);
                    else if (type == 0x03) Rpc(pg!, new BinaryReader(new MemoryStream(AfterAllHeaders(body)), Encoding.Unicode), reply);
                }
                catch (NpgsqlException e)
                {
                    reply.BaseStream.SetLength(0);
                    var message = e is PostgresException p ? p.MessageText : e.Message;
                    // Every PostgreSQL failure reaches the client as error 50000 with state 1 and
                    // class 16 from server "postgres". SQL Server instead reports each error with
                    // its own number, state and severity.
                    var token = Token(0xAA, w => { w.Write(50000); w.Write((byte)1); w.Write((byte)16); UsVarchar(w, message); BVarchar(w, "postgres"); BVarchar(w, ""); w.Write(1); });
                    reply.Write(token);
                    Done(reply, 0x02, 0, 0);
                }
                WriteMessage(stream, ((MemoryStream)reply.BaseStream).ToArray());
            }
        }
        catch (IOException) { }
        finally { pg?.Dispose(); client.Dispose(); }
    }

    static (byte, byte[])? ReadMessage(Stream stream)
    {
        var body = new MemoryStream();
        var header = new byte[8];
        do
        {
            if (stream.ReadAtLeast(header, 8, false) < 8) return null;
            var data = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(data);
            body.Write(data);
        } while ((header[1] & 0x01) == 0);
        return (header[0], body.ToArray());
    }

    static void WriteMessage(Stream stream, byte[] data)
    {
        var offset = 0;
        do
        {
            // Replies are cut into packets of at most 4096 bytes whatever the login asked for,
            // whereas SQL Server uses the negotiated packet size.
            var size = Math.Min(4088, data.Length - offset);
            var last = offset + size == data.Length;
            stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((size + 8) >> 8), (byte)(size + 8), 0, 0, 1, 0 });
            stream.Write(data, offset, size);
            offset += size;
        } while (offset < data.Length);
    }

    // Batch and RPC requests start with ALL_HEADERS, whose first u32 is its total length.
    static byte[] AfterAllHeaders(byte[] body) => body[BitConverter.ToInt32(body, 0)..];

    static NpgsqlConnection Login(byte[] body, BinaryWriter reply)
    {
        string Field(int at, bool password = false)
        {
            var bytes = body.AsSpan(BitConverter.ToUInt16(body, at), 2 * BitConverter.ToUInt16(body, at + 2)).ToArray();
            if (password) for (var i = 0; i < bytes.Length; i++) { var b = bytes[i] ^ 0xA5; bytes[i] = (byte)((b << 4 | b >> 4) & 0xFF); }
            return Encoding.Unicode.GetString(bytes);
        }
        var pg = new NpgsqlConnection(new NpgsqlConnectionStringBuilder
        {
            Host = "localhost", Pooling = false, Username = Field(40), Password = Field(44, true), Database = Field(68)
        }.ConnectionString);
        pg.Open();
        // Login answers only with a collation change and a LOGINACK naming TDS 7.4 and
        // "PostgreSQL". SQL Server also sends database, language and packet-size changes.
        reply.Write(Token(0xE3, w => { w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0); }));
        reply.Write(Token(0xAD, w => { w.Write((byte)1); w.Write(new byte[] { 0x74, 0, 0, 0x04 }); BVarchar(w, "PostgreSQL"); w.Write(new byte[] { 11, 0, 0, 0 }); }));
        Done(reply, 0, 0, 0);
        return pg;
    }

    static void Rpc(NpgsqlConnection pg, BinaryReader r, BinaryWriter reply)
    {
        // The procedure name or id is skipped and every RPC runs as sp_executesql, whereas SQL
        // Server runs whichever procedure is named.
        if (r.ReadUInt16() == 0xFFFF) r.ReadUInt16(); else r.ReadBytes(2 * r.ReadUInt16()); // procedure: sp_executesql
        r.ReadUInt16();
        var values = new List<(string Name, object Value)>();
        while (r.BaseStream.Position < r.BaseStream.Length)
        {
            var name = Encoding.Unicode.GetString(r.ReadBytes(2 * r.ReadByte()));
            var isDefault = (r.ReadByte() & 0x02) != 0;
            var value = ReadValue(r);
            values.Add((name, isDefault ? DBNull.Value : value));
        }
        // values[0] is @stmt, values[1] @params (the declarations, which PostgreSQL does not need)
        Execute(pg, (string)values[0].Value, values.Skip(2).ToList(), reply);
    }

    static object ReadValue(BinaryReader r)
    {
        switch (r.ReadByte())
        {
            case 0x26: // INTN
                r.ReadByte();
                var length = r.ReadByte();
                return length == 4 ? r.ReadInt32() : length == 8 ? r.ReadInt64() : DBNull.Value;
            case 0xE7: // NVARCHAR
                var max = r.ReadUInt16();
                r.ReadBytes(5);
                if (max != 0xFFFF)
                {
                    var size = r.ReadUInt16();
                    return size == 0xFFFF ? DBNull.Value : Encoding.Unicode.GetString(r.ReadBytes(size));
                }
                if (r.ReadUInt64() == ulong.MaxValue) return DBNull.Value;
                var text = new MemoryStream();
                for (int chunk; (chunk = r.ReadInt32()) != 0;) text.Write(r.ReadBytes(chunk));
                return Encoding.Unicode.GetString(text.ToArray());
            case 0x63: // NTEXT
                r.ReadBytes(9);
                var total = r.ReadInt32();
                return total == -1 ? DBNull.Value : Encoding.Unicode.GetString(r.ReadBytes(total));
            // Only INTN, NVARCHAR and NTEXT parameters are read, and any other type throws here,
            // where SQL Server accepts it.
            case var type:
                throw new NotSupportedException($"TDS type 0x{type:X2}");
        }
    }

    static void Execute(NpgsqlConnection pg, string sql, List<(string Name, object Value)> parameters, BinaryWriter reply)
    {
        using var command = new NpgsqlCommand(sql, pg);
        foreach (var (name, value) in parameters) command.Parameters.AddWithValue(name, value);
        using var reader = command.ExecuteReader();
        do
        {
            if (reader.FieldCount == 0) continue;
            // Only int and bigint columns keep their type. Every other column, dates and decimals
            // included, goes out as NVARCHAR(MAX) text made by Convert.ToString, whereas SQL
            // Server sends each column in its own type.
            var ints = Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetFieldType(i)).Select(t => t == typeof(int) ? 4 : t == typeof(long) ? 8 : 0).ToArray();
            reply.Write(Token(0x81, w =>
            {
                w.Write((ushort)ints.Length);
                for (var i = 0; i < ints.Length; i++)
                {
                    w.Write(0); w.Write((ushort)0x01);
                    if (ints[i] > 0) w.Write(new byte[] { 0x26, (byte)ints[i] });
                    else { w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Collation); }
                    BVarchar(w, reader.GetName(i));
                }
            }, lengthPrefix: false));
            var rows = 0;
            while (reader.Read())
            {
                rows++;
                reply.Write((byte)0xD1);
                for (var i = 0; i < ints.Length; i++)
                {
                    if (ints[i] > 0)
                    {
                        if (reader.IsDBNull(i)) reply.Write((byte)0);
                        else if (ints[i] == 4) { reply.Write((byte)4); reply.Write(reader.GetInt32(i)); }
                        else { reply.Write((byte)8); reply.Write(reader.GetInt64(i)); }
                    }
                    else if (reader.IsDBNull(i)) reply.Write(ulong.MaxValue);
                    else
                    {
                        var text = Encoding.Unicode.GetBytes(Convert.ToString(reader.GetValue(i))!);
                        reply.Write((ulong)text.Length);
                        if (text.Length > 0) { reply.Write(text.Length); reply.Write(text); }
                        reply.Write(0);
                    }
                }
            }
            Done(reply, 0x11, 0xC1, rows);
        } while (reader.NextResult());
        Done(reply, (ushort)(reader.RecordsAffected < 0 ? 0 : 0x10), 0xC3, Math.Max(reader.RecordsAffected, 0));
    }

    static void Done(BinaryWriter w, ushort status, ushort command, long count)
    {
        w.Write((byte)0xFD); w.Write(status); w.Write(command); w.Write(count);
    }

    static byte[] Token(byte type, Action<BinaryWriter> write, bool lengthPrefix = true)
    {
        var w = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
        write(w);
        var data = ((MemoryStream)w.BaseStream).ToArray();
        var prefix = lengthPrefix ? new[] { type, (byte)data.Length, (byte)(data.Length >> 8) } : new[] { type };
        return prefix.Concat(data).ToArray();
    }

    static void BVarchar(BinaryWriter w, string s) { w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

    static void UsVarchar(BinaryWriter w, string s) { w.Write((ushort)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
}
