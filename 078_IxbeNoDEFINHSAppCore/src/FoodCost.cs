/*
 * Calculates standard and actual food cost per restaurant dish for one accounting period and
 * dimension, entirely in SQL over session temporary tables. WizardCalFoodCost stores the context
 * and parameters in fields, then FoodCostCal runs a fixed chain: flag the header row, delete
 * earlier results, aggregate point-of-sale sales and recipe usage, price materials from the
 * period's outbound accounting, derive per-department usage rates, push costs down to material
 * rows and up to dish rows, and save. Each step reads table names and rows that earlier steps
 * wrote, so that order must be kept. GetCurrentAcctgId finds or creates the period header and is
 * the only code that assigns dimensionId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.Core.FIN;
using IxbeNo.DE.FIN.HS.Contracts;


namespace IxbeNo.DE.FIN.HS.App.Core
{
    /// <summary>
    /// One instance carries one run: every step reads the context, the parameters, dimensionId and
    /// the physical temp-table names from these fields instead of taking them as arguments, so two
    /// runs must not share an instance at the same time.
    /// </summary>
    public  class FoodCost:IFoodAcctgService
    {
        /// <summary>
        /// Timeout value handed to DBUtils.ExecuteWithTime by most statements here; SaveData and
        /// CalculateComboCost pass 0 instead of this constant.
        /// </summary>
        public const int COMMAND_TIMEOUT = 1000; 
        /// <summary>
        /// Physical name returned by CreateSessionTemplateTable for the dish summary template. Rows
        /// are keyed by shop, department, dish and combo; cost amounts, unit prices, profit and
        /// ratios are filled in later by UpdateFoodSummaryCost and read by SaveData.
        /// </summary>
        private String foodSummaryTableName;            //餐厅菜品核算汇总表
        /// <summary>
        /// Add-on (feel) sales per shop, department, dish, combo and feel id. Only its income is
        /// used later, summed per dish key and added to the dish income in SaveData.
        /// </summary>
        private String foodFeelSummaryTableName;        //餐厅菜品加料核算汇总表

        /// <summary>
        /// Recipe material usage per shop, department, dish, combo, material and unit. STANDARDQTY
        /// comes from sales; prices, costs and ACTUALQTY are merged in by the standard and actual
        /// cost steps, then copied to T_DEHS_FOODCOSTMATERIAL.
        /// </summary>
        private String foodMaterialTableName;           //菜品标准物料成本汇总表
        /// <summary>
        /// Same shape as the dish material table with FEELID added to the key; its rows are costed
        /// the same way and saved to T_DEHS_FEELCOSTMATERIAL.
        /// </summary>
        private String foodFeelMaterialTableName;       //菜品加料标准物料成本汇总表
        /// <summary>
        /// Filled by FoodSubstituteMaterialCost. Its standard quantities feed the department
        /// totals, and its actual cost is added to the dish actual cost with a standard cost of 0.
        /// </summary>
        private String substituteMaterialTableName;     //替代料标准物料成本汇总表

        /// <summary>
        /// One row per shop, department, department stock, material and unit holding standard total
        /// usage, actual total usage and the resulting rate FRATE that scales every recipe quantity
        /// for that department and material.
        /// </summary>
        private String deptMaterialCostTableName;      //部门物料成本系数表
        /// <summary>
        /// Only stock and material groups that more than one department row draws on; holds the
        /// shared standard total, the accounted quantity and the ratio used to split that quantity
        /// across the departments.
        /// </summary>
        private String deptMaterialMultiDeptCostTableName; //物料汇总多部门标准物料系数表
        /// <summary>
        /// Period outbound accounting per shop, stock, material and unit: summed quantity, summed
        /// amount and the average price amount divided by quantity, which is the price used for
        /// both standard and actual cost except where the zero-price fallback fills in.
        /// </summary>
        private String materialAcctgCostTableName;         //物料核算成本表
        /// <summary>
        /// Filled by FoodAuxCost; its ACTUALCOST per dish key is added to dish actual cost, and
        /// rows with a positive ACTUALCOST are saved to T_DEHS_AUXCOST.
        /// </summary>
        private String foodAuxTableName;                //辅料成本 T_DEHS_FOODAUX

        /// <summary>
        /// Staging copy of the rows inserted into T_DEHS_FOODCOST. Keeping them here lets each
        /// detail insert in SaveData find its new FID by joining on shop, department, dish and
        /// combo.
        /// </summary>
        private String tempFoodCostTableName;
        /// <summary>
        /// Shop, unit and material combinations used by dish recipes but absent from the accounting
        /// cost table; only filled when SetZeroPrice is set.
        /// </summary>
        private String noOutMaterialTalbeName;          //未出库物料合计表 记录未出库物料
        /// <summary>
        /// One latest non-zero price per shop and material for the combinations above, looked up in
        /// documents from the year before the period.
        /// </summary>
        private String noOutMaterialPriceTalbeName;     //未出库物料价格表
        /// <summary>
        /// Assigned only in GetCurrentAcctgId from T_HS_CalDimensions; the zero-price lookup in
        /// CalNOOutMaterialPrice filters document prices on it.
        /// </summary>
        private Int32 dimensionId;                      //核算领域标识

        private FoodAcctgParameters acctgParameters;    //核算参数
        private Context ctx;                            //上下文

        /// <summary>
        /// 餐厅引导核算
        /// </summary>
        public void WizardCalFoodCost(Context ctx,FoodAcctgParameters acctgParameters) {
            // Only the parameters are checked, and before any field is written, so a rejected call
            // leaves the instance's previous state as it was.
            if (acctgParameters == null) {
                throw new ArgumentNullException("acctgParameters核算参数为空");
            }
            // Both must be stored before FoodCostCal because none of the private steps take
            // arguments; they all read ctx and acctgParameters from these fields.
            this.ctx = ctx;
            this.acctgParameters = acctgParameters;
            FoodCostCal();
        }

        /// <summary>
        /// Resolves the dimension from the accounting system, financial organisation and policy
        /// ids, then returns the FID of the T_DEHS_FOODACCTG row for the current year, period and
        /// dimension, inserting that row first when none exists. It throws KDException when the
        /// three ids match no dimension. As a side effect it sets dimensionId, which the zero-price
        /// step reads later.
        /// </summary>
        public Int32 GetCurrentAcctgId(Context ctx,FoodAcctgParameters acctgParameters) {
            Int32 acctgId = 0;
            // A dimension is identified by the combination of accounting system, financial
            // organisation and policy; the three values are bound as parameters.
            String sql = "SELECT FDIMENSIONID FROM T_HS_CalDimensions WHERE FACCTSYSTEMID=@FACCTSYSTEMID AND FFINORGID=@FFINORGID AND FACCTPOLICYID=@FACCTPOLICYID";
            var sqlParams = new SqlParam[]{
                new SqlParam("@FACCTSYSTEMID",KDDbType.Int32,acctgParameters.AcctSystemID),
                new SqlParam("@FFINORGID",KDDbType.Int32,acctgParameters.FinOrgID),
                new SqlParam("@FACCTPOLICYID",KDDbType.Int32,acctgParameters.AcctPolicyId)
            };
            // -1 is passed as the fallback value so that the check below can catch a lookup that
            // yields no dimension.
            dimensionId = Kingdee.BOS.App.Data.DBUtils.ExecuteScalar<Int32>(ctx, sql, -1, sqlParams);
            if (dimensionId <= 0) {
                throw new KDException(String.Empty, String.Format("核算维度信息不存在，核算体系内码【{0}】，核算组织内码【{1}】，会计政策内码【{2}】。", acctgParameters.AcctSystemID, acctgParameters.FinOrgID, acctgParameters.AcctPolicyId));
            }
            // The sql and sqlParams built here are kept unchanged after the insert and executed
            // again to read back the new row's FID.
            sql = "SELECT FID FROM T_DEHS_FOODACCTG WHERE FYEAR=@FYEAR AND FPERIOD=@FPERIOD AND FDIMENSIONID=@FDIMENSIONID";
            sqlParams = new SqlParam[]{
                new SqlParam("@FYEAR",KDDbType.Int32,acctgParameters.CurYear),
                new SqlParam("@FPERIOD",KDDbType.Int32,acctgParameters.CurPeriod),
                new SqlParam("@FDIMENSIONID",KDDbType.Int32,dimensionId)
            };
            // With -1 as the fallback, a result of 0 or less sends control into the insert branch
            // below.
            acctgId = Kingdee.BOS.App.Data.DBUtils.ExecuteScalar<Int32>(ctx, sql, -1, sqlParams);
            //新增
            if (acctgId <= 0) {
                // Insert branch, reached only when no header row exists yet for this year, period
                // and dimension.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("INSERT  INTO T_DEHS_FOODACCTG");
                sb.AppendLine("        (FID ,");
                sb.AppendLine("         FYEAR ,");
                sb.AppendLine("         FPERIOD ,");
                sb.AppendLine("         FISACCTGING ,");
                sb.AppendLine("         FPERIODSTARTDATE ,");
                sb.AppendLine("         FPERIODENDDATE ,");
                sb.AppendLine("         FACCTGSTARTDATE ,");
                sb.AppendLine("         FACCTGENDDATE ,");
                sb.AppendLine("         FCOMPUTEID ,");
                sb.AppendLine("         FDIMENSIONID , ");
                sb.AppendLine("         FISACCTGFOROVER ) ");
                // The new FID is the highest existing FID plus one, or 1 when the table is empty;
                // for existing FIDs 1 to 7 the new row gets 8. FISACCTGING and FISACCTGFOROVER
                // start at 0, and both accounting timestamps and FCOMPUTEID are produced by the
                // database server rather than the application.
                sb.AppendLine("SELECT   ISNULL(MAX(FID),0) + 1  AS FID,");
                sb.AppendLine("         @FYEAR ,");
                sb.AppendLine("         @FPERIOD ,");
                sb.AppendLine("         0 AS FISACCTGING,");
                sb.AppendLine("         @FPERIODSTARTDATE,");
                sb.AppendLine("         @FPERIODENDDATE,");
                sb.AppendLine("         GETDATE() AS  FACCTGSTARTDATE,");
                sb.AppendLine("         GETDATE() AS FACCTGENDDATE ,");
                sb.AppendLine("         NEWID() AS FCOMPUTEID,");
                sb.AppendLine("         @FDIMENSIONID,");
                sb.AppendLine("         0  AS FISACCTGFOROVER     ");
                // An aggregate SELECT without GROUP BY returns exactly one row even over an empty
                // table, so this statement inserts exactly one header row each time it runs.
                sb.AppendLine("        FROM  T_DEHS_FOODACCTG");
                List<SqlParam> parameters = new List<SqlParam>();
                parameters.Add(new SqlParam("@FYEAR", KDDbType.Int32, acctgParameters.CurYear));
                parameters.Add(new SqlParam("@FPERIOD", KDDbType.Int32, acctgParameters.CurPeriod));
                parameters.Add(new SqlParam("@FPERIODSTARTDATE", KDDbType.DateTime, acctgParameters.PeriodStartDate));
                parameters.Add(new SqlParam("@FPERIODENDDATE", KDDbType.DateTime, acctgParameters.PeriodEndDate));
                parameters.Add(new SqlParam("@FDIMENSIONID", KDDbType.Int32, dimensionId));
                Kingdee.BOS.App.Data.DBUtils.Execute(ctx, sb.ToString(), parameters);
                // Re-runs the earlier lookup with the same parameters, now with 0 as the fallback,
                // so the caller gets the FID that the insert just created.
                acctgId = Kingdee.BOS.App.Data.DBUtils.ExecuteScalar<Int32>(ctx, sql, 0, sqlParams);
            }
            return acctgId;
        }

        /// <summary>
        /// Runs the whole calculation in a fixed order. Temp tables are created and dropped inside
        /// the session scope, while the header flags and the deletion of old results happen outside
        /// it. If any step throws, control leaves before AfterAcctg, so the header row keeps
        /// FISACCTGING = 1 with the start time written by BeforeAcctg.
        /// </summary>
        private void FoodCostCal() {
            // The header row is flagged as in progress before anything is deleted, so the flag is
            // already set while old results are being removed.
            BeforeAcctg();
            // Removes every cost row, and its detail rows, already saved under this AcctgId, so
            // running the same period again replaces its results instead of adding a second set.
            DeleteAcctgData();
            // Everything that creates, fills or drops session tables runs inside this scope.
            using (new SessionScope()) {
                // Must run first inside the scope: it assigns all the table-name fields that every
                // later step formats into its SQL.
                CreateSessionTemplateTable();
                // The two sales summaries and the two recipe expansions below provide the rows
                // that every later merge and join works on; a dish without sales lines gets no
                // summary row and so is never saved.
                InitializeFoodSummary();
                InitializeFoodFeelSummary();
                ExpandFoodMaterial();
                ExpandFoodFeelMaterial();
                //替代料核算
                FoodSubstituteMaterialCost subMaterialAcctg = new FoodSubstituteMaterialCost(ctx, acctgParameters);
                // Fills the substitute material table before CalDeptMaterialCost, which adds
                // substitute standard quantities into each department's total usage.
                subMaterialAcctg.SubstituteMaterialCostCal(substituteMaterialTableName);

                // These four steps depend on each other in this order: department standard totals,
                // period accounting quantities and prices, actual usage per department, then the
                // actual-to-standard rate per department row.
                CalDeptMaterialCost();                                          //部门物料标准系数
                CalMaterialAcctgCost();                                         //物料核算成本
                CalDeptActualQty();
                UpdateDeptMaterialCost();                                       //更新物料实际系数
                // The zero-price path needs the accounting cost table from CalMaterialAcctgCost to
                // find materials without a cost, and has to finish before UpdateStandardCost,
                // which applies the found prices to rows still at price 0.
                if (acctgParameters.SetZeroPrice) {
                    //获取0价格物料
                    GetNOOutMaterial();
                    //计算0价格
                    CalNOOutMaterialPrice();
                }
                // Standard cost is priced first; actual cost then uses the department rates from
                // UpdateDeptMaterialCost to turn standard quantities into actual quantities before
                // pricing them.
                UpdateStandardCost();                                           //更新标准成本
                UpdateActualCost();
                FoodAuxCost auxAcctg = new FoodAuxCost(ctx, acctgParameters);
                // The auxiliary cost step receives the current table names and runs after actual
                // costs are known; its output table is read by UpdateFoodSummaryCost and SaveData.
                auxAcctg.FoodAuxCostCal(materialAcctgCostTableName, deptMaterialCostTableName, foodSummaryTableName, foodAuxTableName, substituteMaterialTableName);
                // Summary amounts must be computed from the costed material, auxiliary and
                // substitute rows before SaveData copies the summary into T_DEHS_FOODCOST.
                UpdateFoodSummaryCost();                                        //更新汇总表成本
                SaveData();                                                     //插入到核算表
                // Dropping comes last so SaveData has finished reading every temp table it joins.
                DropTempTable();                                                //删除临时表
            }
            // Reached only when every step above succeeded; it clears the in-progress flag and
            // marks the period as calculated.
            AfterAcctg();
        }

        /// <summary>
        /// Looks up a fallback price for each shop and material recorded by GetNOOutMaterial. Six
        /// document kinds are unioned: sales outbound, miscellaneous delivery, the PRD and SUB
        /// material picking forms, damage outbound and the DE_SP_MATCUST form; only lines with a
        /// non-zero price, this dimension and a date in the year before the period qualify. Pairs
        /// with no such document get no price row, so the zero-price merges leave them as they are.
        /// </summary>
        private void CalNOOutMaterialPrice() {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(String.Format("INSERT  INTO {0}", noOutMaterialPriceTalbeName));
            sb.AppendLine("        ( FSHOPID ,");
            sb.AppendLine("          FMATERIALID ,");
            sb.AppendLine("          FBASEUNITID ,");
            sb.AppendLine("          FPrice");
            sb.AppendLine("        )");
            // The stock organisation of each document is written as FSHOPID, which is how these
            // prices are matched to recipe rows by shop.
            sb.AppendLine("        SELECT  fstockorgid FSHOPID ,");
            sb.AppendLine("                FMATERIALID ,");
            sb.AppendLine("                FBASEUNITID ,");
            sb.AppendLine("                FPrice");
            // The partition is by shop and material. So each shop and material pair gets one
            // price, from that shop's document with the newest FCREATEDATE. Example: if shop 1
            // and shop 2 both issued a material, each shop gets its own latest price.
            sb.AppendLine("        FROM    ( SELECT    ROW_NUMBER() OVER ( PARTITION BY fstockorgid, fmaterialId ORDER BY FCREATEDATE DESC ) AS rowid ,");
            sb.AppendLine("                            FMATERIALID ,");
            sb.AppendLine("                            FBASEUNITID ,");
            sb.AppendLine("                            fstockorgid ,");
            sb.AppendLine("                            FPrice ,");
            sb.AppendLine("                            FCREATEDATE");
            sb.AppendLine("                  FROM      ( SELECT    t1.FMATERIALID ,");
            sb.AppendLine("                                        t1.FBASEUNITID ,");
            sb.AppendLine("                                        t0.FSTOCKORGID fstockorgid ,");
            sb.AppendLine("                                        t0.FDATE fbilldate ,");
            sb.AppendLine("                                        t0.FCREATEDATE ,");
            sb.AppendLine("                                        c.FPrice");
            // Sales outbound lines; the object type filter keeps only documents of that type.
            sb.AppendLine("                              FROM      T_SAL_OUTSTOCK t0");
            sb.AppendLine("                                        INNER JOIN T_SAL_OUTSTOCKENTRY t1 ON t0.FID = t1.FID");
            sb.AppendLine("                                        INNER JOIN T_SAL_OUTSTOCKENTRY_C c ON t1.FENTRYID = c.FEntryId");
            // Documents dated from one year before the period start up to, but not including, the
            // start qualify, so the period's own documents are never used. Both bounds are
            // formatted into the SQL text, and each branch below repeats the same window.
            sb.AppendLine(String.Format("                              WHERE     ( ( t0.FDATE < '{0}' )", acctgParameters.PeriodStartDate.ToShortDateString()));
            sb.AppendLine(String.Format("                                          AND ( t0.FDATE >= '{0}' )", acctgParameters.PeriodStartDate.AddYears(-1).ToShortDateString()));
            sb.AppendLine("                                        )");
            sb.AppendLine("                                        AND t0.FOBJECTTYPEID = 'SAL_OUTSTOCK'");
            // Zero prices are filtered out so the newest-row pick below can never choose a zero
            // price for a material.
            sb.AppendLine("                                        AND c.FPRICE <> 0");
            // dimensionId is formatted in directly; it holds whatever GetCurrentAcctgId last set
            // on this instance.
            sb.AppendLine(String.Format("                                        AND c.FDIMENSIONID = {0}", dimensionId));
            // Limits candidates to shop and material pairs that GetNOOutMaterial found without an
            // accounting cost; the pair is matched on stock organisation and material only, not on
            // unit.
            sb.AppendLine("                                        AND EXISTS ( SELECT 1");
            sb.AppendLine("                                                     FROM   #T_DEHS_NOOUTMATERIAL d");
            sb.AppendLine("                                                     WHERE  d.FMATERIALID = t1.FMATERIALID");
            sb.AppendLine("                                                            AND d.FSHOPID = t0.FSTOCKORGID )");
            // UNION ALL keeps duplicates across document types. That is harmless because only the
            // newest row per shop and material survives the ROW_NUMBER filter.
            sb.AppendLine("                              UNION ALL");
            sb.AppendLine("                              SELECT    t1.FMATERIALID ,");
            sb.AppendLine("                                        t1.FBASEUNITID ,");
            sb.AppendLine("                                        t0.FSTOCKORGID fstockorgid ,");
            sb.AppendLine("                                        t0.FDATE fbilldate ,");
            sb.AppendLine("                                        t0.FCREATEDATE ,");
            sb.AppendLine("                                        c.FPrice");
            // Miscellaneous delivery lines, with the same date, price, dimension and pair
            // conditions as the sales branch.
            sb.AppendLine("                              FROM      T_STK_MISDELIVERY t0");
            sb.AppendLine("                                        INNER JOIN T_STK_MISDELIVERYENTRY t1 ON t0.FID = t1.FID");
            sb.AppendLine("                                        INNER JOIN T_STK_MISDELIVERYENTRY_C c ON c.FENTRYID = t1.FENTRYID");
            sb.AppendLine(String.Format("                              WHERE     ( ( t0.FDATE < '{0}' )", acctgParameters.PeriodStartDate.ToShortDateString()));
            sb.AppendLine(String.Format("                                          AND ( t0.FDATE >= '{0}' )", acctgParameters.PeriodStartDate.AddYears(-1).ToShortDateString()));
            sb.AppendLine("                                        )");
            sb.AppendLine("                                        AND t0.FOBJECTTYPEID = 'STK_MisDelivery'");
            sb.AppendLine("                                        AND c.FPRICE <> 0");
            sb.AppendLine(String.Format("                                        AND c.FDIMENSIONID = {0}", dimensionId));
            sb.AppendLine("                                        AND EXISTS ( SELECT *");
            sb.AppendLine("                                                     FROM   #T_DEHS_NOOUTMATERIAL d");
            sb.AppendLine("                                                     WHERE  d.FMATERIALID = t1.FMATERIALID");
            sb.AppendLine("                                                            AND d.FSHOPID = t0.FSTOCKORGID )");
            sb.AppendLine("                              UNION ALL");
            sb.AppendLine("                              SELECT    t1.FMATERIALID ,");
            sb.AppendLine("                                        t1.FBASEUNITID ,");
            sb.AppendLine("                                        t0.FSTOCKORGID fstockorgid ,");
            sb.AppendLine("                                        t0.FDATE fbilldate ,");
            sb.AppendLine("                                        t0.FCREATEDATE ,");
            sb.AppendLine("                                        c.FPrice");
            // Production material picking lines; here the form id rather than the object type
            // restricts the documents.
            sb.AppendLine("                              FROM      T_PRD_PICKMTRL t0");
            sb.AppendLine("                                        LEFT OUTER JOIN T_PRD_PICKMTRLDATA t1 ON t0.FID = t1.FID");
            sb.AppendLine("                                        INNER JOIN T_PRD_PICKMTRLDATA_C c ON c.FENTRYID = t1.FENTRYID");
            sb.AppendLine(String.Format("                              WHERE     ( ( t0.FDATE < '{0}' )", acctgParameters.PeriodStartDate.ToShortDateString()));
            sb.AppendLine(String.Format("                                          AND ( t0.FDATE >= '{0}' )", acctgParameters.PeriodStartDate.AddYears(-1).ToShortDateString()));
            sb.AppendLine("                                        )");
            sb.AppendLine("                                        AND t0.FFORMID = 'PRD_PickMtrl'");
            sb.AppendLine("                                        AND c.FPRICE <> 0");
            sb.AppendLine(String.Format("                                        AND c.FDIMENSIONID = {0}", dimensionId));
            sb.AppendLine("                                        AND EXISTS ( SELECT *");
            sb.AppendLine("                                                     FROM   #T_DEHS_NOOUTMATERIAL d");
            sb.AppendLine("                                                     WHERE  d.FMATERIALID = t1.FMATERIALID");
            sb.AppendLine("                                                            AND d.FSHOPID = t0.FSTOCKORGID )");
            sb.AppendLine("                              UNION ALL");
            sb.AppendLine("                              SELECT    t1.FMATERIALID ,");
            sb.AppendLine("                                        t1.FBASEUNITID ,");
            sb.AppendLine("                                        t0.FSTOCKORGID fstockorgid ,");
            sb.AppendLine("                                        t0.FDATE fbilldate ,");
            sb.AppendLine("                                        t0.FCREATEDATE ,");
            sb.AppendLine("                                        c.FPrice");
            sb.AppendLine("                              FROM      T_SUB_PICKMTRL t0");
            sb.AppendLine("                                        LEFT OUTER JOIN T_SUB_PICKMTRLDATA t1 ON t0.FID = t1.FID");
            sb.AppendLine("                                        INNER JOIN T_SUB_PICKMTRLDATA_C c ON c.FENTRYID = t1.FENTRYID");
            sb.AppendLine(String.Format("                              WHERE     ( ( t0.FDATE < '{0}' )", acctgParameters.PeriodStartDate.ToShortDateString()));
            sb.AppendLine(String.Format("                                          AND ( t0.FDATE >= '{0}' )", acctgParameters.PeriodStartDate.AddYears(-1).ToShortDateString()));
            sb.AppendLine("                                        )");
            sb.AppendLine("                                        AND t0.FFORMID = 'SUB_PickMtrl'");
            sb.AppendLine("                                        AND c.FPRICE <> 0");
            sb.AppendLine(String.Format("                                        AND c.FDIMENSIONID = {0}", dimensionId));
            sb.AppendLine("                                        AND EXISTS ( SELECT *");
            sb.AppendLine("                                                     FROM   #T_DEHS_NOOUTMATERIAL d");
            sb.AppendLine("                                                     WHERE  d.FMATERIALID = t1.FMATERIALID");
            sb.AppendLine("                                                            AND d.FSHOPID = t0.FSTOCKORGID )");
            sb.AppendLine("                              UNION ALL");
            sb.AppendLine("                              SELECT    t1.FMATERIALID ,");
            sb.AppendLine("                                        t1.FBASEUNITID ,");
            sb.AppendLine("                                        t0.FSTOCKORGID fstockorgid ,");
            sb.AppendLine("                                        t0.FDATE fbilldate ,");
            sb.AppendLine("                                        t0.FCREATEDATE ,");
            sb.AppendLine("                                        c.FPrice");
            // This branch filters only on date, price, dimension and the pair list; unlike the
            // other branches it has no form or object type condition.
            sb.AppendLine("                              FROM      t_SCMH_DamageOutStock t0");
            sb.AppendLine("                                        INNER JOIN t_SCMH_DamageOutStockEntry t1 ON t0.FID = t1.FID");
            sb.AppendLine("                                        INNER JOIN t_SCMH_DamageOutStockEntry_C c ON c.FENTRYID = t1.FENTRYID");
            sb.AppendLine(String.Format("                              WHERE     ( ( t0.FDATE < '{0}' )", acctgParameters.PeriodStartDate.ToShortDateString()));
            sb.AppendLine(String.Format("                                          AND ( t0.FDATE >= '{0}' )", acctgParameters.PeriodStartDate.AddYears(-1).ToShortDateString()));
            sb.AppendLine("                                        )");
            sb.AppendLine("                                        AND c.FPRICE <> 0");
            sb.AppendLine(String.Format("                                        AND c.FDIMENSIONID = {0}", dimensionId));
            sb.AppendLine("                                        AND EXISTS ( SELECT *");
            sb.AppendLine("                                                     FROM   #T_DEHS_NOOUTMATERIAL d");
            sb.AppendLine("                                                     WHERE  d.FMATERIALID = t1.FMATERIALID");
            sb.AppendLine("                                                            AND d.FSHOPID = t0.FSTOCKORGID )");
            sb.AppendLine("                              UNION ALL");
            sb.AppendLine("                              SELECT    t1.FMATERIALID ,");
            sb.AppendLine("                                        t1.FBASEUNITID ,");
            sb.AppendLine("                                        t0.FSTOCKORGID fstockorgid ,");
            sb.AppendLine("                                        t0.FDATE fbilldate ,");
            sb.AppendLine("                                        t0.FCREATEDATE ,");
            sb.AppendLine("                                        c.FPrice");
            // Lines from the same T_SP_MatCust table that CalMaterialAcctgCost checks for its
            // FISNOTACCOUNTING flag, restricted here to the DE_SP_MATCUST form.
            sb.AppendLine("                              FROM      T_SP_MatCust t0");
            sb.AppendLine("                                        LEFT OUTER JOIN T_SP_MatCustData t1 ON t0.FID = t1.FID");
            sb.AppendLine("                                        INNER JOIN T_SP_MatCustData_C c ON c.FENTRYID = t1.FEntryID");
            sb.AppendLine(String.Format("                              WHERE     ( ( t0.FDATE < '{0}' )", acctgParameters.PeriodStartDate.ToShortDateString()));
            sb.AppendLine(String.Format("                                          AND ( t0.FDATE >= '{0}' )", acctgParameters.PeriodStartDate.AddYears(-1).ToShortDateString()));
            sb.AppendLine("                                        )");
            sb.AppendLine("                                        AND t0.FFORMID = 'DE_SP_MATCUST'");
            sb.AppendLine("                                        AND c.FPRICE <> 0");
            sb.AppendLine(String.Format("                                        AND c.FDIMENSIONID = {0}", dimensionId));
            sb.AppendLine("                                        AND EXISTS ( SELECT *");
            sb.AppendLine("                                                     FROM   #T_DEHS_NOOUTMATERIAL d");
            sb.AppendLine("                                                     WHERE  d.FMATERIALID = t1.FMATERIALID");
            sb.AppendLine("                                                            AND d.FSHOPID = t0.FSTOCKORGID )");
            sb.AppendLine("                            ) T1");
            sb.AppendLine("                ) T2");
            // rowid = 1 keeps one row per shop and material, the one created most recently across
            // all six document types.
            sb.AppendLine("        WHERE   rowid = 1");
            // Inserts one row per shop and material at most, so the merges in UpdateStandardCost
            // find a single price per match.
            DBUtils.ExecuteWithTime(ctx, sb.ToString(),null,COMMAND_TIMEOUT);
        }

        /// <summary>
        /// Records every shop, unit and material in the dish recipe table that has no row in the
        /// accounting cost table for that same shop, unit and material. Department, stock, dish and
        /// combo are dropped, and DISTINCT leaves one row per combination; only dish recipes are
        /// checked, not add-on or substitute materials.
        /// </summary>
        private void GetNOOutMaterial() {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("      INSERT  INTO {0} ", noOutMaterialTalbeName);
            sb.AppendLine("        ( FSHOPID ,");
            sb.AppendLine("          FBASEUNITID ,");
            sb.AppendLine("          FMATERIALID");
            sb.AppendLine("        )");
            sb.AppendLine("        SELECT DISTINCT");
            sb.AppendLine("                SHOPID ,");
            sb.AppendLine("                BASEUNITID ,");
            sb.AppendLine("                MATERIALID");
            sb.AppendFormat("        FROM   {0} f  ", foodMaterialTableName);
            // A match on shop, unit and material in any stock counts as having a cost, so a
            // material accounted in one of the shop's stocks is never listed here.
            sb.AppendLine("  WHERE   NOT EXISTS ( SELECT 1");
            sb.AppendFormat("                             FROM   {0} m  ", materialAcctgCostTableName);
            sb.AppendLine("                             WHERE  m.FSHOPID = f.SHOPID");
            sb.AppendLine("                                    AND m.FBASEUNITID = f.BASEUNITID");
            sb.AppendLine("                                    AND m.FMATERIALID = f.MATERIALID )");
            DBUtils.ExecuteWithTime(ctx, sb.ToString(), null, COMMAND_TIMEOUT);
        }
        /// <summary>
        /// Sets FISACCTGING = 1 and writes the current server time into both the start and end
        /// timestamps of the header row.
        /// </summary>
        private void BeforeAcctg() {
            String sql = "UPDATE T_DEHS_FOODACCTG SET FISACCTGING=1,FACCTGSTARTDATE=GETDATE(),FACCTGENDDATE=GETDATE() WHERE FID=@FID";
            // The header row updated is the one named by acctgParameters.AcctgId; this method does
            // not look it up.
            var sqlParams = new SqlParam("@FID", KDDbType.Int32, acctgParameters.AcctgId);
            Kingdee.BOS.App.Data.DBUtils.Execute(ctx, sql, sqlParams);
        }
        /// <summary>
        /// Clears FISACCTGING, sets FISACCTGFOROVER and FISFOODCOSTBILL, and stamps the end time;
        /// FoodCostCal calls it after SaveData and DropTempTable have run.
        /// </summary>
        private void AfterAcctg() {
            String sql = "UPDATE T_DEHS_FOODACCTG SET FISACCTGING=0,FISACCTGFOROVER=1,FACCTGENDDATE=GETDATE(),FISFOODCOSTBILL='1' WHERE FID=@FID";
            var sqlParams = new SqlParam("@FID", KDDbType.Int32, acctgParameters.AcctgId);
            Kingdee.BOS.App.Data.DBUtils.Execute(ctx, sql, sqlParams);
        }
        /// <summary>
        /// Drops the listed session tables through the platform helper, one call per name, in the
        /// order of this list.
        /// </summary>
        private void DropTempTable() {
            foreach (var tempTableName in new List<String>() { foodSummaryTableName,foodFeelSummaryTableName, foodMaterialTableName,foodFeelMaterialTableName,substituteMaterialTableName, deptMaterialCostTableName, materialAcctgCostTableName, foodAuxTableName, deptMaterialMultiDeptCostTableName,noOutMaterialTalbeName,noOutMaterialPriceTalbeName}) {
                Kingdee.BOS.App.Data.DBUtils.DropSessionTemplateTable(ctx, tempTableName);
            }
        }
        /// <summary>
        /// Each call creates a session table from a template name and the SQL text from
        /// FoodCostTable, and returns the physical name that all later SQL formats in. The
        /// zero-price tables are created on every run, even when SetZeroPrice is false and they
        /// stay empty.
        /// </summary>
        private void CreateSessionTemplateTable() {
            foodSummaryTableName = Kingdee.BOS.App.Data.DBUtils.CreateSessionTemplateTable(ctx, "T_DEHS_FOODSUMMARY", FoodCostTable.CreateFoodSummaryTableSql());
            foodFeelSummaryTableName = Kingdee.BOS.App.Data.DBUtils.CreateSessionTemplateTable(ctx, "T_DEHS_FOODFEELSUMMARY", FoodCostTable.CreateFoodFeelSummaryTableSql());
            foodMaterialTableName = Kingdee.BOS.App.Data.DBUtils.CreateSessionTemplateTable(ctx, "T_DEHS_FOODMATERIAL", FoodCostTable.CreateFoodMaterialTableSql());
            foodFeelMaterialTableName = Kingdee.BOS.App.Data.DBUtils.CreateSessionTemplateTable(ctx, "T_DEHS_FOODFEELMATERIAL", FoodCostTable.CreateFoodFeelMaterialTableSql());
            substituteMaterialTableName = Kingdee.BOS.App.Data.DBUtils.CreateSessionTemplateTable(ctx, "T_DEHS_SUBSTITUTEMATERIAL", FoodCostTable.CreateSubstituteMaterialTableSql());
            deptMaterialCostTableName = Kingdee.BOS.App.Data.DBUtils.CreateSessionTemplateTable(ctx, "T_DEHS_DEPTMATERIALCOST", FoodCostTable.CreateDeptMaterialCostTableSql());
            materialAcctgCostTableName = Kingdee.BOS.App.Data.DBUtils.CreateSessionTemplateTable(ctx, "T_DEHS_MATERIALACCTGCOST", FoodCostTable.CreateMaterialAcctgCostTableSql());
            foodAuxTableName = Kingdee.BOS.App.Data.DBUtils.CreateSessionTemplateTable(ctx, "T_DEHS_FOODAUX", FoodCostTable.CreateFoodAuxTableSql());
            deptMaterialMultiDeptCostTableName = Kingdee.BOS.App.Data.DBUtils.CreateSessionTemplateTable(ctx, "T_DEHS_MULTIDEP", FoodCostTable.CreateDeptMaterialMultiDeptCost());

            // Staging table for SaveData, created here with the other session tables.
            tempFoodCostTableName = Kingdee.BOS.App.Data.DBUtils.CreateSessionTemplateTable(ctx, "TempFoodCost", FoodCostTable.CreateTempFoodCost());
            noOutMaterialTalbeName = Kingdee.BOS.App.Data.DBUtils.CreateSessionTemplateTable(ctx, "T_DEHS_NOOUTMATERIAL", FoodCostTable.CreateNoOutMaterialTalbeSql());
            noOutMaterialPriceTalbeName = Kingdee.BOS.App.Data.DBUtils.CreateSessionTemplateTable(ctx, "T_DEHS_NOOUTMATERIALPRICE", FoodCostTable.CreateNoOutMaterialPriceTalbeSql());
        }

        /// <summary>
        /// Assigns the same nine main table-name fields through FoodCostTest.CreateTable instead of
        /// the session helper; it does not assign the staging, no-outbound or no-outbound price
        /// table names.
        /// </summary>
        private void TestCreateSessionTemplateTable() {
            foodSummaryTableName = FoodCostTest.CreateTable(ctx, "T_DEHS_FOODSUMMARY", FoodCostTable.CreateFoodSummaryTableSql());
            foodFeelSummaryTableName = FoodCostTest.CreateTable(ctx, "T_DEHS_FOODFEELSUMMARY", FoodCostTable.CreateFoodFeelSummaryTableSql());
            foodMaterialTableName = FoodCostTest.CreateTable(ctx, "T_DEHS_FOODMATERIAL", FoodCostTable.CreateFoodMaterialTableSql());
            foodFeelMaterialTableName = FoodCostTest.CreateTable(ctx, "T_DEHS_FOODFEELMATERIAL", FoodCostTable.CreateFoodFeelMaterialTableSql());
            substituteMaterialTableName = FoodCostTest.CreateTable(ctx, "T_DEHS_SUBSTITUTEMATERIAL", FoodCostTable.CreateSubstituteMaterialTableSql());
            deptMaterialCostTableName = FoodCostTest.CreateTable(ctx, "T_DEHS_DEPTMATERIALCOST", FoodCostTable.CreateDeptMaterialCostTableSql());
            materialAcctgCostTableName = FoodCostTest.CreateTable(ctx, "T_DEHS_MATERIALACCTGCOST", FoodCostTable.CreateMaterialAcctgCostTableSql());
            foodAuxTableName = FoodCostTest.CreateTable(ctx, "T_DEHS_FOODAUX", FoodCostTable.CreateFoodAuxTableSql());
            deptMaterialMultiDeptCostTableName = FoodCostTest.CreateTable(ctx, "T_DEHS_MULTIDEP", FoodCostTable.CreateDeptMaterialMultiDeptCost());

        }
        /// <summary>
        /// 删除已核算过的数据
        /// </summary>
        private void DeleteAcctgData() {
            List<SqlParam> parameters = new List<SqlParam>();
            parameters.Add(new SqlParam("@FACCTGID", KDDbType.Int32, acctgParameters.AcctgId));
            List<Kingdee.BOS.App.Data.SqlObject> sqlList = new List<Kingdee.BOS.App.Data.SqlObject>();
            sqlList.Add(new Kingdee.BOS.App.Data.SqlObject(DeleteAcctgDataSQL(), parameters));
            DBUtils.ExecuteBatch(ctx, sqlList);
        }
        private String DeleteAcctgDataSQL() {
            StringBuilder sb = new StringBuilder();
            // Detail tables are cleared first because they are found through their parent's
            // FACCTGID; deleting T_DEHS_FOODCOST first would leave the old detail rows with
            // nothing to match.
            sb.AppendLine("DELETE FROM T_DEHS_FOODCOSTMATERIAL WHERE EXISTS (SELECT * FROM T_DEHS_FOODCOST FC WHERE FC.FID=T_DEHS_FOODCOSTMATERIAL.FCOSTID AND FC.FACCTGID=@FACCTGID)");
            sb.AppendLine("DELETE FROM T_DEHS_FEELCOSTMATERIAL WHERE EXISTS (SELECT * FROM T_DEHS_FOODCOST FC WHERE FC.FID=T_DEHS_FEELCOSTMATERIAL.FCOSTID AND FC.FACCTGID=@FACCTGID)");
            sb.AppendLine("DELETE FROM T_DEHS_AUXCOST WHERE EXISTS (SELECT * FROM T_DEHS_FOODCOST FC WHERE FC.FID=T_DEHS_AUXCOST.FCOSTID AND FC.FACCTGID=@FACCTGID)");
            sb.AppendLine("DELETE FROM T_DEHS_SUBSTITUTE WHERE EXISTS (SELECT * FROM T_DEHS_FOODCOST FC WHERE FC.FID=T_DEHS_SUBSTITUTE.FCOSTID AND FC.FACCTGID=@FACCTGID)");
            sb.AppendLine("DELETE FROM T_DEHS_FOODCOST WHERE FACCTGID=@FACCTGID");
            return sb.ToString();
        }

        /// <summary>
        /// 餐厅销售汇总表 T_DEHS_FOODSUMMARY
        /// </summary>
        private void InitializeFoodSummary() {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("INSERT  INTO {0}", foodSummaryTableName);
            sb.AppendLine("        ( SHOPID ,");
            sb.AppendLine("          DEPTID ,");
            sb.AppendLine("          FOODID ,");
            sb.AppendLine("          COMBOID ,");
            sb.AppendLine("          COSTQTY ,");
            sb.AppendLine("          INCOMEAMT ");
            sb.AppendLine("        )");
            sb.AppendLine("        SELECT  b.FORGID SHOPID ,");
            sb.AppendLine("                b.FDEPTID DEPTID ,");
            sb.AppendLine("                be.FFOODID FOODID ,");
            // A missing combo becomes 0 so that the later joins, which compare COMBOID with =,
            // still match; a NULL key would match nothing.
            sb.AppendLine("                ISNULL(be.FFOODCOMBINEID,0) AS COMBOID,");
            // Returns on 'B' bills subtract from both quantity and income; a missing amount counts
            // as 0.
            sb.AppendLine("                SUM(CASE  b.FBILLMARK WHEN 'B' THEN 0-be.FQTY ELSE be.FQTY END) COSTQTY ,");
            sb.AppendLine("                SUM(CASE  b.FBILLMARK WHEN 'B' THEN 0-isnull(be.FAMOUNT,0) ELSE isnull(be.FAMOUNT,0) END) INCOMEAMT");   //收入不含加料
            sb.AppendLine("        FROM    T_TALNOVEL_POSSalesBill b ");
            // Only lines with a positive quantity are taken; the sign comes from the bill mark
            // alone.
            sb.AppendLine("        INNER JOIN T_TALNOVEL_POSSalesBillEntry be ON be.FID = b.FID AND be.FQTY > 0");
            sb.AppendLine("        INNER JOIN T_ORG_ACCTSYSDETAIL D  ON D.FSUBORGID = b.FORGID");
            sb.AppendLine("        INNER JOIN  T_ORG_ACCTSYSENTRY E ON D.FENTRYID=E.FENTRYID");
            // The organisation filter goes through the accounting system detail and entry tables;
            // the policy is compared as text to FACCTPOLICYLST.
            sb.AppendFormat("      WHERE  b.FDOCUMENTSTATUS = 'C' and E.FACCTSYSTEMID={0} and E.FMAINORGID={1} and E.FACCTPOLICYLST='{2}' ", acctgParameters.AcctSystemID, acctgParameters.FinOrgID, acctgParameters.AcctPolicyId);
            // The period start and end are formatted into the SQL text; because both bounds are
            // inclusive, a bill dated exactly on the end value is counted.
            sb.AppendFormat("      and   b.FISENDDAY = 1 and  b.FBUSINESSDATE >= '{0}' AND b.FBUSINESSDATE <= '{1}' ", acctgParameters.PeriodStartDate, acctgParameters.PeriodEndDate);
            sb.AppendLine("        GROUP BY b.FORGID ,");
            sb.AppendLine("                b.FDEPTID ,");
            sb.AppendLine("                be.FFOODID ,");
            sb.AppendLine("                be.FFOODCOMBINEID ");
            DBUtils.ExecuteWithTime(ctx, sb.ToString(), null, COMMAND_TIMEOUT);
        }

        /// <summary>
        /// 餐厅菜品加料汇总 T_DEHS_FOODFEELSUMMARY
        /// </summary>
        private void InitializeFoodFeelSummary() {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("INSERT  INTO {0}", foodFeelSummaryTableName);
            sb.AppendLine("        ( SHOPID ,");
            sb.AppendLine("          DEPTID ,");
            sb.AppendLine("          FOODID ,");
            sb.AppendLine("          COMBOID ,");
            sb.AppendLine("          FEELID ,");
            sb.AppendLine("          QTY ,");
            sb.AppendLine("          INCOMEAMT");
            sb.AppendLine("        )");
            sb.AppendLine("        SELECT  b.FORGID SHOPID ,");
            sb.AppendLine("                b.FDEPTID DEPTID ,");
            sb.AppendLine("                be.FFOODID FOODID ,");
            sb.AppendLine("                ISNULL(be.FFOODCOMBINEID,0) AS COMBOID,");
            sb.AppendLine("                bse.FFEELID FEELID ,");
            // Add-on quantity and income follow the same 'B' sign rule; a missing add-on amount
            // counts as 0.
            sb.AppendLine("                SUM(CASE  b.FBILLMARK WHEN 'B' THEN 0-bse.FFEELQTY ELSE bse.FFEELQTY END) QTY ,");
            sb.AppendLine("                SUM(CASE  b.FBILLMARK WHEN 'B' THEN 0-isnull(bse.FFEELAMOUNT,0) ELSE isnull(bse.FFEELAMOUNT,0) END) INCOMEAMT");
            sb.AppendLine("        FROM    T_TALNOVEL_POSSalesBill b ");
            sb.AppendLine("        INNER JOIN T_TALNOVEL_POSSalesBillEntry be ON be.FID = b.FID AND be.FQTY > 0");
            // Joins sub-lines to their parent line by entry id; each add-on keeps the parent's
            // dish and combo so its income lands on that dish.
            sb.AppendLine("        INNER JOIN T_TALNOVEL_POSSalesBillSubEntry bse ON bse.FEntryID=be.FEntryID and bse.FFEELQTY>0 ");
            sb.AppendLine("        INNER JOIN T_ORG_ACCTSYSDETAIL D  ON D.FSUBORGID = b.FORGID");
            sb.AppendLine("        INNER JOIN  T_ORG_ACCTSYSENTRY E ON D.FENTRYID=E.FENTRYID");
            sb.AppendFormat("      WHERE  b.FDOCUMENTSTATUS = 'C' and E.FACCTSYSTEMID={0} and E.FMAINORGID={1} and E.FACCTPOLICYLST='{2}' ", acctgParameters.AcctSystemID, acctgParameters.FinOrgID, acctgParameters.AcctPolicyId);
            sb.AppendFormat("      and   b.FISENDDAY = 1 and  b.FBUSINESSDATE >= '{0}' AND b.FBUSINESSDATE <= '{1}' ", acctgParameters.PeriodStartDate, acctgParameters.PeriodEndDate);
            sb.AppendLine("        GROUP BY b.FORGID ,");
            sb.AppendLine("                b.FDEPTID ,");
            sb.AppendLine("                be.FFOODID ,");
            sb.AppendLine("                be.FFOODCOMBINEID, ");
            sb.AppendLine("                bse.FFEELID");
            DBUtils.ExecuteWithTime(ctx, sb.ToString(), null, COMMAND_TIMEOUT);
        }

        /// <summary>
        /// 菜谱明细展开 T_DEHS_FOODMATERIAL
        /// </summary>
        private void ExpandFoodMaterial() {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("INSERT  INTO {0}", foodMaterialTableName);
            sb.AppendLine("        ( SHOPID ,");
            sb.AppendLine("          DEPTID ,");
            sb.AppendLine("          FOODID ,");
            sb.AppendLine("          COMBOID ,");
            sb.AppendLine("          MATERIALID ,");
            sb.AppendLine("          BASEUNITID ,");
            sb.AppendLine("          STANDARDQTY ");
            sb.AppendLine("        )");
            // The outer query sums both sources per key; without it one key could appear twice,
            // once from each source.
            sb.AppendLine("        SELECT SHOPID,DEPTID,FOODID,COMBOID,FMATERIALID,FBASEUNITID,SUM(STANDARDQTY) STANDARDQTY");
            sb.AppendLine("        FROM(");
            sb.AppendLine("        SELECT  b.FORGID SHOPID ,");
            sb.AppendLine("                b.FDEPTID DEPTID ,");          //点单部门
            sb.AppendLine("                bd.FDETAILFOODNUMBER FOODID ,");
            sb.AppendLine("                bd.FDETAILCOMBINEID COMBOID ,");
            sb.AppendLine("                bd.FDETAILMATERIALNUMBER FMATERIALID ,");
            sb.AppendLine("                bd.FBASEDETAILUNIT FBASEUNITID ,");
            // Quantities on 'B' bills are negated, so returns reduce the standard usage instead of
            // adding to it.
            sb.AppendLine("                CASE  b.FBILLMARK WHEN 'B' THEN 0-bd.FBASEQTY ELSE bd.FBASEQTY END AS STANDARDQTY ");
            sb.AppendLine("                FROM    T_TALNOVEL_POSSalesBill b");  //餐厅消费明细表
            sb.AppendLine("                INNER JOIN T_TALNOVEL_POSSalesMaterialDetail bd ON bd.FID = b.FID");
            sb.AppendLine("        INNER JOIN T_ORG_ACCTSYSDETAIL D  ON D.FSUBORGID = b.FORGID");
            sb.AppendLine("        INNER JOIN  T_ORG_ACCTSYSENTRY E ON D.FENTRYID=E.FENTRYID");
            // FDETAILFEELID = 0 keeps only plain dish usage; rows with an add-on id go to the feel
            // material table instead.
            sb.AppendLine("        WHERE   b.FDOCUMENTSTATUS = 'C' AND bd.FBASEQTY > 0 AND bd.FDETAILFEELID = 0");
            sb.AppendFormat("      and E.FACCTSYSTEMID={0} and E.FMAINORGID={1} and E.FACCTPOLICYLST='{2}' ", acctgParameters.AcctSystemID, acctgParameters.FinOrgID, acctgParameters.AcctPolicyId);
            sb.AppendFormat("      and  b.FISENDDAY = 1 and  b.FBUSINESSDATE >= '{0}' AND b.FBUSINESSDATE <= '{1}' ", acctgParameters.PeriodStartDate, acctgParameters.PeriodEndDate);
            // The second source uses different column names for the same meanings; the select list
            // maps them onto the same output columns so the union lines up.
            sb.AppendFormat(@"   UNION ALL SELECT b.FORGID SHOPID ,
                                        b.FDEPTID DEPTID ,
                                        bd.FFoodId FOODID ,
                                        bd.FCOMBINEID COMBOID ,
                                        bd.FMATERIALID FMATERIALID ,
                                        bd.FBASEUNIT FBASEUNITID ,
                                        CASE  b.FBILLMARK WHEN 'B' THEN 0-bd.FQTY ELSE bd.FQTY END AS STANDARDQTY 
                                        FROM  T_TALNOVEL_POSSalesBill b
                                        INNER JOIN T_TALNOVEL_POSSalesBillMaterial bd ON bd.FID = b.FID
                                        INNER JOIN T_ORG_ACCTSYSDETAIL D  ON D.FSUBORGID = b.FORGID
                                        INNER JOIN  T_ORG_ACCTSYSENTRY E ON D.FENTRYID=E.FENTRYID 
                                        WHERE  b.FDOCUMENTSTATUS = 'C' AND bd.FQTY > 0 AND bd.FFEELID = 0");
            sb.AppendFormat("      and E.FACCTSYSTEMID={0} and E.FMAINORGID={1} and E.FACCTPOLICYLST='{2}' ", acctgParameters.AcctSystemID, acctgParameters.FinOrgID, acctgParameters.AcctPolicyId);
            sb.AppendFormat("      and  b.FISENDDAY = 1 and  b.FBUSINESSDATE >= '{0}' AND b.FBUSINESSDATE <= '{1}' ", acctgParameters.PeriodStartDate, acctgParameters.PeriodEndDate);
            // FFoodId > 0 belongs to the second branch's WHERE, so bill material rows without a
            // dish are skipped; the first branch has no such test.
            sb.AppendFormat(@"  AND FFoodId > 0) ST
                            GROUP BY SHOPID,DEPTID,FOODID,COMBOID,FMATERIALID,FBASEUNITID");


            DBUtils.ExecuteWithTime(ctx, sb.ToString(), null, COMMAND_TIMEOUT);
        }

        /// <summary>
        /// 菜谱加料明细展开 T_DEHS_FOODFEELMATERIAL
        /// </summary>
        private void ExpandFoodFeelMaterial() {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("INSERT  INTO {0}", foodFeelMaterialTableName);
            sb.AppendLine("        ( SHOPID ,");
            sb.AppendLine("          DEPTID ,");
            sb.AppendLine("          FOODID ,");
            sb.AppendLine("          COMBOID ,");
            sb.AppendLine("          FEELID ,");
            sb.AppendLine("          MATERIALID ,");
            sb.AppendLine("          BASEUNITID ,");
            sb.AppendLine("          STANDARDQTY");
            sb.AppendLine("        )");
            // Grouping includes FEELID, so the same material used by two different add-ons of one
            // dish stays in two rows.
            sb.AppendLine("        SELECT SHOPID,DEPTID,FOODID,COMBOID,FEELID,FMATERIALID,FBASEUNITID,SUM(STANDARDQTY) STANDARDQTY");
            sb.AppendLine("        FROM(");
            sb.AppendLine("        SELECT  b.FORGID SHOPID ,");
            sb.AppendLine("                b.FDEPTID DEPTID ,");  //部门
            sb.AppendLine("                bd.FDETAILFOODNUMBER FOODID ,");
            sb.AppendLine("                bd.FDETAILCOMBINEID COMBOID ,");
            sb.AppendLine("                bd.FDETAILFEELID FEELID ,");
            sb.AppendLine("                bd.FDETAILMATERIALNUMBER FMATERIALID ,");
            sb.AppendLine("                bd.FBASEDETAILUNIT FBASEUNITID ,");
            sb.AppendLine("                CASE  b.FBILLMARK WHEN 'B' THEN 0-bd.FBASEQTY ELSE bd.FBASEQTY END AS STANDARDQTY ");
            sb.AppendLine("                FROM    T_TALNOVEL_POSSalesBill b");   //餐厅消费明细表
            sb.AppendLine("                INNER JOIN T_TALNOVEL_POSSalesMaterialDetail bd ON bd.FID = b.FID");
            sb.AppendLine("        INNER JOIN T_ORG_ACCTSYSDETAIL D  ON D.FSUBORGID = b.FORGID");
            sb.AppendLine("        INNER JOIN  T_ORG_ACCTSYSENTRY E ON D.FENTRYID=E.FENTRYID");
            sb.AppendLine("        WHERE   b.FDOCUMENTSTATUS = 'C' AND bd.FBASEQTY > 0 AND bd.FDETAILFEELID >0");
            sb.AppendFormat("      and E.FACCTSYSTEMID={0} and E.FMAINORGID={1} and E.FACCTPOLICYLST='{2}' ", acctgParameters.AcctSystemID, acctgParameters.FinOrgID, acctgParameters.AcctPolicyId);
            sb.AppendFormat("      and   b.FISENDDAY = 1 and  b.FBUSINESSDATE >= '{0}' AND b.FBUSINESSDATE <= '{1}'", acctgParameters.PeriodStartDate, acctgParameters.PeriodEndDate);
            sb.AppendFormat(@"      UNION ALL SELECT b.FORGID SHOPID ,
                                        b.FDEPTID DEPTID ,
                                        bd.FFoodId FOODID ,
                                        bd.FCOMBINEID COMBOID ,
                                        bd.FFEELID FEELID ,
                                        bd.FMATERIALID FMATERIALID ,
                                        bd.FBASEUNIT FBASEUNITID ,
                                        CASE  b.FBILLMARK WHEN 'B' THEN 0-bd.FQTY ELSE bd.FQTY END AS STANDARDQTY 
                                        FROM  T_TALNOVEL_POSSalesBill b
                                      INNER JOIN T_TALNOVEL_POSSalesBillMaterial bd ON bd.FID = b.FID 
                                      INNER JOIN T_ORG_ACCTSYSDETAIL D  ON D.FSUBORGID = b.FORGID
                                      INNER JOIN  T_ORG_ACCTSYSENTRY E ON D.FENTRYID=E.FENTRYID
                                      WHERE   b.FDOCUMENTSTATUS = 'C' AND bd.FQTY > 0 AND bd.FFEELID >0");
            sb.AppendFormat("      and E.FACCTSYSTEMID={0} and E.FMAINORGID={1} and E.FACCTPOLICYLST='{2}' ", acctgParameters.AcctSystemID, acctgParameters.FinOrgID, acctgParameters.AcctPolicyId);
            sb.AppendFormat("      and   b.FISENDDAY = 1 and  b.FBUSINESSDATE >= '{0}' AND b.FBUSINESSDATE <= '{1}'", acctgParameters.PeriodStartDate, acctgParameters.PeriodEndDate);
            // As in ExpandFoodMaterial, the dish-id test applies only to the bill material branch.
            sb.AppendFormat(@"  AND FFoodId > 0) ST
                            GROUP BY SHOPID,DEPTID,FOODID,COMBOID,FEELID,FMATERIALID,FBASEUNITID");

            DBUtils.ExecuteWithTime(ctx, sb.ToString(), null, COMMAND_TIMEOUT);
        }



        /// <summary>
        /// 计算物料系数
        /// </summary>
        /// <remarks>计算物料系数分录 FStandardTotalUseQty</remarks>
        private void CalDeptMaterialCost(){
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(" INSERT INTO {0}", deptMaterialCostTableName);
            sb.AppendLine("         (");
            sb.AppendLine("         FSHOPID ,");
            sb.AppendLine("         FDEPTID ,");
            sb.AppendLine("         FSTOCKID ,");
            sb.AppendLine("         FMATERIALID ,");
            sb.AppendLine("         FBASEUNITID ,");
            sb.AppendLine("         FCOSTPROPERTY ,");
            sb.AppendLine("         FSTANDARDTOTALUSEQTY   --会计期间内物料标准总用量");
            sb.AppendLine("         )");
            sb.AppendLine(" SELECT SHOPID ,");
            sb.AppendLine("        s.DEPTID ,");
            // The department's stock becomes FSTOCKID; CalDeptActualQty matches accounting
            // quantities to department rows through this stock.
            sb.AppendLine("        m.fdeptstockid FSTOCKID ,");
            sb.AppendLine("        s.MATERIALID ,");
            sb.AppendLine("        s.BASEUNITID ,");
            sb.AppendLine("        md.FCOSTPROPERTY ,");
            sb.AppendLine("        FSTANDARDTOTALUSEQTY ");
            sb.AppendLine("       from ( ");
            sb.AppendLine(" SELECT SHOPID ,");
            sb.AppendLine("        DEPTID ,");
            sb.AppendLine("        MATERIALID ,");
            sb.AppendLine("        BASEUNITID ,");
            sb.AppendLine("        SUM(FSTANDARDTOTALUSEQTY) FSTANDARDTOTALUSEQTY");
            sb.AppendLine("       from ( ");
            sb.AppendLine(" SELECT  M.SHOPID ,");
            sb.AppendLine("        M.DEPTID ,");
            sb.AppendLine("        M.MATERIALID ,");
            sb.AppendLine("        M.BASEUNITID ,");
            sb.AppendLine("        M.STANDARDQTY FSTANDARDTOTALUSEQTY");
            sb.AppendFormat(" FROM    {0} M", foodMaterialTableName);
            sb.AppendLine(" UNION ALL");
            sb.AppendLine(" SELECT  M.SHOPID ,");
            sb.AppendLine("        M.DEPTID ,");
            sb.AppendLine("        M.MATERIALID ,");
            sb.AppendLine("        M.BASEUNITID ,");
            sb.AppendLine("        M.STANDARDQTY FSTANDARDTOTALUSEQTY");
            sb.AppendFormat(" FROM    {0} M", foodFeelMaterialTableName);
            sb.AppendLine(" UNION ALL");
            sb.AppendLine(" SELECT  M.SHOPID ,");
            sb.AppendLine("        M.DEPTID ,");
            sb.AppendLine("        M.MATERIALID ,");
            sb.AppendLine("        M.BASEUNITID ,");
            sb.AppendLine("        M.STANDARDQTY FSTANDARDTOTALUSEQTY");
            sb.AppendFormat(" FROM    {0} M", substituteMaterialTableName);
            // Dish and combo are dropped by the grouping; usage from every dish of a department is
            // pooled before any rate is computed.
            sb.AppendLine("    ) t ");
            sb.AppendLine(" GROUP BY t.SHOPID ,");
            sb.AppendLine("        t.DEPTID ,");
            sb.AppendLine("        t.MATERIALID ,");
            sb.AppendLine("        t.BASEUNITID");
            sb.AppendLine("    ) s ");
            // FCOSTPROPERTY from the dining material master is the value UpdateDeptMaterialCost
            // tests for the cap at 1.
            sb.AppendLine("   INNER JOIN T_DEBD_MaterialDining MD ON MD.FMATERIALID = s.MATERIALID ");
            sb.AppendLine("   INNER JOIN  T_BD_DEPARTMENT m ON m.FDEPTID=s.DEPTID ");
            DBUtils.ExecuteWithTime(ctx, sb.ToString(), null, COMMAND_TIMEOUT);
        }

        /// <summary>
        /// 计算物料核算成本
        /// </summary>
        private void CalMaterialAcctgCost() {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("INSERT  INTO {0}", materialAcctgCostTableName);
            sb.AppendLine("        ( FSHOPID ,");
            sb.AppendLine("         FSTOCKID ,");
            sb.AppendLine("         FMATERIALID ,");
            sb.AppendLine("         FBASEUNITID ,");
            sb.AppendLine("         FQTY ,");
            sb.AppendLine("         FAcctgAmount ,");
            sb.AppendLine("         FAVGAcctgPrice) ");
            sb.AppendLine("        SELECT  ");
            sb.AppendLine("                FSHOPID ,");
            sb.AppendLine("                FSTOCKID ,");
            sb.AppendLine("                FMATERIALID ,");
            sb.AppendLine("                FBASEUNITID ,");
            sb.AppendLine("                SUM(FQTY) AS FQTY ,");
            sb.AppendLine("                SUM(FAcctgAmount) AS FAcctgAmount ,");
            // Guards the average against a quantity sum of 0, which happens when issues and gains
            // cancel out; the price is then 0 instead of a division error.
            sb.AppendLine("                CASE WHEN SUM(FQty) = 0 THEN 0");
            sb.AppendLine("                     ELSE SUM(FAcctgAmount) / SUM(FQTY)");
            sb.AppendLine("                END FAVGAcctgPrice");
            sb.AppendLine("        FROM    (SELECT ");
            sb.AppendLine("                        STOCKDIM.FSTOCKORGID AS FSHOPID ,");
            sb.AppendLine("                        STOCKDIM.FSTOCKID ,");
            sb.AppendLine("                        STOCKDIM.FMATERIALID ,");
            sb.AppendLine("                        SEQ.FBASEUNITID ,");
            // Stock count gains are the only bill type negated; every other selected bill type
            // adds its quantity and amount.
            sb.AppendLine("                        CASE WHEN SEQ.FBILLFROMID = 'STK_StockCountGain'");
            sb.AppendLine("                             THEN 0-SEQ.FQTY");
            sb.AppendLine("                             ELSE SEQ.FQTY");
            sb.AppendLine("                        END AS FQTY ,");
            sb.AppendLine("                        CASE WHEN SEQ.FBILLFROMID = 'STK_StockCountGain'");  //盘盈冲减
            sb.AppendLine("                             THEN 0-SEQ.FACCTGAMOUNT");
            sb.AppendLine("                             ELSE SEQ.FACCTGAMOUNT");
            sb.AppendLine("                        END AS FACCTGAMOUNT");
            sb.AppendLine("                 FROM   T_HS_OUTACCTG AG");
            // The dimension is joined in so that the accounting system, organisation and policy
            // filter in the WHERE clause can apply.
            sb.AppendLine("                 INNER JOIN T_HS_CALDIMENSIONS CALD ON AG.FDIMENSIONID = CALD.FDIMENSIONID");
            // IsHistory picks the history sequence table instead of the current one; only sequence
            // rows with status 'C' are read.
            sb.AppendFormat("              INNER JOIN {0} SEQ ON AG.FID = SEQ.FACCTGID AND SEQ.FDOCUMENTSTATUS = 'C' ", acctgParameters.IsHistory ? "T_HS_OUTINSTOCKSEQ_H" : "T_HS_OUTINSTOCKSEQ");
            List<SqlParam> billTypeParams = new List<SqlParam>();
            List<String> billTypeNames = new List<String>();
            // The configured bill types are bound as numbered parameters; for the text 'A','B' the
            // clause becomes IN (@FBILLFROMID0,@FBILLFROMID1). With no configured types the clause
            // is IN ('-1'), so only rows whose FBILLFROMID is the literal '-1' would qualify.
            if (!String.IsNullOrEmpty(acctgParameters.AcctBillType)) {
                foreach (var billType in SplitBillTypes(acctgParameters.AcctBillType)) {
                    String paramName = "@FBILLFROMID" + billTypeParams.Count;
                    billTypeParams.Add(new SqlParam(paramName, KDDbType.String, billType));
                    billTypeNames.Add(paramName);
                }
            }
            sb.AppendFormat("                                                      AND SEQ.FBILLFROMID IN ({0}) ", billTypeNames.Count == 0 ? "'-1'" : String.Join(",", billTypeNames));
            // The stock dimension entry supplies the stock organisation, stock and material for
            // each sequence row.
            sb.AppendLine("                 INNER JOIN T_HS_InivStockDimension STOCKDIM ON SEQ.FDIMEENTRYID = STOCKDIM.FENTRYID");
            // The year, period and three ids are formatted into the SQL as numbers.
            sb.AppendFormat("               WHERE  CALD.FACCTSYSTEMID = {0} AND  CALD.FFINORGID = {1}  AND FACCTPOLICYID = {2} AND AG.FYEAR = {3} AND AG.FPERIOD = {4} ", acctgParameters.AcctSystemID, acctgParameters.FinOrgID, acctgParameters.AcctPolicyId, acctgParameters.CurYear, acctgParameters.CurPeriod);

            //根据库存组织，仓库，物料，成本计算单位进行汇总
            sb.AppendLine("                 and NOT EXISTS (SELECT FID FROM T_SP_MATCUST mc WHERE mc.FFORMID=SEQ.FBILLFROMID AND SEQ.FBILLID=mc.FID AND mc.FISNOTACCOUNTING='1') ");
            sb.AppendLine("                 ) T ");
            sb.AppendLine("        GROUP BY ");
            sb.AppendLine("                FSHOPID ,");
            sb.AppendLine("                FSTOCKID ,");
            sb.AppendLine("                FMATERIALID,");
            sb.AppendLine("                FBASEUNITID ");
            // billTypeParams carries exactly the parameters named in the IN clause; it is empty
            // when the '-1' literal was used.
            DBUtils.ExecuteWithTime(ctx, sb.ToString(), billTypeParams, COMMAND_TIMEOUT);
        }

        /// <summary>
        /// 拆分核算单据类型列表（逗号分隔，可带单引号）
        /// </summary>
        private static List<String> SplitBillTypes(String billTypes) {
            List<String> result = new List<String>();
            foreach (var item in billTypes.Split(',')) {
                String value = item.Trim();
                if (value.Length >= 2 && value.StartsWith("'") && value.EndsWith("'")) {
                    value = value.Substring(1, value.Length - 2).Replace("''", "'");
                }
                if (value.Length > 0) {
                    result.Add(value);
                }
            }
            return result;
        }

        /// <summary>
        /// 实际各部门物料系数 = （各部门所有物料实际用量/部门物料标准用量）*物料分摊比例（所有使用部门核算成本总和/该物料总核算成本）
        /// </summary>
        /// <remarks>
        /// 算法理解：当部门出原材料除出菜式外还有其它出品时，情况就有些复杂，比如出半成品，这种情况先计算所有部门标准使用量，标准使用量与总标准使用量之比*核算成本=分摊的核算成本，
        ///           每个部门的标准使用量都对应一个分摊的核算成本，对该核算成本再分摊使用量中的菜品部分。能估算出进货价的情况在暂估表里做。
        /// </remarks>
        private void CalDeptActualQty() {
            StringBuilder sb = new StringBuilder();
            
            /*核算库存组织下面统一按部门用量核算，不考虑部门分摊情况*/
            sb.Clear();
            sb.AppendFormat(" INSERT  INTO {0}", deptMaterialMultiDeptCostTableName);
            sb.AppendLine("        ( FSHOPID ,");
            sb.AppendLine("          FSTOCKID ,");
            sb.AppendLine("          FMATERIALID ,");
            sb.AppendLine("          FBASEUNITID ,");
            sb.AppendLine("          FSTANDARDTOTALUSEQTY");
            sb.AppendLine("        )");
            sb.AppendLine("        SELECT  d.FSHOPID ,");
            sb.AppendLine("                d.FSTOCKID ,");
            sb.AppendLine("                d.FMATERIALID ,");
            sb.AppendLine("                d.FBASEUNITID ,");
            sb.AppendLine("                SUM(d.FSTANDARDTOTALUSEQTY) FSTANDARDTOTALUSEQTY");
            sb.AppendFormat("        FROM    {0} d", deptMaterialCostTableName);       
            // Rows with no department stock (FSTOCKID 0 or less) are never treated as shared.
            sb.AppendLine("        WHERE   d.FSTOCKID > 0");
            sb.AppendLine("        GROUP BY FSHOPID ,");
            sb.AppendLine("                FSTOCKID,");  
            sb.AppendLine("                FMATERIALID ,");
            sb.AppendLine("                FBASEUNITID ");
            // COUNT(*) counts department rows in the group; a stock used by one department for
            // this material is left to the single-department merge below.
            sb.AppendLine("        HAVING  COUNT(*) > 1");         //只记录多个部门共用同一仓库的物料

            DBUtils.ExecuteWithTime(ctx, sb.ToString(), null, COMMAND_TIMEOUT);

            sb.Clear();
            // Needs the rows inserted by the previous statement; groups the accounting table has
            // no row for get no ratio from this merge.
            sb.AppendFormat(" MERGE INTO {0} T", deptMaterialMultiDeptCostTableName);
            sb.AppendLine(" USING");
            sb.AppendLine("    ( SELECT    FSHOPID ,");
            sb.AppendLine("                fstockid ,");
            sb.AppendLine("                FMATERIALID ,");
            sb.AppendLine("                FBASEUNITID ,");
            sb.AppendLine("                FQTY");
            sb.AppendFormat("      FROM    {0}  ", materialAcctgCostTableName);
            sb.AppendLine("    ) AS s");
            // Matched on shop, stock and material; the unit is not part of the condition.
            sb.AppendLine("ON s.FSHOPID = t.FSHOPID");
            sb.AppendLine("    AND s.fstockid = t.fstockid");               
            sb.AppendLine("    AND s.FMATERIALID = t.FMATERIALID");
            sb.AppendLine("WHEN MATCHED THEN");
            sb.AppendLine("    UPDATE SET t.FACTUALTOTALUSEQTY = s.FQTY ,");
            // A standard total of 0 or NULL gives a ratio of 0, so those departments get no actual
            // usage rather than a division error.
            sb.AppendLine("               t.FRATE = CASE WHEN ISNULL(T.FSTANDARDTOTALUSEQTY, 0) = 0 THEN 0");
            sb.AppendLine("                              ELSE s.FQty / T.FSTANDARDTOTALUSEQTY");
            sb.AppendLine("                         END;");
                

            DBUtils.ExecuteWithTime(ctx, sb.ToString(), null, COMMAND_TIMEOUT);

            sb.Clear();
            sb.AppendFormat(" MERGE INTO {0} t", deptMaterialCostTableName);
            sb.AppendLine(" USING");
            sb.AppendLine("    ( SELECT    FSHOPID ,");
            sb.AppendLine("                FSTOCKID ,");
            sb.AppendLine("                FMATERIALID ,");
            sb.AppendLine("                md.frate");
            sb.AppendFormat("      FROM      {0} md", deptMaterialMultiDeptCostTableName);
            sb.AppendLine("    ) AS s");
            sb.AppendLine("ON s.FSHOPID = t.FSHOPID");
            sb.AppendLine("    AND s.FSTOCKID = t.FSTOCKID");
            sb.AppendLine("    AND s.FMATERIALID = t.FMATERIALID");
            sb.AppendLine("WHEN MATCHED THEN");
            // Each department's share is its own standard total times the shared ratio, so in the
            // example above the shares 7.2 and 4.8 add back up to the accounted 12.
            sb.AppendLine("    UPDATE SET t.FACTUALTOTALUSEQTY = t.FSTANDARDTOTALUSEQTY * s.frate;");


            DBUtils.ExecuteWithTime(ctx, sb.ToString(), null, COMMAND_TIMEOUT);

            //补充单部门使用的物料实际用量
            sb.Clear();
            sb.AppendFormat(" MERGE INTO {0} t", deptMaterialCostTableName);
            sb.AppendLine(" USING");
            sb.AppendLine("    ( SELECT    FSHOPID ,");
            sb.AppendLine("                FSTOCKID ,");
            sb.AppendLine("                FMATERIALID ,");
            sb.AppendLine("                FQty");
            sb.AppendFormat("      FROM      {0} d", materialAcctgCostTableName);
            // Excludes shared groups so their split shares from the previous merge are not
            // overwritten with the full accounted quantity. Department rows with no accounting row
            // at all are not touched by any of these merges.
            sb.AppendLine("      WHERE     NOT EXISTS ( SELECT *");
            sb.AppendFormat("                             FROM   {0} mt", deptMaterialMultiDeptCostTableName);
            sb.AppendLine("                             WHERE  mt.FSHOPID = d.FSHOPID");
            sb.AppendLine("                                    AND mt.FSTOCKID = d.FSTOCKID");
            sb.AppendLine("                                    AND mt.FMATERIALID = d.FMATERIALID )");
            sb.AppendLine("    ) AS s");
            sb.AppendLine("ON T.FSHOPID = s.FSHOPID");
            sb.AppendLine("    AND T.FSTOCKID = s.FSTOCKID");
            sb.AppendLine("    AND T.FMATERIALID = s.FMATERIALID");
            sb.AppendLine("WHEN MATCHED THEN");
            sb.AppendLine("    UPDATE SET T.FACTUALTOTALUSEQTY = s.FQty;");
            DBUtils.ExecuteWithTime(ctx, sb.ToString(), null, COMMAND_TIMEOUT);
        }

        /// <summary>
        /// 更新部门物料系数 = 实际总用量 / 标准总用量
        /// </summary>
        private void UpdateDeptMaterialCost() {
            StringBuilder sb = new StringBuilder();
            // No WHERE clause: every department row gets a new rate, including single-department
            // rows filled by the last merge in CalDeptActualQty.
            sb.AppendFormat(" UPDATE  {0}", deptMaterialCostTableName);
            sb.AppendLine(" SET  FRATE = CASE WHEN ( FCOSTPROPERTY = '2'");
            sb.AppendLine("                            AND FACTUALTOTALUSEQTY > FSTANDARDTOTALUSEQTY");   //部门标准用量
            sb.AppendLine("                          ) THEN 1");
            sb.AppendLine("                     ELSE ( CASE WHEN ISNULL(FSTANDARDTOTALUSEQTY, 0) = 0 THEN 0");
            sb.AppendLine("                                 ELSE FACTUALTOTALUSEQTY / FSTANDARDTOTALUSEQTY");
            sb.AppendLine("                            END )");//物料在部门中的实际总用量/物料在部门中的标准用量
            sb.AppendLine("                END");

            DBUtils.ExecuteWithTime(ctx, sb.ToString(), null, COMMAND_TIMEOUT);
        }

        /// <summary>
        /// 更新标准成本
        /// </summary>
        private void UpdateStandardCost() {
            List<Kingdee.BOS.App.Data.SqlObject> sqlList = new List<Kingdee.BOS.App.Data.SqlObject>();
            sqlList.Add(new Kingdee.BOS.App.Data.SqlObject(UpdateFoodStandardCost(), new List<SqlParam>()));
            sqlList.Add(new Kingdee.BOS.App.Data.SqlObject(UpdateFeelStandardCost(), new List<SqlParam>()));
            if (acctgParameters.SetZeroPrice) {
                sqlList.Add(new Kingdee.BOS.App.Data.SqlObject(UpdateFoodZeroStandardCost(), new List<SqlParam>()));
                sqlList.Add(new Kingdee.BOS.App.Data.SqlObject(UpdateFeelZeroStandardCost(), new List<SqlParam>()));
            }
            DBUtils.ExecuteBatch(ctx, sqlList);
        }

        /// <summary>
        /// 菜品零价格物料标准成本
        /// </summary>
        private String UpdateFeelZeroStandardCost() {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("MERGE INTO {0} T ", foodMaterialTableName);
            sb.AppendLine("         USING");
            sb.AppendLine("        ( SELECT    DM.FSHOPID ,");
            sb.AppendLine("                DM.FMATERIALID ,");
            sb.AppendLine("                DM.FPRICE");
            sb.AppendFormat("      FROM      {0} DM", noOutMaterialPriceTalbeName);
            sb.AppendLine("            ) AS SRC");
            sb.AppendLine("         ON SRC.FSHOPID = T.SHOPID");
            sb.AppendLine("            AND SRC.FMATERIALID = T.MATERIALID  and t.STANDARDCOSTPRICE=0  ");
            sb.AppendLine("         WHEN MATCHED THEN");
            sb.AppendLine("            UPDATE SET");
            sb.AppendLine("                    T.STANDARDCOSTPRICE = SRC.FPRICE ,");
            sb.AppendLine("                    T.STANDARDCOST = T.STANDARDQTY * SRC.FPRICE;");
            return sb.ToString();
        }

        /// <summary>
        /// 加料零价格物料标准成本
        /// </summary>
        private String UpdateFoodZeroStandardCost() {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("MERGE INTO {0} T ", foodFeelMaterialTableName);
            sb.AppendLine("         USING");
            sb.AppendLine("    ( SELECT    DM.FSHOPID ,");
            sb.AppendLine("                DM.FMATERIALID ,");
            sb.AppendLine("                DM.FPRICE");
            sb.AppendFormat("      FROM      {0} DM", noOutMaterialPriceTalbeName);
            sb.AppendLine("            ) AS SRC");
            sb.AppendLine("         ON SRC.FSHOPID = T.SHOPID");
            sb.AppendLine("            AND SRC.FMATERIALID = T.MATERIALID  and t.STANDARDCOSTPRICE=0 ");
            sb.AppendLine("         WHEN MATCHED  THEN");
            sb.AppendLine("            UPDATE SET");
            sb.AppendLine("                    T.STANDARDCOSTPRICE = SRC.FPRICE ,");
            sb.AppendLine("                    T.STANDARDCOST = T.STANDARDQTY * SRC.FPRICE;");
            return sb.ToString();
        }

        /// <summary>
        /// 菜品标准成本
        /// </summary>
        private String UpdateFoodStandardCost() {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("MERGE INTO {0} T ", foodMaterialTableName);
            sb.AppendLine("         USING");
            sb.AppendLine("        ( SELECT    DM.FSHOPID ,");
            sb.AppendLine("                p.FDEPTID ,");
            sb.AppendLine("                DM.FMATERIALID ,");
            sb.AppendLine("                DM.FAVGACCTGPRICE");
            sb.AppendFormat("      FROM      {0} DM", materialAcctgCostTableName);
            sb.AppendLine("                INNER JOIN T_BD_DEPARTMENT p ON p.FDEPTSTOCKID = DM.FSTOCKID"); //部门库存
            sb.AppendLine("            ) AS SRC");
            sb.AppendLine("         ON SRC.FSHOPID = T.SHOPID");
            sb.AppendLine("            AND src.FDEPTID = T.DEPTID");
            sb.AppendLine("            AND SRC.FMATERIALID = T.MATERIALID");
            sb.AppendLine("         WHEN MATCHED  THEN");
            sb.AppendLine("            UPDATE SET");
            sb.AppendLine("                    T.STANDARDCOSTPRICE = SRC.FAVGACCTGPRICE ,");
            sb.AppendLine("                    T.STANDARDCOST = T.STANDARDQTY * SRC.FAVGACCTGPRICE;");
            return sb.ToString();
        }

        /// <summary>
        /// 加料标准成本
        /// </summary>
        private String UpdateFeelStandardCost() {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("MERGE INTO {0} T ", foodFeelMaterialTableName);
            sb.AppendLine("         USING");
            sb.AppendLine("    ( SELECT    DM.FSHOPID ,");
            sb.AppendLine("                p.FDEPTID ,");
            sb.AppendLine("                DM.FMATERIALID ,");
            sb.AppendLine("                DM.FAVGACCTGPRICE");
            sb.AppendFormat("      FROM      {0} DM", materialAcctgCostTableName);
            sb.AppendLine("                INNER JOIN T_BD_DEPARTMENT p ON p.FDEPTSTOCKID = DM.FSTOCKID");
            sb.AppendLine("            ) AS SRC");
            sb.AppendLine("         ON SRC.FSHOPID = T.SHOPID");
            sb.AppendLine("            AND src.FDEPTID = T.DEPTID");
            sb.AppendLine("            AND SRC.FMATERIALID = T.MATERIALID");
            sb.AppendLine("         WHEN MATCHED THEN");
            sb.AppendLine("            UPDATE SET");
            sb.AppendLine("                    T.STANDARDCOSTPRICE = SRC.FAVGACCTGPRICE ,");
            sb.AppendLine("                    T.STANDARDCOST = T.STANDARDQTY * SRC.FAVGACCTGPRICE;");
            return sb.ToString();
        }

        /// <summary>
        /// 更新实际成本
        /// </summary>
        private void UpdateActualCost() {
            

            List<Kingdee.BOS.App.Data.SqlObject> sqlList = new List<Kingdee.BOS.App.Data.SqlObject>();
            sqlList.Add(new Kingdee.BOS.App.Data.SqlObject(UpdateFoodActualQty(), new List<SqlParam>()));
            sqlList.Add(new Kingdee.BOS.App.Data.SqlObject(UpdateFoodActualCost(), new List<SqlParam>()));
            sqlList.Add(new Kingdee.BOS.App.Data.SqlObject(UpdateFeelActualQty(), new List<SqlParam>()));
            sqlList.Add(new Kingdee.BOS.App.Data.SqlObject(UpdateFeelActualCost(), new List<SqlParam>()));
            sqlList.Add(new Kingdee.BOS.App.Data.SqlObject(UpdateSubstituteActualQty(), new List<SqlParam>()));
            sqlList.Add(new Kingdee.BOS.App.Data.SqlObject(UpdateSubstituteActualCost(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(ctx, sqlList);
        }

        /// <summary>
        /// 菜式实际量
        /// </summary>
        private String UpdateFoodActualQty() {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("MERGE INTO {0} T ", foodMaterialTableName);
            sb.AppendLine("USING");
            sb.AppendLine("    ( SELECT    DM.FSHOPID ,");
            sb.AppendLine("                DM.FDEPTID ,");
            sb.AppendLine("                DM.FMATERIALID ,");
            sb.AppendLine("                DM.FRATE");
            sb.AppendFormat("      FROM      {0} DM ", deptMaterialCostTableName);
            sb.AppendLine("    ) AS src");
            sb.AppendLine("ON src.FSHOPID = T.SHOPID");
            sb.AppendLine("    AND src.FDEPTID = t.DEPTID");
            sb.AppendLine("    AND src.FMATERIALID = t.MATERIALID");
            sb.AppendLine("WHEN MATCHED THEN");
            sb.AppendLine("    UPDATE SET T.ACTUALQTY = T.STANDARDQTY * src.FRATE;");
            return sb.ToString();
        }

        /// <summary>
        /// 菜式实际成本
        /// </summary>
        private String UpdateFoodActualCost() {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("MERGE INTO {0} T ", foodMaterialTableName);
            sb.AppendLine("USING");
            sb.AppendLine("    ( SELECT    DM.FSHOPID ,");
            sb.AppendLine("                p.FDEPTID ,");
            sb.AppendLine("                DM.FMATERIALID ,");
            sb.AppendLine("                DM.FAVGACCTGPRICE");
            sb.AppendFormat("      FROM      {0} DM", materialAcctgCostTableName);
            sb.AppendLine("                INNER JOIN T_BD_DEPARTMENT p ON p.FDEPTSTOCKID = DM.FSTOCKID");
            sb.AppendLine("    ) AS SRC");
            sb.AppendLine("ON SRC.FSHOPID = T.SHOPID");
            sb.AppendLine("    AND src.FDEPTID = T.DEPTID");
            sb.AppendLine("    AND SRC.FMATERIALID = T.MATERIALID");
            sb.AppendLine("WHEN MATCHED THEN");
            sb.AppendLine("    UPDATE SET T.ACTUALCOSTPRICE = SRC.FAVGACCTGPRICE ,");
            sb.AppendLine("               T.ACTUALCOST = SRC.FAVGACCTGPRICE * T.ACTUALQTY;");
            return sb.ToString();
        }

        /// <summary>
        /// 菜式加料实际量
        /// </summary>
        private String UpdateFeelActualQty() {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("MERGE INTO {0} T ", foodFeelMaterialTableName);
            sb.AppendLine("USING");
            sb.AppendLine("    ( SELECT    DM.FSHOPID ,");
            sb.AppendLine("                DM.FDEPTID ,");
            sb.AppendLine("                DM.FMATERIALID ,");
            sb.AppendLine("                DM.FRATE");
            sb.AppendFormat("      FROM      {0} DM ", deptMaterialCostTableName);
            sb.AppendLine("    ) AS src");
            sb.AppendLine("ON src.FSHOPID = T.SHOPID");
            sb.AppendLine("    AND src.FDEPTID = t.DEPTID");
            sb.AppendLine("    AND src.FMATERIALID = t.MATERIALID");
            sb.AppendLine("WHEN MATCHED THEN");
            sb.AppendLine("    UPDATE SET T.ACTUALQTY = T.STANDARDQTY * src.FRATE;");
            return sb.ToString();

        }

        /// <summary>
        /// 菜式加料实际成本
        /// </summary>
        private string UpdateFeelActualCost() {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("MERGE INTO {0} T ", foodFeelMaterialTableName);
            sb.AppendLine("USING");
            sb.AppendLine("    ( SELECT    DM.FSHOPID ,");
            sb.AppendLine("                p.FDEPTID ,");
            sb.AppendLine("                DM.FMATERIALID ,");
            sb.AppendLine("                DM.FAVGACCTGPRICE");
            sb.AppendFormat("      FROM      {0} DM ", materialAcctgCostTableName);
            sb.AppendLine("                INNER JOIN T_BD_DEPARTMENT p ON p.FDEPTSTOCKID = DM.FSTOCKID");
            sb.AppendLine("    ) AS SRC");
            sb.AppendLine("ON SRC.FSHOPID = T.SHOPID");
            sb.AppendLine("    AND SRC.FDEPTID = T.DEPTID");
            sb.AppendLine("    AND SRC.FMATERIALID = T.MATERIALID");
            sb.AppendLine("WHEN MATCHED THEN");
            sb.AppendLine("    UPDATE SET T.ACTUALCOSTPRICE = SRC.FAVGACCTGPRICE ,");
            sb.AppendLine("               T.ACTUALCOST = SRC.FAVGACCTGPRICE * T.ACTUALQTY;");
            return sb.ToString();
        }


        /// <summary>
        /// 替代料实际量
        /// </summary>
        private string UpdateSubstituteActualQty() {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("MERGE INTO {0} T ", substituteMaterialTableName);
            sb.AppendLine("USING");
            sb.AppendLine("    ( SELECT    DM.FSHOPID ,");
            sb.AppendLine("                DM.FDEPTID ,");
            sb.AppendLine("                DM.FMATERIALID ,");
            sb.AppendLine("                DM.FRATE");
            sb.AppendFormat("      FROM      {0} DM ", deptMaterialCostTableName);
            sb.AppendLine("    ) AS src");
            sb.AppendLine("ON src.FSHOPID = T.SHOPID");
            sb.AppendLine("    AND src.FDEPTID = t.DEPTID");
            sb.AppendLine("    AND src.FMATERIALID = t.MATERIALID");
            sb.AppendLine("WHEN MATCHED THEN");
            sb.AppendLine("    UPDATE SET T.ACTUALQTY = T.STANDARDQTY * src.FRATE;");
            return sb.ToString();
        }

        /// <summary>
        /// 替代料实际成本
        /// </summary>
        private string UpdateSubstituteActualCost() {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("MERGE INTO {0} T ", substituteMaterialTableName);
            sb.AppendLine("USING");
            sb.AppendLine("    ( SELECT    DM.FSHOPID ,");
            sb.AppendLine("                p.FDEPTID ,"); // 部门库存对应的部门
            sb.AppendLine("                DM.FMATERIALID ,");
            sb.AppendLine("                DM.FAVGACCTGPRICE");
            sb.AppendFormat("      FROM      {0} DM", materialAcctgCostTableName);
            sb.AppendLine("                INNER JOIN T_BD_DEPARTMENT p ON p.FDEPTSTOCKID = DM.FSTOCKID");
            sb.AppendLine("    ) AS SRC");
            sb.AppendLine("ON SRC.FSHOPID = T.SHOPID");
            sb.AppendLine("    AND SRC.FDEPTID = T.DEPTID");
            sb.AppendLine("    AND SRC.FMATERIALID = T.MATERIALID");
            sb.AppendLine("WHEN MATCHED THEN");
            sb.AppendLine("    UPDATE SET T.ACTUALCOSTPRICE = SRC.FAVGACCTGPRICE ,");
            sb.AppendLine("               T.ACTUALCOST = SRC.FAVGACCTGPRICE * T.ACTUALQTY;");
            return sb.ToString();
        }

        /// <summary>
        /// 计算标准成本与实际成本
        /// </summary>
        private void UpdateFoodSummaryCost() {
            List<Kingdee.BOS.App.Data.SqlObject> sqlList = new List<Kingdee.BOS.App.Data.SqlObject>();
            sqlList.Add(new Kingdee.BOS.App.Data.SqlObject(UpdateFoodSummaryCostAmount(), new List<SqlParam>()));
            sqlList.Add(new Kingdee.BOS.App.Data.SqlObject(UpdateFoodSummaryOther(), new List<SqlParam>()));          
            DBUtils.ExecuteBatch(ctx, sqlList);
        }

        /// <summary>
        /// Two UPDATE statements in one string: the first sets unit prices and PROFITAMOUNT, and
        /// the second needs that PROFITAMOUNT for PROFITRATE. Example: COSTQTY 4, income 30,
        /// standard 10 and actual 12 give standard price 2.5, actual price 3, profit 18, profit
        /// rate 1.5 and actual-to-standard rate 1.2. A zero or negative divisor gives 0.
        /// </summary>
        private String UpdateFoodSummaryOther() {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("UPDATE  {0} ", foodSummaryTableName);
            // COSTQTY is the net quantity sold; a net of 0 or less after returns gives unit prices
            // of 0.
            sb.AppendLine("SET     STANDARDCOSTPRICE = CASE WHEN COSTQTY > 0");
            sb.AppendLine("                                  THEN STANDARDCOSTAMOUNT / COSTQTY");
            sb.AppendLine("                                  ELSE 0");
            sb.AppendLine("                             END ,");
            sb.AppendLine("        ACTUALCOSTPRICE = CASE WHEN COSTQTY > 0");
            sb.AppendLine("                                THEN ACTUALCOSTAMOUNT / COSTQTY");
            sb.AppendLine("                                ELSE 0");
            sb.AppendLine("                           END ,");
            // INCOMEAMT in the summary table holds dish income only; add-on income is added to
            // FINCOMEAMT later in SaveData, after PROFITAMOUNT has been set here.
            sb.AppendLine("        PROFITAMOUNT = INCOMEAMT - ACTUALCOSTAMOUNT;");
            sb.AppendFormat("UPDATE  {0} ", foodSummaryTableName);
            // PROFITRATE is profit over actual cost and ASRATE is actual over standard cost, each
            // 0 when its divisor is not positive.
            sb.AppendLine("SET     PROFITRATE = CASE WHEN ACTUALCOSTAMOUNT > 0");
            sb.AppendLine("                          THEN PROFITAMOUNT / ACTUALCOSTAMOUNT");
            sb.AppendLine("                          ELSE 0");
            sb.AppendLine("                     END ,");
            sb.AppendLine("        ASRATE = CASE WHEN STANDARDCOSTAMOUNT > 0");
            sb.AppendLine("                      THEN ACTUALCOSTAMOUNT / STANDARDCOSTAMOUNT");
            sb.AppendLine("                      ELSE 0");
            sb.AppendLine("                 END ;");
            return sb.ToString();
        }

        /// <summary>
        /// 计算菜品核算汇总表的标准成本与实际成本
        /// </summary>
        private String UpdateFoodSummaryCostAmount() {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("MERGE INTO {0} T ", foodSummaryTableName);
            sb.AppendLine("USING");
            sb.AppendLine("    ( SELECT    SHOPID ,");
            sb.AppendLine("                DEPTID ,");
            sb.AppendLine("                FOODID ,");
            sb.AppendLine("                COMBOID ,");
            sb.AppendLine("                SUM(STANDARDCOST) STANDARDCOST ,");
            sb.AppendLine("                SUM(ACTUALCOST) ACTUALCOST");
            // The four sources are stacked with UNION ALL so every cost row adds in, even
            // identical ones.
            sb.AppendLine("      FROM      ( SELECT    FM.SHOPID ,");
            sb.AppendLine("                            FM.DEPTID ,");
            sb.AppendLine("                            FM.FOODID ,");
            sb.AppendLine("                            FM.COMBOID ,");
            sb.AppendLine("                            STANDARDCOST ,");
            sb.AppendLine("                            ACTUALCOST");
            sb.AppendFormat("                  FROM      {0} FM ", foodMaterialTableName);
            sb.AppendLine("                  UNION ALL");
            sb.AppendLine("                  SELECT    FF.SHOPID ,");
            sb.AppendLine("                            FF.DEPTID ,");
            sb.AppendLine("                            FF.FOODID ,");
            sb.AppendLine("                            FF.COMBOID ,");
            sb.AppendLine("                            FF.STANDARDCOST ,");
            sb.AppendLine("                            FF.ACTUALCOST");
            sb.AppendFormat("                  FROM      {0} FF ", foodFeelMaterialTableName);
            sb.AppendLine("                  UNION ALL");
            // Auxiliary rows here and substitute rows in the next branch add actual cost only, so
            // they raise a dish's actual-to-standard rate above what its material rows alone would
            // give.
            sb.AppendLine("                  SELECT    FA.SHOPID ,");
            sb.AppendLine("                            FA.DEPTID ,");
            sb.AppendLine("                            FA.FOODID ,");
            sb.AppendLine("                            FA.COMBOID ,");
            sb.AppendLine("                            0 AS STANDARDCOST ,");
            sb.AppendLine("                            FA.ACTUALCOST");
            sb.AppendFormat("                  FROM    {0} FA ", foodAuxTableName);
            sb.AppendLine("                  UNION ALL");
            sb.AppendLine("                  SELECT    FA.SHOPID ,");
            sb.AppendLine("                            FA.DEPTID ,");
            sb.AppendLine("                            FA.FOODID ,");
            sb.AppendLine("                            FA.COMBOID ,");
            sb.AppendLine("                            0 AS STANDARDCOST ,");
            sb.AppendLine("                            FA.ACTUALCOST");
            sb.AppendFormat("                  FROM    {0} FA ", substituteMaterialTableName);
            sb.AppendLine("                ) N");
            sb.AppendLine("      GROUP BY  N.SHOPID ,");
            sb.AppendLine("                N.DEPTID ,");
            sb.AppendLine("                N.FOODID ,");
            sb.AppendLine("                N.COMBOID");
            sb.AppendLine("    ) AS SRC");
            sb.AppendLine("ON src.SHOPID = T.SHOPID");
            sb.AppendLine("    AND src.DEPTID = T.DEPTID");
            sb.AppendLine("    AND src.FOODID = T.FOODID");
            sb.AppendLine("    AND src.COMBOID = T.COMBOID");
            sb.AppendLine("WHEN MATCHED THEN");
            sb.AppendLine("    UPDATE SET T.STANDARDCOSTAMOUNT = src.STANDARDCOST ,");
            sb.AppendLine("               T.ACTUALCOSTAMOUNT = src.ACTUALCOST;");
            return sb.ToString();
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        private void SaveData() {
            //计算foodcost主键
            String sql = String.Format("select max(FID) from {0}","T_DEHS_FOODCOST");
            // The maximum is read once before the insert; all new FIDs are computed from this
            // value inside a single statement.
            Int64 parentId = DBUtils.ExecuteScalar<Int64>(ctx, sql, 10000, null);
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(String.Format(@"INSERT  INTO {0}",tempFoodCostTableName));
            sb.AppendLine("        ( FID ,");
            sb.AppendLine("          FACCTGID ,");
            sb.AppendLine("          FORGID ,");
            sb.AppendLine("          FDEPTID ,");
            sb.AppendLine("          FFOODID ,");
            sb.AppendLine("          FCOMBOID ,");
            sb.AppendLine("          FSALEPRICE ,");
            sb.AppendLine("          FORDERQTY ,");
            sb.AppendLine("          FCANCELQTY ,");
            sb.AppendLine("          FSALEQTY ,");
            sb.AppendLine("          FPRODUCTCANCELQTY ,");
            sb.AppendLine("          FPRODUCTQTY ,");
            sb.AppendLine("          FCOSTQTY ,");
            sb.AppendLine("          FINCOMEAMT ,");
            sb.AppendLine("          FSTANDARDCOSTPRICE ,");
            sb.AppendLine("          FSTANDARDCOSTAMOUNT ,");
            sb.AppendLine("          FACTUALCOSTPRICE ,");
            sb.AppendLine("          FACTUALCOSTAMOUNT ,");
            sb.AppendLine("          FPROFITAMOUNT ,");
            sb.AppendLine("          FPROFITRATE ,");
            sb.AppendLine("          FASRATE          ");
            sb.AppendLine("        )");
            // Row numbers start at 1, so with a current maximum FID of 5000 the new rows get 5001,
            // 5002 and so on in shop, department and dish order.
            sb.AppendLine("        SELECT  ROW_NUMBER() OVER ( ORDER BY FS.SHOPID, FS.DEPTID, FS.FOODID )");
            sb.AppendFormat("                + {0} AS FID , ",parentId);
            sb.AppendFormat(@"              {0} AS FACCTGID ,",acctgParameters.AcctgId);
            sb.AppendLine("                FS.SHOPID FORGID ,");
            sb.AppendLine("                FS.DEPTID FDEPTID ,");
            sb.AppendLine("                FS.FOODID FFOODID ,");
            sb.AppendLine("                FS.COMBOID FCOMBOID ,");
            sb.AppendLine("                FS.SALEPRICE FSALEPRICE ,");
            sb.AppendLine("                FS.ORDERQTY FORDERQTY ,");
            sb.AppendLine("                FS.CANCELQTY FCANCELQTY ,");
            sb.AppendLine("                FS.SALEQTY ,");
            sb.AppendLine("                FS.PRODUCTCANCELQTY FPRODUCTCANCELQTY ,");
            sb.AppendLine("                FS.PRODUCTQTY FPRODUCTQTY ,");
            sb.AppendLine("                FS.COSTQTY FCOSTQTY ,");
            // Total income is dish income plus all add-on income of the same dish key; the LEFT
            // JOIN and ISNULL turn a dish without add-ons into add-on income 0, so 30 plus nothing
            // stays 30.
            sb.AppendLine("                (ISNULL(FS.INCOMEAMT,0)+ISNULL(FFS.FEELINCOMEAMT,0)) AS FINCOMEAMT ,");
            sb.AppendLine("                FS.STANDARDCOSTPRICE FSTANDARDCOSTPRICE ,");
            sb.AppendLine("                FS.STANDARDCOSTAMOUNT FSTANDARDCOSTAMOUNT ,");
            sb.AppendLine("                fs.ACTUALCOSTPRICE FACTUALCOSTPRICE ,");
            sb.AppendLine("                fs.ACTUALCOSTAMOUNT FACTUALCOSTAMOUNT ,");
            sb.AppendLine("                fs.PROFITAMOUNT FPROFITAMOUNT ,");
            sb.AppendLine("                fs.PROFITRATE FPROFITRATE ,");
            sb.AppendLine("                fs.ASRATE FASRATE");
            sb.AppendFormat("        FROM    {0} FS",foodSummaryTableName);
            // Add-on income is pre-summed per dish key so the join adds at most one row per
            // summary row and cannot duplicate dishes.
            sb.AppendFormat("                LEFT JOIN (SELECT SUM(ISNULL(INCOMEAMT,0)) FEELINCOMEAMT,SHOPID,DEPTID,FOODID,COMBOID FROM {0} GROUP BY SHOPID,DEPTID,FOODID,COMBOID) FFS ", foodFeelSummaryTableName);
            sb.AppendLine("  ON FS.SHOPID = FFS.SHOPID AND FS.DEPTID = FFS.DEPTID AND FS.FOODID=FFS.FOODID AND FS.COMBOID=FFS.COMBOID "); 
            sb.AppendLine("       ; ");
            // Copied from the staging table so that the FIDs written here are the same ones the
            // detail inserts below join against.
            sb.AppendLine(@"INSERT  INTO T_DEHS_FOODCOST");
            sb.AppendLine("        ( FID ,");
            sb.AppendLine("          FACCTGID ,");
            sb.AppendLine("          FORGID ,");
            sb.AppendLine("          FDEPTID ,");
            sb.AppendLine("          FFOODID ,");
            sb.AppendLine("          FCOMBOID ,");
            sb.AppendLine("          FSALEPRICE ,");
            sb.AppendLine("          FORDERQTY ,");
            sb.AppendLine("          FCANCELQTY ,");
            sb.AppendLine("          FSALEQTY ,");
            sb.AppendLine("          FPRODUCTCANCELQTY ,");
            sb.AppendLine("          FPRODUCTQTY ,");
            sb.AppendLine("          FCOSTQTY ,");
            sb.AppendLine("          FINCOMEAMT ,");
            sb.AppendLine("          FSTANDARDCOSTPRICE ,");
            sb.AppendLine("          FSTANDARDCOSTAMOUNT ,");
            sb.AppendLine("          FACTUALCOSTPRICE ,");
            sb.AppendLine("          FACTUALCOSTAMOUNT ,");
            sb.AppendLine("          FPROFITAMOUNT ,");
            sb.AppendLine("          FPROFITRATE ,");
            sb.AppendLine("          FASRATE          ");
            sb.AppendLine("        )");
            sb.AppendLine("        select ");
            sb.AppendLine(@"         FID ,");
            sb.AppendLine("          FACCTGID ,");
            sb.AppendLine("          FORGID ,");
            sb.AppendLine("          FDEPTID ,");
            sb.AppendLine("          FFOODID ,");
            sb.AppendLine("          FCOMBOID ,");
            sb.AppendLine("          FSALEPRICE ,");
            sb.AppendLine("          FORDERQTY ,");
            sb.AppendLine("          FCANCELQTY ,");
            sb.AppendLine("          FSALEQTY ,");
            sb.AppendLine("          FPRODUCTCANCELQTY ,");
            sb.AppendLine("          FPRODUCTQTY ,");
            sb.AppendLine("          FCOSTQTY ,");
            sb.AppendLine("          FINCOMEAMT ,");
            sb.AppendLine("          FSTANDARDCOSTPRICE ,");
            sb.AppendLine("          FSTANDARDCOSTAMOUNT ,");
            sb.AppendLine("          FACTUALCOSTPRICE ,");
            sb.AppendLine("          FACTUALCOSTAMOUNT ,");
            sb.AppendLine("          FPROFITAMOUNT ,");
            sb.AppendLine("          FPROFITRATE ,");
            sb.AppendLine("          FASRATE          ");
            sb.AppendLine(String.Format(@"          from {0} ;         ",tempFoodCostTableName));

            // Dish material rows take FCOSTID from the staged parent with the same shop,
            // department, dish and combo; material rows whose dish has no summary row are left out
            // by the inner join.
            sb.AppendLine(@"INSERT  INTO T_DEHS_FOODCOSTMATERIAL");
            sb.AppendLine("        ( FCOSTID ,");
            sb.AppendLine("          FMATERIALID ,");
            sb.AppendLine("          FBASEUNITID ,");
            sb.AppendLine("          FSTANDARDQTY ,");
            sb.AppendLine("          FSTANDARDCOSTPRICE ,");
            sb.AppendLine("          FSTANDARDCOSTAMOUNT ,");
            sb.AppendLine("          FACTUALQTY ,");
            sb.AppendLine("          FACTUALCOSTPRICE ,");
            sb.AppendLine("          FACTUALCOSTAMOUNT");
            sb.AppendLine("        )");
            sb.AppendLine("        SELECT  FC.FID AS FCOSTID ,");
            sb.AppendLine("                FM.MATERIALID ,");
            sb.AppendLine("                FM.BASEUNITID ,");
            sb.AppendLine("                FM.STANDARDQTY ,");
            sb.AppendLine("                fm.STANDARDCOSTPRICE ,");
            sb.AppendLine("                fm.STANDARDCOST ,");
            sb.AppendLine("                FM.ACTUALQTY ,");
            sb.AppendLine("                fm.ACTUALCOSTPRICE ,");
            sb.AppendLine("                fm.ACTUALCOST");
            sb.AppendFormat("        FROM    {0} FM ", foodMaterialTableName);
            // Joining on the staged rows rather than T_DEHS_FOODCOST keeps the lookup limited to
            // rows of this run.
            sb.AppendFormat("                INNER JOIN {0} FC ON FC.FORGID = FM.SHOPID", tempFoodCostTableName);
            sb.AppendLine("                                                 AND FC.FDEPTID = FM.DEPTID");
            sb.AppendLine("                                                 AND FC.FFOODID = FM.FOODID");
            sb.AppendLine("                                                 AND FC.FCOMBOID = FM.COMBOID");
            sb.AppendLine("        ORDER BY FCOSTID ,");
            sb.AppendLine("                MATERIALID");
            sb.AppendLine("       ; ");
            // Add-on material rows are saved the same way, with FEELID stored in FFEEL.
            sb.AppendLine(@"INSERT  INTO T_DEHS_FEELCOSTMATERIAL");
            sb.AppendLine("        ( FCOSTID ,");
            sb.AppendLine("          FFEEL ,");
            sb.AppendLine("          FMATERIALID ,");
            sb.AppendLine("          FBASEUNITID ,");
            sb.AppendLine("          FSTANDARDQTY ,");
            sb.AppendLine("          FSTANDARDCOSTPRICE ,");
            sb.AppendLine("          FSTANDARDCOSTAMOUNT ,");
            sb.AppendLine("          FACTUALQTY ,");
            sb.AppendLine("          FACTUALCOSTPRICE ,");
            sb.AppendLine("          FACTUALCOSTAMOUNT");
            sb.AppendLine("        )");
            sb.AppendLine("        SELECT  FC.FID AS FCOSTID ,");
            sb.AppendLine("                FM.FEELID ,");
            sb.AppendLine("                FM.MATERIALID ,");
            sb.AppendLine("                FM.BASEUNITID ,");
            sb.AppendLine("                FM.STANDARDQTY ,");
            sb.AppendLine("                fm.STANDARDCOSTPRICE ,");
            sb.AppendLine("                fm.STANDARDCOST ,");
            sb.AppendLine("                FM.ACTUALQTY ,");
            sb.AppendLine("                fm.ACTUALCOSTPRICE ,");
            sb.AppendLine("                fm.ACTUALCOST");
            sb.AppendFormat("        FROM    {0} FM ", foodFeelMaterialTableName);
            sb.AppendFormat("                INNER JOIN {0} FC ON FC.FORGID = FM.SHOPID", tempFoodCostTableName);
            sb.AppendLine("                                                 AND FC.FDEPTID = FM.DEPTID");
            sb.AppendLine("                                                 AND FC.FFOODID = FM.FOODID");
            sb.AppendLine("                                                 AND FC.FCOMBOID = FM.COMBOID");
            sb.AppendLine("        ORDER BY FCOSTID ,");
            sb.AppendLine("                FEELID");
            sb.AppendLine("               ; ");
            // Only auxiliary rows with a positive actual cost are saved, with their actual price
            // and cost stored as the auxiliary price and amount.
            sb.AppendLine(@"INSERT  INTO T_DEHS_AUXCOST");
            sb.AppendLine("        ( FCOSTID ,");
            sb.AppendLine("          FCOSTQTY ,");
            sb.AppendLine("          FAUXPRICE ,");
            sb.AppendLine("          FAUXAMOUNT");
            sb.AppendLine("        )");
            sb.AppendLine("        SELECT  FC.FID AS FCOSTID ,");
            sb.AppendLine("                FM.COSTQTY ,");
            sb.AppendLine("                FM.ACTUALCOSTPRICE AS FAUXPRICE ,");
            sb.AppendLine("                FM.ACTUALCOST AS FAUXAMOUNT");
            sb.AppendFormat("        FROM    {0} FM ", foodAuxTableName);
            sb.AppendFormat("                INNER JOIN {0} FC ON FC.FORGID = FM.SHOPID", tempFoodCostTableName);
            sb.AppendLine("                                                 AND FC.FDEPTID = FM.DEPTID");
            sb.AppendLine("                                                 AND FC.FFOODID = FM.FOODID");
            sb.AppendLine("                                                 AND FC.FCOMBOID = FM.COMBOID");
            sb.AppendLine("                  where FM.ACTUALCOST>0 ");
            sb.AppendLine("        ORDER BY FCOSTID ");
            sb.AppendLine("               ; ");
            // Substitute rows are likewise saved only when their actual cost is above 0; no
            // standard price or amount is written for them.
            sb.AppendLine(@"INSERT  INTO T_DEHS_SUBSTITUTE");
            sb.AppendLine("        ( FCOSTID ,");
            sb.AppendLine("          FMATERIALID ,");
            sb.AppendLine("          FBASEUNITID ,");
            sb.AppendLine("          FSTANDARDQTY ,");
            sb.AppendLine("          FACTUALQTY ,");
            sb.AppendLine("          FACTUALCOSTPRICE ,");
            sb.AppendLine("          FACTUALCOSTAMOUNT");
            sb.AppendLine("        )");
            sb.AppendLine("        SELECT  FC.FID AS FCOSTID ,");
            sb.AppendLine("                FM.MATERIALID ,");
            sb.AppendLine("                FM.BASEUNITID ,");
            sb.AppendLine("                FM.STANDARDQTY ,");
            sb.AppendLine("                FM.ACTUALQTY ,");
            sb.AppendLine("                fm.ACTUALCOSTPRICE ,");
            sb.AppendLine("                fm.ACTUALCOST");
            sb.AppendFormat("        FROM    {0} FM ", substituteMaterialTableName);
            sb.AppendFormat("                INNER JOIN {0} FC ON FC.FORGID = FM.SHOPID", tempFoodCostTableName);
            sb.AppendLine("                                                 AND FC.FDEPTID = FM.DEPTID");
            sb.AppendLine("                                                 AND FC.FFOODID = FM.FOODID");
            sb.AppendLine("                                                 AND FC.FCOMBOID = FM.COMBOID");
            sb.AppendLine("                   where FM.ACTUALCOST>0 ");
            sb.AppendLine("        ORDER BY FCOSTID ,");
            sb.AppendLine("                MATERIALID");
            sb.AppendLine("       ; ");

          
            // The whole text, staging insert included, runs as one call with a timeout argument of
            // 0 instead of COMMAND_TIMEOUT.
            DBUtils.ExecuteWithTime(ctx, sb.ToString(),null, 0);


        }

        /// <summary>
        /// 计算组合餐菜品核算汇总表 按组合汇总后更新到组合菜品行
        /// </summary>
        private void CalculateComboCost() {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("/*dialect*/");
            sb.AppendFormat("MERGE INTO {0} t",foodSummaryTableName);
            sb.AppendLine("  USING");
            sb.AppendLine("    ( SELECT    SHOPID ,");
            sb.AppendLine("                DEPTID ,");
            sb.AppendLine("                COMBOID ,");
            sb.AppendLine("                SUM(INCOMEAMT) AS INCOMEAMT ,");
            sb.AppendLine("                SUM(STANDARDCOSTAMOUNT) AS STANDARDCOSTAMOUNT ,");
            sb.AppendLine("                SUM(ACTUALCOSTAMOUNT) AS ACTUALCOSTAMOUNT ,");
            sb.AppendLine("                SUM(PROFITAMOUNT) AS PROFITAMOUNT ");
            sb.AppendFormat("      FROM      {0}", foodSummaryTableName);
            // Rows with COMBOID 0 are plain dishes and take no part in the rollup.
            sb.AppendLine("      WHERE     COMBOID > 0");
            sb.AppendLine("      GROUP BY  SHOPID ,");
            sb.AppendLine("                DEPTID ,");
            sb.AppendLine("                COMBOID");
            sb.AppendLine("    ) AS src");
            sb.AppendLine(" ON src.SHOPID = t.SHOPID");
            sb.AppendLine("    AND src.DEPTID = t.DEPTID");
            sb.AppendLine("    AND src.COMBOID = t.COMBOID");
            // Only the combo's own row is overwritten; member rows keep their individual amounts.
            sb.AppendLine(" WHEN MATCHED AND t.COMBOID = t.FOODID THEN");
            sb.AppendLine("    UPDATE SET t.INCOMEAMT = src.INCOMEAMT ,");
            sb.AppendLine("               t.STANDARDCOSTAMOUNT = src.STANDARDCOSTAMOUNT ,");
            sb.AppendLine("               t.ACTUALCOSTAMOUNT = src.ACTUALCOSTAMOUNT ,");
            sb.AppendLine("               t.PROFITAMOUNT = src.PROFITAMOUNT ;");
             sb.AppendFormat(" UPDATE  {0}", foodSummaryTableName);
            sb.AppendLine("  SET     STANDARDCOSTPRICE = CASE WHEN COSTQTY > 0");
            sb.AppendLine("                                 THEN STANDARDCOSTAMOUNT / COSTQTY");
            sb.AppendLine("                                 ELSE 0");
            sb.AppendLine("                            END ,");
            sb.AppendLine("        ACTUALCOSTPRICE = CASE WHEN COSTQTY > 0");
            sb.AppendLine("                               THEN ACTUALCOSTAMOUNT / COSTQTY");
            sb.AppendLine("                               ELSE 0");
            sb.AppendLine("                          END ,");
            sb.AppendLine("        PROFITRATE = CASE WHEN ACTUALCOSTAMOUNT > 0");
            sb.AppendLine("                          THEN PROFITAMOUNT / ACTUALCOSTAMOUNT");
            sb.AppendLine("                          ELSE 0");
            sb.AppendLine("                     END ,");
            sb.AppendLine("        ASRATE = CASE WHEN STANDARDCOSTAMOUNT > 0");
            sb.AppendLine("                      THEN ACTUALCOSTAMOUNT / STANDARDCOSTAMOUNT");
            sb.AppendLine("                      ELSE 0");
            sb.AppendLine("                 END");
            // Unlike UpdateFoodSummaryOther, PROFITAMOUNT is not recomputed here; it keeps the
            // summed value from the merge above and PROFITRATE is based on it.
            sb.AppendLine(" WHERE   COMBOID = FOODID;");


            DBUtils.ExecuteWithTime(ctx, sb.ToString(), null, 0);
        }

    }

}
