/*
 * Maps database tables onto plain classes, using the [Table] and [Column] attributes from
 * System.ComponentModel.DataAnnotations. Every class has a single int or long key marked as a
 * database-generated identity, so a new instance holds 0 until the store assigns the key. Header
 * and detail classes share a key column name, for example 每日盘点 and 每日盘点明细. That link is only a
 * nullable int, with no navigation property or foreign-key attribute, so matching rows depend on
 * whatever code writes them. The classes carry no logic, and only 系统参数 sets default values.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GasInventory.Domain.Entities;

[Table("权限项")]
public class 权限项
{
    [Key][Column("权限编号")][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int 权限编号 { get; set; }
    /// <summary>
    /// Both text columns are capped at 20 characters, so longer values fail the length limit
    /// instead of being stored.
    /// </summary>
    [Column("权限代码")][MaxLength(20)] public string? 权限代码 { get; set; }
    [Column("权限名称")][MaxLength(20)] public string? 权限名称 { get; set; }
    /// <summary>
    /// 排序号 is a non-nullable int, so every row created without setting it gets 0 and ties with the
    /// others.
    /// </summary>
    [Column("排序号")] public int 排序号 { get; set; }
}

[Table("每日盘点")]
public class 每日盘点
{
    [Key][Column("盘点编号")][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int 盘点编号 { get; set; }
    [Column("盘点日期")] public DateTime? 盘点日期 { get; set; }
    [Column("盘点区域")][MaxLength(50)] public string? 盘点区域 { get; set; }
    [Column("盘点员工编号")] public int? 盘点员工编号 { get; set; }
    [Column("备注")] public string? 备注 { get; set; }
}

[Table("每日盘点明细")]
public class 每日盘点明细
{
    [Key][Column("盘点明细编号")][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int 盘点明细编号 { get; set; }
    /// <summary>
    /// This holds the 每日盘点 key by value only; a null or unmatched number is not prevented here.
    /// </summary>
    [Column("盘点编号")] public int? 盘点编号 { get; set; }
    [Column("规格编号")] public int? 规格编号 { get; set; }
    [Column("实瓶数量")] public int? 实瓶数量 { get; set; }
    [Column("空瓶数量")] public int? 空瓶数量 { get; set; }
    /// <summary>
    /// 钢瓶总数 is stored on its own and is not derived from 实瓶数量 and 空瓶数量. For example, 3 and 2 can
    /// sit beside a total other than 5.
    /// </summary>
    [Column("钢瓶总数")] public int? 钢瓶总数 { get; set; }
}

[Table("登录记录")]
public class 登录记录
{
    /// <summary>
    /// This key is a long, unlike the int keys of the other tables.
    /// </summary>
    [Key][Column("登录记录编号")][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public long 登录记录编号 { get; set; }
    [Column("工号或账号")][MaxLength(40)] public string? 工号或账号 { get; set; }
    [Column("员工编号")] public int? 员工编号 { get; set; }
    /// <summary>
    /// 登录时间 is non-nullable, so a record saved without setting it carries DateTime.MinValue rather
    /// than null.
    /// </summary>
    [Column("登录时间")] public DateTime 登录时间 { get; set; }
    [Column("登录结果")][MaxLength(10)] public string? 登录结果 { get; set; }
    [Column("失败原因分类")][MaxLength(20)] public string? 失败原因分类 { get; set; }
    /// <summary>
    /// 失败原因 allows up to 400 characters, while 失败原因分类 beside it allows only 20.
    /// </summary>
    [Column("失败原因")][MaxLength(400)] public string? 失败原因 { get; set; }
    [Column("登录方式")][MaxLength(20)] public string? 登录方式 { get; set; }
    [Column("客户端")][MaxLength(20)] public string? 客户端 { get; set; }
    [Column("客户端IP")][MaxLength(64)] public string? 客户端IP { get; set; }
    [Column("浏览器")][MaxLength(80)] public string? 浏览器 { get; set; }
    [Column("UserAgent")][MaxLength(400)] public string? UserAgent { get; set; }
}

[Table("系统参数")]
public class 系统参数
{
    [Key][Column("参数编号")][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int 参数编号 { get; set; }
    [Column("参数名")][MaxLength(64)] public string? 参数名 { get; set; }
    [Column("参数值")] public string? 参数值 { get; set; }
    [Column("默认值")] public string? 默认值 { get; set; }
    /// <summary>
    /// These initializers run only for objects built with new. Rows read back from the database get
    /// their stored column values instead, so a stored NULL reads as null, not "string".
    /// </summary>
    [Column("值类型")][MaxLength(10)] public string? 值类型 { get; set; } = "string";
    [Column("取值范围")] public string? 取值范围 { get; set; }
    [Column("参数分组")][MaxLength(40)] public string? 参数分组 { get; set; } = "通用";
    [Column("参数说明")] public string? 参数说明 { get; set; }
    [Column("生效范围")][MaxLength(10)] public string? 生效范围 { get; set; } = "全局";
    /// <summary>
    /// 是否敏感 starts false, while 是否可维护 below starts true.
    /// </summary>
    [Column("是否敏感")] public bool 是否敏感 { get; set; }
    [Column("是否可维护")] public bool 是否可维护 { get; set; } = true;
}

[Table("结算方式")]
public class 结算方式
{
    [Key][Column("结算方式编号")][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int 结算方式编号 { get; set; }
    [Column("结算方式编码")][MaxLength(20)] public string? 结算方式编码 { get; set; }
    [Column("结算方式名称")][MaxLength(50)] public string? 结算方式名称 { get; set; }
    [Column("说明")][MaxLength(255)] public string? 说明 { get; set; }
    /// <summary>
    /// 是否有效 is a plain bool, so a new instance is false until it is set.
    /// </summary>
    [Column("是否有效")] public bool 是否有效 { get; set; }
}

[Table("结算账期")]
public class 结算账期
{
    [Key][Column("结算账期编号")][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int 结算账期编号 { get; set; }
    [Column("账期编码")][MaxLength(20)] public string? 账期编码 { get; set; }
    [Column("账期名称")][MaxLength(50)] public string? 账期名称 { get; set; }
    /// <summary>
    /// 账期天数 is nullable, so "not set" (null) stays distinct from a zero-day term.
    /// </summary>
    [Column("账期天数")] public int? 账期天数 { get; set; }
    [Column("是否有效")] public bool 是否有效 { get; set; }
}

[Table("计提方案")]
public class 计提方案
{
    [Key][Column("计提方案编号")][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int 计提方案编号 { get; set; }
    [Column("方案编码")][MaxLength(20)] public string? 方案编码 { get; set; }
    [Column("方案名称")][MaxLength(50)] public string? 方案名称 { get; set; }
    [Column("生效日期")] public DateTime? 生效日期 { get; set; }
    /// <summary>
    /// Both dates are optional, and nothing here checks that 生效日期 falls before 失效日期.
    /// </summary>
    [Column("失效日期")] public DateTime? 失效日期 { get; set; }
    [Column("是否在用")] public bool 是否在用 { get; set; }
    [Column("备注")] public string? 备注 { get; set; }
}

[Table("计提方案明细")]
public class 计提方案明细
{
    [Key][Column("计提明细编号")][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int 计提明细编号 { get; set; }
    /// <summary>
    /// This links to 计提方案 by value only.
    /// </summary>
    [Column("计提方案编号")] public int? 计提方案编号 { get; set; }
    [Column("规格编号")] public int? 规格编号 { get; set; }
    [Column("提成金额")] public decimal? 提成金额 { get; set; }
}

[Table("过磅单")]
public class 过磅单
{
    [Key][Column("过磅单编号")][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int 过磅单编号 { get; set; }
    [Column("磅单号码")][MaxLength(30)] public string? 磅单号码 { get; set; }
    [Column("过磅日期")] public DateTime? 过磅日期 { get; set; }
    [Column("车牌号码")][MaxLength(20)] public string? 车牌号码 { get; set; }
    [Column("司机员工编号")] public int? 司机员工编号 { get; set; }
    [Column("客户编号")] public int? 客户编号 { get; set; }
    [Column("总重量公斤")] public decimal? 总重量公斤 { get; set; }
    [Column("空车重量公斤")] public decimal? 空车重量公斤 { get; set; }
    /// <summary>
    /// 净重量公斤 is stored, not computed from the two weights above. For example, a 总重量公斤 of 1500 and a
    /// 空车重量公斤 of 500 do not force 1000 here.
    /// </summary>
    [Column("净重量公斤")] public decimal? 净重量公斤 { get; set; }
    [Column("货物名称")][MaxLength(50)] public string? 货物名称 { get; set; }
    [Column("备注")] public string? 备注 { get; set; }
}

[Table("运气表")]
public class 运气表
{
    [Key][Column("运气编号")][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int 运气编号 { get; set; }
    [Column("客户编号")] public int? 客户编号 { get; set; }
    [Column("备注")][MaxLength(255)] public string? 备注 { get; set; }
    /// <summary>
    /// 配送公里数 is a nullable decimal, so a distance can be fractional or missing.
    /// </summary>
    [Column("配送公里数")] public decimal? 配送公里数 { get; set; }
}

[Table("还瓶单")]
public class 还瓶单
{
    [Key][Column("还瓶单编号")][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int 还瓶单编号 { get; set; }
    [Column("单据号码")][MaxLength(30)] public string? 单据号码 { get; set; }
    [Column("还瓶日期")] public DateTime? 还瓶日期 { get; set; }
    [Column("客户编号")] public int? 客户编号 { get; set; }
    [Column("经办员工编号")] public int? 经办员工编号 { get; set; }
    [Column("备注")] public string? 备注 { get; set; }
}

[Table("还瓶单明细")]
public class 还瓶单明细
{
    [Key][Column("还瓶明细编号")][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int 还瓶明细编号 { get; set; }
    [Column("还瓶单编号")] public int? 还瓶单编号 { get; set; }
    [Column("规格编号")] public int? 规格编号 { get; set; }
    [Column("归还数量")] public int? 归还数量 { get; set; }
    /// <summary>
    /// This unit price is kept on each detail row, separately from 钢瓶规格.钢瓶单价, so the two can
    /// differ.
    /// </summary>
    [Column("钢瓶单价")] public decimal? 钢瓶单价 { get; set; }
}

[Table("进气单主干")]
public class 进气单主干
{
    [Key][Column("进气单编号")][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int 进气单编号 { get; set; }
    [Column("单据号码")][MaxLength(30)] public string? 单据号码 { get; set; }
    [Column("供气商编号")] public int? 供气商编号 { get; set; }
    [Column("进气日期")] public DateTime? 进气日期 { get; set; }
    [Column("空瓶总重公斤")] public decimal? 空瓶总重公斤 { get; set; }
    /// <summary>
    /// Both weight totals and 金额 are stored as entered; nothing here derives one from another.
    /// </summary>
    [Column("实瓶总重公斤")] public decimal? 实瓶总重公斤 { get; set; }
    [Column("金额")] public decimal? 金额 { get; set; }
    [Column("打气车编号")] public int? 打气车编号 { get; set; }
    [Column("司机员工编号")] public int? 司机员工编号 { get; set; }
    [Column("跟车员工编号")] public int? 跟车员工编号 { get; set; }
    [Column("备注")] public string? 备注 { get; set; }
}

[Table("进气单明细")]
public class 进气单明细
{
    [Key][Column("进气明细编号")][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int 进气明细编号 { get; set; }
    [Column("进气单编号")] public int? 进气单编号 { get; set; }
    /// <summary>
    /// The column is 钢瓶规格编号 here but 规格编号 in the other detail tables, so a query must use the right
    /// name for each table.
    /// </summary>
    [Column("钢瓶规格编号")] public int? 钢瓶规格编号 { get; set; }
    [Column("实瓶数量")] public int? 实瓶数量 { get; set; }
    [Column("单瓶气重公斤")] public decimal? 单瓶气重公斤 { get; set; }
    [Column("单瓶合算价格")] public decimal? 单瓶合算价格 { get; set; }
    /// <summary>
    /// 门市分配 is an optional count with no range check.
    /// </summary>
    [Column("门市分配")] public int? 门市分配 { get; set; }
}

[Table("送气单")]
public class 送气单
{
    [Key][Column("送气单编号")][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int 送气单编号 { get; set; }
    [Column("单据号码")][MaxLength(30)] public string? 单据号码 { get; set; }
    [Column("送气日期")] public DateTime? 送气日期 { get; set; }
    [Column("客户编号")] public int? 客户编号 { get; set; }
    [Column("送气员工编号")] public int? 送气员工编号 { get; set; }
    [Column("跟车员工编号")] public int? 跟车员工编号 { get; set; }
    [Column("录单员工编号")] public int? 录单员工编号 { get; set; }
    [Column("计提方案编号")] public int? 计提方案编号 { get; set; }
    [Column("付款方式编号")] public int? 付款方式编号 { get; set; }
    [Column("单据状态")][MaxLength(20)] public string? 单据状态 { get; set; }
    [Column("备注")] public string? 备注 { get; set; }
    [Column("结算方式编号")] public int? 结算方式编号 { get; set; }
    [Column("送气分类编号")] public int? 送气分类编号 { get; set; }
    /// <summary>
    /// 销量合计 and 金额合计 are stored totals; they are not summed from the 送气单明细 rows here.
    /// </summary>
    [Column("销量合计")] public decimal? 销量合计 { get; set; }
    [Column("金额合计")] public decimal? 金额合计 { get; set; }
}

[Table("送气单明细")]
public class 送气单明细
{
    [Key][Column("送气明细编号")][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int 送气明细编号 { get; set; }
    [Column("送气单编号")] public int? 送气单编号 { get; set; }
    [Column("钢瓶规格编号")] public int? 钢瓶规格编号 { get; set; }
    [Column("实瓶数量")] public int? 实瓶数量 { get; set; }
    /// <summary>
    /// 单位 is capped at 3 characters.
    /// </summary>
    [Column("单位")][MaxLength(3)] public string? 单位 { get; set; }
    [Column("空瓶数量")] public int? 空瓶数量 { get; set; }
    [Column("销售单价")] public decimal? 销售单价 { get; set; }
    [Column("提成基数")] public decimal? 提成基数 { get; set; }
    [Column("备注")] public string? 备注 { get; set; }
    /// <summary>
    /// 金额 is stored separately from 实瓶数量 and 销售单价. For example, 2 bottles at 100 need not be stored
    /// as 200.
    /// </summary>
    [Column("金额")] public decimal? 金额 { get; set; }
}

[Table("部门")]
public class 部门
{
    [Key][Column("部门编号")][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int 部门编号 { get; set; }
    /// <summary>
    /// Unlike the other name columns, 部门名称 has no MaxLength, so its column size is left to the
    /// mapping conventions.
    /// </summary>
    [Column("部门名称")] public string? 部门名称 { get; set; }
    [Column("公司编号")] public int? 公司编号 { get; set; }
    [Column("是否有效")] public bool 是否有效 { get; set; }
}

[Table("钢瓶规格")]
public class 钢瓶规格
{
    [Key][Column("规格编号")][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int 规格编号 { get; set; }
    [Column("规格编码")][MaxLength(20)] public string? 规格编码 { get; set; }
    [Column("规格名称")][MaxLength(50)] public string? 规格名称 { get; set; }
    /// <summary>
    /// 容量公斤 and 气重 below are separate nullable weights; neither is derived from the other.
    /// </summary>
    [Column("容量公斤")] public decimal? 容量公斤 { get; set; }
    [Column("瓶类型")][MaxLength(20)] public string? 瓶类型 { get; set; }
    [Column("钢瓶单价")] public decimal? 钢瓶单价 { get; set; }
    [Column("押金单价")] public decimal? 押金单价 { get; set; }
    /// <summary>
    /// As in the other tables, 是否有效 defaults to false on a new instance.
    /// </summary>
    [Column("是否有效")] public bool 是否有效 { get; set; }
    [Column("气重")] public decimal? 气重 { get; set; }
}
