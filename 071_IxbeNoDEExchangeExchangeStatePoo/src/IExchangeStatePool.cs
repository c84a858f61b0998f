using System;
using System.Collections.Generic;
using System.Data;

namespace IxbeNo.DE.Exchange.ExchangeStatePool
{
    /// <summary>
    /// Keeps download and upload synchronisation progress for each userKey; results are returned as
    /// ReturnCode values, OK or NotExist.
    /// </summary>
    public interface IExchangeStatePool
    {
        /// <summary>
        /// 1 设置计算池状态 (每下载一个任务反手操作一次)
        /// </summary>
        /// <param name="userKey"></param>
        /// <param name="taskNo"></param>
        /// <param name="dicSeqRowVersion"></param>
        void SetExchangeState(string userKey, int taskNo, Dictionary<int, long> dicSeqRowVersion);

        /// <summary>
        /// 2 获取下载计算池状态
        /// </summary>
        /// <param name="userKey"></param>
        /// <param name="taskNo"></param>
        /// <param name="dt"></param>
        /// <param name="lastOperTime"></param>
        /// <returns></returns>
        int GetExchangeRowVersion(string userKey, int taskNo, out DataTable dt, out DateTime lastOperTime);
       
        /// <summary>
        /// 设置上传状态状态
        /// </summary>
        /// <param name="userKey"></param>
        /// <param name="billExchangeStates"></param>
        void SetBillExchangeState(string userKey, List<BillExchangeState> billExchangeStates);

        /// <summary>
        /// 获取相关的上传状态
        /// </summary>
        /// <param name="userKey"></param>
        /// <param name="billIds"></param>
        /// <returns></returns>
        int GetBillExchangeState(string userKey, List<long> billIds, out List<BillExchangeState> billExchangeStates);

    }
}
