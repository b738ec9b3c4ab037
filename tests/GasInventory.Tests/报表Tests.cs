using System.Text.Json.Nodes;
using Xunit;

namespace GasInventory.Tests;

/// <summary>
/// The collection shares one app and database, so rows from other tests stay visible and each test
/// picks out its own.
/// </summary>
[Collection("应用")]
public class 报表Tests(应用 app)
{
    async Task<JsonNode> 取Async(string url)
    {
        var r = await (await app.登录Async()).GetAsync(url);
        Assert.Equal(200, (int)r.StatusCode);
        return await 应用.读Async(r);
    }

    Task<int> 客户Async(string 简称) => app.插入Async("客户", new { 客户编码 = 应用.码(), 客户简称 = 简称 });
    Task<int> 商品Async() => app.插入Async("商品", new { 商品编码 = 应用.码(), 商品名称 = "15kg " + 应用.码(), 计量单位 = "瓶" });

    Task<int> 送气单Async(int 客户, string 日期, decimal 金额 = 0, int 数量 = 0, bool 过账 = true, int? 业务员 = null, int 空瓶 = 0)
        => app.插入Async("送气单", new
        {
            单据号码 = "SQ" + 应用.码(), 客户编号 = 客户, 送货日期 = 日期, 销售金额 = 金额, 销售数量 = 数量,
            挂账金额 = 金额, 是否已过账 = 过账, 业务员编号 = 业务员, 回收空瓶数 = 空瓶, 签收状态 = "已签收",
        });

    Task<int> 明细Async(int 单, int 行号, int 商品, int 数量, decimal 单价, int 空瓶 = 0)
        => app.插入Async("送气单明细", new { 送气单编号 = 单, 行号, 商品编号 = 商品, 数量, 单价, 回收空瓶数 = 空瓶 });

    [Fact]
    public async Task 客户对账单_区间合计与期初期末应收扣除核销()
    {
        var 客户 = await 客户Async("对账客户");
        var 商品 = await 商品Async();
        var 期前 = await 送气单Async(客户, "2025-02-20", 100, 1);
        // The 15:00 time on the "to" date must still be counted, so the end date covers the whole
        // day.
        var 期内 = await 送气单Async(客户, "2025-03-10 15:00", 150, 2);
        await 明细Async(期内, 1, 商品, 2, 75, 1);
        // Only the 40 written off against the earlier order matters for the balances below.
        await app.插入Async("收款核销明细", new { 收款单编号 = 1, 应收单编号 = 期前, 行号 = 1, 核销金额 = 40 });

        var j = await 取Async($"/api/reports/customer-statement?客户编号={客户}&from=2025-03-01&to=2025-03-10");
        Assert.Equal(1, (int)j["合计"]!["单数"]!);
        Assert.Equal(150m, (decimal)j["合计"]!["金额"]!);
        Assert.Equal(2, (int)j["合计"]!["销量"]!);
        var 行 = Assert.Single(j["明细"]!.AsArray())!;
        Assert.Equal("2025-03-10", (string)行["日期"]!);
        Assert.Equal(150m, (decimal)行["金额"]!);
        Assert.Equal(1, (int)行["空瓶数量"]!);
        // Opening 60 = earlier order 100 − write-off 40. Closing 210 = 60 + in-period 150.
        Assert.Equal(60m, (decimal)j["期初应收"]!);
        Assert.Equal(210m, (decimal)j["期末应收"]!);
    }

    [Fact]
    public async Task 供气商对账单_金额为不含税金额加税额()
    {
        var 供应商 = await app.插入Async("供应商", new { 供应商编码 = 应用.码(), 供应商简称 = "气源厂", 供应商全称 = "气源厂" });
        var 商品 = await 商品Async();
        var 单 = await app.插入Async("到货单", new { 单据号码 = "DH" + 应用.码(), 供应商编号 = 供应商, 到货日期 = "2025-03-05" });
        await app.插入Async("到货单明细", new { 到货单编号 = 单, 行号 = 1, 商品编号 = 商品, 实收数量 = 10, 不含税单价 = 100, 税率 = 0.13m });
        await app.插入Async("到货单", new { 单据号码 = "DH" + 应用.码(), 供应商编号 = 供应商, 到货日期 = "2025-04-05" });

        var j = await 取Async($"/api/reports/supplier-statement?供气商编号={供应商}&from=2025-03-01&to=2025-03-31");
        // 10 × 100 × (1 + 0.13) = 1130. The April delivery lies outside the range, so only one
        // order is counted.
        Assert.Equal(1130m, (decimal)Assert.Single(j["明细"]!.AsArray())!["金额"]!);
        Assert.Equal(1, (int)j["合计"]!["单数"]!);
        Assert.Equal(1130m, (decimal)j["合计"]!["金额"]!);
        Assert.Equal(10, (int)j["合计"]!["实瓶"]!);
    }

    [Fact]
    public async Task 计提汇总_重瓶与空瓶数量及按提成基数的金额_未过账不计()
    {
        var (业务员, _) = await app.员工Async();
        var 客户 = await 客户Async("计提客户");
        var 商品 = await 商品Async();
        await app.查Async("INSERT INTO dbo.客户提成标准 (客户编号, 规格编号, 提成基数, 生效日期) VALUES (@c, @p, 2, '2025-01-01')",
            ("@c", 客户), ("@p", 商品));
        // This order is posted and has one detail row: 3 full bottles and 2 empties.
        var 单 = await 送气单Async(客户, "2025-04-10", 业务员: 业务员);
        await 明细Async(单, 1, 商品, 3, 80, 2);
        // This order is unposted, so its 5 bottles must stay out of the summary.
        await 明细Async(await 送气单Async(客户, "2025-04-11", 过账: false, 业务员: 业务员), 1, 商品, 5, 80);

        var j = await 取Async($"/api/reports/commission?from=2025-04-01&to=2025-04-30&员工编号={业务员}");
        var 汇总 = Assert.Single(j["汇总"]!.AsArray())!;
        Assert.Equal(1, (int)汇总["气次"]!);
        Assert.Equal(3, (int)汇总["重瓶送气"]!);
        Assert.Equal(2, (int)汇总["空瓶"]!);
        // (3 full + 2 empty) × base 2 = 10.
        Assert.Equal(10m, (decimal)汇总["计提金额"]!);
        // There are two detail rows, so the unposted order still appears in the detail; only the
        // summary leaves it out.
        Assert.Equal(2, j["明细"]!.AsArray().Count);
    }

    [Fact]
    public async Task 配送清单_当日送气单逐行_收瓶量只记首行()
    {
        var (业务员, 工号) = await app.员工Async();
        var 客户 = await 客户Async("清单客户");
        var 商品 = await 商品Async();
        var 单 = await 送气单Async(客户, "2025-05-06 10:00", 业务员: 业务员, 空瓶: 4);
        await 明细Async(单, 1, 商品, 2, 80);
        await 明细Async(单, 2, 商品, 1, 80);
        // This order is dated the next day, so the date filter drops it.
        await 送气单Async(客户, "2025-05-07 10:00", 业务员: 业务员);

        var j = await 取Async($"/api/reports/delivery-list?日期=2025-05-06&员工编号={业务员}");
        var 行 = j["明细"]!.AsArray();
        Assert.Equal(2, 行.Count);
        // The order's 4 empties appear on its first line only, so they are not counted once per
        // line.
        Assert.Equal([4, 0], 行.Select(x => (int)x!["收瓶量"]!));
        Assert.Equal("测试" + 工号, (string)行[0]!["送瓶员"]!);
        // 2 × 80 = 160.
        Assert.Equal(160m, (decimal)行[0]!["金额"]!);
    }

    [Fact]
    public async Task 复购预警_间隔达到阈值的才预警()
    {
        var 久未 = await 客户Async("久未复购");
        var 新近 = await 客户Async("新近复购");
        // Dates are relative to today, so the gap is exactly 40 days against a threshold of 30.
        await 送气单Async(久未, DateTime.Today.AddDays(-40).ToString("yyyy-MM-dd"));
        await 送气单Async(新近, DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd"));

        var j = await 取Async("/api/reports/alerts?天数=30");
        var 预警 = j["预警"]!.AsArray().Select(x => (int)x!["客户编号"]!).ToList();
        Assert.Contains(久未, 预警);
        Assert.DoesNotContain(新近, 预警);
        Assert.Equal(40, (int)j["全部"]!.AsArray().Single(x => (int)x!["客户编号"]! == 久未)!["间隔天数"]!);
        Assert.Equal(1, (int)j["全部"]!.AsArray().Single(x => (int)x!["客户编号"]! == 新近)!["近30天次数"]!);
    }

    [Fact]
    public async Task 盘点差异_只列已审核盘点单()
    {
        var 区域 = "盘点仓" + 应用.码();
        var 仓库 = await app.插入Async("仓库", new { 仓库编码 = 应用.码(), 仓库名称 = 区域 });
        var 商品 = await 商品Async();
        // Only status 3 counts as audited. The status 0 sheet carries identical rows and must not
        // show up.
        foreach (var 状态 in new[] { 3, 0 })
        {
            var 单 = await app.插入Async("库存盘点单", new { 单据号码 = "PD" + 应用.码(), 仓库编号 = 仓库, 盘点日期 = "2025-06-30 15:00", 单据状态 = 状态 });
            await app.插入Async("库存盘点单明细", new { 盘点单编号 = 单, 行号 = 1, 商品编号 = 商品, 账面数量 = 10, 实盘数量 = 8, 成本单价 = 5 });
        }

        var j = await 取Async("/api/reports/stocktake-diff?from=2025-06-01&to=2025-06-30");
        // The list spans all sheets in the range, so the unique region name isolates this test's
        // row.
        var 行 = Assert.Single(j["明细"]!.AsArray().Where(x => (string)x!["盘点区域"]! == 区域))!;
        Assert.Equal(-2, (int)行["差异"]!);
        // (8 − 10) × 5 = −10.
        Assert.Equal(-10m, (decimal)行["差异金额"]!);
    }
}
