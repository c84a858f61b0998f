/*
 * Reads and records per-bill exchange state for one account set (dbId), passing both operations to
 * the state object that ExchangeStateFactory returns for that dbId. GetBill checks only that
 * userKey is present, and SetBill checks only the appkey. Both log the call and return the
 * ResponseMessage serialized to a JSON string.
 */
using IxbeNo.DE.Exchange.Area.Base;
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Exchange.ExchangeStatePool;
using IxbeNo.DE.Exchange.Model;
using IxbeNo.DE.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.Exchange.Area.RequestExchange
{
    /// <summary>
    /// 单据交换状态
    /// </summary>
    public class BillExchangeStateController : BaseController
    {
        /// <summary>
        /// 获取单据交换状态
        /// </summary>
        /// <param name="dbId">账套ID</param>
        /// <param name="userKey">用户key</param>
        /// <param name="billIds">单据ID</param>
        /// <returns></returns>
        public string GetBill(string dbId, string userKey, List<long> billIds)
        {
            ResponseMessage responseMessage = new ResponseMessage();

            try
            {
                // An empty userKey stops the request before the factory is reached, so Data and
                // time stay unset and only the error code and text are returned.
                if (string.IsNullOrEmpty(userKey))
                {
                    responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                    responseMessage.Message = "userKey为空";
                }
                else
                {
                    List<BillExchangeState> list = null;

                    // The store fills list through the out parameter, and its return code becomes
                    // the response code unchanged.
                    responseMessage.ReturnCode = ExchangeStateFactory.ExchangeState(dbId).GetBillExchangeState(userKey, billIds, out list);

                    // Data and time are attached only on success, and time is the server clock at
                    // this moment rather than a value from the store.
                    if (responseMessage.ReturnCode == ExchangeReturnCode.Exchange_OK)
                    {
                        responseMessage.Data = list;
                        responseMessage.time = DateTime.Now;
                    }
                }

                LogHelper.WriteInfoLog("BillExchangeState", string.Format("Get.userKey:{0},billId:{1},ReturnCode{2},Message:{3}", userKey, string.Join(",", billIds), responseMessage.ReturnCode, responseMessage.Message));
            }
            catch (Exception)
            {
                throw;
            }

            return JSONHelper.Serialize(responseMessage);
        }

        /// <summary>
        /// 单据交换完成状态
        /// </summary>
        /// <param name="appkey">AppKey</param>
        /// <param name="dbId">交换服务账套</param>
        /// <param name="userKey">用户Key</param>
        /// <param name="billExchangeStates">单据交换状态</param>
        /// <returns></returns>
        public string SetBill(string appkey, string dbId, string userKey, List<BillExchangeState> billExchangeStates)
        {
            ResponseMessage responseMessage = new ResponseMessage();

            // Only a matching appkey reaches the store; any other value gives
            // Exchange_Parameter_Error with no Message and no state change.
            if (appkey == "YOUR_APP_KEY")
            {
                // OK is set before the store call and nothing from that call is checked, so the
                // reply reports success once the appkey matches and the call returns.
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_OK;
                ExchangeStateFactory.ExchangeState(dbId).SetBillExchangeState(userKey, billExchangeStates);
            }
            else
            {
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
            }

            // The appkey is written as a fixed mask instead of its value, and the bill IDs are
            // joined with commas.
            LogHelper.WriteInfoLog("ExchangeState", string.Format("Set.appkey;{0},userKey:{1},BillID:{2},ReturnCode{3},Message:{4}", "***", userKey, string.Join(",", billExchangeStates.Select(p => p.BillID)), responseMessage.ReturnCode, responseMessage.Message));

            return JSONHelper.Serialize(responseMessage);
        }
    }
}
