/*
 * Entity Framework Core context that exposes one DbSet per domain entity and builds a SQL Server
 * model for them. Model building runs in a fixed order. First, the two join-style entities get
 * composite keys. Next, every entity type is set to save without the SQL OUTPUT clause. Then
 * explicit precisions are applied to specific decimal properties. Finally, a sweep gives every
 * remaining decimal a default precision and maps every DateTime to datetime2(0). Callers only read
 * the sets and save; all mapping decisions live in OnModelCreating.
 */
using System;
using GasInventory.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace GasInventory.Infrastructure.Persistence;

public class GasInventoryDbContext : DbContext
{
    /// <summary>
    /// All provider and connection settings arrive through the options; the context does not
    /// configure them itself.
    /// </summary>
    public GasInventoryDbContext(DbContextOptions<GasInventoryDbContext> options)
        : base(options)
    {
    }

    /// <summary>
    /// Each set is a Set&lt;T&gt;() call rather than a stored field. The entity types still enter
    /// the model because EF Core discovers DbSet properties.
    /// </summary>
    public DbSet<付款方式> 付款方式 => Set<付款方式>();

    public DbSet<供气商> 供气商 => Set<供气商>();

    public DbSet<借瓶单> 借瓶单 => Set<借瓶单>();

    public DbSet<借瓶单明细> 借瓶单明细 => Set<借瓶单明细>();

    public DbSet<入仓单> 入仓单 => Set<入仓单>();

    public DbSet<入仓单明细> 入仓单明细 => Set<入仓单明细>();

    public DbSet<出货与送气分类> 出货与送气分类 => Set<出货与送气分类>();

    public DbSet<员工> 员工 => Set<员工>();

    public DbSet<员工兼岗> 员工兼岗 => Set<员工兼岗>();

    public DbSet<客户> 客户 => Set<客户>();

    public DbSet<客户分类> 客户分类 => Set<客户分类>();

    public DbSet<客户区域> 客户区域 => Set<客户区域>();

    public DbSet<客户提成标准> 客户提成标准 => Set<客户提成标准>();

    public DbSet<客户状态> 客户状态 => Set<客户状态>();

    public DbSet<岗位> 岗位 => Set<岗位>();

    public DbSet<岗位权限> 岗位权限 => Set<岗位权限>();

    public DbSet<打气车> 打气车 => Set<打气车>();

    public DbSet<押金收据> 押金收据 => Set<押金收据>();

    public DbSet<权限矩阵缓存> 权限矩阵缓存 => Set<权限矩阵缓存>();

    public DbSet<权限资源> 权限资源 => Set<权限资源>();

    public DbSet<权限项> 权限项 => Set<权限项>();

    public DbSet<每日盘点> 每日盘点 => Set<每日盘点>();

    public DbSet<每日盘点明细> 每日盘点明细 => Set<每日盘点明细>();

    public DbSet<登录记录> 登录记录 => Set<登录记录>();

    public DbSet<会话> 会话 => Set<会话>();

    public DbSet<部门> 部门 => Set<部门>();

    public DbSet<系统参数> 系统参数 => Set<系统参数>();

    public DbSet<结算方式> 结算方式 => Set<结算方式>();

    public DbSet<结算账期> 结算账期 => Set<结算账期>();

    public DbSet<计提方案> 计提方案 => Set<计提方案>();

    public DbSet<计提方案明细> 计提方案明细 => Set<计提方案明细>();

    public DbSet<过磅单> 过磅单 => Set<过磅单>();

    public DbSet<运气表> 运气表 => Set<运气表>();

    public DbSet<还瓶单> 还瓶单 => Set<还瓶单>();

    public DbSet<还瓶单明细> 还瓶单明细 => Set<还瓶单明细>();

    public DbSet<进气单主干> 进气单主干 => Set<进气单主干>();

    public DbSet<进气单明细> 进气单明细 => Set<进气单明细>();

    public DbSet<送气单> 送气单 => Set<送气单>();

    public DbSet<送气单明细> 送气单明细 => Set<送气单明细>();

    public DbSet<钢瓶规格> 钢瓶规格 => Set<钢瓶规格>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);

        // The three fields together form the key, so the same combination cannot be stored twice.
        modelBuilder.Entity<岗位权限>()
            .HasKey(x => new { x.岗位编号, x.资源编号, x.权限编号 });
        // Same pattern: one row per pair of these two fields.
        modelBuilder.Entity<员工兼岗>()
            .HasKey(x => new { x.员工编号, x.岗位编号 });

        // SaveChanges will not use an SQL OUTPUT clause to return generated values for any table
        // in the model.
        foreach (var entity in modelBuilder.Model.GetEntityTypes())
        {
            entity.UseSqlOutputClause(false);
        }

        // Explicit precisions go in before the sweep below, whose HasValue check then leaves them
        // as set.
        应用精度(modelBuilder);

        foreach (var entityType in modelBuilder.Model.GetEntityTypes())
        {
            foreach (var property in entityType.GetProperties())
            {
                if (property.ClrType == typeof(decimal) || property.ClrType == typeof(decimal?))
                {
                    // Only decimals not already given a precision, here or in 应用精度, get the
                    // default.
                    if (!property.GetPrecision().HasValue)
                    {
                        // The default decimal(19,4) keeps four decimals, so 1.23456 is stored as
                        // 1.2346.
                        property.SetPrecision(19);
                        property.SetScale(4);
                    }
                }

                if (property.ClrType == typeof(DateTime) || property.ClrType == typeof(DateTime?))
                {
                    // This applies to every DateTime property without checking earlier
                    // configuration; precision 0 keeps no fractional seconds.
                    property.SetColumnType("datetime2(0)");
                }
            }
        }
    }

    // 金额类 decimal(19,4)、数量类 decimal(18,3)、单价类 decimal(19,4) 等。
    private void 应用精度(ModelBuilder m)
    {
        m.Entity<借瓶单明细>(b =>
        {
            b.Property(x => x.押金单价).HasPrecision(19, 4);
        });
        m.Entity<客户提成标准>(b =>
        {
            b.Property(x => x.提成基数).HasPrecision(19, 4);
        });
        m.Entity<押金收据>(b =>
        {
            b.Property(x => x.押金单价).HasPrecision(19, 4);
            b.Property(x => x.收款金额).HasPrecision(19, 4);
        });
        m.Entity<计提方案明细>(b =>
        {
            b.Property(x => x.提成金额).HasPrecision(19, 4);
        });
        m.Entity<过磅单>(b =>
        {
            // (18,3) allows 15 integer digits and three decimals.
            b.Property(x => x.总重量公斤).HasPrecision(18, 3);
            b.Property(x => x.空车重量公斤).HasPrecision(18, 3);
            b.Property(x => x.净重量公斤).HasPrecision(18, 3);
        });
        m.Entity<运气表>(b =>
        {
            // (6,2) caps this value at 9999.99.
            b.Property(x => x.配送公里数).HasPrecision(6, 2);
        });
        m.Entity<还瓶单明细>(b =>
        {
            b.Property(x => x.钢瓶单价).HasPrecision(19, 4);
        });
        m.Entity<进气单主干>(b =>
        {
            b.Property(x => x.空瓶总重公斤).HasPrecision(18, 3);
            b.Property(x => x.实瓶总重公斤).HasPrecision(18, 3);
            b.Property(x => x.金额).HasPrecision(19, 4);
        });
        m.Entity<进气单明细>(b =>
        {
            b.Property(x => x.单瓶气重公斤).HasPrecision(18, 3);
            b.Property(x => x.单瓶合算价格).HasPrecision(19, 4);
        });
        m.Entity<送气单>(b =>
        {
            b.Property(x => x.销量合计).HasPrecision(18, 3);
            b.Property(x => x.金额合计).HasPrecision(19, 4);
        });
        m.Entity<送气单明细>(b =>
        {
            b.Property(x => x.销售单价).HasPrecision(19, 4);
            b.Property(x => x.提成基数).HasPrecision(19, 4);
            b.Property(x => x.金额).HasPrecision(19, 4);
        });
        m.Entity<钢瓶规格>(b =>
        {
            b.Property(x => x.容量公斤).HasPrecision(18, 3);
            b.Property(x => x.钢瓶单价).HasPrecision(19, 4);
            b.Property(x => x.押金单价).HasPrecision(19, 4);
            b.Property(x => x.气重).HasPrecision(18, 3);
        });
    }
}
