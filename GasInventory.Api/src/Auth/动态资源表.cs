namespace GasInventory.Api.Auth;

/// <summary>[资源按路由]/[需要权限按路由] 的派生映射集：映射集名 → (路由值 → 资源对象名 / 权限代码)。
/// 集合或值未登记时返回 null。</summary>
public static class 动态资源表
{
    private static readonly Dictionary<string, Dictionary<string, string>> 资源映射 = new();
    private static readonly Dictionary<string, Dictionary<string, string>> 权限映射 = new();

    public static string? 资源(string 映射集, string? 值) => 查(资源映射, 映射集, 值);

    public static string? 权限代码(string 映射集, string? 值) => 查(权限映射, 映射集, 值);

    /// <summary>
    /// Returns null if the value is null, the set is not registered, or the value is not in the
    /// set. Keys are compared case-sensitively.
    /// </summary>
    private static string? 查(Dictionary<string, Dictionary<string, string>> 表, string 映射集, string? 值)
        => 值 != null && 表.TryGetValue(映射集, out var 集) && 集.TryGetValue(值, out var r) ? r : null;
}
