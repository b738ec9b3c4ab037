/*
 * Maps database tables to entity classes through data-annotation attributes, one class per table.
 * The [Table] and [Column] attributes fix each database name to the same text as the class or
 * property name. Each class that has a [Key] uses an identity column, so the database assigns that
 * number on insert and a new object holds 0 until it is saved. Rows refer to one another only
 * through plain integer ID properties. No navigation properties or relationships are declared
 * here, so related rows must be looked up by those numbers. Two classes, 员工兼岗 and 岗位权限, carry no
 * [Key].
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GasInventory.Domain.Entities
{
    /// <summary>
    /// The table and column names are fixed by attributes, so renaming a class or property in C#
    /// leaves the database mapping unchanged. Only editing the attribute string moves it.
    /// </summary>
    [Table("付款方式")]
    public class 付款方式
    {
        /// <summary>
        /// With Identity generation, inserting an object whose key is still 0 lets the database
        /// pick the value. EF writes the generated key back into this property when SaveChanges
        /// completes.
        /// </summary>
        [Key, Column("付款方式编号"), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int 付款方式编号 { get; set; }

        [Column("付款方式编码"), MaxLength(20)]
        public string? 付款方式编码 { get; set; }

        [Column("付款方式名称"), MaxLength(50)]
        public string? 付款方式名称 { get; set; }

        /// <summary>
        /// Only the ID is stored and no navigation property accompanies it, so reading the related
        /// row takes a separate lookup by this number. The same holds for every nullable ID column
        /// in these classes.
        /// </summary>
        [Column("结算方式编号")]
        public int? 结算方式编号 { get; set; }

        /// <summary>
        /// A non-nullable bool defaults to false, so a newly constructed object is saved with false
        /// here unless the caller sets it.
        /// </summary>
        [Column("是否有效")]
        public bool 是否有效 { get; set; }
    }

    [Table("会话")]
    public class 会话
    {
        [Key, Column("会话编号"), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int 会话编号 { get; set; }

        /// <summary>
        /// No MaxLength is given, so unlike the capped columns this string maps to the provider's
        /// default string type with no declared size.
        /// </summary>
        [Column("会话ID")]
        public string? 会话ID { get; set; }

        [Column("员工编号")]
        public int 员工编号 { get; set; }

        /// <summary>
        /// Non-nullable, so if it is never assigned, DateTime.MinValue is written. By contrast,
        /// 过期时间 below can be left null.
        /// </summary>
        [Column("登录时间")]
        public DateTime 登录时间 { get; set; }

        [Column("最后活动时间")]
        public DateTime 最后活动时间 { get; set; }

        [Column("过期时间")]
        public DateTime? 过期时间 { get; set; }

        [Column("客户端IP")]
        public string? 客户端IP { get; set; }

        /// <summary>
        /// The initializer applies only when an object is constructed in code. When EF materializes
        /// a row, it assigns the column's stored value, null included, over this default.
        /// </summary>
        [Column("客户端")]
        public string? 客户端 { get; set; } = "Web";

        /// <summary>
        /// As with 客户端, a new session object carries "在线" until it is assigned another value.
        /// </summary>
        [Column("状态")]
        public string? 状态 { get; set; } = "在线";
    }

    [Table("供气商")]
    public class 供气商
    {
        [Key, Column("供气商编号"), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int 供气商编号 { get; set; }

        [Column("简称"), MaxLength(50)]
        public string? 简称 { get; set; }
    }

    [Table("借瓶单")]
    public class 借瓶单
    {
        [Key, Column("借瓶单编号"), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int 借瓶单编号 { get; set; }

        [Column("单据号码"), MaxLength(30)]
        public string? 单据号码 { get; set; }

        [Column("借瓶日期")]
        public DateTime? 借瓶日期 { get; set; }

        [Column("客户编号")]
        public int? 客户编号 { get; set; }

        [Column("经办员工编号")]
        public int? 经办员工编号 { get; set; }

        [Column("应还日期")]
        public DateTime? 应还日期 { get; set; }

        [Column("备注")]
        public string? 备注 { get; set; }
    }

    [Table("借瓶单明细")]
    public class 借瓶单明细
    {
        [Key, Column("借瓶明细编号"), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int 借瓶明细编号 { get; set; }

        [Column("借瓶单编号")]
        public int? 借瓶单编号 { get; set; }

        [Column("规格编号")]
        public int? 规格编号 { get; set; }

        /// <summary>
        /// Both quantities are independent nullable ints. With int? arithmetic, null + 3 yields
        /// null rather than 3, so a total needs ?? 0 on each operand.
        /// </summary>
        [Column("临时借瓶数量")]
        public int? 临时借瓶数量 { get; set; }

        [Column("长期借瓶数量")]
        public int? 长期借瓶数量 { get; set; }

        /// <summary>
        /// No precision or scale is declared, so the decimal column takes the provider's default.
        /// </summary>
        [Column("押金单价")]
        public decimal? 押金单价 { get; set; }
    }

    [Table("入仓单")]
    public class 入仓单
    {
        [Key, Column("入仓单编号"), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int 入仓单编号 { get; set; }

        [Column("单据号码"), MaxLength(30)]
        public string? 单据号码 { get; set; }

        [Column("入仓日期")]
        public DateTime? 入仓日期 { get; set; }

        [Column("经办员工编号")]
        public int? 经办员工编号 { get; set; }

        [Column("车牌号码"), MaxLength(20)]
        public string? 车牌号码 { get; set; }

        [Column("备注")]
        public string? 备注 { get; set; }
    }

    [Table("入仓单明细")]
    public class 入仓单明细
    {
        [Key, Column("入仓明细编号"), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int 入仓明细编号 { get; set; }

        [Column("入仓单编号")]
        public int? 入仓单编号 { get; set; }

        [Column("规格编号")]
        public int? 规格编号 { get; set; }

        /// <summary>
        /// All five counts are nullable and unrelated to one another in this class. Summing them
        /// needs the same null handling as the quantities in 借瓶单明细.
        /// </summary>
        [Column("新瓶入仓数量")]
        public int? 新瓶入仓数量 { get; set; }

        [Column("客户瓶入仓数量")]
        public int? 客户瓶入仓数量 { get; set; }

        [Column("实瓶入仓数量")]
        public int? 实瓶入仓数量 { get; set; }

        [Column("空瓶入仓数量")]
        public int? 空瓶入仓数量 { get; set; }

        [Column("旧瓶入仓数量")]
        public int? 旧瓶入仓数量 { get; set; }
    }

    [Table("出货与送气分类")]
    public class 出货与送气分类
    {
        [Key, Column("系统自动编号"), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int 系统自动编号 { get; set; }

        [Column("出货分类"), MaxLength(255)]
        public string? 出货分类 { get; set; }

        [Column("送气分类"), MaxLength(255)]
        public string? 送气分类 { get; set; }

        /// <summary>
        /// Nullable, so rows without a display order sort together at one end when ordered by this
        /// column. Which end depends on the database.
        /// </summary>
        [Column("显示顺序")]
        public int? 显示顺序 { get; set; }
    }

    [Table("员工")]
    public class 员工
    {
        [Key, Column("员工编号"), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int 员工编号 { get; set; }

        [Column("工号"), MaxLength(20)]
        public string? 工号 { get; set; }

        [Column("姓名"), MaxLength(50)]
        public string? 姓名 { get; set; }

        [Column("所属公司编号")]
        public int? 所属公司编号 { get; set; }

        [Column("所属网点编号")]
        public int? 所属网点编号 { get; set; }

        [Column("部门编号")]
        public int? 部门编号 { get; set; }

        [Column("主岗位编号")]
        public int? 主岗位编号 { get; set; }

        [Column("联系电话"), MaxLength(20)]
        public string? 联系电话 { get; set; }

        [Column("是否在职")]
        public bool 是否在职 { get; set; }

        [Column("是否司机")]
        public bool 是否司机 { get; set; }

        [Column("是否送瓶员")]
        public bool 是否送瓶员 { get; set; }

        /// <summary>
        /// The hash and salt are raw byte arrays with no declared length. The salt and the
        /// iteration count in the next two properties are stored per employee row alongside it.
        /// </summary>
        [Column("密码哈希")]
        public byte[]? 密码哈希 { get; set; }

        [Column("密码盐")]
        public byte[]? 密码盐 { get; set; }

        [Column("密码迭代次数")]
        public int? 密码迭代次数 { get; set; }

        [Column("初始密码是否已改")]
        public bool 初始密码是否已改 { get; set; }

        [Column("最后登录时间")]
        public DateTime? 最后登录时间 { get; set; }

        /// <summary>
        /// A non-nullable int, so a new employee object starts at 0. By contrast, 锁定至 below stays
        /// null until a value is assigned.
        /// </summary>
        [Column("失败登录次数")]
        public int 失败登录次数 { get; set; }

        [Column("锁定至")]
        public DateTime? 锁定至 { get; set; }
    }

    /// <summary>
    /// No property here is marked [Key] or follows EF Core's Id naming convention. EF Core
    /// therefore accepts this type only once a key or keyless status is set in model configuration.
    /// </summary>
    [Table("员工兼岗")]
    public class 员工兼岗
    {
        [Column("员工编号")]
        public int 员工编号 { get; set; }

        [Column("岗位编号")]
        public int 岗位编号 { get; set; }

        /// <summary>
        /// DateOnly carries no time of day, unlike the DateTime range in 客户提成标准. Both bounds are
        /// nullable, and nothing in this class checks that 生效日期 precedes 失效日期.
        /// </summary>
        [Column("生效日期")]
        public DateOnly? 生效日期 { get; set; }

        [Column("失效日期")]
        public DateOnly? 失效日期 { get; set; }
    }

    [Table("客户")]
    public class 客户
    {
        [Key, Column("客户编号"), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int 客户编号 { get; set; }

        [Column("客户编码"), MaxLength(20)]
        public string? 客户编码 { get; set; }

        [Column("客户简称"), MaxLength(50)]
        public string? 客户简称 { get; set; }

        [Column("客户全称"), MaxLength(100)]
        public string? 客户全称 { get; set; }

        [Column("联系人"), MaxLength(50)]
        public string? 联系人 { get; set; }

        [Column("联系电话"), MaxLength(20)]
        public string? 联系电话 { get; set; }

        [Column("客户地址"), MaxLength(255)]
        public string? 客户地址 { get; set; }

        [Column("业务员编号")]
        public int? 业务员编号 { get; set; }

        [Column("客户分类编号")]
        public int? 客户分类编号 { get; set; }

        [Column("客户区域编号")]
        public int? 客户区域编号 { get; set; }

        [Column("客户状态编号")]
        public int? 客户状态编号 { get; set; }

        [Column("计提方案编号")]
        public int? 计提方案编号 { get; set; }

        [Column("结算方式编号")]
        public int? 结算方式编号 { get; set; }

        [Column("付款方式编号")]
        public int? 付款方式编号 { get; set; }

        [Column("结算账期编号")]
        public int? 结算账期编号 { get; set; }

        [Column("结算备注"), MaxLength(255)]
        public string? 结算备注 { get; set; }

        [Column("是否有效")]
        public bool 是否有效 { get; set; }
    }

    [Table("客户分类")]
    public class 客户分类
    {
        [Key, Column("客户分类编号"), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int 客户分类编号 { get; set; }

        [Column("分类编码"), MaxLength(20)]
        public string? 分类编码 { get; set; }

        [Column("分类名称"), MaxLength(50)]
        public string? 分类名称 { get; set; }

        [Column("分类描述"), MaxLength(255)]
        public string? 分类描述 { get; set; }

        [Column("是否有效")]
        public bool 是否有效 { get; set; }
    }

    [Table("客户区域")]
    public class 客户区域
    {
        [Key, Column("客户区域编号"), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int 客户区域编号 { get; set; }

        [Column("区域编码"), MaxLength(20)]
        public string? 区域编码 { get; set; }

        [Column("区域名称"), MaxLength(50)]
        public string? 区域名称 { get; set; }

        [Column("是否有效")]
        public bool 是否有效 { get; set; }
    }

    [Table("客户提成标准")]
    public class 客户提成标准
    {
        [Key, Column("标准编号"), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int 标准编号 { get; set; }

        [Column("客户编号")]
        public int? 客户编号 { get; set; }

        [Column("规格编号")]
        public int? 规格编号 { get; set; }

        [Column("提成基数")]
        public decimal? 提成基数 { get; set; }

        /// <summary>
        /// Either bound may be null. This class does not compare 生效日期 with 失效日期 or prevent
        /// overlapping ranges for the same 客户编号 and 规格编号.
        /// </summary>
        [Column("生效日期")]
        public DateTime? 生效日期 { get; set; }

        [Column("失效日期")]
        public DateTime? 失效日期 { get; set; }
    }

    [Table("客户状态")]
    public class 客户状态
    {
        [Key, Column("客户状态编号"), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int 客户状态编号 { get; set; }

        [Column("状态编码"), MaxLength(20)]
        public string? 状态编码 { get; set; }

        [Column("状态名称"), MaxLength(50)]
        public string? 状态名称 { get; set; }

        [Column("状态描述"), MaxLength(255)]
        public string? 状态描述 { get; set; }

        [Column("是否有效")]
        public bool 是否有效 { get; set; }
    }

    [Table("岗位")]
    public class 岗位
    {
        [Key, Column("岗位编号"), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int 岗位编号 { get; set; }

        [Column("岗位代码"), MaxLength(20)]
        public string? 岗位代码 { get; set; }

        [Column("岗位名称"), MaxLength(50)]
        public string? 岗位名称 { get; set; }

        [Column("岗位描述"), MaxLength(200)]
        public string? 岗位描述 { get; set; }

        /// <summary>
        /// 状态 here is a bool, while 会话.状态 is a string with a text default. Code handling both must
        /// not treat them as the same type.
        /// </summary>
        [Column("是否超级管理员")]
        public bool 是否超级管理员 { get; set; }

        [Column("状态")]
        public bool 状态 { get; set; }

        [Column("排序号")]
        public int 排序号 { get; set; }
    }

    /// <summary>
    /// As with 员工兼岗, no key is declared. The three ID columns are non-nullable ints, so each row
    /// carries all three, and each is 0 if left unset.
    /// </summary>
    [Table("岗位权限")]
    public class 岗位权限
    {
        [Column("岗位编号")]
        public int 岗位编号 { get; set; }

        [Column("资源编号")]
        public int 资源编号 { get; set; }

        [Column("权限编号")]
        public int 权限编号 { get; set; }

        [Column("备注"), MaxLength(200)]
        public string? 备注 { get; set; }
    }

    [Table("打气车")]
    public class 打气车
    {
        [Key, Column("打气车编号"), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int 打气车编号 { get; set; }

        [Column("车牌"), MaxLength(20)]
        public string? 车牌 { get; set; }

        [Column("别名"), MaxLength(20)]
        public string? 别名 { get; set; }

        /// <summary>
        /// Both employee references are optional and independent. Nothing here stops the same
        /// employee number from appearing in both columns.
        /// </summary>
        [Column("司机员工编号")]
        public int? 司机员工编号 { get; set; }

        [Column("跟车员工编号")]
        public int? 跟车员工编号 { get; set; }
    }

    [Table("押金收据")]
    public class 押金收据
    {
        [Key, Column("收据编号"), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int 收据编号 { get; set; }

        [Column("收据号码"), MaxLength(30)]
        public string? 收据号码 { get; set; }

        [Column("收款日期")]
        public DateTime? 收款日期 { get; set; }

        [Column("客户编号")]
        public int? 客户编号 { get; set; }

        [Column("规格编号")]
        public int? 规格编号 { get; set; }

        /// <summary>
        /// 收款金额 is stored in its own column rather than computed, so nothing in this class keeps it
        /// equal to 数量 times 押金单价. For example, 2 at 50 gives 100 only if the writer stores 100.
        /// </summary>
        [Column("数量")]
        public int? 数量 { get; set; }

        [Column("押金单价")]
        public decimal? 押金单价 { get; set; }

        [Column("收款金额")]
        public decimal? 收款金额 { get; set; }

        [Column("经办员工编号")]
        public int? 经办员工编号 { get; set; }

        [Column("备注")]
        public string? 备注 { get; set; }
    }

    /// <summary>
    /// 资源名称, 资源类型 and 排序号 are held as separate columns here. Nothing in this class ties them to the
    /// matching row in 权限资源.
    /// </summary>
    [Table("权限矩阵缓存")]
    public class 权限矩阵缓存
    {
        [Key, Column("缓存编号"), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int 缓存编号 { get; set; }

        [Column("岗位编号")]
        public int? 岗位编号 { get; set; }

        [Column("资源编号")]
        public int? 资源编号 { get; set; }

        [Column("资源名称"), MaxLength(50)]
        public string? 资源名称 { get; set; }

        [Column("资源类型"), MaxLength(20)]
        public string? 资源类型 { get; set; }

        [Column("排序号")]
        public int? 排序号 { get; set; }

        /// <summary>
        /// Each of the five flags defaults to false, so a newly built object has none of them set
        /// until assigned.
        /// </summary>
        [Column("查看")]
        public bool 查看 { get; set; }

        [Column("新增")]
        public bool 新增 { get; set; }

        [Column("修改")]
        public bool 修改 { get; set; }

        [Column("删除")]
        public bool 删除 { get; set; }

        [Column("打印")]
        public bool 打印 { get; set; }
    }

    [Table("权限资源")]
    public class 权限资源
    {
        [Key, Column("资源编号"), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int 资源编号 { get; set; }

        /// <summary>
        /// MaxLength on a string counts characters. It also sets the column size when the schema is
        /// generated from this model.
        /// </summary>
        [Column("资源代码"), MaxLength(60)]
        public string? 资源代码 { get; set; }

        [Column("资源名称"), MaxLength(60)]
        public string? 资源名称 { get; set; }

        [Column("模块"), MaxLength(40)]
        public string? 模块 { get; set; }

        [Column("对象名"), MaxLength(100)]
        public string? 对象名 { get; set; }

        [Column("排序号")]
        public int 排序号 { get; set; }

        [Column("是否启用")]
        public bool 是否启用 { get; set; }
    }
}
