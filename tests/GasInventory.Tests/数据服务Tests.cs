using GasInventory.Infrastructure.Data;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace GasInventory.Tests;

[Collection("应用")]
public class 数据服务Tests(应用 app)
{
    [Fact]
    public async Task 查询_等值与逗号IN_关键字分页排序_未知列忽略()
    {
        var 前缀 = 应用.码();
        for (int i = 1; i <= 3; i++) await app.插入Async("客户区域", new { 区域编码 = $"{前缀}-{i}", 区域名称 = "区域" + i, 排序号 = i });
        using var s = app.Services.CreateScope();
        var d = s.ServiceProvider.GetRequiredService<数据服务>();

        // A comma-separated value becomes an IN list. Sorting by 排序号 with true puts 3 before 1.
        var r = await d.查询Async("客户区域", new Dictionary<string, string> { ["区域编码"] = $"{前缀}-1,{前缀}-3" }, null, 1, 10, "排序号", true, null);
        Assert.Equal(2, r.总数);
        Assert.Equal([$"{前缀}-3", $"{前缀}-1"], r.数据.Select(x => (string)x["区域编码"]!));

        // The unknown column is ignored and the keyword matches all three. Ascending, page 2 of
        // size 1 is the second row.
        r = await d.查询Async("客户区域", new Dictionary<string, string> { ["不存在"] = "x" }, 前缀, 2, 1, "排序号", false, null);
        Assert.Equal(3, r.总数);
        Assert.Equal($"{前缀}-2", (string)Assert.Single(r.数据)["区域编码"]!);

        // An empty sort column must still run.
        r = await d.查询Async("客户区域", new Dictionary<string, string> { ["区域编码"] = $"{前缀}-2" }, null, 1, 10, "", false, null);
        Assert.Equal(1, r.总数);
    }

    [Fact]
    public async Task 查询_日期区间保留终止日整天()
    {
        var 客户 = await app.插入Async("客户", new { 客户编码 = 应用.码(), 客户简称 = "日期客户" });
        foreach (var 时间 in new[] { "2025-07-01 08:00", "2025-07-03 23:30", "2025-07-04 00:00" })
            await app.插入Async("销售订单", new { 单据号码 = 应用.码(), 客户编号 = 客户, 下单时间 = 时间 });
        using var s = app.Services.CreateScope();
        var r = await s.ServiceProvider.GetRequiredService<数据服务>().查询Async("销售订单",
            new Dictionary<string, string> { ["客户编号"] = 客户.ToString() }, null, 1, 10, "下单时间", false,
            ("下单时间", new DateTime(2025, 7, 1), new DateTime(2025, 7, 3)));
        Assert.Equal(2, r.总数);
        Assert.Equal("2025-07-03 23:30:00", r.数据[1]["下单时间"]);
    }

    [Fact]
    public async Task 增改删_按主键_最大单号_计数_未知表()
    {
        using var s = app.Services.CreateScope();
        var d = s.ServiceProvider.GetRequiredService<数据服务>();
        var 前缀 = 应用.码();
        var id = await d.新增Async("客户区域", new Dictionary<string, object?> { ["区域编码"] = 前缀 + "-07", ["区域名称"] = "甲" });
        await d.新增Async("客户区域", new Dictionary<string, object?> { ["区域编码"] = 前缀 + "-12", ["区域名称"] = "乙" });
        Assert.Equal(true, (await d.按主键Async("客户区域", id))!["是否有效"]);

        // The string "0" must be stored as false.
        Assert.Equal(1, await d.修改Async("客户区域", id, new Dictionary<string, object?> { ["区域名称"] = "丙", ["是否有效"] = "0" }));
        var 行 = (await d.按主键Async("客户区域", id))!;
        Assert.Equal("丙", 行["区域名称"]);
        Assert.Equal(false, 行["是否有效"]);

        // The maximum of "-07" and "-12" is "-12". A prefix with no match returns null.
        Assert.Equal(前缀 + "-12", await d.最大单号Async("客户区域", "区域编码", 前缀 + "-"));
        Assert.Null(await d.最大单号Async("客户区域", "区域编码", 前缀 + "X"));
        Assert.Equal(2, await d.计数Async("客户区域", $"区域编码 LIKE N'{前缀}%'"));

        Assert.Equal(1, await d.删除Async("客户区域", id));
        Assert.Null(await d.按主键Async("客户区域", id));
        // An unknown table throws instead of returning 0.
        await Assert.ThrowsAsync<KeyNotFoundException>(() => d.计数Async("不存在的表"));
    }
}
