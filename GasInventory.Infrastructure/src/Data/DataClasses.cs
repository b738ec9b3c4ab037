/*
 * Immutable records describe a table's name, key column, auto-increment flag and column array, and
 * look up columns by exact name.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore;
using GasInventory.Domain.Entities;

namespace GasInventory.Infrastructure.Data;

/// <summary>
/// 列元数据
/// </summary>
public sealed record 列元数据(string 名称, string 类型, bool 可空);

/// <summary>
/// 表元数据
/// </summary>
public sealed record 表元数据(string 名称, string 主键, bool 自增, 列元数据[] 列)
{
    /// <summary>
    /// Uses ordinal, case-sensitive string equality and returns false when 列 is empty.
    /// </summary>
    public bool 有列(string name) => 列.Any(c => c.名称 == name);
    /// <summary>
    /// Returns the first match if names repeat, or null if none matches.
    /// </summary>
    public 列元数据? 取列(string name) => 列.FirstOrDefault(c => c.名称 == name);
}
