/*
 * Builds a server-side report that summarises completed POS food sales per shop and food, with
 * ordered, cancelled, free, discount and average-price figures. Initialize sets the report
 * properties and reserves a temporary table name. When data is requested,
 * BuilderReportSqlAndTempTable stores the custom-filter condition, and SetRptData then runs one
 * SQL batch built by GetRptDataSql. That batch aggregates bill food rows into the temporary table,
 * copies them with computed averages and a ROW_NUMBER key into the platform's result table, and
 * drops the temporary table. GetWhere turns the custom filter panel into range conditions.
 * getAdvancedWhere either maps the scheme filter string onto SQL aliases or, on drill-down from
 * the set-meal summary, narrows the rows to that meal's component foods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.App;


namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// Inherits tmpRptTbl, KSQL_SEQ, SetDecimalControl, BuildRptTitle, GetDataByKey and DropTmpTbl
    /// from FoodSalesSummaryRptCommon, so these share state with the base class rather than with
    /// fields declared here.
    /// </summary>
    [Description("食品销售汇总报表服务端插件")]
    public class FoodSalesSummaryRpt : FoodSalesSummaryRptCommon
    {

        protected RptEnums.Enu_SummaryBasis_GrossProfit summaryBasis;
        private string orderBy;
        /// <summary>
        /// GetRptDataSql rebuilds this on every call. It always starts with FSUMSORT, and any user
        /// sort columns are appended after it.
        /// </summary>
        private string sumOrderby = string.Empty;//汇总排序字段       
        private List<SqlObject> lstSql2 = new List<SqlObject>();
        private List<SqlObject> lstSql = new List<SqlObject>();
        private StringBuilder tempSql = new StringBuilder();
        private StringBuilder sbSql = new StringBuilder();
        IDBService service = ServiceHelper.GetService<IDBService>();//获取数据库服务 
        private List<String> lstFilter = new List<string>();
        Dictionary<String, String> dctFilter = new Dictionary<string, string>();

        //报表初始化,金额与数量精度设置,临时表创建
        public override void Initialize()
        {
            base.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            // Names the report opened when a user drills into a summary row.
            base.ReportProperty.DetailReportId = "DE_DA_FoodSalesDetailRpt";
            base.ReportProperty.DetailReportType = ReportType.REPORT_NORMAL;
            base.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("食品销售汇总报表", "016003000000305", Kingdee.BOS.Resource.SubSystemType.POS), base.Context.UserLocale.LCID);
            base.ReportProperty.SimpleAllCols = false;
            //支持汇总行
            base.ReportProperty.IsGroupSummary = true;

            //金额及数量精度设置
            SetDecimalControl();
            // Must run before any data request, because GetRptDataSql writes SELECT ... INTO the
            // table name reserved here.
            CreateDataTable();
            //执行父方法
            base.Initialize();
        }


        /// <summary>
        /// 报表体附加标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Title construction is left entirely to the base class helper.
            return BuildRptTitle(filter);
        }
        // 报表头分组表头
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return this.BuildRptHeader(filter);
        }
        /// <summary>
        /// The quick-filter string is set from GetWhere before the SQL runs. The same GetWhere text
        /// is also embedded directly in the generated WHERE clause.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            //将重构方法中的表达式增加到当前的筛选条件当中（过滤报表的最后执行sql）          
            filter.FilterParameter.QuickFilterString = GetWhere(filter);
            //拼接SQL
            SetRptData(tableName, filter);

        }

        public override void CloseReport()
        {
            base.CloseReport();
        }


        public override void CloseReportInstance()
        {
            // Drops the temporary table through the base class before base cleanup. This is a
            // second drop point, besides the conditional DROP at the end of the SQL batch.
            DropTmpTbl();
            base.CloseReportInstance();
        }

        /// <summary>
        /// 构造报表头
        /// </summary>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            // Header keys are the column aliases selected into the result table by GetRptDataSql.
            // Numeric columns are declared as SQL decimal so the grid treats them as numbers.
            ReportHeader header = new ReportHeader();
            header.AddChild("FORGNAME", new LocaleValue(ResManager.LoadKDString("组织", "016003000000029", Kingdee.BOS.Resource.SubSystemType.POS), base.Context.UserLocale.LCID));
            header.AddChild("FFoodNumber", new LocaleValue(ResManager.LoadKDString("食品编码", "016003000000066", Kingdee.BOS.Resource.SubSystemType.POS)));
            header.AddChild("FFoodName", new LocaleValue(ResManager.LoadKDString("食品名称", "016003000000067", Kingdee.BOS.Resource.SubSystemType.POS)));
            header.AddChild("FUnit", new LocaleValue(ResManager.LoadKDString("食品单位", "016003000000067", Kingdee.BOS.Resource.SubSystemType.POS)));
            header.AddChild("FFoodDept", new LocaleValue(ResManager.LoadKDString("食品部门", "016003000000306", Kingdee.BOS.Resource.SubSystemType.POS)));
            header.AddChild("FFoodKind", new LocaleValue(ResManager.LoadKDString("食品大类", "016003000000307", Kingdee.BOS.Resource.SubSystemType.POS)));
            header.AddChild("FFoodSubKindName", new LocaleValue(ResManager.LoadKDString("食品小类", "016003000000308", Kingdee.BOS.Resource.SubSystemType.POS)));
            header.AddChild("FFoodType", new LocaleValue(ResManager.LoadKDString("食品类型", "016003000000308", Kingdee.BOS.Resource.SubSystemType.POS)));
            header.AddChild("FAvgPrice", new LocaleValue(ResManager.LoadKDString("食品销售均价", "016003000000309", Kingdee.BOS.Resource.SubSystemType.POS)), SqlStorageType.Sqldecimal, true);
            header.AddChild("FNetAvgPrice", new LocaleValue(ResManager.LoadKDString("折后食品均价", "016003000000309", Kingdee.BOS.Resource.SubSystemType.POS)), SqlStorageType.Sqldecimal, true);
            header.AddChild("FQty", new LocaleValue(ResManager.LoadKDString("下单数量", "016003000000070", Kingdee.BOS.Resource.SubSystemType.POS)), SqlStorageType.Sqldecimal, true);
            header.AddChild("FCancelQty", new LocaleValue(ResManager.LoadKDString("取消数量", "016003000000072", Kingdee.BOS.Resource.SubSystemType.POS)), SqlStorageType.Sqldecimal, true);
            header.AddChild("FSalesQty", new LocaleValue(ResManager.LoadKDString("销售数量", "016003000000312", Kingdee.BOS.Resource.SubSystemType.POS)), SqlStorageType.Sqldecimal, true);
            header.AddChild("FNetSalesQty", new LocaleValue(ResManager.LoadKDString("净售数量", "016003000000315", Kingdee.BOS.Resource.SubSystemType.POS)), SqlStorageType.Sqldecimal, true);
            header.AddChild("FAmt", new LocaleValue(ResManager.LoadKDString("下单金额", "016003000000310", Kingdee.BOS.Resource.SubSystemType.POS)), SqlStorageType.Sqldecimal, true);
            header.AddChild("FCancelAmt", new LocaleValue(ResManager.LoadKDString("取消金额", "016003000000311", Kingdee.BOS.Resource.SubSystemType.POS)), SqlStorageType.Sqldecimal, true);
            header.AddChild("FSalesAmt", new LocaleValue(ResManager.LoadKDString("销售金额", "016003000000073", Kingdee.BOS.Resource.SubSystemType.POS)), SqlStorageType.Sqldecimal, true);
            header.AddChild("FNetSalesAmt", new LocaleValue(ResManager.LoadKDString("净售金额", "016003000000316", Kingdee.BOS.Resource.SubSystemType.POS)), SqlStorageType.Sqldecimal, true);
            header.AddChild("FSchemeDeductedAmt", new LocaleValue(ResManager.LoadKDString("优惠金额", "016003000000314", Kingdee.BOS.Resource.SubSystemType.POS)), SqlStorageType.Sqldecimal, true);
            header.AddChild("FFreeQty", new LocaleValue(ResManager.LoadKDString("赠送数量", "016003000000071", Kingdee.BOS.Resource.SubSystemType.POS)), SqlStorageType.Sqldecimal, true);
            header.AddChild("FFreeAmt", new LocaleValue(ResManager.LoadKDString("赠送金额", "016003000000313", Kingdee.BOS.Resource.SubSystemType.POS)), SqlStorageType.Sqldecimal, true);
            header.AddChild("FDiscAmt", new LocaleValue("折扣金额"), SqlStorageType.Sqldecimal, true);
            header.AddChild("FAfterDiscAmt", new LocaleValue("折后金额"), SqlStorageType.Sqldecimal, true);
            return header;
        }




        /// <summary>
        /// 按传入查询条件拼写SQL
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        private void SetRptData(string tableName, IRptParams filter)
        {
            // The whole script is sent as a single SqlObject with an empty parameter list, because
            // every value is already inlined into the text.
            List<SqlObject> tmpLst = new List<SqlObject>();

            //sql组合语句
            var sqlBatch = new StringBuilder();



            sqlBatch.AppendLine(GetRptDataSql(tableName, filter));

            tmpLst.Add(new SqlObject(sqlBatch.ToString(), new List<SqlParam>()));
            // The statements run in sequence: fill the temporary table, copy into tableName, then
            // drop the temporary table. Reordering them would drop the source before the copy.
            DBUtils.ExecuteBatch(this.Context, tmpLst);


        }

        /// <summary>
        /// 创建临时表
        /// </summary>
        protected void CreateDataTable()
        {
            // Only a name is reserved here. The table itself comes into existence through SELECT
            // ... INTO in GetRptDataSql.
            IDBService service = ServiceHelper.GetService<IDBService>();
            this.tmpRptTbl = service.CreateTemporaryTableName(Context);
        }

        /// <summary>
        /// Returns a three-step script: a grouped aggregate into tmpRptTbl, a projection with
        /// averages and a row number into tableName, and a conditional drop of tmpRptTbl.
        /// </summary>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            StringBuilder innerSql = new StringBuilder();

            // The organization shown is the bill's shop, with its name localized through orgl.
            innerSql.AppendLine(" SELECT b.FShopID as FOrgID , orgl.FNAME  AS  FOrgName ,--组织名称    ");

            innerSql.AppendLine(" bf.FoodID AS FFoodID,--食品ID");


            innerSql.AppendLine(" bf.foodno AS FFoodNumber,--食品编号");


            innerSql.AppendLine(" bf.foodname AS  FFoodName,--食品名称");

            innerSql.AppendLine(" dl.FNAME  AS FFoodDept,-- 食品部门");

            innerSql.AppendLine(" fkl.FNAME AS FFoodKind,--  食品类别");


            innerSql.AppendLine(" G.FFoodSubKindName AS FFoodSubKindName,G.FUnit,--食品组别");

            // FoodType codes 1, 3 and 4 map to fixed labels. Any other code, or a food with no G
            // row, yields NULL.
            innerSql.AppendLine(" (case when  G.FoodType=1 then '普通食品' when  G.FoodType=3 then '套餐' when  G.FoodType=4 then '拼盘' end) AS FFOODTYPE,--食品类型");

            // Worked case: a row with qty 3 and TotalAmt 30 plus a row with qty 0, CancelQty 1 and
            // TotalAmt 10 give FQty 3, FAmt 30, FCancelQty 1 and FCancelAmt 10.
            innerSql.AppendLine(" SUM(Case When bf.qty > 0 Then bf.qty Else 0 End) AS FQty,--下单数量");

            innerSql.AppendLine(" SUM(Case When bf.qty > 0 Then bf.TotalAmt Else 0 End) AS FAmt, --下单总额");

            innerSql.AppendLine(" SUM(Case When bf.CancelQty > 0 Then bf.CancelQty Else 0 End) AS FCancelQty, --取消数量");


            // ABS makes the cancelled amount display as a positive figure whatever the sign stored
            // in TotalAmt.
            innerSql.AppendLine(" SUM(ABS(Case When bf.CancelQty > 0 Then bf.TotalAmt Else 0 End)) AS FCancelAmt,--取消金额");

            // Each row counts its qty plus CancelQty only when that sum is positive. In the
            // example above, 3 + 1 gives FSalesQty 4.
            innerSql.AppendLine(" SUM(Case When (bf.qty+bf.CancelQty) > 0 Then (bf.qty+bf.CancelQty) Else 0 End) AS FSalesQty,--销售数量");

            // Adds the raw TotalAmt of cancel rows, without ABS, to the ordered amount. In the
            // example above this gives 30 + 10 = 40.
            innerSql.AppendLine(" SUM(Case When bf.qty > 0 Then bf.TotalAmt Else 0 End)+SUM(Case When bf.CancelQty > 0 Then bf.TotalAmt Else 0 End) AS FSalesAmt,--销售总额");


            innerSql.AppendLine(" SUM(Case When bf.FreeQty > 0 Then bf.FreeQty Else 0 End) AS FFreeQty,--招待数量");

            innerSql.AppendLine(" SUM(ABS(Case When bf.FreeQty > 0 Then bf.TotalAmt Else 0 End)) AS FFreeAmt,--招待金额");

            // Combines the scheme deduction, with NULL treated as 0, with the absolute amount of
            // free rows into one discount figure.
            innerSql.AppendLine(" SUM(ISNULL(bf.FSCHEMEDEDUCTEDAMT,0))+SUM(ABS(Case When bf.FreeQty > 0 Then bf.TotalAmt Else 0 End)) AS FSCHEMEDEDUCTEDAMT,--优惠金额");


            // Unlike the other quantities, this sums qty, CancelQty and FreeQty on every row with
            // no positivity test.
            innerSql.AppendLine(" SUM(bf.qty+bf.CancelQty+bf.FreeQty) AS FNetSalesQty,--净售数量");

            innerSql.AppendLine(" SUM(Case When bf.qty > 0 Then bf.TotalAmt Else 0 End)+SUM(Case When bf.CancelQty > 0 Then bf.TotalAmt Else 0 End)");

            innerSql.AppendLine("+SUM(Case When bf.FreeQty > 0 Then bf.TotalAmt Else 0 End)");
            // Net amount is ordered + cancel-row + free-row TotalAmt, minus the scheme deduction
            // on rows with positive qty only.
            innerSql.AppendLine("-SUM(case when bf.qty > 0 then ISNULL(bf.FSCHEMEDEDUCTEDAMT,0) else 0 end) AS  FNetSalesAmt,--净售金额");

            innerSql.AppendLine(" SUM(Case When bf.qty > 0 Then bf.TotalAmt Else 0 End)+SUM(Case When bf.CancelQty > 0 Then bf.TotalAmt Else 0 End)");
            innerSql.AppendLine("+SUM(Case When bf.FreeQty > 0 Then bf.TotalAmt Else 0 End)-SUM(ISNULL(bf.FSCHEMEDEDUCTEDAMT,0))");
            // Starts from the same three amount sums, subtracts all scheme deductions, and then
            // subtracts food and feel discounts on rows where qty + CancelQty is positive.
            innerSql.AppendLine("-SUM(case when bf.qty+bf.cancelqty > 0 then ISNULL(bf.FFoodDiscAmt,0)+ISNULL(bff.FFeelDiscAmt,0) else 0 end) AS FDiscAmt,--折扣金额");

            // Holds only the food plus feel discount sum on rows where qty + cancelQty is
            // positive, with NULLs treated as 0.
            innerSql.AppendLine(" SUM(case when bf.qty+bf.cancelQty > 0 then isnull(bff.FFeelDiscAmt,0)+isnull(bf.FFoodDiscAmt,0) else 0 end) AS FAfterDiscAmt,--折后金额");

            // Precision columns are fixed at 2 for every row. FSUMSORT is constant 0 so that it
            // can lead the ROW_NUMBER ordering.
            innerSql.AppendLine("  2 AS FPriceDecimal, ");
            innerSql.AppendLine("  2 AS FAmountDecimal, ");
            innerSql.AppendLine("  2 AS FQtyDecimal, ");
            innerSql.AppendLine("  0 AS FSUMSORT");

            //临时表表名
            innerSql.AppendLine(string.Format("INTO {0}", tmpRptTbl));

            innerSql.AppendLine(" FROM  POS_BillFood bf ");

            // Every join to bill data pairs the shop id as well as the bill id, since ids are
            // matched within a shop.
            innerSql.AppendLine(" INNER JOIN POS_Bill b ON  bf.fshopid = b.fshopid and  bf.BillID = b.BillID    ");

            innerSql.AppendLine(" INNER JOIN POS_BillState bs ON  b.fshopid = bs.fshopid and  b.BillStateID = bs.BillStateID ");


            // Feel discounts are pre-summed per order and shop, so a food row with several feel
            // records still joins exactly once and its amounts are not multiplied.
            innerSql.AppendLine(" LEFT JOIN (SELECT ORDERID,FSHOPID,SUM(FFeelDiscAmt) AS FFeelDiscAmt FROM POS_BillFoodFeel GROUP BY ORDERID,FSHOPID) bff ON bff.OrderID = bf.OrderID  and bf.FShopID = bff.FShopID ");


            innerSql.AppendLine(" LEFT JOIN T_ORG_Organizations ORG ON ORG.FORGID = B.FSHOPID");

            innerSql.AppendLine(string.Format(" LEFT JOIN T_ORG_ORGANIZATIONS_L orgl ON orgl.FORGID =b.FShopID and orgl.FLocaleID={0} ", base.Context.UserLocale.LCID.ToString()));
            // Matches the shop period whose begin and end times, shifted onto the day of
            // bs.DoneTime, bracket it. For example, a bill finished at 12:30 falls in a period
            // running 11:00 to 14:00 on any day. T is used only by the period filter.
            innerSql.AppendLine(" LEFT JOIN POS_ShopPeriod T ON bs.DoneTime BETWEEN dateadd(d,Datediff(d,T.BeginTime,bs.DoneTime),T.BeginTime) AND dateadd(y,Datediff(d,T.BeginTime,bs.DoneTime),T.endtime) AND bs.FShopID=T.FUseOrgId");
            innerSql.AppendLine(" LEFT JOIN POS_FoodKind fk ON bf.KindNo = fk.FNUMBER  AND bf.FShopID = fk.FUSEORGID   ");


            innerSql.AppendLine(string.Format("LEFT JOIN POS_FOODKIND_L fkl ON fkl.FID =fk.FID and fkl.FLocaleID = {0} ", base.Context.UserLocale.LCID.ToString()));




            // Rooms and floors are joined so that the room, floor and name filters in GetWhere and
            // getAdvancedWhere can reference Rm, f, fl and Rml.
            innerSql.AppendLine(" LEFT JOIN POS_Rooms Rm ON b.RoomNO = Rm.FNUMBER  and b.fshopid = rm.FUSEORGID ");

            innerSql.AppendLine(string.Format("LEFT JOIN POS_Rooms_L Rml ON Rml.FID = Rm.FID and Rml.FLocaleID={0} ", base.Context.UserLocale.LCID.ToString()));

            innerSql.AppendLine(" LEFT JOIN POS_Floor f ON f.FID = Rm.FFloorInfo and f.FUseOrgID = rm.FUseOrgID ");

            innerSql.AppendLine(string.Format("LEFT JOIN POS_Floor_L fl ON fl.FID = f.FID and fl.FLocaleID={0} ", base.Context.UserLocale.LCID.ToString()));

            // G supplies food type, unit and group for each food, using a fixed locale id rather
            // than the user's LCID. A food linked to more than one group produces one G row per
            // group, and the GROUP BY keeps those as separate lines.
            innerSql.AppendLine(" LEFT JOIN (SELECT PF.FOODID,PF.FOODTYPE,bul.FNAME as FUnit,fdg.FNUMBER FFoodSubKindNo,fdgl.FNAME FFoodSubKindName from POS_FoodDef PF left join POS_FOODGROUPFOOD fdgf  ");
            innerSql.AppendLine("  on PF.FOODID = fdgf.FOODID left join POS_FOODGROUP fdg on fdgf.fid = fdg.FID LEFT JOIN POS_FOODGROUP_L fdgl on fdg.FID=fdgl.FID AND fdgl.FLOCALEID=2052  left join T_BD_UNIT_L bul on bul.FUNITID=pf.FUnit  and bul.FLOCALEID=2052) G ON bf.FOODID=G.FOODID    ");


            // The department comes from the food kind, so GetWhere's d.FNumber range filters by
            // the kind's department.
            innerSql.AppendLine(" LEFT JOIN T_BD_DEPARTMENT  d ON d.FDEPTID = fk.DEPTID  and d.FUSEORGID =fk.FUSEORGID ");


            innerSql.AppendLine(string.Format("LEFT JOIN T_BD_DEPARTMENT_L dl ON dl.FDEPTID = fk.DeptID and dl.FLocaleID={0}   ", base.Context.UserLocale.LCID.ToString()));


            //单据状态为已完成单据 
            innerSql.AppendLine(" WHERE (b.IsRevoked = 0) and (bs.BillState = 49) ");

            //过滤条件
            innerSql.AppendLine(string.Format(" {0} {1}", GetWhere(filter), getAdvancedWhere(filter)));


            //分类汇总粒度
            innerSql.AppendLine(" GROUP BY b.FShopID ,orgl.FNAME,fkl.FNAME,G.FFoodSubKindName,dl.FNAME,bf.FoodID,bf.foodno,bf.foodname,G.FoodType,G.FUnit ");
            sumOrderby = " FSUMSORT";
            //需要动态排序的字段
            if (filter.FilterParameter.SortString.Length > 0)
            {
                sumOrderby = sumOrderby + "," + filter.FilterParameter.SortString;
            }
            // With a sort string of "FQty DESC", this becomes "ROW_NUMBER() OVER(ORDER BY
            // FSUMSORT,FQty DESC ) FIDENTITYID", which numbers the result rows in display order.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);//用于指定字段排序
            //组合成放KSQL的SQL语句，用于动态排序字段刷新
            innerSql.AppendLine(
                "  SELECT FOrgID,FOrgName,FFoodDept,FFoodKind,FFoodSubKindName,FFoodID,FFoodNumber,FFoodName,FFoodType, FUnit,ROUND((CASE WHEN FSalesQty = 0 THEN 0 ELSE (FSalesAmt/FSalesQty) END),2) AS FAvgPrice,FQty,FAmt,FCancelQty,FCancelAmt,FSalesQty,FSalesAmt,FFreeQty, ");
            // FNetAvgPrice applies the same zero guard and rounding to FNetSalesAmt /
            // FNetSalesQty.
            innerSql.AppendLine(
                "  FFreeAmt,FSCHEMEDEDUCTEDAMT,FNetSalesQty,FNetSalesAmt,ROUND((CASE WHEN FNetSalesQty = 0 THEN 0 ELSE (FNetSalesAmt/FNetSalesQty) END),2) AS FNetAvgPrice,FDiscAmt,FAfterDiscAmt,FPriceDecimal, FAmountDecimal ,FQtyDecimal,FSUMSORT");
            // The result table receives every computed column plus FIDENTITYID, read from the
            // temporary table filled by the first statement.
            innerSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, tmpRptTbl));
            //动态表排序
            innerSql.AppendLine(string.Format(" {0}", orderBy));

            // The temporary table is dropped only if it is listed in KSQL_USERTABLES, so the batch
            // does not fail when the table is absent.
            innerSql.AppendLine(string.Format("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '{0}') ", tmpRptTbl));
            innerSql.AppendLine(string.Format("DROP TABLE {0}", tmpRptTbl));




            return innerSql.ToString();
        }

        /// <summary>
        /// 组装查询控制条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetWhere(IRptParams filter)
        {
            // When opened as a drill-down from a parent report, the custom filter panel is ignored
            // and getAdvancedWhere supplies the conditions.
            FilterParameter parFilterObj = filter.GetParentReportFilter();

            if (parFilterObj != null)
            {
                return "";
            }
            StringBuilder WhereString = new StringBuilder();
            DynamicObject filterObj = filter.FilterParameter.CustomFilter;

            // An organization selection is mandatory. Without one, "1<>1" makes the report return
            // no rows.
            if (GetDataByKey(filterObj, "FOrgId").Length > 0)
            {
                // ToIdList parses every id as a number before it is inlined, so a non-numeric
                // entry throws instead of reaching the SQL.
                WhereString.Append(string.Format(" AND b.FShopID IN ({0})", ToIdList(filterObj["FOrgId"])));
            }
            else
            {
                WhereString.Append("  AND 1<>1");
            }

            // A date bound is applied only when it is set and not "0", and it is compared against
            // the bill's business day.
            if (filterObj["FBeginDate"] != null && filterObj["FBeginDate"].ToString() != "0")
            {
                WhereString.Append(string.Format(" AND b.SHOPDAY >= '{0}'", Convert.ToDateTime(GetDataByKey(filterObj, "FBeginDate"))));
            }


            if (filterObj["FEndDate"] != null && filterObj["FEndDate"].ToString() != "0")
            {
                WhereString.Append(string.Format(" AND b.SHOPDAY <= '{0}'", Convert.ToDateTime(GetDataByKey(filterObj, "FEndDate"))));
            }

            

            // Period bounds compare period numbers as strings on the T join, so ordering follows
            // the text of the numbers.
            if (GetDataByKey(filterObj, "FBeginPeriodId").Length > 0)
            {
                WhereString.Append(string.Format(" AND T.FNUMBER >= '{0}'", EscapeSqlLiteral(((DynamicObject)filterObj["FBeginPeriodId"])["Number"])));
            }

            if (GetDataByKey(filterObj, "FEndPeriodId").Length > 0)
            {
                WhereString.Append(string.Format(" AND T.FNUMBER <= '{0}'", EscapeSqlLiteral(((DynamicObject)filterObj["FEndPeriodId"])["Number"])));
            }



            // Floor and room bounds each form an inclusive range, and either end may be given
            // alone.
            if (GetDataByKey(filterObj, "FBeginFloorId").Length > 0)
            {
                WhereString.Append(string.Format(" AND f.FNUMBER >= '{0}'", EscapeSqlLiteral(((DynamicObject)filterObj["FBeginFloorId"])["Number"])));
            }
            if (GetDataByKey(filterObj, "FEndFloorId").Length > 0)
            {
                WhereString.Append(string.Format(" AND f.FNUMBER <= '{0}'", EscapeSqlLiteral(((DynamicObject)filterObj["FEndFloorId"])["Number"])));
            }
            if (GetDataByKey(filterObj, "FBeginRoomId").Length > 0)
            {
                WhereString.Append(string.Format(" AND b.RoomNo >= '{0}'", EscapeSqlLiteral(((DynamicObject)filterObj["FBeginRoomId"])["Number"])));
            }
            if (GetDataByKey(filterObj, "FEndRoomId").Length > 0)
            {
                WhereString.Append(string.Format(" AND b.RoomNo <= '{0}'", EscapeSqlLiteral(((DynamicObject)filterObj["FEndRoomId"])["Number"])));
            }

            // Department, kind and food ranges all compare number codes as text. Quotes inside the
            // codes are doubled by EscapeSqlLiteral.
            if (GetDataByKey(filterObj, "FBeginFoodDeptId").Length > 0)
            {
                WhereString.Append(string.Format(" AND d.FNumber >= '{0}'", EscapeSqlLiteral(((DynamicObject)filterObj["FBeginFoodDeptId"])["Number"])));
            }
            if (GetDataByKey(filterObj, "FEndFoodDeptId").Length > 0)
            {
                WhereString.Append(string.Format(" AND d.FNumber <= '{0}'", EscapeSqlLiteral(((DynamicObject)filterObj["FEndFoodDeptId"])["Number"])));
            }


            if (GetDataByKey(filterObj, "FBeginFoodKindId").Length > 0)
            {
                WhereString.Append(string.Format(" AND bf.KINDNO >= '{0}'", EscapeSqlLiteral(((DynamicObject)filterObj["FBeginFoodKindId"])["Number"])));
            }
            if (GetDataByKey(filterObj, "FEndFoodKindId").Length > 0)
            {
                WhereString.Append(string.Format(" AND bf.KINDNO <= '{0}'", EscapeSqlLiteral(((DynamicObject)filterObj["FEndFoodKindId"])["Number"])));
            }

            // FFoodSubKindNo is unqualified and resolves to the G subquery's group number.
            if (GetDataByKey(filterObj, "FBeginFoodGroupId").Length > 0)
            {
                WhereString.Append(string.Format(" AND FFoodSubKindNo >= '{0}'", EscapeSqlLiteral(((DynamicObject)filterObj["FBeginFoodGroupId"])["Number"])));
            }

            if (GetDataByKey(filterObj, "FEndFoodGroupId").Length > 0)
            {
                WhereString.Append(string.Format(" AND FFoodSubKindNo <= '{0}'", EscapeSqlLiteral(((DynamicObject)filterObj["FEndFoodGroupId"])["Number"])));
            }


            if (GetDataByKey(filterObj, "FBeginFoodId").Length > 0)
            {
                WhereString.Append(string.Format(" AND bf.FOODNO >= '{0}'", EscapeSqlLiteral(((DynamicObject)filterObj["FBeginFoodId"])["Number"])));
            }
            if (GetDataByKey(filterObj, "FEndFoodId").Length > 0)
            {
                WhereString.Append(string.Format(" AND bf.FOODNO <= '{0}'", EscapeSqlLiteral(((DynamicObject)filterObj["FEndFoodId"])["Number"])));
            }

            return WhereString.ToString();
        }

        /// <summary>
        /// Doubles single quotes so that a value like O'Neil becomes O''Neil inside the '...'
        /// literal. A null value becomes an empty string.
        /// </summary>
        private static string EscapeSqlLiteral(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Splits on commas, drops empty pieces, trims each piece and re-renders it as a long. For
        /// example, "101, 102," becomes "101,102".
        /// </summary>
        private static string ToIdList(object value)
        {
            return string.Join(",", Convert.ToString(value)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => long.Parse(s.Trim()).ToString())
                .ToArray());
        }

        /// <summary>
        /// Produces the second part of the WHERE clause, either a drill-down condition from the
        /// set-meal summary or the user's scheme filter rewritten onto SQL aliases.
        /// </summary>
        private string getAdvancedWhere(IRptParams filter)
        {
            FilterParameter parFilterObj = filter.GetParentReportFilter();
            Dictionary<string, object> currParentRow = filter.GetParentReportCurrentRow();

            if (parFilterObj != null)
            {
                string formid = parFilterObj.SchemeEntity.FormID;
                // The parent form id is compared in upper case, so any casing of the set-meal
                // summary id takes the drill-down path. Other parent forms fall through to the
                // scheme-filter mapping.
                if (formid.ToUpper() == "DE_TALNOVEL_SETMEALSALESUMMARY")
                {
                    // Custom parameters are cleared before the set-meal filter is built.
                    filter.CustomParams.Clear();

                    //处理父报表的条件=》筛选套餐下食品
                    return GetSetMealFilterString(parFilterObj, currParentRow);
                }
            }
            var currentWhere = "";
            currentWhere = filter.FilterParameter.FilterString.Trim();
            // Field names from the filter scheme are swapped for the table aliases of
            // GetRptDataSql. The replacement is plain text, so every occurrence of a name in the
            // string is rewritten.
            currentWhere = currentWhere.Replace("FOrgNumber", "org.FNUMBER");
            currentWhere = currentWhere.Replace("FOrgName", "orgl.FNAME");
            currentWhere = currentWhere.Replace("FFloorNumber", "f.FNUMBER");
            currentWhere = currentWhere.Replace("FFloorName", "fl.FNAME");
            currentWhere = currentWhere.Replace("FRoomNumber", "b.RoomNO");
            currentWhere = currentWhere.Replace("FRoomName", "rml.FNAME");
            currentWhere = currentWhere.Replace("FFoodDeptNumber", "bf.FFoodDeptNumber");
            currentWhere = currentWhere.Replace("FFoodDeptName", "dl.FNAME");
            currentWhere = currentWhere.Replace("FFoodKindNumber", "bf.KINDNO");
            currentWhere = currentWhere.Replace("FFoodKindName", "fkl.FNAME");
            currentWhere = currentWhere.Replace("FFoodNumber", "bf.foodno");
            currentWhere = currentWhere.Replace("FFoodName", "bf.foodname");




            // A prefix is added only to a non-empty filter, so an empty scheme filter adds nothing
            // to the WHERE.
            if (currentWhere != "")
            {
                currentWhere = " AND " + currentWhere;
            }
            return currentWhere;
        }

        /// <summary>
        /// Declares which columns are totalled in summary rows. The two average price columns are
        /// left out, since summing averages would not give the group's average.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> summaryCols = new List<SummaryField>();
            SummaryField c = new SummaryField("FQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(c);
            c = new SummaryField("FAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(c);
            c = new SummaryField("FCancelQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(c);
            c = new SummaryField("FCancelAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(c);
            c = new SummaryField("FSalesQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(c);
            c = new SummaryField("FSalesAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(c);
            c = new SummaryField("FFreeQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(c);
            c = new SummaryField("FFreeAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(c);
            c = new SummaryField("FSchemeDeductedAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(c);
            c = new SummaryField("FNetSalesQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(c);
            c = new SummaryField("FNetSalesAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(c);
            c = new SummaryField("FDiscAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(c);
            c = new SummaryField("FAfterDiscAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(c);
            return summaryCols;
        }


        /// <summary>
        /// 如果是套餐销售，只用2个字段进行query找到对应的食品编码和单据编号，在根据筛选条件查出结果。
        /// </summary>
        /// <param name="parentFilterParm"></param>
        /// <param name="currParentRow"></param>
        /// <returns></returns>
        private string GetSetMealFilterString(FilterParameter parentFilterParm, Dictionary<string, object> currParentRow)
        {
            // Builds a condition restricting this report to the component foods of the parent
            // row's set meal and to bills whose main order id matches, prefixed by the parent's
            // quick filter.
            string resultStr = "";

            StringBuilder sbSql = new StringBuilder();
            // Looks up, in POS_FOODCOMBINE, the component food ids (FOGNO) of the set meal
            // selected in the parent row.
            sbSql.Append(string.Format(@"/*dialect*/
                            SELECT  FOGNO AS FFoodId                                   
                            FROM    POS_FOODCOMBINE          
                            WHERE   FOODID IN ( {0} )
                            ", ToIdList(currParentRow["FFoodId"])));

            DynamicObjectCollection result =
             DBUtils.ExecuteDynamicObject(this.Context, sbSql.ToString());

            string comboFoodIds = "";
            foreach (DynamicObject item in result)
            {
                comboFoodIds = comboFoodIds + item["FFoodId"] + ",";
            }
            // With no components, "NULL" is used, so IN ( NULL ) matches no rows instead of
            // producing the invalid "IN ( )".
            comboFoodIds = comboFoodIds.Length > 0 ? comboFoodIds.Substring(0, comboFoodIds.Length - 1) : "NULL";

            sbSql.Clear();
            // Collects the MAINORDERID of every bill food row carrying the set meal's food id,
            // which ties component rows to those meal orders.
            sbSql.Append(string.Format(@"/*dialect*/
                            SELECT  MAINORDERID
                            FROM    POS_BILLFOOD
                            WHERE   FOODID IN ( {0} )
                            ", ToIdList(currParentRow["FFoodId"])));

            DynamicObjectCollection mainOrderRows =
             DBUtils.ExecuteDynamicObject(this.Context, sbSql.ToString());

            string mainOrderIds = "";
            foreach (DynamicObject item in mainOrderRows)
            {
                mainOrderIds = mainOrderIds + item["MAINORDERID"] + ",";
            }
            // Uses the same "NULL" fallback, so no matching main orders yields no component rows.
            mainOrderIds = mainOrderIds.Length > 0 ? mainOrderIds.Substring(0, mainOrderIds.Length - 1) : "NULL";

            // The parent's quick filter comes first, then both IN lists joined with "and".
            resultStr = string.Format(" {0} and bf.FoodID IN ( {1} ) and MAINORDERID IN ( {2} ) ", parentFilterParm.QuickFilterString, comboFoodIds, mainOrderIds);

            return resultStr;
        }

        /// <summary>
        /// Returns "key='value'" for a present, non-blank entry. For example, FFoodId with value 5
        /// gives "FFoodId='5'". Otherwise it returns "key IS NULL". The value is inlined without
        /// quote escaping.
        /// </summary>
        private static string GetSingleByKey(Dictionary<string, object> dict, string key)
        {
            var filter = "";
            if (dict.ContainsKey(key) && dict[key] != null && !string.IsNullOrWhiteSpace(dict[key].ToString()))
            {
                filter = string.Format("{0}='{1}'", key, dict[key]);
            }
            else
            {
                filter = string.Format("{0} IS NULL", key);
            }
            return filter;
        }
    }
}
