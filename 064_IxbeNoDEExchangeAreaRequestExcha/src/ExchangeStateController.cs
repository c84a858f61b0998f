/*
 * Reads and records the progress of an exchange task, keyed by userKey and task number, through
 * the state object that ExchangeStateFactory returns for dbId. Get returns the stored rows as a
 * DataTable together with the version time the store reports. Set pairs two parallel arrays of
 * sequence numbers and row versions into a dictionary and passes it to the store. Both log the
 * call and return the ResponseMessage serialized to JSON.
 */
using IxbeNo.DE.Exchange.Area.Base;
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Exchange.ExchangeStatePool;
using IxbeNo.DE.Exchange.Model;
using IxbeNo.DE.Utils;
using System;
using System.Collections.Generic;
using System.Data;

namespace IxbeNo.DE.Exchange.Area.RequestExchange
{
    /// <summary>
    /// 交换程度状态
    /// </summary>

    public class ExchangeStateController : BaseController
    {
        /// <summary>
        /// 获取交换程度状态
        /// </summary>
        /// <param name="dbId">账套ID</param>
        /// <param name="userKey">用户key</param>
        /// <param name="taskNo">交换任务号</param>
        /// <returns></returns>
        public string Get(string dbId, string userKey, int taskNo)
        {
            ResponseMessage responseMessage = new ResponseMessage();

            try
            {
                // Without a userKey the store is not queried, and the reply carries only the error
                // code and text.
                if (string.IsNullOrEmpty(userKey))
                {
                    responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                    responseMessage.Message = "userKey为空";
                }
                else
                {
                    DataTable dtResult = null;
                    DateTime versionTime;
                    // The table and the version time both come back through out parameters, and
                    // the store's return code is passed to the caller as is.
                    responseMessage.ReturnCode = ExchangeStateFactory.ExchangeState(dbId).GetExchangeRowVersion(userKey, taskNo, out dtResult,out versionTime);

                    // Unlike the bill state reply, time here is the store's versionTime, not the
                    // server clock.
                    if (responseMessage.ReturnCode == ExchangeReturnCode.Exchange_OK)
                    {
                        responseMessage.Data = dtResult;
                        responseMessage.time = versionTime;
                    }
                }

                LogHelper.WriteInfoLog("ExchangeState", string.Format("Get.userKey:{0},taskNo:{1},ReturnCode{2},Message:{3}", userKey, taskNo, responseMessage.ReturnCode, responseMessage.Message));
            }
            catch (Exception)
            {
                throw;
            }

            return JSONHelper.Serialize(responseMessage);
        }

        /// <summary>
        /// 设置交换程度状态
        /// </summary>
        /// <param name="appkey">AppKey</param>
        /// <param name="dbId">交换服务账套</param>
        /// <param name="userKey">用户Key</param>
        /// <param name="taskNo">交换任务号</param>
        /// <param name="taskSeqs">通讯ID</param>
        /// <param name="rowVersions">时间戳</param>
        /// <returns></returns>
        public string Set(string appkey, string dbId, string userKey, int taskNo, int[] taskSeqs, long[] rowVersions)
        {
            ResponseMessage responseMessage = new ResponseMessage();

            // Any other appkey yields Exchange_Parameter_Error with no Message and leaves the
            // state unchanged.
            if (appkey == "YOUR_APP_KEY")
            {
                // Null is tested first so that the Length comparison below never reads a null
                // array.
                if (taskSeqs == null || rowVersions == null)
                {
                    responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                    responseMessage.Message = "序号或时间戳为空";
                }
                else if (taskSeqs.Length != rowVersions.Length)
                {
                    // Arrays of unequal length cannot be paired index by index, so they are
                    // rejected before any dictionary is built.
                    responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                    responseMessage.Message = "序号和时间戳对应不上";
                }
                else
                {
                    // The arrays are paired by index, so taskSeqs {3, 5} with rowVersions {100,
                    // 200} gives {3→100, 5→200}. A repeated sequence number makes Add throw, and
                    // because Set has no try block the exception leaves the method. Two empty
                    // arrays pass both checks and send an empty dictionary.
                    Dictionary<int, long> eventSeqsDic = new Dictionary<int, long>();
                    for (int i = 0; i < taskSeqs.Length; i++)
                    {
                        eventSeqsDic.Add(taskSeqs[i], rowVersions[i]);
                    }

                    // OK is set before the store call, and nothing the call returns is checked.
                    responseMessage.ReturnCode = ExchangeReturnCode.Exchange_OK;
                    ExchangeStateFactory.ExchangeState(dbId).SetExchangeState(userKey, taskNo, eventSeqsDic);
                }
            }
            else
            {
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
            }

            // The appkey is masked in the log, and the sequence and version pairs are not logged.
            LogHelper.WriteInfoLog("ExchangeState", string.Format("Set.appkey;{0},userKey:{1},taskNo:{2},ReturnCode{3},Message:{4}", "***", userKey, taskNo, responseMessage.ReturnCode, responseMessage.Message));

            return JSONHelper.Serialize(responseMessage);
        }
    }
}
