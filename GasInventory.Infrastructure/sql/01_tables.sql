-- 表结构：元数据（Data/元数据.cs）白名单中的每张表，另加 EF 实体与配送、日志所用的表。SQL Server T-SQL。

CREATE TABLE dbo.公司 (
    公司编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    公司编码 nvarchar(100) NOT NULL DEFAULT N'',
    公司名称 nvarchar(100) NOT NULL DEFAULT N'',
    公司简称 nvarchar(100) NULL,
    统一社会信用代码 nvarchar(100) NULL,
    纳税人识别号 nvarchar(100) NULL,
    法定代表人 nvarchar(100) NULL,
    注册地址 nvarchar(500) NULL,
    经营地址 nvarchar(500) NULL,
    联系电话 nvarchar(100) NULL,
    开票名称 nvarchar(100) NULL,
    开户银行 nvarchar(100) NULL,
    银行账号 nvarchar(100) NULL,
    是否集团总部 bit NOT NULL DEFAULT 0,
    核算币种 nvarchar(100) NOT NULL DEFAULT N'',
    营业状态 nvarchar(100) NOT NULL DEFAULT N'',
    排序号 int NOT NULL DEFAULT 0,
    是否有效 bit NOT NULL DEFAULT 1,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.经营网点 (
    网点编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    网点编码 nvarchar(100) NOT NULL DEFAULT N'',
    公司编号 int NOT NULL DEFAULT 0,
    网点名称 nvarchar(100) NOT NULL DEFAULT N'',
    网点类型 nvarchar(100) NOT NULL DEFAULT N'',
    地址 nvarchar(500) NULL,
    经度 decimal(9,6) NULL,
    纬度 decimal(9,6) NULL,
    联系电话 nvarchar(100) NULL,
    负责人员工编号 int NULL,
    营业时间 nvarchar(100) NULL,
    营业执照号 nvarchar(100) NULL,
    燃气经营许可证号 nvarchar(100) NULL,
    营业状态 nvarchar(100) NOT NULL DEFAULT N'',
    排序号 int NOT NULL DEFAULT 0,
    是否有效 bit NOT NULL DEFAULT 1,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.仓库 (
    仓库编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    仓库编码 nvarchar(100) NOT NULL DEFAULT N'',
    仓库名称 nvarchar(100) NOT NULL DEFAULT N'',
    公司编号 int NOT NULL DEFAULT 0,
    所属网点编号 int NOT NULL DEFAULT 0,
    仓库类型 nvarchar(100) NOT NULL DEFAULT N'',
    是否允许负库存 bit NOT NULL DEFAULT 0,
    是否允许销售 bit NOT NULL DEFAULT 0,
    地址 nvarchar(500) NULL,
    负责人员工编号 int NULL,
    联系电话 nvarchar(100) NULL,
    排序号 int NOT NULL DEFAULT 0,
    是否有效 bit NOT NULL DEFAULT 1,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.仓位 (
    仓位编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    仓位编码 nvarchar(100) NOT NULL DEFAULT N'',
    仓库编号 int NOT NULL DEFAULT 0,
    区域 nvarchar(100) NULL,
    货架 nvarchar(100) NULL,
    位置码 nvarchar(100) NULL,
    是否默认 bit NOT NULL DEFAULT 0,
    是否有效 bit NOT NULL DEFAULT 1,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.部门 (
    部门编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    部门名称 nvarchar(100) NOT NULL DEFAULT N'',
    公司编号 int NULL,
    上级部门编号 int NULL,
    负责人员工编号 int NULL,
    是否有效 bit NOT NULL DEFAULT 1,
    排序号 int NOT NULL DEFAULT 0,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.岗位 (
    岗位编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    岗位代码 nvarchar(100) NOT NULL DEFAULT N'',
    岗位名称 nvarchar(100) NOT NULL DEFAULT N'',
    岗位描述 nvarchar(100) NULL,
    是否超级管理员 bit NOT NULL DEFAULT 0,
    状态 bit NOT NULL DEFAULT 1,
    排序号 int NOT NULL DEFAULT 0
);
GO
CREATE TABLE dbo.员工 (
    员工编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    工号 nvarchar(100) NOT NULL DEFAULT N'',
    姓名 nvarchar(100) NOT NULL DEFAULT N'',
    所属公司编号 int NULL,
    所属网点编号 int NULL,
    部门编号 int NULL,
    主岗位编号 int NULL,
    性别 nvarchar(100) NULL,
    出生日期 datetime2(0) NULL,
    联系电话 nvarchar(100) NULL,
    身份证号 nvarchar(100) NULL,
    银行卡号 nvarchar(100) NULL,
    开户行 nvarchar(100) NULL,
    社保号 nvarchar(100) NULL,
    用工性质 nvarchar(100) NOT NULL DEFAULT N'',
    入职日期 datetime2(0) NULL,
    离职日期 datetime2(0) NULL,
    是否在职 bit NOT NULL DEFAULT 1,
    紧急联系人 nvarchar(100) NULL,
    紧急联系电话 nvarchar(100) NULL,
    是否司机 bit NOT NULL DEFAULT 0,
    是否送瓶员 bit NOT NULL DEFAULT 0,
    初始密码是否已改 bit NOT NULL DEFAULT 0,
    最后登录时间 datetime2(0) NULL,
    失败登录次数 int NOT NULL DEFAULT 0,
    锁定至 datetime2(0) NULL,
    备注 nvarchar(500) NULL,
    密码哈希 varbinary(32) NULL,
    密码盐 varbinary(16) NULL,
    密码迭代次数 int NULL
);
GO
CREATE TABLE dbo.商品 (
    商品编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    商品编码 nvarchar(100) NOT NULL DEFAULT N'',
    商品名称 nvarchar(100) NOT NULL DEFAULT N'',
    品类编号 int NOT NULL DEFAULT 0,
    规格型号 nvarchar(100) NULL,
    计量单位 nvarchar(100) NOT NULL DEFAULT N'',
    是否气品 bit NOT NULL DEFAULT 0,
    是否自产 bit NOT NULL DEFAULT 0,
    是否销售 bit NOT NULL DEFAULT 0,
    是否采购 bit NOT NULL DEFAULT 0,
    是否钢瓶资产 bit NOT NULL DEFAULT 0,
    保质期管理 bit NOT NULL DEFAULT 0,
    保质期天数 int NULL,
    默认税率 decimal(5,4) NOT NULL DEFAULT 0,
    默认仓库编号 int NULL,
    默认售价 decimal(19,4) NULL,
    标准成本 decimal(19,4) NULL,
    安全库存量 int NULL,
    最高库存量 int NULL,
    最低售价 decimal(19,4) NULL,
    排序号 int NOT NULL DEFAULT 0,
    是否有效 bit NOT NULL DEFAULT 1,
    停用原因 nvarchar(500) NULL,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.商品品类 (
    品类编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    品类编码 nvarchar(100) NOT NULL DEFAULT N'',
    品类名称 nvarchar(100) NOT NULL DEFAULT N'',
    上级品类编号 int NULL,
    层级 int NOT NULL DEFAULT 0,
    层级路径 nvarchar(100) NULL,
    是否气品 bit NOT NULL DEFAULT 0,
    排序号 int NOT NULL DEFAULT 0,
    是否有效 bit NOT NULL DEFAULT 1
);
GO
CREATE TABLE dbo.商品条码 (
    条码编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    商品编号 int NOT NULL DEFAULT 0,
    条码 nvarchar(100) NOT NULL DEFAULT N'',
    条码类型 nvarchar(100) NOT NULL DEFAULT N'',
    是否主条码 bit NOT NULL DEFAULT 0
);
GO
CREATE TABLE dbo.商品气瓶属性 (
    商品编号 int NOT NULL PRIMARY KEY,
    气瓶种类 nvarchar(100) NOT NULL DEFAULT N'',
    瓶型 nvarchar(100) NOT NULL DEFAULT N'',
    容量公斤 decimal(18,3) NOT NULL DEFAULT 0,
    额定气重公斤 decimal(18,3) NOT NULL DEFAULT 0,
    钢瓶皮重公斤 decimal(18,3) NOT NULL DEFAULT 0,
    允许充装误差公斤 decimal(18,3) NOT NULL DEFAULT 0,
    瓶体类型 nvarchar(100) NOT NULL DEFAULT N'',
    检验周期月 int NOT NULL DEFAULT 0,
    使用寿命年 int NOT NULL DEFAULT 0,
    标准押金 decimal(19,4) NOT NULL DEFAULT 0,
    标准售价 decimal(19,4) NOT NULL DEFAULT 0,
    标准进价 decimal(19,4) NULL,
    是否一物一码 bit NOT NULL DEFAULT 0,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.客户 (
    客户编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    客户编码 nvarchar(100) NOT NULL DEFAULT N'',
    客户简称 nvarchar(100) NOT NULL DEFAULT N'',
    客户全称 nvarchar(100) NOT NULL DEFAULT N'',
    客户类型 int NOT NULL DEFAULT 0,
    所属公司编号 int NOT NULL DEFAULT 0,
    所属网点编号 int NOT NULL DEFAULT 0,
    客户分类编号 int NULL,
    客户区域编号 int NULL,
    渠道编号 int NULL,
    客户等级 nvarchar(100) NOT NULL DEFAULT N'',
    联系人 nvarchar(100) NULL,
    联系电话 nvarchar(100) NULL,
    客户地址 nvarchar(500) NULL,
    经度 decimal(9,6) NULL,
    纬度 decimal(9,6) NULL,
    配送公里数 decimal(9,2) NULL,
    配送时段 nvarchar(100) NULL,
    业务员编号 int NULL,
    价格方案编号 int NULL,
    价格等级 int NOT NULL DEFAULT 0,
    结算方式 nvarchar(100) NOT NULL DEFAULT N'',
    结算天数 int NULL,
    是否月结 bit NOT NULL DEFAULT 0,
    信用额度 decimal(19,4) NOT NULL DEFAULT 0,
    是否超额预警 bit NOT NULL DEFAULT 0,
    开票类型 nvarchar(100) NOT NULL DEFAULT N'',
    发票抬头 nvarchar(100) NULL,
    纳税人识别号 nvarchar(100) NULL,
    开票地址电话 nvarchar(500) NULL,
    开户银行 nvarchar(100) NULL,
    银行账号 nvarchar(100) NULL,
    来源渠道 nvarchar(100) NULL,
    是否存在自有瓶 bit NOT NULL DEFAULT 0,
    首次开单日期 datetime2(0) NULL,
    最后送气日期 datetime2(0) NULL,
    停用原因 nvarchar(500) NULL,
    停用时间 datetime2(0) NULL,
    是否有效 bit NOT NULL DEFAULT 1,
    备注 nvarchar(500) NULL,
    结算备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.客户分类 (
    客户分类编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    分类编码 nvarchar(100) NOT NULL DEFAULT N'',
    分类名称 nvarchar(100) NOT NULL DEFAULT N'',
    排序号 int NOT NULL DEFAULT 0,
    是否有效 bit NOT NULL DEFAULT 1
);
GO
CREATE TABLE dbo.客户区域 (
    区域编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    区域编码 nvarchar(100) NOT NULL DEFAULT N'',
    区域名称 nvarchar(100) NOT NULL DEFAULT N'',
    所属网点编号 int NULL,
    排序号 int NOT NULL DEFAULT 0,
    是否有效 bit NOT NULL DEFAULT 1
);
GO
CREATE TABLE dbo.客户联系人 (
    联系人编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    客户编号 int NOT NULL DEFAULT 0,
    姓名 nvarchar(100) NOT NULL DEFAULT N'',
    职务 nvarchar(100) NULL,
    电话 nvarchar(100) NULL,
    手机 nvarchar(100) NULL,
    微信 nvarchar(100) NULL,
    是否主要联系人 bit NOT NULL DEFAULT 0,
    是否有效 bit NOT NULL DEFAULT 1
);
GO
CREATE TABLE dbo.客户收货地址 (
    地址编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    客户编号 int NOT NULL DEFAULT 0,
    地址名称 nvarchar(500) NOT NULL DEFAULT N'',
    地址 nvarchar(500) NOT NULL DEFAULT N'',
    经度 decimal(9,6) NULL,
    纬度 decimal(9,6) NULL,
    联系人 nvarchar(100) NULL,
    联系电话 nvarchar(100) NULL,
    配送公里数 decimal(9,2) NULL,
    配送时段 nvarchar(100) NULL,
    是否默认 bit NOT NULL DEFAULT 0,
    是否有效 bit NOT NULL DEFAULT 1,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.客户协议价 (
    协议价编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    客户编号 int NOT NULL DEFAULT 0,
    商品编号 int NOT NULL DEFAULT 0,
    协议单价 decimal(19,4) NOT NULL DEFAULT 0,
    最低售价 decimal(19,4) NULL,
    起订数量 int NOT NULL DEFAULT 0,
    生效日期 datetime2(0) NOT NULL DEFAULT GETDATE(),
    失效日期 datetime2(0) NULL,
    合同编号 nvarchar(100) NULL,
    审批人编号 int NULL,
    是否有效 bit NOT NULL DEFAULT 1,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.供应商 (
    供应商编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    供应商编码 nvarchar(100) NOT NULL DEFAULT N'',
    供应商简称 nvarchar(100) NOT NULL DEFAULT N'',
    供应商全称 nvarchar(100) NOT NULL DEFAULT N'',
    供应商类型 nvarchar(100) NOT NULL DEFAULT N'',
    所属公司编号 int NOT NULL DEFAULT 0,
    统一社会信用代码 nvarchar(100) NULL,
    纳税人识别号 nvarchar(100) NULL,
    联系人 nvarchar(100) NULL,
    联系电话 nvarchar(100) NULL,
    地址 nvarchar(500) NULL,
    结算方式 nvarchar(100) NOT NULL DEFAULT N'',
    结算天数 int NULL,
    是否月结 bit NOT NULL DEFAULT 0,
    付款方式 nvarchar(100) NOT NULL DEFAULT N'',
    开户银行 nvarchar(100) NULL,
    银行账号 nvarchar(100) NULL,
    开票类型 nvarchar(100) NOT NULL DEFAULT N'',
    合作起始日 datetime2(0) NULL,
    合作终止日 datetime2(0) NULL,
    供应商等级 nvarchar(100) NOT NULL DEFAULT N'',
    是否有效 bit NOT NULL DEFAULT 1,
    停用原因 nvarchar(500) NULL,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.供应商联系人 (
    联系人编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    供应商编号 int NOT NULL DEFAULT 0,
    姓名 nvarchar(100) NOT NULL DEFAULT N'',
    职务 nvarchar(100) NULL,
    电话 nvarchar(100) NULL,
    手机 nvarchar(100) NULL,
    是否主要联系人 bit NOT NULL DEFAULT 0,
    是否有效 bit NOT NULL DEFAULT 1
);
GO
CREATE TABLE dbo.车辆 (
    车辆编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    车牌 nvarchar(100) NOT NULL DEFAULT N'',
    别名 nvarchar(100) NULL,
    车辆类型 nvarchar(100) NOT NULL DEFAULT N'',
    品牌型号 nvarchar(100) NULL,
    所属公司编号 int NOT NULL DEFAULT 0,
    所属网点编号 int NOT NULL DEFAULT 0,
    车仓仓库编号 int NOT NULL DEFAULT 0,
    默认司机员工编号 int NULL,
    默认跟车员工编号 int NULL,
    核载瓶数 int NOT NULL DEFAULT 0,
    核载公斤 decimal(18,3) NULL,
    行驶证号 nvarchar(100) NULL,
    年检到期日 datetime2(0) NULL,
    保险到期日 datetime2(0) NULL,
    运输许可到期日 datetime2(0) NULL,
    GPS设备号 nvarchar(100) NULL,
    百公里油耗 decimal(9,2) NULL,
    购车日期 datetime2(0) NULL,
    购车价 decimal(19,4) NULL,
    状态 nvarchar(100) NOT NULL DEFAULT N'',
    是否有效 bit NOT NULL DEFAULT 1,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.渠道 (
    渠道编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    渠道代码 nvarchar(100) NOT NULL DEFAULT N'',
    渠道名称 nvarchar(100) NOT NULL DEFAULT N'',
    渠道类型 nvarchar(100) NOT NULL DEFAULT N'',
    排序号 int NOT NULL DEFAULT 0,
    是否有效 bit NOT NULL DEFAULT 1
);
GO
CREATE TABLE dbo.价格方案 (
    方案编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    方案编码 nvarchar(100) NOT NULL DEFAULT N'',
    方案名称 nvarchar(100) NOT NULL DEFAULT N'',
    公司编号 int NOT NULL DEFAULT 0,
    方案类型 nvarchar(100) NOT NULL DEFAULT N'',
    适用客户等级 nvarchar(100) NULL,
    适用网点编号 int NULL,
    适用渠道编号 int NULL,
    参考指数 decimal(19,4) NULL,
    生效日期 datetime2(0) NOT NULL DEFAULT GETDATE(),
    失效日期 datetime2(0) NULL,
    优先级 int NOT NULL DEFAULT 0,
    是否默认 bit NOT NULL DEFAULT 0,
    是否有效 bit NOT NULL DEFAULT 1,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.价格方案明细 (
    明细编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    方案编号 int NOT NULL DEFAULT 0,
    商品编号 int NOT NULL DEFAULT 0,
    起订数量 int NOT NULL DEFAULT 0,
    单价 decimal(19,4) NOT NULL DEFAULT 0,
    最低售价 decimal(19,4) NULL,
    折扣率 decimal(5,4) NULL,
    是否含税 bit NOT NULL DEFAULT 0,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.字典类型 (
    字典类型编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    字典类型代码 nvarchar(100) NOT NULL DEFAULT N'',
    字典类型名称 nvarchar(100) NOT NULL DEFAULT N'',
    说明 nvarchar(500) NULL,
    是否系统 bit NOT NULL DEFAULT 0,
    排序号 int NOT NULL DEFAULT 0
);
GO
CREATE TABLE dbo.字典项 (
    字典项编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    字典类型编号 int NOT NULL DEFAULT 0,
    项代码 nvarchar(100) NOT NULL DEFAULT N'',
    项名称 nvarchar(100) NOT NULL DEFAULT N'',
    项值 nvarchar(100) NULL,
    排序号 int NOT NULL DEFAULT 0,
    是否有效 bit NOT NULL DEFAULT 1,
    是否默认 bit NOT NULL DEFAULT 0,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.计量单位 (
    计量单位编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单位代码 nvarchar(100) NOT NULL DEFAULT N'',
    单位名称 nvarchar(100) NOT NULL DEFAULT N'',
    计量类别 nvarchar(100) NOT NULL DEFAULT N'',
    换算率 decimal(5,4) NOT NULL DEFAULT 0,
    是否基本单位 bit NOT NULL DEFAULT 0,
    小数位数 int NOT NULL DEFAULT 0,
    排序号 int NOT NULL DEFAULT 0,
    是否有效 bit NOT NULL DEFAULT 1
);
GO
CREATE TABLE dbo.费用类型 (
    费用类型编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    类型编码 nvarchar(100) NOT NULL DEFAULT N'',
    类型名称 nvarchar(100) NOT NULL DEFAULT N'',
    费用分组 nvarchar(100) NOT NULL DEFAULT N'',
    默认科目编号 int NULL,
    是否税前扣除 bit NOT NULL DEFAULT 0,
    是否需发票 bit NOT NULL DEFAULT 0,
    是否启用 bit NOT NULL DEFAULT 1,
    排序号 int NOT NULL DEFAULT 0,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.权限资源 (
    资源编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    资源代码 nvarchar(100) NOT NULL DEFAULT N'',
    资源名称 nvarchar(100) NOT NULL DEFAULT N'',
    模块 nvarchar(100) NOT NULL DEFAULT N'',
    对象名 nvarchar(100) NULL,
    排序号 int NOT NULL DEFAULT 0,
    是否启用 bit NOT NULL DEFAULT 1
);
GO
CREATE TABLE dbo.权限项 (
    权限编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    权限代码 nvarchar(100) NOT NULL DEFAULT N'',
    权限名称 nvarchar(100) NOT NULL DEFAULT N'',
    排序号 int NOT NULL DEFAULT 0
);
GO
CREATE TABLE dbo.系统参数 (
    参数编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    参数名 nvarchar(100) NOT NULL DEFAULT N'',
    参数值 nvarchar(max) NULL,
    默认值 nvarchar(max) NULL,
    值类型 nvarchar(100) NOT NULL DEFAULT N'',
    取值范围 nvarchar(max) NULL,
    参数分组 nvarchar(100) NOT NULL DEFAULT N'',
    参数说明 nvarchar(max) NULL,
    生效范围 nvarchar(500) NOT NULL DEFAULT N'',
    生效公司编号 int NULL,
    是否敏感 bit NOT NULL DEFAULT 0,
    是否可维护 bit NOT NULL DEFAULT 1
);
GO
CREATE TABLE dbo.销售订单 (
    订单编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单据号码 nvarchar(100) NOT NULL DEFAULT N'',
    客户编号 int NOT NULL DEFAULT 0,
    所属网点编号 int NOT NULL DEFAULT 0,
    收货地址编号 int NULL,
    下单渠道 nvarchar(100) NOT NULL DEFAULT N'',
    下单时间 datetime2(0) NOT NULL DEFAULT GETDATE(),
    期望送达时间 datetime2(0) NULL,
    业务员编号 int NULL,
    价格方案编号 int NULL,
    是否月结 bit NOT NULL DEFAULT 0,
    订单瓶数 int NOT NULL DEFAULT 0,
    订单金额 decimal(19,4) NOT NULL DEFAULT 0,
    已出瓶数 int NOT NULL DEFAULT 0,
    已出金额 decimal(19,4) NOT NULL DEFAULT 0,
    是否已开单 bit NOT NULL DEFAULT 0,
    单据状态 int NOT NULL DEFAULT 0,
    审核人编号 int NULL,
    审核时间 datetime2(0) NULL,
    取消原因 nvarchar(500) NULL,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.销售订单明细 (
    明细编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    订单编号 int NOT NULL DEFAULT 0,
    行号 int NOT NULL DEFAULT 0,
    商品编号 int NOT NULL DEFAULT 0,
    计量单位 nvarchar(100) NOT NULL DEFAULT N'',
    订单数量 int NOT NULL DEFAULT 0,
    单价 decimal(19,4) NOT NULL DEFAULT 0,
    税率 decimal(5,4) NOT NULL DEFAULT 0,
    取价来源 nvarchar(100) NULL,
    已出数量 int NOT NULL DEFAULT 0,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.送气单 (
    送气单编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单据号码 nvarchar(100) NOT NULL DEFAULT N'',
    客户编号 int NOT NULL DEFAULT 0,
    所属网点编号 int NOT NULL DEFAULT 0,
    出库仓库编号 int NOT NULL DEFAULT 0,
    订单编号 int NULL,
    配送明细编号 int NULL,
    任务编号 int NULL,
    收货地址编号 int NULL,
    收货地址 nvarchar(500) NULL,
    业务员编号 int NULL,
    送货日期 datetime2(0) NOT NULL DEFAULT GETDATE(),
    出库时间 datetime2(0) NULL,
    是否月结 bit NOT NULL DEFAULT 0,
    销售数量 int NOT NULL DEFAULT 0,
    销售金额 decimal(19,4) NOT NULL DEFAULT 0,
    优惠金额 decimal(19,4) NOT NULL DEFAULT 0,
    税额 decimal(19,4) NOT NULL DEFAULT 0,
    成本金额 decimal(19,4) NOT NULL DEFAULT 0,
    实收现金 decimal(19,4) NOT NULL DEFAULT 0,
    挂账金额 decimal(19,4) NOT NULL DEFAULT 0,
    回收空瓶数 int NOT NULL DEFAULT 0,
    押金变动 decimal(19,4) NOT NULL DEFAULT 0,
    是否退货单 bit NOT NULL DEFAULT 0,
    原送气单编号 int NULL,
    签收状态 nvarchar(100) NOT NULL DEFAULT N'',
    签收时间 datetime2(0) NULL,
    签收人 nvarchar(100) NULL,
    签收方式 nvarchar(100) NULL,
    签收照片 nvarchar(500) NULL,
    是否已过账 bit NOT NULL DEFAULT 0,
    过账时间 datetime2(0) NULL,
    单据状态 int NOT NULL DEFAULT 0,
    经办人编号 int NULL,
    审核人编号 int NULL,
    审核时间 datetime2(0) NULL,
    凭证编号 int NULL,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.送气单明细 (
    明细编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    送气单编号 int NOT NULL DEFAULT 0,
    行号 int NOT NULL DEFAULT 0,
    商品编号 int NOT NULL DEFAULT 0,
    订单明细编号 int NULL,
    批次编号 int NOT NULL DEFAULT 0,
    钢瓶编号 int NULL,
    数量 int NOT NULL DEFAULT 0,
    单价 decimal(19,4) NOT NULL DEFAULT 0,
    税率 decimal(5,4) NOT NULL DEFAULT 0,
    成本单价 decimal(19,4) NOT NULL DEFAULT 0,
    取价来源 nvarchar(100) NULL,
    回收空瓶数 int NOT NULL DEFAULT 0,
    备注 nvarchar(500) NULL,
    行金额 AS CAST(数量 * 单价 AS decimal(19,4))
);
GO
CREATE TABLE dbo.销售退货单 (
    退货单编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单据号码 nvarchar(100) NOT NULL DEFAULT N'',
    客户编号 int NOT NULL DEFAULT 0,
    原送气单编号 int NULL,
    入库仓库编号 int NOT NULL DEFAULT 0,
    退货日期 datetime2(0) NOT NULL DEFAULT GETDATE(),
    退货原因 nvarchar(500) NOT NULL DEFAULT N'',
    退货原因说明 nvarchar(500) NULL,
    处理方式 nvarchar(100) NOT NULL DEFAULT N'',
    退货数量 int NOT NULL DEFAULT 0,
    退货金额 decimal(19,4) NOT NULL DEFAULT 0,
    退款金额 decimal(19,4) NOT NULL DEFAULT 0,
    冲减应收金额 decimal(19,4) NOT NULL DEFAULT 0,
    回收空瓶数 int NOT NULL DEFAULT 0,
    是否已过账 bit NOT NULL DEFAULT 0,
    单据状态 int NOT NULL DEFAULT 0,
    经办人编号 int NULL,
    审核人编号 int NULL,
    审核时间 datetime2(0) NULL,
    凭证编号 int NULL,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.销售退货单明细 (
    明细编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    退货单编号 int NOT NULL DEFAULT 0,
    行号 int NOT NULL DEFAULT 0,
    商品编号 int NOT NULL DEFAULT 0,
    批次编号 int NOT NULL DEFAULT 0,
    钢瓶编号 int NULL,
    退货数量 int NOT NULL DEFAULT 0,
    单价 decimal(19,4) NOT NULL DEFAULT 0,
    成本单价 decimal(19,4) NOT NULL DEFAULT 0,
    回库状态 nvarchar(100) NOT NULL DEFAULT N'',
    权属代码 nvarchar(100) NOT NULL DEFAULT N'',
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.采购订单 (
    订单编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单据号码 nvarchar(100) NOT NULL DEFAULT N'',
    供应商编号 int NOT NULL DEFAULT 0,
    采购网点编号 int NOT NULL DEFAULT 0,
    收货仓库编号 int NOT NULL DEFAULT 0,
    来源申请单编号 int NULL,
    订单日期 datetime2(0) NOT NULL DEFAULT GETDATE(),
    预计到货日期 datetime2(0) NULL,
    付款方式 nvarchar(100) NULL,
    结算方式 nvarchar(100) NULL,
    结算天数 int NULL,
    币种 nvarchar(100) NOT NULL DEFAULT N'',
    含税 bit NOT NULL DEFAULT 0,
    合同编号 nvarchar(100) NULL,
    制单人编号 int NULL,
    审核人编号 int NULL,
    审核时间 datetime2(0) NULL,
    单据状态 int NOT NULL DEFAULT 0,
    订单数量 int NOT NULL DEFAULT 0,
    订单金额 decimal(19,4) NOT NULL DEFAULT 0,
    已到货数量 int NOT NULL DEFAULT 0,
    已入库数量 int NOT NULL DEFAULT 0,
    已入库金额 decimal(19,4) NOT NULL DEFAULT 0,
    完成时间 datetime2(0) NULL,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.采购订单明细 (
    明细编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    订单编号 int NOT NULL DEFAULT 0,
    行号 int NOT NULL DEFAULT 0,
    商品编号 int NOT NULL DEFAULT 0,
    计量单位 nvarchar(100) NOT NULL DEFAULT N'',
    订单数量 int NOT NULL DEFAULT 0,
    含税单价 decimal(19,4) NOT NULL DEFAULT 0,
    税率 decimal(5,4) NOT NULL DEFAULT 0,
    不含税单价 decimal(19,4) NOT NULL DEFAULT 0,
    已到货数量 int NOT NULL DEFAULT 0,
    已入库数量 int NOT NULL DEFAULT 0,
    交期 datetime2(0) NULL,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.到货单 (
    到货单编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单据号码 nvarchar(100) NOT NULL DEFAULT N'',
    订单编号 int NULL,
    到货通知编号 int NULL,
    供应商编号 int NOT NULL DEFAULT 0,
    收货仓库编号 int NOT NULL DEFAULT 0,
    到货日期 datetime2(0) NOT NULL DEFAULT GETDATE(),
    到货车次 nvarchar(100) NULL,
    车牌 nvarchar(100) NULL,
    司机姓名 nvarchar(100) NULL,
    过磅单号 nvarchar(100) NULL,
    毛重公斤 decimal(18,3) NULL,
    皮重公斤 decimal(18,3) NULL,
    实收数量 int NOT NULL DEFAULT 0,
    拒收数量 int NOT NULL DEFAULT 0,
    入库数量 int NOT NULL DEFAULT 0,
    差异原因 nvarchar(500) NULL,
    质检单编号 int NULL,
    入库人编号 int NULL,
    入库时间 datetime2(0) NULL,
    凭证编号 int NULL,
    单据状态 int NOT NULL DEFAULT 0,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.到货单明细 (
    明细编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    到货单编号 int NOT NULL DEFAULT 0,
    行号 int NOT NULL DEFAULT 0,
    订单明细编号 int NULL,
    商品编号 int NOT NULL DEFAULT 0,
    计量单位 nvarchar(100) NOT NULL DEFAULT N'',
    应收数量 int NOT NULL DEFAULT 0,
    实收数量 int NOT NULL DEFAULT 0,
    拒收数量 int NOT NULL DEFAULT 0,
    差异原因 nvarchar(500) NULL,
    含税单价 decimal(19,4) NOT NULL DEFAULT 0,
    税率 decimal(5,4) NOT NULL DEFAULT 0,
    不含税单价 decimal(19,4) NOT NULL DEFAULT 0,
    合格数量 int NOT NULL DEFAULT 0,
    不合格数量 int NOT NULL DEFAULT 0,
    入库数量 int NOT NULL DEFAULT 0,
    备注 nvarchar(500) NULL,
    不含税金额 AS CAST(实收数量 * 不含税单价 AS decimal(19,4)),
    税额 AS CAST(实收数量 * 不含税单价 * 税率 AS decimal(19,4))
);
GO
CREATE TABLE dbo.采购退货单 (
    退货单编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单据号码 nvarchar(100) NOT NULL DEFAULT N'',
    供应商编号 int NOT NULL DEFAULT 0,
    到货单编号 int NULL,
    订单编号 int NULL,
    退货仓库编号 int NOT NULL DEFAULT 0,
    退货日期 datetime2(0) NOT NULL DEFAULT GETDATE(),
    退货原因 nvarchar(500) NOT NULL DEFAULT N'',
    退货原因说明 nvarchar(500) NULL,
    退款方式 nvarchar(100) NOT NULL DEFAULT N'',
    退货数量 int NOT NULL DEFAULT 0,
    退货金额 decimal(19,4) NOT NULL DEFAULT 0,
    经办人编号 int NULL,
    审核人编号 int NULL,
    审核时间 datetime2(0) NULL,
    凭证编号 int NULL,
    单据状态 int NOT NULL DEFAULT 0,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.采购退货单明细 (
    明细编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    退货单编号 int NOT NULL DEFAULT 0,
    行号 int NOT NULL DEFAULT 0,
    到货单明细编号 int NULL,
    商品编号 int NOT NULL DEFAULT 0,
    批次编号 int NOT NULL DEFAULT 0,
    退货数量 int NOT NULL DEFAULT 0,
    含税单价 decimal(19,4) NOT NULL DEFAULT 0,
    不含税单价 decimal(19,4) NOT NULL DEFAULT 0,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.库存盘点单 (
    盘点单编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单据号码 nvarchar(100) NOT NULL DEFAULT N'',
    仓库编号 int NOT NULL DEFAULT 0,
    盘点日期 datetime2(0) NOT NULL DEFAULT GETDATE(),
    盘点范围 nvarchar(500) NOT NULL DEFAULT N'',
    品类编号 int NULL,
    是否盲盘 bit NOT NULL DEFAULT 0,
    单据状态 int NOT NULL DEFAULT 0,
    盘点人编号 int NULL,
    审核人编号 int NULL,
    审核时间 datetime2(0) NULL,
    差异行数 int NOT NULL DEFAULT 0,
    差异数量 int NOT NULL DEFAULT 0,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.库存盘点单明细 (
    明细编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    盘点单编号 int NOT NULL DEFAULT 0,
    行号 int NOT NULL DEFAULT 0,
    商品编号 int NOT NULL DEFAULT 0,
    批次编号 int NOT NULL DEFAULT 0,
    库存状态代码 nvarchar(100) NOT NULL DEFAULT N'',
    权属代码 nvarchar(100) NOT NULL DEFAULT N'',
    账面数量 int NOT NULL DEFAULT 0,
    实盘数量 int NULL,
    成本单价 decimal(19,4) NOT NULL DEFAULT 0,
    差异原因 nvarchar(500) NULL,
    是否已调整 bit NOT NULL DEFAULT 0,
    备注 nvarchar(500) NULL,
    差异数量 AS CAST(实盘数量 - 账面数量 AS int),
    差异金额 AS CAST((实盘数量 - 账面数量) * 成本单价 AS decimal(19,4))
);
GO
CREATE TABLE dbo.库存调拨单 (
    调拨单编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单据号码 nvarchar(100) NOT NULL DEFAULT N'',
    调出仓库编号 int NOT NULL DEFAULT 0,
    调入仓库编号 int NOT NULL DEFAULT 0,
    调拨日期 datetime2(0) NOT NULL DEFAULT GETDATE(),
    调拨类型 nvarchar(100) NOT NULL DEFAULT N'',
    是否跨网点 bit NOT NULL DEFAULT 0,
    是否经过在途 bit NOT NULL DEFAULT 0,
    在途状态 nvarchar(100) NOT NULL DEFAULT N'',
    发出时间 datetime2(0) NULL,
    预计到达时间 datetime2(0) NULL,
    实际到达时间 datetime2(0) NULL,
    关联车辆编号 int NULL,
    单据状态 int NOT NULL DEFAULT 0,
    经办人编号 int NULL,
    审核人编号 int NULL,
    审核时间 datetime2(0) NULL,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.库存调拨单明细 (
    明细编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    调拨单编号 int NOT NULL DEFAULT 0,
    行号 int NOT NULL DEFAULT 0,
    商品编号 int NOT NULL DEFAULT 0,
    批次编号 int NOT NULL DEFAULT 0,
    库存状态代码 nvarchar(100) NOT NULL DEFAULT N'',
    权属代码 nvarchar(100) NOT NULL DEFAULT N'',
    调拨数量 int NOT NULL DEFAULT 0,
    实到数量 int NULL,
    成本单价 decimal(19,4) NOT NULL DEFAULT 0,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.库存调整单 (
    调整单编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单据号码 nvarchar(100) NOT NULL DEFAULT N'',
    仓库编号 int NOT NULL DEFAULT 0,
    调整日期 datetime2(0) NOT NULL DEFAULT GETDATE(),
    调整类型 nvarchar(100) NOT NULL DEFAULT N'',
    来源盘点单编号 int NULL,
    调整原因 nvarchar(500) NULL,
    单据状态 int NOT NULL DEFAULT 0,
    经办人编号 int NULL,
    审核人编号 int NULL,
    审核时间 datetime2(0) NULL,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.库存调整单明细 (
    明细编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    调整单编号 int NOT NULL DEFAULT 0,
    行号 int NOT NULL DEFAULT 0,
    商品编号 int NOT NULL DEFAULT 0,
    批次编号 int NOT NULL DEFAULT 0,
    库存状态代码 nvarchar(100) NOT NULL DEFAULT N'',
    权属代码 nvarchar(100) NOT NULL DEFAULT N'',
    调整数量 int NOT NULL DEFAULT 0,
    成本单价 decimal(19,4) NOT NULL DEFAULT 0,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.装车单 (
    装车单编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单据号码 nvarchar(100) NOT NULL DEFAULT N'',
    计划编号 int NULL,
    任务编号 int NULL,
    装车日期 datetime2(0) NOT NULL DEFAULT GETDATE(),
    车辆编号 int NOT NULL DEFAULT 0,
    车仓仓库编号 int NOT NULL DEFAULT 0,
    调出仓库编号 int NOT NULL DEFAULT 0,
    调拨单编号 int NULL,
    装车瓶数 int NOT NULL DEFAULT 0,
    押瓶数 int NOT NULL DEFAULT 0,
    装车人编号 int NULL,
    装车时间 datetime2(0) NULL,
    是否已过账 bit NOT NULL DEFAULT 0,
    单据状态 int NOT NULL DEFAULT 0,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.装车单明细 (
    明细编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    装车单编号 int NOT NULL DEFAULT 0,
    行号 int NOT NULL DEFAULT 0,
    商品编号 int NOT NULL DEFAULT 0,
    批次编号 int NOT NULL DEFAULT 0,
    库存状态代码 nvarchar(100) NOT NULL DEFAULT N'',
    权属代码 nvarchar(100) NOT NULL DEFAULT N'',
    装车数量 int NOT NULL DEFAULT 0,
    押瓶数量 int NOT NULL DEFAULT 0,
    成本单价 decimal(19,4) NOT NULL DEFAULT 0,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.回场单 (
    回场单编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单据号码 nvarchar(100) NOT NULL DEFAULT N'',
    任务编号 int NULL,
    装车单编号 int NULL,
    回场日期 datetime2(0) NOT NULL DEFAULT GETDATE(),
    车辆编号 int NOT NULL DEFAULT 0,
    车仓仓库编号 int NOT NULL DEFAULT 0,
    调入仓库编号 int NOT NULL DEFAULT 0,
    调拨单编号 int NULL,
    盘点单编号 int NULL,
    车仓余瓶数 int NOT NULL DEFAULT 0,
    回收空瓶数 int NOT NULL DEFAULT 0,
    残气瓶数 int NOT NULL DEFAULT 0,
    差异瓶数 int NOT NULL DEFAULT 0,
    回场人编号 int NULL,
    回场时间 datetime2(0) NULL,
    是否已过账 bit NOT NULL DEFAULT 0,
    单据状态 int NOT NULL DEFAULT 0,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.回场单明细 (
    明细编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    回场单编号 int NOT NULL DEFAULT 0,
    行号 int NOT NULL DEFAULT 0,
    商品编号 int NOT NULL DEFAULT 0,
    批次编号 int NOT NULL DEFAULT 0,
    库存状态代码 nvarchar(100) NOT NULL DEFAULT N'',
    权属代码 nvarchar(100) NOT NULL DEFAULT N'',
    装车数量 int NOT NULL DEFAULT 0,
    送达数量 int NOT NULL DEFAULT 0,
    回收数量 int NOT NULL DEFAULT 0,
    留车数量 int NOT NULL DEFAULT 0,
    成本单价 decimal(19,4) NOT NULL DEFAULT 0,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.收款单 (
    收款单编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单据号码 nvarchar(100) NOT NULL DEFAULT N'',
    客户编号 int NOT NULL DEFAULT 0,
    公司编号 int NOT NULL DEFAULT 0,
    收款日期 datetime2(0) NOT NULL DEFAULT GETDATE(),
    收款方式 nvarchar(100) NOT NULL DEFAULT N'',
    账户编号 int NULL,
    收款金额 decimal(19,4) NOT NULL DEFAULT 0,
    已核销金额 decimal(19,4) NOT NULL DEFAULT 0,
    到账时间 datetime2(0) NULL,
    认领状态 nvarchar(100) NOT NULL DEFAULT N'',
    银行流水编号 int NULL,
    凭证编号 int NULL,
    是否已记账 bit NOT NULL DEFAULT 0,
    单据状态 int NOT NULL DEFAULT 0,
    经办人编号 int NULL,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.收款核销明细 (
    核销编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    收款单编号 int NOT NULL DEFAULT 0,
    应收单编号 int NOT NULL DEFAULT 0,
    行号 int NOT NULL DEFAULT 0,
    核销金额 decimal(19,4) NOT NULL DEFAULT 0,
    核销时间 datetime2(0) NOT NULL DEFAULT GETDATE(),
    核销人编号 int NULL,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.付款单 (
    付款单编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单据号码 nvarchar(100) NOT NULL DEFAULT N'',
    供应商编号 int NOT NULL DEFAULT 0,
    公司编号 int NOT NULL DEFAULT 0,
    付款日期 datetime2(0) NOT NULL DEFAULT GETDATE(),
    付款方式 nvarchar(100) NOT NULL DEFAULT N'',
    账户编号 int NULL,
    付款金额 decimal(19,4) NOT NULL DEFAULT 0,
    已核销金额 decimal(19,4) NOT NULL DEFAULT 0,
    付款时间 datetime2(0) NULL,
    银行流水编号 int NULL,
    凭证编号 int NULL,
    是否已记账 bit NOT NULL DEFAULT 0,
    单据状态 int NOT NULL DEFAULT 0,
    经办人编号 int NULL,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.付款核销明细 (
    核销编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    付款单编号 int NOT NULL DEFAULT 0,
    应付单编号 int NOT NULL DEFAULT 0,
    行号 int NOT NULL DEFAULT 0,
    核销金额 decimal(19,4) NOT NULL DEFAULT 0,
    核销时间 datetime2(0) NOT NULL DEFAULT GETDATE(),
    核销人编号 int NULL,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.费用单 (
    费用单编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单据号码 nvarchar(100) NOT NULL DEFAULT N'',
    公司编号 int NOT NULL DEFAULT 0,
    网点编号 int NULL,
    费用日期 datetime2(0) NOT NULL DEFAULT GETDATE(),
    费用金额 decimal(19,4) NOT NULL DEFAULT 0,
    税额 decimal(19,4) NOT NULL DEFAULT 0,
    付款方式 nvarchar(100) NOT NULL DEFAULT N'',
    账户编号 int NULL,
    供应商编号 int NULL,
    报销人编号 int NULL,
    是否已付 bit NOT NULL DEFAULT 0,
    期间编号 int NULL,
    凭证编号 int NULL,
    是否已记账 bit NOT NULL DEFAULT 0,
    审批状态 int NOT NULL DEFAULT 0,
    审批人编号 int NULL,
    审批时间 datetime2(0) NULL,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.费用单明细 (
    明细编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    费用单编号 int NOT NULL DEFAULT 0,
    行号 int NOT NULL DEFAULT 0,
    费用类型编号 int NOT NULL DEFAULT 0,
    科目编号 int NULL,
    部门编号 int NULL,
    金额 decimal(19,4) NOT NULL DEFAULT 0,
    税额 decimal(19,4) NOT NULL DEFAULT 0,
    发票编号 int NULL,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.库存结存 (
    结存编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    仓库编号 int NOT NULL DEFAULT 0,
    商品编号 int NOT NULL DEFAULT 0,
    批次编号 int NOT NULL DEFAULT 0,
    库存状态代码 nvarchar(100) NOT NULL DEFAULT N'',
    权属代码 nvarchar(100) NOT NULL DEFAULT N'',
    数量 int NOT NULL DEFAULT 0,
    锁定量 int NOT NULL DEFAULT 0,
    成本单价 decimal(19,4) NOT NULL DEFAULT 0,
    成本金额 decimal(19,4) NOT NULL DEFAULT 0,
    最后变动时间 datetime2(0) NULL
);
GO
CREATE TABLE dbo.库存流水 (
    流水编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    发生时间 datetime2(0) NOT NULL DEFAULT GETDATE(),
    业务日期 datetime2(0) NOT NULL DEFAULT GETDATE(),
    业务类型代码 nvarchar(100) NOT NULL DEFAULT N'',
    单据类型代码 nvarchar(100) NOT NULL DEFAULT N'',
    单据编号 int NOT NULL DEFAULT 0,
    单据行号 int NULL,
    仓库编号 int NOT NULL DEFAULT 0,
    仓位编号 int NULL,
    商品编号 int NOT NULL DEFAULT 0,
    批次编号 int NOT NULL DEFAULT 0,
    库存状态代码 nvarchar(100) NOT NULL DEFAULT N'',
    权属代码 nvarchar(100) NOT NULL DEFAULT N'',
    数量 int NOT NULL DEFAULT 0,
    方向 int NOT NULL DEFAULT 0,
    成本单价 decimal(19,4) NOT NULL DEFAULT 0,
    成本金额 decimal(19,4) NOT NULL DEFAULT 0,
    对方仓库编号 int NULL,
    客户编号 int NULL,
    供应商编号 int NULL,
    钢瓶编号 int NULL,
    是否冲销 bit NOT NULL DEFAULT 0,
    冲销流水编号 int NULL,
    经办人编号 int NULL,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.员工兼岗 (
    员工编号 int NOT NULL,
    岗位编号 int NOT NULL,
    生效日期 date NULL,
    失效日期 date NULL,
    PRIMARY KEY (员工编号, 岗位编号)
);
GO
CREATE TABLE dbo.岗位权限 (
    岗位编号 int NOT NULL,
    资源编号 int NOT NULL,
    权限编号 int NOT NULL,
    备注 nvarchar(200) NULL,
    PRIMARY KEY (岗位编号, 资源编号, 权限编号)
);
GO
CREATE TABLE dbo.客户提成标准 (
    标准编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    客户编号 int NULL,
    规格编号 int NULL,
    提成基数 decimal(19,4) NULL,
    生效日期 datetime2(0) NULL,
    失效日期 datetime2(0) NULL
);
GO
CREATE TABLE dbo.操作日志 (
    日志编号 bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    操作时间 datetime2(0) NOT NULL DEFAULT GETDATE(),
    员工编号 int NOT NULL,
    模块 nvarchar(40) NOT NULL,
    功能 nvarchar(80) NOT NULL,
    操作类型 nvarchar(10) NOT NULL,
    资源代码 nvarchar(60) NULL,
    请求地址 nvarchar(500) NULL,
    请求参数 nvarchar(max) NULL,
    响应码 int NULL,
    是否成功 bit NOT NULL DEFAULT 0,
    错误信息 nvarchar(500) NULL,
    耗时毫秒 int NULL,
    客户端 nvarchar(20) NULL,
    客户端IP nvarchar(64) NULL,
    UserAgent nvarchar(400) NULL
);
GO
CREATE TABLE dbo.配送路线 (
    路线编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    路线编码 nvarchar(100) NOT NULL DEFAULT N'',
    路线名称 nvarchar(100) NOT NULL DEFAULT N'',
    所属网点编号 int NULL,
    排序号 int NOT NULL DEFAULT 0,
    是否有效 bit NOT NULL DEFAULT 1,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.配送计划 (
    计划编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单据号码 nvarchar(100) NOT NULL DEFAULT N'',
    计划日期 datetime2(0) NOT NULL DEFAULT GETDATE(),
    所属网点编号 int NOT NULL,
    车辆编号 int NOT NULL,
    出车仓库编号 int NOT NULL,
    车仓仓库编号 int NOT NULL,
    司机编号 int NULL,
    跟车编号 int NULL,
    路线编号 int NULL,
    计划出车时间 datetime2(0) NULL,
    预估客户数 int NOT NULL DEFAULT 0,
    预估瓶数 int NOT NULL DEFAULT 0,
    装车瓶数 int NOT NULL DEFAULT 0,
    配送任务编号 int NULL,
    单据状态 int NOT NULL DEFAULT 0,
    经办人编号 int NULL,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.配送任务 (
    任务编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    单据号码 nvarchar(100) NOT NULL DEFAULT N'',
    计划编号 int NULL,
    任务日期 datetime2(0) NOT NULL DEFAULT GETDATE(),
    所属网点编号 int NOT NULL,
    车辆编号 int NOT NULL,
    司机编号 int NULL,
    跟车编号 int NULL,
    路线编号 int NULL,
    计划客户数 int NOT NULL DEFAULT 0,
    计划瓶数 int NOT NULL DEFAULT 0,
    实际客户数 int NOT NULL DEFAULT 0,
    实际瓶数 int NOT NULL DEFAULT 0,
    出车时间 datetime2(0) NULL,
    回场时间 datetime2(0) NULL,
    单据状态 int NOT NULL DEFAULT 0,
    经办人编号 int NULL,
    备注 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.配送明细 (
    配送明细编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    任务编号 int NOT NULL,
    行号 int NOT NULL,
    客户编号 int NOT NULL,
    订单编号 int NULL,
    收货地址 nvarchar(500) NULL,
    送达顺序 int NOT NULL DEFAULT 0,
    计划瓶数 int NOT NULL DEFAULT 0,
    送达瓶数 int NOT NULL DEFAULT 0,
    回收空瓶数 int NOT NULL DEFAULT 0,
    送达时间 datetime2(0) NULL,
    签收人 nvarchar(100) NULL,
    签收方式 nvarchar(100) NULL,
    送气单编号 int NULL,
    配送状态 nvarchar(20) NOT NULL DEFAULT N'待配送',
    异常说明 nvarchar(500) NULL
);
GO
CREATE TABLE dbo.回场实盘 (
    实盘编号 int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    任务编号 int NOT NULL,
    商品编号 int NOT NULL,
    批次编号 int NOT NULL DEFAULT 0,
    库存状态代码 nvarchar(100) NOT NULL DEFAULT N'',
    实盘数量 int NOT NULL DEFAULT 0
);
GO
