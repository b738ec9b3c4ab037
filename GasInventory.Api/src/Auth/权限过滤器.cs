/*
 * Gates controller actions on the logged-in employee's permission for a resource. Anonymous
 * endpoints and non-controller actions pass straight through. The resource name comes from the
 * method attribute, then the controller attribute, then a route-value mapping. If no resource is
 * found, the request passes unchecked. Otherwise it returns 401 when not logged in, asks the
 * permission service, and returns 403 on refusal.
 */
using GasInventory.Api.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;

namespace GasInventory.Api.Auth;

/// <summary>对标记了 [资源]/[需要权限] 的节点校验当前员工权限。</summary>
public class 权限过滤器 : IAsyncActionFilter
{
    private readonly 权限服务 _perm;
    private readonly 当前登录 _me;

    public 权限过滤器(权限服务 perm, 当前登录 me)
    {
        _perm = perm;
        _me = me;
    }

    public async Task OnActionExecutionAsync(ActionExecutingContext ctx, ActionExecutionDelegate next)
    {
        // 匿名入口直接放行
        var endpoint = ctx.HttpContext.GetEndpoint();
        if (endpoint?.Metadata.GetMetadata<IAllowAnonymous>() != null)
        {
            await next();
            return;
        }

        if (ctx.ActionDescriptor is not ControllerActionDescriptor cad)
        {
            await next();
            return;
        }

        var 特性 = cad.MethodInfo.GetCustomAttributes(true);
        // The method's attribute wins over the controller's; the controller lookup also searches
        // inherited attributes.
        var 资源 = 特性.OfType<资源Attribute>().FirstOrDefault()?.对象名
            ?? cad.ControllerTypeInfo.GetCustomAttributes(typeof(资源Attribute), true).OfType<资源Attribute>().FirstOrDefault()?.对象名;

        if (资源 == null)
        {
            // 按值映射：从路由取上下文值 → 资源标识
            var 按路由 = 特性.OfType<资源按路由Attribute>().FirstOrDefault();
            if (按路由 != null)
                资源 = 动态资源表.资源(按路由.映射, 路由值(ctx, 按路由.参数));
        }

        if (资源 == null)
        {
            await next();
            return;
        }

        if (!_me.已登录)
        {
            ctx.Result = new ObjectResult(new 错误响应<string>("未登录：" + 资源)) { StatusCode = 401 };
            return;
        }

        var 按路由权限 = 特性.OfType<需要权限按路由Attribute>().FirstOrDefault();
        var 权限代码 = 按路由权限 != null ? 动态资源表.权限代码(按路由权限.映射, 路由值(ctx, 按路由权限.参数)) : null;
        // Order is route-mapped code, then [需要权限], then "VIEW". A null from the mapping falls
        // through to the next source.
        权限代码 ??= 特性.OfType<需要权限Attribute>().FirstOrDefault()?.权限代码 ?? "VIEW";

        var ok = await _perm.有权限Async(_me.员工编号, 资源, 权限代码);
        if (!ok)
        {
            ctx.Result = new ObjectResult(new 错误响应<string>("没有权限：" + 资源 + " / " + 权限代码)) { StatusCode = 403 };
            return;
        }

        await next();
    }

    // 路由中取上下文值（按值映射）
    private static string 路由值(ActionExecutingContext ctx, string 参数)
    {
        // A missing route key gives null, which is passed on to the mapping tables as the value.
        if (!ctx.RouteData.Values.TryGetValue(参数, out var v)) return null;
        return Convert.ToString(v);
    }
}
