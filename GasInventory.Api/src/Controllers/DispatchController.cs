/*
 * ASP.NET Core controller for the gas dispatch workflow, storing data through the injected 数据服务
 * and taking the operator from 当前登录. The GET endpoints list plans flattened with their task,
 * latest load and latest return, or return one plan or task with its child records, built from the
 * shared helpers 读计划, 读任务 and 读任务子表. Each POST advances one step (plan, convert to task, load,
 * depart, return) by executing one usp_配送_* procedure and then selecting the row it created in the
 * same batch. Any SqlException from a step goes back as 409 with the database message, so the
 * database checks step order and data rules.
 */
using GasInventory.Api.Auth;
using GasInventory.Api.Services;
using GasInventory.Infrastructure.Data;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;

namespace GasInventory.Api.Controllers;

/// <summary>
/// §六.4.1 配送业务入口。单据成对落库与原子过账由 usp_配送_* 承担。
/// 流程：计划 → 任务 → 装车(任务扣仓库+发车) → 出车 → 回场(任务入仓库+差异盘点)。
/// </summary>
[ApiController]
[Route("api/orders/dispatch")]
[Authorize]
[资源("Dist.Task")]
public class DispatchController : ControllerBase
{
    /// <summary>
    /// Every query goes through this service, and each call sends its own SQL and parameter tuples.
    /// </summary>
    private readonly 数据服务 _data;
    /// <summary>
    /// Supplies 员工编号, which every POST passes to its procedure as the operator, handler or loader.
    /// </summary>
    private readonly 当前登录 _me;

    public DispatchController(数据服务 data, 当前登录 me)
    {
        _data = data;
        _me = me;
    }

    /// <summary>任务列表：计划 ⟕ 任务 ⟕ 装车 ⟕ 回场，压平成一行一进度。</summary>
    [HttpGet]
    [需要权限("VIEW")]
    public async Task<IActionResult> 列表(
        int page = 1, int size = 20, string? keyword = null,
        [FromQuery(Name = "阶段")] int? 阶段 = null,
        DateTime? from = null, DateTime? to = null,
        CancellationToken ct = default)
    {
        // The keyword, stage and date filters each add a SQL fragment here and a matching
        // parameter to ps, so the text and its values stay aligned.
        var conds = new List<string>();
        var ps = new List<(string, object?)>();

        if (!string.IsNullOrWhiteSpace(keyword))
        {
            // ISNULL turns a missing task, vehicle, driver or route into an empty string, so plans
            // without a task can still match on the plan number.
            conds.Add("(计划单据号码 LIKE @kw OR ISNULL(任务单据号码, '') LIKE @kw\n" +
                      " OR ISNULL(车牌, '') LIKE @kw OR ISNULL(司机姓名, '') LIKE @kw\n" +
                      " OR ISNULL(路线名称, '') LIKE @kw)");
            ps.Add(("@kw", "%" + keyword.Trim() + "%"));
        }
        if (阶段 is not null) { conds.Add("阶段 = @stage"); ps.Add(("@stage", 阶段.Value)); }
        if (from is not null) { conds.Add("计划日期 >= @from"); ps.Add(("@from", from.Value.Date)); }
        // The upper bound is exclusive at midnight of the day after `to`, so rows at any time on
        // the `to` day still match.
        if (to is not null) { conds.Add("计划日期 < @to"); ps.Add(("@to", to.Value.Date.AddDays(1))); }

        // With no filters the WHERE clause is empty and every plan is listed.
        var whereSql = conds.Count > 0 ? "WHERE " + string.Join(" AND ", conds) : "";

        // Clamping keeps the OFFSET arithmetic valid: page 0 becomes 1, size 0 becomes 1 and size
        // 500 becomes 200.
        page = Math.Max(1, page);
        size = Math.Clamp(size, 1, 200);

        // The leading semicolon makes WITH start a new statement. The two TOP (1) subqueries take
        // the highest 装车单编号 and 回场单编号 per task. 阶段 maps task state to progress: no task gives 0,
        // states 0 to 3 give 1 to 4, and any other state gives 9.
        const string cte = @";WITH x AS (
    SELECT p.计划编号, p.单据号码 AS 计划单据号码, p.计划日期, p.所属网点编号,
           n.网点名称, p.车辆编号, v.车牌, p.司机编号, e.姓名 AS 司机姓名,
           p.路线编号, r.路线名称, p.计划出车时间, p.预估客户数, p.预估瓶数,
           p.装车瓶数, p.单据状态 AS 计划状态, p.备注 AS 计划备注, p.配送任务编号,
           t.任务编号, t.单据号码 AS 任务单据号码, t.单据状态 AS 任务状态,
           t.计划客户数, t.计划瓶数, t.实际客户数, t.实际瓶数, t.出车时间, t.回场时间,
           (SELECT TOP (1) l.装车单编号 FROM dbo.装车单 l
             WHERE l.任务编号 = t.任务编号 ORDER BY l.装车单编号 DESC) AS 装车单编号,
           (SELECT TOP (1) u.回场单编号 FROM dbo.回场单 u
             WHERE u.任务编号 = t.任务编号 ORDER BY u.回场单编号 DESC) AS 回场单编号,
           CASE WHEN t.任务编号 IS NULL THEN 0
                WHEN t.单据状态 = 0 THEN 1
                WHEN t.单据状态 = 1 THEN 2
                WHEN t.单据状态 = 2 THEN 3
                WHEN t.单据状态 = 3 THEN 4
                ELSE 9 END AS 阶段
      FROM dbo.配送计划 p
      LEFT JOIN dbo.配送任务 t ON t.任务编号 = p.配送任务编号
      LEFT JOIN dbo.经营网点 n ON n.网点编号 = p.所属网点编号
      LEFT JOIN dbo.车辆 v ON v.车辆编号 = p.车辆编号
      LEFT JOIN dbo.员工 e ON e.员工编号 = p.司机编号
      LEFT JOIN dbo.配送路线 r ON r.路线编号 = p.路线编号
)";

        // The count reuses the same CTE, WHERE text and parameters as the page query, so total
        // matches the filtered set rather than the page.
        var total = await _data.标量Async<int>(
            cte + " SELECT COUNT(1) FROM x " + whereSql + ";", ct,
            ps.ToArray());

        // Only the clamped integers page and size are interpolated. For example, page 3 with size
        // 20 gives OFFSET 40 ROWS FETCH NEXT 20, and the filter values stay parameters.
        var data = await _data.查询SqlAsync(cte + $@"
SELECT * FROM x {whereSql}
 ORDER BY 计划日期 DESC, 计划编号 DESC
 OFFSET {(page - 1) * size} ROWS FETCH NEXT {size} ROWS ONLY;",
            ct, ps.ToArray());

        return Ok(new { total, data });
    }

    [HttpGet("options")]
    [需要权限("VIEW")]
    public async Task<IActionResult> 选项(CancellationToken ct)
    {
        // Returns only active routes, ordered by 排序号 and then by id.
        var r = await _data.查询SqlAsync(@"SELECT 路线编号, 路线编码, 路线名称, 所属网点编号
  FROM dbo.配送路线
 WHERE 是否有效 = 1
 ORDER BY 排序号, 路线编号;", ct);
        return Ok(new { data = r });
    }

    [HttpGet("health")]
    [需要权限("VIEW")]
    public async Task<IActionResult> 健康检查(CancellationToken ct)
    {
        var r = await _data.查询SqlAsync(@"SELECT DB_NAME() AS 库, @@SERVERNAME AS 服务器,
       (SELECT COUNT(1) FROM dbo.配送任务) AS 任务数;", ct);
        // Returns an empty object instead of null if the query yields no row.
        return Ok(r.FirstOrDefault() ?? new Dictionary<string, object?>());
    }

    /// <summary>计划详情：带出车单头 + 客户明细 + 装车/回场明细。</summary>
    [HttpGet("plans/{id:int}")]
    [需要权限("VIEW")]
    public async Task<IActionResult> 计划详情(int id, CancellationToken ct)
    {
        var plan = await 读计划(id, ct);
        if (plan is null) return NotFound(new { message = "配送计划不存在" });

        // A plan that has not been converted has no 配送任务编号, so 取编号 returns null here.
        var taskId = 取编号(plan, "配送任务编号");
        // This response keeps the same keys as the converted case, with null headers and empty
        // lists, so clients read one shape.
        if (taskId is null)
            return Ok(new
            {
                计划 = plan,
                任务 = (Dictionary<string, object?>?)null,
                配送明细 = new List<Dictionary<string, object?>>(),
                装车单 = (Dictionary<string, object?>?)null,
                装车明细 = new List<Dictionary<string, object?>>(),
                回场单 = (Dictionary<string, object?>?)null,
                回场明细 = new List<Dictionary<string, object?>>(),
                回场实盘 = new List<Dictionary<string, object?>>()
            });

        var 任务 = await 读任务(taskId.Value, ct);
        var 任务子 = await 读任务子表(taskId.Value, ct);
        return Ok(new
        {
            计划 = plan,
            任务,
            配送明细 = 任务子.配送明细,
            装车单 = 任务子.装车单,
            装车明细 = 任务子.装车明细,
            回场单 = 任务子.回场单,
            回场明细 = 任务子.回场明细,
            回场实盘 = 任务子.回场实盘
        });
    }

    /// <summary>任务详情：反查它关联的计划。</summary>
    [HttpGet("tasks/{id:int}")]
    [需要权限("VIEW")]
    public async Task<IActionResult> 任务详情(int id, CancellationToken ct)
    {
        var 任务 = await 读任务(id, ct);
        if (任务 is null) return NotFound(new { message = "配送任务不存在" });
        // If several plans point at this task, the one with the highest 计划编号 is shown. When there
        // is none, 计划 stays null and the task is still returned.
        var 计划编号 = await _data.标量Async<int?>(
            "SELECT TOP (1) 计划编号 FROM dbo.配送计划 WHERE 配送任务编号 = @id ORDER BY 计划编号 DESC",
            ct, ("@id", id));
        Dictionary<string, object?>? 计划 = null;
        if (计划编号 is not null)
            计划 = await 读计划(计划编号.Value, ct);
        var 任务子 = await 读任务子表(id, ct);
        return Ok(new
        {
            计划 = 计划,
            任务,
            配送明细 = 任务子.配送明细,
            装车单 = 任务子.装车单,
            装车明细 = 任务子.装车明细,
            回场单 = 任务子.回场单,
            回场明细 = 任务子.回场明细,
            回场实盘 = 任务子.回场实盘
        });
    }

    /// <summary>一、生成并派发配送计划（手工），经 usp_配送_生成计划 落库。</summary>
    [HttpPost("plan")]
    [需要权限("ADD")]
    public async Task<IActionResult> 生成计划([FromBody] 计划入参 body, CancellationToken ct)
    {
        // The three ids are required. Zero or negative values, including those omitted from the
        // JSON, are rejected before the database is called.
        if (body.网点编号 <= 0 || body.车辆编号 <= 0 || body.出车仓库编号 <= 0)
            return BadRequest(new { message = "请选择网点、车辆和出车仓库" });

        // An unparseable or missing departure time becomes null and is not rejected.
        DateTime? 出车 = DateTime.TryParse(body.计划出车时间, out var o) ? o : null;
        try
        {
            // The procedure returns the new plan id through @p OUTPUT, and the following SELECT
            // reads back that plan's number and estimates in the same command.
            var r = await _data.查询SqlAsync(@"DECLARE @p int;
EXEC dbo.usp_配送_生成计划
     @网点编号 = @net, @车辆编号 = @veh, @出车仓库编号 = @wh,
     @计划日期 = @d, @路线编号 = @route, @司机编号 = @driver,
     @跟车编号 = @mate, @计划出车时间 = @out, @经办人编号 = @emp,
     @备注 = @note, @计划编号 = @p OUTPUT;
SELECT @p AS 计划编号, 单据号码, 预估客户数, 预估瓶数, 车仓仓库编号
  FROM dbo.配送计划 WHERE 计划编号 = @p;", ct,
                ("@net", body.网点编号), ("@veh", body.车辆编号),
                ("@wh", body.出车仓库编号), ("@d", body.计划日期),
                ("@route", body.路线编号), ("@driver", body.司机编号),
                ("@mate", body.跟车编号), ("@out", 出车), ("@emp", _me.员工编号),
                ("@note", body.备注));
            return Ok(r.FirstOrDefault());
        }
        catch (SqlException ex)
        {
            // Procedure errors such as invalid references or a wrong state are reported as 409
            // carrying the SQL message text.
            return Conflict(new { message = ex.Message });
        }
    }

    /// <summary>二、任务生成（手工）。计划 → 配送任务。</summary>
    [HttpPost("plans/{id:int}/convert")]
    [需要权限("EDIT")]
    public async Task<IActionResult> 转任务(int id, CancellationToken ct)
    {
        try
        {
            // The new task id comes back through @t OUTPUT and is then read with its planned
            // counts and state.
            var r = await _data.查询SqlAsync(@"DECLARE @t int;
EXEC dbo.usp_配送_计划转任务 @计划编号 = @p, @经办人编号 = @e, @任务编号 = @t OUTPUT;
SELECT @t AS 任务编号, t.单据号码, t.计划客户数, t.计划瓶数, t.单据状态
  FROM dbo.配送任务 t WHERE t.任务编号 = @t;", ct,
                ("@p", id), ("@e", _me.员工编号));
            // When the SELECT finds no row, the response is an empty object instead of null.
            return Ok(r.FirstOrDefault() ?? new Dictionary<string, object?>());
        }
        catch (SqlException ex)
        {
            return Conflict(new { message = ex.Message });
        }
    }

    /// <summary>三、装车（手工）。生成装车单，并带出关联调拨单与任务状态。</summary>
    [HttpPost("tasks/{id:int}/load")]
    [需要权限("EDIT")]
    public async Task<IActionResult> 装车(int id, CancellationToken ct)
    {
        try
        {
            // The state subquery shows the task's state after loading, next to the new load record
            // and its linked 调拨单编号.
            var r = await _data.查询SqlAsync(@"DECLARE @l int;
EXEC dbo.usp_配送_任务装车 @任务编号 = @t, @装车人编号 = @e,
     @装车日期 = NULL, @装车单编号 = @l OUTPUT;
SELECT @l AS 装车单编号, l.单据号码, l.装车瓶数, l.调拨单编号,
       (SELECT 单据状态 FROM dbo.配送任务 WHERE 任务编号 = @t) AS 任务状态
  FROM dbo.装车单 l WHERE l.装车单编号 = @l;", ct,
                ("@t", id), ("@e", _me.员工编号));
            return Ok(r.FirstOrDefault() ?? new Dictionary<string, object?>());
        }
        catch (SqlException ex)
        {
            return Conflict(new { message = ex.Message });
        }
    }

    /// <summary>四、出车（手工）。登记出车，返回任务状态与出车时间。</summary>
    [HttpPost("tasks/{id:int}/out")]
    [需要权限("EDIT")]
    public async Task<IActionResult> 出车(int id, CancellationToken ct)
    {
        try
        {
            // This procedure has no output id, so the task row is reselected by @t to report the
            // state and departure time it set.
            var r = await _data.查询SqlAsync(@"EXEC dbo.usp_配送_任务出车 @任务编号 = @t, @出车时间 = NULL, @经办人编号 = @e;
SELECT 单据状态 AS 任务状态, 出车时间 FROM dbo.配送任务 WHERE 任务编号 = @t;", ct,
                ("@t", id), ("@e", _me.员工编号));
            return Ok(r.FirstOrDefault() ?? new Dictionary<string, object?>());
        }
        catch (SqlException ex)
        {
            return Conflict(new { message = ex.Message });
        }
    }

    /// <summary>五、回场（手工）。生成回场单，带出车仓余瓶、回收空瓶、差异瓶数与盘点单。</summary>
    [HttpPost("tasks/{id:int}/return")]
    [需要权限("EDIT")]
    public async Task<IActionResult> 回场(int id, CancellationToken ct)
    {
        try
        {
            // All optional procedure arguments are passed as NULL. The reselect reports remaining,
            // recovered and variance bottle counts, the linked 盘点单编号 and the task state.
            var r = await _data.查询SqlAsync(@"DECLARE @u int;
EXEC dbo.usp_配送_任务回场 @任务编号 = @t, @回场时间 = NULL,
     @回场人编号 = @e, @回场日期 = NULL, @生成差异盘点 = NULL,
     @回场单编号 = @u OUTPUT;
SELECT @u AS 回场单编号, u.单据号码, u.车仓余瓶数, u.回收空瓶数,
       u.差异瓶数, u.盘点单编号,
       (SELECT 单据状态 FROM dbo.配送任务 WHERE 任务编号 = @t) AS 任务状态
  FROM dbo.回场单 u WHERE u.回场单编号 = @u;", ct,
                ("@t", id), ("@e", _me.员工编号));
            return Ok(r.FirstOrDefault() ?? new Dictionary<string, object?>());
        }
        catch (SqlException ex)
        {
            return Conflict(new { message = ex.Message });
        }
    }

    /// <summary>
    /// Returns null when the id matches no plan. The 员工 table is joined twice, once for the driver
    /// and once for the co-driver.
    /// </summary>
    private async Task<Dictionary<string, object?>?> 读计划(int id, CancellationToken ct)
    {
        var r = await _data.查询SqlAsync(@"SELECT p.*, n.网点名称, v.车牌, e.姓名 AS 司机姓名, m.姓名 AS 跟车姓名,
       r.路线名称
  FROM dbo.配送计划 p
  LEFT JOIN dbo.经营网点 n ON n.网点编号 = p.所属网点编号
  LEFT JOIN dbo.车辆 v ON v.车辆编号 = p.车辆编号
  LEFT JOIN dbo.员工 e ON e.员工编号 = p.司机编号
  LEFT JOIN dbo.员工 m ON m.员工编号 = p.跟车编号
  LEFT JOIN dbo.配送路线 r ON r.路线编号 = p.路线编号
 WHERE p.计划编号 = @id;", ct, ("@id", id));
        return r.FirstOrDefault();
    }

    /// <summary>
    /// Returns null when the task does not exist. Names come from LEFT JOINs, so missing references
    /// give null columns instead of dropping the row.
    /// </summary>
    private async Task<Dictionary<string, object?>?> 读任务(int id, CancellationToken ct)
    {
        var r = await _data.查询SqlAsync(@"SELECT t.*, n.网点名称, v.车牌, e.姓名 AS 司机姓名, m.姓名 AS 跟车姓名
  FROM dbo.配送任务 t
  LEFT JOIN dbo.经营网点 n ON n.网点编号 = t.所属网点编号
  LEFT JOIN dbo.车辆 v ON v.车辆编号 = t.车辆编号
  LEFT JOIN dbo.员工 e ON e.员工编号 = t.司机编号
  LEFT JOIN dbo.员工 m ON m.员工编号 = t.跟车编号
 WHERE t.任务编号 = @id;", ct, ("@id", id));
        return r.FirstOrDefault();
    }

    /// <summary>
    /// Bundles a task's children. Load and return headers are null when none exist, and their
    /// detail lists are then empty, never null.
    /// </summary>
    private sealed record 任务子表(
        List<Dictionary<string, object?>> 配送明细,
        Dictionary<string, object?>? 装车单,
        List<Dictionary<string, object?>> 装车明细,
        Dictionary<string, object?>? 回场单,
        List<Dictionary<string, object?>> 回场明细,
        List<Dictionary<string, object?>> 回场实盘);

    /// <summary>
    /// Runs up to five queries in sequence, one after another. Load and return detail rows are
    /// fetched only when a header exists, and only for the newest header by id.
    /// </summary>
    private async Task<任务子表> 读任务子表(int taskId, CancellationToken ct)
    {
        var 配送明细 = await _data.查询SqlAsync(@"SELECT pd.配送明细编号, pd.行号, pd.客户编号, k.客户编码, k.客户简称 AS 客户名称,
       k.联系电话, pd.订单编号, o.单据号码 AS 订单单据号码, pd.收货地址,
       pd.送达顺序, pd.计划瓶数, pd.送达瓶数, pd.回收空瓶数, pd.送达时间,
       pd.签收人, pd.签收方式, pd.送气单编号, pd.配送状态, pd.异常说明
  FROM dbo.配送明细 pd
  LEFT JOIN dbo.客户 k ON k.客户编号 = pd.客户编号
  LEFT JOIN dbo.销售订单 o ON o.订单编号 = pd.订单编号
 WHERE pd.任务编号 = @t
 ORDER BY pd.行号;", ct, ("@t", taskId));

        // 装车单（取最新一张）
        var 装车单行 = await _data.查询SqlAsync(@"SELECT TOP (1) l.*, w1.仓库名称 AS 调出仓库名称, w2.仓库名称 AS 车仓名称,
       e.姓名 AS 装车人姓名, db.单据号码 AS 调拨单号码
  FROM dbo.装车单 l
  LEFT JOIN dbo.仓库 w1 ON w1.仓库编号 = l.调出仓库编号
  LEFT JOIN dbo.仓库 w2 ON w2.仓库编号 = l.车仓仓库编号
  LEFT JOIN dbo.员工 e ON e.员工编号 = l.装车人编号
  LEFT JOIN dbo.库存调拨单 db ON db.调拨单编号 = l.调拨单编号
 WHERE l.任务编号 = @t
 ORDER BY l.装车单编号 DESC;", ct, ("@t", taskId));
        var 装车单 = 装车单行.FirstOrDefault();
        // The detail query is keyed by the header's 装车单编号, which is read back out of the selected
        // row.
        var 装车明细 = 装车单 is null
            ? new List<Dictionary<string, object?>>()
            : await _data.查询SqlAsync(@"SELECT d.行号, d.商品编号, p.商品编码, p.商品名称, d.批次编号,
       d.装车数量, d.押瓶数量, d.成本单价
  FROM dbo.装车单明细 d
  LEFT JOIN dbo.商品 p ON p.商品编号 = d.商品编号
 WHERE d.装车单编号 = @id
 ORDER BY d.行号;", ct, ("@id", 取编号(装车单, "装车单编号")));

        // 回场单（取最新一张）
        var 回场单行 = await _data.查询SqlAsync(@"SELECT TOP (1) u.*, w1.仓库名称 AS 车仓名称, w2.仓库名称 AS 调入仓库名称,
       e.姓名 AS 回场人姓名, st.单据号码 AS 盘点单号码,
       db.单据号码 AS 调拨单号码
  FROM dbo.回场单 u
  LEFT JOIN dbo.仓库 w1 ON w1.仓库编号 = u.车仓仓库编号
  LEFT JOIN dbo.仓库 w2 ON w2.仓库编号 = u.调入仓库编号
  LEFT JOIN dbo.员工 e ON e.员工编号 = u.回场人编号
  LEFT JOIN dbo.库存盘点单 st ON st.盘点单编号 = u.盘点单编号
  LEFT JOIN dbo.库存调拨单 db ON db.调拨单编号 = u.调拨单编号
 WHERE u.任务编号 = @t
 ORDER BY u.回场单编号 DESC;", ct, ("@t", taskId));
        var 回场单 = 回场单行.FirstOrDefault();
        var 回场明细 = 回场单 is null
            ? new List<Dictionary<string, object?>>()
            : await _data.查询SqlAsync(@"SELECT d.行号, d.商品编号, p.商品名称, d.批次编号, d.库存状态代码,
       d.权属代码, d.装车数量, d.送达数量, d.回收数量, d.留车数量, d.成本单价
  FROM dbo.回场单明细 d
  LEFT JOIN dbo.商品 p ON p.商品编号 = d.商品编号
 WHERE d.回场单编号 = @id
 ORDER BY d.行号;", ct, ("@id", 取编号(回场单, "回场单编号")));

        // Counted return rows are keyed by task, not by return document, so they include rows from
        // all of the task's returns.
        var 回场实盘 = await _data.查询SqlAsync(@"SELECT r.*, p.商品名称
  FROM dbo.回场实盘 r
  LEFT JOIN dbo.商品 p ON p.商品编号 = r.商品编号
 WHERE r.任务编号 = @t
 ORDER BY r.商品编号, r.批次编号;", ct, ("@t", taskId));
        return new 任务子表(配送明细, 装车单, 装车明细, 回场单, 回场明细, 回场实盘);
    }

    /// <summary>
    /// Returns null for a null row, a missing column, null or DBNull, and otherwise converts the
    /// value with Convert.ToInt32.
    /// </summary>
    private static int? 取编号(IReadOnlyDictionary<string, object?>? row, string 列)
    {
        if (row is null || !row.TryGetValue(列, out var v) || v is null || v is DBNull) return null;
        return Convert.ToInt32(v);
    }

    /// <summary>生成计划入参。网点、车辆、出车仓库必填，其余可空。</summary>
    public sealed class 计划入参
    {
        /// <summary>
        /// Required. Zero, which is also the default when the field is omitted from JSON, fails
        /// validation.
        /// </summary>
        public int 网点编号 { get; set; }
        public int 车辆编号 { get; set; }
        public int 出车仓库编号 { get; set; }
        /// <summary>
        /// Passed to the procedure as is, including when it is null.
        /// </summary>
        public DateTime? 计划日期 { get; set; }
        public int? 路线编号 { get; set; }
        public int? 司机编号 { get; set; }
        public int? 跟车编号 { get; set; }
        /// <summary>
        /// Kept as a string and parsed with DateTime.TryParse, and a failed parse is sent to the
        /// procedure as NULL.
        /// </summary>
        public string? 计划出车时间 { get; set; }
        public string? 备注 { get; set; }
    }
}
