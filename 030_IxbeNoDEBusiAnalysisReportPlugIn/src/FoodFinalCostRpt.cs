/*
 * Builds a per-food raw-material cost report. For each food it lists the material lines of its
 * default recipe versions, with quantities, unit prices and costs. It also shows food-level price,
 * cost, loss, profit and rates once per food. BuilderReportSqlAndTempTable calls getRptData, which
 * stores a temporary table name in tmpRptTbl and fills that table using GetWhere's filters. It
 * then copies that table with a sequence column into the framework table, optionally reprices it,
 * and truncates the temporary table. GetReportData blanks food-level values on repeat rows,
 * GetSummaryColumsSQL recomputes rates from group sums, and CloseReportInstance drops the table
 * named in tmpRptTbl.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Resource;
using IxbeNo.DE.App.BusiAnalysis.Report;
using System.Data.SqlClient;
using Kingdee.BOS.App.Data;
using System.ComponentModel;


namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 食品原料成本一览表
    /// </summary>
    [Description("单位食品原料成本一览表客户端插件")]
    public class FoodFinalCostRpt : TalnovelMaterialCommon
    {
        #region 初始化报表配置信息
        /// <summary>
        /// Enables group subtotals and sets the report name from the user's locale. It registers
        /// the precision mapping before base.Initialize runs, so the base sees the decimal control
        /// list already filled.
        /// </summary>
        public override void Initialize()
        {
            base.ReportProperty.IsGroupSummary = true;
            base.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue("单位食品原料成本一览表", base.Context.UserLocale.LCID);
            SetDecimalControl();
            base.Initialize();
        }
        #endregion

        #region 定义需要设置金额设置的字段,从而进行金额精度的设置
        /// <summary>
        /// Pairs each displayed numeric column with a column in the same row whose value gives its
        /// decimal digits. Quantities follow FPRECISIONQTY (the base unit's precision). Prices and
        /// amounts follow the currency's price and amount digits. Percentages follow FDecimal,
        /// which getRptData fixes at 2. Every right-hand name must exist in the result table, which
        /// GetRptFieldSql guarantees by selecting all four precision columns.
        /// </summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> list = new List<DecimalControlField>();

            DecimalControlField dcf = new DecimalControlField();
            dcf.ByDecimalControlFieldName = "FSaleCost";
            dcf.DecimalControlFieldName = "FPRECISIONPRICE";
            list.Add(dcf);

            dcf = new DecimalControlField();
            dcf.ByDecimalControlFieldName = "FUNITWOOLQTY";
            dcf.DecimalControlFieldName = "FPRECISIONQTY";
            list.Add(dcf);

            dcf = new DecimalControlField();
            dcf.ByDecimalControlFieldName = "FUnitPrice";
            dcf.DecimalControlFieldName = "FPRECISIONPRICE";
            list.Add(dcf);

            dcf = new DecimalControlField();
            dcf.ByDecimalControlFieldName = "FRate";
            dcf.DecimalControlFieldName = "FDecimal";
            list.Add(dcf);

            dcf = new DecimalControlField();
            dcf.ByDecimalControlFieldName = "FUNITNETQTY";
            dcf.DecimalControlFieldName = "FPRECISIONQTY";
            list.Add(dcf);

            dcf = new DecimalControlField();
            dcf.ByDecimalControlFieldName = "FCost";
            dcf.DecimalControlFieldName = "FPRECISIONAMOUNT";
            list.Add(dcf);

            dcf = new DecimalControlField();
            dcf.ByDecimalControlFieldName = "FNetCost";
            dcf.DecimalControlFieldName = "FPRECISIONAMOUNT";
            list.Add(dcf);

            dcf = new DecimalControlField();
            dcf.ByDecimalControlFieldName = "FLossCost";
            dcf.DecimalControlFieldName = "FPRECISIONAMOUNT";
            list.Add(dcf);

            dcf = new DecimalControlField();
            dcf.ByDecimalControlFieldName = "FFoodCost";
            dcf.DecimalControlFieldName = "FPRECISIONAMOUNT";
            list.Add(dcf);

            dcf = new DecimalControlField();
            dcf.ByDecimalControlFieldName = "FFoodLossCost";
            dcf.DecimalControlFieldName = "FPRECISIONAMOUNT";
            list.Add(dcf);

            dcf = new DecimalControlField();
            dcf.ByDecimalControlFieldName = "FFoodProfit";
            dcf.DecimalControlFieldName = "FPRECISIONAMOUNT";
            list.Add(dcf);

            dcf = new DecimalControlField();
            dcf.ByDecimalControlFieldName = "FFoodCostRate";
            dcf.DecimalControlFieldName = "FDecimal";
            list.Add(dcf);

            dcf = new DecimalControlField();
            dcf.ByDecimalControlFieldName = "FFoodProfitRate";
            dcf.DecimalControlFieldName = "FDecimal";
            list.Add(dcf);

            dcf = new DecimalControlField();
            dcf.ByDecimalControlFieldName = "FFoodLossRate";
            dcf.DecimalControlFieldName = "FDecimal";
            list.Add(dcf);

            dcf = new DecimalControlField();
            dcf.ByDecimalControlFieldName = "FLossQty";
            dcf.DecimalControlFieldName = "FPRECISIONQTY";
            list.Add(dcf);
            // The list replaces any earlier setting on the report property, so every mapped column
            // has to be added above this assignment.
            base.ReportProperty.DecimalControlFieldList = list;
        }
        #endregion

        #region 重写动态表头
        /// <summary>
        /// Builds the header lines that echo the filter. Each range pair from the custom filter
        /// becomes a text such as "A01(x)--A09(y)" via GetTitleScrope. The price source is rendered
        /// by the base's GetPriceSource.
        /// </summary>
        public override Kingdee.BOS.Core.Report.ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject dy = filter.FilterParameter.CustomFilter;
            ReportTitles result = new ReportTitles();
            // The casts assume each range field holds a DynamicObject or null. GetTitleScrope
            // treats null ends as open and renders "全部" when both are empty.
            result.AddTitle("FFoodScope", GetTitleScrope((DynamicObject)dy["FBeginFoodNumber"], (DynamicObject)dy["FEndFoodNumber"]));
            result.AddTitle("FDeptScope", GetTitleScrope((DynamicObject)dy["FBeginDeptNumber"], (DynamicObject)dy["FEndDeptNumber"]));
            result.AddTitle("FFoodCategoryScope", GetTitleScrope((DynamicObject)dy["FBeginFoodCategory"], (DynamicObject)dy["FEndFoodCategory"]));
            result.AddTitle("FMaterialScope", GetTitleScrope((DynamicObject)dy["FBeginMaterialId"], (DynamicObject)dy["FEndMaterialId"]));
            result.AddTitle("FNumberScope", GetTitleScrope((DynamicObject)dy["FBeginNumber"], (DynamicObject)dy["FEndNumber"]));
            // ToString is called directly on the price source value, so this line expects the
            // filter to always carry FPriceSource.
            result.AddTitle("FPriceSource", GetPriceSource(dy["FPriceSource"].ToString()));
            return result;
        }
        #endregion

        #region 重写列定义
        /// <summary>
        /// Declares the visible columns. Each key must match a column name produced by
        /// GetRptFieldSql, because the framework binds by name. Columns added with a storage type
        /// and true are the numeric ones that the precision and summary settings refer to.
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            header.AddChild("FOrgName", new LocaleValue("组织机构", base.Context.UserLocale.LCID));
            header.AddChild("FDeptNumber", new LocaleValue("部门编码", base.Context.UserLocale.LCID));
            header.AddChild("FDeptName", new LocaleValue("部门名称", base.Context.UserLocale.LCID));
            header.AddChild("FFoodKindName", new LocaleValue("食品类别", base.Context.UserLocale.LCID));
            header.AddChild("FFoodNumber", new LocaleValue("食品编码", base.Context.UserLocale.LCID));
            header.AddChild("FFoodName", new LocaleValue("食品名称", base.Context.UserLocale.LCID));
            header.AddChild("FVersionNumber", new LocaleValue("版本号", base.Context.UserLocale.LCID));
            header.AddChild("FSaleCost", new LocaleValue("食品单价", base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            header.AddChild("FFoodProfit", new LocaleValue("食品利润", base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            header.AddChild("FFoodCost", new LocaleValue("食品成本", base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            header.AddChild("FFoodLossCost", new LocaleValue("食品损耗", base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            header.AddChild("FFoodProfitRate", new LocaleValue("食品利润率(%)", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FFoodLossRate", new LocaleValue("食品损耗率(%)", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FFoodCostRate", new LocaleValue("食品成本率(%)", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FMaterialNumber", new LocaleValue("物料编码", base.Context.UserLocale.LCID));
            header.AddChild("FMaterialName", new LocaleValue("物料名称", base.Context.UserLocale.LCID));
            header.AddChild("FSPECIFICATION", new LocaleValue("规格型号", base.Context.UserLocale.LCID));
            header.AddChild("FUnit", new LocaleValue("基本单位", base.Context.UserLocale.LCID));
            header.AddChild("FUNITWOOLQTY", new LocaleValue("毛料数量（基本单位）", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FUnitPrice", new LocaleValue("单价（基本单位）", base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            header.AddChild("FRate", new LocaleValue("出成率(%)", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FUNITNETQTY", new LocaleValue("净料数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FLossQty", new LocaleValue("损耗数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            // FCost is declared as decimal while the other cost columns are money. The precision
            // mapping still formats it with FPRECISIONAMOUNT.
            header.AddChild("FCost", new LocaleValue("毛料成本", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FNetCost", new LocaleValue("净料成本", base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            header.AddChild("FLossCost", new LocaleValue("损耗成本", base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            return header;
        }
        #endregion

        #region 对方法的重写
        /// <summary>
        /// Assembles one SQL batch and runs it in a single call. The batch fills tmpRptTbl, copies
        /// it into tableName with the sort sequence column, then optionally zeroes or reprices the
        /// costs. A second call empties tmpRptTbl. The steps must stay in this order because each
        /// UPDATE reads columns written by the SELECT INTO before it.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            #region 部分参数赋值
            //多族谱的排序列调整
            string seqSql = string.Format(KSQL_SEQ, string.IsNullOrEmpty(filter.FilterParameter.SortString) ? "FFoodId" : filter.FilterParameter.SortString);

            #endregion

            // The batch is prefixed as native dialect SQL because it uses SELECT INTO, ROW_NUMBER
            // and UPDATE ... FROM.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("/*dialect*/");
            // getRptData must run before the SELECT below is formatted, because it is what assigns
            // this.tmpRptTbl.
            sb.AppendLine(getRptData(filter));//原数据准备阶段
            sb.AppendLine(" SELECT ");
            sb.AppendLine(GetRptFieldSql());
            // KSQL_SEQ comes from the base with one placeholder, filled with the user's sort
            // string or FFoodId when none is set. SELECT INTO creates tableName, so that table
            // must not exist yet.
            sb.AppendLine(string.Format(" , {0} INTO {1} FROM {2};  ", seqSql, tableName, this.tmpRptTbl));


            // Convert.ToInt32 turns the filter's price source into 1, 2, 3 or another value. Value
            // 3 leaves the recipe reference costs from getRptData untouched.
            int FPriceSource = Convert.ToInt32(filter.FilterParameter.CustomFilter["FPriceSource"]);
            // For any source other than 3, all price-dependent columns start at zero. Materials
            // that the repricing join below does not match therefore show 0 rather than the recipe
            // reference cost.
            if (FPriceSource != 3)
            {
                sb.AppendLine(string.Format(@" Update {0} set 
                                                            FUnitPrice    = 0,
                                                            FCost         = 0,
                                                            FNetCost      = 0,
                                                            FLossCost     = 0,
                                                            FFoodCost     = 0,
                                                            FFoodLossCost = 0,
                                                            FFoodProfit   = 0,
                                                            FFoodCostRate = 0,
                                                            FFoodProfitRate = 0,
                                                            FFoodLossRate = 0;
                    ", tableName));
            }
            // Reprices in three steps. First, each material row takes FIOPRICE from the price
            // query joined on FMATERIALID. For example, FIOPRICE 10 with wool 2 and net 1.5 gives
            // FCost 20, FNetCost 15 and FLossCost 5. Next, per-food sums of FCost and FLossCost
            // are written where rowid = 1. Last, profit and the three percentages are recomputed,
            // and a zero or null divisor yields 0. The price query must return FMATERIALID and
            // FIOPRICE, and every placeholder except {2} is the same table name.
            string strupdate = @" Update {0} set 
                                                            FUnitPrice = FIOPRICE,
                                                            FCost      = FIOPRICE * FUNITWOOLQTY,
                                                            FNetCost   = FIOPRICE * FUNITNETQTY,
                                                            FLossCost  = FIOPRICE * (FUNITWOOLQTY - FUNITNETQTY)
                                                    From 
                                                    {1} a,({2}) b 
                                                   WHERE a.FMATERIALID = b.FMATERIALID ;  
                                                Update {3} set 
                                                            FFoodCost = c.FoodCost,
                                                            FFoodLossCost = c.FoodLossCost
                                                from
                                                            (
                                                                SELECT 
                                                                    FFoodId,
                                                                    SUM(FCost) as FoodCost ,
                                                                    SUM(FLossCost) as FoodLossCost
                                                                FROM {4} 
                                                                Group by FFoodId 
                                                            ) as c,{5} as d
                                                            WHERE rowid = 1 AND c.FFoodId = d.FFoodId;
                                                UPDATE {6} set 
                                                                FFoodProfit = (FSaleCost - FFoodCost),
                                                                FFoodCostRate = (case when FSaleCost is null or FSaleCost = 0 then 0 else (FFoodCost / FSaleCost) end)*100,
                                                                FFoodProfitRate = (case when FSaleCost is null or FSaleCost = 0 then 0 else ((FSaleCost - FFoodCost) / FSaleCost) end)*100,
                                                                FFoodLossRate = (case when FFoodCost is null or FFoodCost = 0 then 0 else (FFoodLossCost / FFoodCost) end)*100;
                    ";
            // Value 1 reprices from the base's inbound price query, value 2 from its outbound one.
            // Any other value other than 3 keeps the zeros written above.
            if (FPriceSource == 1)
            {
                sb.AppendLine(string.Format(strupdate, tableName, tableName, base.GetInStockPriceSQL(), tableName, tableName, tableName, tableName));
            }
            else if (FPriceSource == 2)
            {
                sb.AppendLine(String.Format(strupdate, tableName, tableName, base.GetOutStockPriceSQL(), tableName, tableName, tableName, tableName));
            }

            // All statements built so far run in one round trip. A failure in any of them surfaces
            // here, before tmpRptTbl is truncated.
            DBUtils.Execute(base.Context, sb.ToString());
            sb.Clear();

            // Only the rows are removed. The table name stays in tmpRptTbl until DropTmpTbl
            // releases it when the report instance closes.
            sb.AppendLine(string.Format(" TRUNCATE TABLE {0} ", this.tmpRptTbl));

            DBUtils.Execute(base.Context, sb.ToString());
        }


        /// <summary>
        /// Returns a SELECT INTO script that fills a newly named temporary table with one row per
        /// food and recipe material line. It is built from an inner query joining the food to its
        /// org, kind, department, group, default recipe, materials, units and currency. The middle
        /// layer numbers each food's lines with rowid. The outer layer zeroes food-level values on
        /// every line after the first. It also stores the new name in tmpRptTbl as a side effect
        /// the caller relies on.
        /// </summary>
        protected string getRptData(IRptParams filter)
        {
            IDBService dBService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            //临时表名
            this.tmpRptTbl = dBService.CreateTemporaryTableName(Context);
            StringBuilder sb = new StringBuilder();
            // Food-level columns keep their values only when rowid is 1. With a food of price 50
            // and three material lines, the group SUM of FSaleCost then counts 50 once rather than
            // 150.
            sb.AppendLine(" select rowid,FOrgId,FOrgNumber,FOrgName,FDeptId,FDEPTNumber,FFoodKindId,FFoodKindNumber,FFoodId, ");
            sb.AppendLine("        FFoodName,FVersionNumber, ");
            sb.AppendLine("        FDeptName, ");
            sb.AppendLine("        FFoodKindName, ");
            sb.AppendLine("        (case when rowid >1 then 0 else FSaleCost end) as FSaleCost, ");
            sb.AppendLine("        (case when rowid >1 then 0 else FFoodCost end) as FFoodCost, ");
            sb.AppendLine("        (case when rowid >1 then 0 else FFoodLossCost end) as FFoodLossCost, ");
            sb.AppendLine("        (case when rowid >1 then 0 else FFoodProfit end) as FFoodProfit, ");
            sb.AppendLine("        (case when rowid >1 then 0 else FFoodCostRate end) as FFoodCostRate, ");
            sb.AppendLine("        (case when rowid >1 then 0 else FFoodProfitRate end) as FFoodProfitRate, ");
            sb.AppendLine("        (case when rowid >1 then 0 else FFoodLossRate end) as FFoodLossRate, ");
            // Loss quantity is wool minus net quantity. For example, 2 minus 1.5 gives 0.5.
            sb.AppendLine("        (FUNITWOOLQTY - FUNITNETQTY) as FLossQty, ");
            sb.AppendLine("        FFoodNumber,FMATERIALID,FMaterialNumber,FSPECIFICATION,FMaterialName,FUnit,FUNITWOOLQTY,FUnitPrice,FRate,FFoodFORBIDSTATUS, ");
            // FLossCost is derived here from the two costs rather than read from the recipe.
            // FDecimal is the constant 2 used as the percentage precision.
            sb.AppendLine(string.Format("        FUNITNETQTY,FCost,FNetCost,(FCost - FNetCost) as FLossCost,2 as FDecimal ,FPRECISIONQTY,FPRECISIONPRICE,FPRECISIONAMOUNT  into {0}", tmpRptTbl));
            sb.AppendLine(" from ");
            sb.AppendLine(" ( ");
            // rowid restarts at 1 for every FFoodId. Foods without any material line still get one
            // row with rowid 1.
            sb.AppendLine(" select ROW_NUMBER() over(PARTITION by FFoodId order by FFoodId desc) as rowid,* from ");
            sb.AppendLine(" (");

            /***关键SQL***/
            sb.AppendLine(" select " +
            "  org.FOrgId,org.FNumber as FOrgNumber,orgl.FName as FOrgName,dept.FDeptId,dept.FNumber as FDEPTNumber,fk.FNumber as FFoodKindNumber,fk.Fid as FFoodKindId,fl.FNAME as FFoodName,dept_l.FNAME as FDeptName,fkl.FNAME FFoodKindName,fmd.FNUMBER FVersionNumber,fmd.fdocumentstatus fbmdocustatus,fmd.fforbidstatus fmbforbid,f.FPRICE as FSaleCost, ");
            sb.AppendLine(" fcost.FFoodCost, ");
            sb.AppendLine(" fcost.FFoodLossCost, ");
            sb.AppendLine(" (f.FPRICE - fcost.FFoodCost) as FFoodProfit, ");
            sb.AppendLine(" (case when f.FPRICE is null or f.FPRICE = 0 then 0 else (fcost.FFoodCost / f.FPRICE)*100 end) as FFoodCostRate, ");
            sb.AppendLine(" (case when f.FPRICE is null or f.FPRICE = 0 then 0 else ((f.FPRICE - fcost.FFoodCost) / f.FPRICE)*100 end) as FFoodProfitRate, ");
            sb.AppendLine(" (case when fcost.FFoodCost is null or fcost.FFoodCost = 0 then 0 else (fcost.FFoodLossCost / fcost.FFoodCost)*100 end) as FFoodLossRate, ");
            sb.AppendLine("        fg.FNAME FoodGroupName,f.FOODID as FFoodId,tbm.FMATERIALID,tbm.FNumber as FMaterialNumber,tbml.FNAME as FMaterialName,tbml.FSPECIFICATION as FSPECIFICATION,u.FNAME as FUnit,  uT.FPRECISION as FPRECISIONQTY,BC.FPRICEDIGITS as  FPRECISIONPRICE,BC.FAMOUNTDIGITS as  FPRECISIONAMOUNT, ");
            // The unit price spreads the line's reference cost over its wool quantity. For
            // example, FBASEREFCOST 3, FQty 2 and FUnitWoolQty 4 give 1.5.
            sb.AppendLine("        f.FNumber as FFoodNumber,bom.FBASEREFCOST * FQty/FUnitWoolQty as FUnitPrice,bom.FUNITWOOLQTY as FUNITWOOLQTY,bom.FRATE as FRate,f.FFORBIDSTATUS as FFoodFORBIDSTATUS, ");
            sb.AppendLine("        bom.FUNITNETQTY, --净料基本数量 ");
            sb.AppendLine("        (bom.FQTY * bom.FBASEREFCOST) as FCost,  --毛料成本 ");
            sb.AppendLine("        (bom.FNETQTY * bom.FBASEREFCOST) as FNetCost  --净料成本	 ");
            sb.AppendLine(" from POS_FOODDEF f ");
            sb.AppendLine(" left join POS_FOODDEF_L fl ");
            sb.AppendLine(string.Format("    on f.FOODID = fl.FOODID AND fl.FLOCALEID = {0} ", base.Context.UserLocale.LCID.ToString()));
            // Sums cost and loss per food over recipe versions flagged default, with document
            // status 'C' and forbid status 'A'. ISNULL makes a food whose recipe has no lines
            // report 0 rather than null.
            sb.AppendLine(@" LEFT JOIN (SELECT 
					            fmd.FFOODID foodid,
					            ISNULL(SUM(bom.FQTY * bom.FBASEREFCOST),0) AS FFoodCost,
					            ISNULL(SUM(bom.FLOSSQTY * bom.FBASEREFCOST),0) AS FFoodLossCost	
				            FROM  POS_FoodMaterialDef fmd
				            LEFT JOIN t_TALNOVEL_MaterialList  bom ON fmd.FID = bom.FID  
				            WHERE FISDEFAULT = 1 AND fmd.FDOCUMENTSTATUS = 'C' AND fmd.FFORBIDSTATUS = 'A'
				            GROUP BY fmd.FFOODID ) fcost  ");
            sb.AppendLine("    on f.FOODID = fcost.FOODID ");
            sb.AppendLine(" left join T_ORG_ORGANIZATIONS org ");
            sb.AppendLine("    on org.FOrgId = f.FUSEORGID ");
            sb.AppendLine(" left join T_ORG_ORGANIZATIONS_L orgl ");
            sb.AppendLine(string.Format("    on org.FOrgId = orgl.FOrgId AND orgl.FLOCALEID = {0} ", base.Context.UserLocale.LCID.ToString()));
            sb.AppendLine(" left join POS_FOODKIND_l fkl ");
            sb.AppendLine(string.Format("    on fkl.fid = f.KINDNO AND fkl.FLOCALEID = {0} ", base.Context.UserLocale.LCID.ToString()));
            sb.AppendLine(" left join POS_FOODKIND fk ");
            sb.AppendLine("    on  fk.FID = fkl.FID ");
            sb.AppendLine(" left join T_TALNOVEL_FOODGROUP_L fg ");
            sb.AppendLine(string.Format("    on f.FFOODGROUP = fg.FID AND fg.FLOCALEID = {0}", base.Context.UserLocale.LCID.ToString()));
            sb.AppendLine(" left join T_BD_DEPARTMENT dept ");
            sb.AppendLine("    on dept.FDEPTID = fk.DEPTID ");
            sb.AppendLine(" left join T_BD_DEPARTMENT_l dept_l ");
            sb.AppendLine(string.Format("    on dept_l.FDEPTID = dept.FDEPTID AND dept_l.FLOCALEID = {0} ", base.Context.UserLocale.LCID.ToString()));
            // The join repeats the fcost conditions, so the listed material lines come from the
            // same recipe versions whose totals fcost summed. With no matching version, the food
            // still appears once with null material columns.
            sb.AppendLine(" left join POS_FoodMaterialDef fmd ");
            sb.AppendLine("   on f.FOODID = fmd.FFOODID and fmd.FISDEFAULT = 1 AND fmd.FDOCUMENTSTATUS = 'C' and fmd.FFORBIDSTATUS = 'A'");

            sb.AppendLine(" left join t_TALNOVEL_MaterialList bom ");
            sb.AppendLine("    on bom.fid = fmd.fid ");
            sb.AppendLine(" left join T_BD_MATERIAL tbm ");
            sb.AppendLine("    on tbm.FMATERIALID = bom.FMATERIALID ");
            sb.AppendLine(" left join T_BD_MATERIAL_L tbml ");
            sb.AppendLine(string.Format("    on tbm.FMATERIALID = tbml.FMATERIALID AND tbml.FLOCALEID = {0} ", base.Context.UserLocale.LCID.ToString()));
            sb.AppendLine(" left join t_BD_MaterialBase base ");
            sb.AppendLine("    on tbm.FMATERIALID = base.FMATERIALID ");
            sb.AppendLine(" left join T_BD_UNIT_L u ");
            sb.AppendLine(string.Format("    on u.FUNITID = base.FBASEUNITID AND u.FLOCALEID = {0}", base.Context.UserLocale.LCID.ToString()));
            sb.AppendLine(" left join T_BD_UNIT uT ");
            sb.AppendLine("    on uT.FUNITID = base.FBASEUNITID ");
            sb.AppendLine(" left join T_DEBD_MATERIALDINING talnovel ");
            sb.AppendLine("    on tbm.FMATERIALID = talnovel.FMATERIALID ");
            // Price and amount precision are always read from the currency row with FCURRENCYID 1,
            // regardless of the food's organization.
            sb.AppendLine(" left join T_BD_CURRENCY BC ");
            sb.AppendLine("    on BC.FCURRENCYID=1 ");
            sb.AppendLine(" ) as food ");

            /*****************/
            if (!string.IsNullOrEmpty(filter.FilterParameter.FilterString))
            {
                sb.AppendLine(string.Format(" WHERE ({0}) {1}", filter.FilterParameter.FilterString, this.GetWhere(filter)));
            }
            else
            {
                sb.AppendLine(string.Format(" WHERE (1=1) {0} ", this.GetWhere(filter)));
            }
            // The outer query is closed here. The returned script only creates and fills
            // tmpRptTbl, and the caller appends the copy into the report table.
            sb.AppendLine(" ) as t; ");

            return sb.ToString();
        }
        #endregion





        #region 重写报表数据（将表头加入行数据）

        /// <summary>
        /// Post-processes the framework's result into a copy with the same columns. For every row
        /// whose rowid exceeds 1, the food's descriptive text is blanked and its food-level amounts
        /// and rates are set to 0. Each food's header data therefore appears only on its first
        /// material line. Rows with a null rowid, such as those without that value filled, are
        /// copied unchanged.
        /// </summary>
        protected override DataTable GetReportData(string tablename, IRptParams filter)
        {
            string groupLvlFieldName = base.ReportProperty.GroupSummaryInfoData.GroupLevelFieldName;
            string groupFieldName = base.ReportProperty.GroupSummaryInfoData.GroupingFieldName;
            DataTable resultData = base.GetReportData(tablename, filter);
            DataTable changeData = resultData.Clone();
            // An empty or missing result is returned as is, with no per-row work.
            if (resultData == null || resultData.Rows.Count == 0)
                return resultData;
            DataRow[] rows = resultData.Select();
            if (!(resultData.Columns.Contains(groupLvlFieldName)))
            {
                groupLvlFieldName = "";
            }
            for (int i = 0; i < rows.Length; i++)
            {
                if (!System.Convert.IsDBNull(rows[i]["rowid"]) && Convert.ToInt32(rows[i]["rowid"]) > 1)
                {
                    rows[i]["FOrgName"] = "";
                    rows[i]["FDeptNumber"] = "";
                    rows[i]["FFoodNumber"] = "";
                    rows[i]["FFoodName"] = "";
                    rows[i]["FDeptName"] = "";
                    rows[i]["FVersionNumber"] = "";
                    rows[i]["FFoodKindName"] = "";
                    rows[i]["FSaleCost"] = 0;
                    rows[i]["FFoodCost"] = 0;
                    rows[i]["FFoodLossCost"] = 0;
                    rows[i]["FFoodProfit"] = 0;
                    rows[i]["FFoodCostRate"] = 0;
                    rows[i]["FFoodProfitRate"] = 0;
                    rows[i]["FFoodLossRate"] = 0;
                }
                // ImportRow copies the possibly edited row into changeData, so the original
                // table's rows are not returned.
                changeData.ImportRow(rows[i]);
            }
            return changeData;
        }
        #endregion

        #region 根据过滤条件 拼接where条件

        /// <summary>
        /// Turns the custom filter into extra AND clauses for the inner result. Every range end is
        /// an inclusive string comparison on the chosen object's Number, with single quotes
        /// doubled. Status conditions are always appended. It also clears the filter's
        /// QuickFilterString, which affects the filter object shared with the framework.
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder sb = new StringBuilder();
            DynamicObject customData = filter.FilterParameter.CustomFilter;
            var groupFilter = filter.GetParentReportFilter();
            // The organisation value is a comma-separated id list, cleaned by GetOrgIdList. An
            // empty or fully unparsable list yields the always-false clause below, so the report
            // returns no rows rather than all organisations.
            string orgIds = GetDataByKey(customData, "FOrgId").Length > 0 ? GetOrgIdList(customData["FOrgId"].ToString()) : string.Empty;
            if (orgIds.Length > 0)
            {
                sb.AppendLine(string.Format(" AND FOrgId IN ({0}) ", orgIds));
            }
            else
            {
                sb.AppendLine(" AND 1<>1 ");
            }

            // Both the object and its Number must be present before a bound is added, so a
            // selected range end without a number leaves that side open.
            if (GetDataByKey(customData, "FBeginFoodNumber").Length > 0 && ((DynamicObject)customData["FBeginFoodNumber"])["Number"] != null)
            {
                sb.AppendLine(string.Format(" AND FFoodNumber >= '{0}' ", ((DynamicObject)customData["FBeginFoodNumber"])["Number"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(customData, "FEndFoodNumber").Length > 0 && ((DynamicObject)customData["FEndFoodNumber"])["Number"] != null)
            {
                sb.AppendLine(string.Format(" AND FFoodNumber <= '{0}' ", ((DynamicObject)customData["FEndFoodNumber"])["Number"].ToString().Replace("'", "''")));
            }

            if (GetDataByKey(customData, "FBeginDeptNumber").Length > 0 && ((DynamicObject)customData["FBeginDeptNumber"])["Number"] != null)
            {
                sb.AppendLine(string.Format(" AND FDeptNumber >= '{0}' ", ((DynamicObject)customData["FBeginDeptNumber"])["Number"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(customData, "FEndDeptNumber").Length > 0 && ((DynamicObject)customData["FEndDeptNumber"])["Number"] != null)
            {
                sb.AppendLine(string.Format(" AND FDeptNumber <= '{0}' ", ((DynamicObject)customData["FEndDeptNumber"])["Number"].ToString().Replace("'", "''")));
            }

            if (GetDataByKey(customData, "FBeginFoodCategory").Length > 0 && ((DynamicObject)customData["FBeginFoodCategory"])["Number"] != null)
            {
                sb.AppendLine(string.Format(" AND FFoodKindNumber >= '{0}' ", ((DynamicObject)customData["FBeginFoodCategory"])["Number"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(customData, "FEndFoodCategory").Length > 0 && ((DynamicObject)customData["FEndFoodCategory"])["Number"] != null)
            {
                sb.AppendLine(string.Format(" AND FFoodKindNumber <= '{0}' ", ((DynamicObject)customData["FEndFoodCategory"])["Number"].ToString().Replace("'", "''")));
            }

            if (GetDataByKey(customData, "FBeginMaterialId").Length > 0 && ((DynamicObject)customData["FBeginMaterialId"])["Number"] != null)
            {
                sb.AppendLine(string.Format(" AND FMaterialNumber >= '{0}' ", ((DynamicObject)customData["FBeginMaterialId"])["Number"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(customData, "FEndMaterialId").Length > 0 && ((DynamicObject)customData["FEndMaterialId"])["Number"] != null)
            {
                sb.AppendLine(string.Format(" AND FMaterialNumber <= '{0}' ", ((DynamicObject)customData["FEndMaterialId"])["Number"].ToString().Replace("'", "''")));
            }


            if (GetDataByKey(customData, "FBeginNumber").Length > 0 && ((DynamicObject)customData["FBeginNumber"])["Number"] != null)
            {
                sb.AppendLine(string.Format(" AND FVersionNumber >= '{0}' ", ((DynamicObject)customData["FBeginNumber"])["Number"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(customData, "FEndNumber").Length > 0 && ((DynamicObject)customData["FEndNumber"])["Number"] != null)
            {
                sb.AppendLine(string.Format(" AND FVersionNumber <= '{0}' ", ((DynamicObject)customData["FEndNumber"])["Number"].ToString().Replace("'", "''")));
            }
            // Only recipe versions with document status 'C' are ever listed, whatever the other
            // options say.
            sb.AppendLine(" and fbmdocustatus='C' ");    //档案新增只能数据库插入,故过滤非新增状态
            // The flags are compared as upper-cased text. Only the literal "FALSE" adds the status
            // 'A' condition, and any other value shows forbidden foods or versions.
            if (customData["FShowForbiddenFood"].ToString().ToUpper() == "FALSE")
            {
                sb.AppendLine("AND FFoodFORBIDSTATUS = 'A' ");
            }
            if (customData["FShowForbiddenVersion"].ToString().ToUpper() == "FALSE")
            {
                sb.AppendLine("AND fmbforbid = 'A' ");
            }
            // The quick filter is cleared so that it is not applied on top of these clauses.
            filter.FilterParameter.QuickFilterString = "";
            return sb.ToString();
        }

        /// <summary>
        /// Keeps only the parts that parse as long integers and rejoins them with commas. For
        /// example, "101, abc,102" gives "101,102", and an empty or all-invalid input gives an
        /// empty string.
        /// </summary>
        private static string GetOrgIdList(string value)
        {
            List<string> ids = new List<string>();
            foreach (string part in value.Split(','))
            {
                long id;
                if (long.TryParse(part.Trim(), out id))
                    ids.Add(id.ToString());
            }
            return string.Join(",", ids);
        }
        #endregion

        #region 报表插件内关闭报表事件
        /// <summary>
        /// Adds nothing to the base behaviour. Temporary table cleanup happens in
        /// CloseReportInstance instead.
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// Releases the temporary table name before letting the base finish closing the instance.
        /// </summary>
        public override void CloseReportInstance()
        {
            DropTmpTbl();
            base.CloseReportInstance();
        }

        #endregion

        #region 报表插件删除临时表
        /// <summary>
        /// Hands the name stored in tmpRptTbl back to the database service. Only the table from the
        /// last getRptData call is released, because each run overwrites the field.
        /// </summary>
        protected void DropTmpTbl()
        {
            IDBService service = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            service.DeleteTemporaryTableName(base.Context, new string[] { this.tmpRptTbl });
        }
        #endregion


        #region
        /// <summary>
        /// Lists the columns copied from tmpRptTbl into the report table. This includes the hidden
        /// id, number, rowid and precision columns that the decimal control, the repricing updates
        /// and GetReportData read. Adding a visible column means adding it here, in getRptData, and
        /// in GetReportHeaders.
        /// </summary>
        protected string GetRptFieldSql()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(" rowid, ");
            sb.AppendLine(" FDecimal, ");
            sb.AppendLine(" FOrgId, ");
            sb.AppendLine(" FOrgName, ");
            sb.AppendLine(" FOrgNumber, ");
            sb.AppendLine(" FDeptId, ");
            sb.AppendLine(" FDeptNumber, ");
            sb.AppendLine(" FDeptName, ");
            sb.AppendLine(" FFoodKindId, ");
            sb.AppendLine(" FFoodKindNumber, ");
            sb.AppendLine(" FFoodId, ");
            sb.AppendLine(" FFoodNumber, ");
            sb.AppendLine(" FFoodName, ");
            sb.AppendLine(" FVersionNumber, ");
            sb.AppendLine(" FFoodKindName, ");
            sb.AppendLine(" FSaleCost, ");
            sb.AppendLine(" FMaterialId, ");
            sb.AppendLine(" FMaterialNumber, ");
            sb.AppendLine(" FMaterialName, ");
            sb.AppendLine(" FSPECIFICATION, ");
            sb.AppendLine(" FUnit, ");
            sb.AppendLine(" FUNITWOOLQTY, ");
            sb.AppendLine(" FUnitPrice, ");
            sb.AppendLine(" FRate, ");

            sb.AppendLine(" FUNITNETQTY, ");
            sb.AppendLine(" FCost, ");
            sb.AppendLine(" FNetCost, ");
            sb.AppendLine(" FLossCost, ");
            sb.AppendLine(" FFoodCost, ");
            sb.AppendLine(" FFoodLossCost, ");
            sb.AppendLine(" FFoodProfit, ");
            sb.AppendLine(" FFoodProfitRate, ");
            sb.AppendLine(" FLossQty, ");
            sb.AppendLine(" FFoodCostRate, ");
            sb.AppendLine(" FFoodLossRate, ");
            sb.AppendLine(" FPRECISIONQTY, ");
            sb.AppendLine(" FPRECISIONPRICE, ");
            sb.AppendLine(" FPRECISIONAMOUNT ");

            return sb.ToString();
        }
        #endregion


        #region 重写合计求算列

        /// <summary>
        /// Declares how each numeric column is totalled in group rows. Quantities and costs are
        /// summed, unit price and yield rate are averaged, and the three percentage columns are
        /// marked None. Marking them None lets GetSummaryColumsSQL compute them from the group's
        /// sums instead of adding or averaging the row percentages.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> columns = new List<SummaryField>();
            SummaryField dcf = null;
            dcf = new SummaryField("FUNITWOOLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(dcf);

            dcf = new SummaryField("FUNITNETQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(dcf);

            dcf = new SummaryField("FUnitPrice", BOSEnums.Enu_SummaryType.AVG);
            columns.Add(dcf);

            dcf = new SummaryField("FRate", BOSEnums.Enu_SummaryType.AVG);
            columns.Add(dcf);

            dcf = new SummaryField("FCost", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(dcf);

            dcf = new SummaryField("FNetCost", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(dcf);

            dcf = new SummaryField("FLossCost", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(dcf);

            dcf = new SummaryField("FSaleCost", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(dcf);

            dcf = new SummaryField("FFoodProfit", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(dcf);

            dcf = new SummaryField("FFoodCost", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(dcf);

            dcf = new SummaryField("FFoodLossCost", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(dcf);

            dcf = new SummaryField("FLossQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(dcf);

            dcf = new SummaryField("FFoodProfitRate", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.None);
            columns.Add(dcf);

            dcf = new SummaryField("FFoodCostRate", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.None);
            columns.Add(dcf);

            dcf = new SummaryField("FFoodLossRate", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.None);
            columns.Add(dcf);

            return columns;
        }

        /// <summary>
        /// Emits one select expression per summary field, each followed by a comma, and removes the
        /// final comma at the end. DIFF fields and None fields with other keys emit nothing.
        /// </summary>
        protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            StringBuilder sb = new StringBuilder();
            foreach (SummaryField field in summaryFields)
            {
                BOSEnums.Enu_SummaryType summaryType = field.SummaryType;
                switch (summaryType)
                {
                    case BOSEnums.Enu_SummaryType.None:
                        // Group rates are ratios of group sums, not averages of row rates. For
                        // example, two foods with price 50 and 30 and cost 20 and 18 give
                        // (38/80)*100 = 47.5. Averaging the row rates of 40 and 60 would give 50
                        // instead.
                        if (field.Key == "FFoodProfitRate")
                        {
                            sb.AppendFormat("case when isnull(sum(FSaleCost),0) = 0 then 0 else isnull(sum(FFoodProfit),0)/ isnull(sum(FSaleCost),0)*100 end AS {0}", field.Key);
                            sb.Append(",");
                        }
                        else if (field.Key == "FFoodCostRate")
                        {
                            sb.AppendFormat("case when isnull(sum(FSaleCost),0) = 0 then 0 else isnull(sum(FFoodCost),0)/ isnull(sum(FSaleCost),0)*100 end AS {0}", field.Key);
                            sb.Append(",");
                        }
                        else if (field.Key == "FFoodLossRate")
                        {
                            sb.AppendFormat("case when isnull(sum(FFoodCost),0) = 0 then 0 else isnull(sum(FFoodLossCost),0)/ isnull(sum(FFoodCost),0)*100 end AS {0}", field.Key);
                            sb.Append(",");
                        }
                        else if (field.Key == "FRockOverRate")
                        {
                            sb.AppendFormat("case when isnull(sum(FTableNumSum),0) = 0 then 0 else isnull(CONVERT(DECIMAL(8,2),sum(FBillCount)),0)/ isnull(CONVERT(DECIMAL(8,2),sum(FTableNumSum)),0)-1 end AS {0}", field.Key);
                            sb.Append(",");
                        }
                        break;
                    case BOSEnums.Enu_SummaryType.DIFF:
                        break;
                    case BOSEnums.Enu_SummaryType.SUM:
                        sb.AppendFormat("SUM({0}) AS {0}", field.Key);
                        sb.Append(",");
                        break;
                    case BOSEnums.Enu_SummaryType.COUNT:
                        sb.AppendFormat("Count(*) AS {0}", field.Key);
                        sb.Append(",");
                        break;
                    case BOSEnums.Enu_SummaryType.MAX:
                        sb.AppendFormat("MAX({0}) AS {0}", field.Key);
                        sb.Append(",");
                        break;
                    case BOSEnums.Enu_SummaryType.MIN:
                        sb.AppendFormat("MIN({0}) AS {0}", field.Key);
                        sb.Append(",");
                        break;
                    case BOSEnums.Enu_SummaryType.AVG:
                        // AVG is rounded to 10 places. For unit price and yield rate, averaging
                        // includes every row in the group, including rows whose values were
                        // zeroed.
                        sb.AppendFormat("ROUND(AVG({0}),10) AS {0}", field.Key);
                        sb.Append(",");
                        break;
                    default:
                        break;
                }

            }
            sb.Remove(sb.Length - 1, 1);
            return sb.ToString();
        }
        #endregion


        #region 过滤条件特殊处理的方法

        /// <summary>
        /// Renders a range as "number(name)--number(name)". Only the start gives "number(name)--",
        /// only the end gives "--number(name)", and neither gives the localized text for all.
        /// Presence is judged by Number alone, so a missing Name prints as empty parentheses.
        /// </summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string result = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                result = GetDataByKey(from, "Number") + "(" + GetDataByKey(from, "Name") + ")";
                result += "--";
                result += GetDataByKey(to, "Number") + "(" + GetDataByKey(to, "Name") + ")";
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                result = GetDataByKey(from, "Number") + "(" + GetDataByKey(from, "Name") + ")";
                result += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                result = "--";
                result += GetDataByKey(to, "Number") + "(" + GetDataByKey(to, "Name") + ")";
            }
            else
                result = ResManager.LoadKDString("全部", "016053000000042");
            return result;
        }

        /// <summary>
        /// Renders a plain-text range with the same open-ended rules as GetTitleScrope, without the
        /// name parts. It calls Length directly on both arguments, so neither may be null.
        /// </summary>
        protected string GetTitleScropeStr(string from, string to)
        {
            string result = string.Empty;
            if (from.Length > 0 && to.Length > 0)
            {
                result = string.Format("{0}", from);
                result += "--";
                result += string.Format("{0}", to);
            }
            else if (from.Length > 0)
            {
                result = string.Format("{0}", from);
                result += "--";
            }
            else if (to.Length > 0)
            {
                result = "--";
                result += string.Format("{0}", to);
            }
            else
                result = ResManager.LoadKDString("全部", "016053000000042");
            return result;
        }

        /// <summary>
        /// Returns the property's text, or an empty string when the object or the value is null or
        /// whitespace. Any exception thrown while reading the key, such as a missing property, is
        /// swallowed and also yields an empty string.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            string result = string.Empty;
            try
            {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                    result = dy[key].ToString();
            }
            catch
            {
                result = string.Empty;
            }
            return result;
        }
        #endregion


        /// <summary>
        /// Set by getRptData on every build, read by BuilderReportSqlAndTempTable to select and
        /// truncate, and read by DropTmpTbl to release the name.
        /// </summary>
        protected string tmpRptTbl = string.Empty;//临时表名
    }



}
