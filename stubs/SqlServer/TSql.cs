// Stand-in for SQL Server (test and development only): the T-SQL lexer, statement parser and the
// translation of query statements to PostgreSQL. Only the T-SQL forms this project's code uses.
using System.Collections.Concurrent;
using System.Text;

namespace SqlServerStandIn;

public enum K { Word, QIdent, Var, Str, Num, Hex, Op }

public sealed record Tok(K Kind, string Text)
{
    public string U => Text.ToUpperInvariant();
    public bool Is(string word) => Kind == K.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
    public bool IsOp(string op) => Kind == K.Op && Text == op;
    public override string ToString() => Text;
}

public static class Lexer
{
    static bool IdStart(char c) => char.IsLetter(c) || c == '_' || c == '#' || c > 127;
    static bool IdPart(char c) => IdStart(c) || char.IsDigit(c) || c == '$';

    public static List<Tok> Lex(string s)
    {
        var r = new List<Tok>();
        int i = 0;
        while (i < s.Length)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && At(s, i + 1) == '-') { while (i < s.Length && s[i] != '\n') i++; continue; }
            if (c == '/' && At(s, i + 1) == '*') { var e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? s.Length : e + 2; continue; }
            if ((c == 'N' || c == 'n') && At(s, i + 1) == '\'') { i++; c = '\''; }
            if (c == '\'')
            {
                var sb = new StringBuilder(); i++;
                while (i < s.Length)
                {
                    if (s[i] == '\'') { if (At(s, i + 1) == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                    sb.Append(s[i++]);
                }
                r.Add(new Tok(K.Str, sb.ToString())); continue;
            }
            if (c == '[' || c == '"')
            {
                char end = c == '[' ? ']' : '"'; var sb = new StringBuilder(); i++;
                while (i < s.Length)
                {
                    if (s[i] == end) { if (At(s, i + 1) == end) { sb.Append(end); i += 2; continue; } i++; break; }
                    sb.Append(s[i++]);
                }
                r.Add(new Tok(K.QIdent, sb.ToString())); continue;
            }
            if (c == '@')
            {
                int st = i; i++; if (At(s, i) == '@') i++;
                while (i < s.Length && IdPart(s[i])) i++;
                r.Add(new Tok(K.Var, s[st..i])); continue;
            }
            if (c == '0' && (At(s, i + 1) == 'x' || At(s, i + 1) == 'X'))
            {
                int st = i + 2; i = st; while (i < s.Length && Uri.IsHexDigit(s[i])) i++;
                r.Add(new Tok(K.Hex, s[st..i])); continue;
            }
            if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(s, i + 1))))
            {
                int st = i;
                while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                if (i < s.Length && (s[i] == 'e' || s[i] == 'E') && (char.IsDigit(At(s, i + 1)) || At(s, i + 1) is '-' or '+')) { i += 2; while (i < s.Length && char.IsDigit(s[i])) i++; }
                r.Add(new Tok(K.Num, s[st..i])); continue;
            }
            if (IdStart(c))
            {
                int st = i; while (i < s.Length && IdPart(s[i])) i++;
                r.Add(new Tok(K.Word, s[st..i])); continue;
            }
            var two = i + 1 < s.Length ? s.Substring(i, 2) : "";
            if (two is "<=" or ">=" or "<>" or "!=") { r.Add(new Tok(K.Op, two)); i += 2; continue; }
            r.Add(new Tok(K.Op, c.ToString())); i++;
        }
        return r;
    }

    static char At(string s, int i) => i < s.Length ? s[i] : '\0';
}

public abstract record Stmt;
public sealed record BlockStmt(List<Stmt> Body) : Stmt;
public sealed record IfStmt(List<Tok> Cond, Stmt Then, Stmt? Else) : Stmt;
public sealed record WhileStmt(List<Tok> Cond, Stmt Body) : Stmt;
public sealed record SimpleStmt(List<Tok> Toks) : Stmt
{
    public string Kw => Toks[0].U;
}

public sealed class Parser
{
    static readonly HashSet<string> StmtKw = new(StringComparer.OrdinalIgnoreCase)
    {
        "SELECT", "INSERT", "UPDATE", "DELETE", "WITH", "DECLARE", "SET", "IF", "ELSE", "WHILE", "BEGIN", "END",
        "EXEC", "EXECUTE", "RETURN", "THROW", "RAISERROR", "PRINT", "COMMIT", "ROLLBACK", "CREATE", "ALTER",
        "DROP", "TRUNCATE", "BREAK", "CONTINUE", "SAVE",
    };

    readonly List<Tok> t;
    int i;
    Parser(List<Tok> toks) { t = toks; }

    public static List<Stmt> Parse(List<Tok> toks)
    {
        var p = new Parser(toks);
        var r = new List<Stmt>();
        while (true)
        {
            p.SkipSemis();
            if (p.i >= toks.Count) return r;
            r.Add(p.Statement());
        }
    }

    void SkipSemis() { while (i < t.Count && t[i].IsOp(";")) i++; }
    bool Peek(string w) => i < t.Count && t[i].Is(w);

    Stmt Statement()
    {
        SkipSemis();
        if (i >= t.Count) throw new TSqlException("语法错误：语句不完整");
        var k = t[i];
        // BEGIN TRY and BEGIN CATCH open a plain block here, whose first statement, TRY or CATCH,
        // fails as unsupported when run, whereas SQL Server catches errors there.
        if (k.Is("BEGIN") && !(i + 1 < t.Count && (t[i + 1].Is("TRAN") || t[i + 1].Is("TRANSACTION"))))
        {
            i++;
            var body = new List<Stmt>();
            while (true)
            {
                SkipSemis();
                if (i >= t.Count) throw new TSqlException("语法错误：BEGIN 缺少 END");
                if (Peek("END")) { i++; break; }
                body.Add(Statement());
            }
            return new BlockStmt(body);
        }
        if (k.Is("IF") || k.Is("WHILE"))
        {
            i++;
            var cond = Expr();
            var then = Statement();
            if (k.Is("WHILE")) return new WhileStmt(cond, then);
            int save = i; SkipSemis();
            if (Peek("ELSE")) { i++; return new IfStmt(cond, then, Statement()); }
            i = save;
            return new IfStmt(cond, then, null);
        }
        return Simple();
    }

    // condition of IF/WHILE: up to the first statement keyword at depth 0
    List<Tok> Expr()
    {
        var r = new List<Tok>(); int depth = 0, cases = 0;
        while (i < t.Count)
        {
            var x = t[i];
            if (depth == 0 && cases == 0 && x.Kind == K.Word && StmtKw.Contains(x.Text)) break;
            if (x.IsOp("(")) depth++; else if (x.IsOp(")")) depth--;
            else if (x.Is("CASE")) cases++; else if (x.Is("END") && cases > 0) cases--;
            r.Add(x); i++;
        }
        return r;
    }

    SimpleStmt Simple()
    {
        var r = new List<Tok> { t[i++] };
        var kw = r[0].U;
        if (kw is "CREATE" or "ALTER" && i < t.Count)
        {
            int j = i; if (t[j].Is("OR")) j += 2;
            if (j < t.Count && (t[j].Is("PROC") || t[j].Is("PROCEDURE") || t[j].Is("VIEW") || t[j].Is("FUNCTION")))
            {
                r.AddRange(t.GetRange(i, t.Count - i)); i = t.Count; return new SimpleStmt(r);
            }
        }
        if (kw is "BEGIN" or "COMMIT" or "ROLLBACK" or "SAVE")
        {
            while (i < t.Count && (t[i].Is("TRAN") || t[i].Is("TRANSACTION") || t[i].Is("WORK"))) r.Add(t[i++]);
            if (i < t.Count && (t[i].Kind == K.QIdent || (t[i].Kind == K.Word && !StmtKw.Contains(t[i].Text)))) r.Add(t[i++]);
            return new SimpleStmt(r);
        }
        if (kw is "BREAK" or "CONTINUE" or "RETURN" && (i >= t.Count || t[i].IsOp(";") || (t[i].Kind == K.Word && StmtKw.Contains(t[i].Text))))
            return new SimpleStmt(r);
        int depth = 0, cases = 0;
        bool mainSeen = kw != "WITH";
        while (i < t.Count)
        {
            var x = t[i];
            if (depth == 0 && x.IsOp(";")) { i++; break; }
            if (x.IsOp("(")) depth++;
            else if (x.IsOp(")")) depth--;
            else if (x.Is("CASE")) cases++;
            else if (x.Is("END") && cases > 0) { cases--; r.Add(x); i++; continue; }
            else if (depth == 0 && cases == 0 && x.Kind == K.Word && StmtKw.Contains(x.Text))
            {
                var prev = r[^1];
                bool cont = x.U switch
                {
                    "SELECT" => kw is "INSERT" || prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT") || !mainSeen,
                    "SET" => kw is "UPDATE" || (kw is "WITH" && r.Any(y => y.Is("UPDATE"))),
                    "INSERT" or "UPDATE" or "DELETE" => !mainSeen,
                    "WITH" => kw is "INSERT",
                    _ => false,
                };
                if (!cont) break;
                mainSeen = true;
            }
            r.Add(x); i++;
        }
        return new SimpleStmt(r);
    }
}

public sealed class TSqlException(string message, int number = 50000, byte state = 1) : Exception(message)
{
    public int Number { get; } = number;
    public byte State { get; } = state;
}

/// <summary>Token-level translation of one T-SQL statement (or expression) to PostgreSQL.</summary>
public sealed class Translator
{
    readonly Func<Tok, string?> inline;    // variables → literal (or temp table name)
    readonly Func<string> rowCount;
    public Translator(Func<Tok, string?> inline, Func<string> rowCount) { this.inline = inline; this.rowCount = rowCount; }

    /// <summary>Names are matched lower-cased, as SQL Server matches them without regard to case; each one's spelling
    /// as T-SQL first wrote it (CREATE TABLE / VIEW load first), so that result columns are named as declared.</summary>
    public static readonly ConcurrentDictionary<string, string> Spellings = new();
    /// <summary>The spellings this statement wrote: an alias or a selected column is named as the query wrote it.</summary>
    readonly Dictionary<string, string> written = [];

    public static string Ident(string name) => "\"" + Lower(name).Replace("\"", "\"\"") + "\"";

    static string Lower(string name)
    {
        var lower = name.ToLowerInvariant();
        if (lower != name) Spellings.TryAdd(lower, name);
        return lower;
    }

    /// <summary>A result column's name (PostgreSQL hands it back lower-cased) as T-SQL spells it.</summary>
    public string Spelled(string name) => written.GetValueOrDefault(name) ?? Spellings.GetValueOrDefault(name) ?? name;

    /// <summary>T-SQL type (tokens) → PostgreSQL type.</summary>
    public static string MapType(List<Tok> ty)
    {
        var name = ty[0].Text.ToLowerInvariant();
        if (name == "dbo" && ty.Count > 2) { ty = ty.GetRange(2, ty.Count - 2); name = ty[0].Text.ToLowerInvariant(); }
        var args = ty.Where(x => x.Kind is K.Num or K.Word).Skip(1).Select(x => x.Text.ToLowerInvariant()).ToList();
        // A varchar, nvarchar, char or nchar without a length becomes varchar(30) everywhere,
        // where SQL Server gives length 1 in DECLARE and column definitions; char and nchar also
        // lose their blank padding.
        string Len(string pg) => args.Count == 0 ? pg + "(30)" : args[0] == "max" ? "text" : $"{pg}({args[0]})";
        // A datetime2 precision above 6, including SQL Server's default of 7, is cut to 6
        // fractional digits.
        return name switch
        {
            "bit" => "boolean",
            "int" or "integer" => "integer",
            "bigint" => "bigint",
            "smallint" or "tinyint" => "smallint",
            "nvarchar" or "varchar" or "nchar" or "char" => Len("varchar"),
            "sysname" => "varchar(128)",
            "ntext" or "text" or "xml" => "text",
            "datetime" => "timestamp(3)",
            "smalldatetime" => "timestamp(0)",
            "datetime2" => args.Count == 0 ? "timestamp(6)" : $"timestamp({Math.Min(6, int.Parse(args[0]))})",
            "date" => "date",
            "time" => "time",
            "decimal" or "numeric" => args.Count == 0 ? "numeric(18,0)" : $"numeric({string.Join(",", args)})",
            "money" => "numeric(19,4)",
            "float" => "double precision",
            "real" => "real",
            "varbinary" or "binary" or "image" => "bytea",
            "uniqueidentifier" => "uuid",
            _ => throw new TSqlException($"不支持的类型 {name}"),
        };
    }

    /// <summary>Splits a type off the front of a token list: name [(args)].</summary>
    public static List<Tok> TakeType(List<Tok> s, ref int i)
    {
        var r = new List<Tok> { s[i++] };
        if (i + 1 < s.Count && r[0].Is("dbo") && s[i].IsOp(".")) { r.Add(s[i++]); r.Add(s[i++]); }
        if (i < s.Count && s[i].IsOp("("))
        {
            while (i < s.Count) { r.Add(s[i]); if (s[i++].IsOp(")")) break; }
        }
        return r;
    }

    public string Translate(List<Tok> s) => Translate(s, 0, s.Count);

    /// <summary>Translates s[from..to) (a balanced range).</summary>
    public string Translate(List<Tok> s, int from, int to)
    {
        var sb = new StringBuilder();
        var limits = new Stack<string?>();
        limits.Push(null);
        for (int i = from; i < to; i++)
        {
            var x = s[i];
            var next = i + 1 < to ? s[i + 1] : null;
            switch (x.Kind)
            {
                case K.Str: Emit(sb, Lit(x.Text)); continue;
                case K.Num: Emit(sb, x.Text); continue;
                case K.Hex: Emit(sb, $"'\\x{x.Text}'::bytea"); continue;
                case K.QIdent: written[Lower(x.Text)] = x.Text; Emit(sb, Ident(x.Text)); continue;
                case K.Var:
                    var u = x.U;
                    if (u == "@@ROWCOUNT") { Emit(sb, rowCount()); continue; }
                    if (u == "@@SERVERNAME") { Emit(sb, "'" + Environment.MachineName.Replace("'", "") + "'"); continue; }
                    // @@IDENTITY and @@ERROR give 0 here, since the inline lookup Session builds
                    // in Tr knows only @@TRANCOUNT, whereas SQL Server gives the last identity
                    // value and the last error number.
                    if (u == "@@TRANCOUNT" || u == "@@IDENTITY" || u == "@@ERROR") { Emit(sb, inline(x) ?? "0"); continue; }
                    Emit(sb, inline(x) ?? throw new TSqlException($"必须声明标量变量 \"{x.Text}\"。", 137));
                    continue;
                case K.Op:
                    if (x.Text == "(") { limits.Push(null); Emit(sb, "("); continue; }
                    if (x.Text == ")") { var l = limits.Pop(); if (l != null) Emit(sb, "LIMIT " + l); Emit(sb, ")"); continue; }
                    if (x.Text == ".") { sb.Append('.'); continue; }
                    if (x.Text == "!=") { Emit(sb, "<>"); continue; }
                    Emit(sb, x.Text); continue;
            }
            // words
            var w = x.U;
            if (w == "DBO" && next != null && next.IsOp(".")) { i++; continue; }
            bool call = next != null && next.IsOp("(");
            // TOP n PERCENT and WITH TIES are not handled: the number becomes a LIMIT row count
            // and the following words are copied as they are.
            if (w == "TOP")
            {
                if (next!.IsOp("("))
                {
                    int e = Close(s, i + 1, to);
                    limits.Pop(); limits.Push(Translate(s, i + 2, e)); i = e;
                }
                else { limits.Pop(); limits.Push(Translate(s, i + 1, i + 2)); i++; }
                continue;
            }
            if (call)
            {
                int e = Close(s, i + 1, to);
                var args = Args(s, i + 2, e);
                // lastval() gives the session's last value from any sequence, including one used
                // by a trigger or a called procedure, and errors before any is used, where
                // SCOPE_IDENTITY keeps to the current scope and gives NULL; length() also counts
                // trailing spaces, which LEN ignores.
                string? done = w switch
                {
                    "ISNULL" => "COALESCE(" + string.Join(", ", args.Select(a => Translate(s, a.a, a.b))) + ")",
                    "COUNT" => "CAST(COUNT(" + Translate(s, i + 2, e) + ") AS integer)",
                    "GETDATE" or "SYSDATETIME" => "getdate()",
                    "SCOPE_IDENTITY" => "CAST(lastval() AS numeric(38,0))",
                    "LEN" => "length(" + Translate(s, i + 2, e) + ")",
                    "DATEADD" or "DATEDIFF" => w.ToLowerInvariant() + "(" + Lit(DatePart(s[args[0].a].Text)) + ", "
                        + string.Join(", ", args.Skip(1).Select(a => Translate(s, a.a, a.b))) + ")",
                    "CAST" => Cast(s, i + 2, e),
                    "CONVERT" => Convert(s, args),
                    _ => null,
                };
                if (done != null) { Emit(sb, done); i = e; continue; }
            }
            // Only LIKE becomes case-insensitive; =, <> and ORDER BY compare text by the
            // PostgreSQL collation, unlike SQL Server's case-insensitive default collation.
            if (w == "LIKE") { Emit(sb, "ILIKE"); continue; }
            if (w == "DESC") { Emit(sb, "DESC NULLS LAST"); continue; }
            if (w == "ASC") { Emit(sb, "ASC NULLS FIRST"); continue; }
            if (w == "OUTPUT") throw new TSqlException("OUTPUT 子句只支持 INSERT … OUTPUT INSERTED.列 INTO @表变量");
            written[Lower(x.Text)] = x.Text;
            Emit(sb, x.Text);
        }
        var last = limits.Pop();
        if (last != null) Emit(sb, "LIMIT " + last);
        return sb.ToString();
    }

    static string DatePart(string p) => p.ToLowerInvariant() switch
    {
        "dd" or "d" or "day" => "day",
        "mm" or "m" or "month" => "month",
        "yy" or "yyyy" or "year" => "year",
        "hh" or "hour" => "hour",
        "mi" or "n" or "minute" => "minute",
        "ss" or "s" or "second" => "second",
        var other => other,
    };

    string Cast(List<Tok> s, int a, int b)
    {
        int k = b - 1, depth = 0;
        for (; k > a; k--)
        {
            if (s[k].IsOp(")")) depth++; else if (s[k].IsOp("(")) depth--;
            else if (depth == 0 && s[k].Is("AS")) break;
        }
        return "CAST(" + Translate(s, a, k) + " AS " + MapType(s.GetRange(k + 1, b - k - 1)) + ")";
    }

    string Convert(List<Tok> s, List<(int a, int b)> args)
    {
        var type = MapType(s.GetRange(args[0].a, args[0].b - args[0].a));
        var expr = Translate(s, args[1].a, args[1].b);
        if (args.Count < 3) return $"CAST({expr} AS {type})";
        // Only styles 23, 112, 120, 20 and 108 are accepted, 23 just into varchar(10); any other
        // style SQL Server supports raises an error here.
        var fmt = s[args[2].a].Text switch
        {
            "23" or "120" when type.StartsWith("varchar(10)") => "YYYY-MM-DD",
            "112" => "YYYYMMDD",
            "120" or "20" => "YYYY-MM-DD HH24:MI:SS",
            "108" => "HH24:MI:SS",
            _ => throw new TSqlException("CONVERT 不支持的样式 " + s[args[2].a].Text),
        };
        return $"to_char({expr}, '{fmt}')";
    }

    public static string Lit(string v) => "'" + v.Replace("'", "''") + "'";

    static void Emit(StringBuilder sb, string text)
    {
        if (sb.Length > 0 && sb[^1] != '.' && sb[^1] != '(' && text != ")" && text != "," && !text.StartsWith('.')) sb.Append(' ');
        sb.Append(text);
    }

    /// <summary>Index of the ')' matching the '(' at open.</summary>
    public static int Close(List<Tok> s, int open, int to)
    {
        int depth = 0;
        for (int k = open; k < to; k++)
        {
            if (s[k].IsOp("(")) depth++;
            else if (s[k].IsOp(")") && --depth == 0) return k;
        }
        throw new TSqlException("语法错误：括号不匹配");
    }

    /// <summary>Comma-separated ranges at depth 0 of s[a..b).</summary>
    public static List<(int a, int b)> Args(List<Tok> s, int a, int b)
    {
        var r = new List<(int, int)>(); int depth = 0, st = a;
        for (int k = a; k < b; k++)
        {
            if (s[k].IsOp("(")) depth++;
            else if (s[k].IsOp(")")) depth--;
            else if (depth == 0 && s[k].IsOp(",")) { r.Add((st, k)); st = k + 1; }
        }
        if (b > st) r.Add((st, b));
        return r;
    }
}
