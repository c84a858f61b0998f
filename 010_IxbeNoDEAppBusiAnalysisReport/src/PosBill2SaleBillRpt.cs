/*
 * Builds a report that compares POS bills with food sales lists. For the chosen organizations and
 * business days, it pairs each POS bill food line with the sales-list line for the same shop, day
 * and food through a link table, and by default keeps only the lines that are missing on one side.
 * BuilderReportSqlAndTempTable first calls GetRptDataSql. That method puts a new intermediate
 * table name in the shared field tmpRptTbl and builds a SELECT INTO that fills it. The same batch
 * then copies those rows, plus a sequence column, into the framework's report table, and
 * afterwards the intermediate table is truncated. Filter values are read through GetDataByKey and
 * reduced by ToSafeIdList and ToSafeDate to numeric ids and formatted dates before they enter the
 * SQL text.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Kingdee.BOS.App;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm;
using IxbeNo.DE.Core.Report;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{

    /// <summary>
    /// POS账单-食品销售清单报表
    /// </summary>
    [HotUpdate]
    [Description("POS账单-食品销售清单报表")]
    public class PosBill2SaleBillRpt : SysReportBaseService
    {
        /// <summary>
        /// Holds the intermediate table name. GetRptDataSql assigns it and
        /// BuilderReportSqlAndTempTable reads it, so it stays empty until GetRptDataSql has run for
        /// the current build.
        /// </summary>
        private string tmpRptTbl = string.Empty;

        #region initialze
        /// <summary>
        /// 报表初始化
        /// </summary>
        public override void Initialize()
        {
            //报表类型
            base.ReportProperty.ReportType = Kingdee.BOS.Core.Report.ReportType.REPORT_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue("POS账单-食品销售清单报表", base.Context.UserLocale.LCID);
            base.Initialize();
        }
        #endregion

        #region 返回报表头和表尾
        /// <summary>
        /// 返回报表头和表尾
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override Kingdee.BOS.Core.Report.ReportTitles GetReportTitles(Kingdee.BOS.Core.Report.IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            Kingdee.BOS.Core.Report.ReportTitles reportTitles = new Kingdee.BOS.Core.Report.ReportTitles();
            // A missing date yields an empty title instead of passing an empty string to
            // Convert.ToDateTime; a date that is present is shown in the current culture's short
            // date format.
            reportTitles.AddTitle("FBeginDate", GetDataByKey(customFilter, "FBeginDate").Length > 0 ? Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate")).ToShortDateString() : string.Empty);  //开始日期
            reportTitles.AddTitle("FEndDate", GetDataByKey(customFilter, "FEndDate").Length > 0 ? Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate")).ToShortDateString() : string.Empty);//截止日期
            return reportTitles;
        }
        #endregion

        #region 返回表头
        /// <summary>
        /// 返回表头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override Kingdee.BOS.Core.Report.ReportHeader GetReportHeaders(Kingdee.BOS.Core.Report.IRptParams filter)
        {
            // Each key names a column alias that GetRptFieldSql selects, so renaming a key on only
            // one side leaves a header with no data or a column with no header.
            ReportHeader header = new ReportHeader();
            header.AddChild("ShopDay", new LocaleValue("营业日期", this.Context.UserLocale.LCID));
            header.AddChild("OrgName", new LocaleValue("组织", this.Context.UserLocale.LCID));
            header.AddChild("PosBillNo", new LocaleValue("POS账单编码", this.Context.UserLocale.LCID));
            header.AddChild("FoodNo1", new LocaleValue("POS账单食品编码", this.Context.UserLocale.LCID));
            header.AddChild("FoodName1", new LocaleValue("POS账单食品名称", this.Context.UserLocale.LCID));
            header.AddChild("RoomNo", new LocaleValue("房台名称", this.Context.UserLocale.LCID));
            header.AddChild("FDataValue", new LocaleValue("POS账单来源", this.Context.UserLocale.LCID));
            header.AddChild("PsbBillNo", new LocaleValue("食品销售清单编码", this.Context.UserLocale.LCID));
            header.AddChild("DeptName", new LocaleValue("部门", this.Context.UserLocale.LCID));
            header.AddChild("FoodNo2", new LocaleValue("食品销售清单食品编码", this.Context.UserLocale.LCID));
            header.AddChild("FoodName2", new LocaleValue("食品销售清单食品名称", this.Context.UserLocale.LCID));
            header.AddChild("DataSourceName", new LocaleValue("食品销售清单来源", this.Context.UserLocale.LCID));

            return header;
        }
        #endregion

        #region 报表数据
        /// <summary>
        /// 报表数据
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(Kingdee.BOS.Core.Report.IRptParams filter, string tableName)
        {
            DynamicObject objParams = filter.FilterParameter.CustomFilter;
            // string.Format substitutes ShopDay for a {0} placeholder in the inherited sequence
            // expression; if there is no placeholder, the text is returned unchanged.
            this.KSQL_SEQ = string.Format(this.KSQL_SEQ, "ShopDay");
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("/*dialect*/");
            // Must run before the outer SELECT is built, because it assigns tmpRptTbl, which the
            // FROM clause below reads; both statements go in one batch so the intermediate table
            // exists when the copy runs.
            strSql.AppendLine(GetRptDataSql(filter));
            // 拼接查询列
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(GetRptFieldSql());
            // The leading comma joins the sequence column to the last column from GetRptFieldSql,
            // which has no trailing comma.
            strSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2} ", this.KSQL_SEQ, tableName, this.tmpRptTbl));
            DBUtils.Execute(this.Context, strSql.ToString());
            //TRUNCATE TABLE
            strSql.Clear();
            // Only the rows are removed here; the intermediate table itself is not dropped.
            strSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", this.tmpRptTbl));
            DBUtils.Execute(this.Context, strSql.ToString());
        }
        #endregion

        #region 查询SQL
        /// <summary>
        /// Assembles one SELECT ... INTO statement: a sales-list subquery and a POS bill subquery
        /// are full-joined through the link table, localized organization names are added, and the
        /// reference-data flag and the platform filter string narrow the result.
        /// </summary>
        private string GetRptDataSql(Kingdee.BOS.Core.Report.IRptParams filter)
        {
            IDBService iDBService = ServiceHelper.GetService<IDBService>();
            // A fresh name is requested on each call, so every build writes to a new intermediate
            // table.
            this.tmpRptTbl = iDBService.CreateTemporaryTableName(base.Context);
            DynamicObject objParams = filter.FilterParameter.CustomFilter;
            string FOrgIds = ToSafeIdList(GetDataByKey(objParams, "FOrgId"));
            if (string.IsNullOrEmpty(FOrgIds))
            {
                // IN (NULL) matches no row, so an empty or entirely non-numeric organization
                // selection makes both subqueries empty instead of producing the invalid text IN
                // ().
                FOrgIds = "NULL"; // 都为空时，返回空
            }
            #region
            StringBuilder strSb = new StringBuilder();
            // Each column listed here must exist in subquery m, whose shop and day columns are
            // taken from the POS side and fall back to the sales-list side when the POS side is
            // absent.
            strSb.Append("SELECT m.posbillno, m.SHOPDAY, orgl.fname AS orgname, m.foodid1, m.foodno1, m.foodname1, m.ROOMNO, m.FDATAVALUE, m.psbbillno, m.deptname, m.foodid2, m.foodno2, m.foodname2, m.datasourcename ");
            strSb.AppendLine(string.Format(" INTO {0}", this.tmpRptTbl));
            // The sales-list subquery joins each bill to its department, entries and food
            // definition, picks the food name in the user's locale, and keeps only the chosen
            // organizations and business days. Data source codes A to F become labels, and any
            // other code gives NULL.
            strSb.AppendFormat(" FROM T_ORG_ORGANIZATIONS org\r\nINNER JOIN (\r\nSELECT bi.posbillno, CASE WHEN bi.FSHOPID IS NULL THEN psb.FORGID ELSE bi.FSHOPID END fshopid, \r\nCASE WHEN bi.SHOPDAY is NULL THEN psb.FBUSINESSDATE ELSE bi.SHOPDAY END SHOPDAY, bi.ROOMNO, bi.FDATAVALUE, bi.foodid AS foodid1, bi.FOODNO AS foodno1, bi.FOODNAME AS foodname1,\r\npsb.fid, psb.psbbillno, psb.deptname, psb.foodid2, psb.foodno2, psb.foodname2, psb.FBUSINESSDATE, psb.FORGID, psb.datasourcename\r\nFROM (SELECT psb.fid, psb.FBILLNO as psbbillno, dl.FNAME AS deptname, psbe.FFOODID AS foodid2, def.FNUMBER AS foodno2, defl.fname AS foodname2, psb.FBUSINESSDATE, psb.FORGID,\r\n CASE psb.FDATASOURCE when 'A' THEN 'POS上传'\r\n  when 'B' THEN 'POS账单生成'\r\n  when 'C' THEN '接口生成'\r\n  when 'D' THEN '手工录入'\r\n  when 'E' THEN '食堂网点报餐单生成'\r\n  when 'F' THEN '外卖订单生成' END AS datasourcename FROM T_TALNOVEL_POSSalesBill psb\r\nINNER JOIN T_BD_DEPARTMENT_l dl ON psb.FDEPTID = dl.FDEPTID\r\nINNER JOIN T_TALNOVEL_POSSalesBillEntry psbe ON psbe.FID = psb.FID\r\nINNER JOIN pos_fooddef def ON psbe.FFOODID = def.FOODID\r\nINNER JOIN pos_fooddef_l defl ON def.FOODID = defl.FOODID AND defl.FLOCALEID= {0} where psb.forgid in ({1}) {2} ) psb ", base.Context.UserLocale.LCID, FOrgIds, GetDateScopeFilter(filter, "psb.FBUSINESSDATE"));
            // FULL JOIN keeps sales-list rows that have no link and POS bill food lines that have
            // no sales-list match, so rows missing on either side still reach the result; the POS
            // subquery is filtered by the same organizations and by shop day.
            strSb.AppendFormat(" FULL JOIN T_TALNOVEL_PosToPosSaleBill a ON a.POSSALEBILLID = psb.FID\r\nfull JOIN(\r\nSELECT bi.billid, bi.fshopid, bi.FBILLNO as posbillno, bi.SHOPDAY, bi.ROOMNO, bd.FDATAVALUE, food.foodid, food.foodno, food.FOODNAME from \r\nPOS_BILLInfo bi\r\nINNER JOIN POS_BILLFOOD food ON bi.fid = food.fid\r\nINNER JOIN T_BAS_ASSISTANTDATAENTRY_l bd ON bi.FBILLSOURCEID = bd.FENTRYID where bi.fshopId in ({0}) {1}) bi ", FOrgIds, GetDateScopeFilter(filter, "bi.SHOPDAY"));
            // A POS line pairs with a sales-list line only when the bill id, shop, day and food
            // all agree. The inner join to the organization on the coalesced shop drops rows whose
            // shop is null on both sides.
            strSb.AppendFormat(" ON a.POSBILLID = bi.BILLID AND a.SHOPID = bi.FSHOPID AND bi.FSHOPID = psb.FORGID AND bi.SHOPDAY = psb.FBUSINESSDATE AND bi.foodid = psb.foodid2 \r\n) m ON org.FORGID = m.fshopid\r\nINNER JOIN T_ORG_ORGANIZATIONS_L orgl ON orgl.FORGID = org.FORGID AND orgl.FLOCALEID= {0} ", base.Context.UserLocale.LCID);
            // Convert.ToBoolean parses the text returned by GetDataByKey, so the flag must be
            // stored as a value such as True or False.
            bool FCBShowRefData = Convert.ToBoolean(GetDataByKey(objParams, "FCBShowRefData"));
            strSb.Append(" WHERE 1=1 ");
            if (!FCBShowRefData)
            {
                // A POS bill food with no matching sales-list entry has a null foodno2 and is
                // kept, while a fully paired line has both numbers set and is excluded.
                strSb.Append(" AND (m.foodno1 is null or m.foodno2 is null) ");
            }
            if (!string.IsNullOrEmpty(filter.FilterParameter.FilterString))
            {
                // The platform's filter expression is appended unchanged after the fixed
                // conditions.
                strSb.Append(string.Format(" and {0} ", filter.FilterParameter.FilterString));
            }
            return strSb.ToString();
            #endregion
        }

        /// <summary>
        /// 返回条件 带参数，已根据参数过滤
        /// </summary>
        private string GetWhere(Kingdee.BOS.Core.Report.IRptParams filter)
        {
            // Builds a condition string against the PBF and PB aliases: an organization list, or
            // 1<>1 to return nothing when no organization is set, plus inclusive shop-day bounds.
            // As a side effect, it clears the filter's QuickFilterString.
            StringBuilder strSb = new StringBuilder();
            DynamicObject objParams = filter.FilterParameter.CustomFilter;

            var parentReportFilter = filter.GetParentReportFilter();
            if (GetDataByKey(objParams, "FOrgId").Length > 0)
            {//组织
                strSb.AppendLine(string.Format(" AND PBF.FSHOPID IN ({0}) ", ToSafeIdList(objParams["FOrgId"].ToString())));
            }
            else
            {
                strSb.AppendLine(" AND 1<>1 "); // 都为空时，返回空
            }
            if (GetDataByKey(objParams, "FBeginDate").Length > 0)
            {//开始日期
                strSb.AppendLine(string.Format(" AND PB.SHOPDAY >= '{0}'", ToSafeDate(objParams["FBeginDate"])));
            }
            if (GetDataByKey(objParams, "FEndDate").Length > 0)
            {//截止日期
                strSb.AppendLine(string.Format(" AND PB.SHOPDAY <= '{0}' ", ToSafeDate(objParams["FEndDate"])));
            }
            //不用清单查询
            filter.FilterParameter.QuickFilterString = "";
            return strSb.ToString();
        }

        /// <summary>
        /// 查询条件中起始和截止范围
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private string GetDateScopeFilter(Kingdee.BOS.Core.Report.IRptParams filter, string field)
        {
            // Returns one AND clause for each date that is present, each inclusive, to follow an
            // existing WHERE; with neither date set it returns an empty string and no date limit
            // applies.
            StringBuilder strSb = new StringBuilder();
            DynamicObject objParams = filter.FilterParameter.CustomFilter;

            var parentReportFilter = filter.GetParentReportFilter();

            if (GetDataByKey(objParams, "FBeginDate").Length > 0)
            {//开始日期
                strSb.AppendLine(string.Format(" AND {0} >= '{1}'", field, ToSafeDate(objParams["FBeginDate"])));
            }
            if (GetDataByKey(objParams, "FEndDate").Length > 0)
            {//截止日期
                strSb.AppendLine(string.Format(" AND {0} <= '{1}' ", field, ToSafeDate(objParams["FEndDate"])));
            }
            return strSb.ToString();
        }

        /// <summary>
        /// 组织内码列表，只保留数字内码
        /// </summary>
        private static string ToSafeIdList(string ids)
        {
            List<string> safeIds = new List<string>();
            // Example: the input '100', 200,abc splits into three parts; the first two trim to 100
            // and 200, and abc fails to parse, so the result is 100,200. An empty input gives an
            // empty string.
            foreach (string id in ids.Split(','))
            {
                long value;
                if (long.TryParse(id.Trim().Trim('\''), out value))
                {
                    safeIds.Add(value.ToString());
                }
            }
            return string.Join(",", safeIds);
        }

        /// <summary>
        /// 日期值格式化
        /// </summary>
        private static string ToSafeDate(object value)
        {
            // Callers reach this only after GetDataByKey found a non-blank value; text that
            // Convert.ToDateTime cannot parse throws. The 24-hour format keeps the time part of
            // the bound.
            return Convert.ToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss");
        }
        #endregion

        #region 查询字段
        /// <summary>
        /// 数据查询Sql
        /// </summary>
        /// <returns></returns>
        protected string GetRptFieldSql()
        {
            // Lists the columns copied from the intermediate table into the report table; the last
            // column has no trailing comma because the caller appends the sequence column after
            // it.
            StringBuilder strSb = new StringBuilder();
            strSb.AppendLine(" PosBillNo, ");
            strSb.AppendLine(" ShopDay, ");
            strSb.AppendLine(" OrgName, ");
            strSb.AppendLine(" FoodNo1, ");
            strSb.AppendLine(" FoodName1, ");
            strSb.AppendLine(" RoomNo, ");
            strSb.AppendLine(" FDataValue, ");
            strSb.AppendLine(" PsbBillNo, ");
            strSb.AppendLine(" DeptName, ");
            strSb.AppendLine(" FoodNo2, ");
            strSb.AppendLine(" FoodName2, ");
            strSb.AppendLine(" DataSourceName ");
            return strSb.ToString();
        }
        #endregion

        #region 关闭报表
        /// <summary>
        /// 关闭报表
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }
        #endregion

        #region 页头显示相关


        /// <summary>
        /// 根据档案标识获取查询范围字段信息
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            // Formats a range as Number(Name)--Number(Name), with an open end when only one side
            // has a number; it returns the localized "all" text when neither side does.
            string where = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                where = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                where += "--";
                where += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                where = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                where += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                where = "--";
                where += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                where = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.REPORTCENTER);
            }
            return where;
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            string result = string.Empty;
            try
            {
                // Returns an empty string when the object is null, the value is null or the value
                // is only whitespace; any exception from the indexer, such as for an unknown key,
                // is also turned into an empty string.
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    result = dy[key].ToString();
                }
            }
            catch
            {
                result = string.Empty;
            }
            return result;
        }
        #endregion

    }
}
