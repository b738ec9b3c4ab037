using System.Net.Http.Json;
using System.Text.Json.Nodes;
using GasInventory.Api.Services;
using GasInventory.Infrastructure.Data;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace GasInventory.Tests;

/// <summary>整个 API（Program）跑在测试主机上，连 appsettings.json 里的 SQL Server（.ci/run 先启动替身并建库）。</summary>
public sealed class 应用 : WebApplicationFactory<Program>
{
    public static string 码() => Guid.NewGuid().ToString("N")[..12];

    public async Task<HttpClient> 登录Async(string 工号 = "admin", string 密码 = "123456")
    {
        var c = CreateClient();
        var r = await c.PostAsJsonAsync("/api/auth/login", new { 工号, 密码 });
        Assert.Equal(200, (int)r.StatusCode);
        return c;
    }

    public async Task<int> 插入Async(string 表, object 行)
    {
        using var s = Services.CreateScope();
        var 值 = 行.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(行));
        return await s.ServiceProvider.GetRequiredService<数据服务>().新增Async(表, 值);
    }

    public async Task<List<Dictionary<string, object?>>> 查Async(string sql, params (string, object?)[] ps)
    {
        using var s = Services.CreateScope();
        return await s.ServiceProvider.GetRequiredService<数据服务>().查询SqlAsync(sql, default, ps);
    }

    /// <summary>新员工（可选岗位），按启动时的口径给初始密码。</summary>
    public async Task<(int 编号, string 工号)> 员工Async(int? 岗位编号 = null)
    {
        var 工号 = "T" + 码();
        var id = await 插入Async("员工", new { 工号, 姓名 = "测试" + 工号, 主岗位编号 = 岗位编号, 是否在职 = true });
        using var s = Services.CreateScope();
        await s.ServiceProvider.GetRequiredService<登录服务>().初始化密码Async();
        return (id, 工号);
    }

    /// <summary>岗位，按 (对象名, 权限代码) 授权。</summary>
    public async Task<int> 岗位Async(params (string 对象名, string 权限代码)[] 授权)
    {
        var id = await 插入Async("岗位", new { 岗位代码 = 码(), 岗位名称 = "测试岗位" });
        foreach (var (对象名, 权限代码) in 授权)
            await 查Async(@"INSERT INTO dbo.岗位权限 (岗位编号, 资源编号, 权限编号)
SELECT @g, r.资源编号, q.权限编号 FROM dbo.权限资源 r, dbo.权限项 q WHERE r.对象名 = @o AND q.权限代码 = @c",
                ("@g", id), ("@o", 对象名), ("@c", 权限代码));
        return id;
    }

    public static async Task<JsonNode> 读Async(HttpResponseMessage r) => JsonNode.Parse(await r.Content.ReadAsStringAsync())!;
}

[CollectionDefinition("应用")]
public class 应用集合 : ICollectionFixture<应用>;
