/*
 * Hands out pre-built sets of internal ids and member and card numbers, each set used once to
 * create one member and one card. GetSeqEntity dequeues from a static queue under a lock and calls
 * ApplySeqEntities to refill the queue when it is empty. ApplySeqEntities takes its batch size
 * from CalculateApplyCount and reserves internal ids from platform sequences for three tables. It
 * builds member and card numbers from the current table maximum plus in-process counters, then
 * enqueues one entity per index. The queue, counters, rule key and last-refill time are
 * process-wide statics, and the shown code changes them only on the locked path through
 * GetSeqEntity.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Log;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace IxbeNo.DE.App.Core.CRM
{
    /// <summary>
    /// 领卡中心功能相关内码获取
    /// </summary>
    public class GetWxCardSeqHelper
    {
        static ConcurrentQueue<WechatCardSeqEntity> seqEntities = new ConcurrentQueue<WechatCardSeqEntity>();
        /// <summary>
        /// 一次申请的数量，正常情况下，维持25个序列数。
        /// 如果出现队里为0的情况，说明最近发生过大量领用，此种情况下，一次申请50个序列数。
        /// 如果上次申请已超过10分钟，会重置为25个序列数。节约内码。
        /// </summary>
        private const int DEFAULTAPPLYCOUNT = 25;

        /// <summary>
        /// This is set when the type is initialized, so a refill within ten minutes of first use
        /// already requests 50.
        /// </summary>
        private static DateTime lastUpdateDt = DateTime.Now;
        /// <summary>
        /// Guards the queue refill, the counters and lastUpdateDt.
        /// </summary>
        static object lockobj = new object();
        // Next numbers after the last batch issued by this process, so that numbers handed out
        // but not yet saved are not issued again.
        private static long nextGuestNo = 0;
        private static long nextGuestCardNo = 0;
        /// <summary>
        /// The card counter is applied only while the rule's prefix, appendix and length are
        /// unchanged, so a counter left from an older rule cannot push numbers forward under a new
        /// rule.
        /// </summary>
        private static string lastCardRuleKey = null;
        /// <summary>
        /// Refills only when the queue is empty, and takes the entity under the same lock, so that
        /// one thread applies a batch while the others wait and no thread drains it in between.
        /// A failed refill throws to the caller.
        /// </summary>
        public static WechatCardSeqEntity GetSeqEntity(Context ctx)
        {
            // TryDequeue sets its out value to null when it fails, so the branch below replaces it
            // with an empty entity. The caller then gets zero ids and null numbers instead of
            // null.
            WechatCardSeqEntity seqEntity = new WechatCardSeqEntity();
            lock (lockobj)
            {
                if (seqEntities.Count <= 0)
                {
                    ApplySeqEntities(ctx);
                }

                if (!seqEntities.TryDequeue(out seqEntity))
                {
                    Logger.Info("CY_GetWxCardSeqHelper", "Try GetSeqEntity failed.");
                    seqEntity = new WechatCardSeqEntity();
                }
            }

            return seqEntity;
        }

        private static void ApplySeqEntities(Context ctx)
        {
            var dtStart = DateTime.Now;
            int applyCount = CalculateApplyCount();
            try
            {
                //FPurOrderEntryId,会员卡表体内码
                int[] FShopitemFIDs = DBServiceHelper.GetSequenceInt32(ctx, "T_BAS_ITEM", 2 * applyCount);
                //会员表体内码
                int[] FGuest_LFIDs = DBServiceHelper.GetSequenceInt32(ctx, "T_CRM_GUEST_L", applyCount);
                //会员卡表表体内码
                int[] FGuestCard_LFIDs = DBServiceHelper.GetSequenceInt32(ctx, "T_CRM_GUESTCARD_L", applyCount);

                // Numbers are computed from the current table maximum and are not reserved. They
                // are only unique while this queue is the sole issuer; numbers already issued by
                // this process are skipped even if they are not yet saved.
                List<string> guestNoSequences = GetGuestNoSequences(ctx, applyCount);
                List<string> guestCardNoSequences = GetGuestCardNoSequences(ctx, applyCount);

                for (int i = 0; i < applyCount; i++)
                {
                    var seqentity = new WechatCardSeqEntity();
                    seqentity.GuestFId = FShopitemFIDs[i * 2];
                    seqentity.GuestCardFId = FShopitemFIDs[i * 2 + 1];
                    seqentity.Guest_LFId = FGuest_LFIDs[i];
                    seqentity.GuestCard_LFId = FGuestCard_LFIDs[i];
                    seqentity.GuestNo = guestNoSequences[i];
                    seqentity.GuestCardNo = guestCardNoSequences[i];

                    seqEntities.Enqueue(seqentity);
                }

                {
                    // lastUpdateDt is updated only after the batch has been built, so a failed
                    // refill does not restart the ten-minute window.
                    TimeSpan ts = DateTime.Now - dtStart;

                    var logtemplate = string.Format("{0}s", ts.TotalSeconds.ToString("F"))
                        + string.Format("T_BAS_ITEM:{0}-{1}, # ", FShopitemFIDs[0], FShopitemFIDs[2 * applyCount - 1])
                        + string.Format("T_CRM_GUEST_L:{0}-{1}, # ", FGuest_LFIDs[0], FGuest_LFIDs[applyCount - 1])
                        + string.Format("T_CRM_GUESTCARD_L:{0}-{1}, # ", FGuestCard_LFIDs[0], FGuestCard_LFIDs[applyCount - 1])
                        + string.Format("GuestNo:{0}-{1}, # ", guestNoSequences[0], guestNoSequences[applyCount - 1])
                        + string.Format("GuestCardNo:{0}-{1}, # ", guestCardNoSequences[0], guestCardNoSequences[applyCount - 1]);

                    Logger.Info("CY_TEST_ApplySeqEntities", logtemplate);

                    lastUpdateDt = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("CY_ApplySeqEntities_error", "getwxcard ApplySeqEntities failed.", ex);
                // The exception is rethrown with its original stack, so the caller of GetSeqEntity
                // sees the failure.
                throw;
            }
        }

        /// <summary>
        /// 获取会员卡号序列数
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private static List<string> GetGuestCardNoSequences(Context ctx, int count)
        {
            List<string> number_sequences = new List<string>();
            //会员卡编码
            string cardruleSql = string.Format(@"/*dialect*/select top 1 ISNULL(FPrefix,'') FPrefix, ISNULL(FAppendix, '') FAppendix, FValueLen 
					from T_CRM_BATCHCREATERULE where FCREATEORGID=1 and FCARDTYPEID='{0}' and FDOCUMENTSTATUS='C' ", "577e7f58-0c9e-41ae-a3af-1849abd92be6");

            var ruleobjs = DBUtils.ExecuteDynamicObject(ctx, cardruleSql);

            if (ruleobjs.Count <= 0)
            {
                throw new Exception("无可用的微信制卡规则");
            }

            var prefix = (ruleobjs[0]["FPrefix"]).ToString().Trim();
            var appendix = (ruleobjs[0]["FAppendix"]).ToString().Trim();
            int valuelen = Convert.ToInt16(ruleobjs[0]["FValueLen"]);
            // Takes valuelen characters after the prefix, casts them to int and adds 1. For
            // example, with prefix "WX" and length 6, an existing max of "WX000123" yields 124.
            string cardnomaxSql = string.Format(/*dialect*/@"/*dialect*/select max(cast(SUBSTRING(FNUMBER, LEN(@Prefix)+1, {0}) as int))+1
            			from T_CRM_GUESTCARD where FNUMBER like ISNULL(@Prefix,'')+'%'+ISNULL(@Appendix,'') and  ISNUMERIC( SUBSTRING(FNUMBER,LEN(@Prefix)+1,{0}))=1", valuelen);

            long cardmaxno = Kingdee.BOS.App.Data.DBUtils.ExecuteScalar<long>(ctx, cardnomaxSql, 1L,
                new SqlParam("@Prefix", KDDbType.String, prefix),
                new SqlParam("@Appendix", KDDbType.String, appendix));
            string ruleKey = prefix + "|" + appendix + "|" + valuelen;
            if (ruleKey == lastCardRuleKey)
            {
                // For example, if the database gives 124 but the last batch already issued 124 to
                // 148 without saving them, nextGuestCardNo is 149 and numbering starts at 149.
                cardmaxno = Math.Max(cardmaxno, nextGuestCardNo);
            }
            lastCardRuleKey = ruleKey;
            nextGuestCardNo = cardmaxno + count;
            for (int i = 0; i < count; i++)
            {
                // PadLeft only widens, so a number longer than valuelen keeps all its digits. For
                // example, with length 3, 1000 stays "1000".
                number_sequences.Add(string.Format("{0}{1}{2}", prefix, (cardmaxno + i).ToString().PadLeft(valuelen, '0'), appendix));
            }

            return number_sequences;
        }



        /// <summary>
        /// 获取会员序列数
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private static List<string> GetGuestNoSequences(Context ctx, int count)
        {
            List<string> number_sequences = new List<string>();

            #region 会员编码
            // MAX is taken on the string, which matches the numeric maximum while every number
            // shares the same 7-digit padding.
            string sql = "/*dialect*/select max(FNUMBER) from T_CRM_GUEST where FNUMBER like 'WXC%';";
            string nomaxstr = Kingdee.BOS.App.Data.DBUtils.ExecuteScalar<string>(ctx, sql, string.Empty);

            long maxno = 1;
            int len = 7;
            if (!string.IsNullOrEmpty(nomaxstr))
            {
                // Substring(3) drops the "WXC" prefix, so "WXC0000041" becomes 41 and then 42.
                // Convert.ToInt64 throws if the rest is not numeric.
                maxno = Convert.ToInt64(nomaxstr.Substring(3)) + 1;                   //最大+1
            }
            // There is no rule-key check here because the prefix and width are fixed in this
            // method.
            maxno = Math.Max(maxno, nextGuestNo);
            nextGuestNo = maxno + count;

            for (int i = 0; i < count; i++)
            {
                number_sequences.Add(string.Format("WXC{0}", (maxno + i).ToString().PadLeft(len, '0')));
            }
            #endregion

            return number_sequences;
        }

        private static int CalculateApplyCount()
        {
            // This is reached only when the queue is empty. A refill 4 minutes after the last one
            // returns 50, and one after 15 minutes returns 25.
            if ((DateTime.Now - lastUpdateDt).TotalMinutes <= 10)
            {
                /*在10分钟内，列表为空，就是近期很忙。*/
                return 50;
            }
            else
            {
                return DEFAULTAPPLYCOUNT;
            }
        }
    }

    /// <summary>
    /// One queued set of ids and numbers that belong together, all taken from the same index of one
    /// batch.
    /// </summary>
    public class WechatCardSeqEntity
    {
        /// <summary>
        /// 会员的内码
        /// </summary>
        public int GuestFId { get; set; }
        /// <summary>
        /// 会员卡的内码
        /// </summary>
        public int GuestCardFId { get; set; }
        /// <summary>
        /// 会员表到体内码
        /// </summary>
        public int Guest_LFId { get; set; }
        /// <summary>
        /// 会员卡表的表体内码
        /// </summary>
        public int GuestCard_LFId { get; set; }
        /// <summary>
        /// 会员编码
        /// </summary>
        public string GuestNo { get; set; }
        /// <summary>
        /// 会员卡编码
        /// </summary>
        public string GuestCardNo { get; set; }
    }
}
