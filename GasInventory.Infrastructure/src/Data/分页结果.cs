/*
 * Pairs a long total with a list of rows, each a column-to-value dictionary.
 */
using System.Collections.Generic;

namespace GasInventory.Infrastructure.Data;

public sealed record 分页结果(long 总数, List<Dictionary<string, object?>> 数据);
