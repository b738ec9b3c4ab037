namespace GasInventory.Api.Auth;

/// <summary>错误应答体：message 为错误说明。</summary>
public class 错误响应<T>
{
    public 错误响应(string message) { this.message = message; }
    public string message { get; }
    /// <summary>
    /// message is fixed at construction. data stays null unless set in an initializer.
    /// </summary>
    public T? data { get; init; }
}
