/*
 * Works out how much of each store's order amount can be paid from its point balance, either
 * proportionally (PointExchange) or in whole rule blocks (PointExchangeByFixed). Both methods read
 * the balance for each org-dept pair through GetAccountPoint and the active rules through
 * GetPointExchangeRule. They then walk every rule that matches the arg's org and dept, in
 * descending FUSEPOINT order, and each rule hands its leftover points and amount to the next. The
 * SQL is assembled as text, one SELECT per arg joined with UNION. Results come back one per arg,
 * in input order.
 */
namespace IxbeNo.DE.CentralDistribution.App.Core
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Kingdee.BOS;
    using Kingdee.BOS.App.Data;
    using Kingdee.BOS.Orm.DataEntity;
    using IxbeNo.DE.CentralDistribution.Contracts;
    using IxbeNo.DE.Common.BusinessEntity.CD;

    /// <summary>
    ///积分兑换职责小类
    /// </summary>
    internal class PointExchangeService : IPointExchangeService
    {
        /// <summary>
        /// 积分兑换金额计算
        /// </summary>
        /// <param name="ctx">业务类型对象</param>
        /// <param name="lstArgs">积分兑换参数组</param>
        /// <returns>积分兑换结果</returns>
        public List<PointExchangeResult> PointExchange(Context ctx,
            List<PointExchangeArg> lstArgs)
        {
            // Keyed by "org-dept". A pair with no approved account row has no key, and
            // Convert.ToInt32 of the null lookup gives a balance of 0.
            Hashtable tableAcc = this.GetAccountPoint(ctx, lstArgs);
            // Loaded once for all args and sorted by FUSEPOINT descending, so for each arg the
            // rule with the most points per step is tried first.
            DynamicObjectCollection s_Rule = this.GetPointExchangeRule(ctx, lstArgs);
            List<PointExchangeResult> lstResult = new List<PointExchangeResult>();
            PointExchangeResult rstItem = null;
            int curAccPnt = 0;
            decimal totalAmt = 0;
            int exchangePoint = 0;
            int unExchangePoint = 0;
            decimal exchangeAmount = 0;
            decimal unExchangeAmount = 0;
            int curPnt = 0;
            // Each arg is worked out on its own against its own balance. Two args for the same
            // org-dept both start from the full balance.
            foreach (PointExchangeArg item in lstArgs)
            {
                rstItem = new PointExchangeResult();
                curAccPnt = Convert.ToInt32(tableAcc[string.Format("{0}-{1}",
                    item.FOrgId, item.FDeptId)]);
                totalAmt = item.FAmount;
                // Reset for each arg. If no rule matches, the result shows 0 exchanged and 0
                // unexchanged, while FTotalPoint still holds the balance.
                exchangePoint = 0;
                unExchangePoint = 0;
                exchangeAmount = 0;
                unExchangeAmount = 0;
                curPnt = curAccPnt;
                // Rules chain: each one sees only the points and amount left by the previous
                // matching rule. Once the amount reaches 0, later rules add nothing.
                foreach (DynamicObject rule in s_Rule)
                {
                    #region 每条规则计算
                    if (item.FOrgId == Convert.ToInt32(rule["FORG"])
                        && item.FDeptId == Convert.ToInt32(rule["FDEPT"]))
                    {
                        int userPnt = Convert.ToInt32(rule["FUSEPOINT"]);
                        decimal exchangeAmt = Convert.ToDecimal(rule["FEXCHANGEAMOUNT"]);

                        if (exchangeAmt != 0)
                        {
                            #region 备注：注意除法中分母不能是0
                            // Points per unit of amount. Example: FUSEPOINT 100 and
                            // FEXCHANGEAMOUNT 10 give curA = 10.
                            decimal curA = (decimal)userPnt / exchangeAmt;
                            // Points needed to cover the whole remaining amount. Example: 25 × 10
                            // = 250. Math.Round on decimal rounds halves to even.
                            decimal useAmt = Math.Round(((decimal)totalAmt * curA));

                            // Enough points: the whole remaining amount is paid. With 300 points,
                            // 25 is exchanged for 250 points and 50 points remain.
                            if (useAmt <= curPnt)
                            {
                                exchangeAmount += totalAmt;
                                exchangePoint += (int)useAmt;
                                unExchangeAmount = 0;
                                unExchangePoint = curPnt - (int)useAmt;
                            }
                            else
                            {
                                // Too few points: all of them are spent, covering curPnt / curA.
                                // With 200 points, 200 / 10 = 20 is paid and 5 stays unpaid.
                                decimal useadAmt = curPnt / curA;
                                exchangeAmount += useadAmt;
                                exchangePoint += curPnt;
                                unExchangeAmount = (totalAmt - useadAmt);
                                unExchangePoint = 0;
                            }
                            // Feeding the leftovers back is what makes the next matching rule work
                            // only on what this one left.
                            curPnt = unExchangePoint;
                            totalAmt = unExchangeAmount;
                            #endregion
                        }
                    }
                    #endregion
                }
                rstItem.FOrgId = item.FOrgId;
                rstItem.FDeptId = item.FDeptId;
                // The starting balance, not what remains after exchange.
                rstItem.FTotalPoint = curAccPnt;
                rstItem.FExchangePoint = exchangePoint;
                rstItem.FUnExchangePoint = unExchangePoint;
                rstItem.FExchangeAmount = exchangeAmount;
                rstItem.FUnExchangeAmount = unExchangeAmount;
                lstResult.Add(rstItem);
            }
            return lstResult;
        }

        /// <summary>
        /// 积分兑换金额计算
        /// </summary>
        /// <param name="ctx">业务类型对象</param>
        /// <param name="lstArgs">积分兑换参数组</param>
        /// <returns>积分兑换结果</returns>
        public List<PointExchangeResult> PointExchangeByFixed(Context ctx,
            List<PointExchangeArg> lstArgs)
        {
            // Same flow as PointExchange, but each rule pays only whole multiples of
            // FEXCHANGEAMOUNT, so points never buy part of a block.
            Hashtable tableAcc = this.GetAccountPoint(ctx, lstArgs);
            DynamicObjectCollection s_Rule = this.GetPointExchangeRule(ctx, lstArgs);
            List<PointExchangeResult> lstResult = new List<PointExchangeResult>();
            PointExchangeResult rstItem = null;
            int curAccPnt = 0;
            decimal totalAmt = 0;
            int exchangePoint = 0;
            int unExchangePoint = 0;
            decimal exchangeAmount = 0;
            decimal unExchangeAmount = 0;
            int curPnt = 0;
            foreach (PointExchangeArg item in lstArgs)
            {
                rstItem = new PointExchangeResult();
                curAccPnt = Convert.ToInt32(tableAcc[string.Format("{0}-{1}",
                    item.FOrgId, item.FDeptId)]);
                totalAmt = item.FAmount;
                exchangePoint = 0;
                unExchangePoint = 0;
                exchangeAmount = 0;
                unExchangeAmount = 0;
                curPnt = curAccPnt;

                foreach (DynamicObject rule in s_Rule)
                {
                    #region 每条规则计算
                    if (item.FOrgId == Convert.ToInt32(rule["FORG"])
                        && item.FDeptId == Convert.ToInt32(rule["FDEPT"]))
                    {
                        int userPnt = Convert.ToInt32(rule["FUSEPOINT"]);
                        decimal exchangeAmt = Convert.ToDecimal(rule["FEXCHANGEAMOUNT"]);

                        // Points for the whole blocks that fit in the remaining amount. Example:
                        // rule 100 points per 10, amount 25 gives floor(2.5) = 2 blocks, or 200
                        // points.
                        decimal _usePoint = Convert.ToInt32(Math.Floor(totalAmt / exchangeAmt) * userPnt);
                        // With 300 points: 200 are used, 100 are left, 20 is paid and 5 stays
                        // unpaid.
                        if (_usePoint <= curPnt)
                        {
                            exchangePoint += Convert.ToInt32(_usePoint);
                            unExchangePoint = curPnt - Convert.ToInt32(_usePoint);
                            exchangeAmount += Math.Floor(totalAmt / exchangeAmt) * exchangeAmt;
                            unExchangeAmount = (totalAmt - Math.Floor(totalAmt / exchangeAmt) * exchangeAmt);
                        }
                        else
                        {
                            // Not enough points for every block, so only the blocks the balance
                            // affords are paid, using integer division. With 150 points: 150 / 100
                            // = 1 block, paying 10, leaving 15 unpaid and 50 points.
                            decimal _useExpAmount = Convert.ToInt32(curPnt / userPnt) * exchangeAmt;
                            exchangePoint += curPnt / userPnt * userPnt;
                            unExchangePoint = curPnt - curPnt / userPnt * userPnt;
                            exchangeAmount += _useExpAmount;
                            unExchangeAmount = (totalAmt - _useExpAmount);
                        }
                        // Leftover points and amount pass on to the next matching rule, as in
                        // PointExchange.
                        curPnt = unExchangePoint;
                        totalAmt = unExchangeAmount;
                    }
                    #endregion
                }
                rstItem.FOrgId = item.FOrgId;
                rstItem.FDeptId = item.FDeptId;
                rstItem.FTotalPoint = curAccPnt;
                rstItem.FExchangePoint = exchangePoint;
                rstItem.FUnExchangePoint = unExchangePoint;
                rstItem.FExchangeAmount = exchangeAmount;
                rstItem.FUnExchangeAmount = unExchangeAmount;
                lstResult.Add(rstItem);
            }
            return lstResult;
        }

        /// <summary>
        /// 获取门店积分情况
        /// </summary>
        /// <param name="ctx">上下文对象</param>
        /// <param name="lstArgs">积分兑换参数</param>
        /// <returns>门店积分集合</returns>
        public Hashtable GetAccountPoint(Context ctx, List<PointExchangeArg> lstArgs)
        {
            Hashtable storePoint = new Hashtable();
            // One filter per arg with a non-zero FOrgId. Each becomes its own SELECT in the UNION
            // below.
            List<string> whereVal = this.GetOrgDeptWhereValue(lstArgs);

            StringBuilder sbSql = new StringBuilder();
            foreach (string item in whereVal)
            {
                if (sbSql.Length > 0)
                {
                    // UNION also drops identical rows when the same org-dept is requested twice.
                    sbSql.AppendLine(" UNION ");
                }
                // Only account rows with FDOCUMENTSTATUS 'C' are read. FPOINTBALANCE is returned
                // as FPOINT.
                sbSql.AppendLine(string.Format(@"
SELECT SOA.FID,SOA.FCREATEORGID FORG,SOA.FOPENINGDEPARTMENT FDEPT,SOA.FPOINTBALANCE FPOINT 
FROM T_SCMS_StoreOrderAccount SOA 
WHERE {0} AND SOA.FDOCUMENTSTATUS='C' 
", item));
            }
            // Sorting by FID descending puts the newest account row of each pair first, which the
            // loop below relies on.
            string sSql = string.Format("SELECT FID,FORG,FDEPT,FPOINT FROM ({0}) TB ORDER BY FID DESC",
                sbSql.ToString());
            DynamicObjectCollection respoint = DBUtils.ExecuteDynamicObject(ctx, sSql);

            foreach (DynamicObject item in respoint)
            {
                // Only the first row of each "org-dept" key is kept, that is the highest FID. The
                // key format must match the lookup in both exchange methods.
                if (!storePoint.ContainsKey(string.Format("{0}-{1}", item["FORG"], item["FDEPT"])))
                {
                    storePoint.Add(string.Format("{0}-{1}", item["FORG"], item["FDEPT"]),
                        Convert.ToInt32(item["FPOINT"]));
                }
            }
            return storePoint;
        }

        #region 私有方法
        /// <summary>
        /// 根据参数对象生成公司部门ID的SQL筛选值
        /// </summary>
        /// <param name="lstArgs">积分兑换参数组</param>
        /// <returns>查询门店账单最大积分SQL值</returns>
        private List<string> GetOrgDeptWhereValue(List<PointExchangeArg> lstArgs)
        {
            // Args with FOrgId 0 are skipped, so they get no account row and later read a balance
            // of 0.
            List<string> lstWhereValue = new List<string>();
            StringBuilder sbSql = new StringBuilder();
            foreach (PointExchangeArg item in lstArgs)
            {
                if (item.FOrgId != 0)
                {
                    // The single builder is cleared for each arg, so each list entry holds only
                    // that arg's condition.
                    sbSql.Clear();
                    sbSql.Append(string.Format(" SOA.FCREATEORGID={0} AND SOA.FOPENINGDEPARTMENT={1}",
                        item.FOrgId, item.FDeptId));
                    lstWhereValue.Add(sbSql.ToString());
                }
            }
            return lstWhereValue;
        }

        /// <summary>
        /// 获取门店积分使用规则
        /// </summary>
        /// <param name="ctx">上下文对象</param>
        /// <param name="lstArgs">积分兑换参数</param>
        /// <returns>积分使用规则</returns>
        public DynamicObjectCollection GetPointExchangeRule(Context ctx, List<PointExchangeArg> lstArgs)
        {
            // Only the date part is used, so a rule whose date range includes today applies for
            // the whole day.
            DateTime dtNow = DateTime.Now.Date;
            string sqlvalue = this.GetOrgDeptSqlValue(lstArgs, dtNow);

            // PER picks one rule header per org-dept. PED supplies that rule's detail lines, and
            // the date and status checks are applied again on the header.
            string sSql = string.Format(@"
SELECT PED.FID,PER.FENTITYORGID FORG,PER.FENTITYDEPTID FDEPT,PED.FUSEPOINT,PED.FEXCHANGEAMOUNT
FROM T_SCMS_POIEXCRULED PED 
LEFT JOIN T_SCMS_POIEXCRULE PR ON PR.FID=PED.FID
INNER JOIN ({0}) PER ON PER.FID=PED.FID
WHERE PR.FBEGINDATE<='{1}' AND PR.FENDDATE>='{1}' AND PR.FDOCUMENTSTATUS='C' 
ORDER BY PED.FUSEPOINT DESC
", sqlvalue, dtNow);

            return DBUtils.ExecuteDynamicObject(ctx, sSql);
        }

        /// <summary>
        /// 查询门店账单最大积分SQL值
        /// </summary>
        /// <param name="lstArgs">积分兑换参数组</param>
        /// <param name="dtNow">当前日期</param>
        /// <returns>生成查询门店账单最大积分SQL值</returns>
        private string GetOrgDeptSqlValue(List<PointExchangeArg> lstArgs, DateTime dtNow)
        {
            StringBuilder sbSql = new StringBuilder();
            foreach (PointExchangeArg item in lstArgs)
            {
                if (sbSql.Length > 0)
                {
                    sbSql.AppendLine(" UNION ");
                }
                // For each arg, the highest rule FID registered for its org and dept among headers
                // valid today with status 'C'. Unlike GetOrgDeptWhereValue, args with FOrgId 0 are
                // not skipped here.
                sbSql.AppendLine(string.Format(
                    @"SELECT MAX(T1.FID) FID,T1.FENTITYORGID,T1.FENTITYDEPTID FROM T_SCMS_POIEXCRULEREG T1 
                    LEFT JOIN T_SCMS_POIEXCRULE T2 ON T2.FID=T1.FID
                    WHERE T1.FENTITYORGID={0} AND T1.FENTITYDEPTID={1} AND T2.FBEGINDATE<='{2}' AND T2.FENDDATE>='{2}' AND T2.FDOCUMENTSTATUS='C' GROUP BY T1.FENTITYORGID,T1.FENTITYDEPTID", item.FOrgId, item.FDeptId, dtNow));
            }
            return sbSql.ToString();
        }
        #endregion
    }
}
