/*
 * Builds the marketing policy execution report. GetReportTitles turns the filter's scheme type and
 * chosen scheme into header titles. BuilderReportSqlAndTempTable fills the report's temp table and
 * then calls the base service. GetBillData reads the same filter fields and has
 * BusiOperExecRptUtil append one SELECT for each scheme type it includes. It joins those SELECTs
 * with UNION ALL and wraps them in a numbered SELECT INTO. The five form ID constants are the only
 * shared state, and the title and data methods compare FSchemeType against them separately.
 */
using System;
using System.Text;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using IxbeNo.DE.App.Mobile.Report.Common;
using System.ComponentModel;

namespace IxbeNo.DE.App.Mobile.Report
{
    /// <summary>
    /// 营销政策执行情况服务端插件
    /// </summary>
    [Description("营销政策执行情况服务端插件")]
    public class BusiOperExecRpt : Kingdee.BOS.Contracts.Report.SysReportBaseService
    {
        #region 方案类型
        /// <summary>
        /// 买赠方案
        /// </summary>
        private const String FORMID_BUYFEESCHEME = "JALMEREN_SCMS_BuyFreeScheme";
        /// <summary>
        /// 套餐方案
        /// </summary>
        private const String FORMID_SETMEALSCHEME = "JALMEREN_SCMS_SetMealScheme";
        /// <summary>
        /// 限购方案
        /// </summary>
        private const String FORMID_PURLIMITSCHEME = "JALMEREN_SCMS_PurLimitSchem";
        /// <summary>
        /// 预售方案
        /// </summary>
        private const String FORMID_PRESELLSCHEME = "JALMEREN_SCMS_PreSellScheme";
        /// <summary>
        /// 折扣方案
        /// </summary>
        private const String FORMID_DISCOUNTSCHEME = "JALMEREN_SCMS_DiscountScheme";
        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Runs after the base initialization and sets the detail report type to the normal
            // report type.
            this.ReportProperty.DetailReportType = Kingdee.BOS.Core.Report.ReportType.REPORT_NORMAL;
        }

        /// <summary>
        /// 设置报表标题参数
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            ReportTitles reportTitle = new ReportTitles();
            DynamicObject filterData = filter.FilterParameter.CustomFilter;
            // The key is compared with the five form IDs below. A key that matches none of them,
            // including an empty one, adds no FTitSchemeTypeName title.
            string schemTypekey = filterData["FSchemeType"].ToString();
            // FScheme is a referenced record; the number and name titles are added only when it is
            // set.
            DynamicObject schemeData = ((DynamicObject)filterData["FScheme"]);

            //方案类型
            if (schemTypekey == BusiOperExecRpt.FORMID_BUYFEESCHEME)
            {
                reportTitle.AddTitle("FTitSchemeTypeName", "买赠方案");
            }
            else if (schemTypekey == BusiOperExecRpt.FORMID_SETMEALSCHEME)
            {
                reportTitle.AddTitle("FTitSchemeTypeName", "套餐方案");
            }
            else if (schemTypekey == BusiOperExecRpt.FORMID_PURLIMITSCHEME)
            {
                reportTitle.AddTitle("FTitSchemeTypeName", "限购方案");
            }
            else if (schemTypekey == BusiOperExecRpt.FORMID_PRESELLSCHEME)
            {
                reportTitle.AddTitle("FTitSchemeTypeName", "预售方案");
            }
            else if (schemTypekey == BusiOperExecRpt.FORMID_DISCOUNTSCHEME)
            {
                reportTitle.AddTitle("FTitSchemeTypeName", "折扣方案");
            }

            //方案
            if (schemeData != null)
            {
                //方案编码
                reportTitle.AddTitle("FTitSchemeNumber", schemeData["Number"].ToString());
                //方案名称
                reportTitle.AddTitle("FTitSchemeName", schemeData["Name"].ToString());
            }

            return reportTitle;
        }

        /// <summary>
        /// 过滤界面后, 创建中间表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // The temp table named by tableName is created and filled here, before the base
            // implementation runs.
            GetBillData(filter, tableName);
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }

        #region 获取表数据
        /// <summary>
        /// 获取表数据
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        private void GetBillData(IRptParams filter, string tableName)
        {
            DynamicObject filterData = filter.FilterParameter.CustomFilter;
            string schemTypekey = filterData["FSchemeType"].ToString();
            // A scheme id of 0 makes the utility leave out its AND T.FID condition, so every
            // approved, non-forbidden scheme of each included type is listed.
            int schemeId = Convert.ToInt32(filterData["FScheme_Id"]);
            StringBuilder StrSql = new StringBuilder();
            // The user's locale id selects the localized scheme and material names in the _L
            // joins.
            string lcid = base.Context.UserLocale.LCID.ToString();
            //买赠方案
            if(schemTypekey == "" || schemTypekey == BusiOperExecRpt.FORMID_BUYFEESCHEME)
            {
                // An empty type key runs all five branches; any other key runs only the matching
                // one. The integer 1 to 5 is matched against FSCHEMETYPE on order discount entries
                // when sold quantities are counted.
                BusiOperExecRptUtil.SchemeAppendSQL(StrSql, /*方案类型*/"'买赠方案'", "T_SCMS_BuyFreeSchemeEntry", "T_SCMS_BuyFreeScheme", "T_SCMS_BuyFreeScheme_L", lcid, 1, schemeId);
            }
            //套餐方案
            if (schemTypekey == "" || schemTypekey == BusiOperExecRpt.FORMID_SETMEALSCHEME)
            {
                if (StrSql.Length > 0) { StrSql.AppendLine(" UNION ALL "); }
                // Set meals use their own builder, which takes an extra detail table. Its rows
                // have empty material columns, so their shape matches the other branches for UNION
                // ALL.
                BusiOperExecRptUtil.SchemeBySetMealAppendSQL(StrSql, /*方案类型*/"'套餐方案'", "T_SCMS_SetMealSchemeDetail", "T_SCMS_SetMealSchemeEntry", "T_SCMS_SetMealScheme", "T_SCMS_SetMealScheme_L", lcid, 2, schemeId);
            }
            //限购方案
            if (schemTypekey == "" || schemTypekey == BusiOperExecRpt.FORMID_PURLIMITSCHEME)
            {
                // UNION ALL is added only when an earlier branch has written SQL. For example,
                // with the limit scheme key the first two branches are skipped, StrSql is still
                // empty here, and the query is just the type 3 SELECT.
                if (StrSql.Length > 0) { StrSql.AppendLine(" UNION ALL "); }
                BusiOperExecRptUtil.SchemeAppendSQL(StrSql, /*方案类型*/"'限购方案'", "T_SCMS_PurLimitSchemEntry", "T_SCMS_PurLimitSchem", "T_SCMS_PurLimitSchem_L", lcid, 3, schemeId);
            }
            //预售方案
            if (schemTypekey == "" || schemTypekey == BusiOperExecRpt.FORMID_PRESELLSCHEME)
            {
                if (StrSql.Length > 0) { StrSql.AppendLine(" UNION ALL "); }
                BusiOperExecRptUtil.SchemeAppendSQL(StrSql, /*方案类型*/"'预售方案'", "T_SCMS_PreSellSchemeEntry", "T_SCMS_PreSellScheme", "T_SCMS_PreSellScheme_L", lcid, 4, schemeId);
            }
            //折扣方案
            if (schemTypekey == "" || schemTypekey == BusiOperExecRpt.FORMID_DISCOUNTSCHEME)
            {
                if (StrSql.Length > 0) { StrSql.AppendLine(" UNION ALL "); }
                BusiOperExecRptUtil.SchemeAppendSQL(StrSql, /*方案类型*/"'折扣方案'", "T_SCMS_DiscountSchemeEntry", "T_SCMS_DiscountScheme", "T_SCMS_DiscountScheme_L", lcid, 5, schemeId);
            }

            // Every branch returns the same column list, so the union can be wrapped as TMP.
            // ROW_NUMBER, ordered by FSchemeType then FSchemeNumber, gives each row a FIdentityId,
            // and SELECT INTO creates tableName from the result.
            string sql = string.Format(@"/*dialect*/select ROW_NUMBER() OVER(ORDER BY TMP.FSchemeType,TMP.FSchemeNumber ASC) AS FIdentityId, TMP.* INTO {0} FROM ({1}) AS TMP ",
                tableName, StrSql.ToString());
            DBUtils.Execute(base.Context, sql);
        }
        #endregion
    }
}
