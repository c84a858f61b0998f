/*
 * Adds stock-count gain, loss, net gain/loss, actual balance and consumption columns to an
 * inventory in/out summary report, each with quantity, price and amount.
 * BuilderReportSqlAndTempTable lets the base class fill the report table and then adds the extra
 * columns. It copies gain/loss values from the intermediate snapshot, drops rows outside the user
 * filter, moves gain/loss out of the receive, send and end figures, and derives consumption.
 * QueryTempTableData first runs CYDoYKAction on the result table. That step recomputes gain/loss
 * from accounting sequence rows, marks filter matches, fills expense and group total rows, and
 * saves the table as the snapshot named in zjtablename, which UpdateTemp reads and
 * CloseReportInstance drops. InitPara sets the period range, accounting keys and table choice in
 * fields, so it must run before any SQL-building method.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.FIN.Core;
using IxbeNo.FIN.Core.Object;
using IxbeNo.FIN.HS.App.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using DocumentStatus = IxbeNo.FIN.Core.DocumentStatus;


namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 进销存统计表
    /// </summary>
    [Description("进销存统计表")]
    public class DE_InOutStockSummary : InOutStockSummaryService
    {
        /// <summary>
        /// Accounting system, organization, policy and the inclusive start/end year-period, read
        /// from the filter by InitPara; every SQL builder takes its where-clause values from here.
        /// </summary>
        HSDim hsDim;
        /// <summary>
        /// -1 means not yet resolved: InitPara resets it to -1 and the first GetTable call fixes it
        /// for the rest of the build.
        /// </summary>
        int currTable; // 0 当前表 1：历史表 2：视图
        bool chxNoCostAllot;
        bool chxNoStockAdj;
        /// <summary>
        /// When set, gain/loss amounts come from expense rows keyed per expense item, and those
        /// rows are rolled up into their FISTOTAL 1 rows.
        /// </summary>
        bool chxExpense;
        /// <summary>
        /// When set, year and period become part of the grouping, ordering and merge-matching keys.
        /// </summary>
        bool isDisplayPeriod;
        /// <summary>
        /// 0 makes JoinDimTable join the warehouse dimension table; any other value joins the
        /// stock-organization dimension table.
        /// </summary>
        int dispalyDimType;
        int lCID;
        /// <summary>
        /// After SetGroupByColumnVisiable this holds the ID form of the grouping column, for
        /// example FOWNERID rather than FOWNERNAME, because it is pasted into GROUP BY and ORDER BY
        /// text.
        /// </summary>
        string groupField;
        /// <summary>
        /// Name of the snapshot table created by CYDoYKAction; kept so the next CYDoYKAction or
        /// CloseReportInstance can drop it before it is lost.
        /// </summary>
        string zjtablename;
        /// <summary>
        /// User filter string captured before the base build; when not empty it drives the
        /// FisNotDetel marking and the deletion of unmatched rows.
        /// </summary>
        string TJFilterStr;
        /// <summary>
        /// 获得报表表头，可编辑，以后版本会直接使用ReportHeader创建表头。
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            // Starts from the base header so the five new groups are appended after all the base
            // columns.
            header = base.GetReportHeaders(filter);
            var headChilds = header.GetChilds();
            // Only top-level captions are checked, and only for the Simplified Chinese locale
            // (LCID 2052), where the end-balance group is relabelled as the standard balance
            // because UpdateLastData removes net gain/loss from it.
            foreach (var item in headChilds)
            {
                if ((string)item.Caption == "期末结存" && this.Context.UserLocale.LCID == 2052)
                {
                    item.Caption = new LocaleValue(ResManager.LoadKDString("标准结存", "003041000000458", SubSystemType.GL), this.Context.UserLocale.LCID);
                }
            }
            // Each group gets quantity, price and amount keys that must match the columns
            // AlterTableCoumls adds and the merges and updates fill; a key missing from the table
            // would leave that column empty.
            ListHeader childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue(ResManager.LoadKDString("盘盈", "003203000001352", SubSystemType.GL), this.Context.UserLocale.LCID);
            childHeader.AddChild("FPYDQTY", new LocaleValue(ResManager.LoadKDString("数量", "003041000000457", SubSystemType.GL), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal);
            childHeader.AddChild("FPYPRICE", new LocaleValue(ResManager.LoadKDString("单价", "003041000000460", SubSystemType.GL), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal);
            childHeader.AddChild("FPYAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "003041000000463", SubSystemType.GL), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal);
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue(ResManager.LoadKDString("盘亏", "003203000001352", SubSystemType.GL), this.Context.UserLocale.LCID);
            childHeader.AddChild("FPKDQTY", new LocaleValue(ResManager.LoadKDString("数量", "003041000000457", SubSystemType.GL), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal);
            childHeader.AddChild("FPKPRICE", new LocaleValue(ResManager.LoadKDString("单价", "003041000000460", SubSystemType.GL), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal);
            childHeader.AddChild("FPKAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "003041000000463", SubSystemType.GL), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal);
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue(ResManager.LoadKDString("盈亏", "003203000001354", SubSystemType.GL), this.Context.UserLocale.LCID);
            childHeader.AddChild("FYKDQTY", new LocaleValue(ResManager.LoadKDString("数量", "003041000000457", SubSystemType.GL), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal);
            childHeader.AddChild("FYKPRICE", new LocaleValue(ResManager.LoadKDString("单价", "003041000000460", SubSystemType.GL), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal);
            childHeader.AddChild("FYKAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "003041000000463", SubSystemType.GL), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal);
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue(ResManager.LoadKDString("实际结存", "003203000001357", SubSystemType.GL), this.Context.UserLocale.LCID);
            childHeader.AddChild("FACTIONDQTY", new LocaleValue(ResManager.LoadKDString("数量", "003041000000457", SubSystemType.GL), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal);
            childHeader.AddChild("FACTIONPRICE", new LocaleValue(ResManager.LoadKDString("单价", "003041000000460", SubSystemType.GL), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal);
            childHeader.AddChild("FACTIONAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "003041000000463", SubSystemType.GL), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal);
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue(ResManager.LoadKDString("本期消耗", "003203000001357", SubSystemType.GL), this.Context.UserLocale.LCID);
            childHeader.AddChild("FCONSUMEQTY", new LocaleValue(ResManager.LoadKDString("数量", "003041000000457", SubSystemType.GL), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal);
            childHeader.AddChild("FCONSUMEPRICE", new LocaleValue(ResManager.LoadKDString("单价", "003041000000460", SubSystemType.GL), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal);
            childHeader.AddChild("FCONSUMEAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "003041000000463", SubSystemType.GL), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal);

            // Ties each new column to a precision column of the row: quantities use FQtyDigits,
            // prices FPRICEDIGITS and amounts FDIGITS.
            var DecimalControlFields = ReportProperty.DecimalControlFieldList;
            DecimalControlFields.Add(new DecimalControlField { ByDecimalControlFieldName = "FPYDQTY", DecimalControlFieldName = "FQtyDigits" });
            DecimalControlFields.Add(new DecimalControlField { ByDecimalControlFieldName = "FPYPRICE", DecimalControlFieldName = "FPRICEDIGITS" });
            DecimalControlFields.Add(new DecimalControlField { ByDecimalControlFieldName = "FPYAMOUNT", DecimalControlFieldName = "FDIGITS" });
            DecimalControlFields.Add(new DecimalControlField { ByDecimalControlFieldName = "FPKDQTY", DecimalControlFieldName = "FQtyDigits" });
            DecimalControlFields.Add(new DecimalControlField { ByDecimalControlFieldName = "FPKPRICE", DecimalControlFieldName = "FPRICEDIGITS" });
            DecimalControlFields.Add(new DecimalControlField { ByDecimalControlFieldName = "FPKAMOUNT", DecimalControlFieldName = "FDIGITS" });
            DecimalControlFields.Add(new DecimalControlField { ByDecimalControlFieldName = "FYKDQTY", DecimalControlFieldName = "FQtyDigits" });
            DecimalControlFields.Add(new DecimalControlField { ByDecimalControlFieldName = "FYKPRICE", DecimalControlFieldName = "FPRICEDIGITS" });
            DecimalControlFields.Add(new DecimalControlField { ByDecimalControlFieldName = "FYKAMOUNT", DecimalControlFieldName = "FDIGITS" });
            DecimalControlFields.Add(new DecimalControlField { ByDecimalControlFieldName = "FACTIONDQTY", DecimalControlFieldName = "FQtyDigits" });
            DecimalControlFields.Add(new DecimalControlField { ByDecimalControlFieldName = "FACTIONPRICE", DecimalControlFieldName = "FPRICEDIGITS" });
            DecimalControlFields.Add(new DecimalControlField { ByDecimalControlFieldName = "FACTIONAMOUNT", DecimalControlFieldName = "FDIGITS" });
            DecimalControlFields.Add(new DecimalControlField { ByDecimalControlFieldName = "FCONSUMEQTY", DecimalControlFieldName = "FQtyDigits" });
            DecimalControlFields.Add(new DecimalControlField { ByDecimalControlFieldName = "FCONSUMEPRICE", DecimalControlFieldName = "FPRICEDIGITS" });
            DecimalControlFields.Add(new DecimalControlField { ByDecimalControlFieldName = "FCONSUMEAMOUNT", DecimalControlFieldName = "FDIGITS" });

            ReportProperty.DecimalControlFieldList = DecimalControlFields;
            return header;
        }
        /// <summary>
        /// 报表标题，一级标题。
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return base.GetReportTitles(filter);
        }
        /// <summary>
        /// 创建临时表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            //原始库的数据
            if (filter.FilterParameter.SummaryRows == null || filter.FilterParameter.SummaryRows.Count == 0)
            {
                // With no summary row the report gets one on material code; because InitPara then
                // sees a non-empty SummaryRows, IsGroupSummary becomes true.
                Kingdee.BOS.Core.CommonFilter.SummaryField summaryField = new Kingdee.BOS.Core.CommonFilter.SummaryField(new LocaleValue("物料编码",2052) ,"FMATERIALID");
                filter.FilterParameter.SummaryRows.Add(summaryField);
            }
            // Must come first: the flags, period range, dimension type and table choice it sets
            // are read by every later step.
            InitPara(filter);
            // Sets groupField, which UpdateTemp and InsertSumDataByField use in their ORDER BY and
            // GROUP BY text.
            SetGroupByColumnVisiable(filter);
            // Captured before the base build so later steps can mark and delete rows against the
            // user's own filter.
            TJFilterStr = filter.FilterParameter.FilterString;
            //让明细表查询出来数据，重新打底
            base.BuilderReportSqlAndTempTable(filter, tableName);
            //初始化列
            AlterTableCoumls(tableName);
            //把数据放到临时表
            UpdateTemp(tableName);
            // Removes rows whose FisNotDetel is 1; UpdateDeleteRows clears the mark only on rows
            // matching TJFilterStr, and UpdateTemp carries that mark onto this table by
            // fidentityid.
            if (!ObjectUtils.IsNullOrEmpty(TJFilterStr))
            {
                DeleteNoTJFilter(tableName);
            }
            //更新上期数据
            UpdateLastData(tableName);
            //消耗数据
            UpdateConsumeData(tableName);
        }
        /// <summary>
        /// 重写数据量表查询结果
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="retTableName"></param>
        /// <param name="filterDyo"></param>
        protected override void QueryTempTableData(string tableName, string retTableName, DynamicObject filterDyo)
        {
            // Recomputes gain/loss and totals on the result table and snapshots it before the base
            // class reads it, so the returned rows carry the new columns.
            CYDoYKAction(retTableName);
            base.QueryTempTableData(tableName, retTableName, filterDyo);
        }

        /// <summary>
        /// Steps run in a fixed order: the columns must exist before the quantity merge, FYKPRICE
        /// divides by the FYKDQTY that the quantity merge wrote, and the filter marks are set
        /// before the rollups take min(FisNotDetel). The snapshot is taken last so it holds every
        /// result.
        /// </summary>
        protected void CYDoYKAction(string tablename)
        {
            // Only one snapshot is kept per report instance; the previous one is dropped before a
            // new name is chosen.
            if (!ObjectUtils.IsNullOrEmpty(zjtablename))
            {
                Dorpzjtable(zjtablename);
            }
            // The name is "Temp", then a short-date string with '/' and '-' removed, then a random
            // number from 1000 to 9999 (Random.Next excludes its upper bound).
            zjtablename = "Temp" + new DateTime().ToShortDateString().Replace("/", "").Replace("-", "").ToString() + new Random().Next(1000, 9999);
            // Repeats the column additions on the result table, which may differ from the table
            // the build step altered; existing columns are skipped.
            AlterTableCoumls(tablename);
            //更新盘盈盘亏数据
            UpdateYKSendQty(tablename);
            //更新盘盈盘亏金额
            UpdateYKPriceAmount(tablename);

            //过滤
            if (!ObjectUtils.IsNullOrEmpty(TJFilterStr))
            {
                // Sets the marks before the expense and group rollups so total rows can inherit
                // them through min(FisNotDetel).
                UpdateDeleteRows(tablename, TJFilterStr);
            }
            //费用
            if (chxExpense)
            {
                //把费用插入
                InsertExpenSumData(tablename);
                // Runs after the expense sums reach the FISTOTAL 1 rows. Per-expense FISTOTAL 0
                // rows then lose their gain/loss quantities, net price and actual balance figures
                // but keep their amounts.
                CleanYKQtyPrice(tablename);
            }
            //汇总不用更新数据
            if (!ReportProperty.IsGroupSummary)
            {
                //汇总费用的数据
                InsertSumDataByField(tablename);
            }
            // SELECT INTO creates the snapshot table, so the name must not already exist; the drop
            // above removes the previous snapshot.
            insetintotemp(tablename, zjtablename);
        }
        /// <summary>
        /// 获取数据中合计行相关的数据
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> list = new List<SummaryField>();
            list = base.GetSummaryColumnInfo(filter);
            // Quantities and amounts are summed in total rows; gain, loss, net and actual-balance
            // prices get no summary entry.
            list.Add(new SummaryField("FPYDQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            list.Add(new SummaryField("FPYAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            list.Add(new SummaryField("FPKDQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            list.Add(new SummaryField("FPKAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            list.Add(new SummaryField("FYKDQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            list.Add(new SummaryField("FYKAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            list.Add(new SummaryField("FACTIONDQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            list.Add(new SummaryField("FACTIONAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            list.Add(new SummaryField("FCONSUMEQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            list.Add(new SummaryField("FCONSUMEAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            // FCONSUMEPRICE gets summary type -1, outside the SUM entries above; its total-row
            // value comes from the ratio that GetSummaryColumsSQL appends.
            list.Add(new SummaryField("FCONSUMEPRICE", (Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType)(-1)));
            return list;
        }

        protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            StringBuilder SB = new StringBuilder();
            // The total-row consumption price is summed amount over summed quantity, rounded to 10
            // places, or 0 when the summed quantity is 0. For example, amounts 100 and 200 over
            // quantities 5 and 15 give 300/20 = 15, not the mean of 20 and 13.33.
            SB.Append(" ,case Sum(FCONSUMEQTY)   when 0 then 0 else Round(Sum(FCONSUMEAMOUNT)   /Sum(FCONSUMEQTY),10)    end as FCONSUMEPRICE ");
            return base.GetSummaryColumsSQL(summaryFields) + SB.ToString();
        }
        public override void CloseReportInstance()
        {
            // Drops the snapshot left by the last CYDoYKAction before the base class releases its
            // own resources.
            if (!ObjectUtils.IsNullOrEmpty(zjtablename))
            {
                Dorpzjtable(zjtablename);
            }
            base.CloseReportInstance();
        }
        #region 08
        /// <summary>
        /// Copies filter flags, dimension type and accounting keys from the custom filter into
        /// fields that the SQL builders read.
        /// </summary>
        private void InitPara(IRptParams filterParams)
        {
            DynamicObject filter = filterParams.FilterParameter.CustomFilter;
            this.chxExpense = Convert.ToBoolean(filter["CHXEXPENSE"]);
            this.chxNoStockAdj = Convert.ToBoolean(filter["CHXNOSTOCKADJ"]);

            this.isDisplayPeriod = Convert.ToBoolean(filter["IsDisplayPeriod"]);
            this.chxNoCostAllot = Convert.ToBoolean(filter["CHXNOCOSTALLOT"]);
            this.dispalyDimType = Convert.ToInt32(filter["FDimType"]);
            // IsGroupSummary follows whether any summary rows exist; BuilderReportSqlAndTempTable
            // has already added one when the list was empty.
            if (filterParams.FilterParameter.SummaryRows != null && filterParams.FilterParameter.SummaryRows.Count > 0)
            {
                this.ReportProperty.IsGroupSummary = true;
            }
            else
            {
                this.ReportProperty.IsGroupSummary = false;
            }

            this.lCID = base.Context.UserLocale.LCID;
            // Reset so GetTable decides again between current, history and view tables for this
            // filter's period range.
            currTable = -1;
            long acctSysId = filter.GetValue<long>("ACCTGSYSTEMID_ID");
            long acctOrgId = filter.GetValue<long>("ACCTGORGID_ID");
            long acctPolicyId = filter.GetValue<long>("ACCTPOLICYID_ID");
            // A missing year or period defaults to 1.
            int startYear = filter.GetValue<int>("Year", 1);
            int startPeriod = filter.GetValue<int>("Period", 1);
            int endYear = filter.GetValue<int>("EndYear", 1);
            int endPeriod = filter.GetValue<int>("EndPeriod", 1);
            this.hsDim = new HSDim
            {
                AcctOrgId = acctOrgId,
                AcctPolicyId = acctPolicyId,
                AcctSysId = acctSysId,
                StartYear = startYear,
                StartPeriod = startPeriod,
                EndYear = endYear,
                EndPeriod = endPeriod
            };
        }
        /// <summary>
        /// 设置分组列：按汇总类别确定分组字段，列信息中没有该字段时插入到第一列。
        /// </summary>
        private void SetGroupByColumnVisiable(IRptParams filter)
        {
            // With no filter, custom filter or column list, nothing is set and groupField keeps
            // its previous value.
            if (filter == null || filter.FilterParameter == null || filter.FilterParameter.CustomFilter == null || filter.FilterParameter.ColumnInfo == null || filter.FilterParameter.ColumnInfo.Count == 0)
                return;

            var columns = filter.FilterParameter.ColumnInfo;

            var customFilter = filter.FilterParameter.CustomFilter;

            string groupKey = customFilter["COMBOTotalType"].ToString();

            // A blank type falls back to "0", the material key.
            if (string.IsNullOrWhiteSpace(groupKey))
                groupKey = "0";//默认按物料显示

            // The name form is used first so that the inserted display column shows names for the
            // owner, stock-organization and warehouse groupings.
            groupField = GetGroupByField(groupKey);

            //根据汇总类别 初始化第一列 
            var firstItem = columns.Where(o => o.Key.Equals(groupField, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
            // Only inserted when absent: the column goes to position 0 with ColIndex 0, ahead of
            // the existing columns.
            if (firstItem == null)
            {
                firstItem = new ColumnField();
                firstItem.Key = groupField;
                firstItem.ColIndex = 0;
                filter.FilterParameter.ColumnInfo.Insert(0, firstItem);
            }
            // Switched to the ID form for SQL; for example, key "6" inserts FSTOCKNAME as a column
            // but leaves groupField as FSTOCKID.
            groupField = GetGroupByField(groupKey, false);
        }

        /// <summary>
        /// 获取汇总类别
        /// </summary>
        /// <param name="groupKey">汇总类别</param>
        /// <param name="isColumnName">是否查列名</param>
        /// <returns></returns>
        private string GetGroupByField(string groupKey, bool isColumnName = true)
        {
            // Unknown keys return " FMaterialID" with a leading space. Keys 0 to 3 give the same
            // column in both forms; keys 4 to 6 give a name column when isColumnName is true and
            // an ID column otherwise.
            String groupField = " FMaterialID";
            switch (groupKey)
            {
                case "0":
                    groupField = "FMATERIALID";
                    break;
                case "1":
                    groupField = "FMATERPROPERTY";
                    break;
                case "2":
                    groupField = "FMATERTYPE";
                    break;
                case "3":
                    groupField = "FACCTGRANGEID";
                    break;
                case "4":
                    groupField = isColumnName ? "FOWNERNAME" : "FOWNERID";
                    break;
                case "5":
                    groupField = isColumnName ? "FSTOCKORGNAME" : "FSTOCKORGID";
                    break;
                case "6":
                    groupField = isColumnName ? "FSTOCKNAME" : "FSTOCKID";
                    break;
                default:
                    break;
            }
            return groupField;
        }

        private void AlterTableCoumls(string tableName)
        {
            StringBuilder strSQL = new StringBuilder();
            // Each column is added only when syscolumns shows it missing, so repeated calls on the
            // same table change nothing; all numeric columns are DECIMAL(23,8).
            strSQL.AppendFormat(@"/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FPYDQTY') BEGIN ALTER TABLE {0} ADD FPYDQTY DECIMAL(23,8) DEFAULT(0) END  ", tableName);
            strSQL.AppendFormat(@"/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FPKDQTY') BEGIN ALTER TABLE {0} ADD FPKDQTY DECIMAL(23,8) DEFAULT(0) END  ", tableName);
            strSQL.AppendFormat(@"/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FYKDQTY') BEGIN ALTER TABLE {0} ADD FYKDQTY DECIMAL(23,8) DEFAULT(0) END  ", tableName);

            strSQL.AppendFormat(@"/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FPYPRICE') BEGIN ALTER TABLE {0} ADD FPYPRICE DECIMAL(23,8) DEFAULT(0) END  ", tableName);
            strSQL.AppendFormat(@"/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FPKPRICE') BEGIN ALTER TABLE {0} ADD FPKPRICE DECIMAL(23,8) DEFAULT(0) END  ", tableName);
            strSQL.AppendFormat(@"/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FYKPRICE') BEGIN ALTER TABLE {0} ADD FYKPRICE DECIMAL(23,8) DEFAULT(0) END  ", tableName);

            strSQL.AppendFormat(@"/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FPYAMOUNT') BEGIN ALTER TABLE {0} ADD FPYAMOUNT DECIMAL(23,8) DEFAULT(0) END  ", tableName);
            strSQL.AppendFormat(@"/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FPKAMOUNT') BEGIN ALTER TABLE {0} ADD FPKAMOUNT DECIMAL(23,8) DEFAULT(0) END  ", tableName);
            strSQL.AppendFormat(@"/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FYKAMOUNT') BEGIN ALTER TABLE {0} ADD FYKAMOUNT DECIMAL(23,8) DEFAULT(0) END  ", tableName);

            strSQL.AppendFormat(@"/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FACTIONDQTY') BEGIN ALTER TABLE {0} ADD FACTIONDQTY DECIMAL(23,8) DEFAULT(0) END  ", tableName);
            strSQL.AppendFormat(@"/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FACTIONPRICE') BEGIN ALTER TABLE {0} ADD FACTIONPRICE DECIMAL(23,8) DEFAULT(0) END  ", tableName);
            strSQL.AppendFormat(@"/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FACTIONAMOUNT') BEGIN ALTER TABLE {0} ADD FACTIONAMOUNT DECIMAL(23,8) DEFAULT(0) END  ", tableName);

            strSQL.AppendFormat(@"/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FCONSUMEQTY') BEGIN ALTER TABLE {0} ADD FCONSUMEQTY DECIMAL(23,8) DEFAULT(0) END  ", tableName);
            strSQL.AppendFormat(@"/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FCONSUMEPRICE') BEGIN ALTER TABLE {0} ADD FCONSUMEPRICE DECIMAL(23,8) DEFAULT(0) END  ", tableName);
            strSQL.AppendFormat(@"/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FCONSUMEAMOUNT') BEGIN ALTER TABLE {0} ADD FCONSUMEAMOUNT DECIMAL(23,8) DEFAULT(0) END  ", tableName);

            // FisNotDetel is the filter mark: UpdateDeleteRows sets every row to 1 and matches to
            // 0, and DeleteNoTJFilter removes rows still at 1.
            strSQL.AppendFormat(@"/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FisNotDetel') BEGIN ALTER TABLE {0} ADD FisNotDetel int DEFAULT(1) END  ", tableName);

            DBUtils.Execute(Context, strSQL.ToString());
        }
        /// <summary>
        /// 盘盈盘亏数量
        /// </summary>
        /// <param name="tableName"></param>
        private void UpdateYKSendQty(string tableName)
        {
            // Merges stock-count quantities into the table, matched on dimension entry and
            // accounting-dimension entry. Source rows are sequence rows with document status C and
            // one of two fixed bill type IDs, within hsDim's accounting keys and period range.
            StringBuilder strSQL = new StringBuilder();
            strSQL.AppendFormat(@" merge into {0} T ", tableName);
            strSQL.AppendFormat(@"using (select DIM.FENTRYID FDIMEENTRYID,T1.FACCTGDIMEENTRYID ,", tableName);
            // FINOUTINDEX '1' counts toward gain and '0' toward loss, and net is gain minus loss;
            // for example 8 in and 3 out give FPYDQTY 8, FPKDQTY 3 and FYKDQTY 5.
            strSQL.AppendFormat(@"   Sum(case when T1.FINOUTINDEX = '1' then T1.FQTY else 0 end) as FPYDQTY,", tableName);
            strSQL.AppendFormat(@"   Sum(case when T1.FINOUTINDEX = '0' then T1.FQTY else 0 end) as FPKDQTY,  ", tableName);
            strSQL.AppendFormat(@"   Sum(case T1.FINOUTINDEX when  '1' then T1.FQTY when '0' then T1.FQTY*(-1) else 0 end) as FYKDQTY  ", tableName);
            strSQL.AppendFormat(@"    from  {0} T0 ", "T_HS_OUTACCTG");
            strSQL.AppendFormat(@"    inner join {0} CALD ", "T_HS_CALDIMENSIONS");
            strSQL.AppendFormat(@"      on T0.FDIMENSIONID = CALD.FDIMENSIONID ", tableName);
            // GetTable picks the current, history or view source once per build and reuses that
            // choice for every later join.
            strSQL.AppendFormat(@"    inner join {0} T1 ", GetTable("T_HS_OutInStockSeq", "T_HS_OutInStockSeq_H", "V_HS_OutInStockSeq"));
            strSQL.AppendFormat(@"      on T0.FID =T1.FACCTGID and T1.FDOCUMENTSTATUS = '{0}' ", DocumentStatus.C);
            strSQL.AppendFormat(JoinDimTable("T1"));
            strSQL.AppendFormat(@" where FACCTSYSTEMID={0} and FFINORGID={1} and FACCTPOLICYID={2} ", hsDim.AcctSysId, hsDim.AcctOrgId, hsDim.AcctPolicyId);
            strSQL.AppendFormat(@" {0} {1} ", GetYearPeriodFilter("T0"), " AND T1.FBILLTYPEID IN ('2b3e316465314b4ebe43ff260ded68f4', '8a8d6788913e4de087ca8547fc23af6d') ");
            strSQL.AppendFormat(@"   group by T1.FACCTGDIMEENTRYID,DIM.FENTRYID ) RET ", tableName);
            // Only matched rows are updated; table rows without count movements keep their earlier
            // values, and a source pair with no table row adds nothing.
            strSQL.AppendFormat(@" on ( T.FDIMID = RET.FDimeEntryId  AND T.FACCTGDIMID = RET.FACCTGDIMEENTRYID ) ", tableName);
            strSQL.AppendFormat(@" when matched then ", tableName);
            strSQL.AppendFormat(@"  update set T.FPYDQTY = RET.FPYDQTY, T.FPKDQTY = RET.FPKDQTY , T.FYKDQTY = RET.FYKDQTY ", tableName);

            DBUtils.Execute(Context, strSQL.ToString());
        }

        private void CleanYKQtyPrice(string tableName)
        {
            StringBuilder strSQL = new StringBuilder();
            strSQL.AppendFormat(@"update {0} set FPYDQTY=0,FPKDQTY=0,FYKDQTY=0,FYKPRICE=0,FACTIONDQTY=0,FACTIONPRICE=0 where FISTOTAL = 0 ", tableName);

            DBUtils.Execute(Context, strSQL.ToString());
        }
        /// <summary>
        /// 盘盈盘亏金额
        /// </summary>
        /// <param name="tableName"></param>
        private void UpdateYKPriceAmount(string tableName)
        {
            // Merges gain, loss and net amounts, then sets the net price from the FYKDQTY already
            // in the table, so it must run after UpdateYKSendQty.
            StringBuilder srtSQL = new StringBuilder();
            srtSQL.AppendFormat(@" merge into {0} T using ( ", tableName);
            // With expenses, amounts come from expense rows joined per sequence entry and are also
            // keyed by expense number, so each expense line of a dimension row gets its own
            // amounts.
            if (chxExpense)
            {
                srtSQL.AppendFormat(@" select sum(rt2.FPYAMOUNT) as FPYAMOUNT,sum(rt2.FPKAMOUNT) as FPKAMOUNT, sum(rt2.FYKAMOUNT) as FYKAMOUNT, ", tableName);
                srtSQL.AppendFormat(@"   FDimeEntryId,FEXPENSEID,FACCTGDIMEENTRYID ", tableName);
                // A missing expense number becomes N' ', so rows without an expense still get a
                // non-null key in the merge join.
                srtSQL.AppendFormat(@" from ( select DIM.FENTRYID FDIMEENTRYID,isnull(exp.FNUMBER,N' ') FEXPENSEID,T1.FACCTGDIMEENTRYID,", tableName);

                srtSQL.AppendFormat(@"  case when t1.FInOutIndex='1'  then t2.FAcctgAmount else 0 end  as FPYAMOUNT,", tableName);
                srtSQL.AppendFormat(@"  case when t1.FInOutIndex='0' then t2.FAcctgAmount  else 0 end as FPKAMOUNT, ", tableName);
                srtSQL.AppendFormat(@"  case T1.FINOUTINDEX when  '1' then t2.FAcctgAmount when '0' then t2.FAcctgAmount*(-1) else 0 end as FYKAMOUNT  ", tableName);
                srtSQL.AppendFormat(@"   from {0} t0 ", "T_HS_OUTACCTG");
                srtSQL.AppendFormat(@"  inner join {0} cald on t0.FDIMENSIONID=cald.FDIMENSIONID ", "T_HS_CALDIMENSIONS");
                srtSQL.AppendFormat(@"  inner join {0} t1", GetTable("T_HS_OutInStockSeq", "T_HS_OutInStockSeq_H", "V_HS_OutInStockSeq"));
                srtSQL.AppendFormat(@"   on t0.FID =t1.FACCTGID  and t1.FDocumentStatus = '{0}' ", DocumentStatus.C);
                srtSQL.AppendFormat(JoinDimTable("T1"));
                srtSQL.AppendFormat(@"  left join {0} t2", GetTable("T_HS_Expenses", "T_HS_Expenses_H", "V_HS_Expenses"));
                srtSQL.AppendFormat(@"    on t1.FEntryId =t2.FSeqEntryId ", tableName);
                srtSQL.AppendFormat(@"  left join {0} exp on t2.FExpensesItemId = exp.FEXPID  ", "T_BD_EXPENSE");
                srtSQL.AppendFormat(@" where cald.FACCTSYSTEMID={0} and cald.FFINORGID={1} and cald.FACCTPOLICYID={2} ", hsDim.AcctSysId, hsDim.AcctOrgId, hsDim.AcctPolicyId);
                srtSQL.AppendFormat(@" {0} {1} ", GetYearPeriodFilter("T0"), " AND T1.FBILLTYPEID IN ('2b3e316465314b4ebe43ff260ded68f4', '8a8d6788913e4de087ca8547fc23af6d') ");
                srtSQL.AppendFormat(@" ) rt2 ", tableName);
                srtSQL.AppendFormat(@" group by FDimeEntryId,FEXPENSEID,FACCTGDIMEENTRYID) ret ", tableName);
                srtSQL.AppendFormat(@" on (T.FDIMID =RET.FDIMEENTRYID AND T.FACCTGDIMID = RET.FACCTGDIMEENTRYID ", tableName);
                srtSQL.AppendFormat(@"     and t.FEXPENSEID =ret.FEXPENSEID )", tableName);
            }
            else
            {

                // Without expenses the amounts come straight from FAcctgAmount on the sequence
                // rows, and the merge key is just the two dimension entries.
                srtSQL.AppendFormat(@" select sum(rt2.FPYAMOUNT) as FPYAMOUNT,sum(rt2.FPKAMOUNT) as FPKAMOUNT,sum(rt2.FYKAMOUNT) as FYKAMOUNT, ", tableName);
                srtSQL.AppendFormat(@"   FDimeEntryId,FACCTGDIMEENTRYID  ", tableName);
                srtSQL.AppendFormat(@" from ( select DIM.FENTRYID FDIMEENTRYID ,T1.FACCTGDIMEENTRYID,", tableName);
                srtSQL.AppendFormat(@"  case when t1.FInOutIndex='1'  then t1.FAcctgAmount else 0 end  as FPYAMOUNT,", tableName);
                srtSQL.AppendFormat(@"  case when t1.FInOutIndex='0' then t1.FAcctgAmount  else 0 end as FPKAMOUNT, ", tableName);
                srtSQL.AppendFormat(@"  case T1.FINOUTINDEX when  '1' then t1.FAcctgAmount when '0' then t1.FAcctgAmount*(-1) else 0 end as FYKAMOUNT  ", tableName);
                srtSQL.AppendFormat(@"   from {0} t0 ", "T_HS_OUTACCTG");
                srtSQL.AppendFormat(@"  inner join {0} cald on t0.FDIMENSIONID=cald.FDIMENSIONID ", "T_HS_CALDIMENSIONS");
                srtSQL.AppendFormat(@"  inner join {0} t1", GetTable("T_HS_OutInStockSeq", "T_HS_OutInStockSeq_H", "V_HS_OutInStockSeq"));
                srtSQL.AppendFormat(@"   on t0.FID =t1.FACCTGID  and t1.FDocumentStatus = '{0}' ", DocumentStatus.C);
                srtSQL.AppendFormat(JoinDimTable("T1"));
                srtSQL.AppendFormat(@" where cald.FACCTSYSTEMID={0} and cald.FFINORGID={1} and cald.FACCTPOLICYID={2} ", hsDim.AcctSysId, hsDim.AcctOrgId, hsDim.AcctPolicyId);
                srtSQL.AppendFormat(@" {0} {1} ", GetYearPeriodFilter("T0"), " AND T1.FBILLTYPEID IN ('2b3e316465314b4ebe43ff260ded68f4', '8a8d6788913e4de087ca8547fc23af6d') ");
                srtSQL.AppendFormat(@"  ) rt2 ", tableName);
                srtSQL.AppendFormat(@" group by FDimeEntryId,FACCTGDIMEENTRYID ) ret ", tableName);
                srtSQL.AppendFormat(@"  on (T.FDIMID =RET.FDIMEENTRYID AND T.FACCTGDIMID = RET.FACCTGDIMEENTRYID )", tableName);
            }
            srtSQL.AppendFormat(@" when matched then update set ", tableName);
            // The price is net amount over the target row's net quantity, rounded to 10 places, or
            // 0 when that quantity is 0; for example FYKAMOUNT 50 over FYKDQTY 5 gives 10.
            srtSQL.AppendFormat(@"  t.FYKPRICE=case t.FYKDQTY when 0 then 0 else round(ret.FYKAMOUNT/t.FYKDQTY,10) end, ", tableName);
            srtSQL.AppendFormat(@"  t.FPYAMOUNT =ret.FPYAMOUNT,t.FPKAMOUNT=ret.FPKAMOUNT, t.FYKAMOUNT=ret.FYKAMOUNT ", tableName);
            DBUtils.Execute(Context, srtSQL.ToString());
        }
        /// <summary>
        /// 汇总数据
        /// </summary>
        /// <param name="tableName"></param>
        private void InsertSumDataByField(string tableName)
        {
            // Year and period join the grouping and matching keys only when periods are displayed.
            string strYear = isDisplayPeriod ? "FYEAR,FPERIOD," : "";
            string strWhere = isDisplayPeriod ? " and T.FYEAR = RET.FYEAR and T.FPERIOD = RET.FPERIOD " : "";
            StringBuilder strSQL = new StringBuilder();
            strSQL.AppendFormat(@" merge into {0} T ", tableName);
            // Each group's totals go to the row whose FDIMID is one more than the group's largest
            // FDIMID and whose FISTOTAL is 3; for example, rows with FDIMID 4, 5 and 6 update the
            // FISTOTAL 3 row with FDIMID 7.
            strSQL.AppendFormat(@"using (select max(FDIMID)+1 as FDIMID,{0}", strYear);
            strSQL.AppendFormat(@"   Sum(FPYDQTY) as FPYDQTY,Sum(FPKDQTY) as FPKDQTY, Sum(FYKDQTY) as FYKDQTY, ", tableName);
            // min(FisNotDetel) gives the total row 0 when any of its source rows matched the
            // filter, so DeleteNoTJFilter keeps it.
            strSQL.AppendFormat(@"   Sum(FPYAMOUNT) as FPYAMOUNT,Sum(FPKAMOUNT) as FPKAMOUNT, Sum(FYKAMOUNT) as FYKAMOUNT, min(FisNotDetel) as FisNotDetel ", tableName);
            strSQL.AppendFormat(@"    from  {0}  ", tableName);
            // Sources are FISTOTAL 1 rows when expenses are on, after InsertExpenSumData has
            // filled them, and FISTOTAL 0 rows otherwise.
            strSQL.AppendFormat(@"   where  FISTOTAL= {0} ", chxExpense ? 1 : 0);
            // groupField holds the ID form here, so owner, stock-organization and warehouse
            // groupings group by ID rather than by name.
            strSQL.AppendFormat(@"   group by  {0} {1}  ) RET ", strYear, groupField);
            strSQL.AppendFormat(@" on ( T.FDIMID = RET.FDIMID {0}  and T.FISTOTAL= 3) ", strWhere);
            strSQL.AppendFormat(@" when matched then ", tableName);
            strSQL.AppendFormat(@"  update set T.FPYDQTY = RET.FPYDQTY, T.FPKDQTY = RET.FPKDQTY , T.FYKDQTY = RET.FYKDQTY,T.FPYAMOUNT = RET.FPYAMOUNT, T.FPKAMOUNT = RET.FPKAMOUNT , T.FYKAMOUNT = RET.FYKAMOUNT,T.FisNotDetel = RET.FisNotDetel ", tableName);

            DBUtils.Execute(Context, strSQL.ToString());
        }
        /// <summary>
        /// 发生费用的情况 去掉FEXPENSEID 汇总
        /// </summary>
        /// <param name="tableName"></param>
        private void InsertExpenSumData(string tableName)
        {
            // Sums FISTOTAL 0 rows across expense items and writes the totals into the FISTOTAL 1
            // row with the same FDIMID, year and period.
            StringBuilder strSQL = new StringBuilder();
            strSQL.AppendFormat(" merge  into {0} T ", tableName);
            strSQL.AppendFormat(@"using (select FDIMID,FYear,FPeriod, ", tableName);
            strSQL.AppendFormat(@"   Sum(FPYDQTY) as FPYDQTY,Sum(FPKDQTY) as FPKDQTY, Sum(FYKDQTY) as FYKDQTY, ", tableName);
            strSQL.AppendFormat(@"   Sum(FPYAMOUNT) as FPYAMOUNT,Sum(FPKAMOUNT) as FPKAMOUNT, Sum(FYKAMOUNT) as FYKAMOUNT,min(FisNotDetel) as FisNotDetel ", tableName);
            strSQL.AppendFormat(@"    from  {0}  ", tableName);
            strSQL.AppendFormat(@"    where FISTOTAL=0 ", tableName);
            // The grouping lists every dimension column except the expense ID, so all expense
            // lines of one dimension row collapse into one group.
            strSQL.AppendFormat(@"   group by FDIMID,FACCTGSYSTEMID, FACCTGORGID,FACCTPOLICYID, FYear,FPeriod,FMATERIALBASEID,FMATERIALID,FMATERIALNAME,", tableName);
            strSQL.Append(@" FMODEL, FLOTNO, FASSIPROPERTYID,FMATERPROPERTY,FMATERTYPE,FBOMNO,FPLANNO,FSEQUENCENO,FPROJECTNO, ");
            strSQL.Append(@" FOWNERID,FSTOCKORGID, FSTOCKID,FSTOCKPLACEID,FACCTGRANGEID,FUnitID,FSTOCKSTATUSID ) RET ");
            strSQL.AppendFormat(@" on ( T.FDIMID = RET.FDIMID and T.FYEAR = RET.FYEAR and T.FPERIOD = RET.FPERIOD  and T.FISTOTAL= 1)", tableName);
            strSQL.AppendFormat(@" when matched then ", tableName);
            strSQL.AppendFormat(@"  update set T.FPYDQTY = RET.FPYDQTY, T.FPKDQTY = RET.FPKDQTY , T.FYKDQTY = RET.FYKDQTY,T.FPYAMOUNT = RET.FPYAMOUNT, T.FPKAMOUNT = RET.FPKAMOUNT , T.FYKAMOUNT = RET.FYKAMOUNT,T.FisNotDetel = RET.FisNotDetel ", tableName);
            DBUtils.Execute(Context, strSQL.ToString());
        }
        /// <summary>
        /// 插入临时表
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="sname"></param>
        private void insetintotemp(string tableName, string sname)
        {
            StringBuilder strSQL = new StringBuilder();
            // Creates sname with the columns and rows of tableName; it becomes the snapshot that
            // UpdateTemp reads.
            strSQL.AppendFormat($@"  select * into {sname} from {tableName} ");
            DBUtils.Execute(Context, strSQL.ToString());
        }

        private void UpdateTemp(string tableName)
        {
            // Builds the ORDER BY for KSQL_SEQ. For example, with periods shown, grouping on
            // FMATERIALID and expenses on, it reads "T.FYEAR asc,T.FPERIOD asc , T.FMATERIALID asc
            // ,T.FDIMID asc,T.FISTOTAL desc ,T.FExpenseID asc".
            string strOrderExpense = string.Format(@"{0} T.{1} asc ,T.FDIMID asc,T.FISTOTAL desc {2} ", isDisplayPeriod ? " T.FYEAR asc,T.FPERIOD asc ," : "", groupField, chxExpense ? ",T.FExpenseID asc" : "");

            StringBuilder strSQL = new StringBuilder();
            // Reads the snapshot saved by the last CYDoYKAction, so zjtablename must already name
            // an existing table. Rows of the freshly built table with the same fidentityid get the
            // snapshot's gain/loss values and filter mark.
            strSQL.AppendFormat($"MERGE INTO {tableName} T0 using(" +
            $" SELECT  {string.Format(KSQL_SEQ, strOrderExpense)} ,* FROM {zjtablename} T ");
            // FPYPRICE and FPKPRICE are not copied because UpdateLastData recomputes them from
            // amount and quantity.
            strSQL.Append($" ) T ON ( T0.fidentityid=T.fidentityid ) " +
            $"WHEN MATCHED THEN UPDATE SET" +
            $" T0.FPYDQTY = T.FPYDQTY, T0.FPKDQTY = T.FPKDQTY , T0.FYKDQTY = T.FYKDQTY,T0.FYKPRICE = T.FYKPRICE, T0.FPYAMOUNT = T.FPYAMOUNT , T0.FPKAMOUNT = T.FPKAMOUNT, T0.FYKAMOUNT = T.FYKAMOUNT,T0.FisNotDetel = T.FisNotDetel ");
            DBUtils.Execute(Context, strSQL.ToString());
        }
        /// <summary>
        /// 不符合过滤条件的删除
        /// </summary>
        /// <param name="tableName"></param>
        private void DeleteNoTJFilter(string tableName)
        {
            StringBuilder strSQL = new StringBuilder();
            strSQL.AppendFormat("delete {0} where FisNotDetel=1 ", tableName);
            DBUtils.Execute(Context, strSQL.ToString());
        }
        private void UpdateLastData(string tableName)
        {
            StringBuilder strSQL = new StringBuilder();
            // Moves count gain out of receipts, count loss out of issues and net gain/loss out of
            // the end balance, then recomputes each price as amount over quantity, or 0 for zero
            // quantity.
            strSQL.AppendFormat("/*dialect*/ update {0} set ", tableName);
            // isnull treats NULL as 0 in the added columns on rows that no merge reached, so the
            // subtractions do not turn NULL.
            strSQL.Append(" FRECEIVEQTY = isnull(FRECEIVEQTY,0)- isnull(FPYDQTY,0),");
            strSQL.Append(" FRECEIVEAMOUNT = isnull(FRECEIVEAMOUNT,0)- isnull(FPYAMOUNT,0),");
            // The price uses the same differences as the new quantity and amount; for example,
            // receipts of 20 for 200 with a gain of 5 for 40 give FRECEIVEQTY 15, FRECEIVEAMOUNT
            // 160 and a price of about 10.67.
            strSQL.Append(" FRECEIVEPRICE = case when isnull(FRECEIVEQTY,0)- isnull(FPYDQTY,0) =0 then 0 else (isnull(FRECEIVEAMOUNT,0)- isnull(FPYAMOUNT,0))/(isnull(FRECEIVEQTY,0)- isnull(FPYDQTY,0)) end ,");
            strSQL.Append(" FSENDQTY = isnull(FSENDQTY,0)-isnull(FPKDQTY,0),");
            strSQL.Append(" FSENDAMOUNT = isnull(FSENDAMOUNT,0)- isnull(FPKAMOUNT,0),");
            strSQL.Append(" FSENDPRICE =case when isnull(FSENDQTY,0)-isnull(FPKDQTY,0) =0 then 0 else (isnull(FSENDAMOUNT,0)- isnull(FPKAMOUNT,0))/(isnull(FSENDQTY,0)-isnull(FPKDQTY,0)) end ,");
            strSQL.Append(" FENDQTY = isnull(FENDQTY,0)- isnull(FYKDQTY,0),");
            strSQL.Append(" FENDAMOUNT = isnull(FENDAMOUNT,0)-isnull(FYKAMOUNT,0),");
            strSQL.Append(" FENDPRICE = case when isnull(FENDQTY,0)-isnull(FYKDQTY,0) =0 then 0 else (isnull(FENDAMOUNT,0)-isnull(FYKAMOUNT,0))/(isnull(FENDQTY,0)-isnull(FYKDQTY,0)) end ,");

            strSQL.Append(" FPYPRICE = case when isnull(FPYDQTY,0) =0 then 0 else (isnull(FPYAMOUNT,0))/(isnull(FPYDQTY,0)) end ,");
            strSQL.Append(" FPKPRICE = case when isnull(FPKDQTY,0) =0 then 0 else (isnull(FPKAMOUNT,0))/(isnull(FPKDQTY,0)) end ,");
            strSQL.Append(" FYKDQTY = isnull(FYKDQTY,0), ");
            strSQL.Append(" FYKPRICE = case when isnull(FYKDQTY,0)=0 then 0 else (isnull(FYKAMOUNT,0))/(isnull(FYKDQTY,0)) end ,");
            strSQL.Append(" FYKAMOUNT =  isnull(FYKAMOUNT,0), ");

            // In one UPDATE the right-hand sides read pre-update values, so actual balance gets
            // the end figures before the subtraction; FENDQTY 100 with FYKDQTY 5 leaves FENDQTY 95
            // and FACTIONDQTY 100.
            strSQL.Append(" FACTIONDQTY = isnull(FENDQTY,0), ");
            strSQL.Append(" FACTIONPRICE = case when isnull(FENDQTY,0)=0 then 0 else (isnull(FENDAMOUNT,0))/(isnull(FENDQTY,0)) end ,");
            strSQL.Append(" FACTIONAMOUNT =  isnull(FENDAMOUNT,0) ");

            // A second statement in the same batch sends drill-down from rows that point at
            // HS_INOUTSTOCKDETAILRPT to DE_HS_INOUTSTOCKDETAILRPT instead.
            strSQL.AppendFormat(" update {0} set FDetailReportFormID='DE_HS_INOUTSTOCKDETAILRPT' ", tableName);
            strSQL.Append(" where FDetailReportFormID='HS_INOUTSTOCKDETAILRPT' ");

            DBUtils.Execute(Context, strSQL.ToString());
        }

        private void UpdateConsumeData(string tableName)
        {
            StringBuilder strSQL = new StringBuilder();
            // Runs after UpdateLastData, so FSENDQTY already excludes loss, and consumption is
            // that figure minus net gain/loss. For example, issues of 50 with loss 3 and gain 8
            // give FSENDQTY 47, FYKDQTY 5 and FCONSUMEQTY 42.
            strSQL.AppendFormat("/*dialect*/ update {0} set ", tableName);
            strSQL.Append(" FCONSUMEQTY = isnull(FSENDQTY,0)- isnull(FYKDQTY,0),");
            strSQL.Append(" FCONSUMEPRICE = case when (isnull(FSENDQTY,0)- isnull(FYKDQTY,0))=0 then 0 else (isnull(FSENDAMOUNT,0)- isnull(FYKAMOUNT,0))/(isnull(FSENDQTY,0)- isnull(FYKDQTY,0)) end ,");
            strSQL.Append(" FCONSUMEAMOUNT = isnull(FSENDAMOUNT,0)- isnull(FYKAMOUNT,0)");

            DBUtils.Execute(Context, strSQL.ToString());
        }
        /// <summary>
        /// 删除中间表
        /// </summary>
        /// <param name="zjtablename"></param>
        private void Dorpzjtable(string zjtablename)
        {
            StringBuilder strSQL = new StringBuilder();
            // Both callers pass the stored snapshot name and call only when it is not empty.
            strSQL.AppendFormat("  DROP TABLE  {0} ", zjtablename);

            DBUtils.Execute(Context, strSQL.ToString());
        }

        private void UpdateDeleteRows(string tableName, string strFilter)
        {
            StringBuilder strSQL = new StringBuilder();
            // Marks every row 1, then clears the rows matching strFilter, so only matches end at
            // 0; strFilter must be a condition that is valid against this table's columns.
            strSQL.AppendFormat(" update  {0} set FisNotDetel=1   ", tableName);
            strSQL.AppendFormat(" update  {0} set FisNotDetel=0 where {1}  ", tableName, strFilter);

            DBUtils.Execute(Context, strSQL.ToString());
        }

        /// <summary>
        /// The first call in a build asks ExchangeHistoryTable which of the three names suits the
        /// accounting keys and period range, and records the answer in currTable. Later calls
        /// return the matching argument without asking again. For example, after a history answer,
        /// GetTable("T_HS_Expenses", "T_HS_Expenses_H", "V_HS_Expenses") returns T_HS_Expenses_H.
        /// </summary>
        private string GetTable(string curTable, string hisTable, string view)
        {
            string table = string.Empty;
            switch (currTable)
            {
                case -1:
                    YearPeriod startYP = new YearPeriod { Year = hsDim.StartYear, Period = hsDim.StartPeriod };
                    YearPeriod endYP = new YearPeriod { Year = hsDim.EndYear, Period = hsDim.EndPeriod };
                    Tuple<string, string, string> tuple = new Tuple<string, string, string>(curTable, hisTable, view);
                    table = ReportCommonFunction.ExchangeHistoryTable(this.Context, hsDim.AcctSysId, hsDim.AcctOrgId,
                        hsDim.AcctPolicyId, startYP, endYP, tuple);
                    if (table == tuple.Item1)
                    {
                        currTable = 0;
                    }
                    else if (table == tuple.Item2)
                    {
                        currTable = 1;
                    }
                    else
                    {
                        currTable = 2;
                    }
                    break;
                case 0:
                    table = curTable;
                    break;
                case 1:
                    table = hisTable;
                    break;
                case 2:
                    table = view;
                    break;
            }
            return table;
        }
        /// <summary>
        /// 进销存 汇总 维度
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private string JoinDimTable(string tableName = "T1")
        {
            // Emits a join aliased DIM, whose FENTRYID the quantity and amount queries select and
            // group by. Type 0 joins on the sequence row's FACCTGDIMEENTRYID, any other type on
            // its FDIMEENTRYID.
            StringBuilder strSQL = new StringBuilder();
            //仓库核算维度
            if (dispalyDimType == 0)
            {
                strSQL.AppendFormat(@"  inner join {0} DIM ", "T_HS_StockDimension");
                strSQL.AppendFormat(@"  on {0}.FACCTGDIMEENTRYID = DIM.FENTRYID ", tableName);
            }
            else //库存组织核算维度
            {
                strSQL.AppendFormat(@"  inner join {0} DIM ", "T_HS_InivStockDimension");
                strSQL.AppendFormat(@"  on {0}.FDIMEENTRYID = DIM.FENTRYID ", tableName);
            }
            return strSQL.ToString();
        }
        /// <summary>
        /// 年期 过滤
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private string GetYearPeriodFilter(string tableName = "T0")
        {
            StringBuilder strSQL = new StringBuilder();
            // Within one year the filter is a single period or an inclusive range of periods,
            // always prefixed with " and " for appending to a where clause.
            if (hsDim.StartYear == hsDim.EndYear)
            {
                if (hsDim.StartPeriod == hsDim.EndPeriod)
                {
                    strSQL.AppendFormat(@" and {0}.FYEAR = {1} and {0}.FPERIOD = {2} ", tableName, hsDim.StartYear, hsDim.StartPeriod);
                }
                else
                {
                    strSQL.AppendFormat(@" and {0}.FYEAR = {1} and {0}.FPERIOD >= {2} ", tableName, hsDim.StartYear, hsDim.StartPeriod);
                    strSQL.AppendFormat(@" and {0}.FPERIOD <= {1} ", tableName, hsDim.EndPeriod);
                }
            }
            else
            {
                // Adjacent years need only the tail of the first year and the head of the last; a
                // wider span adds the whole years between. For example, year 1 period 10 to year 3
                // period 3 gives (FYEAR > 1 and FYEAR < 3) or (FYEAR = 1 and FPERIOD >= 10) or
                // (FYEAR = 3 and FPERIOD <= 3).
                if (hsDim.EndYear == hsDim.StartYear + 1)
                {
                    strSQL.AppendFormat(@" and (({0}.FYEAR = {1} and {0}.FPERIOD >= {2}) ", tableName, hsDim.StartYear, hsDim.StartPeriod);
                    strSQL.AppendFormat(@" or ({0}.FYEAR = {1} and {0}.FPERIOD <= {2})) ", tableName, hsDim.EndYear, hsDim.EndPeriod);
                }
                else
                {
                    strSQL.AppendFormat(@" and (({0}.FYEAR > {1} and {0}.FYEAR < {2})  ", tableName, hsDim.StartYear, hsDim.EndYear);
                    strSQL.AppendFormat(@" or ({0}.FYEAR = {1} and {0}.FPERIOD >= {2}) ", tableName, hsDim.StartYear, hsDim.StartPeriod);
                    strSQL.AppendFormat(@" or ({0}.FYEAR = {1} and {0}.FPERIOD <= {2})) ", tableName, hsDim.EndYear, hsDim.EndPeriod);
                }
            }
            return strSQL.ToString();
        }
        #endregion

        /// <summary>
        /// A value type holding the accounting keys and the inclusive year-period range; InitPara
        /// replaces it whole on each build.
        /// </summary>
        private struct HSDim
        {
            public long AcctSysId;
            public long AcctOrgId;
            public long AcctPolicyId;
            public int StartYear;
            public int StartPeriod;
            public int EndYear;
            public int EndPeriod;
        }
    }
}
