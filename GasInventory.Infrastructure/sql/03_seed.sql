-- 初始数据：权限项、权限资源（对象名 = 控制器、审计过滤器与路由资源表所用的资源编码）、
-- 超级管理员岗位与 admin 员工（无密码：启动时按 sys.初始密码 初始化）、登录参数。

INSERT INTO dbo.权限项 (权限代码, 权限名称, 排序号)
VALUES (N'VIEW', N'查看', 1), (N'ADD', N'新增', 2), (N'EDIT', N'修改', 3), (N'DELETE', N'删除', 4), (N'PRINT', N'打印', 5);

INSERT INTO dbo.权限资源 (资源代码, 资源名称, 模块, 对象名, 排序号, 是否启用)
VALUES (N'Rpt.Dashboard', N'看板', N'Rpt', N'Rpt.Dashboard', 1, 1),
       (N'Rpt.Report', N'报表中心', N'Rpt', N'Rpt.Report', 2, 1),
       (N'Rpt.Commission', N'计提汇总', N'Rpt', N'Rpt.Commission', 3, 1),
       (N'Sale.Delivery', N'送气单', N'Sale', N'Sale.Delivery', 4, 1),
       (N'Sale.Statement', N'客户对账单', N'Sale', N'Sale.Statement', 5, 1),
       (N'Dist.Task', N'配送任务', N'Dist', N'Dist.Task', 6, 1),
       (N'Pur.Order', N'采购与供气商对账', N'Pur', N'Pur.Order', 7, 1),
       (N'Pur.Receipt', N'到货', N'Pur', N'Pur.Receipt', 8, 1),
       (N'Inv.Stock', N'库存', N'Inv', N'Inv.Stock', 9, 1),
       (N'Inv.Ledger', N'库存台账', N'Inv', N'Inv.Ledger', 10, 1),
       (N'Inv.Transfer', N'库存调拨', N'Inv', N'Inv.Transfer', 11, 1),
       (N'Inv.Stocktake', N'盘点差异', N'Inv', N'Inv.Stocktake', 12, 1),
       (N'Md.Customer', N'客户', N'Md', N'Md.Customer', 13, 1),
       (N'Cyl.Archive', N'钢瓶档案', N'Cyl', N'Cyl.Archive', 14, 1),
       (N'Fin.Receivable', N'应收', N'Fin', N'Fin.Receivable', 15, 1),
       (N'Fin.Payable', N'应付', N'Fin', N'Fin.Payable', 16, 1),
       (N'Fin.Voucher', N'凭证', N'Fin', N'Fin.Voucher', 17, 1),
       (N'Fin.Period', N'会计期间', N'Fin', N'Fin.Period', 18, 1),
       (N'Hr.Commission', N'提成', N'Hr', N'Hr.Commission', 19, 1),
       (N'Hr.Payroll', N'工资', N'Hr', N'Hr.Payroll', 20, 1),
       (N'Org.Dict', N'档案字典', N'Org', N'Org.Dict', 21, 1),
       (N'Org.Param', N'系统参数', N'Org', N'Org.Param', 22, 1),
       (N'Sys.User', N'用户与权限', N'Sys', N'Sys.User', 23, 1),
       (N'Sys.Log', N'登录日志', N'Sys', N'Sys.Log', 24, 1),
       (N'Sys.Audit', N'操作日志', N'Sys', N'Sys.Audit', 25, 1);

INSERT INTO dbo.岗位 (岗位代码, 岗位名称, 岗位描述, 是否超级管理员, 状态, 排序号)
VALUES (N'ADMIN', N'超级管理员', N'拥有全部权限', 1, 1, 1);

INSERT INTO dbo.员工 (工号, 姓名, 主岗位编号, 用工性质, 是否在职)
SELECT N'admin', N'系统管理员', 岗位编号, N'全职', 1 FROM dbo.岗位 WHERE 岗位代码 = N'ADMIN';

INSERT INTO dbo.系统参数 (参数名, 参数值, 默认值, 值类型, 参数分组, 参数说明, 生效范围, 是否敏感, 是否可维护)
VALUES (N'sys.登录失败锁定次数', N'5', N'5', N'int', N'登录', N'连续登录失败达此次数即锁定', N'全局', 0, 1),
       (N'sys.登录锁定分钟', N'30', N'30', N'int', N'登录', N'锁定时长（分钟）', N'全局', 0, 1),
       (N'sys.初始密码', N'123456', N'123456', N'string', N'登录', N'新员工与重置后的初始密码', N'全局', 1, 1);
GO
