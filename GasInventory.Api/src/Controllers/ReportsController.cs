/*
 * Serves read-only report endpoints (customer and supplier statements, commission summary, daily
 * delivery list, repurchase alerts, stocktake differences). Each runs parameterized SQL through
 * the injected data service and returns the rows as anonymous JSON objects. Each action first
 * resolves its date inputs and passes them as parameters; only the alert endpoint filters the
 * returned rows further in C#. The date-range actions default to the first of the current month
 * through today. They treat the end day as inclusive by querying up to, but not including, the
 * following midnight.
 */
using GasInventory.Api.Auth;
using GasInventory.Infrastructure.Data;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace GasInventory.Api.Controllers;

/// <summary>
/// 决策归集 —— 读模型，只做拼装，不写库、不做业务规则。
/// 查询一律参数化，直接 SELECT 表和视图。
/// </summary>
[ApiController]
[Route("api/reports")]
[Authorize]
public class ReportsController : ControllerBase
{
    /// <summary>
    /// Sole dependency; every action reads through its 查询SqlAsync, passing SQL text, the
    /// cancellation token and name/value parameter tuples.
    /// </summary>
    private readonly 数据服务 _data;

    public ReportsController(数据服务 data) { _data = data; }

    /// <summary>客户对账单 —— 送气单明细 + vw_应收账龄 的期初/期末应收。</summary>
    [HttpGet("customer-statement")]
    [资源("Sale.Statement")]
    [需要权限("VIEW")]
    public async Task<IActionResult> 客户对账单(int 客户编号, DateTime? from, DateTime? to, CancellationToken ct)
    {
        // Both bounds are cut to midnight with .Date, so a time-of-day passed in from or to is
        // ignored.
        var 起 = (from ?? new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1)).Date;
        var 止 = (to ?? DateTime.Today).Date;

        var 客户 = await _data.查询SqlAsync(
            @"SELECT 客户编号, 客户编码, 客户简称, 客户全称, 联系人, 联系电话, 客户地址 FROM dbo.客户 WHERE 客户编号 = @id",
            ct, ("@id", 客户编号));

        // The upper bound is 止.AddDays(1) with a strict <. For example, to = the 15th queries
        // below the 16th at 00:00, so deliveries timed anywhere on the 15th are included.
        var 明细 = await _data.查询SqlAsync(
            @"SELECT CONVERT(char(10), s.送货日期, 23) AS 日期,
       s.单据号码,
       ISNULL(p.商品名称, '')            AS 规格,
       ISNULL(d.数量, 0)                 AS 数量,
       ISNULL(p.计量单位, '')            AS 单位,
       ISNULL(d.单价, 0)                 AS 单价,
       ISNULL(d.行金额, 0)               AS 金额,
       ISNULL(d.回收空瓶数, 0)           AS 空瓶数量
FROM dbo.送气单 s
JOIN dbo.送气单明细 d ON d.送气单编号 = s.送气单编号
LEFT JOIN dbo.商品 p  ON p.商品编号   = d.商品编号
WHERE s.客户编号 = @id AND s.送货日期 >= @f AND s.送货日期 < @t
ORDER BY s.送货日期, s.送气单编号, d.行号",
            ct, ("@id", 客户编号), ("@f", 起), ("@t", 止.AddDays(1)));

        // Totals come from header columns of 送气单, so COUNT(1) counts deliveries rather than detail
        // lines. It can also count deliveries with no detail rows, which the inner join in the
        // detail query leaves out.
        var 合计 = await _data.查询SqlAsync(
            @"SELECT COUNT(1) AS 单数, ISNULL(SUM(销售金额), 0) AS 金额, ISNULL(SUM(销售数量), 0) AS 销量
FROM dbo.送气单
WHERE 客户编号 = @id AND 送货日期 >= @f AND 送货日期 < @t",
            ct, ("@id", 客户编号), ("@f", 起), ("@t", 止.AddDays(1)));

        // 期初应收 sums unpaid amounts of documents dated before the start day, and 期末应收 sums
        // everything up to and including the end day. Their difference is the unpaid movement
        // within the period.
        var 应收 = await _data.查询SqlAsync(
            @"SELECT ISNULL(SUM(CASE WHEN 单据日期 <  @f THEN 未收金额 ELSE 0 END), 0) AS 期初应收,
       ISNULL(SUM(未收金额), 0) AS 期末应收
FROM dbo.vw_应收账龄
WHERE 客户编号 = @id AND 单据日期 < @t2",
            ct, ("@id", 客户编号), ("@f", 起), ("@t2", 止.AddDays(1)));

        // If the view returns no row, the ?. and ?? fall back to 0 for both balances, while 客户 and
        // 合计 become null when their queries find nothing.
        var 应收行 = 应收.FirstOrDefault();
        return Ok(new
        {
            客户 = 客户.FirstOrDefault(),
            明细,
            合计 = 合计.FirstOrDefault(),
            期初应收 = 应收行?["期初应收"] ?? 0,
            期末应收 = 应收行?["期末应收"] ?? 0,
            起, 止,
        });
    }

    /// <summary>供气商对账单 —— 到货 + 供气商 + 气瓶属性。</summary>
    [HttpGet("supplier-statement")]
    [资源("Pur.Order")]
    [需要权限("VIEW")]
    public async Task<IActionResult> 供气商对账单(int 供气商编号, DateTime? from, DateTime? to, CancellationToken ct)
    {
        var 起 = (from ?? new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1)).Date;
        var 止 = (to ?? DateTime.Today).Date;

        var 供应 = await _data.查询SqlAsync(
            @"SELECT 供应商编号 AS 供气商编号, 供应商简称 AS 简称, 供应商全称, 联系电话 FROM dbo.供应商 WHERE 供应商编号 = @id",
            ct, ("@id", 供气商编号));

        var 明细 = await _data.查询SqlAsync(
            @"SELECT CONVERT(char(10), h.到货日期, 23) AS 日期,
       h.单据号码,
       ISNULL(h.车牌, '')                       AS 车牌,
       ISNULL(p.商品名称, '')                   AS 规格,
       ISNULL(d.实收数量, 0)                    AS 实瓶数量,
       ISNULL(a.额定气重公斤, 0)                AS 单瓶气重公斤,
       ISNULL(d.含税单价, 0)                    AS 单瓶合算价格,
       ISNULL(d.不含税金额, 0) + ISNULL(d.税额, 0) AS 金额
FROM dbo.到货单 h
JOIN dbo.到货单明细 d ON d.到货单编号 = h.到货单编号
LEFT JOIN dbo.商品 p          ON p.商品编号 = d.商品编号
LEFT JOIN dbo.商品气瓶属性 a  ON a.商品编号 = d.商品编号
WHERE h.供应商编号 = @id AND h.到货日期 >= @f AND h.到货日期 < @t
ORDER BY h.到货日期, h.到货单编号, d.行号",
            ct, ("@id", 供气商编号), ("@f", 起), ("@t", 止.AddDays(1)));

        // The join repeats each arrival header once per detail line, so COUNT(DISTINCT) is needed
        // to count arrivals once. The amount uses the same tax-inclusive sum as the detail rows,
        // so it matches their total.
        var 合计 = await _data.查询SqlAsync(
            @"SELECT COUNT(DISTINCT h.到货单编号) AS 单数,
       ISNULL(SUM(ISNULL(d.不含税金额, 0) + ISNULL(d.税额, 0)), 0) AS 金额,
       ISNULL(SUM(ISNULL(d.实收数量, 0)), 0) AS 实瓶
FROM dbo.到货单 h
JOIN dbo.到货单明细 d ON d.到货单编号 = h.到货单编号
WHERE h.供应商编号 = @id AND h.到货日期 >= @f AND h.到货日期 < @t",
            ct, ("@id", 供气商编号), ("@f", 起), ("@t", 止.AddDays(1)));

        return Ok(new
        {
            供气商 = 供应.FirstOrDefault(),
            明细,
            合计 = 合计.FirstOrDefault(),
            起, 止,
        });
    }

    /// <summary>计提汇总 —— vw_计提。</summary>
    [HttpGet("commission")]
    [资源("Rpt.Commission")]
    [需要权限("VIEW")]
    public async Task<IActionResult> 计提汇总(DateTime? from, DateTime? to, int? 员工编号, CancellationToken ct)
    {
        var 起 = (from ?? new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1)).Date;
        var 止 = (to ?? DateTime.Today).Date;

        // One parameter array is shared by both queries so the summary and the details cover the
        // same filter. A null 员工编号 becomes 0, which the SQL treats as all salespeople, so an
        // explicit 0 also means all.
        var 参数 = new (string, object)[] { ("@f", 起), ("@t", 止.AddDays(1)), ("@emp", 员工编号 ?? 0) };
        var 汇总 = await _data.查询SqlAsync(
            @"SELECT 业务员编号, 业务员姓名, 部门名称, 工作片区,
       COUNT(DISTINCT 单据编号) AS 气次,
       ISNULL(SUM(启用瓶提成数量), 0) AS 启用瓶, ISNULL(SUM(重瓶送气提成数量), 0) AS 重瓶送气,
       ISNULL(SUM(空瓶提成数量), 0)   AS 空瓶,   ISNULL(SUM(大客户提成数量), 0) AS 大客户,
       ISNULL(SUM(来料加工提成数量), 0) AS 加工,  ISNULL(SUM(重车送户提成数量), 0) AS 重车送户,
       ISNULL(SUM(计提金额), 0) AS 计提金额
FROM dbo.vw_计提
WHERE 送货日期 >= @f AND 送货日期 < @t AND (@emp = 0 OR 业务员编号 = @emp)
GROUP BY 业务员编号, 业务员姓名, 部门名称, 工作片区
ORDER BY 计提金额 DESC", ct, 参数);

        var 明细 = await _data.查询SqlAsync(
            @"SELECT CONVERT(char(10), 送货日期, 23) AS 日期, 业务员编号, 业务员姓名,
       单据号码, 客户简称, 提成事由, 数量来源项, 数量来源原数量, 数量, 提成金额
FROM dbo.vw_计提
WHERE 送货日期 >= @f AND 送货日期 < @t AND (@emp = 0 OR 业务员编号 = @emp)
ORDER BY 业务员姓名, 送货日期, 单据编号, 行号", ct, 参数);

        return Ok(new { 汇总, 明细, 起, 止 });
    }

    /// <summary>配送清单 —— vw_销售明细 + 送气单 + 员工。</summary>
    [HttpGet("delivery-list")]
    [资源("Dist.Task")]
    [需要权限("VIEW")]
    public async Task<IActionResult> 配送清单(DateTime? 日期, int? 员工编号, CancellationToken ct)
    {
        var 日 = (日期 ?? DateTime.Today).Date;
        // 收瓶量 is shown only on the first line of each delivery. For example, a delivery with three
        // lines and 5 returned empties shows 5, 0, 0, so summing the column counts empties once
        // per delivery. With a nonzero @emp, lines with no matching 送气单 fail the filter because
        // s.业务员编号 is null.
        var 明细 = await _data.查询SqlAsync(
            @"SELECT ISNULL(e.姓名, '')        AS 送瓶员,
       d.单据号码,
       ISNULL(d.客户简称, '')     AS 客户,
       ISNULL(c.客户地址, '')     AS 地址,
       ISNULL(c.联系电话, '')     AS 电话,
       ISNULL(d.商品名称, '')     AS 规格,
       ISNULL(d.销售数量, 0)      AS 送气量,
       CASE WHEN d.行号 = MIN(d.行号) OVER (PARTITION BY d.送气单编号)
            THEN ISNULL(s.回收空瓶数, 0) ELSE 0 END AS 收瓶量,
       ISNULL(d.销售金额, 0)      AS 金额,
       ISNULL(d.签收状态, '')     AS 签收状态
FROM dbo.vw_销售明细 d
LEFT JOIN dbo.送气单 s ON s.送气单编号 = d.送气单编号
LEFT JOIN dbo.客户 c   ON c.客户编号   = d.客户编号
LEFT JOIN dbo.员工 e   ON e.员工编号   = s.业务员编号
WHERE d.送货日期 >= @d AND d.送货日期 < DATEADD(day, 1, @d)
  AND (@emp = 0 OR s.业务员编号 = @emp)
ORDER BY 送瓶员, d.单据号码, d.行号",
            ct, ("@d", 日), ("@emp", 员工编号 ?? 0));

        return Ok(new { 日期 = 日, 明细 });
    }

    /// <summary>复购预警 —— vw_客户复购，间隔天数达到阈值的客户。</summary>
    [HttpGet("alerts")]
    [资源("Md.Customer")]
    [需要权限("VIEW")]
    public async Task<IActionResult> 预警(int 天数 = 30, CancellationToken ct = default)
    {
        // The 近30天次数 subquery counts only posted deliveries and always looks back 30 days from the
        // server clock, independent of 天数. Rows are ordered by interval, largest first.
        var 行 = await _data.查询SqlAsync(
            @"SELECT c.客户编号,
       ISNULL(c.客户简称, '')  AS 客户,
       ISNULL(c.联系电话, '')  AS 电话,
       ISNULL(c.区域名称, '')  AS 区域,
       r.最后送气日期          AS 最后充气,
       DATEDIFF(day, r.最后送气日期, GETDATE()) AS 间隔天数,
       (SELECT COUNT(1) FROM dbo.送气单 s
         WHERE s.客户编号 = c.客户编号
           AND s.是否已过账 = 1
           AND s.送货日期 >= DATEADD(day, -30, GETDATE())) AS 近30天次数
FROM dbo.vw_客户 c
LEFT JOIN dbo.vw_客户复购 r ON r.客户编号 = c.客户编号
WHERE c.是否有效 = 1
ORDER BY 间隔天数 DESC", ct);

        // 间隔天数是 DATEDIFF 返回的 int。
        var 预警 = 行.Where(r => r["间隔天数"] is int n && n >= 天数).ToList();
        // 全部 holds every active customer, including those with no repurchase record. Their null
        // interval fails the is int test, so they never appear in 预警.
        return Ok(new { 全部 = 行, 预警, 阈值天数 = 天数 });
    }

    /// <summary>盘点差异 —— 已审核盘点单的差异明细。</summary>
    [HttpGet("stocktake-diff")]
    [资源("Inv.Stocktake")]
    [需要权限("VIEW")]
    public async Task<IActionResult> 盘点差异(DateTime? from, DateTime? to, CancellationToken ct)
    {
        var 起 = (from ?? new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1)).Date;
        var 止 = (to ?? DateTime.Today).Date;

        // Only headers with 单据状态 = 3 are included. The inner joins drop detail lines whose product
        // or warehouse row is missing, and 账面 is not null-coalesced, so it can come back null.
        var 明细 = await _data.查询SqlAsync(
            @"SELECT h.盘点日期,
       w.仓库名称       AS 盘点区域,
       p.商品名称       AS 规格,
       d.账面数量       AS 账面,
       ISNULL(d.实盘数量, 0) AS 实盘,
       ISNULL(d.差异数量, 0) AS 差异,
       ISNULL(d.差异金额, 0) AS 差异金额,
       ISNULL(d.差异原因, N'') AS 差异原因
FROM dbo.库存盘点单 h
JOIN dbo.库存盘点单明细 d ON d.盘点单编号 = h.盘点单编号
JOIN dbo.商品 p ON p.商品编号 = d.商品编号
JOIN dbo.仓库 w ON w.仓库编号 = h.仓库编号
WHERE h.单据状态 = 3 AND h.盘点日期 >= @from AND h.盘点日期 < @to
ORDER BY h.盘点日期, h.单据号码, d.行号",
            ct, ("@from", 起), ("@to", 止.AddDays(1)));

        // Unlike the statement endpoints, the resolved date range is not echoed back in the
        // response.
        return Ok(new { 明细 });
    }
}
