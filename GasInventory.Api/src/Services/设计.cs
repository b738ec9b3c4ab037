namespace GasInventory.Api.Services;

/// <summary>设计约定（设计 §15.2）。</summary>
public static class 设计
{
    /// <summary>系统参数 的参数名。</summary>
    public static class 参数名
    {
        public const string 失败锁定次数 = "sys.登录失败锁定次数";
        public const string 锁定分钟 = "sys.登录锁定分钟";
        public const string 初始密码 = "sys.初始密码";
    }
}
