/*
 * Handles an upstream request carrying POS bill data for one cloud database. It looks up the DTS
 * items for the request's task sequence and passes them with the bills to PosBillDBMerge. That
 * merge fills one state per bill, and the method then logs how many bills succeeded, needed
 * nothing or failed. Any failure is logged and rethrown.
 */
using IxbeNo.DE.Command;
using IxbeNo.DE.Exchange.Business;
using IxbeNo.DE.Exchange.Data.IProcess;
using IxbeNo.DE.Exchange.ExchangeStatePool;
using IxbeNo.DE.Exchange.Model;
using IxbeNo.DE.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.Exchange.Data.UpDeal_Process
{
    /// <summary>
	/// 流程结果处理(上行)-POS账单处理 + 预占批次
	/// </summary>
	public class DealPosBillDataV2_Process : IDealPosBillDataV2Process
    {
        /// <summary>
        /// 架构1结果处理
        /// </summary>
        /// <param name="request"></param>
        /// <param name="billExchangeStates"></param>
        public void DealPosBillDataV2(RequestMessage<List<PosBillData>> request, out List<BillExchangeState> billExchangeStates)
        {
            try
            {
                // Convert.ToInt32 throws when UserKey is not numeric, which ends in the catch
                // block below.
                int tUserId = Convert.ToInt32(request.UserKey);

                //获取 taskId 下的 taskSeq
                List<ExChangeDataDTS> dtsItems = ExchangeDataDTS_OperV2.Get_TaskSeq_ExchangeDataDTSs(
                    ExchangeDataDTS_OperV2.GetDic_TaskId_ExchangeDataDTSs(request.CloudDBId), request.CloudDBId, request.task_Id);
                // billExchangeStates is assigned by the merge call, and 200 is passed as its final
                // argument.
                PosBillDBMerge.BillBatchMergeInsUpdDel(request.CloudDBId, request.Data, dtsItems, out billExchangeStates, 200);

                // Status OK counts as processed, Empty or 0 counts as needing no action, and Error
                // counts as failed. Any other status value falls into none of the three counts.
                LogHelper.PrintShow(string.Format("{0},{1},{2},账单上传:{3},处理成功:{4},无需处理:{5},处理失败:{6}", request.CloudDBId, request.UserKey, request.requestType, request.Data.Count,
                    billExchangeStates.Count(p => p.Status == ReturnCode.OK), billExchangeStates.Count(p => p.Status == ReturnCode.Empty || p.Status == 0),
                    billExchangeStates.Count(p => p.Status == ReturnCode.Error)));

            }
            catch (Exception ex)
            {
                LogHelper.PrintShow(string.Format("{0},{1},{2},{3}", request.CloudDBId, request.UserKey, request.requestType, "账单处理失败"));
                LogHelper.WriteErrorLog(this.GetType().Name, string.Format("DealPosBillDataV2.ex:{0}", ex));
                // Rethrowing leaves billExchangeStates unassigned for the caller, who only sees
                // the exception.
                throw ex;
            }
        }
    }
}
