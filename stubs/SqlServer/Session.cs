// Stand-in for SQL Server (test and development only): runs T-SQL batches for one client connection on
// one PostgreSQL connection. Control flow, variables, procedures, THROW and transactions are carried out
// here; every query statement is translated (TSql.cs) and run by PostgreSQL.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using Npgsql;

namespace SqlServerStandIn;

public sealed class Var(string type)
{
    public string Type { get; } = type;
    public object? Value { get; set; }
    public string? Table { get; init; }
}

public sealed record Column(string Name, string PgType, int Precision, int Scale);

/// <summary>Where the results go: the TDS writer, or the console when loading scripts.</summary>
public interface ISink
{
    void Result(List<Column> cols, List<object?[]> rows);
    void Done(bool inProc, byte curCmd, long? count);
}

sealed record ProcParam(string Name, string Type, List<Tok>? Default, bool Output);
sealed record Proc(string Name, List<ProcParam> Params, List<Stmt> Body);

sealed class ReturnSignal : Exception;
sealed class BreakSignal : Exception;

public sealed class Session(NpgsqlConnection pg)
{
    static readonly ConcurrentDictionary<string, (string Src, Proc Proc)> Procs = new();
    static int tempSeq;

    public NpgsqlConnection Pg { get; } = pg;
    public int TranCount { get; private set; }
    bool noCount;
    long rowCount;
    int depth;
    ISink sink = null!;
    readonly List<string> temps = [];
    readonly HashSet<string> savepoints = [];

    /// <summary>
    /// DATEDIFF with any part other than day, month, year, hour or minute falls to the ELSE branch
    /// and counts seconds, so week, quarter or millisecond give seconds here, where SQL Server
    /// counts boundaries of that part.
    /// </summary>
    public const string Bootstrap = """
        CREATE SCHEMA IF NOT EXISTS tsql;
        CREATE TABLE IF NOT EXISTS tsql.procs (name text PRIMARY KEY, source text NOT NULL);
        CREATE TABLE IF NOT EXISTS tsql.names (name text PRIMARY KEY, spelled text NOT NULL);
        CREATE OR REPLACE FUNCTION tsql.getdate() RETURNS timestamp(3) LANGUAGE sql STABLE AS 'SELECT localtimestamp(3)';
        CREATE OR REPLACE FUNCTION tsql.db_name() RETURNS varchar LANGUAGE sql STABLE AS 'SELECT current_database()::varchar';
        CREATE OR REPLACE FUNCTION tsql.dateadd(p text, n numeric, d timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE STRICT
            AS $$SELECT d + (n || ' ' || p)::interval$$;
        CREATE OR REPLACE FUNCTION tsql.datediff(p text, a timestamp, b timestamp) RETURNS integer LANGUAGE sql IMMUTABLE STRICT AS $$
            SELECT CASE p WHEN 'day' THEN b::date - a::date
                WHEN 'month' THEN ((extract(year FROM b) - extract(year FROM a)) * 12 + extract(month FROM b) - extract(month FROM a))::integer
                WHEN 'year' THEN (extract(year FROM b) - extract(year FROM a))::integer
                WHEN 'hour' THEN floor(extract(epoch FROM date_trunc('hour', b) - date_trunc('hour', a)) / 3600)::integer
                WHEN 'minute' THEN floor(extract(epoch FROM date_trunc('minute', b) - date_trunc('minute', a)) / 60)::integer
                ELSE floor(extract(epoch FROM date_trunc('second', b) - date_trunc('second', a)))::integer END$$;
        CREATE OR REPLACE AGGREGATE tsql.sum(integer) (SFUNC = int4pl, STYPE = integer);
        CREATE OR REPLACE FUNCTION tsql.textplus(text, text) RETURNS text LANGUAGE sql IMMUTABLE STRICT AS 'SELECT $1 || $2';
        CREATE OR REPLACE FUNCTION tsql.booleq(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE STRICT AS 'SELECT $1 = ($2 <> 0)';
        CREATE OR REPLACE FUNCTION tsql.boolne(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE STRICT AS 'SELECT $1 <> ($2 <> 0)';
        DO $$ BEGIN
            CREATE OPERATOR tsql.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = tsql.textplus);
            CREATE OPERATOR tsql.= (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = tsql.booleq);
            CREATE OPERATOR tsql.<> (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = tsql.boolne);
        EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL; END $$;
        UPDATE pg_cast SET castcontext = 'a' WHERE castsource = 'integer'::regtype AND casttarget = 'boolean'::regtype;
        """;

    /// <summary>Per connection: T-SQL names first, then PostgreSQL's; the machine's time zone; the spellings that scripts loaded.</summary>
    public void Prepare()
    {
        using var c = new NpgsqlCommand($"SET search_path = public, tsql, pg_catalog; SET TimeZone = '{TimeZoneInfo.Local.Id}'; SELECT name, spelled FROM tsql.names", Pg);
        using var r = c.ExecuteReader();
        while (r.Read()) Translator.Spellings.TryAdd(r.GetString(0), r.GetString(1));
    }

    /// <summary>After loading scripts: keeps the spellings they declared for the server, another process.</summary>
    public void KeepSpellings()
    {
        var kept = Translator.Spellings.ToArray();
        using var c = new NpgsqlCommand("INSERT INTO tsql.names SELECT * FROM unnest(@n, @s) ON CONFLICT DO NOTHING", Pg);
        c.Parameters.AddWithValue("n", kept.Select(x => x.Key).ToArray());
        c.Parameters.AddWithValue("s", kept.Select(x => x.Value).ToArray());
        c.ExecuteNonQuery();
    }

    public void Reset()
    {
        if (TranCount > 0) Rollback();
        noCount = false;
    }

    /// <summary>Runs one batch; an error stops it, rolls back an open transaction and is thrown to the caller.</summary>
    public void Execute(string sql, Dictionary<string, Var>? parameters, ISink output, bool inProc)
    {
        sink = output;
        depth = inProc ? 1 : 0;
        var scope = parameters ?? new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
        try
        {
            Run(Parser.Parse(Lexer.Lex(sql)), scope);
        }
        catch (ReturnSignal) { }
        catch (Exception)
        {
            // SQL Server with XACT_ABORT off leaves the transaction open after many errors, such
            // as a constraint violation, and runs the next statement; here any error rolls back
            // and ends the batch.
            if (TranCount > 0) Rollback();
            throw;
        }
        finally
        {
            foreach (var t in temps) Pg0($"DROP TABLE IF EXISTS {t}", quiet: true);
            temps.Clear();
        }
    }

    public void Begin() { if (TranCount++ == 0) Pg0("BEGIN"); }

    public void Commit()
    {
        if (TranCount == 0) throw new TSqlException("COMMIT TRANSACTION 请求没有对应的 BEGIN TRANSACTION。", 3902);
        if (--TranCount == 0) { Pg0("COMMIT"); savepoints.Clear(); }
    }

    public void Rollback()
    {
        if (TranCount == 0) throw new TSqlException("ROLLBACK TRANSACTION 请求没有对应的 BEGIN TRANSACTION。", 3903);
        TranCount = 0;
        savepoints.Clear();
        Pg0("ROLLBACK", quiet: true);
    }

    void Pg0(string sql, bool quiet = false)
    {
        try { using var c = new NpgsqlCommand(sql, Pg); c.ExecuteNonQuery(); }
        catch when (quiet) { }
    }

    void Run(List<Stmt> body, Dictionary<string, Var> scope)
    {
        foreach (var s in body) Run(s, scope);
    }

    void Run(Stmt s, Dictionary<string, Var> scope)
    {
        switch (s)
        {
            case BlockStmt b: Run(b.Body, scope); break;
            case IfStmt f:
                if (Truth(f.Cond, scope)) Run(f.Then, scope);
                else if (f.Else != null) Run(f.Else, scope);
                break;
            case WhileStmt w:
                try { while (Truth(w.Cond, scope)) Run(w.Body, scope); }
                catch (BreakSignal) { }
                break;
            case SimpleStmt x: Simple(x.Toks, scope); break;
        }
    }

    void Simple(List<Tok> t, Dictionary<string, Var> scope)
    {
        switch (t[0].U)
        {
            case "DECLARE": Declare(t, scope); break;
            case "SET":
                if (t.Count > 2 && t[1].Kind == K.Var && t[2].IsOp("="))
                    Assign(scope, t[1], Eval(t.GetRange(3, t.Count - 3), scope));
                else if (t.Count > 2 && t[1].Is("NOCOUNT")) noCount = t[2].Is("ON");
                break;   // other SET options have no effect here
            case "SELECT" when t.Count > 2 && t[1].Kind == K.Var && t[2].IsOp("="): SelectAssign(t, scope); break;
            case "SELECT" or "INSERT" or "UPDATE" or "DELETE" or "WITH" or "TRUNCATE" or "DROP": Query(t, scope); break;
            case "EXEC" or "EXECUTE": Exec(t, scope); break;
            // The value after RETURN is neither evaluated nor kept, while SQL Server hands it to
            // the caller as the return status.
            case "RETURN": throw new ReturnSignal();
            case "BREAK": throw new BreakSignal();
            case "THROW":
                {
                    var a = Translator.Args(t, 1, t.Count);
                    // THROW with no arguments, which SQL Server accepts inside a CATCH block to
                    // rethrow the current error, raises this error here instead.
                    if (a.Count < 3) throw new TSqlException("THROW 需要 3 个参数");
                    var num = System.Convert.ToInt32(Eval(t.GetRange(a[0].a, a[0].b - a[0].a), scope));
                    var msg = System.Convert.ToString(Eval(t.GetRange(a[1].a, a[1].b - a[1].a), scope), CultureInfo.InvariantCulture) ?? "";
                    var st = System.Convert.ToByte(Eval(t.GetRange(a[2].a, a[2].b - a[2].a), scope));
                    throw new TSqlException(msg, num, st);
                }
            case "RAISERROR":
                {
                    int open = 1, close = Translator.Close(t, open, t.Count);
                    var a = Translator.Args(t, open + 1, close).Select(r => Eval(t.GetRange(r.a, r.b - r.a), scope)).ToList();
                    var msg = System.Convert.ToString(a[0], CultureInfo.InvariantCulture) ?? "";
                    int k = 3;
                    msg = System.Text.RegularExpressions.Regex.Replace(msg, "%[sdi]",
                        m => k < a.Count ? System.Convert.ToString(a[k++], CultureInfo.InvariantCulture) ?? "" : m.Value);
                    // At severity 10 or lower the message is dropped, where SQL Server sends it as
                    // an informational message; only bare %s, %d and %i are filled in, so a width
                    // such as %5d stays as written.
                    if (System.Convert.ToInt32(a[1]) > 10) throw new TSqlException(msg, 50000, System.Convert.ToByte(a[2]));
                    break;
                }
            // PRINT is ignored: its expression is not evaluated and no message reaches the client,
            // unlike SQL Server.
            case "PRINT": break;
            case "BEGIN": Begin(); break;
            case "COMMIT": Commit(); break;
            case "SAVE": Pg0("SAVEPOINT " + Translator.Ident(t[^1].Text)); savepoints.Add(t[^1].Text); break;
            case "ROLLBACK" when savepoints.Contains(t[^1].Text): Pg0("ROLLBACK TO SAVEPOINT " + Translator.Ident(t[^1].Text)); break;
            case "ROLLBACK": Rollback(); break;
            case "CREATE" or "ALTER": Create(t, scope); break;
            // CONTINUE, which the parser lets through, also ends here as unsupported, whereas SQL
            // Server jumps to the next pass of the loop.
            default: throw new TSqlException($"不支持的语句：{t[0].Text}");
        }
    }

    // ---- variables -----------------------------------------------------------------------------

    void Declare(List<Tok> t, Dictionary<string, Var> scope)
    {
        foreach (var (a, b) in Translator.Args(t, 1, t.Count))
        {
            int i = a + 1;
            var name = t[a].Text;
            if (t[i].Is("AS")) i++;
            if (t[i].Is("TABLE"))
            {
                var temp = "tv_" + Interlocked.Increment(ref tempSeq);
                int close = Translator.Close(t, i + 1, b);
                Pg0($"CREATE TEMP TABLE {temp} ({ColumnDefs(t, i + 2, close, scope)})");
                temps.Add(temp);
                scope[name] = new Var("table") { Table = temp };
                continue;
            }
            var v = new Var(Translator.MapType(Translator.TakeType(t, ref i)));
            scope[name] = v;
            if (i < b && t[i].IsOp("=")) v.Value = To(Eval(t.GetRange(i + 1, b - i - 1), scope), v.Type);
        }
    }

    void Assign(Dictionary<string, Var> scope, Tok name, object? value)
    {
        if (!scope.TryGetValue(name.Text, out var v)) throw new TSqlException($"必须声明标量变量 \"{name.Text}\"。", 137);
        v.Value = To(value, v.Type);
    }

    Translator Tr(Dictionary<string, Var> scope) => new(
        x => scope.TryGetValue(x.Text, out var v) ? v.Table ?? Literal(v.Value, v.Type)
            : x.U == "@@TRANCOUNT" ? TranCount.ToString(CultureInfo.InvariantCulture) : null,
        () => rowCount.ToString(CultureInfo.InvariantCulture));

    bool Truth(List<Tok> cond, Dictionary<string, Var> scope)
        => Scalar("SELECT CASE WHEN " + Tr(scope).Translate(cond) + " THEN 1 ELSE 0 END") is int n && n == 1;

    object? Eval(List<Tok> e, Dictionary<string, Var> scope)
    {
        if (e.Count == 1 && e[0].Kind == K.Var && scope.TryGetValue(e[0].Text, out var v)) return v.Value;
        if (e.Count == 1 && e[0].Kind == K.Str) return e[0].Text;
        if (e.Count == 1 && e[0].Is("NULL")) return null;
        if (e.Count == 1 && e[0].Kind == K.Num && int.TryParse(e[0].Text, out var n)) return n;
        return Scalar("SELECT " + Tr(scope).Translate(e));
    }

    object? Scalar(string sql)
    {
        using var c = new NpgsqlCommand(sql, Pg);
        var r = c.ExecuteScalar();
        return r is DBNull ? null : r;
    }

    void SelectAssign(List<Tok> t, Dictionary<string, Var> scope)
    {
        // SELECT @a = x, @b = y [FROM …]: the values of the last row
        int end = t.Count, depth = 0;
        for (int k = 1; k < t.Count; k++)
        {
            if (t[k].IsOp("(")) depth++; else if (t[k].IsOp(")")) depth--;
            else if (depth == 0 && (t[k].Is("FROM") || t[k].Is("WHERE") || t[k].Is("ORDER") || t[k].Is("GROUP"))) { end = k; break; }
        }
        var items = Translator.Args(t, 1, end);
        var sel = new List<Tok> { t[0] };
        var names = new List<Tok>();
        foreach (var (a, b) in items)
        {
            if (sel.Count > 1) sel.Add(new Tok(K.Op, ","));
            names.Add(t[a]);
            sel.AddRange(t.GetRange(a + 2, b - a - 2));
        }
        sel.AddRange(t.GetRange(end, t.Count - end));
        using var c = new NpgsqlCommand(Tr(scope).Translate(sel), Pg);
        using var r = c.ExecuteReader();
        object?[]? last = null;
        long n = 0;
        while (r.Read()) { last = new object?[r.FieldCount]; for (int i = 0; i < r.FieldCount; i++) last[i] = r.IsDBNull(i) ? null : r.GetValue(i); n++; }
        r.Close();
        if (last != null) for (int i = 0; i < names.Count; i++) Assign(scope, names[i], last[i]);
        rowCount = n;
    }

    // ---- queries -------------------------------------------------------------------------------

    void Query(List<Tok> t, Dictionary<string, Var> scope)
    {
        var tr = Tr(scope);
        string sql;
        int output = t[0].Is("INSERT") ? t.FindIndex(x => x.Is("OUTPUT")) : -1;
        if (output > 0)
        {
            int into = t.FindIndex(output, x => x.Is("INTO") || x.Is("VALUES") || x.Is("SELECT"));
            var cols = t.GetRange(output + 1, into - output - 1);
            cols.RemoveAll(x => x.Is("INSERTED"));
            cols.RemoveAll(x => x.IsOp("."));
            int rest = t[into].Is("INTO") ? into + 2 : into;
            var insert = t.GetRange(0, output).Concat(t.GetRange(rest, t.Count - rest)).ToList();
            sql = tr.Translate(insert) + " RETURNING " + tr.Translate(cols);
            if (t[into].Is("INTO"))
            {
                var target = tr.Translate(t.GetRange(into + 1, 1));
                sql = $"WITH \"__o\" AS ({sql}) INSERT INTO {target} SELECT * FROM \"__o\"";
            }
        }
        else sql = tr.Translate(t);
        Run(sql, t[0].U switch { "INSERT" => (byte)0xC3, "DELETE" => (byte)0xC4, "UPDATE" => (byte)0xC5, _ => (byte)0xC1 }, tr);
    }

    void Run(string sql, byte curCmd, Translator? tr = null)
    {
        using var c = new NpgsqlCommand(sql, Pg);
        using var r = c.ExecuteReader();
        if (r.FieldCount > 0)
        {
            var schema = r.GetColumnSchema();
            var cols = schema.Select((s, i) => new Column(r.GetName(i) == "?column?" ? "" : tr?.Spelled(r.GetName(i)) ?? r.GetName(i),
                r.GetDataTypeName(i), s.NumericPrecision ?? 0, s.NumericScale ?? -1)).ToList();
            var rows = new List<object?[]>();
            while (r.Read())
            {
                var row = new object?[r.FieldCount];
                for (int i = 0; i < row.Length; i++) row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
                rows.Add(row);
            }
            rowCount = rows.Count;
            sink.Result(cols, rows);
            sink.Done(depth > 0, 0xC1, noCount ? null : rows.Count);
        }
        else
        {
            r.Close();
            rowCount = Math.Max(0, r.RecordsAffected);
            sink.Done(depth > 0, curCmd, noCount || curCmd == 0xC1 ? null : rowCount);
        }
    }

    // ---- procedures ----------------------------------------------------------------------------

    void Exec(List<Tok> t, Dictionary<string, Var> scope)
    {
        int i = 1;
        if (t[i].Kind == K.Var && t[i + 1].IsOp("=")) i += 2;     // EXEC @rc = proc: status not kept
        var name = t[i].Text; i++;
        // Only the last part of a dotted name is kept, so the schema plays no part in finding a
        // procedure, unlike SQL Server.
        while (i + 1 < t.Count && t[i].IsOp(".")) { name = t[i + 1].Text; i += 2; }
        var proc = Load(name);
        var args = Translator.Args(t, i, t.Count);
        var local = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
        var outputs = new List<(Tok caller, string param)>();
        for (int k = 0; k < args.Count; k++)
        {
            var (a, b) = args[k];
            bool isOut = t[b - 1].Is("OUTPUT") || t[b - 1].Is("OUT");
            if (isOut) b--;
            ProcParam p;
            if (t[a].Kind == K.Var && a + 1 < b && t[a + 1].IsOp("="))
            {
                p = proc.Params.FirstOrDefault(x => string.Equals(x.Name, t[a].Text, StringComparison.OrdinalIgnoreCase))
                    ?? throw new TSqlException($"{proc.Name} 没有参数 {t[a].Text}。", 8145);
                a += 2;
            }
            else p = k < proc.Params.Count ? proc.Params[k] : throw new TSqlException($"为过程 {proc.Name} 指定的参数过多。", 8144);
            if (t[a].Is("DEFAULT")) continue;
            local[p.Name] = new Var(p.Type) { Value = To(Eval(t.GetRange(a, b - a), scope), p.Type) };
            if (isOut && p.Output && t[a].Kind == K.Var) outputs.Add((t[a], p.Name));
        }
        foreach (var p in proc.Params.Where(p => !local.ContainsKey(p.Name)))
        {
            if (p.Default == null) throw new TSqlException($"过程或函数 '{proc.Name}' 需要参数 '{p.Name}'，但未提供该参数。", 201);
            local[p.Name] = new Var(p.Type) { Value = To(Eval(p.Default, local), p.Type) };
        }
        depth++;
        try { Run(proc.Body, local); }
        catch (ReturnSignal) { }
        finally { depth--; }
        foreach (var (caller, param) in outputs) Assign(scope, caller, local[param].Value);
    }

    Proc Load(string name)
    {
        var key = name.ToLowerInvariant();
        using var c = new NpgsqlCommand("SELECT source FROM tsql.procs WHERE name = @n", Pg);
        c.Parameters.AddWithValue("n", key);
        var src = c.ExecuteScalar() as string ?? throw new TSqlException($"找不到存储过程 '{name}'。", 2812);
        if (Procs.TryGetValue(key, out var hit) && hit.Src == src) return hit.Proc;
        var proc = ParseProc(Lexer.Lex(src));
        Procs[key] = (src, proc);
        return proc;
    }

    static Proc ParseProc(List<Tok> t)
    {
        int i = 1;
        if (t[i].Is("OR")) i += 2;
        i++;                                                 // PROC / PROCEDURE
        var name = t[i++].Text;
        while (t[i].IsOp(".")) { name = t[i + 1].Text; i += 2; }
        bool paren = t[i].IsOp("(");
        if (paren) i++;
        var ps = new List<ProcParam>();
        while (t[i].Kind == K.Var)
        {
            var pn = t[i++].Text;
            if (t[i].Is("AS")) i++;
            var type = Translator.MapType(Translator.TakeType(t, ref i));
            List<Tok>? def = null;
            if (t[i].IsOp("="))
            {
                int st = ++i;
                while (!(t[i].IsOp(",") || t[i].Is("AS") || t[i].Is("OUTPUT") || t[i].Is("OUT") || t[i].IsOp(")"))) i++;
                def = t.GetRange(st, i - st);
            }
            bool output = false;
            while (t[i].Is("OUTPUT") || t[i].Is("OUT") || t[i].Is("READONLY")) output |= !t[i++].Is("READONLY");
            ps.Add(new ProcParam(pn, type, def, output));
            if (t[i].IsOp(",")) i++;
        }
        if (paren && t[i].IsOp(")")) i++;
        while (!t[i].Is("AS")) i++;
        i++;
        return new Proc(name, ps, Parser.Parse(t.GetRange(i, t.Count - i)));
    }

    // ---- DDL -----------------------------------------------------------------------------------

    void Create(List<Tok> t, Dictionary<string, Var> scope)
    {
        int i = 1;
        if (t[i].Is("OR")) i += 2;
        var what = t[i].U;
        if (what is "PROC" or "PROCEDURE")
        {
            var proc = ParseProc(t);
            // CREATE PROCEDURE on a stored name replaces its source, where SQL Server raises an
            // error unless ALTER or CREATE OR ALTER is used.
            using var c = new NpgsqlCommand("INSERT INTO tsql.procs (name, source) VALUES (@n, @s) ON CONFLICT (name) DO UPDATE SET source = EXCLUDED.source", Pg);
            c.Parameters.AddWithValue("n", proc.Name.ToLowerInvariant());
            c.Parameters.AddWithValue("s", Detok(t));
            c.ExecuteNonQuery();
            sink.Done(depth > 0, 0, null);
            return;
        }
        if (what == "VIEW")
        {
            int a = t.FindIndex(i, x => x.Is("AS"));
            var tr = Tr(scope);
            // CREATE VIEW becomes CREATE OR REPLACE VIEW, so an existing view is replaced instead
            // of raising SQL Server's error.
            Run($"CREATE OR REPLACE VIEW {tr.Translate(t, i + 1, a)} AS {tr.Translate(t, a + 1, t.Count)}", 0);
            return;
        }
        if (what == "TABLE")
        {
            int open = t.FindIndex(i, x => x.IsOp("("));
            int close = Translator.Close(t, open, t.Count);
            Run($"CREATE TABLE {Tr(scope).Translate(t, i + 1, open)} ({ColumnDefs(t, open + 1, close, scope)})", 0);
            return;
        }
        // CREATE [UNIQUE] INDEX …
        Run(Tr(scope).Translate(t.Where(x => !x.Is("CLUSTERED") && !x.Is("NONCLUSTERED")).ToList()), 0);
    }

    string ColumnDefs(List<Tok> t, int from, int to, Dictionary<string, Var> scope)
    {
        var tr = Tr(scope);
        var defs = new List<string>();
        foreach (var (a0, b) in Translator.Args(t, from, to))
        {
            var d = t.GetRange(a0, b - a0).Where(x => !x.Is("CLUSTERED") && !x.Is("NONCLUSTERED") && !x.Is("PERSISTED")).ToList();
            // CONSTRAINT name … → …
            for (int k = d.FindIndex(x => x.Is("CONSTRAINT")); k >= 0; k = d.FindIndex(x => x.Is("CONSTRAINT"))) d.RemoveRange(k, 2);
            if (d[0].Kind == K.Word && (d[0].Is("PRIMARY") || d[0].Is("UNIQUE") || d[0].Is("FOREIGN") || d[0].Is("CHECK")))
            {
                defs.Add(tr.Translate(d)); continue;
            }
            var col = Translator.Ident(d[0].Text);
            if (d[1].Is("AS"))
            {
                // computed column: name AS expr → a stored generated column; its type from an outer CAST
                var expr = d.GetRange(2, d.Count - 2);
                // Without an outer CAST a computed column is numeric whatever its expression's
                // type, where SQL Server derives the type from the expression; each one is also
                // stored, even without PERSISTED.
                string type = "numeric";
                if (expr[0].IsOp("(") && Translator.Close(expr, 0, expr.Count) == expr.Count - 1) expr = expr.GetRange(1, expr.Count - 2);
                if (expr[0].Is("CAST") && Translator.Close(expr, 1, expr.Count) == expr.Count - 1)
                {
                    int asAt = expr.FindLastIndex(x => x.Is("AS"));
                    type = Translator.MapType(expr.GetRange(asAt + 1, expr.Count - asAt - 2));
                }
                defs.Add($"{col} {type} GENERATED ALWAYS AS ({tr.Translate(expr)}) STORED");
                continue;
            }
            int i = 1;
            var sb = new StringBuilder(col + " " + Translator.MapType(Translator.TakeType(d, ref i)));
            if (i < d.Count && d[i].Is("IDENTITY"))
            {
                sb.Append(" GENERATED BY DEFAULT AS IDENTITY");
                i++;
                if (i < d.Count && d[i].IsOp("(")) i = Translator.Close(d, i, d.Count) + 1;
            }
            if (i < d.Count) sb.Append(' ').Append(tr.Translate(d, i, d.Count));
            defs.Add(sb.ToString());
        }
        return string.Join(", ", defs);
    }

    static string Detok(List<Tok> t) => string.Join(" ", t.Select(x => x.Kind switch
    {
        K.Str => "N'" + x.Text.Replace("'", "''") + "'",
        K.QIdent => "[" + x.Text.Replace("]", "]]") + "]",
        K.Hex => "0x" + x.Text,
        _ => x.Text,
    }));

    // ---- values --------------------------------------------------------------------------------

    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public static string Literal(object? v, string type) => v switch
    {
        null when type.StartsWith("varchar") => "NULL",    // an untyped NULL (nvarchar) converts to any column type
        null => $"CAST(NULL AS {type})",
        bool b => b ? "TRUE" : "FALSE",
        string s => $"CAST({Translator.Lit(s)} AS {(type.StartsWith("varchar") || type == "text" ? "varchar" : type)})",
        DateTime d => $"CAST('{d.ToString("yyyy-MM-dd HH:mm:ss.ffffff", Inv)}' AS {type})",
        DateOnly d => $"CAST('{d.ToString("yyyy-MM-dd", Inv)}' AS {type})",
        TimeSpan ts => $"CAST('{ts.ToString("c", Inv)}' AS {type})",
        byte[] bytes => $"'\\x{System.Convert.ToHexString(bytes)}'::bytea",
        double f => $"CAST('{f.ToString("R", Inv)}' AS {type})",
        IFormattable f => $"CAST({f.ToString(null, Inv)} AS {type})",
        _ => $"CAST({Translator.Lit(v.ToString() ?? "")} AS {type})",
    };

    /// <summary>A value converted as T-SQL converts on assignment to a variable or parameter of that type.</summary>
    public static object? To(object? v, string type)
    {
        if (v == null || v is DBNull) return null;
        // A string keeps its full length here, where SQL Server cuts it to the variable's declared
        // length, and a datetime becomes yyyy-MM-dd HH:mm:ss.fff rather than SQL Server's default
        // style 0 text.
        if (type.StartsWith("varchar") || type == "text")
            return v switch
            {
                string s => s,
                bool b => b ? "1" : "0",
                DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv),
                IFormattable f => f.ToString(null, Inv),
                _ => v.ToString(),
            };
        if (v is string str && type != "bytea") v = str.Trim();
        // For boolean a string is true only when it is 1, true or TRUE; any other, such as True or
        // abc, gives false, where SQL Server takes True as 1 and rejects abc.
        return type switch
        {
            "integer" => v is string s1 ? int.Parse(s1, Inv) : (int)System.Convert.ToDecimal(v, Inv),
            "bigint" => v is string s2 ? long.Parse(s2, Inv) : (long)System.Convert.ToDecimal(v, Inv),
            "smallint" => v is string s3 ? short.Parse(s3, Inv) : (short)System.Convert.ToDecimal(v, Inv),
            "boolean" => v is bool b ? b : v is string s4 ? s4 is "1" or "true" or "TRUE" : System.Convert.ToDecimal(v, Inv) != 0,
            "double precision" or "real" => System.Convert.ToDouble(v, Inv),
            "bytea" => v as byte[] ?? Encoding.Unicode.GetBytes(v.ToString() ?? ""),
            "date" => v switch { DateTime d => d.Date, DateOnly d => d.ToDateTime(TimeOnly.MinValue), _ => DateTime.Parse(v.ToString()!, Inv).Date },
            _ when type.StartsWith("numeric") => System.Convert.ToDecimal(v, Inv),
            _ when type.StartsWith("timestamp") => v switch { DateTime d => d, DateOnly d => d.ToDateTime(TimeOnly.MinValue), _ => DateTime.Parse(v.ToString()!, Inv) },
            _ => v,
        };
    }
}
