/*
 * Builds a food sales ranking report by turning the custom filter form's values into SQL
 * conditions over point-of-sale bills. Per-food totals are aggregated into an intermediate
 * temporary table, and the platform's result table is then filled from it with a ranking sequence.
 * Initialize sets report properties and decimal precision, GetReportTitles and GetReportHeaders
 * describe the title strip and the columns, and BuilderReportSqlAndTempTable runs the query. The
 * intermediate table name is kept in the tmpRptTbl field, which GetRptData assigns and
 * BuilderReportSqlAndTempTable then reads, so GetRptData has to run first within each build.
 * Column aliases in the query, the header keys, the decimal settings and the summary fields all
 * use the same names and must be changed together.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.App;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// Report service driven by the platform through its overrides; its own only field is the
    /// intermediate table name, which is replaced on every build.
    /// </summary>
    [Description("食品销售排行报表")]
    public class DE_TALNOVEL_FoodSaleRanking : SysReportBaseService
    {


        /// <summary>
        /// Marks the report as a normal report with group summaries and a fixed localized name, and
        /// registers the decimal precision rules before the base initialization runs.
        /// </summary>
        public override void Initialize()
        {
            //ReportProperty属性
            this.ReportProperty.IsGroupSummary = true;

            this.ReportProperty.ReportType = Kingdee.BOS.Core.Report.ReportType.REPORTTYPE_NORMAL; //标准报表ReportType固定为0
            this.ReportProperty.ReportName = new LocaleValue("食品销售排行报表", base.Context.UserLocale.LCID);
            SetDecimalControl();

            base.Initialize();

        }

        #region 标题头内容 

        /// <summary>
        /// Fills the title strip: the two dates are shown as short date strings, and each range
        /// title comes from a begin/end pair of base data objects in the custom filter, formatted
        /// by GetTitleScrope.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;   // 反射对应的自定义参数类，主要是filter参数的集合
            ReportTitles reportTitle = new ReportTitles();

            // 用以显示自定义的标题

            reportTitle.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
            reportTitle.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate")).ToShortDateString());
            // The cast yields null when a range end is left unselected, and GetTitleScrope treats
            // a null object like an empty number.
            reportTitle.AddTitle("FFoodScope", GetTitleScrope((DynamicObject)customFilter["FBeginFoodNumber"], (DynamicObject)customFilter["FEndFoodNumber"]));
            reportTitle.AddTitle("FDeptScope", GetTitleScrope((DynamicObject)customFilter["FBeginDeptNumber"], (DynamicObject)customFilter["FEndDeptNumber"]));
            reportTitle.AddTitle("FFoodCategoryScope", GetTitleScrope((DynamicObject)customFilter["FBeginFoodCategory"], (DynamicObject)customFilter["FEndFoodCategory"]));
            reportTitle.AddTitle("FTimeScope", GetTitleScrope((DynamicObject)customFilter["FBeginTime"], (DynamicObject)customFilter["FEndTime"]));
            reportTitle.AddTitle("FFloorScope", GetTitleScrope((DynamicObject)customFilter["FBeginFloorNumber"], (DynamicObject)customFilter["FEndFloorNumber"]));
            reportTitle.AddTitle("FTableScope", GetTitleScrope((DynamicObject)customFilter["FBeginTableNumber"], (DynamicObject)customFilter["FEndTableNumber"]));
            reportTitle.AddTitle("FBillTypeScope", GetTitleScrope((DynamicObject)customFilter["FBeginBillTypeNumber"], (DynamicObject)customFilter["FEndBillTypeNumber"]));
            return reportTitle;
        }

        #endregion

        #region 表头内容

        /// <summary>
        /// Declares the visible columns in display order; each key must equal a column alias
        /// produced by GetRptFieldSql, and the storage types mark the average price and amounts as
        /// money and the sale count as an integer.
        /// </summary>
        public override Kingdee.BOS.Core.Report.ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();

            header.AddChild("FOrgName", new LocaleValue("组织机构", base.Context.UserLocale.LCID));
            header.AddChild("FDeptNumber", new LocaleValue("部门编码", base.Context.UserLocale.LCID));
            header.AddChild("FDeptName", new LocaleValue("部门名称", base.Context.UserLocale.LCID));
            header.AddChild("FFoodNumber", new LocaleValue("食品编码", base.Context.UserLocale.LCID));
            header.AddChild("FFoodName", new LocaleValue("食品名称", base.Context.UserLocale.LCID));
            header.AddChild("FFoodKindName", new LocaleValue("食品类别", base.Context.UserLocale.LCID));
            header.AddChild("FAvgPrice", new LocaleValue("平均单价", base.Context.UserLocale.LCID), SqlStorageType.Sqlmoney, true);
            header.AddChild("FSaleCount", new LocaleValue("销售数量", base.Context.UserLocale.LCID), SqlStorageType.SqlInt, true);
            header.AddChild("FSaleAmt", new LocaleValue("销售金额", base.Context.UserLocale.LCID), SqlStorageType.Sqlmoney, true);
            header.AddChild("FDiscountAmt", new LocaleValue("折后金额", base.Context.UserLocale.LCID), SqlStorageType.Sqlmoney, true);
            header.AddChild("FBillTypeName", new LocaleValue("账单类型", base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            return header;
        }

        #endregion

        #region 取数

        /// <summary>
        /// Builds the result in two statements: one batch fills the intermediate table through
        /// GetRptData and copies its selected columns plus a ranking sequence into the platform's
        /// tableName, then the intermediate table is truncated.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // The ranking column from the radio group is spliced into SQL as an identifier, so any
            // value containing something other than letters, digits and underscores is discarded;
            // an empty value also passes this check and falls back to the default order.
            string radioGroup = GetDataByKey(customFilter, "FRadioGroup");
            if (!radioGroup.All(c => char.IsLetterOrDigit(c) || c == '_'))
            {
                // For example "FSaleCount" orders by "FSaleCount DESC ", while "FSale Count" is
                // cleared here and the ranking falls back to "FSaleAmt DESC".
                radioGroup = string.Empty;
            }
            // KSQL_SEQ is formatted into a local copy with the ranking order, so its placeholder
            // stays available for later calls on the same instance.
            string seqSql = string.Format(KSQL_SEQ, string.IsNullOrEmpty(radioGroup) ? "FSaleAmt DESC" : radioGroup + " DESC ");

            StringBuilder strSql = new StringBuilder();
            // The marker makes the platform pass the batch on as native database SQL rather than
            // its own SQL dialect, which the SELECT INTO, DATEADD and ISNULL text relies on.
            strSql.AppendLine("/*dialect*/");
            // GetRptData has to be evaluated before the SELECT INTO below is formatted, because it
            // assigns tmpRptTbl; reversing the steps would put an empty table name into the FROM
            // clause.
            strSql.AppendLine(GetRptData(filter));
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(GetRptFieldSql());
            // Reads from the intermediate table, with seqSql adding the sequence column ranked by
            // the chosen column in descending order.
            strSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2} ", seqSql, tableName, tmpRptTbl));
            DBUtils.Execute(base.Context, strSql.ToString());

            strSql.Clear();
            // Intermediate rows are cleared once copied; the table itself is not dropped here.
            strSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));
            DBUtils.Execute(base.Context, strSql.ToString());
        }
        #endregion
        #region 小数精度设置
        /// <summary>
        /// Links each money column to the FDecimal column, so the precision shown for sales amount,
        /// discounted amount and average price comes from the data row; the query sets FDecimal to
        /// 2 on every row.
        /// </summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> decimalFields = new List<DecimalControlField>();
            DecimalControlField field = new DecimalControlField();
            field = new DecimalControlField();
            field.ByDecimalControlFieldName = "FSaleAmt";
            field.DecimalControlFieldName = "FDecimal";
            decimalFields.Add(field);
            field = new DecimalControlField();
            field.ByDecimalControlFieldName = "FDiscountAmt";
            field.DecimalControlFieldName = "FDecimal";
            decimalFields.Add(field);
            field = new DecimalControlField();
            field.ByDecimalControlFieldName = "FAvgPrice";
            field.DecimalControlFieldName = "FDecimal";
            decimalFields.Add(field);
            this.ReportProperty.DecimalControlFieldList = decimalFields;
        }
        #endregion
        #region  临时表取数SQL

        /// <summary>
        /// 根据条件获取报表取数sql
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetRptData(IRptParams filter)
        {
            // A new temporary table name is requested from the database service on each call and
            // kept in tmpRptTbl for the copy and truncate steps of BuilderReportSqlAndTempTable.
            IDBService service = ServiceHelper.GetService<IDBService>();
            tmpRptTbl = service.CreateTemporaryTableName(this.Context);
            StringBuilder strSql = new StringBuilder();
            strSql.Append("SELECT * ");
            strSql.AppendLine(string.Format(" INTO {0}", tmpRptTbl));
            // The inner select yields one row per grouping of shop, department, food, food kind
            // and bill type. Average price is the summed amount over the summed quantity rounded
            // to two places, and 0 when the quantity sums to 0; for example 90 over 4 gives 22.5.
            // The discounted amount adds food-line discounts to the summed feel discounts, with
            // ISNULL turning a missing feel discount sum into 0.
            strSql.Append(@"
                            FROM (
                              SELECT 
			                            2 AS FDecimal ,
                                        TORG.FNUMBER AS FOrgNumber ,
                                        TORGL.FNAME AS FORGNAME ,
                                        PBF.FSHOPID AS FOrgId ,
                                        dept.FNUMBER AS FDeptNumber ,
                                        deptl.FNAME AS FDeptName ,
                                        pfd.FNUMBER AS FFoodNumber ,
                                        PBF.FOODNAME as FFOODNAME,
                                        pfkl.FNAME AS FFoodKindName ,
                                        bt.FNAME  AS FBillTypeName ,                                  
                                        --SUM(pbf.qty) AS FOrderCount ,    --下单数量
                                        --SUM(pbf.TotalAmt) AS FOrderAmt,  --下单金额
                                        --SUM(abs(pbf.qty+pbf.CancelQty)) AS FSaleCount,  --销售数量
                                        --SUM(abs(PBF.TotalAmt) - ISNULL(temp.CancelAmt,0)) AS  FSaleAmt,   --销售金额
                                        SUM(pbf.qty) AS FSaleCount ,    --销售数量
                                        SUM(PBF.TotalAmt) AS  FSaleAmt ,--销售金额
                                        SUM(pbf.FFoodDiscAmt) + ISNULL(SUM(pbff.FFeelDiscAmt),0) AS FDiscountAmt ,
                                        (CASE WHEN SUM(qty) = 0 THEN 0
                                               ELSE ROUND(SUM(pbf.totalamt) / SUM(pbf.qty), 2)
                                          END) AS FAvgPrice
                        ");
            // Only bills whose state row has state 49 and that have a cashier pass the inner join.
            // Feel discounts are pre-summed per order and shop, so each food line joins at most
            // one such row and the SUMs over food lines are not multiplied. Food kind,
            // organization and department names are taken from their locale 2052 rows.
            strSql.Append(@"
                              FROM      POS_BILL PB
                                        INNER JOIN POS_BILLSTATE BS ON PB.BILLSTATEID = BS.BILLSTATEID
                                                                       AND PB.FSHOPID = BS.FSHOPID
                                                                       AND BS.BILLSTATE = 49
                                                                       AND PB.CASHEMPID IS NOT NULL
                                        LEFT JOIN POS_BILLFOOD PBF ON PBF.BILLID = PB.BILLID
                                                                      --AND PBF.KITFLAG <> 'X'
                                                                      AND PBF.FSHOPID = PB.FSHOPID
                                                                      --AND PBF.QTY <> 0
                                                                      --AND PBF.qty+cancelqty+freeqty > 0
                                        LEFT JOIN (SELECT ORDERID,FSHOPID,SUM(FFeelDiscAmt) AS FFeelDiscAmt FROM POS_BillFoodFeel GROUP BY ORDERID,FSHOPID) as pbff ON pbff.OrderID = pbf.OrderID  and pbf.FShopID = pbff.FShopID
                                        LEFT JOIN dbo.POS_FOODDEF pfd ON pbf.FOODID = pfd.FOODID
                                        LEFT JOIN POS_FOODKIND pfk ON pfk.FID = pfd.KINDNO
                                                                      AND pbf.FSHOPID = pfk.FUSEORGID
                                        LEFT JOIN dbo.POS_FOODKIND_L pfkl ON pfkl.FID = pfk.FID
                                                                             AND pfkl.FLOCALEID = 2052
                                        LEFT JOIN T_ORG_Organizations TORG ON PB.FSHOPID = TORG.FORGID
                                        LEFT JOIN T_ORG_Organizations_L TORGL ON PB.FSHOPID = TORGL.FORGID
                                                                                 AND TORGL.FLOCALEID = 2052
                                        LEFT JOIN T_BD_DEPARTMENT dept ON pfk.DEPTID = dept.FDEPTID
                                        LEFT JOIN dbo.T_BD_DEPARTMENT_L deptl ON dept.FDEPTID = deptl.FDEPTID
                                                                                 AND deptl.FLOCALEID = 2052
                                        LEFT JOIN POS_BillTypeID pbt ON PB.BILLID = pbt.BillID and PB.FSHOPID = pbt.FShopID
                                        LEFT JOIN (select a.FID,a.FNUMBER,b.FNAME from T_TALNOVEL_POSBillType a
													INNER JOIN T_TALNOVEL_POSBillType_L b
													on a.FID = b.FID) bt
								        ON  pbt.TypeID = bt.FID 
                                       /* LEFT JOIN
                                        (
                                         SELECT FShopID, FreeCancID, SUM(CASE WHEN cancelqty > 0 THEN ABS(TotalAmt) ELSE 0 END) AS CancelAmt,  
										 SUM(CASE WHEN freeqty > 0 THEN ABS(TotalAmt) ELSE 0 END) AS FreeAmt   
										 FROM POS_BillFood WHERE FreeCancID > 0 and  qty < 0  
										 GROUP BY FShopID, FreeCancID 
                                        ) AS temp ON temp.FShopID = PBF.FShopID and temp.FreeCancID = PBF.OrderID
                                       */
                    ");
            // Revoked bills are excluded, and GetWhere adds the range conditions; its time
            // conditions refer to BS and PBF, so they only work inside this FROM clause.
            strSql.Append(string.Format("WHERE (pb.IsRevoked = 0) {0} ", GetWhere(filter)));

            // The grouping includes PBF.FOODID as well as the food number and name, so two food
            // ids sharing a number come out as separate rows.
            strSql.Append(@"
                            GROUP BY  PBF.FSHOPID ,
                                    TORG.FNUMBER ,
                                    TORGL.FNAME ,
                                    dept.FNUMBER ,
                                    deptl.FNAME ,
                                    PBF.FOODID ,
                                    pfd.FNUMBER ,
                                    PBF.FOODNAME ,
                                    pfkl.FNAME ,
                                    bt.FNAME
                        ) as a");
            // The platform's own filter string is applied to the outer derived table, so it can
            // only reference column aliases of the inner select, such as FSaleAmt, and not the
            // source tables.
            if (!string.IsNullOrEmpty(filter.FilterParameter.FilterString))
            {
                strSql.Append(string.Format(" WHERE {0} ", filter.FilterParameter.FilterString));
            }

            return strSql.ToString();
        }

        /// <summary>
        /// 构建取数SQL的where参数
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetWhere(IRptParams filter)
        {
            // Returns a series of " AND ..." conditions placed after the revoked check; text
            // values pass through ToSqlText and organization ids through ToIdList before they
            // reach the SQL.
            StringBuilder strSql = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;   // 反射对应的自定义参数类，主要是filter参数的集合
            var parentFilter = filter.GetParentReportFilter();

            // With no organization selected, the condition 1<>1 is added, so the report returns no
            // rows rather than every shop.
            if (GetDataByKey(customFilter, "FOrgId").Length > 0)
            {
                strSql.AppendLine(string.Format(" AND PBF.FSHOPID IN ({0}) ", ToIdList(customFilter["FOrgId"].ToString())));
            }
            else
            {
                strSql.AppendLine(" AND 1<>1 ");
            }
            // The begin date is inclusive; the end date is compared against the following day with
            // <, so any time on the end day itself still matches.
            if (GetDataByKey(customFilter, "FBeginDate").Length > 0)
            {
                strSql.AppendLine(string.Format(" AND PB.SHOPDAY >= '{0}'", ToSqlText(customFilter["FBeginDate"].ToString())));
            }
            if (GetDataByKey(customFilter, "FEndDate").Length > 0)
            {
                strSql.AppendLine(string.Format(" AND PB.SHOPDAY < DATEADD(DAY,1,'{0}') ", ToSqlText(customFilter["FEndDate"].ToString())));
            }
            // Each range end is optional and inclusive and is compared with the Number of the
            // selected base data object; checking both the object and its Number keeps an empty
            // selection from adding a condition.
            if (GetDataByKey(customFilter, "FBeginFoodNumber").Length > 0 && ((DynamicObject)customFilter["FBeginFoodNumber"])["Number"] != null)
            {
                strSql.AppendLine(string.Format(" AND pfd.FNUMBER >= '{0}' ", ToSqlText(((DynamicObject)customFilter["FBeginFoodNumber"])["Number"].ToString())));

            }
            if (GetDataByKey(customFilter, "FEndFoodNumber").Length > 0 && ((DynamicObject)customFilter["FEndFoodNumber"])["Number"] != null)
            {
                strSql.AppendLine(string.Format(" AND pfd.FNUMBER <= '{0}' ", ToSqlText(((DynamicObject)customFilter["FEndFoodNumber"])["Number"].ToString())));
            }
            if (GetDataByKey(customFilter, "FBeginDeptNumber").Length > 0 && ((DynamicObject)customFilter["FBeginDeptNumber"])["Number"] != null)
            {
                strSql.AppendLine(string.Format(" AND dept.FNUMBER >= '{0}' ", ToSqlText(((DynamicObject)customFilter["FBeginDeptNumber"])["Number"].ToString())));
            }
            if (GetDataByKey(customFilter, "FEndDeptNumber").Length > 0 && ((DynamicObject)customFilter["FEndDeptNumber"])["Number"] != null)
            {
                strSql.AppendLine(string.Format(" AND dept.FNUMBER <= '{0}' ", ToSqlText(((DynamicObject)customFilter["FEndDeptNumber"])["Number"].ToString())));
            }
            if (GetDataByKey(customFilter, "FBeginFoodCategory").Length > 0 && ((DynamicObject)customFilter["FBeginFoodCategory"])["Number"] != null)
            {
                strSql.AppendLine(string.Format(" AND pfk.FNUMBER >= '{0}' ", ToSqlText(((DynamicObject)customFilter["FBeginFoodCategory"])["Number"].ToString())));
            }
            if (GetDataByKey(customFilter, "FEndFoodCategory").Length > 0 && ((DynamicObject)customFilter["FEndFoodCategory"])["Number"] != null)
            {
                strSql.AppendLine(string.Format(" AND pfk.FNUMBER <= '{0}' ", ToSqlText(((DynamicObject)customFilter["FEndFoodCategory"])["Number"].ToString())));
            }
            // Table bounds filter on the bill's ROOMNO column, and floor bounds filter on its
            // FFloorNumber column.
            if (GetDataByKey(customFilter, "FBeginTableNumber").Length > 0 && ((DynamicObject)customFilter["FBeginTableNumber"])["Number"] != null)
            {
                strSql.AppendLine(string.Format(" AND pb.ROOMNO >= '{0}' ", ToSqlText(((DynamicObject)customFilter["FBeginTableNumber"])["Number"].ToString())));
            }
            if (GetDataByKey(customFilter, "FEndTableNumber").Length > 0 && ((DynamicObject)customFilter["FEndTableNumber"])["Number"] != null)
            {
                strSql.AppendLine(string.Format(" AND pb.ROOMNO <= '{0}' ", ToSqlText(((DynamicObject)customFilter["FEndTableNumber"])["Number"].ToString())));
            }
            if (GetDataByKey(customFilter, "FBeginFloorNumber").Length > 0 && ((DynamicObject)customFilter["FBeginFloorNumber"])["Number"] != null)
            {
                strSql.AppendLine(string.Format(" AND pb.FFloorNumber >= '{0}' ", ToSqlText(((DynamicObject)customFilter["FBeginFloorNumber"])["Number"].ToString())));
            }
            if (GetDataByKey(customFilter, "FEndFloorNumber").Length > 0 && ((DynamicObject)customFilter["FEndFloorNumber"])["Number"] != null)
            {
                strSql.AppendLine(string.Format(" AND pb.FFloorNumber <= '{0}' ", ToSqlText(((DynamicObject)customFilter["FEndFloorNumber"])["Number"].ToString())));
            }
            // The period is looked up by number for the bill's shop; the bound is the action date
            // in style 23 (yyyy-mm-dd) followed by FTIMESTART, moved one day later when fdayend
            // exceeds fdaystart. For example, with no shift and a start of '10:00', an action on
            // date X is compared against 'X 10:00'.
            if (GetDataByKey(customFilter, "FBeginTime").Length > 0 && ((DynamicObject)customFilter["FBeginTime"])["Number"] != null)
            {
                strSql.AppendLine(string.Format(@" AND BS.ACTIONTIME >= 
                                                        ( SELECT    ( CASE WHEN fdayend > fdaystart
                                                                           THEN DATEADD(DAY, 1,
                                                                                      CONVERT(VARCHAR(100), BS.ACTIONTIME, 23))
                                                                           ELSE CONVERT(VARCHAR(100), BS.ACTIONTIME, 23)
                                                                      END ) + ' ' + FTIMESTART
                                                          FROM      POS_ShopPeriod
                                                          WHERE     FNUMBER = '{0}'
                                                                    AND FUSEORGID = PBF.FSHOPID
                                                        )
                                                        ", ToSqlText(((DynamicObject)customFilter["FBeginTime"])["Number"].ToString())));
            }
            // Same construction with FTIMEEND, used as an inclusive upper bound on the action
            // time.
            if (GetDataByKey(customFilter, "FEndTime").Length > 0 && ((DynamicObject)customFilter["FEndTime"])["Number"] != null)
            {
                strSql.AppendLine(string.Format(@" AND BS.ACTIONTIME <= 
                                                        ( SELECT    ( CASE WHEN fdayend > fdaystart
                                                                           THEN DATEADD(DAY, 1,
                                                                                      CONVERT(VARCHAR(100), BS.ACTIONTIME, 23))
                                                                           ELSE CONVERT(VARCHAR(100), BS.ACTIONTIME, 23)
                                                                      END ) + ' ' + FTIMEEND
                                                          FROM      POS_ShopPeriod
                                                          WHERE     FNUMBER = '{0}'
                                                                    AND FUSEORGID = PBF.FSHOPID
                                                        )
                                                    ", ToSqlText(((DynamicObject)customFilter["FEndTime"])["Number"].ToString())));
            }
            // Bill type bounds compare the bt number, so once either bound is set, bills without a
            // matching bill type row drop out because their number is NULL.
            if (GetDataByKey(customFilter, "FBeginBillTypeNumber").Length > 0 && ((DynamicObject)customFilter["FBeginBillTypeNumber"])["Number"] != null)
            {
                strSql.AppendLine(string.Format(" AND bt.FNUMBER >= '{0}' ", ToSqlText(((DynamicObject)customFilter["FBeginBillTypeNumber"])["Number"].ToString())));
            }
            if (GetDataByKey(customFilter, "FEndBillTypeNumber").Length > 0 && ((DynamicObject)customFilter["FEndBillTypeNumber"])["Number"] != null)
            {
                strSql.AppendLine(string.Format(" AND bt.FNUMBER <= '{0}' ", ToSqlText(((DynamicObject)customFilter["FEndBillTypeNumber"])["Number"].ToString())));
            }
            // As a side effect, the quick filter string on the shared filter object is cleared
            // each time the conditions are built.
            filter.FilterParameter.QuickFilterString = "";
            return strSql.ToString();
        }

        /// <summary>
        /// 构建取数SQL的返回参数
        /// </summary>
        /// <returns></returns>
        protected string GetRptFieldSql()
        {
            // This is the outer select list copied into the platform's result table. It ends
            // without a trailing comma because the sequence column follows after " , ", and
            // FOrgNumber and FOrgId from the inner query are not carried over.
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(" FDecimal, ");
            strSql.AppendLine(" FOrgName, ");
            strSql.AppendLine(" FDeptNumber, ");
            strSql.AppendLine(" FDeptName, ");
            strSql.AppendLine(" FFoodNumber, ");
            strSql.AppendLine(" FFoodName, ");
            strSql.AppendLine(" FFoodKindName, ");
            strSql.AppendLine(" FAvgPrice, ");
            strSql.AppendLine(" FSaleCount, ");
            strSql.AppendLine(" FSaleAmt, ");
            strSql.AppendLine(" FDiscountAmt, ");
            strSql.AppendLine(" FBillTypeName ");
            return strSql.ToString();
        }
        #endregion

        #region 关闭
        /// <summary>
        /// Defers to the base class only; the intermediate table is already truncated during the
        /// build.
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }
        #endregion
        /// <summary>
        /// 设置合计行 前台会遍历报表每列比whatColumn等于的字段，添加统计
        /// </summary>
        /// <param name="filter"></param>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // The totals row sums count, sales amount and discounted amount, but averages the
            // average price column as a plain mean of row values: rows priced 10 and 20 show 15
            // whatever their quantities.
            List<SummaryField> columnInfo = new List<SummaryField>();
            SummaryField columnSum = null;
            columnSum = new SummaryField("FSaleCount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columnInfo.Add(columnSum);
            columnSum = new SummaryField("FSaleAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columnInfo.Add(columnSum);
            columnSum = new SummaryField("FDiscountAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columnInfo.Add(columnSum);
            columnSum = new SummaryField("FAvgPrice", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.AVG);
            columnInfo.Add(columnSum);
            return columnInfo;
        }
        #region  共用方法

        /// <summary>
        /// 用于设置报表的标题显示
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)//common func
        {
            // Formats a range as "Number(Name)--Number(Name)", leaving a missing side blank, and
            // loads the localized "全部" text when neither end has a number; for example, a begin of
            // "01" named "A" with no end gives "01(A)--".
            string scropeText = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                scropeText = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                scropeText += "--";
                scropeText += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                scropeText = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                scropeText += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                scropeText = "--";
                scropeText += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                scropeText= ResManager.LoadKDString("全部", "016053000000042", SubSystemType.SCM);
            }
            return scropeText;
        }

        /// <summary>
        /// 根据Key获取自定义参数的值，用于报表标题
        /// </summary>
        /// <param name="dy">动态对象</param>
        /// <param name="key">标识</param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Always returns a non-null string: a null object, a null value or a whitespace-only
            // value gives "", and any exception from the indexer, such as one for an unknown key,
            // is caught and also gives "", so callers can simply test Length.
            string Result = string.Empty;
            try
            {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    Result = dy[key].ToString();

                }
            }
            catch
            {
                Result = string.Empty;
            }
            return Result;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string ToSqlText(string value)
        {
            // Doubles single quotes so the value stays inside one quoted SQL literal, e.g. a'b
            // becomes a''b; null becomes "".
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// 只保留逗号分隔的数字ID
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        private static string ToIdList(string ids)
        {
            // Keeps only entries that parse as 64-bit integers, written back in normalized form,
            // so "12, x, 034" becomes "12,34"; with none left it returns "0", so the IN list is
            // never empty.
            List<string> result = new List<string>();
            foreach (string id in (ids ?? string.Empty).Split(','))
            {
                long value;
                if (long.TryParse(id.Trim(), out value))
                {
                    result.Add(value.ToString());
                }
            }
            return result.Count > 0 ? string.Join(",", result.ToArray()) : "0";
        }
        #endregion
        /// <summary>
        /// Empty until GetRptData runs; each build overwrites it with a new name.
        /// </summary>
        protected string tmpRptTbl = string.Empty;   // 取数过程的临时表
    }
}
