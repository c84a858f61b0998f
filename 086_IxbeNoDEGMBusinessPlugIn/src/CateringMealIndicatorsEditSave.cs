/*
 * Runs at the end of a save transaction. For each saved indicator bill whose status is neither "C"
 * nor "B", it writes into every detail row the total business amount of that row's indicator class
 * within the same bill. If a bill's detail amounts sum to zero, the save fails, and because the
 * work runs inside the transaction the whole save is undone.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Linq;

namespace IxbeNo.DE.GM.Business.PlugIn
{
    /// <summary>
    /// 食堂网点报餐指标表单保存插件
    /// </summary>
    [System.ComponentModel.Description("食堂网点报餐指标表单保存插件")]
    public class CateringMealIndicatorsEditSave :AbstractOperationServicePlugIn
    {
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            // Bills whose DocumentStatus is "C" or "B" are left untouched; only the rest are
            // totalled.
            var bills = e.DataEntitys.Where(p => p["DocumentStatus"].ToString() != "C" && p["DocumentStatus"].ToString() != "B");
            if (bills.Count() == 0)
            {
                return;
            }
            // Every remaining bill in the same save is totalled below.
            var ids = bills.Select(p => Convert.ToInt32(p["Id"])).ToList();
            if (ids.Count == 0)
            {
                return;
            }

            //设置指标信息明细中，对应指标分类合计
            foreach (var id in ids)
            {
                // An exception from the totalling, including the zero-sum check, leaves this loop,
                // so bills after the failing one in the same save are not processed.
                if (!SetFBusinessAmtSum(id))
                {
                    throw new Exception("指标信息统计指标分类合计失败！");
                }
            }

            // Reached only after every bill has been totalled; the early returns above leave out
            // the base call.
            base.EndOperationTransaction(e);
        }

        /// <summary>
        /// 设置指标信息明细中，对应指标分类合计
        /// </summary>
        /// <param name="fid"></param>
        /// <returns></returns>
        private bool SetFBusinessAmtSum(int fid)
        {
            // Sums the business amount over all detail rows of one bill, regardless of indicator
            // class, to check that the amounts are not all zero.
            string strSql = string.Format(@"SELECT SUM(FBUSINESSAMT) AS sumamt FROM  T_DE_CMIndicatorEntity WHERE fid={0} GROUP BY fid ", fid);
            int sum_val = DBUtils.ExecuteScalar<int>(base.Context, strSql, default(int));
            if (sum_val == 0)
            {
                // Throwing here, inside the save transaction, rolls the save back. It is the only
                // way this method reports failure; it never returns false, so the caller's false
                // branch never runs.
                throw new Exception("指标信息明细中，营业额指标值不能全为0！");
            }

            // Example: rows of class X with amounts 10 and 20 and a row of class Y with 5 end with
            // FBUSINESSAMTSUM 30, 30 and 5. The join on fid and class plus the WHERE clause
            // confine the write to the given bill.
            string strSql_up = string.Format(@"/*dialect*/ UPDATE  a
                                        SET     FBUSINESSAMTSUM = b.amt
                                        FROM    T_DE_CMIndicatorEntity a
                                                INNER JOIN ( SELECT
                                                              fid ,
                                                              FINDICATORCLASS ,
                                                              SUM(FBUSINESSAMT) amt
                                                             FROM
                                                              T_DE_CMIndicatorEntity
                                                             GROUP BY fid ,
                                                              FINDICATORCLASS
                                                           ) b ON a.FID = b.fid
                                                              AND a.FINDICATORCLASS = b.FINDICATORCLASS
                                        WHERE   a.fid = {0}", fid);
            DBUtils.Execute(base.Context, strSql_up);

            return true;
        }


    }
}
