/*
 * Builds a paged food cost detail report for the Kingdee BOS report framework, where each page
 * covers one accounting record and store organization pair. GetList returns the distinct FACCTGID
 * and FORGID pairs that form the pages, either for the single cost record passed down from a
 * parent report or for every record matching the custom filter. For the page at
 * filter.CurrentPosition, BuilderReportSqlAndTempTable fills a session temp table with one row per
 * food cost line, then copies it with a row number into the table the framework supplies. Titles,
 * column headers, display name substitution, decimal precision and summed columns are declared
 * alongside.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace IxbeNo.DE.FIN.HS.App.Report
{
    /// <summary>
    /// Report service plugin whose queries are all SQL strings built over the same union of cost
    /// sources from T_DEHS_FOODCOST. The aliases TBF, ACG, cal, TDPT, PFK, PFD and ML that GetWhere
    /// and getAdvancedWhere emit must exist in both GetDetailList and CreateReportData, or the page
    /// list query and the page data query will fail on the same filter.
    /// </summary>
    [Description("食品成本核算明细报告服务插件-分页帐表")]//描述可删除
    public class FoodCostDetailReportService : SysReportBaseService
    {
        /// <summary>
        /// 报表初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // REPORTTYPE_MOVE marks this as a paged report; GetReportData below treats the rows of
            // GetList as pages and picks one of them by filter.CurrentPosition.
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_MOVE;
            // FID is used both as bill key and primary key; it is the FID of T_DEHS_FOODCOST
            // carried into the temp table, so every cost line of one record shares the same key.
            this.ReportProperty.BillKeyFieldName = "FID";
            this.ReportProperty.ReportName = new LocaleValue("食品成本核算明细报告", this.Context.UserLocale.LCID);
            this.ReportProperty.SimpleAllCols = true;
            // Group summary relies on the SUM fields returned by GetSummaryColumnInfo, which
            // covers only material-level columns.
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.PrimaryKeyFieldName = "FID";
            // Registers which name column is shown in place of each ID column and which precision
            // column controls each numeric column; both refer to column names defined in
            // CreateTempDataTableSQL, so renaming a column there means changing it here too.
            this.SetDspInsteadColumnsInfo();
            this.SetDecimalControl();
        }

        /// <summary>
        /// 返回标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Titles come from one of two sources: when the report was opened from a parent
            // report, names are read from the database for the parent's current FID; otherwise
            // they are taken straight from the custom filter object.
            ReportTitles reportTitle = new ReportTitles();
            FilterParameter parentFilter = filter.GetParentReportFilter();
            if (parentFilter != null)
            {
                // The parent row has to carry FID, FACCOUNTYEAR and FACCOUNTPERIOD; FID drives the
                // name lookup and the other two fill the period title.
                Dictionary<string, object> Currentparams = filter.GetParentReportCurrentRow();
                DynamicObjectCollection reportHeadData = GetReportHeadData(Currentparams);
                // GetReportHeadData uses inner joins on the localized names, so a name missing for
                // the user's locale gives no row and the titles are left out; only the first row
                // is read.
                if (reportHeadData != null && reportHeadData.Count > 0)
                {
                    reportTitle.AddTitle("FACCTGSYSTEMNAME", reportHeadData[0]["FACCTGSYSTEMNAME"].ToString());
                    reportTitle.AddTitle("FACCTGORGNAME", reportHeadData[0]["FACCTGORGNAME"].ToString());
                    reportTitle.AddTitle("FACCTPOLICYNAME", reportHeadData[0]["FACCTPOLICYNAME"].ToString());
                    // The parent row holds one year and one period, so both ends of the range
                    // repeat them, e.g. period 3 of year Y shows as Y年第3期-Y年第3期.
                    reportTitle.AddTitle("FHeadPeriod", string.Format("{0}年第{1}期-{2}年第{3}期", Currentparams["FACCOUNTYEAR"].ToString(), Currentparams["FACCOUNTPERIOD"].ToString(), Currentparams["FACCOUNTYEAR"].ToString(), Currentparams["FACCOUNTPERIOD"].ToString()));
                }
            }
            else
            {
                DynamicObject custFilter = filter.FilterParameter.CustomFilter;
                // Titles are added only once an accounting system is chosen; without one the
                // report has no titles and the org, policy and period values are not read.
                if (GetDataByKey(custFilter, "ACCTGSYSTEMID").Length > 0)
                {
                    // The accounting system is a base data reference, so its Name comes from the
                    // nested DynamicObject, while the org and policy titles come from the
                    // ACCTGORGNAME and ACCTPOLICYNAME fields of the filter itself.
                    reportTitle.AddTitle("FACCTGSYSTEMNAME", ((DynamicObject)custFilter["ACCTGSYSTEMID"])["Name"].ToString());
                    reportTitle.AddTitle("FACCTGORGNAME", custFilter["ACCTGORGNAME"].ToString());
                    reportTitle.AddTitle("FACCTPOLICYNAME", custFilter["ACCTPOLICYNAME"].ToString());
                    reportTitle.AddTitle("FHeadPeriod", string.Format("{0}年第{1}期-{2}年第{3}期", custFilter["BeginYear"].ToString(), custFilter["BeginPeriod"].ToString(), custFilter["EndYear"].ToString(), custFilter["EndPeriod"].ToString()));
                }
            }
            
            return reportTitle;
        }

        /// <summary>
        /// 返回列
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Column keys here must match the column names selected in SetRptBosTable; captions
            // are loaded through ResManager and localized with the user's LCID.
            ReportHeader header = new ReportHeader();
            // needsMerge is applied to the header and to every food-level column from FORGID
            // through FPROFITRATE, so rows repeating the same store, period, food and food cost
            // values can merge; the material-level columns from FCOSTTYPE on do not set Mergeable
            // because each row holds a different cost line.
            header.Mergeable = needsMerge;
            header.AddChild("FORGID", new LocaleValue(ResManager.LoadKDString("门店组织", "016003000000278", SubSystemType.WEIGHT), base.Context.UserLocale.LCID)).Mergeable = needsMerge;
            header.AddChild("FACCOUNTYEAR", new LocaleValue(ResManager.LoadKDString("会计年度", "016003000000279", SubSystemType.WEIGHT), base.Context.UserLocale.LCID)).Mergeable = needsMerge;
            header.AddChild("FACCOUNTPERIOD", new LocaleValue(ResManager.LoadKDString("会计期间", "016003000000280", SubSystemType.WEIGHT), base.Context.UserLocale.LCID)).Mergeable = needsMerge;
            header.AddChild("FSHOPDAY", new LocaleValue(ResManager.LoadKDString("营业日期", "016003000000231", SubSystemType.WEIGHT), base.Context.UserLocale.LCID)).Mergeable = needsMerge;
            header.AddChild("FDEPTID", new LocaleValue(ResManager.LoadKDString("部门名称", "016003000000282", SubSystemType.WEIGHT), base.Context.UserLocale.LCID)).Mergeable = needsMerge;
            header.AddChild("FFOODKINDID", new LocaleValue(ResManager.LoadKDString("食品大类", "016003000000283", SubSystemType.WEIGHT), base.Context.UserLocale.LCID)).Mergeable = needsMerge;
            header.AddChild("FCOMBONUMBER", new LocaleValue(ResManager.LoadKDString("套餐编码", "016003000000286", SubSystemType.WEIGHT), base.Context.UserLocale.LCID)).Mergeable = needsMerge;
            header.AddChild("FCOMBOID", new LocaleValue(ResManager.LoadKDString("套餐名称", "016003000000285", SubSystemType.WEIGHT), base.Context.UserLocale.LCID)).Mergeable = needsMerge;
            header.AddChild("FFOODNUMBER", new LocaleValue(ResManager.LoadKDString("食品编码", "016003000000066", SubSystemType.WEIGHT), base.Context.UserLocale.LCID)).Mergeable = needsMerge;
            header.AddChild("FFOODID", new LocaleValue(ResManager.LoadKDString("食品名称", "016003000000067", SubSystemType.WEIGHT), base.Context.UserLocale.LCID)).Mergeable = needsMerge;
            // AddChild without a key creates a caption-only group; the quantity and amount columns
            // added to it appear beneath the 销售 caption, and the same pattern builds the standard
            // and actual cost groups below.
            var salesHeader = header.AddChild();
            salesHeader.Caption = new LocaleValue(ResManager.LoadKDString("销售", "016003000000286", SubSystemType.WEIGHT), base.Context.UserLocale.LCID);
            salesHeader.AddChild("FCOSTQTY", new LocaleValue(ResManager.LoadKDString("数量", "016003000000287", SubSystemType.WEIGHT), base.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal, true).Mergeable = needsMerge;
            salesHeader.AddChild("FINCOMEAMT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.WEIGHT), base.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Money, true).Mergeable = needsMerge;
            var foodStandardCostHeader = header.AddChild();
            foodStandardCostHeader.Caption = new LocaleValue(ResManager.LoadKDString("食品标准成本", "016003000000292", SubSystemType.WEIGHT), base.Context.UserLocale.LCID);
            foodStandardCostHeader.AddChild("FFOODSTANDARDCOSTPRICE", new LocaleValue(ResManager.LoadKDString("成本价", "016003000000293", SubSystemType.WEIGHT), base.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Money, true).Mergeable = needsMerge;
            foodStandardCostHeader.AddChild("FFOODSTANDARDCOSTAMOUNT", new LocaleValue(ResManager.LoadKDString("成本金额", "016003000000294", SubSystemType.WEIGHT), base.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Money, true).Mergeable = needsMerge;
            var foodActualCostHeader = header.AddChild();
            foodActualCostHeader.Caption = new LocaleValue(ResManager.LoadKDString("食品实际成本", "016003000000243", SubSystemType.WEIGHT), base.Context.UserLocale.LCID);
            foodActualCostHeader.AddChild("FFOODACTUALCOSTPRICE", new LocaleValue(ResManager.LoadKDString("成本价", "016003000000293", SubSystemType.WEIGHT), base.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Money, true).Mergeable = needsMerge;
            foodActualCostHeader.AddChild("FFOODACTUALCOSTAMOUNT", new LocaleValue(ResManager.LoadKDString("食品成本金额", "016003000000294", SubSystemType.WEIGHT), base.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Money, true).Mergeable = needsMerge;
            header.AddChild("FASRATE", new LocaleValue(ResManager.LoadKDString("实际标准成本比", "016003000000295", SubSystemType.WEIGHT), base.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal, true).Mergeable = needsMerge;
            header.AddChild("FPROFITAMOUNT", new LocaleValue(ResManager.LoadKDString("利润额", "016003000000297", SubSystemType.WEIGHT), base.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Money, true).Mergeable = needsMerge;
            header.AddChild("FPROFITRATE", new LocaleValue(ResManager.LoadKDString("利润率%", "016003000000298", SubSystemType.WEIGHT), base.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal, true).Mergeable = needsMerge;
            // From here the columns describe one cost line of the food; FCOSTTYPE, FMATERIALID and
            // FBASEUNITID show their name columns through SetDspInsteadColumnsInfo.
            header.AddChild("FCOSTTYPE", new LocaleValue(ResManager.LoadKDString("成本类型名称", "016003000000067", SubSystemType.WEIGHT), base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALNUMBER", new LocaleValue(ResManager.LoadKDString("物料编码", "016003000000298", SubSystemType.WEIGHT), base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALID", new LocaleValue(ResManager.LoadKDString("物料名称", "016003000000299", SubSystemType.WEIGHT), base.Context.UserLocale.LCID));
            header.AddChild("FBASEUNITID", new LocaleValue(ResManager.LoadKDString("物料基本单位", "016003000000300", SubSystemType.WEIGHT), base.Context.UserLocale.LCID));
            var standardCostHeader = header.AddChild();
            standardCostHeader.Caption = new LocaleValue(ResManager.LoadKDString("标准成本", "016003000000292", SubSystemType.WEIGHT), base.Context.UserLocale.LCID);
            standardCostHeader.AddChild("FSTANDARDCOSTPRICE", new LocaleValue(ResManager.LoadKDString("成本价", "016003000000293", SubSystemType.WEIGHT), base.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Money, true);
            standardCostHeader.AddChild("FSTANDARDQTY", new LocaleValue(ResManager.LoadKDString("数量", "016003000000294", SubSystemType.WEIGHT), base.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal, true);
            standardCostHeader.AddChild("FSTANDARDCOSTAMOUNT", new LocaleValue(ResManager.LoadKDString("成本金额", "016003000000295", SubSystemType.WEIGHT), base.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Money, true);
            var actualCostHeader = header.AddChild();
            actualCostHeader.Caption = new LocaleValue(ResManager.LoadKDString("实际成本", "016003000000243", SubSystemType.WEIGHT), base.Context.UserLocale.LCID);
            actualCostHeader.AddChild("FACTUALCOSTPRICE", new LocaleValue(ResManager.LoadKDString("成本价", "016003000000296", SubSystemType.WEIGHT), base.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Money, true);
            actualCostHeader.AddChild("FACTUALQTY", new LocaleValue(ResManager.LoadKDString("数量", "016003000000297", SubSystemType.WEIGHT), base.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal, true);
            actualCostHeader.AddChild("FACTUALCOSTAMOUNT", new LocaleValue(ResManager.LoadKDString("成本金额", "016003000000298", SubSystemType.WEIGHT), base.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Money, true);
            header.AddChild("FCOSTBALANCE", new LocaleValue(ResManager.LoadKDString("成本金额差异", "016003000000300", SubSystemType.WEIGHT), base.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Money, true);

            return header;
        }

        /// <summary>
        /// 返回数据明细列表-模式有SQL查询（小数点已由出参精度提供）
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override DataTable GetList(IRptParams filter)
        {
            // Returns the page list: one row per distinct FACCTGID and FORGID pair, ordered by
            // those two columns; GetReportData indexes into it by filter.CurrentPosition.
            DataTable dt = null;
            using (SessionScope ss = new SessionScope())
            {
                dt = GetDetailList(filter);
            }

            return dt;
        }

        /// <summary>
        /// 创建表名-取底层数据
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // The base call runs before the page is filled; GetReportData then creates, fills and
            // drops its own temp table and writes the final rows into tableName.
            base.BuilderReportSqlAndTempTable(filter, tableName);
            using (SessionScope ss = new SessionScope())
            {
                this.GetReportData(filter, tableName);
            }

        }

        /// <summary>
        /// 汇总列
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Only material-level values are summed. The food-level quantity, income and cost
            // amounts repeat on every cost line of the same record, so summing them would count
            // one record once per line, e.g. a food with three materials would show its income
            // three times.
            List<SummaryField> summaryFields = new List<SummaryField>();
            SummaryField summaryField = null;
            summaryField = new SummaryField("FSTANDARDQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FSTANDARDCOSTAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FACTUALQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FACTUALCOSTAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FCOSTBALANCE", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            return summaryFields;
        }

        #region 私有方法
        /// <summary>
        /// 设置视图展示代替列
        /// </summary>
        private void SetDspInsteadColumnsInfo()
        {
            // A fresh dictionary replaces any earlier mapping; each pair shows the right column in
            // place of the left one, e.g. FORGID displays FORGNAME, and both columns must exist in
            // the table SetRptBosTable builds.
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns = new Dictionary<string, string>();
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FORGID", "FORGNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FDEPTID", "FDEPTNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FFOODKINDID", "FFOODKINDNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FCOMBOID", "FCOMBONAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FFOODID", "FFOODNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FMATERIALID", "FMATERIALNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FBASEUNITID", "FBASEUNITNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FCOSTTYPE", "FCOSTTYPENAME");
        }

        /// <summary>
        /// 设置金额精度控制字段
        /// </summary>
        private void SetDecimalControl()
        {
            // Each entry names the column that holds the decimal places for a value column;
            // CreateReportData writes 6 into FPriceDecimal and FQtyDecimal and 2 into
            // FAmountDecimal and FRateDecimal, so prices and quantities show six places and
            // amounts and rates two.
            List<DecimalControlField> decimalControlFields = new List<DecimalControlField>();
            decimalControlFields.Add(new DecimalControlField(QtyDecimalControl, "FSTANDARDQTY"));
            decimalControlFields.Add(new DecimalControlField(PriceDecimalControl, "FSTANDARDCOSTPRICE"));
            decimalControlFields.Add(new DecimalControlField(AmountDecimalControl, "FSTANDARDCOSTAMOUNT"));
            decimalControlFields.Add(new DecimalControlField(QtyDecimalControl, "FACTUALQTY"));
            decimalControlFields.Add(new DecimalControlField(PriceDecimalControl, "FACTUALCOSTPRICE"));
            decimalControlFields.Add(new DecimalControlField(AmountDecimalControl, "FACTUALCOSTAMOUNT"));
            decimalControlFields.Add(new DecimalControlField(AmountDecimalControl, "FCOSTBALANCE"));

            decimalControlFields.Add(new DecimalControlField(QtyDecimalControl, "FCOSTQTY"));
            decimalControlFields.Add(new DecimalControlField(AmountDecimalControl, "FINCOMEAMT"));
            decimalControlFields.Add(new DecimalControlField(PriceDecimalControl, "FFOODSTANDARDCOSTPRICE"));
            decimalControlFields.Add(new DecimalControlField(AmountDecimalControl, "FFOODSTANDARDCOSTAMOUNT"));
            decimalControlFields.Add(new DecimalControlField(PriceDecimalControl, "FFOODACTUALCOSTPRICE"));
            decimalControlFields.Add(new DecimalControlField(AmountDecimalControl, "FFOODACTUALCOSTAMOUNT"));
            decimalControlFields.Add(new DecimalControlField(AmountDecimalControl, "FPROFITAMOUNT"));
            decimalControlFields.Add(new DecimalControlField(RateDecimalControl, "FPROFITRATE"));
            // FASRATE is bound to the amount precision column, so it shows two decimal places, the
            // same count FRateDecimal holds.
            decimalControlFields.Add(new DecimalControlField(AmountDecimalControl, "FASRATE"));
            this.ReportProperty.DecimalControlFieldList = decimalControlFields;
        }

        #region 生成报表数据和插入临时数据库

        /// <summary>
        /// 根据过滤条件获取汇总数据
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private void GetReportData(IRptParams filter, string tableName)
        {
            // currentRow stays null when the page list is empty, and GetDataRowWhere then adds no
            // page restriction, so the insert runs with GetWhere alone.
            DataRow currentRow = null;
            // When the base class holds no cached page list, GetList is run again to rebuild it;
            // in both branches the row at CurrentPosition identifies the page.
            if (this.CacheDataList == null)
            {
                DataTable dt = GetList(filter);
                if (dt.Rows.Count > 0)
                {
                    // CurrentPosition is used directly as a row index, so it must lie between 0
                    // and Rows.Count - 1.
                    currentRow = dt.Rows[filter.CurrentPosition];
                }
            }
            else
            {
                currentRow = this.CacheDataList[filter.CurrentPosition];
            }

            // The temp table's columns come from CreateTempDataTableSQL; the name returned here,
            // not the FoodCostDetailTempTable prefix, is what the fill, copy and drop steps use.
            string tempTableName = DBUtils.CreateSessionTemplateTable(this.Context, "FoodCostDetailTempTable", CreateTempDataTableSQL());
            CreateReportData(filter, currentRow, tempTableName);

            // SetRptBosTable reads the temp table with SELECT INTO, so it has to run after
            // CreateReportData and before the drop on the next step.
            this.SetRptBosTable(tableName, filter, tempTableName);

            DBUtils.DropSessionTemplateTable(this.Context, tempTableName);
        }

        /// <summary>
        /// 获取SQL语句
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private DataTable GetDetailList(IRptParams filter)
        {
            // Builds the page list query; its rows carry only FACCTGID and FORGID, which
            // GetDataRowWhere later turns into the page restriction for CreateReportData.
            StringBuilder strSql = new StringBuilder();
            FilterParameter parentFilter = filter.GetParentReportFilter();
            // Drilled from a parent report: only the records with the parent row's FID are read,
            // and DISTINCT leaves one row per FACCTGID and FORGID pair among them.
            if (parentFilter != null)
            {
                strSql.AppendLine(@" SELECT distinct");
                strSql.AppendLine("        FC.FACCTGID ,");
                strSql.AppendLine("        FC.FORGID ");
                strSql.AppendLine("        FROM      T_DEHS_FOODCOST FC");
                Dictionary<string, object> Currentparams = filter.GetParentReportCurrentRow();
                // Convert.ToInt64 turns the parent's FID into a number before it is formatted into
                // the SQL, so a non-numeric value throws here instead of reaching the query.
                strSql.AppendFormat(" WHERE FC.FID={0} ", Convert.ToInt64(Currentparams["FID"]));
                strSql.AppendLine("       ORDER BY FACCTGID,FORGID ");

            }
            else
            {
                // Without a parent, the pairs come from the same four cost sources that
                // CreateReportData unions, so a pair appears only if at least one food material,
                // substitute, flavor or auxiliary line exists for it and passes the filter.
                strSql.AppendLine(@" SELECT distinct");
                strSql.AppendLine("        TBF.FACCTGID ,");
                strSql.AppendLine("        TBF.FORGID ");
                strSql.AppendLine(" FROM    ( SELECT   FC.FACCTGID ,");
                strSql.AppendLine("                    FC.FORGID ,");
                strSql.AppendLine("                    FC.FDEPTID ,");
                strSql.AppendLine("                    FC.FFOODID ,");
                strSql.AppendLine("                    FCM.FMATERIALID ");
                strSql.AppendLine("          FROM      T_DEHS_FOODCOST FC");
                strSql.AppendLine("                    INNER JOIN T_DEHS_FOODCOSTMATERIAL FCM ON FCM.FCOSTID = FC.FID");
                strSql.AppendLine("          UNION ALL");
                strSql.AppendLine("          SELECT    FC.FACCTGID ,");
                strSql.AppendLine("                    FC.FORGID ,");
                strSql.AppendLine("                    FC.FDEPTID ,");
                strSql.AppendLine("                    FC.FFOODID ,");
                strSql.AppendLine("                    SS.FMATERIALID ");
                strSql.AppendLine("          FROM      T_DEHS_FOODCOST FC");
                strSql.AppendLine("                    INNER JOIN T_DEHS_SUBSTITUTE SS ON SS.FCOSTID = FC.FID");
                strSql.AppendLine("          UNION ALL");
                strSql.AppendLine("          SELECT    FC.FACCTGID ,");
                strSql.AppendLine("                    FC.FORGID ,");
                strSql.AppendLine("                    FC.FDEPTID ,");
                strSql.AppendLine("                    FC.FFOODID ,");
                strSql.AppendLine("                    FL.FMATERIALID ");
                strSql.AppendLine("          FROM      T_DEHS_FOODCOST FC");
                strSql.AppendLine("                    INNER JOIN T_DEHS_FEELCOSTMATERIAL FL ON FL.FCOSTID = FC.FID");
                // Grouping the flavor lines collapses repeats of one material per food; the outer
                // DISTINCT reduces everything to pairs in any case.
                strSql.AppendLine("          GROUP BY  FC.FACCTGID ,");
                strSql.AppendLine("                    FC.FORGID ,");
                strSql.AppendLine("                    FC.FDEPTID ,");
                strSql.AppendLine("                    FC.FFOODID ,");
                strSql.AppendLine("                    FL.FMATERIALID ");
                strSql.AppendLine("          UNION ALL");
                strSql.AppendLine("          SELECT    FC.FACCTGID ,");
                strSql.AppendLine("                    FC.FORGID ,");
                strSql.AppendLine("                    FC.FDEPTID ,");
                strSql.AppendLine("                    FC.FFOODID ,");
                // Auxiliary cost lines have no material, so the branch writes material ID 0 to
                // keep the union's columns aligned.
                strSql.AppendLine("                    0 AS FMATERIALID ");
                strSql.AppendLine("          FROM      T_DEHS_FOODCOST FC");
                strSql.AppendLine("                    INNER JOIN T_DEHS_AUXCOST AC ON AC.FCOSTID = FC.FID");
                strSql.AppendLine("        ) TBF");
                // Inner joins to the accounting record and its dimension row drop cost lines
                // lacking either; these joins and the left joins below provide the aliases that
                // GetWhere and getAdvancedWhere filter on.
                strSql.AppendLine("        INNER JOIN T_DEHS_FOODACCTG ACG ON ACG.FID = TBF.FACCTGID");
                strSql.AppendLine("        INNER JOIN T_HS_CalDimensions cal  ON cal.FDIMENSIONID = ACG.FDIMENSIONID");
                strSql.AppendLine("        LEFT JOIN POS_FoodDEF PFD ON TBF.FFOODID = PFD.FOODID");
                // AppendFormat adds no line break, so the next appended clause continues on the
                // same line; that is valid SQL, but a -- comment placed inside an AppendFormat
                // string would swallow the clause that follows it.
                strSql.AppendFormat("        LEFT JOIN POS_FOODDEF_L PFDL ON pfdl.FOODID = pfd.FOODID AND pfdl.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());
                strSql.AppendLine("        LEFT JOIN Pos_FoodKind PFK ON PFD.KINDNO = PFK.FID");
                strSql.AppendFormat("        LEFT JOIN Pos_FoodKind_L PFKL ON PFD.KINDNO = PFKL.FID and pfkl.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());
                strSql.AppendLine("        LEFT JOIN T_ORG_Organizations TORG ON TBF.FORGID = TORG.FORGID");
                strSql.AppendFormat("        LEFT JOIN T_ORG_Organizations_L TORGL ON TORG.FORGID = TORGL.FORGID AND TORGL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());
                strSql.AppendLine("        LEFT JOIN T_BD_DEPARTMENT TDPT ON TDPT.FDEPTID = TBF.FDEPTID");
                strSql.AppendFormat("        LEFT JOIN T_BD_DEPARTMENT_L TDPTL ON TDPTL.FDEPTID = TBF.FDEPTID AND TDPTL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());
                strSql.AppendLine("        LEFT JOIN T_BD_MATERIAL ML ON ML.FMATERIALID=TBF.FMATERIALID");
                strSql.AppendFormat("        LEFT JOIN T_BD_MATERIAL_L  MLL ON MLL.FMATERIALID=ML.FMATERIALID AND MLL.FLOCALEID= {0} ", this.Context.UserLocale.LCID.ToString());
                // GetWhere returns only AND clauses, so the WHERE 1=1 prefix keeps the statement
                // valid when it returns nothing.
                strSql.AppendLine(string.Format(@" WHERE 1=1 {0} ", this.GetWhere(filter)));
                strSql.AppendLine("        order by TBF.FACCTGID,TBF.FORGID ");

            }

            // Only the first result table is used; with no matching rows it is empty and
            // GetReportData leaves currentRow null.
            return DBUtils.ExecuteDataSet(this.Context, strSql.ToString()).Tables[0];

        }

        /// <summary>
        /// 创建临时表sql语句
        /// </summary>
        /// <returns></returns>
        private string CreateTempDataTableSQL()
        {
            // Returns only the parenthesized column list; DBUtils.CreateSessionTemplateTable
            // creates the table from it. Every column that CreateReportData inserts and
            // SetRptBosTable selects must be declared here under the same name.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("  ( ");
            strSql.AppendLine("     FID BIGINT NOT NULL ,						     ");
            strSql.AppendLine("     FORGID INT NOT NULL DEFAULT(0),					    --组织机构 ");
            strSql.AppendLine("     FORGNAME NVARCHAR(100) NOT NULL DEFAULT(''),				--组织机构NAME ");
            strSql.AppendLine("     FACCOUNTYEAR INT NOT NULL ,				                --会计年度 ");
            strSql.AppendLine("     FACCOUNTPERIOD INT NOT NULL,				                --会计期间 ");
            strSql.AppendLine("     FSHOPDAY datetime  NULL ,				                --营业日期 ");
            strSql.AppendLine("     FDEPTID INT NOT NULL DEFAULT(0),					        --部门ID ");
            strSql.AppendLine("     FDEPTNAME NVARCHAR(100) NOT NULL DEFAULT(''),		    --部门名称 ");
            strSql.AppendLine("     FFOODKINDID	INT NOT NULL DEFAULT(0),				    --食品大类ID ");
            strSql.AppendLine("     FFOODKINDNAME NVARCHAR(100) NOT NULL DEFAULT(''),	    --食品大类名称 ");
            strSql.AppendLine("     FCOMBOID INT NOT NULL DEFAULT(0),					    --套餐ID ");
            strSql.AppendLine("     FCOMBONUMBER VARCHAR(20) DEFAULT(''),					--套餐编码 ");
            strSql.AppendLine("     FCOMBONAME NVARCHAR(100) DEFAULT(''),		            --套餐名称 ");
            strSql.AppendLine("     FFOODID INT NOT NULL DEFAULT(0),					        --食品ID ");
            strSql.AppendLine("     FFOODNUMBER VARCHAR(20) DEFAULT(''),					    --食品编码 ");
            strSql.AppendLine("     FFOODNAME NVARCHAR(100) NOT NULL DEFAULT(''),		    --食品名称 ");
            strSql.AppendLine("     FISUSERDEFINE INT NOT NULL DEFAULT(0),		            --是否自定义食品 ");
            strSql.AppendLine("     FCOSTQTY DECIMAL(23,10) NOT NULL DEFAULT(0),		        --数量 ");
            strSql.AppendLine("     FINCOMEAMT DECIMAL(23,10) NOT NULL DEFAULT(0),	         --金额 ");
            strSql.AppendLine("     FFOODSTANDARDCOSTPRICE DECIMAL(23,10) NOT NULL DEFAULT(0),   --标准成本单价 ");
            strSql.AppendLine("     FFOODSTANDARDCOSTAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), --标准成本金额 ");
            strSql.AppendLine("     FFOODACTUALCOSTPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0),	--实际成本单价 ");
            strSql.AppendLine("     FFOODACTUALCOSTAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0),	--实际成本金额 ");
            strSql.AppendLine("     FPROFITAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0),	    --利润额 ");
            strSql.AppendLine("     FPROFITRATE DECIMAL(23,10) NOT NULL DEFAULT(0),          --利润率 ");
            strSql.AppendLine("     FASRATE DECIMAL(23,10) NOT NULL DEFAULT(0),	            --实际标准成本比 ");
            // FMATERIALID and FBASEUNITID are NOT NULL without defaults, which is why the
            // auxiliary cost branch writes 0 for both instead of leaving them out.
            strSql.AppendLine("     FMATERIALID INT NOT NULL ,		                        --物料ID ");
            strSql.AppendLine("     FMATERIALNUMBER nvarchar(160) DEFAULT(''),		        --物料编码 ");
            strSql.AppendLine("     FMATERIALNAME NVARCHAR(100)  ,		                    --物料名称 ");
            strSql.AppendLine("     FBASEUNITID INT NOT NULL ,                               --物料基本单位ID ");
            strSql.AppendLine("     FBASEUNITNAME NVARCHAR(100)  ,	                        --物料基本单位名称 ");
            strSql.AppendLine("     FSTANDARDCOSTPRICE DECIMAL(23,10) NOT NULL DEFAULT(0),	--标准成本单价 ");
            strSql.AppendLine("     FSTANDARDQTY DECIMAL(23,10) NOT NULL DEFAULT(0),			--标准成本数量 ");
            strSql.AppendLine("     FSTANDARDCOSTAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), --标准成本金额 ");
            strSql.AppendLine("     FACTUALCOSTPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0),	--实际成本单价 ");
            strSql.AppendLine("     FACTUALQTY  DECIMAL(23,10) NOT NULL DEFAULT(0),	        --实际成本数量 ");
            strSql.AppendLine("     FACTUALCOSTAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0),	--实际成本金额 ");
            strSql.AppendLine("     FCOSTTYPE INT ,	                                        --成本类型ID ");
            strSql.AppendLine("     FCOSTTYPENAME  NVARCHAR(20) NOT NULL DEFAULT(''),	    --成本类型名称 ");
            strSql.AppendLine("     FCOSTBALANCE  DECIMAL(23,10) NOT NULL DEFAULT(0),	    --成本金额差异 ");
            // The four precision columns are bound per row through SetDecimalControl; they are
            // nullable here, and CreateReportData fills each with a constant.
            strSql.AppendLine("     FPriceDecimal int  null default (0),                     --单价精度控制字段  ");
            strSql.AppendLine("     FAmountDecimal int  null default (0),                    --金额精度控制字段  ");
            strSql.AppendLine("     FQtyDecimal int  null default (0),                        --数量精度控制字段 ");
            strSql.AppendLine("     FRateDecimal int  null default (0)                       --比率精度控制字段 ");
            strSql.AppendLine(" ) ");

            return strSql.ToString();
        }

        /// <summary>
        /// 批量插入指定格式报表数据
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="currentRow"></param>
        /// <param name="tempTableName"></param>
        private void CreateReportData(IRptParams filter, DataRow currentRow, string tempTableName)
        {
            // Fills the temp table with a single INSERT ... SELECT; the column list below must
            // match the SELECT list position by position, since INSERT pairs them by order, not by
            // name.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(string.Format(@" INSERT INTO {0}", tempTableName));
            strSql.AppendLine(" (");
            strSql.AppendLine("     FID ,			        -- ");
            strSql.AppendLine("     FORGID ,			        --组织机构 ");
            strSql.AppendLine("     FORGNAME,				--组织机构NAME ");
            strSql.AppendLine("     FACCOUNTYEAR ,			--会计年度 ");
            strSql.AppendLine("     FACCOUNTPERIOD ,			--会计期间 ");
            strSql.AppendLine("     FSHOPDAY  ,				--营业日期 ");
            strSql.AppendLine("     FDEPTID,					--部门ID ");
            strSql.AppendLine("     FDEPTNAME,		        --部门名称 ");
            strSql.AppendLine("     FFOODKINDID,				--食品大类ID ");
            strSql.AppendLine("     FFOODKINDNAME,	        --食品大类名称 ");
            strSql.AppendLine("     FCOMBOID,	     --套餐ID ");
            strSql.AppendLine("     FCOMBONUMBER,     --套餐编码 ");
            strSql.AppendLine("     FCOMBONAME,     --套餐名称 ");
            strSql.AppendLine("     FFOODID,					--食品ID ");
            strSql.AppendLine("     FFOODNUMBER,			    --食品编码 ");
            strSql.AppendLine("     FFOODNAME,		        --食品名称 ");
            strSql.AppendLine("     FCOSTQTY,		  ");
            strSql.AppendLine("     FINCOMEAMT,	      ");
            strSql.AppendLine("     FFOODSTANDARDCOSTPRICE, ");
            strSql.AppendLine("     FFOODSTANDARDCOSTAMOUNT,");
            strSql.AppendLine("     FFOODACTUALCOSTPRICE,   ");
            strSql.AppendLine("     FFOODACTUALCOSTAMOUNT , ");
            strSql.AppendLine("     FPROFITAMOUNT,	   ");
            strSql.AppendLine("     FPROFITRATE,        ");
            strSql.AppendLine("     FASRATE,	           ");
            strSql.AppendLine("     FMATERIALID,		        --物料ID ");
            strSql.AppendLine("     FMATERIALNUMBER,         --物料编码 ");
            strSql.AppendLine("     FMATERIALNAME,           --物料名称 ");
            strSql.AppendLine("     FBASEUNITID,	            --物料基本单位ID ");
            strSql.AppendLine("     FBASEUNITNAME,		    --物料基本单位名称 ");
            strSql.AppendLine("     FSTANDARDCOSTPRICE,      --标准成本单价 ");
            strSql.AppendLine("     FSTANDARDQTY,            --标准成本数量 ");
            strSql.AppendLine("     FSTANDARDCOSTAMOUNT ,    --标准成本金额 ");
            strSql.AppendLine("     FACTUALCOSTPRICE,	    --实际成本单价 ");
            strSql.AppendLine("     FACTUALQTY,	            --实际成本数量 ");
            strSql.AppendLine("     FACTUALCOSTAMOUNT ,	    --实际成本金额 ");
            strSql.AppendLine("     FCOSTTYPE ,	            --成本类型 ");
            strSql.AppendLine("     FCOSTTYPENAME ,	        --成本类型名称 ");
            strSql.AppendLine("     FCOSTBALANCE ,	        --成本金额差异 ");
            strSql.AppendLine(" FPriceDecimal,	        --单价精度控制字段 ");
            strSql.AppendLine(" FAmountDecimal,		    --金额精度控制字段 ");
            strSql.AppendLine(" FQtyDecimal,			    --数量精度控制字段");
            strSql.AppendLine("     FRateDecimal	   ");
            strSql.AppendLine(" )");
            // Each output row is one cost line of a food: the food-level fields from
            // T_DEHS_FOODCOST repeat on every line, and the material fields come from whichever
            // source branch produced it.
            strSql.AppendLine(" SELECT TBF.FID ,");
            strSql.AppendLine("        TBF.FORGID ,");
            strSql.AppendLine("        TORGL.FNAME AS FORGNAME ,");
            strSql.AppendLine("        ACG.FYEAR AS FACCOUNTYEAR ,");
            strSql.AppendLine("        ACG.FPERIOD AS FACCOUNTPERIOD ,");
            strSql.AppendLine("        TBF.FSHOPDAY ,");
            strSql.AppendLine("        TBF.FDEPTID ,");
            strSql.AppendLine("        TDPTL.FNAME AS FDEPTNAME ,");
            strSql.AppendLine("        PFK.FID AS FFOODKINDID ,");
            strSql.AppendLine("        PFKL.FNAME AS FFOODKINDNAME ,");
            strSql.AppendLine("        TBF.FCOMBOID ,");
            strSql.AppendLine("        PFC.FNUMBER AS FCOMBONUMBER ,");
            strSql.AppendLine("        PFCL.FNAME AS  FCOMBONAME ,");
            strSql.AppendLine("        TBF.FFOODID ,");
            strSql.AppendLine("        PFD.FNUMBER as FFOODNUMBER,");
            // Rows with FISUSERDEFINE = 1 show the prefix 自定义食品- before the localized food name;
            // other rows show the name as it is.
            strSql.AppendLine("        CASE WHEN TBF.FISUSERDEFINE = 1 THEN '自定义食品-' || pfdl.FNAME ELSE pfdl.FNAME END AS FFOODNAME,");
            strSql.AppendLine("        TBF.FCOSTQTY ,");
            strSql.AppendLine("        TBF.FINCOMEAMT ,");
            strSql.AppendLine("        TBF.FFOODSTANDARDCOSTPRICE ,");
            strSql.AppendLine("        TBF.FFOODSTANDARDCOSTAMOUNT ,");
            strSql.AppendLine("        TBF.FFOODACTUALCOSTPRICE ,");
            strSql.AppendLine("        TBF.FFOODACTUALCOSTAMOUNT ,");
            strSql.AppendLine("        TBF.FPROFITAMOUNT ,");
            // The stored ratio is scaled to a percentage to match the 利润率% caption, e.g. 0.25
            // becomes 25.
            strSql.AppendLine("        TBF.FPROFITRATE*100  FPROFITRATE,");
            strSql.AppendLine("        TBF.FASRATE,");
            strSql.AppendLine("        TBF.FMATERIALID ,");
            strSql.AppendLine("        ML.FNUMBER AS FMATERIALNUMBER ,");
            strSql.AppendLine("        MLL.FNAME AS FMATERIALNAME ,");
            strSql.AppendLine("        TBF.FBASEUNITID ,");
            strSql.AppendLine("        UNL.FNAME AS FBASEUNITNAME,");
            strSql.AppendLine("        TBF.FSTANDARDCOSTPRICE ,");
            strSql.AppendLine("        TBF.FSTANDARDQTY ,");
            strSql.AppendLine("        TBF.FSTANDARDCOSTAMOUNT ,");
            strSql.AppendLine("        TBF.FACTUALCOSTPRICE ,");
            strSql.AppendLine("        TBF.FACTUALQTY ,");
            strSql.AppendLine("        TBF.FACTUALCOSTAMOUNT ,");
            strSql.AppendLine("        TBF.FCOSTTYPE ,");
            // Maps the FCOSTTYPE set in each union branch to its caption: 1 food material, 2
            // substitute material, 3 flavor material, 4 auxiliary allocation; any other value
            // shows an empty string.
            strSql.AppendLine("        CASE TBF.FCOSTTYPE WHEN 1 THEN '食品物料' WHEN 2 then '替代物料' when 3 then '口味物料' when 4 then '辅料分摊' else '' end as FCOSTTYPENAME,");
            // The difference is actual minus standard per line, e.g. actual 12.50 and standard
            // 10.00 give 2.50; substitute and auxiliary lines have zero standard, so their whole
            // actual amount shows as difference.
            strSql.AppendLine("        TBF.FACTUALCOSTAMOUNT-TBF.FSTANDARDCOSTAMOUNT as  FCOSTBALANCE ,");
            // These constants are the decimal places read through the SetDecimalControl bindings:
            // 6 for prices and quantities, 2 for amounts and rates, identical on every row.
            strSql.AppendLine("        6 AS FPriceDecimal ,");
            strSql.AppendLine("        2 AS FAmountDecimal ,");
            strSql.AppendLine("        6 AS FQtyDecimal, ");
            strSql.AppendLine("        2 AS FRateDecimal ");
            // TBF unions four cost sources; each branch must return the same columns in the same
            // order, since UNION ALL matches by position, and each tags its rows with a different
            // FCOSTTYPE.
            strSql.AppendLine(" FROM    ( SELECT    FC.FID ,");
            strSql.AppendLine("                    FC.FACCTGID ,");
            strSql.AppendLine("                    FC.FORGID ,");
            strSql.AppendLine("                    FC.FSHOPDAY ,");
            strSql.AppendLine("                    FC.FDEPTID ,");
            strSql.AppendLine("                    FC.FCOMBOID ,");
            strSql.AppendLine("                    FC.FFOODID ,");
            strSql.AppendLine("                    FC.FISUSERDEFINE ,");
            strSql.AppendLine("                    FC.FCOSTQTY ,");
            strSql.AppendLine("                    FC.FINCOMEAMT ,");
            strSql.AppendLine("                    FC.FSTANDARDCOSTPRICE  FFOODSTANDARDCOSTPRICE,");
            strSql.AppendLine("                    FC.FSTANDARDCOSTAMOUNT FFOODSTANDARDCOSTAMOUNT,");
            strSql.AppendLine("                    FC.FACTUALCOSTPRICE FFOODACTUALCOSTPRICE,");
            strSql.AppendLine("                    FC.FACTUALCOSTAMOUNT FFOODACTUALCOSTAMOUNT,");
            strSql.AppendLine("                    FC.FPROFITAMOUNT ,");
            strSql.AppendLine("                    FC.FPROFITRATE,");
            strSql.AppendLine("                    FC.FASRATE,");
            strSql.AppendLine("                    FCM.FMATERIALID ,");
            strSql.AppendLine("                    fcm.FBASEUNITID ,");
            strSql.AppendLine("                    fcm.FSTANDARDQTY ,");
            strSql.AppendLine("                    FCM.FSTANDARDCOSTPRICE ,");
            strSql.AppendLine("                    FCM.FSTANDARDCOSTAMOUNT ,");
            strSql.AppendLine("                    fcm.FACTUALQTY ,");
            strSql.AppendLine("                    FCM.FACTUALCOSTPRICE ,");
            strSql.AppendLine("                    FCM.FACTUALCOSTAMOUNT ,");
            strSql.AppendLine("                    1 AS FCOSTTYPE --食品物料成本");
            strSql.AppendLine("          FROM      T_DEHS_FOODCOST FC");
            strSql.AppendLine("                    INNER JOIN T_DEHS_FOODCOSTMATERIAL FCM ON FCM.FCOSTID = FC.FID");
            strSql.AppendLine("          UNION ALL");
            strSql.AppendLine("          SELECT    FC.FID ,");
            strSql.AppendLine("                    FC.FACCTGID ,");
            strSql.AppendLine("                    FC.FORGID ,");
            strSql.AppendLine("                    FC.FSHOPDAY ,");
            strSql.AppendLine("                    FC.FDEPTID ,");
            strSql.AppendLine("                    FC.FCOMBOID ,");
            strSql.AppendLine("                    FC.FFOODID ,");
            strSql.AppendLine("                    FC.FISUSERDEFINE ,");
            strSql.AppendLine("                    FC.FCOSTQTY ,");
            strSql.AppendLine("                    FC.FINCOMEAMT ,");
            strSql.AppendLine("                    FC.FSTANDARDCOSTPRICE  FFOODSTANDARDCOSTPRICE,");
            strSql.AppendLine("                    FC.FSTANDARDCOSTAMOUNT FFOODSTANDARDCOSTAMOUNT,");
            strSql.AppendLine("                    FC.FACTUALCOSTPRICE FFOODACTUALCOSTPRICE,");
            strSql.AppendLine("                    FC.FACTUALCOSTAMOUNT FFOODACTUALCOSTAMOUNT,");
            strSql.AppendLine("                    FC.FPROFITAMOUNT ,");
            strSql.AppendLine("                    FC.FPROFITRATE,");
            strSql.AppendLine("                    FC.FASRATE,");
            strSql.AppendLine("                    SS.FMATERIALID ,");
            strSql.AppendLine("                    SS.FBASEUNITID ,");
            // Substitute lines carry no standard cost, so standard quantity, price and amount are
            // 0 and only the actual values come from T_DEHS_SUBSTITUTE.
            strSql.AppendLine("                    0 AS FSTANDARDQTY ,");
            strSql.AppendLine("                    0 AS FSTANDARDCOSTPRICE ,");
            strSql.AppendLine("                    0 AS FSTANDARDCOSTAMOUNT ,");
            strSql.AppendLine("                    ss.FACTUALQTY ,");
            strSql.AppendLine("                    ss.FACTUALCOSTPRICE ,");
            strSql.AppendLine("                    ss.FACTUALCOSTAMOUNT ,");
            strSql.AppendLine("                    2 AS FCOSTTYPE --替代物料成本");
            strSql.AppendLine("          FROM      T_DEHS_FOODCOST FC");
            strSql.AppendLine("                    INNER JOIN T_DEHS_SUBSTITUTE SS ON SS.FCOSTID = FC.FID");
            strSql.AppendLine("          UNION ALL");
            strSql.AppendLine("          SELECT    FC.FID ,");
            strSql.AppendLine("                    FC.FACCTGID ,");
            strSql.AppendLine("                    FC.FORGID ,");
            strSql.AppendLine("                    FC.FSHOPDAY ,");
            strSql.AppendLine("                    FC.FDEPTID ,");
            strSql.AppendLine("                    FC.FCOMBOID ,");
            strSql.AppendLine("                    FC.FFOODID ,");
            strSql.AppendLine("                    FC.FISUSERDEFINE ,");
            strSql.AppendLine("                    FC.FCOSTQTY ,");
            strSql.AppendLine("                    FC.FINCOMEAMT ,");
            strSql.AppendLine("                    FC.FSTANDARDCOSTPRICE  FFOODSTANDARDCOSTPRICE,");
            strSql.AppendLine("                    FC.FSTANDARDCOSTAMOUNT FFOODSTANDARDCOSTAMOUNT,");
            strSql.AppendLine("                    FC.FACTUALCOSTPRICE FFOODACTUALCOSTPRICE,");
            strSql.AppendLine("                    FC.FACTUALCOSTAMOUNT FFOODACTUALCOSTAMOUNT,");
            strSql.AppendLine("                    FC.FPROFITAMOUNT ,");
            strSql.AppendLine("                    FC.FPROFITRATE,");
            strSql.AppendLine("                    FC.FASRATE,");
            strSql.AppendLine("                    FL.FMATERIALID ,");
            strSql.AppendLine("                    FL.FBASEUNITID ,");
            // Flavor lines are grouped per cost record, material and unit: quantities and amounts
            // are summed and the highest price kept. E.g. two lines for one material with
            // quantities 1 and 2 at prices 3.00 and 3.50 give quantity 3 and price 3.50, while the
            // amount is the sum of both line amounts.
            strSql.AppendLine("                    SUM(FL.FSTANDARDQTY) FSTANDARDQTY ,");
            strSql.AppendLine("                    MAX(FL.FSTANDARDCOSTPRICE) FSTANDARDCOSTPRICE ,");
            strSql.AppendLine("                    SUM(FL.FSTANDARDCOSTAMOUNT) FSTANDARDCOSTAMOUNT ,");
            strSql.AppendLine("                    SUM(FL.FACTUALQTY) FACTUALQTY ,");
            strSql.AppendLine("                    MAX(FL.FACTUALCOSTPRICE) FACTUALCOSTPRICE ,");
            strSql.AppendLine("                    SUM(FL.FACTUALCOSTAMOUNT) FACTUALCOSTAMOUNT ,");
            strSql.AppendLine("                    3 AS FCOSTTYPE --口味物料成本");
            strSql.AppendLine("          FROM      T_DEHS_FOODCOST FC");
            strSql.AppendLine("                    INNER JOIN T_DEHS_FEELCOSTMATERIAL FL ON FL.FCOSTID = FC.FID");
            // Every non-aggregated column of the flavor SELECT must appear in this GROUP BY, so a
            // column added to that branch must be added here too.
            strSql.AppendLine("          GROUP BY  FC.FID ,");
            strSql.AppendLine("                    FC.FACCTGID ,");
            strSql.AppendLine("                    FC.FORGID ,");
            strSql.AppendLine("                    FC.FSHOPDAY ,");
            strSql.AppendLine("                    FC.FDEPTID ,");
            strSql.AppendLine("                    FC.FCOMBOID ,");
            strSql.AppendLine("                    FC.FFOODID ,");
            strSql.AppendLine("                    FC.FISUSERDEFINE ,");
            strSql.AppendLine("                    FC.FCOSTQTY ,");
            strSql.AppendLine("                    FC.FINCOMEAMT ,");
            strSql.AppendLine("                    FC.FSTANDARDCOSTPRICE ,");
            strSql.AppendLine("                    FC.FSTANDARDCOSTAMOUNT ,");
            strSql.AppendLine("                    FC.FACTUALCOSTPRICE ,");
            strSql.AppendLine("                    FC.FACTUALCOSTAMOUNT ,");
            strSql.AppendLine("                    FC.FPROFITAMOUNT ,");
            strSql.AppendLine("                    FC.FPROFITRATE,");
            strSql.AppendLine("                    FC.FASRATE,");
            strSql.AppendLine("                    FL.FMATERIALID ,");
            strSql.AppendLine("                    FL.FBASEUNITID");
            strSql.AppendLine("          UNION ALL");
            strSql.AppendLine("          SELECT    FC.FID ,");
            strSql.AppendLine("                    FC.FACCTGID ,");
            strSql.AppendLine("                    FC.FORGID ,");
            strSql.AppendLine("                    FC.FSHOPDAY ,");
            strSql.AppendLine("                    FC.FDEPTID ,");
            strSql.AppendLine("                    FC.FCOMBOID ,");
            strSql.AppendLine("                    FC.FFOODID ,");
            strSql.AppendLine("                    FC.FISUSERDEFINE ,");
            strSql.AppendLine("                    FC.FCOSTQTY ,");
            strSql.AppendLine("                    FC.FINCOMEAMT ,");
            strSql.AppendLine("                    FC.FSTANDARDCOSTPRICE  FFOODSTANDARDCOSTPRICE,");
            strSql.AppendLine("                    FC.FSTANDARDCOSTAMOUNT FFOODSTANDARDCOSTAMOUNT,");
            strSql.AppendLine("                    FC.FACTUALCOSTPRICE FFOODACTUALCOSTPRICE,");
            strSql.AppendLine("                    FC.FACTUALCOSTAMOUNT FFOODACTUALCOSTAMOUNT,");
            strSql.AppendLine("                    FC.FPROFITAMOUNT ,");
            strSql.AppendLine("                    FC.FPROFITRATE,");
            strSql.AppendLine("                    FC.FASRATE,");
            // Auxiliary allocation lines have no material, unit, quantity or price; only
            // FAUXAMOUNT is carried, into the actual cost amount.
            strSql.AppendLine("                    0 AS FMATERIALID ,");
            strSql.AppendLine("                    0 AS FBASEUNITID ,");
            strSql.AppendLine("                    0 AS FSTANDARDQTY ,");
            strSql.AppendLine("                    0 AS FSTANDARDCOSTPRICE ,");
            strSql.AppendLine("                    0 AS FSTANDARDCOSTAMOUNT ,");
            strSql.AppendLine("                    0 AS FACTUALQTY ,");
            strSql.AppendLine("                    0 AS FACTUALCOSTPRICE ,");
            strSql.AppendLine("                    AC.FAUXAMOUNT AS FACTUALCOSTAMOUNT ,");
            strSql.AppendLine("                    4 AS FCOSTTYPE --辅料分摊成本");
            strSql.AppendLine("          FROM      T_DEHS_FOODCOST FC");
            strSql.AppendLine("                    INNER JOIN T_DEHS_AUXCOST AC ON AC.FCOSTID = FC.FID");
            strSql.AppendLine("        ) TBF");
            // Only cost records with an accounting record and a matching dimension row appear; ACG
            // supplies the year and period, which are NOT NULL in the temp table.
            strSql.AppendLine("        INNER JOIN T_DEHS_FOODACCTG ACG ON ACG.FID = TBF.FACCTGID");
            strSql.AppendLine("        INNER JOIN T_HS_CalDimensions cal  ON cal.FDIMENSIONID = ACG.FDIMENSIONID");
            strSql.AppendLine("");
            // These -- labels are written with AppendLine and so end at a line break; they mark
            // the join groups and do not affect the statement.
            strSql.AppendLine("   --食品");
            strSql.AppendLine("        LEFT JOIN POS_FoodDEF PFD ON TBF.FFOODID = PFD.FOODID");
            strSql.AppendFormat("        LEFT JOIN POS_FOODDEF_L PFDL ON pfdl.FOODID = pfd.FOODID AND pfdl.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());
            strSql.AppendLine("   --食品大类");
            strSql.AppendLine("        LEFT JOIN Pos_FoodKind PFK ON PFD.KINDNO = PFK.FID");
            strSql.AppendFormat("        LEFT JOIN Pos_FoodKind_L PFKL ON PFD.KINDNO = PFKL.FID and pfkl.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());
            strSql.AppendLine("   --组织");
            strSql.AppendLine("        LEFT JOIN T_ORG_Organizations TORG ON TBF.FORGID = TORG.FORGID");
            strSql.AppendFormat("        LEFT JOIN T_ORG_Organizations_L TORGL ON TORG.FORGID = TORGL.FORGID AND TORGL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());
            strSql.AppendLine("   --部门");
            strSql.AppendLine("        LEFT JOIN T_BD_DEPARTMENT TDPT ON TDPT.FDEPTID = TBF.FDEPTID");
            strSql.AppendFormat("        LEFT JOIN T_BD_DEPARTMENT_L TDPTL ON TDPTL.FDEPTID = TBF.FDEPTID AND TDPTL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());
            strSql.AppendLine("   --物料");
            strSql.AppendLine("        LEFT JOIN T_BD_MATERIAL ML ON ML.FMATERIALID=TBF.FMATERIALID");
            strSql.AppendFormat("        LEFT JOIN T_BD_MATERIAL_L  MLL ON MLL.FMATERIALID=ML.FMATERIALID AND MLL.FLOCALEID= {0} ", this.Context.UserLocale.LCID.ToString());
            strSql.AppendLine("   --单位");
            strSql.AppendLine("        LEFT JOIN T_BD_UNIT UN ON UN.FUNITID=TBF.FBASEUNITID");
            strSql.AppendFormat("        LEFT JOIN T_BD_UNIT_L UNL ON UNL.FUNITID=UN.FUNITID AND UNL.FLOCALEID= {0} ", this.Context.UserLocale.LCID.ToString());
            strSql.AppendLine("   --套餐");
            // The combo is another row of POS_FoodDEF, joined under the PFC and PFCL aliases so
            // its number and name sit beside the food's own.
            strSql.AppendLine("        LEFT JOIN POS_FoodDEF PFC ON TBF.FCOMBOID = PFC.FOODID");
            strSql.AppendFormat("      LEFT JOIN POS_FOODDEF_L PFCL ON PFCL.FOODID = PFC.FOODID AND PFCL.FLOCALEID = {0} ",this.Context.UserLocale.LCID.ToString());
            // GetWhere applies the user's filter and GetDataRowWhere narrows it to the current
            // page's accounting record and organization, so the temp table holds only this page's
            // lines.
            strSql.AppendLine(string.Format(@" WHERE 1=1 {0}{1}", this.GetWhere(filter),this.GetDataRowWhere(currentRow)));

            DBUtils.Execute(this.Context, strSql.ToString());

        }

        /// <summary>
        /// 返回父报表当前行数据条件
        /// </summary>
        /// <param name="currentRow">当前行</param>
        /// <returns></returns>
        private string GetDataRowWhere(DataRow currentRow)
        {
            // A null row means the page list was empty; an empty string is returned so the
            // caller's WHERE stays valid.
            if (currentRow == null)
            {
                return string.Empty;
            }
            // Values are written unquoted as numbers, e.g. FACCTGID 100 and FORGID 1 give " and
            // TBF.FACCTGID=100 and TBF.FORGID=1".
            return string.Format(" and TBF.FACCTGID={0} and TBF.FORGID={1}", currentRow["FACCTGID"].ToString(), currentRow["FORGID"].ToString());
        }

        /// <summary>
        /// 插入表
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        /// <param name="foodCostDetailTempTable"></param>
        private void SetRptBosTable(string tableName, IRptParams filter, string foodCostDetailTempTable)
        {
            // Sort order for the row number: store, year, period, shop day, department, food kind,
            // food, combo, then cost type and material, so the lines of one food stay together
            // with cost types in order 1 to 4.
            string otherFields = " FORGID ASC, FACCOUNTYEAR ASC, FACCOUNTPERIOD ASC, FSHOPDAY ASC,FDEPTID ASC, FFOODKINDID ASC, FFOODID ASC, FCOMBOID ASC,FCOSTTYPE ASC,FMATERIALID ASC";
            // KSQL_SEQ is an inherited member; the ROW_NUMBER expression it holds numbers the rows
            // as FIDENTITYID in the order given above.
            KSQL_SEQ = string.Format(@"ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", otherFields);

            StringBuilder strSql = new StringBuilder();
            // Year and period are converted to text of up to four and two characters; the other
            // columns are copied as they are from the temp table.
            strSql.AppendLine(@" SELECT FID,FORGID,FORGNAME,CONVERT(VARCHAR(4), FACCOUNTYEAR) AS FACCOUNTYEAR,CONVERT(VARCHAR(2), FACCOUNTPERIOD) AS FACCOUNTPERIOD,FSHOPDAY,");
            strSql.AppendLine(@" FDEPTID,FDEPTNAME,FFOODKINDID,FFOODKINDNAME,FCOMBOID,FCOMBONUMBER,FCOMBONAME,");
            strSql.AppendLine(@" FFOODID,");
            strSql.AppendLine(@" FFOODNUMBER,");
            strSql.AppendLine(@" FFOODNAME,");
            strSql.AppendLine("     FCOSTQTY,		        --数量 ");
            strSql.AppendLine("     FINCOMEAMT,	            --金额 ");
            strSql.AppendLine("     FFOODSTANDARDCOSTPRICE ,");
            strSql.AppendLine("     FFOODSTANDARDCOSTAMOUNT ,");
            strSql.AppendLine("     FFOODACTUALCOSTPRICE ,");
            strSql.AppendLine("     FFOODACTUALCOSTAMOUNT ,");
            strSql.AppendLine("     FPROFITAMOUNT ,");
            strSql.AppendLine("     FPROFITRATE ,");
            strSql.AppendLine("     FASRATE,");
            strSql.AppendLine("     FMATERIALID,		        --物料ID ");
            strSql.AppendLine("     FMATERIALNUMBER,		    --物料编码 ");
            strSql.AppendLine("     FMATERIALNAME,           --物料名称 ");
            strSql.AppendLine("     FBASEUNITID,	            --物料基本单位ID ");
            strSql.AppendLine("     FBASEUNITNAME,		    --物料基本单位名称 ");
            strSql.AppendLine("     FSTANDARDCOSTPRICE,      --标准成本单价 ");
            strSql.AppendLine("     FSTANDARDQTY,            --标准成本数量 ");
            strSql.AppendLine("     FSTANDARDCOSTAMOUNT ,    --标准成本金额 ");
            strSql.AppendLine("     FACTUALCOSTPRICE,	    --实际成本单价 ");
            strSql.AppendLine("     FACTUALQTY,	            --实际成本数量 ");
            strSql.AppendLine("     FACTUALCOSTAMOUNT ,	    --实际成本金额 ");
            strSql.AppendLine("     FCOSTTYPE ,	            --成本类型 ");
            strSql.AppendLine("     FCOSTTYPENAME ,	        --成本类型名称 ");
            strSql.AppendLine("     FCOSTBALANCE ,	        --成本金额差异 ");
            strSql.AppendLine(" FPriceDecimal,FAmountDecimal,FQtyDecimal,FRateDecimal");
            // SELECT INTO creates tableName from this result, so a table with that name must not
            // exist yet; the name is the one passed in to BuilderReportSqlAndTempTable.
            strSql.AppendLine(string.Format(@" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, foodCostDetailTempTable));
            DBUtils.Execute(this.Context, strSql.ToString());
        }

        #endregion 生成报表数据

        #region 获取数据的where条件
        /// <summary>
        /// 返回查询条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetWhere(IRptParams filter)
        {
            // Returns AND clauses on the TBF, cal, ACG, TDPT, PFK, PFD and ML aliases, so it is
            // only valid inside queries that define all of them, as GetDetailList and
            // CreateReportData do; an empty result leaves the query unfiltered.
            StringBuilder strSql = new StringBuilder();
            FilterParameter parentFilter = filter.GetParentReportFilter();
            // From a parent report only the parent's cost record is selected and the custom filter
            // is not read.
            if (parentFilter != null)
            {
                Dictionary<string, object> Currentparams = filter.GetParentReportCurrentRow();
                strSql.AppendFormat(" AND TBF.FID={0} ", Convert.ToInt64(Currentparams["FID"]));
            }
            else
            {
                // A value of 0 for a year, period or base data ID means that bound was not set,
                // and no clause is added for it.
                DynamicObject paramsobj = filter.FilterParameter.CustomFilter;
                //核算体系
                if (GetDataByKey(paramsobj, "ACCTGSYSTEMID").Length > 0)
                {
                    // The accounting system ID is read from the ACCTGSYSTEMID_Id field, while the
                    // check above looks at the ACCTGSYSTEMID reference object.
                    strSql.AppendLine(string.Format(@" AND cal.FACCTSYSTEMID = {0}", paramsobj["ACCTGSYSTEMID_Id"].ToString()));
                }
                //核算组织
                string AcctOrgID = GetMultiSelectBaseDataId(paramsobj, "ACCTGORGID");
                // Multi-selected organizations become an IN list, e.g. IDs 1 and 2 give AND
                // cal.FFINORGID IN (1,2); an empty selection adds nothing.
                if (!string.IsNullOrWhiteSpace(AcctOrgID))
                {
                    strSql.AppendLine(string.Format(@" AND cal.FFINORGID IN ({0})", AcctOrgID));
                }
                //核算方案
                string AcctPolicyID = GetMultiSelectBaseDataId(paramsobj, "ACCTPOLICYID");
                if (!string.IsNullOrWhiteSpace(AcctPolicyID))
                {
                    strSql.AppendLine(string.Format(@" AND cal.FACCTPOLICYID IN ({0})", AcctPolicyID));
                }

                //开始年
                if (paramsobj["BeginYear"].ToString() != "0")
                {
                    strSql.AppendLine(string.Format(@" AND ACG.FYEAR >= '{0}'", paramsobj["BeginYear"].ToString()));
                }
                //结束年
                if (paramsobj["EndYear"].ToString() != "0")
                {
                    strSql.AppendLine(string.Format(@" AND ACG.FYEAR <= '{0}'", paramsobj["EndYear"].ToString()));
                }
                //开始期间
                if (paramsobj["BeginPeriod"].ToString() != "0")
                {
                    // With a begin year, the begin period applies only inside that year: a row
                    // passes if its year is later or its period is at least the begin period. E.g.
                    // begin year Y period 3 keeps year Y period 3 and year Y+1 period 1 but drops
                    // year Y period 2; earlier years are dropped by the begin year clause.
                    if (paramsobj["BeginYear"].ToString() != "0")
                    {
                        strSql.AppendLine(string.Format(@" AND (ACG.FYEAR > '{1}' OR ACG.FPERIOD >= '{0}')", paramsobj["BeginPeriod"].ToString(), paramsobj["BeginYear"].ToString()));
                    }
                    else
                    {
                        strSql.AppendLine(string.Format(@" AND ACG.FPERIOD >= '{0}'", paramsobj["BeginPeriod"].ToString()));
                    }
                }
                //结束期间
                if (paramsobj["EndPeriod"].ToString() != "0")
                {
                    if (paramsobj["EndYear"].ToString() != "0")
                    {
                        // The end bound mirrors the begin bound: a row passes if its year is
                        // earlier or its period is at most the end period, so end year Y period 6
                        // keeps year Y period 6 and year Y-1 period 12 but drops year Y period 7.
                        strSql.AppendLine(string.Format(@" AND (ACG.FYEAR < '{1}' OR ACG.FPERIOD <= '{0}')", paramsobj["EndPeriod"].ToString(), paramsobj["EndYear"].ToString()));
                    }
                    else
                    {
                        strSql.AppendLine(string.Format(@" AND ACG.FPERIOD <= '{0}'", paramsobj["EndPeriod"].ToString()));
                    }
                }

                //开始部门  
                if (paramsobj["BeginDept_Id"].ToString() != "0")
                {
                    // The bound's number is taken from the referenced base data object, not from
                    // the _Id field that the check uses.
                    strSql.AppendLine(string.Format(@" AND TDPT.FNUMBER >= '{0}'", ((DynamicObject)paramsobj["BeginDept"])["Number"].ToString().Replace("'", "''")));
                }
                //结束部门
                if (paramsobj["EndDept_Id"].ToString() != "0")
                {
                    strSql.AppendLine(string.Format(@" AND TDPT.FNUMBER <= '{0}'", ((DynamicObject)paramsobj["EndDept"])["Number"].ToString().Replace("'", "''")));
                }

                //开始食品大类
                if (paramsobj["BeginFoodKindID_Id"].ToString() != "0")
                {
                    strSql.AppendLine(string.Format(@" AND PFK.FNUMBER >= '{0}'", ((DynamicObject)paramsobj["BeginFoodKindID"])["Number"].ToString().Replace("'", "''")));
                }
                //结束食品大类
                if (paramsobj["EndFoodKindID_Id"].ToString() != "0")
                {
                    strSql.AppendLine(string.Format(@" AND PFK.FNUMBER <= '{0}'", ((DynamicObject)paramsobj["EndFoodKindID"])["Number"].ToString().Replace("'", "''")));
                }
                //开始食品
                if (paramsobj["BeginFoodId_Id"].ToString() != "0")
                {
                    strSql.AppendLine(string.Format(@" AND PFD.FNUMBER >= '{0}'", ((DynamicObject)paramsobj["BeginFoodId"])["Number"].ToString().Replace("'", "''")));
                }
                //结束食品
                if (paramsobj["EndFoodId_Id"].ToString() != "0")
                {
                    strSql.AppendLine(string.Format(@" AND PFD.FNUMBER <= '{0}'", ((DynamicObject)paramsobj["EndFoodId"])["Number"].ToString().Replace("'", "''")));
                }
                //开始物料
                if (paramsobj["FMATERIALID_Id"].ToString() != "0")
                {
                    // Material bounds filter ML.FNUMBER, which the left join leaves NULL for
                    // auxiliary lines with material 0 unless such a material exists, so setting
                    // either bound drops those lines.
                    strSql.AppendLine(string.Format(@" AND ML.FNUMBER >= '{0}'", ((DynamicObject)paramsobj["FMATERIALID"])["Number"].ToString().Replace("'", "''")));
                }
                //结束物料
                if (paramsobj["FENDMATERIALID_Id"].ToString() != "0")
                {
                    strSql.AppendLine(string.Format(@" AND ML.FNUMBER <= '{0}'", ((DynamicObject)paramsobj["FENDMATERIALID"])["Number"].ToString().Replace("'", "''")));
                }
                // The advanced filter text is appended last and already starts with AND when not
                // empty.
                strSql.AppendLine(getAdvancedWhere(filter));
            }

            return strSql.ToString();
        }

        #region 快速过滤条件转换和高级过滤界面条件转换
        /// <summary>
        /// 高级过滤条件转换
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string getAdvancedWhere(IRptParams filter)
        {
            // Rewrites the platform's filter string from report field names to joined table
            // columns by plain text replacement, e.g. FDEPTNO = '01' becomes TDPT.FNUMBER = '01'.
            // Every target alias must be joined in both GetDetailList and CreateReportData.
            string conditonStr = "";
            conditonStr = filter.FilterParameter.FilterString.Trim();
            // None of the eight names occurs inside another, e.g. FFOODNO is not part of
            // FFOODKINDNO, so the order of these replacements does not change the result; a new
            // name containing an existing one would have to be replaced first.
            conditonStr = conditonStr.Replace("FORGNO", "TORG.FNUMBER");
            conditonStr = conditonStr.Replace("FORGNAME", "TORGL.FNAME");
            conditonStr = conditonStr.Replace("FDEPTNO", "TDPT.FNUMBER");
            conditonStr = conditonStr.Replace("FDEPTNAME", "TDPTL.FNAME");
            conditonStr = conditonStr.Replace("FFOODKINDNO", "PFK.FNUMBER");
            conditonStr = conditonStr.Replace("FFOODKINDNAME", "PFKL.FNAME");
            conditonStr = conditonStr.Replace("FFOODNO", "PFD.FNUMBER");
            conditonStr = conditonStr.Replace("FFOODNAME", "PFDL.FNAME");

            // A blank filter yields an empty string; otherwise AND is prefixed so the text joins
            // GetWhere's clauses.
            if (conditonStr != "")
            {
                conditonStr = " AND " + conditonStr;
            }
            return conditonStr;

        }

        /// <summary>
        /// 获取报表头数据
        /// </summary>
        /// <param name="parentRow"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetReportHeadData(Dictionary<string, object> parentRow)
        {
            // Looks up the localized accounting system, financial organization and accounting
            // policy names for one cost record by walking from T_DEHS_FOODCOST to its accounting
            // record and dimension row.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("SELECT  sl.FNAME AS FACCTGSYSTEMNAME ,");
            strSql.AppendLine("        orgl.FNAME FACCTGORGNAME ,");
            strSql.AppendLine("        al.FNAME FACCTPOLICYNAME");
            strSql.AppendLine("  FROM    T_HS_CalDimensions cal");
            strSql.AppendLine(" INNER JOIN T_DEHS_FOODACCTG acc ON acc.FDIMENSIONID = cal.FDIMENSIONID");
            strSql.AppendLine(" INNER JOIN T_DEHS_FOODCOST cost ON acc.FID = cost.FACCTGID");
            // All three name joins are inner joins filtered by the user's LCID, so a name missing
            // in that locale removes the row entirely.
            strSql.AppendFormat(" INNER JOIN T_ORG_ACCOUNTSYSTEM_L sl ON sl.FACCTSYSTEMID = cal.FACCTSYSTEMID AND sl.FLOCALEID = {0}", this.Context.UserLocale.LCID);
            strSql.AppendFormat(" INNER JOIN T_ORG_ORGANIZATIONS_L orgl ON orgl.FORGID = cal.FFINORGID AND orgl.FLOCALEID = {0}", this.Context.UserLocale.LCID);
            strSql.AppendFormat(" INNER JOIN T_FA_ACCTPOLICY_L al ON al.FACCTPOLICYID = cal.FACCTPOLICYID AND al.FLOCALEID = {0}", this.Context.UserLocale.LCID);
            // The parent FID is formatted directly into the statement as text.
            strSql.AppendFormat(" WHERE   cost.FID = {0}", parentRow["FID"].ToString());
            return DBUtils.ExecuteDynamicObject(this.Context, strSql.ToString());
        }


        /// <summary>
        /// 获取KEY对应的值
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns the value's text, or an empty string when the object or value is null or the
            // text is blank; callers test Length > 0 to see whether a field is set.
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取多选基础资料的ID
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="key"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        private string GetMultiSelectBaseDataId(DynamicObject filter, string key, string tag = ",")
        {
            // A field that is not a DynamicObjectCollection, or an empty selection, gives an empty
            // string, which GetWhere treats as no condition.
            var baseDatas = filter[key] as DynamicObjectCollection;
            if (baseDatas == null || baseDatas.Count == 0)
            {
                return "";
            }

            // Each selected entry holds its ID under key plus _Id, e.g. ACCTGORGID_Id; the IDs are
            // joined with tag, a comma by default, ready for an IN list.
            return string.Join(tag, baseDatas.Select(p => p[key + "_Id"].ToString()));
        }

        #endregion
        #endregion

        #endregion

        /// <summary>
        /// Names of the per-row precision columns; they must match columns in
        /// CreateTempDataTableSQL and SetRptBosTable, since SetDecimalControl binds value columns
        /// to them by name.
        /// </summary>
        private static readonly string PriceDecimalControl = "FPriceDecimal";					//单价
        private static readonly string AmountDecimalControl = "FAmountDecimal";					//金额
        private static readonly string QtyDecimalControl = "FQtyDecimal";						//数量
        private static readonly string RateDecimalControl = "FRateDecimal";						//比率
        /// <summary>
        /// 分录是否需要合并单元格(第一级分录合并)
        /// </summary>
        private bool needsMerge = true;
    }
}
