/*
 * Builds a food cost analysis report on the Kingdee BOS report framework. For each food in the
 * selected organizations it shows sales for a date range and, for each material in the food's
 * default recipe, quantities and costs. BuilderReportSqlAndTempTable first calls getRptData, which
 * stores a new temporary table name in tmpRptTbl and returns a SELECT INTO that fills that table.
 * It then copies those rows into the framework's table with a sequence column, reprices materials
 * and recomputes food totals depending on the price source, and empties the intermediate table.
 * Row numbering per food (rowid) keeps food-level figures only on the first material row, and
 * CloseReportInstance releases the temporary table name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Text.RegularExpressions;

using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.App;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.Report;
using System.ComponentModel;
using Kingdee.BOS.Orm;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.App.BusiAnalysis.Report;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Common;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("食品实时成本分析报表客户端插件")]
    public class FoodActualCostRpt : TalnovelMaterialCommon
    {
        /// <summary>
        /// Name of the intermediate temporary table. It is empty until getRptData assigns it and is
        /// then read by BuilderReportSqlAndTempTable (as the copy source and the TRUNCATE target)
        /// and by DropTmpTbl, so getRptData must run first in every build.
        /// </summary>
        protected string tmpRptTbl = string.Empty;//临时表名称

        /// <summary>
        /// Enables group summaries so the summary fields from GetSummaryColumnInfo apply, marks the
        /// report as a normal report, names it in the user's locale and registers the decimal
        /// precision rules, all before the base initialization runs.
        /// </summary>
        public override void Initialize()
        {
            ReportProperty.IsGroupSummary = true;
            ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            // The LCID of the current user's locale is passed with the name so the same text is
            // returned whatever language the user has chosen.
            this.ReportProperty.ReportName = new LocaleValue("食品实时成本分析报表", base.Context.UserLocale.LCID);
            SetDecimalControl();//设置小数点保留位数
            base.Initialize();
        }

        /// <summary>
        /// Pairs each displayed numeric column with a precision column carried in every data row.
        /// Amounts follow FPRECISIONAMOUNT (currency amount digits), quantities follow
        /// FPRECISIONQTY (base unit precision), prices follow FPRECISIONPRICE (currency price
        /// digits), and the yield rate and the three percentage columns follow FDecimal, which
        /// getRptData fixes at 3. Every precision column named here must exist in the report table,
        /// and GetRptFieldSql selects all four.
        /// </summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> decimalFieldList = new List<DecimalControlField>();
            DecimalControlField decimalField;
            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "FSaleAmount";   //控制此列小数位数
            decimalField.DecimalControlFieldName = "FPRECISIONAMOUNT";    //根据此列小数位数来
            decimalFieldList.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "FIncomeAmountCost";   //控制此列小数位数
            decimalField.DecimalControlFieldName = "FPRECISIONAMOUNT";    //根据此列小数位数来
            decimalFieldList.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "FQty";   //控制此列小数位数
            decimalField.DecimalControlFieldName = "FPRECISIONQTY";    //根据此列小数位数来
            decimalFieldList.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "FUnitPrice";   //控制此列小数位数
            decimalField.DecimalControlFieldName = "FPRECISIONPRICE";    //根据此列小数位数来
            decimalFieldList.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "FRate";   //控制此列小数位数
            decimalField.DecimalControlFieldName = "FDecimal";    //根据此列小数位数来
            decimalFieldList.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "FNetQty";   //控制此列小数位数
            decimalField.DecimalControlFieldName = "FPRECISIONQTY";    //根据此列小数位数来
            decimalFieldList.Add(decimalField);

            decimalField = new DecimalControlField();
            // FCost is declared SqlDecimal in the header but still takes the amount digit count
            // here, like the other cost columns.
            decimalField.ByDecimalControlFieldName = "FCost";   //控制此列小数位数
            decimalField.DecimalControlFieldName = "FPRECISIONAMOUNT";    //根据此列小数位数来
            decimalFieldList.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "FNetCost";   //控制此列小数位数
            decimalField.DecimalControlFieldName = "FPRECISIONAMOUNT";    //根据此列小数位数来
            decimalFieldList.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "FLossCost";   //控制此列小数位数
            decimalField.DecimalControlFieldName = "FPRECISIONAMOUNT";    //根据此列小数位数来
            decimalFieldList.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "FFoodCost";   //控制此列小数位数
            decimalField.DecimalControlFieldName = "FPRECISIONAMOUNT";    //根据此列小数位数来
            decimalFieldList.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "FFoodLossCost";   //控制此列小数位数
            decimalField.DecimalControlFieldName = "FPRECISIONAMOUNT";    //根据此列小数位数来
            decimalFieldList.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "FFoodProfit";   //控制此列小数位数
            decimalField.DecimalControlFieldName = "FPRECISIONAMOUNT";    //根据此列小数位数来
            decimalFieldList.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "FFoodCostRate";   //控制此列小数位数
            decimalField.DecimalControlFieldName = "FDecimal";    //根据此列小数位数来
            decimalFieldList.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "FFoodProfitRate";   //控制此列小数位数
            decimalField.DecimalControlFieldName = "FDecimal";    //根据此列小数位数来
            decimalFieldList.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "FFoodLossRate";   //控制此列小数位数
            decimalField.DecimalControlFieldName = "FDecimal";    //根据此列小数位数来
            decimalFieldList.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "FLossQty";   //控制此列小数位数
            decimalField.DecimalControlFieldName = "FPRECISIONQTY";    //根据此列小数位数来
            decimalFieldList.Add(decimalField);

            decimalField = new DecimalControlField();
            // FSaleCost is a per-unit price, so it follows price digits rather than amount digits
            // even though it sits among the amount columns.
            decimalField.ByDecimalControlFieldName = "FSaleCost";   //控制此列小数位数
            decimalField.DecimalControlFieldName = "FPRECISIONPRICE";    //根据此列小数位数来
            decimalFieldList.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "FSaleAmountCost";   //控制此列小数位数
            decimalField.DecimalControlFieldName = "FPRECISIONAMOUNT";    //根据此列小数位数来
            decimalFieldList.Add(decimalField);

            // Assigning the list replaces any decimal rules the property held before.
            base.ReportProperty.DecimalControlFieldList = decimalFieldList;
        }

        /// <summary>
        /// Builds the title-line values from the custom filter: both dates as short date strings,
        /// five code ranges through GetTitleScrope, and the price-source text. An empty date gives
        /// GetDataByKey an empty string, and Convert.ToDateTime of an empty string throws
        /// FormatException, so both dates must be set.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;

            ReportTitles title = new ReportTitles();
            title.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
            title.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate")).ToShortDateString());
            // Each range field holds a base-data object or null. Casting null is allowed, and
            // GetDataByKey treats null as empty, so an unset pair produces the localized "all"
            // text.
            title.AddTitle("FFoodScope", GetTitleScrope((DynamicObject)customFilter["FBeginFoodNumber"], (DynamicObject)customFilter["FEndFoodNumber"]));
            title.AddTitle("FDeptScope", GetTitleScrope((DynamicObject)customFilter["FBeginDeptNumber"], (DynamicObject)customFilter["FEndDeptNumber"]));
            title.AddTitle("FFoodCategoryScope", GetTitleScrope((DynamicObject)customFilter["FBeginFoodCategory"], (DynamicObject)customFilter["FEndFoodCategory"]));
            title.AddTitle("FMaterialScope", GetTitleScrope((DynamicObject)customFilter["FBeginMaterialId"], (DynamicObject)customFilter["FEndMaterialId"]));
            title.AddTitle("FNumberScope", GetTitleScrope((DynamicObject)customFilter["FBeginNumber"], (DynamicObject)customFilter["FEndNumber"]));
            // ToString is called directly on the price source value, so that filter field must
            // hold a value whenever titles are built.
            title.AddTitle("FPriceSource", GetPriceSource(customFilter["FPriceSource"].ToString()));
            return title;
        }

        /// <summary>
        /// Declares the visible columns in display order. Text columns (organization through
        /// version number, then material and unit) have no storage type, while numeric columns pass
        /// a SqlStorageType and true. Each key names a column produced by GetRptFieldSql. Columns
        /// such as rowid, FDecimal, the precision columns and the accounting period keys are
        /// selected there but have no header here.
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
            // The food's unit sale price. Like the other food-level columns, it is nonzero only on
            // the first material row of each food.
            header.AddChild("FSaleCost", new LocaleValue("食品单价", base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            header.AddChild("FSaleAmount", new LocaleValue("销售数量", base.Context.UserLocale.LCID), SqlStorageType.SqlInt, true);
            header.AddChild("FIncomeAmountCost", new LocaleValue("实收总金额", base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            header.AddChild("FSaleAmountCost", new LocaleValue("销售总金额", base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            header.AddChild("FFoodProfit", new LocaleValue("食品利润", base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            header.AddChild("FFoodLossCost", new LocaleValue("食品耗损", base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            header.AddChild("FFoodCost", new LocaleValue("食品成本", base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            header.AddChild("FFoodCostRate", new LocaleValue("食品成本率(%)", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FFoodProfitRate", new LocaleValue("食品利润率(%)", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FFoodLossRate", new LocaleValue("食品损耗率(%)", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FMaterialNumber", new LocaleValue("物料编码", base.Context.UserLocale.LCID));
            header.AddChild("FMaterialName", new LocaleValue("物料名称", base.Context.UserLocale.LCID));
            header.AddChild("FUnit", new LocaleValue("基本单位", base.Context.UserLocale.LCID));
            header.AddChild("FUnitPrice", new LocaleValue("单价（基本单位）", base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            // Gross quantity of the material in base units, already multiplied by the number of
            // servings sold.
            header.AddChild("FQty", new LocaleValue("毛料数量（基本单位）", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FRate", new LocaleValue("出成率(%)", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FNetQty", new LocaleValue("净料数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FLossQty", new LocaleValue("损耗数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCost", new LocaleValue("毛料成本", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FNetCost", new LocaleValue("净料成本", base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            header.AddChild("FLossCost", new LocaleValue("损耗成本", base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);

            return header;
        }


        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // The sequence column orders rows by the user's sort string, or by FFoodId when none
            // is given. That ordering text is placed into the KSQL_SEQ format string.
            string seqSql = string.Format(KSQL_SEQ, string.IsNullOrEmpty(filter.FilterParameter.SortString) ? "FFoodId" : filter.FilterParameter.SortString);
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("/*dialect*/");
            // getRptData is called here, before the FROM clause below is formatted, because the
            // call assigns tmpRptTbl and that clause reads it.
            strSql.AppendLine(getRptData(filter));

            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(GetRptFieldSql());
            // Copies the rows into the framework's table. The column list from GetRptFieldSql ends
            // without a comma, so " , " joins it to the sequence expression.
            strSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}  ", seqSql, tableName, tmpRptTbl));

            // Convert.ToInt32 of a null value gives 0. Case by case: 1, 2 and 4 are zeroed and
            // then repriced; 3 keeps the recipe reference costs from getRptData; any other value,
            // including 0, is zeroed and never refilled.
            int PriceSource = Convert.ToInt32(filter.FilterParameter.CustomFilter["FPriceSource"]);//价格来源
            if (PriceSource != 3)
            {
                // Clears every price-based column and the food totals and rates. After this, a
                // material that finds no match in the price query stays at zero cost instead of
                // keeping its recipe reference cost.
                strSql.AppendLine(string.Format(@" Update {0} set 
                                                            FUnitPrice = 0,
                                                            FCost      = 0,
                                                            FNetCost   = 0,
                                                            FLossCost  = 0,
                                                            FFoodCost     = 0,
                                                            FFoodLossCost = 0,
                                                            FFoodProfit   = 0,
                                                            FFoodCostRate = 0,
                                                            FFoodProfitRate = 0,
                                                            FFoodLossRate = 0;  
                    ", tableName));
            }
            // Price update template: {0} is the table being updated, {1} the same table aliased a,
            // and {2} a price query aliased b that must return FMATERIALID and FIOPRICE. Example:
            // FIOPRICE 2.5, FQTY 10 and FNetQty 8 give FCost 25, FNetCost 20 and FLossCost 5. The
            // WHERE clause has no closing semicolon so that case 4 can append more match
            // conditions.
            string updateTemptable = @"Update {0} set 
                                                            FUnitPrice = FIOPRICE,
                                                            FCost      = FIOPRICE * FQTY,
                                                            FNetCost   = FIOPRICE * FNetQty,
                                                            FLossCost  = FIOPRICE * (FQTY - FNetQty)
                                                    From 
                                                    {1} a,({2}) b 
                                                   WHERE a.FMATERIALID = b.FMATERIALID ";

            // Recomputes food totals after repricing. The first statement sums FCost and FLossCost
            // per FFoodId over all material rows and writes them where rowid is 1. The second
            // statement derives profit and the three rates on every row; rows after the first had
            // income and food cost zeroed, so they get 0. Example: income 100, food cost 30 and
            // loss 6 give profit 70, cost rate 30, profit rate 70 and loss rate 20.
            string updateTemptable_1 = @"Update {0} set 
                                                            FFoodCost = c.FoodCost,
                                                            FFoodLossCost = c.FoodLossCost
                                                from
                                                            (
                                                                SELECT 
                                                                    FFoodId,
                                                                    SUM(FCost) as FoodCost ,
                                                                    SUM(FLossCost) as FoodLossCost
                                                                FROM {1} 
                                                                Group by FFoodId 
                                                            ) as c,{2} as d
                                                            WHERE rowid = 1 AND c.FFoodId = d.FFoodId;
                                                UPDATE {3} set 
                                                                FFoodProfit = (FIncomeAmountCost - FFoodCost),
                                                                FFoodCostRate = (case when FIncomeAmountCost is null or FIncomeAmountCost = 0 then 0 else (FFoodCost / FIncomeAmountCost) end)*100,
                                                                FFoodProfitRate = (case when FIncomeAmountCost is null or FIncomeAmountCost = 0 then 0 else ((FIncomeAmountCost - FFoodCost)/FIncomeAmountCost) end)*100,
                                                                FFoodLossRate = (case when FFoodCost is null or FFoodCost = 0 then 0 else (FFoodLossCost / FFoodCost) end)*100;";

            // Sources 1 and 2 match the in-stock or out-stock price by material only. Source 4
            // matches an average price on material plus accounting system, main org, policy, year,
            // period and stock org, the keys the ac join in getRptData resolved for the begin
            // date.
            switch (PriceSource)
            {
                case 1:
                    strSql.AppendLine(string.Format(updateTemptable + " ;",
                                    tableName,
                                    tableName,
                                    GetInStockPriceSQL())
                                    + string.Format(updateTemptable_1, tableName, tableName, tableName, tableName));
                    break;
                case 2:
                    strSql.AppendLine(string.Format(updateTemptable + " ;",
                                    tableName,
                                    tableName,
                                    GetOutStockPriceSQL())
                                    + string.Format(updateTemptable_1, tableName, tableName, tableName, tableName));
                    break;
                case 4:
                    strSql.AppendLine(string.Format(updateTemptable + @"AND b.FACCTSYSTEMID=a.FACCTSYSTEMID AND b.FFINORGID=a.FMAINORGID AND b.FACCTPOLICYID = a.FACCTPOLICYID AND b.FYEAR=a.FYEAR AND b.FPERIOD=a.FPERIOD AND b.FSTOCKORGID = a.FSTOCKORGID ;  
                    ",
                                    tableName,
                                    tableName,
                                    GetQcAvgPriceSql())
                                    + string.Format(updateTemptable_1, tableName, tableName, tableName, tableName));
                    break;
                default: break;
            }

            // Runs the whole batch at once. Statement order matters: tmpRptTbl is filled before
            // the copy, the copy happens before the zeroing, and the repricing comes before the
            // totals that sum the repriced costs.
            DBUtils.Execute(Context, strSql.ToString());

            strSql.Clear();
            // Empties the intermediate table once its rows are in tableName. Its name is released
            // only later, by DropTmpTbl.
            strSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));
            DBUtils.Execute(Context, strSql.ToString());
        }


        /// <summary>
        /// Returns, but does not run, a SELECT INTO that creates and fills a new temporary table
        /// with one row per food and recipe material line. The inner query joins each food to its
        /// name, per-serving recipe cost totals (fcost), organization, accounting period (ac),
        /// period sales (pbf), kind, department, default recipe (fmd), recipe lines (bom),
        /// material, base unit and currency precision. A second call replaces tmpRptTbl with a
        /// fresh name.
        /// </summary>
        protected string getRptData(IRptParams filter)
        {

            IDBService dbSrv = ServiceHelper.GetService<IDBService>();
            // The name is kept in the field so the SELECT INTO here, the copy and TRUNCATE in
            // BuilderReportSqlAndTempTable, and DropTmpTbl all refer to the same table.
            tmpRptTbl = dbSrv.CreateTemporaryTableName(Context);

            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(" select rowid,FOrgId,FOrgNumber,FOrgName,FDeptId,FDEPTNumber,FFoodKindId,FFoodKindNumber,FFoodId, ");
            strSql.AppendLine("        FFoodName,FVersionNumber, ");
            // On rows with rowid above 1, every food-level column is 0, so summing over a food
            // counts its sales and income once. Example: a food with three materials, 4 sold at
            // 12.5, has FSaleAmountCost 50 on row 1 and 0 on rows 2 and 3.
            strSql.AppendLine("        (case when rowid > 1 then 0 else (ISNULL(FSaleAmount,0)*FSaleCost) end) as FSaleAmountCost, ");
            strSql.AppendLine("        (case when rowid > 1 then 0 else FSaleAmount end) as FSaleAmount, ");
            strSql.AppendLine("        (case when rowid > 1 then 0 else FIncomeAmountCost end ) as FIncomeAmountCost, ");
            strSql.AppendLine("        (case when rowid > 1 then 0 else FMaterialAmountCost end ) as FMaterialAmountCost, ");
            strSql.AppendLine("        (case when rowid > 1 then 0 else (FIncomeAmountCost - FMaterialAmountCost) end) as FAmountProfit, ");
            // FProfitRate is computed on every row whenever income is positive, with no rowid
            // test. GetReportData then sets it to 0 on later rows.
            strSql.AppendLine("        (case when FIncomeAmountCost >0 then ((FIncomeAmountCost - FMaterialAmountCost) / FIncomeAmountCost * 100) else 0 end) as FProfitRate, ");
            strSql.AppendLine("        FDeptName, ");
            strSql.AppendLine("        FFoodKindName, ");
            strSql.AppendLine("        (case when rowid >1 then 0 else FSaleCost end) as FSaleCost, ");
            strSql.AppendLine("        (case when rowid >1 then 0 else FFoodCost end) as FFoodCost, ");
            strSql.AppendLine("        (case when rowid >1 then 0 else FFoodLossCost end) as FFoodLossCost, ");
            strSql.AppendLine("        (case when rowid >1 then 0 else (FIncomeAmountCost - FFoodCost) end) as FFoodProfit, ");
            // Rates are percentages. Example: food cost 30 against income 120 gives 25. Zero
            // income, or zero food cost for the loss rate, yields 0 instead of a division by zero.
            strSql.AppendLine("        (case when rowid >1 or FIncomeAmountCost = 0 then 0 else (FFoodCost / FIncomeAmountCost) end)*100 as FFoodCostRate, ");
            strSql.AppendLine("        (case when rowid >1 or FIncomeAmountCost = 0 then 0 else ((FIncomeAmountCost - FFoodCost)/FIncomeAmountCost)*100 end) as FFoodProfitRate, ");
            strSql.AppendLine("        (case when rowid >1 or FFoodCost = 0 then 0 else (FFoodLossCost / FFoodCost)*100 end) as FFoodLossRate, ");
            // Loss quantity and loss cost describe the material, so they are kept on every row
            // rather than only on row 1.
            strSql.AppendLine("        (FQty - FNetQty) as FLossQty, ");
            strSql.AppendLine("        FFoodNumber,FMATERIALID,FMaterialNumber,FSPECIFICATION,FMaterialName,FUnit,FQty,FUnitPrice,FRate,FFoodFORBIDSTATUS, ");
            // FDecimal is the constant 3 that SetDecimalControl uses for the rate columns. The
            // accounting system, org, policy, year and period columns carry through for the
            // average-price update.
            strSql.AppendLine("        FNetQty,FCost,FNetCost,(FCost - FNetCost) as FLossCost,3 as FDecimal,FACCTSYSTEMID,FMAINORGID,FACCTPOLICYID,FSTOCKORGID,FYEAR,FPERIOD ,FPRECISIONQTY,FPRECISIONPRICE,FPRECISIONAMOUNT ");
            strSql.AppendLine(string.Format("         into {0}", tmpRptTbl));
            strSql.AppendLine(" from ");
            strSql.AppendLine(" ( ");
            // ROW_NUMBER restarts for each FFoodId. Every row in a partition has the same order
            // key, so the query does not choose which material line gets rowid 1; it only
            // guarantees one row 1 per food. The WHERE clause appended later belongs to this
            // SELECT, so only rows that pass the filter are numbered.
            strSql.AppendLine(" select ROW_NUMBER() over(PARTITION by FFoodId order by FFoodId desc) as rowid,* from ");
            strSql.AppendLine(" (");
            // Sale price falls back to 0 when the food has none. FSaleAmount and FIncomeAmountCost
            // come from pbf: sales bill entries summed per food and organization for business
            // dates from the begin date to the end date inclusive.
            strSql.AppendLine(" select org.FOrgId,org.FNumber as FOrgNumber,orgl.FName as FOrgName,dept.FDeptId,dept.FNumber as FDEPTNumber,fk.FNumber as FFoodKindNumber,fk.Fid as FFoodKindId,fl.FNAME as FFoodName,fmd.FNUMBER FVersionNumber,fmd.fdocumentstatus fbmdocustatus,fmd.fforbidstatus fmbforbid,dept_l.FNAME as FDeptName,fkl.FNAME FFoodKindName,isnull(f.FPRICE,0) as FSaleCost, ");
            // fcost holds the per-serving cost of the default recipe, and multiplying by units
            // sold gives the period cost. Example: per-serving cost 3.2 and 50 sold give 160. When
            // there are no sales, ISNULL turns the count into 0, and so the cost.
            strSql.AppendLine(" (fcost.FFoodCost * ISNULL(FSaleAmount,0)) as FFoodCost, ");
            strSql.AppendLine(" (fcost.FFoodLossCost * ISNULL(FSaleAmount,0)) as FFoodLossCost, ");
            strSql.AppendLine("        fg.FNAME FoodGroupName,f.FOODID as FFoodId,tbm.FMATERIALID,tbm.FNumber as FMaterialNumber,tbml.FNAME as FMaterialName,tbml.FSPECIFICATION as FSPECIFICATION,u.FNAME as FUnit, ");
            // Recipe quantities are per serving and are scaled by FSaleAmount. FUnitPrice
            // multiplies the reference cost by FQty over FUnitWoolQty; example: reference cost 4,
            // FQty 2 and FUnitWoolQty 0.5 give 16. FUnitWoolQty must be nonzero for any row that
            // has a recipe line.
            strSql.AppendLine("        f.FNumber as FFoodNumber,bom.FBASEREFCOST * FQty/FUnitWoolQty as FUnitPrice,bom.FUnitWoolQty * ISNULL(FSaleAmount,0) as FQty,bom.FRATE as FRate,f.FFORBIDSTATUS as FFoodFORBIDSTATUS, ");
            strSql.AppendLine("        bom.FUnitNetQty * ISNULL(FSaleAmount,0) as FNetQty, --净料基本数量 ");
            // Example: recipe quantity 0.2 at reference cost 30 with 10 sold gives a gross cost of
            // 60.
            strSql.AppendLine("        (bom.FQty * bom.FBASEREFCOST) * ISNULL(FSaleAmount,0) as FCost,  --毛料成本 ");
            strSql.AppendLine("        (bom.FNetQty * bom.FBASEREFCOST) * ISNULL(FSaleAmount,0) as FNetCost,  --净料成本\t ");
            // Quantity precision comes from the base unit (uT.FPRECISION). Price and amount digits
            // come from the currency joined as BC.
            strSql.AppendLine("        FSaleAmount,ISNULL(FIncomeAmountCost,0) as FIncomeAmountCost,fcost.FFoodCost * ISNULL(FSaleAmount,0) as FMaterialAmountCost,FACCTSYSTEMID,FMAINORGID,ac.FACCTPOLICYID,FSTOCKORGID,FYEAR,FPERIOD,uT.FPRECISION as FPRECISIONQTY,BC.FPRICEDIGITS as  FPRECISIONPRICE,BC.FAMOUNTDIGITS as  FPRECISIONAMOUNT\t");
            strSql.AppendLine(" from POS_FOODDEF f ");
            strSql.AppendLine(" left join POS_FOODDEF_L fl ");
            strSql.AppendLine(string.Format("    on f.FOODID = fl.FOODID AND fl.FLOCALEID = {0}", Context.UserLocale.LCID.ToString()));
            // fcost sums quantity times reference cost and loss quantity times reference cost over
            // the lines of each food's default recipe, using document status 'C' (audited) and
            // forbid status 'A' (enabled). The conditions match the fmd join below, so the totals
            // and the material rows describe the same recipe.
            strSql.AppendLine(" LEFT JOIN (SELECT \r\n\t\t\t\t\tfmd.FFOODID foodid,\r\n\t\t\t\t\tISNULL(SUM(bom.FQTY * bom.FBASEREFCOST),0) AS FFoodCost,\r\n\t\t\t\t\tISNULL(SUM(bom.FLOSSQTY * bom.FBASEREFCOST),0) AS FFoodLossCost\t\r\n\t\t\t\tFROM  POS_FoodMaterialDef fmd\r\n\t\t\t\tLEFT JOIN t_TALNOVEL_MaterialList  bom ON fmd.FID = bom.FID  \r\n\t\t\t\tWHERE FISDEFAULT = 1 AND fmd.FDOCUMENTSTATUS = 'C' AND fmd.FFORBIDSTATUS = 'A'\r\n\t\t\t\tGROUP BY fmd.FFOODID ) fcost  ");
            strSql.AppendLine("    on f.FOODID = fcost.FOODID ");
            // A food's use organization becomes its report organization. The organization filter
            // in GetWhere and the sales match in pbf both rely on this id.
            strSql.AppendLine(" left join T_ORG_ORGANIZATIONS org ");
            strSql.AppendLine("    on org.FOrgId = f.FUSEORGID ");
            strSql.AppendLine(" left join T_ORG_ORGANIZATIONS_L orgl ");
            strSql.AppendLine(string.Format("    on org.FOrgId = orgl.FOrgId AND orgl.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            // ac finds, under each default and not-forbidden accounting system, the period whose
            // start and end dates contain the begin date, and keys it by stock org so it joins to
            // the food's organization. {0} becomes a short date string used as a literal column
            // value, and {1} becomes a KSQL datetime from GetKsqlDatetime.
            strSql.AppendLine(string.Format(@"left join (SELECT TBK.FACCTSYSTEMID,TBK.FMAINORGID, TBK.FACCTPOLICYID, 
                                                    AP.FYEAR,AP.FPERIOD,FSTOCKORGID,'{0}' AS FBEGINDATE 
                                                     FROM T_BD_ACCOUNTCALENDAR AC 
                                                     INNER JOIN T_BD_ACCOUNTPERIOD AP ON AC.FID=AP.FID 
                                                     INNER JOIN T_FA_ACCTPOLICY PL ON PL.FACCTCALENDARID = AC.FID
                                                     INNER JOIN 
                                                     ( 
                                                         SELECT TOAE.FACCTSYSTEMID,TOAE.FMAINORGID,TOAE.FDEFACCTPOLICY AS FACCTPOLICYID,TOAD.FSUBORGID as FSTOCKORGID
                                                         FROM T_ORG_ACCTSYSENTRY TOAE 
                                                         INNER JOIN T_ORG_ACCOUNTSYSTEM TOA ON TOAE.FACCTSYSTEMID=TOA.FACCTSYSTEMID 
                                                         LEFT JOIN T_ORG_ACCTSYSDETAIL TOAD ON TOAE.FENTRYID=TOAD.FENTRYID 
                                                         WHERE TOA.FISDEFAULT = '1' 
                                                        --AND TOAD.FSUBORGID= {0} 
                                                        AND TOA.FFORBIDORID = 0
                                                     )  TBK ON TBK.FACCTPOLICYID=PL.FACCTPOLICYID
                                                     AND AP.FPERIODSTARTDATE<={1} AND AP.FPERIODENDDATE>={1} ) as ac on org.FOrgId = ac.FSTOCKORGID",
                                                     Convert.ToDateTime(GetDataByKey(filter.FilterParameter.CustomFilter, "FBeginDate")).ToShortDateString(),
                                                     GetKsqlDatetime(Convert.ToDateTime(GetDataByKey(filter.FilterParameter.CustomFilter, "FBeginDate")))));
            //get by talnovel invoice true sales
            strSql.AppendLine(string.Format(@" left join (select b.FOrgID,be.FFoodId,Sum(be.fqty) as FSaleAmount,Sum(be.FAmount) as FIncomeAmountCost from T_TALNOVEL_POSSalesBill b left join T_TALNOVEL_POSSalesBillEntry be on b.FID = be.FID  
                                Where b.FBUSINESSDATE >= '{0}' AND  b.FBUSINESSDATE <= '{1}' 
                                group by be.FFoodId,b.FOrgID) as pbf 
                                 on pbf.FFoodId = f.FOODID and pbf.FOrgID = org.FOrgId ",
                                                     Convert.ToDateTime(GetDataByKey(filter.FilterParameter.CustomFilter, "FBeginDate")),
                                                     Convert.ToDateTime(GetDataByKey(filter.FilterParameter.CustomFilter, "FEndDate"))));
            // The food kind is joined through its localized row first and then the base row by the
            // same id. A kind with no name in the user's locale therefore also leaves
            // FFoodKindNumber and the department empty.
            strSql.AppendLine(" left join POS_FOODKIND_l fkl ");
            strSql.AppendLine(string.Format("    on fkl.fid = f.KINDNO AND fkl.FLOCALEID = {0}", Context.UserLocale.LCID.ToString()));
            strSql.AppendLine(" left join POS_FOODKIND fk ");
            strSql.AppendLine("    on  fk.FID = fkl.FID ");
            strSql.AppendLine(" left join T_TALNOVEL_FOODGROUP_L fg ");
            strSql.AppendLine(string.Format("    on f.FFOODGROUP = fg.FID AND fg.FLOCALEID = {0}", Context.UserLocale.LCID.ToString()));
            // The department comes from the food kind, not from the food, so the department range
            // in GetWhere selects foods by their kind's department.
            strSql.AppendLine(" left join T_BD_DEPARTMENT dept ");
            strSql.AppendLine("    on dept.FDEPTID = fk.DEPTID ");
            strSql.AppendLine(" left join T_BD_DEPARTMENT_l dept_l ");
            strSql.AppendLine(string.Format("    on dept_l.FDEPTID = dept.FDEPTID AND dept_l.FLOCALEID = {0}", Context.UserLocale.LCID.ToString()));
            // Joining only the default, audited and enabled recipe expands each food into one row
            // per recipe line. A food with no such recipe yields one row with null recipe columns,
            // and GetWhere's recipe status conditions then remove it.
            strSql.AppendLine(" left join POS_FoodMaterialDef fmd ");
            strSql.AppendLine("   on f.FOODID = fmd.FFOODID and  fmd.FISDEFAULT = 1 AND fmd.FDOCUMENTSTATUS = 'C' and fmd.FFORBIDSTATUS = 'A'");
            strSql.AppendLine(" left join t_TALNOVEL_MaterialList bom ");
            strSql.AppendLine("    on bom.fid = fmd.fid ");
            strSql.AppendLine(" left join T_BD_MATERIAL tbm ");
            strSql.AppendLine("    on tbm.FMATERIALID = bom.FMATERIALID ");
            strSql.AppendLine(" left join T_BD_MATERIAL_L tbml ");
            strSql.AppendLine(string.Format("    on tbm.FMATERIALID = tbml.FMATERIALID AND tbml.FLOCALEID = {0}", Context.UserLocale.LCID.ToString()));
            // The material base record supplies the base unit id, which feeds both the localized
            // unit name (u) and the unit precision (uT).
            strSql.AppendLine(" left join t_BD_MaterialBase base ");
            strSql.AppendLine("    on tbm.FMATERIALID = base.FMATERIALID ");
            strSql.AppendLine(" left join T_BD_UNIT_L u ");
            strSql.AppendLine(string.Format("    on u.FUNITID = base.FBASEUNITID AND u.FLOCALEID = {0}", Context.UserLocale.LCID.ToString()));
            strSql.AppendLine(" left join T_BD_UNIT uT ");
            strSql.AppendLine("    on uT.FUNITID = base.FBASEUNITID ");
            strSql.AppendLine(" left join T_DEBD_MATERIALDINING talnovel ");
            strSql.AppendLine("    on tbm.FMATERIALID = talnovel.FMATERIALID ");
            // Currency id 1 is joined to every row without any relation to the other tables,
            // supplying one price digit count and one amount digit count for the whole report.
            strSql.AppendLine(" left join T_BD_CURRENCY BC ");
            strSql.AppendLine("    on BC.FCURRENCYID=1 ");
            strSql.AppendLine(" ) as food ");
            // A platform filter string, when present, is wrapped in parentheses so that its OR
            // terms cannot merge with the AND conditions from GetWhere.
            if (!string.IsNullOrEmpty(filter.FilterParameter.FilterString))
            {
                strSql.AppendLine(string.Format(" WHERE ({0}) {1}", filter.FilterParameter.FilterString, GetWhere(filter)));
            }
            else
            {
                // With no platform filter, 1=1 gives GetWhere's leading AND something to attach
                // to.
                strSql.AppendLine(string.Format(" WHERE (1=1) {0} ", GetWhere(filter)));
            }
            // Closes the numbered subquery as t. The semicolon ends the SELECT INTO before the
            // copy statement appended after it.
            strSql.AppendLine(" ) as t; ");

            return strSql.ToString();
        }


        /// <summary>
        /// Reads rows through the base method, then on each row whose rowid is above 1 it blanks
        /// the food-level text and zeroes the food-level figures, so each food's descriptive
        /// columns show only on its first material row. Rows are changed in place and then imported
        /// into a clone of the table, which has the same schema.
        /// </summary>
        protected override DataTable GetReportData(string tablename, IRptParams filter)
        {
            string GroupLevelByFieldName = base.ReportProperty.GroupSummaryInfoData.GroupLevelFieldName;
            string GroupingFieldName = base.ReportProperty.GroupSummaryInfoData.GroupingFieldName;
            DataTable dt = base.GetReportData(tablename, filter);
            DataTable dtNew = dt.Clone();
            // An empty result is returned unchanged, without the blanking pass.
            if (dt == null || dt.Rows.Count == 0)
            {
                return dt;
            }
            DataRow[] rows = dt.Select();
            if (!dt.Columns.Contains(GroupLevelByFieldName))
            {
                GroupLevelByFieldName = "";
            }
            for (int i = 0; i < rows.Length; i++)
            {
                // Rows whose rowid is DBNull are left as they are. Every column written below must
                // exist in the table; FMaterialAmountCost, FAmountProfit and FProfitRate have no
                // header but are selected by GetRptFieldSql.
                if (!Convert.IsDBNull(rows[i]["rowid"]) && Convert.ToInt32(rows[i]["rowid"]) > 1)
                {
                    rows[i]["FOrgName"] = "";
                    rows[i]["FDeptNumber"] = "";
                    rows[i]["FFoodNumber"] = "";
                    rows[i]["FFoodName"] = "";
                    rows[i]["FDeptName"] = "";
                    rows[i]["FVersionNumber"] = "";
                    rows[i]["FFoodKindName"] = "";
                    rows[i]["FSaleAmount"] = 0;
                    rows[i]["FIncomeAmountCost"] = 0;
                    rows[i]["FMaterialAmountCost"] = 0;
                    rows[i]["FAmountProfit"] = 0;
                    rows[i]["FProfitRate"] = 0;
                    rows[i]["FSaleAmountCost"] = 0;
                    rows[i]["FFoodCost"] = 0;
                    rows[i]["FFoodLossCost"] = 0;
                    rows[i]["FFoodProfit"] = 0;
                    rows[i]["FFoodCostRate"] = 0;
                    rows[i]["FFoodProfitRate"] = 0;
                    rows[i]["FFoodLossRate"] = 0;
                }
            }
            // ImportRow copies each row's current values and row state into dtNew.
            foreach (DataRow row in rows)
            {
                dtNew.ImportRow(row);
            }

            return dtNew;

        }



        /// <summary>
        /// 获取SQL where子句
        /// </summary>
        /// <returns></returns>
        private string GetWhere(IRptParams filter)
        {
            // Each condition starts with AND, so the result can follow either the platform filter
            // or 1=1 in getRptData. Range bounds are inclusive and compare code strings, so 'F10'
            // sorts before 'F2'. Single quotes in codes are doubled before being placed inside the
            // literals.
            StringBuilder strWhere = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            var parentDy = filter.GetParentReportFilter();
            //组织
            if (GetDataByKey(customFilter, "FOrgId").Length > 0)
            {

                // Organization ids are reduced to digits and commas before going into the IN list;
                // example: '100001,100002' passes unchanged. With no organization selected, 1<>1
                // returns no rows instead of every organization.
                strWhere.AppendLine(string.Format(" AND FOrgId IN ({0}) ", Regex.Replace(customFilter["FOrgId"].ToString(), "[^0-9,]", "")));
            }
            else
                strWhere.AppendLine(" AND 1<>1 ");

            // A bound applies only when the filter holds a base-data object whose Number is set. A
            // missing bound leaves that side of the range open.
            if (GetDataByKey(customFilter, "FBeginFoodNumber").Length > 0 && ((DynamicObject)customFilter["FBeginFoodNumber"])["Number"] != null)//起始食品编码
            {
                strWhere.AppendLine(string.Format(" AND FFoodNumber >= '{0}' ", ((DynamicObject)customFilter["FBeginFoodNumber"])["Number"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(customFilter, "FEndFoodNumber").Length > 0 && ((DynamicObject)customFilter["FEndFoodNumber"])["Number"] != null)//截止食品编码
            {
                strWhere.AppendLine(string.Format(" AND FFoodNumber <= '{0}' ", ((DynamicObject)customFilter["FEndFoodNumber"])["Number"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(customFilter, "FBeginDeptNumber").Length > 0 && ((DynamicObject)customFilter["FBeginDeptNumber"])["Number"] != null)//起始部门
            {
                strWhere.AppendLine(string.Format(" AND FDeptNumber >= '{0}' ", ((DynamicObject)customFilter["FBeginDeptNumber"])["Number"].ToString().Replace("'", "''")));
            }

            if (GetDataByKey(customFilter, "FEndDeptNumber").Length > 0 && ((DynamicObject)customFilter["FEndDeptNumber"])["Number"] != null)//截止部门
            {
                strWhere.AppendLine(string.Format(" AND FDeptNumber <= '{0}' ", ((DynamicObject)customFilter["FEndDeptNumber"])["Number"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(customFilter, "FBeginFoodCategory").Length > 0 && ((DynamicObject)customFilter["FBeginFoodCategory"])["Number"] != null)//起始食品类别
            {
                strWhere.AppendLine(string.Format(" AND FFoodKindNumber >= '{0}' ", ((DynamicObject)customFilter["FBeginFoodCategory"])["Number"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(customFilter, "FEndFoodCategory").Length > 0 && ((DynamicObject)customFilter["FEndFoodCategory"])["Number"] != null)//截止食品类别
            {
                strWhere.AppendLine(string.Format(" AND FFoodKindNumber <= '{0}' ", ((DynamicObject)customFilter["FEndFoodCategory"])["Number"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(customFilter, "FBeginMaterialId").Length > 0 && ((DynamicObject)customFilter["FBeginMaterialId"])["Number"] != null)//起始物料
            {
                strWhere.AppendLine(string.Format(" AND FMaterialNumber >= '{0}' ", ((DynamicObject)customFilter["FBeginMaterialId"])["Number"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(customFilter, "FEndMaterialId").Length > 0 && ((DynamicObject)customFilter["FEndMaterialId"])["Number"] != null)//截止物料
            {
                strWhere.AppendLine(string.Format(" AND FMaterialNumber <= '{0}' ", ((DynamicObject)customFilter["FEndMaterialId"])["Number"].ToString().Replace("'", "''")));
            }


            // The version range compares the recipe code (fmd.FNUMBER), aliased FVersionNumber in
            // getRptData.
            if (GetDataByKey(customFilter, "FBeginNumber").Length > 0 && ((DynamicObject)customFilter["FBeginNumber"])["Number"] != null)//起始食品版本
            {
                strWhere.AppendLine(string.Format(" AND FVersionNumber >= '{0}' ", ((DynamicObject)customFilter["FBeginNumber"])["Number"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(customFilter, "FEndNumber").Length > 0 && ((DynamicObject)customFilter["FEndNumber"])["Number"] != null)//截止食品版本
            {
                strWhere.AppendLine(string.Format(" AND FVersionNumber <= '{0}' ", ((DynamicObject)customFilter["FEndNumber"])["Number"].ToString().Replace("'", "''")));
            }
            // Keeps only rows whose default recipe is audited and enabled. This also removes foods
            // with no recipe, because those columns are null there.
            strWhere.AppendLine(" and fbmdocustatus='C' and fmbforbid='A' ");
            // A boolean false prints as "False", so forbidden foods are excluded unless the option
            // is ticked. ToString requires the option to hold a value.
            if (customFilter["FShowForbiddenFood"].ToString().ToUpper() == "FALSE")
            {
                strWhere.AppendLine("AND FFoodFORBIDSTATUS = 'A' ");
            }
            // Clearing QuickFilterString changes the shared filter object, so anything that later
            // reads that property sees an empty string.
            filter.FilterParameter.QuickFilterString = "";
            return strWhere.ToString();
        }



        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// Releases the intermediate table name before the base instance cleanup runs.
        /// </summary>
        public override void CloseReportInstance()
        {
            DropTmpTbl();
            base.CloseReportInstance();
        }

        /// <summary>
        /// Passes the current tmpRptTbl to the DB service for deletion, so only the name most
        /// recently assigned by getRptData is covered.
        /// </summary>
        protected void DropTmpTbl()
        {
            IDBService dbSrv = ServiceHelper.GetService<IDBService>();
            dbSrv.DeleteTemporaryTableName(Context, new string[] { tmpRptTbl });
        }

        /// <summary>
        /// Column list for the copy into the framework table. Every name must be produced by
        /// getRptData. Beyond the displayed columns it carries rowid for GetReportData, FDecimal
        /// and the precision columns for SetDecimalControl, and the accounting keys for the
        /// average-price match. The last entry has no trailing comma because the caller appends the
        /// sequence column after " , ".
        /// </summary>
        protected string GetRptFieldSql()
        {
            StringBuilder strFieldSql = new StringBuilder();
            strFieldSql.AppendLine(" rowid, ");
            strFieldSql.AppendLine(" FDecimal, ");
            strFieldSql.AppendLine(" FOrgId, ");
            strFieldSql.AppendLine(" FOrgName, ");
            strFieldSql.AppendLine(" FOrgNumber, ");
            strFieldSql.AppendLine(" FDeptId, ");
            strFieldSql.AppendLine(" FDeptNumber, ");
            strFieldSql.AppendLine(" FDeptName, ");
            strFieldSql.AppendLine(" FFoodKindId, ");
            strFieldSql.AppendLine(" FFoodKindNumber, ");
            strFieldSql.AppendLine(" FFoodId, ");
            strFieldSql.AppendLine(" FFoodNumber, ");
            strFieldSql.AppendLine(" FFoodName, ");
            strFieldSql.AppendLine(" FVersionNumber, ");
            strFieldSql.AppendLine(" FSaleAmount, ");
            strFieldSql.AppendLine(" FSaleAmountCost, ");
            strFieldSql.AppendLine(" FIncomeAmountCost, ");
            strFieldSql.AppendLine(" FFoodCost, ");
            strFieldSql.AppendLine(" FFoodLossCost, ");
            strFieldSql.AppendLine(" FFoodProfit, ");
            strFieldSql.AppendLine(" FFoodProfitRate, ");
            strFieldSql.AppendLine(" FFoodCostRate, ");
            strFieldSql.AppendLine(" FFoodLossRate, ");
            strFieldSql.AppendLine(" FMaterialAmountCost, ");
            strFieldSql.AppendLine(" FAmountProfit, ");
            strFieldSql.AppendLine(" FProfitRate, ");
            strFieldSql.AppendLine(" FFoodKindName, ");
            strFieldSql.AppendLine(" FSaleCost, ");
            strFieldSql.AppendLine(" FMaterialId, ");
            strFieldSql.AppendLine(" FMaterialNumber, ");
            strFieldSql.AppendLine(" FMaterialName, ");
            strFieldSql.AppendLine(" FSPECIFICATION, ");
            strFieldSql.AppendLine(" FUnit, ");
            strFieldSql.AppendLine(" FQty, ");
            strFieldSql.AppendLine(" FUnitPrice, ");
            strFieldSql.AppendLine(" FRate, ");
            strFieldSql.AppendLine(" FNetQty, ");
            strFieldSql.AppendLine(" FCost, ");
            strFieldSql.AppendLine(" FNetCost, ");
            strFieldSql.AppendLine(" FLossCost, ");
            //过滤参数
            strFieldSql.AppendLine(" FACCTSYSTEMID, ");
            strFieldSql.AppendLine(" FMAINORGID, ");
            strFieldSql.AppendLine(" FACCTPOLICYID, ");
            strFieldSql.AppendLine(" FYEAR, ");
            strFieldSql.AppendLine(" FPERIOD, ");
            strFieldSql.AppendLine(" FSTOCKORGID, ");
            strFieldSql.AppendLine(" FLossQty ,");
            strFieldSql.AppendLine(" FPRECISIONQTY, ");
            strFieldSql.AppendLine(" FPRECISIONPRICE, ");
            strFieldSql.AppendLine(" FPRECISIONAMOUNT ");//精度

            return strFieldSql.ToString();
        }

        /// <summary>
        /// Quantities, costs and sales are summed, FUnitPrice and FRate are averaged, and the three
        /// rates use EXTEND so GetSummaryColumsSQL recomputes them from summed parts. Example: two
        /// foods with income 100 and 200 and food cost 30 and 80 give a subtotal cost rate of
        /// 110/300*100, about 36.67, not the 35 average of 30 and 40.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> lstSummaryField = new List<SummaryField>();
            SummaryField summaryField = null;

            summaryField = new SummaryField("FQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);

            summaryField = new SummaryField("FNetQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);

            summaryField = new SummaryField("FUnitPrice", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.AVG);
            lstSummaryField.Add(summaryField);

            summaryField = new SummaryField("FRate", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.AVG);
            lstSummaryField.Add(summaryField);

            summaryField = new SummaryField("FCost", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);

            summaryField = new SummaryField("FNetCost", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);

            summaryField = new SummaryField("FSaleAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);

            summaryField = new SummaryField("FIncomeAmountCost", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);

            summaryField = new SummaryField("FSaleAmountCost", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);

            summaryField = new SummaryField("FLossCost", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);

            // FSaleCost is a unit price but is summed, so a subtotal shows the total of the
            // first-row prices in its group.
            summaryField = new SummaryField("FSaleCost", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);

            summaryField = new SummaryField("FFoodProfit", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);

            summaryField = new SummaryField("FFoodCost", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);

            summaryField = new SummaryField("FFoodLossCost", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);

            summaryField = new SummaryField("FLossQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);

            summaryField = new SummaryField("FFoodProfitRate", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.EXTEND);
            lstSummaryField.Add(summaryField);

            summaryField = new SummaryField("FFoodCostRate", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.EXTEND);
            lstSummaryField.Add(summaryField);

            summaryField = new SummaryField("FFoodLossRate", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.EXTEND);
            lstSummaryField.Add(summaryField);

            return lstSummaryField;
        }

        /// <summary>
        /// Turns the summary list into a comma-separated select fragment, one expression per field
        /// aliased with the field key. EXTEND keys get a formula by name; FProfitRate also has one
        /// although GetSummaryColumnInfo does not list it. An EXTEND key without a formula, or a
        /// NONE field, adds nothing.
        /// </summary>
        protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            StringBuilder strSqlBuilder = new StringBuilder();
            foreach (SummaryField item in summaryFields)
            {
                switch (item.SummaryType)
                {
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.EXTEND:
                        if (item.Key == "FProfitRate")
                        {
                            strSqlBuilder.AppendFormat("case when isnull(sum(FIncomeAmountCost),0) = 0 then 0 else isnull(sum(FAmountProfit),0)/ isnull(sum(FIncomeAmountCost),0) * 100 end AS {0}", item.Key);
                            strSqlBuilder.Append(",");
                        }
                        else if (item.Key == "FFoodProfitRate")
                        {
                            // Profit rate uses summed profit over summed income; example: profit
                            // 140 over income 200 gives 70.
                            strSqlBuilder.AppendFormat("case when isnull(sum(FIncomeAmountCost),0) = 0 then 0 else isnull(sum(FFoodProfit),0)/ isnull(sum(FIncomeAmountCost),0)*100 end AS {0}", item.Key);
                            strSqlBuilder.Append(",");
                        }
                        else if (item.Key == "FFoodCostRate")
                        {
                            strSqlBuilder.AppendFormat("case when isnull(sum(FIncomeAmountCost),0) = 0 then 0 else isnull(sum(FFoodCost),0)/ isnull(sum(FIncomeAmountCost),0)*100 end AS {0}", item.Key);
                            strSqlBuilder.Append(",");
                        }
                        else if (item.Key == "FFoodLossRate")
                        {
                            // Loss rate is measured against food cost, not income; example: loss 6
                            // over cost 30 gives 20.
                            strSqlBuilder.AppendFormat("case when isnull(sum(FFoodCost),0) = 0 then 0 else isnull(sum(FFoodLossCost),0)/ isnull(sum(FFoodCost),0)*100 end AS {0}", item.Key);
                            strSqlBuilder.Append(",");
                        }
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.NONE:
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM:
                        strSqlBuilder.AppendFormat("SUM({0}) AS {0}", item.Key);
                        strSqlBuilder.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.COUNT:
                        strSqlBuilder.AppendFormat("Count(*) AS {0}", item.Key);
                        strSqlBuilder.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.MAX:
                        strSqlBuilder.AppendFormat("MAX({0}) AS {0}", item.Key);
                        strSqlBuilder.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.MIN:
                        strSqlBuilder.AppendFormat("MIN({0}) AS {0}", item.Key);
                        strSqlBuilder.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.AVG:
                        // Averages are rounded to ten places in SQL. The digits actually displayed
                        // come from SetDecimalControl.
                        strSqlBuilder.AppendFormat("ROUND(AVG({0}),10) AS {0}", item.Key);
                        strSqlBuilder.Append(",");
                        break;
                    default:
                        break;
                }
            }
            // Drops the final comma. With nothing appended, Length is 0 and Remove(-1, 1) throws
            // ArgumentOutOfRangeException, so at least one field must produce an expression.
            strSqlBuilder.Remove(strSqlBuilder.Length - 1, 1);
            return strSqlBuilder.ToString();
        }
        /// <summary>
        /// Formats a code range for the title as "code(name)--code(name)", leaving out a missing
        /// side but keeping the dashes, and uses the localized "all" text when neither bound has a
        /// number. Example: only an end bound F020 with name Soup gives "--F020(Soup)".
        /// </summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string TitleText = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                TitleText = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                TitleText += "--";
                TitleText += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                TitleText = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                TitleText += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                TitleText = "--";
                TitleText += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
                TitleText = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.POS);
            return TitleText;
        }


        /// <summary>
        /// Same layout as GetTitleScrope but for plain strings. Length is read directly, so neither
        /// argument may be null.
        /// </summary>
        protected string GetTitleScropeStr(string from, string to)
        {
            string TitleText = string.Empty;
            if (from.Length > 0 && to.Length > 0)
            {
                TitleText = string.Format("{0}", from);
                TitleText += "--";
                TitleText += string.Format("{0}", to);
            }
            else if (from.Length > 0)
            {
                TitleText = string.Format("{0}", from);
                TitleText += "--";
            }
            else if (to.Length > 0)
            {
                TitleText = "--";
                TitleText += string.Format("{0}", to);
            }
            else
                TitleText = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.POS);
            return TitleText;
        }


        #region 通用方法
        /// <summary>
        /// Returns the value's text, or an empty string when the object is null, the value is null
        /// or whitespace, or reading the key throws, so callers can test Length without null
        /// checks. Non-blank values keep any surrounding spaces.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            string data = string.Empty;
            try
            {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    data = dy[key].ToString();
                }
            }
            catch
            {
                data = string.Empty;
            }
            return data;
        }

        #endregion
    }

}
