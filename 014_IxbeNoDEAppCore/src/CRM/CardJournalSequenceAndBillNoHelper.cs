/*
 * Hands out a row id and a bill number for each card journal record, taking both from in-memory
 * queues kept per data center (ctx.DBId) and refilled in batches. GetCardJournalSequences creates
 * a queue the first time a data center needs it. Under one shared lock it refills the queue when
 * empty and dequeues one value: ids come 50 at a time from the database sequence through
 * GetIdSequeces, and bill numbers 16 at a time from CommonService.GetBillNo through GetSequeces.
 * All journal types share the id queue, but consume-card and stored-card journals keep separate
 * bill-number queues, and integral-conversion journals fetch one bill number per call without
 * caching.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.BusinessEntity.BusinessFlow;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
namespace IxbeNo.DE.App.Core.CRM
{
    /// <summary>
    /// 卡流水表FID和单据系列号获取类
    /// </summary>
    public class CardJournalSequenceAndBillNoHelper
    {
        #region ==变量==

        /// <summary>
        /// One id queue per data center, shared by every journal type.
        /// </summary>
        private static ConcurrentDictionary<string, ConcurrentQueue<long>> DictionaryDbIdFId = new ConcurrentDictionary<string, ConcurrentQueue<long>>();

        private static ConcurrentDictionary<string, ConcurrentQueue<string>> DictionaryConsumeDbIdFBillNo = new ConcurrentDictionary<string, ConcurrentQueue<string>>();

        /// <summary>
        /// Bill numbers for stored-card journals; the consume-card queue above is filled from a
        /// different form.
        /// </summary>
        private static ConcurrentDictionary<string, ConcurrentQueue<string>> DictionaryStoreDbIdFFBillNo = new ConcurrentDictionary<string, ConcurrentQueue<string>>();
        /// <summary>
        /// 线程锁对象
        /// </summary>
        private static readonly object lockobj = new object();

        /// <summary>
        /// 每次预获取FID数量
        /// </summary>
        private const int APPLYCOUNTPRETIMES = 50;

        /// <summary>
        /// 每次预获取单据编码数量
        /// </summary>
        private const int APPLYBILLNOCOUNTPRETIMES = 16;
        /// <summary>
        /// A single service instance shared by every bill-number request.
        /// </summary>
        private static CommonService common = new CommonService();
        #endregion
        #region ==方法==

        #region Public Methods

        /// <summary>
        /// 获取卡流水表的FID和单据编码
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="journalType">卡操作流水业务类型</param>
        /// <returns></returns>
        public static CardJournalSequence GetCardJournalSequences(Context ctx, CardJournalType journalType)
        {
            bool isSuccess = true;
            long fId = 0L;
            string FBillNo = string.Empty;
            //获取在库Id队列
            if (!DictionaryDbIdFId.ContainsKey(ctx.DBId))
            {
                // The check is repeated inside the lock so two threads that both missed the key
                // cannot both add it.
                lock (lockobj)
                {
                    if (!DictionaryDbIdFId.ContainsKey(ctx.DBId))
                    {
                        ConcurrentQueue<long> newFIdQueue = new ConcurrentQueue<long>();
                        DictionaryDbIdFId.TryAdd(ctx.DBId, newFIdQueue);
                    }
                }
            }
            // Checking the count, refilling and dequeuing all happen under the lock, so only one
            // thread refills an empty queue. For example, with batches of 50, the 51st request in
            // a data center finds the queue empty and fetches the next 50 ids.
            lock (lockobj)
            {
                if (DictionaryDbIdFId[ctx.DBId].Count <= 0)
                {
                    GetIdSequeces(ctx);
                }
                //从缓存里获取流水表Id
                isSuccess = DictionaryDbIdFId[ctx.DBId].TryDequeue(out fId);
            }
            if (!isSuccess)
            {
                throw new Exception("流水表FID队列出队错误。");
            }
            // A journal type with no case here leaves FBillNo empty, so the check after the switch
            // throws even though an id was already dequeued.
            switch (journalType)
            {
                case CardJournalType.CRM_ConsumeCard:
                    if (!DictionaryConsumeDbIdFBillNo.ContainsKey(ctx.DBId))
                    {
                        lock (lockobj)
                        {
                            if (!DictionaryConsumeDbIdFBillNo.ContainsKey(ctx.DBId))
                            {
                                ConcurrentQueue<string> newFBillNoQueue = new ConcurrentQueue<string>();
                                DictionaryConsumeDbIdFBillNo.TryAdd(ctx.DBId, newFBillNoQueue);
                            }
                        }
                    }
                    // Same refill-then-dequeue pattern as for ids and under the same lock, so an
                    // id refill and a bill-number refill never run at the same time.
                    lock (lockobj)
                    {
                        if (DictionaryConsumeDbIdFBillNo[ctx.DBId].Count <= 0)
                        {
                            GetSequeces(ctx, journalType);
                        }
                        //从缓存里获取流水表单号
                        isSuccess = DictionaryConsumeDbIdFBillNo[ctx.DBId].TryDequeue(out FBillNo);
                    }
                    break;
                case CardJournalType.CRM_StoreCard:
                    //获取在库单号队列
                    if (!DictionaryStoreDbIdFFBillNo.ContainsKey(ctx.DBId))
                    {
                        lock (lockobj)
                        {
                            if (!DictionaryStoreDbIdFFBillNo.ContainsKey(ctx.DBId))
                            {
                                ConcurrentQueue<string> newFBillNoQueue = new ConcurrentQueue<string>();
                                DictionaryStoreDbIdFFBillNo.TryAdd(ctx.DBId, newFBillNoQueue);
                            }
                        }
                    }
                    lock (lockobj)
                    {
                        if (DictionaryStoreDbIdFFBillNo[ctx.DBId].Count <= 0)
                        {
                            GetSequeces(ctx, journalType);
                        }
                        //从缓存里获取流水表单号
                        isSuccess = DictionaryStoreDbIdFFBillNo[ctx.DBId].TryDequeue(out FBillNo);
                    }
                    break;
                // No queue here: each call asks for a single number from form
                // DE_CRM_UseConvertIntegral, and isSuccess keeps its value from the id dequeue. An
                // empty result list makes the indexing below throw.
                case CardJournalType.CRM_UseConvertIntegral:
                    List<Kingdee.BOS.Core.Metadata.FormElement.BillNoInfo> listBillNos = common.GetBillNo(ctx, "DE_CRM_UseConvertIntegral", 1);
                    FBillNo = listBillNos[0].BillNo;
                    break;
            }
            if (!isSuccess)
            {
                throw new Exception("流水表FBillNo获取错误。");
            }
            // An id of zero or below, or an empty bill number, is rejected; values already
            // dequeued are not put back into their queues.
            if (fId <= 0 || string.IsNullOrEmpty(FBillNo))
            {
                throw new Exception("流水表FID或FBILLNO获取错误。");
            }
            CardJournalSequence sequence = new CardJournalSequence()
            {
                FID = fId,
                FBillNo = FBillNo
            };
            return sequence;
        }

        /// <summary>
        /// 获取流水表Id
        /// </summary>
        public static void GetIdSequeces(Context ctx)
        {
            DateTime startTime = System.DateTime.Now;
            SequenceReader sequenceReader = new SequenceReader(ctx);
            // Reserves APPLYCOUNTPRETIMES (50) values of sequence CRM_CARDJOURNALACCOUNT for this
            // data center in one call.
            long[] reFid = sequenceReader.GetSequence<long>("CRM_CARDJOURNALACCOUNT", APPLYCOUNTPRETIMES).ToArray();
            foreach (long t in reFid)
            {
                // The queue for ctx.DBId must already exist or the indexer throws;
                // GetCardJournalSequences creates it first and calls this method while holding
                // lockobj.
                DictionaryDbIdFId[ctx.DBId].Enqueue(t);
            }
            // Logs the elapsed seconds and the ids at positions 0 and 49, so the batch must hold
            // at least 50 values or this line throws after they were enqueued.
            Logger.Info("CY_CardJournalSequenceAndBillNoHelper", string.Format("{0}s-get fid success:{1}-{2}.", (System.DateTime.Now - startTime).TotalSeconds.ToString("F"), reFid[0], reFid[APPLYCOUNTPRETIMES - 1]));
        }

        /// <summary>
        /// 获取流水表单号
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="journalType"></param>
        /// <returns></returns>
        private static void GetSequeces(Context ctx, CardJournalType journalType)
        {
            DateTime startTime = System.DateTime.Now;
            //获取单据编码
            string formId = (journalType == CardJournalType.CRM_ConsumeCard) ? "CRM_ConsumeCard" : "CRM_StoredCard";
            List<Kingdee.BOS.Core.Metadata.FormElement.BillNoInfo> billNumbers = common.GetBillNo(ctx, formId, APPLYBILLNOCOUNTPRETIMES);
            if (journalType == CardJournalType.CRM_ConsumeCard)
            {
                foreach (BillNoInfo billNumber in billNumbers)
                {
                    DictionaryConsumeDbIdFBillNo[ctx.DBId].Enqueue(billNumber.BillNo);
                }
            }
            else if (journalType == CardJournalType.CRM_StoreCard)
            {
                foreach (BillNoInfo billNumber in billNumbers)
                {
                    DictionaryStoreDbIdFFBillNo[ctx.DBId].Enqueue(billNumber.BillNo);
                }
            }
            // An empty result list enqueues nothing and then throws here on billNumbers[0].
            Kingdee.BOS.Log.Logger.Info("CY_CardJournalSequenceAndBillNoHelper", string.Format("{0}s-GetBillSequeces success:{1}-{2}.", (System.DateTime.Now - startTime).TotalSeconds.ToString("F"), billNumbers[0].BillNo, billNumbers[billNumbers.Count - 1].BillNo));
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// 流水表FID和单号业务类
    /// </summary>
    public class CardJournalSequence
    {
        #region ==属性==

        /// <summary>
        /// 流水表FId
        /// </summary>
        public long FID { get; set; }
        /// <summary>
        /// 流水表FBillNo
        /// </summary>
        public string FBillNo { get; set; }
        #endregion
    }
}
