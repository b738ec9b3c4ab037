using GasInventory.Api.Auth;
using GasInventory.Api.Services;
using GasInventory.Infrastructure.Data;
using GasInventory.Infrastructure.Persistence;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.EntityFrameworkCore;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddDbContext<GasInventoryDbContext>(o =>
    o.UseSqlServer(builder.Configuration.GetConnectionString("GasInventory")));
builder.Services.AddHttpContextAccessor();
builder.Services.AddScoped<数据服务>();
builder.Services.AddScoped<权限服务>();
builder.Services.AddScoped<登录服务>();
builder.Services.AddScoped<当前登录>();

// 审计在外层：被权限过滤器拒绝的写操作也带着 403 落日志
builder.Services.AddControllers(o =>
{
    o.Filters.Add<审计过滤器>();
    o.Filters.Add<权限过滤器>();
});

builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
    .AddCookie(o =>
    {
        // Sends a bare 401 or 403 instead of a redirect, so API clients get a status code rather
        // than a login page.
        o.Events.OnRedirectToLogin = c => { c.Response.StatusCode = 401; return Task.CompletedTask; };
        o.Events.OnRedirectToAccessDenied = c => { c.Response.StatusCode = 403; return Task.CompletedTask; };
    });
builder.Services.AddAuthorization();

var app = builder.Build();

// Runs 初始化密码Async once at startup. A scope is created first because scoped services such as 登录服务
// cannot be resolved from the root provider.
using (var scope = app.Services.CreateScope())
    await scope.ServiceProvider.GetRequiredService<登录服务>().初始化密码Async();

// Authentication runs before authorization, so the cookie principal already exists when 当前登录 reads
// it.
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();
