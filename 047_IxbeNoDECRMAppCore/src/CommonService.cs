/*
 * Provides CRM helper queries: duplicate checks for card numbers and serial names, a release of
 * frozen card funds that fall due this month, and an in-memory pool of coupon ids. The coupon pool
 * is static and keyed by database id, so every service instance in the process shares it.
 * ClearCouponIdQen empties a database's queue, and GetCouponID refills it from the current table
 * maxima when it runs dry. UnFreeze updates cards and freeze records in one transaction and then
 * sends notifications on a background task.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Log;
using IxbeNo.DE.CRM.Contracts;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.DE.Core.Wechat;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.CRM.App.Core
{
    public class CommonService : ICommonService
    {
        /// <summary>
        /// Holds one queue of pre-allocated coupon ID pairs per database ID; queue refills are locked.
        /// </summary>
        public static ConcurrentDictionary<string, ConcurrentQueue<int[]>> CouponIdQuenceDic = new ConcurrentDictionary<string, ConcurrentQueue<int[]>>();

        /// <summary>
        /// True when a card other than cardID already uses newCardNo; passing the card's own id
        /// lets an edit keep its number.
        /// </summary>
        public bool CheckCardNo(Context ctx, string newCardNo, int cardID)
        {
            string sql = @"SELECT COUNT(1) FROM T_CRM_GUESTCARD WHERE FNUMBER=@FNUMBER AND FID <> @FID";
            return DBUtils.ExecuteScalar<int>(ctx, sql, 0, new SqlParam[] { new SqlParam("@FNUMBER", KDDbType.String, newCardNo), new SqlParam("@FID", KDDbType.Int, cardID) }) > 0;
        }

        /// <summary>
        /// Runs the same test against the locale name column, so a serial number counts as taken
        /// when any other card's locale row holds it.
        /// </summary>
        public bool CheckSerialNO(Context ctx, string newSerialNO, int cardID)
        {
            string sql = @"SELECT COUNT(1) FROM T_CRM_GUESTCARD_L WHERE FNAME=@FNAME AND FID <> @FID";
            return DBUtils.ExecuteScalar<int>(ctx, sql, 0, new SqlParam[] { new SqlParam("@FNAME", KDDbType.String, newSerialNO), new SqlParam("@FID", KDDbType.Int, cardID) }) > 0;
        }

        /// <summary>
        /// Targets freeze records with condition 2 and state 1 whose unfreeze date lies in the
        /// current calendar month. DateDiff(month) counts month boundaries and is 0 only for the
        /// same month and year.
        /// </summary>
        public ResInfo UnFreeze(Context ctx)
        {
            ResInfo result = new ResInfo() { Result = false, ReturnValue = string.Empty };
            var wheresql = string.Format(@"/*dialect*/ select count(1)  From T_CRM_CARDFREEZEFUNDS t Where  t.FUNFREEZECONDITION='2' and t.FFREEZESTATE='1' and  DateDiff(month, t.FUNFREEZEDATETIME, GetDate()) = 0");

            var updatecnt = 0;

            //本月返还条数
            var cnt = DBUtils.ExecuteScalar<int>(ctx, wheresql, 0);

            // With nothing due, the call still reports success, with a message instead of a count.
            if (cnt <= 0)
            {
                result.Result = true;
                result.ReturnValue = "无待返还数据";
                return result;
            }

            // The per-card sums are read before the updates, because the second update moves the
            // records to state 2; after that this query would find nothing to notify about.
            string sqlSearch = @"/*dialect*/   select 1 as ntype, t.FTHIRDPARTYID as incode,b.FFREEZEPRESENT as curvalue,t.FCURRENTBALANCE as value from T_CRM_GUESTCARD t  inner join   (select t.FGUESTCARDID ,sum(FFREEZEPRESENT) FFREEZEPRESENT  From T_CRM_CARDFREEZEFUNDS t Where  t.FUNFREEZECONDITION='2' and t.FFREEZESTATE='1' and  DateDiff(month, t.FUNFREEZEDATETIME, GetDate()) = 0 group by t.FGUESTCARDID) b on b.FGUESTCARDID=t.FID";

            DataSet ds = DBUtils.ExecuteDataSet(ctx, sqlSearch);

            DataTable dt = new DataTable();
            if (ds != null)
            {
                dt = ds.Tables[0];
            }

            List<string> sqlList = new List<string>();
            // Subtracts each card's summed frozen amount from its FFREEZEPRESENT. It has to run
            // before the state update, which uses the same state 1 filter.
            var sql = string.Format(@"/*dialect*/  update T_CRM_GUESTCARD  set FFREEZEPRESENT=a.FFREEZEPRESENT-b.FFREEZEPRESENT   from T_CRM_GUESTCARD a
 inner join   (select t.FGUESTCARDID ,sum(FFREEZEPRESENT) FFREEZEPRESENT  From T_CRM_CARDFREEZEFUNDS t Where  t.FUNFREEZECONDITION='2' and t.FFREEZESTATE='1' and  DateDiff(month, t.FUNFREEZEDATETIME, GetDate()) = 0 group by t.FGUESTCARDID) b on b.FGUESTCARDID=a.FID");
            sqlList.Add(sql);

            var unfreezeStateSql = string.Format(@"/*dialect*/  update T_CRM_CARDFREEZEFUNDS set FFREEZESTATE='2' ,  FUNFREEZEDATETIME= GetDate() where FUNFREEZECONDITION='2' and FFREEZESTATE='1' and  DateDiff(month, FUNFREEZEDATETIME, GetDate()) = 0");
            sqlList.Add(unfreezeStateSql);

           
            // Both updates run inside one transaction scope, so they commit or roll back together.
            using (KDTransactionScope scope = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
            {
                updatecnt = DBUtils.ExecuteBatch(ctx, sqlList, sqlList.Count);
                scope.Complete();
            }

            if (updatecnt > 0)
            {
                result.Result = true;
                // The message reports cnt, the number of freeze records, not the row count
                // returned by ExecuteBatch.
                result.ReturnValue = string.Format("解冻返还{0}条", cnt);
                //解冻各会员，异步发送微信模板消息提醒，不影响事务提交
                Task.Factory.StartNew(() =>
                {
                    if (dt != null)
                    {
                        WechatManager.Instance.ReMsgBatch(ctx, dt);
                    }
                });
            }
            else
            {
                result.Result = false;
                result.ReturnValue = "处理失败!";
            }
            return result;
        }

        /// <summary>
        /// Replacing the queue drops any ids still held in it, so the next GetCouponID call rereads
        /// the table maxima.
        /// </summary>
        public static void ClearCouponIdQen(Context ctx)
        {
            lock (objCouponLFID)
            {
            if (CouponIdQuenceDic.ContainsKey(ctx.DBId))
            {
                CouponIdQuenceDic[ctx.DBId] = new ConcurrentQueue<int[]>();
            }
            else
            {
                CouponIdQuenceDic.TryAdd(ctx.DBId, new ConcurrentQueue<int[]>());
            }
            }
        }

        static object objCouponLFID = new object();

        /// <summary>
        /// Returns a two-element array: a coupon FID and its locale FPKID. Queue creation and
        /// refill take the shared lock, and the emptiness test is repeated inside the lock so that
        /// only one thread reloads.
        /// </summary>
        public static int[] GetCouponID(Context ctx)
        {
            lock (objCouponLFID)
            {
                if (!CouponIdQuenceDic.ContainsKey(ctx.DBId))
                {
                    CouponIdQuenceDic.TryAdd(ctx.DBId, new ConcurrentQueue<int[]>());
                }
            }
            if (CouponIdQuenceDic[ctx.DBId].IsEmpty)
            {
                lock (objCouponLFID)
                {
                    if (CouponIdQuenceDic[ctx.DBId].IsEmpty)
                    {
                        // A refill starts 10 above each table's current maximum, or at 1 for an
                        // empty table, and enqueues 500 consecutive pairs. Maxima of 1000 and 3000
                        // yield [1010, 3010] through [1509, 3509].
                        DateTime d = DateTime.Now;                
                        var sql = @"/*dialect*/ select ISNULL(MAX(FID)+10, 1) from T_CRM_Coupon;";
                        int fid = DBUtils.ExecuteScalar<int>(ctx, sql, 0);

                        var couponLangIdSql = @"/*dialect*/ select ISNULL(MAX(FPKID)+10, 1) from T_CRM_Coupon_L;";
                        int flid = DBUtils.ExecuteScalar<int>(ctx, couponLangIdSql, 0);
                        for (int j = 0; j < 500; j++)
                        {
                            CouponIdQuenceDic[ctx.DBId].Enqueue(new int[] { fid + j, flid + j });
                        }
                        Logger.Info("CY_GetCouponFID", (DateTime.Now - d).TotalSeconds.ToString("F") + "-GetCouponFID-" + fid.ToString()+ "-DBID-" + ctx.DBId);
                    }
                }
            }
            int[] result = new int[2];
            // If another thread empties the queue first, the queue is refilled and the dequeue retried.
            if (!CouponIdQuenceDic[ctx.DBId].TryDequeue(out result))
            {
                result = GetCouponID(ctx);
            }
            return result;
        }
    }
}
