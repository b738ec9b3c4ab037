using GasInventory.Api.Services;
using Xunit;

namespace GasInventory.Tests;

public class 密码算法Tests
{
    [Fact]
    public void 派生后校验_正确密码通过_错误或缺项不通过()
    {
        var 盐 = 密码算法.新盐();
        var 哈希 = 密码算法.派生("abc123", 盐, 密码算法.最小迭代);

        Assert.True(密码算法.校验("abc123", 盐, 密码算法.最小迭代, 哈希));
        Assert.False(密码算法.校验("abc124", 盐, 密码算法.最小迭代, 哈希));
        Assert.False(密码算法.校验("abc123", null, 密码算法.最小迭代, 哈希));
        Assert.False(密码算法.校验("abc123", 盐, null, 哈希));
        Assert.False(密码算法.校验("abc123", 盐, 密码算法.最小迭代, null));
    }
}
