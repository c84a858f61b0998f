/*
 * Builds a summary report of sales outstock and sales return lines per sales organization,
 * warehouse, material category, material and unit, as a plugin of the BOS report framework.
 * Initialize creates three work tables. On each data request SetRptData fills the line table from
 * both bill sources and sums it into an out/return table. It then merges that into a grouped
 * table, where stock and auxiliary quantities, precisions and unit prices are recomputed, copies
 * the rows into the framework's table and truncates all three. The summary basis, read from the
 * custom filter in GetReportHeaders, only sets the row-number order of that final copy. Fixed
 * custom-filter fields from GetWhere and the free filter string from getAdvancedWhere are appended
 * to both halves of the line query.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.App;
using Kingdee.BOS.KDThread;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;


namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// Report plugin whose three work table names tmpFullRptTbl, tmpRptTbl and tmpRptGbTbl are
    /// inherited fields assigned only inside the Create* methods; every data statement here is
    /// built from those names, so Initialize must have run before any query is composed.
    /// </summary>
    [Description("配送销售出/退库汇总报表服务器端插件"), DisplayName("配送销售出/退库汇总报表")]
    public class TALNOVEL_BA_SaleOutReturnRpt : TALNOVEL_BA_SaleOutReturnRptCommon
    {
        #region 全局变量
        // 分组条件排序
        private String sumOrderby = String.Empty;
        // 明细表排序
        private String orderBy = String.Empty;
        // 汇总依据
        protected TALNOVEL_BA_SaleOutReturnRptEnums.Enu_SummaryBasis summaryBasis = TALNOVEL_BA_SaleOutReturnRptEnums.Enu_SummaryBasis.KdSaleOrg;
        #endregion

        #region 重写父类及其基类相关方法
        /// <summary>
        /// Creates the work tables once per report instance; SetRptData fills them and truncates
        /// them at the end of each run, so the same tables are reused by every refresh of this
        /// instance.
        /// </summary>
        public override void Initialize()
        {
            // Turns on grouped summary rows; which columns get a total is decided by
            // GetSummaryColumnInfo.
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            // The title is loaded as a resource string and bound to the current user's locale id.
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("配送销售出/退库汇总报表", "016003000000221", SubSystemType.SCM), base.Context.UserLocale.LCID);
            // The precision columns FQtyDecimal, FPriceDecimal and FAmountDecimal that each work
            // table declares are filled later by GetGroupbySql from the bill's unit and currency
            // data.
            SetDecimalControl();
            //对于精度,金额等控制字段的处理,应统一放在这里
            CreateDataTable();
            CreateFullDataTable();
            CreateDataTableGb();
            base.Initialize();
        }

        /// <summary>
        /// 报表标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Title building is handed to BuildRptTitle with the same filter.
            return BuildRptTitle(filter);
        }
        /// <summary>
        /// 报表表头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // The summaryBasis set here is the one SetRptData reads when choosing row order; if
            // data is built without this call ever running, the field keeps its initializer
            // KdSaleOrg.
            SetSumFilter(filter);
            return BuildRptHeader(filter);
        }
        /// <summary>
        /// 获取报表数据
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName">
        ///根据获取表头信息自动生成的临时表(现在的接口只用于构造报表体数据，而不是报表主体sql)
        /// 如果子报表中重写了GetReportHeaders，而没有重写BuilderReportSqlAndTempTable，也没有为ReportProperty.ReportHeader赋值，
        /// 根据父报表中获取的表头自动生成的临时表名称供你使用，一般情况下可以为空，不影响调
        /// </param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // All data work happens in SetRptData, which creates tableName itself with SELECT ...
            // INTO, so a table of that name must not already exist when the copy runs.
            SetRptData(tableName, filter);
        }
        /// <summary>
        /// 关闭应关闭的连接，如打开的读卡器等
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// 介绍：QueryBuilderParemeter参数中CloseSessionId如果为空或者为0，则系统会回自动创建一个动态表，报表结束后调用CloseReportInstance
        /// 报表插件实例关闭前，子报表的实例一定）；如果不为空且不未为0，表名那部分不会再使用自动生成的代替符，
        /// 同时也不会调用CloseReportInstance（自动生成的报表是动态表，需要删除）
        /// </summary>
        public override void CloseReportInstance()
        {
            // The work tables outlive each refresh because SetRptData only truncates them, so this
            // is where DropTmpTbl is called for them, ahead of the base close.
            DropTmpTbl();
            base.CloseReportInstance();
        }

        /// <summary>
        /// 返回支持汇总行的列信息
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>返回支持汇总行的列信息</returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Eight SUM columns: base, stock and auxiliary quantities plus amount, for the
            // outstock band and for the return band. Price columns are not listed. Each name must
            // match a column key added in BuildRptHeader and selected in SetRptData.
            List<SummaryField> lstSummaryField = new List<SummaryField>();
            // 支持汇总项
            SummaryField summaryField = new SummaryField("FBASICOUTQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);
            
            summaryField = new SummaryField("FSTOREOUTQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);

            summaryField = new SummaryField("FAUXOUTQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);

            summaryField = new SummaryField("FOUTAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);

            // Return band totals; these columns hold the sums of the lines tagged 800 in
            // tmpFullRptTbl.
            summaryField = new SummaryField("FBASICINQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);

            summaryField = new SummaryField("FSTOREINQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);

            summaryField = new SummaryField("FAUXINQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);

            summaryField = new SummaryField("FINAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);

            return lstSummaryField;
        }
        #endregion

        # region 私有函数
        /// <summary>
        /// Sets summaryBasis from the custom filter field SummaryBasis, read as an integer and cast
        /// to the enum. A null or blank value falls back to KdMtrlType, which differs from the
        /// field initializer KdSaleOrg. A non-numeric string makes Convert.ToInt32 throw
        /// FormatException.
        /// </summary>
        private void SetSumFilter(IRptParams filter)
        {
            if(filter.FilterParameter.CustomFilter["SummaryBasis"] != null
                && filter.FilterParameter.CustomFilter["SummaryBasis"].ToString().Trim().Length > 0)
            {
                // The cast accepts any integer; SetRptData assigns an order only for KdSaleOrg and
                // KdMtrlType.
                summaryBasis = (TALNOVEL_BA_SaleOutReturnRptEnums.Enu_SummaryBasis)Convert.ToInt32(filter.FilterParameter.CustomFilter["SummaryBasis"]);
            }
            else
            {
                // 参数默认值
                summaryBasis = TALNOVEL_BA_SaleOutReturnRptEnums.Enu_SummaryBasis.KdMtrlType;
            }
        }

        /// <summary>
        /// 取得数据的查询SQL
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected String GetRptDataSql(String tableName, IRptParams filter)
        {
            // Builds one batch of two statements that SetRptData executes together: first the
            // line-level insert into tmpFullRptTbl, then the aggregation from tmpFullRptTbl into
            // tmpRptTbl. The second reads what the first wrote, so their order in the string must
            // stay. Nothing is executed here; the method only returns text.
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(String.Format(" INSERT INTO {0}", tmpFullRptTbl));
            sql.AppendLine(" (");
            sql.AppendLine("  FGUID,");
            sql.AppendLine("  FID, ");
            sql.AppendLine("  FENTRYID, ");
            sql.AppendLine("  FSALEORGID, ");
            sql.AppendLine("  FSALEORGNAME, ");
            sql.AppendLine("  FMATERIALID, ");
            sql.AppendLine("  FMATERIALNO, ");
            sql.AppendLine("  FMATERIALNAME, ");
            sql.AppendLine("  FMATERIALMODEL, ");
            sql.AppendLine("  FMATERIALTYPEID, ");
            sql.AppendLine("  FMATERIALTYPENAME, ");
            sql.AppendLine("  FBASEUNITID, ");
            sql.AppendLine("  FBASEUNITNAME, ");
            sql.AppendLine("  FSTOREUNITID, ");
            sql.AppendLine("  FSTOREUNITNAME, ");
            sql.AppendLine("  FAUXUNITID, ");
            sql.AppendLine("  FAUXUNITNAME, ");
            sql.AppendLine("  FSTOCKID, ");
            sql.AppendLine("  FSTOCKNAME, ");
            sql.AppendLine("  FBASICQTY,");
            sql.AppendLine("  FSTOREQTY,");
            sql.AppendLine("  FAUXQTY,");
            sql.AppendLine("  FAMOUNT,");
            sql.AppendLine("  FQtyDecimal,");
            sql.AppendLine("  FPriceDecimal,");
            sql.AppendLine("  FAmountDecimal,");
            sql.AppendLine("  FDATATYPE ");
            sql.AppendLine(" )");
            // First half: sales outstock lines, one row per bill entry, tagged FDATATYPE 400 and
            // given a fresh NEWID as FGUID.
            sql.AppendLine(" SELECT NEWID(),INS.FID,INSE.FENTRYID,INS.FSALEORGID FSALEORGID,Org_L.FNAME FSALEORGNAME,");
            sql.AppendLine("  INSE.FMATERIALID,T20.FNUMBER FMATERIALNO,T21.FNAME FMATERIALNAME,T21.FSPECIFICATION FMATERIALMODEL,");
            sql.AppendLine("  T22.FCATEGORYID AS FMATERIALTYPEID,				--物料类别");
            sql.AppendLine("  TMCL.FName AS FMATERIALTYPENAME,					--物料类别名称");
            sql.AppendLine("  T22.FBASEUNITID,T26.FNAME FBASEUNITNAME,");
            sql.AppendLine("  TMS.FSTOREUNITID,T27.FNAME FSTOREUNITNAME,");
            sql.AppendLine("  TMS.FAuxUnitID,T28.FNAME FAUXUNITNAME,");
            sql.AppendLine("  STK.FSTOCKID,STKL.FNAME FSTOCKNAME,");
            // Base-unit quantity is taken as stored on the entry; the stock and auxiliary
            // quantities below are derived from it.
            sql.AppendLine("  INSE.FBASEUNITQTY FBASICQTY,");
            // Stock quantity is base quantity times the rate's denominator over its numerator;
            // example: base 24 with denominator 1 and numerator 12 gives 2. When no rate row
            // joins, the factors are NULL and so is the result. GetGroupbySql later recomputes
            // these converted columns with GetConvertTimes.
            sql.AppendLine("  INSE.FBASEUNITQTY*TBUC.FCONVERTDENOMINATOR / TBUC.FCONVERTNUMERATOR FSTOREQTY,");
            sql.AppendLine("  INSE.FBASEUNITQTY*TBUCAX.FCONVERTDENOMINATOR / TBUCAX.FCONVERTNUMERATOR FAUXQTY,");
            sql.AppendLine("  INSEF.FAMOUNT,");
            // Quantity precision comes from the stock unit; price and amount precision come from
            // the settlement currency of the bill's finance record, joined through INSF.
            sql.AppendLine("  TU.FPRECISION FQtyDecimal,CU.FPRICEDIGITS FPriceDecimal,CU.FAMOUNTDIGITS FAmountDecimal,");
            sql.AppendLine("  400 FDATATYPE");
            sql.AppendLine("  FROM T_SAL_OUTSTOCK INS");
            sql.AppendLine("  INNER JOIN T_SAL_OUTSTOCKENTRY INSE ON INS.FID=INSE.FID");
            sql.AppendLine("  INNER JOIN T_SAL_OUTSTOCKENTRY_F INSEF ON INSE.FID=INSEF.FID AND INSE.FENTRYID=INSEF.FENTRYID");
            sql.AppendLine("  LEFT JOIN T_SAL_OUTSTOCKFIN INSF ON INS.FID=INSF.FID");
            sql.AppendLine("  LEFT JOIN T_BD_MATERIAL T20 ON INSE.FMATERIALID = T20.FMATERIALID");
            // Localized tables are joined on the current user's locale id so names, specifications
            // and captions come out in that language; the id is an integer inlined as text.
            sql.AppendLine(String.Format("  LEFT JOIN T_BD_MATERIAL_L T21 ON T20.FMATERIALID = T21.FMATERIALID AND T21.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sql.AppendLine("  LEFT JOIN t_BD_MaterialBase T22 ON T20.FMATERIALID=T22.FMATERIALID");
            sql.AppendLine("  LEFT JOIN t_BD_MaterialStock TMS ON T20.FMATERIALID = TMS.FMATERIALID");
            sql.AppendLine("  LEFT JOIN T_BD_MATERIALCATEGORY TMC ON T22.FCATEGORYID = TMC.FCATEGORYID");
            sql.AppendLine(String.Format(" LEFT JOIN T_BD_MATERIALCATEGORY_L TMCL ON T22.FCATEGORYID = TMCL.FCATEGORYID AND TMCL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sql.AppendLine("  LEFT JOIN t_BD_Stock STK ON STK.FSTOCKID=INSE.FSTOCKID ");
            sql.AppendLine(String.Format("  LEFT JOIN t_BD_Stock_L STKL ON STKL.FSTOCKID=INSE.FSTOCKID AND STKL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sql.AppendLine("  LEFT JOIN T_ORG_Organizations Org ON Org.FORGID=INS.FSALEORGID ");
            sql.AppendLine(String.Format("  LEFT JOIN T_ORG_Organizations_L Org_L ON INS.FSALEORGID=Org_L.FORGID AND Org_L.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sql.AppendLine("  LEFT JOIN t_BD_Unit TU ON TU.FUNITID=TMS.FSTOREUNITID --单位表 获取精度 ");
            sql.AppendLine("  LEFT JOIN t_BD_Unit TUAX ON TUAX.FUNITID=TMS.FAuxUnitID --单位表 获取精度 ");
            // The rate join prefers a row for the material's master id; a generic row with
            // FMATERIALID 0 joins only when no master-specific row exists for the same unit pair.
            // Example: with both a specific and a generic row for the same units, only the
            // specific one is used.
            sql.AppendLine("  LEFT JOIN T_BD_UNITCONVERTRATE TBUC ON TBUC.FUNITID = TU.FUNITID AND TBUC.FDESTUNITID = T22.FBASEUNITID AND (TBUC.FMATERIALID = T20.FMASTERID OR (TBUC.FMATERIALID = 0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE X WHERE X.FUNITID = TU.FUNITID AND X.FDESTUNITID = T22.FBASEUNITID AND X.FMATERIALID = T20.FMASTERID)))  --基本计量单位换算成库存计量单位");
            sql.AppendLine("  LEFT JOIN T_BD_UNITCONVERTRATE TBUCAX ON TBUCAX.FUNITID = TUAX.FUNITID AND TBUCAX.FDESTUNITID = T22.FBASEUNITID AND (TBUCAX.FMATERIALID = T20.FMASTERID OR (TBUCAX.FMATERIALID = 0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE X WHERE X.FUNITID = TUAX.FUNITID AND X.FDESTUNITID = T22.FBASEUNITID AND X.FMATERIALID = T20.FMASTERID)))  --基本计量单位换算成辅助计量单位");
            sql.AppendLine("  LEFT JOIN T_BD_CURRENCY CU ON CU.FCURRENCYID=INSF.FSETTLECURRID   --获取单价,金额的精度");
            sql.AppendLine(String.Format("  LEFT JOIN t_BD_Unit_L T26 ON T22.FBASEUNITID=T26.FUNITID AND T26.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sql.AppendLine(String.Format("  LEFT JOIN t_BD_Unit_L T27 ON TMS.FSTOREUNITID=T27.FUNITID AND T27.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sql.AppendLine(String.Format("  LEFT JOIN t_BD_Unit_L T28 ON TMS.FAuxUnitID=T28.FUNITID AND T28.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            // A fixed bill type id limits this half to one bill type. GetWhere and
            // getAdvancedWhere append AND conditions that refer to the aliases INS, TMC, T20, T21,
            // T22, TMCL, Org and Org_L, so both halves must keep those aliases.
            sql.AppendLine(String.Format(" WHERE INS.FBILLTYPEID ='ee5d5daffb2b424a9fa831a46fac2d5a' {0} {1}", GetWhere(filter), getAdvancedWhere(filter)));
            // UNION ALL keeps duplicate rows, so every outstock and return line stays a separate
            // row to be summed next.
            sql.AppendLine(" UNION ALL");
            // Second half has the same shape over the sales return tables, tagged FDATATYPE 800 so
            // the aggregation below can tell returns from outstock lines.
            sql.AppendLine(" SELECT NEWID(),INS.FID,INSE.FENTRYID,INS.FSALEORGID FSALEORGID,Org_L.FNAME FSALEORGNAME,");
            sql.AppendLine("  INSE.FMATERIALID,T20.FNUMBER FMATERIALNO,T21.FNAME FMATERIALNAME,T21.FSPECIFICATION FMATERIALMODEL,");
            sql.AppendLine("  T22.FCATEGORYID AS FMATERIALTYPEID,				--物料类别");
            sql.AppendLine("  TMCL.FName AS FMATERIALTYPENAME,					--物料类别名称");
            sql.AppendLine("  T22.FBASEUNITID,T26.FNAME FBASEUNITNAME,");
            sql.AppendLine("  TMS.FSTOREUNITID,T27.FNAME FSTOREUNITNAME,");
            sql.AppendLine("  TMS.FAuxUnitID,T28.FNAME FAUXUNITNAME,");
            sql.AppendLine("  STK.FSTOCKID,STKL.FNAME FSTOCKNAME,");
            sql.AppendLine("  INSE.FBASEUNITQTY FBASICQTY,");
            sql.AppendLine("  INSE.FBASEUNITQTY*TBUC.FCONVERTDENOMINATOR / TBUC.FCONVERTNUMERATOR FSTOREQTY,");
            sql.AppendLine("  INSE.FBASEUNITQTY*TBUCAX.FCONVERTDENOMINATOR / TBUCAX.FCONVERTNUMERATOR FAUXQTY,");
            sql.AppendLine("  INSEF.FAMOUNT,");
            sql.AppendLine("  TU.FPRECISION FQtyDecimal,CU.FPRICEDIGITS FPriceDecimal,CU.FAMOUNTDIGITS FAmountDecimal,");
            sql.AppendLine("  800 FDATATYPE");
            sql.AppendLine("  FROM T_SAL_RETURNSTOCK INS");
            sql.AppendLine("  INNER JOIN T_SAL_RETURNSTOCKENTRY INSE ON INS.FID=INSE.FID");
            sql.AppendLine("  INNER JOIN T_SAL_RETURNSTOCKENTRY_F INSEF ON INSE.FID=INSEF.FID AND INSE.FENTRYID=INSEF.FENTRYID");
            sql.AppendLine("  LEFT JOIN T_SAL_RETURNSTOCKFIN INSF ON INS.FID=INSF.FID");
            sql.AppendLine("  LEFT JOIN T_BD_MATERIAL T20 ON INSE.FMATERIALID = T20.FMATERIALID");
            sql.AppendLine(String.Format("  LEFT JOIN T_BD_MATERIAL_L T21 ON T20.FMATERIALID = T21.FMATERIALID AND T21.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sql.AppendLine("  LEFT JOIN t_BD_MaterialBase T22 ON T20.FMATERIALID=T22.FMATERIALID");
            sql.AppendLine("  LEFT JOIN t_BD_MaterialStock TMS ON T20.FMATERIALID = TMS.FMATERIALID");
            sql.AppendLine("  LEFT JOIN T_BD_MATERIALCATEGORY TMC ON T22.FCATEGORYID = TMC.FCATEGORYID");
            sql.AppendLine(String.Format(" LEFT JOIN T_BD_MATERIALCATEGORY_L TMCL ON T22.FCATEGORYID = TMCL.FCATEGORYID AND TMCL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sql.AppendLine("  LEFT JOIN t_BD_Stock STK ON STK.FSTOCKID=INSE.FSTOCKID ");
            sql.AppendLine(String.Format("  LEFT JOIN t_BD_Stock_L STKL ON STKL.FSTOCKID=INSE.FSTOCKID AND STKL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sql.AppendLine("  LEFT JOIN T_ORG_Organizations Org ON Org.FORGID=INS.FSALEORGID ");
            sql.AppendLine(String.Format("  LEFT JOIN T_ORG_Organizations_L Org_L ON INS.FSALEORGID=Org_L.FORGID AND Org_L.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sql.AppendLine("  LEFT JOIN t_BD_Unit TU ON TU.FUNITID=TMS.FSTOREUNITID --单位表 获取精度 ");
            sql.AppendLine("  LEFT JOIN t_BD_Unit TUAX ON TUAX.FUNITID=TMS.FAuxUnitID --单位表 获取精度 ");
            sql.AppendLine("  LEFT JOIN T_BD_UNITCONVERTRATE TBUC ON TBUC.FUNITID = TU.FUNITID AND TBUC.FDESTUNITID = T22.FBASEUNITID AND (TBUC.FMATERIALID = T20.FMASTERID OR (TBUC.FMATERIALID = 0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE X WHERE X.FUNITID = TU.FUNITID AND X.FDESTUNITID = T22.FBASEUNITID AND X.FMATERIALID = T20.FMASTERID)))  --基本计量单位换算成库存计量单位");
            sql.AppendLine("  LEFT JOIN T_BD_UNITCONVERTRATE TBUCAX ON TBUCAX.FUNITID = TUAX.FUNITID AND TBUCAX.FDESTUNITID = T22.FBASEUNITID AND (TBUCAX.FMATERIALID = T20.FMASTERID OR (TBUCAX.FMATERIALID = 0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE X WHERE X.FUNITID = TUAX.FUNITID AND X.FDESTUNITID = T22.FBASEUNITID AND X.FMATERIALID = T20.FMASTERID)))  --基本计量单位换算成辅助计量单位");
            sql.AppendLine("  LEFT JOIN T_BD_CURRENCY CU ON CU.FCURRENCYID=INSF.FSETTLECURRID   --获取单价,金额的精度");
            sql.AppendLine(String.Format("  LEFT JOIN t_BD_Unit_L T26 ON T22.FBASEUNITID=T26.FUNITID AND T26.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sql.AppendLine(String.Format("  LEFT JOIN t_BD_Unit_L T27 ON TMS.FSTOREUNITID=T27.FUNITID AND T27.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sql.AppendLine(String.Format("  LEFT JOIN t_BD_Unit_L T28 ON TMS.FAuxUnitID=T28.FUNITID AND T28.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            // A different fixed bill type id selects this half's bills. The same filter text is
            // appended again, which is why GetWhere and getAdvancedWhere each run twice per
            // refresh.
            sql.AppendLine(String.Format(" WHERE INS.FBILLTYPEID ='4dab5950aad4424fbe8777d415d4e632' {0} {1}", GetWhere(filter), getAdvancedWhere(filter)));
            // Second statement: sums the lines per organization, material, category, units and
            // warehouse into tmpRptTbl. Outstock sums fill the OUT columns with zeros in the IN
            // columns, returns fill the IN columns with zeros in OUT, and both are written with
            // FDATATYPE 400.
            sql.AppendLine(String.Format("INSERT INTO {0} ( ", tmpRptTbl));
            sql.AppendLine("  FSALEORGID, ");
            sql.AppendLine("  FSALEORGNAME, ");
            sql.AppendLine("  FMATERIALID, ");
            sql.AppendLine("  FMATERIALNO, ");
            sql.AppendLine("  FMATERIALNAME, ");
            sql.AppendLine("  FMATERIALMODEL, ");
            sql.AppendLine("  FMATERIALTYPEID, ");
            sql.AppendLine("  FMATERIALTYPENAME, ");
            sql.AppendLine("  FBASEUNITID, ");
            sql.AppendLine("  FBASEUNITNAME, ");
            sql.AppendLine("  FSTOREUNITID, ");
            sql.AppendLine("  FSTOREUNITNAME, ");
            sql.AppendLine("  FAUXUNITID, ");
            sql.AppendLine("  FAUXUNITNAME, ");
            sql.AppendLine("  FSTOCKID, ");
            sql.AppendLine("  FSTOCKNAME, ");
            sql.AppendLine("  FBASICOUTQTY, ");
            sql.AppendLine("  FSTOREOUTQTY, ");
            sql.AppendLine("  FAUXOUTQTY, ");
            sql.AppendLine("  FOUTAMOUNT, ");
            sql.AppendLine("  FBASICINQTY, ");
            sql.AppendLine("  FSTOREINQTY, ");
            sql.AppendLine("  FAUXINQTY, ");
            sql.AppendLine("  FINAMOUNT,");
            sql.AppendLine("  FDATATYPE");
            sql.AppendLine("  ) ");
            sql.AppendLine("  SELECT FSALEORGID,FSALEORGNAME,FMATERIALID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,");
            sql.AppendLine("  FMATERIALTYPEID,FMATERIALTYPENAME,FBASEUNITID,FBASEUNITNAME,FSTOREUNITID,FSTOREUNITNAME,");
            sql.AppendLine("  FAUXUNITID,FAUXUNITNAME,FSTOCKID,FSTOCKNAME,");
            // Example: two outstock lines of 10 and 20 base units with the same key give one row
            // with FBASICOUTQTY 30 and FBASICINQTY 0.
            sql.AppendLine("  sum(FBASICQTY) FBASICOUTQTY,sum(FSTOREQTY) FSTOREOUTQTY,sum(FAUXQTY) FAUXOUTQTY,sum(FAMOUNT) FOUTAMOUNT,");
            sql.AppendLine("  0 FBASICINQTY,0 FSTOREINQTY,0 FAUXINQTY,0 FINAMOUNT,400 FDATATYPE");
            sql.AppendLine(String.Format("  FROM {0}", tmpFullRptTbl));
            sql.AppendLine("  WHERE FDATATYPE=400");
            sql.AppendLine("  GROUP BY FSALEORGID,FSALEORGNAME,FMATERIALID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,");
            sql.AppendLine("  FMATERIALTYPEID,FMATERIALTYPENAME,FBASEUNITID,FBASEUNITNAME,");
            sql.AppendLine("  FSTOREUNITID,FSTOREUNITNAME,FAUXUNITID,FAUXUNITNAME,FSTOCKID,FSTOCKNAME");
            sql.AppendLine("  UNION ALL ");
            sql.AppendLine("  SELECT FSALEORGID,FSALEORGNAME,FMATERIALID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,");
            sql.AppendLine("  FMATERIALTYPEID,FMATERIALTYPENAME,FBASEUNITID,FBASEUNITNAME,FSTOREUNITID,FSTOREUNITNAME,");
            sql.AppendLine("  FAUXUNITID,FAUXUNITNAME,FSTOCKID,FSTOCKNAME,");
            // A return of 5 base units for that same key becomes a second row with out 0 and in 5;
            // GetGroupbySql merges the two rows into out 30, in 5.
            sql.AppendLine("  0 FBASICOUTQTY,0 FSTOREOUTQTY,0 FAUXOUTQTY,0 FOUTAMOUNT,");
            sql.AppendLine("  sum(FBASICQTY) FBASICINQTY,sum(FSTOREQTY) FSTOREINQTY,sum(FAUXQTY) FAUXINQTY,sum(FAMOUNT) FINAMOUNT,");
            sql.AppendLine("  400 FDATATYPE");
            sql.AppendLine(String.Format("  FROM {0}", tmpFullRptTbl));
            sql.AppendLine("  WHERE FDATATYPE=800");
            sql.AppendLine("  GROUP BY FSALEORGID,FSALEORGNAME,FMATERIALID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,");
            sql.AppendLine("  FMATERIALTYPEID,FMATERIALTYPENAME,FBASEUNITID,FBASEUNITNAME,");
            sql.AppendLine("  FSTOREUNITID,FSTOREUNITNAME,FAUXUNITID,FAUXUNITNAME,FSTOCKID,FSTOCKNAME");
            return sql.ToString();
        }

        /// <summary>
        /// Works in three batches on tmpRptGbTbl: merges tmpRptTbl into one row per key, overwrites
        /// stock and auxiliary quantities using ratios from GetConvertTimes, then fills the
        /// precision columns and unit prices. It expects tmpRptTbl and tmpFullRptTbl already filled
        /// by the batch from GetRptDataSql, and leaves its result for SetRptData to copy out.
        /// </summary>
        protected void GetGroupbySql()
        {
            StringBuilder pData = new StringBuilder();
            List<SqlObject> pParam = new List<SqlObject>();

            // pData and pParam are reused for all three batches and cleared after each execution
            // so no statement is sent twice.
            pData.Clear();
            pData.AppendLine(String.Format(" INSERT INTO {0} ", tmpRptGbTbl));
            pData.AppendLine("(FGUID,FORDERBY,FSALEORGID,FSALEORGNAME,FSALEORGNAME_H,");
            pData.AppendLine("FMATERIALID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,");
            pData.AppendLine("FMATERIALTYPEID,FMATERIALTYPENAME,FMATERIALTYPENAME_H,");
            pData.AppendLine("FBASEUNITID,FBASEUNITNAME,FSTOREUNITID,FSTOREUNITNAME,");
            pData.AppendLine("FAUXUNITID,FAUXUNITNAME,FSTOCKID,FSTOCKNAME,");
            pData.AppendLine("FBASICOUTQTY,FSTOREOUTQTY,FAUXOUTQTY,FOUTAMOUNT,");
            pData.AppendLine("FBASICINQTY,FSTOREINQTY,FAUXINQTY,FINAMOUNT)");
            // The GROUP BY leaves out FDATATYPE, so the separate out and return rows of one key
            // collapse into a single row with both bands filled. FORDERBY and the two _H columns
            // receive constants.
            pData.AppendLine("SELECT NEWID() FGUID,1414 FORDERBY,");
            pData.AppendLine("FSALEORGID,FSALEORGNAME,'ZZZZZZZZZ' FSALEORGNAME_H,FMATERIALID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,");
            pData.AppendLine("FMATERIALTYPEID,FMATERIALTYPENAME,'ZZZZZZZZZ' FMATERIALTYPENAME_H,");
            pData.AppendLine("FBASEUNITID,FBASEUNITNAME,FSTOREUNITID,FSTOREUNITNAME,FAUXUNITID,FAUXUNITNAME,FSTOCKID,FSTOCKNAME,");
            pData.AppendLine("SUM(FBASICOUTQTY) FBASICOUTQTY,SUM(FSTOREOUTQTY) FSTOREOUTQTY,SUM(FAUXOUTQTY) FAUXOUTQTY,SUM(FOUTAMOUNT) FOUTAMOUNT,");
            pData.AppendLine("SUM(FBASICINQTY) FBASICINQTY,SUM(FSTOREINQTY) FSTOREINQTY,SUM(FAUXINQTY) FAUXINQTY,SUM(FINAMOUNT) FINAMOUNT");
            pData.AppendLine(String.Format("FROM {0}", tmpRptTbl));
            pData.AppendLine("GROUP BY FSALEORGID,FSALEORGNAME,FMATERIALID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,");
            pData.AppendLine("FMATERIALTYPEID,FMATERIALTYPENAME,FBASEUNITID,FBASEUNITNAME,");
            pData.AppendLine("FSTOREUNITID,FSTOREUNITNAME,FAUXUNITID,FAUXUNITNAME,FSTOCKID,FSTOCKNAME");
            // Executed at once, because the next step reads the merged rows back from tmpRptGbTbl.
            pParam.Add(new SqlObject(pData.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, pParam);
            pData.Clear();
            pParam.Clear();

            //根据转换比例更新临时表数据
            string sql = string.Format("select * from {0}", tmpRptGbTbl);
            // Every merged row is read into memory so each can get its own conversion ratios.
            DynamicObjectCollection dyColl = DBUtils.ExecuteDynamicObject(this.Context, sql);
            // With no merged rows the per-row update batch is skipped; the precision and price
            // statements below still run.
            if (dyColl != null && dyColl.Count > 0)
            {
                pData.Clear();
                pParam.Clear();

                string FGUID;
                long FSTOREUNITID, FBASEUNITID, FAUXUNITID, FMATERIALID;
                decimal ratiostore, ratioaux;
                // Each row costs two GetConvertTimes calls, each issuing at least two queries, so
                // this loop's database work grows with the number of merged rows.
                foreach (DynamicObject rptRow in dyColl)
                {
                    FGUID = rptRow["FGUID"].ToString();
                    FSTOREUNITID = Convert.ToInt64(rptRow["FSTOREUNITID"]);
                    FBASEUNITID = Convert.ToInt64(rptRow["FBASEUNITID"]);
                    FAUXUNITID = Convert.ToInt64(rptRow["FAUXUNITID"]);
                    FMATERIALID = Convert.ToInt64(rptRow["FMATERIALID"]);
                    // A ratio multiplied by a base-unit quantity gives the quantity in the other
                    // unit. Example: ratiostore 0.5 and FBASICOUTQTY 24 give FSTOREOUTQTY 12. A
                    // ratio of 0 from GetConvertTimes sets the converted quantities to 0.
                    ratiostore = this.GetConvertTimes(this.Context, FSTOREUNITID, FBASEUNITID, FMATERIALID);
                    ratioaux = this.GetConvertTimes(this.Context, FAUXUNITID, FBASEUNITID, FMATERIALID);

                    // 按换算比例更新库存、辅助单位数量
                    pData.AppendLine(string.Format("update {0} set FSTOREOUTQTY=FBASICOUTQTY*{1},FAUXOUTQTY=FBASICOUTQTY*{2},FSTOREINQTY=FBASICINQTY*{3},FAUXINQTY=FBASICINQTY*{4} ", tmpRptGbTbl, ratiostore, ratioaux, ratiostore, ratioaux));
                    pData.AppendLine(string.Format(" where FGUID='{0}';", FGUID));
                }

                pParam.Add(new SqlObject(pData.ToString(), new List<SqlParam>()));
                DBUtils.ExecuteBatch(this.Context, pParam);
                pData.Clear();
                pParam.Clear();
            }

            // 更新小数位数
            pData.AppendLine(String.Format("UPDATE {0} as a set (FQtyDecimal,FPriceDecimal,FAmountDecimal)=", tmpRptGbTbl));
            pData.AppendLine(String.Format("(SELECT b.FQtyDecimal,b.FPriceDecimal,b.FAmountDecimal FROM {0} b WHERE a.FMATERIALNO=b.FMATERIALNO AND b.FMATERIALNO<>'' AND b.FMATERIALNO<>'' AND b.FQtyDecimal>0)", tmpFullRptTbl));
            pParam.Add(new SqlObject(pData.ToString(), new List<SqlParam>()));
            pData.Clear();

            // 计算单价
            pData.AppendLine(String.Format("UPDATE {0} as a set FBASICOUTPRICE=FOUTAMOUNT/FBASICOUTQTY WHERE FBASICOUTQTY>0", tmpRptGbTbl));
            pData.AppendLine(String.Format("UPDATE {0} as a set FSTOREOUTPRICE=FOUTAMOUNT/FSTOREOUTQTY WHERE FSTOREOUTQTY>0", tmpRptGbTbl));
            pData.AppendLine(String.Format("UPDATE {0} as a set FAUXOUTPRICE=FOUTAMOUNT/FAUXOUTQTY WHERE FAUXOUTQTY>0", tmpRptGbTbl));
            pData.AppendLine(String.Format("UPDATE {0} as a set FBASICINPRICE=FINAMOUNT/FBASICINQTY WHERE FBASICINQTY>0", tmpRptGbTbl));
            pData.AppendLine(String.Format("UPDATE {0} as a set FSTOREINPRICE=FINAMOUNT/FSTOREINQTY WHERE FSTOREINQTY>0", tmpRptGbTbl));
            pData.AppendLine(String.Format("UPDATE {0} as a set FAUXINPRICE=FINAMOUNT/FAUXINQTY WHERE FAUXINQTY>0", tmpRptGbTbl));
            pParam.Add(new SqlObject(pData.ToString(), new List<SqlParam>()));
            pData.Clear();

            // Runs the precision and price statements together as the last batch.
            DBUtils.ExecuteBatch(this.Context, pParam);
            pParam.Clear();
        }


        /// <summary>
        /// 取得WHERE条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private String GetWhere(IRptParams filter)
        {
            // Builds the fixed AND conditions from the custom filter, shared by both halves of the
            // line query. A sales organization is required; the category, material and status
            // conditions are optional.
            StringBuilder sbWhere = new StringBuilder();
            // 取得自定义过滤
            DynamicObject filterObj = filter.FilterParameter.CustomFilter;

            // 过滤条件
            if (GetDataByKey(filterObj, "SaleOrgId").Length > 0)
            {
                // Keeps only trimmed, comma-separated tokens made entirely of digits so the list
                // can be inlined. Example: " 101, abc,102," becomes "101,102"; if nothing
                // survives, the condition becomes in (0).
                string saleOrgIds = String.Join(",", filterObj["SaleOrgId"].ToString().Split(',').Select(s => s.Trim()).Where(s => s.Length > 0 && s.All(Char.IsDigit)));
                sbWhere.AppendLine(String.Format(" AND INS.FSaleOrgId in ({0})", saleOrgIds.Length > 0 ? saleOrgIds : "0"));
                // The date range is read only inside this branch and kept in the inherited
                // dtBeginDate and dtEndDate. BETWEEN includes both ends, and the dates are inlined
                // through DateTime's default string form.
                dtBeginDate = Convert.ToDateTime(GetDataByKey(filterObj, "BeginDate"));
                dtEndDate = Convert.ToDateTime(GetDataByKey(filterObj, "EndDate"));
                sbWhere.AppendLine(String.Format(" AND INS.FDATE BETWEEN '{0}' AND '{1}' ", dtBeginDate, dtEndDate));
            }
            else
            {
                // Without a sales organization this always-false condition makes both halves
                // return no rows, so the report comes out empty rather than covering every
                // organization.
                sbWhere.AppendLine(" AND 1<>1");
            }

            // 2021-09-10加 物料类别过滤
            if (filterObj["BeginCategoryID_id"].ToString() != "0")
            {
                // Category bounds compare category numbers as strings, with any single quote
                // doubled before inlining; an id of "0" means that bound is unset.
                sbWhere.AppendLine(String.Format(" AND TMC.FNumber >= '{0}'", ((DynamicObject)filterObj["BeginCategoryID"])["Number"].ToString().Replace("'", "''")));
            }

            if (filterObj["EndCategoryID_id"].ToString() != "0")
            {
                sbWhere.AppendLine(String.Format(" AND TMC.FNumber <= '{0}'", ((DynamicObject)filterObj["EndCategoryID"])["Number"].ToString().Replace("'", "''")));
            }

            // // 2022-3-24加 物料过滤
            if (filterObj["BeginMaterialId_id"].ToString() != "0")
            {
                // Material bounds work the same way on material numbers through alias T20.
                sbWhere.AppendLine(String.Format(" AND T20.FNumber >= '{0}'", ((DynamicObject)filterObj["BeginMaterialId"])["Number"].ToString().Replace("'", "''")));
            }

            if (filterObj["EndMaterialId_id"].ToString() != "0")
            {
                sbWhere.AppendLine(String.Format(" AND T20.FNumber <= '{0}'", ((DynamicObject)filterObj["EndMaterialId"])["Number"].ToString().Replace("'", "''")));
            }

            // 单据状态
            if (filterObj["DocumentStatus"].ToString().ToUpper() != "A")
            {
                // A status of A, in any case, adds no condition; any other value must equal the
                // bill's document status exactly.
                sbWhere.AppendLine(String.Format(" AND INS.FDOCUMENTSTATUS = '{0}'", filterObj["DocumentStatus"].ToString().Replace("'", "''")));
            }

            return sbWhere.ToString();
        }

        /// <summary>
        /// 取得数据，并写回临时表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private void SetRptData(String tableName, IRptParams filter)
        {
            // Runs the pipeline for one refresh: line and summary inserts, choice of row order,
            // grouping and conversion, then the copy into tableName and truncation of the work
            // tables.
            List<SqlObject> listSqlParam = new List<SqlObject>();
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine(GetRptDataSql(tableName, filter));
            listSqlParam.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            // Executed before GetGroupbySql, which reads tmpRptTbl and tmpFullRptTbl.
            DBUtils.ExecuteBatch(this.Context, listSqlParam);
            sbSql.Clear();
            listSqlParam.Clear();

            //取出符合条件的数据
            switch (this.summaryBasis)
            {
                // The basis only changes row numbering, not grouping: KdSaleOrg numbers rows by
                // organization first, KdMtrlType by material category first. Other enum values
                // leave sumOrderby as it was.
                case TALNOVEL_BA_SaleOutReturnRptEnums.Enu_SummaryBasis.KdSaleOrg:
                    sumOrderby = "FSALEORGID,FSALEORGNAME,FMATERIALID,FMATERIALNO,FMATERIALNAME,FMATERIALTYPEID,FMATERIALTYPENAME";
                    break;
                case TALNOVEL_BA_SaleOutReturnRptEnums.Enu_SummaryBasis.KdMtrlType:
                    sumOrderby = "FMATERIALTYPEID,FMATERIALTYPENAME,FSALEORGID,FSALEORGNAME,FMATERIALID,FMATERIALNO,FMATERIALNAME";
                    break;
            }

            // KSQL_SEQ becomes a ROW_NUMBER column named FIDENTITYID ordered by that list. Example
            // for KdMtrlType: rows of category 5 in organizations 101 and 102 are numbered before
            // any row of category 6.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);

            // Must follow the insert batch above and precede the copy below, since it reads
            // tmpRptTbl and fills tmpRptGbTbl.
            GetGroupbySql();
            // Column aliases must match the keys added in BuildRptHeader; FMATERIALNO is exposed
            // as FMATERIALNUMBER.
            sbSql.AppendLine(" SELECT FSALEORGNAME,FSTOCKNAME,FMATERIALTYPENAME,FMATERIALNO FMATERIALNUMBER,");
            sbSql.AppendLine(" FMATERIALNAME,FMATERIALMODEL,FBASEUNITNAME,FSTOREUNITNAME,FAUXUNITNAME,");
            sbSql.AppendLine(" FBASICOUTQTY,FSTOREOUTQTY,FAUXOUTQTY,FBASICOUTPRICE,FSTOREOUTPRICE,FAUXOUTPRICE,FOUTAMOUNT,");
            sbSql.AppendLine(" FBASICINQTY,FSTOREINQTY,FAUXINQTY,FBASICINPRICE,FSTOREINPRICE,FAUXINPRICE,FINAMOUNT,");
            sbSql.AppendLine(" FQtyDecimal,FPriceDecimal,FAmountDecimal");
            // SELECT ... INTO creates tableName with these columns plus FIDENTITYID.
            sbSql.AppendLine(String.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, tmpRptGbTbl));
            // Rows with neither a positive base outstock nor a positive base return quantity are
            // left out.
            sbSql.AppendLine(" WHERE FBASICOUTQTY>0 OR FBASICINQTY>0");
            // The work tables are emptied in the same batch after the copy, so the next refresh of
            // this instance starts from empty tables.
            sbSql.AppendLine(String.Format(" TRUNCATE TABLE {0} ", tmpFullRptTbl));
            sbSql.AppendLine(String.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));
            sbSql.AppendLine(String.Format(" TRUNCATE TABLE {0} ", tmpRptGbTbl));
            listSqlParam.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            DBUtils.ExecuteBatch(this.Context, listSqlParam);


        }

        /// <summary>
        /// 构建返回报表表头
        /// </summary>
        /// <param name="filter">报表过滤条件</param>
        /// <returns>返回报表表头</returns>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            // 报表表头
            ReportHeader header = new ReportHeader();
            // canViewAmount is set from IsCanViewAmount for the key passed; nothing else in this
            // method reads it.
            canViewAmount = IsCanViewAmount("PUR_PurchaseOrderDetailRpt");

            // 行级列头 - 基本信息
            header.AddChild("FSALEORGNAME", new LocaleValue(ResManager.LoadKDString("门店", "016003000000222", SubSystemType.SCM), Context.UserLocale.LCID));
            header.AddChild("FSTOCKNAME", new LocaleValue(ResManager.LoadKDString("仓库", "016003000000223", SubSystemType.SCM), Context.UserLocale.LCID));
            header.AddChild("FMATERIALTYPENAME", new LocaleValue(ResManager.LoadKDString("物料类型", "016003000000044", SubSystemType.SCM), Context.UserLocale.LCID));
            header.AddChild("FMATERIALNUMBER", new LocaleValue(ResManager.LoadKDString("物料编码", "016053000000034", SubSystemType.SCM), Context.UserLocale.LCID));
            header.AddChild("FMATERIALNAME", new LocaleValue(ResManager.LoadKDString("物料名称", "016053000000035", SubSystemType.SCM), Context.UserLocale.LCID));
            header.AddChild("FMATERIALMODEL", new LocaleValue(ResManager.LoadKDString("规格型号", "016003000000046", SubSystemType.SCM), Context.UserLocale.LCID));
            header.AddChild("FBASEUNITNAME", new LocaleValue(ResManager.LoadKDString("配送单位(基本)", "016003000000224", SubSystemType.SCM), Context.UserLocale.LCID));
            header.AddChild("FSTOREUNITNAME", new LocaleValue(ResManager.LoadKDString("配送单位(库存)", "016003000000225", SubSystemType.SCM), Context.UserLocale.LCID));
            header.AddChild("FAUXUNITNAME", new LocaleValue(ResManager.LoadKDString("配送单位(辅助)", "016003000000226", SubSystemType.SCM), Context.UserLocale.LCID));

            // 金额相关列头
            ListHeader distributionOutHeader = header.AddChild();
            distributionOutHeader.Caption = new LocaleValue(ResManager.LoadKDString("配送出库", "016003000000227", SubSystemType.SCM), this.Context.UserLocale.LCID);
            distributionOutHeader.AddChild("FBASICOUTQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            distributionOutHeader.AddChild("FSTOREOUTQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            distributionOutHeader.AddChild("FAUXOUTQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            distributionOutHeader.AddChild("FBASICOUTPRICE", new LocaleValue(ResManager.LoadKDString("单价(基本)", "016003000000209", SubSystemType.SCM), Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            distributionOutHeader.AddChild("FSTOREOUTPRICE", new LocaleValue(ResManager.LoadKDString("单价(库存)", "016003000000210", SubSystemType.SCM), Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            distributionOutHeader.AddChild("FAUXOUTPRICE", new LocaleValue(ResManager.LoadKDString("单价(辅助)", "016003000000211", SubSystemType.SCM), Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            distributionOutHeader.AddChild("FOUTAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);

            ListHeader distributionReturnHeader = header.AddChild();
            distributionReturnHeader.Caption = new LocaleValue(ResManager.LoadKDString("配送退库", "016003000000228", SubSystemType.SCM), this.Context.UserLocale.LCID);
            // The return band reuses the outstock band's captions and resource ids; only the
            // column keys differ.
            distributionReturnHeader.AddChild("FBASICINQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            distributionReturnHeader.AddChild("FSTOREINQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            distributionReturnHeader.AddChild("FAUXINQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            distributionReturnHeader.AddChild("FBASICINPRICE", new LocaleValue(ResManager.LoadKDString("单价(基本)", "016003000000209", SubSystemType.SCM), Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            distributionReturnHeader.AddChild("FSTOREINPRICE", new LocaleValue(ResManager.LoadKDString("单价(库存)", "016003000000210", SubSystemType.SCM), Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            distributionReturnHeader.AddChild("FAUXINPRICE", new LocaleValue(ResManager.LoadKDString("单价(辅助)", "016003000000211", SubSystemType.SCM), Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            distributionReturnHeader.AddChild("FINAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            return header;
        }
        /// <summary>
        /// 生成全量数据临时表
        /// </summary>
        protected void CreateFullDataTable()
        {
            // Gets a fresh temporary table name from IDBService and keeps it in tmpFullRptTbl;
            // GetRptDataSql, GetGroupbySql and SetRptData refer to the table only through this
            // field.
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            tmpFullRptTbl = dbService.CreateTemporaryTableName(Context);

            StringBuilder pInsertSql = new StringBuilder();
            // Holds one row per bill entry; FDATATYPE, declared as a decimal, marks the source as
            // 400 for outstock or 800 for return.
            pInsertSql.AppendLine(String.Format(" CREATE TABLE {0} ( ", tmpFullRptTbl));
            pInsertSql.AppendLine(" FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            pInsertSql.AppendLine(" FID INT NOT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FENTRYID INT NOT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FSALEORGID INT NOT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FSALEORGNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FMATERIALID INT NOT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FMATERIALNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FMATERIALMODEL NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FMATERIALTYPEID INT NOT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FMATERIALTYPENAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FSTOCKID INT NOT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FSTOCKNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FBASEUNITID INT NOT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FBASEUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FSTOREUNITID INT NOT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FSTOREUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FAUXUNITID INT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FAUXUNITNAME NVARCHAR(100) NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FBASICQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FSTOREQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FAUXQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FBASICPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FSTOREPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FAUXPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FAMOUNT DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FDATATYPE DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FPriceDecimal int  null default (0),--单价精度控制字段 ");
            pInsertSql.AppendLine(" FAmountDecimal int  null default (0),--金额精度控制字段 ");
            pInsertSql.AppendLine(" FQtyDecimal int  null default (0), --数量精度控制字段");
            pInsertSql.AppendLine(" FORDER  VARCHAR(10) not null default(''), --排序");
            pInsertSql.AppendLine(" FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            pInsertSql.AppendLine(" ) ");

            // 在新事务中创建临时表，避免影响父报表事务
            using (KDTransactionScope transactionScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, pInsertSql.ToString());
                transactionScope.Complete();
            }

            // 索引
            List<SqlObject> pParam = new List<SqlObject>();
            // Index on material and warehouse, named after the table so each instance's index name
            // is as distinct as its table name.
            string indexSql = String.Format("CREATE INDEX IX_{0} ON {1} (FMATERIALID,FSTOCKID);", tmpFullRptTbl, tmpFullRptTbl);
            pParam.Add(new SqlObject(indexSql, new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, pParam);
            pParam.Clear();
        }

        /// <summary>
        /// 生成临时表
        /// </summary>
        protected void CreateDataTable()
        {
            // tmpRptTbl holds the out and return sums before merging; its columns follow the
            // grouped table's, without FORDERBY, FORDER and the two _H columns.
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            tmpRptTbl = dbService.CreateTemporaryTableName(Context);

            StringBuilder pInsertSql = new StringBuilder();
            pInsertSql.AppendLine(String.Format(" CREATE TABLE {0} ( ", tmpRptTbl));
            pInsertSql.AppendLine(" FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            pInsertSql.AppendLine(" FSALEORGID INT NOT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FSALEORGNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FMATERIALID INT NOT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FMATERIALNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FMATERIALMODEL NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FMATERIALTYPEID INT NOT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FMATERIALTYPENAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FSTOCKID INT NOT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FSTOCKNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FBASEUNITID INT NOT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FBASEUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FSTOREUNITID INT NOT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FSTOREUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FAUXUNITID INT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FAUXUNITNAME NVARCHAR(100) NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FBASICOUTQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FSTOREOUTQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FAUXOUTQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FBASICOUTPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FSTOREOUTPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FAUXOUTPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FOUTAMOUNT DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FBASICINQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FSTOREINQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FAUXINQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FBASICINPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FSTOREINPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FAUXINPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FINAMOUNT DECIMAL(23,10) NULL DEFAULT(0), ");
            // FDATATYPE is NOT NULL here, unlike in tmpFullRptTbl; the aggregation in
            // GetRptDataSql writes 400 for every row.
            pInsertSql.AppendLine(" FDATATYPE DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FPriceDecimal int  null default (0),--单价精度控制字段 ");
            pInsertSql.AppendLine(" FAmountDecimal int  null default (0),--金额精度控制字段 ");
            pInsertSql.AppendLine(" FQtyDecimal int  null default (0), --数量精度控制字段");
            pInsertSql.AppendLine(" FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            pInsertSql.AppendLine(" ) ");

            // 在新事务中创建临时表，避免影响父报表事务
            using (KDTransactionScope transactionScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, pInsertSql.ToString());
                transactionScope.Complete();
            }

            // 索引
            List<SqlObject> pParam = new List<SqlObject>();
            // Same index shape as the line table, again named after its own table.
            string indexSql = String.Format("CREATE INDEX IX_{0} ON {1} (FMATERIALID,FSTOCKID);", tmpRptTbl, tmpRptTbl);
            pParam.Add(new SqlObject(indexSql, new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, pParam);
            pParam.Clear();
        }

        /// <summary>
        /// 生成临时表
        /// </summary>
        protected void CreateDataTableGb()
        {
            // tmpRptGbTbl is the last work table: GetGroupbySql writes one row per key here and
            // SetRptData copies it into the framework's table.
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            tmpRptGbTbl = dbService.CreateTemporaryTableName(Context);

            StringBuilder pInsertSql = new StringBuilder();
            pInsertSql.AppendLine(String.Format(" CREATE TABLE {0} ( ", tmpRptGbTbl));
            pInsertSql.AppendLine(" FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            pInsertSql.AppendLine(" FORDERBY VARCHAR(36) NOT NULL DEFAULT(''),");
            pInsertSql.AppendLine(" FSALEORGID INT NOT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FSALEORGNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FSALEORGNAME_H NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FMATERIALID INT NOT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FMATERIALNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FMATERIALMODEL NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FMATERIALTYPEID INT NOT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FMATERIALTYPENAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FMATERIALTYPENAME_H NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FSTOCKID INT NOT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FSTOCKNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FBASEUNITID INT NOT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FBASEUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FSTOREUNITID INT NOT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FSTOREUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FAUXUNITID INT NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FAUXUNITNAME NVARCHAR(100) NULL DEFAULT(''), ");
            pInsertSql.AppendLine(" FBASICOUTQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FSTOREOUTQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FAUXOUTQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FBASICOUTPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FSTOREOUTPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FAUXOUTPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FOUTAMOUNT DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FBASICINQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FSTOREINQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FAUXINQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FBASICINPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FSTOREINPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FAUXINPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FINAMOUNT DECIMAL(23,10) NULL DEFAULT(0), ");
            pInsertSql.AppendLine(" FPriceDecimal int  null default (0),--单价精度控制字段 ");
            pInsertSql.AppendLine(" FAmountDecimal int  null default (0),--金额精度控制字段 ");
            pInsertSql.AppendLine(" FQtyDecimal int  null default (0), --数量精度控制字段");
            pInsertSql.AppendLine(" FORDER  VARCHAR(10) not null default(''), --排序");
            pInsertSql.AppendLine(" FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            pInsertSql.AppendLine(" ) ");

            // 在新事务中创建临时表，避免影响父报表事务
            using (KDTransactionScope transactionScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, pInsertSql.ToString());
                transactionScope.Complete();
            }

            // 索引
            List<SqlObject> pParam = new List<SqlObject>();
            // Index on material and warehouse, named after this table.
            string indexSql = String.Format("CREATE INDEX IX_{0} ON {1} (FMATERIALID,FSTOCKID);", tmpRptGbTbl, tmpRptGbTbl);
            pParam.Add(new SqlObject(indexSql, new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, pParam);
        }


        //拼接过滤字符串
        private string getAdvancedWhere(IRptParams filter)
        {
            string sWhere = "";
            // Takes the framework filter string and renames its field names to the aliased columns
            // of the line query. String.Replace here is ordinal and case-sensitive and matches
            // substrings anywhere in the text.
            sWhere = filter.FilterParameter.FilterString.Trim();
            // Both date field names map to INS.FDATE, so a range given through them becomes two
            // comparisons on the bill date.
            sWhere = sWhere.Replace("FBeginDate", "INS.FDATE");
            sWhere = sWhere.Replace("FEndDate", "INS.FDATE");
            sWhere = sWhere.Replace("FSalOrgNumber", "Org.FNUMBER");
            sWhere = sWhere.Replace("FSalOrgName", "Org_L.FNAME");
            // FMATERIALTYPENO is replaced before FMATERIALTYPENAME; neither name contains the
            // other, so the order of these two does not change the result.
            sWhere = sWhere.Replace("FMATERIALTYPENO", "T22.FCATEGORYID");
            sWhere = sWhere.Replace("FMATERIALTYPENAME", "TMCL.FName");
            sWhere = sWhere.Replace("FMatNumber", "T20.FNUMBER");
            sWhere = sWhere.Replace("FMatName", "T21.FNAME");
            sWhere = sWhere.Replace("FMatModel", "T21.FSpecification");
            sWhere = sWhere.Replace("FDocumentStatus", "INS.FDocumentStatus");
            // Non-empty text gets an AND prefix because it follows the bill-type condition and
            // GetWhere's text; empty text adds nothing.
            if (sWhere != "")
            {
                sWhere = " AND " + sWhere;
            }
            return sWhere;
        }

        /// <summary>
        /// Returns the factor that, multiplied by a quantity in baseunit, gives the quantity in
        /// unit, as GetGroupbySql uses it. It tries a direct rate row first, then chains through
        /// the base units of both units' groups, and returns 0 when the chain cannot be completed.
        /// </summary>
        public decimal GetConvertTimes(Context ctx, long unit, long baseunit, long MaterialId)
        {
            decimal r = 0;
            // The rate table is keyed by master id, so the material id is first mapped to it; 0 is
            // passed as the fallback value.
            string strSql = string.Format(" SELECT FMASTERID FROM T_BD_MATERIAL WHERE FMATERIALID = {0} ", MaterialId);
            long nMastId = DBUtils.ExecuteScalar<long>(ctx, strSql, 0);
            // Direct rate from unit to baseunit, rounded to 10 places; master-specific and generic
            // rows with FMATERIALID 0 both qualify here.
            strSql = string.Format(" select ROUND(FConvertDenominator/FConvertNumerator,10) from T_BD_UNITCONVERTRATE \r\n                                 where FCurrentUnitid =  {0} and FDestUnitId = {1}\r\n                AND (FMATERIALID = 0 OR FMATERIALID = {2}) ", unit, baseunit, nMastId);
            DynamicObjectCollection dyColl = DBUtils.ExecuteDynamicObject(ctx, strSql);
            if (dyColl.Count > 0)
            {
                // Only the first returned row is used, converted through its string form.
                DynamicObject rptRow = dyColl[0];
                r = Convert.ToDecimal(rptRow[0].ToString());
            }
            else
            {
                //判断转换,两边是否转换标准单位
                decimal ra = 0;
                decimal rb = 0;
                // Finds the base unit, marked by FISBASEUNIT = 1, of each unit's group; 0 is
                // passed as the fallback value.
                strSql = string.Format(" SELECT FUNITID FROM T_BD_UNIT WHERE FUNITGROUPID IN (SELECT FUNITGROUPID FROM T_BD_UNIT WHERE FUNITID = {0}) AND FISBASEUNIT = 1  ", unit);
                string baseunitStandardSql = string.Format(" SELECT FUNITID FROM T_BD_UNIT WHERE FUNITGROUPID IN (SELECT FUNITGROUPID FROM T_BD_UNIT WHERE FUNITID = {0}) AND FISBASEUNIT = 1  ", baseunit);
                long unitStandard = DBUtils.ExecuteScalar<long>(ctx, strSql, 0);
                long baseunitStandard = DBUtils.ExecuteScalar<long>(ctx, baseunitStandardSql, 0);
                //先用A库存转换成A标准转换成B标准,最后转B库存
                string standardRateSql = string.Format(" select ROUND(FConvertDenominator/FConvertNumerator,10) from T_BD_UNITCONVERTRATE \r\n                where FCurrentUnitid =  {0} and FDestUnitId = {1}\r\n                AND (FMATERIALID = 0 OR FMATERIALID = {2}) \r\n                 UNION select ROUND(FConvertNumerator/FConvertDenominator,10) from T_BD_UNITCONVERTRATE                        \r\n                        where FCurrentUnitid =  {1} and FDestUnitId =  {0}             \r\n                 AND (FMATERIALID = 0 OR FMATERIALID = {2}) ", unitStandard, baseunitStandard, nMastId);
                r = unitStandard == baseunitStandard ? 1 : DBUtils.ExecuteScalar<decimal>(ctx, standardRateSql, 0);
                //A库存转A标准
                string unitRateSql = string.Format(" select ROUND(FConvertDenominator/FConvertNumerator,10) from T_BD_UNITCONVERTRATE \r\n                                 where FCurrentUnitid =  {0} and FDestUnitId = {1}\r\n                AND (FMATERIALID = 0 OR FMATERIALID = {2}) ", unit, unitStandard, nMastId);
                // Rate from unit to its own group base unit, 1 without a query when unit already
                // is that base unit.
                ra = unit == unitStandard ? 1 : DBUtils.ExecuteScalar<decimal>(ctx, unitRateSql, 0);
                //B标转b库存
                string baseunitRateSql = string.Format(" select ROUND(FConvertDenominator/FConvertNumerator,10) from T_BD_UNITCONVERTRATE \r\n                                 where FCurrentUnitid =  {0} and FDestUnitId = {1}\r\n                AND (FMATERIALID = 0 OR FMATERIALID = {2}) ", baseunit, baseunitStandard, nMastId);
                // Rate from baseunit to its group base unit, used below as the divisor of the
                // chain.
                rb = baseunit == baseunitStandard ? 1 : DBUtils.ExecuteScalar<decimal>(ctx, baseunitRateSql, 0);
                // Combines the three legs as r times ra over rb, with rb of 0 giving 0 instead of
                // a division. Example: ra 12, r 1, rb 1 give 12; ra 12, r 1, rb 4 give 3.
                r = rb == 0 ? 0 : r * ra / rb;
            }
            return r;
        }
        #endregion
    }
}
