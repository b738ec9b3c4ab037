/*
 * Password hashing for stored credentials. It derives a 32-byte PBKDF2-HMAC-SHA256 hash from the
 * UTF-8 password and a 16-byte salt from the system cryptographic random generator. Verification
 * re-derives the hash with the stored salt and iteration count, then compares the bytes in
 * constant time.
 */
using System.Security.Cryptography;
using System.Text;

namespace GasInventory.Api.Services;

/// <summary>密码哈希（设计 §15.2：禁明文存储）。客户端口径 = PBKDF2-HMAC-SHA256(UTF8密码, 盐, 迭代)前32字节</summary>
public static class 密码算法
{
    /// <summary>
    /// Iteration counts are clamped to 10,000 through 1,000,000 during derivation, so a stored
    /// count of 5,000 derives as 10,000 and will not match a hash that was actually made with
    /// 5,000.
    /// </summary>
    public const int 最小迭代 = 10_000;
    public const int 默认迭代 = 100_000;
    public const int 盐长度 = 16;
    public const int 哈希长度 = 32;

    /// <summary>生成新盐（16字节）</summary>
    public static byte[] 新盐() => RandomNumberGenerator.GetBytes(盐长度);

    /// <summary>按 PBKDF2-HMAC-SHA256 派生 32 字节哈希</summary>
    public static byte[] 派生(string 密码, byte[] 盐, int 迭代次数)
        => Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(密码 ?? ""), 盐,
                                    Math.Clamp(迭代次数, 最小迭代, 1000000),
                                    HashAlgorithmName.SHA256, 哈希长度);

    /// <summary>恒定时间比较 — 防侧信道攻击</summary>
    public static bool 校验(string 密码, byte[]? 盐, int? 迭代次数, byte[]? 哈希)
    {
        // A missing salt, hash or iteration count returns false instead of throwing.
        if (盐 == null || 哈希 == null || !迭代次数.HasValue) return false;
        if (盐.Length == 0 || 哈希.Length == 0) return false;
        var a = 派生(密码, 盐, 迭代次数.Value);
        // Arrays of different lengths never compare equal, so a stored hash that is not 32 bytes
        // always fails.
        return CryptographicOperations.FixedTimeEquals(a, 哈希);
    }
}
