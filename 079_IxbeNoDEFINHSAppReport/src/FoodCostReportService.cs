/*
 * Builds a paged food cost report in which each page covers one distinct pair of accounting record
 * and store organization, showing sales, standard cost, actual cost and profit per food or combo.
 * GetList returns those page keys. For the current page, BuilderReportSqlAndTempTable fills a
 * session temp table through CreateReportData, optionally rolls component amounts up into combo
 * rows, then copies the rows into the report table with a row number. GetWhere supplies the shared
 * filter from either the filter form or an OpenParameter dictionary, and it also sets
 * isShowComboDetail, which later steps read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using System.Text;

namespace IxbeNo.DE.FIN.HS.App.Report
{
    /// <summary>
    /// Report service for the paged food cost report; the platform calls Initialize, the title and
    /// header builders, GetList and BuilderReportSqlAndTempTable, and the summary methods on this
    /// one instance, so the isShowComboDetail field carries state between them.
    /// </summary>
    [Description("食品成本核算报告服务插件-分页帐表")]
    public class FoodCostReportService : SysReportBaseService
    {
        /// <summary>
        /// Set only inside GetWhere: true when the form's COMBODETAIL value converts to true, false
        /// otherwise, and always false on the OpenParameter path. GetReportData and SetRptBosTable
        /// read it after CreateReportData has called GetWhere, so it reflects the current filter
        /// only once that query has been built.
        /// </summary>
        protected bool isShowComboDetail;   //是否显示套餐明细

        /*begin 精度控制字段*/
        private static readonly string PriceDecimalControl = "FPriceDecimal";
        /// <summary>
        /// These four names are precision columns created in the temp table and carried into the
        /// report table; SetDecimalControl pairs each one with the value columns it governs, and
        /// CreateReportData fills them with fixed digit counts.
        /// </summary>
        private static readonly string AmountDecimalControl = "FAmountDecimal";
        private static readonly string QtyDecimalControl = "FQtyDecimal";
        private static readonly string RateDecimalControl = "FRateDecimal";
        /*end*/

        public FoodCostReportService()
        {
        }

        /// <summary>
        /// Passed to the header and to its first three columns so equal adjacent cells in
        /// organization, year and period can merge; nothing in the code shown changes it from true.
        /// </summary>
        private bool needsMerge = true;

        /// <summary>在该方法中，报表的插件可以修改报表控件的属性、注册用户服务、设置报表的过滤方案等</summary>
        public override void Initialize()
        {
            base.Initialize();
            // REPORT_MOVE makes this a paged report: page keys come from GetList or the cached
            // list, and BuilderReportSqlAndTempTable fills one page at a time, chosen by
            // filter.CurrentPosition.
            ReportProperty.ReportType = ReportType.REPORT_MOVE;
            base.ReportProperty.DetailReportType = ReportType.REPORT_MOVE;
            // Names the report opened as the detail of this one, with the same paged report type.
            base.ReportProperty.DetailReportId = "JALMEREN_HS_FoodCostDetailReport";
            ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("食品成本核算报告", "016003000000277", SubSystemType.REPORT), Context.UserLocale.LCID);
            ReportProperty.SimpleAllCols = true; //超大列需要设置为True
            ReportProperty.IsGroupSummary = true;
            ReportProperty.IsUIDesignerColumns = false;
            // FACCTGID is the key column and one of the two columns GetList returns for each page.
            ReportProperty.PrimaryKeyFieldName = "FACCTGID";
            SetDspInsteadColumnsInfo();     //设置辅助资料代替显示的列
            SetDecimalControl();           //设置小数精度控制
        }

        /// <summary>
        /// 自定义报表页头(会自动出现在页眉“表头”处，如果没用重载，将只显示报表标题)
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            ReportTitles reportTitles = new ReportTitles();
            // Titles come from one of two sources. When the filter form carries a non-zero
            // accounting system, names are read straight from the chosen objects in the custom
            // filter. Otherwise the report was opened with an OpenParameter dictionary, and names
            // are looked up through GetReportHeadData. If neither applies, the titles stay empty.
            if (filter != null && filter.FilterParameter.CustomFilter != null && Convert.ToInt64(filter.FilterParameter.CustomFilter["ACCTGSYSTEMID_Id"]) != 0)
            {
                // GetDataByKey returns empty when the ACCTGSYSTEMID object is absent, so titles
                // are only added when the selected base-data object is present, and its Name is
                // read from that object.
                if (GetDataByKey(customFilter, "ACCTGSYSTEMID").Length > 0)
                {
                    reportTitles.AddTitle("FACCTGSYSTEMNAME", ((DynamicObject)customFilter["ACCTGSYSTEMID"])["Name"].ToString());
                    reportTitles.AddTitle("FACCTGORGNAME", customFilter["ACCTGORGNAME"].ToString());
                    reportTitles.AddTitle("FACCTPOLICYNAME", customFilter["ACCTPOLICYNAME"].ToString());
                    // The range text takes the four filter values in the order begin year, begin
                    // period, end year, end period.
                    reportTitles.AddTitle("FHeadPeriod", string.Format("{0}年第{1}期-{2}年第{3}期", customFilter["BeginYear"].ToString(), customFilter["BeginPeriod"].ToString(), customFilter["EndYear"].ToString(), customFilter["EndPeriod"].ToString()));

                }
            }
            else
            {
                Dictionary<string, object> dict = filter.CustomParams["OpenParameter"] as Dictionary<string, object>;
                if (dict != null)
                {
                    // Only a dictionary holding ACCTGORGID is treated as an opening request;
                    // GetWhere applies the same test, so titles and data follow the same
                    // parameters.
                    if (dict.Any(o => (o.Key.Equals("ACCTGORGID"))))
                    {
                        object tempObj = "0";

                        // TryGetValue always assigns its out argument, so the initial "0" is
                        // replaced by the stored value, or by null when the key is missing.
                        dict.TryGetValue("BeginYear", out tempObj);
                        var BeginYear = tempObj;
                        dict.TryGetValue("EndYear", out tempObj);
                        var EndYear = tempObj;
                        dict.TryGetValue("BeginPeriod", out tempObj);
                        var BeginPeriod = tempObj;
                        dict.TryGetValue("EndPeriod", out tempObj);
                        var EndPeriod = tempObj;
                        // GetReportHeadData runs a database query for the system, organization and
                        // policy names; only its first row is used, and no titles are added when
                        // it returns no rows.
                        var fhead = GetReportHeadData(dict);
                        if (fhead != null && fhead.Count > 0)
                        {
                            reportTitles.AddTitle("FACCTGSYSTEMNAME", fhead[0]["FACCTGSYSTEMNAME"].ToString());
                            reportTitles.AddTitle("FACCTGORGNAME", fhead[0]["FACCTGORGNAME"].ToString());
                            reportTitles.AddTitle("FACCTPOLICYNAME", fhead[0]["FACCTPOLICYNAME"].ToString());
                            reportTitles.AddTitle("FHeadPeriod", string.Format("{0}年第{1}期-{2}年第{3}期", BeginYear.ToString(), BeginPeriod.ToString(), EndYear.ToString(), EndPeriod.ToString()));
                        }
                    }
                }
            }
            return reportTitles;
        }

        /// <summary>
        /// 自定义报表表头 会覆盖对应字段名，布局灵活
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Column keys here must match the column names SetRptBosTable writes into the report
            // table; the ID columns listed are displayed through the name columns mapped in
            // SetDspInsteadColumnsInfo.
            ReportHeader header = new ReportHeader();
            header.Mergeable = needsMerge;

            // Only organization, year and period pass needsMerge, so only those cells merge across
            // consecutive rows of a page.
            header.AddChild("FORGID", new LocaleValue(ResManager.LoadKDString("门店组织", "016003000000278", SubSystemType.REPORT), Context.UserLocale.LCID)).Mergeable = needsMerge;
            header.AddChild("FACCOUNTYEAR", new LocaleValue(ResManager.LoadKDString("会计年度", "016003000000279", SubSystemType.REPORT), Context.UserLocale.LCID)).Mergeable = needsMerge;
            header.AddChild("FACCOUNTPERIOD", new LocaleValue(ResManager.LoadKDString("会计期间", "016003000000280", SubSystemType.REPORT), Context.UserLocale.LCID)).Mergeable = needsMerge;
            header.AddChild("FSHOPDAY", new LocaleValue(ResManager.LoadKDString("营业日期", "016003000000231", SubSystemType.REPORT), Context.UserLocale.LCID));
            header.AddChild("FCOMBONUMBER", new LocaleValue(ResManager.LoadKDString("套餐编码", "016003000000286", SubSystemType.REPORT), Context.UserLocale.LCID));
            header.AddChild("FCOMBOID", new LocaleValue(ResManager.LoadKDString("套餐名称", "016003000000285", SubSystemType.REPORT), Context.UserLocale.LCID));
            header.AddChild("FFOODNUMBER", new LocaleValue(ResManager.LoadKDString("食品编码", "016003000000084", SubSystemType.REPORT), Context.UserLocale.LCID));
            header.AddChild("FFOODID", new LocaleValue(ResManager.LoadKDString("食品名称", "016003000000067", SubSystemType.REPORT), Context.UserLocale.LCID));
            header.AddChild("FTYPEID", new LocaleValue(ResManager.LoadKDString("食品类型", "016003000000288", SubSystemType.REPORT), Context.UserLocale.LCID));
            header.AddChild("FFOODKINDID", new LocaleValue(ResManager.LoadKDString("食品大类", "016003000000283", SubSystemType.REPORT), Context.UserLocale.LCID));
            header.AddChild("FDEPTID", new LocaleValue(ResManager.LoadKDString("部门名称", "016003000000282", SubSystemType.REPORT), Context.UserLocale.LCID));

            // A parameterless AddChild creates a caption-only group; the quantity and amount
            // columns added to it become its sub-columns, giving a two-level header. The standard
            // and actual cost groups below are built the same way.
            ListHeader sellHeader = header.AddChild();
            sellHeader.Caption = new LocaleValue(ResManager.LoadKDString("销售", "016003000000286", SubSystemType.REPORT), Context.UserLocale.LCID);
            sellHeader.AddChild("FCOSTQTY", new LocaleValue(ResManager.LoadKDString("数量", "016003000000287", SubSystemType.REPORT), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            sellHeader.AddChild("FINCOMEAMT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.REPORT), Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);

            ListHeader standardCostHeader = header.AddChild();
            standardCostHeader.Caption = new LocaleValue(ResManager.LoadKDString("标准成本", "016003000000292", SubSystemType.REPORT), Context.UserLocale.LCID);
            standardCostHeader.AddChild("FSTANDARDCOSTPRICE", new LocaleValue(ResManager.LoadKDString("成本价", "016003000000293", SubSystemType.REPORT), Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            standardCostHeader.AddChild("FSTANDARDCOSTAMOUNT", new LocaleValue(ResManager.LoadKDString("成本金额", "016003000000294", SubSystemType.REPORT), Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);

            ListHeader actualCostHeader = header.AddChild();
            actualCostHeader.Caption = new LocaleValue(ResManager.LoadKDString("实际成本", "016003000000243", SubSystemType.REPORT), Context.UserLocale.LCID);
            actualCostHeader.AddChild("FACTUALCOSTPRICE", new LocaleValue(ResManager.LoadKDString("成本价", "016003000000293", SubSystemType.REPORT), Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            actualCostHeader.AddChild("FACTUALCOSTAMOUNT", new LocaleValue(ResManager.LoadKDString("成本金额", "016003000000294", SubSystemType.REPORT), Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);

            // The ratio and profit columns sit at the top level after the three groups;
            // FPROFITRATE holds a percentage and FASRATE a plain ratio, as produced by
            // CreateReportData and CalculateComboCost.
            header.AddChild("FASRATE", new LocaleValue(ResManager.LoadKDString("实际标准成本比", "016003000000295", SubSystemType.REPORT), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FPROFITAMOUNT", new LocaleValue(ResManager.LoadKDString("利润额", "016003000000297", SubSystemType.REPORT), Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            header.AddChild("FPROFITRATE", new LocaleValue(ResManager.LoadKDString("利润率%", "016003000000298", SubSystemType.REPORT), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return header;
        }

        /// <summary>
        /// 取得数据
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override DataTable GetList(IRptParams filter)
        {
            DataTable rptData = null;
            using (var sessionScope = new SessionScope())
            {
                // Returns one row per distinct accounting record and organization passing the
                // filter; each row is one page, and GetReportData picks the row at
                // filter.CurrentPosition. GetReportData also calls this method when no cached list
                // exists.
                rptData = this.GetDetailList(filter);

            }
            return rptData;
        }

        /// <summary>
        /// 分页查询报表数据
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            //需要基类帮助构建表结构
            base.BuilderReportSqlAndTempTable(filter, tableName);

            using (var sessionScope = new SessionScope())
            {
                // Fills tableName for the current page after the base call; this relies on
                // isShowComboDetail, which is only set once GetWhere has run inside
                // CreateReportData.
                this.GetReportData(filter, tableName);
            }
        }

        /// <summary>
        /// 合计函数，可以不重载(readme:合计行配置;这里配置的合计函数仅在合计行有效,如果是分组汇总行合计, 另见函数：GetGroupingStatisticsFields)
        /// </summary>
        /// <param name="rpt"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Quantity and amounts are summed. The two ratio columns are marked CUSTOM because
            // adding per-row ratios would not give the ratio of the totals, so GetSummaryColumsSQL
            // recomputes them from the summed amounts.
            List<SummaryField> summaryCols = new List<SummaryField>();
            SummaryField sf = null;

            sf = new SummaryField("FCOSTQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sf);
            sf = new SummaryField("FINCOMEAMT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sf);
            sf = new SummaryField("FSTANDARDCOSTAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sf);
            sf = new SummaryField("FACTUALCOSTAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sf);
            sf = new SummaryField("FPROFITAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sf);
            sf = new SummaryField("FPROFITRATE", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.CUSTOM);
            summaryCols.Add(sf);
            sf = new SummaryField("FASRATE", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.CUSTOM);
            summaryCols.Add(sf);

            return summaryCols;
        }

        /// <summary>
        /// Turns each summary field into one select expression and joins them with commas. Summary
        /// types that GetSummaryColumnInfo never produces, such as COUNT, MAX, MIN and AVERAGE, are
        /// still handled generically.
        /// </summary>
        protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            StringBuilder strSql = new StringBuilder();
            foreach (var item in summaryFields)
            {
                switch (item.SummaryType)
                {
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.CUSTOM:
                        if (item.Key == "FPROFITRATE")
                        {
                            // The total row's profit rate is recomputed from sums. For example,
                            // rows with profit 30 on actual cost 100 and profit 10 on cost 50 give
                            // 40/150*100 = 26.67, not 30+20. A zero cost sum gives 0 instead of a
                            // division by zero.
                            strSql.AppendFormat("case when sum(FACTUALCOSTAMOUNT)<>0 then sum(FPROFITAMOUNT)/sum(FACTUALCOSTAMOUNT)*100 else 0 end AS {0}", item.Key);
                            strSql.Append(",");
                        }
                        else if (item.Key == "FASRATE")
                        {
                            // The actual-to-standard ratio is likewise taken from the sums: actual
                            // 120 against standard 100 gives 1.2, and a zero standard cost gives
                            // 0.
                            strSql.AppendFormat("case when sum(FSTANDARDCOSTAMOUNT)<>0 then sum(FACTUALCOSTAMOUNT)/sum(FSTANDARDCOSTAMOUNT) else 0 end AS {0}", item.Key);
                            strSql.Append(",");
                        }
                        break;
                    // NONE adds no expression and therefore no comma.
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.NONE:
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM:
                        strSql.AppendFormat("SUM({0}) AS {0}", item.Key);
                        strSql.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.COUNT:
                        strSql.AppendFormat("Count(*) AS {0}", item.Key);
                        strSql.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.MAX:
                        strSql.AppendFormat("MAX({0}) AS {0}", item.Key);
                        strSql.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.MIN:
                        strSql.AppendFormat("MIN({0}) AS {0}", item.Key);
                        strSql.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.AVERAGE:
                        // The average is rounded to ten decimals, the same scale as the
                        // DECIMAL(23,10) temp table columns.
                        strSql.AppendFormat("ROUND(AVG({0}),10) AS {0}", item.Key);
                        strSql.Append(",");
                        break;
                }
            }

            // Removes the comma left after the last expression.
            strSql.Remove(strSql.Length - 1, 1);
            return strSql.ToString();
        }

        #region 成本报告其它方法
        /// <summary>
        /// 设置列表内替代辅助资料的列
        /// </summary>
        private void SetDspInsteadColumnsInfo()
        {
            // Maps each ID column to the name column shown in its place. Every name column here is
            // written by SetRptBosTable, and FTYPENAME is computed there from FTYPEID.
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns = new Dictionary<string, string>();
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FORGID", "FORGNAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FDEPTID", "FDEPTNAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FFOODKINDID", "FFOODKINDNAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FFOODID", "FFOODNAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FCOMBOID", "FCOMBONAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FTYPEID", "FTYPENAME");
        }

        /// <summary>
        /// 设置列表内小数控制
        /// </summary>
        protected void SetDecimalControl()
        {
            // Each entry ties a value column to the column holding its digit count.
            // CreateReportData writes 6 for price and quantity and 2 for amount and rate, so
            // FCOSTQTY shows six decimals and FINCOMEAMT two. FASRATE uses the amount precision,
            // so it also shows two.
            List<DecimalControlField> columnList = new List<DecimalControlField>();
            columnList.Add(new DecimalControlField(QtyDecimalControl, "FCOSTQTY"));//数量
            columnList.Add(new DecimalControlField(AmountDecimalControl, "FINCOMEAMT"));//金额
            columnList.Add(new DecimalControlField(PriceDecimalControl, "FSTANDARDCOSTPRICE"));//标准成本单价
            columnList.Add(new DecimalControlField(AmountDecimalControl, "FSTANDARDCOSTAMOUNT"));//标准成本金额 
            columnList.Add(new DecimalControlField(PriceDecimalControl, "FACTUALCOSTPRICE"));//实际成本单价    
            columnList.Add(new DecimalControlField(AmountDecimalControl, "FACTUALCOSTAMOUNT"));//实际成本金额 
            columnList.Add(new DecimalControlField(AmountDecimalControl, "FPROFITAMOUNT"));//利润额    
            columnList.Add(new DecimalControlField(RateDecimalControl, "FPROFITRATE"));//利润率 
            columnList.Add(new DecimalControlField(AmountDecimalControl, "FASRATE"));//实际标准成本比   
            this.ReportProperty.DecimalControlFieldList = columnList;
        }

        /// <summary>
        /// 取报表头数据
        /// </summary>
        /// <returns></returns>
        private DynamicObjectCollection GetReportHeadData(Dictionary<string, object> dict)
        {
            // Reads the ids and bounds from the OpenParameter dictionary. Each value is later
            // converted with Convert.ToInt32, so a missing key, left as null, becomes 0 in the
            // query.
            object temp = "0";
            dict.TryGetValue("ACCTGSYSTEMID", out temp);
            var FACCTGSYSTEMID = temp;
            dict.TryGetValue("ACCTGORGID", out temp);
            var FACCTGORGID = temp;
            dict.TryGetValue("ACCTPOLICYID", out temp);
            var FACCTPOLICYID = temp;

            dict.TryGetValue("BeginYear", out temp);
            var BeginYear = temp;
            dict.TryGetValue("EndYear", out temp);
            var EndYear = temp;
            dict.TryGetValue("BeginPeriod", out temp);
            var BeginPeriod = temp;
            dict.TryGetValue("EndPeriod", out temp);
            var EndPeriod = temp;

            // The join with T_DEHS_FOODACCTG limits the lookup to dimensions that have accounting
            // records within the year and period bounds. Several records can match and repeat the
            // same names, and the caller uses only the first row.
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT  sl.FNAME AS FACCTGSYSTEMNAME ,");
            sql.AppendLine("        orgl.FNAME FACCTGORGNAME ,");
            sql.AppendLine("        al.FNAME FACCTPOLICYNAME");
            sql.AppendLine("  FROM    T_HS_CalDimensions cal");
            sql.AppendLine(" INNER JOIN T_DEHS_FOODACCTG acc ON acc.FDIMENSIONID = cal.FDIMENSIONID");
            // Each name table is joined on the user's locale, so names come in the user's
            // language; with inner joins, a missing translation drops the row.
            sql.AppendFormat(" INNER JOIN T_ORG_ACCOUNTSYSTEM_L sl ON sl.FACCTSYSTEMID = cal.FACCTSYSTEMID AND sl.FLOCALEID = {0}", Context.UserLocale.LCID);
            sql.AppendFormat(" INNER JOIN T_ORG_ORGANIZATIONS_L orgl ON orgl.FORGID = cal.FFINORGID AND orgl.FLOCALEID = {0}", Context.UserLocale.LCID);
            sql.AppendFormat(" INNER JOIN T_FA_ACCTPOLICY_L al ON al.FACCTPOLICYID = cal.FACCTPOLICYID AND al.FLOCALEID = {0}", Context.UserLocale.LCID);
            sql.AppendLine(string.Format(" where cal.FACCTSYSTEMID  = {0}", Convert.ToInt32(FACCTGSYSTEMID)));
            sql.AppendLine(string.Format(" AND cal.FFINORGID IN ({0})", Convert.ToInt32(FACCTGORGID)));
            sql.AppendLine(string.Format(" AND cal.FACCTPOLICYID IN ({0})", Convert.ToInt32(FACCTPOLICYID)));
            // Year and period bounds apply independently rather than as one combined year-period
            // range. For example, years 1 to 2 with periods 3 to 6 keep only periods 3 to 6 of
            // each year.
            sql.AppendLine(string.Format("  AND acc.FYEAR >= '{0}'", Convert.ToInt32(BeginYear)));
            sql.AppendLine(string.Format("  AND acc.FYEAR <= '{0}'", Convert.ToInt32(EndYear)));
            sql.AppendLine(string.Format(" AND acc.FPERIOD >= '{0}'", Convert.ToInt32(BeginPeriod)));
            sql.AppendLine(string.Format(" AND acc.FPERIOD <= '{0}'", Convert.ToInt32(EndPeriod)));
            return DBUtils.ExecuteDynamicObject(Context, sql.ToString());
        }
        #endregion

        #region KSQL脚本封装
        /// <summary>
        /// 报表取数 
        /// </summary>
        /// <param name="filter">过滤参数</param>
        /// <returns></returns>
        private DataTable GetDetailList(IRptParams filter)
        {
            // Returns the page keys: distinct FACCTGID and FORGID pairs of food cost rows that
            // pass GetWhere, ordered so page positions stay stable between calls. The joins and
            // aliases must stay as in CreateReportData, because GetWhere and getAdvancedWhere
            // write conditions against cal, ACG, TDPT, PFK, PFD and the locale tables. A page
            // found here must also yield rows there.
            StringBuilder strSQL = new StringBuilder();

            strSQL.AppendLine(" SELECT distinct ");
            strSQL.AppendLine("        TBF.FACCTGID ,");
            strSQL.AppendLine("        TBF.FORGID ");
            strSQL.AppendLine(" FROM   T_DEHS_FOODCOST TBF");
            strSQL.AppendLine("        INNER JOIN T_DEHS_FOODACCTG ACG ON ACG.FID = TBF.FACCTGID");
            strSQL.AppendLine("        INNER JOIN T_HS_CalDimensions cal  ON cal.FDIMENSIONID = ACG.FDIMENSIONID");
            //食品
            strSQL.AppendLine("        LEFT JOIN POS_FoodDEF PFD ON TBF.FFOODID = PFD.FOODID");
            // The locale condition sits inside the ON clause of a LEFT JOIN, so a food with no
            // translation in the user's language still stays as a row, with a null name.
            strSQL.AppendFormat("      LEFT JOIN POS_FOODDEF_L PFDL ON pfdl.FOODID = pfd.FOODID AND pfdl.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());
            //食品大类
            strSQL.AppendLine("        LEFT JOIN Pos_FoodKind PFK ON PFD.KINDNO = PFK.FID");
            strSQL.AppendFormat("      LEFT JOIN Pos_FoodKind_L PFKL ON PFD.KINDNO = PFKL.FID and pfkl.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());
            //组织
            strSQL.AppendLine("        LEFT JOIN T_ORG_Organizations TORG ON TBF.FORGID = TORG.FORGID");
            strSQL.AppendFormat("      LEFT JOIN T_ORG_Organizations_L TORGL ON TORG.FORGID = TORGL.FORGID AND TORGL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());
            //部门
            strSQL.AppendLine("        LEFT JOIN T_BD_DEPARTMENT TDPT ON TDPT.FDEPTID = TBF.FDEPTID");
            strSQL.AppendFormat("      LEFT JOIN T_BD_DEPARTMENT_L TDPTL ON TDPTL.FDEPTID = TBF.FDEPTID AND TDPTL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());
            //套餐
            strSQL.AppendLine("        LEFT JOIN POS_FoodDEF PFC ON TBF.FCOMBOID = PFC.FOODID");
            strSQL.AppendFormat("      LEFT JOIN POS_FOODDEF_L PFCL ON PFCL.FOODID = PFC.FOODID AND PFCL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());

            // GetWhere also sets isShowComboDetail as a side effect of building this clause.
            strSQL.AppendFormat("  WHERE 1=1 {0}", GetWhere(filter));

            strSQL.AppendLine("        order by TBF.FACCTGID,TBF.FORGID ");

            // ExecuteDataSet returns a set whose first table holds this query's result.
            return DBUtils.ExecuteDataSet(Context, strSQL.ToString()).Tables[0];
        }

        /// <summary>
        /// 插入报表数据
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        private void GetReportData(IRptParams filter, string tableName)
        {
            // Picks the page row at filter.CurrentPosition, preferring the cached page list over a
            // new query. With an empty list rptData stays null, and GetDataRowWhere then adds no
            // page restriction, so every filtered row is loaded.
            DataRow rptData = null;
            if (CacheDataList == null)
            {
                DataTable listTable = GetList(filter);
                if (listTable.Rows.Count > 0)
                {
                    rptData = listTable.Rows[filter.CurrentPosition];
                }
            }
            else
            {
                rptData = CacheDataList[filter.CurrentPosition];
            }
            // A session temp table holds the page rows while combo amounts are recalculated; it is
            // dropped at the end of this method, so each page starts from an empty table.
            string foodCostTempTable = DBUtils.CreateSessionTemplateTable(this.Context, "FoodCostTempTable", CreateTempDataTableSQL());
            CreateReportData(filter, rptData, foodCostTempTable);//插入数据
            // The flag is read here, after CreateReportData has called GetWhere and set it for
            // this filter.
            if (!isShowComboDetail)
            {
                CalculateComboCost(foodCostTempTable);//重新计算套餐
            }
            // Copies the prepared rows into tableName; the drop of the temp table must come after
            // this copy.
            SetRptBosTable(tableName, filter, foodCostTempTable);
            DBUtils.DropSessionTemplateTable(Context, foodCostTempTable);
        }

        /// <summary>
        /// 设置重构报表sql
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        private void SetRptBosTable(string tableName, IRptParams filter, string foodCostTempTable)
        {
            string KSQL_SORTGROUP = "";
            // Sort order for the row number: organization, year, period and shop day, then combo
            // before type and food. Ordinary foods (combo id 0) come first, and a combo row (type
            // 3) precedes its components (type 4) because they share the combo id.
            KSQL_SORTGROUP = " FORGID ASC, FACCOUNTYEAR ASC, FACCOUNTPERIOD ASC, FSHOPDAY ASC,FCOMBOID ASC, FTYPEID ASC, FFOODID ASC ";

            StringBuilder strSql = new StringBuilder();
            // The expression numbers the rows 1, 2, 3 and so on in that order and stores the
            // number as FIDENTITYID.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", KSQL_SORTGROUP);

            // Year and period become text of at most 4 and 2 characters; period 3, for example,
            // becomes '3'.
            strSql.AppendLine(" SELECT FID,FACCTGID,FORGID,FORGNAME,CONVERT(VARCHAR(4), FACCOUNTYEAR) AS FACCOUNTYEAR,CONVERT(VARCHAR(2), FACCOUNTPERIOD) AS FACCOUNTPERIOD,FSHOPDAY,");
            // FTYPEID 1 is shown as an ordinary food and 3 as a combo; any other value, which
            // CreateReportData can only set to 4, is shown as a combo component.
            strSql.AppendLine(" FDEPTID,FDEPTNAME,FCOMBOID,FCOMBONUMBER,FCOMBONAME,FTYPEID,case when FTYPEID=1 then '普通食品' when FTYPEID=3 then '套餐' else '套餐明细' end FTYPENAME, FFOODKINDID,FFOODKINDNAME,");
            strSql.AppendLine(" FFOODID,FFOODNUMBER,FFOODNAME,");
            strSql.AppendLine("     FCOSTQTY,\t\t        --数量 ");
            strSql.AppendLine("     FINCOMEAMT,\t            --金额 ");
            strSql.AppendLine("     FSTANDARDCOSTPRICE,      --标准成本单价 ");
            strSql.AppendLine("     FSTANDARDCOSTAMOUNT ,    --标准成本金额 ");
            strSql.AppendLine("     FACTUALCOSTPRICE,\t    --实际成本单价 ");
            strSql.AppendLine("     FACTUALCOSTAMOUNT ,\t    --实际成本金额 ");
            strSql.AppendLine("     FPROFITAMOUNT,\t        --利润额 ");
            strSql.AppendLine("     FPROFITRATE,             --利润率 ");
            strSql.AppendLine("     FASRATE,\t                --实际标准成本比 ");
            strSql.AppendLine(" FPriceDecimal,FAmountDecimal,FQtyDecimal,FRateDecimal,FSUMSORT");
            // SELECT INTO creates tableName with exactly these columns and the row number.
            strSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, foodCostTempTable));
            if (!isShowComboDetail)
            {
                // Without combo detail, only ordinary food rows and combo rows remain and
                // component rows (type 4) are left out; their amounts have already been rolled
                // into the combo rows by CalculateComboCost.
                strSql.AppendLine(" WHERE (FCOMBOID=0 or FCOMBOID=FFOODID) ");
            }
            DBUtils.Execute(this.Context, strSql.ToString());
        }

        /// <summary>
        /// 创建临时表
        /// </summary>
        /// <returns></returns>
        protected string CreateTempDataTableSQL()
        {
            // Returns only the parenthesised column list; CreateSessionTemplateTable in
            // GetReportData supplies the table name. The columns must cover every column
            // CreateReportData inserts and SetRptBosTable selects.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" ( ");
            strSql.AppendLine("     FID BIGINT NOT NULL ,\t\t\t\t\t\t     ");
            strSql.AppendLine("     FACCTGID INT NOT NULL ,\t\t\t\t\t\t     ");
            strSql.AppendLine("     FORGID INT NOT NULL DEFAULT(0),\t\t\t\t\t\t    --组织机构 ");
            strSql.AppendLine("     FORGNAME NVARCHAR(100) NOT NULL DEFAULT(''),\t\t\t\t--组织机构NAME ");
            strSql.AppendLine("     FACCOUNTYEAR INT NOT NULL ,\t\t\t\t                --会计年度 ");
            strSql.AppendLine("     FACCOUNTPERIOD INT NOT NULL,\t\t\t\t                --会计期间 ");
            strSql.AppendLine("     FSHOPDAY datetime  NULL ,\t\t\t\t                --营业日期 ");
            strSql.AppendLine("     FDEPTID INT NOT NULL DEFAULT(0),\t\t\t\t\t        --部门ID ");
            strSql.AppendLine("     FDEPTNAME NVARCHAR(100) NOT NULL DEFAULT(''),\t\t    --部门名称 ");
            strSql.AppendLine("     FCOMBOID INT NOT NULL DEFAULT(0),\t\t\t\t\t    --套餐ID ");
            strSql.AppendLine("     FCOMBONUMBER VARCHAR(20) DEFAULT(''),\t\t\t\t\t--套餐编码 ");
            strSql.AppendLine("     FCOMBONAME NVARCHAR(100) DEFAULT(''),\t\t            --套餐名称 ");
            strSql.AppendLine("     FTYPEID INT NOT NULL DEFAULT(0),\t\t\t\t\t        --套餐3、套餐明细4、普通食品1 ");
            strSql.AppendLine("     FFOODKINDID\tINT NOT NULL DEFAULT(0),\t\t\t\t    --食品大类ID ");
            strSql.AppendLine("     FFOODKINDNAME NVARCHAR(100) NOT NULL DEFAULT(''),\t    --食品大类名称 ");
            strSql.AppendLine("     FFOODID INT NOT NULL DEFAULT(0),\t\t\t\t\t        --食品ID ");
            strSql.AppendLine("     FFOODNUMBER VARCHAR(20) DEFAULT(''),\t\t\t\t\t    --食品编码 ");
            strSql.AppendLine("     FFOODNAME NVARCHAR(100) NOT NULL DEFAULT(''),\t\t    --食品名称 ");
            // CreateReportData does not write FISUSERDEFINE, so it keeps its default 0; the
            // user-defined flag shows up in the food name instead.
            strSql.AppendLine("     FISUSERDEFINE INT NOT NULL DEFAULT(0),\t\t            --是否自定义食品 ");

            // All value columns are DECIMAL(23,10): ten decimals and at most 13 integer digits.
            strSql.AppendLine("     FCOSTQTY DECIMAL(23,10) NOT NULL DEFAULT(0),\t\t        --数量 ");
            strSql.AppendLine("     FINCOMEAMT DECIMAL(23,10) NOT NULL DEFAULT(0),\t         --金额 ");
            strSql.AppendLine("     FSTANDARDCOSTPRICE DECIMAL(23,10) NOT NULL DEFAULT(0),   --标准成本单价 ");
            strSql.AppendLine("     FSTANDARDCOSTAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), --标准成本金额 ");
            strSql.AppendLine("     FACTUALCOSTPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0),\t--实际成本单价 ");
            strSql.AppendLine("     FACTUALCOSTAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0),\t--实际成本金额 ");
            strSql.AppendLine("     FPROFITAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0),\t    --利润额 ");
            strSql.AppendLine("     FPROFITRATE DECIMAL(23,10) NOT NULL DEFAULT(0),          --利润率 ");
            strSql.AppendLine("     FASRATE DECIMAL(23,10) NOT NULL DEFAULT(0),\t            --实际标准成本比 ");

            strSql.AppendLine("     FPriceDecimal int  null default (0),                     --单价精度控制字段  ");
            strSql.AppendLine("     FAmountDecimal int  null default (0),                    --金额精度控制字段  ");
            strSql.AppendLine("     FQtyDecimal int  null default (0),                       --数量精度控制字段 ");
            strSql.AppendLine("     FRateDecimal int  null default (0),                       --比率精度控制字段 ");
            // Only 0 is written to FSUMSORT by the code here.
            strSql.AppendLine("     FSUMSORT  INT  default(0)                                --0：明细行，100:小计 101：合计  ");
            strSql.AppendLine(" ) ");
            return strSql.ToString();
        }

        /// <summary>
        /// 插入数据
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="currentRow"></param>
        /// <param name="tempTableName"></param>
        private void CreateReportData(IRptParams filter, DataRow currentRow, string tempTableName)
        {
            // Fills the temp table with one page: every food cost row passing GetWhere, restricted
            // to the page's accounting record and organization by GetDataRowWhere. Values are
            // inserted by position, so the select list must keep the same order as the column
            // list.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(string.Format(" INSERT INTO {0}", tempTableName));
            strSql.AppendLine(" (");
            strSql.AppendLine("     FID ,\t\t\t  ");
            strSql.AppendLine("     FACCTGID ,\t\t  ");
            strSql.AppendLine("     FORGID ,\t\t      ");
            strSql.AppendLine("     FORGNAME,\t      ");
            strSql.AppendLine("     FACCOUNTYEAR ,\t  ");
            strSql.AppendLine("     FACCOUNTPERIOD ,\t  ");
            strSql.AppendLine("     FSHOPDAY  ,\t\t  ");
            strSql.AppendLine("     FDEPTID,\t\t\t  ");
            strSql.AppendLine("     FDEPTNAME,\t\t  ");
            strSql.AppendLine("     FCOMBOID,\t\t  ");
            strSql.AppendLine("     FCOMBONUMBER,      ");
            strSql.AppendLine("     FCOMBONAME,        ");
            strSql.AppendLine("     FTYPEID,\t          ");
            strSql.AppendLine("     FFOODKINDID,\t      ");
            strSql.AppendLine("     FFOODKINDNAME,     ");
            strSql.AppendLine("     FFOODID,           ");
            strSql.AppendLine("     FFOODNUMBER,       ");
            strSql.AppendLine("     FFOODNAME,         ");

            strSql.AppendLine("     FCOSTQTY,\t\t  ");
            strSql.AppendLine("     FINCOMEAMT,\t      ");
            strSql.AppendLine("     FSTANDARDCOSTPRICE, ");
            strSql.AppendLine("     FSTANDARDCOSTAMOUNT,");
            strSql.AppendLine("     FACTUALCOSTPRICE,   ");
            strSql.AppendLine("     FACTUALCOSTAMOUNT , ");
            strSql.AppendLine("     FPROFITAMOUNT,\t   ");
            strSql.AppendLine("     FPROFITRATE,        ");
            strSql.AppendLine("     FASRATE,\t           ");

            strSql.AppendLine("     FPriceDecimal,\t   ");
            strSql.AppendLine("     FAmountDecimal,\t   ");
            strSql.AppendLine("     FQtyDecimal,\t       ");
            strSql.AppendLine("     FRateDecimal,\t   ");
            strSql.AppendLine("     FSUMSORT\t\t       ");
            strSql.AppendLine(" )");

            strSql.AppendLine(" SELECT TBF.FID ,");
            strSql.AppendLine("        TBF.FACCTGID ,");
            strSql.AppendLine("        TBF.FORGID ,");
            strSql.AppendLine("        TORGL.FNAME AS FORGNAME ,");
            strSql.AppendLine("        ACG.FYEAR AS FACCOUNTYEAR ,");
            strSql.AppendLine("        ACG.FPERIOD AS FACCOUNTPERIOD ,");
            strSql.AppendLine("        TBF.FSHOPDAY ,");
            strSql.AppendLine("        TBF.FDEPTID ,");
            strSql.AppendLine("        TDPTL.FNAME AS FDEPTNAME ,");
            strSql.AppendLine("        TBF.FCOMBOID ,");
            strSql.AppendLine("        PFC.FNUMBER AS FCOMBONUMBER ,");
            strSql.AppendLine("        PFCL.FNAME AS  FCOMBONAME ,");
            // FTYPEID is derived from the combo id: 0 gives 1, an ordinary food; a combo id equal
            // to the food id gives 3, the combo row itself; anything else gives 4, a component.
            // For example, FCOMBOID 500 with FFOODID 500 is 3, and with FFOODID 501 it is 4.
            strSql.AppendLine("        case when TBF.FCOMBOID=0 then 1 when TBF.FCOMBOID=TBF.FFOODID then 3 else 4 end FTYPEID   ,");
            strSql.AppendLine("        PFK.FID AS FFOODKINDID ,");
            strSql.AppendLine("        PFKL.FNAME AS FFOODKINDNAME ,");
            strSql.AppendLine("        TBF.FFOODID ,");
            strSql.AppendLine("        PFD.FNUMBER AS FFOODNUMBER ,");
            // User-defined foods get a fixed prefix joined with '||' before their name; other
            // foods keep the plain locale name.
            strSql.AppendLine("  CASE WHEN TBF.FISUSERDEFINE = 1 THEN '自定义食品--' || pfdl.FNAME ELSE pfdl.FNAME END AS FFOODNAME,");
            strSql.AppendLine("        TBF.FCOSTQTY ,");
            strSql.AppendLine("        TBF.FINCOMEAMT ,");
            strSql.AppendLine("        TBF.FSTANDARDCOSTPRICE ,");
            strSql.AppendLine("        TBF.FSTANDARDCOSTAMOUNT ,");
            strSql.AppendLine("        TBF.FACTUALCOSTPRICE ,");
            strSql.AppendLine("        TBF.FACTUALCOSTAMOUNT ,");
            strSql.AppendLine("        TBF.FPROFITAMOUNT ,");
            // The stored profit rate is multiplied by 100 to give a percentage, so 0.25 becomes
            // 25. This is the same percent scale that CalculateComboCost and the summary SQL use,
            // while FASRATE stays a plain ratio.
            strSql.AppendLine("        TBF.FPROFITRATE*100 ,");
            strSql.AppendLine("        TBF.FASRATE,");
            // Fixed digit counts per row for the precision columns: 6 for price and quantity, 2
            // for amount and rate. FSUMSORT 0 marks a detail row.
            strSql.AppendLine("        6 AS FPriceDecimal ,");
            strSql.AppendLine("        2 AS FAmountDecimal ,");
            strSql.AppendLine("        6 AS FQtyDecimal ,");
            strSql.AppendLine("        2 AS FRateDecimal ,");
            strSql.AppendLine("        0 AS FSUMSORT");
            strSql.AppendLine(" FROM   T_DEHS_FOODCOST TBF");
            strSql.AppendLine("        INNER JOIN T_DEHS_FOODACCTG ACG ON ACG.FID = TBF.FACCTGID");
            strSql.AppendLine("        INNER JOIN T_HS_CalDimensions cal  ON cal.FDIMENSIONID = ACG.FDIMENSIONID");
            strSql.AppendLine("");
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
            strSql.AppendLine("   --套餐");
            strSql.AppendLine("        LEFT JOIN POS_FoodDEF PFC ON TBF.FCOMBOID = PFC.FOODID");
            strSql.AppendFormat("      LEFT JOIN POS_FOODDEF_L PFCL ON PFCL.FOODID = PFC.FOODID AND PFCL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());
            // GetWhere runs here, so isShowComboDetail is set before GetReportData checks it.
            strSql.AppendLine(string.Format(" WHERE 1=1 {0} {1}", GetWhere(filter), GetDataRowWhere(currentRow)));
            DBUtils.Execute(Context, strSql.ToString());

        }

        /// <summary>
        /// 重新计算套餐
        /// </summary>
        /// <param name="tableName"></param>
        private void CalculateComboCost(string tableName)
        {
            // Rolls combo amounts up into the combo rows of the temp table, then derives their
            // prices and ratios. It runs only when combo detail is hidden.
            StringBuilder strSql = new StringBuilder();
            // The dialect marker makes the platform send the MERGE and the UPDATE to the database
            // as native SQL rather than translating them.
            strSql.AppendLine("/*dialect*/");
            strSql.AppendFormat("MERGE INTO {0} t", tableName);
            strSql.AppendLine("  USING");
            // Groups every row with a combo id, the combo row itself included, by organization,
            // accounting record, shop day and combo, summing income, standard cost, actual cost
            // and profit. Quantity is not summed, so each combo row keeps its own FCOSTQTY.
            strSql.AppendLine("    ( SELECT    FORGID ,");
            strSql.AppendLine("                FACCTGID ,");
            strSql.AppendLine("                FSHOPDAY ,");
            strSql.AppendLine("                FCOMBOID ,");
            strSql.AppendLine("                SUM(FINCOMEAMT) AS FINCOMEAMT ,");
            strSql.AppendLine("                SUM(FSTANDARDCOSTAMOUNT) AS FSTANDARDCOSTAMOUNT ,");
            strSql.AppendLine("                SUM(FACTUALCOSTAMOUNT) AS FACTUALCOSTAMOUNT ,");
            strSql.AppendLine("                SUM(FPROFITAMOUNT) AS FPROFITAMOUNT ");
            strSql.AppendFormat("      FROM      {0}", tableName);
            strSql.AppendLine("      WHERE     FCOMBOID > 0");
            strSql.AppendLine("      GROUP BY  FORGID ,");
            strSql.AppendLine("                FACCTGID ,");
            strSql.AppendLine("                FSHOPDAY ,");
            strSql.AppendLine("                FCOMBOID");
            strSql.AppendLine("    ) AS src");
            strSql.AppendLine(" ON src.FORGID = t.FORGID");
            strSql.AppendLine("    AND src.FACCTGID = t.FACCTGID");
            // Shop day is nullable and NULL = NULL is not true in SQL, so the extra test lets rows
            // without a shop day match each other.
            strSql.AppendLine("    AND (src.FSHOPDAY = t.FSHOPDAY OR (src.FSHOPDAY IS NULL AND t.FSHOPDAY IS NULL))");
            // Joining the combo id to t.FFOODID and requiring t.FCOMBOID = t.FFOODID updates only
            // type 3 combo rows and leaves components untouched. For example, components of combo
            // 500 with actual cost 4 and 6, plus a combo row with 0, give the combo row 10.
            strSql.AppendLine("    AND src.FCOMBOID = t.FFOODID");
            strSql.AppendLine(" WHEN MATCHED AND t.FCOMBOID = t.FFOODID THEN");
            strSql.AppendLine("    UPDATE SET t.FINCOMEAMT = src.FINCOMEAMT ,");
            strSql.AppendLine("               t.FSTANDARDCOSTAMOUNT = src.FSTANDARDCOSTAMOUNT ,");
            strSql.AppendLine("               t.FACTUALCOSTAMOUNT = src.FACTUALCOSTAMOUNT ,");
            strSql.AppendLine("               t.FPROFITAMOUNT = src.FPROFITAMOUNT ;");
            // This is the second statement of the same batch and runs after the MERGE, so it sees
            // the rolled-up amounts; it recomputes only combo rows. Standard cost 12 over quantity
            // 3 gives price 4, and a zero quantity or cost gives 0 instead of a division error.
            // FPROFITRATE is again in percent and FASRATE a ratio.
            strSql.AppendFormat(" UPDATE  {0}", tableName);
            strSql.AppendLine("  SET     FSTANDARDCOSTPRICE = CASE WHEN FCOSTQTY > 0");
            strSql.AppendLine("                                 THEN FSTANDARDCOSTAMOUNT / FCOSTQTY");
            strSql.AppendLine("                                 ELSE 0");
            strSql.AppendLine("                            END ,");
            strSql.AppendLine("        FACTUALCOSTPRICE = CASE WHEN FCOSTQTY > 0");
            strSql.AppendLine("                               THEN FACTUALCOSTAMOUNT / FCOSTQTY");
            strSql.AppendLine("                               ELSE 0");
            strSql.AppendLine("                          END ,");
            strSql.AppendLine("        FPROFITRATE = CASE WHEN FACTUALCOSTAMOUNT > 0");
            strSql.AppendLine("                          THEN FPROFITAMOUNT / FACTUALCOSTAMOUNT * 100");
            strSql.AppendLine("                          ELSE 0");
            strSql.AppendLine("                     END ,");
            strSql.AppendLine("        FASRATE = CASE WHEN FSTANDARDCOSTAMOUNT > 0");
            strSql.AppendLine("                      THEN FACTUALCOSTAMOUNT / FSTANDARDCOSTAMOUNT");
            strSql.AppendLine("                      ELSE 0");
            strSql.AppendLine("                 END");
            strSql.AppendLine(" WHERE   FCOMBOID = FFOODID;");
            DBUtils.Execute(this.Context, strSql.ToString());
        }

        /// <summary>
        /// 过滤条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected string GetWhere(IRptParams filter)
        {
            // Builds the AND clauses shared by GetDetailList and CreateReportData. The result
            // either starts with AND or is empty, so callers append it after WHERE 1=1. It also
            // sets isShowComboDetail.
            StringBuilder sb = new StringBuilder();
            // Filter-form path, taken when a non-zero accounting system id is set; the else branch
            // handles opening with an OpenParameter dictionary.
            if (filter != null && filter.FilterParameter.CustomFilter != null && Convert.ToInt64(filter.FilterParameter.CustomFilter["ACCTGSYSTEMID_Id"]) != 0)
            {
                DynamicObject customFilter = filter.FilterParameter.CustomFilter;
                //核算体系
                if (GetDataByKey(customFilter, "ACCTGSYSTEMID").Length > 0)
                {
                    sb.AppendLine(string.Format(" AND cal.FACCTSYSTEMID = {0}", customFilter["ACCTGSYSTEMID_Id"].ToString()));
                }
                //核算组织
                string FACCTGORGID = GetMultiSelectBaseDataId(customFilter, "ACCTGORGID", ",");
                if (!string.IsNullOrWhiteSpace(FACCTGORGID))
                {
                    // GetMultiSelectBaseDataId gives a comma list such as 101,102, or an empty
                    // string, and an empty string adds no organization limit.
                    sb.AppendLine(string.Format(" AND cal.FFINORGID IN ({0})", FACCTGORGID));
                }
                //核算政策
                string FACCTPOLICYID = GetMultiSelectBaseDataId(customFilter, "ACCTPOLICYID", ",");
                if (!string.IsNullOrWhiteSpace(FACCTPOLICYID))
                {
                    sb.AppendLine(string.Format(" AND cal.FACCTPOLICYID IN ({0})", FACCTPOLICYID));
                }

                //会计年
                if (customFilter["BeginYear"].ToString() != "0")
                {
                    // A value of 0 means the bound was left blank and adds no clause; the same
                    // holds for the other bounds below.
                    sb.AppendLine(string.Format(" AND ACG.FYEAR >= '{0}'", customFilter["BeginYear"].ToString()));
                }
                if (customFilter["EndYear"].ToString() != "0")
                {
                    sb.AppendLine(string.Format(" AND ACG.FYEAR <= '{0}'", customFilter["EndYear"].ToString()));
                }
                //会计期间
                if (customFilter["BeginPeriod"].ToString() != "0")
                {
                    // Period bounds are relaxed by the year. With begin year 10 and begin period
                    // 5, year 11 period 1 passes through the year test and year 10 period 6
                    // through the period test, while year 9 is still cut off by the FYEAR bound
                    // above. The end bound works the same way in reverse.
                    if (customFilter["BeginYear"].ToString() != "0")
                        sb.AppendLine(string.Format(" AND (ACG.FYEAR > '{0}' OR ACG.FPERIOD >= '{1}')", customFilter["BeginYear"].ToString(), customFilter["BeginPeriod"].ToString()));
                    else
                        sb.AppendLine(string.Format(" AND ACG.FPERIOD >= '{0}'", customFilter["BeginPeriod"].ToString()));
                }
                if (customFilter["EndPeriod"].ToString() != "0")
                {
                    if (customFilter["EndYear"].ToString() != "0")
                        sb.AppendLine(string.Format(" AND (ACG.FYEAR < '{0}' OR ACG.FPERIOD <= '{1}')", customFilter["EndYear"].ToString(), customFilter["EndPeriod"].ToString()));
                    else
                        sb.AppendLine(string.Format(" AND ACG.FPERIOD <= '{0}'", customFilter["EndPeriod"].ToString()));
                }
                //部门
                if (customFilter["BeginDept_Id"].ToString() != "0")
                {
                    // Department, food kind and food ranges compare the code numbers of the chosen
                    // base data as text, so they follow text order, in which '10' sorts before
                    // '9'. Single quotes are doubled before the value is placed in the clause.
                    sb.AppendLine(string.Format(" AND TDPT.FNUMBER >= '{0}'", ((DynamicObject)customFilter["BeginDept"])["Number"].ToString().Replace("'", "''")));
                }
                if (customFilter["EndDept_Id"].ToString() != "0")
                {
                    sb.AppendLine(string.Format(" AND TDPT.FNUMBER <= '{0}'", ((DynamicObject)customFilter["EndDept"])["Number"].ToString().Replace("'", "''")));
                }
                //食品大类
                if (customFilter["BeginFoodKindID_Id"].ToString() != "0")
                {
                    sb.AppendLine(string.Format(" AND PFK.FNUMBER >= '{0}'", ((DynamicObject)customFilter["BeginFoodKindID"])["Number"].ToString().Replace("'", "''")));
                }
                if (customFilter["EndFoodKindID_Id"].ToString() != "0")
                {
                    sb.AppendLine(string.Format(" AND PFK.FNUMBER <= '{0}'", ((DynamicObject)customFilter["EndFoodKindID"])["Number"].ToString().Replace("'", "''")));
                }
                //食品
                if (customFilter["BeginFoodId_Id"].ToString() != "0")
                {
                    sb.AppendLine(string.Format(" AND PFD.FNUMBER >= '{0}'", ((DynamicObject)customFilter["BeginFoodId"])["Number"].ToString().Replace("'", "''")));
                }
                if (customFilter["EndFoodId_Id"].ToString() != "0")
                {
                    sb.AppendLine(string.Format(" AND PFD.FNUMBER <= '{0}'", ((DynamicObject)customFilter["EndFoodId"])["Number"].ToString().Replace("'", "''")));
                }
                //套餐明细选择
                if (!Convert.ToBoolean(customFilter["COMBODETAIL"]))
                {
                    isShowComboDetail = false;
                }
                else
                {
                    isShowComboDetail = true;
                }
                // Adds the form's advanced filter string, with report field names mapped to the
                // joined columns.
                sb.AppendLine(getAdvancedWhere(filter));
            }
            else
            {
                // Opening path: ids and bounds come from OpenParameter and are converted with
                // Convert.ToInt32, so a missing key, left as null, becomes 0. Unlike the form
                // path, a 0 bound is still applied here, and combo detail is always hidden.
                Dictionary<string, object> dict = filter.CustomParams["OpenParameter"] as Dictionary<string, object>;
                if (dict != null)
                {
                    if (dict.Any(o => (o.Key.Equals("ACCTGORGID"))))
                    {
                        object temp = "0";

                        dict.TryGetValue("ACCTGSYSTEMID", out temp);
                        var FACCTGSYSTEMID = temp;
                        dict.TryGetValue("ACCTGORGID", out temp);
                        var FACCTGORGID = temp;
                        dict.TryGetValue("ACCTPOLICYID", out temp);
                        var FACCTPOLICYID = temp;

                        dict.TryGetValue("BeginYear", out temp);
                        var BeginYear = temp;
                        dict.TryGetValue("EndYear", out temp);
                        var EndYear = temp;
                        dict.TryGetValue("BeginPeriod", out temp);
                        var BeginPeriod = temp;
                        dict.TryGetValue("EndPeriod", out temp);
                        var EndPeriod = temp;
                        sb.AppendLine(string.Format(" AND cal.FACCTSYSTEMID  = {0}", Convert.ToInt32(FACCTGSYSTEMID)));
                        sb.AppendLine(string.Format(" AND cal.FFINORGID IN ({0})", Convert.ToInt32(FACCTGORGID)));
                        sb.AppendLine(string.Format(" AND cal.FACCTPOLICYID IN ({0})", Convert.ToInt32(FACCTPOLICYID)));
                        sb.AppendLine(string.Format("  AND ACG.FYEAR >= '{0}'", Convert.ToInt32(BeginYear)));
                        sb.AppendLine(string.Format("  AND ACG.FYEAR <= '{0}'", Convert.ToInt32(EndYear)));
                        sb.AppendLine(string.Format(" AND ACG.FPERIOD >= '{0}'", Convert.ToInt32(BeginPeriod)));
                        sb.AppendLine(string.Format(" AND ACG.FPERIOD <= '{0}'", Convert.ToInt32(EndPeriod)));
                        isShowComboDetail = false;
                    }
                    else
                    {
                        // With no usable parameters, the always-false clause makes both queries
                        // return no rows, so the report is empty rather than unfiltered.
                        sb.AppendLine(" AND 1<>1");
                    }
                }
                else
                {
                    sb.AppendLine(" AND 1<>1");
                }

            }

            return sb.ToString();
        }

        /// <summary>
        /// 根据高级查询获取Where
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected string getAdvancedWhere(IRptParams filter)
        {
            string strWhere = "";
            // Rewrites the report's field names in the advanced filter into the join aliases used
            // by GetDetailList and CreateReportData; FDEPTNAME = 'A', for example, becomes
            // TDPTL.FNAME = 'A'. The replacement is plain text, so any other text in the string
            // containing these names changes too.
            strWhere = filter.FilterParameter.FilterString.Trim();
            strWhere = strWhere.Replace("FORGNO", "TORG.FNUMBER");
            strWhere = strWhere.Replace("FORGNAME", "TORGL.FNAME");
            strWhere = strWhere.Replace("FDEPTNO", "TDPT.FNUMBER");
            strWhere = strWhere.Replace("FDEPTNAME", "TDPTL.FNAME");
            strWhere = strWhere.Replace("FFOODKINDNO", "PFK.FNUMBER");
            strWhere = strWhere.Replace("FFOODKINDNAME", "PFKL.FNAME");
            strWhere = strWhere.Replace("FFOODNO", "PFD.FNUMBER");
            strWhere = strWhere.Replace("FFOODNAME", "PFDL.FNAME");

            // An empty filter string stays empty; otherwise the clause is prefixed with AND so it
            // fits after the earlier conditions.
            if (strWhere != "")
            {
                strWhere = " AND " + strWhere;
            }
            return strWhere;
        }


        /// <summary>
        /// 取行对应关系
        /// </summary>
        /// <param name="currentRow"></param>
        /// <returns></returns>
        protected string GetDataRowWhere(DataRow currentRow)
        {
            // A null row, which comes from an empty page list, adds nothing, leaving only
            // GetWhere's conditions.
            if (currentRow == null)
            {
                return string.Empty;
            }
            // For example, FACCTGID 7 and FORGID 100 give " and TBF.FACCTGID=7 and
            // TBF.FORGID=100".
            return string.Format(" and TBF.FACCTGID={0} and TBF.FORGID={1}", currentRow["FACCTGID"].ToString(), currentRow["FORGID"].ToString());
        }


        /// <summary>
        /// 获取过滤字符串的方法
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns the value's string form, or an empty string for a null object, a missing
            // value or whitespace-only text; callers test Length > 0.
            if (dy != null && dy[key] != null && !String.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取多选基础资料
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="key"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        protected string GetMultiSelectBaseDataId(DynamicObject filter, string key, string tag = ",")
        {
            // The multi-select field holds a collection whose items carry the id under key +
            // "_Id"; items with ACCTGORGID_Id 101 and 102 give "101,102". A missing or empty
            // collection gives an empty string.
            DynamicObjectCollection doc = filter[key] as DynamicObjectCollection;
            //列表为空时不能强制索引数值否则会报空索引异常
            if (doc == null || doc.Count == 0) return "";
            return string.Join(tag, doc.Select(p => p[key + "_Id"].ToString()));
        }
        #endregion
    }
}
