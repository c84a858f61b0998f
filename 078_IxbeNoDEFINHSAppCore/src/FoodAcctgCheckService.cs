/*
 * Runs a fixed series of checks for one food-cost accounting run and appends one result per check
 * to the caller's list. ExecuteCheck stores the context and parameters in fields, and every
 * private check reads them, so the checks only work after ExecuteCheck has set those fields. Each
 * check tags its result with the accounting id and a check item, queries the database with SQL
 * built from the parameters, and sets Normal, Warning or Error. The voucher, cost-card and
 * sales-bill checks also attach the bill numbers they found.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common.BusinessEntity.FIN;
using IxbeNo.DE.Core.FIN;
using IxbeNo.DE.FIN.HS.Contracts;
using IxbeNo.FIN.App.Core;
using IxbeNo.FIN.Core;
using IxbeNo.FIN.HS.App.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.FIN.HS.App.Core
{
    /// <summary>
    /// 出品核算体检服务
    /// </summary>
    public class FoodAcctgCheckService : IFoodAcctgCheckService
    {
        /// <summary>
        /// Used as the SELECT top limit in the cost-card and sales-bill queries, so each of those
        /// lists at most 500 rows however many bills match. The voucher query has no such limit.
        /// </summary>
        private const int ReturnCount = 500;    // 返回检查结果的数量
        /// <summary>
        /// Matched against the voucher's FSourceBillKey, so only vouchers whose source bill belongs
        /// to this form are counted.
        /// </summary>
        private const string FoodCostBillFormKey = "JALMEREN_FIN_FoodCost";  // 成本卡参数表单标识

        /// <summary>
        /// 上下文
        /// </summary>
        private Context ctx;
        /// <summary>
        /// 核算参数对象
        /// </summary>
        private FoodAcctgParameters acctgParameters;

        /// <summary>
        /// 开始检查
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="acctgParameters">核算参数对象</param>
        /// <param name="checkResults">检查结果列表</param>
        public void ExecuteCheck(Context ctx, FoodAcctgParameters acctgParameters, List<FoodAcctgCheckResult> checkResults)
        {
            // Kept in fields because the private checks take only the result list. Each call
            // replaces the values left by the previous call.
            this.ctx = ctx;
            this.acctgParameters = acctgParameters;

            // The call order fixes the order of results in the list. No check stops the ones after
            // it, and each adds exactly one result whatever it finds, unless a query throws.
            CheckOutAcctg(checkResults);   //检查外部核算是否完成
            CheckSystemYearPeriod(checkResults); //检查系统年期是否晚于当前核算年期
            CheckVoucher(checkResults);    //检查出品核算是否有凭证
            CheckFoodCostCard(checkResults);   //检查销售数据是否存在成本卡资料
            CheckFoodSalesBill(checkResults);  //检查是否存在已审核未关闭的销售单据

        }

        /// <summary>
        /// 检查系统年期是否晚于当前核算年期
        /// </summary>
        /// <param name="checkResults">检查结果列表</param>
        private void CheckSystemYearPeriod(List<FoodAcctgCheckResult> checkResults)
        {
            FoodAcctgCheckResult result = new FoodAcctgCheckResult();
            result.AcctgId = acctgParameters.AcctgId;
            result.CheckItem = (int)FoodCheckItemEnum.SystemInfoCheck;

            // The year and period are read for the "HS" module under the same system, organization
            // and policy as the run.
            Tuple<int, int> yearPeriod = CommonFunction.GetSystemCurrYearPeriod(ctx, acctgParameters.AcctSystemID, acctgParameters.FinOrgID, acctgParameters.AcctPolicyId, "HS");
            int systemYear = yearPeriod.Item1;
            int systemPeriod = yearPeriod.Item2;

            // 系统年期晚于当前核算年期
            if (systemYear > acctgParameters.CurYear || (systemYear == acctgParameters.CurYear && systemPeriod > acctgParameters.CurPeriod))
            {
                result.CheckResult = FoodAcctgCheckResultEnum.Warning;
            }
            else
            {
                result.CheckResult = FoodAcctgCheckResultEnum.Normal;
            }

            checkResults.Add(result);
        }

        /// <summary>
        /// 检查外部核算是否完成
        /// </summary>
        /// <param name="checkResults">检查结果列表</param>
        private void CheckOutAcctg(List<FoodAcctgCheckResult> checkResults)
        {
            FoodAcctgCheckResult result = new FoodAcctgCheckResult();
            result.AcctgId = acctgParameters.AcctgId;
            result.CheckItem = (int)FoodCheckItemEnum.OutAccountPosted;

            // Counts outside-accounting rows for the current year and period whose calculation
            // dimension matches the run's system, organization and policy, and whose
            // FIsAcctgForOver flag is '1'.
            string sql = string.Format(@"
                      select count(1) from T_HS_Outacctg acct 
                      inner join T_HS_CalDimensions dim on dim.FDIMENSIONID= acct.FDIMENSIONID
                      where dim.facctsystemid = {0} and dim.ffinorgid = {1} and dim.facctpolicyid = {2}
                       and acct.fyear = {3} and acct.fperiod = {4} AND acct.FIsAcctgForOver = '1'",
                   acctgParameters.AcctSystemID,
                   acctgParameters.FinOrgID,
                   acctgParameters.AcctPolicyId,
                   acctgParameters.CurYear,
                   acctgParameters.CurPeriod);
            // Falls back to 0 when there is no value. One finished row is enough for Normal, and
            // zero rows gives Error.
            long i = DBUtils.ExecuteScalar<long>(ctx, sql, 0);
            if (i > 0)
            {
                result.CheckResult = FoodAcctgCheckResultEnum.Normal;
            }
            else
            {
                result.CheckResult = FoodAcctgCheckResultEnum.Error;
            }
            checkResults.Add(result);
        }

        /// <summary>
        /// 检查出品核算是否有凭证
        /// </summary>
        /// <param name="checkResults">检查结果列表</param>
        private void CheckVoucher(List<FoodAcctgCheckResult> checkResults)
        {
            FoodAcctgCheckResult result = new FoodAcctgCheckResult();
            result.AcctgId = acctgParameters.AcctgId;
            result.CheckItem = (int)FoodCheckItemEnum.NoVoucher;

            // Returns the numbers of vouchers whose source bill is a cost-card bill and whose
            // source bill id is a food accounting record in V_DEHS_FOODACCTG for the same system,
            // organization, policy, year and period.
            string sql = string.Format(@"select FBILLNO
                                            from t_bas_Voucher v   
                                            where FSourceBillKey='{0}' And exists ( SELECT  1
                                                                             FROM    V_DEHS_FOODACCTG acctg
                                                                             WHERE   acctg.FACCTGSYSID = {1} AND acctg.FACCTGORGID = {2} AND FACCTPOLICYID = {3} 
                                                                                    and acctg.FYEAR={4} and acctg.FPERIOD={5}  AND acctg.FID = v.FSOURCEBILLID )",
                                 FoodCostBillFormKey,     // 当前核算出品成本卡
                                 acctgParameters.AcctSystemID,  // 当前核算方案
                                 acctgParameters.FinOrgID,      //当前核算财务组织
                                 acctgParameters.AcctPolicyId, //核算参数分组
                                 acctgParameters.CurYear,       // 当前核算年
                                 acctgParameters.CurPeriod      // 当前核算期
                                );
            var vouchers = DBUtils.ExecuteDynamicObject(this.ctx, sql);
            // A null or empty result counts as Normal. Any returned voucher sets Error and is
            // listed.
            if (vouchers != null && vouchers.Count > 0)
            {
                result.CheckResult = FoodAcctgCheckResultEnum.Error;
                List<FoodAcctgErrorInfo> resultInfo = new List<FoodAcctgErrorInfo>();

                foreach (var v in vouchers)
                {
                    // Only the bill number is known here, so the second field is left empty.
                    resultInfo.Add(new FoodAcctgErrorInfo(v["FBILLNO"].ToString(), string.Empty));
                }
                result.ShowReslut = resultInfo;
            }
            else
            {
                result.CheckResult = FoodAcctgCheckResultEnum.Normal;
            }
            checkResults.Add(result);

        }

        /// <summary>
        /// 必要基础资料检查
        /// </summary>
        /// <param name="checkResults">检查结果列表</param>
        private void CheckFoodCostCard(List<FoodAcctgCheckResult> checkResults)
        {
            FoodAcctgCheckResult result = new FoodAcctgCheckResult();
            result.AcctgId = acctgParameters.AcctgId;
            result.CheckItem = (int)FoodCheckItemEnum.NoBasicInfo;

            StringBuilder sbSql = new StringBuilder();
            // Each row pairs a sales bill number with the food number of the entry that lacks
            // material data.
            sbSql.AppendFormat(" SELECT top {0} b.FBILLNO ,f.FNUMBER ", ReturnCount);
            sbSql.AppendFormat(" FROM    T_TALNOVEL_POSSalesBill b ");
            sbSql.AppendFormat(" INNER JOIN T_TALNOVEL_POSSalesBillEntry be ON b.FID = be.FID ");
            // Only entries whose food has FOODTYPE '1' are checked.
            sbSql.AppendFormat(" INNER JOIN POS_FOODDEF f ON f.FOODID = be.FFOODID AND f.FOODTYPE = '1' ");
            // Takes audited bills ('C') whose entry food has neither a material row nor a
            // material-detail row on the same bill. The detail table is matched on
            // FDETAILFOODNUMBER against the entry's FFOODID. The query returns one row per
            // matching entry, so the same bill number can appear more than once.
            sbSql.AppendFormat(" WHERE b.FDOCUMENTSTATUS='C' and NOT EXISTS ( SELECT 1 FROM T_TALNOVEL_POSSalesBillMaterial m WHERE  m.FID = b.fid AND m.FFOODID = be.FFOODID ) ");
            sbSql.AppendFormat(" AND NOT EXISTS (SELECT 1 FROM T_TALNOVEL_POSSalesMaterialDetail m WHERE  m.FID = b.fid AND m.FDETAILFOODNUMBER = be.FFOODID) ");
            // The dates are formatted into quoted literals, and the range includes both the period
            // start and end values.
            sbSql.AppendFormat(@"        and b.FBUSINESSDATE >= '{0}' AND b.FBUSINESSDATE <= '{1}' ", acctgParameters.PeriodStartDate, acctgParameters.PeriodEndDate);
            sbSql.AppendFormat(@"        AND EXISTS ( SELECT 1 FROM T_ORG_ACCTSYSENTRY se");
            // Keeps only bills whose organization is a sub-organization listed under an
            // accounting-system entry with the run's system and main organization.
            sbSql.AppendFormat(@"        INNER JOIN T_ORG_ACCTSYSDETAIL sd ON sd.FENTRYID = se.FENTRYID AND se.FACCTSYSTEMID = {0} AND se.FMAINORGID = {1} AND sd.FSUBORGID = b.FORGID )", acctgParameters.AcctSystemID, acctgParameters.FinOrgID);

            var sales = DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());

            // Missing material data is reported as Warning, not Error. Up to ReturnCount rows are
            // listed.
            if (sales != null && sales.Count > 0)
            {
                result.CheckResult = FoodAcctgCheckResultEnum.Warning;
                List<FoodAcctgErrorInfo> resultInfo = new List<FoodAcctgErrorInfo>();

                foreach (var sale in sales)
                {
                    // Unlike the other lists, this one fills the second field with the food number
                    // so the missing item can be identified.
                    resultInfo.Add(new FoodAcctgErrorInfo(sale["FBILLNO"].ToString(), sale["FNUMBER"].ToString()));
                }
                result.ShowReslut = resultInfo;
            }
            else
            {
                result.CheckResult = FoodAcctgCheckResultEnum.Normal;
            }
            checkResults.Add(result);
        }

        /// <summary>
        /// 销售单是否是已经关闭的
        /// </summary>
        /// <param name="checkResults">检查结果列表</param>
        private void CheckFoodSalesBill(List<FoodAcctgCheckResult> checkResults)
        {
            FoodAcctgCheckResult result = new FoodAcctgCheckResult();
            result.AcctgId = acctgParameters.AcctgId;
            result.CheckItem = (int)FoodCheckItemEnum.NoCloseStatusSaleBill;
            StringBuilder sbSql = new StringBuilder();
            // Only bill numbers are selected, with the same ReturnCount cap.
            sbSql.AppendFormat(" SELECT top {0} FBILLNO ", ReturnCount);
            sbSql.AppendFormat(" FROM    T_TALNOVEL_POSSalesBill b ");
            // Finds audited bills ('C') whose close status is still 'A' and whose business date
            // falls within the period. The following EXISTS applies the same organization filter
            // as the cost-card check.
            sbSql.AppendFormat(" WHERE   b.FDOCUMENTSTATUS='C' and b.FCLOSESTATUS = 'A' AND b.FBUSINESSDATE >= '{0}' AND b.FBUSINESSDATE <= '{1}' AND EXISTS ( SELECT 1 FROM", acctgParameters.PeriodStartDate, acctgParameters.PeriodEndDate);
            sbSql.AppendFormat(@"         T_ORG_ACCTSYSENTRY se");
            sbSql.AppendFormat(@"         INNER JOIN T_ORG_ACCTSYSDETAIL sd ON sd.FENTRYID = se.FENTRYID AND se.FACCTSYSTEMID = {0} AND se.FMAINORGID = {1} AND sd.FSUBORGID = b.FORGID )", acctgParameters.AcctSystemID, acctgParameters.FinOrgID);
            var sales = DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());

            // Count() here is the LINQ extension and gives the same number as the Count property
            // used elsewhere. Any open bill sets Warning.
            if (sales != null && sales.Count() > 0)
            {
                result.CheckResult = FoodAcctgCheckResultEnum.Warning;
                List<FoodAcctgErrorInfo> resultInfo = new List<FoodAcctgErrorInfo>();

                foreach (var sale in sales)
                {
                    // Only the bill number is recorded, and the second field is left empty.
                    resultInfo.Add(new FoodAcctgErrorInfo(sale["FBILLNO"].ToString(), string.Empty));
                }
                result.ShowReslut = resultInfo;
            }
            else
            {
                result.CheckResult = FoodAcctgCheckResultEnum.Normal;
            }
            checkResults.Add(result);
        }
    }
}
