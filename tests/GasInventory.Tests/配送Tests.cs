using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Xunit;

namespace GasInventory.Tests;

[Collection("应用")]
public class 配送Tests(应用 app)
{
    const string 根 = "/api/orders/dispatch";

    sealed record 场景(int 网点, int 出车仓库, int 车仓, int 车辆, string 车牌, int 商品);

    /// <summary>一个网点：出车仓库（批次 1 两瓶、批次 2 其余）、车仓、车辆，今日两张已审核订单（3 瓶 + 2 瓶）。</summary>
    async Task<场景> 场景Async(int 库存 = 12, bool 允许负 = false)
    {
        var 网点 = await app.插入Async("经营网点", new { 网点编码 = 应用.码(), 网点名称 = "网点" });
        var 出车仓库 = await app.插入Async("仓库", new { 仓库编码 = 应用.码(), 仓库名称 = "总仓", 所属网点编号 = 网点, 是否允许负库存 = 允许负 });
        var 车仓 = await app.插入Async("仓库", new { 仓库编码 = 应用.码(), 仓库名称 = "车仓", 所属网点编号 = 网点 });
        var 车牌 = "粤" + 应用.码();
        var 车辆 = await app.插入Async("车辆", new { 车牌, 所属网点编号 = 网点, 车仓仓库编号 = 车仓 });
        var 商品 = await app.插入Async("商品", new { 商品编码 = 应用.码(), 商品名称 = "15kg" });
        foreach (var 瓶 in new[] { 3, 2 })
        {
            var 客户 = await app.插入Async("客户", new { 客户编码 = 应用.码(), 客户简称 = "客户", 客户地址 = "某路" });
            var 订单 = await app.插入Async("销售订单", new
            {
                单据号码 = 应用.码(), 客户编号 = 客户, 所属网点编号 = 网点, 下单时间 = DateTime.Today.ToString("yyyy-MM-dd 09:00"), 订单瓶数 = 瓶, 单据状态 = 1,
            });
            await app.插入Async("销售订单明细", new { 订单编号 = 订单, 行号 = 1, 商品编号 = 商品, 订单数量 = 瓶 });
        }
        // With 12 in stock the batches are (2, 10); with 3 they are (2, 1). Math.Min stops batch 2
        // going negative when stock is below 2.
        foreach (var (批次, 数量) in new[] { (1, Math.Min(2, 库存)), (2, 库存 - Math.Min(2, 库存)) })
            await app.插入Async("库存结存", new { 仓库编号 = 出车仓库, 商品编号 = 商品, 批次编号 = 批次, 库存状态代码 = "重瓶", 权属代码 = "自有", 数量, 成本单价 = 80 });
        return new 场景(网点, 出车仓库, 车仓, 车辆, 车牌, 商品);
    }

    static async Task<JsonNode> 成功Async(Task<HttpResponseMessage> 请求)
    {
        var r = await 请求;
        Assert.Equal(200, (int)r.StatusCode);
        return await 应用.读Async(r);
    }

    static Task<JsonNode> 计划Async(HttpClient c, 场景 s) =>
        成功Async(c.PostAsJsonAsync(根 + "/plan", new { 网点编号 = s.网点, 车辆编号 = s.车辆, 出车仓库编号 = s.出车仓库 }));

    /// <summary>
    /// The plate is unique per scene, so the keyword finds exactly this scene's row.
    /// </summary>
    async Task<int> 阶段Async(HttpClient c, 场景 s)
        => (int)Assert.Single((await 成功Async(c.GetAsync($"{根}?keyword={s.车牌}")))["data"]!.AsArray())!["阶段"]!;

    async Task<List<int>> 结存Async(int 仓库, int 商品) => (await app.查Async(
        "SELECT 数量 FROM dbo.库存结存 WHERE 仓库编号 = @w AND 商品编号 = @p ORDER BY 批次编号", ("@w", 仓库), ("@p", 商品)))
        .Select(x => (int)x["数量"]!).ToList();

    [Fact]
    public async Task 计划到回场全流程_单据成对_库存两头过账_阶段逐步推进()
    {
        var s = await 场景Async();
        var c = await app.登录Async();

        var 计划 = await 计划Async(c, s);
        // Two orders of 3 + 2 bottles give 5.
        Assert.Equal(2, (int)计划["预估客户数"]!);
        Assert.Equal(5, (int)计划["预估瓶数"]!);
        Assert.Equal(s.车仓, (int)计划["车仓仓库编号"]!);
        Assert.Equal(0, await 阶段Async(c, s));

        var 任务 = await 成功Async(c.PostAsync($"{根}/plans/{(int)计划["计划编号"]!}/convert", null));
        var 任务编号 = (int)任务["任务编号"]!;
        Assert.Equal(5, (int)任务["计划瓶数"]!);
        Assert.Equal(1, await 阶段Async(c, s));

        var 装车 = await 成功Async(c.PostAsync($"{根}/tasks/{任务编号}/load", null));
        Assert.Equal(5, (int)装车["装车瓶数"]!);
        Assert.Equal(1, (int)装车["任务状态"]!);
        // Loading 5 takes all 2 from batch 1 and 3 from batch 2: [2,10] becomes [0,7].
        Assert.Equal([0, 7], await 结存Async(s.出车仓库, s.商品));        // 批次 1 先出
        Assert.Equal([2, 3], await 结存Async(s.车仓, s.商品));
        Assert.Equal(2, await 阶段Async(c, s));

        Assert.Equal(2, (int)(await 成功Async(c.PostAsync($"{根}/tasks/{任务编号}/out", null)))["任务状态"]!);
        Assert.Equal(3, await 阶段Async(c, s));

        // No counted rows exist, so the books are taken as correct and no stocktake sheet is made.
        var 回场 = await 成功Async(c.PostAsync($"{根}/tasks/{任务编号}/return", null));
        Assert.Equal(5, (int)回场["车仓余瓶数"]!);
        Assert.Null(回场["盘点单编号"]);
        Assert.Equal(3, (int)回场["任务状态"]!);
        // All 5 bottles go back by batch: [0,7] + [2,3] = [2,10].
        Assert.Equal([2, 10], await 结存Async(s.出车仓库, s.商品));
        Assert.Equal([0, 0], await 结存Async(s.车仓, s.商品));
        Assert.Equal(4, await 阶段Async(c, s));

        var 详情 = await 成功Async(c.GetAsync($"{根}/tasks/{任务编号}"));
        Assert.Equal(2, 详情["配送明细"]!.AsArray().Count);
        Assert.Equal([2, 3], 详情["装车明细"]!.AsArray().Select(x => (int)x!["装车数量"]!));
        Assert.Equal(2, 详情["回场明细"]!.AsArray().Count);
        Assert.NotNull(详情["回场单"]!["调拨单号码"]);
        // Load moves 2 batches out and 2 in (4 rows). Return does the same (4 rows). Total 8.
        Assert.Equal(8, (await app.查Async("SELECT COUNT(1) AS n FROM dbo.库存流水 WHERE 商品编号 = @p", ("@p", s.商品)))[0]["n"]);
    }

    [Fact]
    public async Task 状态不对的步骤409带过程消息_缺网点400()
    {
        var s = await 场景Async();
        var c = await app.登录Async();
        Assert.Equal(400, (int)(await c.PostAsJsonAsync(根 + "/plan", new { 车辆编号 = s.车辆, 出车仓库编号 = s.出车仓库 })).StatusCode);

        var 计划编号 = (int)(await 计划Async(c, s))["计划编号"]!;
        var 任务编号 = (int)(await 成功Async(c.PostAsync($"{根}/plans/{计划编号}/convert", null)))["任务编号"]!;
        // Converting a plan twice must be refused.
        var r = await c.PostAsync($"{根}/plans/{计划编号}/convert", null);
        Assert.Equal(409, (int)r.StatusCode);
        Assert.Equal("该计划已生成配送任务", (string)(await 应用.读Async(r))["message"]!);

        // Going out before loading is refused, and so is returning before going out.
        r = await c.PostAsync($"{根}/tasks/{任务编号}/out", null);
        Assert.Equal(409, (int)r.StatusCode);
        Assert.Equal("只有已装车的任务才能出车", (string)(await 应用.读Async(r))["message"]!);
        Assert.Equal(409, (int)(await c.PostAsync($"{根}/tasks/{任务编号}/return", null)).StatusCode);
    }

    [Fact]
    public async Task 库存不足不许负库存时装车409且什么都不写()
    {
        // Stock 3 is less than the 5 needed and negative stock is off.
        var s = await 场景Async(库存: 3);
        var c = await app.登录Async();
        var 计划编号 = (int)(await 计划Async(c, s))["计划编号"]!;
        var 任务编号 = (int)(await 成功Async(c.PostAsync($"{根}/plans/{计划编号}/convert", null)))["任务编号"]!;

        var r = await c.PostAsync($"{根}/tasks/{任务编号}/load", null);
        Assert.Equal(409, (int)r.StatusCode);
        Assert.Contains("库存不足", (string)(await 应用.读Async(r))["message"]!);
        // Nothing is written: balances are unchanged and there are no truck rows or load sheet.
        Assert.Equal([2, 1], await 结存Async(s.出车仓库, s.商品));
        Assert.Empty(await 结存Async(s.车仓, s.商品));
        Assert.Empty(await app.查Async("SELECT 1 FROM dbo.装车单 WHERE 任务编号 = @t", ("@t", 任务编号)));
        Assert.Equal(1, await 阶段Async(c, s));
    }

    [Fact]
    public async Task 回场实盘与账面不符生成盘点单和差异瓶数()
    {
        var s = await 场景Async();
        var c = await app.登录Async();
        var 计划编号 = (int)(await 计划Async(c, s))["计划编号"]!;
        var 任务编号 = (int)(await 成功Async(c.PostAsync($"{根}/plans/{计划编号}/convert", null)))["任务编号"]!;
        await 成功Async(c.PostAsync($"{根}/tasks/{任务编号}/load", null));
        await 成功Async(c.PostAsync($"{根}/tasks/{任务编号}/out", null));
        // Only 1 of batch 2 is counted. The book figure is 3, so the difference is −2.
        await app.查Async("INSERT INTO dbo.回场实盘 (任务编号, 商品编号, 批次编号, 库存状态代码, 实盘数量) VALUES (@t, @p, 2, N'重瓶', 1)",
            ("@t", 任务编号), ("@p", s.商品));

        var 回场 = await 成功Async(c.PostAsync($"{根}/tasks/{任务编号}/return", null));
        Assert.Equal(-2, (int)回场["差异瓶数"]!);
        var 明细 = Assert.Single(await app.查Async("SELECT 账面数量, 实盘数量 FROM dbo.库存盘点单明细 WHERE 盘点单编号 = @d",
            ("@d", (int)回场["盘点单编号"]!)));
        Assert.Equal(3, 明细["账面数量"]);
        Assert.Equal(1, 明细["实盘数量"]);
    }

    [Fact]
    public async Task 列表筛选分页_路线选项_健康检查_不存在404()
    {
        var s = await 场景Async();
        var c = await app.登录Async();
        var 计划编号 = (int)(await 计划Async(c, s))["计划编号"]!;
        // A second plan for the same vehicle gives two rows for the plate.
        await 计划Async(c, s);
        await 成功Async(c.PostAsync($"{根}/plans/{计划编号}/convert", null));

        // With size 1, page 2 is expected to hold the earlier plan.
        var 页 = await 成功Async(c.GetAsync($"{根}?keyword={s.车牌}&size=1&page=2"));
        Assert.Equal(2, (int)页["total"]!);
        Assert.Equal(计划编号, (int)Assert.Single(页["data"]!.AsArray())!["计划编号"]!);
        // Only the converted plan has reached stage 1.
        Assert.Equal(1, (int)(await 成功Async(c.GetAsync($"{根}?keyword={s.车牌}&阶段=1")))["total"]!);
        var 今天 = DateTime.Today.ToString("yyyy-MM-dd");
        Assert.Equal(2, (int)(await 成功Async(c.GetAsync($"{根}?keyword={s.车牌}&from={今天}&to={今天}")))["total"]!);
        // A "to" date before any plan excludes everything.
        Assert.Equal(0, (int)(await 成功Async(c.GetAsync($"{根}?keyword={s.车牌}&to=2000-01-01")))["total"]!);

        var 编码 = 应用.码();
        // The inactive route must be left out of the options.
        await app.查Async("INSERT INTO dbo.配送路线 (路线编码, 路线名称, 是否有效) VALUES (@a, N'东线', 1), (@b, N'停用线', 0)", ("@a", 编码), ("@b", 编码 + "x"));
        var 路线 = (await 成功Async(c.GetAsync(根 + "/options")))["data"]!.AsArray().Select(x => (string)x!["路线编码"]!).ToList();
        Assert.Contains(编码, 路线);
        Assert.DoesNotContain(编码 + "x", 路线);

        var 健康 = await 成功Async(c.GetAsync(根 + "/health"));
        Assert.Equal("GasInventory", (string)健康["库"]!);
        Assert.True((int)健康["任务数"]! >= 1);

        // int.MaxValue serves as an id no row uses.
        Assert.Equal(404, (int)(await c.GetAsync($"{根}/plans/{int.MaxValue}")).StatusCode);
        Assert.Equal(404, (int)(await c.GetAsync($"{根}/tasks/{int.MaxValue}")).StatusCode);
        Assert.Equal(200, (int)(await c.GetAsync($"{根}/plans/{计划编号}")).StatusCode);
    }
}
