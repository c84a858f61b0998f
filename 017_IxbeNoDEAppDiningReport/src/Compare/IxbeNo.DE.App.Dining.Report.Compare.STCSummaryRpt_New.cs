/*
 * Produces a same-period comparison of settled POS bills for each shop. Totals for a current and
 * an earlier date range are summed into two temporary tables, joined with each shop's room and
 * seat totals, and written as one row per shop into the table the report framework supplies.
 * Initialize sets report properties, the header and title methods describe the output,
 * BuilderReportSqlAndTempTable fills the table, GetReportData reads it back, and the two summary
 * methods build the totals row. The selected orgs and four dates come from the custom filter, and
 * column keys must agree across header, SQL aliases, summary lists and decimal list.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Globalization;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core.Report;


namespace IxbeNo.DE.App.Dining.Report.Compare
{
    /// <summary>
    /// Server-side report plugin built on SysReportBaseService. Each measure is a column group
    /// whose children end in 1 (current period), 2 (earlier period), 3 (current minus earlier) and
    /// 4 (percentage change against the earlier period), and the header, the SQL and the summary
    /// code all rely on that suffix scheme.
    /// </summary>
    [Description("同期对比分析报表（新）—服务端插件")]
    public class STCSummaryRpt_New : SysReportBaseService
    {
        #region 初始化

        /// <summary>
        /// Sets up the report before any data is fetched: a normal report keyed by FOrgId with a
        /// summary row, plus the list of columns whose decimals follow FDecimal.
        /// </summary>
        public override void Initialize()
        {
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            // Ties each row to the FOrgId column, which the data SQL fills with the shop id under
            // that alias, so renaming either side breaks the link.
            this.ReportProperty.BillKeyFieldName = "FOrgId";
            this.ReportProperty.SimpleAllCols = false;

            // Turns on the totals row; which columns it covers and how each is computed come from
            // GetSummaryColumnInfo and GetSummaryColumsSQL.
            this.ReportProperty.IsGroupSummary = true;

            // Fills ReportProperty.DecimalControlFieldList; it runs before base.Initialize, so the
            // list is already set when the base class initializes.
            SetDecimalControl();
            base.Initialize();
        }
        #endregion

        #region 全局变量
        /// <summary>
        /// Default sort column; it becomes the ORDER BY of ROW_NUMBER in the data SQL, so
        /// FIDENTITYID numbers the rows by org id.
        /// </summary>
        protected string DefaultOrder
        {
            get
            {
                return "FOrgId"; //默认的排序条件，当没有单击表头排序时使用
            }
        }

        /// <summary>
        /// Name of an extra column that the data SQL adds to every row with the constant value 0.
        /// </summary>
        public string FSTCOrder
        {
            get
            {
                return "FSTCOrder";
            }
        }

        #endregion

        #region 获取报表表头机构
        /// <summary>
        /// 得到报表的表头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Each key added here names a column of the result table built by
            // BuilderReportSqlAndTempTable, so a header key and its SQL alias have to change
            // together.
            ReportHeader header = new ReportHeader();
            header.AddChild("FOrgId", new LocaleValue("组织ID", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, false);
            header.AddChild("FORGANIZATIONNAME", new LocaleValue(ResManager.LoadKDString("组织", "016032000000623"), this.Context.UserLocale.LCID));
            header.AddChild("FTOTALPERSONNUM", new LocaleValue("座位总数", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, false);
            header.AddChild("FTOTALTABLECOUNT", new LocaleValue("房台总数", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, false);
            header.AddChild("FTABLECOUNT1", new LocaleValue("本期账单数", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, false);
            header.AddChild("FTABLECOUNT2", new LocaleValue("上期账单数", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, false);
            // FDecimal holds the precision value; the SQL writes 2 into it on every row and
            // SetDecimalControl points the listed money and rate columns at it.
            header.AddChild("FDecimal", new LocaleValue("精度", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, false);

            // Each group below is a parent column given a caption and then four children in the
            // order current, earlier, difference, percentage change; the suffix digit is what the
            // SQL and the summary lists rely on.
            ListHeader billAmtGroup = header.AddChild();
            billAmtGroup.Caption = new LocaleValue("结账金额", this.Context.UserLocale.LCID);
            billAmtGroup.AddChild("FBILLAMT1", new LocaleValue("本期", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            billAmtGroup.AddChild("FBILLAMT2", new LocaleValue("上期", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            billAmtGroup.AddChild("FBILLAMT3", new LocaleValue("增减额", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            billAmtGroup.AddChild("FBILLAMT4", new LocaleValue("增减比", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);

            ListHeader hSubGroup = header.AddChild();
            hSubGroup.Caption = new LocaleValue("原单金额", this.Context.UserLocale.LCID);
            hSubGroup.AddChild("FRealAmt1", new LocaleValue("本期", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            hSubGroup.AddChild("FRealAmt2", new LocaleValue("上期", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            hSubGroup.AddChild("FRealAmt3", new LocaleValue("增减额", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            hSubGroup.AddChild("FRealAmt4", new LocaleValue("增减比", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);

            ListHeader discAmtGroup = header.AddChild();
            discAmtGroup.Caption = new LocaleValue("优惠金额", this.Context.UserLocale.LCID);
            discAmtGroup.AddChild("FDiscAmt1", new LocaleValue("本期", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            discAmtGroup.AddChild("FDiscAmt2", new LocaleValue("上期", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            discAmtGroup.AddChild("FDiscAmt3", new LocaleValue("增减额", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            discAmtGroup.AddChild("FDiscAmt4", new LocaleValue("增减比", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);

            ListHeader foodAmtGroup = header.AddChild();
            foodAmtGroup.Caption = new LocaleValue("原价食品金额", this.Context.UserLocale.LCID);         
            foodAmtGroup.AddChild("FFoodAmt1", new LocaleValue("本期", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            foodAmtGroup.AddChild("FFoodAmt2", new LocaleValue("上期", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            foodAmtGroup.AddChild("FFoodAmt3", new LocaleValue("增减额", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            foodAmtGroup.AddChild("FFoodAmt4", new LocaleValue("增减比", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);

            ListHeader discFoodAmtGroup = header.AddChild();
            discFoodAmtGroup.Caption = new LocaleValue("折后食品金额", this.Context.UserLocale.LCID);
            discFoodAmtGroup.AddChild("FDiscFoodAmt1", new LocaleValue("本期", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            discFoodAmtGroup.AddChild("FDiscFoodAmt2", new LocaleValue("上期", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            discFoodAmtGroup.AddChild("FDiscFoodAmt3", new LocaleValue("增减额", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            discFoodAmtGroup.AddChild("FDiscFoodAmt4", new LocaleValue("增减比", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);

            ListHeader personNumGroup = header.AddChild();
            personNumGroup.Caption = new LocaleValue("消费人数", this.Context.UserLocale.LCID);
            personNumGroup.AddChild("FPERSONNUM1", new LocaleValue("本期", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            personNumGroup.AddChild("FPERSONNUM2", new LocaleValue("上期", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            personNumGroup.AddChild("FPERSONNUM3", new LocaleValue("增减额", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            personNumGroup.AddChild("FPERSONNUM4", new LocaleValue("增减比", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);

            ListHeader perPersonGroup = header.AddChild();
            perPersonGroup.Caption = new LocaleValue("人均消费", this.Context.UserLocale.LCID);
            perPersonGroup.AddChild("FAvgAmt1", new LocaleValue("本期", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);                  
            perPersonGroup.AddChild("FAvgAmt2", new LocaleValue("上期", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            perPersonGroup.AddChild("FAvgAmt3", new LocaleValue("增减额", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            perPersonGroup.AddChild("FAvgAmt4", new LocaleValue("增减比", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);

            ListHeader perBillGroup = header.AddChild();
            perBillGroup.Caption = new LocaleValue("单均消费", this.Context.UserLocale.LCID);
            perBillGroup.AddChild("FSingleAmt1", new LocaleValue("本期", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            perBillGroup.AddChild("FSingleAmt2", new LocaleValue("上期", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            perBillGroup.AddChild("FSingleAmt3", new LocaleValue("增减额", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            perBillGroup.AddChild("FSingleAmt4", new LocaleValue("增减比", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);

            // The seat-rate and table-turn groups stop at the difference column, because the SQL
            // produces no percentage-change column for these two rates.
            ListHeader seatRateGroup = header.AddChild();
            seatRateGroup.Caption = new LocaleValue("上座率", this.Context.UserLocale.LCID);
            seatRateGroup.AddChild("FAttendance1", new LocaleValue("本期", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            seatRateGroup.AddChild("FAttendance2", new LocaleValue("上期", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            seatRateGroup.AddChild("FAttendance3", new LocaleValue("增减额", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);

            ListHeader tableTurnRateGroup = header.AddChild();
            tableTurnRateGroup.Caption = new LocaleValue("翻台率", this.Context.UserLocale.LCID);
            tableTurnRateGroup.AddChild("FRockOverRate1", new LocaleValue("本期", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            tableTurnRateGroup.AddChild("FRockOverRate2", new LocaleValue("上期", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);
            tableTurnRateGroup.AddChild("FRockOverRate3", new LocaleValue("增减额", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal);

            return header;
        }
        #endregion

        #region 获取报表标题
        /// <summary>
        /// 得到报表标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // The custom filter holds FOrgId and the four dates entered on the query form;
            // GetDataByKey reads them as strings.
            DynamicObject customFilter = filter.FilterParameter.CustomFilter; // 取查询界面上的自定义参数

            // With no org selected, the default titles are returned and none of the date titles
            // are built.
            if (customFilter["FOrgId"] == null || string.IsNullOrWhiteSpace(customFilter["FOrgId"].ToString())) //没有选择组织
            {
                return base.GetReportTitles(filter);
            }

            // When the FOrgId text read through GetDataByKey is empty, this title object is
            // returned with no entries.
            ReportTitles title = new ReportTitles();
            //数据，选择“本期开始日期，本期结束日期，上期开始日期，上期结束日期”
            if (this.GetDataByKey(customFilter, "FOrgId").Length > 0)
            {
                // Each date title is added only when its value is not blank and is shown in the
                // current culture's short date format, so a partly filled form gives a partial
                // title.
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FThisBeginDate")))
                    title.AddTitle("FThisBeginDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FThisBeginDate")).ToShortDateString());
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FThisEndDate")))
                    title.AddTitle("FThisEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FThisEndDate")).ToShortDateString());
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FLastBeginDate")))
                    title.AddTitle("FLastBeginDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FLastBeginDate")).ToShortDateString());
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FLastEndDate")))
                    title.AddTitle("FLastEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FLastEndDate")).ToShortDateString());
            }

            return title;
        }
        #endregion

        #region 取数（组装SQL语句）
        /// <summary>
        /// Fills tableName with one row per selected shop by building a single batch of three SQL
        /// statements and executing it once: two SELECT INTO statements aggregate the current and
        /// earlier periods into temporary tables, and a third compares them and writes the final
        /// rows.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter; // 取查询界面上的自定义参数
            // Returning here means this method writes nothing into tableName.
            if (customFilter["FOrgId"] == null || string.IsNullOrWhiteSpace(customFilter["FOrgId"].ToString())) //没有选择组织
            {
                return;
            }
            //SQL参数组织
            string thisBeginDate = Convert.ToDateTime(this.GetDataByKey(customFilter, "FThisBeginDate")).ToString("yyyy-MM-dd");
            // Unlike the title code, the dates are converted without a blank check, so all four
            // are required here; each is reduced to yyyy-MM-dd text for the SQL string.
            string thisEndDate = Convert.ToDateTime(this.GetDataByKey(customFilter, "FThisEndDate")).ToString("yyyy-MM-dd");
            // GetSplitTableSQL is given the date range for each POS table, and its result is
            // pasted where a table name stands in the FROM and JOIN clauses, so it has to be text
            // the database accepts as a table source.
            string sPOS_Bill = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_Bill", thisBeginDate, thisEndDate);
            string sPOS_BillState = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillState", thisBeginDate, thisEndDate);
            string sPOS_BillBalance = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillBalance", thisBeginDate, thisEndDate);
            string sPOS_BillFood = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillFood", thisBeginDate, thisEndDate);

            // The earlier period goes through the same steps with its own dates, so the two
            // periods can be read from different split-table sources.
            string lastBeginDate = Convert.ToDateTime(this.GetDataByKey(customFilter, "FLastBeginDate")).ToString("yyyy-MM-dd");
            string lastEndDate = Convert.ToDateTime(this.GetDataByKey(customFilter, "FLastEndDate")).ToString("yyyy-MM-dd");
            string L_sPOS_Bill = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_Bill", lastBeginDate, lastEndDate);
            string L_sPOS_BillState = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillState", lastBeginDate, lastEndDate);
            string L_sPOS_BillBalance = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillBalance", lastBeginDate, lastEndDate);
            string L_sPOS_BillFood = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillFood", lastBeginDate, lastEndDate);

            // Two fresh temporary table names: the first receives the current-period aggregates as
            // {17}, the second the earlier-period aggregates as {18}; both are created by SELECT
            // INTO inside the batch.
            string thisPeriodTable = this.GetTmpTableName();
            // In the comparison statement, per-person spend is FRealAmt / PERSONNUM, per-bill
            // spend is BILLAMT / TABLECOUNT, seat rate is PERSONNUM * 100 / total seats and
            // table-turn rate is TABLECOUNT * 100 / room count, each 0 when its divisor is 0; for
            // example 300 guests over 200 seats give a seat rate of 150.
            string lastPeriodTable = this.GetTmpTableName();

            // Placeholders in the format string: {0} sort column, {1} target table, {2} FSTCOrder,
            // {3} user locale for the org name, {4}/{5} current dates, {6}/{7} earlier dates, {8}
            // org id list, {9}-{12} current bill, bill state, bill food and bill balance sources,
            // {13}-{16} the same for the earlier period, {17}/{18} the two temporary tables.
            StringBuilder sb = new StringBuilder();

            // Each period keeps bills with a cashier and bill state 49 whose ShopDay runs from the
            // begin day up to, but not including, the day after the end day, so the whole end day
            // counts even when ShopDay carries a time. Food and balance rows are first grouped to
            // one row per shop and bill, so the LEFT JOINs add at most one row per bill and
            // COUNT(PB.BILLID) stays a bill count. FRealAmt is debit minus credit over balance
            // rows other than 'BAMT'. A bill with no food rows gets a NULL deducted amount, so SUM
            // leaves it out of FDiscAmt and FDISCFOODAMT.
            sb.AppendLine(string.Format(@"/*dialect*/select PB.FSHOPID,TOOL.FNAME AS FORGANIZATIONNAME,
    SUM(PBS.PERSONNUM) AS PERSONNUM, --消费人数
    COUNT(PB.BILLID) AS TABLECOUNT,  --账单数
    SUM(PBS.BILLAMT) AS BILLAMT,   --账单金额
    SUM(PBF.TOTALAMT) AS TOTALAMT,   --食品分类金额
    SUM(BS.FRealAmt) as FRealAmt,--原单金额
    SUM(PBS.DiscAmt+PBS.DiscPerAmt+PBF.FSchemeDeductedAmt) as FDiscAmt,--优惠金额
    SUM(PBS.ORDERAMT) as FFoodAmt,--原价食品金额
    SUM(PBS.ORDERAMT-PBS.DiscAmt-PBS.DiscPerAmt-PBF.FSchemeDeductedAmt) as FDISCFOODAMT--折后食品金额
    INTO {17}                            
    from {9} PB
    INNER JOIN {10} PBS ON PB.BILLSTATEID = PBS.BILLSTATEID AND PB.FSHOPID = PBS.FSHOPID  
    LEFT JOIN T_ORG_ORGANIZATIONS_L TOOL with (nolock) ON PB.FSHOPID = TOOL.FORGID AND TOOL.FLOCALEID = {3}
    LEFT JOIN (SELECT FSHOPID,BILLID,SUM(TOTALAMT) AS TOTALAMT,Sum(FSchemeDeductedAmt) AS FSchemeDeductedAmt FROM {11} PBF GROUP BY FSHOPID,BILLID) PBF ON PBF.FSHOPID = PB.FSHOPID AND PBF.BILLID = PB.BILLID
    LEFT JOIN (
			    SELECT FShopID,BillID,sum(ISNULL(Debit,0.0)) FDebit,sum(ISNULL(Credit,0.0)) FCredit,
			    sum(ISNULL(Debit,0.0)-ISNULL(Credit,0.0)) FRealAmt FROM {12} PBB 
			    LEFT JOIN T_BD_SETTLETYPE BS with (nolock) ON PBB.BLNCTYPE=BS.FNUMBER 
			    WHERE BlncType<>'BAMT' 
			    GROUP BY FShopID,BillID
			    ) BS ON PB.FShopID=BS.FShopID AND PB.BillID=BS.BillID
    WHERE PB.CASHEMPID IS NOT NULL AND PBS.BILLSTATE = 49   
    AND PB.ShopDay >= '{4}' AND PB.ShopDay < DATEADD(DD, 1, '{5}') 
    AND PB.FSHOPID IN ({8}) 
    GROUP BY PB.FSHOPID,TOOL.FNAME

select PB.FSHOPID,TOOL.FNAME AS ORGANIZATIONNAME,
	SUM(PBS.PERSONNUM) AS PERSONNUM,
	COUNT(PB.BILLID) AS TABLECOUNT,
	SUM(PBS.BILLAMT) AS BILLAMT,
	SUM(PBF.TOTALAMT) AS TOTALAMT,
	SUM(BS.FRealAmt) as FRealAmt,--原单金额
	SUM(PBS.DiscAmt+PBS.DiscPerAmt+PBF.FSchemeDeductedAmt) as FDiscAmt,--优惠金额
	SUM(PBS.ORDERAMT) as FFoodAmt,--原价食品金额
	SUM(PBS.ORDERAMT-PBS.DiscAmt-PBS.DiscPerAmt-PBF.FSchemeDeductedAmt) as FDISCFOODAMT--折后食品金额
    INTO {18}
	from {13} PB
	INNER JOIN {14} PBS ON PB.BILLSTATEID = PBS.BILLSTATEID AND PB.FSHOPID = PBS.FSHOPID  
	LEFT JOIN T_ORG_ORGANIZATIONS_L TOOL with (nolock) ON PB.FSHOPID = TOOL.FORGID AND TOOL.FLOCALEID = {3}
	LEFT JOIN (SELECT FSHOPID,BILLID,SUM(TOTALAMT) AS TOTALAMT,Sum(FSchemeDeductedAmt) AS FSchemeDeductedAmt FROM {15} PBF GROUP BY FSHOPID,BILLID) PBF ON PBF.FSHOPID = PB.FSHOPID AND PBF.BILLID = PB.BILLID
	LEFT JOIN (
				SELECT FShopID,BillID,sum(ISNULL(Debit,0.0)) FDebit,sum(ISNULL(Credit,0.0)) FCredit,
				sum(ISNULL(Debit,0.0)-ISNULL(Credit,0.0)) FRealAmt FROM {16} PBB 
				LEFT JOIN T_BD_SETTLETYPE BS with (nolock) ON PBB.BLNCTYPE=BS.FNUMBER 
				WHERE BlncType<>'BAMT' 
				GROUP BY FShopID,BillID
				) BS ON PB.FShopID=BS.FShopID AND PB.BillID=BS.BillID
	WHERE PB.CASHEMPID IS NOT NULL AND PBS.BILLSTATE = 49   
	AND PB.ShopDay >= '{6}' AND PB.ShopDay < DATEADD(DD, 1, '{7}') 
	AND PB.FSHOPID IN ({8}) 
	GROUP BY PB.FSHOPID,TOOL.FNAME

select *,ROW_NUMBER() OVER(order by {0}) FIDENTITYID into {1} 
    FROM (SELECT newid() FROWID,0 {2},* 
            from (SELECT A.FOrgId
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
                    ,A.FDISCAMT1
                    ,A.FDISCAMT2
                    ,A.FDISCAMT3
                    ,A.FDISCAMT4
                    ,A.FFOODAMT1
                    ,A.FFOODAMT2
                    ,A.FFOODAMT3
                    ,A.FFOODAMT4
                    ,A.FDISCFOODAMT1
                    ,A.FDISCFOODAMT2
                    ,A.FDISCFOODAMT3
                    ,A.FDISCFOODAMT4
                    ,A.FPERSONNUM1    
                    ,A.FPERSONNUM2
                    ,A.FPERSONNUM3
                    ,A.FPERSONNUM4
                    ,A.FAvgAmt1
                    ,A.FAvgAmt2
                    ,(A.FAvgAmt1-A.FAvgAmt2) AS FAvgAmt3
                    ,(CASE WHEN A.FAvgAmt2 = 0 THEN 0 ELSE (A.FAvgAmt1-A.FAvgAmt2)*100.0/A.FAvgAmt2 END) AS FAvgAmt4
                    ,A.FSingleAmt1
                    ,A.FSingleAmt2
                    ,(A.FSingleAmt1 - A.FSingleAmt2) AS FSingleAmt3
                    ,(CASE WHEN A.FSingleAmt2 = 0 THEN 0 ELSE (A.FSingleAmt1 - A.FSingleAmt2)*100.0/A.FSingleAmt2 END) AS FSingleAmt4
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
	                    ,ISNULL(PD2.BILLAMT,0) AS FBILLAMT2
	                    ,(PD1.BILLAMT - ISNULL(PD2.BILLAMT,0)) as FBILLAMT3
	                    ,(CASE WHEN ISNULL(PD2.BILLAMT,0) = 0 THEN 0 ELSE (PD1.BILLAMT - ISNULL(PD2.BILLAMT,0))*100.0/ISNULL(PD2.BILLAMT,0) END) as FBILLAMT4
	                    ,PD1.FRealAmt AS FRealAmt1
	                    ,ISNULL(PD2.FRealAmt,0) AS FRealAmt2
	                    ,(PD1.FRealAmt - ISNULL(PD2.FRealAmt,0)) as FRealAmt3
	                    ,(CASE WHEN ISNULL(PD2.FRealAmt,0) = 0 THEN 0 ELSE (PD1.FRealAmt - ISNULL(PD2.FRealAmt,0))*100.0/ISNULL(PD2.FRealAmt,0) END) as FRealAmt4
	                    ,PD1.FDISCAMT AS FDISCAMT1
                        ,ISNULL(PD2.FDISCAMT,0) AS FDISCAMT2
                        ,( PD1.FDISCAMT - ISNULL(PD2.FDISCAMT,0) ) AS FDISCAMT3
                        ,(CASE WHEN ISNULL(PD2.FDISCAMT,0) = 0 THEN 0 ELSE ( PD1.FDISCAMT - ISNULL(PD2.FDISCAMT,0) ) * 100.0 / ISNULL(PD2.FDISCAMT,0) END) AS FDISCAMT4
                        ,PD1.FFOODAMT AS FFOODAMT1
                        ,ISNULL(PD2.FFOODAMT,0) AS FFOODAMT2
                        ,( PD1.FFOODAMT - ISNULL(PD2.FFOODAMT,0) ) AS FFOODAMT3
                        ,(CASE WHEN ISNULL(PD2.FFOODAMT,0) = 0 THEN 0 ELSE ( PD1.FFOODAMT - ISNULL(PD2.FFOODAMT,0) ) * 100.0 / ISNULL(PD2.FFOODAMT,0) END) AS FFOODAMT4
                        ,PD1.FDISCFOODAMT AS FDISCFOODAMT1
                        ,ISNULL(PD2.FDISCFOODAMT,0) AS FDISCFOODAMT2
                        ,( PD1.FDISCFOODAMT - ISNULL(PD2.FDISCFOODAMT,0) ) AS FDISCFOODAMT3
                        ,(CASE WHEN ISNULL(PD2.FDISCFOODAMT,0) = 0 THEN 0 ELSE ( PD1.FDISCFOODAMT - ISNULL(PD2.FDISCFOODAMT,0) ) * 100.0 / ISNULL(PD2.FDISCFOODAMT,0) END) AS FDISCFOODAMT4
	                    ,PD1.PERSONNUM AS FPERSONNUM1
	                    ,ISNULL(PD2.PERSONNUM,0) AS FPERSONNUM2
	                    ,(PD1.PERSONNUM - ISNULL(PD2.PERSONNUM,0)) as FPERSONNUM3
                        ,(CASE WHEN ISNULL(PD2.PERSONNUM,0) = 0 THEN 0 ELSE (PD1.PERSONNUM - ISNULL(PD2.PERSONNUM,0))*100.0/ISNULL(PD2.PERSONNUM,0) END) as FPERSONNUM4
	                    ,(CASE WHEN PD1.PERSONNUM = 0 THEN 0 ELSE PD1.FRealAmt*1.0/PD1.PERSONNUM END ) AS FAvgAmt1
	                    ,(CASE WHEN ISNULL(PD2.PERSONNUM,0) = 0 THEN 0 ELSE ISNULL(PD2.FRealAmt,0)*1.0/ISNULL(PD2.PERSONNUM,0) END ) AS FAvgAmt2
                        ,(CASE WHEN PD1.TABLECOUNT = 0 THEN 0 ELSE PD1.BillAmt/PD1.TABLECOUNT END) AS FSingleAmt1
                        ,(CASE WHEN ISNULL(PD2.TABLECOUNT,0) = 0 THEN 0 ELSE ISNULL(PD2.BillAmt,0)/ISNULL(PD2.TABLECOUNT,0) END) AS FSingleAmt2
	                    ,(CASE WHEN TD.TOTALPERSONNUM = 0 THEN 0 ELSE PD1.PERSONNUM*100.0/TD.TOTALPERSONNUM END ) AS FAttendance1
	                    ,(CASE WHEN TD.TOTALPERSONNUM = 0 THEN 0 ELSE ISNULL(PD2.PERSONNUM,0)*100.0/TD.TOTALPERSONNUM END ) AS FAttendance2
	                    ,(CASE WHEN TD.TOTALTableCount = 0 THEN 0 ELSE PD1.TABLECOUNT*100.0/TD.TOTALTableCount END ) AS FRockOverRate1
	                    ,(CASE WHEN TD.TOTALTableCount = 0 THEN 0 ELSE ISNULL(PD2.TABLECOUNT,0)*100.0/TD.TOTALTableCount END ) AS FRockOverRate2
	                    FROM {17} PD1
	                    LEFT JOIN {18} PD2 ON PD1.FSHOPID = PD2.FSHOPID
	                    LEFT JOIN(  
				                    select FUSEORGID,sum(PERSONNUM) as  TOTALPERSONNUM ,COUNT(FID) as TOTALTableCount from POS_ROOMS PR with (nolock) group by FUSEORGID
			                    ) TD ON TD.FUSEORGID = PD1.FSHOPID  --人数为0的房台也算在内
                    ) A
                ) BBB
        ) CCC "
        , DefaultOrder
        , tableName
        , FSTCOrder
        , Context.UserLocale.LCID
        , thisBeginDate
        , thisEndDate
        , lastBeginDate
        , lastEndDate
        , this.GetOrgIdList(customFilter)
        , sPOS_Bill, sPOS_BillState, sPOS_BillFood, sPOS_BillBalance
        , L_sPOS_Bill, L_sPOS_BillState, L_sPOS_BillFood, L_sPOS_BillBalance
        , thisPeriodTable
        , lastPeriodTable
                ));      
            // The third statement reads both temporary tables, so they must be created earlier in
            // the same batch. It starts from current-period rows and LEFT JOINs the earlier ones,
            // so a shop without earlier bills shows zeros for period 2, while a shop with earlier
            // bills only does not appear. Percentages are (current - earlier) * 100 / earlier, and
            // 0 when earlier is 0: 1200 against 1000 gives 20. A shop without POS_ROOMS rows gets
            // NULL totals, and since NULL = 0 is not true its rates come out NULL.
            DBUtils.Execute(this.Context, sb.ToString());
        }

        /// <summary>
        /// Turns the FOrgId filter text into a comma list of integers for the IN clause. Parts are
        /// split on commas, stripped of spaces and single quotes, and parsed as long with invariant
        /// culture, and any part that fails to parse is dropped; for example "'101', 102,abc"
        /// becomes "101,102". When nothing parses, the result is an empty string.
        /// </summary>
        private string GetOrgIdList(DynamicObject customFilter)
        {
            // RemoveEmptyEntries drops the empty pieces that doubled or trailing commas would
            // leave.
            string[] parts = this.GetDataByKey(customFilter, "FOrgId").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> ids = new List<string>();
            foreach (string part in parts)
            {
                long id;
                // Trim removes only leading and trailing spaces and quotes, so a quote or other
                // text inside a part makes TryParse fail and the part is skipped;
                // NumberStyles.Integer accepts a leading sign and surrounding whitespace.
                if (long.TryParse(part.Trim(' ', '\''), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                {
                    // Re-formatting the parsed value means only digits, with an optional minus
                    // sign, reach the SQL text.
                    ids.Add(id.ToString(CultureInfo.InvariantCulture));
                }
            }
            // Duplicate ids are kept; the IN clause treats them the same as one.
            return string.Join(",", ids.ToArray());
        }
        #endregion

        #region 返回数据结果集给列表显示
        /// <summary>
        /// Reads the filled table back, adding the framework's filter string as WHERE and its sort
        /// string as ORDER BY when each is non-empty; with no sort string the rows come back in no
        /// fixed order.
        /// </summary>
        protected override DataTable GetReportData(string tablename, IRptParams filter)
        {
            string strSql = string.Format(" SELECT * FROM {0} ", tablename);
            string where = filter.FilterParameter.FilterString;
            string orderBy = filter.FilterParameter.SortString;
            if (!string.IsNullOrEmpty(where))
            {
                strSql += string.Format(" where {0} ", where);
            }
            if (!string.IsNullOrEmpty(orderBy))
            {
                strSql += string.Format(" order by {0} ", orderBy);
            }
            // Only the first table of the returned DataSet is used, since the query is a single
            // SELECT.
            return DBUtils.ExecuteDataSet(this.Context, strSql).Tables[0];
        }
        #endregion

        #region 列合计实现
        /// <summary>
        /// 列合计的实现
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Declares which columns the totals row covers. Counts and amounts add up across shops
            // and use plain SUM, while percentages, averages and rates cannot be added, so they
            // use CUSTOMIZE_FORMULA and get their SQL from GetSummaryColumsSQL. A column named in
            // neither list gets no total.
            List<SummaryField> lstSummaryField = new List<SummaryField>();
            string[] sumColumns = new string[] { "FBILLAMT1", "FBILLAMT2", "FBILLAMT3","FRealAmt1", "FRealAmt2", "FRealAmt3", 
                "FDISCAMT1", "FDISCAMT2", "FDISCAMT3","FFOODAMT1", "FFOODAMT2", "FFOODAMT3", "FDISCFOODAMT1", "FDISCFOODAMT2", "FDISCFOODAMT3","FPERSONNUM1","FPERSONNUM2","FPERSONNUM3",
                "FTOTALPERSONNUM","FTOTALTABLECOUNT","FTABLECOUNT1","FTABLECOUNT2" };
            // Every key here needs a matching case in GetSummaryColumsSQL; a key without one falls
            // to the default branch and totals to 0.
            string[] avgColumns = new string[] { "FBILLAMT4","FRealAmt4", "FDISCAMT4", "FFOODAMT4", "FDISCFOODAMT4","FPERSONNUM4", "FAvgAmt1", "FAvgAmt2", "FAvgAmt3", "FAvgAmt4"
                , "FSingleAmt1","FSingleAmt2", "FSingleAmt3", "FSingleAmt4"           
                ,"FAttendance1","FAttendance2","FAttendance3","FRockOverRate1","FRockOverRate2","FRockOverRate3"}; //按公式合计的字段
            SummaryField sumField = null;
            foreach (string item in sumColumns)
            {
                sumField = new SummaryField(item, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM); //合计类型是汇总
                lstSummaryField.Add(sumField);
            }
            foreach (string item in avgColumns)
            {
                sumField = new SummaryField(item, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.CUSTOMIZE_FORMULA); //合计类型是公式法
                lstSummaryField.Add(sumField);
            }
            return lstSummaryField;
        }

        /// <summary>
        /// Builds the select list for the totals row, one "expression AS key" per field joined with
        /// commas. Ratios are recomputed from column sums rather than averaged: two shops with
        /// earlier bill amounts 1000 and 3000 and differences 200 and -300 total -100 * 100 / 4000
        /// = -2.5, not the mean of 20 and -10.
        /// </summary>
        protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            StringBuilder strSB = new StringBuilder();
            foreach (SummaryField sumField in summaryFields)
            {
                switch (sumField.SummaryType)
                {
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.COUNT:

                        strSB.AppendFormat("Count(*) AS {0}", sumField.Key);
                        strSB.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM:

                        strSB.AppendFormat("SUM({0}) AS {0}", sumField.Key);
                        strSB.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.MAX:

                        strSB.AppendFormat("MAX({0}) AS {0}", sumField.Key);
                        strSB.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.MIN:

                        strSB.AppendFormat("MIN({0}) AS {0}", sumField.Key);
                        strSB.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.AVG: //当合计类型为平均值时，指定是按照精确到小数点后10位计算，然后再作截位处理，如果不指定，那么此时是数据库自动转换类型

                        strSB.AppendFormat("ROUND(AVG({0}),10) AS {0}", sumField.Key);
                        strSB.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.CUSTOMIZE_FORMULA: //自定义合计类型一定要把SQL拼好，这里是最麻烦的，所以不建议使用这种合计类型
                        switch (sumField.Key)
                        {
                            // The percentage totals share one pattern: the sum of differences
                            // times 100 over the sum of earlier values, and 0 when that sum is 0
                            // or NULL.
                            case "FBILLAMT4":
                                strSB.AppendFormat(@"case when isnull(sum(FBILLAMT2),0) = 0 then 0 
                                    else isnull(sum(FBILLAMT3),0)*100.0/sum(FBILLAMT2) end AS {0}", sumField.Key);
                                strSB.Append(",");
                                break;
                            case "FRealAmt4":
                                strSB.AppendFormat(@"case when isnull(sum(FRealAmt2),0) = 0 then 0 
                                    else isnull(sum(FRealAmt3),0)*100.0/sum(FRealAmt2) end AS {0}", sumField.Key);
                                strSB.Append(",");
                                break;
                            case "FDISCAMT4":
                                strSB.AppendFormat(@"case when isnull(sum(FDISCAMT2),0) = 0 then 0 
                                    else isnull(sum(FDISCAMT3),0)*100.0/sum(FDISCAMT2) end AS {0}", sumField.Key);
                                strSB.Append(",");
                                break;
                            case "FFOODAMT4":
                                strSB.AppendFormat(@"case when isnull(sum(FFOODAMT2),0) = 0 then 0 
                                    else isnull(sum(FFOODAMT3),0)*100.0/sum(FFOODAMT2) end AS {0}", sumField.Key);
                                strSB.Append(",");
                                break;
                            case "FDISCFOODAMT4":
                                strSB.AppendFormat(@"case when isnull(sum(FDISCFOODAMT2),0) = 0 then 0 
                                    else isnull(sum(FDISCFOODAMT3),0)*100.0/sum(FDISCFOODAMT2) end AS {0}", sumField.Key);
                                strSB.Append(",");
                                break;
                            case "FPERSONNUM4":
                                strSB.AppendFormat(@"case when isnull(sum(FPERSONNUM2),0) = 0 then 0 
                                    else isnull(sum(FPERSONNUM3),0)*100.0/sum(FPERSONNUM2) end AS {0}", sumField.Key);
                                strSB.Append(",");
                                break;
                            // Per-person totals divide the summed real amount by the summed guest
                            // count, the same formula the rows use, so large shops weigh more than
                            // small ones.
                            case "FAvgAmt1":
                                strSB.AppendFormat(@"case when isnull(sum(FPERSONNUM1),0) = 0 then 0 
                                    else isnull(sum(FRealAmt1),0)*1.0/sum(FPERSONNUM1) end AS {0}", sumField.Key);
                                strSB.Append(",");
                                break;
                            case "FAvgAmt2":
                                strSB.AppendFormat(@"case when isnull(sum(FPERSONNUM2),0) = 0 then 0 
                                    else isnull(sum(FRealAmt2),0)*1.0/sum(FPERSONNUM2) end AS {0}", sumField.Key);
                                strSB.Append(",");
                                break;
                            // The difference and percentage totals are built from the two
                            // recomputed averages pasted in as {1} and {2}, not from sums of the
                            // row values: averages of 50 and 40 give 10 here and 25 for FAvgAmt4.
                            case "FAvgAmt3":
                                strSB.AppendFormat(@"(({1})-({2}))AS {0}", sumField.Key
                                    , "case when isnull(sum(FPERSONNUM1),0) = 0 then 0 else isnull(sum(FRealAmt1),0)*1.0/sum(FPERSONNUM1) end"
                                    , "case when isnull(sum(FPERSONNUM2),0) = 0 then 0 else isnull(sum(FRealAmt2),0)*1.0/sum(FPERSONNUM2) end");
                                strSB.Append(",");
                                break;
                            case "FAvgAmt4":
                                strSB.AppendFormat(@" (case when ({2}) = 0 then 0 else (({1})-({2}))*100.0/({2}) end ) AS {0}", sumField.Key
                                    , "case when isnull(sum(FPERSONNUM1),0) = 0 then 0 else isnull(sum(FRealAmt1),0)*1.0/sum(FPERSONNUM1) end"
                                    , "case when isnull(sum(FPERSONNUM2),0) = 0 then 0 else isnull(sum(FRealAmt2),0)*1.0/sum(FPERSONNUM2) end");
                                strSB.Append(",");
                                break;
                            // Per-bill totals divide the summed bill amount by the summed bill
                            // count for each period.
                            case "FSingleAmt1":
                                strSB.AppendFormat(@"case when isnull(sum(FTABLECOUNT1),0) = 0 then 0 
                                    else isnull(sum(FBillAmt1),0)*1.0/sum(FTABLECOUNT1) end AS {0}", sumField.Key);
                                strSB.Append(",");
                                break;
                            case "FSingleAmt2":
                                strSB.AppendFormat(@"case when isnull(sum(FTABLECOUNT2),0) = 0 then 0 
                                    else isnull(sum(FBillAmt2),0)*1.0/sum(FTABLECOUNT2) end AS {0}", sumField.Key);
                                strSB.Append(",");
                                break;
                            case "FSingleAmt3":
                                strSB.AppendFormat(@"(({1})-({2}))AS {0}", sumField.Key
                                    , "case when isnull(sum(FTABLECOUNT1),0) = 0 then 0 else isnull(sum(FBillAmt1),0)*1.0/sum(FTABLECOUNT1) end"
                                    , "case when isnull(sum(FTABLECOUNT2),0) = 0 then 0 else isnull(sum(FBillAmt2),0)*1.0/sum(FTABLECOUNT2) end");
                                strSB.Append(",");
                                break;
                            case "FSingleAmt4":
                                strSB.AppendFormat(@" (case when ({2}) = 0 then 0 else (({1})-({2}))*100.0/({2}) end ) AS {0}", sumField.Key
                                    , "case when isnull(sum(FTABLECOUNT1),0) = 0 then 0 else isnull(sum(FBillAmt1),0)*1.0/sum(FTABLECOUNT1) end"
                                    , "case when isnull(sum(FTABLECOUNT2),0) = 0 then 0 else isnull(sum(FBillAmt2),0)*1.0/sum(FTABLECOUNT2) end");
                                strSB.Append(",");
                                break;
                            // Seat rate divides summed guests by summed seats across shops: 150
                            // guests over 100 seats and 50 guests over 300 seats give 200 * 100 /
                            // 400 = 50, not the mean of 150 and about 16.7.
                            case "FAttendance1":
                                strSB.AppendFormat(@"case when isnull(sum(FTOTALPERSONNUM),0) = 0 then 0 
                                    else isnull(sum(FPERSONNUM1),0)*100.0/sum(FTOTALPERSONNUM) end AS {0}", sumField.Key);
                                strSB.Append(",");
                                break;
                            case "FAttendance2":
                                strSB.AppendFormat(@"case when isnull(sum(FTOTALPERSONNUM),0) = 0 then 0 
                                    else isnull(sum(FPERSONNUM2),0)*100.0/sum(FTOTALPERSONNUM) end AS {0}", sumField.Key);
                                strSB.Append(",");
                                break;
                            // The rate difference subtracts the two recomputed totals, so it
                            // matches the shown period totals rather than the sum of row
                            // differences.
                            case "FAttendance3":
                                strSB.AppendFormat(@"(({1})-({2})) AS {0}", sumField.Key
                                    , "case when isnull(sum(FTOTALPERSONNUM),0) = 0 then 0 else isnull(sum(FPERSONNUM1),0)*100.0/sum(FTOTALPERSONNUM) end"
                                    , "case when isnull(sum(FTOTALPERSONNUM),0) = 0 then 0 else isnull(sum(FPERSONNUM2),0)*100.0/sum(FTOTALPERSONNUM) end");
                                strSB.Append(",");
                                break;
                            // Table-turn totals divide summed bill counts by summed room counts
                            // across shops, in the same way as the seat rate.
                            case "FRockOverRate1":
                                strSB.AppendFormat(@"case when isnull(sum(FTOTALTABLECOUNT),0) = 0 then 0 
                                    else isnull(sum(FTABLECOUNT1),0)*100.0/sum(FTOTALTABLECOUNT) end AS {0}", sumField.Key);
                                strSB.Append(",");
                                break;
                            case "FRockOverRate2":
                                strSB.AppendFormat(@"case when isnull(sum(FTOTALTABLECOUNT),0) = 0 then 0 
                                    else isnull(sum(FTABLECOUNT2),0)*100.0/sum(FTOTALTABLECOUNT) end AS {0}", sumField.Key);
                                strSB.Append(",");
                                break;
                            case "FRockOverRate3":
                                strSB.AppendFormat(@"(({1})-({2})) AS {0}", sumField.Key
                                    , "case when isnull(sum(FTOTALTABLECOUNT),0) = 0 then 0 else isnull(sum(FTABLECOUNT1),0)*100.0/sum(FTOTALTABLECOUNT) end"
                                    , "case when isnull(sum(FTOTALTABLECOUNT),0) = 0 then 0 else isnull(sum(FTABLECOUNT2),0)*100.0/sum(FTOTALTABLECOUNT) end");
                                strSB.Append(",");
                                break;

                            case "FTTOAL":
                                strSB.AppendFormat(@"(0) AS {0}", sumField.Key);
                                strSB.Append(",");
                                break;
                            // Any other formula key still gets an entry, the constant 0, so every
                            // field requested has a column in the totals row.
                            default: //此处default不能为空
                                strSB.AppendFormat(@"(0) AS {0}", sumField.Key);
                                strSB.Append(",");
                                break;
                        }
                        break;
                    // Summary types not handled above also produce the constant 0 for their key.
                    default: //此处default不能为空
                        strSB.AppendFormat(@"(0) AS {0}", sumField.Key);
                        strSB.Append(",");
                        break;
                }
            }
            // Each item was followed by a comma, so one trailing comma is cut off; with an empty
            // field list Length is 0 and Remove(-1, 1) throws ArgumentOutOfRangeException.
            strSB.Remove(strSB.Length - 1, 1); //去除最后一个多余的","号
            return strSB.ToString();
        }
        #endregion


        #region 报表精度设置
        /// <summary>
        /// 设置报表精度
        /// </summary>
        protected void SetDecimalControl()
        {
            // 定义需要做小数控制的字段
            List<DecimalControlField> decimalControlFieldList = new List<DecimalControlField>();
            // Each listed column gets its own DecimalControlField; columns absent from the list,
            // such as FBILLAMT1 or FSingleAmt1, are not tied to FDecimal by this method.
            DecimalControlField decimalControlField = null;
            List<string> fieldNameList = new List<string>() { "FORDERAMT1", "FORDERAMT2", "FORDERAMT3", "FORDERAMT4",
                "FRealAmt1", "FRealAmt2", "FRealAmt3", "FRealAmt4", "FTOTALAMT1", "FTOTALAMT2", "FTOTALAMT3", "FTOTALAMT4" ,"FPERSONNUM4",  
                "FAvgAmt1", "FAvgAmt2", "FAvgAmt3", "FAvgAmt4", "FAttendance1", "FAttendance2", "FAttendance3", "FRockOverRate1", "FRockOverRate2", "FRockOverRate3"};
            foreach (string item in fieldNameList)
            {
                decimalControlField = new DecimalControlField();
                decimalControlField.ByDecimalControlFieldName = item;//需要保留两位小数的列名称
                // FDecimal is filled with 2 on every row by the data SQL, so each listed column
                // shows two decimals.
                decimalControlField.DecimalControlFieldName = "FDecimal";//小数控制的字段给字段赋值
                decimalControlFieldList.Add(decimalControlField);
            }
            // Assigning the list replaces any list already set on ReportProperty.
            this.ReportProperty.DecimalControlFieldList = decimalControlFieldList;
        }
        #endregion
    }
}
