/*
 * Decides, for each withdrawal request in a batch, whether the shop account may pay out the
 * requested amount. IsAllowDrawCash first loads all balances and all withdrawal settings in two
 * batched queries, GetAccountBalance and GetAccountSetup, each built from per-request WHERE
 * fragments joined with UNION. It keeps the results in hashtables keyed by org and dept, with
 * account type added for settings, and then checks each request in turn. The first failed check
 * sets the result's code and reason and moves on to the next request; only the period-frequency
 * check runs one more query per request, through GetDrawCashCount. The result list holds one entry
 * per request, in input order.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralDistribution.Contracts;
using IxbeNo.DE.Common.BusinessEntity.CD;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Transactions;

namespace IxbeNo.DE.CentralDistribution.App.Core
{
    /// <summary>
    /// 店铺订单提现主接口
    /// </summary>
    internal class ShopOrderDrawCashService : IShopOrderDrawCashService
    {
        /// <summary>
        /// 是否允许提现
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstArgs"></param>
        /// <returns></returns>
        public List<ShopOrderDrawCashAllow> IsAllowDrawCash(Context ctx, List<ShopOrderDrawCashEntity> lstArgs)
        {
            List<ShopOrderDrawCashAllow> lstAllow = new List<ShopOrderDrawCashAllow>();
            // Only the date part is kept, so every period window below starts at midnight and ends
            // at midnight after today.
            DateTime dtNow = DateTime.Now.Date;

            // Both lookups are loaded once for the whole batch; a request with no matching row
            // gets a fail result instead of an exception.
            Hashtable oAccountBalance = GetAccountBalance(ctx, lstArgs);
            Hashtable oAccountSetup = GetAccountSetup(ctx, lstArgs);

            foreach (ShopOrderDrawCashEntity arg in lstArgs)
            {
                ShopOrderDrawCashAllow objAllow = new ShopOrderDrawCashAllow();
                objAllow.FOrgId = arg.FOrgId;
                objAllow.FDeptId = arg.FDeptId;
                // Same "org-dept" key format as the balance table, and the setup table adds the
                // account type; they must stay in step or every entry reports a missing account.
                string sKey = string.Format("{0}-{1}", arg.FOrgId, arg.FDeptId);

                ArrayList oAccountBalanceData = (ArrayList)oAccountBalance[sKey];
                if (oAccountBalanceData == null)
                {
                    lstAllow.Add(SetObjectProperty(objAllow, false, FailCode.NotFoundAccount, FailReason.NotFoundAccount));
                    continue;
                }
                // Index 0 is CZBALANCE and index 1 is YEBALANCE, in the order GetAccountBalance
                // adds them; these unboxing casts need the stored values to be decimal.
                decimal decCzAmount = (decimal)oAccountBalanceData[0];
                decimal decYeAmount = (decimal)oAccountBalanceData[1];


                ArrayList oAccountSetupData = (ArrayList)oAccountSetup[sKey + "-" + arg.FAccountType];
                if (oAccountSetupData == null)
                {
                    lstAllow.Add(SetObjectProperty(objAllow, false, FailCode.NotFoundAccountSetup, FailReason.NotFoundAccountSetup));
                    continue;
                }
                // Only the text "0" blocks withdrawal; every other stored value counts as allowed.
                bool bAllow = oAccountSetupData[0].ToString() == "0" ? false : true;
                // Positions follow the order GetAccountSetup adds them: ceiling, floor, cycle
                // length, cycle type and the allowed count per period.
                decimal decSettip = (decimal)oAccountSetupData[1];
                decimal decDownTip = (decimal)oAccountSetupData[2];
                int intCycle = Convert.ToInt32(oAccountSetupData[3]);
                int intCycleType = Convert.ToInt32(oAccountSetupData[4]);
                int intFrequency = Convert.ToInt32(oAccountSetupData[5]);

                // Checks run in a fixed order: allow flag, ceiling, floor, balance, then period
                // count. The first failure decides the reported code, so a request that breaks
                // several rules reports only the earliest.
                if (!bAllow)
                {
                    lstAllow.Add(SetObjectProperty(objAllow, false, FailCode.NoAllow, FailReason.NoAllow));
                    continue;
                }

                // Both limits are inclusive: with ceiling 500 and floor 10, amounts of 500 and 10
                // pass, while 500.01 and 9.99 fail.
                if (arg.FDrawAmount > decSettip)
                {
                    lstAllow.Add(SetObjectProperty(objAllow, false, FailCode.MoreTopAmount, "提现金额" + arg.FDrawAmount + "元，不可高于提现最高限额" + Math.Round(decSettip, 2) + "元"));
                    continue;
                }

                if (arg.FDrawAmount < decDownTip)
                {
                    lstAllow.Add(SetObjectProperty(objAllow, false, FailCode.LowerBottomAmount, "提现金额" + arg.FDrawAmount + "元，不可低于提现最低限额" + Math.Round(decDownTip, 2) + "元"));
                    continue;
                }

                // Account type 0 is checked against the CZ balance and type 3 against the YE
                // balance; any other type skips the balance check.
                if (arg.FAccountType == 0 && arg.FDrawAmount > decCzAmount)
                {
                    lstAllow.Add(SetObjectProperty(objAllow, false, FailCode.BalanceNotEnough, FailReason.BalanceNotEnough));
                    continue;
                }

                if (arg.FAccountType == 3 && arg.FDrawAmount > decYeAmount)
                {
                    lstAllow.Add(SetObjectProperty(objAllow, false, FailCode.BalanceNotEnough, FailReason.BalanceNotEnough));
                    continue;
                }


                // Cycle type 1 counts in days and covers the last intCycle days including today;
                // for example, intCycle 3 on the 10th gives a window from the 8th up to midnight
                // starting the 11th.
                if (intCycleType == 1)
                {
                    int intMinusDay = intCycle - 1;
                    DateTime dtBegin = dtNow.AddDays(-intMinusDay);
                    DateTime dtEnd = dtNow.AddDays(1);
                    // The request is refused once the window already holds intFrequency approved
                    // withdrawals; with intFrequency 2, a third request in the same period fails.
                    if (GetDrawCashCount(ctx, arg, dtBegin, dtEnd) >= intFrequency)
                    {
                        lstAllow.Add(SetObjectProperty(objAllow, false, FailCode.MoreCycle, FailReason.MoreCycle));
                        continue;
                    }
                }

                // Cycle type 2 counts in weeks starting on Sunday, because DayOfWeek is 0 for
                // Sunday; on a Wednesday (3) with intCycle 2, the window goes back 3 + 7 = 10
                // days, to the Sunday of last week.
                if (intCycleType == 2)
                {
                    int intMinusDay = (int)dtNow.DayOfWeek + 7 * (intCycle - 1);
                    DateTime dtBegin = dtNow.AddDays(-intMinusDay);
                    DateTime dtEnd = dtNow.AddDays(1);
                    if (GetDrawCashCount(ctx, arg, dtBegin, dtEnd) >= intFrequency)
                    {
                        lstAllow.Add(SetObjectProperty(objAllow, false, FailCode.MoreCycle, FailReason.MoreCycle));
                        continue;
                    }
                }

                // Cycle type 3 starts on the first of the month, moved back intCycle - 1 months;
                // intCycle 2 in March starts on 1 February.
                if (intCycleType == 3)
                {
                    int intMinusMonth = intCycle - 1;
                    DateTime dtBegin = new DateTime(dtNow.Year, dtNow.Month, 1).AddMonths(-intMinusMonth);
                    DateTime dtEnd = dtNow.AddDays(1);
                    if (GetDrawCashCount(ctx, arg, dtBegin, dtEnd) >= intFrequency)
                    {
                        lstAllow.Add(SetObjectProperty(objAllow, false, FailCode.MoreCycle, FailReason.MoreCycle));
                        continue;
                    }
                }

                // Cycle type 4 starts on 1 January, intCycle - 1 years back. A cycle type outside
                // 1 to 4, including the "0" stored for a blank setting, applies no period limit.
                if (intCycleType == 4)
                {
                    int intMinusYear = intCycle - 1;
                    DateTime dtBegin = new DateTime(dtNow.Year - intMinusYear, 1, 1);
                    DateTime dtEnd = dtNow.AddDays(1);
                    if (GetDrawCashCount(ctx, arg, dtBegin, dtEnd) >= intFrequency)
                    {
                        lstAllow.Add(SetObjectProperty(objAllow, false, FailCode.MoreCycle, FailReason.MoreCycle));
                        continue;
                    }
                }

                lstAllow.Add(SetObjectProperty(objAllow, true, FailCode.Success, FailReason.Success));
            }
            return lstAllow;
        }

        /// <summary>
        /// Writes the outcome onto the given object and returns that same instance, so callers can
        /// add it to the list in one expression.
        /// </summary>
        private ShopOrderDrawCashAllow SetObjectProperty(ShopOrderDrawCashAllow allow, bool isAllow, int failCode, string failReason)
        {
            allow.FIsAllow = isAllow;
            allow.FFailCode = failCode;
            allow.FFailReason = failReason;
            return allow;
        }


        /// <summary>
        /// Counts withdrawal documents with status 'C' for the request's org, dept and account type
        /// whose FDATE lies between the two bounds; BETWEEN includes both ends.
        /// </summary>
        private int GetDrawCashCount(Context ctx, ShopOrderDrawCashEntity arg, DateTime dtBegin, DateTime dtEnt)
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(string.Format(@"
SELECT COUNT(*)
FROM T_MOB_WithdrawCash 
WHERE FWITHDRAWCASHORGID={0} AND FWITHDRAWCASHDEPTID={1} AND FDATE BETWEEN '{2}' AND '{3}' AND FDRAWCASHACCTYPE='{4}' AND FDOCUMENTSTATUS='C' ", arg.FOrgId,arg.FDeptId,dtBegin,dtEnt,arg.FAccountType));

            return DBUtils.ExecuteScalar<int>(ctx, sbSql.ToString(), 0);
        }


        /// <summary>
        /// 获取提现配置 
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstArgs"></param>
        /// <returns></returns>
        public Hashtable GetAccountSetup(Context ctx, List<ShopOrderDrawCashEntity> lstArgs)
        {
            Hashtable oReturn = new Hashtable();

            // There is one WHERE fragment per request with a nonzero FOrgId. The fragments become
            // SELECTs joined with UNION, which also drops identical rows when several requests
            // share org, dept and account type.
            List<string> lstWhere = GetSetupWhereValue(lstArgs);
            StringBuilder sbSqlBody = new StringBuilder();
            foreach (string sWhere in lstWhere)
            {
                if (sbSqlBody.Length > 0)
                {
                    sbSqlBody.AppendLine(" UNION ");
                }
                // The account type filter sits in each WHERE clause, and the result key holds org,
                // dept and account type, so entries with the same org and dept but different types
                // each get their own setup.
                sbSqlBody.AppendLine(string.Format(@"
SELECT SOSE.FID,SOSE.FAPPLYORGID FORG,SOSE.FAPPLYDEPID FDEPT,SOS.FACCOUNTTYPE FACCTYPE
,SOS.FALLOWTOWITHDRAW
,SOS.FREFLECTTHECEILING,SOS.FREFLECTTHEMINIMUM
,SOS.FCYCLE,SOS.FCYCLETYPE,SOS.FFREQUENCY 
FROM T_SCMS_STOREORDERSETENTRY SOSE
LEFT JOIN T_SCMS_STOREORDERSET SOS ON SOS.FID=SOSE.FID
WHERE {0} AND SOS.FDOCUMENTSTATUS='C' 
", sWhere));
            }
            // Rows are sorted by FID descending and the loop keeps only the first row per key, so
            // when several approved settings match, the one with the highest FID wins.
            string sbSql = string.Format(@"
SELECT FID,FORG,FDEPT,FACCTYPE,FALLOWTOWITHDRAW,FREFLECTTHECEILING,FREFLECTTHEMINIMUM,FCYCLE,FCYCLETYPE,FFREQUENCY 
FROM ({0}) TB 
ORDER BY FID DESC", sbSqlBody.ToString());

            DynamicObjectCollection oData = DBUtils.ExecuteDynamicObject(ctx, sbSql);
            foreach (DynamicObject p in oData)
            {
                ArrayList oValue = new ArrayList();
                // This ArrayList order is the index order IsAllowDrawCash reads back; changing one
                // side without the other shifts every value.
                oValue.Add(p["FALLOWTOWITHDRAW"]);
                oValue.Add(p["FREFLECTTHECEILING"]);
                oValue.Add(p["FREFLECTTHEMINIMUM"]);
                oValue.Add(p["FCYCLE"]);
                // A blank or whitespace cycle type is stored as "0", so Convert.ToInt32 in
                // IsAllowDrawCash gets a number and no period branch applies.
                oValue.Add(p["FCYCLETYPE"].ToString().Trim() == "" ? "0" : p["FCYCLETYPE"].ToString());
                oValue.Add(p["FFREQUENCY"]);

                // The account type is trimmed so the text matches the key IsAllowDrawCash builds
                // from arg.FAccountType.
                string sKey = string.Format("{0}-{1}-{2}", p["FORG"], p["FDEPT"], p["FACCTYPE"].ToString().Trim());
                if (!oReturn.ContainsKey(sKey))
                {
                    oReturn.Add(sKey, oValue);
                }

            }


            return oReturn;
        }

        /// <summary>
        /// 获取提现账户设置WHERE条件
        /// </summary>
        /// <param name="lstArgs"></param>
        /// <returns></returns>
        private List<string> GetSetupWhereValue(List<ShopOrderDrawCashEntity> lstArgs)
        {
            List<string> lstReturn = new List<string>();
            StringBuilder sbWhere = new StringBuilder();
            foreach (ShopOrderDrawCashEntity arg in lstArgs)
            {
                // Requests with FOrgId 0 add no fragment, so no setting row is loaded for them.
                if (arg.FOrgId != 0)
                {
                    sbWhere.Clear();
                    // Values are formatted straight into the SQL text; the account type is quoted
                    // to compare as text with FACCOUNTTYPE.
                    sbWhere.Append(string.Format(@" SOSE.FAPPLYORGID={0} AND SOSE.FAPPLYDEPID={1} AND SOS.FACCOUNTTYPE='{2}' ", arg.FOrgId, arg.FDeptId, arg.FAccountType));
                    lstReturn.Add(sbWhere.ToString());
                }
            }
            return lstReturn;
        }


        /// <summary>
        /// 获取店铺账户CZ YE 账户余额
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstArgs"></param>
        /// <returns></returns>
        public Hashtable GetAccountBalance(Context ctx, List<ShopOrderDrawCashEntity> lstArgs)
        {
            Hashtable oReturn = new Hashtable();
            // Uses the same UNION scheme as GetAccountSetup but filters on org and opening
            // department only, so one balance row serves every account type of that shop.
            List<string> lstWhere = GetOrgDeptWhereValue(lstArgs);
            StringBuilder sbSqlBody = new StringBuilder();
            foreach (string sWhere in lstWhere)
            {
                if (sbSqlBody.Length > 0)
                {
                    sbSqlBody.AppendLine(" UNION ");
                }
                sbSqlBody.AppendLine(string.Format(@"
SELECT FID,FCREATEORGID FORG,FOPENINGDEPARTMENT FDEPT,FCURRENTBALANCE_S CZBALANCE,FCURRENTBALANCE_B YEBALANCE 
FROM T_SCMS_StoreOrderAccount 
WHERE {0} AND FDOCUMENTSTATUS='C' 
", sWhere));
            }
            // Descending FID, together with the first-wins check below, means the approved account
            // with the highest FID supplies the balances for each org and dept.
            string sbSql = string.Format(@"SELECT FID,FORG,FDEPT,CZBALANCE,YEBALANCE FROM ({0}) TB ORDER BY FID DESC", sbSqlBody.ToString());

            DynamicObjectCollection oData = DBUtils.ExecuteDynamicObject(ctx, sbSql);

            foreach (DynamicObject p in oData)
            {
                ArrayList oValue = new ArrayList();
                // The CZ balance comes from FCURRENTBALANCE_S and the YE balance from
                // FCURRENTBALANCE_B; IsAllowDrawCash reads them by these positions.
                oValue.Add(p["CZBALANCE"]);
                oValue.Add(p["YEBALANCE"]);
                
                string sKey = string.Format("{0}-{1}", p["FORG"], p["FDEPT"]);
                if (!oReturn.ContainsKey(sKey))
                {
                    oReturn.Add(sKey, oValue);
                }



            }

            return oReturn;
        }

        /// <summary>
        /// 获取WHERE条件
        /// </summary>
        /// <param name="lstArgs"></param>
        /// <returns></returns>
        private List<string> GetOrgDeptWhereValue(List<ShopOrderDrawCashEntity> lstArgs)
        {
            List<string> lstReturn = new List<string>();
            StringBuilder sbWhere = new StringBuilder();
            foreach (ShopOrderDrawCashEntity arg in lstArgs)
            {
                // Requests with FOrgId 0 add no condition, so no balance row is loaded for them.
                if (arg.FOrgId != 0)
                {
                    sbWhere.Clear();
                    sbWhere.Append(string.Format(@" FCREATEORGID={0} AND FOPENINGDEPARTMENT={1}", arg.FOrgId, arg.FDeptId));
                    lstReturn.Add(sbWhere.ToString());
                }
            }

            return lstReturn;
        }




    }
}
