-- 配送：计划 → 任务 → 装车 → 出车 → 回场（DispatchController 调用）。单据成对落库、原子过账。SQL Server T-SQL。
-- 状态：配送任务.单据状态 0 待装车 / 1 已装车 / 2 已出车 / 3 已回场；配送计划.单据状态 0 待转任务 / 1 已转任务。

-- 调拨单过账：调出仓库扣减、调入仓库增加（按 商品/批次/库存状态/权属 对应结存行，没有的新建），两边各记库存流水。
CREATE PROCEDURE dbo.usp_配送_过账调拨
    @调拨单编号 int, @经办人编号 int = NULL
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @出 int, @入 int, @日期 datetime2(0), @仓 int, @对方 int, @向 int = -1;
    SELECT @出 = 调出仓库编号, @入 = 调入仓库编号, @日期 = 调拨日期
      FROM dbo.库存调拨单 WHERE 调拨单编号 = @调拨单编号;

    -- 先调出（方向 -1），再调入（方向 1）
    WHILE @向 <= 1
    BEGIN
        SELECT @仓 = CASE WHEN @向 < 0 THEN @出 ELSE @入 END, @对方 = CASE WHEN @向 < 0 THEN @入 ELSE @出 END;
        UPDATE dbo.库存结存
           SET 数量 = 数量 + @向 * (SELECT SUM(d.调拨数量) FROM dbo.库存调拨单明细 d
                                    WHERE d.调拨单编号 = @调拨单编号 AND d.商品编号 = 库存结存.商品编号
                                      AND d.批次编号 = 库存结存.批次编号 AND d.库存状态代码 = 库存结存.库存状态代码
                                      AND d.权属代码 = 库存结存.权属代码),
               最后变动时间 = GETDATE()
         WHERE 仓库编号 = @仓
           AND EXISTS (SELECT 1 FROM dbo.库存调拨单明细 d
                        WHERE d.调拨单编号 = @调拨单编号 AND d.商品编号 = 库存结存.商品编号
                          AND d.批次编号 = 库存结存.批次编号 AND d.库存状态代码 = 库存结存.库存状态代码
                          AND d.权属代码 = 库存结存.权属代码);
        INSERT INTO dbo.库存结存 (仓库编号, 商品编号, 批次编号, 库存状态代码, 权属代码, 数量, 成本单价, 成本金额, 最后变动时间)
        SELECT @仓, d.商品编号, d.批次编号, d.库存状态代码, d.权属代码, @向 * SUM(d.调拨数量), MAX(d.成本单价), 0, GETDATE()
          FROM dbo.库存调拨单明细 d
         WHERE d.调拨单编号 = @调拨单编号
           AND NOT EXISTS (SELECT 1 FROM dbo.库存结存 s
                            WHERE s.仓库编号 = @仓 AND s.商品编号 = d.商品编号 AND s.批次编号 = d.批次编号
                              AND s.库存状态代码 = d.库存状态代码 AND s.权属代码 = d.权属代码)
         GROUP BY d.商品编号, d.批次编号, d.库存状态代码, d.权属代码;
        INSERT INTO dbo.库存流水 (发生时间, 业务日期, 业务类型代码, 单据类型代码, 单据编号, 单据行号, 仓库编号,
                                 商品编号, 批次编号, 库存状态代码, 权属代码, 数量, 方向, 成本单价, 成本金额,
                                 对方仓库编号, 经办人编号)
        SELECT GETDATE(), @日期, CASE WHEN @向 < 0 THEN N'调拨出库' ELSE N'调拨入库' END, N'库存调拨单', @调拨单编号,
               d.行号, @仓, d.商品编号, d.批次编号, d.库存状态代码, d.权属代码, d.调拨数量, @向, d.成本单价,
               d.调拨数量 * d.成本单价, @对方, @经办人编号
          FROM dbo.库存调拨单明细 d WHERE d.调拨单编号 = @调拨单编号;
        SET @向 = @向 + 2;
    END
END
GO

-- 待配送订单：已审核、尚未排入配送明细的销售订单，送达日 = 期望送达时间（没有则下单时间）。生成计划与计划转任务共用。
CREATE VIEW dbo.vw_待配送订单 AS
SELECT o.订单编号, o.客户编号, o.所属网点编号, o.收货地址编号, o.订单瓶数,
       ISNULL(o.期望送达时间, o.下单时间) AS 送达时间
  FROM dbo.销售订单 o
 WHERE o.单据状态 = 1
   AND NOT EXISTS (SELECT 1 FROM dbo.配送明细 d WHERE d.订单编号 = o.订单编号);
GO

-- 一、生成配送计划：网点、车辆、出车仓库须存在且有效；预估 = 该网点当日已审核、尚未排入配送明细的销售订单。
CREATE PROCEDURE dbo.usp_配送_生成计划
    @网点编号 int, @车辆编号 int, @出车仓库编号 int, @计划日期 datetime2(0) = NULL,
    @路线编号 int = NULL, @司机编号 int = NULL, @跟车编号 int = NULL, @计划出车时间 datetime2(0) = NULL,
    @经办人编号 int = NULL, @备注 nvarchar(500) = NULL, @计划编号 int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    IF NOT EXISTS (SELECT 1 FROM dbo.经营网点 WHERE 网点编号 = @网点编号 AND 是否有效 = 1)
        THROW 50001, N'经营网点不存在或已停用', 1;
    DECLARE @车仓 int, @默认司机 int, @默认跟车 int;
    SELECT @车仓 = 车仓仓库编号, @默认司机 = 默认司机员工编号, @默认跟车 = 默认跟车员工编号
      FROM dbo.车辆 WHERE 车辆编号 = @车辆编号 AND 是否有效 = 1;
    IF @车仓 IS NULL
        THROW 50002, N'车辆不存在或已停用', 1;
    IF NOT EXISTS (SELECT 1 FROM dbo.仓库 WHERE 仓库编号 = @出车仓库编号 AND 是否有效 = 1)
        THROW 50003, N'出车仓库不存在或已停用', 1;
    SET @计划日期 = CAST(ISNULL(@计划日期, GETDATE()) AS date);

    DECLARE @客户数 int, @瓶数 int;
    SELECT @客户数 = COUNT(DISTINCT o.客户编号), @瓶数 = ISNULL(SUM(o.订单瓶数), 0)
      FROM dbo.vw_待配送订单 o
     WHERE o.所属网点编号 = @网点编号 AND o.送达时间 >= @计划日期 AND o.送达时间 < DATEADD(day, 1, @计划日期);

    BEGIN TRAN;
    DECLARE @前缀 nvarchar(20) = N'PS' + CONVERT(char(8), @计划日期, 112), @序号 int;
    SELECT @序号 = COUNT(1) + 1 FROM dbo.配送计划 WHERE 单据号码 LIKE @前缀 + N'%';
    INSERT INTO dbo.配送计划 (单据号码, 计划日期, 所属网点编号, 车辆编号, 出车仓库编号, 车仓仓库编号,
                             司机编号, 跟车编号, 路线编号, 计划出车时间, 预估客户数, 预估瓶数, 单据状态, 经办人编号, 备注)
    VALUES (@前缀 + RIGHT(N'000' + CAST(@序号 AS nvarchar(10)), 3), @计划日期, @网点编号, @车辆编号, @出车仓库编号, @车仓,
            ISNULL(@司机编号, @默认司机), ISNULL(@跟车编号, @默认跟车), @路线编号, @计划出车时间,
            @客户数, @瓶数, 0, @经办人编号, @备注);
    SET @计划编号 = SCOPE_IDENTITY();
    COMMIT;
END
GO

-- 二、计划转任务：每张待配送订单一行配送明细。
CREATE PROCEDURE dbo.usp_配送_计划转任务
    @计划编号 int, @经办人编号 int = NULL, @任务编号 int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @网点 int, @日期 datetime2(0), @已转 int;
    SELECT @网点 = 所属网点编号, @日期 = 计划日期, @已转 = 配送任务编号
      FROM dbo.配送计划 WHERE 计划编号 = @计划编号;
    IF @网点 IS NULL
        THROW 50011, N'配送计划不存在', 1;
    IF @已转 IS NOT NULL
        THROW 50012, N'该计划已生成配送任务', 1;

    BEGIN TRAN;
    DECLARE @前缀 nvarchar(20) = N'RW' + CONVERT(char(8), @日期, 112), @序号 int;
    SELECT @序号 = COUNT(1) + 1 FROM dbo.配送任务 WHERE 单据号码 LIKE @前缀 + N'%';
    INSERT INTO dbo.配送任务 (单据号码, 计划编号, 任务日期, 所属网点编号, 车辆编号, 司机编号, 跟车编号, 路线编号, 单据状态, 经办人编号)
    SELECT @前缀 + RIGHT(N'000' + CAST(@序号 AS nvarchar(10)), 3), 计划编号, 计划日期, 所属网点编号, 车辆编号,
           司机编号, 跟车编号, 路线编号, 0, @经办人编号
      FROM dbo.配送计划 WHERE 计划编号 = @计划编号;
    SET @任务编号 = SCOPE_IDENTITY();

    INSERT INTO dbo.配送明细 (任务编号, 行号, 客户编号, 订单编号, 收货地址, 送达顺序, 计划瓶数, 配送状态)
    SELECT @任务编号, ROW_NUMBER() OVER (ORDER BY o.订单编号), o.客户编号, o.订单编号, ISNULL(a.地址, c.客户地址),
           ROW_NUMBER() OVER (ORDER BY o.订单编号), o.订单瓶数, N'待配送'
      FROM dbo.vw_待配送订单 o
      LEFT JOIN dbo.客户 c ON c.客户编号 = o.客户编号
      LEFT JOIN dbo.客户收货地址 a ON a.地址编号 = o.收货地址编号
     WHERE o.所属网点编号 = @网点 AND o.送达时间 >= @日期 AND o.送达时间 < DATEADD(day, 1, @日期);

    UPDATE dbo.配送任务
       SET 计划客户数 = (SELECT COUNT(DISTINCT 客户编号) FROM dbo.配送明细 WHERE 任务编号 = @任务编号),
           计划瓶数 = (SELECT ISNULL(SUM(计划瓶数), 0) FROM dbo.配送明细 WHERE 任务编号 = @任务编号)
     WHERE 任务编号 = @任务编号;
    UPDATE dbo.配送计划 SET 配送任务编号 = @任务编号, 单据状态 = 1 WHERE 计划编号 = @计划编号;
    COMMIT;
END
GO

-- 三、装车：订单未出数量按商品汇总，从出车仓库结存按批次先进先出取货；
-- 库存调拨单（出车仓库 → 车仓）与装车单成对写入并过账；任务 → 1。
CREATE PROCEDURE dbo.usp_配送_任务装车
    @任务编号 int, @装车人编号 int = NULL, @装车日期 datetime2(0) = NULL, @装车单编号 int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @状态 int, @计划编号 int, @出车仓库 int, @车仓 int, @车辆 int, @允许负 bit;
    SELECT @状态 = 单据状态 FROM dbo.配送任务 WHERE 任务编号 = @任务编号;
    IF @状态 IS NULL
        THROW 50021, N'配送任务不存在', 1;
    IF @状态 <> 0
        THROW 50022, N'只有待装车的任务才能装车', 1;
    SELECT @计划编号 = 计划编号, @出车仓库 = 出车仓库编号, @车仓 = 车仓仓库编号, @车辆 = 车辆编号
      FROM dbo.配送计划 WHERE 配送任务编号 = @任务编号;
    SELECT @允许负 = 是否允许负库存 FROM dbo.仓库 WHERE 仓库编号 = @出车仓库;
    SET @装车日期 = CAST(ISNULL(@装车日期, GETDATE()) AS date);

    DECLARE @需 TABLE (商品编号 int, 数量 int);
    INSERT INTO @需 (商品编号, 数量)
    SELECT m.商品编号, SUM(m.订单数量 - m.已出数量)
      FROM dbo.销售订单明细 m
      JOIN dbo.配送明细 d ON d.订单编号 = m.订单编号
     WHERE d.任务编号 = @任务编号
     GROUP BY m.商品编号
    HAVING SUM(m.订单数量 - m.已出数量) > 0;

    DECLARE @分配 TABLE (商品编号 int, 批次编号 int, 库存状态代码 nvarchar(100), 权属代码 nvarchar(100),
                         数量 int, 成本单价 decimal(19,4));
    INSERT INTO @分配 (商品编号, 批次编号, 库存状态代码, 权属代码, 数量, 成本单价)
    SELECT 商品编号, 批次编号, 库存状态代码, 权属代码,
           CASE WHEN 累计 <= 需 THEN 数量 ELSE 需 - (累计 - 数量) END, 成本单价
      FROM (SELECT s.商品编号, s.批次编号, s.库存状态代码, s.权属代码, s.数量, s.成本单价, n.数量 AS 需,
                   SUM(s.数量) OVER (PARTITION BY s.商品编号 ORDER BY s.批次编号, s.结存编号
                                     ROWS UNBOUNDED PRECEDING) AS 累计
              FROM dbo.库存结存 s
              JOIN @需 n ON n.商品编号 = s.商品编号
             WHERE s.仓库编号 = @出车仓库 AND s.数量 > 0) x
     WHERE 累计 - 数量 < 需;

    -- 不足部分：仓库允许负库存时记在批次 0 上，否则不能装车
    INSERT INTO @分配 (商品编号, 批次编号, 库存状态代码, 权属代码, 数量, 成本单价)
    SELECT n.商品编号, 0, N'', N'', n.数量 - ISNULL((SELECT SUM(a.数量) FROM @分配 a WHERE a.商品编号 = n.商品编号), 0), 0
      FROM @需 n
     WHERE n.数量 > ISNULL((SELECT SUM(a.数量) FROM @分配 a WHERE a.商品编号 = n.商品编号), 0);
    IF @@ROWCOUNT > 0 AND @允许负 = 0
        THROW 50023, N'出车仓库库存不足，不能装车', 1;

    BEGIN TRAN;
    DECLARE @日期串 nvarchar(8) = CONVERT(char(8), @装车日期, 112), @序号 int, @调拨单编号 int;
    SELECT @序号 = COUNT(1) + 1 FROM dbo.库存调拨单 WHERE 单据号码 LIKE N'DB' + @日期串 + N'%';
    INSERT INTO dbo.库存调拨单 (单据号码, 调出仓库编号, 调入仓库编号, 调拨日期, 调拨类型, 关联车辆编号, 发出时间, 单据状态, 经办人编号)
    VALUES (N'DB' + @日期串 + RIGHT(N'000' + CAST(@序号 AS nvarchar(10)), 3), @出车仓库, @车仓, @装车日期,
            N'装车', @车辆, GETDATE(), 1, @装车人编号);
    SET @调拨单编号 = SCOPE_IDENTITY();
    INSERT INTO dbo.库存调拨单明细 (调拨单编号, 行号, 商品编号, 批次编号, 库存状态代码, 权属代码, 调拨数量, 实到数量, 成本单价)
    SELECT @调拨单编号, ROW_NUMBER() OVER (ORDER BY 商品编号, 批次编号), 商品编号, 批次编号, 库存状态代码, 权属代码,
           数量, 数量, 成本单价
      FROM @分配;
    EXEC dbo.usp_配送_过账调拨 @调拨单编号 = @调拨单编号, @经办人编号 = @装车人编号;

    SELECT @序号 = COUNT(1) + 1 FROM dbo.装车单 WHERE 单据号码 LIKE N'ZC' + @日期串 + N'%';
    INSERT INTO dbo.装车单 (单据号码, 计划编号, 任务编号, 装车日期, 车辆编号, 车仓仓库编号, 调出仓库编号, 调拨单编号,
                           装车瓶数, 装车人编号, 装车时间, 是否已过账, 单据状态)
    VALUES (N'ZC' + @日期串 + RIGHT(N'000' + CAST(@序号 AS nvarchar(10)), 3), @计划编号, @任务编号, @装车日期, @车辆,
            @车仓, @出车仓库, @调拨单编号, (SELECT ISNULL(SUM(数量), 0) FROM @分配), @装车人编号, GETDATE(), 1, 1);
    SET @装车单编号 = SCOPE_IDENTITY();
    INSERT INTO dbo.装车单明细 (装车单编号, 行号, 商品编号, 批次编号, 库存状态代码, 权属代码, 装车数量, 成本单价)
    SELECT @装车单编号, 行号, 商品编号, 批次编号, 库存状态代码, 权属代码, 调拨数量, 成本单价
      FROM dbo.库存调拨单明细 WHERE 调拨单编号 = @调拨单编号;

    UPDATE dbo.配送任务 SET 单据状态 = 1 WHERE 任务编号 = @任务编号;
    UPDATE dbo.配送计划
       SET 装车瓶数 = (SELECT 装车瓶数 FROM dbo.装车单 WHERE 装车单编号 = @装车单编号)
     WHERE 计划编号 = @计划编号;
    COMMIT;
END
GO

-- 四、出车：任务 1 → 2，登记出车时间。
CREATE PROCEDURE dbo.usp_配送_任务出车
    @任务编号 int, @出车时间 datetime2(0) = NULL, @经办人编号 int = NULL
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @状态 int;
    SELECT @状态 = 单据状态 FROM dbo.配送任务 WHERE 任务编号 = @任务编号;
    IF @状态 IS NULL
        THROW 50031, N'配送任务不存在', 1;
    IF @状态 <> 1
        THROW 50032, N'只有已装车的任务才能出车', 1;
    BEGIN TRAN;
    UPDATE dbo.配送任务 SET 单据状态 = 2, 出车时间 = ISNULL(@出车时间, GETDATE()) WHERE 任务编号 = @任务编号;
    COMMIT;
END
GO

-- 五、回场：车仓余货调回出车仓库（库存调拨单 + 过账），写回场单与明细；
-- 回场实盘与车仓账面不符且 @生成差异盘点 不为 0（NULL 视为要）时生成库存盘点单；任务 → 3。
CREATE PROCEDURE dbo.usp_配送_任务回场
    @任务编号 int, @回场时间 datetime2(0) = NULL, @回场人编号 int = NULL, @回场日期 datetime2(0) = NULL,
    @生成差异盘点 bit = NULL, @回场单编号 int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @状态 int, @出车仓库 int, @车仓 int, @车辆 int, @装车单编号 int;
    SELECT @状态 = 单据状态 FROM dbo.配送任务 WHERE 任务编号 = @任务编号;
    IF @状态 IS NULL
        THROW 50041, N'配送任务不存在', 1;
    IF @状态 <> 2
        THROW 50042, N'只有已出车的任务才能回场', 1;
    SELECT @出车仓库 = 出车仓库编号, @车仓 = 车仓仓库编号, @车辆 = 车辆编号
      FROM dbo.配送计划 WHERE 配送任务编号 = @任务编号;
    SELECT @装车单编号 = MAX(装车单编号) FROM dbo.装车单 WHERE 任务编号 = @任务编号;
    SET @回场日期 = CAST(ISNULL(@回场日期, GETDATE()) AS date);
    SET @回场时间 = ISNULL(@回场时间, GETDATE());

    DECLARE @余瓶 int, @空瓶 int, @差异 int, @盘点单编号 int, @调拨单编号 int;
    SELECT @余瓶 = ISNULL(SUM(数量), 0) FROM dbo.库存结存 WHERE 仓库编号 = @车仓 AND 数量 > 0;
    SELECT @空瓶 = ISNULL(SUM(回收空瓶数), 0) FROM dbo.配送明细 WHERE 任务编号 = @任务编号;

    BEGIN TRAN;
    DECLARE @日期串 nvarchar(8) = CONVERT(char(8), @回场日期, 112), @序号 int;

    -- 实盘与车仓账面的差异 → 盘点单（只比较一次，记在表变量里）
    DECLARE @差异行 TABLE (商品编号 int, 批次编号 int, 库存状态代码 nvarchar(100), 权属代码 nvarchar(100),
                           账面数量 int, 实盘数量 int, 成本单价 decimal(19,4));
    IF @生成差异盘点 IS NULL OR @生成差异盘点 <> 0
        INSERT INTO @差异行 (商品编号, 批次编号, 库存状态代码, 权属代码, 账面数量, 实盘数量, 成本单价)
        SELECT r.商品编号, r.批次编号, r.库存状态代码, ISNULL(b.权属代码, N''), ISNULL(b.数量, 0), r.实盘数量,
               ISNULL(b.成本单价, 0)
          FROM dbo.回场实盘 r
          LEFT JOIN (SELECT 商品编号, 批次编号, 库存状态代码, MAX(权属代码) AS 权属代码, SUM(数量) AS 数量,
                            MAX(成本单价) AS 成本单价
                       FROM dbo.库存结存 WHERE 仓库编号 = @车仓
                      GROUP BY 商品编号, 批次编号, 库存状态代码) b
            ON b.商品编号 = r.商品编号 AND b.批次编号 = r.批次编号 AND b.库存状态代码 = r.库存状态代码
         WHERE r.任务编号 = @任务编号 AND r.实盘数量 <> ISNULL(b.数量, 0);
    IF EXISTS (SELECT 1 FROM @差异行)
    BEGIN
        SELECT @差异 = SUM(实盘数量 - 账面数量), @序号 = COUNT(1) FROM @差异行;
        INSERT INTO dbo.库存盘点单 (单据号码, 仓库编号, 盘点日期, 盘点范围, 单据状态, 盘点人编号, 差异行数, 差异数量, 备注)
        SELECT N'PD' + @日期串 + RIGHT(N'000' + CAST(COUNT(1) + 1 AS nvarchar(10)), 3), @车仓, @回场日期, N'回场实盘', 0,
               @回场人编号, @序号, @差异, N'配送回场差异'
          FROM dbo.库存盘点单 WHERE 单据号码 LIKE N'PD' + @日期串 + N'%';
        SET @盘点单编号 = SCOPE_IDENTITY();
        INSERT INTO dbo.库存盘点单明细 (盘点单编号, 行号, 商品编号, 批次编号, 库存状态代码, 权属代码, 账面数量, 实盘数量, 成本单价)
        SELECT @盘点单编号, ROW_NUMBER() OVER (ORDER BY 商品编号, 批次编号), 商品编号, 批次编号, 库存状态代码, 权属代码,
               账面数量, 实盘数量, 成本单价
          FROM @差异行;
    END

    -- 车仓余货调回出车仓库
    SELECT @序号 = COUNT(1) + 1 FROM dbo.库存调拨单 WHERE 单据号码 LIKE N'DB' + @日期串 + N'%';
    INSERT INTO dbo.库存调拨单 (单据号码, 调出仓库编号, 调入仓库编号, 调拨日期, 调拨类型, 关联车辆编号, 发出时间, 单据状态, 经办人编号)
    VALUES (N'DB' + @日期串 + RIGHT(N'000' + CAST(@序号 AS nvarchar(10)), 3), @车仓, @出车仓库, @回场日期,
            N'回场', @车辆, @回场时间, 1, @回场人编号);
    SET @调拨单编号 = SCOPE_IDENTITY();
    INSERT INTO dbo.库存调拨单明细 (调拨单编号, 行号, 商品编号, 批次编号, 库存状态代码, 权属代码, 调拨数量, 实到数量, 成本单价)
    SELECT @调拨单编号, ROW_NUMBER() OVER (ORDER BY 商品编号, 批次编号, 结存编号), 商品编号, 批次编号, 库存状态代码, 权属代码,
           数量, 数量, 成本单价
      FROM dbo.库存结存 WHERE 仓库编号 = @车仓 AND 数量 > 0;

    SELECT @序号 = COUNT(1) + 1 FROM dbo.回场单 WHERE 单据号码 LIKE N'HC' + @日期串 + N'%';
    INSERT INTO dbo.回场单 (单据号码, 任务编号, 装车单编号, 回场日期, 车辆编号, 车仓仓库编号, 调入仓库编号, 调拨单编号,
                           盘点单编号, 车仓余瓶数, 回收空瓶数, 差异瓶数, 回场人编号, 回场时间, 是否已过账, 单据状态)
    VALUES (N'HC' + @日期串 + RIGHT(N'000' + CAST(@序号 AS nvarchar(10)), 3), @任务编号, @装车单编号, @回场日期, @车辆,
            @车仓, @出车仓库, @调拨单编号, @盘点单编号, @余瓶, @空瓶, ISNULL(@差异, 0), @回场人编号, @回场时间, 1, 1);
    SET @回场单编号 = SCOPE_IDENTITY();
    -- 每个装车行：装车、留车（车仓仍有）、送达（装车 − 留车）
    INSERT INTO dbo.回场单明细 (回场单编号, 行号, 商品编号, 批次编号, 库存状态代码, 权属代码,
                               装车数量, 送达数量, 回收数量, 留车数量, 成本单价)
    SELECT @回场单编号, l.行号, l.商品编号, l.批次编号, l.库存状态代码, l.权属代码, l.装车数量,
           l.装车数量 - ISNULL(x.数量, 0), 0, ISNULL(x.数量, 0), l.成本单价
      FROM dbo.装车单明细 l
      LEFT JOIN (SELECT 商品编号, 批次编号, 库存状态代码, 权属代码, SUM(调拨数量) AS 数量
                   FROM dbo.库存调拨单明细 WHERE 调拨单编号 = @调拨单编号
                  GROUP BY 商品编号, 批次编号, 库存状态代码, 权属代码) x
        ON x.商品编号 = l.商品编号 AND x.批次编号 = l.批次编号 AND x.库存状态代码 = l.库存状态代码 AND x.权属代码 = l.权属代码
     WHERE l.装车单编号 = @装车单编号;

    EXEC dbo.usp_配送_过账调拨 @调拨单编号 = @调拨单编号, @经办人编号 = @回场人编号;

    UPDATE dbo.配送任务
       SET 单据状态 = 3, 回场时间 = @回场时间,
           实际客户数 = (SELECT COUNT(DISTINCT 客户编号) FROM dbo.配送明细 WHERE 任务编号 = @任务编号 AND 送达瓶数 > 0),
           实际瓶数 = (SELECT ISNULL(SUM(装车瓶数), 0) FROM dbo.装车单 WHERE 装车单编号 = @装车单编号) - @余瓶
     WHERE 任务编号 = @任务编号;
    COMMIT;
END
GO
