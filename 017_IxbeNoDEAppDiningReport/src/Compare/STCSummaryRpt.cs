/*
 * Builds a per-shop report that compares POS bill figures for a current date range against a prior
 * range: bill counts, bill, net-income, discount and food amounts, guest counts, per-guest and
 * per-bill averages, and seat-occupancy and table-turnover percentages.
 * BuilderReportSqlAndTempTable runs one SQL statement that aggregates each period on its own,
 * joins the two by shop, and writes the rows with change amounts and change percentages into the
 * temporary table it is given. GetReportData then reads that table back with the user's filter and
 * sort. The totals row comes from GetSummaryColumsSQL, which sums the additive columns and
 * rebuilds the ratio columns from the summed parts. The header keys, SQL aliases, summary lists
 * and precision list all use the same column names, so renaming a column means renaming it
 * everywhere.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.Report;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.Enums;
using IxbeNo.DE.Core.Report;

namespace IxbeNo.DE.App.Dining.Report.Compare
{
    /// <summary>
    /// Server-side report service. Its only settings are the ReportProperty values made in
    /// Initialize, and all report data passes through the temporary table built by
    /// BuilderReportSqlAndTempTable.
    /// </summary>
    [Description("同期对比分析报表—服务端插件")]
    public class STCSummaryRpt : SysReportBaseService
    {
        #region 属性
        /// <summary>
        /// 默认排序字段
        /// </summary>
        protected string DefaultOrder
        {
            // Used as the ORDER BY of the ROW_NUMBER that fills FIDENTITYID, so identity numbers
            // follow the shop id order.
            get
            {
                // Must name a column in the generated rows; FOrgId is the alias of PB.FSHOPID in
                // the SQL.
                return "FOrgId";
            }
        }

        /// <summary>
        /// Names a column that finalTable adds to every row with the constant value 0.
        /// </summary>
        public string FSTCOrder
        {
            get
            {
                return "FSTCOrder";
            }
        }

        #endregion

        /// <summary>
        /// 1.获取报表头信息
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Each key added here must match a column alias produced by
            // BuilderReportSqlAndTempTable, or the column has no data behind it.
            ReportHeader header = new ReportHeader();
            // FOrgId holds the shop id from POS_BILL.FSHOPID. Initialize also sets it as
            // BillKeyFieldName.
            header.AddChild("FOrgId", new LocaleValue("组织ID", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, false);
            // The name comes from T_ORG_ORGANIZATIONS_L joined on the user's locale id. Its
            // caption is loaded through ResManager, while the other captions here are literal
            // text.
            header.AddChild("FORGANIZATIONNAME", new LocaleValue(ResManager.LoadKDString("组织", "016032000000623", SubSystemType.DIM), this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            // Seat total and room count come from POS_ROOMS for the shop and do not depend on
            // either period. They are the denominators of the 上座率 and 翻台率 percentages.
            header.AddChild("FTOTALPERSONNUM", new LocaleValue("座位总数", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, false);
            header.AddChild("FTOTALTABLECOUNT", new LocaleValue("房台总数", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, false);
            // Bill counts are COUNT(PB.BILLID) per period. FTABLECOUNT1 divides FSingleAmt1 and
            // FRockOverRate1, and FTABLECOUNT2 divides the prior-period versions.
            header.AddChild("FTABLECOUNT1", new LocaleValue("本期账单数", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, false);
            header.AddChild("FTABLECOUNT2", new LocaleValue("上期账单数", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, false);
            //精度控制字段
            header.AddChild("FDecimal", new LocaleValue("精度", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, false);
            // Each group is a parent header with four sub-columns: 本期 is the current value (suffix
            // 1), 上期 the prior value (2), 增减额 current minus prior (3), and 增减比 the change times
            // 100 over the prior value (4). For example, prior 200 and current 250 give 50 and 25.
            // On a row, a prior value of 0 makes the SQL divide by 1 instead.
            var billAmtGroup = header.AddChild();
            billAmtGroup.Caption = new LocaleValue("结账金额", this.Context.UserLocale.LCID);
            billAmtGroup.AddChild("FBILLAMT1", new LocaleValue("本期", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            billAmtGroup.AddChild("FBILLAMT2", new LocaleValue("上期", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            billAmtGroup.AddChild("FBILLAMT3", new LocaleValue("增减额", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            billAmtGroup.AddChild("FBILLAMT4", new LocaleValue("增减比", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            // 原单金额 is backed by FRealAmt. The SQL takes it from the bill's POS_BillBalance rows as
            // debit minus credit, not from POS_BILLSTATE.
            var realAmtGroup = header.AddChild();
            realAmtGroup.Caption = new LocaleValue("原单金额", this.Context.UserLocale.LCID);
            realAmtGroup.AddChild("FRealAmt1", new LocaleValue("本期", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            realAmtGroup.AddChild("FRealAmt2", new LocaleValue("上期", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            realAmtGroup.AddChild("FRealAmt3", new LocaleValue("增减额", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            realAmtGroup.AddChild("FRealAmt4", new LocaleValue("增减比", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            // FDiscAmt adds the summed DiscAmt and DiscPerAmt of the bill states to the summed
            // FSchemeDeductedAmt of the bill food lines.
            var discAmtGroup = header.AddChild();
            discAmtGroup.Caption = new LocaleValue("优惠金额", this.Context.UserLocale.LCID);
            discAmtGroup.AddChild("FDiscAmt1", new LocaleValue("本期", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            discAmtGroup.AddChild("FDiscAmt2", new LocaleValue("上期", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            discAmtGroup.AddChild("FDiscAmt3", new LocaleValue("增减额", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            discAmtGroup.AddChild("FDiscAmt4", new LocaleValue("增减比", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            // FFoodAmt is the summed ORDERAMT of the bill states in the period.
            var foodAmtGroup = header.AddChild();
            foodAmtGroup.Caption = new LocaleValue("原价食品金额", this.Context.UserLocale.LCID);
            foodAmtGroup.AddChild("FFoodAmt1", new LocaleValue("本期", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            foodAmtGroup.AddChild("FFoodAmt2", new LocaleValue("上期", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            foodAmtGroup.AddChild("FFoodAmt3", new LocaleValue("增减额", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            foodAmtGroup.AddChild("FFoodAmt4", new LocaleValue("增减比", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            // FDiscFoodAmt is FFoodAmt minus FDiscAmt, computed in SQL. For example, 1000 ordered
            // with 150 discount gives 850.
            var discFoodAmtGroup = header.AddChild();
            discFoodAmtGroup.Caption = new LocaleValue("折后食品金额", this.Context.UserLocale.LCID);
            discFoodAmtGroup.AddChild("FDiscFoodAmt1", new LocaleValue("本期", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            discFoodAmtGroup.AddChild("FDiscFoodAmt2", new LocaleValue("上期", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            discFoodAmtGroup.AddChild("FDiscFoodAmt3", new LocaleValue("增减额", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            discFoodAmtGroup.AddChild("FDiscFoodAmt4", new LocaleValue("增减比", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            // Guest counts are the summed PERSONNUM of the bill states. They are the divisor of
            // FAvgAmt and the numerator of the 上座率 percentages.
            var personNumGroup = header.AddChild();
            personNumGroup.Caption = new LocaleValue("消费人数", this.Context.UserLocale.LCID);
            personNumGroup.AddChild("FPERSONNUM1", new LocaleValue("本期", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            personNumGroup.AddChild("FPERSONNUM2", new LocaleValue("上期", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            personNumGroup.AddChild("FPERSONNUM3", new LocaleValue("增减额", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            personNumGroup.AddChild("FPERSONNUM4", new LocaleValue("增减比", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            // FAvgAmt is net income (FRealAmt) per guest, and 0 when the period has no guests.
            // Columns 3 and 4 are computed in the outer query from columns 1 and 2.
            var perPersonGroup = header.AddChild();
            perPersonGroup.Caption = new LocaleValue("人均消费", this.Context.UserLocale.LCID);
            perPersonGroup.AddChild("FAvgAmt1", new LocaleValue("本期", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            perPersonGroup.AddChild("FAvgAmt2", new LocaleValue("上期", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            perPersonGroup.AddChild("FAvgAmt3", new LocaleValue("增减额", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            perPersonGroup.AddChild("FAvgAmt4", new LocaleValue("增减比", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            // FSingleAmt is net income per bill, and 0 when the period has no bills. For example,
            // 1000 over 10 bills gives 100.
            var perBillGroup = header.AddChild();
            perBillGroup.Caption = new LocaleValue("单均消费", this.Context.UserLocale.LCID);
            perBillGroup.AddChild("FSingleAmt1", new LocaleValue("本期", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            perBillGroup.AddChild("FSingleAmt2", new LocaleValue("上期", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            perBillGroup.AddChild("FSingleAmt3", new LocaleValue("增减额", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            perBillGroup.AddChild("FSingleAmt4", new LocaleValue("增减比", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);



            // The percentage groups have no 增减比 column. Their third column is the difference in
            // percentage points, e.g. 150 minus 120 gives 30.
            var seatRateGroup = header.AddChild();
            seatRateGroup.Caption = new LocaleValue("上座率", this.Context.UserLocale.LCID);
            seatRateGroup.AddChild("FAttendance1", new LocaleValue("本期", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            seatRateGroup.AddChild("FAttendance2", new LocaleValue("上期", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            seatRateGroup.AddChild("FAttendance3", new LocaleValue("增减额", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            // Turnover is bills times 100 over the shop's room count. For example, 30 bills on 20
            // rooms gives 150.
            var tableTurnRateGroup = header.AddChild();
            tableTurnRateGroup.Caption = new LocaleValue("翻台率", this.Context.UserLocale.LCID);
            tableTurnRateGroup.AddChild("FRockOverRate1", new LocaleValue("本期", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            tableTurnRateGroup.AddChild("FRockOverRate2", new LocaleValue("上期", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            tableTurnRateGroup.AddChild("FRockOverRate3", new LocaleValue("增减额", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);


            // The returned header only describes columns; the data comes from the temporary table.
            return header;
        }

        /// <summary>
        /// 创建表头标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // The custom filter holds the values the user entered. This method and
            // BuilderReportSqlAndTempTable read the same FOrgId and four date keys from it.
            DynamicObject filterCustomFilter = filter.FilterParameter.CustomFilter;
            // Without a chosen organization, the base titles are returned and no period titles are
            // added.
            if (filterCustomFilter["FOrgId"] == null || string.IsNullOrWhiteSpace(filterCustomFilter["FOrgId"].ToString()))
            {
                // This branch skips every date title below.
                return base.GetReportTitles(filter);
            }
            // Starts empty, so only the titles added below appear.
            var reportTitles = new ReportTitles();
            // GetDataByKey gives the key's value as a string. The date titles are added only when
            // the organization value is non-empty.
            if (this.GetDataByKey(filterCustomFilter, "FOrgId").Length > 0)
            {
                // Each date title is added only when its value is non-blank. A non-blank value
                // that is not a date makes Convert.ToDateTime throw. ToShortDateString formats in
                // the server's current culture.
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterCustomFilter, "FThisBeginDate")))
                    reportTitles.AddTitle("FThisBeginDate", Convert.ToDateTime(this.GetDataByKey(filterCustomFilter, "FThisBeginDate")).ToShortDateString());
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterCustomFilter, "FThisEndDate")))
                    reportTitles.AddTitle("FThisEndDate", Convert.ToDateTime(this.GetDataByKey(filterCustomFilter, "FThisEndDate")).ToShortDateString());
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterCustomFilter, "FLastBeginDate")))
                    reportTitles.AddTitle("FLastBeginDate", Convert.ToDateTime(this.GetDataByKey(filterCustomFilter, "FLastBeginDate")).ToShortDateString());
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterCustomFilter, "FLastEndDate")))
                    reportTitles.AddTitle("FLastEndDate", Convert.ToDateTime(this.GetDataByKey(filterCustomFilter, "FLastEndDate")).ToShortDateString());
            }

            // Any mix of the four titles can come back, since each blank date is skipped on its
            // own.
            return reportTitles;
        }

        /// <summary>
        /// 构建报表信息
        /// </summary>
        /// <param name="filter">过滤信息</param>
        /// <param name="tableName">临时表名</param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // Placeholders: {0} is the locale id for the name join, {1}/{2} the current start and
            // end, {3}/{4} the prior start and end, and {5} the shop id list. PD1 and PD2 run the
            // same aggregation over different ShopDay ranges; the upper bound is the day after the
            // end value, exclusive, so the whole end day counts. Only shops in PD1 appear, and
            // ISNULL turns a shop's missing prior data into 0. The PBF and BS subqueries are
            // grouped per shop and bill, so each bill joins to at most one row of each and is
            // counted once.
            string sql = @"SELECT A.FOrgId
                                ,A.FORGANIZATIONNAME
                                ,A.FTOTALPERSONNUM
                                ,A.FTOTALTABLECOUNT
                                ,A.FTABLECOUNT1
                                ,A.FTABLECOUNT2
                                ,2 FDecimal   --精度控制字段
                                ,A.FBILLAMT1
                                ,A.FBILLAMT2
                                ,A.FBILLAMT3
                                ,A.FBILLAMT4
                                ,A.FRealAmt1
                                ,A.FRealAmt2
                                ,A.FRealAmt3
                                ,A.FRealAmt4
                                ,A.FTOTALAMT1
                                ,A.FTOTALAMT2
                                ,A.FTOTALAMT3
                                ,A.FTOTALAMT4
                                ,A.FPERSONNUM1    
                                ,A.FPERSONNUM2
                                ,A.FPERSONNUM3
                                ,A.FPERSONNUM4
                                ,A.FAvgAmt1
                                ,A.FAvgAmt2
                                ,(A.FAvgAmt1-A.FAvgAmt2) AS FAvgAmt3
                                ,(A.FAvgAmt1-A.FAvgAmt2)*100.0/(case when A.FAvgAmt2 = 0 then 1 else A.FAvgAmt2 end) AS FAvgAmt4

                                ,FDiscAmt1
                                ,FDiscAmt2
                                ,FDiscAmt3
                                ,FDiscAmt4
                                ,FFoodAmt1
                                ,FFoodAmt2
                                ,FFoodAmt3
                                ,FFoodAmt4
                                ,FDiscFoodAmt1
                                ,FDiscFoodAmt2
                                ,FDiscFoodAmt3
                                ,FDiscFoodAmt4
                                 ,FSingleAmt1
                                ,FSingleAmt2
                                ,(A.FSingleAmt1-A.FSingleAmt2) AS FSingleAmt3
                                ,(A.FSingleAmt1-A.FSingleAmt2)*100.0/(case when A.FSingleAmt2 = 0 then 1 else A.FSingleAmt2 end) AS FSingleAmt4


                                ,A.FAttendance1
                                ,A.FAttendance2
                                ,(A.FAttendance1 - A.FAttendance2) AS FAttendance3
                                ,A.FRockOverRate1
                                ,A.FRockOverRate2
                                ,(A.FRockOverRate1 - A.FRockOverRate2) AS FRockOverRate3
                                FROM (
	                                SELECT PD1.FSHOPID  AS FOrgId,PD1.FORGANIZATIONNAME
                                    ,TD.TOTALPERSONNUM AS FTOTALPERSONNUM
                                    ,TD.TOTALTableCount AS FTOTALTABLECOUNT
                                    ,PD1.TABLECOUNT AS FTABLECOUNT1
                                    ,ISNULL(PD2.TABLECOUNT,0) AS FTABLECOUNT2
	                                ,PD1.BILLAMT AS FBILLAMT1
	                                ,ISNULL(PD2.BILLAMT,0) AS FBILLAMT2,
	                                (PD1.BILLAMT - ISNULL(PD2.BILLAMT,0)) as FBILLAMT3,
	                                (PD1.BILLAMT - ISNULL(PD2.BILLAMT,0))*100.0/(case when ISNULL(PD2.BILLAMT,0) = 0 then 1 else ISNULL(PD2.BILLAMT,0) end) as FBILLAMT4,
	                                PD1.FRealAmt AS FRealAmt1,
	                                ISNULL(PD2.FRealAmt,0) AS FRealAmt2,
	                                (PD1.FRealAmt - ISNULL(PD2.FRealAmt,0)) as FRealAmt3,
	                                (PD1.FRealAmt - ISNULL(PD2.FRealAmt,0))*100.0/(case when ISNULL(PD2.FRealAmt,0) = 0 then 1 else ISNULL(PD2.FRealAmt,0) end) as FRealAmt4,
	                                PD1.TOTALAMT AS FTOTALAMT1,
	                                ISNULL(PD2.TOTALAMT,0) AS FTOTALAMT2,
	                                (PD1.TOTALAMT - ISNULL(PD2.TOTALAMT,0)) as FTOTALAMT3,
	                                (PD1.TOTALAMT - ISNULL(PD2.TOTALAMT,0))*100.0/(case when ISNULL(PD2.TOTALAMT,0) = 0 then 1 else ISNULL(PD2.TOTALAMT,0) end) as FTOTALAMT4,
	                                PD1.PERSONNUM AS FPERSONNUM1,
	                                ISNULL(PD2.PERSONNUM,0) AS FPERSONNUM2,
	                                (PD1.PERSONNUM - ISNULL(PD2.PERSONNUM,0)) as FPERSONNUM3,
                                    (PD1.PERSONNUM - ISNULL(PD2.PERSONNUM,0))*100.0/(case when ISNULL(PD2.PERSONNUM,0) = 0 then 1 else ISNULL(PD2.PERSONNUM,0) end) as FPERSONNUM4,

                                    PD1.FDiscAmt AS FDiscAmt1,
                                    ISNULL(PD2.FDiscAmt,0) AS FDiscAmt2,
                                    (PD1.FDiscAmt-ISNULL(PD2.FDiscAmt,0)) AS FDiscAmt3,
                                    (PD1.FDiscAmt-ISNULL(PD2.FDiscAmt,0))*100.0/(case when ISNULL(PD2.FDiscAmt,0) = 0 then 1 else ISNULL(PD2.FDiscAmt,0) end) AS FDiscAmt4,
                                    
                                    PD1.FFoodAmt AS FFoodAmt1,
                                    ISNULL(PD2.FFoodAmt,0) AS FFoodAmt2,
                                    (PD1.FFoodAmt-ISNULL(PD2.FFoodAmt,0)) AS FFoodAmt3,
                                    (PD1.FFoodAmt-ISNULL(PD2.FFoodAmt,0))*100.0/(case when ISNULL(PD2.FFoodAmt,0) = 0 then 1 else ISNULL(PD2.FFoodAmt,0) end) AS FFoodAmt4,
                                    
                                    PD1.FDiscFoodAmt AS FDiscFoodAmt1,
                                    ISNULL(PD2.FDiscFoodAmt,0) AS FDiscFoodAmt2,
                                    (PD1.FDiscFoodAmt-ISNULL(PD2.FDiscFoodAmt,0)) AS FDiscFoodAmt3,
                                    (PD1.FDiscFoodAmt-ISNULL(PD2.FDiscFoodAmt,0))*100.0/(case when ISNULL(PD2.FDiscFoodAmt,0) = 0 then 1 else ISNULL(PD2.FDiscFoodAmt,0) end) AS FDiscFoodAmt4,
                                    
                                    (CASE WHEN PD1.TABLECOUNT = 0 THEN 0 ELSE PD1.FRealAmt*1.0/PD1.TABLECOUNT END ) AS FSingleAmt1,
	                                (CASE WHEN ISNULL(PD2.TABLECOUNT,0) = 0 THEN 0 ELSE ISNULL(PD2.FRealAmt,0)*1.0/ISNULL(PD2.TABLECOUNT,0) END ) AS FSingleAmt2,

	                                (CASE WHEN PD1.PERSONNUM = 0 THEN 0 ELSE PD1.FRealAmt*1.0/PD1.PERSONNUM END ) AS FAvgAmt1,
	                                (CASE WHEN ISNULL(PD2.PERSONNUM,0) = 0 THEN 0 ELSE ISNULL(PD2.FRealAmt,0)*1.0/ISNULL(PD2.PERSONNUM,0) END ) AS FAvgAmt2,
	                                (CASE WHEN TD.TOTALPERSONNUM = 0 THEN 0 ELSE PD1.PERSONNUM*100.0/TD.TOTALPERSONNUM END ) AS FAttendance1,
	                                (CASE WHEN TD.TOTALPERSONNUM = 0 THEN 0 ELSE ISNULL(PD2.PERSONNUM,0)*100.0/TD.TOTALPERSONNUM END ) AS FAttendance2,
	                                (CASE WHEN TD.TOTALTableCount = 0 THEN 0 ELSE PD1.TABLECOUNT*100.0/TD.TOTALTableCount END ) AS FRockOverRate1,
	                                (CASE WHEN TD.TOTALTableCount = 0 THEN 0 ELSE ISNULL(PD2.TABLECOUNT,0)*100.0/TD.TOTALTableCount END ) AS FRockOverRate2
	                                FROM ( 
	                                select PB.FSHOPID,TOOL.FNAME AS FORGANIZATIONNAME,
	                                SUM(PBS.PERSONNUM) AS PERSONNUM, --消费人数
	                                COUNT(PB.BILLID) AS TABLECOUNT,  --账单数
	                                SUM(PBS.BILLAMT) AS BILLAMT,   --账单金额
	                                SUM(PBF.TOTALAMT) AS TOTALAMT,   --食品分类金额


	                               SUM( PBS.DiscAmt)+SUM( PBS.DiscPerAmt)+sum(PBF.FSchemeDeductedAmt)as FDiscAmt,
	                               SUM(PBS.ORDERAMT) as FFoodAmt,                 
	                               SUM(PBS.ORDERAMT)-(SUM( PBS.DiscAmt)+SUM( PBS.DiscPerAmt)+sum(PBF.FSchemeDeductedAmt)) as FDiscFoodAmt,

	                                SUM(BS.FRealAmt) AS FRealAmt     --收入净额
	                                from POS_BILL PB
	                                INNER JOIN POS_BILLSTATE PBS ON PB.BILLSTATEID = PBS.BILLSTATEID AND PB.FSHOPID = PBS.FSHOPID  
	                                LEFT JOIN T_ORG_ORGANIZATIONS_L TOOL ON PB.FSHOPID = TOOL.FORGID AND TOOL.FLOCALEID = {0}
	                                LEFT JOIN (SELECT FSHOPID,BILLID,SUM(TOTALAMT) AS TOTALAMT,SUM(FSchemeDeductedAmt) as FSchemeDeductedAmt FROM POS_BILLFOOD GROUP BY FSHOPID,BILLID) PBF ON PBF.FSHOPID = PB.FSHOPID AND PBF.BILLID = PB.BILLID
	                                LEFT JOIN (
		                                SELECT FShopID,BillID,sum(ISNULL(Debit,0.0)) FDebit,sum(ISNULL(Credit,0.0)) FCredit,
		                                sum(ISNULL(Debit,0.0)-ISNULL(Credit,0.0)) FRealAmt FROM POS_BillBalance PBB 
		                                LEFT JOIN T_BD_SETTLETYPE BS ON PBB.BLNCTYPE=BS.FNUMBER 
		                                WHERE BlncType<>'BAMT' 
		                                GROUP BY FShopID,BillID
		                                ) BS ON PB.FShopID=BS.FShopID AND PB.BillID=BS.BillID
	                                WHERE PB.CASHEMPID IS NOT NULL AND PBS.BILLSTATE = 49   
	                                AND PB.ShopDay >= '{1}' AND PB.ShopDay < DATEADD(DD, 1, '{2}') 
	                                AND PB.FSHOPID IN ({5}) 
	                                GROUP BY PB.FSHOPID,TOOL.FNAME
	                                ) PD1
	                                LEFT JOIN( 
	                                select PB.FSHOPID,TOOL.FNAME AS ORGANIZATIONNAME,
	                                SUM(PBS.PERSONNUM) AS PERSONNUM,
	                                COUNT(PB.BILLID) AS TABLECOUNT,
	                                SUM(PBS.BILLAMT) AS BILLAMT,
	                                SUM(PBF.TOTALAMT) AS TOTALAMT,

	                                 SUM( PBS.DiscAmt)+SUM( PBS.DiscPerAmt)+sum(PBF.FSchemeDeductedAmt)as FDiscAmt,
	                               SUM(PBS.ORDERAMT) as FFoodAmt,
	                               SUM(PBS.ORDERAMT)-(SUM( PBS.DiscAmt)+SUM( PBS.DiscPerAmt)+sum(PBF.FSchemeDeductedAmt)) as FDiscFoodAmt,

	                                SUM(BS.FRealAmt) AS FRealAmt
	                                from POS_BILL PB
	                                INNER JOIN POS_BILLSTATE PBS ON PB.BILLSTATEID = PBS.BILLSTATEID AND PB.FSHOPID = PBS.FSHOPID  
	                                LEFT JOIN T_ORG_ORGANIZATIONS_L TOOL ON PB.FSHOPID = TOOL.FORGID AND TOOL.FLOCALEID = {0}
	                                LEFT JOIN (SELECT FSHOPID,BILLID,SUM(TOTALAMT) AS TOTALAMT,SUM(FSchemeDeductedAmt) as FSchemeDeductedAmt  FROM POS_BILLFOOD GROUP BY FSHOPID,BILLID) PBF ON PBF.FSHOPID = PB.FSHOPID AND PBF.BILLID = PB.BILLID
	                                LEFT JOIN (
		                                SELECT FShopID,BillID,sum(ISNULL(Debit,0.0)) FDebit,sum(ISNULL(Credit,0.0)) FCredit,
		                                sum(ISNULL(Debit,0.0)-ISNULL(Credit,0.0)) FRealAmt FROM POS_BillBalance PBB 
		                                LEFT JOIN T_BD_SETTLETYPE BS ON PBB.BLNCTYPE=BS.FNUMBER 
		                                WHERE BlncType<>'BAMT' 
		                                GROUP BY FShopID,BillID
		                                ) BS ON PB.FShopID=BS.FShopID AND PB.BillID=BS.BillID
	                                WHERE PB.CASHEMPID IS NOT NULL AND PBS.BILLSTATE = 49   
	                                AND PB.ShopDay >= '{3}' AND PB.ShopDay < DATEADD(DD, 1, '{4}') 
	                                AND PB.FSHOPID IN ({5}) 
	                                GROUP BY PB.FSHOPID,TOOL.FNAME
	                                ) PD2 ON PD1.FSHOPID = PD2.FSHOPID
	                                LEFT JOIN(  
			                                select FUSEORGID,sum(PERSONNUM) as  TOTALPERSONNUM ,COUNT(FID) as TOTALTableCount from POS_ROOMS PR group by FUSEORGID
		                                ) TD ON TD.FUSEORGID = PD1.FSHOPID  --人数为0的房台也算在内
                                ) A";

            // Same custom filter that GetReportTitles reads.
            var customFilter = filter.FilterParameter.CustomFilter;
            // Without a chosen organization, this method executes nothing and creates no temporary
            // table.
            if (customFilter["FOrgId"] != null && !string.IsNullOrWhiteSpace(customFilter["FOrgId"].ToString()))
            {
                //准备数据
                string finalTable = string.Format(" SELECT newid() FROWID,0 {0},* from ({1}) BBB ", FSTCOrder, string.Format(sql, this.Context.UserLocale.LCID, ToSqlDate(this.GetDataByKey(customFilter, "FThisBeginDate")), ToSqlDate(this.GetDataByKey(customFilter, "FThisEndDate")), ToSqlDate(this.GetDataByKey(customFilter, "FLastBeginDate")), ToSqlDate(this.GetDataByKey(customFilter, "FLastEndDate")), ToSqlIdList(this.GetDataByKey(customFilter, "FOrgId"))));
                // finalTable fills the template with the locale id, dates normalized by ToSqlDate
                // and ids filtered by ToSqlIdList. It adds a newid() FROWID and the constant
                // FSTCOrder column. This statement then numbers the rows by DefaultOrder into
                // FIDENTITYID and creates tableName through SELECT INTO, which needs tableName not
                // to exist yet.
                string Sql = string.Format("/*dialect*/  select *,ROW_NUMBER() OVER(order by {0}) FIDENTITYID into {1} FROM ({2}) CCC ", DefaultOrder, tableName, finalTable.ToString());
                // Executed for its side effect only; the data is read back later by GetReportData
                // from the same table name.
                DBUtils.Execute(this.Context, Sql);
            }
        }

        /// <summary>
        /// 日期参数转换为SQL日期文本
        /// </summary>
        private static string ToSqlDate(string value)
        {
            // Receives the parsed value when TryParse succeeds.
            DateTime date;
            // Parsing uses the current culture, while the output below uses the invariant culture,
            // so the SQL literal has the same shape whatever culture the input used.
            if (DateTime.TryParse(value, out date))
            {
                // Writes the date and time as year-month-day, a T, then 24-hour time, e.g.
                // midnight becomes ...T00:00:00.
                return date.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            }
            // Returned for null or unparseable text.
            return string.Empty;
        }

        /// <summary>
        /// 组织ID列表只保留数字、逗号、引号和空格
        /// </summary>
        private static string ToSqlIdList(string value)
        {
            // A null value is passed on unchanged.
            if (value == null)
            {
                // The caller inserts this result into the IN list.
                return value;
            }
            // Drops every character that is not a digit, comma, single quote or space. For
            // example, "101,102;x" becomes "101,102". Quotes are kept, so the list may hold bare
            // or quoted ids.
            return new string(value.Where(ch => (ch >= '0' && ch <= '9') || ch == ',' || ch == '\'' || ch == ' ').ToArray());
        }

        /// <summary>
        /// 4.取报表数据方法
        /// </summary>
        /// <param name="tablename">临时表名</param>
        /// <param name="filter">参数集</param>
        /// <returns></returns>
        protected override DataTable GetReportData(string tablename, IRptParams filter)
        {

            //查询列
            string sql = string.Format(" SELECT * FROM {0} ", tablename);
            // The platform's filter string is appended as a WHERE clause over the temp table's
            // columns.
            string filterStr = filter.FilterParameter.FilterString;
            // The sort string, when present, becomes the ORDER BY. Without it the query sets no
            // row order.
            string sortStr = filter.FilterParameter.SortString;
            // An empty filter leaves the query as a plain select of every row.
            if (!string.IsNullOrEmpty(filterStr))
            {
                // The filter refers to temp table column names such as FOrgId or FBILLAMT1.
                sql += string.Format(" where {0} ", filterStr);
            }
            // Checked separately from the filter, so either can be given alone.
            if (!String.IsNullOrEmpty(sortStr))
            {
                // Added after the WHERE clause, as SQL requires.
                sql += string.Format(" order by {0} ", sortStr);
            }

            // Only the first result table of the data set is used.
            DataTable reportData
                = DBUtils.ExecuteDataSet(Context, sql).Tables[0];//执行SQL取得过滤汇总数据
            // Each row keeps every temp table column, including FROWID, FSTCOrder and FIDENTITYID.
            return reportData;
        }

        /// <summary>
        /// 需要进行合计的列
        /// </summary>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Every key listed below becomes one SummaryField. SUM fields are plain totals. NONE
            // fields go to the default branch of GetSummaryColumsSQL, which recomputes them.
            List<SummaryField> summaryFields = new List<SummaryField>();

            //需要参与汇总的字段
            string summaryFieldArr = "FBILLAMT1,FBILLAMT2,FBILLAMT3,FRealAmt1,FRealAmt2,FRealAmt3,FTOTALAMT1,FTOTALAMT2,FTOTALAMT3,FPERSONNUM1,FPERSONNUM2,FPERSONNUM3,FTOTALPERSONNUM,FTOTALTABLECOUNT,FTABLECOUNT1,FTABLECOUNT2,FDiscAmt1,FDiscAmt2,FDiscAmt3,FFoodAmt1,FFoodAmt2,FFoodAmt3,FDiscFoodAmt1,FDiscFoodAmt2,FDiscFoodAmt3";
            //不需要参与汇总的字段，但要保持数据库临时表中的数据
            string noSummaryFieldArr = "FBILLAMT4,FRealAmt4,FTOTALAMT4,FPERSONNUM4,FAvgAmt1,FAvgAmt2,FAvgAmt3,FAvgAmt4,FAttendance1,FAttendance2,FAttendance3,FRockOverRate1,FRockOverRate2,FRockOverRate3,FDiscAmt4,FFoodAmt4,FDiscFoodAmt4,FSingleAmt1,FSingleAmt2,FSingleAmt3,FSingleAmt4";

            // Reused for each new field; nothing reads it after the loops.
            SummaryField summaryField = null;

            // The lists hold no spaces, so each comma-split piece is a column name as it stands.
            foreach (var key in summaryFieldArr.Split(','))
            {
                // Counts, amounts and differences add up across shops. For example, the FBILLAMT3
                // total equals the FBILLAMT1 total minus the FBILLAMT2 total.
                summaryField = new SummaryField(key, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                summaryFields.Add(summaryField);
            }

            // Ratios, averages and percentages cannot be added; two shops at 50 and 100 percent do
            // not make 150. They get NONE and are rebuilt from summed parts.
            foreach (var key in noSummaryFieldArr.Split(','))
            {
                // Marking these NONE routes them to the per-key expressions in
                // GetSummaryColumsSQL.
                summaryField = new SummaryField(key, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.NONE);
                summaryFields.Add(summaryField);
            }

            // All SUM fields come first, followed by the NONE fields, in the order listed.
            return summaryFields;
        }

        /// <summary>
        /// 合计行
        /// </summary>
        /// <param name="summaryFields"></param>
        /// <returns></returns>
        protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            // Builds a comma-separated select list for the totals row: one aggregate expression
            // per field, aliased with the field key.
            StringBuilder summarySql = new StringBuilder();
            //拼接合计信息, 创建明细合计行
            foreach (var sumField in summaryFields)
            {
                // The aggregate depends on the summary type. NONE has no case of its own and
                // reaches the default branch.
                switch (sumField.SummaryType)
                {
                    // COUNT, MAX, MIN and AVG are handled, but GetSummaryColumnInfo here only
                    // creates SUM and NONE fields.
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.COUNT:
                        summarySql.AppendFormat("Count(*) AS {0}", sumField.Key);
                        summarySql.Append(",");
                        break;
                    // Each SUM field keeps its own name, so the totals row lines up with the
                    // detail columns.
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM:
                        summarySql.AppendFormat("SUM({0}) AS {0}", sumField.Key);
                        summarySql.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.MAX:
                        summarySql.AppendFormat("MAX({0}) AS {0}", sumField.Key);
                        summarySql.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.MIN:
                        summarySql.AppendFormat("MIN({0}) AS {0}", sumField.Key);
                        summarySql.Append(",");
                        break;
                    // The average is rounded to 10 decimal places.
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.AVG:
                        summarySql.AppendFormat("ROUND(AVG({0}),10) AS {0}", sumField.Key);
                        summarySql.Append(",");
                        break;
                    // Reached for NONE. Each known key is rebuilt from column totals, so the
                    // totals row shows a true ratio rather than a sum of ratios.
                    default: //统计查询时对应的Key（Summary）
                        // A key with no case below adds nothing, so that column gets no expression
                        // in the totals row.
                        switch (sumField.Key)
                        {
                            // Total change percent is the summed change over the summed prior
                            // value, or 0 when the prior total is 0. For example, priors 200 and
                            // 300 with changes 50 and -30 give 20*100/500 = 4.
                            case "FBILLAMT4":
                                summarySql.AppendFormat("case when isnull(sum(FBILLAMT2),0) = 0 then 0 " +
                                    "else isnull(sum(FBILLAMT3),0)*100.0/sum(FBILLAMT2) end AS {0}", sumField.Key);
                                summarySql.Append(",");
                                break;
                            // Same pattern as FBILLAMT4, using the net-income columns.
                            case "FRealAmt4":
                                summarySql.AppendFormat("case when isnull(sum(FRealAmt2),0) = 0 then 0 " +
                                    "else isnull(sum(FRealAmt3),0)*100.0/sum(FRealAmt2) end AS {0}", sumField.Key);
                                summarySql.Append(",");
                                break;
                            // The FTOTALAMT, FPERSONNUM, FDiscAmt, FFoodAmt and FDiscFoodAmt cases
                            // below repeat the same change-over-prior-total pattern.
                            case "FTOTALAMT4":
                                summarySql.AppendFormat("case when isnull(sum(FTOTALAMT2),0) = 0 then 0 " +
                                    "else isnull(sum(FTOTALAMT3),0)*100.0/sum(FTOTALAMT2) end AS {0}", sumField.Key);
                                summarySql.Append(",");
                                break;
                            case "FPERSONNUM4":
                                summarySql.AppendFormat("case when isnull(sum(FPERSONNUM2),0) = 0 then 0 " +
                                    "else isnull(sum(FPERSONNUM3),0)*100.0/sum(FPERSONNUM2) end AS {0}", sumField.Key);
                                summarySql.Append(",");
                                break;
                            case "FDiscAmt4":
                                summarySql.AppendFormat("case when isnull(sum(FDiscAmt2),0) = 0 then 0 " +
                                    "else isnull(sum(FDiscAmt3),0)*100.0/sum(FDiscAmt2) end AS {0}", sumField.Key);
                                summarySql.Append(",");
                                break;
                            case "FFoodAmt4":
                                summarySql.AppendFormat("case when isnull(sum(FFoodAmt2),0) = 0 then 0 " +
                                    "else isnull(sum(FFoodAmt3),0)*100.0/sum(FFoodAmt2) end AS {0}", sumField.Key);
                                summarySql.Append(",");
                                break;
                            case "FDiscFoodAmt4":
                                summarySql.AppendFormat("case when isnull(sum(FDiscFoodAmt2),0) = 0 then 0 " +
                                    "else isnull(sum(FDiscFoodAmt3),0)*100.0/sum(FDiscFoodAmt2) end AS {0}", sumField.Key);
                                summarySql.Append(",");
                                break;
                            // Per-bill average over all shops is total net income over total
                            // bills, not an average of shop averages. For example, 1000 over 10
                            // bills and 300 over 5 bills give 1300/15 ≈ 86.67.
                            case "FSingleAmt1":
                                summarySql.AppendFormat("case when isnull(sum(FTABLECOUNT1),0) = 0 then 0 " +
                                    "else isnull(sum(FRealAmt1),0)*1.0/sum(FTABLECOUNT1) end AS {0}", sumField.Key);
                                summarySql.Append(",");
                                break;
                            // Prior-period version using FRealAmt2 and FTABLECOUNT2, with the same
                            // zero guard.
                            case "FSingleAmt2":
                                summarySql.AppendFormat("case when isnull(sum(FTABLECOUNT2),0) = 0 then 0 " +
                                    "else isnull(sum(FRealAmt2),0)*1.0/sum(FTABLECOUNT2) end AS {0}", sumField.Key);
                                summarySql.Append(",");
                                break;
                            // Difference of the two rebuilt averages. The averages are passed as
                            // {1} and {2} so each is written out in full inside the result.
                            case "FSingleAmt3":
                                summarySql.AppendFormat("(({1})-({2}))AS {0}"
                                    , sumField.Key,
                                    "case when isnull(sum(FTABLECOUNT1),0) = 0 then 0 else isnull(sum(FRealAmt1),0)*1.0/sum(FTABLECOUNT1) end",
                                    "case when isnull(sum(FTABLECOUNT2),0) = 0 then 0 else isnull(sum(FRealAmt2),0)*1.0/sum(FTABLECOUNT2) end");
                                summarySql.Append(",");
                                break;
                            // Percent change of the rebuilt averages, or 0 when the prior average
                            // is 0. For example, 100 against 80 gives 25.
                            case "FSingleAmt4":
                                summarySql.AppendFormat(" (case when ({2}) = 0 then 0 else (({1})-({2}))*100.0/({2}) end ) AS {0}"
                                    , sumField.Key,
                                    "case when isnull(sum(FTABLECOUNT1),0) = 0 then 0 else isnull(sum(FRealAmt1),0)*1.0/sum(FTABLECOUNT1) end",
                                    "case when isnull(sum(FTABLECOUNT2),0) = 0 then 0 else isnull(sum(FRealAmt2),0)*1.0/sum(FTABLECOUNT2) end");
                                summarySql.Append(",");
                                break;
                            // Per-guest average over all shops is total net income over total
                            // guests, e.g. 1300 over 26 guests gives 50.
                            case "FAvgAmt1":
                                summarySql.AppendFormat("case when isnull(sum(FPERSONNUM1),0) = 0 then 0 " +
                                    "else isnull(sum(FRealAmt1),0)*1.0/sum(FPERSONNUM1) end AS {0}", sumField.Key);
                                summarySql.Append(",");
                                break;
                            case "FAvgAmt2":
                                summarySql.AppendFormat("case when isnull(sum(FPERSONNUM2),0) = 0 then 0 " +
                                    "else isnull(sum(FRealAmt2),0)*1.0/sum(FPERSONNUM2) end AS {0}", sumField.Key);
                                summarySql.Append(",");
                                break;
                            // Same construction as FSingleAmt3, using guest counts in place of
                            // bill counts.
                            case "FAvgAmt3":
                                summarySql.AppendFormat("(({1})-({2}))AS {0}"
                                    , sumField.Key,
                                    "case when isnull(sum(FPERSONNUM1),0) = 0 then 0 else isnull(sum(FRealAmt1),0)*1.0/sum(FPERSONNUM1) end",
                                    "case when isnull(sum(FPERSONNUM2),0) = 0 then 0 else isnull(sum(FRealAmt2),0)*1.0/sum(FPERSONNUM2) end");
                                summarySql.Append(",");
                                break;
                            // Same construction as FSingleAmt4, using the per-guest averages.
                            case "FAvgAmt4":
                                summarySql.AppendFormat(" (case when ({2}) = 0 then 0 else (({1})-({2}))*100.0/({2}) end ) AS {0}"
                                    , sumField.Key,
                                    "case when isnull(sum(FPERSONNUM1),0) = 0 then 0 else isnull(sum(FRealAmt1),0)*1.0/sum(FPERSONNUM1) end",
                                    "case when isnull(sum(FPERSONNUM2),0) = 0 then 0 else isnull(sum(FRealAmt2),0)*1.0/sum(FPERSONNUM2) end");
                                summarySql.Append(",");
                                break;
                            // Occupancy over all shops is total guests times 100 over total seats.
                            // For example, 120 guests on 80 seats gives 150.
                            case "FAttendance1":
                                summarySql.AppendFormat("case when isnull(sum(FTOTALPERSONNUM),0) = 0 then 0 " +
                                    "else isnull(sum(FPERSONNUM1),0)*100.0/sum(FTOTALPERSONNUM) end AS {0}", sumField.Key);
                                summarySql.Append(",");
                                break;
                            case "FAttendance2":
                                summarySql.AppendFormat("case when isnull(sum(FTOTALPERSONNUM),0) = 0 then 0 " +
                                    "else isnull(sum(FPERSONNUM2),0)*100.0/sum(FTOTALPERSONNUM) end AS {0}", sumField.Key);
                                summarySql.Append(",");
                                break;
                            // Percentage-point difference between the two rebuilt occupancy
                            // values, matching the row-level FAttendance3.
                            case "FAttendance3":
                                summarySql.AppendFormat("(({1})-({2})) AS {0}"
                                    , sumField.Key,
                                    "case when isnull(sum(FTOTALPERSONNUM),0) = 0 then 0 else isnull(sum(FPERSONNUM1),0)*100.0/sum(FTOTALPERSONNUM) end",
                                    "case when isnull(sum(FTOTALPERSONNUM),0) = 0 then 0 else isnull(sum(FPERSONNUM2),0)*100.0/sum(FTOTALPERSONNUM) end");
                                summarySql.Append(",");
                                break;
                            // Turnover over all shops is total bills times 100 over total rooms.
                            // For example, 30 bills on 20 rooms gives 150.
                            case "FRockOverRate1":
                                summarySql.AppendFormat("case when isnull(sum(FTOTALTABLECOUNT),0) = 0 then 0 " +
                                    "else isnull(sum(FTABLECOUNT1),0)*100.0/sum(FTOTALTABLECOUNT) end AS {0}", sumField.Key);
                                summarySql.Append(",");
                                break;
                            case "FRockOverRate2":
                                summarySql.AppendFormat("case when isnull(sum(FTOTALTABLECOUNT),0) = 0 then 0 " +
                                    "else isnull(sum(FTABLECOUNT2),0)*100.0/sum(FTOTALTABLECOUNT) end AS {0}", sumField.Key);
                                summarySql.Append(",");
                                break;
                            // Percentage-point difference between the two rebuilt turnover values.
                            case "FRockOverRate3":
                                summarySql.AppendFormat("(({1})-({2})) AS {0}"
                                    , sumField.Key,
                                    "case when isnull(sum(FTOTALTABLECOUNT),0) = 0 then 0 else isnull(sum(FTABLECOUNT1),0)*100.0/sum(FTOTALTABLECOUNT) end",
                                    "case when isnull(sum(FTOTALTABLECOUNT),0) = 0 then 0 else isnull(sum(FTABLECOUNT2),0)*100.0/sum(FTOTALTABLECOUNT) end");
                                summarySql.Append(",");
                                break;
                            // Any other NONE key is skipped and adds no comma.
                            default:
                                break;
                        }
                        // Leaves the outer switch after the key-based expression.
                        break;
                }
            }

            // Drops the comma left after the last expression. This needs at least one expression
            // to have been appended, since Remove cannot start at -1.
            summarySql.Remove(summarySql.Length - 1, 1);
            // The result is only the select list, with no SELECT or FROM.
            return summarySql.ToString();
        }

        /// <summary>
        /// 设置精度控制字段
        /// 
        /// </summary>
        protected void SetDecimalControl()
        {
            // One entry per listed column, each naming FDecimal as the source of its precision.
            // The SQL sets FDecimal to 2 on every row.
            List<DecimalControlField> decimalControlFieldList = new List<DecimalControlField>();
            // Reused for each entry in the loop below.
            DecimalControlField decimalControlField = null;

            // Plain counts (FPERSONNUM1 to 3, the bill counts and the room totals) are not listed.
            // FPERSONNUM4 is listed because it is a percentage.
            List<string> decimalControlColumnList = new List<string>()
            {
                "FBILLAMT1",
                "FBILLAMT2",
                "FBILLAMT3",
                "FBILLAMT4",
                "FRealAmt1",
                "FRealAmt2",
                "FRealAmt3",
                "FRealAmt4",
                "FTOTALAMT1",
                "FTOTALAMT2",
                "FTOTALAMT3",
                "FTOTALAMT4",
                "FPERSONNUM4",
                "FAvgAmt1",
                "FAvgAmt2",
                "FAvgAmt3",
                "FAvgAmt4",
                "FAttendance1",
                "FAttendance2",
                "FAttendance3",
                "FRockOverRate1",
                "FRockOverRate2",
                "FRockOverRate3",
                "FDiscAmt1",
                "FDiscAmt2",
                "FDiscAmt3",
                "FDiscAmt4",
                "FFoodAmt1",
                "FFoodAmt2",
                "FFoodAmt3",
                "FFoodAmt4",
                "FDiscFoodAmt1",
                "FDiscFoodAmt2",
                "FDiscFoodAmt3",
                "FDiscFoodAmt4",
                "FSingleAmt1",
                "FSingleAmt2",
                "FSingleAmt3",
                "FSingleAmt4"
            };

            // Each column gets its own DecimalControlField, all pointing at the same FDecimal
            // column.
            foreach (var decimalControlColumn in decimalControlColumnList)
            {
                //创建控制字段
                decimalControlField = new DecimalControlField()
                {
                    ByDecimalControlFieldName = decimalControlColumn,
                    DecimalControlFieldName = "FDecimal" //上述控制字段里专门维护了一个精度字段“FDecimal”
                };

                // Entries are added in list order.
                decimalControlFieldList.Add(decimalControlField);
            }


            //将DecimalControList整个集合赋给ReportService属性
            this.ReportProperty.DecimalControlFieldList = decimalControlFieldList;
        }

        //初始化方法里，调用一次该方法即可。
        public override void Initialize()
        {
            // Sets the report type before the other properties and before base.Initialize.
            this.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            // FOrgId holds one value per row, because the SQL groups each period by shop.
            this.ReportProperty.BillKeyFieldName = "FOrgId";
            this.ReportProperty.SimpleAllCols = false;
            //这个也必须设置为true，合计才会生效
            this.ReportProperty.IsGroupSummary = true;
            // Each call replaces DecimalControlFieldList with a new list, so calling it twice does
            // not duplicate entries.
            this.SetDecimalControl();
            // Called after this service's ReportProperty settings are in place.
            base.Initialize();
        }
    }
}
