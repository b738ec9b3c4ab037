/*
 * Gives generic table access over the Entity Framework context's SQL Server connection: paging,
 * fetch by key, insert, update and delete, max-number lookup, count and raw queries. Each table
 * call first resolves the table through 元数据.取, and column names are checked with 有列 before being
 * bracketed into SQL. Values go in as SqlParameter objects after 转换值 coerces them to the column's
 * type. Every command comes from 建命令, so it joins whatever EF transaction is open on the shared
 * connection. Result rows are read by 读行Async into column-name dictionaries.
 */
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using GasInventory.Infrastructure.Persistence;
using System.Data;

namespace GasInventory.Infrastructure.Data;

/// <summary>
/// 字段：多数据库数据访问服务       
/// 作用：让旧 Access 数据库可以走 SQL Server 中间件 API
/// 约束：
///     1. 表名和列名只允许来自后端元数据白名单（元数据.cs）。
///     2. 前端传来的值一律通过 SqlParameter 参数化，绝不拼接进 SQL。       
/// </summary>
public class 数据服务
{
    /// <summary>
    /// 通用后台数据服务：只提供按主键查询/分页查询/新增/修改/删除，
    /// 并复用 GasInventoryDbContext 的数据源切换能力。
    /// 所有表名、列名都来自 元数据.cs 白名单。
    /// 可以跟随一个外层 EF 事务参与同一变更集。
    /// </summary>
    private readonly GasInventoryDbContext _db;
    /// <summary>
    /// The context is the only state; its connection and current transaction are borrowed on every
    /// call, so this service must share the context's lifetime.
    /// </summary>
    public 数据服务(GasInventoryDbContext db) => _db = db;

    /// <summary>获取 EF 上下文的当前连接；未打开时先打开。</summary>
    private async Task<SqlConnection> OpenAsync(CancellationToken ct)
    {
        // The connection belongs to the DbContext and is never disposed or closed here; it stays
        // open after the first call for reuse by later commands.
        var conn = (SqlConnection)_db.Database.GetDbConnection();
        if (conn.State != ConnectionState.Open) await conn.OpenAsync(ct);
        return conn;
    }

    /// <summary>创建命令并挂接当前外层事务（如有），保证与导入等操作处于同一变更集内。</summary>
    private SqlCommand 建命令(string sql, SqlConnection conn)
    {
        var cmd = new SqlCommand(sql, conn);
        var tx = _db.Database.CurrentTransaction;
        // SqlClient refuses to run a command on a connection with a pending local transaction
        // unless the command carries that transaction, so this assignment is required whenever one
        // is open.
        if (tx != null) cmd.Transaction = (SqlTransaction)tx.GetDbTransaction();
        return cmd;
    }

    private static string 合法列(表元数据 m, string 列)
    {
        // Throws ArgumentException for any column not in the table's metadata, so a bad column
        // name fails before any SQL is built.
        if (!m.有列(列)) throw new ArgumentException($"表 {m.名称} 不存在列 {列}");
        return 列;
    }

    /// <summary>分页查询；filters 为 列名 -> 等值值（均参数化，列名白名单校验）。
    /// 值中可用逗号分隔多个值，多个值用 IN 匹配。</summary>
    public async Task<分页结果> 查询Async(string 表名,
        IDictionary<string, string> filters, string? keyword, int page, int size,
        string orderBy, bool desc,
        (string 列名, DateTime? 起, DateTime? 止)? 日期区间,
        CancellationToken ct = default)
    {
        var m = 元数据.取(表名);

        var wheres = new List<string>();
        var ps = new List<SqlParameter>();
        int seq = 0;
        // 普通等值 / IN 筛选（值可 用逗号 分隔）
        foreach (var (k, v) in filters)
        {
            // Blank values and keys that are not columns of the table are skipped silently rather
            // than rejected.
            if (string.IsNullOrWhiteSpace(v) || !m.有列(k)) continue;
            // For example, "a, ,b" splits to ["a","b"] and becomes an IN over two parameters,
            // while "a" alone becomes an equality test.
            var vals = v.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
            if (vals.Length == 1)
            {
                wheres.Add($"[{k}] = @p{seq}");
                ps.Add(new SqlParameter($"@p{seq}", 转换值(m.取列(k), vals[0])));
            }
            else
            {
                var ph = new List<string>();
                foreach (var item in vals)
                {
                    ph.Add($"@p{seq}");
                    ps.Add(new SqlParameter($"@p{seq}", 转换值(m.取列(k), item)));
                    seq++;
                }
                wheres.Add($"[{k}] IN ({string.Join(",", ph)})");
            }
            seq++;
        }
        // 关键字：在所有文本列上做 LIKE（模糊搜索）
        if (!string.IsNullOrWhiteSpace(keyword))
        {
            // Only VARCHAR and LONGCHAR columns are searched; if the table has none, the keyword
            // is ignored. All the ORs share the single @kw parameter.
            var textCols = m.列.Where(c => c.类型 is "VARCHAR" or "LONGCHAR")
                .Select(c => c.名称).ToList();
            if (textCols.Count > 0)
            {
                var ors = textCols.Select(c => $"[{c}] LIKE @kw");
                wheres.Add($"({string.Join(" OR ", ors)})");
                ps.Add(new SqlParameter("@kw", "%" + keyword.Trim() + "%"));
            }
        }
        // 日期范围过滤：终止日期按日历日补 1 天并用小于比较，避免时分秒导致末尾一天丢失
        if (日期区间 is (var 日期列名, var qs, var qe) && m.有列(日期列名))
        {
            if (qs != null) { wheres.Add($"[{日期列名}] >= @d1"); ps.Add(new SqlParameter("@d1", qs.Value)); }
            // For an end date D, the bound becomes midnight of D+1 with a strict less-than, so a
            // row stamped late on D is still included.
            if (qe != null) { wheres.Add($"[{日期列名}] < @d2"); ps.Add(new SqlParameter("@d2", qe.Value.Date.AddDays(1))); }
        }

        string where = wheres.Count > 0 ? "WHERE " + string.Join(" AND ", wheres) : "";
        // An empty or unknown sort column falls back to the primary key, which also keeps
        // OFFSET/FETCH supplied with the ORDER BY it needs.
        string orderCol = !string.IsNullOrWhiteSpace(orderBy) && m.有列(orderBy) ? orderBy : m.主键;
        string ord = desc ? "DESC" : "ASC";

        // Page is at least 1 and size 1 to 500; page 3 with size 20 gives OFFSET 40 ROWS FETCH
        // NEXT 20.
        page = Math.Max(1, page); size = Math.Clamp(size, 1, 500);
        // 先用一个 COUNT + 一个分页查询。分页用 OFFSET/FETCH 以兼容 SQL Server 2012。
        var pageSql = $@"SELECT COUNT(1) FROM [{m.名称}] {where};
SELECT * FROM [{m.名称}] {where}
  ORDER BY [{orderCol}] {ord}
  OFFSET {(page - 1) * size} ROWS FETCH NEXT {size} ROWS ONLY;";
        var conn = await OpenAsync(ct);
        await using var cmd = 建命令(pageSql, conn);
        cmd.Parameters.AddRange(ps.ToArray());
        await using var r = await cmd.ExecuteReaderAsync(ct);
        long total = 0;
        // The batch yields two result sets: the count row first, then NextResultAsync moves to the
        // page rows.
        if (await r.ReadAsync(ct)) total = Convert.ToInt64(r.GetValue(0));
        await r.NextResultAsync(ct);
        return new 分页结果(total, await 读行Async(r, ct));
    }

    /// <summary>按主键查询单行（无结果时返回 null）。</summary>
    public async Task<Dictionary<string, object?>?> 按主键Async(string 表名, object id, CancellationToken ct = default)
    {
        var m = 元数据.取(表名);
        var conn = await OpenAsync(ct);
        await using var cmd = 建命令($"SELECT * FROM [{m.名称}] WHERE [{m.主键}] = @id", conn);
        cmd.Parameters.Add(new SqlParameter("@id", id));
        await using var r = await cmd.ExecuteReaderAsync(ct);
        var rows = await 读行Async(r, ct);
        return rows.FirstOrDefault();
    }

    /// <summary>新增一行；values 为参数化值（列名白名单）。返回新自增 ID。</summary>
    public async Task<int> 新增Async(string 表名, IDictionary<string, object?> values, CancellationToken ct = default)
    {
        var m = 元数据.取(表名);
        // The primary key is dropped from the insert only when the table is marked auto-increment;
        // otherwise the caller must supply it.
        var (cols, ps) = 取写入列(m, values, 排除主键: m.自增);
        if (cols.Count == 0) throw new ArgumentException("没有可写入的列");
        // The key is captured with OUTPUT INTO a table variable and then selected; SQL Server
        // rejects a plain OUTPUT clause on tables that have enabled triggers, and this form avoids
        // that.
        var sql = $@"DECLARE @out TABLE (id int);
INSERT INTO [{m.名称}] ({string.Join(",", cols.Select(c => $"[{c}]"))})
OUTPUT INSERTED.[{m.主键}] INTO @out
VALUES ({string.Join(",", ps.Select(x => x.ParameterName))});
SELECT id FROM @out;";
        var conn = await OpenAsync(ct);
        await using var cmd = 建命令(sql, conn);
        cmd.Parameters.AddRange(ps.ToArray());
        var v = await cmd.ExecuteScalarAsync(ct);
        // The key is read as an int, matching the table variable's column type.
        return Convert.ToInt32(v);
    }

    /// <summary>修改一行；values 为参数化值（列名白名单），返回受影响行数。</summary>
    public async Task<int> 修改Async(string 表名, object id, IDictionary<string, object?> values, CancellationToken ct = default)
    {
        var m = 元数据.取(表名);
        var (cols, ps) = 取写入列(m, values, 排除主键: true);
        if (cols.Count == 0) return 0;
        // Parameter names use the same San mapping as 取写入列, so each SET clause lines up with its
        // parameter; the key uses @__id so it stays apart from column parameters.
        var set = string.Join(",", cols.Select(c => $"[{c}] = @{San(c)}"));
        var sql = $"UPDATE [{m.名称}] SET {set} WHERE [{m.主键}] = @__id";
        ps.Add(new SqlParameter("@__id", id));
        var conn = await OpenAsync(ct);
        await using var cmd = 建命令(sql, conn);
        cmd.Parameters.AddRange(ps.ToArray());
        return await cmd.ExecuteNonQueryAsync(ct);
    }

    /// <summary>按主键删除，返回受影响行数。</summary>
    public async Task<int> 删除Async(string 表名, object id, CancellationToken ct = default)
    {
        var m = 元数据.取(表名);
        var conn = await OpenAsync(ct);
        await using var cmd = 建命令($"DELETE FROM [{m.名称}] WHERE [{m.主键}] = @id", conn);
        cmd.Parameters.Add(new SqlParameter("@id", id));
        return await cmd.ExecuteNonQueryAsync(ct);
    }

    /// <summary>查询表（按单号前缀）当前最大值，用于自动编号。
    /// 返回 null 表示尚无该前缀的记录。</summary>
    public async Task<string?> 最大单号Async(string 表名, string 列, string 前缀, CancellationToken ct = default)
    {
        var m = 元数据.取(表名);
        // The column is whitelisted because it is bracketed directly into the SQL below.
        列 = 合法列(m, 列);
        var conn = await OpenAsync(ct);
        await using var cmd = 建命令(
            $"SELECT MAX([{列}]) FROM [{m.名称}] WHERE [{列}] LIKE @pre", conn);
        // MAX compares the column as text under the column's collation, so with prefix "RK" it
        // returns the greatest string starting with "RK".
        cmd.Parameters.Add(new SqlParameter("@pre", 前缀 + "%"));
        var r = await cmd.ExecuteScalarAsync(ct);
        // A NULL (no matching row) or a non-string result both come back as null.
        return r as string;
    }

    /// <summary>按条件计数。</summary>
    public async Task<long> 计数Async(string 表名, string whereSql = "", CancellationToken ct = default)
    {
        var m = 元数据.取(表名);
        var conn = await OpenAsync(ct);
        await using var cmd = 建命令($"SELECT COUNT(1) FROM [{m.名称}] " +
            (string.IsNullOrWhiteSpace(whereSql) ? "" : "WHERE " + whereSql), conn);
        var r = await cmd.ExecuteScalarAsync(ct);
        return Convert.ToInt64(r);
    }

    /// <summary>用原始 SQL 查询（参数化）。仅用于受控的报表/统计查询。</summary>
    public async Task<List<Dictionary<string, object?>>> 查询SqlAsync(string sql, CancellationToken ct = default,
        params (string 名称, object?)[] ps)
    {
        var conn = await OpenAsync(ct);
        await using var cmd = 建命令(sql, conn);
        // Null values are sent as DBNull.Value because SqlClient does not send a null Value as SQL
        // NULL.
        foreach (var (n, v) in ps) cmd.Parameters.Add(new SqlParameter(n, v ?? DBNull.Value));
        await using var r = await cmd.ExecuteReaderAsync(ct);
        return await 读行Async(r, ct);
    }

    /// <summary>标量查询（返回首行首列，空值时返回默认值）。</summary>
    public async Task<T?> 标量Async<T>(string sql, CancellationToken ct = default,
        params (string 名称, object?)[] ps)
    {
        var conn = await OpenAsync(ct);
        await using var cmd = 建命令(sql, conn);
        foreach (var (n, v) in ps) cmd.Parameters.Add(new SqlParameter(n, v ?? DBNull.Value));
        var r = await cmd.ExecuteScalarAsync(ct);
        // An empty result and SQL NULL both yield default(T), so for T = int the caller cannot
        // tell them from 0.
        if (r == null || r is DBNull) return default;
        // For T = int?, the target type becomes int, since Convert.ChangeType cannot target
        // Nullable types directly.
        var t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        return (T?)Convert.ChangeType(r, t);
    }

    /// <summary>把请求中的键值对转换成 SQL 列名列表与参数列表（先做列名白名单校验）。</summary>
    private static (List<string> cols, List<SqlParameter> ps) 取写入列(表元数据 m,
        IDictionary<string, object?> values, bool 排除主键)
    {
        var cols = new List<string>(); var ps = new List<SqlParameter>();
        foreach (var (k, v) in values)
        {
            // Keys outside the whitelist are dropped, so a request holding only unknown keys
            // yields no columns and the callers react to that count.
            if (!m.有列(k)) continue;
            if (排除主键 && k == m.主键) continue;
            cols.Add(k);
            // A blank or null converted value is stored as DBNull, so an empty form field writes
            // NULL.
            ps.Add(new SqlParameter("@" + San(k), 转换值(m.取列(k), v) ?? DBNull.Value));
        }
        return (cols, ps);
    }


    private static string San(string name)
    {
        var sb = new System.Text.StringBuilder();
        // Letters include CJK characters, so "单价 (元)" becomes "单价__元_", a legal parameter name.
        foreach (var ch in name) sb.Append(char.IsLetterOrDigit(ch) ? ch : '_');
        return sb.ToString();
    }

    /// <summary>把 API 的值转换成列应当使用的值类型。
    /// 表单和 URL/JSON 经常把所有值都传成字符串，SQL Server 遇到 varchar = int 会报隐式转换错误。
    /// 规则：
    ///   INTEGER/COUNTER/SHORT/BYTE 转为整数；
    ///   DECIMAL/NUMERIC/CURRENCY/DOUBLE 转为小数；
    ///   DATETIME 按固定区域解析为日期；
    ///   BIT 接受 1/true/True/是/on 为真，其余为假；
    ///   空值或空白返回 null。</summary>
    private static object? 转换值(列元数据 col, object? v)
    {
        if (v == null) return null;
        var s = v.ToString(); if (string.IsNullOrWhiteSpace(s)) return null;
        s = s.Trim();
        switch (col.类型)
        {
            // Non-numeric text throws FormatException from Parse; SHORT and BYTE values are also
            // produced as int.
            case "INTEGER" or "COUNTER" or "SHORT" or "BYTE": return int.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
            case "DECIMAL" or "NUMERIC" or "CURRENCY" or "DOUBLE": return decimal.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
            // Invariant culture makes parsing independent of the server's regional settings.
            case "DATETIME": return DateTime.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
            // Any other text, such as "0", "false" or "否", yields false.
            case "BIT": return s is "1" or "true" or "True" or "是" or "on";
            default: return s;   // VARCHAR/LONGCHAR/MEMO 保持字符串
        }
    }

    private static async Task<List<Dictionary<string, object?>>> 读行Async(SqlDataReader r, CancellationToken ct)
    {
        var list = new List<Dictionary<string, object?>>();
        while (await r.ReadAsync(ct))
        {
            var row = new Dictionary<string, object?>(r.FieldCount);
            for (int i = 0; i < r.FieldCount; i++)
            {
                // DBNull becomes null so callers see plain nulls in the dictionary.
                object? v = await r.IsDBNullAsync(i, ct) ? null : r.GetValue(i);
                // DateTime/decimal → 序列化友好类型
                row[r.GetName(i)] = v switch
                {
                    DateTime dt => dt.ToString("yyyy-MM-dd HH:mm:ss"),
                    decimal dec => dec,
                    _ => v
                };
            }
            list.Add(row);
        }
        return list;
    }
}
