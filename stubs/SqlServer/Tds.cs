// Stand-in for SQL Server (test and development only): the TDS 7.4 side of one client connection,
// written from the MS-TDS specification. PRELOGIN (no encryption), LOGIN7, SQL batches, RPC sp_executesql,
// transaction-manager requests and attention; results as COLMETADATA/ROW/DONE tokens.
using System.Buffers.Binary;
using System.Globalization;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using Npgsql;

namespace SqlServerStandIn;

public sealed class TdsConnection(TcpClient client, string pgConnectionString)
{
    const int PacketSize = 4096;
    public static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];
    readonly Stream net = client.GetStream();
    long tranId;

    public void Run()
    {
        using var _ = client;
        using var pg = new NpgsqlConnection(pgConnectionString);
        pg.Open();
        var session = new Session(pg);
        session.Prepare();
        while (Read() is var (type, status, msg))
        {
            var w = new TokenWriter();
            if ((status & 0x08) != 0 || (status & 0x10) != 0) session.Reset();
            switch (type)
            {
                case 0x12: Send(0x04, PreloginReply()); continue;
                case 0x10: Login(w, msg, pg.Database); break;
                case 0x06: w.Done(0xFD, 0x20, 0, 0); break;
                case 0x01:
                    {
                        int at = BinaryPrimitives.ReadInt32LittleEndian(msg);
                        Batch(session, w, Encoding.Unicode.GetString(msg, at, msg.Length - at), null, false);
                        break;
                    }
                case 0x03: Rpc(session, w, msg); break;
                case 0x0E: Transaction(session, w, msg); break;
                default: return;
            }
            Send(0x04, w.ToArray());
        }
    }

    static void Batch(Session s, TokenWriter w, string sql, Dictionary<string, Var>? ps, bool rpc)
    {
        byte status = 0;
        try { s.Execute(sql, ps, w, rpc); }
        catch (Exception ex)
        {
            var (num, state, text) = ex switch
            {
                TSqlException t => (t.Number, t.State, t.Message),
                PostgresException p => (50000, (byte)1, p.MessageText),
                _ => (50000, (byte)1, ex.Message),
            };
            // Every error is sent with class 16, and PostgreSQL failures all carry number 50000,
            // so clients cannot tell errors apart by number or severity as they can with SQL
            // Server.
            w.Error(num, state, 16, text);
            status = 0x02;
        }
        // The return status is always 0 and the DONE counts are zero, so a procedure's own return
        // value never reaches the client as it would from SQL Server.
        if (rpc) { w.ReturnStatus(0); w.Done(0xFE, status, 0, 0); }
        else w.Done(0xFD, status, 0, 0);
    }

    // ---- requests ------------------------------------------------------------------------------

    (byte type, byte status, byte[] msg)? Read()
    {
        var ms = new MemoryStream();
        var h = new byte[8];
        byte type = 0, status = 0;
        do
        {
            if (!Fill(h)) return null;
            type = h[0]; status = h[1];
            var body = new byte[BinaryPrimitives.ReadUInt16BigEndian(h.AsSpan(2)) - 8];
            if (!Fill(body)) return null;
            ms.Write(body);
        } while ((h[1] & 0x01) == 0);
        return (type, status, ms.ToArray());
    }

    bool Fill(byte[] b)
    {
        int n = 0;
        while (n < b.Length) { int k = net.Read(b, n, b.Length - n); if (k <= 0) return false; n += k; }
        return true;
    }

    void Send(byte type, byte[] data)
    {
        // The SPID field (header bytes 4 and 5) stays zero in every packet this stub sends,
        // whereas SQL Server fills it with the session's process ID.
        int off = 0, id = 1;
        do
        {
            int n = Math.Min(PacketSize - 8, data.Length - off);
            var p = new byte[n + 8];
            p[0] = type; p[1] = (byte)(off + n >= data.Length ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(p.AsSpan(2), (ushort)(n + 8));
            p[6] = (byte)id++;
            Array.Copy(data, off, p, 8, n);
            net.Write(p);
            off += n;
        } while (off < data.Length);
        net.Flush();
    }

    static byte[] PreloginReply()
    {
        // VERSION, ENCRYPTION = NOT_SUP, INSTOPT, THREADID, MARS off
        var opts = new (byte token, byte[] data)[]
        {
            (0, [16, 0, 0x0F, 0xA0, 0, 0]), (1, [0x02]), (2, [0]), (3, []), (4, [0]),
        };
        var r = new MemoryStream();
        int off = opts.Length * 5 + 1;
        foreach (var (token, data) in opts)
        {
            r.WriteByte(token);
            r.WriteByte((byte)(off >> 8)); r.WriteByte((byte)off);
            r.WriteByte((byte)(data.Length >> 8)); r.WriteByte((byte)data.Length);
            off += data.Length;
        }
        r.WriteByte(0xFF);
        foreach (var (_, data) in opts) r.Write(data);
        return r.ToArray();
    }

    static void Login(TokenWriter w, byte[] msg, string database)
    {
        // Only the database name is read from LOGIN7, so any user name and password are accepted,
        // unlike SQL Server, which authenticates the login and fails it with error 18456.
        int ib = BinaryPrimitives.ReadUInt16LittleEndian(msg.AsSpan(68)), cch = BinaryPrimitives.ReadUInt16LittleEndian(msg.AsSpan(70));
        var db = cch > 0 ? Encoding.Unicode.GetString(msg, ib, cch * 2) : database;
        // The requested database is only echoed back and the PostgreSQL connection is not
        // switched, so an unknown name still succeeds, whereas SQL Server changes database or
        // fails the login; the old value is always reported as master.
        w.EnvChange(1, TdsText.BVarChar(db), TdsText.BVarChar("master"));
        w.EnvChange(7, [5, .. Collation], [0]);
        // The packet size is fixed at 4096 and the size the client asks for in LOGIN7 is ignored,
        // while SQL Server negotiates it from the client's request.
        w.EnvChange(4, TdsText.BVarChar(PacketSize.ToString(CultureInfo.InvariantCulture)), TdsText.BVarChar(PacketSize.ToString(CultureInfo.InvariantCulture)));
        var ack = new MemoryStream();
        ack.WriteByte(1);
        ack.Write([0x74, 0x00, 0x00, 0x04]);
        ack.Write(TdsText.BVarChar("Microsoft SQL Server"));
        ack.Write([16, 0, 0x0F, 0xA0]);
        w.Token(0xAD, ack.ToArray());
        w.Done(0xFD, 0, 0, 0);
    }

    void Transaction(Session s, TokenWriter w, byte[] msg)
    {
        int at = BinaryPrimitives.ReadInt32LittleEndian(msg);
        var kind = BinaryPrimitives.ReadUInt16LittleEndian(msg.AsSpan(at));
        var desc = new byte[8];
        try
        {
            // Only begin (5), commit (7) and rollback (8) act here; any other transaction-manager
            // request, such as a savepoint, does nothing yet still gets a successful DONE. The
            // isolation level sent with a begin is ignored.
            switch (kind)
            {
                case 5:
                    s.Begin();
                    BinaryPrimitives.WriteInt64LittleEndian(desc, ++tranId);
                    w.EnvChange(8, [8, .. desc], [0]);
                    break;
                case 7 or 8:
                    BinaryPrimitives.WriteInt64LittleEndian(desc, tranId);
                    if (kind == 7) s.Commit(); else if (s.TranCount > 0) s.Rollback();
                    w.EnvChange((byte)(kind == 7 ? 9 : 10), [0], [8, .. desc]);
                    break;
            }
            w.Done(0xFD, 0, 0, 0);
        }
        catch (Exception ex)
        {
            w.Error(ex is TSqlException t ? t.Number : 50000, 1, 16, ex is PostgresException p ? p.MessageText : ex.Message);
            w.Done(0xFD, 0x02, 0, 0);
        }
    }

    static void Rpc(Session s, TokenWriter w, byte[] msg)
    {
        var r = new ParamReader(msg, BinaryPrimitives.ReadInt32LittleEndian(msg));
        var nameLen = r.U16();
        // Of the well-known procedure IDs only 10 (sp_executesql) is recognised; others such as
        // sp_prepare or sp_prepexec become the name "?", so the resulting EXEC fails instead of
        // running as on SQL Server.
        string proc = nameLen == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "?") : r.Chars(nameLen);
        r.U16();                                                     // option flags
        var ps = new List<(string name, Var v)>();
        while (!r.End) ps.Add(r.Param());
        if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            var sql = (string)ps[0].v.Value!;
            var vars = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
            foreach (var (n, v) in ps.Skip(2)) vars[n] = v;
            Batch(s, w, sql, vars, true);
        }
        else
        {
            // a stored procedure called by name: EXEC proc @a = @a, …
            var vars = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
            foreach (var (n, v) in ps) vars[n] = v;
            Batch(s, w, "EXEC " + proc + " " + string.Join(", ", ps.Select(p => p.name + " = " + p.name)), vars, true);
        }
    }

    sealed class ParamReader(byte[] b, int pos)
    {
        public bool End => pos >= b.Length;
        public byte U8() => b[pos++];
        public ushort U16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(pos)); pos += 2; return v; }
        public int I32() { var v = BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(pos)); pos += 4; return v; }
        public string Chars(int n) { var s = Encoding.Unicode.GetString(b, pos, n * 2); pos += n * 2; return s; }
        byte[] Bytes(int n) { var r = b.AsSpan(pos, n).ToArray(); pos += n; return r; }

        byte[]? Plp()
        {
            var total = BinaryPrimitives.ReadUInt64LittleEndian(b.AsSpan(pos)); pos += 8;
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            for (int n = I32(); n > 0; n = I32()) ms.Write(Bytes(n));
            return ms.ToArray();
        }

        public (string, Var) Param()
        {
            var name = Chars(U8());
            // The output flag is skipped, so no RETURNVALUE tokens are ever sent and output
            // parameters stay unchanged on the client, unlike SQL Server.
            U8();                                                    // status flags
            var type = U8();
            switch (type)
            {
                case 0x26 or 0x68 or 0x6D or 0x6E or 0x6F or 0x24:
                    {
                        U8();
                        int n = U8();
                        var d = Bytes(n);
                        return type switch
                        {
                            0x26 => (name, V(n switch { 1 => "smallint", 2 => "smallint", 8 => "bigint", _ => "integer" }, n == 0 ? null : n switch
                            {
                                1 => (short)d[0], 2 => BinaryPrimitives.ReadInt16LittleEndian(d),
                                8 => BinaryPrimitives.ReadInt64LittleEndian(d), _ => (object)BinaryPrimitives.ReadInt32LittleEndian(d),
                            })),
                            0x68 => (name, V("boolean", n == 0 ? null : d[0] != 0)),
                            0x6D => (name, V("double precision", n == 0 ? null : n == 4 ? BitConverter.ToSingle(d) : BitConverter.ToDouble(d))),
                            0x6E => (name, V("numeric(19,4)", n == 0 ? null : (decimal)(n == 4 ? BinaryPrimitives.ReadInt32LittleEndian(d)
                                : ((long)BinaryPrimitives.ReadInt32LittleEndian(d) << 32) | BinaryPrimitives.ReadUInt32LittleEndian(d.AsSpan(4))) / 10000m)),
                            0x24 => (name, V("uuid", n == 0 ? null : new Guid(d))),
                            _ => (name, V("timestamp(3)", n == 0 ? null : n == 4
                                ? new DateTime(1900, 1, 1).AddDays(BinaryPrimitives.ReadUInt16LittleEndian(d)).AddMinutes(BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(2)))
                                : new DateTime(1900, 1, 1).AddDays(BinaryPrimitives.ReadInt32LittleEndian(d)).AddTicks(BinaryPrimitives.ReadUInt32LittleEndian(d.AsSpan(4)) * TimeSpan.TicksPerSecond / 300))),
                        };
                    }
                case 0x6A or 0x6C:
                    {
                        U8(); U8(); int scale = U8();
                        int n = U8();
                        if (n == 0) return (name, V("numeric", null));
                        var sign = U8();
                        var mag = new BigInteger(Bytes(n - 1), isUnsigned: true);
                        var v = (decimal)mag / (decimal)BigInteger.Pow(10, scale);
                        return (name, V("numeric", sign == 1 ? v : -v));
                    }
                case 0x28:
                    {
                        int n = U8();
                        return (name, V("date", n == 0 ? null : DateTime.MinValue.AddDays(Days(Bytes(3)))));
                    }
                case 0x29 or 0x2A or 0x2B:
                    {
                        int scale = U8();
                        int n = U8();
                        if (n == 0) return (name, V(type == 0x29 ? "time" : "timestamp(6)", null));
                        int tl = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                        var tb = Bytes(tl);
                        long units = 0;
                        for (int k = tl - 1; k >= 0; k--) units = (units << 8) | tb[k];
                        var time = units * (long)Math.Pow(10, 7 - scale);
                        if (type == 0x29) return (name, V("time", new TimeSpan(time)));
                        var dt = DateTime.MinValue.AddDays(Days(Bytes(3))).AddTicks(time);
                        if (type == 0x2B) dt = dt.AddMinutes(BinaryPrimitives.ReadInt16LittleEndian(Bytes(2)));
                        return (name, V("timestamp(6)", dt));
                    }
                case 0xE7 or 0xEF or 0xA7 or 0xAF or 0xA5 or 0xAD:
                    {
                        var max = U16();
                        bool text = type is not (0xA5 or 0xAD);
                        if (text) Bytes(5);
                        byte[]? d;
                        if (max == 0xFFFF) d = Plp();
                        else { var n = U16(); d = n == 0xFFFF ? null : Bytes(n); }
                        if (!text) return (name, V("bytea", d));
                        var unicode = type is 0xE7 or 0xEF;
                        return (name, V("varchar", d == null ? null : unicode ? Encoding.Unicode.GetString(d) : Encoding.Latin1.GetString(d)));
                    }
                case 0x63 or 0x23 or 0x22:
                    {
                        I32();
                        if (type != 0x22) Bytes(5);
                        int n = I32();
                        var d = n < 0 ? null : Bytes(n);
                        return (name, type switch
                        {
                            0x63 => V("text", d == null ? null : Encoding.Unicode.GetString(d)),
                            0x23 => V("text", d == null ? null : Encoding.Latin1.GetString(d)),
                            _ => V("bytea", d),
                        });
                    }
                default: throw new TSqlException($"不支持的参数类型 0x{type:X2}");
            }
        }

        static int Days(byte[] d) => d[0] | d[1] << 8 | d[2] << 16;
        static Var V(string type, object? value) => new(type) { Value = value };
    }
}

static class TdsText
{
    public static byte[] BVarChar(string s) => [(byte)s.Length, .. Encoding.Unicode.GetBytes(s)];
}

/// <summary>Builds the token stream of one response.</summary>
public sealed class TokenWriter : ISink
{
    readonly MemoryStream ms = new();
    readonly BinaryWriter w;
    public TokenWriter() { w = new BinaryWriter(ms); }
    public byte[] ToArray() => ms.ToArray();

    public void Token(byte token, byte[] body) { w.Write(token); w.Write((ushort)body.Length); w.Write(body); }

    public void EnvChange(byte type, byte[] newValue, byte[] oldValue) => Token(0xE3, [type, .. newValue, .. oldValue]);

    public void Done(byte token, ushort status, ushort curCmd, long count)
    {
        w.Write(token); w.Write(status); w.Write(curCmd); w.Write(count);
    }

    public void Done(bool inProc, byte curCmd, long? count)
        => Done(inProc ? (byte)0xFF : (byte)0xFD, (ushort)(0x01 | (count != null ? 0x10 : 0)), curCmd, count ?? 0);

    public void ReturnStatus(int v) { w.Write((byte)0x79); w.Write(v); }

    public void Error(int number, byte state, byte cls, string text)
    {
        var b = new MemoryStream();
        var bw = new BinaryWriter(b);
        bw.Write(number); bw.Write(state); bw.Write(cls);
        bw.Write((ushort)text.Length); bw.Write(Encoding.Unicode.GetBytes(text));
        // The server name, procedure name and line number are fixed here, so errors never point at
        // the real source line as SQL Server's errors do.
        bw.Write(TdsText.BVarChar("standin")); bw.Write(TdsText.BVarChar("")); bw.Write(1);
        Token(0xAA, b.ToArray());
    }

    public void Result(List<Column> cols, List<object?[]> rows)
    {
        var kinds = new Kind[cols.Count];
        w.Write((byte)0x81); w.Write((ushort)cols.Count);
        for (int i = 0; i < cols.Count; i++)
        {
            var c = cols[i];
            var k = kinds[i] = KindOf(c, rows.Select(r => r[i]));
            // Every column is announced as nullable and without real type details: text goes out
            // as nvarchar(max), any timestamp as datetime2(7), and decimals as precision 38 when
            // the precision is unknown, whereas SQL Server reports the declared types and
            // nullability.
            w.Write(0); w.Write((ushort)0x0001);                    // user type, flags: nullable
            w.Write(k.Type);
            switch (k.Type)
            {
                case 0x26 or 0x68 or 0x6D: w.Write(k.Len); break;
                case 0x6A: w.Write((byte)17); w.Write(k.Prec); w.Write(k.Scale); break;
                case 0x2A: w.Write((byte)7); break;
                case 0x28: break;
                case 0xE7: w.Write((ushort)0xFFFF); w.Write(TdsConnection.Collation); break;
                case 0xA5: w.Write((ushort)0xFFFF); break;
            }
            w.Write(TdsText.BVarChar(c.Name.Length > 128 ? c.Name[..128] : c.Name));
        }
        foreach (var row in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < row.Length; i++) Value(kinds[i], row[i]);
        }
    }

    readonly record struct Kind(byte Type, byte Len, byte Prec, byte Scale);

    static Kind KindOf(Column c, IEnumerable<object?> values)
    {
        var t = c.PgType;
        if (t == "integer") return new(0x26, 4, 0, 0);
        if (t == "bigint") return new(0x26, 8, 0, 0);
        if (t == "smallint") return new(0x26, 2, 0, 0);
        if (t == "boolean") return new(0x68, 1, 0, 0);
        if (t == "double precision") return new(0x6D, 8, 0, 0);
        if (t == "real") return new(0x6D, 4, 0, 0);
        if (t == "date") return new(0x28, 0, 0, 0);
        if (t.StartsWith("timestamp")) return new(0x2A, 0, 0, 0);
        if (t == "bytea") return new(0xA5, 0, 0, 0);
        if (t.StartsWith("numeric"))
        {
            int scale = c.Scale >= 0 ? c.Scale : values.OfType<decimal>().Select(d => (int)d.Scale).DefaultIfEmpty(0).Max();
            return new(0x6A, 0, (byte)(c.Precision > 0 ? c.Precision : 38), (byte)scale);
        }
        return new(0xE7, 0, 0, 0);
    }

    void Value(Kind k, object? v)
    {
        if (v == null)
        {
            if (k.Type is 0xE7 or 0xA5) w.Write(ulong.MaxValue); else w.Write((byte)0);
            return;
        }
        switch (k.Type)
        {
            case 0x26:
                w.Write(k.Len);
                var l = Convert.ToInt64(v, CultureInfo.InvariantCulture);
                if (k.Len == 4) w.Write((int)l); else if (k.Len == 2) w.Write((short)l); else w.Write(l);
                break;
            case 0x68: w.Write((byte)1); w.Write((byte)((bool)v ? 1 : 0)); break;
            case 0x6D:
                w.Write(k.Len);
                if (k.Len == 4) w.Write(Convert.ToSingle(v, CultureInfo.InvariantCulture)); else w.Write(Convert.ToDouble(v, CultureInfo.InvariantCulture));
                break;
            case 0x6A:
                {
                    var d = Convert.ToDecimal(v, CultureInfo.InvariantCulture);
                    var mag = new BigInteger(decimal.Round(Math.Abs(d) * (decimal)Math.Pow(10, k.Scale), 0));
                    var bytes = new byte[16];
                    mag.TryWriteBytes(bytes, out _, isUnsigned: true);
                    w.Write((byte)17); w.Write((byte)(d < 0 ? 0 : 1)); w.Write(bytes);
                    break;
                }
            case 0x28: w.Write((byte)3); Days(Date(v)); break;
            case 0x2A:
                {
                    var dt = Date(v);
                    w.Write((byte)8);
                    var ticks = dt.TimeOfDay.Ticks;
                    for (int i = 0; i < 5; i++) w.Write((byte)(ticks >> (8 * i)));
                    Days(dt);
                    break;
                }
            case 0xA5: Plp((byte[])v); break;
            default:
                Plp(Encoding.Unicode.GetBytes(v switch
                {
                    IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                    _ => v.ToString() ?? "",
                }));
                break;
        }
    }

    static DateTime Date(object v) => v switch { DateTime d => d, DateOnly d => d.ToDateTime(TimeOnly.MinValue), DateTimeOffset o => o.LocalDateTime, _ => DateTime.Parse(v.ToString()!, CultureInfo.InvariantCulture) };

    void Days(DateTime d)
    {
        var days = (int)(d.Date.Ticks / TimeSpan.TicksPerDay);
        w.Write((byte)days); w.Write((byte)(days >> 8)); w.Write((byte)(days >> 16));
    }

    void Plp(byte[] d)
    {
        w.Write((ulong)d.Length);
        if (d.Length > 0) { w.Write(d.Length); w.Write(d); }
        w.Write(0);
    }
}
