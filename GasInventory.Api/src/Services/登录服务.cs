/*
 * Login support logic. It reads settings from the 系统参数 table, falling back to built-in defaults
 * and then to fixed numbers. 设密码 writes a new salt, iteration count and hash onto an 员工 entity in
 * memory and clears its lockout state, and persisting that entity is left to the caller.
 * 初始化密码Async gives every employee with no stored credentials a hash of the configured initial
 * password, using direct SQL updates that bypass change tracking.
 */
using GasInventory.Domain.Entities;
using GasInventory.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace GasInventory.Api.Services;

/// <summary>登录相关业务逻辑（设计 §7.4.4 / §15.2）</summary>
public class 登录服务
{
    private readonly GasInventoryDbContext _db;

    public 登录服务(GasInventoryDbContext db) => _db = db;

    /// <summary>取 系统参数 值；缺省回落缺省值</summary>
    public async Task<string> 参数Async(string 名称, CancellationToken ct = default)
    {
        var v = await _db.系统参数.AsNoTracking()
            .Where(x => x.参数名 == 名称).Select(x => x.参数值).FirstOrDefaultAsync(ct);
        // A whitespace-only value counts as missing, and a name absent from the defaults yields an
        // empty string. Stored values are trimmed.
        return string.IsNullOrWhiteSpace(v) ? 缺省参数.GetValueOrDefault(名称, "") : v.Trim();
    }

    public async Task<int> 失败锁定次数Async(CancellationToken ct = default)
    {
        var v = await 参数Async(设计.参数名.失败锁定次数, ct);
        // A non-numeric, zero or negative setting falls back to 5. For example, "0" gives 5.
        return int.TryParse(v, out var n) && n > 0 ? n : 5;
    }

    public async Task<int> 锁定分钟Async(CancellationToken ct = default)
    {
        var v = await 参数Async(设计.参数名.锁定分钟, ct);
        // The same fallback rule applies here, giving 30.
        return int.TryParse(v, out var n) && n > 0 ? n : 30;
    }

    public async Task<bool> 是初始密码Async(string 密码, CancellationToken ct = default)
        => string.Equals(密码, await 参数Async(设计.参数名.初始密码, ct), StringComparison.Ordinal);

    /// <summary>把明文密码转成哈希写入 员工（设计 §15.2）</summary>
    public static void 设密码(员工 e, string 密码, int 迭代次数 = 密码算法.默认迭代)
    {
        var 盐 = 密码算法.新盐();
        e.密码盐 = 盐;
        e.密码迭代次数 = 迭代次数;
        e.密码哈希 = 密码算法.派生(密码, 盐, 迭代次数);
        // Setting a new password also resets the failure counter and lifts any lock.
        e.失败登录次数 = 0;
        e.锁定至 = null;
    }

    /// <summary>密码初始化：密码哈希、盐、迭代次数均为空的存量员工 → 转成初始密码哈希（设计 §15.2）。返回处理人数</summary>
    public async Task<int> 初始化密码Async(CancellationToken ct = default)
    {
        var 初始 = await 参数Async(设计.参数名.初始密码, ct);
        // The defaults have no initial password, so when the parameter is unset, or shorter than 6
        // characters, no rows change and the method returns 0.
        if (初始.Length < 6) return 0;

        var 待处理 = await _db.员工.AsNoTracking()
            .Where(e => e.密码哈希 == null && e.密码盐 == null && e.密码迭代次数 == null)
            .Select(e => new { e.员工编号, e.工号 }).ToListAsync(ct);
        if (待处理.Count == 0) return 0;

        foreach (var x in 待处理)
        {
            var 盐 = 密码算法.新盐();
            var 哈希 = 密码算法.派生(初始, 盐, 密码算法.默认迭代);
            // Each employee gets its own salt. The IS NULL condition skips rows that were given a
            // hash after the list was read.
            await _db.Database.ExecuteSqlInterpolatedAsync($@"
                UPDATE dbo.员工 SET 密码哈希 = {哈希}, 密码盐 = {盐},
                       密码迭代次数 = {密码算法.默认迭代},
                       初始密码是否已改 = CAST(0 AS bit), 失败登录次数 = 0
                WHERE 员工编号 = {x.员工编号} AND 密码哈希 IS NULL", ct);
        }
        // This counts the candidates that were read, so it can exceed the number of rows actually
        // updated.
        return 待处理.Count;
    }

    /// <summary>缺省系统参数（保证登录不因缺参数而卡死 §15.2）</summary>
    private static readonly Dictionary<string, string> 缺省参数 = new()
    {
        ["sys.登录失败锁定次数"] = "5",
        ["sys.登录锁定分钟"] = "30",
        // sys.初始密码 不设缺省：系统参数里没有它就不初始化密码，不用写死在代码里的口令
    };
}
