using System.Net.Http.Json;
using System.Security.Claims;
using GasInventory.Api.Auth;
using GasInventory.Infrastructure.Data;
using GasInventory.Infrastructure.Persistence;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace GasInventory.Tests;

[Collection("应用")]
public class 登录与权限Tests(应用 app)
{
    [Fact]
    public async Task 管理员初始密码登录_需改密码并带可开路由()
    {
        // The admin logging in with the initial password must still get routes, while being told
        // to change the password.
        var r = await app.CreateClient().PostAsJsonAsync("/api/auth/login", new { 工号 = "admin", 密码 = "123456" });
        Assert.Equal(200, (int)r.StatusCode);
        var j = await 应用.读Async(r);
        Assert.True((bool)j["需改密码"]!);
        var 路由 = j["路由"]!.AsArray().Select(x => (string)x!).ToList();
        Assert.Contains("dispatch/tasks", 路由);
        Assert.Contains("system/password", 路由);
        Assert.Null(j["权限表"]);
    }

    [Fact]
    public async Task 连续失败达到次数后锁定_正确密码也被拒()
    {
        var (id, 工号) = await app.员工Async();
        var c = app.CreateClient();
        // Five wrong attempts lock the account. The sixth fails even with the correct password.
        for (int i = 0; i < 5; i++)
            Assert.Equal(401, (int)(await c.PostAsJsonAsync("/api/auth/login", new { 工号, 密码 = "wrong" })).StatusCode);
        Assert.Equal(401, (int)(await c.PostAsJsonAsync("/api/auth/login", new { 工号, 密码 = "123456" })).StatusCode);

        using var s = app.Services.CreateScope();
        var e = await s.ServiceProvider.GetRequiredService<GasInventoryDbContext>().员工.AsNoTracking().SingleAsync(x => x.员工编号 == id);
        // The lock must reach more than 25 minutes ahead.
        Assert.True(e.锁定至 > DateTime.Now.AddMinutes(25));

        // 锁定过期后重新计数：错一次不再锁，正确密码可登录
        await app.查Async("UPDATE dbo.员工 SET 锁定至 = @t WHERE 员工编号 = @id", ("@t", DateTime.Now.AddMinutes(-1)), ("@id", id));
        // After an expired lock, one failure must not relock the account.
        Assert.Equal(401, (int)(await c.PostAsJsonAsync("/api/auth/login", new { 工号, 密码 = "wrong" })).StatusCode);
        Assert.Equal(200, (int)(await c.PostAsJsonAsync("/api/auth/login", new { 工号, 密码 = "123456" })).StatusCode);
    }

    [Fact]
    public async Task 系统参数缺初始密码时不初始化密码()
    {
        // The parameter is renamed rather than deleted so the finally block can restore it for the
        // other tests in the shared app.
        await app.查Async("UPDATE dbo.系统参数 SET 参数名 = N'sys.初始密码.暂' WHERE 参数名 = N'sys.初始密码'");
        try
        {
            var (id, _) = await app.员工Async();
            // With no initial-password parameter, a new employee gets a null hash.
            Assert.Null(Assert.Single(await app.查Async("SELECT 密码哈希 FROM dbo.员工 WHERE 员工编号 = @id", ("@id", id)))["密码哈希"]);
        }
        finally { await app.查Async("UPDATE dbo.系统参数 SET 参数名 = N'sys.初始密码' WHERE 参数名 = N'sys.初始密码.暂'"); }
    }

    [Fact]
    public async Task 改密码_拒绝短密码和初始密码_改后新密码登录不再需改()
    {
        var (_, 工号) = await app.员工Async();
        var c = await app.登录Async(工号);
        // These rejections come first because each one relies on the old password still being
        // 123456. The cases are: a 5-character password, reusing the initial password, and a wrong
        // old password.
        Assert.Equal(400, (int)(await c.PostAsJsonAsync("/api/auth/password", new { 原密码 = "123456", 新密码 = "12345" })).StatusCode);
        Assert.Equal(400, (int)(await c.PostAsJsonAsync("/api/auth/password", new { 原密码 = "123456", 新密码 = "123456" })).StatusCode);
        Assert.Equal(400, (int)(await c.PostAsJsonAsync("/api/auth/password", new { 原密码 = "bad", 新密码 = "abc12345" })).StatusCode);
        Assert.Equal(200, (int)(await c.PostAsJsonAsync("/api/auth/password", new { 原密码 = "123456", 新密码 = "abc12345" })).StatusCode);

        var r = await app.CreateClient().PostAsJsonAsync("/api/auth/login", new { 工号, 密码 = "abc12345" });
        Assert.Equal(200, (int)r.StatusCode);
        Assert.False((bool)(await 应用.读Async(r))["需改密码"]!);
        // After the change, the old password must fail.
        Assert.Equal(401, (int)(await app.CreateClient().PostAsJsonAsync("/api/auth/login", new { 工号, 密码 = "123456" })).StatusCode);
    }

    [Fact]
    public async Task 未登录401_无资源403_只有查看时写入403()
    {
        Assert.Equal(401, (int)(await app.CreateClient().GetAsync("/api/orders/dispatch/options")).StatusCode);

        // A role with no resources is authenticated but forbidden.
        var (_, 无权) = await app.员工Async(await app.岗位Async());
        Assert.Equal(403, (int)(await (await app.登录Async(无权)).GetAsync("/api/orders/dispatch/options")).StatusCode);

        var (_, 只读) = await app.员工Async(await app.岗位Async(("Dist.Task", "VIEW")));
        var c = await app.登录Async(只读);
        Assert.Equal(200, (int)(await c.GetAsync("/api/orders/dispatch/options")).StatusCode);
        // VIEW allows the GET but not the write. The alerts report needs a different resource.
        Assert.Equal(403, (int)(await c.PostAsJsonAsync("/api/orders/dispatch/plan", new { 网点编号 = 1, 车辆编号 = 1, 出车仓库编号 = 1 })).StatusCode);
        Assert.Equal(403, (int)(await c.GetAsync("/api/reports/alerts")).StatusCode);
    }

    [Fact]
    public async Task 兼岗只在生效期内计入()
    {
        var 岗位 = await app.岗位Async(("Md.Customer", "VIEW"));
        var (过期, 工号1) = await app.员工Async();
        var (在期, 工号2) = await app.员工Async();
        var 今天 = DateTime.Today;
        // This role ended yesterday, so it must not grant access.
        await app.查Async("INSERT INTO dbo.员工兼岗 (员工编号, 岗位编号, 生效日期, 失效日期) VALUES (@e, @g, @f, @t)",
            ("@e", 过期), ("@g", 岗位), ("@f", 今天.AddDays(-10)), ("@t", 今天.AddDays(-1)));
        // A null end date leaves the role open-ended from today.
        await app.查Async("INSERT INTO dbo.员工兼岗 (员工编号, 岗位编号, 生效日期, 失效日期) VALUES (@e, @g, @f, NULL)",
            ("@e", 在期), ("@g", 岗位), ("@f", 今天));

        Assert.Equal(403, (int)(await (await app.登录Async(工号1)).GetAsync("/api/reports/alerts")).StatusCode);
        Assert.Equal(200, (int)(await (await app.登录Async(工号2)).GetAsync("/api/reports/alerts")).StatusCode);
    }

    [Fact]
    public async Task 写操作留一条操作日志_带id的POST记修改_GET不记()
    {
        var c = await app.登录Async();
        var 备注 = 应用.码();
        // A rejected request is still logged once, with its status code and 是否成功 false.
        Assert.Equal(400, (int)(await c.PostAsJsonAsync("/api/orders/dispatch/plan", new { 网点编号 = 0, 备注 })).StatusCode);
        var 行 = await app.查Async("SELECT * FROM dbo.操作日志 WHERE 请求参数 LIKE @k", ("@k", "%" + 备注 + "%"));
        var 日志 = Assert.Single(行);
        Assert.Equal("配送", 日志["模块"]);
        Assert.Equal("新增", 日志["操作类型"]);
        Assert.Equal("Dist.Task", 日志["资源代码"]);
        Assert.Equal(400, 日志["响应码"]);
        Assert.Equal(false, 日志["是否成功"]);

        // A random high id makes convert fail with 409 and keeps the URL unique for the lookup. A
        // POST with an id in the path is logged as 修改.
        var 地址 = "/api/orders/dispatch/plans/" + Random.Shared.Next(1_000_000_000, int.MaxValue) + "/convert";
        Assert.Equal(409, (int)(await c.PostAsync(地址, null)).StatusCode);
        Assert.Equal("修改", Assert.Single(await app.查Async("SELECT 操作类型 FROM dbo.操作日志 WHERE 请求地址 = @u", ("@u", 地址)))["操作类型"]);

        var 查询地址 = "/api/orders/dispatch?keyword=" + 备注;
        Assert.Equal(200, (int)(await c.GetAsync(查询地址)).StatusCode);
        // GET requests write no log row.
        Assert.Empty(await app.查Async("SELECT 1 FROM dbo.操作日志 WHERE 请求地址 = @u", ("@u", 查询地址)));
    }

    [Fact]
    public async Task 审计参数中像密码的值打码()
    {
        using var s = app.Services.CreateScope();
        var http = new DefaultHttpContext { RequestServices = s.ServiceProvider };
        http.Request.Method = "POST";
        http.Request.Path = "/api/orders/dispatch/" + 应用.码();
        http.User = new ClaimsPrincipal(new ClaimsIdentity([new Claim(当前登录.员工编号声明, "1")], "test"));
        var 访问器 = new HttpContextAccessor { HttpContext = http };
        var 过滤器 = new 审计过滤器(s.ServiceProvider.GetRequiredService<数据服务>(), new 当前登录(访问器), 访问器, NullLogger<审计过滤器>.Instance);
        // The filter is run directly, so the logged path comes from the HttpContext set above.
        var ac = new ActionContext(http, new RouteData(), new ControllerActionDescriptor { ControllerName = "Dispatch", ActionName = "改" });
        var 实参 = new Dictionary<string, object?> { ["body"] = new { user = "u1", password = "secret1" } };
        await 过滤器.OnActionExecutionAsync(new ActionExecutingContext(ac, [], 实参, null!),
            () => Task.FromResult(new ActionExecutedContext(ac, [], null!) { Result = new OkResult() }));

        var 参数 = (string)Assert.Single(await app.查Async("SELECT 请求参数 FROM dbo.操作日志 WHERE 请求地址 = @u", ("@u", http.Request.Path.Value)))["请求参数"]!;
        // The "password" key is masked and "user" is kept.
        Assert.Equal("body={\"user\":\"u1\",\"password\":\"***\"}", 参数);
    }
}
