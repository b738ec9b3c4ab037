/*
 * Answers permission questions for an employee by first building their post set: the primary post
 * from 员工 plus any 员工兼岗 posts in effect today. Each public query builds that set, returns an empty
 * or false result when it is empty, then checks 是超级管理员Async, where a super-admin post
 * short-circuits to true, every enabled resource, or null. Otherwise the query joins 岗位权限 to 权限资源,
 * and to 权限项 where codes matter, filtered by the post IDs. All reads share the injected DbContext,
 * so calls on one instance should be awaited one at a time.
 */
using GasInventory.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace GasInventory.Api.Services;

/// <summary>
/// 资源粒度为"菜单页面（对象名）"，权限项为按钮级标识符。
/// 超级管理员岗位：拥有全部权限且跳过资源粒度校验。
/// </summary>
public class 权限服务
{
    private readonly GasInventory.Infrastructure.Persistence.GasInventoryDbContext _db;

    public 权限服务(GasInventory.Infrastructure.Persistence.GasInventoryDbContext db)
    {
        _db = db;
    }

    public async Task<List<int>> 岗位集合Async(int 员工编号)
    {
        // Zero or negative IDs skip the database and give an empty set, which every caller treats
        // as no access.
        if (员工编号 <= 0)
        {
            return new List<int>();
        }

        var 主岗 = await _db.员工.AsNoTracking()
            .Where(e => e.员工编号 == 员工编号)
            .Select(e => e.主岗位编号)
            .FirstOrDefaultAsync();

        // A null date leaves that side open, and both bounds are inclusive, so a row whose 失效日期 is
        // today still counts.
        var 今天 = DateOnly.FromDateTime(DateTime.Today);
        var 兼岗列表 = await _db.员工兼岗.AsNoTracking()
            .Where(x => x.员工编号 == 员工编号
                        && (x.生效日期 == null || x.生效日期 <= 今天)
                        && (x.失效日期 == null || x.失效日期 >= 今天))
            .Select(x => x.岗位编号)
            .ToListAsync();

        var 集合 = new List<int>();
        // 主岗 is null when no employee row matches.
        if (主岗.HasValue && 主岗.Value > 0)
        {
            集合.Add(主岗.Value);
        }

        集合.AddRange(兼岗列表.Where(x => x > 0));
        // Primary post 3 with concurrent posts 3 and 5 gives [3, 5].
        return 集合.Distinct().ToList();
    }

    public async Task<bool> 是超级管理员Async(int 员工编号)
    {
        var ids = await 岗位集合Async(员工编号);
        if (ids.Count == 0)
        {
            return false;
        }

        var 命中 = await _db.岗位.AsNoTracking()
            .AnyAsync(p => ids.Contains(p.岗位编号) && p.是否超级管理员);
        return 命中;
    }

    /// <summary>判断员工是否拥有某权限。</summary>
    public async Task<bool> 有权限Async(int 员工编号, string 资源对象名, string 权限代码)
    {
        var ids = await 岗位集合Async(员工编号);
        if (ids.Count == 0)
        {
            return false;
        }

        // 是超级管理员Async rebuilds the post set, so these queries run a second time.
        if (await 是超级管理员Async(员工编号))
        {
            return true;
        }

        // The joins are inner, so 岗位权限 rows with no matching resource or item drop out.
        var 命中 = await _db.岗位权限.AsNoTracking()
            .Where(p => ids.Contains(p.岗位编号))
            .Join(
                _db.权限资源.AsNoTracking(),
                p => p.资源编号,
                r => r.资源编号,
                (p, r) => new { 资源 = r, 项 = p })
            .Join(
                _db.权限项.AsNoTracking(),
                x => x.项.权限编号,
                q => q.权限编号,
                (x, q) => new { 资源 = x.资源, 项 = q })
            .AnyAsync(x => x.资源.对象名 == 资源对象名 && x.项.权限代码 == 权限代码);
        return 命中;
    }

    /// <summary>返回员工岗位集合对应的全部资源对象名（去重，启用状态）。</summary>
    public async Task<List<string>> 资源清单Async(int 员工编号)
    {
        var ids = await 岗位集合Async(员工编号);
        if (ids.Count == 0)
        {
            return new List<string>();
        }

        if (await 是超级管理员Async(员工编号))
        {
            // Only this branch orders by 排序号.
            var 全部 = await _db.权限资源.AsNoTracking()
                .Where(r => r.是否启用 && r.对象名 != null)
                .OrderBy(r => r.排序号)
                .Select(r => r.对象名!)
                .ToListAsync();
            return 全部;
        }

        var 命中 = await _db.岗位权限.AsNoTracking()
            .Where(p => ids.Contains(p.岗位编号))
            .Join(
                _db.权限资源.AsNoTracking(),
                p => p.资源编号,
                r => r.资源编号,
                (p, r) => r)
            .Where(r => r.是否启用 && r.对象名 != null)
            .Select(r => r.对象名!)
            .Distinct()
            .ToListAsync();
        return 命中;
    }

    /// <summary>查询员工拥有的"对象名 -> [权限代码]"映射。超级管理员视为全量，返回 null。</summary>
    public async Task<Dictionary<string, List<string>>?> 权限表Async(int 员工编号)
    {
        var ids = await 岗位集合Async(员工编号);
        if (ids.Count == 0)
        {
            return new Dictionary<string, List<string>>();
        }

        var 是超级 = await 是超级管理员Async(员工编号);
        if (是超级)
        {
            // 超级管理员视为全量权限，由调用方按 null 处理。
            return null;
        }

        var 列表 = await _db.岗位权限.AsNoTracking()
            .Where(p => ids.Contains(p.岗位编号))
            .Join(
                _db.权限资源.AsNoTracking(),
                p => p.资源编号,
                r => r.资源编号,
                (p, r) => new { p, r })
            .Join(
                _db.权限项.AsNoTracking(),
                x => x.p.权限编号,
                q => q.权限编号,
                (x, q) => new { x.r.对象名, q.权限代码 })
            .Where(x => x.对象名 != null)
            .ToListAsync();

        // Rows (A, "view"), (A, "view"), (A, null) give A → ["view"], because null codes become ""
        // and are then dropped.
        var 结果 = 列表
            .GroupBy(x => x.对象名!)
            .ToDictionary(g => g.Key, g => g.Select(x => x.权限代码 ?? "").Distinct().Where(c => c.Length > 0).ToList());

        return 结果;
    }
}
