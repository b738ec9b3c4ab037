/*
 * Writes one audit row per authenticated write request through the stored procedure
 * dbo.usp_审计_写操作日志, after the controller action has finished. The filter first lets the action run
 * and times it. It then skips requests that are not to be logged and users who are not logged in.
 * For the rest it derives the module, operation type and resource code from the controller name
 * and the route value "动作", and adds the status code, elapsed time, masked arguments, client IP
 * and user agent. The attribute classes at the end only hold resource names and permission codes
 * as action metadata, and this filter does not read them.
 */
using System.Security.Claims;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using GasInventory.Api.Services;
using GasInventory.Infrastructure.Data;

namespace GasInventory.Api.Auth;

/// <summary>
/// 全局「操作日志」过滤器。
/// 口径：所有 API 写操作（POST/PUT/PATCH/DELETE）都落一条日志，经存储过程入表；
/// GET（读）不记；
/// 认证本身（/api/auth/*）与健康检查不记。
/// 写入自身不阻断业务 —— 日志写挂了也不影响本次写操作本身。
/// </summary>
public class 审计过滤器 : IAsyncActionFilter
{
    /// <summary>
    /// These are supplied by dependency injection: _data runs the SQL, _me supplies login state and
    /// employee number, and _http is used only for the client IP.
    /// </summary>
    private readonly 数据服务 _data;
    private readonly 当前登录 _me;
    private readonly IHttpContextAccessor _http;
    private readonly ILogger<审计过滤器> _log;

    public 审计过滤器(数据服务 data, 当前登录 me, IHttpContextAccessor http, ILogger<审计过滤器> log)
    {
        _data = data; _me = me; _http = http; _log = log;
    }

    // 控制器名 → 模块（模块级）
    private static readonly Dictionary<string, string> 模块名 = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Auth"] = "认证", ["Orders"] = "单据", ["Records"] = "档案",
        ["Cylinders"] = "钢瓶", ["Inventory"] = "库存", ["StockOps"] = "库存",
        ["PartnersReceivable"] = "往来", ["PartnersPayable"] = "往来",
        ["Reports"] = "报表", ["System"] = "系统", ["Lookups"] = "下拉",
        ["Dashboard"] = "看板", ["Dispatch"] = "配送",
    };

    // 路由「动作」值 → 操作类型
    private static readonly Dictionary<string, string> 动作类型 = new(StringComparer.OrdinalIgnoreCase)
    {
        ["submit"] = "修改", ["approve"] = "审核", ["post"] = "过账", ["unpost"] = "过账", ["reverse"] = "修改",
    };

    // 控制器名 → 资源代码（细粒度对象，可空）
    private static readonly Dictionary<string, string> 资源代码表 = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Orders"] = "Sale.Delivery", ["Records"] = "Org.Dict", ["Cylinders"] = "Cyl.Archive",
        ["Inventory"] = "Inv.Stock", ["StockOps"] = "Inv.Transfer",
        ["PartnersReceivable"] = "Fin.Receivable", ["PartnersPayable"] = "Fin.Payable",
        ["Reports"] = "Rpt.Report", ["Dispatch"] = "Dist.Task",
    };

    // 动作名为这些 → 统一记作「修改」：保存整体（覆盖式）/配方矩阵保存。
    private static readonly HashSet<string> 覆盖式保存 = new(StringComparer.Ordinal) { "保存参数", "保存矩阵" };

    // 参数 JSON 里像密码/口令/token 的值 → 打码再写 args（万一谁漏掉前端打码）
    private static readonly Regex 敏感值正则 = new("\"(?<k>[^\"]*(?:密码|口令|password|Password|token|Token)[^\"]*)\"\\s*:\\s*(?:\"[^\"]*\"|[\\d.]+|true|false|null)", RegexOptions.Compiled);

    public async Task OnActionExecutionAsync(ActionExecutingContext ctx, ActionExecutionDelegate next)
    {
        var sw = System.Diagnostics.Stopwatch.StartNew();
        // The action runs before any logging decision, so the elapsed time covers the pipeline
        // after this filter and the executed context carries the result or exception.
        var 已执行 = await next();      // 业务先走完（同一请求流水线内，可顺带拿响应码）
        sw.Stop();

        var req = ctx.HttpContext.Request;
        // The check comes after execution, so GET requests and excluded paths are still executed
        // and timed, just never written.
        if (!要记(req)) return;
        if (!_me.已登录) return;        // 没登录就不记

        try
        {
            var 控制器 = (ctx.ActionDescriptor as ControllerActionDescriptor)?.ControllerName ?? "";
            var 模块 = 模块名.TryGetValue(控制器, out var m) ? m : 控制器;
            // 动作名优先于 HTTP 动词：submit/approve/post 等动作名是 POST 但语义是修改/审核/过账
            var 动作名 = ctx.RouteData.Values.TryGetValue("动作", out var 动作v) ? Convert.ToString(动作v) : null;
            // The route's action name wins over the HTTP verb. For example, POST with 动作=approve
            // gives "审核", while a plain POST gives "新增" and becomes "修改" on the next line if the
            // route has an id value.
            var 操作类型 = 动作名 != null && 动作类型.TryGetValue(动作名, out var t) ? t
                : req.Method switch { "POST" => "新增", "PUT" or "PATCH" => "修改", "DELETE" => "删除", _ => "其他" };
            // POST 带 {id} 段的路由记作「修改」
            if (操作类型 == "新增" && ctx.RouteData.Values.ContainsKey("id")) 操作类型 = "修改";
            var 响应码 = 状态码(ctx, 已执行);
            // Only 2xx counts as success; a 3xx or 4xx response is logged as failed.
            var 是否成功 = 响应码 >= 200 && 响应码 < 300;
            var 功能 = (ctx.ActionDescriptor as ControllerActionDescriptor)?.ActionName ?? "";
            if (string.IsNullOrWhiteSpace(功能)) 功能 = req.Method + " " + 控制器;
            // The name is cut to 80 characters before the 覆盖式保存 lookup, so that lookup sees the
            // truncated name.
            if (功能.Length > 80) 功能 = 功能[..80];
            // 覆盖式保存点（保存整体/保存矩阵）归「修改」，不再挤「其他」
            if (覆盖式保存.Contains(功能)) 操作类型 = "修改";
            var 资源 = 资源代码表.TryGetValue(控制器, out var r) ? r : "";

            // Controllers missing from 资源代码表 send @rc as null, and @err is only set when the
            // action threw. The request-aborted token is passed to the query.
            await _data.查询SqlAsync(@"DECLARE @no bigint;
EXEC dbo.usp_审计_写操作日志
     @员工编号 = @e, @模块 = @m, @功能 = @f, @操作类型 = @t,
     @资源代码 = @rc, @请求地址 = @url, @请求参数 = @args,
     @响应码 = @code, @是否成功 = @ok,
     @错误信息 = @err, @耗时毫秒 = @ms,
     @客户端 = N'Web', @客户端IP = @ip, @UserAgent = @ua,
     @日志编号 = @no OUTPUT;",
                ctx.HttpContext.RequestAborted,     // 请求已取消就别硬写一条「取消」的记录，避免误导
                ("@e", _me.员工编号), ("@m", 截断(模块, 40)), ("@f", 功能), ("@t", 操作类型),
                ("@rc", 资源.Length == 0 ? null : 资源),
                ("@url", 截断(请求地址(req), 500)),
                ("@args", 脱敏参数(ctx)),
                ("@code", 响应码), ("@ok", 是否成功),
                ("@err", 已执行.Exception == null ? null : 截断(已执行.Exception.Message, 500)),
                ("@ms", (int)Math.Min(sw.ElapsedMilliseconds, int.MaxValue)),
                ("@ip", 截断(客户端IP(), 64)),
                ("@ua", 截断(req.Headers.UserAgent.ToString(), 400)));
        }
        catch (Exception ex)
        {
            // Any failure while building or writing the row is swallowed here and the path is
            // logged, so the business response stays unchanged.
            _log.LogWarning(ex, "操作日志写入失败（不影响本次请求）：{Path}", req.Path);
        }
    }

    /// <summary>口径：写操作都要记；GET 不记；认证与健康检查不记。</summary>
    private static bool 要记(HttpRequest req)
    {
        // HEAD, OPTIONS and any other verb are excluded along with GET.
        if (req.Method is not ("POST" or "PUT" or "PATCH" or "DELETE")) return false;
        // StartsWithSegments matches whole segments, ignoring case by default, so
        // "/api/Auth/login" is skipped but "/api/authx" is logged.
        if (req.Path.StartsWithSegments("/api/auth")) return false;
        if (req.Path.StartsWithSegments("/api/system/health")) return false;
        return true;
    }

    private static string 请求地址(HttpRequest req)
    {
        // The query string value already includes its leading "?", so appending it rebuilds the
        // full relative URL.
        var 路径 = new System.Text.StringBuilder(req.Path.ToString());
        if (req.QueryString.HasValue) 路径.Append(req.QueryString.Value);
        return 路径.ToString();
    }

    /// <summary>把这次请求的实参打成 JSON 文本（打码 + 截断）。读不了就给 null，不影响记录本身。</summary>
    private static string? 脱敏参数(ActionExecutingContext ctx)
    {
        try
        {
            var 列表 = new List<string>();
            foreach (var (键, 值) in ctx.ActionArguments)
            {
                if (值 is CancellationToken) continue;   // 取消令牌不是实参，也无法序列化
                var 片段 = 值 is null ? "null" : 打码值(JsonSerializer.Serialize(值));
                // Example: arguments id=5 and a DTO give "id=5; dto={…}". Each piece is capped at
                // 800 characters plus an ellipsis.
                if (片段.Length > 800) 片段 = 片段[..800] + "…";   // 单个大对象：只留前一段
                列表.Add($"{键}={片段}");
            }
            var s = string.Join("; ", 列表);
            // An action with no loggable arguments yields null rather than an empty string, and
            // the joined text is capped at 2000 characters.
            return s.Length == 0 ? null : (s.Length > 2000 ? s[..2000] : s);
        }
        catch { return null; }
    }

    /// <summary>
    /// For example, {"newPassword":"abc"} becomes {"newPassword":"***"}. Only string, number,
    /// boolean or null values are replaced; a key whose value is an object or array is left as is.
    /// </summary>
    private static string 打码值(string json) => 敏感值正则.Replace(json, "\"${k}\":\"***\"");

    private string 客户端IP()
    {
        var http = _http.HttpContext;
        var xff = http?.Request.Headers["X-Forwarded-For"].ToString();
        // Only the first comma-separated entry of X-Forwarded-For is used.
        if (!string.IsNullOrWhiteSpace(xff)) return xff.Split(',')[0].Trim();
        // "本机" is returned when there is no HttpContext or remote address.
        return http?.Connection.RemoteIpAddress?.ToString() ?? "本机";
    }

    private static int 状态码(ActionExecutingContext ctx, ActionExecutedContext 已执行)
    {
        // Precedence: an explicit ObjectResult status, then StatusCodeResult, then an unhandled
        // exception as 500, then the response's current status, with 0 mapped to 500.
        if (已执行.Result is ObjectResult obj && obj.StatusCode is int c) return c;
        if (已执行.Result is StatusCodeResult sc) return sc.StatusCode;
        if (已执行.Exception != null && !已执行.ExceptionHandled) return 500;  // 走到全局处理的是 500
        return ctx.HttpContext.Response.StatusCode is var s && s != 0 ? s : 500;
    }

    /// <summary>
    /// Null and empty strings pass through unchanged; the length is counted in UTF-16 chars.
    /// </summary>
    private static string? 截断(string? s, int n) => string.IsNullOrEmpty(s) ? s : (s.Length > n ? s[..n] : s);
}

/// <summary>以某个对象编码为 操作对象。</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class 资源Attribute : Attribute
{
    public 资源Attribute(string name) { 对象名 = name; }
    public string 对象名 { get; }
}

/// <summary>本动作要求的权限代码（默认 VIEW）。</summary>
[AttributeUsage(AttributeTargets.Method)]
public class 需要权限Attribute : Attribute
{
    /// <summary>
    /// Without an argument the required code is "VIEW".
    /// </summary>
    public 需要权限Attribute(string code = "VIEW") { 权限代码 = code; }
    public string 权限代码 { get; }
}

/// <summary>本动作按路由派生作用域。
/// 参数：路由里那一段参数名（如 "storageTypeCode"）。
/// 映射集：派生映射表集合名（如 "存储类型档案.页签作用域"）。</summary>
[AttributeUsage(AttributeTargets.Method)]
public class 资源按路由Attribute : Attribute
{
    /// <summary>
    /// Stores the route parameter name and the mapping set name exactly as given, with no
    /// validation.
    /// </summary>
    public 资源按路由Attribute(string 参数名, string 映射集) { 参数 = 参数名; 映射 = 映射集; }
    public string 参数 { get; }
    public string 映射 { get; }
}

/// <summary>按路由派生要求的权限。
/// 参数/映射集 同 [资源按路由]。</summary>
[AttributeUsage(AttributeTargets.Method)]
public class 需要权限按路由Attribute : Attribute
{
    public 需要权限按路由Attribute(string 参数名, string 映射集) { 参数 = 参数名; 映射 = 映射集; }
    public string 参数 { get; }
    public string 映射 { get; }
}
