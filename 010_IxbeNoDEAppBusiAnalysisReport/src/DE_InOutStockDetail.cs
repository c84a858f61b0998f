/*
 * Extends an inventory detail ledger report with stock-count gain, loss, net gain/loss and
 * actual-balance columns, and takes those movements out of the ordinary receive, send and ending
 * figures. GetReportHeaders appends the four column groups and ties their decimals to per-row
 * digit columns, and GetSummaryColumnInfo adds their totals. After the base class builds and fills
 * the temp table, BuilderReportSqlAndTempTable calls CYAction, which first adds the twelve columns
 * if missing and then runs one SQL batch in UpdateLastData. That batch splits gain and loss per
 * row by bill form, rolls them into summary row types, pulls prior-period figures into the opening
 * row, adjusts balances and prices, and renumbers rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Kingdee.BOS;
using IxbeNo.FIN.HS.App.Report;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Orm;
using Kingdee.BOS.App.Data;
using IxbeNo.FIN.Core;
using IxbeNo.FIN.Core.Object;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 存货明细账-
    /// </summary>
    public class DE_InOutStockDetail : InOutStockDetailService
    {
        /// <summary>
        /// 只显示有费用对象数据
        /// </summary>
        private bool chxExpense;
        /// <summary>
        /// 过滤期初数为0且无发生数
        /// </summary>
        private bool chxNoInOut;

        /// <summary>
        /// 报表属性
        /// </summary>
        public override void Initialize()
        {
            // The base settings are applied first so that turning on group summary here is not
            // overwritten; GetSummaryColumnInfo checks this flag to decide whether totals are
            // limited to detail row types.
            base.Initialize();
            this.ReportProperty.IsGroupSummary = true;//开启分组汇总
        }
        /// <summary>
        /// 报表标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Titles come unchanged from the base report; only headers, summaries and temp-table
            // data are altered by this class.
            ReportTitles titles = new ReportTitles();
            titles = base.GetReportTitles(filter);
            return titles;
        }
        /// <summary>
        /// 报表表头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override Kingdee.BOS.Core.Report.ReportHeader GetReportHeaders(Kingdee.BOS.Core.Report.IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            // The base header already holds the standard ledger columns; everything below only
            // renames one top-level caption and appends new groups after them.
            header = base.GetReportHeaders(filter);

            List<Kingdee.BOS.Core.List.ListHeader> ls = header.GetChilds();
            foreach (ListHeader lsheader in ls)
            {
                // The caption is compared with the Chinese text itself, so the rename to 标准结存 can
                // only take effect when the user's locale is 2052; in other locales the base
                // caption stays as it is.
                if ((string)lsheader.Caption == "结存" && this.Context.UserLocale.LCID == 2052)
                {
                    lsheader.Caption = new LocaleValue(ResManager.LoadKDString("标准结存", "003041000000458", SubSystemType.FIN, new Object[0]), this.Context.UserLocale.LCID);
                }
            }
            // Each group is appended after the base columns, and the child keys such as FPYDQTY
            // must match the temp-table column names that AlterTableCoumls adds and UpdateLastData
            // fills, otherwise the grid has no data to bind.
            ListHeader panyingcolumn = header.AddChild();
            panyingcolumn.Caption = new LocaleValue(ResManager.LoadKDString("盘盈", "003203000001352", SubSystemType.FIN, new Object[0]), this.Context.UserLocale.LCID);
            panyingcolumn.AddChild("FPYDQTY", new LocaleValue(ResManager.LoadKDString("数量", "003041000000457", SubSystemType.FIN, new Object[0]), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal, true);
            panyingcolumn.AddChild("FPYPRICE", new LocaleValue(ResManager.LoadKDString("单价", "003041000000460", SubSystemType.FIN, new Object[0]), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal, true);
            panyingcolumn.AddChild("FPYAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "003041000000463", SubSystemType.FIN, new Object[0]), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal, true);
			
            ListHeader pankuicolumn = header.AddChild();
            pankuicolumn.Caption = new LocaleValue(ResManager.LoadKDString("盘亏", "003203000001352", SubSystemType.FIN, new Object[0]), this.Context.UserLocale.LCID);
            pankuicolumn.AddChild("FPKDQTY", new LocaleValue(ResManager.LoadKDString("数量", "003041000000457", SubSystemType.FIN, new Object[0]), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal, true);
            pankuicolumn.AddChild("FPKPRICE", new LocaleValue(ResManager.LoadKDString("单价", "003041000000460", SubSystemType.FIN, new Object[0]), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal, true);
            pankuicolumn.AddChild("FPKAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "003041000000463", SubSystemType.FIN, new Object[0]), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal, true);
			
            // The net group holds gain minus loss: UpdateLastData stores loss figures negated
            // here, so a gain of 8 and a loss of 3 show a net quantity of 5.
            ListHeader yingkuicolumn = header.AddChild();
            yingkuicolumn.Caption = new LocaleValue(ResManager.LoadKDString("盈亏", "003203000001354", SubSystemType.FIN, new Object[0]), this.Context.UserLocale.LCID);
			
            yingkuicolumn.AddChild("FYKDQTY", new LocaleValue(ResManager.LoadKDString("数量", "003041000000457", SubSystemType.FIN, new Object[0]), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal, true);
            yingkuicolumn.AddChild("FYKPRICE", new LocaleValue(ResManager.LoadKDString("单价", "003041000000460", SubSystemType.FIN, new Object[0]), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal, true);
            yingkuicolumn.AddChild("FYKAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "003041000000463", SubSystemType.FIN, new Object[0]), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal, true);
			
			
			
            // This group shows the ending balance as it was before gain and loss were removed,
            // while the renamed 标准结存 group shows the balance after removal.
            ListHeader shijicunchuColumn = header.AddChild();
            shijicunchuColumn.Caption = new LocaleValue(ResManager.LoadKDString("实际结存", "003203000001357", SubSystemType.FIN, new Object[0]), this.Context.UserLocale.LCID);
			
            shijicunchuColumn.AddChild("FACTIONDQTY", new LocaleValue(ResManager.LoadKDString("数量", "003041000000457", SubSystemType.FIN, new Object[0]), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal, true);
            shijicunchuColumn.AddChild("FACTIONPRICE", new LocaleValue(ResManager.LoadKDString("单价", "003041000000460", SubSystemType.FIN, new Object[0]), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal, true);
            shijicunchuColumn.AddChild("FACTIONAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "003041000000463", SubSystemType.FIN, new Object[0]), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal, true);
			
			
			

            // Each new quantity, price and amount column takes its displayed decimals from a
            // digits column in the same row, so those digit columns must be filled on every row,
            // including the opening row that UpdateLastData may insert.
            List<Kingdee.BOS.Core.Report.DecimalControlField> lstValues = this.ReportProperty.DecimalControlFieldList;
            lstValues.Add(new Kingdee.BOS.Core.Report.DecimalControlField { ByDecimalControlFieldName = "FPYDQTY", DecimalControlFieldName = "FQtyDigits" });
            lstValues.Add(new Kingdee.BOS.Core.Report.DecimalControlField { ByDecimalControlFieldName = "FPYPRICE", DecimalControlFieldName = "FPRICEDIGITS" });
            lstValues.Add(new Kingdee.BOS.Core.Report.DecimalControlField { ByDecimalControlFieldName = "FPYAMOUNT", DecimalControlFieldName = "FDIGITS" });


            lstValues.Add(new Kingdee.BOS.Core.Report.DecimalControlField { ByDecimalControlFieldName = "FPKDQTY", DecimalControlFieldName = "FQtyDigits" });
            lstValues.Add(new Kingdee.BOS.Core.Report.DecimalControlField { ByDecimalControlFieldName = "FPKPRICE", DecimalControlFieldName = "FPRICEDIGITS" });
            lstValues.Add(new Kingdee.BOS.Core.Report.DecimalControlField { ByDecimalControlFieldName = "FPKAMOUNT", DecimalControlFieldName = "FDIGITS" });


            lstValues.Add(new Kingdee.BOS.Core.Report.DecimalControlField { ByDecimalControlFieldName = "FYKDQTY", DecimalControlFieldName = "FQtyDigits" });
            lstValues.Add(new Kingdee.BOS.Core.Report.DecimalControlField { ByDecimalControlFieldName = "FYKPRICE", DecimalControlFieldName = "FPRICEDIGITS" });
            lstValues.Add(new Kingdee.BOS.Core.Report.DecimalControlField { ByDecimalControlFieldName = "FYKAMOUNT", DecimalControlFieldName = "FDIGITS" });

            lstValues.Add(new Kingdee.BOS.Core.Report.DecimalControlField { ByDecimalControlFieldName = "FACTIONDQTY", DecimalControlFieldName = "FQtyDigits" });
            lstValues.Add(new Kingdee.BOS.Core.Report.DecimalControlField { ByDecimalControlFieldName = "FACTIONPRICE", DecimalControlFieldName = "FPRICEDIGITS" });
            lstValues.Add(new Kingdee.BOS.Core.Report.DecimalControlField { ByDecimalControlFieldName = "FACTIONAMOUNT", DecimalControlFieldName = "FDIGITS" });
            this.ReportProperty.DecimalControlFieldList = lstValues;
            return header;
        }

 
        /// <summary>
        /// 报表数据 2018-3-15
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override System.Data.DataTable GetList(IRptParams filter)
        {
            // UpdateLastData also calls base.GetList directly when no cached rows exist, to find
            // the row at the current position.
            return base.GetList(filter);
        }


        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {

            // The base call must run first because it creates and fills the temp table; CYAction
            // alters and updates that table and would fail on a table that does not yet exist.
            base.BuilderReportSqlAndTempTable(filter, tableName);

            // All gain/loss columns are computed here, once per build of the temp table, before
            // any list or summary is read from it.
            CYAction(tableName, filter);
        }
        /// <summary>
        /// 计算合计值
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Only rows of type 2 to 6 enter grand totals; types 1, 7, 9, 10 and 11, which
            // UpdateLastData fills with rolled-up or prior-period figures, stay out so their
            // values are not counted twice.
            if (this.ReportProperty.IsGroupSummary)
            {
                filter.SumFilter = " FRowType in (2,3,4,5,6) ";
            }
            // Only quantity and amount columns are summed; price columns are left out of the list,
            // so total rows carry no summed price.
            List<SummaryField> list = new List<Kingdee.BOS.Core.Report.SummaryField>
            {
                new Kingdee.BOS.Core.Report.SummaryField("FRECEIVEQTY", BOSEnums.Enu_SummaryType.SUM),
                new Kingdee.BOS.Core.Report.SummaryField("FRECEIVEAMOUNT", BOSEnums.Enu_SummaryType.SUM),
                new Kingdee.BOS.Core.Report.SummaryField("FSENDQTY", BOSEnums.Enu_SummaryType.SUM),
                new Kingdee.BOS.Core.Report.SummaryField("FSENDAMOUNT", BOSEnums.Enu_SummaryType.SUM),
				
                new Kingdee.BOS.Core.Report.SummaryField("FPYDQTY", BOSEnums.Enu_SummaryType.SUM),
                new Kingdee.BOS.Core.Report.SummaryField("FPYAMOUNT", BOSEnums.Enu_SummaryType.SUM),
                new Kingdee.BOS.Core.Report.SummaryField("FPKDQTY", BOSEnums.Enu_SummaryType.SUM),
                new Kingdee.BOS.Core.Report.SummaryField("FPKAMOUNT", BOSEnums.Enu_SummaryType.SUM),
                new Kingdee.BOS.Core.Report.SummaryField("FYKDQTY", BOSEnums.Enu_SummaryType.SUM),
                new Kingdee.BOS.Core.Report.SummaryField("FYKAMOUNT", BOSEnums.Enu_SummaryType.SUM),
				
				
                new Kingdee.BOS.Core.Report.SummaryField("FENDQTY", BOSEnums.Enu_SummaryType.SUM),
                new Kingdee.BOS.Core.Report.SummaryField("FENDAMOUNT", BOSEnums.Enu_SummaryType.SUM),
				
				
				new Kingdee.BOS.Core.Report.SummaryField("FACTIONDQTY", BOSEnums.Enu_SummaryType.SUM),
                new Kingdee.BOS.Core.Report.SummaryField("FACTIONAMOUNT", BOSEnums.Enu_SummaryType.SUM),
            };
            // The returned list replaces the base summary list, so any base total column not named
            // here gets no sum.
            return list;
        }

        private void CYAction(string tablename, IRptParams filter)
        {
            // Columns must exist before UpdateLastData runs, because its SQL reads and writes them
            // in the same batch.
            AlterTableCoumls(tablename);
            UpdateLastData(tablename, filter);
        }

        /// <summary>
        /// 临时表补充盘盈、盘亏、盈亏、实际结存列
        /// </summary>
        /// <param name="tableName"></param>
        private void AlterTableCoumls(string tableName)
        {
            // Each statement checks syscolumns before ALTER, so running against a table that
            // already has a column does not fail on a duplicate name. The added columns allow
            // nulls and no WITH VALUES is given, so rows already in the table hold NULL in them,
            // which is why UpdateLastData wraps every read in isnull.
            StringBuilder sbSql = new StringBuilder();

			sbSql.AppendFormat("/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FPYDQTY') BEGIN ALTER TABLE {0} ADD FPYDQTY decimal(23, 8) DEFAULT(0) END  ", tableName);
            sbSql.AppendFormat("/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FPKDQTY') BEGIN ALTER TABLE {0} ADD FPKDQTY decimal(23, 8) DEFAULT(0) END  ", tableName);
            sbSql.AppendFormat("/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FYKDQTY') BEGIN ALTER TABLE {0} ADD FYKDQTY decimal(23, 8) DEFAULT(0) END  ", tableName);
            sbSql.AppendFormat("/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FPYPRICE') BEGIN ALTER TABLE {0} ADD FPYPRICE decimal(23, 8) DEFAULT(0) END  ", tableName);
            sbSql.AppendFormat("/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FPKPRICE') BEGIN ALTER TABLE {0} ADD FPKPRICE decimal(23, 8) DEFAULT(0) END  ", tableName);
            sbSql.AppendFormat("/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FYKPRICE') BEGIN ALTER TABLE {0} ADD FYKPRICE decimal(23, 8) DEFAULT(0) END  ", tableName);
            sbSql.AppendFormat("/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FPYAMOUNT') BEGIN ALTER TABLE {0} ADD FPYAMOUNT decimal(23, 8) DEFAULT(0) END  ", tableName);
            sbSql.AppendFormat("/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FPKAMOUNT') BEGIN ALTER TABLE {0} ADD FPKAMOUNT decimal(23, 8) DEFAULT(0) END  ", tableName);
            sbSql.AppendFormat("/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FYKAMOUNT') BEGIN ALTER TABLE {0} ADD FYKAMOUNT decimal(23, 8) DEFAULT(0) END  ", tableName);
            sbSql.AppendFormat("/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FACTIONDQTY') BEGIN ALTER TABLE {0} ADD FACTIONDQTY decimal(23, 8) DEFAULT(0) END  ", tableName);
            sbSql.AppendFormat("/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FACTIONPRICE') BEGIN ALTER TABLE {0} ADD FACTIONPRICE decimal(23, 8) DEFAULT(0) END  ", tableName);
            sbSql.AppendFormat("/*dialect*/  IF NOT EXISTS( select * from syscolumns where id=object_id('{0}') and name='FACTIONAMOUNT') BEGIN ALTER TABLE {0} ADD FACTIONAMOUNT decimal(23, 8) DEFAULT(0) END  ", tableName);
			
			
			
			
            // All twelve guarded ALTER statements go to the database in one batch and one round
            // trip.
            DBUtils.Execute(this.Context, sbSql.ToString());
        }


        /// <summary>
        /// 补充盘盈盘亏的导致之前的余额出现不平
        /// </summary>
        private void UpdateLastData(string tableName, IRptParams filter)
        {
            StringBuilder sbSql = new StringBuilder();
            DataRow currData = null;
            // The current row is taken from the cached list when there is one, otherwise from a
            // fresh base list; if that list is empty currData stays null and the material, stock
            // status and dimension keys below stay at their defaults.
            if (base.CacheDataList == null)
            {
                DataTable dtList = base.GetList(filter);
                if (dtList.Rows.Count > 0)
                {
                    currData = dtList.Rows[filter.CurrentPosition];
                }

            }
            else
            {
                currData = CacheDataList[filter.CurrentPosition];
            }


            DynamicObject filterDyo = null;
            FilterParameter baseFilter = null;
            Dictionary<string, object> currentRowObj = null;
            long dimeId = 0;
            string materialID = string.Empty;
            int dimType = -1;
            long stockStatusID = 0;
            // A direct query is recognised by a custom filter with a nonzero accounting system id;
            // Convert.ToInt64 turns a null id into 0, so a missing id falls through to the
            // drill-down case, which takes the filter and clicked row that a parent report passed
            // in CustomParams.
            if (filter.FilterParameter != null && filter.FilterParameter.CustomFilter != null
                    && Convert.ToInt64(filter.FilterParameter.CustomFilter["ACCTGSYSTEMID_Id"]) != 0)
            {
                baseFilter = filter.FilterParameter;
                filterDyo = filter.FilterParameter.CustomFilter;
            }
            else if (filter.CustomParams.ContainsKey("ParentReportCurrentRow"))
            {
                currentRowObj = filter.CustomParams["ParentReportCurrentRow"] as Dictionary<string, object>;
                baseFilter = filter.CustomParams["ParentReportFilter"] as FilterParameter;
                filterDyo = baseFilter.CustomFilter;
            }
            // When the filter object has no FDimType property the dimension type defaults to 1,
            // which selects the non-exact branch of the prior-period query below.
            if (filterDyo != null)
            {
                if (filterDyo.DynamicObjectType.Properties.ContainsKey("FDimType")) {
                    dimType = Convert.ToInt32(filterDyo["FDimType"].ToString());
                } else {
                    dimType = 1;
                }
            }
            // With no usable filter nothing is updated and the columns added by AlterTableCoumls
            // keep their NULL values.
            if (filterDyo == null)
            {
                return;
            }
            if (currData != null)
            {
                var acctgSystemId = filterDyo["ACCTGSYSTEMID"] as DynamicObject;
                var acctgOrgId = filterDyo["ACCTGORGID"] as DynamicObject;
                var acctgPolicyId = filterDyo["ACCTPOLICYID"] as DynamicObject;

                if (acctgSystemId != null)
                {
                    Convert.ToInt64(acctgSystemId["Id"]);
                }
                if (acctgOrgId != null)
                {
                    Convert.ToInt64(acctgOrgId["Id"]);
                }
                if (acctgPolicyId != null)
                {
                    Convert.ToInt64(acctgPolicyId["Id"]);
                }
                // When drilled into from a parent report and positioned on the first row, the keys
                // come from the parent's clicked row if it carries FAcctgDimID; in every other
                // case they come from the current row of this report.
                if (currentRowObj != null && currentRowObj["FAcctgDimID"] != null && filter.CurrentPosition == 0)
                {
                    materialID = currentRowObj["FMATERIALID"].ToString();
                    stockStatusID = Convert.ToInt64(currentRowObj["FSTOCKSTATUSID"]);

                    dimeId = Convert.ToInt64(currentRowObj["FDIMID"]);
                }
                else
                {
                    materialID = currData["FMATERIALID"].ToString();
                    stockStatusID = Convert.ToInt64(currData["FSTOCKSTATUSID"]);
                    dimeId = Convert.ToInt64(currData["FDIMID"]);
                }
            }

            string year = string.Empty;
            string period = string.Empty;

            if (filterDyo["Year"] != null)
            {
                year = filterDyo["Year"].ToString();
            }
            if (filterDyo["Period"] != null)
            {
                period = filterDyo["Period"].ToString();
            }

            // The period is padded to two digits so that year-period strings compare correctly:
            // period 3 becomes 03, which sorts before 11, whereas an unpadded 3 would sort after
            // 11 as text.
            string queryYearPeroid = year + (period.Length == 1 ? "0" + period : period);


            // chxExpense is read here and later switches the expense joins and the FEXPENSEID
            // column in both prior-period queries.
            chxExpense = Convert.ToBoolean(filterDyo["CHXEXPENSE"]);
            chxNoInOut = Convert.ToBoolean(filterDyo["CHXNOINOUT"]);

            // This update has no WHERE and runs over every row; later merges overwrite the figures
            // on summary and opening rows.
            sbSql.AppendFormat("/*dialect*/  update {0} set ", tableName);
			
			// Gain rows take their receive figures, loss rows take their send figures, and the net
			// columns carry gain as positive and loss as negative: a loss row sending 3 units
			// worth 30 gets FPKDQTY 3, FYKDQTY -3 and FYKAMOUNT -30, while rows of any other bill
			// form get 0.
			sbSql.Append(" FPYDQTY = case when FBILLFORMID='STK_StockCountGain' then isnull(FRECEIVEQTY,0) else 0 end ,");
            sbSql.Append(" FPKDQTY = case when FBILLFORMID='STK_StockCountLoss' then isnull(FSENDQTY,0)  else 0 end,");
            sbSql.Append(" FYKDQTY = case FBILLFORMID when 'STK_StockCountGain' then isnull(FRECEIVEQTY,0) when 'STK_StockCountLoss' then isnull(FSENDQTY,0)*(-1) else 0 end ,");
            sbSql.Append(" FPYAMOUNT = case when FBILLFORMID='STK_StockCountGain' then isnull(FRECEIVEAMOUNT,0) else 0 end ,");
            sbSql.Append(" FPKAMOUNT = case when FBILLFORMID='STK_StockCountLoss' then isnull(FSENDAMOUNT,0)  else 0 end,");
            sbSql.Append(" FYKAMOUNT = case FBILLFORMID when 'STK_StockCountGain' then isnull(FRECEIVEAMOUNT,0) when 'STK_StockCountLoss' then isnull(FSENDAMOUNT,0)*(-1) else 0 end ");
			

            // Detail rows of types 3 and 4 are summed per period and dimension and written to that
            // period's rows of types 7, 9 and 10 for the same dimension; a summary row with no
            // matching detail rows keeps its own values from the first update.
            sbSql.AppendFormat(" merge into {0} t using ", tableName);
            sbSql.Append("  (select fperiod,FDIMID,sum(FPYDQTY) as  FPYDQTY,sum(FPKDQTY) as  FPKDQTY,sum(FYKDQTY) as  FYKDQTY, ");
            sbSql.Append("   sum(FPYAMOUNT) as  FPYAMOUNT,sum(FPKAMOUNT) as  FPKAMOUNT,sum(FYKAMOUNT) as  FYKAMOUNT ");
            sbSql.AppendFormat(" from {0}  where fRowType in (3,4) group by  fperiod,FDIMID )a ", tableName);
            sbSql.Append(" on (t.fperiod=a.fperiod and t.FDIMID=a.FDIMID and t.fRowType in (7,9,10)) ");
            sbSql.Append(" when matched then update set " +
                " t.FPYDQTY=a.FPYDQTY,t.FPKDQTY=a.FPKDQTY,t.FYKDQTY=a.FYKDQTY," +
                "t.FPYAMOUNT=a.FPYAMOUNT,t.FPKAMOUNT=a.FPKAMOUNT,t.FYKAMOUNT=a.FYKAMOUNT ;");

            // For the opening row, gain and loss are rebuilt from the accounting in/out sequence
            // before the query period, limited to the two bill types listed below and to the
            // current dimension and material; FInOutIndex 1 counts as gain and 0 as loss. The sums
            // per dimension overwrite the type 1 row of that dimension.
            if (dimType == 0) //精确维度
            {
                // In this exact-dimension branch FDIMID comes from the stock dimension entry, and
                // sequence entries are reached through the grouped t3_Seq subquery keyed on
                // process entry and sequence entry rather than by a direct join.
                sbSql.AppendFormat(" merge into {0} t using ", tableName);
                sbSql.Append(" (select   FDIMID, FPYDQTY,FPKDQTY, FYKDQTY, FPYAMOUNT, FPKAMOUNT, FYKAMOUNT ");
                sbSql.Append(" from (select  rt.FDIMID,SUM( FPYDQTY) FPYDQTY,SUM( FPKDQTY) FPKDQTY,SUM(FYKDQTY) FYKDQTY,sum(FPYAMOUNT) as  FPYAMOUNT,sum(FPKAMOUNT) as  FPKAMOUNT,sum(FYKAMOUNT) as  FYKAMOUNT ");
                sbSql.Append(" from (  select CONVERT(NVARCHAR, t1.fyear)+(case when LEN(t1.fperiod)=1 then '0'+CONVERT(NVARCHAR,t1.fperiod) else CONVERT(NVARCHAR,t1.fperiod) end) as FYearPeriod ");
                sbSql.Append(" ,stockdim.FEntryId as FDIMID  , cald.FACCTSYSTEMID  as FACCTGSYSTEMID , cald.FFinOrgID as FACCTGORGID  ");
                sbSql.Append(" ,cald.FACCTPOLICYID as FACCTPOLICYID ,stockdim.FAcctgRangeId as FACCTGRANGEID,dim.FStockOrgId as FSTOCKORGID," +
                    "dim.FCargoOwnerId as FOWNERID,dim.FStockId as FSTOCKID, mat.FNUMBER  as FMATERIALID,dim.FSTOCKSTATUSID as FSTOCKSTATUSID, mat_T.FCATEGORYID as FMATERTYPE ");
                if (chxExpense)
                {
                    sbSql.Append(" ,isnull(exp.FNUMBER,N' ') as FEXPENSEID  ");
                }
                sbSql.Append(" ,t3.FBillTypeId as FBILLTYPEID,case when t3.FInOutIndex ='1' then t3.FQty else 0  end as FPYDQTY");
                sbSql.Append(" ,case when t3.FInOutIndex ='0' then t3.FQty else 0 end as FPKDQTY,case t3.FInOutIndex when  '1' then t3.FQty WHEN '0' THEN t3.FQty*(-1) end as FYKDQTY ");
                sbSql.Append(" ,case when t3.FInOutIndex ='1' then t3.FACCTGAMOUNT else 0  end as FPYAMOUNT");
                sbSql.Append(" ,case when t3.FInOutIndex ='0' then t3.FACCTGAMOUNT else 0 end as FPKAMOUNT,case t3.FInOutIndex when  '1' then t3.FACCTGAMOUNT WHEN '0' THEN t3.FACCTGAMOUNT*(-1) end as FYKAMOUNT ");
                sbSql.AppendFormat(" from T_HS_OUTACCTG t1  inner join {0} cald  on t1.FDIMENSIONID=cald.FDIMENSIONID  ", "T_HS_CALDIMENSIONS");
                // Each source table name is chosen by ExchangeHistoryTable from the filter's
                // period range, so the same query can read current, history or view data.
                sbSql.AppendFormat(" INNER JOIN ( SELECT t2.FID,t2.FDimeentryid,t30.FENTRYID as FSeqEntryID,max(pe.FORDETBYSEQ) as FORDETBYSEQ FROM {0} t2  ", ExchangeHistoryTable(filterDyo, "T_HS_AcctgProcess", "T_HS_AcctgProcess_H", "V_HS_acctgprocess"));
                sbSql.AppendFormat(" INNER JOIN {0} t30 ON (t2.FEntryId = t30.FProcessEntryId AND t30.fdocumentstatus = 'C') ", ExchangeHistoryTable(filterDyo, "T_HS_OutInStockSeq", "T_HS_OutInStockSeq_H", "V_HS_OutInStockSeq"));
                sbSql.AppendFormat(" LEFT JOIN {0} pe ON ((pe.fprocessEntryID = t2.FEntryId AND pe.FSEQENTRYID = t30.FEntryId) AND (pe.FCALDATATYPE <> '{1}')) ", ExchangeHistoryTable(filterDyo, "T_HS_AcctgProcessEntry", "T_HS_AcctgProcessEntry_H", "V_HS_ACCTGPROCESSENTRY"),
                    6);
                sbSql.Append("  group by t2.FID,t2.FDimeentryid,t30.FENTRYID)t3_Seq on t3_Seq.FID = t1.FID  ");
                sbSql.AppendFormat(" inner join {0} t3 on t3_Seq.FSeqEntryID = t3.FENTRYID   ", ExchangeHistoryTable(filterDyo, "T_HS_OutInStockSeq", "T_HS_OutInStockSeq_H", "V_HS_OutInStockSeq"));
                sbSql.Append(" inner join T_HS_InivStockDimension dim on t3.FDimeEntryId = dim.FEntryId    ");
                sbSql.Append(" inner join T_HS_StockDimension stockdim on t3_Seq.FDimeentryid = stockdim.FEntryId    ");
                // When expense data is requested, the inner joins keep only sequence entries that
                // have expense records, and FEXPENSEID becomes available for the expense range
                // clauses that BindFilterSQL adds.
                if (chxExpense)
                {
                    sbSql.AppendFormat(" inner join {0} t4 on t3.FEntryId=t4.FSeqEntryId  ", ExchangeHistoryTable(filterDyo, "T_HS_Expenses", "T_HS_Expenses_H", "V_HS_Expenses"));
                    sbSql.AppendFormat(" inner join {0} exp on t4.FExpensesItemId = exp.FEXPID   ", "T_BD_EXPENSE");
                }
                sbSql.Append(" inner join t_bd_Material mat on dim.FMATERIALID =mat.FMATERIALID   ");
                sbSql.Append(" inner join T_BD_MATERIALBASE mat_T  on dim.FMaterialId =mat_T.FMATERIALID )  rt    ");
                // Material is compared by number because the inner select exposes mat.FNUMBER
                // under the name FMATERIALID; single quotes are doubled before the value is placed
                // in the literal.
                sbSql.AppendFormat(" where FDIMID={0} and FMATERIALID ='{1}' ", dimeId, materialID.Replace("'", "''"));
                sbSql.AppendFormat(" and rt.FYearPeriod<'{0}'  ", queryYearPeroid);
                // An empty filter key makes BindFilterSQL compare the accounting range by id and
                // include the expense range clauses.
                sbSql.Append(BindFilterSQL("rt", filterDyo, ""));
                sbSql.Append("  AND rt.FBILLTYPEID IN " +
                    "('2b3e316465314b4ebe43ff260ded68f4'" +  //红字暂估入库单
                    ",'8a8d6788913e4de087ca8547fc23af6d')" + //红字暂估入库退料单
                    " GROUP BY FDIMID ) a )m ");
                // Only the type 1 row of the matching dimension is updated; if the subquery
                // returns nothing the opening row keeps the values from the first update.
                sbSql.Append(" on ( t.FDIMID=m.FDIMID and t.fRowType in (1)) ");
                sbSql.Append(  " when matched then update set  " +
                    "t.FPYDQTY=m.FPYDQTY,t.FPKDQTY=m.FPKDQTY,t.FYKDQTY=m.FYKDQTY," +
                    "t.FPYAMOUNT=m.FPYAMOUNT,t.FPKAMOUNT=m.FPKAMOUNT,t.FYKAMOUNT=m.FYKAMOUNT ;");
            }
            else
            {
                // In the non-exact branch FDIMID comes from the inventory stock dimension entry
                // and sequence entries are joined directly to process entries; the current row's
                // stock status is added as a further condition.
                sbSql.AppendFormat(" merge into {0} t using ", tableName);
                sbSql.Append(" (select   FDIMID, FPYDQTY,FPKDQTY, FYKDQTY, FPYAMOUNT, FPKAMOUNT, FYKAMOUNT ");
                sbSql.Append(" from (select  rt.FDIMID,SUM( FPYDQTY) FPYDQTY,SUM( FPKDQTY) FPKDQTY,SUM(FYKDQTY) FYKDQTY,sum(FPYAMOUNT) as  FPYAMOUNT,sum(FPKAMOUNT) as  FPKAMOUNT,sum(FYKAMOUNT) as  FYKAMOUNT ");
                sbSql.Append(" from (  select CONVERT(NVARCHAR, t1.fyear)+(case when LEN(t1.fperiod)=1 then '0'+CONVERT(NVARCHAR,t1.fperiod) else CONVERT(NVARCHAR,t1.fperiod) end) as FYearPeriod ");
                sbSql.Append(" ,dim.FEntryId  as FDIMID  , cald.FACCTSYSTEMID  as FACCTGSYSTEMID , cald.FFinOrgID as FACCTGORGID  ");
                sbSql.Append(" ,cald.FACCTPOLICYID as FACCTPOLICYID ,stockdim.FAcctgRangeId as FACCTGRANGEID,dim.FStockOrgId as FSTOCKORGID,dim.FCargoOwnerId as FOWNERID,dim.FStockId as FSTOCKID, mat.FNUMBER  as FMATERIALID ,dim.FSTOCKSTATUSID as FSTOCKSTATUSID, mat_T.FCATEGORYID as FMATERTYPE   ");
                if (chxExpense)
                {
                    sbSql.Append(" ,isnull(exp.FNUMBER,N' ') as FEXPENSEID  ");
                }
                sbSql.Append(" ,t3.FBillTypeId as FBILLTYPEID,case when t3.FInOutIndex ='1' then t3.FQty else 0  end as FPYDQTY");
                sbSql.Append(" ,case when t3.FInOutIndex ='0' then t3.FQty else 0 end as FPKDQTY,case t3.FInOutIndex when  '1' then t3.FQty WHEN '0' THEN t3.FQty*(-1) end as FYKDQTY ");
                sbSql.Append(" ,case when t3.FInOutIndex ='1' then t3.FACCTGAMOUNT else 0  end as FPYAMOUNT");
                sbSql.Append(" ,case when t3.FInOutIndex ='0' then t3.FACCTGAMOUNT else 0 end as FPKAMOUNT,case t3.FInOutIndex when  '1' then t3.FACCTGAMOUNT WHEN '0' THEN t3.FACCTGAMOUNT*(-1) end as FYKAMOUNT ");
                sbSql.Append(" from T_HS_OUTACCTG t1   ");
                sbSql.AppendFormat(" inner join {0} t2  on t1.fid=t2.fid   ", ExchangeHistoryTable(filterDyo, "T_HS_AcctgProcess", "T_HS_AcctgProcess_H", "V_HS_acctgprocess"));
                sbSql.Append(" inner join T_HS_CALDIMENSIONS cald  on t1.FDIMENSIONID=cald.FDIMENSIONID  ");
                sbSql.AppendFormat("  inner join {0} t3 on t2.FEntryId =t3.FProcessEntryId and t3.fdocumentstatus = 'C'  ", ExchangeHistoryTable(filterDyo, "T_HS_OutInStockSeq", "T_HS_OutInStockSeq_H", "V_HS_OutInStockSeq"));
                sbSql.Append("inner join T_HS_InivStockDimension dim on t3.FDimeEntryId = dim.FEntryId ");
                sbSql.Append("  inner join T_HS_StockDimension stockdim on t2.FDimeentryid = stockdim.FEntryId    ");
                
                if (chxExpense)
                {
                    sbSql.AppendFormat(" inner join {0} t4 on t3.FEntryId=t4.FSeqEntryId  ", ExchangeHistoryTable(filterDyo, "T_HS_Expenses", "T_HS_Expenses_H", "V_HS_Expenses"));
                    sbSql.AppendFormat(" inner join {0} exp on t4.FExpensesItemId = exp.FEXPID   ", "T_BD_EXPENSE");
                }
                sbSql.Append(" inner join t_bd_Material mat  on dim.FMATERIALID =mat.FMATERIALID    ");
                sbSql.Append(" inner join T_BD_MATERIALBASE mat_T  on dim.FMaterialId =mat_T.FMATERIALID     ");
                sbSql.Append(" left join t_bd_Material_l mat_L  on dim.FMaterialId =mat_L.FMATERIALID and mat_L.FLOCALEID=2052  where 1=1 )  rt    ");
                // Same key filter as the exact branch plus stock status, so only movements of the
                // current row's status reach the opening row.
                sbSql.AppendFormat(" where FDIMID={0} and FMATERIALID ='{1}' and FSTOCKSTATUSID={2} ", dimeId, materialID.Replace("'", "''"), stockStatusID);
                sbSql.AppendFormat(" and rt.FYearPeriod<'{0}' ", queryYearPeroid);
                sbSql.Append(BindFilterSQL("rt", filterDyo, ""));

                sbSql.Append("  AND rt.FBILLTYPEID IN " +
                    "('2b3e316465314b4ebe43ff260ded68f4'" +  //红字暂估入库单
                    ",'8a8d6788913e4de087ca8547fc23af6d')" + //红字暂估入库退料单
                    " GROUP BY FDIMID ) a )m ");
                sbSql.Append(" on ( t.FDIMID=m.FDIMID and t.fRowType in (1)) ");
                sbSql.Append(" when matched then update set t.FPYDQTY=m.FPYDQTY,t.FPKDQTY=m.FPKDQTY," +
                    "t.FYKDQTY=m.FYKDQTY,t.FPYAMOUNT=m.FPYAMOUNT,t.FPKAMOUNT=m.FPKAMOUNT,t.FYKAMOUNT=m.FYKAMOUNT ;");
            }



            // Rows of types 1, 3 and 4 are summed per period and dimension and written to type 11
            // rows, so those rows include prior-period gain and loss from the opening row; the
            // period is converted to NVARCHAR(4) on the source side before comparing.
            sbSql.AppendFormat(" merge into {0} t using ", tableName);
            sbSql.Append("  (select fperiod,FDIMID,sum(FPYDQTY) as  FPYDQTY,sum(FPKDQTY) as  FPKDQTY,sum(FYKDQTY) as  FYKDQTY, ");
            sbSql.Append("   sum(FPYAMOUNT) as  FPYAMOUNT,sum(FPKAMOUNT) as  FPKAMOUNT,sum(FYKAMOUNT) as  FYKAMOUNT ");
            sbSql.AppendFormat(" from {0}  where fRowType in (1,3,4) group by  fperiod,FDIMID )a ", tableName);
            sbSql.Append(" on (CONVERT( NVARCHAR(4),a.fperiod)=t.fperiod and t.FDIMID=a.FDIMID and t.fRowType in (11)) ");
            sbSql.Append(" when matched then update set t.FPYDQTY=a.FPYDQTY,t.FPKDQTY=a.FPKDQTY," +
                "t.FYKDQTY=a.FYKDQTY,t.FPYAMOUNT=a.FPYAMOUNT,t.FPKAMOUNT=a.FPKAMOUNT,t.FYKAMOUNT=a.FYKAMOUNT ;");
            // This update has no WHERE, and every SET expression reads the values as they were
            // before the statement, so gain and loss are removed from the ordinary columns in one
            // step. Example: FRECEIVEQTY 50 with FPYDQTY 8 becomes 42, and FENDQTY 100 with
            // FYKDQTY 5 becomes 95.
            sbSql.AppendFormat("  update {0} set ", tableName);
            sbSql.Append(" FRECEIVEQTY = isnull(FRECEIVEQTY,0)- isnull(FPYDQTY,0),");
            sbSql.Append(" FRECEIVEAMOUNT = isnull(FRECEIVEAMOUNT,0)- isnull(FPYAMOUNT,0),");
            // Each price is recomputed from the adjusted amount and quantity, and is set to 0
            // where the adjusted quantity is 0, so there is no division by zero.
            sbSql.Append(" FRECEIVEPRICE = case when isnull(FRECEIVEQTY,0)- isnull(FPYDQTY,0) =0 then 0 else (isnull(FRECEIVEAMOUNT,0)- isnull(FPYAMOUNT,0))/(isnull(FRECEIVEQTY,0)- isnull(FPYDQTY,0)) end ,");
            sbSql.Append(" FSENDQTY = isnull(FSENDQTY,0)-isnull(FPKDQTY,0),");
            sbSql.Append(" FSENDAMOUNT = isnull(FSENDAMOUNT,0)- isnull(FPKAMOUNT,0),");
            sbSql.Append(" FSENDPRICE =case when isnull(FSENDQTY,0)-isnull(FPKDQTY,0) =0 then 0 else (isnull(FSENDAMOUNT,0)- isnull(FPKAMOUNT,0))/(isnull(FSENDQTY,0)-isnull(FPKDQTY,0)) end ,");
            sbSql.Append(" FENDQTY = isnull(FENDQTY,0)-isnull(FYKDQTY,0),");
            sbSql.Append(" FENDAMOUNT = isnull(FENDAMOUNT,0)-isnull(FYKAMOUNT,0),");
            sbSql.Append(" FENDPRICE = case when isnull(FENDQTY,0)-isnull(FYKDQTY,0) =0 then 0 else (isnull(FENDAMOUNT,0)-isnull(FYKAMOUNT,0))/(isnull(FENDQTY,0)-isnull(FYKDQTY,0)) end ,");
            // Gain, loss and net prices are amount divided by quantity, with 0 when the quantity
            // is 0; a net loss of -3 units and -30 amount gives a price of 10.
            sbSql.Append(" FPYPRICE = case when isnull(FPYDQTY,0) =0 then 0 else (isnull(FPYAMOUNT,0))/(isnull(FPYDQTY,0)) end ,");
            sbSql.Append(" FPKPRICE = case when isnull(FPKDQTY,0) =0 then 0 else (isnull(FPKAMOUNT,0))/(isnull(FPKDQTY,0)) end ,");
            // Reassigning through isnull turns any NULL left from the added columns into 0.
            sbSql.Append(" FYKDQTY = isnull(FYKDQTY,0), ");
            sbSql.Append(" FYKPRICE = case when isnull(FYKDQTY,0)=0 then 0 else (isnull(FYKAMOUNT,0))/(isnull(FYKDQTY,0)) end ,");
            sbSql.Append(" FYKAMOUNT =  isnull(FYKAMOUNT,0), ");
            // FENDQTY here is the value before this statement, so the actual balance keeps the
            // figure including gain and loss: with FENDQTY 100 and FYKDQTY 5, FACTIONDQTY is 100
            // while FENDQTY becomes 95.
            sbSql.Append(" FACTIONDQTY = isnull(FENDQTY,0), ");
            sbSql.Append(" FACTIONPRICE = case when isnull(FENDQTY,0)=0 then 0 else (isnull(FENDAMOUNT,0))/(isnull(FENDQTY,0)) end ,");
            sbSql.Append(" FACTIONAMOUNT =  isnull(FENDAMOUNT,0) ");


            // Type 9 rows end with zero receive, send, gain, loss and net figures, keeping only
            // balance and actual-balance values.
            sbSql.AppendFormat("  update {0} set ", tableName);
            sbSql.Append(" FRECEIVEQTY = 0,FRECEIVEAMOUNT = 0, FRECEIVEPRICE = 0 ,FSENDQTY = 0,FSENDAMOUNT = 0,FSENDPRICE =0,");
            sbSql.Append(" FPYDQTY = 0, FPYPRICE = 0 , FPYAMOUNT =  0 ,FPKDQTY = 0, FPKPRICE = 0 , FPKAMOUNT =  0, FYKDQTY = 0, FYKPRICE = 0 , FYKAMOUNT =  0   where fRowType in (9) ");
            //如果没有期初数，自动插入期初数
            sbSql.AppendFormat(" IF NOT EXISTS(SELECT 1 FROM {0} WHERE fRowType=1 ) begin ", tableName);
            // The copied row takes its descriptive and digit columns from the row with fidentityid
            // 1, with a period value built from year and period joined by a dot, row type 1,
            // business type text 期初结存 and fidentityid 0 so it sorts ahead of every existing row.
            sbSql.AppendFormat(" INSERT  INTO {0}\r\n" +
                "( fperiod,FMATERIALID,FMATERIALNAME,FMODEL,FLOTNO,FASSIPROPERTYID,FMATERPROPERTY,FMATERTYPE,FBOMNO\r\n" +
                ",FPLANNO,FSEQUENCENO,FPROJECTNO,FOWNERID,FOWNERNAME,FSTOCKORGID,FSTOCKORGNAME,FSTOCKID,FSTOCKNAME\r\n" +
                ",FSTOCKPLACEID,FSTOCKPLACENAME,FACCTGRANGEID,FACCTGRANGENAME,FBUSINESSTYPE,FDIMID,FSTOCKSTATUSID,fdigits,fpricedigits,FQtyDigits,FInOutKey,FRowType,fidentityid)\r\n" +
                "SELECT \r\n {1},FMATERIALID,FMATERIALNAME,FMODEL,FLOTNO,FASSIPROPERTYID,FMATERPROPERTY,FMATERTYPE,FBOMNO\r\n" +
                ",FPLANNO,FSEQUENCENO,FPROJECTNO,FOWNERID,FOWNERNAME,FSTOCKORGID,FSTOCKORGNAME,FSTOCKID,FSTOCKNAME\r\n" +
                ",FSTOCKPLACEID,FSTOCKPLACENAME,FACCTGRANGEID,FACCTGRANGENAME,'期初结存',FDIMID,FSTOCKSTATUSID,fdigits,fpricedigits,FQtyDigits,1,1,0\r\n " +
                " FROM {2} WHERE fidentityid=1 ", tableName, year + "." + period, tableName);

            // Row numbers are reassigned by ascending fidentityid, so the inserted row 0 becomes 1
            // and ids 1 to 5 become 2 to 6; the closing end keeps this renumbering inside the IF,
            // so it runs only when an opening row was inserted.
            sbSql.AppendFormat(" MERGE INTO {0} T USING(SELECT ROW_NUMBER() OVER(ORDER BY fidentityid ASC  ) fidasc,fidentityid ", tableName);
            sbSql.AppendFormat(" FROM {0} ) T0 ", tableName);
            sbSql.Append(" ON t.fidentityid=T0.fidentityid WHEN MATCHED THEN UPDATE SET t.fidentityid=T0.fidasc; end");

            // When a list filter string is present, rows matching it are renumbered from 1 in
            // their current order and every row not matching it is deleted, leaving the temp table
            // with only the filtered rows and contiguous ids.
            if (!Kingdee.BOS.Util.ObjectUtils.IsNullOrEmpty(filter.FilterParameter.FilterString))
            {
                sbSql.AppendFormat("  MERGE INTO {0} T USING(SELECT ROW_NUMBER() OVER(ORDER BY fidentityid ASC  ) fidasc,fidentityid   ", tableName, filter.FilterParameter.FilterString);
                sbSql.AppendFormat(" FROM {0} where {1} ) T0  ", tableName, filter.FilterParameter.FilterString);
                sbSql.Append("  ON t.fidentityid=T0.fidentityid WHEN MATCHED THEN UPDATE SET t.fidentityid=T0.fidasc WHEN NOT MATCHED BY SOURCE THEN DELETE ; ");
            }

            // The whole batch runs in one call and its statements run in order, so each merge and
            // update reads the values written by the statements before it.
            DBUtils.Execute(this.Context, sbSql.ToString());

        }



        /// <summary>
        /// 绑定filter的sql
        /// </summary>
        /// <param name="asTableName">sql查询的别名</param>
        /// <param name="filterDyo"></param>
        /// <param name="filetrKey"></param>
        /// <returns></returns>
        private string BindFilterSQL(string asTableName, DynamicObject filterDyo, string filetrKey)
        {
            // Returns a run of clauses each starting with " and ", meant to follow an existing
            // WHERE; a filter field that is null adds no clause, and text values have single
            // quotes doubled before being placed in literals.
            StringBuilder sbWhere = new StringBuilder();
            DynamicObject acctgSystemId = filterDyo["ACCTGSYSTEMID"] as DynamicObject;
            DynamicObject acctgOrgId = filterDyo["ACCTGORGID"] as DynamicObject;
            DynamicObject acctgPolicyId = filterDyo["ACCTPOLICYID"] as DynamicObject;
            string year = string.Empty;
            string period = string.Empty;
            string endYear = string.Empty;
            string endPeriod = string.Empty;
            if (filterDyo["Year"] != null)
            {
                year = filterDyo["Year"].ToString();
            }
            if (filterDyo["Period"] != null)
            {
                period = filterDyo["Period"].ToString();
            }
            if (filterDyo["EndYear"] != null)
            {
                endYear = filterDyo["EndYear"].ToString();
            }
            if (filterDyo["EndPeriod"] != null)
            {
                endPeriod = filterDyo["EndPeriod"].ToString();
            }
            // Padding the period matches the FYearPeriod format built in the prior-period queries,
            // so the string comparison orders periods correctly.
            string queryYearPeroid = year + (period.Length == 1 ? "0" + period : period);
            if (acctgSystemId != null)
            {
                sbWhere.AppendFormat(" and {0}.FACCTGSYSTEMID={1}", asTableName, Convert.ToInt64(acctgSystemId["Id"]));
            }
            if (acctgOrgId != null)
            {
                sbWhere.AppendFormat(" and {0}.FACCTGORGID={1}", asTableName, Convert.ToInt64(acctgOrgId["Id"]));
            }
            if (acctgPolicyId != null)
            {
                sbWhere.AppendFormat(" and {0}.FACCTPOLICYID={1}", asTableName, Convert.ToInt64(acctgPolicyId["Id"]));
            }
            // The period bound is added only when both year and period are non-blank; the result
            // is strictly before the start period, so the start period itself is excluded.
            if (!string.IsNullOrWhiteSpace(year) && !string.IsNullOrWhiteSpace(period))
            {
                sbWhere.AppendFormat(" and {0}.FYearPeriod<'{1}'", asTableName, queryYearPeroid);
            }

            //物料范围
            var material = filterDyo["MATERIALID"] as DynamicObject;
            var endmaterial = filterDyo["ENDMATERIALID"] as DynamicObject;
            // Material bounds are inclusive and compare numbers as text: start and end give a
            // closed range, only a start gives a lower bound, and only an end gives an upper
            // bound.
            if (material != null)
            {
                var materialStart = material["Number"].ToString().Replace("'", "''");
                if (endmaterial != null)
                {
                    var materialEnd = endmaterial["Number"].ToString().Replace("'", "''");
                    sbWhere.AppendFormat(" and {0}.FMATERIALID >= '{1}' and {0}.FMATERIALID<='{2}'", asTableName, materialStart, materialEnd);
                }
                else
                {
                    sbWhere.AppendFormat(" and {0}.FMATERIALID >= '{1}'", asTableName, materialStart);
                }
            }
            else if (endmaterial != null)
            {
                sbWhere.AppendFormat(" and {0}.FMATERIALID <= '{1}'", asTableName, endmaterial["Number"].ToString().Replace("'", "''"));
            }
            //核算范围
            var acctgOrgRange = filterDyo["ACCTGRANGEID"] as DynamicObject;
            if (acctgOrgRange != null)
            {
                var acctgOrgRangeNumber = acctgOrgRange["Number"].ToString().Replace("'", "''");
                var acctgOrgRangeID = Convert.ToInt64(acctgOrgRange["Id"]);

                // The list key compares the accounting range by number as text; any other key
                // compares it by numeric id, which is what the prior-period queries expose.
                if (filetrKey!= "list") {
                
                    sbWhere.AppendFormat(" and {0}.FACCTGRANGEID = {1} ", asTableName, acctgOrgRangeID);
                }else{
                    sbWhere.AppendFormat(" and {0}.FACCTGRANGEID = '{1}' ", asTableName, acctgOrgRangeNumber);
                }
            }

            var ACTIVITY = filterDyo["STOCKORGID"] as DynamicObject;
            if (ACTIVITY != null)
            {
                sbWhere.AppendFormat(" and {0}.FSTOCKORGID = {1}", asTableName, Convert.ToInt64(ACTIVITY["Id"]));
            }
            var MOVETYPE = filterDyo["OWNERID"] as DynamicObject;
            if (MOVETYPE != null)
            {
                sbWhere.AppendFormat(" and {0}.FOWNERID = {1}", asTableName, Convert.ToInt64(MOVETYPE["Id"]));
            }
            var BUSINESSTYPEID = filterDyo["STOCKID"] as DynamicObject;
            if (BUSINESSTYPEID != null)
            {
                sbWhere.AppendFormat(" and {0}.FSTOCKID = {1}", asTableName, Convert.ToInt64(BUSINESSTYPEID["Id"]));
            }
            //费用范围，只过滤明细费用，不过滤汇总行
            if (filetrKey != "list") {
                 var expenseStart= filterDyo["EXPENID"] as DynamicObject;
                 var expenseEnd = filterDyo["ENDEXPENID"] as DynamicObject;
                if (expenseStart != null)
                {
                    var expenseStartNumber = expenseStart["Number"].ToString().Replace("'", "''");
                    if (expenseEnd != null)
                    {
                        var expenseEndNumber = expenseEnd["Number"].ToString().Replace("'", "''");
                        sbWhere.AppendFormat(" and {0}.FEXPENSEID >= '{1}' and {0}.FEXPENSEID<='{2}'", asTableName, expenseStartNumber, expenseEndNumber);
                    }
                    else
                    {
                        sbWhere.AppendFormat(" and {0}.FEXPENSEID >= '{1}'", asTableName, expenseStartNumber);
                    }
                }
                else if (expenseEnd != null)
                {
                    sbWhere.AppendFormat(" and {0}.FEXPENSEID <= '{1}'", asTableName, expenseEnd["Number"].ToString().Replace("'", "''"));
                }  
            }
            //库存状态
            DynamicObjectCollection stockStatusLst = filterDyo["STOCKSTATUSID"] as DynamicObjectCollection;
            // Selected stock status ids are joined with commas and the trailing comma is removed:
            // ids 2 and 5 give in (2,5). The count check guarantees at least one id, so the IN
            // list is never empty.
            if (stockStatusLst != null && stockStatusLst.Count > 0)
            {
                string sStockStatus = string.Empty;
                foreach (var stockStatus in stockStatusLst)
                {
                    sStockStatus += stockStatus["STOCKSTATUSID_Id"].ToString() + ",";
                }
                if (!string.IsNullOrWhiteSpace(sStockStatus))
                {
                    sStockStatus = sStockStatus.Remove(sStockStatus.Length - 1);
                }
                sbWhere.AppendFormat(" and {0}.FSTOCKSTATUSID in ({1})", asTableName, sStockStatus);
            }
            //物料属性
            {
                // Material type is matched by its numeric id against the category column exposed
                // as FMATERTYPE.
                var materTypeDyo = filterDyo.GetValue<DynamicObject>("MATERTYPE");

                if (materTypeDyo != null)
                {
                    sbWhere.AppendFormat(" and {0}.FMATERTYPE ={1}", asTableName, materTypeDyo.GetValue<long>("Id"));
                }
                return sbWhere.ToString();
            }
        }

        /// <summary>
        /// 按查询期间取当前表、历史表或视图
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="curTable">当前库表</param>
        /// <param name="hisTable">历史库表</param>
        /// <param name="view">视图</param>
        /// <returns></returns>
        private string ExchangeHistoryTable(DynamicObject filter, string curTable, string hisTable, string view)
        {
            // Ids are read from the _Id properties; Convert.ToInt64 turns a missing value into 0,
            // and year and period values that are null stay 0.
            long acctgSystemId = Convert.ToInt64(filter["ACCTGSYSTEMID_Id"]);
            long acctgOrgId = Convert.ToInt64(filter["ACCTGORGID_Id"]);
            long acctgPolicyId = Convert.ToInt64(filter["ACCTPOLICYID_Id"]);
            int year = 0;
            int period = 0;
            int endYear = 0;
            int endPeriod = 0;
            if (filter["Year"] != null)
            {
                year = Convert.ToInt32(filter["Year"]);
            }
            if (filter["Period"] != null)
            {
                period = Convert.ToInt32(filter["Period"]);
            }
            if (filter["EndYear"] != null)
            {
                endYear = Convert.ToInt32(filter["EndYear"]);
            }
            if (filter["EndPeriod"] != null)
            {
                endPeriod = Convert.ToInt32(filter["EndPeriod"]);
            }

            // Start and end periods are passed as a pair so the shared helper can choose the
            // source for the whole range; the returned string is placed directly in FROM and JOIN
            // clauses, so it must be a table or view name.
            var startTime = new YearPeriod { Year = year, Period = period };
            var endTime = new YearPeriod { Year = endYear, Period = endPeriod };


            return ReportCommonFunction.ExchangeHistoryTable(this.Context, acctgSystemId, acctgOrgId, acctgPolicyId, startTime, endTime,
                new Tuple<string, string, string>(curTable, hisTable, view));
        }



    }
}
