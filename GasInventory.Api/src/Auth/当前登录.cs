using System.Security.Claims;

namespace GasInventory.Api.Auth;

/// <summary>本次请求的登录员工（取自已认证用户的「员工编号」声明）。</summary>
public class 当前登录
{
    public const string 员工编号声明 = "员工编号";

    public 当前登录(IHttpContextAccessor http)
    {
        var user = http.HttpContext?.User;
        // Only a positive integer claim counts. Otherwise 已登录 stays false and 员工编号 stays 0.
        if (user?.Identity?.IsAuthenticated == true && int.TryParse(user.FindFirstValue(员工编号声明), out var id) && id > 0)
        {
            已登录 = true;
            员工编号 = id;
        }
    }

    public bool 已登录 { get; }
    public int 员工编号 { get; }
}
