-- 报表视图与操作日志存储过程。SQL Server T-SQL。

CREATE VIEW dbo.vw_客户 AS
SELECT c.*, a.区域名称
  FROM dbo.客户 c
  LEFT JOIN dbo.客户区域 a ON a.区域编号 = c.客户区域编号;
GO
-- 每个客户最后一次已过账送气的日期
CREATE VIEW dbo.vw_客户复购 AS
SELECT 客户编号, MAX(送货日期) AS 最后送气日期
  FROM dbo.送气单
 WHERE 是否已过账 = 1
 GROUP BY 客户编号;
GO
CREATE VIEW dbo.vw_销售明细 AS
SELECT d.送气单编号, s.单据号码, s.送货日期, s.客户编号, c.客户简称, p.商品名称, d.行号,
       d.数量 AS 销售数量, d.行金额 AS 销售金额, s.签收状态
  FROM dbo.送气单明细 d
  JOIN dbo.送气单 s ON s.送气单编号 = d.送气单编号
  LEFT JOIN dbo.客户 c ON c.客户编号 = s.客户编号
  LEFT JOIN dbo.商品 p ON p.商品编号 = d.商品编号;
GO
-- 已过账且有挂账的送气单：挂账金额扣除已核销金额
CREATE VIEW dbo.vw_应收账龄 AS
SELECT s.客户编号, s.送气单编号, s.单据号码, s.送货日期 AS 单据日期,
       s.挂账金额 - ISNULL((SELECT SUM(h.核销金额) FROM dbo.收款核销明细 h
                            WHERE h.应收单编号 = s.送气单编号), 0) AS 未收金额,
       DATEDIFF(day, s.送货日期, GETDATE()) AS 账龄天数
  FROM dbo.送气单 s
 WHERE s.是否已过账 = 1 AND s.挂账金额 <> 0;
GO
-- 计提：已过账送气单明细按事由展开（重瓶送气取数量；空瓶取回收空瓶数，>0 才计），
-- 提成金额 = 数量 × 送货日有效的 客户提成标准.提成基数（按客户与商品）
CREATE VIEW dbo.vw_计提 AS
SELECT s.业务员编号, e.姓名 AS 业务员姓名, dp.部门名称, a.区域名称 AS 工作片区,
       s.送气单编号 AS 单据编号, s.单据号码, c.客户简称, s.送货日期, x.行号,
       x.提成事由, x.数量来源项, x.数量来源原数量, x.数量,
       0 AS 启用瓶提成数量,
       CASE WHEN x.提成事由 = N'重瓶送气' THEN x.数量 ELSE 0 END AS 重瓶送气提成数量,
       CASE WHEN x.提成事由 = N'空瓶' THEN x.数量 ELSE 0 END AS 空瓶提成数量,
       0 AS 大客户提成数量, 0 AS 来料加工提成数量, 0 AS 重车送户提成数量,
       CAST(x.数量 * ISNULL(b.提成基数, 0) AS decimal(19,4)) AS 提成金额,
       CAST(x.数量 * ISNULL(b.提成基数, 0) AS decimal(19,4)) AS 计提金额
  FROM (SELECT 送气单编号, 行号, 商品编号, N'重瓶送气' AS 提成事由, N'数量' AS 数量来源项,
               数量 AS 数量来源原数量, 数量
          FROM dbo.送气单明细
        UNION ALL
        SELECT 送气单编号, 行号, 商品编号, N'空瓶', N'回收空瓶数', 回收空瓶数, 回收空瓶数
          FROM dbo.送气单明细
         WHERE 回收空瓶数 > 0) x
  JOIN dbo.送气单 s ON s.送气单编号 = x.送气单编号
  LEFT JOIN dbo.员工 e ON e.员工编号 = s.业务员编号
  LEFT JOIN dbo.部门 dp ON dp.部门编号 = e.部门编号
  LEFT JOIN dbo.客户 c ON c.客户编号 = s.客户编号
  LEFT JOIN dbo.客户区域 a ON a.区域编号 = c.客户区域编号
  LEFT JOIN dbo.客户提成标准 b ON b.客户编号 = s.客户编号 AND b.规格编号 = x.商品编号
        AND (b.生效日期 IS NULL OR b.生效日期 <= s.送货日期)
        AND (b.失效日期 IS NULL OR b.失效日期 >= s.送货日期)
 WHERE s.是否已过账 = 1;
GO
-- 操作日志（审计过滤器调用）
CREATE PROCEDURE dbo.usp_审计_写操作日志
    @员工编号 int, @模块 nvarchar(40), @功能 nvarchar(80), @操作类型 nvarchar(10),
    @资源代码 nvarchar(60) = NULL, @请求地址 nvarchar(500) = NULL, @请求参数 nvarchar(max) = NULL,
    @响应码 int = NULL, @是否成功 bit = 0, @错误信息 nvarchar(500) = NULL, @耗时毫秒 int = NULL,
    @客户端 nvarchar(20) = NULL, @客户端IP nvarchar(64) = NULL, @UserAgent nvarchar(400) = NULL,
    @日志编号 bigint OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO dbo.操作日志 (员工编号, 模块, 功能, 操作类型, 资源代码, 请求地址, 请求参数,
                             响应码, 是否成功, 错误信息, 耗时毫秒, 客户端, 客户端IP, UserAgent)
    VALUES (@员工编号, @模块, @功能, @操作类型, @资源代码, @请求地址, @请求参数,
            @响应码, @是否成功, @错误信息, @耗时毫秒, @客户端, @客户端IP, @UserAgent);
    SET @日志编号 = SCOPE_IDENTITY();
END
GO
