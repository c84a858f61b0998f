/*
 * Builds a simple report that lists, for each material, stock in central, branch and special
 * warehouses, goods in transit on transfers, and sales over the last 1, 7 and 30 days, each in
 * base quantity and in secondary quantity (the F-prefixed columns). BuilderReportSqlAndTempTable
 * drives one run in a fixed order. It drops the previous work table, creates a new one named in
 * tmpRptTbl and fills it through QueryDataAndSetDt. It then converts units, computes ratios and
 * copies the result into the table the report framework supplies. QueryDataAndSetDt loads the
 * eight per-material dictionaries, keyed by material number or number plus "F", and builds each
 * row from them. CloseReportInstance drops the work table again.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.ServiceHelper;
using System.Data;
using Kingdee.BOS.App;
using System.Text;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.SqlBuilder;


namespace IxbeNo.DE.App.CentralDistribution.Report
{
    /// <summary>
    /// Report service whose state is the work table name and eight dictionaries, all rebuilt on
    /// every query run. The dictionaries are read only while rows are being built.
    /// </summary>
    [Description("全国库存汇总报表服务插件")]
    public class NationalStochSumRpt : SysReportBaseService
    {
        /// <summary>
        /// Name of the work temp table. CreateRptTbl sets it. UnitConversionData, UpdateZhanbi and
        /// the final copy read it. DropTmpTbl resets it to empty, and empty means no table needs
        /// dropping.
        /// </summary>
        private string tmpRptTbl = string.Empty;
        /// <summary>
        /// Every dictionary maps a material number to its base quantity, and that number plus "F"
        /// to its secondary quantity. commonExcutSql fills them and the row loop reads them, taking
        /// 0 for a missing key.
        /// </summary>
        private Dictionary<string, decimal> TotalStockQtydic;
        private Dictionary<string, decimal> TotalTransitQtydic;
        private Dictionary<string, decimal> BranchStockQtydic;
        private Dictionary<string, decimal> BranchTransitQtydic;
        private Dictionary<string, decimal> SpecialStockQtydic;
        /// <summary>
        /// Sales dictionaries for yesterday, the last 7 days and the last 30 days. Each holds sales
        /// out minus sales returns, limited to the branch warehouses chosen in the filter.
        /// </summary>
        private Dictionary<string, decimal> yesterdayBtranchSalesdic;
        private Dictionary<string, decimal> lastWeekBtranchSalesdic;
        private Dictionary<string, decimal> lastMonthBtranchSalesdic;

        /// <summary>
        /// Sets the report as a simple report, turns off designer columns and turns on group
        /// summary. Column keys then come from BuildRptHeader, and the summed columns come from
        /// GetSummaryColumnInfo.
        /// </summary>
        public override void Initialize()
        {
            //设置报表名称
            this.ReportProperty.ReportType = ReportType.REPORT_SIMPLE;
            // The report name is tagged with the current user's locale id, as every caption in
            // this class is.
            this.ReportProperty.ReportName = new LocaleValue("全国库存汇总报表", base.Context.UserLocale.LCID);
            this.ReportProperty.IsUIDesignerColumns = false;
            this.ReportProperty.IsGroupSummary = true;
            base.Initialize();
        }

        /// <summary>
        /// Titles come from BuildRptTitle, which reads the same custom filter that
        /// QueryDataAndSetDt uses.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return BuildRptTitle(filter);
        }

        /// <summary>
        /// Column captions come from BuildRptHeader; its keys must match the work table's column
        /// names.
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return BuildRptHeader(filter);
        }

        /// <summary>
        /// Main entry for one query. The steps must run in this order: the old table is dropped, a
        /// new one is created and filled, base quantities are converted in SQL, ratios are computed
        /// from the converted rows, and the rows are copied into tableName. Skipping the drop would
        /// leak the previous run's table, because CreateRptTbl always makes a new name.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            using (new SessionScope())
            {
                try
                {
                    string sortGroup = "";
                    // The user's sort string is spliced into ORDER BY, so it is used only when
                    // IsSortString accepts it. For example, "FMATERIALNUMBER desc" is kept, while
                    // "FSumQty+1" falls back to Fgroupby.
                    if (filter.FilterParameter.SortString.Length>0 && IsSortString(filter.FilterParameter.SortString))
                    {
                        sortGroup = filter.FilterParameter.SortString;
                    }
                    else
                    {
                        sortGroup = "Fgroupby";
                    }
                    // KSQL_SEQ is the row-number expression the final copy puts first. With the
                    // default it reads "ROW_NUMBER() OVER(ORDER BY Fgroupby ) FIDENTITYID", so
                    // rows are numbered by group name.
                    KSQL_SEQ = String.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sortGroup);   //排序行号
                    //先清空
                    DropTmpTbl();
                    //新建临时表
                    CreateRptTbl();
                    //创建datatable
                     DataTable dt = CreateDt(tmpRptTbl);
                    //查询数据并且插入到临时表
                    QueryDataAndSetDt(filter,dt);
                    //单位换算
                    UnitConversionData();
                    //更新占比数据
                    UpdateZhanbi();
                    
                    // SELECT INTO creates tableName with FIDENTITYID followed by every work-table
                    // column, FGUID included. The work table stays in place until DropTmpTbl runs.
                    string sql = $@"/*dialect*/select {KSQL_SEQ},a.* into {tableName}
                                        from (select * from {tmpRptTbl}) a
                                        ";
                    DBUtils.Execute(Context, sql);
                    
                    // The base implementation runs only after tableName exists and holds the rows.
                    base.BuilderReportSqlAndTempTable(filter, tableName);
                }
                catch (Exception ex)
                {
                    // Any failure is rethrown as a plain Exception that carries only the message
                    // text, so the original exception type and stack trace are not passed on.
                    throw new Exception(ex.Message);
                }
            }

        }

        /// <summary>
        /// The work table outlives BuilderReportSqlAndTempTable, so it is dropped here when the
        /// report instance closes, as well as at the start of the next build.
        /// </summary>
        public override void CloseReportInstance()
        {
            //重新计量改方法在每次查询报表结束后调用，故应在此处删除临时表数据
            DropTmpTbl();
            base.CloseReportInstance();
        }

        /// <summary>
        /// 构建报表标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            // Columns appear in the order they are added. Each quantity shows in base units and,
            // under the F-prefixed key, in secondary units. The three text columns before the
            // quantities carry no storage type.
            ReportHeader header = new ReportHeader();
            header.AddChild("Fgroupby", new LocaleValue("物料分组", base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALNUMBER", new LocaleValue("商品编码", base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALNAME", new LocaleValue("商品名称", base.Context.UserLocale.LCID));
            header.AddChild("FSTOCKUNIT", new LocaleValue("库存单位", base.Context.UserLocale.LCID));
            header.AddChild("FFSTOCKUNIT", new LocaleValue("辅助单位", base.Context.UserLocale.LCID));
            header.AddChild("FTotalStockQty", new LocaleValue("总仓库存(数量)", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FFTotalStockQty", new LocaleValue("总仓库存(箱)", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FTotalTransitQty", new LocaleValue("总仓在途库存", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FFTotalTransitQty", new LocaleValue("总仓在途库存(箱)", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FBranchStockQty", new LocaleValue("分仓库存(数量)", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FFBranchStockQty", new LocaleValue("分仓库存(箱)", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FBranchTransitQty", new LocaleValue("分仓在途库存", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FFBranchTransitQty", new LocaleValue("分仓在途库存(箱)", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FSubQty", new LocaleValue("小计", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FFSubQty", new LocaleValue("小计(箱)", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FSpecialStockQty", new LocaleValue("特殊仓库库存(数量)", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FFSpecialStockQty", new LocaleValue("特殊仓库库存(箱)", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FSumQty", new LocaleValue("合计", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FFSumQty", new LocaleValue("合计(箱)", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FStockRatio", new LocaleValue("库存占比", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FYesterdzySumQty", new LocaleValue("昨日累计销量", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FFYesterdzySumQty", new LocaleValue("昨日累计销量(箱)", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FWeekSumQty", new LocaleValue("近7天累计销量", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FFWeekSumQty", new LocaleValue("近7天累计销量(箱)", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FMonthSumQty", new LocaleValue("近30天累计销量", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FFMonthSumQty", new LocaleValue("近30天累计销量(箱)", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FSaleRatio", new LocaleValue("销售占比", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FAverageDailyQty", new LocaleValue("平均日均销量", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FFAverageDailyQty", new LocaleValue("平均日均销量(箱)", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FSxpectSaleMonthQty", new LocaleValue("预计可销售（月）", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FMonthDemandQty", new LocaleValue("近30天需求", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FFMonthDemandQty", new LocaleValue("近30天需求(箱)", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FDemandQty", new LocaleValue("需求缺口", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FFDemandQty", new LocaleValue("需求缺口(箱)", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            return header;
        }
        /// <summary>
        /// 自定义明细列合计
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Adds a SUM for every quantity column in both units. FStockRatio, FSaleRatio and
            // FSxpectSaleMonthQty are left out, so ratio and months-of-cover columns get no summed
            // value.
            List<SummaryField> lstSummary = base.GetSummaryColumnInfo(filter);
            lstSummary.Add((new SummaryField("FTotalStockQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FTotalTransitQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FBranchStockQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FBranchTransitQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FSpecialStockQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FSubQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FSumQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FYesterdzySumQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FWeekSumQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FMonthSumQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FAverageDailyQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FMonthDemandQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FDemandQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FFTotalStockQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FFTotalTransitQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FFBranchStockQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FFBranchTransitQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FFSpecialStockQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FFSubQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FFSumQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FFYesterdzySumQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FFWeekSumQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FFMonthSumQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FFAverageDailyQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FFMonthDemandQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            lstSummary.Add((new SummaryField("FFDemandQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)));
            return lstSummary;
        }

        /// <summary>
        /// Converts every non-F quantity from base units into each material's stock unit by
        /// multiplying by a per-material factor, times. All F columns are only rounded. Because
        /// subtotal, total, average, demand and gap are linear in the base quantities, scaling them
        /// after they are computed gives the same result, apart from rounding, as scaling their
        /// inputs. Quantity columns round to the stock unit's FPRECISION, and the average and
        /// demand columns round to 3 places. A material that matches no conversion rate row is not
        /// joined and keeps its base-unit values.
        /// </summary>
        private void UnitConversionData() {
            string ConversionSql = $@"/*dialect*/ UPDATE  zb SET 
                                         FTotalStockQty= ROUND(FTotalStockQty * times, FPRECISION)
                                        ,FFTotalStockQty=ROUND(FFTotalStockQty, FPRECISION)
                                        ,FTotalTransitQty = ROUND(FTotalTransitQty * times, FPRECISION) 
                                        ,FFTotalTransitQty = ROUND(FFTotalTransitQty, FPRECISION) 
                                        ,FBranchStockQty=ROUND(FBranchStockQty * times, FPRECISION) 
                                        ,FFBranchStockQty=ROUND(FFBranchStockQty, FPRECISION) 
                                        ,FBranchTransitQty=ROUND(FBranchTransitQty * times, FPRECISION)
                                        ,FFBranchTransitQty=ROUND(FFBranchTransitQty, FPRECISION)
                                        ,FSpecialStockQty=ROUND(FSpecialStockQty * times, FPRECISION)
                                        ,FFSpecialStockQty=ROUND(FFSpecialStockQty, FPRECISION)
                                        ,FSubQty=ROUND(FSubQty * times, FPRECISION)
                                        ,FFSubQty=ROUND(FFSubQty, FPRECISION)
                                        ,FSumQty=ROUND(FSumQty * times, FPRECISION)
                                        ,FFSumQty=ROUND(FFSumQty, FPRECISION)
                                        ,FYesterdzySumQty=ROUND(FYesterdzySumQty * times, FPRECISION)
                                        ,FFYesterdzySumQty=ROUND(FfYesterdzySumQty, FPRECISION)
                                        ,FWeekSumQty=ROUND(FWeekSumQty * times, FPRECISION)
                                        ,FFWeekSumQty=ROUND(FFWeekSumQty, FPRECISION)
                                        ,FMonthSumQty=ROUND(FMonthSumQty * times, FPRECISION)
                                        ,FFMonthSumQty=ROUND(FFMonthSumQty, FPRECISION)
                                        ,FAverageDailyQty=ROUND(FAverageDailyQty * times, 3)
                                        ,FFAverageDailyQty=ROUND(FFAverageDailyQty, 3)
                                        ,FSxpectSaleMonthQty=ROUND(FSxpectSaleMonthQty, 3)
                                        ,FMonthDemandQty=ROUND(FMonthDemandQty * times, 3)
                                        ,FFMonthDemandQty=ROUND(FFMonthDemandQty, 3)
                                        ,FDemandQty=ROUND(FDemandQty * times, 3)
                                        ,FFDemandQty=ROUND(FfDemandQty, 3)
                                        FROM {tmpRptTbl} zb 
                                        INNER JOIN  (
                                        select 
                                        sst.FMATERIALNUMBER,cast(TBU.FConvertNumerator * TBU2.FConvertDenominator  as float) / (  TBU2.FConvertNumerator *  TBU.FConvertDenominator) times
                                        ,TU.FPRECISION
                                        from {tmpRptTbl}  sst
                                        INNER JOIN T_BD_MATERIAL M ON sst.FMATERIALNUMBER=M.FNUMBER AND M.FMATERIALID=M.FMASTERID
                                        INNER JOIN T_BD_MATERIALBASE MB ON MB.FMATERIALID = M.FMATERIALID
                                        LEFT JOIN t_BD_MaterialStock TMS ON TMS.FMATERIALID = M.FMATERIALID
                                        LEFT JOIN t_BD_Unit TU ON TU.FUNITID=TMS.FSTOREUNITID
                                        LEFT JOIN t_BD_Unit_L T27 ON TMS.FSTOREUNITID=T27.FUNITID AND T27.FLOCALEID = 2052
                                        INNER JOIN T_BD_UNIT e ON e.FUNITGROUPID IN (SELECT FUNITGROUPID FROM T_BD_UNIT WHERE FUNITID = TMS.FSTOREUNITID) AND e.FISBASEUNIT = 1
                                        INNER JOIN T_BD_UNITCONVERTRATE TBU ON e.FUNITID = TBU.FDestUnitId AND MB.FBASEUNITID = TBU.FCurrentUnitid AND (TBU.FMATERIALID = 0 OR TBU.FMATERIALID = M.FMASTERID)
                                        INNER JOIN T_BD_UNITCONVERTRATE TBU2 ON e.FUNITID  = TBU2.FDestUnitId AND TMS.FSTOREUNITID = TBU2.FCurrentUnitid AND (TBU2.FMATERIALID = 0 OR TBU2.FMATERIALID = M.FMASTERID)
                                        
                                        UNION
                                        select
                                        sst.FMATERIALNUMBER,cast(TBU.FConvertDenominator * TBU2.FConvertDenominator as float)/(TBU2.FConvertNumerator* TBU.FConvertNumerator) times
                                        ,TU.FPRECISION
                                        from {tmpRptTbl} sst
                                        INNER JOIN T_BD_MATERIAL M ON sst.FMATERIALNUMBER=M.FNUMBER AND M.FMATERIALID=M.FMASTERID
                                        INNER JOIN T_BD_MATERIALBASE MB ON MB.FMATERIALID = M.FMATERIALID
                                        LEFT JOIN t_BD_MaterialStock TMS ON TMS.FMATERIALID = M.FMATERIALID
                                        LEFT JOIN t_BD_Unit TU ON TU.FUNITID=TMS.FSTOREUNITID
                                        LEFT JOIN t_BD_Unit_L T27 ON TMS.FSTOREUNITID=T27.FUNITID AND T27.FLOCALEID = 2052
                                        INNER JOIN T_BD_UNIT e ON e.FUNITGROUPID IN (SELECT FUNITGROUPID FROM T_BD_UNIT WHERE FUNITID = TMS.FSTOREUNITID) AND e.FISBASEUNIT = 1
                                        INNER JOIN T_BD_UNITCONVERTRATE TBU ON MB.FBASEUNITID = TBU.FDestUnitId AND e.FUNITID = TBU.FCurrentUnitid AND (TBU.FMATERIALID = 0 OR TBU.FMATERIALID = M.FMASTERID) 
                                        INNER JOIN T_BD_UNITCONVERTRATE TBU2 ON e.FUNITID  = TBU2.FDestUnitId AND TMS.FSTOREUNITID = TBU2.FCurrentUnitid AND (TBU2.FMATERIALID = 0 OR TBU2.FMATERIALID = M.FMASTERID)
                                        
                                        ) mt ON  mt.FMATERIALNUMBER=zb.FMATERIALNUMBER";
            // The inner query joins each material to its stock unit and to the base unit
            // (FISBASEUNIT = 1) of that unit's group. It then takes two conversion rate rows, one
            // from the material's base unit and one from the stock unit, and uses either a
            // material-specific row or a general one (FMATERIALID = 0). The first UNION branch
            // uses the base-unit rate in one direction and the second branch in the reverse
            // direction. For example, in the first branch with TBU numerator 1 and denominator 1,
            // and TBU2 numerator 12 and denominator 1, times = 1*1/(12*1) = 1/12, so 24 becomes
            // 2.00. UNION drops duplicate rows.
            DBUtils.Execute(Context, ConversionSql);
        }

        /// <summary>
        /// 更新占比数据
        /// </summary>
        private void UpdateZhanbi() {
            //更新库存占比
            string updateStockRatioSql = $@"/*dialect*/  UPDATE t1 SET t1.FStockRatio= (CASE t2.fqty WHEN 0 THEN 0 ELSE t1.FFSubQty/t2.fqty END)
       FROM {tmpRptTbl} t1 
       INNER JOIN (SELECT Fgroupby,ISNULL(SUM(FFSumQty),0) AS fqty FROM {tmpRptTbl} GROUP BY Fgroupby) t2 ON t1.Fgroupby=t2.Fgroupby";
            // For example, a group whose rows have FFSumQty 30 and 70 gives fqty 100, so a row
            // with FFSubQty 20 gets 0.20. The numerator excludes the special warehouse and the
            // denominator includes it. A zero group total gives 0 instead of dividing. The column
            // keeps two decimals.
            DBUtils.Execute(Context, updateStockRatioSql);

            //更新销售占比
            string querSumMonthSaleSql = $@"SELECT ISNULL(SUM(FFMonthSumQty),0) FROM {tmpRptTbl}";
            decimal sumMonthSale = DBUtils.ExecuteScalar<decimal>(Context,querSumMonthSaleSql,0);
            // When no sales exist in the 30-day window, FSaleRatio keeps the 0 written during row
            // building. This also avoids dividing by zero.
            if (sumMonthSale == 0)
            {
                return;
            }

            // The total is spliced in as a literal. For example, a row with 15 out of a total of
            // 60 gets 0.25.
            string updateSaleRatioSql = $@"/*dialect*/  UPDATE t1 SET t1.FSaleRatio=  t1.FFMonthSumQty/{sumMonthSale} 
       FROM {tmpRptTbl} t1 ";
            DBUtils.Execute(Context, updateSaleRatioSql);
        }

        /// <summary>
        /// 查询数据，然后插入到datatable
        /// </summary>
        /// <param name="filter"></param>
        private void QueryDataAndSetDt(IRptParams filter,DataTable dt) {
            //信息过滤
            DynamicObject customfilter = filter.FilterParameter.CustomFilter;
            // Each selected organisation contributes its FOrgid_id. The HashSet drops repeated
            // ids, and the values are integers before they reach the SQL text.
            DynamicObjectCollection custom = customfilter["FOrgid"] as DynamicObjectCollection;
            HashSet<int> orgids = new HashSet<int>();
            foreach (DynamicObject d in custom)
            {
                orgids.Add(Convert.ToInt32(d["FOrgid_id"]));
            }

            // This organisation condition goes into the inventory, stock and sales queries. The
            // transit query template never receives it, so transit quantities are not limited by
            // organisation.
            string OrgfilterStr = $" AND TI.FSTOCKORGID IN ({string.Join(",", orgids)}) ";
            //分组层级
            int GroupCj = Convert.ToInt32(customfilter["FGroupCj"]);
            string FMatrialGroup = customfilter["FMatrialGroup"] == null ? "" : customfilter["FMatrialGroup"].ToString();
            string item = "";
            if (string.IsNullOrEmpty(FMatrialGroup))
            {
                item = $@" INNER join T_BD_MATERIALGROUP tMgro on M.FMATERIALGROUP = tMgro.FID   and len(tMgro.FFULLPARENTID) - len(replace(tMgro.FFULLPARENTID,'.','')) >= {GroupCj - 1}
                                        left join T_BD_MATERIALGROUP_L tMgro_L on tMgro.FID = tMgro_L.FID  and tMgro_L.FLOCALEID=2052 ";
            }
            else
            {
                //根据物料分组查询其自身及所有子分组
                var parentMaterialSql = $@"/*dialect*/  
                                                    with t as
                                                    (
                                                    select b.* from T_BD_MATERIALGROUP b where b.FID in ({SafeIdList(FMatrialGroup)})
                                                    union all
	                                                select a.* from T_BD_MATERIALGROUP a join t b on a.FPARENTID = b.FID
	                                                )
	                                                select fid from t";
                var parentTables = DBUtils.ExecuteDynamicObject(this.Context, parentMaterialSql);
                string parentMaterialdata = string.Join(",", parentTables.Select(k => k["fid"]));
                item = $@" INNER join T_BD_MATERIALGROUP tMgro on M.FMATERIALGROUP = tMgro.FID   and tMgro.FID in ({parentMaterialdata})
                                        left join T_BD_MATERIALGROUP_L tMgro_L on tMgro.FID = tMgro_L.FID  and tMgro_L.FLOCALEID=2052 ";
            }
                        
            
            //商品过滤
            string aItems = "";
            string totalStockItems = "";
            string branchStockItems = "";

            DynamicObjectCollection materialList = customfilter["MaterialId"] as DynamicObjectCollection;
            if (materialList != null && materialList.Count > 0)
            {

                // Material numbers become a quoted IN list with single quotes doubled. For
                // example, the numbers A1 and B'2 give IN ('A1','B''2').
                aItems = aItems + $" AND  M.FNUMBER IN ('{string.Join(@"','", materialList.Select(s => EscapeSql((s["MaterialId"] as DynamicObject)["NUMBER"])).ToList())}') ";
            }


            //总仓过滤
            DynamicObjectCollection totalList = customfilter["StockId"] as DynamicObjectCollection;
            if (totalList != null && totalList.Count > 0)
            {
                // The central warehouse list is built the same way and is applied to ts, the
                // warehouse joined in each stock and transit query.
                totalStockItems = totalStockItems + $" AND  ts.FNUMBER IN ('{string.Join(@"','", totalList.Select(s => EscapeSql((s["StockId"] as DynamicObject)["NUMBER"])).ToList())}') ";
            }

            //分仓过滤
            DynamicObjectCollection branchList = customfilter["StockIds"] as DynamicObjectCollection;
            if (branchList != null && branchList.Count > 0)
            {
                // The "StockIds" filter selects the branch warehouses. It feeds the branch stock
                // and branch transit queries (through branchOwnItems below), and every sales query
                // too, so sales are counted only for the branch warehouses chosen.
                branchStockItems = branchStockItems + $" AND  ts.FNUMBER IN ('{string.Join(@"','", branchList.Select(s => EscapeSql((s["StockIds"] as DynamicObject)["NUMBER"])).ToList())}') ";
            }

            //特殊仓库过滤
            string specialItem = "";
            // SpecialStockId_id equal to "0" means no special warehouse was picked. In that case
            // specialItem stays empty and no special stock query runs.
            if (customfilter["SpecialStockId_id"].ToString() != "0")
            {
                specialItem = $" AND ts.FNUMBER = '{EscapeSql(((DynamicObject)customfilter["SpecialStockId"])["Number"])}' ";
            }
            // A side with no warehouses chosen takes those that the other side and the special
            // warehouse leave, so no stock or transit is counted twice; with neither side chosen,
            // central takes them all and branch none.
            string leftOutSpecial = specialItem.Length > 0 ? $" AND NOT (1 = 1 {specialItem}) " : "";
            // The branch side resolves in three cases. If branches were chosen, it uses that list.
            // Else, if central warehouses were chosen, it takes every warehouse outside them and
            // outside the special warehouse. Else it becomes AND 1 = 0, which matches nothing and
            // leaves branch stock and branch transit empty.
            string branchOwnItems = branchStockItems.Length > 0 ? branchStockItems
                : totalStockItems.Length > 0 ? $" AND NOT (1 = 1 {totalStockItems}) {leftOutSpecial}" : " AND 1 = 0 ";
            // The central side, if not chosen, takes everything outside the chosen branches and
            // the special warehouse. If no branches were chosen either, it is just "not special",
            // or no condition at all when there is also no special warehouse.
            if (totalStockItems.Length == 0)
            {
                totalStockItems = (branchStockItems.Length > 0 ? $" AND NOT (1 = 1 {branchStockItems}) " : "") + leftOutSpecial;
            }
            

            //sql
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            // These four temp names are only SELECT INTO targets inside the transit and sales
            // batches, and each batch drops its own two tables at the end. aTempTable serves as
            // the sales-return table.
            string aTempTable = dbService.CreateTemporaryTableName(base.Context);
            string transferInTempTable = dbService.CreateTemporaryTableName(base.Context);
            string transferOutTempTable = dbService.CreateTemporaryTableName(base.Context);
            string salesOutTempTable = dbService.CreateTemporaryTableName(base.Context);
            try
            {
                // The SQL templates are interpolated strings in which {{n}} became a literal {n},
                // so string.Format fills them here: {0} organisation, {1} material list, {2} group
                // join. Any literal brace added to these templates has to be doubled twice.
                string bbSql = string.Format(GetBbSql(), OrgfilterStr, aItems, item);
                string commonSql = GetCommonSql();
                // The stock template takes {0} organisation, {1} material list, {2} warehouse
                // condition and {3} group join. The same template serves central, branch and
                // special stock; only the warehouse condition changes.
                string totalStockSql = string.Format(commonSql, OrgfilterStr, aItems, totalStockItems, item);
                string branchStockSql = string.Format(commonSql, OrgfilterStr, aItems, branchOwnItems, item);

                string specialSqlQuery = "";
                if (!string.IsNullOrEmpty(specialItem))
                {
                    specialSqlQuery = string.Format(commonSql, OrgfilterStr, aItems, specialItem, item);
                }

                // The transit template is built by concatenation, not interpolation, so its
                // placeholders are single braces: {0} material list and {1} warehouse condition on
                // the destination warehouse.
                string TransitSql = GetCommonTransitSql(transferInTempTable, transferOutTempTable);
                string totalTransitSql = string.Format(TransitSql, aItems, totalStockItems);
                string branchTransitSql = string.Format(TransitSql, aItems, branchOwnItems);

                // Every sales window ends yesterday in the user's time. On day 31 of a month,
                // yesterday is day 30, the 7-day window is days 24 to 30 and the 30-day window is
                // days 1 to 30, all inclusive through BETWEEN.
                DateTime nowDate = TimeServiceHelper.GetUserDateTime(Context);
                string BtranchSalesSql = GetBtranchSalesSql(salesOutTempTable, aTempTable);
                string FDateItem = $" AND TI.FDATE BETWEEN '{nowDate.AddDays(-1).ToString("yyyy-MM-dd")}' AND '{nowDate.AddDays(-1).ToString("yyyy-MM-dd")}' ";
                // Sales take {2} from branchStockItems, not branchOwnItems. When no branch
                // warehouse was chosen, the sales queries therefore carry no warehouse condition
                // at all.
                string yesterdaySalesSql = string.Format(BtranchSalesSql, OrgfilterStr, aItems, branchStockItems, FDateItem);
                FDateItem = $" AND TI.FDATE BETWEEN '{nowDate.AddDays(-7).ToString("yyyy-MM-dd")}' AND '{nowDate.AddDays(-1).ToString("yyyy-MM-dd")}' ";
                string weekSalesSql = string.Format(BtranchSalesSql, OrgfilterStr, aItems, branchStockItems, FDateItem);
                FDateItem = $" AND TI.FDATE BETWEEN '{nowDate.AddDays(-30).ToString("yyyy-MM-dd")}' AND '{nowDate.AddDays(-1).ToString("yyyy-MM-dd")}' ";
                string monthSalesSql = string.Format(BtranchSalesSql, OrgfilterStr, aItems, branchStockItems, FDateItem);

                //总仓库存
                TotalStockQtydic = new Dictionary<string, decimal>();
                //获取分仓库存
                BranchStockQtydic = new Dictionary<string, decimal>();
                //特殊仓库库存
                SpecialStockQtydic = new Dictionary<string, decimal>();
                //前七天销售
                lastWeekBtranchSalesdic = new Dictionary<string, decimal>();
                //总仓在途库存
                TotalTransitQtydic = new Dictionary<string, decimal>();
                //分仓在途库存
                BranchTransitQtydic = new Dictionary<string, decimal>();
                //昨日销售
                yesterdayBtranchSalesdic = new Dictionary<string, decimal>();
                //近30天销售
                lastMonthBtranchSalesdic = new Dictionary<string, decimal>();

                // This list decides which rows exist: one per material, name, group and unit-name
                // combination that has non-zero inventory in the chosen organisations and groups.
                // It has no warehouse condition, so a material can appear with all quantities
                // zero. Materials that have only sales or transit do not appear.
                DynamicObjectCollection aBaseBill = DBUtils.ExecuteDynamicObject(Context, bbSql);
                commonExcutSql(totalStockSql, TotalStockQtydic);
                commonExcutSql(branchStockSql, BranchStockQtydic);
                if (!string.IsNullOrEmpty(specialSqlQuery))
                {
                    commonExcutSql(specialSqlQuery, SpecialStockQtydic);
                }
                commonExcutSql(totalTransitSql, TotalTransitQtydic);
                commonExcutSql(branchTransitSql, BranchTransitQtydic);
                commonExcutSql(yesterdaySalesSql, yesterdayBtranchSalesdic);
                commonExcutSql(weekSalesSql, lastWeekBtranchSalesdic);
                commonExcutSql(monthSalesSql, lastMonthBtranchSalesdic);

                foreach (var materialRow in aBaseBill)
                {
                    DataRow tbRow = dt.NewRow();
                    //物料编码
                    var itemNumber = ((string)materialRow["FNUMBER"]).ToString();
                    //获取辅助单位的key
                    var itemNumberF = ((string)materialRow["FNUMBER"]).ToString() + "F";

                    //分组
                    tbRow["Fgroupby"] = ((string)materialRow["groLNAME"]).ToString();
                    //物料编码
                    tbRow["FMATERIALNUMBER"] = itemNumber;
                    //物料名称
                    tbRow["FMATERIALNAME"] = ((string)materialRow["MNAME"]).ToString();
                    //库存单位
                    tbRow["FSTOCKUNIT"] = (string)materialRow["KCNAME"] == null ? "" : ((string)materialRow["KCNAME"]).ToString(); ;
                    //辅助单位
                    tbRow["FFSTOCKUNIT"] = (string)materialRow["FKCNAME"] == null ? "" : ((string)materialRow["FKCNAME"]).ToString(); ;
                    //总仓库存
                    tbRow["FTotalStockQty"] =!TotalStockQtydic.ContainsKey(itemNumber) ? 0: TotalStockQtydic[itemNumber];
                    //总仓库存（辅助单位）
                    tbRow["FFTotalStockQty"] = !TotalStockQtydic.ContainsKey(itemNumberF) ? 0 : TotalStockQtydic[itemNumberF];
                    //总仓在途库存
                    tbRow["FTotalTransitQty"] =!TotalTransitQtydic.ContainsKey(itemNumber) ? 0: TotalTransitQtydic[itemNumber];
                    //总仓在途（辅助单位）
                    tbRow["FFTotalTransitQty"] = !TotalTransitQtydic.ContainsKey(itemNumberF) ? 0 : TotalTransitQtydic[itemNumberF];
                    //分仓库存
                    tbRow["FBranchStockQty"] =!BranchStockQtydic.ContainsKey(itemNumber) ? 0: BranchStockQtydic[itemNumber];
                    //分仓库存（辅助单位）
                    tbRow["FFBranchStockQty"] = !BranchStockQtydic.ContainsKey(itemNumberF) ? 0 : BranchStockQtydic[itemNumberF];
                    //分仓在途库存
                    tbRow["FBranchTransitQty"] = !BranchTransitQtydic.ContainsKey(itemNumber) ? 0 : BranchTransitQtydic[itemNumber];
                    //分仓在途库存（辅助单位）
                    tbRow["FFBranchTransitQty"] = !BranchTransitQtydic.ContainsKey(itemNumberF) ? 0 : BranchTransitQtydic[itemNumberF];
                    //特殊仓库库存
                    tbRow["FSpecialStockQty"] = !SpecialStockQtydic.ContainsKey(itemNumber) ? 0 : SpecialStockQtydic[itemNumber];
                    //特殊仓库库存（辅助单位）
                    tbRow["FFSpecialStockQty"] = !SpecialStockQtydic.ContainsKey(itemNumberF) ? 0 : SpecialStockQtydic[itemNumberF];
                    //小计
                    tbRow["FSubQty"] = Convert.ToDecimal(tbRow["FTotalStockQty"]) + Convert.ToDecimal(tbRow["FTotalTransitQty"]) + Convert.ToDecimal(tbRow["FBranchStockQty"]) + Convert.ToDecimal(tbRow["FBranchTransitQty"]);
                    //小计（辅助单位）
                    tbRow["FFSubQty"] = Convert.ToDecimal(tbRow["FFTotalStockQty"]) + Convert.ToDecimal(tbRow["FFTotalTransitQty"]) + Convert.ToDecimal(tbRow["FFBranchStockQty"]) + Convert.ToDecimal(tbRow["FFBranchTransitQty"]);
                    //合计
                    tbRow["FSumQty"] = Convert.ToDecimal(tbRow["FTotalStockQty"]) + Convert.ToDecimal(tbRow["FTotalTransitQty"]) + Convert.ToDecimal(tbRow["FBranchStockQty"]) + Convert.ToDecimal(tbRow["FBranchTransitQty"]) + Convert.ToDecimal(tbRow["FSpecialStockQty"]);
                    //合计（辅助单位）
                    tbRow["FFSumQty"] = Convert.ToDecimal(tbRow["FFTotalStockQty"]) + Convert.ToDecimal(tbRow["FFTotalTransitQty"]) + Convert.ToDecimal(tbRow["FFBranchStockQty"]) + Convert.ToDecimal(tbRow["FFBranchTransitQty"]) + Convert.ToDecimal(tbRow["FFSpecialStockQty"]);
                    //库存占比 在后续进行处理
                    tbRow["FStockRatio"] = 0;
                    //昨日销售
                    tbRow["FYesterdzySumQty"] = !yesterdayBtranchSalesdic.ContainsKey(itemNumber) ? 0 : yesterdayBtranchSalesdic[itemNumber];
                    //昨日销售(辅助单位)
                    tbRow["FFYesterdzySumQty"] = !yesterdayBtranchSalesdic.ContainsKey(itemNumberF) ? 0 : yesterdayBtranchSalesdic[itemNumberF];
                    //近7天累计销量
                    tbRow["FWeekSumQty"] = !lastWeekBtranchSalesdic.ContainsKey(itemNumber) ? 0 : lastWeekBtranchSalesdic[itemNumber];
                    //近7天累计销量（辅助单位）
                    tbRow["FFWeekSumQty"] = !lastWeekBtranchSalesdic.ContainsKey(itemNumberF) ? 0 : lastWeekBtranchSalesdic[itemNumberF];
                    //近30天累计销量
                    tbRow["FMonthSumQty"] = !lastMonthBtranchSalesdic.ContainsKey(itemNumber) ? 0 : lastMonthBtranchSalesdic[itemNumber];
                    //近30天累计销量（辅助单位）
                    tbRow["FFMonthSumQty"] = !lastMonthBtranchSalesdic.ContainsKey(itemNumberF) ? 0 : lastMonthBtranchSalesdic[itemNumberF];
                    //销售占比（后续处理）
                    tbRow["FSaleRatio"] = 0;
                    //平均日均销量
                    tbRow["FAverageDailyQty"] = Math.Round((Convert.ToDecimal(tbRow["FYesterdzySumQty"]) + Convert.ToDecimal(tbRow["FWeekSumQty"]) / 7 + Convert.ToDecimal(tbRow["FMonthSumQty"]) / 30) / 3, 3);
                    //平均日均销量（辅助单位）
                    tbRow["FFAverageDailyQty"] = Math.Round((Convert.ToDecimal(tbRow["FFYesterdzySumQty"]) + Convert.ToDecimal(tbRow["FFWeekSumQty"]) / 7 + Convert.ToDecimal(tbRow["FFMonthSumQty"]) / 30) / 3, 3);
                    //预计可销售（月）
                    decimal FSxpectSaleMonthQty = Math.Round((Convert.ToDecimal(tbRow["FFAverageDailyQty"]) == 0 ?0 : Convert.ToDecimal(tbRow["FFSumQty"]) / (Convert.ToDecimal(tbRow["FFAverageDailyQty"]) * 30)), 3);
                    tbRow["FSxpectSaleMonthQty"] = FSxpectSaleMonthQty;
                    //近30天需求
                    tbRow["FMonthDemandQty"] = Convert.ToDecimal(tbRow["FAverageDailyQty"]) * 30;
                    //近30天需求（辅助单位）
                    tbRow["FFMonthDemandQty"] = Convert.ToDecimal(tbRow["FFAverageDailyQty"]) * 30;
                    //需求缺口
                    tbRow["FDemandQty"] = Convert.ToDecimal(tbRow["FTotalStockQty"]) + Convert.ToDecimal(tbRow["FBranchStockQty"]) - Convert.ToDecimal(tbRow["FMonthDemandQty"]);
                    //需求缺口（辅助单位）
                    tbRow["FFDemandQty"] = Convert.ToDecimal(tbRow["FFTotalStockQty"]) + Convert.ToDecimal(tbRow["FFBranchStockQty"]) - Convert.ToDecimal(tbRow["FFMonthDemandQty"]);
                    dt.Rows.Add(tbRow);
                }
 
            }
            catch(System.Exception ex)
            {
                throw new System.Exception(ex.Message);
            }
            try
            {
                // The DataTable was named after tmpRptTbl in CreateDt, and all built rows are
                // written to it in one call. Any failure is rethrown with a fixed prefix and the
                // original message.
                DBUtils.BulkInserts(Context, dt);
            }
            catch (System.Exception e)
            {
                throw new System.Exception("数据库临时表插入异常:" + e.Message);
            }

        }


        /// <summary>
        /// Runs one query and loads its rows into dic. QTY is stored under the material number.
        /// FSECQTY, when not null, is stored under the number plus "F". A row with null FSECQTY has
        /// no F key, so its secondary quantity reads as 0 later.
        /// </summary>
        private void commonExcutSql(string sql, Dictionary<string, decimal> dic) {
            DynamicObjectCollection commonBaseBill = DBUtils.ExecuteDynamicObject(Context, sql);
            foreach (var item in commonBaseBill)
            {
                //获取FNUMBER 对应的辅助单位的是否有数据
                dic.Add((string)item["FNUMBER"], Convert.ToDecimal(item["QTY"]));
                if (item["FSECQTY"] != null) {
                    dic.Add((string)item["FNUMBER"]+ "F", Convert.ToDecimal(item["FSECQTY"]));
                }
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(object value)
        {
            // Doubles every single quote so the value can sit inside a quoted SQL literal. For
            // example, A'B becomes A''B. A null value becomes an empty string through
            // Convert.ToString.
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 判断排序串是否由“列名 [ASC|DESC]”组成
        /// </summary>
        private static bool IsSortString(string sort)
        {
            // Each comma-separated part must be one column token, optionally followed by ASC or
            // DESC in any case. The column may hold only letters, digits, '_', '.', '[' and ']'.
            // An empty part, as in "a,,b", or more than two tokens fails. For example, "Fgroupby,
            // FSumQty desc" passes.
            foreach (string part in sort.Split(','))
            {
                string[] tokens = part.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length == 0 || tokens.Length > 2) return false;
                if (!tokens[0].All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '[' || c == ']')) return false;
                if (tokens.Length == 2 && !tokens[1].Equals("ASC", StringComparison.OrdinalIgnoreCase) && !tokens[1].Equals("DESC", StringComparison.OrdinalIgnoreCase)) return false;
            }
            return true;
        }

        /// <summary>
        /// 只保留逗号分隔列表中的数字ID
        /// </summary>
        private static string SafeIdList(string ids)
        {
            // Splits on commas, strips spaces and single quotes, and keeps only tokens that parse
            // as long. For example, "101, '102',abc" gives "101,102". A leading sign is accepted,
            // and an input with no numeric tokens gives an empty string.
            return string.Join(",", ids.Split(',').Select(s => s.Trim().Trim('\'').Trim()).Where(s => { long n; return long.TryParse(s, out n); }));
        }

        /// <summary>
        /// Row list query. The material joins when its master id matches the inventory material and
        /// either its use organisation equals the stock organisation or the BD_MATERIAL metadata
        /// row has FSTRATEGYTYPE 1. Zero-quantity inventory rows are excluded, and the output is
        /// ordered by group name.
        /// </summary>
        private string GetBbSql()
        {
            string dataSql = $@"SELECT tMgro_L.FNAME  as groLNAME  --物料分组
										,M.FNUMBER as FNUMBER   --物料编码
										,ML.FNAME as MNAME   --物料名称
                                        ,TUL2.FNAME as KCNAME  --单位名称
                                        ,TUL3.FNAME as FKCNAME --辅助单位名称
										from T_STK_INVENTORY TI 
                                        INNER JOIN T_BD_MATERIAL M ON ( M.FMASTERID = TI.FMATERIALID AND (M.FUSEORGID = TI.FSTOCKORGID 
                                        OR EXISTS (SELECT 1 FROM T_META_BASEDATATYPE BT WHERE BT.FBASEDATATYPEID= 'BD_MATERIAL' AND BT.FSTRATEGYTYPE=1)))  --物料
                                        LEFT JOIN T_BD_MATERIAL_L ML ON M.FMATERIALID=ML.FMATERIALID AND ML.FLOCALEID=2052 --物料名称、规格型号
                                        {{2}}
                                        LEFT JOIN t_BD_MaterialStock MS ON M.FMATERIALID = MS.FMATERIALID 
                                        LEFT JOIN T_BD_UNIT_L TUL2 ON MS.FSTOREUNITID = TUL2.FUNITID AND TUL2.FLOCALEID = 2052
                                        LEFT JOIN T_BD_UNIT_L TUL3 ON TI.FSecUnitId = TUL3.FUNITID AND TUL3.FLOCALEID = 2052
                                        where  TI.FBASEQTY <>0 
                                        {{0}} {{1}} 
                                        GROUP BY M.FNUMBER,ML.FNAME
                                        ,tMgro_L.FNAME,TUL2.FNAME,TUL3.FNAME
                                        order by tMgro_L.FNAME;";
            return dataSql;
        }

        /// <summary>
        /// Sums base and secondary inventory quantity per material. The T_BD_STOCK join supplies ts
        /// for the warehouse condition in {2}. Organisation matching and the zero-quantity
        /// exclusion are the same as in the row list query.
        /// </summary>
        private string GetCommonSql()
        {
            string dataSql = $@"SELECT tMgro_L.FNAME  as groLNAME  --物料分组
										,M.FNUMBER as FNUMBER   --物料编码
										,ML.FNAME as MNAME   --物料名称
										--,TUL2.FNAME as KCNAME  --单位名称  
                                        --,sum(TUC.FCONVERTDENOMINATOR/TUC.FCONVERTNUMERATOR*TI.FBASEQTY) as QTY  
                                        ,sum(TI.FBASEQTY) as QTY
                                        ,sum(TI.FSECQTY) as FSECQTY
                                        from T_STK_INVENTORY TI 
                                        INNER JOIN T_BD_MATERIAL M ON ( M.FMASTERID = TI.FMATERIALID AND (M.FUSEORGID = TI.FSTOCKORGID 
                                        OR EXISTS (SELECT 1 FROM T_META_BASEDATATYPE BT WHERE BT.FBASEDATATYPEID= 'BD_MATERIAL' AND BT.FSTRATEGYTYPE=1)))  --物料
                                        LEFT JOIN T_BD_MATERIAL_L ML ON M.FMATERIALID=ML.FMATERIALID AND ML.FLOCALEID=2052 --物料名称、规格型号
                                        INNER JOIN T_BD_STOCK ts ON  ts.FSTOCKID = TI.FSTOCKID
                                        {{3}}
                                        --LEFT JOIN t_BD_MaterialStock MS ON M.FMATERIALID = MS.FMATERIALID 
                                        --LEFT JOIN T_BD_UNIT TUS ON MS.FSTOREUNITID= TUS.FUNITID
                                        --LEFT JOIN T_BD_UNIT_L TUL2 ON TUS.FUNITID = TUL2.FUNITID AND TUL2.FLOCALEID = 2052
                                        --left join T_BD_UNITCONVERTRATE TUC on TUS.FUNITID = TUC.FUNITID--转换率
                                        where  TI.FBASEQTY <>0 
                                        {{0}} {{1}} {{2}}
                                        GROUP BY M.FNUMBER,ML.FNAME
                                        ,tMgro_L.FNAME
                                        order by tMgro_L.FNAME";
            return dataSql;
        }

        //GetCommonTransitSql
        private string GetCommonTransitSql(string TB1,string TB2)
        {
            string dataSql = @"select * into " + TB1 + @" FROM (select sum(stk2.FBASEQTY) as Qty,sum(stk2.FSECQTY) as FSECQTY,M.FNUMBER FROM   
	                                        T_STK_STKTRANSFERIN  TI
	                                        left join T_STK_STKTRANSFERINENTRY stk2  on TI.FID = stk2.FID 
	                                        left join T_STK_STKTRANSFERINENTRY_T stkT  on stk2.FENTRYID = stkT.FENTRYID 
	                                        left JOIN T_BD_MATERIAL M ON ( M.FMATERIALID = stk2.FMATERIALID ) --物料
	                                        left join t_BD_Stock ts on stk2.FDESTSTOCKID = ts.FSTOCKID --调入仓库仓库
	                                        --LEFT JOIN t_BD_MaterialStock MS ON M.FMATERIALID = MS.FMATERIALID
	                                        --left join T_BD_UNITCONVERTRATE TUC on MS.FSTOREUNITID = TUC.FUNITID--转换率
	                                        where TI.FDOCUMENTSTATUS in ('A','B','D') and TI.FCANCELSTATUS = 'A' {0} {1} 
	                                        group by M.FNUMBER) AS TMP;

                                        select * into " + TB2 + @" FROM (select sum(t2.FBASEQTY - t3.FBASEJOINQTY) as Qty,sum(t2.FSECQTY - t3.FSECJOINQTY) as FSECQTY,M.FNUMBER FROM
                                            T_STK_STKTRANSFEROUT TI
                                            left join T_STK_STKTRANSFEROUTENTRY t2  on TI.FID = t2.FID 
                                            left join T_STK_STKTRANSFEROUTENTRY_R t3  on t2.FENTRYID = t3.FENTRYID 
                                            INNER JOIN T_BD_MATERIAL M ON ( M.FMATERIALID = t2.FMATERIALID ) --物料
                                            left join t_BD_Stock ts on t2.FDESTSTOCKID = ts.FSTOCKID 
                                            --LEFT JOIN t_BD_MaterialStock MS ON M.FMATERIALID = MS.FMATERIALID
	                                        --left join T_BD_UNITCONVERTRATE TUC on MS.FSTOREUNITID = TUC.FUNITID--转换率
                                            where TI.FDOCUMENTSTATUS = 'C' AND TI.FCANCELSTATUS = 'A' {0} {1} 
                                            group by M.FNUMBER) AS TMP;
                                        SELECT FNUMBER,sum(qty)AS qty,sum(FSECQTY) AS FSECQTY FROM (
                                        Select FNUMBER,Qty,FSECQTY from "+ TB1 + @"
                                        Union all
                                        Select FNUMBER,Qty,FSECQTY from " + TB2 + " )t " +
                                        @"GROUP BY FNUMBER ;  
                                        drop TABLE  " + TB1 + @";
                                        drop TABLE  " + TB2 + @";";
            return dataSql;
        }
        //销售获取
        private string GetBtranchSalesSql(string TB3, string TB4)
        {
            string dataSql = @"select * into " + TB3 + @" FROM (select sum(stk2.FBASEUNITQTY) as Qty,sum(stk2.FAUXUNITQTY) as FSECQTY,M.FNUMBER FROM   
	                                        T_SAL_OUTSTOCK  TI
	                                        left join T_SAL_OUTSTOCKENTRY stk2  on TI.FID = stk2.FID 
	                                        left JOIN T_BD_MATERIAL M ON ( M.FMATERIALID = stk2.FMATERIALID ) --物料
	                                        left join t_BD_Stock ts on stk2.FSTOCKID = ts.FSTOCKID --调入仓库仓库
	                                        --LEFT JOIN t_BD_MaterialStock MS ON M.FMATERIALID = MS.FMATERIALID
	                                        --left join T_BD_UNITCONVERTRATE TUC on MS.FSTOREUNITID = TUC.FUNITID--转换率
	                                        where TI.FDOCUMENTSTATUS = 'C' and TI.FCANCELSTATUS = 'A' {0} {1} {2} {3}   
	                                        group by M.FNUMBER) AS TMP;

                                        select * into " + TB4 + @" FROM (select (0 - SUM(t2.FBASEUNITQTY)) as Qty,(0 - SUM(t2.FAUXUNITQTY)) as FSECQTY,M.FNUMBER FROM   
                                            T_SAL_RETURNSTOCK TI
                                            left join T_SAL_RETURNSTOCKENTRY t2  on TI.FID = t2.FID 
                                            INNER JOIN T_BD_MATERIAL M ON ( M.FMATERIALID = t2.FMATERIALID ) --物料
                                            left join t_BD_Stock ts on t2.FSTOCKID = ts.FSTOCKID 
                                            --LEFT JOIN t_BD_MaterialStock MS ON M.FMATERIALID = MS.FMATERIALID
	                                        --left join T_BD_UNITCONVERTRATE TUC on MS.FSTOREUNITID = TUC.FUNITID--转换率
                                            where TI.FDOCUMENTSTATUS = 'C' AND TI.FCANCELSTATUS = 'A' {0} {1} {2} {3}  
                                            group by M.FNUMBER) AS TMP;
                                        SELECT FNUMBER,sum(qty)AS qty,sum(FSECQTY) AS FSECQTY FROM (
                                        Select FNUMBER,Qty,FSECQTY from " + TB3 + @"
                                        Union all
                                        Select FNUMBER,Qty,FSECQTY from " + TB4 + " )t " +
                                        @"GROUP BY FNUMBER ;  
                                        drop TABLE  " + TB3 + @";
                                        drop TABLE  " + TB4 + @";";
            return dataSql;
        }

        /// <summary>
        /// 创建临时表（面向数据库部分）
        /// </summary>
        private void CreateRptTbl()
        {
            // A new temp name is taken on every call, so the old table has to be dropped first.
            // Most quantity columns keep 2 decimals, while the average, demand and gap columns
            // keep 3, which limits the precision any rounding in UnitConversionData can keep.
            // FGUID defaults to NEWID() for each inserted row.
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            tmpRptTbl = dbService.CreateTemporaryTableName(base.Context);
            string sql = $@" CREATE TABLE {tmpRptTbl} ( 
                    FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()) ,    --行唯一标识
                    Fgroupby  VARCHAR(50),                 --分组(第三级分组) 
                    FMATERIALNUMBER  VARCHAR(50),    --商品编码
                    FMATERIALNAME VARCHAR(100),    --商品名称
                    FTotalStockQty DECIMAL(23,2)  NOT NULL DEFAULT(0),    --总仓库存（数量）
                    FSTOCKUNIT VARCHAR(50),    --库存单位（库存）
                    FTotalTransitQty DECIMAL(23,2)  NOT NULL DEFAULT(0),    --总仓在途库存
                    FBranchStockQty DECIMAL(23,2)  NOT NULL DEFAULT(0),    --分仓库存（数量）
                    --FBranchAUXUNIT VARCHAR(36),    --分仓单位（库存）
                    FBranchTransitQty DECIMAL(23,2)  NOT NULL DEFAULT(0),    --分仓在途库存
                    FSpecialStockQty DECIMAL(23,2)  NOT NULL DEFAULT(0),    --特殊仓库库存（数量）
                    --FSpecialStockAUXUNIT VARCHAR(36),    --特殊仓单位（库存）
                    FSubQty DECIMAL(23,2)  NOT NULL DEFAULT(0),    --小计
                    FSumQty DECIMAL(23,2)  NOT NULL DEFAULT(0),    --合计
                    FStockRatio DECIMAL(23,2)  NOT NULL DEFAULT(0),    --库存占比
                    FYesterdzySumQty DECIMAL(23,2)  NOT NULL DEFAULT(0),    --昨日累计销量
                    FWeekSumQty DECIMAL(23,2)  NOT NULL DEFAULT(0),    --近7天累计销量
                    FMonthSumQty DECIMAL(23,2)  NOT NULL DEFAULT(0),    --近30天累计销量
                    FSaleRatio DECIMAL(23,2)  NOT NULL DEFAULT(0),    --销售占比
                    FSxpectSaleMonthQty DECIMAL(23,2)  NOT NULL DEFAULT(0),    --预计可销售（月）
                    FAverageDailyQty DECIMAL(23,3)  NOT NULL DEFAULT(0),    --平均日均销量
                    FMonthDemandQty DECIMAL(23,3)  NOT NULL DEFAULT(0),    --近30天需求
                    FDemandQty DECIMAL(23,3)  NOT NULL DEFAULT(0),    --需求缺口
                    FFSTOCKUNIT VARCHAR(50),  --辅助单位
                    FFTotalStockQty DECIMAL(23,2)  NOT NULL DEFAULT(0),     --总仓库存（辅助单位）
                    FFTotalTransitQty DECIMAL(23,2)  NOT NULL DEFAULT(0),   --总仓在途（辅助单位）
                    FFBranchStockQty DECIMAL(23,2)  NOT NULL DEFAULT(0),    --分仓库存（辅助单位）
                    FFBranchTransitQty DECIMAL(23,2)  NOT NULL DEFAULT(0),  --分仓在途库存（辅助单位）
                    FFSpecialStockQty DECIMAL(23,2)  NOT NULL DEFAULT(0),   --特殊仓库库存（辅助单位）
                    FFSubQty DECIMAL(23,2)  NOT NULL DEFAULT(0),   --小计（辅助单位）
                    FFSumQty DECIMAL(23,2)  NOT NULL DEFAULT(0),   --合计（辅助单位）
                    FFYesterdzySumQty DECIMAL(23,2)  NOT NULL DEFAULT(0), --昨日累计销量（辅助单位）
                    FFWeekSumQty DECIMAL(23,2)  NOT NULL DEFAULT(0),   --近7天累计销量（辅助单位）
                    FFMonthSumQty DECIMAL(23,2)  NOT NULL DEFAULT(0),  --近30天累计销量（辅助单位）
                    FFAverageDailyQty DECIMAL(23,3)  NOT NULL DEFAULT(0),  --平均日均销量（辅助单位）
                    FFMonthDemandQty DECIMAL(23,3)  NOT NULL DEFAULT(0),   --近30天需求（辅助单位）
                    FFDemandQty DECIMAL(23,3)  NOT NULL DEFAULT(0)   --需求缺口（辅助单位）
                  )";
  
            // The CREATE runs in a scope with TransactionScopeOption.Suppress, so it executes
            // outside any surrounding transaction.
            using (KDTransactionScope tr = new KDTransactionScope(System.Transactions.TransactionScopeOption.Suppress))
            {
                DBUtils.Execute(Context, sql);
                tr.Complete();
            }
        }
        /// <summary>
        /// 创建datatable
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private DataTable CreateDt(string tableName)
        {
            // Column names and types match the work table, except that FGUID is absent; the table
            // definition gives it a NEWID() default.
            DataTable reportTable = new DataTable(tableName);
            DataColumn FGrouColumn = new DataColumn("Fgroupby", typeof(string));
            DataColumn FMATERIALNUMBERColumn = new DataColumn("FMATERIALNUMBER", typeof(string));
            DataColumn FMATERIALNAMEColumn = new DataColumn("FMATERIALNAME", typeof(string));
            DataColumn FSTOCKUNITColumn = new DataColumn("FSTOCKUNIT", typeof(string));
            DataColumn FFSTOCKUNITColumn = new DataColumn("FFSTOCKUNIT", typeof(string));
            DataColumn FTotalStockQtyColumn = new DataColumn("FTotalStockQty", typeof(decimal));
            DataColumn FFTotalStockQtyColumn = new DataColumn("FFTotalStockQty", typeof(decimal));
            DataColumn FTotalTransitQtyColumn = new DataColumn("FTotalTransitQty", typeof(decimal));
            DataColumn FFTotalTransitQtyColumn = new DataColumn("FFTotalTransitQty", typeof(decimal));
            DataColumn FBranchStockQtyColumn = new DataColumn("FBranchStockQty", typeof(decimal));
            DataColumn FFBranchStockQtyColumn = new DataColumn("FFBranchStockQty", typeof(decimal));
            DataColumn FBranchTransitQtyColumn = new DataColumn("FBranchTransitQty", typeof(decimal));
            DataColumn FFBranchTransitQtyColumn = new DataColumn("FFBranchTransitQty", typeof(decimal));
            DataColumn FSpecialStockQtyColumn = new DataColumn("FSpecialStockQty", typeof(decimal));
            DataColumn FFSpecialStockQtyColumn = new DataColumn("FFSpecialStockQty", typeof(decimal));
            DataColumn FSubQtyColumn = new DataColumn("FSubQty", typeof(decimal));
            DataColumn FFSubQtyColumn = new DataColumn("FFSubQty", typeof(decimal));
            DataColumn FSumQtyColumn = new DataColumn("FSumQty", typeof(decimal));
            DataColumn FFSumQtyColumn = new DataColumn("FFSumQty", typeof(decimal));
            DataColumn FStockRatioColumn = new DataColumn("FStockRatio", typeof(decimal));
            DataColumn FYesterdzySumQtyColumn = new DataColumn("FYesterdzySumQty", typeof(decimal));
            DataColumn FFYesterdzySumQtyColumn = new DataColumn("FFYesterdzySumQty", typeof(decimal));
            DataColumn FWeekSumQtyColumn = new DataColumn("FWeekSumQty", typeof(decimal));
            DataColumn FFWeekSumQtyColumn = new DataColumn("FFWeekSumQty", typeof(decimal));
            DataColumn FMonthSumQtyColumn = new DataColumn("FMonthSumQty", typeof(decimal));
            DataColumn FFMonthSumQtyColumn = new DataColumn("FFMonthSumQty", typeof(decimal));
            DataColumn FSaleRatioColumn = new DataColumn("FSaleRatio", typeof(decimal));
            DataColumn FSxpectSaleMonthQtyColumn = new DataColumn("FSxpectSaleMonthQty", typeof(decimal));
            DataColumn FAverageDailyQtyColumn = new DataColumn("FAverageDailyQty", typeof(decimal));
            DataColumn FFAverageDailyQtyColumn = new DataColumn("FFAverageDailyQty", typeof(decimal));
            DataColumn FMonthDemandQtyColumn = new DataColumn("FMonthDemandQty", typeof(decimal));
            DataColumn FFMonthDemandQtyColumn = new DataColumn("FFMonthDemandQty", typeof(decimal));
            DataColumn FDemandQtyColumn = new DataColumn("FDemandQty", typeof(decimal));
            DataColumn FFDemandQtyColumn = new DataColumn("FFDemandQty", typeof(decimal));
            reportTable.Columns.Add(FFSTOCKUNITColumn);
            reportTable.Columns.Add(FFTotalStockQtyColumn);
            reportTable.Columns.Add(FFTotalTransitQtyColumn);
            reportTable.Columns.Add(FFBranchStockQtyColumn);
            reportTable.Columns.Add(FFBranchTransitQtyColumn);
            reportTable.Columns.Add(FFSpecialStockQtyColumn);
            reportTable.Columns.Add(FFSubQtyColumn);
            reportTable.Columns.Add(FFSumQtyColumn);
            reportTable.Columns.Add(FFYesterdzySumQtyColumn);
            reportTable.Columns.Add(FFWeekSumQtyColumn);
            reportTable.Columns.Add(FFMonthSumQtyColumn);
            reportTable.Columns.Add(FFAverageDailyQtyColumn);
            reportTable.Columns.Add(FFMonthDemandQtyColumn);
            reportTable.Columns.Add(FFDemandQtyColumn);
            reportTable.Columns.Add(FGrouColumn);
            reportTable.Columns.Add(FMATERIALNUMBERColumn);
            reportTable.Columns.Add(FMATERIALNAMEColumn);
            reportTable.Columns.Add(FTotalStockQtyColumn);
            reportTable.Columns.Add(FSTOCKUNITColumn);
            reportTable.Columns.Add(FTotalTransitQtyColumn);
            reportTable.Columns.Add(FBranchStockQtyColumn);
            reportTable.Columns.Add(FBranchTransitQtyColumn);
            reportTable.Columns.Add(FSpecialStockQtyColumn);
            reportTable.Columns.Add(FSubQtyColumn);
            reportTable.Columns.Add(FSumQtyColumn);
            reportTable.Columns.Add(FStockRatioColumn);
            reportTable.Columns.Add(FYesterdzySumQtyColumn);
            reportTable.Columns.Add(FWeekSumQtyColumn);
            reportTable.Columns.Add(FMonthSumQtyColumn);
            reportTable.Columns.Add(FSaleRatioColumn);
            reportTable.Columns.Add(FSxpectSaleMonthQtyColumn);
            reportTable.Columns.Add(FAverageDailyQtyColumn);
            reportTable.Columns.Add(FMonthDemandQtyColumn);
            reportTable.Columns.Add(FDemandQtyColumn);

            return reportTable;
        }
    

        /// <summary>
        /// 构建报表标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            DynamicObject customfilter = filter.FilterParameter.CustomFilter;
            ReportTitles title = new ReportTitles();
            string orgNames = "";
            if (GetDataByKey(customfilter, "FOrgid").Length > 0)
            {
                if (GetDataByKey(customfilter, "FOrgid").Length > 0)
                {
                    DynamicObjectCollection custom = customfilter["FOrgid"] as DynamicObjectCollection;
                    if (custom != null && custom.Count > 0)
                    {
                        foreach (DynamicObject d in custom)
                        {
                            DynamicObject newOrgs = d["FOrgid"] as DynamicObject;
                            orgNames = orgNames + newOrgs["Name"];
                        }
                    }
                }

                title.AddTitle("FOrgMul", orgNames);

                // The special warehouse title is added only when one was picked. When none is
                // picked, no FSpecialStock title exists at all, unlike the other filters, which
                // show the fixed text 全部.
                DynamicObject specialNumber = (DynamicObject)customfilter["SpecialStockId"];
                if (specialNumber!=null) {
                    title.AddTitle("FSpecialStock", Convert.ToString(specialNumber["NAME"]));
                }

                title.AddTitle("FGroupCj", customfilter["FGroupCj"].ToString());
                string FMatrialGroup = customfilter["FMatrialGroup"] == null ? "" : customfilter["FMatrialGroup"].ToString();
                string FMatrialGroupNames = "";
                if (!string.IsNullOrEmpty(FMatrialGroup))
                {
                    // Group ids pass through SafeIdList before being spliced. The names of the
                    // selected groups, not their descendants, are joined with commas.
                    string parentGroupSql = $@"SELECT fname FROM T_BD_MATERIALGROUP_L WHERE fid IN ({SafeIdList(FMatrialGroup)})";
                    DynamicObjectCollection parentGroups = DBUtils.ExecuteDynamicObject(this.Context, parentGroupSql);
                    if (parentGroups != null && parentGroups.Count>0)
                    {
                        foreach(DynamicObject d in parentGroups) {
                            FMatrialGroupNames = FMatrialGroupNames +  d["fname"] + ",";
                        }
                        FMatrialGroupNames = FMatrialGroupNames.TrimEnd(',');
                    }
                }
                else {
                    FMatrialGroupNames = "全部";
                }
                title.AddTitle("FMatrialGroup", FMatrialGroupNames);

                DynamicObjectCollection StockIdAllList = customfilter["StockId"] as DynamicObjectCollection;
                if (StockIdAllList != null && StockIdAllList.Count > 0)
                {
                    // Central warehouses, branch warehouses and materials each show their selected
                    // names joined with commas, or 全部 when the list is empty.
                    title.AddTitle("FStockId", string.Join(",", StockIdAllList.Select(s => (s["StockId"] as DynamicObject)["NAME"]).ToList()));
                }
                else {
                    title.AddTitle("FStockId", "全部");
                }
                DynamicObjectCollection branchStockIdList = customfilter["StockIds"] as DynamicObjectCollection;
                if (branchStockIdList != null && branchStockIdList.Count > 0)
                {
                    title.AddTitle("FStockIds", string.Join(",", branchStockIdList.Select(s => (s["StockIds"] as DynamicObject)["NAME"]).ToList()));
                }
                else
                {
                    title.AddTitle("FStockIds", "全部");
                }


                DynamicObjectCollection MaterialIdList = customfilter["MaterialId"] as DynamicObjectCollection;
                if (MaterialIdList != null && MaterialIdList.Count > 0)
                {
                    title.AddTitle("FMaterialId", string.Join(",", MaterialIdList.Select(s => (s["MaterialId"] as DynamicObject)["NAME"]).ToList()));
                }
                else {
                    title.AddTitle("FMaterialId",  "全部");
                }
            }


            return title;
        }




        /// <summary>
        /// 获取标题显示范围
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            /*
             * from和to都无值时显示“全部”
             */
            string strReturn = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                strReturn = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                strReturn += "--";
                strReturn += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                strReturn = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                strReturn += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                strReturn = "--";
                strReturn += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                strReturn = ResManager.LoadKDString("全部", "004021030004576", SubSystemType.SCM, new object[0]);
            }
            return strReturn;
        }
        /// <summary>
        /// Looks up organisations by the given comma-separated ids in the user's locale and writes
        /// each as [number]name followed by ';'. The final semicolon is then removed, giving for
        /// example "[100]North;[200]South". Blank input gives an empty string without a query.
        /// </summary>
        private string OrgNameList(string idList)
        {
            StringBuilder bult = new StringBuilder();
            string strReturn = string.Empty;
            if (idList.Trim().Length > 0)
            {
                IQueryService service = ServiceFactory.GetService<IQueryService>(base.Context);
                QueryBuilderParemeter para = new QueryBuilderParemeter()
                {
                    FormId = "ORG_Organizations",
                    SelectItems = SelectorItemInfo.CreateItems("FNAME,FNUMBER"),
                    FilterClauseWihtKey = string.Format(" FORGID IN ({0}) AND FLOCALEID={1}", idList, base.Context.UserLocale.LCID.ToString())
                };
                DynamicObjectCollection orgCol = service.GetDynamicObjectCollection(base.Context, para);
                foreach (DynamicObject dy in orgCol)
                {
                    bult.Append("[");
                    bult.Append(((string)dy["FNUMBER"]).ToString());
                    bult.Append("]");
                    bult.Append(((string)dy["FNAME"]).ToString());
                    bult.Append(";");
                }
                strReturn = bult.ToString();
                if (strReturn.Length > 0) { strReturn = strReturn.Substring(0, strReturn.Length - 1); }
            }
            return strReturn;
        }

        /// <summary>
        /// 获取动态对象的值
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString())) { return dy[key].ToString(); }
            return string.Empty;
        }

        /// <summary>
        /// 清除临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            List<string> lstTb = new List<string>();
            // The name is cleared before the drop, so calling DropTmpTbl again before a new
            // CreateRptTbl does nothing.
            if (!string.IsNullOrWhiteSpace(tmpRptTbl)) { lstTb.Add(tmpRptTbl); tmpRptTbl = ""; }
            if (lstTb.Count > 0)
            {
                // The drop goes through ITemporaryTableService taken from
                // IxbeNo.SCM.App.ServiceHelper, which is a different helper from the one that
                // created the name.
                ITemporaryTableService tmpService = IxbeNo.SCM.App.ServiceHelper.GetService<ITemporaryTableService>();
                tmpService.DropTable(base.Context, new HashSet<string>(lstTb));
            }
        }
    }
}
