/*
 * Maps front-end routes, written without the leading slash, to the resource codes they are checked
 * against. Many routes share one code: several ledger, report and partner pages map to
 * Fin.Receivable, and every dispatch page maps to Dist.Task. Changing a code therefore changes
 * access to every route that maps to it. The table is static and read-only through its interface,
 * so each route is registered here and nowhere else.
 */
namespace GasInventory.Api.Services;

/// <summary>前端路由 → 资源编码 映射（设计 §7.4.4）。
/// 键 = 路由去掉前导 /。</summary>
public static class 路由资源表
{
    /// <summary>
    /// Keys use the default ordinal, case-sensitive comparer, and matching is on the exact string.
    /// So "ledger/voucher/new" needs its own entry, and no prefix of a route falls back to a
    /// parent. Using the indexer on an unlisted route throws KeyNotFoundException, while
    /// TryGetValue returns false. "system/password" is the only entry whose code is empty. Keys may
    /// contain non-ASCII text, as in the view route.
    /// </summary>
    public static readonly IReadOnlyDictionary<string, string> 全部 = new Dictionary<string, string>
    {
        ["dashboard"]                       = "Rpt.Dashboard",
        ["inventory/stock"]                  = "Inv.Stock",
        ["inventory/ledger"]                 = "Inv.Ledger",
        ["inventory/reconcile"]              = "Inv.Stock",
        ["inventory/ops"]                    = "Inv.Transfer",
        ["partners/customers"]               = "Fin.Receivable",
        ["partners/ageing"]                  = "Fin.Receivable",
        ["partners/suppliers"]               = "Fin.Payable",
        ["ledger/purchase"]                  = "Pur.Receipt",
        ["ledger/receivable"]                = "Fin.Receivable",
        ["ledger/payable"]                   = "Fin.Payable",
        ["ledger/voucher"]                   = "Fin.Voucher",
        ["ledger/voucher/new"]               = "Fin.Voucher",
        ["ledger/subject"]                   = "Fin.Period",
        ["ledger/delivery"]                  = "Dist.Task",
        ["ledger/cylinder"]                  = "Cyl.Archive",
        ["ledger/stocktake"]                 = "Inv.Ledger",
        ["ledger/commission"]                = "Hr.Commission",
        ["ledger/payroll"]                   = "Hr.Payroll",
        ["dispatch/tasks"]                   = "Dist.Task",
        ["dispatch/plans"]                   = "Dist.Task",
        ["reports/center"]                   = "Rpt.Report",
        ["reports/view"]                     = "Rpt.Report",
        ["reports/statement"]                = "Sale.Statement",
        ["reports/supplier"]                 = "Pur.Order",
        ["reports/commission"]               = "Rpt.Commission",
        ["reports/delivery-list"]            = "Dist.Task",
        ["reports/alerts"]                   = "Md.Customer",
        ["reports/stock-diff"]               = "Inv.Stocktake",
        ["reports/view/vw_客户押瓶对比"]      = "Fin.Receivable",
        ["system/permissions"]               = "Sys.User",
        ["system/periods"]                   = "Fin.Period",
        ["system/logs"]                      = "Sys.Log",
        ["system/oplogs"]                    = "Sys.Audit",
        ["system/params"]                    = "Org.Param",
        ["system/password"]                  = "",
    };
}
