using System.Security.Claims;
using GasInventory.Api.Auth;
using GasInventory.Api.Services;
using GasInventory.Infrastructure.Persistence;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace GasInventory.Api.Controllers;

/// <summary>登录与改密（设计 §7.4.4 / §15.2）。</summary>
[ApiController]
[Route("api/auth")]
[Authorize]
public class AuthController : ControllerBase
{
    private readonly GasInventoryDbContext _db;
    private readonly 登录服务 _login;
    private readonly 权限服务 _perm;
    private readonly 当前登录 _me;

    public AuthController(GasInventoryDbContext db, 登录服务 login, 权限服务 perm, 当前登录 me)
    {
        _db = db; _login = login; _perm = perm; _me = me;
    }

    /// <summary>工号 + 密码登录；连续失败达 sys.登录失败锁定次数 锁定 sys.登录锁定分钟。</summary>
    [HttpPost("login")]
    [AllowAnonymous]
    public async Task<IActionResult> 登录([FromBody] 登录入参 body, CancellationToken ct)
    {
        // Only employees flagged as 在职 can log in. An unknown 工号 and a wrong password give the
        // same message.
        var e = await _db.员工.FirstOrDefaultAsync(x => x.工号 == body.工号 && x.是否在职, ct);
        if (e == null) return Unauthorized(new 错误响应<string>("工号或密码错误"));
        // The lock is checked before the password, so even a correct password is refused until 锁定至
        // passes. A null 锁定至 compares false.
        if (e.锁定至 > DateTime.Now)
            return Unauthorized(new 错误响应<string>($"账号已锁定，请于 {e.锁定至:yyyy-MM-dd HH:mm} 后再试"));

        if (!密码算法.校验(body.密码, e.密码盐, e.密码迭代次数, e.密码哈希))
        {
            if (e.锁定至 != null) { e.失败登录次数 = 0; e.锁定至 = null; }   // 上次锁定已过期：重新计数
            e.失败登录次数++;
            // With a threshold of 5, the fifth consecutive failure locks the account for 锁定分钟. The
            // next failure after the lock expires restarts the count at 1.
            if (e.失败登录次数 >= await _login.失败锁定次数Async(ct))
                e.锁定至 = DateTime.Now.AddMinutes(await _login.锁定分钟Async(ct));
            await _db.SaveChangesAsync(ct);
            return Unauthorized(new 错误响应<string>("工号或密码错误"));
        }

        // A successful login clears the counter and any lock that has expired.
        e.失败登录次数 = 0;
        e.锁定至 = null;
        e.最后登录时间 = DateTime.Now;
        await _db.SaveChangesAsync(ct);

        // 当前登录 later parses the 员工编号 claim from this cookie identity.
        var 身份 = new ClaimsIdentity(
            [new Claim(当前登录.员工编号声明, e.员工编号.ToString()), new Claim(ClaimTypes.Name, e.工号 ?? "")],
            CookieAuthenticationDefaults.AuthenticationScheme);
        await HttpContext.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, new ClaimsPrincipal(身份));

        var 资源清单 = await _perm.资源清单Async(e.员工编号);
        // 需改密码 is true if the password was never changed or the entered password matches the
        // initial one. Routes with an empty resource are always returned.
        return Ok(new
        {
            e.员工编号,
            e.姓名,
            需改密码 = !e.初始密码是否已改 || await _login.是初始密码Async(body.密码, ct),
            资源清单,
            权限表 = await _perm.权限表Async(e.员工编号),
            路由 = 路由资源表.全部.Where(x => x.Value.Length == 0 || 资源清单.Contains(x.Value)).Select(x => x.Key),
        });
    }

    /// <summary>修改本人密码：校验原密码；新密码至少 6 位且不得为初始密码。</summary>
    [HttpPost("password")]
    public async Task<IActionResult> 改密码([FromBody] 改密码入参 body, CancellationToken ct)
    {
        // The employee comes from the cookie claim. If the row is missing, the response is 401.
        var e = await _db.员工.FirstOrDefaultAsync(x => x.员工编号 == _me.员工编号, ct);
        if (e == null) return Unauthorized(new 错误响应<string>("未登录"));
        if (!密码算法.校验(body.原密码, e.密码盐, e.密码迭代次数, e.密码哈希))
            return BadRequest(new 错误响应<string>("原密码错误"));
        // Length is counted in UTF-16 characters.
        if (body.新密码.Length < 6 || await _login.是初始密码Async(body.新密码, ct))
            return BadRequest(new 错误响应<string>("新密码至少 6 位，且不能是初始密码"));

        登录服务.设密码(e, body.新密码);
        e.初始密码是否已改 = true;
        await _db.SaveChangesAsync(ct);
        return Ok(new { message = "密码已修改" });
    }

    public sealed class 登录入参
    {
        public string 工号 { get; set; } = "";
        public string 密码 { get; set; } = "";
    }

    public sealed class 改密码入参
    {
        public string 原密码 { get; set; } = "";
        public string 新密码 { get; set; } = "";
    }
}
